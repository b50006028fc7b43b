/*
 * Calls EWS's ExportItems and UploadItems by building the SOAP envelope as a string and posting it
 * with SoapClient to the service's URL, using the service's credentials. Call adds the server
 * version header and, when the service impersonates someone, an ExchangeImpersonation header. It
 * then parses the reply and throws if the reply is not XML, if any message is not a success, or if
 * there are no messages at all. ExportItems matches the returned messages to the requested ids by
 * their position.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Xml;
using ExMixedFolders.EWS_Proxy;
using ExMixedFolders.Net;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.Helper
{
    /// <summary>
    /// EWS's ExportItems and UploadItems operations (not in the Managed API), posted as SOAP to the
    /// ExchangeService's URL with its credentials and impersonation.
    /// </summary>
    public static class EWSProxy
    {
        private const string NsMessages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private const string NsTypes = "http://schemas.microsoft.com/exchange/services/2006/types";

        /// <summary>
        /// Call throws unless it returns at least one message, so the single id is always present
        /// in the result.
        /// </summary>
        public static void ExportItem(ExchangeService service, ItemId itemId, out byte[] data)
        {
            Dictionary<ItemId, byte[]> items;
            ExportItems(service, new Dictionary<ItemId, byte[]> { { itemId, null } }, out items);
            data = items[itemId];
        }

        /// <summary>
        /// Only the keys of itemIds are used; their values are ignored. The keys are copied once,
        /// so index i is both the i-th ItemId in the request and the i-th response message. For ids
        /// A and B with replies m0 and m1, A gets the Data of m0. Extra entries on either side are
        /// dropped.
        /// </summary>
        public static void ExportItems(ExchangeService service, Dictionary<ItemId, byte[]> itemIds, out Dictionary<ItemId, byte[]> items)
        {
            List<ItemId> ids = new List<ItemId>(itemIds.Keys);
            string body = "<m:ExportItems><m:ItemIds>";
            foreach (ItemId id in ids)
                body += "<t:ItemId Id=\"" + SecurityElement.Escape(id.UniqueId) + "\"/>";
            List<XmlElement> messages = Call(service, body + "</m:ItemIds></m:ExportItems>");
            items = new Dictionary<ItemId, byte[]>();
            for (int i = 0; i < messages.Count && i < ids.Count; i++)
                items[ids[i]] = Convert.FromBase64String(messages[i]["Data", NsMessages].InnerText);
        }

        /// <summary>
        /// CreateAction is written as its enum name. The ItemId element is left out when itemId is
        /// null or empty. The new id is read from the ItemId element of the first response message.
        /// </summary>
        public static ItemId UploadItem(ExchangeService service, FolderId parentFolderId, CreateActionType createAction, string itemId, byte[] data)
        {
            string body = "<m:UploadItems><m:Items><t:Item CreateAction=\"" + createAction + "\">"
                + "<t:ParentFolderId Id=\"" + SecurityElement.Escape(parentFolderId.UniqueId) + "\"/>"
                + (string.IsNullOrEmpty(itemId) ? "" : "<t:ItemId Id=\"" + SecurityElement.Escape(itemId) + "\"/>")
                + "<t:Data>" + Convert.ToBase64String(data) + "</t:Data></t:Item></m:Items></m:UploadItems>";
            XmlElement id = Call(service, body)[0]["ItemId", NsMessages];
            return new ItemId(id.GetAttribute("Id"));
        }

        /// <summary>Posts one request; returns its response messages, throws on the first that is not a success.</summary>
        private static List<XmlElement> Call(ExchangeService service, string body)
        {
            // This version is sent every time, whatever RequestedServerVersion the service has.
            string header = "<t:RequestServerVersion Version=\"Exchange2010_SP1\"/>";
            ImpersonatedUserId user = service.ImpersonatedUserId;
            if (user != null)
                header += "<t:ExchangeImpersonation><t:ConnectingSID><t:" + user.IdType + ">" + SecurityElement.Escape(user.Id)
                    + "</t:" + user.IdType + "></t:ConnectingSID></t:ExchangeImpersonation>";
            string envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:m=\"" + NsMessages
                + "\" xmlns:t=\"" + NsTypes + "\"><soap:Header>" + header + "</soap:Header><soap:Body>" + body + "</soap:Body></soap:Envelope>";

            // Credentials that are not WebCredentials are replaced by the process's default
            // credentials.
            WebCredentials credentials = service.Credentials as WebCredentials;
            SoapClient client = new SoapClient(service.Url.ToString(),
                credentials != null ? credentials.Credentials : CredentialCache.DefaultCredentials);
            string response = client.Send(envelope);

            XmlDocument document = new XmlDocument();
            // With no resolver, loading the reply does not fetch any external resources it refers
            // to.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(response);
            }
            catch (XmlException)
            {
                // A reply that is not XML is turned into an exception that carries the raw text.
                throw new ServiceRequestException(response);
            }
            List<XmlElement> messages = new List<XmlElement>();
            // Collects the messages of every ResponseMessages element, skipping child nodes that
            // are not elements, such as whitespace or comments.
            foreach (XmlNode node in document.GetElementsByTagName("ResponseMessages", NsMessages))
            {
                foreach (XmlNode message in node.ChildNodes)
                {
                    XmlElement element = message as XmlElement;
                    if (element == null)
                        continue;
                    if (element.GetAttribute("ResponseClass") != "Success")
                    {
                        ServiceError error;
                        // An unknown ResponseCode becomes ErrorInternalServerError, and a missing
                        // MessageText is replaced by the code's name.
                        if (!Enum.TryParse(element["ResponseCode", NsMessages].InnerText, out error))
                            error = ServiceError.ErrorInternalServerError;
                        XmlElement text = element["MessageText", NsMessages];
                        throw new ServiceResponseException(new ServiceResponse(error, text != null ? text.InnerText : error.ToString()));
                    }
                    messages.Add(element);
                }
            }
            if (messages.Count == 0)
                throw new ServiceRequestException(response);
            return messages;
        }
    }
}
