/*
 * Holds a user name and password and builds an Exchange Web Services client from them.
 * CreateService creates an ExchangeService for the Exchange 2013 schema and attaches web
 * credentials only when a user name is set. It turns on full tracing when a trace listener is
 * present. It returns null if the service object cannot be constructed.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
namespace ExMixedFolders
{
    internal class ExchangeConnection
    {
        private string userName;
        private string password;
        private string reserved;
        private ITraceListener traceListener;

        public ExchangeConnection(string userName, string password)
        {
            this.userName = "";
            this.password = "";
            reserved = "";
            traceListener = null;
            this.userName = userName;
            this.password = password;
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public ExchangeService CreateService()
        {
            ExchangeService service;
            try
            {
                service = new ExchangeService(ExchangeVersion.Exchange2013);
            }
            catch (Exception)
            {
                // A construction failure yields null instead of an exception, so callers must
                // check the result.
                return null;
            }
            // A null or empty user name leaves credentials unset, and the password is then
            // ignored.
            if (!string.IsNullOrEmpty(userName))
            {
                service.Credentials = new WebCredentials(userName, password);
            }
            if (traceListener != null)
            {
                service.TraceListener = traceListener;
                service.TraceFlags = TraceFlags.All;
                service.TraceEnabled = true;
            }
            return service;
        }
    }
}
