using Humanizer;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.Helper
{
    /// <summary>What an EWS response code means, for the log (MixJob.Errors.cs HandleMixException).</summary>
    public struct ResponseCodeInfo
    {
        public ServiceError Code;
        public string Message;
    }

    public class ResponseCodeHelper
    {
        /// <summary>
        /// Created once when the type initialises; Instance() always returns this same object.
        /// </summary>
        private static readonly ResponseCodeHelper instance = new ResponseCodeHelper();

        public static ResponseCodeHelper Instance()
        {
            return instance;
        }

        /// <summary>The code's name in words ("ErrorItemNotFound" -> "Error item not found"); null for NoError.</summary>
        public ResponseCodeInfo? GetResponseCodeInfo(ServiceError code)
        {
            // Null means there is nothing to log for this code.
            if (code == ServiceError.NoError)
                return null;
            return new ResponseCodeInfo { Code = code, Message = code.ToString().Humanize() };
        }
    }

    /// <summary>The base64 text of binary property values, as search filters compare them (MixJob.ChangeKeys.cs).</summary>
    public static class Base64
    {
        /// <summary>
        /// Null input stays null; e.g. the bytes 01 02 03 give "AQID".
        /// </summary>
        public static string SkUrlDecode(byte[] value)
        {
            return value == null ? null : System.Convert.ToBase64String(value);
        }
    }
}
