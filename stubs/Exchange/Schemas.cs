// Stand-in for the schema classes of the EWS Managed API (Microsoft.Exchange.WebServices 2.2): the property
// definitions the callers in 002/004 name. A property is known in the store by its name (the Name of the definition);
// the indexed ones (EmailAddress1, BusinessPhone, HomeAddressCity ...) read one entry of a dictionary property.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ServiceObjectSchema
    {
        internal static readonly Dictionary<string, PropertyDefinition> ByName = new Dictionary<string, PropertyDefinition>();
        internal static PropertyDefinition Def(string name, Type type)
        {
            lock (ByName)
            {
                var d = new PropertyDefinition(name, type);
                if (!ByName.ContainsKey(name)) ByName[name] = d;
                return d;
            }
        }
        internal static PropertyDefinition Find(string name)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ItemSchema).TypeHandle);
            foreach (var t in new[] { typeof(FolderSchema), typeof(AppointmentSchema), typeof(ContactSchema), typeof(ContactGroupSchema), typeof(EmailMessageSchema), typeof(PostItemSchema), typeof(TaskSchema) })
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            lock (ByName) return ByName.TryGetValue(name, out var d) ? d : Def(name, typeof(object));
        }
    }
    public class ItemSchema : ServiceObjectSchema
    {
        public static readonly PropertyDefinition ArchiveTag = Def("ArchiveTag", typeof(object));
        public static readonly PropertyDefinition Attachments = Def("Attachments", typeof(AttachmentCollection));
        public static readonly PropertyDefinition Body = Def("Body", typeof(MessageBody));
        public static readonly PropertyDefinition Categories = Def("Categories", typeof(StringList));
        public static readonly PropertyDefinition Culture = Def("Culture", typeof(string));
        public static readonly PropertyDefinition DateTimeCreated = Def("DateTimeCreated", typeof(DateTime));
        public static readonly PropertyDefinition DateTimeReceived = Def("DateTimeReceived", typeof(DateTime));
        public static readonly PropertyDefinition DateTimeSent = Def("DateTimeSent", typeof(DateTime));
        public static readonly PropertyDefinition DisplayCc = Def("DisplayCc", typeof(string));
        public static readonly PropertyDefinition DisplayTo = Def("DisplayTo", typeof(string));
        public static readonly PropertyDefinition Flag = Def("Flag", typeof(object));
        public static readonly PropertyDefinition HasAttachments = Def("HasAttachments", typeof(bool));
        public static readonly PropertyDefinition IconIndex = Def("IconIndex", typeof(int));
        public static readonly PropertyDefinition Id = Def("Id", typeof(ItemId));
        public static readonly PropertyDefinition Importance = Def("Importance", typeof(int));
        public static readonly PropertyDefinition InReplyTo = Def("InReplyTo", typeof(string));
        public static readonly PropertyDefinition InternetMessageHeaders = Def("InternetMessageHeaders", typeof(InternetMessageHeaderCollection));
        public static readonly PropertyDefinition IsAssociated = Def("IsAssociated", typeof(bool));
        public static readonly PropertyDefinition IsDraft = Def("IsDraft", typeof(bool));
        public static readonly PropertyDefinition IsFromMe = Def("IsFromMe", typeof(bool));
        public static readonly PropertyDefinition IsReminderSet = Def("IsReminderSet", typeof(bool));
        public static readonly PropertyDefinition IsResend = Def("IsResend", typeof(bool));
        public static readonly PropertyDefinition IsSubmitted = Def("IsSubmitted", typeof(bool));
        public static readonly PropertyDefinition IsUnmodified = Def("IsUnmodified", typeof(bool));
        public static readonly PropertyDefinition ItemClass = Def("ItemClass", typeof(string));
        public static readonly PropertyDefinition LastModifiedName = Def("LastModifiedName", typeof(string));
        public static readonly PropertyDefinition LastModifiedTime = Def("LastModifiedTime", typeof(DateTime));
        public static readonly PropertyDefinition MimeContent = Def("MimeContent", typeof(byte[]));
        public static readonly PropertyDefinition ParentFolderId = Def("ParentFolderId", typeof(FolderId));
        public static readonly PropertyDefinition ReminderDueBy = Def("ReminderDueBy", typeof(DateTime));
        public static readonly PropertyDefinition ReminderMinutesBeforeStart = Def("ReminderMinutesBeforeStart", typeof(int));
        public static readonly PropertyDefinition RetentionDate = Def("RetentionDate", typeof(DateTime?));
        public static readonly PropertyDefinition Sensitivity = Def("Sensitivity", typeof(Sensitivity));
        public static readonly PropertyDefinition Size = Def("Size", typeof(int));
        public static readonly PropertyDefinition Subject = Def("Subject", typeof(string));
        public static readonly PropertyDefinition TextBody = Def("TextBody", typeof(string));
    }
    public class FolderSchema : ServiceObjectSchema
    {
        public static readonly PropertyDefinition ChildFolderCount = Def("ChildFolderCount", typeof(int));
        public static readonly PropertyDefinition DisplayName = Def("DisplayName", typeof(string));
        public static readonly PropertyDefinition EffectiveRights = Def("EffectiveRights", typeof(EffectiveRights));
        public static readonly PropertyDefinition FolderClass = Def("FolderClass", typeof(string));
        /// <summary>
        /// Folder and item Ids both carry the name "Id" in this stub, so a lookup by name gives
        /// whichever registered first. In the library their XML names differ, FolderId and ItemId.
        /// </summary>
        public static readonly PropertyDefinition Id = Def("Id", typeof(FolderId));
        public static readonly PropertyDefinition ParentFolderId = Def("ParentFolderId", typeof(FolderId));
        public static readonly PropertyDefinition TotalCount = Def("TotalCount", typeof(int));
        public static readonly PropertyDefinition WellKnownFolderName = Def("WellKnownFolderName", typeof(WellKnownFolderName?));
    }
    public class AppointmentSchema : ItemSchema
    {
        public static readonly PropertyDefinition AdjacentMeetingCount = Def("AdjacentMeetingCount", typeof(int));
        public static readonly PropertyDefinition AdjacentMeetings = Def("AdjacentMeetings", typeof(object));
        public static readonly PropertyDefinition AllowNewTimeProposal = Def("AllowNewTimeProposal", typeof(bool));
        public static readonly PropertyDefinition AppointmentReplyTime = Def("AppointmentReplyTime", typeof(DateTime?));
        public static readonly PropertyDefinition AppointmentSequenceNumber = Def("AppointmentSequenceNumber", typeof(int));
        public static readonly PropertyDefinition AppointmentState = Def("AppointmentState", typeof(int));
        public static readonly PropertyDefinition AppointmentType = Def("AppointmentType", typeof(AppointmentType));
        public static readonly PropertyDefinition ConferenceType = Def("ConferenceType", typeof(int));
        public static readonly PropertyDefinition ConflictingMeetingCount = Def("ConflictingMeetingCount", typeof(int));
        public static readonly PropertyDefinition ConflictingMeetings = Def("ConflictingMeetings", typeof(object));
        public static readonly PropertyDefinition DeletedOccurrences = Def("DeletedOccurrences", typeof(object));
        public static readonly PropertyDefinition Duration = Def("Duration", typeof(TimeSpan));
        public static readonly PropertyDefinition End = Def("End", typeof(DateTime));
        public static readonly PropertyDefinition EndTimeZone = Def("EndTimeZone", typeof(object));
        public static readonly PropertyDefinition EnhancedLocation = Def("EnhancedLocation", typeof(object));
        public static readonly PropertyDefinition ICalDateTimeStamp = Def("ICalDateTimeStamp", typeof(DateTime?));
        public static readonly PropertyDefinition ICalRecurrenceId = Def("ICalRecurrenceId", typeof(string));
        public static readonly PropertyDefinition ICalUid = Def("ICalUid", typeof(string));
        public static readonly PropertyDefinition IsAllDayEvent = Def("IsAllDayEvent", typeof(bool));
        public static readonly PropertyDefinition IsCancelled = Def("IsCancelled", typeof(bool));
        public static readonly PropertyDefinition IsMeeting = Def("IsMeeting", typeof(bool));
        public static readonly PropertyDefinition IsOnlineMeeting = Def("IsOnlineMeeting", typeof(bool));
        public static readonly PropertyDefinition IsRecurring = Def("IsRecurring", typeof(bool));
        public static readonly PropertyDefinition IsResponseRequested = Def("IsResponseRequested", typeof(bool));
        public static readonly PropertyDefinition JoinOnlineMeetingUrl = Def("JoinOnlineMeetingUrl", typeof(string));
        public static readonly PropertyDefinition LegacyFreeBusyStatus = Def("LegacyFreeBusyStatus", typeof(LegacyFreeBusyStatus));
        public static readonly PropertyDefinition Location = Def("Location", typeof(string));
        public static readonly PropertyDefinition MeetingRequestWasSent = Def("MeetingRequestWasSent", typeof(bool));
        public static readonly PropertyDefinition MeetingWorkspaceUrl = Def("MeetingWorkspaceUrl", typeof(string));
        public static readonly PropertyDefinition ModifiedOccurrences = Def("ModifiedOccurrences", typeof(object));
        public static readonly PropertyDefinition MyResponseType = Def("MyResponseType", typeof(MeetingResponseType));
        public static readonly PropertyDefinition NetShowUrl = Def("NetShowUrl", typeof(string));
        public static readonly PropertyDefinition OnlineMeetingSettings = Def("OnlineMeetingSettings", typeof(object));
        public static readonly PropertyDefinition OptionalAttendees = Def("OptionalAttendees", typeof(object));
        public static readonly PropertyDefinition Organizer = Def("Organizer", typeof(EmailAddress));
        public static readonly PropertyDefinition OriginalStart = Def("OriginalStart", typeof(DateTime));
        public static readonly PropertyDefinition Recurrence = Def("Recurrence", typeof(Recurrence));
        public static readonly PropertyDefinition RequiredAttendees = Def("RequiredAttendees", typeof(object));
        public static readonly PropertyDefinition Resources = Def("Resources", typeof(object));
        public static readonly PropertyDefinition Start = Def("Start", typeof(DateTime));
        public static readonly PropertyDefinition StartTimeZone = Def("StartTimeZone", typeof(object));
        public static readonly PropertyDefinition TimeZone = Def("TimeZone", typeof(string));
        public static readonly PropertyDefinition When = Def("When", typeof(string));
    }
    public class ContactSchema : ItemSchema
    {
        public static readonly PropertyDefinition Alias = Def("Alias", typeof(string));
        public static readonly PropertyDefinition AssistantName = Def("AssistantName", typeof(string));
        public static readonly IndexedPropertyDefinition AssistantPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.AssistantPhone, null);
        public static readonly PropertyDefinition Birthday = Def("Birthday", typeof(DateTime?));
        public static readonly IndexedPropertyDefinition BusinessAddressCity = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Business, "City");
        public static readonly IndexedPropertyDefinition BusinessAddressCountryOrRegion = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Business, "CountryOrRegion");
        public static readonly IndexedPropertyDefinition BusinessAddressPostalCode = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Business, "PostalCode");
        public static readonly IndexedPropertyDefinition BusinessAddressState = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Business, "State");
        public static readonly IndexedPropertyDefinition BusinessAddressStreet = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Business, "Street");
        public static readonly IndexedPropertyDefinition BusinessFax = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.BusinessFax, null);
        public static readonly PropertyDefinition BusinessHomePage = Def("BusinessHomePage", typeof(string));
        public static readonly IndexedPropertyDefinition BusinessPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.BusinessPhone, null);
        public static readonly IndexedPropertyDefinition BusinessPhone2 = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.BusinessPhone2, null);
        public static readonly IndexedPropertyDefinition Callback = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.Callback, null);
        public static readonly IndexedPropertyDefinition CarPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.CarPhone, null);
        public static readonly PropertyDefinition Children = Def("Children", typeof(StringList));
        public static readonly PropertyDefinition Companies = Def("Companies", typeof(StringList));
        public static readonly IndexedPropertyDefinition CompanyMainPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.CompanyMainPhone, null);
        public static readonly PropertyDefinition CompanyName = Def("CompanyName", typeof(string));
        public static readonly PropertyDefinition CompleteName = Def("CompleteName", typeof(object));
        public static readonly PropertyDefinition ContactSource = Def("ContactSource", typeof(int?));
        public static readonly PropertyDefinition Department = Def("Department", typeof(string));
        public static readonly PropertyDefinition DirectReports = Def("DirectReports", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition DirectoryId = Def("DirectoryId", typeof(string));
        public static readonly PropertyDefinition DisplayName = Def("DisplayName", typeof(string));
        public static readonly IndexedPropertyDefinition EmailAddress1 = new IndexedPropertyDefinition("EmailAddresses", EmailAddressKey.EmailAddress1, null);
        public static readonly IndexedPropertyDefinition EmailAddress2 = new IndexedPropertyDefinition("EmailAddresses", EmailAddressKey.EmailAddress2, null);
        public static readonly IndexedPropertyDefinition EmailAddress3 = new IndexedPropertyDefinition("EmailAddresses", EmailAddressKey.EmailAddress3, null);
        public static readonly PropertyDefinition EmailAddresses = Def("EmailAddresses", typeof(EmailAddressDictionary));
        public static readonly PropertyDefinition FileAs = Def("FileAs", typeof(string));
        public static readonly PropertyDefinition FileAsMapping = Def("FileAsMapping", typeof(int));
        public static readonly PropertyDefinition Generation = Def("Generation", typeof(string));
        public static readonly PropertyDefinition GivenName = Def("GivenName", typeof(string));
        public static readonly PropertyDefinition HasPicture = Def("HasPicture", typeof(bool));
        public static readonly IndexedPropertyDefinition HomeAddressCity = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Home, "City");
        public static readonly IndexedPropertyDefinition HomeAddressCountryOrRegion = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Home, "CountryOrRegion");
        public static readonly IndexedPropertyDefinition HomeAddressPostalCode = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Home, "PostalCode");
        public static readonly IndexedPropertyDefinition HomeAddressState = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Home, "State");
        public static readonly IndexedPropertyDefinition HomeAddressStreet = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Home, "Street");
        public static readonly IndexedPropertyDefinition HomeFax = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.HomeFax, null);
        public static readonly IndexedPropertyDefinition HomePhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.HomePhone, null);
        public static readonly IndexedPropertyDefinition HomePhone2 = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.HomePhone2, null);
        public static readonly IndexedPropertyDefinition ImAddress1 = new IndexedPropertyDefinition("ImAddresses", ImAddressKey.ImAddress1, null);
        public static readonly IndexedPropertyDefinition ImAddress2 = new IndexedPropertyDefinition("ImAddresses", ImAddressKey.ImAddress2, null);
        public static readonly IndexedPropertyDefinition ImAddress3 = new IndexedPropertyDefinition("ImAddresses", ImAddressKey.ImAddress3, null);
        public static readonly PropertyDefinition ImAddresses = Def("ImAddresses", typeof(ImAddressDictionary));
        public static readonly PropertyDefinition Initials = Def("Initials", typeof(string));
        public static readonly IndexedPropertyDefinition Isdn = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.Isdn, null);
        public static readonly PropertyDefinition JobTitle = Def("JobTitle", typeof(string));
        public static readonly PropertyDefinition MSExchangeCertificate = Def("MSExchangeCertificate", typeof(object));
        public static readonly PropertyDefinition Manager = Def("Manager", typeof(string));
        public static readonly PropertyDefinition ManagerMailbox = Def("ManagerMailbox", typeof(EmailAddress));
        public static readonly PropertyDefinition MiddleName = Def("MiddleName", typeof(string));
        public static readonly PropertyDefinition Mileage = Def("Mileage", typeof(string));
        public static readonly IndexedPropertyDefinition MobilePhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.MobilePhone, null);
        public static readonly PropertyDefinition NickName = Def("NickName", typeof(string));
        public static readonly PropertyDefinition Notes = Def("Notes", typeof(string));
        public static readonly PropertyDefinition OfficeLocation = Def("OfficeLocation", typeof(string));
        public static readonly IndexedPropertyDefinition OtherAddressCity = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Other, "City");
        public static readonly IndexedPropertyDefinition OtherAddressCountryOrRegion = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Other, "CountryOrRegion");
        public static readonly IndexedPropertyDefinition OtherAddressPostalCode = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Other, "PostalCode");
        public static readonly IndexedPropertyDefinition OtherAddressState = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Other, "State");
        public static readonly IndexedPropertyDefinition OtherAddressStreet = new IndexedPropertyDefinition("PhysicalAddresses", PhysicalAddressKey.Other, "Street");
        public static readonly IndexedPropertyDefinition OtherFax = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.OtherFax, null);
        public static readonly IndexedPropertyDefinition OtherTelephone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.OtherTelephone, null);
        public static readonly IndexedPropertyDefinition Pager = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.Pager, null);
        public static readonly PropertyDefinition PhoneNumbers = Def("PhoneNumbers", typeof(PhoneNumberDictionary));
        public static readonly PropertyDefinition PhoneticFirstName = Def("PhoneticFirstName", typeof(string));
        public static readonly PropertyDefinition PhoneticFullName = Def("PhoneticFullName", typeof(string));
        public static readonly PropertyDefinition PhoneticLastName = Def("PhoneticLastName", typeof(string));
        public static readonly PropertyDefinition Photo = Def("Photo", typeof(byte[]));
        public static readonly PropertyDefinition PhysicalAddresses = Def("PhysicalAddresses", typeof(PhysicalAddressDictionary));
        public static readonly PropertyDefinition PostalAddressIndex = Def("PostalAddressIndex", typeof(PhysicalAddressIndex?));
        public static readonly IndexedPropertyDefinition PrimaryPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.PrimaryPhone, null);
        public static readonly PropertyDefinition Profession = Def("Profession", typeof(string));
        public static readonly IndexedPropertyDefinition RadioPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.RadioPhone, null);
        public static readonly PropertyDefinition SpouseName = Def("SpouseName", typeof(string));
        public static readonly PropertyDefinition Surname = Def("Surname", typeof(string));
        public static readonly IndexedPropertyDefinition Telex = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.Telex, null);
        public static readonly IndexedPropertyDefinition TtyTddPhone = new IndexedPropertyDefinition("PhoneNumbers", PhoneNumberKey.TtyTddPhone, null);
        public static readonly PropertyDefinition UserSMIMECertificate = Def("UserSMIMECertificate", typeof(object));
        public static readonly PropertyDefinition WeddingAnniversary = Def("WeddingAnniversary", typeof(DateTime?));
    }
    public class ContactGroupSchema : ItemSchema
    {
        public static readonly PropertyDefinition DisplayName = Def("DisplayName", typeof(string));
        public static readonly PropertyDefinition FileAs = Def("FileAs", typeof(string));
        public static readonly PropertyDefinition Members = Def("Members", typeof(GroupMemberCollection));
    }
    public class EmailMessageSchema : ItemSchema
    {
        public static readonly PropertyDefinition BccRecipients = Def("BccRecipients", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition CcRecipients = Def("CcRecipients", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition ConversationTopic = Def("ConversationTopic", typeof(string));
        public static readonly PropertyDefinition From = Def("From", typeof(EmailAddress));
        public static readonly PropertyDefinition InternetMessageId = Def("InternetMessageId", typeof(string));
        public static readonly PropertyDefinition IsDeliveryReceiptRequested = Def("IsDeliveryReceiptRequested", typeof(bool));
        public static readonly PropertyDefinition IsRead = Def("IsRead", typeof(bool));
        public static readonly PropertyDefinition IsReadReceiptRequested = Def("IsReadReceiptRequested", typeof(bool));
        public static readonly PropertyDefinition IsResponseRequested = Def("IsResponseRequested", typeof(bool));
        public static readonly PropertyDefinition ReceivedBy = Def("ReceivedBy", typeof(EmailAddress));
        public static readonly PropertyDefinition ReceivedRepresenting = Def("ReceivedRepresenting", typeof(EmailAddress));
        public static readonly PropertyDefinition ReplyTo = Def("ReplyTo", typeof(EmailAddressCollection));
        public static readonly PropertyDefinition Sender = Def("Sender", typeof(EmailAddress));
        public static readonly PropertyDefinition ToRecipients = Def("ToRecipients", typeof(EmailAddressCollection));
    }
    public sealed class PostItemSchema : ItemSchema
    {
        public static readonly PropertyDefinition IsRead = Def("IsRead", typeof(bool));
    }
    public class TaskSchema : ItemSchema
    {
        public static readonly PropertyDefinition ActualWork = Def("ActualWork", typeof(int?));
        public static readonly PropertyDefinition AssignedTime = Def("AssignedTime", typeof(DateTime?));
        public static readonly PropertyDefinition BillingInformation = Def("BillingInformation", typeof(string));
        public static readonly PropertyDefinition ChangeCount = Def("ChangeCount", typeof(int));
        public static readonly PropertyDefinition Companies = Def("Companies", typeof(StringList));
        public static readonly PropertyDefinition CompleteDate = Def("CompleteDate", typeof(DateTime?));
        public static readonly PropertyDefinition Contacts = Def("Contacts", typeof(StringList));
        public static readonly PropertyDefinition DelegationState = Def("DelegationState", typeof(int));
        public static readonly PropertyDefinition Delegator = Def("Delegator", typeof(string));
        public static readonly PropertyDefinition DueDate = Def("DueDate", typeof(DateTime?));
        public static readonly PropertyDefinition IsComplete = Def("IsComplete", typeof(bool));
        public static readonly PropertyDefinition IsRecurring = Def("IsRecurring", typeof(bool));
        public static readonly PropertyDefinition IsTeamTask = Def("IsTeamTask", typeof(bool));
        public static readonly PropertyDefinition Mileage = Def("Mileage", typeof(string));
        public static readonly PropertyDefinition Mode = Def("Mode", typeof(int));
        public static readonly PropertyDefinition Owner = Def("Owner", typeof(string));
        public static readonly PropertyDefinition PercentComplete = Def("PercentComplete", typeof(double));
        public static readonly PropertyDefinition Recurrence = Def("Recurrence", typeof(Recurrence));
        public static readonly PropertyDefinition StartDate = Def("StartDate", typeof(DateTime?));
        public static readonly PropertyDefinition Status = Def("Status", typeof(TaskStatus));
        public static readonly PropertyDefinition StatusDescription = Def("StatusDescription", typeof(string));
        public static readonly PropertyDefinition TotalWork = Def("TotalWork", typeof(int?));
    }
}
