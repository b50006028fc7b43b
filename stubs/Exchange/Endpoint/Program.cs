// Stand-in for the Exchange server's EWS endpoint (EWS/Exchange.asmx) for the two SOAP operations the Managed API
// lacks and the project posts itself (004 Helper.EWSProxy over Net/SoapClient): ExportItems and UploadItems
// (CreateNew, Update, UpdateOrCreate). Answers from the same mailbox store as the Managed API stand-in
// ($EXCHANGE_STANDIN_DIR). Usage: mono ExchangeEndpoint.exe <port>   -> http://localhost:<port>/EWS/Exchange.asmx
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.StandIn;

namespace Microsoft.Exchange.WebServices.Endpoint
{
    internal static class Program
    {
        private const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string NsMessages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private const string NsTypes = "http://schemas.microsoft.com/exchange/services/2006/types";

        private static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono ExchangeEndpoint.exe <port>");
                return 1;
            }
            // Nothing here checks credentials: every request to the prefix is answered, whereas
            // the Exchange endpoint requires authentication.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("EWS endpoint: http://localhost:{0}/EWS/Exchange.asmx", port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                XmlDocument request = new XmlDocument();
                request.XmlResolver = null;
                request.Load(context.Request.InputStream);
                XmlElement operation = null;
                foreach (XmlNode node in request.GetElementsByTagName("Body", NsSoap)[0].ChildNodes)
                    operation = operation ?? node as XmlElement;
                XmlNodeList impersonation = request.GetElementsByTagName("ConnectingSID", NsTypes);
                string mailbox = impersonation.Count > 0 ? impersonation[0].InnerText.Trim() : null;
                // Only ExportItems and UploadItems are answered; any other operation gets a
                // soap:Client fault with HTTP 500. The Exchange endpoint serves the whole EWS
                // operation set.
                if (operation != null && operation.LocalName == "ExportItems")
                    body = ExportItems(mailbox, operation);
                else if (operation != null && operation.LocalName == "UploadItems")
                    body = UploadItems(mailbox, operation);
                else
                    throw new NotSupportedException("The request isn't ExportItems or UploadItems.");
            }
            catch (Exception e)
            {
                status = 500;
                body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + Escape(e.Message) + "</faultstring></soap:Fault>";
            }
            byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + NsSoap
                + "\" xmlns:m=\"" + NsMessages + "\" xmlns:t=\"" + NsTypes + "\"><soap:Header><t:ServerVersionInfo MajorVersion=\"14\" "
                + "MinorVersion=\"1\" Version=\"Exchange2010_SP1\"/></soap:Header><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        private static string ExportItems(string mailbox, XmlElement operation)
        {
            StringBuilder messages = new StringBuilder();
            foreach (XmlElement id in operation.GetElementsByTagName("ItemId", NsTypes))
            {
                string message;
                try
                {
                    if (mailbox != null)
                        Store.Default.MailboxKey(mailbox);
                    StoreRecord record = Store.Default.GetItem(id.GetAttribute("Id"));
                    message = Success(ItemId(record) + "<m:Data>" + Convert.ToBase64String(record.ToBytes()) + "</m:Data>");
                }
                catch (Exception e)
                {
                    message = Error(e);
                }
                messages.Append("<m:ExportItemsResponseMessage" + message + "</m:ExportItemsResponseMessage>");
            }
            return "<m:ExportItemsResponse><m:ResponseMessages>" + messages + "</m:ResponseMessages></m:ExportItemsResponse>";
        }

        private static string UploadItems(string mailbox, XmlElement operation)
        {
            StringBuilder messages = new StringBuilder();
            foreach (XmlElement item in operation.GetElementsByTagName("Item", NsTypes))
            {
                string message;
                try
                {
                    Store store = Store.Default;
                    if (mailbox != null)
                        store.MailboxKey(mailbox);
                    XmlElement parent = item["ParentFolderId", NsTypes], id = item["ItemId", NsTypes];
                    StoreRecord data = StoreRecord.FromBytes(Convert.FromBase64String(item["Data", NsTypes].InnerText));
                    string action = item.GetAttribute("CreateAction"), existing = id == null ? null : id.GetAttribute("Id");
                    StoreRecord record;
                    if (action == "Update" || (action == "UpdateOrCreate" && existing != null && store.TryGetItem(existing) != null))
                        record = store.ReplaceItem(existing, data, mailbox);
                    else if (action == "CreateNew" || action == "UpdateOrCreate")
                        record = store.CreateItem(store.GetFolder(parent.GetAttribute("Id")), data, mailbox);
                    else
                        throw new ArgumentException("CreateAction must be CreateNew, Update or UpdateOrCreate.");
                    message = Success(ItemId(record));
                }
                catch (Exception e)
                {
                    message = Error(e);
                }
                messages.Append("<m:UploadItemsResponseMessage" + message + "</m:UploadItemsResponseMessage>");
            }
            return "<m:UploadItemsResponse><m:ResponseMessages>" + messages + "</m:ResponseMessages></m:UploadItemsResponse>";
        }

        private static string ItemId(StoreRecord record)
        {
            // The ChangeKey here is the record's version number, whereas Exchange change keys are
            // opaque base64 strings.
            return "<m:ItemId Id=\"" + Escape(record.Id) + "\" ChangeKey=\"" + record.Version + "\"/>";
        }

        private static string Success(string content)
        {
            return " ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode>" + content;
        }

        private static string Error(Exception e)
        {
            return " ResponseClass=\"Error\"><m:MessageText>" + Escape(e.Message) + "</m:MessageText><m:ResponseCode>"
                + (e is ServiceResponseException ? ((ServiceResponseException)e).ErrorCode : ServiceError.ErrorInternalServerError) + "</m:ResponseCode><m:DescriptiveLinkKey>0</m:DescriptiveLinkKey>";
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? "");
        }
    }
}
