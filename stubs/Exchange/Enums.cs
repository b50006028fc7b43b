// Stand-in for the enums of the EWS Managed API (Microsoft.Exchange.WebServices 2.2): Data, Autodiscover and
// Data.Groups. Written from the callers in 002/004; numbers the code depends on (survey section F) are kept.
// ServiceError: the published order is alphabetical; the numbers the code compares (128, 237, 247, 249, 373) are
// exact, the others are placed in that order between them.
namespace Microsoft.Exchange.WebServices.Data
{
    public enum AffectedTaskOccurrence { AllOccurrences, SpecifiedOccurrenceOnly }
    public enum AppointmentType { Single, Occurrence, Exception, RecurringMaster }
    public enum BasePropertySet { IdOnly, FirstClassProperties }
    public enum BodyType { HTML, Text }
    public enum ChangeType { Create, Update, Delete, ReadFlagChange }
    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }
    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }
    public enum DefaultExtendedPropertySet { Meeting, Appointment, Common, PublicStrings, Address, InternetHeaders, CalendarAssistant, UnifiedMessaging, Task, Sharing }
    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }
    [System.Flags]
    public enum EffectiveRights { None = 0, CreateAssociated = 1, CreateContents = 2, CreateHierarchy = 4, Delete = 8, Modify = 16, Read = 32, ViewPrivateItems = 64 }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }
    public enum FolderTraversal { Shallow, Deep, SoftDeleted }
    public enum ImAddressKey { ImAddress1, ImAddress2, ImAddress3 }
    public enum ItemTraversal { Shallow, SoftDeleted, Associated }
    public enum LegacyFreeBusyStatus { Free, Tentative, Busy, OOF, WorkingElsewhere, NoData }
    public enum LogicalOperator { And, Or }
    public enum MeetingResponseType { Unknown, Organizer, Tentative, Accept, Decline, NoResponseReceived }
    public enum MailboxType { Unknown, OneOff, Mailbox, PublicFolder, PublicGroup, ContactGroup, Contact, GroupMailbox }
    public enum MapiPropertyType
    {
        ApplicationTime, ApplicationTimeArray, Binary, BinaryArray, Boolean, CLSID, CLSIDArray, Currency, CurrencyArray,
        Double, DoubleArray, Error, Float, FloatArray, Integer, IntegerArray, Long, LongArray, Null, Object, ObjectArray,
        Short, ShortArray, SystemTime, SystemTimeArray, String, StringArray
    }
    public enum MessageDisposition { SaveOnly, SendOnly, SendAndSaveCopy }
    public enum Month { January = 1, February, March, April, May, June, July, August, September, October, November, December }
    public enum OffsetBasePoint { Beginning, End }
    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomeFax, HomePhone,
        HomePhone2, Isdn, MobilePhone, OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex, TtyTddPhone
    }
    public enum PhysicalAddressIndex { None, Business, Home, Other }
    public enum PhysicalAddressKey { Business, Home, Other }
    public enum SendCancellationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }
    public enum SendInvitationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }
    public enum SendInvitationsOrCancellationsMode { SendToNone, SendOnlyToAll, SendOnlyToChanged, SendToAllAndSaveCopy, SendToChangedAndSaveCopy }
    public enum Sensitivity { Normal, Personal, Private, Confidential }
    public enum ServiceResult { Success, Warning, Error }
    public enum SortDirection { Ascending, Descending }
    public enum SyncFolderItemsScope { NormalItems, NormalAndAssociatedItems }
    public enum TaskStatus { NotStarted, InProgress, Completed, WaitingOnOthers, Deferred }
    [System.Flags]
    public enum TraceFlags : long { None = 0, EwsRequest = 1, EwsResponse = 2, EwsResponseHttpHeaders = 4, AutodiscoverRequest = 8, AutodiscoverResponse = 16, AutodiscoverResponseHttpHeaders = 32, AutodiscoverConfiguration = 64, DebugMessage = 128, EwsRequestHttpHeaders = 256, AutodiscoverRequestHttpHeaders = 512, All = 0x7FFFFFFFFFFFFFFF }
    [System.Flags]
    public enum UserConfigurationProperties { Id = 1, Dictionary = 2, XmlData = 4, BinaryData = 8, All = 15 }
    public enum EventType { Status, NewMail, Deleted, Modified, Moved, Copied, Created, FreeBusyChanged }
    public enum WellKnownFolderName
    {
        Calendar, Contacts, DeletedItems, Drafts, Inbox, Journal, Notes, Outbox, SentItems, Tasks, MsgFolderRoot,
        PublicFoldersRoot, Root, JunkEmail, SearchFolders, VoiceMail, RecoverableItemsRoot, RecoverableItemsDeletions,
        RecoverableItemsVersions, RecoverableItemsPurges, ArchiveRoot, ArchiveDeletedItems, ArchiveInbox, ArchiveMsgFolderRoot,
        ArchiveRecoverableItemsRoot, ArchiveRecoverableItemsDeletions, ArchiveRecoverableItemsVersions,
        ArchiveRecoverableItemsPurges, SyncIssues, Conflicts, LocalFailures, ServerFailures, RecipientCache, QuickContacts,
        ConversationHistory, AdminAuditLogs, ToDoSearch, MyContacts, Directory, IMContactList, PeopleConnect, Favorites
    }
    /// <summary>
    /// This stub names only some of the library's ServiceError members, which run to many more, so
    /// a server code outside this list has no name here and prints as its number.
    /// </summary>
    public enum ServiceError
    {
        NoError = 0, ErrorAccessDenied = 1, ErrorClientDisconnected = 27, ErrorConnectionFailed = 33, ErrorCorruptData = 39,
        ErrorCrossMailboxMoveCopy = 46, ErrorExceededConnectionCount = 75, ErrorFolderExists = 94, ErrorFolderNotFound = 95,
        ErrorInsufficientResources = 120, ErrorInternalServerError = 127, ErrorInternalServerTransientError = 128,
        ErrorInvalidIdMalformed = 165, ErrorInvalidOperation = 190, ErrorInvalidPropertyForOperation = 209,
        ErrorInvalidRecipients = 218, ErrorInvalidSyncStateData = 237, ErrorIrresolvableConflict = 247, ErrorItemCorrupt = 248,
        ErrorItemNotFound = 249, ErrorItemSavePropertyError = 251, ErrorMailboxMoveInProgress = 262,
        ErrorMailboxStoreUnavailable = 264, ErrorMessageSizeExceeded = 283, ErrorMimeContentConversionFailed = 287,
        ErrorMoveCopyFailed = 294, ErrorNameResolutionNoResults = 303, ErrorNonExistentMailbox = 318,
        ErrorObjectTypeChanged = 327, ErrorProxyCallFailed = 345, ErrorServerBusy = 363, ErrorSyncFolderNotFound = 373,
        ErrorTimeoutExpired = 381, ErrorTimeZone = 382, ErrorTooManyObjectsOpened = 386
    }
}

namespace Microsoft.Exchange.WebServices.Data.Groups
{
    public enum UnifiedGroupsFilterType { All, Favorites, ExcludeFavorites }
    public enum UnifiedGroupsSortType { None, DisplayName, JoinDate, FavoriteDate, Relevance }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    public enum AutodiscoverErrorCode
    {
        NoError, RedirectAddress, RedirectUrl, InvalidUser, InvalidRequest, InvalidSetting, SettingIsNotAvailable,
        ServerBusy, InvalidDomain, NotFederated, InternalServerError
    }
    public enum UserSettingName
    {
        UserDisplayName, UserDN, UserDeploymentId, InternalMailboxServer, InternalRpcClientServer, InternalMailboxServerDN,
        InternalWebClientUrls, InternalEwsUrl, ExternalMailboxServer, ExternalEwsUrl, AlternateMailboxes,
        AutoDiscoverSMTPAddress, GroupingInformation
    }
}
