/*
 * Collects small static helpers on the partial MixJob class, each wrapping one cast plus one
 * member access or library call behind object-typed parameters and results. Each helper casts its
 * object arguments to the concrete type it expects, so an argument of the wrong type raises
 * InvalidCastException and a null reference argument reaches the member access and raises
 * NullReferenceException. The helpers cover Exchange items, appointments, folders and name
 * resolutions, XML held in user configurations, files, strings, regular expressions, directory
 * search results and service account state. They keep no state of their own and need no call
 * order, and each is marked NoInlining so the JIT keeps it as a separate call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.AD;
using ExMixedFolders.Helper;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Assigns the body on the in-memory item; EWS sends the change to the server only when the
        /// item is later saved or updated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemBody(object b, object c) => ((Microsoft.Exchange.WebServices.Data.Item)b).Body = (Microsoft.Exchange.WebServices.Data.MessageBody)c;
        /// <summary>
        /// The inner cast requires b to be a string; the outer cast then runs the library's
        /// implicit string-to-MessageBody conversion, so the result is a new body object ready for
        /// SetItemBody.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToMessageBody(object b) {
            return (Microsoft.Exchange.WebServices.Data.MessageBody)(string)b;
        }

        /// <summary>
        /// Like SetItemBody, this changes only the local item until it is saved or updated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemSubject(object b, object c) => ((Microsoft.Exchange.WebServices.Data.Item)b).Subject = (string)c;
        /// <summary>
        /// Both arguments are cast to string and passed in the same order to Logger.LogError; a
        /// non-string argument throws before anything is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogErrorMessage(object b, object c) {
            ExMixedFolders.Logging.Logger.LogError((string)b, (string)c);
        }

        /// <summary>
        /// Reading a property that was not loaded on the item makes EWS throw
        /// ServiceObjectPropertyException, whose property can be read with
        /// GetExceptionPropertyDefinition.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemParentFolderId(object b) => ((Microsoft.Exchange.WebServices.Data.Item)b).ParentFolderId;
        /// <summary>
        /// The StringList returned here is the type that StringListContains and StringListAdd
        /// expect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemCategories(object b) => ((Microsoft.Exchange.WebServices.Data.Item)b).Categories;
        /// <summary>
        /// The cast accepts only a Task, not any Item, so mail or appointment items throw
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTaskOwner(object b) => ((Microsoft.Exchange.WebServices.Data.Task)b).Owner;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringListContains(object b, object c) => ((Microsoft.Exchange.WebServices.Data.StringList)b).Contains((string)c);
        /// <summary>
        /// Appends without checking for an existing entry; StringListContains is the separate test
        /// for a duplicate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StringListAdd(object b, object c) => ((Microsoft.Exchange.WebServices.Data.StringList)b).Add((string)c);
        /// <summary>
        /// The Organizer EmailAddress returned here is the input GetEmailAddressName expects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAppointmentOrganizer(object b) => ((Microsoft.Exchange.WebServices.Data.Appointment)b).Organizer;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEmailAddressName(object b) => ((Microsoft.Exchange.WebServices.Data.EmailAddress)b).Name;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetServerVersionString(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeServerInfo)b).VersionString;
        /// <summary>
        /// TotalCount is the number of items matching the search on the server, which can exceed
        /// the items in the returned page; for example a page of 50 can report 1200.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetFindItemsTotalCount(object b) => ((Microsoft.Exchange.WebServices.Data.FindItemsResults<Microsoft.Exchange.WebServices.Data.Item>)b).TotalCount;
        /// <summary>
        /// Returns the definition of the property whose access raised the exception, letting a
        /// caller tell which property was missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionPropertyDefinition(object b) => ((Microsoft.Exchange.WebServices.Data.ServiceObjectPropertyException)b).PropertyDefinition;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResponseCodeHelper() { return ExMixedFolders.Helper.ResponseCodeHelper.Instance(); }
        /// <summary>
        /// Returns the flags enum directly rather than boxing it, so callers can test single rights
        /// with bitwise checks; the folder must have this property loaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Microsoft.Exchange.WebServices.Data.EffectiveRights GetFolderEffectiveRights(object b) => ((Microsoft.Exchange.WebServices.Data.Folder)b).EffectiveRights;
        /// <summary>
        /// Returns null at the innermost exception, which ends any loop that walks the chain
        /// through this helper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object b) => ((Exception)b).InnerException;
        /// <summary>
        /// GetType gives the runtime type, so a derived exception type does not compare equal to
        /// its base type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetExceptionType(object b) => ((Exception)b).GetType();
        /// <summary>
        /// Needs a Settings instance as argument; the value comes from that instance, not from any
        /// static default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetCanShowNamesInLog(object b) => ((ExMixedFolders.Properties.Settings)b).CanShowNamesInLog;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetItemIdInLog(object b) => ((ExMixedFolders.Properties.Settings)b).ItemIdInlog;
        /// <summary>
        /// string.Concat treats null elements as empty and converts others with ToString, so {
        /// "id=", 5 } gives "id=5"; a null array throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object b) { return string.Concat((object[])b); }
        /// <summary>
        /// Same joining for a string array; null entries add nothing, so { "a", null, "b" } gives
        /// "ab".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object b) { return string.Concat((string[])b); }
        /// <summary>
        /// Forwards the two strings to FTItemCache.Get in the same order and returns its result
        /// unchanged as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCachedItem(object b, object c, object d) => ((ExMixedFolders.Data.FTItemCache)b).Get((string)c, (string)d);
        /// <summary>
        /// The last argument must be a byte array or null; any other type throws
        /// InvalidCastException before the cache is touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCachedItem(object b, object c, object d, object e) => ((ExMixedFolders.Data.FTItemCache)b).Set((string)c, (string)d, (byte[])e);
        /// <summary>
        /// Replaces every match in c with d, and $ substitutions in d are expanded; a pattern of
        /// \s+ applied to "a  b" with "_" gives "a_b".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RegexReplace(object b, object c, object d) => ((Regex)b).Replace((string)c, (string)d);
        /// <summary>
        /// True when the pattern matches anywhere in the input unless the pattern itself is
        /// anchored; a null input throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool RegexIsMatch(object b, object c) => ((Regex)b).IsMatch((string)c);
        /// <summary>
        /// With RemoveEmptyEntries, "a;;b" split on ';' gives two parts, "a" and "b"; with None it
        /// gives three, including an empty middle part.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SplitByChars(object b, object c, StringSplitOptions d) => ((string)b).Split((char[])c, d);
        /// <summary>
        /// Removes leading and trailing white space only; inner spaces stay.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TrimString(object b) => ((string)b).Trim();
        /// <summary>
        /// Strips only the given characters from the start, so "//x" with '/' gives "x"; a null or
        /// empty character array trims white space instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TrimStringStart(object b, object c) => ((string)b).TrimStart((char[])c);
        /// <summary>
        /// IsMeeting separates meetings from plain appointments; the cast requires an Appointment.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetAppointmentIsMeeting(object b) => ((Microsoft.Exchange.WebServices.Data.Appointment)b).IsMeeting;
        /// <summary>
        /// DisplayTo and DisplayCc are single display strings built by the server, not lists of
        /// recipient objects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemDisplayTo(object b) => ((Microsoft.Exchange.WebServices.Data.Item)b).DisplayTo;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetItemDisplayCc(object b) => ((Microsoft.Exchange.WebServices.Data.Item)b).DisplayCc;
        /// <summary>
        /// Reads the connection flag as currently stored on the account object, with no call to the
        /// server.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetServiceIsConnected(object b) => ((ExchangeServiceAcc)b).Service_is_connected;
        /// <summary>
        /// Passes the string to Init and returns its success flag unchanged, so callers can branch
        /// on it before using the service.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool InitService(object b, object c) => ((ExchangeServiceAcc)b).Init((string)c);
        /// <summary>
        /// Paired with GetManagedThreadId to read the identifier of the thread that makes the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentThread() { return Thread.CurrentThread; }
        /// <summary>
        /// ManagedThreadId stays the same for the whole life of a thread and differs among threads
        /// that are alive at the same time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetManagedThreadId(object b) => ((Thread)b).ManagedThreadId;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UnconnectService(object b) => ((ExchangeServiceAcc)b).Unconnect();
        /// <summary>
        /// Calls the Folder method on each use instead of reading a stored field, so two calls can
        /// return different objects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExFolderFolder(object b) => ((ExMixedFolders.FolderStructure.ExFolder)b).Folder();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExFolderId(object b) => ((ExMixedFolders.FolderStructure.ExFolder)b).Folderid;
        /// <summary>
        /// Invokes the delegate with c as sender, running every subscriber in turn on the calling
        /// thread; a null delegate throws NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeSubFolderHandler(object b, object c, object d) => ((SubFolderEventHandler)b).Invoke(c, (SubfolderEventArgs)d);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetRequestedServerVersion(object b) => ((ExchangeServiceAcc)b).Requested_server_version;
        /// <summary>
        /// Returns the Verify result unchanged; both arguments must be strings or null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool InvokeVerifier(object b, object c, object d) => ((Verification.Verifier)b).Verify((string)c, (string)d);
        /// <summary>
        /// DateTime comparison uses ticks and ignores Kind, so a local and a UTC value with equal
        /// ticks count as equal here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLaterOrEqual(DateTime b, DateTime c) { return b >= c; }
        /// <summary>
        /// Five string arguments go to Notify in the order given, followed by the flag, and its
        /// result is returned as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool InvokeNotifier(object b, object c, object d, object e, object f, object g, bool i) => ((Notification.Notifier)b).Notify((string)c, (string)d, (string)e, (string)f, (string)g, i);
        /// <summary>
        /// Binds the named configuration in the given folder through a call to the server; the
        /// property flags in e decide which parts, such as XmlData, are loaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object BindUserConfiguration(object b, object c, WellKnownFolderName d, UserConfigurationProperties e) { return UserConfiguration.Bind((ExchangeService)b, (string)c, d, e); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetServiceDataPath(object b) { return ExMixedFoldersService.GetDataPath((string)b); }
        /// <summary>
        /// File.Exists returns false rather than throwing for null, empty, malformed or
        /// inaccessible paths.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExistsAt(object b) { return File.Exists((string)b); }
        /// <summary>
        /// Returns the configuration's raw XML bytes, which LoadXmlDocument can parse once they are
        /// wrapped in an XmlReader.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUserConfigurationXmlData(object b) => ((UserConfiguration)b).XmlData;
        /// <summary>
        /// Creates the file or overwrites an existing one completely; a null array throws
        /// ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteFileBytes(object b, object c) { File.WriteAllBytes((string)b, (byte[])c); }
        /// <summary>
        /// Returns the shared UTF-8 Encoding instance from the framework rather than a new one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding() { return System.Text.Encoding.UTF8; }
        /// <summary>
        /// Changes only the local configuration object; UpdateUserConfiguration is the call that
        /// sends the new bytes to the server.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetUserConfigurationXmlData(object b, object c) => ((UserConfiguration)b).XmlData = (byte[])c;
        /// <summary>
        /// Parses the whole reader into the document; malformed XML throws XmlException and leaves
        /// the document unusable for the queries below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LoadXmlDocument(object b, object c) => ((System.Xml.XmlDocument)b).Load((System.Xml.XmlReader)c);
        /// <summary>
        /// The name table is what an XmlNamespaceManager is built from, so prefixes added with
        /// AddXmlNamespace resolve against this document.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetXmlNameTable(object b) => ((System.Xml.XmlDocument)b).NameTable;
        /// <summary>
        /// DocumentElement is null when the document has no root element, so callers must check
        /// before reading its namespace.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDocumentElement(object b) => ((System.Xml.XmlDocument)b).DocumentElement;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNodeNamespaceUri(object b) => ((System.Xml.XmlNode)b).NamespaceURI;
        /// <summary>
        /// XPath 1.0 has no default namespace, so a namespaced root read through
        /// GetNodeNamespaceUri must be registered under a prefix, say p, before queries such as
        /// //p:entry match anything.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddXmlNamespace(object b, object c, object d) => ((System.Xml.XmlNamespaceManager)b).AddNamespace((string)c, (string)d);
        /// <summary>
        /// The namespace manager resolves prefixes in the query; a prefix it does not know throws
        /// XPathException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SelectXmlNodes(object b, object c, object d) => ((System.Xml.XmlNode)b).SelectNodes((string)c, (System.Xml.XmlNamespaceManager)d);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNodeListEnumerator(object b) => ((System.Xml.XmlNodeList)b).GetEnumerator();
        /// <summary>
        /// Current is valid only after MoveNext on the same enumerator has returned true; otherwise
        /// it throws InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorCurrent(object b) => ((System.Collections.IEnumerator)b).Current;
        /// <summary>
        /// Attributes is null for nodes other than elements, such as text nodes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNodeAttributes(object b) => ((System.Xml.XmlNode)b).Attributes;
        /// <summary>
        /// The name indexer returns null when the attribute is absent rather than throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAttributeByName(object b, object c) => ((System.Xml.XmlAttributeCollection)b)[(string)c];
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNodeValue(object b) => ((System.Xml.XmlNode)b).Value;
        /// <summary>
        /// Setting Value works for attribute and text nodes; on an element it throws
        /// InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNodeValue(object b, object c) => ((System.Xml.XmlNode)b).Value = (string)c;
        /// <summary>
        /// Returns the first matching node in document order, or null when nothing matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SelectSingleXmlNode(object b, object c, object d) => ((System.Xml.XmlNode)b).SelectSingleNode((string)c, (System.Xml.XmlNamespaceManager)d);
        /// <summary>
        /// The new element belongs to the document but is not in the tree until AppendXmlChild
        /// places it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateXmlElement(object b, object c) => ((System.Xml.XmlDocument)b).CreateElement((string)c);
        /// <summary>
        /// XmlAttributeCollection derives from XmlNamedNodeMap, so a node's attributes can be
        /// walked through this enumerator.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNamedNodeMapEnumerator(object b) => ((System.Xml.XmlNamedNodeMap)b).GetEnumerator();
        /// <summary>
        /// Name is the qualified name, including any prefix such as p:entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNodeName(object b) => ((System.Xml.XmlNode)b).Name;
        /// <summary>
        /// The attribute stays detached until AppendXmlAttribute adds it to an element's
        /// collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateXmlAttribute(object b, object c) => ((System.Xml.XmlDocument)b).CreateAttribute((string)c);
        /// <summary>
        /// Append removes any existing attribute with the same name first, so repeated calls
        /// replace the value instead of duplicating it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AppendXmlAttribute(object b, object c) => ((System.Xml.XmlAttributeCollection)b).Append((System.Xml.XmlAttribute)c);
        /// <summary>
        /// AppendChild moves a node that is already in the tree instead of copying it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AppendXmlChild(object b, object c) => ((System.Xml.XmlNode)b).AppendChild((System.Xml.XmlNode)c);
        /// <summary>
        /// Writes the document into the stream at its current position; the caller owns the stream
        /// and its lifetime.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SaveXmlDocument(object b, object c) => ((System.Xml.XmlDocument)b).Save((System.IO.Stream)c);
        /// <summary>
        /// GetBuffer returns the whole internal array, whose length is the stream's capacity and
        /// can exceed the number of bytes written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemoryStreamBuffer(object b) => ((System.IO.MemoryStream)b).GetBuffer();
        /// <summary>
        /// Sends the local configuration changes, such as new XmlData, to the server.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateUserConfiguration(object b) => ((UserConfiguration)b).Update();
        /// <summary>
        /// Returns -1 when the character is absent, so a result of 0 or more both finds it and
        /// gives its position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(object b, char c) => ((String)b).IndexOf(c);
        /// <summary>
        /// Returns the write time in local time; paired with IsEarlierOrEqual to compare a file's
        /// age against a cutoff.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime GetFileLastWriteTime(object b) { return File.GetLastWriteTime((string)b); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEarlierOrEqual(DateTime b, DateTime c) { return b <= c; }
        /// <summary>
        /// Reads all lines at once with line breaks removed; a missing file throws
        /// FileNotFoundException, which FileExistsAt can test first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadFileLines(object b) { return File.ReadAllLines((string)b); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetStringListCount(object b) => ((List<string>)b).Count;
        /// <summary>
        /// Splitting "a\r\nb" on { "\r\n", "\n" } with RemoveEmptyEntries gives "a" and "b".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SplitByStrings(object b, object c, StringSplitOptions d) => ((String)b).Split((string[])c, d);
        /// <summary>
        /// RemoveAt shifts later entries down by one, so a loop that removes by index must step
        /// backward or not advance after a removal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveStringAt(object b, int c) => ((List<string>)b).RemoveAt(c);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResolutionContact(object b) => ((NameResolution)b).Contact;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetContactAlias(object b) => ((Contact)b).Alias;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFilterProperty(object b) => ((ExMixedFolders.Helper.Filter)b).Property;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFilterValue(object b) => ((ExMixedFolders.Helper.Filter)b).Value;
        /// <summary>
        /// Same shifting rule as RemoveStringAt, applied to a list of name resolutions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveResolutionAt(object b, int c) => ((List<NameResolution>)b).RemoveAt(c);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAccountPassword(object b) => ((ExchangeServiceAcc)b).Password;
        /// <summary>
        /// Forwards both strings to the static DecryptMessage routine in the given order and
        /// returns its result as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecryptAccountMessage(object b, object c) { return ExchangeServiceAcc.DecryptMessage((string)b, (string)c); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAddressListName(object b) => ((AddressList)b).Name;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSearchResultProperties(object b) => ((System.DirectoryServices.SearchResult)b).Properties;
        /// <summary>
        /// Looks up one named property of a directory search result; GetResultPropertyValue then
        /// picks a value from it by position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResultProperty(object b, object c) => ((System.DirectoryServices.ResultPropertyCollection)b)[(string)c];
        /// <summary>
        /// The index must be below the collection's count, otherwise the lookup throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResultPropertyValue(object b, int c) => ((System.DirectoryServices.ResultPropertyValueCollection)b)[c];
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetResolutionCount(object b) => ((List<NameResolution>)b).Count;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResolutionMailbox(object b) => ((NameResolution)b).Mailbox;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAccountDomain(object b) => ((ExchangeServiceAcc)b).Domain;
        /// <summary>
        /// Passes the argument straight to ReadValue and returns whatever it yields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CallReadValue(object b) { return ReadValue(b); }
        /// <summary>
        /// Host holds only the host name, without scheme, port or path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUriHost(object b) => ((Uri)b).Host;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAccountUsername(object b) => ((ExchangeServiceAcc)b).Username;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int LastIndexOfChar(object b, char c) => ((String)b).LastIndexOf(c);
        /// <summary>
        /// False means the server returned only part of the matching resolutions, so the count
        /// below is not the full number of matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetIncludesAllResolutions(object b) => ((NameResolutionCollection)b).IncludesAllResolutions;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetResolutionCollectionCount(object b) => ((NameResolutionCollection)b).Count;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetBirthdaySubject() { return global::ExMixedFolders.Properties.Resources.birthdaySubject; }
        /// <summary>
        /// Recurrence is null for an appointment that does not repeat, which callers must handle
        /// before reading StartDate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAppointmentRecurrence(object b) => ((Appointment)b).Recurrence;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime GetRecurrenceStartDate(object b) => ((Recurrence)b).StartDate;
        /// <summary>
        /// Exact inequality on ticks; as with IsLaterOrEqual, Kind is not compared.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreDifferent(DateTime b, DateTime c) { return b != c; }
        /// <summary>
        /// Replaces the whole recurrence pattern of the local appointment until it is saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetAppointmentRecurrence(object b, object c) => ((Appointment)b).Recurrence = (Recurrence)c;
        /// <summary>
        /// NeverEnds removes any end date or occurrence limit from the pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRecurrenceNeverEnds(object b) => ((Recurrence)b).NeverEnds();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetIsResponseRequested(object b, bool c) => ((Appointment)b).IsResponseRequested = c;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetIsAllDayEvent(object b, bool c) => ((Appointment)b).IsAllDayEvent = c;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetBirthdayBody() { return global::ExMixedFolders.Properties.Resources.birthdayBody; }
        /// <summary>
        /// Sets how the appointment shows in free/busy views; like the other setters it changes
        /// only the local object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLegacyFreeBusyStatus(object b, LegacyFreeBusyStatus c) => ((Appointment)b).LegacyFreeBusyStatus = c;
        /// <summary>
        /// The mode decides whether meeting invitations are sent to attendees when the appointment
        /// is saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SaveAppointment(object b, SendInvitationsMode c) => ((Appointment)b).Save(c);
        /// <summary>
        /// Returns a string from the project's resources, like GetBirthdaySubject and
        /// GetBirthdayBody.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetWeddingAnniversary() { return global::ExMixedFolders.Properties.Resources.weddingAnniversary; }
    }
}
