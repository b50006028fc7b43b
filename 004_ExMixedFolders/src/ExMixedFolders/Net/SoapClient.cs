/*
 * Sends an XML body as an HTTP request to a configured URL and returns the response text, or an
 * error message, as a string. The two constructors pick the authentication mode. One builds a
 * Base64 token from a user name and password, which Send puts in a request header. The other
 * stores an ICredentials object, which Send hands to the request when no token exists. Send checks
 * the body by parsing it, attaches caller cookies, writes the parsed document and waits for the
 * response. It keeps the response headers and cookies for the read-only properties and logs each
 * stage through Log.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace ExMixedFolders.Net
{
    internal partial class SoapClient
    {
        // Fields
        private string url;
        private ICredentials credentials;
        /// <summary>
        /// Empty unless the user-name constructor built it; a non-empty value makes Send ignore
        /// credentials.
        /// </summary>
        private string authToken;
        private bool noProxy;
        /// <summary>
        /// Set by Send from the latest response, including an error response carried by a
        /// WebException; null before any call.
        /// </summary>
        private WebHeaderCollection responseHeaders;
        /// <summary>
        /// Updated only when a response arrives without an exception, so after a failed call it
        /// still holds the previous call's cookies.
        /// </summary>
        private CookieCollection responseCookies;

        // Constructors
        public SoapClient(string url, ICredentials credentials)
        {
            this.url = "";
            this.credentials = null;
            authToken = "";
            noProxy = false;
            responseHeaders = null;
            responseCookies = null;
            this.url = url;
            this.credentials = credentials;
        }

        /// <summary>
        /// Leaves credentials null. The user name and password are joined by a separator from Text
        /// and Base64-encoded from their Encoding.Default bytes, so the token depends on the
        /// platform's default encoding.
        /// </summary>
        public SoapClient(string url, string userName, string password)
        {
            this.url = "";
            credentials = null;
            authToken = "";
            noProxy = false;
            responseHeaders = null;
            responseCookies = null;
            string pair = userName + Text(38694) + password;
            authToken = Convert.ToBase64String(Encoding.Default.GetBytes(pair));
            this.url = url;
        }

        // Properties
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public ICredentials Credentials
        {
            get { return credentials; }
            set { credentials = value; }
        }

        public bool NoProxy
        {
            get { return noProxy; }
            set { noProxy = value; }
        }

        public WebHeaderCollection ResponseHeaders
        {
            get { return responseHeaders; }
        }

        public CookieCollection ResponseCookies
        {
            get { return responseCookies; }
        }

        // Methods
        private void LogHeaders(WebHeaderCollection headers, string label)
        {
            // Any failure, such as a null collection, is swallowed so logging cannot interrupt
            // Send.
            try
            {
                string text = "";
                string[] keys = headers.AllKeys;
                // Values under this header name are replaced by three asterisks, matched
                // case-insensitively; each other header becomes one line of key, separator and
                // value.
                string authHeader = Text(62110);
                for (int i = 0; i < keys.Length; i++)
                {
                    string key = keys[i];
                    string value = headers[key];
                    if (string.Equals(key, authHeader, StringComparison.OrdinalIgnoreCase))
                        value = "***";
                    text = string.Concat(new string[] { text, key, Text(61974), value, Environment.NewLine });
                }
                Log(text, label);
            }
            catch
            {
            }
        }

        private void LogCookies(CookieCollection cookies, string label)
        {
            try
            {
                // Nothing is logged for an empty collection; a null one throws here and is
                // swallowed.
                if (cookies.Count == 0) return;
                string text = "";
                foreach (Cookie cookie in cookies)
                {
                    text = text + cookie.ToString() + Environment.NewLine;
                }
                Log(text, label);
            }
            catch
            {
            }
        }

        public string Send(string body, CookieCollection cookies = null)
        {
            // Without a URL no request is built and a fixed message from Text is returned in place
            // of a response.
            if (string.IsNullOrEmpty(url))
                return Text(61982);

            string result = "";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers.Add(Text(62070), Text(62084));
            if (noProxy)
                request.Proxy = null;
            // The token takes precedence; credentials are used only when no token was built.
            if (!string.IsNullOrEmpty(authToken))
                request.Headers[Text(62110)] = Text(62140) + authToken;
            else
                request.Credentials = credentials;
            request.ContentType = Text(62156);
            request.Accept = Text(62208);
            request.Method = Text(34372);

            XmlDocument document = new XmlDocument();
            // Stops LoadXml from resolving external resources referenced by the body.
            document.XmlResolver = null;
            try
            {
                // Parsing acts as validation: malformed XML returns an error message with the
                // original body appended, before the request stream is opened.
                document.LoadXml(body);
            }
            catch (Exception ex)
            {
                result = Text(62228) + ex.Message + Text(62282) + body;
                Log(result, Text(62294));
                return result;
            }

            // A container is always set so the response's cookies are collected even when the
            // caller passes none.
            request.CookieContainer = new CookieContainer();
            if (cookies != null)
            {
                request.CookieContainer.Add(cookies);
                LogCookies(cookies, Text(62314));
            }

            Stream stream;
            try
            {
                stream = request.GetRequestStream();
            }
            catch (Exception ex)
            {
                result = Text(62348) + ex.Message + Text(62282);
                Log(result, Text(62294));
                return result;
            }

            if (!string.IsNullOrEmpty(body))
                document.Save(stream);
            stream.Close();

            LogHeaders(request.Headers, Text(62384));
            Log(document.OuterXml, Text(62418));

            // Waiting on the handle blocks until the response arrives, making the call effectively
            // synchronous.
            IAsyncResult asyncResult = request.BeginGetResponse(null, null);
            asyncResult.AsyncWaitHandle.WaitOne();

            WebResponse response = null;
            try
            {
                response = request.EndGetResponse(asyncResult);
                responseHeaders = response.Headers;
                LogHeaders(response.Headers, Text(62436));
                responseCookies = (response as HttpWebResponse).Cookies;
                LogCookies(responseCookies, Text(62472));
            }
            catch (Exception ex)
            {
                // For HTTP error statuses the WebException carries the server's response, whose
                // body is appended to the error message.
                WebException webException = ex as WebException;
                if (webException != null)
                {
                    result = Text(62348) + webException.Message + Text(62282);
                    if (webException.Response != null)
                    {
                        using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream()))
                        {
                            result = result + reader.ReadToEnd();
                        }
                        responseHeaders = webException.Response.Headers;
                        LogHeaders(webException.Response.Headers, Text(62436));
                    }
                }
                else
                {
                    result = Text(62348) + ex.Message + Text(62282);
                }
            }

            // When EndGetResponse threw, response is null, so this read and the Close below fail
            // silently and result keeps the error message built above.
            try
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    result = result + reader.ReadToEnd();
                }
            }
            catch
            {
            }

            try
            {
                response.Close();
            }
            catch
            {
            }

            Log(result, Text(62294));
            return result;
        }

        private void Log(string message, string label = "")
        {
            try
            {
                // A fixed source name from Text goes ahead of message and label; logger failures
                // are ignored.
                ExMixedFolders.Logging.Logger.Log(Text(11666), message, label);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the string stored under a numeric id; every literal this class uses comes
        /// through here.
        /// </summary>
        private static string Text(int id)
        {
            return (string)gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
        }
    }
}
