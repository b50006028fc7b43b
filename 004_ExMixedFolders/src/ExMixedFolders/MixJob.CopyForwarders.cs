// The obfuscated calls of the copy helpers MixAppointment / MixMeetingMessage (MixJob.MixItemKinds.cs) and CopyTaskChanges
// (MixJob.Tasks.cs) whose definitions are missing: each forwards to the EWS member its call site reads or writes.
// (MixJob.ItemForwarders/.RecipientForwarders.cs hold readable twins of several of them but stay out of the build.)
using System;
using System.Globalization;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.PropertyInformation;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        // strings and values
        private static bool TextNotEquals(object a, object b) => !string.Equals(a as string, b as string);
        /// <summary>
        /// A non-string value counts as empty because `as` yields null. The same holds in
        /// TextNotEquals, where two non-string values compare as equal.
        /// </summary>
        private static bool IsNullOrEmptyText(object text) => string.IsNullOrEmpty(text as string);
        /// <summary>
        /// string.Concat turns null parts into empty text.
        /// </summary>
        private static object ConcatValues(object a, object b, object c) => string.Concat(a, b, c);
        private static object GetCurrentCulture() => CultureInfo.CurrentCulture;
        /// <summary>
        /// Throws InvalidCastException unless the argument is a CultureInfo.
        /// </summary>
        private static object GetTwoLetterIsoLanguageName(object culture) => ((CultureInfo)culture).TwoLetterISOLanguageName;
        /// <summary>
        /// Lists are compared by their ToString text, with a null list treated as the empty string.
        /// </summary>
        private static bool StringListsDiffer(StringList a, StringList b) => (a == null ? "" : a.ToString()) != (b == null ? "" : b.ToString());

        // item
        private static bool GetIsNew(Item item) => item.IsNew;
        private static object GetItemSubject(Item item) => item.Subject;
        /// <summary>
        /// Setters that take object cast to string: null passes through, and any other non-string
        /// throws InvalidCastException.
        /// </summary>
        private static void SetItemSubject(Item item, object subject) => item.Subject = (string)subject;
        private static object GetItemBody(Item item) => item.Body;
        /// <summary>
        /// The argument must be a MessageBody or null; other types throw on the cast.
        /// </summary>
        private static void SetItemBody(Item item, object body) => item.Body = (MessageBody)body;
        private static object ToMessageBody(object text) => new MessageBody((string)text);
        private static object GetItemCategories(Item item) => item.Categories;
        private static void SetItemCategories(Item item, object categories) => item.Categories = (StringList)categories;
        private static Sensitivity GetSensitivity(Item item) => item.Sensitivity;
        private static void SetSensitivity(Item item, Sensitivity value) => item.Sensitivity = value;
        /// <summary>
        /// Forwards straight to the item's extended property methods; the definition decides which
        /// property is touched.
        /// </summary>
        private static void SetItemExtendedProperty(Item item, ExtendedPropertyDefinition definition, object value) => item.SetExtendedProperty(definition, value);
        private static void RemoveItemExtendedProperty(Item item, ExtendedPropertyDefinition definition) => item.RemoveExtendedProperty(definition);
        private static object GetItemClass(Item item) => item.ItemClass;
        private static void SetItemClass(Item item, object itemClass) => item.ItemClass = (string)itemClass;
        private static bool GetItemIsReminderSet(Item item) => item.IsReminderSet;
        private static void SetItemIsReminderSet(Item item, bool value) => item.IsReminderSet = value;
        private static object GetItemInReplyTo(Item item) => item.InReplyTo;
        private static void SetItemInReplyTo(Item item, object value) => item.InReplyTo = (string)value;
        private static object GetItemCulture(Item item) => item.Culture;
        private static void SetItemCulture(Item item, object value) => item.Culture = (string)value;
        /// <summary>
        /// ReminderDueBy is read and written as a plain DateTime with no conversion here.
        /// </summary>
        private static DateTime GetReminderDueBy(Item item) => item.ReminderDueBy;
        private static void SetReminderDueBy(Item item, DateTime value) => item.ReminderDueBy = value;

        // appointment
        private static object GetAppointmentOrganizer(Appointment appointment) => appointment.Organizer;
        private static DateTime GetStart(Appointment appointment) => appointment.Start;
        /// <summary>
        /// Start and End are forwarded without validating their order.
        /// </summary>
        private static void SetStart(Appointment appointment, DateTime value) => appointment.Start = value;
        private static DateTime GetEnd(Appointment appointment) => appointment.End;
        private static void SetEnd(Appointment appointment, DateTime value) => appointment.End = value;
        private static object GetLocation(Appointment appointment) => appointment.Location;
        private static void SetLocation(Appointment appointment, object value) => appointment.Location = (string)value;
        private static LegacyFreeBusyStatus GetLegacyFreeBusyStatus(Appointment appointment) => appointment.LegacyFreeBusyStatus;
        private static void SetLegacyFreeBusyStatus(Appointment appointment, LegacyFreeBusyStatus value) => appointment.LegacyFreeBusyStatus = value;

        // message and addresses
        private static object GetFrom(EmailMessage message) => message.From;
        /// <summary>
        /// Replaces the sender with the given address object as is.
        /// </summary>
        private static void SetFrom(EmailMessage message, EmailAddress from) => message.From = from;
        private static object GetToRecipients(EmailMessage message) => message.ToRecipients;
        private static object GetCcRecipients(EmailMessage message) => message.CcRecipients;
        private static object GetBccRecipients(EmailMessage message) => message.BccRecipients;
        /// <summary>
        /// The object must be an EmailAddressCollection, such as the ones returned by
        /// GetToRecipients, GetCcRecipients and GetBccRecipients.
        /// </summary>
        private static void ClearRecipients(object recipients) => ((EmailAddressCollection)recipients).Clear();
        private static void AddRecipient(object recipients, EmailAddress address) => ((EmailAddressCollection)recipients).Add(address);
        /// <summary>
        /// These accessors cast to EmailAddress and throw for any other type.
        /// </summary>
        private static object GetAddressName(object address) => ((EmailAddress)address).Name;
        private static object GetAddress(object address) => ((EmailAddress)address).Address;
        private static object GetRoutingType(object address) => ((EmailAddress)address).RoutingType;
        /// <summary>
        /// Assigns the id to the given address object itself.
        /// </summary>
        private static void SetAddressId(EmailAddress address, ItemId id) => address.Id = id;

        // task
        private static object GetBillingInformation(Task task) => task.BillingInformation;
        /// <summary>
        /// Same string cast rule as the item setters.
        /// </summary>
        private static void SetBillingInformation(Task task, object value) => task.BillingInformation = (string)value;
        private static StringList GetCompanies(Task task) => task.Companies;
        private static void SetCompanies(Task task, StringList value) => task.Companies = value;
        /// <summary>
        /// PercentComplete is forwarded as a double without range checks here.
        /// </summary>
        private static double GetPercentComplete(Task task) => task.PercentComplete;
        private static void SetPercentComplete(Task task, double value) => task.PercentComplete = value;
        private static object GetMileage(Task task) => task.Mileage;
        private static void SetMileage(Task task, object value) => task.Mileage = (string)value;
        private static StringList GetContacts(Task task) => task.Contacts;
        private static void SetContacts(Task task, StringList value) => task.Contacts = value;
        /// <summary>
        /// The Recurrence object is assigned as given.
        /// </summary>
        private static Recurrence GetRecurrence(Task task) => task.Recurrence;
        private static void SetRecurrence(Task task, Recurrence value) => task.Recurrence = value;
        private static TaskStatus GetTaskStatus(Task task) => task.Status;
        private static void SetTaskStatus(Task task, TaskStatus value) => task.Status = value;
    }
}
