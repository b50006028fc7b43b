/*
 * Wraps the Exchange Web Services managed API so that each SMTP address is resolved through
 * Autodiscover, recorded in a mailbox store, and handed out as a ready ExchangeService. A caller
 * checks credentials or asks for a service, which runs Autodiscover only for addresses the store
 * does not yet hold. Autodiscover first uses the connection settings' own service and falls back
 * to a basic-credential discovery if anything throws. Streaming subscription notifications and
 * errors are re-raised through this object's own events, so listeners attach here rather than to
 * each connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ExMixedFolders.Logging;
using ExMixedFolders.Notification;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using static ExMixedFolders.Logging.Strings;

namespace ExMixedFolders
{
    internal class ExchangeAutodiscovery
    {
        public delegate void NotificationEventDelegate(object sender, NotificationEventArgs e);
        public delegate void SubscriptionErrorDelegate(object sender, SubscriptionErrorEventArgs e);

        public event NotificationEventDelegate ExchangeEvents;
        public event SubscriptionErrorDelegate Disconnects;

        private MailboxStore mailboxes_ = null;
        private ConnectionSettings settings_ = null;
        /// <summary>
        /// Collects the UniqueId of every folder passed to Subscribe, across all addresses; entries
        /// are appended and duplicates are kept.
        /// </summary>
        public List<string> subscription = new List<string>();
        private bool useProxy_ = false;

        private ExchangeAutodiscovery()
        {
        }

        public bool UseProxy
        {
            get { return useProxy_; }
            set { useProxy_ = value; }
        }

        public ConnectionSettings Settings
        {
            get { return settings_; }
            set { settings_ = value; }
        }

        protected virtual void OnExchangeEvents(NotificationEventArgs e)
        {
            // Copying the delegate to a local means the null check and the call see the same
            // handler list, even if a listener detaches in between.
            NotificationEventDelegate handler = this.ExchangeEvents;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnDisconnections(SubscriptionErrorEventArgs e)
        {
            // Same local-copy pattern as OnExchangeEvents, so a listener removed concurrently
            // cannot leave a null delegate to be invoked.
            SubscriptionErrorDelegate handler = this.Disconnects;
            if (handler != null)
                handler(this, e);
        }

        private void SubscriptionConnection_SubscriptionError(object sender, SubscriptionErrorEventArgs args)
        {
            OnDisconnections(args);
        }

        private void Service_NotificationEvent(object sender, NotificationEventArgs args)
        {
            OnExchangeEvents(args);
        }

        public string getEwsUrl(string address)
        {
            return mailboxes_.getEwsUrl(address);
        }

        /// <summary>
        /// Returns true at once for an address already in the store; otherwise the result is that
        /// of the Autodiscover lookup, and success is logged only on that path.
        /// </summary>
        public bool testCredentials(string address)
        {
            if (mailboxes_.contains(address))
            {
                return true;
            }
            if (!enableAutodiscoveryLookup(address))
            {
                return false;
            }
            Logging.Logger.Log(LOGIN(), Strings.SUCCESS(), address);
            return true;
        }

        /// <summary>
        /// Resolving the service first means an address that fails Autodiscover stores no
        /// subscription and records none of its folder ids.
        /// </summary>
        public bool Subscribe(StreamingSubscription subscription, string address, FolderId[] folders)
        {
            ExchangeService service = getService(address);
            if (service == null)
            {
                return false;
            }

            mailboxes_.addSubscription(address, subscription);
            foreach (FolderId id in folders)
            {
                this.subscription.Add(id.UniqueId);
            }
            return true;
        }

        public void addMailbox()
        {
            mailboxes_.addMailbox();
        }

        public void removeMailbox()
        {
            mailboxes_.removeMailbox();
        }

        public ExchangeService getService(string address)
        {
            // The short-circuit skips testCredentials for known addresses, so Autodiscover runs at
            // most once per successfully registered address.
            if (!mailboxes_.contains(address) && !testCredentials(address))
            {
                return null;
            }
            return mailboxes_.getService(address);
        }

        internal static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            bool result = false;
            // The Uri constructor throws on a malformed string rather than returning false.
            Uri redirectionUri = new Uri(redirectionUrl);

            // Verify that the scheme for the redirect address is HTTPS.
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }

            return result;
        }

        private static GetUserSettingsResponse GetUserSettings(AutodiscoverService autodiscover, string address, int maxHops, params UserSettingName[] settings)
        {
            Uri url = null;
            GetUserSettingsResponse response = null;
            // Each pass is one hop: an address redirect keeps the current URL, a URL redirect
            // keeps the address, and any other code ends the loop. With maxHops 10, ten redirects
            // in a row reach the throw.
            for (int count = 0; count < maxHops; count++)
            {
                // Url starts as null, so the first request lets the service find its own endpoint.
                autodiscover.Url = url;
                // SCP lookup is enabled only on the first two attempts (count 0 and 1).
                autodiscover.EnableScpLookup = count < 2;
                autodiscover.RedirectionUrlValidationCallback = RedirectionUrlValidationCallback;
                response = autodiscover.GetUserSettings(address, settings);
                if (response.ErrorCode == AutodiscoverErrorCode.RedirectAddress)
                {
                    address = response.RedirectTarget;
                }
                else if (response.ErrorCode == AutodiscoverErrorCode.RedirectUrl)
                {
                    url = new Uri(response.RedirectTarget);
                }
                else
                {
                    return response;
                }
            }
            throw new Exception("Could not connect to an appropriate endpoint.");
        }

        private bool enableAutodiscoveryLookup(string address)
        {
            try
            {
                // The primary path binds a service from the stored settings, impersonating the
                // target address, and takes the EWS URL that AutodiscoverUrl resolves.
                ExchangeService service = settings_.createService();
                service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, address);
                service.AutodiscoverUrl(address, RedirectionUrlValidationCallback);
                AutodiscoverService autodiscover = new AutodiscoverService(ExchangeVersion.Exchange2013);
                autodiscover.Credentials = service.Credentials;
                GetUserSettingsResponse response = GetUserSettings(autodiscover, address, 10,
                    UserSettingName.GroupingInformation);
                // Only GroupingInformation was requested, so exactly one returned setting is
                // treated as success; any other count fails without the fallback.
                if (response.Settings.Count == 1)
                {
                    MailboxInfo m = new MailboxInfo();
                    m.SMTPAddress = address;
                    m.EwsUrl = service.Url.AbsoluteUri;
                    m.GroupingInformation = response.Settings.First().Value.ToString();
                    mailboxes_.register(m);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception from the primary path, including the hop limit in GetUserSettings,
                // lands here and retries discovery with the settings' user and password.
                BasicCredentialCallback authResult =
                    new BasicCredentialCallback(address, new NetworkCredential(settings_.getUser(), settings_.getPassword()));
                authResult.setUseProxy(UseProxy);
                // A failed basic-credential discovery registers nothing and reports false.
                if (!authResult.discover(false))
                {
                    return false;
                }

                MailboxInfo m = new MailboxInfo();
                m.SMTPAddress = address;
                m.EwsUrl = authResult.getEwsUrl();
                m.GroupingInformation = authResult.GroupingInformation;
                mailboxes_.register(m);
            }

            return true;
        }

        private bool registerService(ExchangeService service, string address)
        {
            // Unlike the Autodiscover paths, this registers the given service object itself and
            // stores the address as its grouping information.
            MailboxInfo m = new MailboxInfo();
            m.SMTPAddress = address;
            m.EwsUrl = service.Url.AbsoluteUri;
            m.GroupingInformation = address;
            mailboxes_.register(m, service);
            return true;
        }

        private bool testProxy(string proxyAddress)
        {
            return false;
        }
    }
}
