// The product's string table. The obfuscator moved the product's literals into one table and left calls to this
// decryptor (vjR6Pk3o18(id), id = offset of the string in the table); the other lookup functions forward here.
// Rebuilt from the call sites: each entry fits its caller and the room its id leaves before the next one.
// The licence code's keys and IVs are not given.
using System.Collections.Generic;

namespace gPOB0kjvl7YURPivub
{
    /// <summary>
    /// Lookup of the product's strings by numeric id; the groups in the table are named after the
    /// files that use them.
    /// </summary>
    internal static class A2Opx9ZAqoy8chnmJ8
    {
        /// <summary>
        /// Index initializers assign rather than Add, so a repeated id silently keeps the later
        /// string and never throws. Check that an id is unused before adding one. Ids are not
        /// sorted across groups, e.g. 9722 sits with FolderBackup.cs. A format string's {n}
        /// placeholders must match the arguments its caller passes: "{0} {1}: {2}" needs three.
        /// With SQLite, FailIfMissing=True makes opening a missing database file fail instead of
        /// creating an empty one. The config table's key is (pathname, at), so a second INSERT of
        /// the same pair breaks the key. In C# source "\\" is one backslash, and "\r" and "\n" are
        /// single control characters.
        /// </summary>
        private static readonly Dictionary<int, string> table = new Dictionary<int, string>
        {
            // shared
            [110] = "ExMixedFolders", [1012] = ")", [8728] = " (", [5226] = "\\", [8884] = " ", [13214] = "/",
            [36920] = "\"", [53716] = "-", [39686] = "\r", [39692] = "\n", [38694] = ":", [11666] = "EwsConnection",
            [4184] = "SQLExecutor", [13018] = "_", [53728] = "'", [31020] = ";", [53734] = "--", [53742] = "/*",
            // Monitoring/SyncPerformanceCounters.cs
            [142] = "SyncActivities", [174] = "Active synchronisations", [224] = "Items1", [240] = "Items folder 1",
            [274] = "Items2", [290] = "Items folder 2", [326] = "ServerChanges1", [358] = "Current counter value",
            [412] = "ServerChanges2", [444] = "MaxDegreeOfParallelism", [492] = "FolderPairsWaitingToSync",
            [544] = "Folder pairs waiting for a sync slot", [620] = "FolderPairs", [646] = "Number of folder pairs",
            [698] = "Synchronisation counters of the ExMixedFolders service",
            // ExMixedFoldersService.cs
            [1164] = "Parallelism", [1190] = "Increased parallelism to {0}, min threads {1}",
            [1284] = "Decreased parallelism to {0}, min threads {1}",
            // ExMixedFoldersService.SubfolderJobs.cs
            [1124] = "Add subfolder job", [7818] = "{0}\\{1}.db", [12810] = "Subfolder already synchronised by job ",
            [12962] = "Error removing mix job: ", [13024] = "Subfolder ids changed", [13082] = "Folder id updated",
            [13120] = "Subfolder job saved", [13162] = "Subfolder job invalid: ", [13220] = "Subfolder job created",
            [13272] = "Subfolder err: ",
            // ExMixedFoldersService.FolderChecks.cs
            [13308] = "Renamed target {0} to {1}", [13362] = "Renamed source {0} to {1}",
            [13416] = "Error checking folder rename: ", [13480] = "Error checking folder delete: ",
            [13544] = "CheckMixedFolders", [13592] = "Bind", [13604] = "Inner error:", [13632] = "Request error: ",
            [13668] = "Invalid value", [13698] = "is null", [13716] = "malformed.",
            [13740] = "The specified value is not valid", [13808] = "ArgumentException, retrying: ",
            [13874] = "FolderBind ",
            // ExMixedFoldersService.Processing.cs, .ObfuscatedForwarders.cs
            [14100] = "Job ready to run", [14142] = "Preconditions failed; job stops",
            [14208] = "No service account for mailbox 2 {0}", [14292] = "No service account for mailbox 1 {0}",
            [420008] = "Subfolder job loaded",
            // FolderBackup.cs
            [402954] = "{0}.sqlite", [15004] = "%FILE%", [402990] = "AfterBackup", [403018] = "Run {0} {1}",
            [403044] = "{0} {1}: {2}", [403078] = "FolderBackup", [403132] = " batch export failed: ",
            [9722] = " item export failed: ", [403180] = "BackupSubfolders", [403224] = "Backup",
            [403240] = " (backup failed)",
            // MixJob.SynchronizeItems.cs
            [12072] = "->", [12080] = "<-", [31058] = "Folder hierarchy failed: ", [31114] = "Services not connected",
            [31162] = "{0} -> {1} (thread {2})", [31216] = "Sync 1 {0} Category:{1} Subfolder:{2} {3}",
            [31312] = "{0} <- {1} (thread {2})", [31366] = "Sync 2 {0} Category:{1} Subfolder:{2} {3}",
            [31460] = "Items/minute: ", [31498] = "Not connected", [31528] = "(401)",
            [31542] = "Access denied (401): ", [31588] = "Request failed ", [31634] = "Sync {0} / {1} failed: {2}",
            // MixJob.MixFolder.cs
            [32946] = "Not a recover job", [32994] = "Recover started", [33030] = "No mailbox available",
            [33090] = "Mailbox connection failed, recover cancelled", [33182] = "Recover ended",
            [33214] = "Not a backup job", [33258] = "Backup started", [33292] = "Mailbox connection failed, backup skipped",
            [33380] = "Backup finished",
            // MixJob.MixItemKinds.cs, MixJob.ContactUpdates.cs
            [38306] = "-----Original Appointment-----", [38082] = "en", [38090] = "Private", [38108] = "Privat",
            [38124] = "Private appointment: subject and body cleaned", [38222] = "Clean error: ",
            [38252] = "Organizer added to title", [39742] = "Physical address updated: ",
            // Tracing/EwsTraceListener.cs
            [14008] = "\\ExMixedFolders\\", [53750] = "{0}{1}_{2}.log", [53822] = "Trace error: ", [53852] = "</Trace>",
            [53884] = "{0}{1}", [53900] = "EwsTraceExtract.xml", [11702] = "HOST_DOMAIN_PREFIX",
            [53948] = "Delete trace: ", [53984] = "<Trace", [54000] = ">", [54006] = "#{0}>", [54040] = "EwsResponse",
            [54066] = "EwsRequest", [54090] = "EwsResponseHttpHeaders", [54138] = "Id=", [54148] = ".log", [54160] = ".bak",
            // Net/SoapClient.cs
            [61974] = ": ", [61982] = "No URL given", [62070] = "TE", [62084] = "trailers", [62110] = "Authorization",
            [62140] = "Basic ", [62156] = "text/xml; charset=utf-8", [62208] = "text/xml", [34372] = "POST",
            [62228] = "Invalid XML body: ", [62282] = "\r\n\r\n", [62294] = "Response", [62314] = "Request cookies",
            [62348] = "Request failed: ", [62384] = "Request headers", [62418] = "Request", [62436] = "Response headers",
            [62472] = "Response cookies",
            // MailboxNotifications/SubscriptionManager.cs, App/Subscriptions/NotificationSubscriber.cs
            [15672] = "X-AnchorMailbox", [62508] = "Streaming error: ", [62548] = "Streaming connection reopened",
            [62986] = "Closing connection ", [63028] = "Error closing connection: ", [63088] = " not open",
            [63122] = "X-PreferServerAffinity", [63170] = "true", [63266] = "Registered via Autodiscover",
            [48758] = "https", [63328] = "Too many autodiscover redirections",
            // ExchangePropertySets/PropertySetCatalog.cs ([MS-OXPROPS] areas, canonical names, references)
            [49208] = "PidTagMessageFlags", [49248] = "PidTagInternetMessageId", [49298] = "Conversations",
            [49328] = "PidTagParentEntryId", [49370] = "PidTagMessageStatus", [49412] = "PidTagMessageSize",
            [49450] = "PidTagConversationIndex", [49500] = "PidTagStoreEntryId", [49542] = "PidTagAccessLevel",
            [49580] = "PidTagInternetCodepage", [49630] = "[MS-OXOCNTC]", [49658] = "[MS-OXOCAL]",
            [49684] = "PidLidPrivate", [49714] = "PidLidReminderDelta",
            [49756] = "PidLidAppointmentStartWhole PidLidAppointmentEndWhole PidLidAppointmentDuration PidLidAppointmentRecur PidLidRecurrencePattern PidLidRecurrenceType PidLidStartRecurrenceDate PidLidStartRecurrenceTime PidLidIsRecurring PidLidClipStart PidLidClipEnd",
            [51944] = "[MS-OXOMSG]", [51970] = "PidTagSenderEmailAddress", [52022] = "[MS-OXCMAIL]",
            [52106] = "[MS-OXOPOST]", [52164] = "[MS-OXCMSG]", [52190] = "PidTagSubject", [52432] = "[MS-OXOSMIME]",
            [52510] = "MS-OXVCARD", [52534] = "[MS-OXOABK]", [52560] = "[MS-OXCPRPT]", [52642] = "MS-OXOFLAG",
            [52668] = "[MS-OXOTASK]", [52724] = "[MS-OXOSMMS]", [52780] = "[MS-OXCICAL]", [52946] = "[MS-OXOUM]",
            [53032] = "[MS-OXORMDR]", [53280] = "[MS-OXORSS]", [53306] = "PidLidPostRssItemLink",
            // C/SQLExecutor.cs, D/SQLExecutor.cs (table config: one blob per path and slot)
            [404502] = "\\ExMixedFolders.db", [404548] = "Data Source={0};Version=3;FailIfMissing=True;",
            [404710] = "SELECT count(*) FROM config",
            [404810] = "CREATE TABLE config (pathname TEXT NOT NULL, at INTEGER NOT NULL, displayname TEXT, orgpath TEXT, data BLOB, PRIMARY KEY (pathname, at))",
            [405424] = "CREATE INDEX config_orgpath ON config (orgpath)", [405596] = "Open failed: {0}",
            [405636] = "SELECT data FROM config WHERE pathname='{0}' AND at={1}", [405812] = "data",
            [405828] = "syntax error", [405856] = "get_config {0}: {1} SQL: {2}", [405922] = "get_config {0} failed: {1}",
            [405980] = "UPDATE config SET data=@d WHERE at=", [406106] = " AND pathname='", [406144] = "@d",
            [406152] = "INSERT INTO config (pathname, at, displayname, orgpath, data) VALUES ('{0}', {1}, '{2}', '{3}', @d)",
            [406404] = "set_config {0}: {1} {2}", [406460] = "set_config {0}: {1}", [406508] = "set_config: {0} {1}",
            [406558] = "',", [406566] = "UPDATE config SET at=at WHERE pathname IN ({0})",
            [406698] = "has_set failed: {0} query: {1}",
            [406774] = "SELECT pathname FROM config WHERE orgpath='{0}'", [406974] = "GetList {0}: {1} SQL: {2}",
            [407060] = "GetList {0} failed: {1}", [407138] = "UPDATE config SET at=at WHERE pathname LIKE '{0}%'",
            [407260] = "has_Folder {0}: {1} SQL: {2}", [407344] = "has_Folder {0} failed: {1}",
            [407420] = "UPDATE config SET at=at WHERE pathname='{0}'", [407534] = "has_set {0}: {1} SQL: {2}",
            [407600] = "has_set {0} failed: {1}",
            // licence code (DxQCKpcS1ajFYiLv0n, LicenseCore.cs): only the plain ones (WMI names, formats), no keys or IVs
            [426518] = "[", [29338] = "]", [424444] = "SELECT * FROM Win32_DiskDrive", [424506] = "DeviceID",
            [424392] = "InterfaceType", [424422] = "USB", [424432] = "1394", [424348] = "MediaType",
            [424526] = "Removable Media", [424560] = "SerialNumber", [424588] = "SELECT * FROM Win32_PhysicalMedia",
            [424658] = "Tag", [424166] = "Win32_Processor", [424222] = "ProcessorId", [424702] = "Win32_BaseBoard",
            [424744] = "Win32_NetworkAdapterConfiguration", [424814] = "IPEnabled", [424836] = "MacAddress",
            [424878] = "D3", [424886] = "D4", [424894] = "D2",
        };

        /// <summary>
        /// The table is built once and only read afterwards, so concurrent lookups need no lock.
        /// </summary>
        internal static string vjR6Pk3o18(int id)
        {
            if (table.TryGetValue(id, out string text))
                return text;
            // The message names the id that is missing from the table.
            throw new KeyNotFoundException("No string with id " + id);
        }
    }
}
