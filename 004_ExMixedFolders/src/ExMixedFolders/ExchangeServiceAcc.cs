/*
 * Settings of one Exchange connection, plus the code that turns them into an ExchangeService. Init
 * decrypts the stored password with PasswordKey, sets the credentials, uses either autodiscover or
 * the fixed URL, and can test the connection by binding the mailbox root folder. The implicit
 * conversion lets the object be passed where an ExchangeService is expected; it yields null until
 * Init has stored a service. Passwords are stored as Base64 of a random IV followed by the AES
 * ciphertext, with the key being the SHA-256 hash of the key string.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    // A service connection (Exchange account). The public read/write members are the file format of
    // <id>.service.settings.conf, written by the configuration window with XmlSerializer.
    public partial class ExchangeServiceAcc
    {
        // the key the configuration window encrypts the passwords with (002 Excel/EditinExcel.cs)
        internal const string PasswordKey = "service1@exchangeserver1";

        public string Serviceid { get; set; }
        public string Serviceurl { get; set; }
        public string Domain { get; set; }
        public string MailAddress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Init casts this number directly to ExchangeVersion.
        /// </summary>
        public int Requested_server_version { get; set; }
        /// <summary>
        /// Init compares Autodiscover with "true" ignoring case, so any other text means a fixed
        /// URL, unless Serviceurl is empty.
        /// </summary>
        public string Autodiscover { get; set; } = "False";
        public string TrustEachCert { get; set; } = "False";
        public string UseImpersonation { get; set; } = "False";
        public int ImpersonationIdType { get; set; }
        public string ImpersonationUser { get; set; }
        public bool Servicenamelocked { get; set; }
        public string ProxyURL { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
        public string ErrorMailAddress { get; set; }

        internal ExchangeService Service { get; set; }
        internal bool Service_is_connected { get; set; }
        internal bool HasErrorMail { get { return !string.IsNullOrEmpty(ErrorMailAddress); } }

        /// <summary>
        /// A null account converts to null instead of throwing.
        /// </summary>
        public static implicit operator ExchangeService(ExchangeServiceAcc acc)
        {
            return acc?.Service;
        }

        /// <summary>
        /// Builds the ExchangeService of this connection. Without a password the stored (encrypted) one
        /// is used; with testserver the connection is tried by binding the root folder of its mailbox.
        /// </summary>
        public bool Init(string password = null, bool testserver = false)
        {
            // Reset first, so any failure below makes the call return false.
            Service_is_connected = false;
            try
            {
                // A password passed in wins, even an empty one. If there is no stored password
                // either, an empty string is used in the credentials.
                if (password == null && !string.IsNullOrEmpty(Password))
                    password = DecryptMessage(Password, PasswordKey);

                ExchangeService service = new ExchangeService((ExchangeVersion)Requested_server_version);
                // Without a Username, the service's credentials are left as ExchangeService sets
                // them.
                if (!string.IsNullOrEmpty(Username))
                    service.Credentials = new WebCredentials(Username, password ?? "", Domain);

                // Serviceurl must be an absolute URI. Otherwise new Uri throws, the catch swallows
                // the exception, and Init returns false.
                if (string.Equals(Autodiscover, "true", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(Serviceurl))
                    service.AutodiscoverUrl(MailAddress, RedirectionUrlValidationCallback);
                else
                    service.Url = new Uri(Serviceurl);

                Service = service;
                if (testserver)
                {
                    // With a MailAddress this is the root of that mailbox; without one it is the
                    // root of the connecting account's own mailbox.
                    FolderId root = string.IsNullOrEmpty(MailAddress)
                        ? new FolderId(WellKnownFolderName.MsgFolderRoot)
                        : new FolderId(WellKnownFolderName.MsgFolderRoot, new Mailbox(MailAddress));
                    Folder.Bind(service, root);
                }
                Service_is_connected = true;
            }
            catch (Exception)
            {
                // the caller logs that the connection failed
                if (testserver)
                    Service = null;
            }
            return Service_is_connected;
        }

        public void Unconnect()
        {
            Service = null;
            Service_is_connected = false;
        }

        public string GetDomain()
        {
            if (!string.IsNullOrEmpty(Domain))
                return Domain;
            if (!string.IsNullOrEmpty(MailAddress) && MailAddress.Contains("@"))
                return MailAddress.Substring(MailAddress.IndexOf('@') + 1);
            return Domain;
        }

        // the directory server of the account's domain (the GAL job reads the address lists there)
        internal AD.LdapServer ServerLDAP
        {
            get { return new AD.LdapServer(GetDomain()); }
        }

        public static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // Autodiscover follows only redirects to https URLs. A relative URL makes new Uri
            // throw.
            return new Uri(redirectionUrl).Scheme == "https";
        }

        /// <summary>
        /// Each call draws a new random IV, so the same message encrypts differently every time. A
        /// 5-byte message gives 16 bytes of IV plus one 16-byte padded block, which is 32 bytes or
        /// 44 Base64 characters. A null message returns null.
        /// </summary>
        public static string EncryptMessage(string message, string key)
        {
            if (message == null)
                return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(message);
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Takes the first BlockSize/8 bytes, 16 for AES, as the IV and decrypts the rest. A wrong
        /// key or damaged text throws out of this method, and inside Init that makes Init return
        /// false. Null or empty input is returned unchanged.
        /// </summary>
        public static string DecryptMessage(string message, string key)
        {
            if (string.IsNullOrEmpty(message))
                return message;
            byte[] data = Convert.FromBase64String(message);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// SHA-256 always gives 32 bytes, so the AES key is 256 bits. A null key is hashed the same
        /// way as an empty one.
        /// </summary>
        private static byte[] DeriveKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            }
        }
    }
}
