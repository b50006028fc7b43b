/*
 * Keeps a set of mailbox endpoints registered with a MailboxService and passes its notification
 * and subscription-error events on to handlers that callers attach through lock-free add and
 * remove methods. When an endpoint address is not yet known to the service, CreateExchangeService
 * and TryConnectEndpoint register it through RegisterViaAutodiscover. That method first tries
 * Exchange Autodiscover with impersonation and a bounded redirect loop, and on any exception falls
 * back to a MailboxConnection built from the CredentialHolder's user name and password.
 * SubscribeFolders then attaches a streaming subscription for the address and records each
 * folder's unique id. The instance fields are typed as object, so the many small static helpers at
 * the end do one cast and one call each, and throw InvalidCastException when handed the wrong
 * type.
 */
namespace App.Subscriptions
{
    using Microsoft.Exchange.WebServices.Autodiscover;
    using Microsoft.Exchange.WebServices.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    internal class NotificationSubscriber
    {
        /// <summary>
        /// Only SubscribeFolders adds to this list, appending one UniqueId string per folder.
        /// Nothing checks for duplicates, so subscribing the same folder twice records its id
        /// twice.
        /// </summary>
        public List<string> SubscribedFolderIds;

        /// <summary>
        /// Handler shape for notifications. OnNotificationReceived always passes this subscriber as
        /// the sender.
        /// </summary>
        public delegate void NotificationHandler(object sender, NotificationEventArgs e);

        public delegate void SubscriptionErrorHandler(object sender, SubscriptionErrorEventArgs e);

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private NotificationHandler notificationReceived;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SubscriptionErrorHandler subscriptionError;

        /// <summary>
        /// Exposed through GetActive and SetActive. The only use inside this class is as the flag
        /// passed to the fallback MailboxConnection in RegisterViaAutodiscover.
        /// </summary>
        private bool active;

        /// <summary>
        /// Held as object and cast to MailboxService at every use. A value of any other type makes
        /// the call throw InvalidCastException, and a null reference makes the instance call throw
        /// NullReferenceException.
        /// </summary>
        private object mailboxService;

        /// <summary>
        /// Cast to CredentialHolder when it is read. It supplies the ExchangeService for the
        /// Autodiscover path and the user name and password for the fallback path.
        /// </summary>
        private object credentialProvider;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        NotificationSubscriber()
        {
            // The constructor starts with an empty folder-id list, no service, no credentials and
            // the inactive flag cleared.
            credentialProvider = null;
            SubscribedFolderIds = new List<string>();
            mailboxService = null;
            active = false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddNotificationHandler(NotificationHandler value)
        {
            NotificationHandler b;
            NotificationHandler a = (NotificationHandler)notificationReceived;
            NotificationHandler b2;
            // Compare-and-swap loop for thread-safe subscription. It reads the current delegate,
            // builds the combined one, and stores it only if the field still holds what was read.
            // If another thread changed the field in between, CompareExchange returns that newer
            // value in a, so a != b and the loop retries on top of it. For example, with handlers
            // X and Y added at once, one thread's swap fails, it rereads X, and it stores X+Y, so
            // neither handler is lost.
            do
            {
                b = a;
                b2 = (NotificationHandler)System.Delegate.Combine(b, value);
                a = System.Threading.Interlocked.CompareExchange<NotificationHandler>(ref notificationReceived, b2, b);
            }
            while ((object)a != (object)b);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveNotificationHandler(NotificationHandler value)
        {
            NotificationHandler b;
            NotificationHandler a = (NotificationHandler)notificationReceived;
            NotificationHandler b2;
            do
            {
                b = a;
                // Delegate.Remove drops the last occurrence of value's invocation list and returns
                // the input unchanged if value is not present. Removing the only handler yields
                // null, so the field goes back to the no-handlers state.
                b2 = (NotificationHandler)System.Delegate.Remove(b, value);
                a = System.Threading.Interlocked.CompareExchange<NotificationHandler>(ref notificationReceived, b2, b);
            }
            while ((object)a != (object)b);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddSubscriptionErrorHandler(SubscriptionErrorHandler value)
        {
            SubscriptionErrorHandler b;
            SubscriptionErrorHandler a = (SubscriptionErrorHandler)subscriptionError;
            SubscriptionErrorHandler b2;
            do
            {
                b = a;
                // Same retry pattern as AddNotificationHandler, applied to the subscription-error
                // delegate.
                b2 = (SubscriptionErrorHandler)System.Delegate.Combine(b, value);
                a = System.Threading.Interlocked.CompareExchange<SubscriptionErrorHandler>(ref subscriptionError, b2, b);
            }
            while ((object)a != (object)b);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveSubscriptionErrorHandler(SubscriptionErrorHandler value)
        {
            SubscriptionErrorHandler b;
            SubscriptionErrorHandler a = (SubscriptionErrorHandler)subscriptionError;
            SubscriptionErrorHandler b2;
            do
            {
                b = a;
                // Same retry pattern as RemoveNotificationHandler, applied to the
                // subscription-error delegate.
                b2 = (SubscriptionErrorHandler)System.Delegate.Remove(b, value);
                a = System.Threading.Interlocked.CompareExchange<SubscriptionErrorHandler>(ref subscriptionError, b2, b);
            }
            while ((object)a != (object)b);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetActive()
        {
            return active;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetActive(bool value)
        {
            active = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnNotificationReceived(NotificationEventArgs e)
        {
            NotificationHandler hand;
            // The field is copied to a local before the null check. A concurrent
            // RemoveNotificationHandler can then set the field to null between the check and the
            // call without causing a NullReferenceException.
            hand = notificationReceived;
            if (hand == null)
            {
                return;
            }

            // Handlers run synchronously on the calling thread, in the order they were added. If
            // one throws, the later handlers do not run and the exception reaches the caller.
            hand.Invoke(this, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnSubscriptionError(SubscriptionErrorEventArgs e)
        {
            SubscriptionErrorHandler hand;
            // Same snapshot-then-check pattern as OnNotificationReceived, so a concurrent removal
            // cannot null the delegate mid-raise.
            hand = subscriptionError;
            if (hand != null)
            {
                hand.Invoke(this, e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleSubscriptionError(object _, SubscriptionErrorEventArgs b)
        {
            // The incoming sender is discarded. Handlers always see this subscriber as the sender,
            // because OnSubscriptionError passes this.
            OnSubscriptionError(b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNotification(object _, NotificationEventArgs b)
        {
            // Forwards through the virtual raise method, so a subclass override of
            // OnNotificationReceived also applies to events arriving here.
            OnNotificationReceived(b);
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CredentialHolder GetCredentialProvider()
        {
            // The cast lets null through, so this returns null until SetCredentialProvider has
            // been called.
            return (CredentialHolder)credentialProvider;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetCredentialProvider(CredentialHolder value)
        {
            credentialProvider = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadSetting(string v)
        {
            // Makes the same service call as the static LookupValue and casts its result to
            // string.
            return (string)((MailboxService)mailboxService).DVDVzbAH2W(v);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TryConnectEndpoint(string v)
        {
            // Returns at once for an address the service already knows, so registration runs only
            // for new addresses.
            if (IsKnownEndpoint(mailboxService, v))
            {
                return true;
            }

            // Registration either succeeds through one of the two paths in RegisterViaAutodiscover
            // or returns false. Nothing is logged on failure.
            bool failed = !RegisterViaAutodiscover(v);
            if (failed)
            {
                return false;
            }

            // A success through either registration path writes one log entry: two resource
            // strings plus the address that was registered.
            LogError(GetResourceString(11666), GetResourceString(63266), v);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SubscribeFolders(StreamingSubscription v, string url, FolderId[] folders)
        {
            // Resolving the service first registers the address when it is unknown. If that fails,
            // the method returns false before subscribing and leaves SubscribedFolderIds
            // untouched.
            ExchangeService e = CreateExchangeService(url);
            if ((object)e == null)
            {
                return false;
            }

            // The bool returned by SubscribeFolder does not affect the result of this method. Ids
            // are recorded only after the call returns, so an exception thrown here leaves the
            // list unchanged.
            SubscribeFolder(mailboxService, url, v);
            // folders must not be null. An empty array records nothing and the method still
            // returns true.
            for (int i = 0; i < folders.Length; i++)
            {
                FolderId folderId = folders[i];
                SubscribedFolderIds.Add((string)GetUniqueId(folderId));
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Connect()
        {
            ((MailboxService)mailboxService).zvKVS8IjRR();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            ((MailboxService)mailboxService).JKwViYKXYx();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExchangeService CreateExchangeService(string url)
        {
            // Because of the short-circuit &&, TryConnectEndpoint runs only for an unknown
            // address. A known address goes straight to the lookup.
            bool unknown = !IsKnownEndpoint(mailboxService, url);
            if (unknown && !TryConnectEndpoint(url))
            {
                return null;
            }

            // For example, if an address is unknown and RegisterViaAutodiscover fails, this line
            // is never reached and the caller gets null. Otherwise the service is looked up by url
            // after registration.
            return (ExchangeService)GetServiceByUrl(mailboxService, url);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ValidateRedirectUrl(object redirectionUrl)
        {
            bool result = false;
            // new Uri throws on a null, relative or malformed string. Inside the Autodiscover
            // calls, that exception ends the attempt instead of returning false.
            Uri redirectionUri = new Uri((string)redirectionUrl);
            // This serves as the redirection validation callback. A redirect is accepted only when
            // its scheme equals the resource string. Uri.Scheme comes back in lowercase and ==
            // compares ordinally, so the resource value has to match in that case.
            if (AreEqual(GetUriScheme(redirectionUri), GetResourceString(48758)))
            {
                result = true;
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static GetUserSettingsResponse GetUserSettingsWithRetry(object service, object emailAddress, int maxHops, params UserSettingName[] settings)
        {
            // url starts as null, so the first request leaves discovery to the service. It keeps
            // any earlier RedirectUrl value across later address redirects.
            Uri url = null;
            GetUserSettingsResponse response = null;
            // Each pass handles one redirect. With maxHops 10, a RedirectAddress at hop 0, then a
            // RedirectUrl at hop 1, then any other code at hop 2 returns that third response.
            // maxHops 0 skips the loop and throws at once.
            for (int hop = 0; hop < maxHops; hop++)
            {
                SetServiceUrl(service, url);
                // Service connection point lookup is enabled only on hops 0 and 1, so redirects
                // from hop 2 onward rely on the address or URL that was carried forward.
                SetEnableScpLookup(service, hop < 2);
                SetRedirectionCallback(service, new AutodiscoverRedirectionUrlValidationCallback(ValidateRedirectUrl));
                // The service settings are reapplied before every request because a redirect may
                // have changed the url or address used for the next call.
                response = (GetUserSettingsResponse)GetUserSettings2(service, emailAddress, settings);
                if (GetErrorCode(response) == AutodiscoverErrorCode.RedirectAddress)
                {
                    // An address redirect keeps the current url and retries with the new mailbox
                    // address.
                    emailAddress = GetRedirectTarget(response);
                }
                else if (GetErrorCode(response) == AutodiscoverErrorCode.RedirectUrl)
                {
                    url = new Uri((string)GetRedirectTarget(response));
                }
                else
                {
                    // Any code other than the two redirects is returned, errors included. The
                    // caller detects failure by the number of settings returned, not by the error
                    // code.
                    return response;
                }
            }

            // Reached only after maxHops consecutive redirects. In RegisterViaAutodiscover, this
            // exception sends control to the fallback path.
            throw new Exception((string)GetResourceString(63328));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool RegisterViaAutodiscover(string emailAddress)
        {
            try
            {
                // Primary path: the ExchangeService from the credential holder acts for
                // emailAddress through impersonation, and AutodiscoverUrl sets its Url, which
                // later becomes the EwsUrl.
                ExchangeService service = (ExchangeService)GetProvider(credentialProvider);
                SetImpersonatedUserId(service, new ImpersonatedUserId(ConnectingIdType.SmtpAddress, emailAddress));
                ResolveAutodiscoverUrl(service, emailAddress, new AutodiscoverRedirectionUrlValidationCallback(ValidateRedirectUrl));
                // A separate AutodiscoverService, fixed at Exchange2013 and reusing the same
                // credentials, asks only for GroupingInformation, following up to 10 redirects.
                AutodiscoverService autodiscoverService = new AutodiscoverService(ExchangeVersion.Exchange2013);
                SetServiceCredentials(autodiscoverService, GetServiceCredentials(service));
                GetUserSettingsResponse userSettingsResponse = GetUserSettingsWithRetry(autodiscoverService, emailAddress, 10, UserSettingName.GroupingInformation);
                // Registration goes ahead only when exactly one setting comes back. Any other
                // count returns false from inside the try, which is not an exception, so the
                // fallback path does not run.
                if (CountSettings(userSettingsResponse.Settings) == 1)
                {
                    ExMixedFolders.Notification.MailboxInfo mailboxInfo = new ExMixedFolders.Notification.MailboxInfo();
                    SetSmtpAddress(mailboxInfo, emailAddress);
                    SetEwsUrl(mailboxInfo, GetAbsoluteUri(GetServiceUrl(service)));
                    KeyValuePair<UserSettingName, object> setting = userSettingsResponse.Settings.First();
                    // A null setting value makes ToString throw, and the catch below then sends
                    // control to the fallback path.
                    SetGroupingInformation(mailboxInfo, setting.Value.ToString());
                    RegisterMailbox(mailboxService, mailboxInfo);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch
            {
            }

            // Fallback path: it connects with a NetworkCredential built from the holder's user
            // name and password instead of the impersonating service.
            MailboxConnection connection = new MailboxConnection(emailAddress, (ICredentials)new NetworkCredential((string)GetUserName(credentialProvider), (string)GetPassword(credentialProvider)));
            SetFlag(connection, GetActive());
            // A false result from TuNRht5C6N ends registration with false and registers nothing.
            if (!connection.TuNRht5C6N(false))
            {
                return false;
            }

            // The fallback path fills the same three MailboxInfo fields as the primary path,
            // taking the URL and grouping information from the connection.
            ExMixedFolders.Notification.MailboxInfo fallbackInfo = new ExMixedFolders.Notification.MailboxInfo();
            SetSmtpAddress(fallbackInfo, emailAddress);
            SetEwsUrl(fallbackInfo, GetMailboxAddress(connection));
            SetGroupingInformation(fallbackInfo, GetGroupingInformation(connection));
            RegisterMailbox(mailboxService, fallbackInfo);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool RegisterWithService(ExchangeService service, string emailAddress)
        {
            ExMixedFolders.Notification.MailboxInfo mailboxInfo = new ExMixedFolders.Notification.MailboxInfo();
            SetSmtpAddress(mailboxInfo, emailAddress);
            SetEwsUrl(mailboxInfo, GetAbsoluteUri(GetServiceUrl(service)));
            // Grouping information is set to the email address itself rather than to a value
            // returned by a server. The method returns true whatever ProcessMailbox reports.
            SetGroupingInformation(mailboxInfo, emailAddress);
            ProcessMailbox(mailboxService, mailboxInfo, service);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsExcluded(string b)
        {
            // Returns false for every input, so nothing is ever excluded.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombineDelegates(object A_0, object A_1)
        {
            // Delegate.Combine treats a null argument as empty, so combining null with a handler
            // returns that handler.
            return System.Delegate.Combine((System.Delegate)A_0, (System.Delegate)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RemoveDelegate(object A_0, object A_1)
        {
            return System.Delegate.Remove((System.Delegate)A_0, (System.Delegate)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AttachEventHandler(object o, object A_1)
        {
            ((MailboxService)o).cxydJmiViq((MailboxService.ServiceEventHandler)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DetachEventHandler(object o, object A_1)
        {
            ((MailboxService)o).nADds9b1jF((MailboxService.ServiceStateHandler)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUserName(object o)
        {
            return ((CredentialHolder)o).HfdVYdLvku();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeNotification(object o, object A_1, object e)
        {
            ((NotificationSubscriber.NotificationHandler)o).Invoke(A_1, (NotificationEventArgs)e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeSubscriptionError(object o, object A_1, object e)
        {
            ((NotificationSubscriber.SubscriptionErrorHandler)o).Invoke(A_1, (SubscriptionErrorEventArgs)e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeOnSubscriptionError(object o, object A_1)
        {
            ((NotificationSubscriber)o).OnSubscriptionError((SubscriptionErrorEventArgs)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeOnNotification(object o, object A_1)
        {
            ((NotificationSubscriber)o).OnNotificationReceived((NotificationEventArgs)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupValue(object o, object A_1)
        {
            return ((MailboxService)o).DVDVzbAH2W((string)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsKnownEndpoint(object o, object A_1)
        {
            return ((MailboxService)o).PC7V9Ia6hf((string)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int A_0)
        {
            // The integer is a lookup key into StringResources. The text it stands for is not in
            // this file.
            return StringResources.GetString(A_0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogError(object A_0, object A_1, object A_2)
        {
            ExMixedFolders.Logging.Logger.Log((string)A_0, (string)A_1, (string)A_2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool SubscribeFolder(object o, object A_1, object A_2)
        {
            return ((MailboxService)o).UrSVqau1JI((string)A_1, (StreamingSubscription)A_2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUniqueId(object o)
        {
            return ((ServiceId)o).UniqueId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ConnectService(object o)
        {
            ((MailboxService)o).zvKVS8IjRR();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisconnectService(object o)
        {
            ((MailboxService)o).JKwViYKXYx();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetServiceByUrl(object o, object A_1)
        {
            return ((MailboxService)o).bmeVRhFk0h((string)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUriScheme(object A_0)
        {
            return ((Uri)A_0).Scheme;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object A_0, object A_1)
        {
            // The string == operator is ordinal and case-sensitive, and two nulls compare equal.
            return (string)A_0 == (string)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetServiceUrl(object o, object A_1)
        {
            ((AutodiscoverService)o).Url = (Uri)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEnableScpLookup(object A_0, bool A_1)
        {
            ((AutodiscoverService)A_0).EnableScpLookup = A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRedirectionCallback(object o, object A_1)
        {
            ((AutodiscoverService)o).RedirectionUrlValidationCallback = (AutodiscoverRedirectionUrlValidationCallback)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUserSettings2(object o, object A_1, object A_2)
        {
            return ((AutodiscoverService)o).GetUserSettings((string)A_1, (UserSettingName[])A_2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static AutodiscoverErrorCode GetErrorCode(object o)
        {
            return ((AutodiscoverResponse)o).ErrorCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRedirectTarget(object o)
        {
            return ((GetUserSettingsResponse)o).RedirectTarget;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProvider(object o)
        {
            return ((CredentialHolder)o).VFQVCM8D7Y();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetImpersonatedUserId(object o, object A_1)
        {
            ((ExchangeService)o).ImpersonatedUserId = (ImpersonatedUserId)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResolveAutodiscoverUrl(object o, object A_1, object A_2)
        {
            ((ExchangeService)o).AutodiscoverUrl((string)A_1, (AutodiscoverRedirectionUrlValidationCallback)A_2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetServiceCredentials(object o)
        {
            return ((ExchangeServiceBase)o).Credentials;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetServiceCredentials(object o, object A_1)
        {
            ((ExchangeServiceBase)o).Credentials = (ExchangeCredentials)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int CountSettings(object o)
        {
            // Settings is a dictionary keyed by UserSettingName, so the count is the number of
            // distinct settings returned.
            return ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<UserSettingName, object>>)o).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSmtpAddress(object o, object A_1)
        {
            ((ExMixedFolders.Notification.MailboxInfo)o).SMTPAddress = (string)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetServiceUrl(object o)
        {
            return ((ExchangeService)o).Url;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAbsoluteUri(object o)
        {
            // AbsoluteUri throws InvalidOperationException for a relative Uri. A null service Url
            // gives NullReferenceException instead.
            return ((Uri)o).AbsoluteUri;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEwsUrl(object o, object A_1)
        {
            ((ExMixedFolders.Notification.MailboxInfo)o).EwsUrl = (string)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetGroupingInformation(object o, object A_1)
        {
            ((ExMixedFolders.Notification.MailboxInfo)o).GroupingInformation = (string)A_1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool RegisterMailbox(object o, object A_1)
        {
            return ((MailboxService)o).Wf5VU0Zrx0((ExMixedFolders.Notification.MailboxInfo)A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPassword(object o)
        {
            return ((CredentialHolder)o).KteVMDBupq();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFlag(object o, bool A_1)
        {
            ((MailboxConnection)o).MxjRUtBDWc(A_1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMailboxAddress(object o)
        {
            return ((MailboxConnection)o).VWFVOR2Dvw();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetGroupingInformation(object o)
        {
            return ((MailboxConnection)o).GroupingInformation;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ProcessMailbox(object o, object A_1, object A_2)
        {
            // Passes both the mailbox description and the live ExchangeService to the service, and
            // returns the service's bool unchanged.
            return ((MailboxService)o).tj0VcrfXdi((ExMixedFolders.Notification.MailboxInfo)A_1, (ExchangeService)A_2);
        }
    }
}
