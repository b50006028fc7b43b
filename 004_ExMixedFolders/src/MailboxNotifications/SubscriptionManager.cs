/*
 * Groups mailboxes by a key built from their EWS URL and grouping information, so that mailboxes
 * sharing a key share one ExchangeService and one StreamingSubscriptionConnection. A mailbox must
 * first go through RegisterMailbox or EnsureMailboxRegistered, because GetOrCreateConnection and
 * SubscribeMailbox find the key through domainMapping. Notifications and subscription errors from
 * every connection are re-raised through the manager's own events, with the manager as sender.
 * Disconnects start blocking reopen attempts. subscriptionMapping lets a subscription id be traced
 * back to its SMTP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Enum;
using ExMixedFolders.Configuration;
using ExMixedFolders.Notification;
using System.Threading;
using Resources;
using ServiceProviders;
using Logging = ExMixedFolders.Logging;

namespace MailboxNotifications
{
    class SubscriptionManager
    {
        public delegate void NotificationHandler(object sender, NotificationEventArgs e);
        public delegate void SubscriptionErrorHandler(object sender, SubscriptionErrorEventArgs e);

        public event NotificationHandler OnNotificationEvent;
        public event SubscriptionErrorHandler OnSubscriptionErrorEvent;

        private IExchangeServiceProvider serviceProvider;

        public SubscriptionManager(IExchangeServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        private static string GetLocalizedString(int id)
        {
            return StringResources.GetString(id);
        }

        /// <summary>
        /// Copies the event into a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnSubscriptionError(SubscriptionErrorEventArgs e)
        {
            SubscriptionErrorHandler handler = OnSubscriptionErrorEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Attached to each connection in GetOrCreateConnection. It logs the localized prefix plus
        /// the exception message, which requires e.Exception to be non-null, then forwards the same
        /// arguments.
        /// </summary>
        private void handleSubscriptionError(object sender, SubscriptionErrorEventArgs e)
        {
            Logging.Logger.Log("Error", GetLocalizedString(62508) + e.Exception.Message, Logging.Logger.loglevel.error);
            OnSubscriptionError(e);
        }

        /// <summary>
        /// First tries one immediate Open if the connection is closed. If that Open succeeds, or
        /// the connection is already open, the method returns. If it throws, the retry loop below
        /// takes over.
        /// </summary>
        private void handleDisconnect(object sender, SubscriptionErrorEventArgs e)
        {
            StreamingSubscriptionConnection connection = sender as StreamingSubscriptionConnection;
            if (!(sender is StreamingSubscriptionConnection))
            {
                return;
            }

            try
            {
                if (!connection.IsOpen)
                {
                    connection.Open();
                    Logging.Logger.Log("Error", GetLocalizedString(62548));
                }
                return;
            }
            catch (Exception ex)
            {
                Logging.Logger.Log("Error", ex.Message, "Failed to open StreamingSubscriptionConnection");
            }

            // i runs from 1 to 9, so there are nine attempts, each preceded by a 60000 ms sleep.
            // This blocks the event thread for up to nine minutes. The method returns after the
            // first Open that does not throw.
            for (int i = 1; i < 10; i++)
            {
                try
                {
                    System.Threading.Thread.Sleep(60000);
                    if (connection != null)
                    {
                        connection.Open();
                    }
                    return;
                }
                catch (Exception ex)
                {
                    Logging.Logger.Log("Error", "Failed to close emea connection: " + ex.Message);
                }
            }

            if (!connection.IsOpen)
            {
                // Subscribers to OnSubscriptionErrorEvent receive null arguments here, so handlers
                // must not dereference e unconditionally.
                OnSubscriptionError(null);
            }
            Logging.Logger.Log("Error", "Subscription disconnected, restarting in 60s.");
        }

        protected virtual void OnNotification(NotificationEventArgs e)
        {
            NotificationHandler handler = OnNotificationEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Attached to each connection at creation. It replaces the connection as sender with this
        /// manager.
        /// </summary>
        private void notification(object sender, NotificationEventArgs e)
        {
            OnNotification(e);
        }

        /// <summary>
        /// Reopens every closed connection and logs a 1-based position, for example "Failed
        /// Connection Status: 2/5". The first Open failure is rethrown, so connections later in the
        /// dictionary are not checked.
        /// </summary>
        public void dumpAllConnections()
        {
            int total = emeaStreamingConnections.Count;
            int i = 1;
            foreach (var conn in emeaStreamingConnections.Values)
            {
                if (!conn.IsOpen)
                {
                    Logging.Logger.Log("Error", "Failed Connection Status: " + i.ToString() + "/" + total.ToString());

                    try
                    {
                        conn.Open();
                    }
                    catch (Exception ex)
                    {
                        Logging.Logger.Log("Error", "Failed to re-open Connection: " + ex.Message);
                        throw;
                    }
                }
                else
                {
                    Logging.Logger.Log("Error", "Active Connection Status: " + i.ToString() + "/" + total.ToString() + ", last success dump: ignored");
                }
                i++;
            }
        }

        /// <summary>
        /// Unlike dumpAllConnections, this detaches the three handlers from each open connection
        /// and then closes it, so the closing connection no longer calls into this manager. Closed
        /// connections are only logged. Entries stay in emeaStreamingConnections, so
        /// GetOrCreateConnection later returns these closed, handler-less connections rather than
        /// creating new ones.
        /// </summary>
        public void AttachAndOpenConnections()
        {
            int total = emeaStreamingConnections.Count;
            int i = 1;
            foreach (var conn in emeaStreamingConnections.Values)
            {
                //remove event handlers
                if (conn.IsOpen)
                {
                    conn.OnNotificationEvent -= notification;
                    conn.OnDisconnect -= handleDisconnect;
                    conn.OnSubscriptionError -= handleSubscriptionError;
                    Logging.Logger.Log("Error", GetLocalizedString(62986) + i.ToString() + "/" + total.ToString());
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                        Logging.Logger.Log("Error", GetLocalizedString(63028) + ex.Message);
                    }
                }
                else
                {
                    Logging.Logger.Log("Error", "Active Connection Status: " + i.ToString() + "/" + total.ToString() + GetLocalizedString(63088));
                }
                i++;
            }
        }

        /// <summary>
        /// Key to the SMTP addresses registered under it. It is filled together with domainMapping.
        /// </summary>
        private Dictionary<string, List<string>> addresses_by_domain = new Dictionary<string, List<string>>();
        /// <summary>
        /// One service per key: the one supplied or created for the first mailbox registered under
        /// that key.
        /// </summary>
        private Dictionary<string, ExchangeService> EWSServices = new Dictionary<string, ExchangeService>();
        /// <summary>
        /// One connection per key, created lazily by GetOrCreateConnection.
        /// </summary>
        private Dictionary<string, StreamingSubscriptionConnection> emeaStreamingConnections = new Dictionary<string, StreamingSubscriptionConnection>();
        /// <summary>
        /// SMTP address to key. A mailbox counts as registered exactly when its address is a key
        /// here.
        /// </summary>
        private Dictionary<string, string> domainMapping = new Dictionary<string, string>();
        /// <summary>
        /// Subscription id to the SMTP address it was added for, filled by SubscribeMailbox.
        /// </summary>
        private Dictionary<string, string> subscriptionMapping = new Dictionary<string, string>();

        public bool IsMailboxRegistered(string smtpaddress)
        {
            return domainMapping.ContainsKey(smtpaddress);
        }

        /// <summary>
        /// Returns null for an unregistered address.
        /// </summary>
        public ExchangeService GetExchangeService(string smtpaddress)
        {
            if (domainMapping.ContainsKey(smtpaddress))
            {
                return EWSServices[domainMapping[smtpaddress]];
            }
            return null;
        }

        /// <summary>
        /// The key is plain concatenation: EwsUrl "U" with GroupingInformation "G" gives "UG". If
        /// the key already has a service, es is ignored and the mailbox reuses that service. A null
        /// es only matters for a new key, where it returns false and records nothing.
        /// </summary>
        public bool RegisterMailbox(MailboxInfo mb, ExchangeService es)
        {
            string domain;

            if (domainMapping.ContainsKey(mb.SMTPAddress))
            {
                return true;
            }

            domain = mb.EwsUrl + mb.GroupingInformation;

            if (EWSServices.ContainsKey(domain))
            {
                if (addresses_by_domain[domain].Contains(mb.SMTPAddress))
                {
                    return true;
                }
                addresses_by_domain[domain].Add(mb.SMTPAddress);
            }
            else
            {
                if (es == null)
                {
                    return false;
                }
                EWSServices.Add(domain, es);
                addresses_by_domain.Add(domain, new List<string>());
                addresses_by_domain[domain].Add(mb.SMTPAddress);
            }
            domainMapping.Add(mb.SMTPAddress, domain);
            return true;
        }

        /// <summary>
        /// Same bookkeeping as RegisterMailbox, but for a new key the service comes from the
        /// provider. It is configured with the mailbox's EWS URL and two resource-named headers,
        /// one carrying this mailbox's SMTP address. Later mailboxes under the same key reuse this
        /// service, and therefore the first mailbox's header value.
        /// </summary>
        public bool EnsureMailboxRegistered(MailboxInfo mb)
        {
            string domain;

            if (domainMapping.ContainsKey(mb.SMTPAddress))
            {
                return true;
            }

            domain = mb.EwsUrl + mb.GroupingInformation;

            if (EWSServices.ContainsKey(domain))
            {
                if (addresses_by_domain[domain].Contains(mb.SMTPAddress))
                {
                    return true;
                }
                addresses_by_domain[domain].Add(mb.SMTPAddress);
            }
            else
            {
                ExchangeService es = serviceProvider.CreateService();
                if (es == null)
                {
                    return false;
                }
                es.Url = new Uri(mb.EwsUrl);
                es.HttpHeaders.Add(GetLocalizedString(15672), mb.SMTPAddress);
                es.HttpHeaders.Add(GetLocalizedString(63122), GetLocalizedString(63170));
                EWSServices.Add(domain, es);
                addresses_by_domain.Add(domain, new List<string>());
                addresses_by_domain[domain].Add(mb.SMTPAddress);
            }
            domainMapping.Add(mb.SMTPAddress, domain);
            return true;
        }

        /// <summary>
        /// Returns null for an unregistered address. The first call for a key creates the
        /// connection with a lifetime of 30 minutes and attaches the three handlers once. The
        /// connection is not opened here.
        /// </summary>
        public StreamingSubscriptionConnection GetOrCreateConnection(string smtpaddress)
        {
            bool need_event = false;
            StreamingSubscriptionConnection conn = null;

            if (domainMapping.ContainsKey(smtpaddress))
            {
                need_event = emeaStreamingConnections.ContainsKey(domainMapping[smtpaddress]) ? false : true;

                if (need_event)
                {
                    conn = new StreamingSubscriptionConnection(GetExchangeService(smtpaddress), 30);
                    conn.OnNotificationEvent += notification;
                    conn.OnDisconnect += handleDisconnect;
                    conn.OnSubscriptionError += handleSubscriptionError;
                    emeaStreamingConnections.Add(domainMapping[smtpaddress], conn);
                }
                else
                {
                    conn = emeaStreamingConnections[domainMapping[smtpaddress]];
                }
            }
            else
            {
                conn = null;
            }
            return conn;
        }

        /// <summary>
        /// For an unregistered address the connection is null, so AddSubscription throws inside the
        /// try and the method returns false. If the subscription id is already mapped, Add throws
        /// after the subscription was already added to the connection, and the method still returns
        /// false.
        /// </summary>
        public bool SubscribeMailbox(string SMTPAddress, StreamingSubscription subscr)
        {
            StreamingSubscriptionConnection streamingConnection = this.GetOrCreateConnection(SMTPAddress);
            try
            {
                streamingConnection.AddSubscription(subscr as StreamingSubscription);
                subscriptionMapping.Add(subscr.Id, SMTPAddress);
            }
            catch (Exception e)
            {
                Logging.Logger.Log("Error", e.Message, "Failed to add subscription to EWS connection");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string, not null, for an unknown id.
        /// </summary>
        public string GetSmtpForSubscription(string Id)
        {
            if (subscriptionMapping.ContainsKey(Id))
            {
                return subscriptionMapping[Id];
            }
            return "";
        }
    }
}
