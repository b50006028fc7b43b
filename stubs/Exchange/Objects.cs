// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices 2.2): ServiceObject, the item classes (Item,
// Contact, ContactGroup, Appointment, Task, EmailMessage, PostItem, meeting messages), the folder classes and
// UserConfiguration. Written from the callers in 002/004. Each object keeps the properties it has loaded or set in a
// bag; reading one that was neither loaded nor set throws ServiceObjectPropertyException, as the real API does.
// Bind/Load/Save/Update/Delete/Move go to the mailbox store on disk (Store.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Exchange.WebServices.StandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ServiceObject
    {
        internal Dictionary<string, object> Props = new Dictionary<string, object>();
        internal Dictionary<string, PropertyDefinitionBase> LoadedDefs = new Dictionary<string, PropertyDefinitionBase>();
        internal Dictionary<string, string> Snapshot = new Dictionary<string, string>();   // encoded values as loaded
        internal ExtendedPropertyCollection Ext = new ExtendedPropertyCollection();
        internal StoreRecord Record;                                                      // what the store returned

        internal ServiceObject(ExchangeService service) { Service = service; }
        public ExchangeService Service { get; internal set; }
        public virtual bool IsNew => Record == null;
        public bool IsDirty
        {
            get
            {
                if (IsNew) return true;
                Changes(out var set, out var removed, out var setExt);
                return set.Count > 0 || removed.Count > 0 || setExt.Count > 0;
            }
        }
        public ExtendedPropertyCollection ExtendedProperties => Ext;
        internal abstract string StoreType { get; }

        internal bool FirstClass;                                                         // loaded with FirstClassProperties
        internal T Get<T>(string name)
        {
            if (Props.TryGetValue(name, out var v)) return v == null ? default(T) : (T)v;
            bool requested = FirstClass || LoadedDefs.ContainsKey(name);
            if (IsNew || requested)
            {
                var t = typeof(T);
                if (!t.IsAbstract && (t == typeof(StringList) || t.Name.EndsWith("Collection") || t.Name.EndsWith("Dictionary")))
                {
                    var o = (T)Activator.CreateInstance(t, true);
                    Props[name] = o;
                    return o;
                }
                if (!t.IsValueType || Nullable.GetUnderlyingType(t) != null) return default(T);
                if (requested) throw new ServiceObjectPropertyException("This property was requested, but it wasn't returned by the server.", ServiceObjectSchema.Find(name));
            }
            throw new ServiceObjectPropertyException("You must load or assign this property before you can read its value.", ServiceObjectSchema.Find(name));
        }
        internal void Set(string name, object value) { Props[name] = value; if (!LoadedDefs.ContainsKey(name)) LoadedDefs[name] = ServiceObjectSchema.Find(name); }

        public bool TryGetProperty(PropertyDefinitionBase propertyDefinition, out object propertyValue)
        {
            propertyValue = null;
            if (propertyDefinition is ExtendedPropertyDefinition ed)
            {
                var e = Ext.Find(ed);
                if (e == null) return false;
                propertyValue = e.Value;
                return true;
            }
            if (propertyDefinition is IndexedPropertyDefinition ip)
            {
                if (!Props.TryGetValue(ip.Name, out var d) || d == null) return false;
                propertyValue = StoreQuery.IndexedValue(d, ip);
                return propertyValue != null;
            }
            var pd = (PropertyDefinition)propertyDefinition;
            if (pd.Name == "Id") { propertyValue = IdValue; return propertyValue != null; }
            return Props.TryGetValue(pd.Name, out propertyValue);
        }
        public bool TryGetProperty<T>(PropertyDefinitionBase propertyDefinition, out T propertyValue)
        {
            propertyValue = default(T);
            if (!TryGetProperty(propertyDefinition, out object v)) return false;
            if (v == null || v is T) { propertyValue = (T)v; return true; }
            try { propertyValue = (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)); return true; }
            catch (InvalidCastException) { throw new ArgumentException("Property definition type '" + v.GetType() + "' and type parameter '" + typeof(T) + "' aren't compatible."); }
        }
        public object this[PropertyDefinitionBase propertyDefinition]
        {
            get
            {
                if (TryGetProperty(propertyDefinition, out object v)) return v;
                throw new ServiceObjectPropertyException("You must load or assign this property before you can read its value.", propertyDefinition);
            }
        }
        internal abstract ServiceId IdValue { get; }

        public Collection<PropertyDefinitionBase> GetLoadedPropertyDefinitions()
        {
            var c = new Collection<PropertyDefinitionBase>();
            foreach (var d in LoadedDefs.Values) c.Add(d);
            foreach (var e in Ext) if (!c.Contains(e.PropertyDefinition)) c.Add(e.PropertyDefinition);
            return c;
        }

        // Fills the object from a store record, keeping only what the property set asks for.
        internal void Fill(StoreRecord rec, PropertySet ps, bool forFind)
        {
            Record = rec;
            Props.Clear(); LoadedDefs.Clear(); Ext = new ExtendedPropertyCollection();
            FirstClass = (ps ?? PropertySet.FirstClassProperties).BasePropertySet == BasePropertySet.FirstClassProperties;
            StoreQuery.Project(rec, ps ?? PropertySet.FirstClassProperties, forFind, Props, LoadedDefs, Ext);
            AfterFill();
            Snapshot = StoreCodec.Snapshot(Props, Ext);
        }
        internal virtual void AfterFill() { }
        // After a create the object keeps what it was given, now unchanged, and gets its id.
        internal void Saved(StoreRecord rec)
        {
            Record = rec;
            foreach (var k in Props.Keys.ToList()) if (!LoadedDefs.ContainsKey(k)) LoadedDefs[k] = ServiceObjectSchema.Find(k);
            AfterFill();
            Snapshot = StoreCodec.Snapshot(Props, Ext);
        }

        public void Load() => Load(PropertySet.FirstClassProperties);
        public void Load(PropertySet propertySet)
        {
            if (IsNew) throw new InvalidOperationException("This operation can't be performed because this service object doesn't have an Id.");
            var rec = Reread();
            Fill(rec, propertySet, false);
        }
        internal abstract StoreRecord Reread();

        // The changes made since the object was loaded: properties set or changed, extended properties set or removed.
        internal void Changes(out Dictionary<string, object> set, out List<string> removedExt, out Dictionary<string, ExtendedProperty> setExt)
        {
            set = new Dictionary<string, object>();
            foreach (var kv in Props)
                if (!StoreQuery.ReadOnly.Contains(kv.Key) && (Snapshot.TryGetValue(kv.Key, out var s) ? s != StoreCodec.EncodeString(kv.Value)
                    : !(kv.Value is System.Collections.IEnumerable e && !(kv.Value is string) && !e.Cast<object>().Any())))
                    set[kv.Key] = kv.Value;
            setExt = new Dictionary<string, ExtendedProperty>();
            removedExt = new List<string>();
            var now = new HashSet<string>();
            foreach (var e in Ext)
            {
                var k = "ext:" + e.PropertyDefinition.Key;
                now.Add(k);
                if (!Snapshot.TryGetValue(k, out var s) || s != StoreCodec.EncodeString(e.Value)) setExt[e.PropertyDefinition.Key] = e;
            }
            foreach (var k in Snapshot.Keys) if (k.StartsWith("ext:") && !now.Contains(k)) removedExt.Add(k.Substring(4));
        }
    }

    // ---------------------------------------------------------------- items

    public class Item : ServiceObject
    {
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        static Item()
        {
            foreach (var t in new[] { typeof(Item), typeof(Contact), typeof(ContactGroup), typeof(Appointment), typeof(Task), typeof(EmailMessage), typeof(PostItem), typeof(MeetingMessage), typeof(MeetingRequest), typeof(MeetingResponse), typeof(MeetingCancellation) })
                Types[t.Name] = t;
        }

        public Item(ExchangeService service) : base(service) { }
        internal override string StoreType => GetType().Name;
        internal virtual string DefaultItemClass => "IPM.Item";
        internal override ServiceId IdValue => Id;

        internal static Item FromRecord(ExchangeService service, StoreRecord rec, PropertySet ps, bool forFind = false)
        {
            var item = (Item)Activator.CreateInstance(Types.TryGetValue(rec.Type, out var t) ? t : typeof(Item), service);
            item.Fill(rec, ps, forFind);
            return item;
        }
        internal static TItem Bind<TItem>(ExchangeService service, ItemId id, PropertySet ps) where TItem : Item
        {
            var rec = service.Store.GetItem(id?.UniqueId);
            var item = FromRecord(service, rec, ps);
            if (!(item is TItem t))
                throw new ServiceLocalException("The item type returned by the service (" + item.GetType().Name + ") isn't compatible with the requested item type (" + typeof(TItem).Name + ").");
            return t;
        }
        internal override StoreRecord Reread() => Service.Store.GetItem(Id.UniqueId);
        internal override void AfterFill()
        {
            if (Props.TryGetValue("Attachments", out var a) && a is AttachmentCollection ac)
            {
                ac.Owner = this;
                foreach (var x in ac) x.Owner = this;
            }
        }

        // The whole item as a store record (what is set in the object); used for new items and item attachments.
        internal StoreRecord ToRecord(bool all)
        {
            var rec = new StoreRecord { Type = StoreType, Id = Record?.Id, ParentId = Record?.ParentId };
            foreach (var kv in Props) if (!StoreQuery.ReadOnly.Contains(kv.Key)) rec.Props[kv.Key] = kv.Value;
            if (!rec.Props.ContainsKey("ItemClass")) rec.Props["ItemClass"] = DefaultItemClass;
            foreach (var e in Ext) rec.Ext[e.PropertyDefinition.Key] = e;
            FlushAttachments(rec.Props);
            return rec;
        }
        static void FlushAttachments(Dictionary<string, object> props)
        {
            if (props.TryGetValue("Attachments", out var a) && a is AttachmentCollection ac)
                foreach (var ia in ac.OfType<ItemAttachment>()) ia.Flush();
        }

        public static Item Bind(ExchangeService service, ItemId id) => Bind<Item>(service, id, PropertySet.FirstClassProperties);
        public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<Item>(service, id, propertySet);

        public ItemId Id => Record == null ? null : new ItemId(Record.Id) { ChangeKey = Record.Version.ToString() };
        public FolderId ParentFolderId => Props.ContainsKey("ParentFolderId") ? (FolderId)Props["ParentFolderId"] : Get<FolderId>("ParentFolderId");
        public override bool IsNew => base.IsNew;
        public AttachmentCollection Attachments { get { var a = Get<AttachmentCollection>("Attachments"); if (a != null) a.Owner = this; return a; } }
        public MessageBody Body { get => Get<MessageBody>("Body"); set => Set("Body", value); }
        public StringList Categories { get => Get<StringList>("Categories"); set => Set("Categories", value); }
        public string Culture { get => Get<string>("Culture"); set => Set("Culture", value); }
        public DateTime DateTimeCreated => Get<DateTime>("DateTimeCreated");
        public DateTime DateTimeReceived => Get<DateTime>("DateTimeReceived");
        public DateTime DateTimeSent => Get<DateTime>("DateTimeSent");
        public string DisplayCc => Get<string>("DisplayCc");
        public string DisplayTo => Get<string>("DisplayTo");
        public bool HasAttachments => Get<bool>("HasAttachments");
        public string InReplyTo { get => Get<string>("InReplyTo"); set => Set("InReplyTo", value); }
        public InternetMessageHeaderCollection InternetMessageHeaders => Get<InternetMessageHeaderCollection>("InternetMessageHeaders");
        public bool IsDraft => Props.TryGetValue("IsDraft", out var v) ? (bool)v : IsNew || Get<bool>("IsDraft");
        public bool IsReminderSet { get => Get<bool>("IsReminderSet"); set => Set("IsReminderSet", value); }
        public bool IsUnmodified => Get<bool>("IsUnmodified");
        public string ItemClass { get => Get<string>("ItemClass"); set => Set("ItemClass", value); }
        public string LastModifiedName => Get<string>("LastModifiedName");
        public DateTime LastModifiedTime => Get<DateTime>("LastModifiedTime");
        public DateTime ReminderDueBy { get => Get<DateTime>("ReminderDueBy"); set => Set("ReminderDueBy", value); }
        public int ReminderMinutesBeforeStart { get => Get<int>("ReminderMinutesBeforeStart"); set => Set("ReminderMinutesBeforeStart", value); }
        public Sensitivity Sensitivity { get => Get<Sensitivity>("Sensitivity"); set => Set("Sensitivity", value); }
        public int Size => Get<int>("Size");
        public string Subject { get => Get<string>("Subject"); set => Set("Subject", value); }
        public byte[] MimeContent => Get<byte[]>("MimeContent");

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            Ext.Set(extendedPropertyDefinition, value);
        }
        public bool RemoveExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition) => Ext.Remove(extendedPropertyDefinition);

        public void Save() => Save((FolderId)null);
        public void Save(WellKnownFolderName parentFolderName) => Save(new FolderId(parentFolderName));
        public void Save(FolderId parentFolderId)
        {
            if (!IsNew) throw new InvalidOperationException("This operation can't be performed because this service object already has an ID. To update this service object, use the Update() method instead.");
            var folder = Service.ResolveFolder(parentFolderId ?? new FolderId(DefaultFolder));
            var rec = Service.Store.CreateItem(folder, ToRecord(true), Service.UserName);
            Saved(rec);
        }
        internal virtual WellKnownFolderName DefaultFolder => WellKnownFolderName.Drafts;

        public void Update(ConflictResolutionMode conflictResolutionMode) => Update(conflictResolutionMode, false);
        /// <summary>
        /// The suppressReadReceipts argument is ignored in this stub, whereas the real Update uses
        /// it to keep read receipts from being sent for the item.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode, bool suppressReadReceipts)
        {
            if (IsNew) throw new InvalidOperationException("This operation can't be performed because this service object doesn't have an Id.");
            FlushAttachments(Props);
            Changes(out var set, out var removed, out var setExt);
            var rec = Service.Store.UpdateItem(Record.Id, conflictResolutionMode == ConflictResolutionMode.AlwaysOverwrite ? (long?)null : Record.Version,
                conflictResolutionMode == ConflictResolutionMode.NeverOverwrite, set, setExt, removed, Service.UserName);
            Record = rec;
            Snapshot = StoreCodec.Snapshot(Props, Ext);
        }

        public void Delete(DeleteMode deleteMode) => Delete(deleteMode, false);
        /// <summary>
        /// The suppressReadReceipts argument is ignored in this stub, whereas the real Delete uses
        /// it to keep read receipts from being sent for the deleted item.
        /// </summary>
        public void Delete(DeleteMode deleteMode, bool suppressReadReceipts)
        {
            if (IsNew) throw new InvalidOperationException("This operation can't be performed because this service object doesn't have an Id.");
            Service.Store.DeleteItem(Record.Id, deleteMode);
        }

        public Item Move(WellKnownFolderName destinationFolderName) => Move(new FolderId(destinationFolderName));
        /// <summary>
        /// This stub does not check IsNew first, so an unsaved item throws NullReferenceException
        /// on Record.Id. The real Move throws InvalidOperationException for an object without an
        /// Id.
        /// </summary>
        public Item Move(FolderId destinationFolderId)
        {
            var rec = Service.Store.MoveItem(Record.Id, Service.ResolveFolder(destinationFolderId), false);
            return FromRecord(Service, rec, PropertySet.IdOnly);
        }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Contact";
        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Contacts;
        public static new Contact Bind(ExchangeService service, ItemId id) => Bind<Contact>(service, id, PropertySet.FirstClassProperties);
        public static new Contact Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<Contact>(service, id, propertySet);

        public string Alias => Get<string>("Alias");
        public string AssistantName { get => Get<string>("AssistantName"); set => Set("AssistantName", value); }
        public DateTime? Birthday { get => Get<DateTime?>("Birthday"); set => Set("Birthday", value); }
        public string BusinessHomePage { get => Get<string>("BusinessHomePage"); set => Set("BusinessHomePage", value); }
        public StringList Children { get => Get<StringList>("Children"); set => Set("Children", value); }
        public StringList Companies { get => Get<StringList>("Companies"); set => Set("Companies", value); }
        public string CompanyName { get => Get<string>("CompanyName"); set => Set("CompanyName", value); }
        public string Department { get => Get<string>("Department"); set => Set("Department", value); }
        public string DisplayName { get => Get<string>("DisplayName"); set => Set("DisplayName", value); }
        public EmailAddressDictionary EmailAddresses => Get<EmailAddressDictionary>("EmailAddresses");
        public string FileAs { get => Get<string>("FileAs"); set => Set("FileAs", value); }
        public string Generation { get => Get<string>("Generation"); set => Set("Generation", value); }
        public string GivenName { get => Get<string>("GivenName"); set => Set("GivenName", value); }
        public bool HasPicture => Get<bool>("HasPicture");
        public ImAddressDictionary ImAddresses => Get<ImAddressDictionary>("ImAddresses");
        public string Initials { get => Get<string>("Initials"); set => Set("Initials", value); }
        public string JobTitle { get => Get<string>("JobTitle"); set => Set("JobTitle", value); }
        public string Manager { get => Get<string>("Manager"); set => Set("Manager", value); }
        public string MiddleName { get => Get<string>("MiddleName"); set => Set("MiddleName", value); }
        public string Mileage { get => Get<string>("Mileage"); set => Set("Mileage", value); }
        public string NickName { get => Get<string>("NickName"); set => Set("NickName", value); }
        public string OfficeLocation { get => Get<string>("OfficeLocation"); set => Set("OfficeLocation", value); }
        public PhoneNumberDictionary PhoneNumbers => Get<PhoneNumberDictionary>("PhoneNumbers");
        public PhysicalAddressDictionary PhysicalAddresses => Get<PhysicalAddressDictionary>("PhysicalAddresses");
        public PhysicalAddressIndex? PostalAddressIndex { get => Get<PhysicalAddressIndex?>("PostalAddressIndex"); set => Set("PostalAddressIndex", value); }
        public string Profession { get => Get<string>("Profession"); set => Set("Profession", value); }
        public string SpouseName { get => Get<string>("SpouseName"); set => Set("SpouseName", value); }
        public string Surname { get => Get<string>("Surname"); set => Set("Surname", value); }
        public DateTime? WeddingAnniversary { get => Get<DateTime?>("WeddingAnniversary"); set => Set("WeddingAnniversary", value); }

        public void SetContactPicture(string fileName)
        {
            RemoveContactPicture();
            var a = Attachments.AddFileAttachment("ContactPicture.jpg", fileName);
            a.IsContactPhoto = true;
            Set("HasPicture", true);
        }
        public void RemoveContactPicture()
        {
            foreach (var a in Attachments.OfType<FileAttachment>().Where(a => a.IsContactPhoto).ToList()) Attachments.Remove(a);
            Set("HasPicture", false);
        }
    }

    public class ContactGroup : Item
    {
        public ContactGroup(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.DistList";
        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Contacts;
        public static new ContactGroup Bind(ExchangeService service, ItemId id) => Bind<ContactGroup>(service, id, PropertySet.FirstClassProperties);
        public static new ContactGroup Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<ContactGroup>(service, id, propertySet);
        public string DisplayName { get => Get<string>("DisplayName"); set => Set("DisplayName", value); }
        public string FileAs { get => Get<string>("FileAs"); set => Set("FileAs", value); }
        public GroupMemberCollection Members => Get<GroupMemberCollection>("Members");
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Appointment";
        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Calendar;
        public static new Appointment Bind(ExchangeService service, ItemId id) => Bind<Appointment>(service, id, PropertySet.FirstClassProperties);
        public static new Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<Appointment>(service, id, propertySet);

        public AppointmentType AppointmentType => Props.TryGetValue("AppointmentType", out var v) && v != null ? (AppointmentType)v
            : Props.ContainsKey("Recurrence") ? (Recurrence != null ? AppointmentType.RecurringMaster : AppointmentType.Single) : Get<AppointmentType>("AppointmentType");
        public DateTime Start { get => Get<DateTime>("Start"); set => Set("Start", value); }
        public DateTime End { get => Get<DateTime>("End"); set => Set("End", value); }
        public bool IsAllDayEvent { get => Get<bool>("IsAllDayEvent"); set => Set("IsAllDayEvent", value); }
        public bool IsMeeting => Get<bool>("IsMeeting");
        public bool IsResponseRequested { get => Get<bool>("IsResponseRequested"); set => Set("IsResponseRequested", value); }
        public LegacyFreeBusyStatus LegacyFreeBusyStatus { get => Get<LegacyFreeBusyStatus>("LegacyFreeBusyStatus"); set => Set("LegacyFreeBusyStatus", value); }
        public string Location { get => Get<string>("Location"); set => Set("Location", value); }
        public EmailAddress Organizer => Get<EmailAddress>("Organizer");
        public Recurrence Recurrence { get => Get<Recurrence>("Recurrence"); set => Set("Recurrence", value); }

        /// <summary>
        /// These three Save overloads ignore the send mode in this stub and send nothing to
        /// attendees. The real API sends or holds back meeting invitations according to the
        /// SendInvitationsMode given.
        /// </summary>
        public void Save(SendInvitationsMode sendInvitationsMode) => Save((FolderId)null);
        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode) => Save(destinationFolderId);
        public void Save(WellKnownFolderName destinationFolderName, SendInvitationsMode sendInvitationsMode) => Save(new FolderId(destinationFolderName));
        /// <summary>
        /// The invitations-or-cancellations mode is ignored in this stub, which sends no meeting
        /// updates. The real API uses this mode to decide whether attendees are notified of the
        /// change.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode) => Update(conflictResolutionMode);
        /// <summary>
        /// The cancellations mode is ignored in this stub, which notifies no attendees. The real
        /// API uses this mode to decide whether meeting cancellations are sent when the appointment
        /// is deleted.
        /// </summary>
        public void Delete(DeleteMode deleteMode, SendCancellationsMode sendCancellationsMode) => Delete(deleteMode);
    }

    public class Task : Item
    {
        public Task(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Task";
        internal override WellKnownFolderName DefaultFolder => WellKnownFolderName.Tasks;
        public static new Task Bind(ExchangeService service, ItemId id) => Bind<Task>(service, id, PropertySet.FirstClassProperties);
        public static new Task Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<Task>(service, id, propertySet);
        public int? ActualWork { get => Get<int?>("ActualWork"); set => Set("ActualWork", value); }
        public string BillingInformation { get => Get<string>("BillingInformation"); set => Set("BillingInformation", value); }
        public StringList Companies { get => Get<StringList>("Companies"); set => Set("Companies", value); }
        public DateTime? CompleteDate { get => Get<DateTime?>("CompleteDate"); set => Set("CompleteDate", value); }
        public StringList Contacts { get => Get<StringList>("Contacts"); set => Set("Contacts", value); }
        public DateTime? DueDate { get => Get<DateTime?>("DueDate"); set => Set("DueDate", value); }
        public bool IsComplete => Props.TryGetValue("Status", out var s) ? (TaskStatus)s == TaskStatus.Completed : Get<bool>("IsComplete");
        public string Mileage { get => Get<string>("Mileage"); set => Set("Mileage", value); }
        public string Owner => Get<string>("Owner");
        public double PercentComplete { get => Get<double>("PercentComplete"); set => Set("PercentComplete", value); }
        public Recurrence Recurrence { get => Get<Recurrence>("Recurrence"); set => Set("Recurrence", value); }
        public DateTime? StartDate { get => Get<DateTime?>("StartDate"); set => Set("StartDate", value); }
        public TaskStatus Status { get => Get<TaskStatus>("Status"); set => Set("Status", value); }
        public int? TotalWork { get => Get<int?>("TotalWork"); set => Set("TotalWork", value); }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Note";
        public static new EmailMessage Bind(ExchangeService service, ItemId id) => Bind<EmailMessage>(service, id, PropertySet.FirstClassProperties);
        public static new EmailMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<EmailMessage>(service, id, propertySet);
        public EmailAddressCollection ToRecipients => Get<EmailAddressCollection>("ToRecipients");
        public EmailAddressCollection CcRecipients => Get<EmailAddressCollection>("CcRecipients");
        public EmailAddressCollection BccRecipients => Get<EmailAddressCollection>("BccRecipients");
        public EmailAddress From { get => Get<EmailAddress>("From"); set => Set("From", value); }
        public string InternetMessageId { get => Get<string>("InternetMessageId"); set => Set("InternetMessageId", value); }
        public bool IsRead { get => Get<bool>("IsRead"); set => Set("IsRead", value); }

        // Delivers a copy to every recipient that has a mailbox in the store (groups of the address list expanded).
        public void Send() => SendCore(null);
        public void SendAndSaveCopy() => SendCore(new FolderId(WellKnownFolderName.SentItems));
        public void SendAndSaveCopy(FolderId destinationFolderId) => SendCore(destinationFolderId);
        void SendCore(FolderId saveCopyIn)
        {
            if (!IsNew) Update(ConflictResolutionMode.AutoResolve);
            var rec = IsNew ? ToRecord(true) : Service.Store.GetItem(Record.Id);
            Service.Store.Send(Service.UserName, rec, saveCopyIn == null ? null : Service.ResolveFolder(saveCopyIn), IsNew ? null : Record.Id);
        }
    }

    public sealed class PostItem : Item
    {
        public PostItem(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Post";
        public static new PostItem Bind(ExchangeService service, ItemId id) => Bind<PostItem>(service, id, PropertySet.FirstClassProperties);
        public static new PostItem Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<PostItem>(service, id, propertySet);
        public EmailAddress From { get => Get<EmailAddress>("From"); set => Set("From", value); }
        public bool IsRead { get => Get<bool>("IsRead"); set => Set("IsRead", value); }
        public string References { get => Get<string>("References"); set => Set("References", value); }
    }

    public class MeetingMessage : EmailMessage
    {
        public MeetingMessage(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Schedule.Meeting";
        public static new MeetingMessage Bind(ExchangeService service, ItemId id) => Bind<MeetingMessage>(service, id, PropertySet.FirstClassProperties);
        public static new MeetingMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<MeetingMessage>(service, id, propertySet);
    }
    public class MeetingRequest : MeetingMessage
    {
        public MeetingRequest(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Schedule.Meeting.Request";
        public static new MeetingRequest Bind(ExchangeService service, ItemId id) => Bind<MeetingRequest>(service, id, PropertySet.FirstClassProperties);
        public static new MeetingRequest Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<MeetingRequest>(service, id, propertySet);
    }
    public class MeetingResponse : MeetingMessage
    {
        public MeetingResponse(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Schedule.Meeting.Resp";
        public static new MeetingResponse Bind(ExchangeService service, ItemId id) => Bind<MeetingResponse>(service, id, PropertySet.FirstClassProperties);
        public static new MeetingResponse Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<MeetingResponse>(service, id, propertySet);
    }
    public class MeetingCancellation : MeetingMessage
    {
        public MeetingCancellation(ExchangeService service) : base(service) { }
        internal override string DefaultItemClass => "IPM.Schedule.Meeting.Canceled";
        public static new MeetingCancellation Bind(ExchangeService service, ItemId id) => Bind<MeetingCancellation>(service, id, PropertySet.FirstClassProperties);
        public static new MeetingCancellation Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Bind<MeetingCancellation>(service, id, propertySet);
    }

    // ---------------------------------------------------------------- folders

    public class Folder : ServiceObject
    {
        public Folder(ExchangeService service) : base(service) { }
        internal override string StoreType => GetType().Name;
        internal override ServiceId IdValue => Id;
        internal virtual string DefaultFolderClass => "IPF.Note";

        internal static Folder FromRecord(ExchangeService service, StoreRecord rec, PropertySet ps, bool forFind = false)
        {
            Folder f;
            switch (rec.Type)
            {
                case "CalendarFolder": f = new CalendarFolder(service); break;
                case "ContactsFolder": f = new ContactsFolder(service); break;
                case "TasksFolder": f = new TasksFolder(service); break;
                default: f = new Folder(service); break;
            }
            f.Fill(rec, ps, forFind);
            return f;
        }
        internal static TFolder Bind<TFolder>(ExchangeService service, FolderId id, PropertySet ps) where TFolder : Folder
        {
            var f = FromRecord(service, service.ResolveFolder(id), ps);
            if (!(f is TFolder t))
                throw new ServiceLocalException("The folder type returned by the service (" + f.GetType().Name + ") isn't compatible with the requested folder type (" + typeof(TFolder).Name + ").");
            return t;
        }
        internal override StoreRecord Reread() => Service.Store.GetFolder(Record.Id);

        public static Folder Bind(ExchangeService service, FolderId id) => Bind<Folder>(service, id, PropertySet.FirstClassProperties);
        public static Folder Bind(ExchangeService service, FolderId id, PropertySet propertySet) => Bind<Folder>(service, id, propertySet);
        public static Folder Bind(ExchangeService service, WellKnownFolderName name) => Bind<Folder>(service, new FolderId(name), PropertySet.FirstClassProperties);
        public static Folder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet) => Bind<Folder>(service, new FolderId(name), propertySet);

        public FolderId Id => Record == null ? null : new FolderId(Record.Id) { ChangeKey = Record.Version.ToString() };
        public FolderId ParentFolderId => Get<FolderId>("ParentFolderId");
        public int ChildFolderCount => Get<int>("ChildFolderCount");
        public string DisplayName { get => Get<string>("DisplayName"); set => Set("DisplayName", value); }
        public EffectiveRights EffectiveRights => Get<EffectiveRights>("EffectiveRights");
        public string FolderClass { get => Get<string>("FolderClass"); set => Set("FolderClass", value); }
        public int TotalCount => Get<int>("TotalCount");
        public WellKnownFolderName? WellKnownFolderName => Props.TryGetValue("WellKnownFolderName", out var v) ? (WellKnownFolderName?)v : Get<WellKnownFolderName?>("WellKnownFolderName");

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value) => Ext.Set(extendedPropertyDefinition, value);
        public bool RemoveExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition) => Ext.Remove(extendedPropertyDefinition);

        public void Save(WellKnownFolderName parentFolderName) => Save(new FolderId(parentFolderName));
        public void Save(FolderId parentFolderId)
        {
            if (!IsNew) throw new InvalidOperationException("This operation can't be performed because this service object already has an ID. To update this service object, use the Update() method instead.");
            var parent = Service.ResolveFolder(parentFolderId);
            var rec = new StoreRecord { Type = StoreType };
            foreach (var kv in Props) if (!StoreQuery.ReadOnly.Contains(kv.Key)) rec.Props[kv.Key] = kv.Value;
            if (!rec.Props.ContainsKey("FolderClass")) rec.Props["FolderClass"] = DefaultFolderClass;
            foreach (var e in Ext) rec.Ext[e.PropertyDefinition.Key] = e;
            Saved(Service.Store.CreateFolder(parent, rec));
        }
        public void Update()
        {
            Changes(out var set, out var removed, out var setExt);
            Record = Service.Store.UpdateFolder(Record.Id, set, setExt, removed);
            Snapshot = StoreCodec.Snapshot(Props, Ext);
        }
        /// <summary>
        /// This stub does not check IsNew first, so an unsaved folder throws NullReferenceException
        /// on Record.Id. The real Delete throws InvalidOperationException for an object without an
        /// Id.
        /// </summary>
        public void Delete(DeleteMode deleteMode) => Service.Store.DeleteFolder(Record.Id, deleteMode);

        public FindFoldersResults FindFolders(FolderView view) => Service.FindFolders(Id, view);
        public FindFoldersResults FindFolders(SearchFilter searchFilter, FolderView view) => Service.FindFolders(Id, searchFilter, view);
        public FindItemsResults<Item> FindItems(ItemView view) => Service.FindItems(Id, view);
        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view) => Service.FindItems(Id, searchFilter, view);
    }

    public class CalendarFolder : Folder
    {
        public CalendarFolder(ExchangeService service) : base(service) { }
        internal override string DefaultFolderClass => "IPF.Appointment";
        public static new CalendarFolder Bind(ExchangeService service, FolderId id) => Bind<CalendarFolder>(service, id, PropertySet.FirstClassProperties);
        public static new CalendarFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet) => Bind<CalendarFolder>(service, id, propertySet);
        public static new CalendarFolder Bind(ExchangeService service, WellKnownFolderName name) => Bind<CalendarFolder>(service, new FolderId(name), PropertySet.FirstClassProperties);
    }
    public class ContactsFolder : Folder
    {
        public ContactsFolder(ExchangeService service) : base(service) { }
        internal override string DefaultFolderClass => "IPF.Contact";
        public static new ContactsFolder Bind(ExchangeService service, FolderId id) => Bind<ContactsFolder>(service, id, PropertySet.FirstClassProperties);
        public static new ContactsFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet) => Bind<ContactsFolder>(service, id, propertySet);
        public static new ContactsFolder Bind(ExchangeService service, WellKnownFolderName name) => Bind<ContactsFolder>(service, new FolderId(name), PropertySet.FirstClassProperties);
    }
    public class TasksFolder : Folder
    {
        public TasksFolder(ExchangeService service) : base(service) { }
        internal override string DefaultFolderClass => "IPF.Task";
        public static new TasksFolder Bind(ExchangeService service, FolderId id) => Bind<TasksFolder>(service, id, PropertySet.FirstClassProperties);
        public static new TasksFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet) => Bind<TasksFolder>(service, id, propertySet);
        public static new TasksFolder Bind(ExchangeService service, WellKnownFolderName name) => Bind<TasksFolder>(service, new FolderId(name), PropertySet.FirstClassProperties);
    }

    // A named configuration object stored with a folder; only its XmlData is kept here.
    public class UserConfiguration
    {
        readonly ExchangeService service;
        StoreRecord folder;
        public UserConfiguration(ExchangeService service) { this.service = service; }
        public string Name { get; private set; }
        public byte[] XmlData { get; set; }
        public FolderId ParentFolderId => folder == null ? null : new FolderId(folder.Id);

        public static UserConfiguration Bind(ExchangeService service, string name, WellKnownFolderName parentFolderName, UserConfigurationProperties properties)
            => Bind(service, name, new FolderId(parentFolderName), properties);
        public static UserConfiguration Bind(ExchangeService service, string name, FolderId parentFolderId, UserConfigurationProperties properties)
        {
            var folder = service.ResolveFolder(parentFolderId);
            var data = service.Store.GetConfiguration(folder, name);
            if (data == null) throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorItemNotFound, "The specified object was not found in the store."));
            return new UserConfiguration(service) { folder = folder, Name = name, XmlData = (properties & UserConfigurationProperties.XmlData) != 0 ? data : null };
        }
        public void Save(string name, WellKnownFolderName parentFolderName) => Save(name, new FolderId(parentFolderName));
        public void Save(string name, FolderId parentFolderId)
        {
            var f = service.ResolveFolder(parentFolderId);
            if (service.Store.GetConfiguration(f, name) != null)
                throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorItemSavePropertyError, "An object with this name already exists."));
            folder = f; Name = name;
            service.Store.SetConfiguration(f, name, XmlData ?? new byte[0]);
        }
        public void Update()
        {
            if (folder == null) throw new InvalidOperationException("This operation can't be performed because this service object doesn't have an Id.");
            service.Store.SetConfiguration(folder, Name, XmlData ?? new byte[0]);
        }
        public void Delete() { if (folder != null) service.Store.DeleteConfiguration(folder, Name); }
        /// <summary>
        /// The properties argument is ignored in this stub, which always reloads XmlData, whereas
        /// the real Load fetches only the parts the flags ask for.
        /// </summary>
        public void Load(UserConfigurationProperties properties)
        {
            XmlData = service.Store.GetConfiguration(folder, Name) ?? throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorItemNotFound, "The specified object was not found in the store."));
        }
    }
}
