/*
 * Sets Exchange Web Services routing headers, fills their mailbox values through Autodiscover, and
 * tests whether a folder belongs to public folders. DiscoverRoutingMailbox writes the anchor and
 * routing mailbox fields, with one pair for impersonated calls and one for plain calls.
 * SetRoutingHeaders reads those fields, so headers carry discovered values only after discovery
 * has filled them. SetImpersonationAnchorHeader instead takes the anchor straight from the
 * service's impersonated id. IsPublicFolder checks the store support mask first, and on major
 * version 15 or later decides by walking the folder's parent chain up to the public folders root.
 */
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Picks the impersonation or plain field pair. Each header is overwritten if present and
        /// added otherwise, so repeated calls never duplicate it. An empty value leaves any
        /// existing header untouched.
        /// </summary>
        private void SetRoutingHeaders(ExchangeService es, bool use_impersonation)
        {
            if (es == null) return;
            string userToRoot = use_impersonation ? impersonatedAnchorMailbox : anchorMailbox;
            if (!String.IsNullOrEmpty(userToRoot))
            {
                if (es.HttpHeaders.ContainsKey("X-AnchorMailbox"))
                    es.HttpHeaders["X-AnchorMailbox"] = userToRoot;
                else
                    es.HttpHeaders.Add("X-AnchorMailbox", userToRoot);
            }

            // The routing header is handled independently of the anchor header. A missing routing
            // mailbox ends the method after the anchor step.
            string mbx = use_impersonation ? impersonatedRoutingMailbox : routingMailbox;
            if (String.IsNullOrEmpty(mbx)) return;
            if (es.HttpHeaders.ContainsKey("X-AlwaysUseSpecifiedUserHeader"))
                es.HttpHeaders["X-AlwaysUseSpecifiedUserHeader"] = mbx;
            else
                es.HttpHeaders.Add("X-AlwaysUseSpecifiedUserHeader", mbx);
        }

        private void SetImpersonationAnchorHeader(ExchangeService es)
        {
            if (es == null) return;
            if (es.ImpersonatedUserId == null) return;
            string impersonatedId = es.ImpersonatedUserId.Id;
            // Only an id containing '@' is used as the anchor; other id forms leave the headers
            // unchanged.
            if (!impersonatedId.Contains("@")) return;
            if (es.HttpHeaders.ContainsKey("X-AnchorMailbox"))
                es.HttpHeaders["X-AnchorMailbox"] = impersonatedId;
            else
                es.HttpHeaders.Add("X-AnchorMailbox", impersonatedId);
        }

        /// <summary>
        /// Runs only for Exchange 2013 or later and a non-empty domain; otherwise the fields keep
        /// their previous values. Any exception is logged at debug3 and swallowed, also leaving the
        /// fields as they were.
        /// </summary>
        private void DiscoverRoutingMailbox(ExchangeServiceAcc es, bool use_impersonation)
        {
            try
            {
                ExchangeService service = es.Service;
                if (service == null || service.RequestedServerVersion < ExchangeVersion.Exchange2013)
                    return;

                string discoverDomain = es.Domain;
                if (String.IsNullOrEmpty(discoverDomain))
                    return;

                AutodiscoverService acts = new AutodiscoverService(service.RequestedServerVersion);
                acts.RedirectionUrlValidationCallback = new AutodiscoverRedirectionUrlValidationCallback(ExchangeServiceAcc.RedirectionUrlValidationCallback);
                GetUserSettingsResponse getuService = null;
                Uri autoDiscUrl = new Uri("https://" + discoverDomain + "/autodiscover/autodiscover.svc");
                // Domains or service URLs matching these online names use the fixed endpoint
                // instead of the one built from the domain.
                if (discoverDomain.ToLower().Contains("onmicrosoft.com") || es.Serviceurl.ToLower().Contains("office365.com"))
                    autoDiscUrl = new Uri("https://autodiscover-s.outlook.com/autodiscover/autodiscover.svc");
                acts.Credentials = service.Credentials;

                string useremail = es.Username;
                // An impersonated SMTP id replaces the account username as the address to look up.
                if (service.ImpersonatedUserId != null && service.ImpersonatedUserId.Id.Contains("@"))
                    useremail = service.ImpersonatedUserId.Id;

                // Allows at most five requests, and each redirect uses one of them. After five
                // redirects the loop ends without setting any field. SCP lookup is on only while
                // tryCount is 0 or 1, and off for attempts 2 to 4.
                int tryCount = 0;
                while (tryCount < 5)
                {
                    acts.Url = autoDiscUrl;
                    acts.EnableScpLookup = tryCount < 2;
                    UserSettingName[] requestedSettings = new UserSettingName[] { UserSettingName.AutoDiscoverSMTPAddress };
                    getuService = acts.GetUserSettings(useremail, requestedSettings);

                    if (getuService.ErrorCode == AutodiscoverErrorCode.RedirectAddress || getuService.ErrorCode == AutodiscoverErrorCode.RedirectUrl)
                    {
                        if (getuService.ErrorCode == AutodiscoverErrorCode.RedirectAddress)
                            useremail = getuService.RedirectTarget;
                        else
                            autoDiscUrl = new Uri(getuService.RedirectTarget);
                        tryCount++;
                        continue;
                    }

                    // A response with no settings ends discovery with the fields unchanged.
                    if (getuService.Settings.Count <= 0)
                        return;

                    object smtpAddress;
                    getuService.Settings.TryGetValue(UserSettingName.AutoDiscoverSMTPAddress, out smtpAddress);
                    if (use_impersonation)
                    {
                        impersonatedAnchorMailbox = smtpAddress.ToString();
                        if (impersonatedAnchorMailbox.Contains('@'))
                            discoverDomain = impersonatedAnchorMailbox.Split(new char[] { '@' })[1];
                        impersonatedRoutingMailbox = ResolveRoutingMailbox(service, discoverDomain);
                    }
                    else
                    {
                        anchorMailbox = smtpAddress.ToString();
                        if (anchorMailbox.Contains('@'))
                            discoverDomain = anchorMailbox.Split(new char[] { '@' })[1];
                        routingMailbox = ResolveRoutingMailbox(service, discoverDomain);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                log("Error performing discovery: " + ex.Message, Logger.loglevel.debug3);
            }
        }

        /// <summary>
        /// A non-empty desiredCap can decide the result early: "Categories" gives true, while
        /// "Folders2" and "Permissions" give false. Other values fall through to the real check. If
        /// anything throws, the result reached so far is logged and returned.
        /// </summary>
        private bool IsPublicFolder(Folder toCheck, string desiredCap = null)
        {
            bool output = false;
            try
            {
                if (!String.IsNullOrEmpty(desiredCap))
                {
                    if (String.Equals(desiredCap, "Categories"))
                        return true;
                    if (String.Equals(desiredCap, "Folders2"))
                        return false;
                    if (String.Equals(desiredCap, "Permissions"))
                        return false;
                }

                object sso;
                toCheck.TryGetProperty(KnownExtendedProperties.Instance.PidTagStoreSupportMask, out sso);
                int ssmask = (int)sso;
                // Tests the 0x4000 bit of the store support mask.
                int publicFoldersFlag = 16384;
                if ((ssmask & publicFoldersFlag) == publicFoldersFlag)
                    output = true;

                // Below major version 15 the mask result is final. Otherwise it is discarded and
                // the answer comes from the folder's ancestry.
                if (toCheck.Service.ServerInfo.MajorVersion < 15)
                    return output;

                output = false;
                Folder publicRoot = ExMixedFoldersService.FolderBind(toCheck.Service, new FolderId(WellKnownFolderName.PublicFoldersRoot), new PropertySet(
                    FolderSchema.Id,
                    FolderSchema.ParentFolderId,
                    FolderSchema.DisplayName), "");
                if (publicRoot == null)
                    return output;

                if (toCheck.Id.UniqueId == publicRoot.Id.UniqueId)
                    return true;

                // The counter is decremented before it is checked, so at most 999 parent
                // comparisons run. The walk ends true when a parent is the root. It ends false
                // when a folder is its own parent, or when the counter runs out, which is logged
                // as an error.
                int remaining = 1000;
                Folder current = toCheck;
                while (true)
                {
                    remaining--;
                    if (remaining <= 0)
                    {
                        log("Unable to reach the public folders root, giving up", Logger.loglevel.error);
                        break;
                    }
                    if (current.ParentFolderId.UniqueId == publicRoot.Id.UniqueId)
                    {
                        log("Folder is below the public folders root: " + current.DisplayName, Logger.loglevel.debug);
                        output = true;
                        break;
                    }
                    current = ExMixedFoldersService.FolderBind(current.Service, current.ParentFolderId, new PropertySet(
                        FolderSchema.Id,
                        FolderSchema.ParentFolderId,
                        FolderSchema.DisplayName), "");
                    // A folder whose parent id equals its own id marks the top of the hierarchy,
                    // so the root was never reached.
                    if (current.Id.UniqueId == current.ParentFolderId.UniqueId)
                        break;
                }
            }
            catch (Exception exc)
            {
                log("Cannot determine folder capabilities: " + exc.Message, Logger.loglevel.debug);
            }
            return output;
        }
    }
}
