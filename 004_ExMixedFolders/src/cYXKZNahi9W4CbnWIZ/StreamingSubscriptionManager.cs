/*
 * Tracks Exchange mailboxes for streaming notifications, grouped by the concatenation of each
 * mailbox's EWS URL and grouping information, so that mailboxes sharing a key share one
 * ExchangeService and one StreamingSubscriptionConnection. The call order is: AddMailbox registers
 * a mailbox and its group service, AddSubscription lazily creates the group connection and
 * attaches a subscription, then OpenConnections opens every connection. Notifications and
 * subscription errors from all connections are forwarded through the manager's own
 * NotificationEvent and ErrorEvent. Disconnects trigger an automatic reopen with blocking retries,
 * and CloseConnections detaches handlers before closing.
 */
using ExMixedFolders.Logging;
using ExMixedFolders.Notification;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;

namespace cYXKZNahi9W4CbnWIZ
{
    class StreamingSubscriptionManager
    {
        /// <summary>
        /// All five lookup dictionaries start empty; the serviceController is used only when the
        /// single-argument AddMailbox must create a group service.
        /// </summary>
        public StreamingSubscriptionManager(Ib499YBo64CqSSEAkQ.R0pGxPMgrL61voLdHg ewsServiceController)
        {
            serviceController = ewsServiceController;

            groupMailboxes = new Dictionary<string, List<string>>();
            groupServices = new Dictionary<string, ExchangeService>();
            mailboxGroups = new Dictionary<string, string>();
            groupConnections = new Dictionary<string, StreamingSubscriptionConnection>();
            subscriptionMailboxes = new Dictionary<string ,string>();
        }
        public bool IsMailboxRegistered(string mailbox)
        {
            return mailboxGroups.ContainsKey(mailbox);
        }


        /// <summary>
        /// Returns null for an unregistered mailbox; otherwise the service shared by the whole
        /// group.
        /// </summary>
        public ExchangeService GetService(string mailbox)
        {
            ExchangeService ret = null;
            if (mailboxGroups.ContainsKey(mailbox))
            {
                ret = groupServices[mailboxGroups[mailbox]];
            }
            return ret;
        }

        /// <summary>
        /// Returns null if the mailbox was never added. Otherwise it returns the group's existing
        /// connection or creates one on first use, so two mailboxes in the same group get the same
        /// object. The connection is not opened here.
        /// </summary>
        public StreamingSubscriptionConnection GetConnection(string mailbox)
        {
            StreamingSubscriptionConnection streamingSubscriptionConnection;
            if (!mailboxGroups.ContainsKey(mailbox))
            {
                return null;
            }
            StreamingSubscriptionConnection ret = null;
            if (groupConnections.ContainsKey(mailboxGroups[mailbox]))
            {
                ret = groupConnections[mailboxGroups[mailbox]];
            }
            else
            { 
                // The second argument is the connection lifetime in minutes, as defined by the EWS
                // Managed API.
                streamingSubscriptionConnection = new StreamingSubscriptionConnection(GetService(mailbox), 30);
                streamingSubscriptionConnection.OnNotificationEvent += Connection_OnNotificationEvent;
                streamingSubscriptionConnection.OnDisconnect += Connection_OnDisconnect;
                streamingSubscriptionConnection.OnSubscriptionError += Connection_OnSubscriptionError;

                groupConnections.Add(mailboxGroups[mailbox], streamingSubscriptionConnection);
                ret = streamingSubscriptionConnection;
            }         

            return ret;

        }

