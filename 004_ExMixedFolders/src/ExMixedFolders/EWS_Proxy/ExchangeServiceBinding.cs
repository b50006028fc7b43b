namespace ExMixedFolders.EWS_Proxy {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ExchangeServiceBinding", Namespace="http://schemas.microsoft.com/exchange/services/2006/messages")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseFolderType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseRequestType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseFolderIdType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseItemIdType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseEmailAddressType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AttachmentType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecurrencePatternBaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecurrenceRangeBaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BasePermissionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BasePagingType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangeDescriptionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseGroupByType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseCalendarItemStateDefinitionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseResponseMessageType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DirectoryEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MailboxLocatorType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseSubscriptionRequestType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RuleOperationType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AttendeeConflictData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceConfiguration))]
    public partial class ExchangeServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        internal static void InvokePlayOnPhoneCompleted(object handler, object sender, object args) {
            ((PlayOnPhoneCompletedEventHandler)handler).Invoke(sender, (PlayOnPhoneCompletedEventArgs)args);
        }
        
        internal static void InvokeGetPhoneCallInformationCompleted(object handler, object sender, object args) {
            ((GetPhoneCallInformationCompletedEventHandler)handler).Invoke(sender, (GetPhoneCallInformationCompletedEventArgs)args);
        }
        
        internal static void InvokeDisconnectPhoneCallCompleted(object handler, object sender, object args) {
            ((DisconnectPhoneCallCompletedEventHandler)handler).Invoke(sender, (DisconnectPhoneCallCompletedEventArgs)args);
        }
        
        internal static void InvokeGetSharingMetadataCompleted(object handler, object sender, object args) {
            ((GetSharingMetadataCompletedEventHandler)handler).Invoke(sender, (GetSharingMetadataCompletedEventArgs)args);
        }
        
        internal static void InvokeRefreshSharingFolderCompleted(object handler, object sender, object args) {
            ((RefreshSharingFolderCompletedEventHandler)handler).Invoke(sender, (RefreshSharingFolderCompletedEventArgs)args);
        }
        
        internal static void InvokeGetSharingFolderCompleted(object handler, object sender, object args) {
            ((GetSharingFolderCompletedEventHandler)handler).Invoke(sender, (GetSharingFolderCompletedEventArgs)args);
        }
        
        internal static void InvokeSetTeamMailboxCompleted(object handler, object sender, object args) {
            ((SetTeamMailboxCompletedEventHandler)handler).Invoke(sender, (SetTeamMailboxCompletedEventArgs)args);
        }
        
        internal static void InvokeUnpinTeamMailboxCompleted(object handler, object sender, object args) {
            ((UnpinTeamMailboxCompletedEventHandler)handler).Invoke(sender, (UnpinTeamMailboxCompletedEventArgs)args);
        }
        
        internal static void InvokeGetRoomListsCompleted(object handler, object sender, object args) {
            ((GetRoomListsCompletedEventHandler)handler).Invoke(sender, (GetRoomListsCompletedEventArgs)args);
        }
        
        internal static void InvokeGetRoomsCompleted(object handler, object sender, object args) {
            ((GetRoomsCompletedEventHandler)handler).Invoke(sender, (GetRoomsCompletedEventArgs)args);
        }
        
        internal static void InvokeFindMessageTrackingReportCompleted(object handler, object sender, object args) {
            ((FindMessageTrackingReportCompletedEventHandler)handler).Invoke(sender, (FindMessageTrackingReportCompletedEventArgs)args);
        }
        
        internal static void InvokeGetMessageTrackingReportCompleted(object handler, object sender, object args) {
            ((GetMessageTrackingReportCompletedEventHandler)handler).Invoke(sender, (GetMessageTrackingReportCompletedEventArgs)args);
        }
        
        internal static void InvokeFindConversationCompleted(object handler, object sender, object args) {
            ((FindConversationCompletedEventHandler)handler).Invoke(sender, (FindConversationCompletedEventArgs)args);
        }
        
        internal static void InvokeApplyConversationActionCompleted(object handler, object sender, object args) {
            ((ApplyConversationActionCompletedEventHandler)handler).Invoke(sender, (ApplyConversationActionCompletedEventArgs)args);
        }
        
        internal static void InvokeGetConversationItemsCompleted(object handler, object sender, object args) {
            ((GetConversationItemsCompletedEventHandler)handler).Invoke(sender, (GetConversationItemsCompletedEventArgs)args);
        }
        
        internal static void InvokeFindPeopleCompleted(object handler, object sender, object args) {
            ((FindPeopleCompletedEventHandler)handler).Invoke(sender, (FindPeopleCompletedEventArgs)args);
        }
        
        internal static void InvokeGetPersonaCompleted(object handler, object sender, object args) {
            ((GetPersonaCompletedEventHandler)handler).Invoke(sender, (GetPersonaCompletedEventArgs)args);
        }
        
        internal static void InvokeGetInboxRulesCompleted(object handler, object sender, object args) {
            ((GetInboxRulesCompletedEventHandler)handler).Invoke(sender, (GetInboxRulesCompletedEventArgs)args);
        }
        
        internal static void InvokeUpdateInboxRulesCompleted(object handler, object sender, object args) {
            ((UpdateInboxRulesCompletedEventHandler)handler).Invoke(sender, (UpdateInboxRulesCompletedEventArgs)args);
        }
        
        internal static void InvokeGetPasswordExpirationDateCompleted(object handler, object sender, object args) {
            ((GetPasswordExpirationDateCompletedEventHandler)handler).Invoke(sender, (GetPasswordExpirationDateCompletedEventArgs)args);
        }
        
        internal static void InvokeGetSearchableMailboxesCompleted(object handler, object sender, object args) {
            ((GetSearchableMailboxesCompletedEventHandler)handler).Invoke(sender, (GetSearchableMailboxesCompletedEventArgs)args);
        }
        
        internal static void InvokeSearchMailboxesCompleted(object handler, object sender, object args) {
            ((SearchMailboxesCompletedEventHandler)handler).Invoke(sender, (SearchMailboxesCompletedEventArgs)args);
        }
        
        internal static void InvokeGetDiscoverySearchConfigurationCompleted(object handler, object sender, object args) {
            ((GetDiscoverySearchConfigurationCompletedEventHandler)handler).Invoke(sender, (GetDiscoverySearchConfigurationCompletedEventArgs)args);
        }
        
        internal static void InvokeGetHoldOnMailboxesCompleted(object handler, object sender, object args) {
            ((GetHoldOnMailboxesCompletedEventHandler)handler).Invoke(sender, (GetHoldOnMailboxesCompletedEventArgs)args);
        }
        
        internal static void InvokeSetHoldOnMailboxesCompleted(object handler, object sender, object args) {
            ((SetHoldOnMailboxesCompletedEventHandler)handler).Invoke(sender, (SetHoldOnMailboxesCompletedEventArgs)args);
        }
        
        internal static void InvokeGetNonIndexableItemStatisticsCompleted(object handler, object sender, object args) {
            ((GetNonIndexableItemStatisticsCompletedEventHandler)handler).Invoke(sender, (GetNonIndexableItemStatisticsCompletedEventArgs)args);
        }
        
        internal static void InvokeGetNonIndexableItemDetailsCompleted(object handler, object sender, object args) {
            ((GetNonIndexableItemDetailsCompletedEventHandler)handler).Invoke(sender, (GetNonIndexableItemDetailsCompletedEventArgs)args);
        }
        
        internal static void InvokeMarkAllItemsAsReadCompleted(object handler, object sender, object args) {
            ((MarkAllItemsAsReadCompletedEventHandler)handler).Invoke(sender, (MarkAllItemsAsReadCompletedEventArgs)args);
        }
        
        internal static void InvokeMarkAsJunkCompleted(object handler, object sender, object args) {
            ((MarkAsJunkCompletedEventHandler)handler).Invoke(sender, (MarkAsJunkCompletedEventArgs)args);
        }
        
        internal static void InvokeGetAppManifestsCompleted(object handler, object sender, object args) {
            ((GetAppManifestsCompletedEventHandler)handler).Invoke(sender, (GetAppManifestsCompletedEventArgs)args);
        }
        
        internal static void InvokeAddNewImContactToGroupCompleted(object handler, object sender, object args) {
            ((AddNewImContactToGroupCompletedEventHandler)handler).Invoke(sender, (AddNewImContactToGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeAddNewTelUriContactToGroupCompleted(object handler, object sender, object args) {
            ((AddNewTelUriContactToGroupCompletedEventHandler)handler).Invoke(sender, (AddNewTelUriContactToGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeAddImContactToGroupCompleted(object handler, object sender, object args) {
            ((AddImContactToGroupCompletedEventHandler)handler).Invoke(sender, (AddImContactToGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeRemoveImContactFromGroupCompleted(object handler, object sender, object args) {
            ((RemoveImContactFromGroupCompletedEventHandler)handler).Invoke(sender, (RemoveImContactFromGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeAddImGroupCompleted(object handler, object sender, object args) {
            ((AddImGroupCompletedEventHandler)handler).Invoke(sender, (AddImGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeAddDistributionGroupToImListCompleted(object handler, object sender, object args) {
            ((AddDistributionGroupToImListCompletedEventHandler)handler).Invoke(sender, (AddDistributionGroupToImListCompletedEventArgs)args);
        }
        
        internal static void InvokeGetImItemListCompleted(object handler, object sender, object args) {
            ((GetImItemListCompletedEventHandler)handler).Invoke(sender, (GetImItemListCompletedEventArgs)args);
        }
        
        internal static void InvokeGetImItemsCompleted(object handler, object sender, object args) {
            ((GetImItemsCompletedEventHandler)handler).Invoke(sender, (GetImItemsCompletedEventArgs)args);
        }
        
        internal static void InvokeRemoveContactFromImListCompleted(object handler, object sender, object args) {
            ((RemoveContactFromImListCompletedEventHandler)handler).Invoke(sender, (RemoveContactFromImListCompletedEventArgs)args);
        }
        
        internal static void InvokeRemoveDistributionGroupFromImListCompleted(object handler, object sender, object args) {
            ((RemoveDistributionGroupFromImListCompletedEventHandler)handler).Invoke(sender, (RemoveDistributionGroupFromImListCompletedEventArgs)args);
        }
        
        internal static void InvokeRemoveImGroupCompleted(object handler, object sender, object args) {
            ((RemoveImGroupCompletedEventHandler)handler).Invoke(sender, (RemoveImGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeSetImGroupCompleted(object handler, object sender, object args) {
            ((SetImGroupCompletedEventHandler)handler).Invoke(sender, (SetImGroupCompletedEventArgs)args);
        }
        
        internal static void InvokeSetImListMigrationCompletedCompleted(object handler, object sender, object args) {
            ((SetImListMigrationCompletedCompletedEventHandler)handler).Invoke(sender, (SetImListMigrationCompletedCompletedEventArgs)args);
        }
        
        internal static void InvokeGetUserRetentionPolicyTagsCompleted(object handler, object sender, object args) {
            ((GetUserRetentionPolicyTagsCompletedEventHandler)handler).Invoke(sender, (GetUserRetentionPolicyTagsCompletedEventArgs)args);
        }
        
        internal static void InvokeInstallAppCompleted(object handler, object sender, object args) {
            ((InstallAppCompletedEventHandler)handler).Invoke(sender, (InstallAppCompletedEventArgs)args);
        }
        
        internal static void InvokeUninstallAppCompleted(object handler, object sender, object args) {
            ((UninstallAppCompletedEventHandler)handler).Invoke(sender, (UninstallAppCompletedEventArgs)args);
        }
        
        internal static void InvokeDisableAppCompleted(object handler, object sender, object args) {
            ((DisableAppCompletedEventHandler)handler).Invoke(sender, (DisableAppCompletedEventArgs)args);
        }
        
        internal static void InvokeGetAppMarketplaceUrlCompleted(object handler, object sender, object args) {
            ((GetAppMarketplaceUrlCompletedEventHandler)handler).Invoke(sender, (GetAppMarketplaceUrlCompletedEventArgs)args);
        }
        
        internal static void InvokeGetUserPhotoCompleted(object handler, object sender, object args) {
            ((GetUserPhotoCompletedEventHandler)handler).Invoke(sender, (GetUserPhotoCompletedEventArgs)args);
        }
        
        internal static void CancelAsyncCall(object client, object userState) {
            ((ExchangeServiceBinding)client).CancelAsync(userState);
        }
        
        internal static bool StringEquals(object left, object right) {
            return (string)left == (string)right;
        }
        
        internal static int GetUriPort(object uri) {
            return ((System.Uri)uri).Port;
        }
        
        internal static object GetUriHost(object uri) {
            return ((System.Uri)uri).Host;
        }
        
        internal static int CompareStrings(object left, object right, System.StringComparison comparison) {
            return string.Compare((string)left, (string)right, comparison);
        }
    }
}
