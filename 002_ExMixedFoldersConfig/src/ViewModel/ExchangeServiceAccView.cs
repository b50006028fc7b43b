/*
 * Wraps one ExchangeServiceAcc for binding. Every setter writes through to the account, drops its
 * connection, marks the main view dirty and raises a change notification, so the next read of
 * Service reconnects with the new settings. Service connects lazily under a lock on the account
 * object, so a background connect and a later read never run Init at the same time. The second
 * caller waits and then sees the first one's result. StatusText and ErrorText report each attempt.
 * The Task alias keeps the thread-pool Task apart from the Exchange Task type.
 */
using Task = System.Threading.Tasks.Task;
using ExMixedFolders;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// View of a service connection; edits go straight into the ExchangeServiceAcc that is saved
    /// </summary>
    public class ExchangeServiceAccView : ViewModelBase
    {
        /// <summary>
        /// The account is both the edited data and the holder of the live connection; views on the
        /// same instance share one lock.
        /// </summary>
        private readonly ExchangeServiceAcc _acc;
        private readonly MainViewModel _mainview;
        private string statusText = "";
        private string errorText = "";

        public ExchangeServiceAccView(ExchangeServiceAcc acc, MainViewModel mainview) : this(acc, mainview, true)
        {
        }

        /// <param name="connect">connect in the background now (else on first use of Service)</param>
        public ExchangeServiceAccView(ExchangeServiceAcc acc, MainViewModel mainview, bool connect)
        {
            DisplayName = "ExchangeServiceAccView";
            _acc = acc;
            _mainview = mainview;
            // Without a mail address there is no background connect; the first read of Service
            // still tries to connect.
            if (connect && !string.IsNullOrEmpty(acc.MailAddress))
                Task.Run(() => Service);
        }

        public ExchangeServiceAcc GetServiceAcc()
        {
            return _acc;
        }

        /// <summary>
        /// The Exchange connection, made on first use
        /// </summary>
        public ExchangeService Service
        {
            get
            {
                // The lock makes a read that comes while a connect is running wait for that
                // connect instead of starting a second one.
                lock (_acc)
                {
                    // Connect runs only while the account holds no service, so a read after a
                    // failed attempt tries again if the service is still null.
                    if (_acc.Service == null)
                        Connect();
                    return _acc.Service;
                }
            }
        }

        private void Connect()
        {
            // These status setters can run on a background thread when the constructor's task
            // connects.
            StatusText = "Connecting " + _acc.Serviceid;
            if (_acc.Init())
            {
                StatusText = "Connected";
                ErrorText = "";
            }
            else
            {
                // On failure both texts get the same message, and the error stays until a later
                // successful connect clears it.
                StatusText = ErrorText = "Not connected";
            }
        }

        // a changed connection setting takes effect on the next use of Service
        private void Changed(string property)
        {
            _acc.Unconnect();
            // Without a main view only the notification is raised.
            if (_mainview != null)
                _mainview.IsDirty = true;
            OnPropertyChanged(property);
        }

        public string Serviceid
        {
            get { return _acc.Serviceid; }
            // A locked service name ignores the new value without any notification.
            set { if (value != _acc.Serviceid && !_acc.Servicenamelocked) { _acc.Serviceid = value; Changed("Serviceid"); } }
        }

        public string Serviceurl
        {
            get { return _acc.Serviceurl; }
            set { if (value != _acc.Serviceurl) { _acc.Serviceurl = value; Changed("Serviceurl"); } }
        }

        public string Domain
        {
            get { return _acc.Domain; }
            set { if (value != _acc.Domain) { _acc.Domain = value; Changed("Domain"); } }
        }

        public string MailAddress
        {
            get { return _acc.MailAddress; }
            set { if (value != _acc.MailAddress) { _acc.MailAddress = value; Changed("MailAddress"); } }
        }

        public string Username
        {
            get { return _acc.Username; }
            set { if (value != _acc.Username) { _acc.Username = value; Changed("Username"); } }
        }

        /// <summary>
        /// Takes a new password in clear text and keeps it encrypted; shows nothing
        /// </summary>
        public string NewPassword
        {
            // Always empty, so the stored password is never shown.
            get { return ""; }
            // There is no equality check: every set, even with the same or empty text, stores a
            // new encrypted value, drops the connection and marks the configuration dirty.
            set { _acc.Password = ExchangeServiceAcc.EncryptMessage(value, "service1@exchangeserver1"); Changed("NewPassword"); }
        }

        public int Requested_server_version
        {
            get { return _acc.Requested_server_version; }
            set { if (value != _acc.Requested_server_version) { _acc.Requested_server_version = value; Changed("Requested_server_version"); } }
        }

        public string Autodiscover
        {
            get { return _acc.Autodiscover; }
            set { if (value != _acc.Autodiscover) { _acc.Autodiscover = value; Changed("Autodiscover"); } }
        }

        public string TrustEachCert
        {
            get { return _acc.TrustEachCert; }
            set { if (value != _acc.TrustEachCert) { _acc.TrustEachCert = value; Changed("TrustEachCert"); } }
        }

        public string UseImpersonation
        {
            get { return _acc.UseImpersonation; }
            set { if (value != _acc.UseImpersonation) { _acc.UseImpersonation = value; Changed("UseImpersonation"); } }
        }

        /// <summary>
        /// How impersonated users are named: a ConnectingIdType (0 PrincipalName, 2 SmtpAddress)
        /// </summary>
        public int ImpersonationIdType
        {
            get { return _acc.ImpersonationIdType; }
            set { if (value != _acc.ImpersonationIdType) { _acc.ImpersonationIdType = value; Changed("ImpersonationIdType"); } }
        }

        public string ImpersonationUser
        {
            get { return _acc.ImpersonationUser; }
            set { if (value != _acc.ImpersonationUser) { _acc.ImpersonationUser = value; Changed("ImpersonationUser"); } }
        }

        public string StatusText
        {
            get { return statusText; }
            // Raises a notification only on a real change.
            set { if (value != statusText) { statusText = value; OnPropertyChanged("StatusText"); } }
        }

        public string ErrorText
        {
            get { return errorText; }
            set { if (value != errorText) { errorText = value; OnPropertyChanged("ErrorText"); } }
        }
    }
}
