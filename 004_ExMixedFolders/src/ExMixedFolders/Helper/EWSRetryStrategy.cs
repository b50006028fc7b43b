/*
 * Decides, for the transient fault handling block's retry policy, whether an exception from an EWS
 * call should be retried. IsTransient is the entry point: when the service flag or app domain name
 * allows retries, it tests each inner exception of an AggregateException and then the exception
 * itself. Each test runs five checks in turn, covering EWS service errors, request errors, SOAP
 * faults and two message-text matches. Any transient result also sets the shared static
 * ExMixedFoldersService.Busyexception flag. The lookup lists are filled once in the constructor
 * and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Protocols;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders.Helper
{
    /// <summary>
    ///     Retry strategy for the EWS calls
    /// </summary>
    public class EWSRetryStrategy :
        ITransientErrorDetectionStrategy
    {
        #region Fields

        /// <summary>
        /// Status codes of an HTTP response carried inside a WebException that make it retryable,
        /// for example 503 ServiceUnavailable; a 500 is not in the list, so it is not retried.
        /// </summary>
        private readonly List<HttpStatusCode> httpRetryStatusCodes;

        /// <summary>
        /// WebExceptionStatus values that make a WebException retryable even when no HTTP response
        /// was received.
        /// </summary>
        private readonly List<WebExceptionStatus> webRetryExceptionStatus;

        /// <summary>
        /// Used in two ways: exact error-code matching in IsTransientByServiceError, and enum
        /// member names matched as message prefixes in IsServiceErrorMessage.
        /// </summary>
        private readonly List<ServiceError> serviceErrorRetries;

        /// <summary>
        /// Substrings searched for, case-sensitively, in ServiceRequestException messages.
        /// </summary>
        private readonly List<string> ewsRetryMessages;

        #endregion Fields

        #region Methods

        /// <summary>
        ///     Determines whether internet connection error
        /// </summary>
        /// <param name="b"></param>
        /// <returns><c>true</c> if internet connection error, <c>false</c> otherwise</returns>
        private bool IsInternetConnectionError(Exception b)
        {
            // Linear scan in which the first matching phrase ends the loop; if no phrase matches,
            // the result is false.
            var result = false;
            foreach (var msg in ewsRetryMessages)
                if (b.Message.Contains(msg))
                {
                    result = true;
                    break;
                }

            return result;
        }

        private bool HttpError(Exception b)
        {
            bool result;

            if (!(b is WebException webException))
            {
                result = false;
            }
            else
            {
                // Response is null or not an HttpWebResponse when no HTTP reply came back, so only
                // the status check in WebError can classify such failures.
                if (!(webException.Response is HttpWebResponse response))
                {
                    result = false;
                }
                else
                {
                    var httpStatusCode = response.StatusCode;
                    result = httpRetryStatusCodes.Contains(httpStatusCode);
                }
            }

            return result;
        }

        private bool WebError(Exception b)
        {
            bool result;
            if (!(b is WebException webException))
                result = false;
            else
                result = webRetryExceptionStatus.Contains(webException.Status);
            return result;
        }

        public bool IsTransientByServiceError(ServiceError error, ServiceResponseException ex = null)
        {
            bool result;
            // A message containing this code blocks a retry even when the error code is in the
            // retry list; without ex, only the code is checked.
            if (ex != null && ex.Message.Contains("5.7.708"))
                result = false;
            else
                result = serviceErrorRetries.Contains(error);
            return result;
        }

        private bool EwsError(Exception b)
        {
            var isTransient = false;

            if (b is ServerBusyException)
            {
                isTransient = true;
            }
            else
            {
                // Any other exception type is left to the later checks in IsTransientError.
                var response = b as ServiceResponseException;
                if (response == null)
                    return false;

                isTransient = IsTransientByServiceError(response.Response.ErrorCode, response);

                // When an inner WebException exists, its result replaces the error-code result.
                // For example, an ErrorServerBusy code whose inner WebException carries a 500
                // response ends as false.
                if (response.InnerException is WebException)
                    isTransient = WebError(response.InnerException) || HttpError(response.InnerException);
            }
            return isTransient;
        }

        private bool ServiceRequestError(Exception b)
        {
            var response = b as ServiceRequestException;
            if (response == null)
                return false;

            var isTransient = false;

            // The message phrases are checked first, and the inner exception is examined only when
            // no phrase matches.
            if (IsInternetConnectionError(b))
            {
                isTransient = true;
            }
            else
            {
                var webException = response.InnerException is WebException;
                if (webException)
                    isTransient = WebError(response.InnerException) || HttpError(response.InnerException);
            }

            return isTransient;
        }

        /// <summary>
        ///     Host Web error
        /// </summary>
        /// <param name="b"></param>
        /// <returns><c>true</c> if the SOAP fault code is InvalidSecurity, <c>false</c> otherwise</returns>
        private bool HttpWebError(Exception b)
        {
            var retryOperation = false;
            if (b is SoapException s)
            {
                // Only a SOAP fault whose code name is exactly InvalidSecurity is retried; every
                // other SoapException returns false.
                retryOperation = s != null && s.Code.Name == "InvalidSecurity";
            }

            return retryOperation;
        }

        private bool IsServiceErrorMessage(Exception b)
        {
            var result = false;
            foreach (var error in serviceErrorRetries)
                if (b.Message.StartsWith(error.ToString()))
                {
                    result = true;
                    break;
                }

            return result;
        }

        private bool IsKnownTransientMessage(Exception b)
        {
            // Guards against null, then matches a fixed substring in the message.
            return b != null && b.Message.Contains("0x40960085");
        }

        private bool IsTransientError(Exception b)
        {
            // The checks short-circuit, so the first one returning true decides and the rest are
            // skipped.
            return EwsError(b) || ServiceRequestError(b) || HttpWebError(b) || IsServiceErrorMessage(b) || IsKnownTransientMessage(b);
        }

        /// <summary>
        ///     Determines whether the specified exception is a transient failure that should be retried.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>Returns <c>true</c> if the specified exception is an intermittent condition; <c>false</c> otherwise.</returns>
        public bool IsTransient(Exception ex)
        {
            bool result;
            // While the service flag is false and the app domain's friendly name lacks the prefix,
            // every exception is reported non-transient, so the retry policy stops retrying at
            // once.
            if (!ExMixedFoldersService.service_is_running && !AppDomain.CurrentDomain.FriendlyName.StartsWith("HOST_DOMAIN_PREFIX"))
            {
                result = false;
            }
            else
            {
                result = false;
                // Inner exceptions are tested in order and the first transient one ends the loop;
                // if none qualifies, the aggregate itself is tested below.
                if (ex is AggregateException my)
                    foreach (var exx in my.InnerExceptions)
                    {
                        result = IsTransientError(exx);
                        if (result)
                            break;
                    }

                if (!result)
                    result = IsTransientError(ex);

                // This is a side effect on shared static state, and nothing in this class resets
                // the flag.
                if (result)
                    ExMixedFoldersService.Busyexception = true;
            }
            return result;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EWSRetryStrategy" /> class.
        /// </summary>
        public EWSRetryStrategy()
        {
            httpRetryStatusCodes = new List<HttpStatusCode>
            {
                HttpStatusCode.GatewayTimeout,
                HttpStatusCode.RequestTimeout,
                HttpStatusCode.ServiceUnavailable,
                HttpStatusCode.NotFound
            };
            webRetryExceptionStatus = new List<WebExceptionStatus>
            {
                WebExceptionStatus.ConnectFailure,
                WebExceptionStatus.KeepAliveFailure,
                WebExceptionStatus.NameResolutionFailure,
                WebExceptionStatus.ReceiveFailure,
                WebExceptionStatus.Timeout
            };
            serviceErrorRetries = new List<ServiceError>
            {
                ServiceError.ErrorInternalServerTransientError,
                ServiceError.ErrorConnectionFailed,
                ServiceError.ErrorClientDisconnected,
                ServiceError.ErrorProxyCallFailed,
                ServiceError.ErrorServerBusy,
                ServiceError.ErrorTooManyObjectsOpened,
                ServiceError.ErrorTimeoutExpired,
                ServiceError.ErrorExceededConnectionCount,
                ServiceError.ErrorMailboxMoveInProgress,
                ServiceError.ErrorInternalServerError,
                ServiceError.ErrorMailboxStoreUnavailable,
                ServiceError.ErrorInsufficientResources
            };
            ewsRetryMessages = new List<string>
            {
               "Unable to connect to the remote server",
                "The underlying connection was closed",
                "The request was aborted"
            };
        }

        #endregion Methods
    }
}
