// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices 2.2): ids, mailboxes, property definitions,
// property sets, schemas and the complex property values (addresses, bodies, dictionaries, attachments ...).
// Written from the callers in 002/004. Complex values keep their data in a name/value bag so that the store
// (Store.cs) can write any of them to disk and read it back losslessly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Exchange.WebServices.StandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ServiceId
    {
        internal ServiceId() { }
        internal ServiceId(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; internal set; }
        public string ChangeKey { get; internal set; }
        public override string ToString() => UniqueId;
        public override bool Equals(object obj) => obj is ServiceId o && o.GetType() == GetType() && UniqueId != null && o.UniqueId == UniqueId;
        public override int GetHashCode() => UniqueId == null ? 0 : UniqueId.GetHashCode();
    }

    public class ItemId : ServiceId
    {
        public ItemId(string uniqueId) : base(uniqueId) { }
        public static implicit operator ItemId(string uniqueId) => new ItemId(uniqueId);
    }

    public class AlternateId
    {
        public AlternateId() { }
        public AlternateId(IdFormat format, string id, string mailbox) { Format = format; UniqueId = id; Mailbox = mailbox; }
        public IdFormat Format { get; set; }
        public string UniqueId { get; set; }
        public string Mailbox { get; set; }
    }
    public enum IdFormat { EwsLegacyId, EwsId, EntryId, HexEntryId, StoreId, OwaId }

    public sealed class FolderId : ServiceId
    {
        public FolderId(string uniqueId) : base(uniqueId) { }
        public FolderId(WellKnownFolderName folderName) { FolderName = folderName; }
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox) { FolderName = folderName; Mailbox = mailbox; }
        public WellKnownFolderName? FolderName { get; private set; }
        public Mailbox Mailbox { get; private set; }
        public static implicit operator FolderId(string uniqueId) => new FolderId(uniqueId);
        public static implicit operator FolderId(WellKnownFolderName folderName) => new FolderId(folderName);
        public override string ToString()
        {
            if (UniqueId != null) return UniqueId;
            return Mailbox == null ? FolderName.ToString() : FolderName + " (" + Mailbox + ")";
        }
        public override bool Equals(object obj)
        {
            if (!(obj is FolderId o)) return false;
            if (UniqueId != null || o.UniqueId != null) return UniqueId == o.UniqueId;
            return FolderName == o.FolderName && string.Equals(Mailbox?.Address, o.Mailbox?.Address, StringComparison.OrdinalIgnoreCase);
        }
        public override int GetHashCode() => UniqueId != null ? UniqueId.GetHashCode() : (FolderName ?? 0).GetHashCode();
    }

    public class Mailbox
    {
        public Mailbox() { }
        public Mailbox(string smtpAddress) { Address = smtpAddress; }
        public Mailbox(string address, string routingType) { Address = address; RoutingType = routingType; }
        public string Address { get; set; }
        public string RoutingType { get; set; }
        public static implicit operator Mailbox(string smtpAddress) => new Mailbox(smtpAddress);
        public override string ToString() => Address;
    }

    // ---------------------------------------------------------------- property definitions

    public abstract class PropertyDefinitionBase
    {
        public abstract Type Type { get; }
        internal abstract string Key { get; }
        public override string ToString() => Key;
    }

    public abstract class ServiceObjectPropertyDefinition : PropertyDefinitionBase { }

    public class PropertyDefinition : ServiceObjectPropertyDefinition
    {
        readonly Type type;
        internal PropertyDefinition(string name, Type type) { Name = name; this.type = type; }
        public string Name { get; }
        public override Type Type => type;
        internal override string Key => Name;
        public override string ToString() => Name;
    }

    // A property read from one entry of a dictionary property (ContactSchema.EmailAddress1, BusinessAddressCity ...).
    public sealed class IndexedPropertyDefinition : ServiceObjectPropertyDefinition
    {
        internal IndexedPropertyDefinition(string name, object index, string field) { Name = name; Index = index; Field = field; }
        public string Name { get; }
        internal object Index { get; }
        internal string Field { get; }
        public override Type Type => typeof(string);
        internal override string Key => Name + ":" + Index + (Field == null ? "" : "." + Field);
        public override string ToString() => Key;
        public override bool Equals(object obj) => obj is IndexedPropertyDefinition o && o.Key == Key;
        public override int GetHashCode() => Key.GetHashCode();
    }

    public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        static readonly Dictionary<DefaultExtendedPropertySet, Guid> SetGuids = new Dictionary<DefaultExtendedPropertySet, Guid>
        {
            { DefaultExtendedPropertySet.Meeting, new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305") },
            { DefaultExtendedPropertySet.Appointment, new Guid("00062002-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.Common, new Guid("00062008-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.PublicStrings, new Guid("00020329-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.Address, new Guid("00062004-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.InternetHeaders, new Guid("00020386-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.CalendarAssistant, new Guid("11000E07-B51B-40D6-AF21-CAA85EDAB1D0") },
            { DefaultExtendedPropertySet.UnifiedMessaging, new Guid("4442858E-A9E3-4E80-B900-317A210CC15B") },
            { DefaultExtendedPropertySet.Task, new Guid("00062003-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.Sharing, new Guid("00062040-0000-0000-C000-000000000046") },
        };

        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType) { Tag = tag; MapiType = mapiType; }
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType mapiType) { PropertySet = propertySet; Name = name; MapiType = mapiType; }
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, int id, MapiPropertyType mapiType) { PropertySet = propertySet; Id = id; MapiType = mapiType; }
        public ExtendedPropertyDefinition(Guid propertySetId, string name, MapiPropertyType mapiType) { PropertySetId = propertySetId; Name = name; MapiType = mapiType; }
        public ExtendedPropertyDefinition(Guid propertySetId, int id, MapiPropertyType mapiType) { PropertySetId = propertySetId; Id = id; MapiType = mapiType; }

        public int? Tag { get; }
        public int? Id { get; }
        public string Name { get; }
        public DefaultExtendedPropertySet? PropertySet { get; }
        public Guid? PropertySetId { get; }
        public MapiPropertyType MapiType { get; }
        public override Type Type => MapiTypeToClr(MapiType);

        internal Guid? SetGuid => PropertySetId ?? (PropertySet.HasValue ? SetGuids[PropertySet.Value] : (Guid?)null);
        // The identity of the property in the store: "t:<tag>" or "g:<set guid>:n:<name>" / "g:<set guid>:i:<id>".
        internal override string Key => Tag.HasValue ? "t:" + Tag.Value.ToString("x4")
            : "g:" + SetGuid.Value.ToString("D") + (Name != null ? ":n:" + Name : ":i:" + Id);
        internal static ExtendedPropertyDefinition FromKey(string key, MapiPropertyType type)
        {
            if (key.StartsWith("t:")) return new ExtendedPropertyDefinition(Convert.ToInt32(key.Substring(2), 16), type);
            var guid = new Guid(key.Substring(2, 36));
            var rest = key.Substring(39);
            return rest.StartsWith("n:") ? new ExtendedPropertyDefinition(guid, rest.Substring(2), type) : new ExtendedPropertyDefinition(guid, int.Parse(rest.Substring(2)), type);
        }

        internal static Type MapiTypeToClr(MapiPropertyType t)
        {
            switch (t)
            {
                case MapiPropertyType.Binary: case MapiPropertyType.Object: return typeof(byte[]);
                case MapiPropertyType.BinaryArray: case MapiPropertyType.ObjectArray: return typeof(byte[][]);
                case MapiPropertyType.Boolean: return typeof(bool);
                case MapiPropertyType.CLSID: return typeof(Guid);
                case MapiPropertyType.CLSIDArray: return typeof(Guid[]);
                case MapiPropertyType.Currency: case MapiPropertyType.Long: return typeof(long);
                case MapiPropertyType.CurrencyArray: case MapiPropertyType.LongArray: return typeof(long[]);
                case MapiPropertyType.Double: case MapiPropertyType.ApplicationTime: return typeof(double);
                case MapiPropertyType.DoubleArray: case MapiPropertyType.ApplicationTimeArray: return typeof(double[]);
                case MapiPropertyType.Float: return typeof(float);
                case MapiPropertyType.FloatArray: return typeof(float[]);
                case MapiPropertyType.Integer: case MapiPropertyType.Error: return typeof(int);
                case MapiPropertyType.IntegerArray: return typeof(int[]);
                case MapiPropertyType.Short: return typeof(short);
                case MapiPropertyType.ShortArray: return typeof(short[]);
                case MapiPropertyType.SystemTime: return typeof(DateTime);
                case MapiPropertyType.SystemTimeArray: return typeof(DateTime[]);
                case MapiPropertyType.StringArray: return typeof(string[]);
                default: return typeof(string);
            }
        }

        public override bool Equals(object obj) => obj is ExtendedPropertyDefinition o && o.Key == Key;
        public override int GetHashCode() => Key.GetHashCode();
        public static bool operator ==(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b) => !(a == b);
    }

    public sealed class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        readonly List<PropertyDefinitionBase> props = new List<PropertyDefinitionBase>();
        /// <summary>
        /// These shared sets can be changed through Add, AddRange, Remove and Clear in this stub,
        /// and any such change reaches every later caller; in the EWS Managed API they are
        /// read-only and those calls throw InvalidOperationException.
        /// </summary>
        public static readonly PropertySet IdOnly = new PropertySet(BasePropertySet.IdOnly);
        public static readonly PropertySet FirstClassProperties = new PropertySet(BasePropertySet.FirstClassProperties);

        public PropertySet() : this(BasePropertySet.IdOnly) { }
        public PropertySet(BasePropertySet basePropertySet) { BasePropertySet = basePropertySet; }
        public PropertySet(params PropertyDefinitionBase[] additionalProperties) : this(BasePropertySet.IdOnly, additionalProperties) { }
        public PropertySet(IEnumerable<PropertyDefinitionBase> additionalProperties) : this(BasePropertySet.IdOnly, additionalProperties) { }
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties) : this(basePropertySet, (IEnumerable<PropertyDefinitionBase>)additionalProperties) { }
        public PropertySet(BasePropertySet basePropertySet, IEnumerable<PropertyDefinitionBase> additionalProperties)
        {
            BasePropertySet = basePropertySet;
            if (additionalProperties != null) AddRange(additionalProperties);
        }
        public static implicit operator PropertySet(BasePropertySet basePropertySet) => new PropertySet(basePropertySet);

        public BasePropertySet BasePropertySet { get; set; }
        public BodyType? RequestedBodyType { get; set; }
        public int Count => props.Count;
        public PropertyDefinitionBase this[int index] => props[index];
        public void Add(PropertyDefinitionBase property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (!Contains(property)) props.Add(property);
        }
        public void AddRange(IEnumerable<PropertyDefinitionBase> properties) { foreach (var p in properties.ToList()) Add(p); }
        public bool Contains(PropertyDefinitionBase property) => props.Any(p => p.Key == property.Key);
        public bool Remove(PropertyDefinitionBase property) => props.RemoveAll(p => p.Key == property.Key) > 0;
        public void Clear() => props.Clear();
        public IEnumerator<PropertyDefinitionBase> GetEnumerator() => props.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => props.GetEnumerator();
    }

    // ---------------------------------------------------------------- complex values

    // Base of every value with inner fields; the fields live in a bag the store serialises.
    public abstract class ComplexProperty
    {
        internal Dictionary<string, object> Bag = new Dictionary<string, object>();
        internal T G<T>(string n) => Bag.TryGetValue(n, out var v) && v != null ? (T)v : default(T);
        internal void S(string n, object v) { if (v == null) Bag.Remove(n); else Bag[n] = v; }
    }

    public abstract class ComplexPropertyCollection<TComplexProperty> : IEnumerable<TComplexProperty> where TComplexProperty : ComplexProperty
    {
        internal List<TComplexProperty> Items = new List<TComplexProperty>();
        public int Count => Items.Count;
        public TComplexProperty this[int index] => Items[index];
        public IEnumerator<TComplexProperty> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
        internal void AddItem(TComplexProperty p) => Items.Add(p);
    }

    public sealed class StringList : IEnumerable<string>
    {
        internal List<string> Items = new List<string>();
        public StringList() { }
        public StringList(IEnumerable<string> strings) { Items.AddRange(strings); }
        public int Count => Items.Count;
        public string this[int index] { get => Items[index]; set => Items[index] = value; }
        public void Add(string s) => Items.Add(s);
        public void AddRange(IEnumerable<string> strings) => Items.AddRange(strings);
        public bool Contains(string s) => Items.Contains(s);
        public bool Remove(string s) => Items.Remove(s);
        public void RemoveAt(int index) => Items.RemoveAt(index);
        public void Clear() => Items.Clear();
        public IEnumerator<string> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
        public override string ToString() => string.Join(",", Items);
    }

    public class EmailAddress : ComplexProperty
    {
        public EmailAddress() { }
        public EmailAddress(string smtpAddress) { Address = smtpAddress; }
        public EmailAddress(string name, string smtpAddress) { Name = name; Address = smtpAddress; }
        public EmailAddress(string name, string address, string routingType) { Name = name; Address = address; RoutingType = routingType; }
        public EmailAddress(string name, string address, string routingType, MailboxType mailboxType) : this(name, address, routingType) { MailboxType = mailboxType; }
        public string Name { get => G<string>("Name"); set => S("Name", value); }
        public string Address { get => G<string>("Address"); set => S("Address", value); }
        public string RoutingType { get => G<string>("RoutingType"); set => S("RoutingType", value); }
        public MailboxType? MailboxType { get => Bag.TryGetValue("MailboxType", out var v) ? (MailboxType?)v : null; set => S("MailboxType", value); }
        public ItemId Id { get => Bag.TryGetValue("Id", out var v) ? new ItemId((string)v) : null; set => S("Id", value?.UniqueId); }
        public static implicit operator EmailAddress(string smtpAddress) => new EmailAddress(smtpAddress);
        public override string ToString()
        {
            var a = string.IsNullOrEmpty(RoutingType) ? Address : RoutingType + ":" + Address;
            return string.IsNullOrEmpty(Name) ? a : Name + " <" + a + ">";
        }
    }

    public sealed class EmailAddressCollection : ComplexPropertyCollection<EmailAddress>
    {
        public void Add(EmailAddress emailAddress) => AddItem(emailAddress);
        public EmailAddress Add(string smtpAddress) { var e = new EmailAddress(smtpAddress); AddItem(e); return e; }
        public EmailAddress Add(string name, string smtpAddress) { var e = new EmailAddress(name, smtpAddress); AddItem(e); return e; }
        public void AddRange(IEnumerable<EmailAddress> emailAddresses) { foreach (var e in emailAddresses) AddItem(e); }
        public void AddRange(IEnumerable<string> smtpAddresses) { foreach (var e in smtpAddresses) Add(e); }
        public void Clear() => Items.Clear();
        public bool Remove(EmailAddress emailAddress) => Items.Remove(emailAddress);
        public void RemoveAt(int index) => Items.RemoveAt(index);
    }

    public class MessageBody : ComplexProperty
    {
        public MessageBody() { BodyType = BodyType.HTML; }
        public MessageBody(string text) : this(BodyType.HTML, text) { }
        public MessageBody(BodyType bodyType, string text) { BodyType = bodyType; Text = text; }
        public BodyType BodyType { get => G<BodyType>("BodyType"); set => Bag["BodyType"] = value; }
        public string Text { get => G<string>("Text"); set => S("Text", value); }
        public static implicit operator MessageBody(string textBody) => new MessageBody(BodyType.HTML, textBody);
        public static implicit operator string(MessageBody messageBody) => messageBody?.Text;
        public override string ToString() => Text ?? string.Empty;
    }

    public sealed class PhysicalAddressEntry : ComplexProperty
    {
        public string Street { get => G<string>("Street"); set => S("Street", value); }
        public string City { get => G<string>("City"); set => S("City", value); }
        public string State { get => G<string>("State"); set => S("State", value); }
        public string CountryOrRegion { get => G<string>("CountryOrRegion"); set => S("CountryOrRegion", value); }
        public string PostalCode { get => G<string>("PostalCode"); set => S("PostalCode", value); }
    }

    public abstract class DictionaryProperty<TKey, TEntry> : IEnumerable<KeyValuePair<TKey, TEntry>>
    {
        internal SortedDictionary<TKey, TEntry> Entries = new SortedDictionary<TKey, TEntry>();
        public bool Contains(TKey key) => Entries.ContainsKey(key);
        internal TEntry GetEntry(TKey key)
        {
            if (!Entries.TryGetValue(key, out var v)) throw new KeyNotFoundException("The given key was not present in the dictionary.");
            return v;
        }
        internal void SetEntry(TKey key, TEntry value) { if (value == null) Entries.Remove(key); else Entries[key] = value; }
        public IEnumerator<KeyValuePair<TKey, TEntry>> GetEnumerator() => Entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Entries.GetEnumerator();
    }

    public sealed class EmailAddressDictionary : DictionaryProperty<EmailAddressKey, EmailAddress>
    {
        public EmailAddress this[EmailAddressKey key] { get => GetEntry(key); set => SetEntry(key, value); }
        public bool TryGetValue(EmailAddressKey key, out EmailAddress emailAddress) => Entries.TryGetValue(key, out emailAddress);
        public void Remove(EmailAddressKey key) => Entries.Remove(key);
    }
    public sealed class ImAddressDictionary : DictionaryProperty<ImAddressKey, string>
    {
        public string this[ImAddressKey key] { get => GetEntry(key); set => SetEntry(key, value); }
        public bool TryGetValue(ImAddressKey key, out string imAddress) => Entries.TryGetValue(key, out imAddress);
    }
    public sealed class PhoneNumberDictionary : DictionaryProperty<PhoneNumberKey, string>
    {
        public string this[PhoneNumberKey key] { get => GetEntry(key); set => SetEntry(key, value); }
        public bool TryGetValue(PhoneNumberKey key, out string phoneNumber) => Entries.TryGetValue(key, out phoneNumber);
    }
    public sealed class PhysicalAddressDictionary : DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry>
    {
        public PhysicalAddressEntry this[PhysicalAddressKey key] { get => GetEntry(key); set => SetEntry(key, value); }
        public bool TryGetValue(PhysicalAddressKey key, out PhysicalAddressEntry physicalAddress) => Entries.TryGetValue(key, out physicalAddress);
    }

    public abstract class Recurrence : ComplexProperty
    {
        internal Recurrence() { }
        internal Recurrence(DateTime startDate) { StartDate = startDate; }
        public DateTime StartDate { get => G<DateTime>("StartDate"); set => Bag["StartDate"] = value; }
        internal DateTime? EndDate { get => Bag.TryGetValue("EndDate", out var v) ? (DateTime?)v : null; set => S("EndDate", value); }
        internal int? NumberOfOccurrences { get => Bag.TryGetValue("NumberOfOccurrences", out var v) ? (int?)v : null; set => S("NumberOfOccurrences", value); }
        public void NeverEnds() { Bag.Remove("EndDate"); Bag.Remove("NumberOfOccurrences"); }

        public sealed class YearlyPattern : Recurrence
        {
            public YearlyPattern() { }
            public YearlyPattern(DateTime startDate, Month month, int dayOfMonth) : base(startDate) { Month = month; DayOfMonth = dayOfMonth; }
            public Month Month { get => G<Month>("Month"); set => Bag["Month"] = value; }
            public int DayOfMonth { get => G<int>("DayOfMonth"); set => Bag["DayOfMonth"] = value; }
        }
    }

    public class GroupMember : ComplexProperty
    {
        public GroupMember() { }
        public GroupMember(string smtpAddress) { AddressInformation = new EmailAddress(null, smtpAddress, "SMTP", Data.MailboxType.OneOff); }
        public GroupMember(string name, string smtpAddress) { AddressInformation = new EmailAddress(name, smtpAddress, "SMTP", Data.MailboxType.OneOff); }
        public GroupMember(EmailAddress addressInformation) { AddressInformation = addressInformation; }
        public EmailAddress AddressInformation { get => G<EmailAddress>("AddressInformation"); private set => S("AddressInformation", value); }
    }

    public sealed class GroupMemberCollection : ComplexPropertyCollection<GroupMember>
    {
        public void Add(GroupMember member) => AddItem(member);
        public void Clear() => Items.Clear();
        public bool Remove(GroupMember member) => Items.Remove(member);
    }

    public sealed class InternetMessageHeader : ComplexProperty
    {
        public InternetMessageHeader() { }
        internal InternetMessageHeader(string name, string value) { Name = name; Value = value; }
        public string Name { get => G<string>("Name"); set => S("Name", value); }
        public string Value { get => G<string>("Value"); set => S("Value", value); }
        public override string ToString() => Name + "=" + Value;
    }
    public sealed class InternetMessageHeaderCollection : ComplexPropertyCollection<InternetMessageHeader>
    {
        public InternetMessageHeader Find(string name) => Items.FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class ExtendedProperty : ComplexProperty
    {
        internal ExtendedProperty(ExtendedPropertyDefinition definition, object value) { PropertyDefinition = definition; Value = value; }
        public ExtendedPropertyDefinition PropertyDefinition { get; }
        public object Value { get => G<object>("Value"); set => S("Value", value); }
    }
    public sealed class ExtendedPropertyCollection : ComplexPropertyCollection<ExtendedProperty>
    {
        internal ExtendedProperty Find(ExtendedPropertyDefinition d) => Items.FirstOrDefault(e => e.PropertyDefinition.Key == d.Key);
        internal void Set(ExtendedPropertyDefinition d, object value)
        {
            var e = Find(d);
            if (e == null) AddItem(new ExtendedProperty(d, value)); else e.Value = value;
        }
        internal bool Remove(ExtendedPropertyDefinition d) => Items.RemoveAll(e => e.PropertyDefinition.Key == d.Key) > 0;
    }

    // ---------------------------------------------------------------- attachments

    public abstract class Attachment : ComplexProperty
    {
        internal Item Owner;
        public string Id { get => G<string>("Id"); internal set => S("Id", value); }
        public string Name { get => G<string>("Name"); set => S("Name", value); }
        public string ContentType { get => G<string>("ContentType"); set => S("ContentType", value); }
        public string ContentId { get => G<string>("ContentId"); set => S("ContentId", value); }
        public string ContentLocation { get => G<string>("ContentLocation"); set => S("ContentLocation", value); }
        public bool IsInline { get => G<bool>("IsInline"); set => Bag["IsInline"] = value; }
        public int Size { get => G<int>("Size"); internal set => Bag["Size"] = value; }
        public DateTime LastModifiedTime { get => G<DateTime>("LastModifiedTime"); internal set => Bag["LastModifiedTime"] = value; }
        public ExchangeService Service => Owner?.Service;
        // The attachment is stored whole with its item; loading reads it again from the item in the store.
        public void Load()
        {
            if (Owner == null || Owner.IsNew || Id == null) return;
            var rec = Owner.Service.Store.GetItem(Owner.Id.UniqueId);
            var att = rec.Attachments()?.FirstOrDefault(a => a.Id == Id)
                ?? throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorItemNotFound, "The specified object was not found in the store."));
            Bag = new Dictionary<string, object>(att.Bag);
        }
    }

    public sealed class FileAttachment : Attachment
    {
        public string FileName { get => G<string>("FileName"); internal set => S("FileName", value); }
        public byte[] Content { get => G<byte[]>("Content"); internal set { S("Content", value); Size = value?.Length ?? 0; } }
        public bool IsContactPhoto { get => G<bool>("IsContactPhoto"); set => Bag["IsContactPhoto"] = value; }
        public void Load(Stream stream) { Load(); var c = Content ?? new byte[0]; stream.Write(c, 0, c.Length); }
        public void Load(string fileName) { Load(); File.WriteAllBytes(fileName, Content ?? new byte[0]); }
    }

    public class ItemAttachment : Attachment
    {
        // The attached item is kept as its store record; Item gives it as a typed object.
        internal StoreRecord Record { get => G<StoreRecord>("Item"); set => S("Item", value); }
        Item item;
        public Item Item
        {
            get
            {
                if (item == null && Record != null) item = Item.FromRecord(Owner?.Service, Record, null);
                return item;
            }
            internal set { item = value; }
        }
        internal void Flush() { if (item != null) Record = item.ToRecord(true); }
        public void Load(params PropertyDefinitionBase[] additionalProperties) { base.Load(); item = null; }
        public void Load(IEnumerable<PropertyDefinitionBase> additionalProperties) { base.Load(); item = null; }
    }

    public sealed class ItemAttachment<TItem> : ItemAttachment where TItem : Item
    {
        public new TItem Item => (TItem)base.Item;
    }

    public sealed class AttachmentCollection : ComplexPropertyCollection<Attachment>
    {
        internal Item Owner;
        T Add<T>(T a) where T : Attachment
        {
            a.Owner = Owner;
            // The stub gives every attachment an id and a modification time as soon as it is
            // added; in the EWS Managed API a new attachment has no Id until its item has been
            // saved.
            a.Id = Guid.NewGuid().ToString("N");
            a.LastModifiedTime = DateTime.UtcNow;
            AddItem(a);
            return a;
        }
        public FileAttachment AddFileAttachment(string fileName) => AddFileAttachment(Path.GetFileName(fileName), fileName);
        /// <summary>
        /// The file is read in full here, so a missing or unreadable file fails at this call; the
        /// EWS Managed API keeps only the file name and reads the file when the attachment is
        /// saved.
        /// </summary>
        public FileAttachment AddFileAttachment(string name, string fileName) => Add(new FileAttachment { Name = name, FileName = fileName, Content = File.ReadAllBytes(fileName) });
        public FileAttachment AddFileAttachment(string name, Stream contentStream)
        {
            // The stream is copied whole at once, so later writes to it are not seen; the EWS
            // Managed API keeps the stream and reads it when the attachment is saved.
            var ms = new MemoryStream();
            contentStream.CopyTo(ms);
            return Add(new FileAttachment { Name = name, Content = ms.ToArray() });
        }
        public FileAttachment AddFileAttachment(string name, byte[] content) => Add(new FileAttachment { Name = name, Content = content });
        public ItemAttachment<TItem> AddItemAttachment<TItem>() where TItem : Item
        {
            var a = Add(new ItemAttachment<TItem>());
            ((ItemAttachment)a).Item = (TItem)Activator.CreateInstance(typeof(TItem), Owner?.Service);
            return a;
        }
        public void Clear() => Items.Clear();
        public bool Remove(Attachment attachment) => Items.Remove(attachment);
        public void RemoveAt(int index) => Items.RemoveAt(index);
    }
}