        protected virtual void OnErrorEvent(SubscriptionErrorEventArgs e)
        {
            ErrorEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Logs the exception message, so this assumes args.Exception is set, then forwards the
        /// args to ErrorEvent subscribers.
        /// </summary>
        private void Connection_OnSubscriptionError(object sender, SubscriptionErrorEventArgs args)
        {
            Logger.Log("cydatro", "The subscription error: " + args.Exception.Message, Logger.loglevel.error);
            OnErrorEvent(args);
        }

        /// <summary>
        /// Runs when a connection drops. It tries one immediate reopen, returning if the connection
        /// is already open or reopens. After a failure it makes up to 9 more attempts, with a
        /// 60-second sleep before each, blocking the event thread for up to nine minutes.
        /// </summary>
        private void Connection_OnDisconnect(object sender, SubscriptionErrorEventArgs args)
        {
            var connection = sender as StreamingSubscriptionConnection;
            if (connection == null) return;
            try
            {
                if (!connection.IsOpen)
                {
                    connection.Open();
                    Logger.Log("cydatro", "Connection reopened after disconnect.");
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.Log("cydatro", ex.Message, "Connection open error after disconnect");
            }
            for (int numberOfRetries = 1; numberOfRetries < 10; numberOfRetries++)
            {
                try
                {
                    System.Threading.Thread.Sleep(60000);
                    if (connection != null)
                        connection.Open();
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Log("cydatro", "Reconnect attempt failed: " + ex.Message);
                }
            }
            // If every retry failed, ErrorEvent is raised with null args, so handlers must accept
            // a null SubscriptionErrorEventArgs.
            if (!connection.IsOpen)
            {
                OnErrorEvent(null);
            }
            Logger.Log("cydatro", "Connection open error raised after reconnect failed.");
        }

        protected virtual void OnNotificationEvent(NotificationEventArgs e)
        {
            NotificationEvent?.Invoke(this, e);
        }

        private void Connection_OnNotificationEvent(object sender, NotificationEventArgs args)
        {
            OnNotificationEvent(args);
        }

        /// <summary>
        /// Opens each connection that is not already open, with a 1-based position counter used
        /// only for logging. A failed Open is logged and rethrown, which stops the loop and leaves
        /// the remaining connections unopened. Subscriptions should be added first, because the EWS
        /// Managed API rejects opening a connection that has none.
        /// </summary>
        public void OpenConnections()
        {
            var count = groupConnections.Count;
            int ittr = 1;
            foreach (StreamingSubscriptionConnection stconnection in groupConnections.Values)
            {
                if (!stconnection.IsOpen)
                {
                    Logger.Log("cydatro", "Opening connection of index: " + ittr + " of: " + count);
                    try
                    {
                        stconnection.Open();

                    }
                    catch (Exception e)
                    {
                        Logger.Log("cydatro", "Connection open error: " + e.Message);
                        throw;
                    }
                }
                else
                {
                    Logger.Log("cydatro", "Connection of index: " + ittr + " of: " + count + " is open. " );
                }
                ittr += 1;
            }
            
        }

        /// <summary>
        /// Only open connections are touched. Their handlers are removed before Close so the
        /// disconnect raised by closing does not start the reconnect loop. Close errors are logged
        /// and swallowed. Connections are kept in groupConnections, so GetConnection later returns
        /// the same closed object.
        /// </summary>
        public void CloseConnections()
        {
            var count = groupConnections.Count;
            int ittr = 1;
            foreach (StreamingSubscriptionConnection stconnection in groupConnections.Values)
            {
                if (stconnection.IsOpen)
                {
                    stconnection.OnNotificationEvent -= Connection_OnNotificationEvent;
                    stconnection.OnDisconnect -= Connection_OnDisconnect;
                    stconnection.OnSubscriptionError -= Connection_OnSubscriptionError;

                    Logger.Log("cydatro", "Closing connection of index: " + ittr + " of: " + count);
                    try
                    {
                        stconnection.Close();

                    }
                    catch (Exception e)
                    {
                        Logger.Log("cydatro", "Connection close error: " + e.Message);
                    }
                }
                else
                {
                    Logger.Log("cydatro", "Connection of index: " + ittr + " of: " + count + " is closed. ");
                }
                ittr += 1;
            }

        }

        /// <summary>
        /// Registers a mailbox using a service supplied by the caller. A mailbox already registered
        /// returns true with no change, even if its group key now differs. For a new group, a null
        /// service returns false and nothing is recorded. For an existing group, the passed service
        /// is ignored and the stored one is kept.
        /// </summary>
        public bool AddMailbox(MailboxInfo mailboxInfo, ExchangeService service)
        {
            bool ret;
            string groupKey = mailboxInfo.EwsUrl + mailboxInfo.GroupingInformation;

            if (!mailboxGroups.ContainsKey(mailboxInfo.SMTPAddress))
            {
                if (!groupServices.ContainsKey(groupKey))
                {
                    if(service == null)
                    {
                        return false;
                    }
                    else
                    {
                        groupServices.Add(groupKey, service);
                        groupMailboxes.Add(groupKey, new List<string>());
                    } 
                }

                if(groupMailboxes[groupKey].Contains(mailboxInfo.SMTPAddress))
                {
                    ret = true;
                }
                else
                {
                    ret = true;
                    groupMailboxes[groupKey].Add(mailboxInfo.SMTPAddress);
                    mailboxGroups.Add(mailboxInfo.SMTPAddress, groupKey);
                }
            }
            else
            {
                ret = true;
            }


            return ret;
        }

        /// <summary>
        /// Same registration rules as the overload above, but a new group gets its service from
        /// serviceController.DEVBuWQbig(). A null result returns false and nothing is recorded.
        /// </summary>
        public bool AddMailbox(MailboxInfo mailboxInfo)
        {
            ExchangeService newservice;
            bool ret;

            string groupKey = mailboxInfo.EwsUrl + mailboxInfo.GroupingInformation;

            if (!mailboxGroups.ContainsKey(mailboxInfo.SMTPAddress))
            {
                if (!groupServices.ContainsKey(groupKey))
                {
                    newservice = serviceController.DEVBuWQbig();
                    if(newservice == null)
                    {
                        return false;
                    }
                    else
                    {
                        newservice.Url = new Uri(mailboxInfo.EwsUrl);
                        // The anchor header is set only when the group is created, so every later
                        // mailbox in the group sends requests anchored to this first mailbox's
                        // address.
                        newservice.HttpHeaders.Add("X-AnchorMailbox", mailboxInfo.SMTPAddress);
                        newservice.HttpHeaders.Add("user-agent", "ExMixedFolders");

                        groupServices.Add(groupKey, newservice);
                        groupMailboxes.Add(groupKey, new List<string>());
                    }
                    
                }

                if (groupMailboxes[groupKey].Contains(mailboxInfo.SMTPAddress))
                {
                    ret = true;
                }
                else
                {
                    ret = true;
                    groupMailboxes[groupKey].Add(mailboxInfo.SMTPAddress);
                    mailboxGroups.Add(mailboxInfo.SMTPAddress, groupKey);
                }
            }
            else
            {
                ret = true;
            }


            return ret;
        }

        /// <summary>
        /// Returns false instead of throwing. An unregistered mailbox yields a null connection, and
        /// the exception from using it is caught and logged. A subscription ID that is already
        /// recorded makes Add throw after the subscription was attached to the connection.
        /// </summary>
        public bool AddSubscription(string mailbox, StreamingSubscription subscription)
        {
            var connection = GetConnection(mailbox);
            try
            {
                connection.AddSubscription(subscription);
                subscriptionMailboxes.Add(subscription.Id, mailbox);

                return true;

            }
            catch (Exception ex)
            {
                Logger.Log("cydatro", ex.Message, "The subscription failed: ");
                return false;
            }
        }
        /// <summary>
        /// Maps a notification's subscription ID back to the mailbox recorded by AddSubscription.
        /// Unknown IDs return an empty string, not null.
        /// </summary>
        public string GetMailboxBySubscriptionId(string SubscriptionID)
        {
            string mailbox;

            if (subscriptionMailboxes.ContainsKey(SubscriptionID))
            {
                mailbox = subscriptionMailboxes[SubscriptionID];
            }
            else
            {
                mailbox = "";
            }

            return mailbox;
        }

        public event NotificationHandler NotificationEvent;
        public event SubscriptionErrorHandler ErrorEvent;

        private Ib499YBo64CqSSEAkQ.R0pGxPMgrL61voLdHg serviceController;

        /// <summary>
        /// Group key to the SMTP addresses registered in that group; filled together with
        /// mailboxGroups.
        /// </summary>
        private Dictionary<string, List<string>> groupMailboxes;
        private Dictionary<string, ExchangeService> groupServices;
        private Dictionary<string, StreamingSubscriptionConnection> groupConnections;
        /// <summary>
        /// SMTP address to group key. This is the registration check used by every lookup.
        /// </summary>
        private Dictionary<string, string> mailboxGroups;
        private Dictionary<string , string> subscriptionMailboxes;
        public delegate void NotificationHandler(object sender ,NotificationEventArgs e);
        public delegate void SubscriptionErrorHandler(object sender, SubscriptionErrorEventArgs e);
    }
}
