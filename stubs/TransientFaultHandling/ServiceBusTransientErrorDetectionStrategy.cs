// Stand-in for Microsoft.Practices.EnterpriseLibrary.WindowsAzure.TransientFaultHandling.ServiceBus.ServiceBusTransientErrorDetectionStrategy
// (Enterprise Library Windows Azure Integration Pack). 004 (MixJob.ItemProperties.cs) uses it to retry EWS calls: time-outs, socket
// and connection failures and "server busy" answers count as transient, looked for in the exception and its inner ones.
using System;
using System.Net;
using System.Net.Sockets;
using Microsoft.Practices.TransientFaultHandling;

namespace Microsoft.Practices.EnterpriseLibrary.WindowsAzure.TransientFaultHandling.ServiceBus
{
    public class ServiceBusTransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        public bool IsTransient(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is TimeoutException || e is SocketException || e.GetType().Name == "ServerBusyException")
                    return true;
                if (e is WebException we)
                {
                    switch (we.Status)
                    {
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.KeepAliveFailure:
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.SendFailure:
                        case WebExceptionStatus.Timeout:
                            return true;
                    }
                    if (we.Response is HttpWebResponse r && (r.StatusCode == HttpStatusCode.ServiceUnavailable || r.StatusCode == HttpStatusCode.GatewayTimeout || r.StatusCode == HttpStatusCode.RequestTimeout))
                        return true;
                }
            }
            return false;
        }
    }
}
