// Stand-in for the Exchange server behind the EWS Managed API: a mailbox store on disk, shared by every process.
//
// On-disk format (root = $EXCHANGE_STANDIN_DIR):
//   <root>/<smtp address>/            a mailbox; it exists when this folder exists (mkdir makes one)
//       .lock                         byte-range lock taken around every write (FileStream.Lock, works across processes)
//       folders/<guid>.xml            one folder record each (created with the well-known folders on first use)
//       items/<folder guid>/<guid>.xml  one item record each, in the folder that holds it
//       config/<folder guid>/<name>.xml  XmlData of a user configuration (base64 in <c>)
//   <root>/~public.<host>/            the public folders of the server <host> (from ExchangeService.Url), same layout
//   <root>/~addresslist/              the address list: its Contacts folder holds contacts and contact groups;
//                                     with every mailbox of the store they answer ResolveName and ExpandGroup
// A record is XML: <r id="" parent="" type="Contact" ver="3" cv="2"> with <p n="Subject"><v t="s">..</v></p> per
// property and <x k="<property key>" m="String"><v ../></x> per extended property (key: "t:<hex tag>" or
// "g:<set guid>:n:<name>" / "g:<set guid>:i:<id>"). <v t=".."> is a typed value: s string, b bool, i int, l long,
// d double, t DateTime (ISO 8601), ts TimeSpan ticks, g Guid, x base64 bytes, e enum (c=type), a array (c=element type),
// sl string list, id ItemId/FolderId, o complex value (c=type, <f n=field>), c collection, dict dictionary
// (<k i=key>), r a nested record (item attachments), n null. Ids are base64("<mailbox folder name>|<guid>").
// A record round-trips losslessly through StoreRecord.ToXml()/FromXml() (or ToBytes/FromBytes): the SOAP endpoint
// for ExportItems/UploadItems reads items with Store.GetItem and writes them with Store.CreateItem / ReplaceItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace Microsoft.Exchange.WebServices.StandIn
{
    /// <summary>
    /// Keeps the mailboxes of an Exchange server on disk so that the EWS classes can run against
    /// files rather than a server. StoreRecord holds one folder or item, and StoreCodec turns its
    /// typed values into XML and back. Store maps addresses and ids to mailbox folders, builds the
    /// well-known folder tree on first use, and reads and writes records under a lock that spans
    /// threads and processes. StoreQuery projects property sets, evaluates search filters, and
    /// orders and pages results. StoreSync diffs snapshots of content versions for sync states and
    /// notifications, and StoreDirectory builds the address list from the mailboxes and the
    /// ~addresslist contacts.
    /// </summary>
    public sealed class StoreRecord
    {
        public string Id, ParentId, Type;
        public long Version, ContentVersion;
        public Dictionary<string, object> Props = new Dictionary<string, object>();
        public Dictionary<string, ExtendedProperty> Ext = new Dictionary<string, ExtendedProperty>();
        public bool IsFolder => Type != null && Type.EndsWith("Folder");
        internal List<Attachment> Attachments() => (Props.TryGetValue("Attachments", out var a) ? a as AttachmentCollection : null)?.ToList();

        public XElement ToElement()
        {
            var e = new XElement("r", new XAttribute("type", Type ?? "Item"), new XAttribute("ver", Version), new XAttribute("cv", ContentVersion));
            if (Id != null) e.Add(new XAttribute("id", Id));
            if (ParentId != null) e.Add(new XAttribute("parent", ParentId));
            foreach (var kv in Props) e.Add(new XElement("p", new XAttribute("n", kv.Key), StoreCodec.Encode(kv.Value)));
            foreach (var kv in Ext) e.Add(new XElement("x", new XAttribute("k", kv.Key), new XAttribute("m", kv.Value.PropertyDefinition.MapiType), StoreCodec.Encode(kv.Value.Value)));
            return e;
        }
        public static StoreRecord FromElement(XElement e)
        {
            var r = new StoreRecord { Id = (string)e.Attribute("id"), ParentId = (string)e.Attribute("parent"), Type = (string)e.Attribute("type"), Version = (long)e.Attribute("ver"), ContentVersion = (long?)e.Attribute("cv") ?? 0 };
            foreach (var p in e.Elements("p")) r.Props[(string)p.Attribute("n")] = StoreCodec.Decode(p.Element("v"));
            foreach (var x in e.Elements("x"))
            {
                var def = ExtendedPropertyDefinition.FromKey((string)x.Attribute("k"), (MapiPropertyType)Enum.Parse(typeof(MapiPropertyType), (string)x.Attribute("m")));
                r.Ext[def.Key] = new ExtendedProperty(def, StoreCodec.Decode(x.Element("v")));
            }
            return r;
        }
        public string ToXml() => ToElement().ToString(SaveOptions.DisableFormatting);
        public static StoreRecord FromXml(string xml) => FromElement(XElement.Parse(xml));
        public byte[] ToBytes() => Encoding.UTF8.GetBytes(ToXml());
        public static StoreRecord FromBytes(byte[] data) => FromXml(Encoding.UTF8.GetString(data));
        public StoreRecord Clone() => FromElement(ToElement());
    }

    // Typed values <-> XML (see the format at the top of this file).
    internal static class StoreCodec
    {
        static Type FindType(string name) => typeof(StoreRecord).Assembly.GetType(name) ?? Type.GetType(name, true);
        static System.Reflection.FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) return f;
            }
            return null;
        }

        internal static XElement Encode(object v)
        {
            XElement V(string t, object content) => new XElement("v", new XAttribute("t", t), content);
            switch (v)
            {
                case null: return V("n", null);
                case string s: return V("s", s);
                case bool b: return V("b", b);
                case int i: return V("i", i);
                case long l: return V("l", l);
                case double d: return V("d", d.ToString("R", CultureInfo.InvariantCulture));
                case float f: return V("f", f.ToString("R", CultureInfo.InvariantCulture));
                case short h: return V("h", h);
                case DateTime dt: return V("t", dt.ToString("o", CultureInfo.InvariantCulture));
                case TimeSpan ts: return V("ts", ts.Ticks);
                case Guid g: return V("g", g.ToString("D"));
                case byte[] x: return V("x", Convert.ToBase64String(x));
                case Enum e: return new XElement("v", new XAttribute("t", "e"), new XAttribute("c", e.GetType().FullName), Convert.ToInt64(e));
                case StringList sl: return V("sl", sl.Select(Encode));
                case ServiceId id: return new XElement("v", new XAttribute("t", "id"), new XAttribute("c", id.GetType().FullName), id.UniqueId);
                case StoreRecord r: return V("r", r.ToElement());
                case ComplexProperty cp:
                    return new XElement("v", new XAttribute("t", "o"), new XAttribute("c", cp.GetType().FullName),
                        cp.Bag.Select(kv => new XElement("f", new XAttribute("n", kv.Key), Encode(kv.Value))));
                case Array a: return new XElement("v", new XAttribute("t", "a"), new XAttribute("c", a.GetType().GetElementType().FullName), a.Cast<object>().Select(Encode));
            }
            var type = v.GetType();
            var items = Field(type, "Items");
            if (items != null && type.Namespace == typeof(Item).Namespace)
                return new XElement("v", new XAttribute("t", "c"), new XAttribute("c", type.FullName), ((IEnumerable)items.GetValue(v)).Cast<object>().Select(Encode));
            var entries = Field(type, "Entries");
            if (entries != null)
                return new XElement("v", new XAttribute("t", "dict"), new XAttribute("c", type.FullName),
                    ((IDictionary)entries.GetValue(v)) is IDictionary dict ? dict.Keys.Cast<object>().Select(k => new XElement("k", new XAttribute("i", Convert.ToInt32(k)), Encode(dict[k]))) : null);
            throw new ServiceXmlSerializationException("The store can't keep values of type " + type.FullName + ".");
        }

        internal static object Decode(XElement e)
        {
            var s = e.Value;
            switch ((string)e.Attribute("t"))
            {
                case "n": return null;
                case "s": return s;
                case "b": return bool.Parse(s);
                case "i": return int.Parse(s, CultureInfo.InvariantCulture);
                case "l": return long.Parse(s, CultureInfo.InvariantCulture);
                case "d": return double.Parse(s, CultureInfo.InvariantCulture);
                case "f": return float.Parse(s, CultureInfo.InvariantCulture);
                case "h": return short.Parse(s, CultureInfo.InvariantCulture);
                case "t": return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "ts": return new TimeSpan(long.Parse(s, CultureInfo.InvariantCulture));
                case "g": return new Guid(s);
                case "x": return Convert.FromBase64String(s);
                case "e": return Enum.ToObject(FindType((string)e.Attribute("c")), long.Parse(s, CultureInfo.InvariantCulture));
                case "sl": return new StringList(e.Elements("v").Select(x => (string)Decode(x)));
                case "id": return (string)e.Attribute("c") == typeof(FolderId).FullName ? (ServiceId)new FolderId(s) : new ItemId(s);
                case "r": return StoreRecord.FromElement(e.Element("r"));
                case "o":
                    {
                        var t = FindType((string)e.Attribute("c"));
                        var o = (ComplexProperty)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
                        o.Bag = new Dictionary<string, object>();
                        foreach (var f in e.Elements("f")) o.Bag[(string)f.Attribute("n")] = Decode(f.Element("v"));
                        return o;
                    }
                case "a":
                    {
                        var vals = e.Elements("v").Select(Decode).ToList();
                        var a = Array.CreateInstance(FindType((string)e.Attribute("c")), vals.Count);
                        for (int i = 0; i < vals.Count; i++) a.SetValue(vals[i], i);
                        return a;
                    }
                case "c":
                    {
                        var t = FindType((string)e.Attribute("c"));
                        var o = Activator.CreateInstance(t, true);
                        var list = (IList)Field(t, "Items").GetValue(o);
                        foreach (var x in e.Elements("v")) list.Add(Decode(x));
                        return o;
                    }
                case "dict":
                    {
                        var t = FindType((string)e.Attribute("c"));
                        var o = Activator.CreateInstance(t, true);
                        var d = (IDictionary)Field(t, "Entries").GetValue(o);
                        var keyType = d.GetType().GetGenericArguments()[0];
                        foreach (var k in e.Elements("k")) d[Enum.ToObject(keyType, (int)k.Attribute("i"))] = Decode(k.Element("v"));
                        return o;
                    }
            }
            throw new ServiceXmlSerializationException("Unknown value type in the store: " + (string)e.Attribute("t"));
        }

        internal static string EncodeString(object v) => Encode(v).ToString(SaveOptions.DisableFormatting);
        internal static object Copy(object v) => v == null || v is string || v.GetType().IsValueType ? v : Decode(Encode(v));
        internal static Dictionary<string, string> Snapshot(Dictionary<string, object> props, ExtendedPropertyCollection ext)
        {
            var s = new Dictionary<string, string>();
            foreach (var kv in props) s[kv.Key] = EncodeString(kv.Value);
            foreach (var e in ext) s["ext:" + e.PropertyDefinition.Key] = EncodeString(e.Value);
            return s;
        }
    }

    public sealed class Store
    {
        static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        public const string AddressListKey = "~addresslist";

        public static Store Default
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_DIR");
                if (string.IsNullOrEmpty(dir)) throw new ServiceRequestException("The request failed. No Exchange store: set EXCHANGE_STANDIN_DIR to the store folder.");
                return Open(dir);
            }
        }
        public static Store Open(string root)
        {
            lock (Stores)
            {
                root = Path.GetFullPath(root);
                if (!Stores.TryGetValue(root, out var s)) Stores[root] = s = new Store(root);
                return s;
            }
        }
        // The EWS address Autodiscover hands out (the SOAP endpoint over this store).
        public static string EwsUrl => Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_URL") ?? "http://localhost:8080/EWS/Exchange.asmx";

        Store(string root) { Root = root; Directory.CreateDirectory(root); }
        public string Root { get; }
        public string PublicKey(Uri url) => "~public." + (url?.Host ?? "localhost");

        // ------------------------------------------------------------ mailboxes and ids
        static ServiceResponseException Error(ServiceError e, string message) => new ServiceResponseException(new ServiceResponse(e, message));
        internal static ServiceResponseException NoItem() => Error(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
        // a folder named by its id that isn't there answers ErrorItemNotFound, as EWS does; ErrorFolderNotFound is for distinguished folders
        static ServiceResponseException NoFolder() => Error(ServiceError.ErrorFolderNotFound, "The specified folder could not be found in the store.");

        public string TryMailboxKey(string smtp)
        {
            if (string.IsNullOrEmpty(smtp)) return null;
            if (smtp.StartsWith("~public.") || smtp == AddressListKey) { Directory.CreateDirectory(Path.Combine(Root, smtp)); return smtp; }
            if (smtp.StartsWith("SMTP:", StringComparison.OrdinalIgnoreCase)) smtp = smtp.Substring(5);
            if (smtp.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || smtp.StartsWith(".")) return null;
            if (Directory.Exists(Path.Combine(Root, smtp))) return smtp;
            return Directory.GetDirectories(Root).Select(Path.GetFileName).FirstOrDefault(d => string.Equals(d, smtp, StringComparison.OrdinalIgnoreCase));
        }
        public string MailboxKey(string smtp) => TryMailboxKey(smtp) ?? throw Error(ServiceError.ErrorNonExistentMailbox, "The SMTP address has no mailbox associated with it.");
        public IEnumerable<string> Mailboxes() => Directory.GetDirectories(Root).Select(Path.GetFileName).Where(d => !d.StartsWith("~") && !d.StartsWith(".") && d.Contains("@"));

        static string MakeId(string key, string guid) => Convert.ToBase64String(Encoding.UTF8.GetBytes(key + "|" + guid));
        static void ParseId(string id, out string key, out string guid)
        {
            string s = null;
            try { s = Encoding.UTF8.GetString(Convert.FromBase64String(id ?? "")); } catch (FormatException) { }
            var i = s?.LastIndexOf('|') ?? -1;
            if (i <= 0) throw Error(ServiceError.ErrorInvalidIdMalformed, "Id is malformed.");
            key = s.Substring(0, i); guid = s.Substring(i + 1);
        }
        public static string MailboxOf(string id) { ParseId(id, out var key, out _); return key; }
        static string GuidOf(string id) { ParseId(id, out _, out var g); return g; }
        string Dir(string key, params string[] parts) => Path.Combine(new[] { Root, key }.Concat(parts).ToArray());

        // ------------------------------------------------------------ files and locking
        sealed class Held : IDisposable
        {
            readonly FileStream fs; readonly object gate;
            public Held(FileStream fs, object gate) { this.fs = fs; this.gate = gate; }
            public void Dispose() { try { fs.Unlock(0, 1); } finally { fs.Dispose(); Monitor.Exit(gate); } }
        }
        static readonly Dictionary<string, object> Gates = new Dictionary<string, object>();
        // Serialises writers of one mailbox: a monitor inside this process, a byte-range lock between processes.
        internal IDisposable Lock(string key)
        {
            var path = Dir(key, ".lock");
            object gate;
            lock (Gates) if (!Gates.TryGetValue(path, out gate)) Gates[path] = gate = new object();
            Monitor.Enter(gate);
            try
            {
                var fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                for (var start = DateTime.UtcNow; ; Thread.Sleep(15))
                {
                    try { fs.Lock(0, 1); return new Held(fs, gate); }
                    catch (IOException) when (DateTime.UtcNow - start < TimeSpan.FromMinutes(2)) { }
                }
            }
            catch { Monitor.Exit(gate); throw; }
        }
        static void WriteAtomic(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(tmp, content, Encoding.UTF8);
            if (File.Exists(path)) File.Replace(tmp, path, null); else File.Move(tmp, path);
        }
        static StoreRecord Read(string path)
        {
            try { return StoreRecord.FromXml(File.ReadAllText(path, Encoding.UTF8)); }
            catch (FileNotFoundException) { return null; }
            catch (DirectoryNotFoundException) { return null; }
        }
        static void Write(string path, StoreRecord r) => WriteAtomic(path, r.ToXml());

        // ------------------------------------------------------------ folders
        static readonly (WellKnownFolderName name, WellKnownFolderName? parent, string display, string cls, string type)[] Tree =
        {
            (WellKnownFolderName.Root, null, "Root", null, "Folder"),
            (WellKnownFolderName.MsgFolderRoot, WellKnownFolderName.Root, "Top of Information Store", "IPF.Note", "Folder"),
            (WellKnownFolderName.Inbox, WellKnownFolderName.MsgFolderRoot, "Inbox", "IPF.Note", "Folder"),
            (WellKnownFolderName.Drafts, WellKnownFolderName.MsgFolderRoot, "Drafts", "IPF.Note", "Folder"),
            (WellKnownFolderName.SentItems, WellKnownFolderName.MsgFolderRoot, "Sent Items", "IPF.Note", "Folder"),
            (WellKnownFolderName.DeletedItems, WellKnownFolderName.MsgFolderRoot, "Deleted Items", "IPF.Note", "Folder"),
            (WellKnownFolderName.Outbox, WellKnownFolderName.MsgFolderRoot, "Outbox", "IPF.Note", "Folder"),
            (WellKnownFolderName.JunkEmail, WellKnownFolderName.MsgFolderRoot, "Junk Email", "IPF.Note", "Folder"),
            (WellKnownFolderName.Calendar, WellKnownFolderName.MsgFolderRoot, "Calendar", "IPF.Appointment", "CalendarFolder"),
            (WellKnownFolderName.Contacts, WellKnownFolderName.MsgFolderRoot, "Contacts", "IPF.Contact", "ContactsFolder"),
            (WellKnownFolderName.Tasks, WellKnownFolderName.MsgFolderRoot, "Tasks", "IPF.Task", "TasksFolder"),
            (WellKnownFolderName.Notes, WellKnownFolderName.MsgFolderRoot, "Notes", "IPF.StickyNote", "Folder"),
            (WellKnownFolderName.Journal, WellKnownFolderName.MsgFolderRoot, "Journal", "IPF.Journal", "Folder"),
            (WellKnownFolderName.ConversationHistory, WellKnownFolderName.MsgFolderRoot, "Conversation History", "IPF.Note", "Folder"),
            (WellKnownFolderName.SyncIssues, WellKnownFolderName.MsgFolderRoot, "Sync Issues", "IPF.Note", "Folder"),
            (WellKnownFolderName.Conflicts, WellKnownFolderName.SyncIssues, "Conflicts", "IPF.Note", "Folder"),
            (WellKnownFolderName.LocalFailures, WellKnownFolderName.SyncIssues, "Local Failures", "IPF.Note", "Folder"),
            (WellKnownFolderName.ServerFailures, WellKnownFolderName.SyncIssues, "Server Failures", "IPF.Note", "Folder"),
            (WellKnownFolderName.RecoverableItemsRoot, WellKnownFolderName.Root, "Recoverable Items", null, "Folder"),
            (WellKnownFolderName.RecoverableItemsDeletions, WellKnownFolderName.RecoverableItemsRoot, "Deletions", null, "Folder"),
            (WellKnownFolderName.RecoverableItemsVersions, WellKnownFolderName.RecoverableItemsRoot, "Versions", null, "Folder"),
            (WellKnownFolderName.RecoverableItemsPurges, WellKnownFolderName.RecoverableItemsRoot, "Purges", null, "Folder"),
            (WellKnownFolderName.ArchiveRoot, null, "Archive Root", null, "Folder"),
            (WellKnownFolderName.ArchiveMsgFolderRoot, WellKnownFolderName.ArchiveRoot, "Top of Information Store", "IPF.Note", "Folder"),
            (WellKnownFolderName.ArchiveInbox, WellKnownFolderName.ArchiveMsgFolderRoot, "Inbox", "IPF.Note", "Folder"),
            (WellKnownFolderName.ArchiveDeletedItems, WellKnownFolderName.ArchiveMsgFolderRoot, "Deleted Items", "IPF.Note", "Folder"),
            (WellKnownFolderName.ArchiveRecoverableItemsRoot, WellKnownFolderName.ArchiveRoot, "Recoverable Items", null, "Folder"),
            (WellKnownFolderName.ArchiveRecoverableItemsDeletions, WellKnownFolderName.ArchiveRecoverableItemsRoot, "Deletions", null, "Folder"),
            (WellKnownFolderName.ArchiveRecoverableItemsVersions, WellKnownFolderName.ArchiveRecoverableItemsRoot, "Versions", null, "Folder"),
            (WellKnownFolderName.ArchiveRecoverableItemsPurges, WellKnownFolderName.ArchiveRecoverableItemsRoot, "Purges", null, "Folder"),
        };

        void EnsureInit(string key)
        {
            if (!Directory.Exists(Dir(key))) throw Error(ServiceError.ErrorNonExistentMailbox, "The SMTP address has no mailbox associated with it.");
            if (Directory.Exists(Dir(key, "folders"))) return;
            using (Lock(key))
            {
                if (Directory.Exists(Dir(key, "folders"))) return;
                var tree = key.StartsWith("~public.") ? new[] { (WellKnownFolderName.PublicFoldersRoot, (WellKnownFolderName?)null, "IPM_SUBTREE", "IPF.Note", "Folder") }
                    : key == AddressListKey ? Tree.Where(t => t.name == WellKnownFolderName.Root || t.name == WellKnownFolderName.MsgFolderRoot || t.name == WellKnownFolderName.Contacts).ToArray() : Tree;
                var ids = new Dictionary<WellKnownFolderName, string>();
                var tmp = Dir(key, "folders.tmp" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tmp);
                foreach (var t in tree)
                {
                    var g = Guid.NewGuid().ToString("N");
                    ids[t.Item1] = MakeId(key, g);
                    var r = new StoreRecord { Id = ids[t.Item1], ParentId = t.Item2.HasValue ? ids[t.Item2.Value] : null, Type = t.Item5, Version = 1, ContentVersion = 1 };
                    r.Props["DisplayName"] = t.Item3;
                    if (t.Item4 != null) r.Props["FolderClass"] = t.Item4;
                    r.Props["WellKnownFolderName"] = t.Item1;
                    Write(Path.Combine(tmp, g + ".xml"), r);
                }
                Directory.Move(tmp, Dir(key, "folders"));
            }
        }

        List<StoreRecord> AllFolders(string key)
        {
            EnsureInit(key);
            var list = Directory.GetFiles(Dir(key, "folders"), "*.xml").Select(Read).Where(r => r != null).ToList();
            foreach (var f in list)
            {
                // Only ChildFolderCount and TotalCount are computed for each folder, so a folder
                // has no UnreadCount here, whereas Exchange reports the number of unread items in
                // each folder.
                f.Props["ChildFolderCount"] = list.Count(c => c.ParentId == f.Id);
                var d = Dir(key, "items", GuidOf(f.Id));
                f.Props["TotalCount"] = Directory.Exists(d) ? Directory.GetFiles(d, "*.xml").Length : 0;
                // Every folder in every mailbox gets this same full set of rights, unlike
                // Exchange, where effective rights follow the folder's permissions and the calling
                // user.
                f.Props["EffectiveRights"] = EffectiveRights.CreateAssociated | EffectiveRights.CreateContents | EffectiveRights.CreateHierarchy | EffectiveRights.Delete | EffectiveRights.Modify | EffectiveRights.Read | EffectiveRights.ViewPrivateItems;
            }
            return list;
        }
        public StoreRecord GetFolder(string id)
        {
            ParseId(id, out var key, out var guid);
            EnsureInit(key);
            return AllFolders(key).FirstOrDefault(f => f.Id == id) ?? throw NoItem();
        }
        public StoreRecord WellKnownFolder(string key, WellKnownFolderName name)
            => AllFolders(key).FirstOrDefault(f => f.Props.TryGetValue("WellKnownFolderName", out var w) && (WellKnownFolderName)w == name) ?? throw NoFolder();
        public List<StoreRecord> ChildFolders(string folderId, bool deep)
        {
            var all = AllFolders(MailboxOf(folderId));
            if (!all.Any(f => f.Id == folderId)) throw NoItem();
            var result = new List<StoreRecord>();
            var queue = new Queue<string>(new[] { folderId });
            while (queue.Count > 0)
            {
                var p = queue.Dequeue();
                foreach (var c in all.Where(f => f.ParentId == p)) { result.Add(c); if (deep) queue.Enqueue(c.Id); }
            }
            return result;
        }
        void CheckName(List<StoreRecord> all, string parentId, string name, string self)
        {
            if (all.Any(f => f.ParentId == parentId && f.Id != self && string.Equals(f.Props.TryGetValue("DisplayName", out var n) ? n as string : null, name, StringComparison.OrdinalIgnoreCase)))
                throw Error(ServiceError.ErrorFolderExists, "A folder with the specified name already exists.");
        }
        public StoreRecord CreateFolder(StoreRecord parent, StoreRecord rec)
        {
            var key = MailboxOf(parent.Id);
            using (Lock(key))
            {
                var all = AllFolders(key);
                if (!all.Any(f => f.Id == parent.Id)) throw NoItem();
                CheckName(all, parent.Id, rec.Props.TryGetValue("DisplayName", out var n) ? n as string : null, null);
                var g = Guid.NewGuid().ToString("N");
                rec = rec.Clone();
                rec.Id = MakeId(key, g); rec.ParentId = parent.Id; rec.Version = rec.ContentVersion = 1;
                rec.Props.Remove("WellKnownFolderName");
                Write(Dir(key, "folders", g + ".xml"), rec);
                return GetFolder(rec.Id);
            }
        }
        public StoreRecord UpdateFolder(string id, Dictionary<string, object> set, Dictionary<string, ExtendedProperty> setExt, IEnumerable<string> removedExt)
        {
            var key = MailboxOf(id);
            using (Lock(key))
            {
                var all = AllFolders(key);
                var rec = all.FirstOrDefault(f => f.Id == id) ?? throw NoItem();
                if (set.TryGetValue("DisplayName", out var n)) CheckName(all, rec.ParentId, n as string, id);
                Apply(rec, set, setExt, removedExt, true);
                WriteFolder(rec);
                return GetFolder(id);
            }
        }
        void WriteFolder(StoreRecord rec)
        {
            var r = rec.Clone();
            foreach (var k in new[] { "ChildFolderCount", "TotalCount", "EffectiveRights" }) r.Props.Remove(k);
            Write(Dir(MailboxOf(r.Id), "folders", GuidOf(r.Id) + ".xml"), r);
        }
        // Deleting a folder (not hard) moves it into the mailbox's bin, where names may repeat.
        StoreRecord MoveFolder(string id, StoreRecord dest)
        {
            var key = MailboxOf(id);
            if (MailboxOf(dest.Id) != key) throw Error(ServiceError.ErrorCrossMailboxMoveCopy, "Cross mailbox moves or copies are not supported.");
            using (Lock(key))
            {
                var all = AllFolders(key);
                var rec = all.FirstOrDefault(f => f.Id == id) ?? throw NoItem();
                for (var p = dest; p != null; p = all.FirstOrDefault(f => f.Id == p.ParentId))
                    if (p.Id == id) throw Error(ServiceError.ErrorMoveCopyFailed, "The move or copy operation failed.");
                rec.ParentId = dest.Id; rec.Version++; rec.ContentVersion++;
                WriteFolder(rec);
                return GetFolder(id);
            }
        }
        public void DeleteFolder(string id, DeleteMode mode)
        {
            var key = MailboxOf(id);
            if (mode != DeleteMode.HardDelete && !key.StartsWith("~"))
            {
                var bin = WellKnownFolder(key, mode == DeleteMode.SoftDelete ? WellKnownFolderName.RecoverableItemsDeletions : WellKnownFolderName.DeletedItems);
                if (GetFolder(id).ParentId != bin.Id) { MoveFolder(id, bin); return; }
            }
            using (Lock(key))
            {
                var rec = GetFolder(id);
                foreach (var f in ChildFolders(id, true).Concat(new[] { rec }))
                {
                    var g = GuidOf(f.Id);
                    foreach (var d in new[] { Dir(key, "items", g), Dir(key, "config", g) }) if (Directory.Exists(d)) Directory.Delete(d, true);
                    File.Delete(Dir(key, "folders", g + ".xml"));
                }
            }
        }

        // ------------------------------------------------------------ items
        public List<StoreRecord> Items(string folderId, bool softDeleted)
        {
            var folder = GetFolder(folderId);
            var key = MailboxOf(folderId);
            if (softDeleted)
            {
                if (key.StartsWith("~")) return new List<StoreRecord>();
                return Items(WellKnownFolder(key, WellKnownFolderName.RecoverableItemsDeletions).Id, false)
                    .Where(r => r.Props.TryGetValue("LastActiveParentFolderId", out var p) && (string)p == folderId).ToList();
            }
            var d = Dir(key, "items", GuidOf(folder.Id));
            try { return Directory.GetFiles(d, "*.xml").Select(Read).Where(r => r != null).ToList(); }
            catch (DirectoryNotFoundException) { return new List<StoreRecord>(); }   // no item yet, or the folder was just deleted
        }
        string ItemPath(string id)
        {
            ParseId(id, out var key, out var guid);
            EnsureInit(key);
            var items = Dir(key, "items");
            if (!Directory.Exists(items)) return null;
            return Directory.GetDirectories(items).Select(d => Path.Combine(d, guid + ".xml")).FirstOrDefault(File.Exists);
        }
        public StoreRecord TryGetItem(string id)
        {
            try { var p = ItemPath(id); return p == null ? null : Read(p); }
            catch (ServiceResponseException ex) when (ex.ErrorCode == ServiceError.ErrorInvalidIdMalformed) { return null; }
        }
        public StoreRecord GetItem(string id) => (ItemPath(id) is string p ? Read(p) : null) ?? throw NoItem();

        // Times are kept in UTC and handed out in local time (the service's time zone), as EWS does.
        internal static object Local(object v) => v is DateTime d && d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : v;
        static object Utc(object v) => v is DateTime d && d.Kind != DateTimeKind.Utc ? d.ToUniversalTime() : v;
        static void Stamp(StoreRecord rec, string user)
        {
            foreach (var k in rec.Props.Keys.ToList()) rec.Props[k] = Utc(rec.Props[k]);
            foreach (var x in rec.Ext.Values) x.Value = Utc(x.Value);
            var now = DateTime.UtcNow;
            rec.Props["LastModifiedTime"] = now;
            // LastModifiedName is the local part of the caller's address here, whereas Exchange
            // gives the display name of the user who made the change.
            if (user != null) rec.Props["LastModifiedName"] = user.Split('@')[0];
            if (!rec.Props.ContainsKey("DateTimeCreated")) rec.Props["DateTimeCreated"] = now;
            var atts = rec.Attachments();
            rec.Props["HasAttachments"] = atts != null && atts.Any(a => !(a is FileAttachment f && f.IsContactPhoto));
            string Display(string n) => rec.Props.TryGetValue(n, out var c) && c is EmailAddressCollection ec ? string.Join("; ", ec.Select(e => e.Name ?? e.Address)) : null;
            if (Display("ToRecipients") is string to) rec.Props["DisplayTo"] = to;
            if (Display("CcRecipients") is string cc) rec.Props["DisplayCc"] = cc;
            if (rec.Type == "Appointment" && rec.Props.TryGetValue("Start", out var s) && rec.Props.TryGetValue("End", out var e)) rec.Props["Duration"] = (DateTime)e - (DateTime)s;
            if (rec.Type == "Appointment") rec.Props["IsRecurring"] = rec.Props.TryGetValue("Recurrence", out var rr) && rr != null;
            rec.Props.Remove("Size");
            // Size is the UTF-8 byte length of the record's own XML, so it differs from the item
            // size Exchange reports.
            rec.Props["Size"] = Encoding.UTF8.GetByteCount(rec.ToXml());
        }
        static void Apply(StoreRecord rec, Dictionary<string, object> set, Dictionary<string, ExtendedProperty> setExt, IEnumerable<string> removedExt, bool content)
        {
            foreach (var kv in set) if (kv.Value == null) rec.Props.Remove(kv.Key); else rec.Props[kv.Key] = StoreCodec.Copy(kv.Value);
            foreach (var kv in setExt)
                if (StoreQuery.Aliases.TryGetValue(kv.Key, out var alias)) rec.Props[alias] = StoreCodec.Copy(kv.Value.Value);
                else rec.Ext[kv.Key] = new ExtendedProperty(kv.Value.PropertyDefinition, StoreCodec.Copy(kv.Value.Value));
            foreach (var k in removedExt) rec.Ext.Remove(k);
            rec.Version++;
            if (content) rec.ContentVersion++;
        }

        public StoreRecord CreateItem(StoreRecord folder, StoreRecord rec, string user)
        {
            var key = MailboxOf(folder.Id);
            using (Lock(key))
            {
                GetFolder(folder.Id);
                rec = rec.Clone();
                var g = Guid.NewGuid().ToString("N");
                rec.Id = MakeId(key, g); rec.ParentId = folder.Id; rec.Version = rec.ContentVersion = 1;
                foreach (var a in rec.Attachments() ?? new List<Attachment>()) if (a.Id == null) a.Id = Guid.NewGuid().ToString("N");
                foreach (var kv in rec.Ext.Where(x => StoreQuery.Aliases.ContainsKey(x.Key)).ToList()) { rec.Props[StoreQuery.Aliases[kv.Key]] = kv.Value.Value; rec.Ext.Remove(kv.Key); }
                if (!rec.Ext.ContainsKey("t:300b"))
                    rec.Ext["t:300b"] = new ExtendedProperty(new ExtendedPropertyDefinition(0x300B, MapiPropertyType.Binary), Guid.NewGuid().ToByteArray());
                if (rec.Type == "Appointment")
                {
                    var owner = key.StartsWith("~") ? user : key;
                    if (!rec.Props.ContainsKey("Organizer") && owner != null) rec.Props["Organizer"] = new EmailAddress(owner.Split('@')[0], owner, "SMTP", MailboxType.Mailbox);
                    if (!rec.Props.ContainsKey("ICalUid")) rec.Props["ICalUid"] = Guid.NewGuid().ToString("N").ToUpperInvariant();
                }
                if (rec.Type == "EmailMessage" || rec.Type == "PostItem")
                {
                    if (!rec.Props.ContainsKey("IsRead")) rec.Props["IsRead"] = true;
                    if (!rec.Props.ContainsKey("IsDraft")) rec.Props["IsDraft"] = rec.Type == "EmailMessage";
                }
                Stamp(rec, user);
                Write(Dir(key, "items", GuidOf(folder.Id), g + ".xml"), rec);
                return rec;
            }
        }
        // Replaces the whole content of an existing item (UploadItems with CreateAction Update).
        public StoreRecord ReplaceItem(string id, StoreRecord data, string user)
        {
            var key = MailboxOf(id);
            using (Lock(key))
            {
                var path = ItemPath(id) ?? throw NoItem();
                var old = Read(path);
                var rec = data.Clone();
                rec.Id = id; rec.ParentId = old.ParentId; rec.Version = old.Version + 1; rec.ContentVersion = old.ContentVersion + 1;
                if (old.Props.TryGetValue("DateTimeCreated", out var c)) rec.Props["DateTimeCreated"] = c;
                Stamp(rec, user);
                Write(path, rec);
                return rec;
            }
        }
        public StoreRecord UpdateItem(string id, long? expectedVersion, bool neverOverwrite, Dictionary<string, object> set, Dictionary<string, ExtendedProperty> setExt, IEnumerable<string> removedExt, string user)
        {
            var key = MailboxOf(id);
            using (Lock(key))
            {
                var path = ItemPath(id) ?? throw NoItem();
                var rec = Read(path);
                if (neverOverwrite && expectedVersion.HasValue && expectedVersion.Value != rec.Version)
                    throw Error(ServiceError.ErrorIrresolvableConflict, "The send or update operation could not be performed because the change key passed in the request does not match the current change key for the item.");
                var onlyRead = set.Keys.All(k => k == "IsRead") && !setExt.Any() && !removedExt.Any();
                Apply(rec, set, setExt, removedExt, !onlyRead);
                Stamp(rec, user);
                Write(path, rec);
                return rec;
            }
        }
        public void DeleteItem(string id, DeleteMode mode)
        {
            var key = MailboxOf(id);
            var rec = GetItem(id);
            if (mode != DeleteMode.HardDelete && !key.StartsWith("~"))
            {
                var bin = WellKnownFolder(key, mode == DeleteMode.SoftDelete ? WellKnownFolderName.RecoverableItemsDeletions : WellKnownFolderName.DeletedItems);
                if (rec.ParentId != bin.Id) { MoveItem(id, bin, false, mode == DeleteMode.SoftDelete ? rec.ParentId : null); return; }
            }
            using (Lock(key)) File.Delete(ItemPath(id) ?? throw NoItem());
        }
        public StoreRecord MoveItem(string id, StoreRecord dest, bool copy) => MoveItem(id, dest, copy, null);
        StoreRecord MoveItem(string id, StoreRecord dest, bool copy, string deletedFrom)
        {
            var key = MailboxOf(id);
            if (MailboxOf(dest.Id) != key) throw Error(ServiceError.ErrorCrossMailboxMoveCopy, "Cross mailbox moves or copies are not supported.");
            using (Lock(key))
            {
                GetFolder(dest.Id);
                var path = ItemPath(id) ?? throw NoItem();
                var rec = Read(path);
                // A move keeps the guid, so a moved item keeps its id here, since the id names
                // only the mailbox and the guid. In Exchange, a moved item gets a new ItemId.
                var g = copy ? Guid.NewGuid().ToString("N") : GuidOf(id);
                rec.Id = MakeId(key, g); rec.ParentId = dest.Id; rec.Version++; rec.ContentVersion++;
                if (deletedFrom != null) rec.Props["LastActiveParentFolderId"] = deletedFrom; else rec.Props.Remove("LastActiveParentFolderId");
                Write(Dir(key, "items", GuidOf(dest.Id), g + ".xml"), rec);
                if (!copy && Path.GetFullPath(path) != Path.GetFullPath(Dir(key, "items", GuidOf(dest.Id), g + ".xml"))) File.Delete(path);
                return rec;
            }
        }

        // Delivers a message: a copy into the Inbox of every recipient with a mailbox here, one into the sender's folder.
        public void Send(string sender, StoreRecord message, StoreRecord saveCopyIn, string draftId)
        {
            var from = MailboxKey(sender);
            var rec = message.Clone();
            rec.Type = rec.Type == "Item" ? "EmailMessage" : rec.Type;
            if (!rec.Props.ContainsKey("From")) rec.Props["From"] = new EmailAddress(from.Split('@')[0], from, "SMTP", MailboxType.Mailbox);
            if (!rec.Props.ContainsKey("Sender")) rec.Props["Sender"] = rec.Props["From"];
            if (!rec.Props.ContainsKey("InternetMessageId")) rec.Props["InternetMessageId"] = "<" + Guid.NewGuid().ToString("N") + "@" + from.Split('@').Last() + ">";
            rec.Props["DateTimeSent"] = DateTime.UtcNow;
            rec.Props["IsDraft"] = false;
            var to = new List<string>();
            foreach (var n in new[] { "ToRecipients", "CcRecipients", "BccRecipients" })
                if (rec.Props.TryGetValue(n, out var c) && c is EmailAddressCollection ec)
                    foreach (var a in ec) to.AddRange(StoreDirectory.FindGroup(this, a.Address) is StoreRecord g ? StoreDirectory.Members(g).Select(m => m.Address) : new[] { a.Address });
            if (to.Count == 0) throw Error(ServiceError.ErrorInvalidRecipients, "At least one recipient isn't valid.");
            var inbound = rec.Clone();
            inbound.Props.Remove("BccRecipients");
            inbound.Props["IsRead"] = false;
            inbound.Props["DateTimeReceived"] = DateTime.UtcNow;
            // Delivery happens inside this call, and addresses with no mailbox in this store are
            // skipped without a non-delivery report. Exchange hands the message to transport,
            // delivers it afterwards and returns a non-delivery report for an address it can't
            // deliver to.
            foreach (var key in to.Select(TryMailboxKey).Where(k => k != null).Distinct())
                CreateItem(WellKnownFolder(key, WellKnownFolderName.Inbox), inbound, sender);
            if (saveCopyIn != null)
            {
                rec.Props["IsRead"] = true;
                CreateItem(saveCopyIn, rec, sender);
            }
            if (draftId != null) DeleteItem(draftId, DeleteMode.HardDelete);
        }

        // ------------------------------------------------------------ user configurations
        string ConfigPath(StoreRecord folder, string name)
            => Dir(MailboxOf(folder.Id), "config", GuidOf(folder.Id), Uri.EscapeDataString(name) + ".xml");
        public byte[] GetConfiguration(StoreRecord folder, string name)
        {
            try { return Convert.FromBase64String(XElement.Load(ConfigPath(folder, name)).Value); }
            catch (FileNotFoundException) { return null; }
            catch (DirectoryNotFoundException) { return null; }
        }
        public void SetConfiguration(StoreRecord folder, string name, byte[] xmlData)
        {
            using (Lock(MailboxOf(folder.Id))) WriteAtomic(ConfigPath(folder, name), new XElement("c", Convert.ToBase64String(xmlData)).ToString());
        }
        public void DeleteConfiguration(StoreRecord folder, string name)
        {
            using (Lock(MailboxOf(folder.Id))) File.Delete(ConfigPath(folder, name));
        }
    }

    // Property projection (property sets), search filter evaluation, order and paging.
    internal static class StoreQuery
    {
        internal static readonly HashSet<string> ReadOnly = new HashSet<string>
        {
            "Id", "ParentFolderId", "ChildFolderCount", "TotalCount", "UnreadCount", "EffectiveRights", "LastModifiedTime", "LastModifiedName",
            "DateTimeCreated", "Size", "HasAttachments", "DisplayTo", "DisplayCc", "IsUnmodified", "WellKnownFolderName", "Duration", "IsRecurring"
        };
        static readonly HashSet<string> NotInFind = new HashSet<string> { "Body", "Attachments", "MimeContent", "TextBody", "UniqueBody", "Members" };
        static readonly HashSet<string> NotFirstClass = new HashSet<string> { "MimeContent", "TextBody", "LastActiveParentFolderId" };

        internal static void Project(StoreRecord rec, PropertySet ps, bool forFind, Dictionary<string, object> props, Dictionary<string, PropertyDefinitionBase> defs, ExtendedPropertyCollection ext)
        {
            void Put(string name, object v) { props[name] = v; if (!defs.ContainsKey(name)) defs[name] = ServiceObjectSchema.Find(name); }
            object Value(string name)
            {
                if (name == "ParentFolderId") return new FolderId(rec.ParentId ?? rec.Id);   // a root folder is its own parent, as in Exchange
                // HTML is turned into text only by removing tags, so entities such as &amp; stay
                // as written and no line breaks are added, unlike the text body Exchange derives
                // from an HTML body.
                if (name == "TextBody") return rec.Props.TryGetValue("Body", out var b) && b is MessageBody mb ? new MessageBody(BodyType.Text, mb.BodyType == BodyType.HTML ? System.Text.RegularExpressions.Regex.Replace(mb.Text ?? "", "<[^>]*>", "") : mb.Text) : null;
                return rec.Props.TryGetValue(name, out var v) ? Store.Local(StoreCodec.Copy(v)) : null;
            }
            rec = new StoreRecord { Id = rec.Id, ParentId = rec.ParentId, Type = rec.Type, Version = rec.Version, ContentVersion = rec.ContentVersion, Props = new Dictionary<string, object>(rec.Props), Ext = rec.Ext };
            foreach (var kv in Defaults(rec)) if (!rec.Props.ContainsKey(kv.Key)) rec.Props[kv.Key] = kv.Value;
            if (ps.BasePropertySet == BasePropertySet.FirstClassProperties)
            {
                foreach (var k in rec.Props.Keys.Concat(new[] { "ParentFolderId" }))
                    if (!NotFirstClass.Contains(k) && !(forFind && NotInFind.Contains(k))) Put(k, Value(k));
            }
            foreach (var d in ps)
            {
                if (d is ExtendedPropertyDefinition ed)
                {
                    if (ExtValue(rec, ed) is object e) ext.Set(ed, Store.Local(StoreCodec.Copy(e)));
                }
                else if (d is IndexedPropertyDefinition ip)
                {
                    if (!props.TryGetValue(ip.Name, out var target) || target == null)
                        Put(ip.Name, target = Activator.CreateInstance(ServiceObjectSchema.Find(ip.Name).Type, true));
                    if (rec.Props.TryGetValue(ip.Name, out var src) && src != null) CopyEntry(src, target, ip);
                }
                else if (d is PropertyDefinition pd && pd.Name != "Id")
                {
                    var v = Value(pd.Name);
                    if (v == null && pd.Type != null && !pd.Type.IsAbstract && pd.Type != typeof(object) && (pd.Type.Name.EndsWith("Collection") || pd.Type.Name.EndsWith("Dictionary") || pd.Type == typeof(StringList)))
                        v = Activator.CreateInstance(pd.Type, true);
                    if (v != null || !pd.Type.IsValueType || Nullable.GetUnderlyingType(pd.Type) != null) Put(pd.Name, v);
                }
            }
        }
        // What the server answers for properties an item never had set.
        static Dictionary<string, object> Defaults(StoreRecord r)
        {
            var d = new Dictionary<string, object>();
            if (r.IsFolder) return d;
            d["IsReminderSet"] = false; d["Sensitivity"] = Sensitivity.Normal; d["IsDraft"] = false; d["IsUnmodified"] = false;
            d["HasAttachments"] = false; d["IsAssociated"] = false; d["IsFromMe"] = false; d["IsResend"] = false; d["IsSubmitted"] = false;
            d["ReminderMinutesBeforeStart"] = 15;
            if (r.Props.TryGetValue("DateTimeCreated", out var created)) { d["DateTimeReceived"] = created; d["DateTimeSent"] = created; d["ReminderDueBy"] = created; }
            if (r.Props.TryGetValue("Start", out var start) || r.Props.TryGetValue("DueDate", out start)) d["ReminderDueBy"] = start;
            switch (r.Type)
            {
                case "Appointment":
                    d["IsAllDayEvent"] = false; d["IsMeeting"] = false; d["IsCancelled"] = false; d["IsRecurring"] = false;
                    d["IsResponseRequested"] = false; d["LegacyFreeBusyStatus"] = LegacyFreeBusyStatus.Busy;
                    d["AppointmentType"] = r.Props.TryGetValue("Recurrence", out var rec) && rec != null ? AppointmentType.RecurringMaster : AppointmentType.Single;
                    break;
                case "Task": d["PercentComplete"] = 0.0; d["Status"] = TaskStatus.NotStarted; d["IsComplete"] = false; break;
                case "Contact": d["HasPicture"] = false; break;
                case "ContactGroup": case "Item": break;
                default: d["IsRead"] = true; d["IsDeliveryReceiptRequested"] = false; d["IsReadReceiptRequested"] = false; break;
            }
            return d;
        }
        static IDictionary Entries(object dict) => (IDictionary)dict.GetType().BaseType.GetField("Entries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dict);
        static void CopyEntry(object src, object target, IndexedPropertyDefinition ip)
        {
            var s = Entries(src); var t = Entries(target);
            if (!s.Contains(ip.Index)) return;
            if (ip.Field == null) { t[ip.Index] = StoreCodec.Copy(s[ip.Index]); return; }
            if (!t.Contains(ip.Index)) t[ip.Index] = new PhysicalAddressEntry();
            var from = (ComplexProperty)s[ip.Index]; var to = (ComplexProperty)t[ip.Index];
            if (from.Bag.TryGetValue(ip.Field, out var v)) to.Bag[ip.Field] = v;
        }
        internal static object IndexedValue(object dict, IndexedPropertyDefinition ip)
        {
            var d = Entries(dict);
            if (!d.Contains(ip.Index)) return null;
            var v = d[ip.Index];
            return ip.Field == null ? v : ((ComplexProperty)v).Bag.TryGetValue(ip.Field, out var f) ? f : null;
        }

        // MAPI properties the server derives from a record's own properties (read by tag / named id like any other).
        static object From(StoreRecord r, Func<EmailAddress, string> f) => r.Props.TryGetValue("From", out var v) && v is EmailAddress a ? f(a) : null;
        static object P(StoreRecord r, string n) => r.Props.TryGetValue(n, out var v) ? v : null;
        internal static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
        {
            { "t:0037", "Subject" }, { "t:001a", "ItemClass" }, { "t:3001", "DisplayName" }, { "t:3613", "FolderClass" },
            { "g:00062008-0000-0000-c000-000000000046:i:34051", "IsReminderSet" }
        };
        static readonly Dictionary<string, Func<StoreRecord, object>> Computed = new Dictionary<string, Func<StoreRecord, object>>
        {
            { "t:0e1d", r => P(r, "Subject") is string s ? System.Text.RegularExpressions.Regex.Replace(s, "^((RE|AW|FW|WG|FWD): *)+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase) : null },
            { "t:0e08", r => P(r, "Size") }, { "t:3007", r => P(r, "DateTimeCreated") }, { "t:3008", r => P(r, "LastModifiedTime") },
            { "t:3602", r => P(r, "TotalCount") }, { "t:360a", r => P(r, "ChildFolderCount") is int c ? (object)(c > 0) : null },
            { "t:340d", r => Store.MailboxOf(r.Id).StartsWith("~public.") ? 0x57EFD : 0x53EFD },
            { "t:0c1a", r => From(r, a => a.Name) }, { "t:0c1e", r => From(r, a => a.RoutingType ?? "SMTP") },
            { "t:0c1f", r => From(r, a => a.Address) }, { "t:5d01", r => From(r, a => a.Address) },
            { "g:00062008-0000-0000-c000-000000000046:i:34054", r => P(r, "Sensitivity") is Sensitivity x ? (object)(x == Sensitivity.Private) : null },
            { "g:6ed8da90-450b-101b-98da-00aa003f1305:i:5", r => P(r, "IsRecurring") },
        };
        internal static object ExtValue(StoreRecord r, ExtendedPropertyDefinition d)
        {
            if (r.Ext.TryGetValue(d.Key, out var e)) return e.Value;
            if (Aliases.TryGetValue(d.Key, out var n)) return P(r, n);
            return Computed.TryGetValue(d.Key, out var f) ? f(r) : null;
        }

        static bool TryValue(StoreRecord r, PropertyDefinitionBase d, out object v)
        {
            v = null;
            switch (d)
            {
                case ExtendedPropertyDefinition ed: v = ExtValue(r, ed); break;
                case IndexedPropertyDefinition ip: if (r.Props.TryGetValue(ip.Name, out var dict) && dict != null) v = IndexedValue(dict, ip); break;
                case PropertyDefinition pd:
                    if (pd.Name == "Id") v = r.Id;
                    else if (pd.Name == "ParentFolderId") v = r.ParentId;
                    else if (pd.Name == "ItemClass" && !r.IsFolder) v = r.Props.TryGetValue("ItemClass", out var ic) ? ic : "IPM.Item";
                    else r.Props.TryGetValue(pd.Name, out v);
                    break;
            }
            return v != null;
        }
        static object Norm(object v)
        {
            switch (v)
            {
                case ServiceId id: return id.UniqueId;
                case Enum e: return (double)Convert.ToInt64(e);
                case EmailAddress a: return a.Address;
                case MessageBody b: return b.Text;
                case DateTime dt: return dt.Kind == DateTimeKind.Unspecified ? dt : dt.ToUniversalTime();
                case bool b: return b;
                case string s: return s;
                case byte[] x: return Convert.ToBase64String(x);
                case IConvertible c when !(v is char): return c.ToDouble(CultureInfo.InvariantCulture);
            }
            return v?.ToString();
        }
        static int Compare(object a, object b)
        {
            bool binary = a is byte[] || b is byte[];
            a = Norm(a); b = Norm(b);
            if (binary) return string.CompareOrdinal(a as string, b as string);
            if (a is string sa && b is string sb) return string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase);
            if (a is string && !(b is string)) b = Convert.ToString(b, CultureInfo.InvariantCulture);
            else if (b is string s2 && a is double) { if (!double.TryParse(s2, NumberStyles.Any, CultureInfo.InvariantCulture, out var bd)) return -1; b = bd; }
            if (a is string s3 && b is string s4) return string.Compare(s3, s4, StringComparison.OrdinalIgnoreCase);
            if (a is bool && !(b is bool)) b = Convert.ToBoolean(b, CultureInfo.InvariantCulture);
            return ((IComparable)a).CompareTo(b);
        }
        static IEnumerable<object> Values(object v) => v is StringList sl ? sl.Cast<object>() : v is string[] sa ? sa : new[] { v };

        internal static bool Evaluate(SearchFilter f, StoreRecord r)
        {
            switch (f)
            {
                case null: return true;
                case SearchFilter.SearchFilterCollection c:
                    return c.LogicalOperator == LogicalOperator.And ? c.Filters.All(x => Evaluate(x, r)) : c.Filters.Any(x => Evaluate(x, r));
                case SearchFilter.Exists e: return TryValue(r, e.PropertyDefinition, out _);
                case SearchFilter.RelationalFilter rf:
                    if (!TryValue(r, rf.PropertyDefinition, out var v)) return f is SearchFilter.IsNotEqualTo;   // unset differs from any value
                    object other = rf.Value;
                    if (rf.OtherPropertyDefinition != null && !TryValue(r, rf.OtherPropertyDefinition, out other)) return false;
                    if (f is SearchFilter.IsEqualTo) return Values(v).Any(x => Compare(x, other) == 0);
                    if (f is SearchFilter.IsNotEqualTo) return !Values(v).Any(x => Compare(x, other) == 0);
                    return Compare(v, other) > 0;
            }
            // Only filter collections, Exists and relational filters are evaluated here; any other
            // filter kind throws, whereas Exchange also evaluates substring and negation filters.
            throw new ServiceValidationException("The search filter " + f.GetType().Name + " isn't supported.");
        }

        internal sealed class Result { public List<StoreRecord> Items; public int Total; }
        internal static Result Page(List<StoreRecord> all, SearchFilter filter, PagedView view, out bool more, out int? next)
        {
            IEnumerable<StoreRecord> q = all.Where(r => Evaluate(filter, r));
            var order = (view as ItemView)?.OrderBy.Items;
            if (order != null && order.Count > 0)
            {
                IOrderedEnumerable<StoreRecord> o = null;
                foreach (var kv in order)
                {
                    var d = kv.Key;
                    Func<StoreRecord, object> sel = r => TryValue(r, d, out var v) ? Norm(v) : null;
                    var cmp = Comparer<object>.Create((a, b) => a == null ? (b == null ? 0 : -1) : b == null ? 1 : Compare(a, b));
                    o = o == null ? (kv.Value == SortDirection.Ascending ? q.OrderBy(sel, cmp) : q.OrderByDescending(sel, cmp))
                                  : (kv.Value == SortDirection.Ascending ? o.ThenBy(sel, cmp) : o.ThenByDescending(sel, cmp));
                }
                q = o;
            }
            else if (view is ItemView)
                q = q.OrderByDescending(r => r.Props.TryGetValue("DateTimeReceived", out var d) ? (DateTime)d : r.Props.TryGetValue("DateTimeCreated", out var c) ? (DateTime)c : DateTime.MinValue).ThenBy(r => r.Id, StringComparer.Ordinal);
            else
                q = q.OrderBy(r => r.Props.TryGetValue("DisplayName", out var n) ? n as string : "", StringComparer.OrdinalIgnoreCase);
            var list = q.ToList();
            int start = view.OffsetBasePoint == OffsetBasePoint.Beginning ? view.Offset : Math.Max(0, list.Count - view.Offset - view.PageSize);
            var page = list.Skip(start).Take(view.PageSize).ToList();
            more = start + page.Count < list.Count;
            next = more ? start + page.Count : (int?)null;
            return new Result { Items = page, Total = list.Count };
        }
    }

    // Sync states and notifications: what a caller has seen is a list of (id, content version, read flag, parent).
    internal static class StoreSync
    {
        internal const int PollMilliseconds = 1000;
        internal sealed class Seen { public long Content; public bool Read; public string Parent; public bool Folder; }
        internal sealed class Delta { public ChangeType Type; public string Id; public StoreRecord Record; }
        static bool IsRead(StoreRecord r) => r.Props.TryGetValue("IsRead", out var v) && v is bool b && b;

        internal static Dictionary<string, Seen> Snapshot(IEnumerable<StoreRecord> records)
            => records.ToDictionary(r => r.Id, r => new Seen { Content = r.ContentVersion, Read = IsRead(r), Parent = r.ParentId, Folder = r.IsFolder });

        internal static string Encode(Dictionary<string, Seen> seen, string folderId)
        {
            var sb = new StringBuilder(folderId).Append('\n');
            foreach (var kv in seen) sb.Append(kv.Key).Append(' ').Append(kv.Value.Content).Append(' ').Append(kv.Value.Read ? 1 : 0).Append('\n');
            var ms = new MemoryStream();
            using (var z = new DeflateStream(ms, CompressionMode.Compress, true)) { var b = Encoding.UTF8.GetBytes(sb.ToString()); z.Write(b, 0, b.Length); }
            return Convert.ToBase64String(ms.ToArray());
        }
        internal static Dictionary<string, Seen> Decode(string state, string folderId)
        {
            var seen = new Dictionary<string, Seen>();
            if (string.IsNullOrEmpty(state)) return seen;
            try
            {
                string text;
                using (var z = new DeflateStream(new MemoryStream(Convert.FromBase64String(state)), CompressionMode.Decompress))
                using (var rd = new StreamReader(z, Encoding.UTF8)) text = rd.ReadToEnd();
                var lines = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length == 0 || lines[0] != folderId) throw new FormatException();
                foreach (var l in lines.Skip(1))
                {
                    var p = l.Split(' ');
                    seen[p[0]] = new Seen { Content = long.Parse(p[1]), Read = p[2] == "1" };
                }
                return seen;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidDataException || ex is IndexOutOfRangeException)
            {
                throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorInvalidSyncStateData, "Synchronization state data is corrupt or otherwise invalid."));
            }
        }
        // The changes from what was seen to what is there now, oldest first; the ones returned become seen.
        internal static List<Delta> Diff(Dictionary<string, Seen> seen, List<StoreRecord> current, int max, HashSet<string> ignored, bool items, out bool more)
        {
            var all = new List<Delta>();
            foreach (var r in current.OrderBy(r => r.Props.TryGetValue("LastModifiedTime", out var t) ? (DateTime)t : DateTime.MinValue))
            {
                if (!seen.TryGetValue(r.Id, out var s)) all.Add(new Delta { Type = ChangeType.Create, Id = r.Id, Record = r });
                else if (s.Content != r.ContentVersion) all.Add(new Delta { Type = ChangeType.Update, Id = r.Id, Record = r });
                else if (items && s.Read != IsRead(r)) all.Add(new Delta { Type = ChangeType.ReadFlagChange, Id = r.Id, Record = r });
            }
            var now = new HashSet<string>(current.Select(r => r.Id));
            all.AddRange(seen.Keys.Where(k => !now.Contains(k)).Select(k => new Delta { Type = ChangeType.Delete, Id = k }).ToList());
            var taken = all.Take(Math.Max(1, max)).ToList();
            more = taken.Count < all.Count;
            foreach (var d in taken)
            {
                if (d.Type == ChangeType.Delete) seen.Remove(d.Id);
                else seen[d.Id] = new Seen { Content = d.Record.ContentVersion, Read = IsRead(d.Record) };
            }
            return ignored == null ? taken : taken.Where(d => !ignored.Contains(d.Id)).ToList();
        }

        internal static List<NotificationEvent> Events(StreamingSubscription s)
        {
            var current = s.Current();
            var now = Snapshot(current);
            var events = new List<NotificationEvent>();
            var time = DateTime.UtcNow;
            NotificationEvent Ev(EventType t, StoreRecord r, string id, Seen old)
            {
                var parent = r?.ParentId ?? old?.Parent;
                if (r?.IsFolder ?? old.Folder)
                    return new FolderEvent(t, time) { FolderId = new FolderId(id), ParentFolderId = parent == null ? null : new FolderId(parent), OldParentFolderId = t != EventType.Moved ? null : new FolderId(old.Parent) };
                return new ItemEvent(t, time) { ItemId = new ItemId(id), ParentFolderId = parent == null ? null : new FolderId(parent), OldParentFolderId = t != EventType.Moved ? null : new FolderId(old.Parent) };
            }
            foreach (var r in current)
            {
                if (!s.Seen.TryGetValue(r.Id, out var old))
                {
                    // A copy gets a new id, so copying an item or folder is reported here as
                    // Created in the destination, where Exchange raises a Copied event.
                    events.Add(Ev(EventType.Created, r, r.Id, null));
                    if (!r.IsFolder && (r.Type == "EmailMessage" || r.Type.StartsWith("Meeting"))) events.Add(Ev(EventType.NewMail, r, r.Id, null));
                }
                else if (old.Parent != r.ParentId) events.Add(Ev(EventType.Moved, r, r.Id, old));
                else if (old.Content != r.ContentVersion || old.Read != IsRead(r)) events.Add(Ev(EventType.Modified, r, r.Id, old));
            }
            foreach (var kv in s.Seen)
                if (!now.ContainsKey(kv.Key))
                    events.Add(!kv.Value.Folder && s.Service.Store.TryGetItem(kv.Key) is StoreRecord moved ? Ev(EventType.Moved, moved, kv.Key, kv.Value) : Ev(EventType.Deleted, null, kv.Key, kv.Value));
            s.Seen = now;
            return s.Types.Count == 0 ? events : events.Where(e => s.Types.Contains(e.EventType)).ToList();
        }
    }

    // The address list: every mailbox of the store, and the contacts and contact groups of ~addresslist's Contacts.
    internal static class StoreDirectory
    {
        static string S(StoreRecord r, string n) => r.Props.TryGetValue(n, out var v) ? v as string : null;
        internal static string GroupAddress(StoreRecord g) => S(g, "FileAs") is string f && f.Contains("@") ? f : S(g, "DisplayName");
        static string ContactAddress(StoreRecord c)
            => c.Props.TryGetValue("EmailAddresses", out var d) && d is EmailAddressDictionary ed && ed.TryGetValue(EmailAddressKey.EmailAddress1, out var a) ? a.Address : null;

        internal static List<Tuple<EmailAddress, StoreRecord>> FromFolder(IEnumerable<StoreRecord> items, bool directory)
        {
            var list = new List<Tuple<EmailAddress, StoreRecord>>();
            foreach (var r in items)
            {
                if (r.Type == "ContactGroup")
                    list.Add(Tuple.Create(new EmailAddress(S(r, "DisplayName"), GroupAddress(r), "SMTP", directory ? MailboxType.PublicGroup : MailboxType.ContactGroup) { Id = directory ? null : new ItemId(r.Id) },
                        ContactOf(S(r, "DisplayName"), GroupAddress(r), r.Props.TryGetValue("Body", out var body) ? body : null)));
                else if (r.Type == "Contact" && ContactAddress(r) is string a)
                    list.Add(Tuple.Create(new EmailAddress(S(r, "DisplayName"), a, "SMTP", directory ? MailboxType.Contact : MailboxType.Contact) { Id = directory ? null : new ItemId(r.Id) }, r));
            }
            return list;
        }
        // The contact data a resolution carries for a mailbox or a group (name, address, the group's notes).
        static StoreRecord ContactOf(string name, string address, object body)
        {
            var c = new StoreRecord { Type = "Contact", Version = 1 };
            c.Props["DisplayName"] = name;
            if (body != null) c.Props["Body"] = body;
            var d = new EmailAddressDictionary();
            d[EmailAddressKey.EmailAddress1] = new EmailAddress(name, address, "SMTP");
            c.Props["EmailAddresses"] = d;
            return c;
        }
        internal static List<Tuple<EmailAddress, StoreRecord>> Entries(Store store)
        {
            var list = new List<Tuple<EmailAddress, StoreRecord>>();
            foreach (var m in store.Mailboxes())
                list.Add(Tuple.Create(new EmailAddress(m.Split('@')[0], m, "SMTP", MailboxType.Mailbox), ContactOf(m.Split('@')[0], m, null)));
            if (Directory.Exists(Path.Combine(store.Root, Store.AddressListKey)))
                list.AddRange(FromFolder(store.Items(store.WellKnownFolder(Store.AddressListKey, WellKnownFolderName.Contacts).Id, false), true));
            return list;
        }
        internal static IEnumerable<Tuple<EmailAddress, StoreRecord>> Match(List<StoreRecord> items, string term, bool directory) => Match(FromFolder(items, directory), term, directory);
        internal static IEnumerable<Tuple<EmailAddress, StoreRecord>> Match(List<Tuple<EmailAddress, StoreRecord>> entries, string term, bool directory)
        {
            term = (term ?? "").Trim();
            if (term.StartsWith("SMTP:", StringComparison.OrdinalIgnoreCase)) return entries.Where(e => string.Equals(e.Item1.Address, term.Substring(5), StringComparison.OrdinalIgnoreCase));
            bool Starts(string s) => s != null && s.StartsWith(term, StringComparison.OrdinalIgnoreCase);
            return entries.Where(e => Starts(e.Item1.Address) || Starts(e.Item1.Name) || (e.Item2 != null && (Starts(S(e.Item2, "GivenName")) || Starts(S(e.Item2, "Surname")))));
        }
        internal static StoreRecord FindGroup(Store store, string smtp)
        {
            if (smtp == null || !Directory.Exists(Path.Combine(store.Root, Store.AddressListKey))) return null;
            return store.Items(store.WellKnownFolder(Store.AddressListKey, WellKnownFolderName.Contacts).Id, false)
                .FirstOrDefault(r => r.Type == "ContactGroup" && string.Equals(GroupAddress(r), smtp, StringComparison.OrdinalIgnoreCase));
        }
        internal static IEnumerable<EmailAddress> Members(StoreRecord group)
            => group.Props.TryGetValue("Members", out var m) && m is GroupMemberCollection gm ? gm.Select(x => x.AddressInformation) : Enumerable.Empty<EmailAddress>();
        internal static IEnumerable<Tuple<string, string>> GroupsOf(Store store, string user)
        {
            if (!Directory.Exists(Path.Combine(store.Root, Store.AddressListKey))) return Enumerable.Empty<Tuple<string, string>>();
            return store.Items(store.WellKnownFolder(Store.AddressListKey, WellKnownFolderName.Contacts).Id, false)
                .Where(r => r.Type == "ContactGroup" && Members(r).Any(a => string.Equals(a.Address, user, StringComparison.OrdinalIgnoreCase)))
                .Select(r => Tuple.Create(GroupAddress(r), S(r, "DisplayName")));
        }
    }
}
