/*
 * Keeps a per-mandant SQLite file that records items seen on two sides, left in slot 1 and right
 * in slot 2. For each item it stores the subject, folder, counts, last modifier and item class,
 * and it exports that data as RevisionData and FolderStatistics lists. Constructing a RevisionDB
 * deletes and recreates the file and its tables, so every instance starts empty. insertElem adds
 * rows for an unseen item ID, GetAllElementsWithSameSubjectAndFolder looks up IDs by subject and
 * folder, and the two export methods read the rows back. Subjects and folder names are stored
 * Base64-encoded, and one static lock is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ExMixedFolders.FolderStructure;
using System.Data.SQLite;
using System.IO;
using ExMixedFolders.Logging;

namespace ExMixedFolders.Data
{
    public class RevisionDB
    {
        /// <summary>
        /// Built by updateDB from the mandant's data path. Every query method opens a fresh pooled
        /// connection with it, so none of them works until updateDB has succeeded.
        /// </summary>
        private string _connectionstring = "";
        private string _mandant;
        /// <summary>
        /// Static, so it serialises database setup, lookups and check-then-insert steps across all
        /// instances and all mandants in the process, not just per file.
        /// </summary>
        private static object _revisionsDBLock = new object();

        /// <summary>
        /// Set only at the end of a successful updateDB. The constructor either finishes updateDB
        /// or throws, so any instance that exists reports true.
        /// </summary>
        private bool _justUpdated = false;
        public bool JustUpdated
        {
            get
            {
                return _justUpdated;
            }
        }
        /// <summary>
        /// Runs updateDB under the shared lock and retries it once if it throws. The first failure
        /// is already logged inside updateDB, and an exception from the retry escapes the
        /// constructor.
        /// </summary>
        public RevisionDB(string mandant, string dbname)
        {
            this._mandant = mandant;
            lock (_revisionsDBLock)
            {
                try
                {
                    updateDB(mandant, dbname);
                }
                catch
                {
                    updateDB(mandant, dbname);
                }
            }
        }
        private void updateDB(string mandant, string dbname)
        {
            try
            {
                // Backslashes become forward slashes before the path goes into the connection
                // string and Path.Combine, so the file path uses one separator style.
                string dbpath = ExMixedFoldersService.GetDBDataPath(mandant).Replace('\\', '/');
                // Write-ahead logging plus shared cache and pooling serve the many short
                // connections the other methods open. FailIfMissing=False lets SQLite open a file
                // that is absent.
                _connectionstring = string.Format("Data Source = {0}; Version=3; FailIfMissing=False; Foreign Keys=True;Pooling=True;Max Pool Size=100;Cache=Shared;Journal Mode=WAL", Path.Combine(dbpath, dbname + ".db"));

                if (!Directory.Exists(dbpath))
                    Directory.CreateDirectory(dbpath);

                // An earlier file of this name is deleted, so data from a previous run is never
                // carried over. If File.Delete throws, for example on a file held open elsewhere,
                // control goes to the catch below and then to the constructor's retry.
                if (File.Exists(Path.Combine(dbpath, dbname + ".db")))
                {
                    File.Delete(Path.Combine(dbpath, dbname + ".db"));
                }
                SQLiteConnection.CreateFile(Path.Combine(dbpath, dbname + ".db"));

                using (SQLiteConnection m_dbConnection = new SQLiteConnection(_connectionstring))
                {
                    m_dbConnection.Open();
                    // Each clockworkV2 row has a slot 1 and a slot 2. insertElem fills one slot
                    // and leaves the other with empty strings and zero counts.
                    string sql = @"create table clockworkV2 (
id INTEGER PRIMARY KEY, 
zPClockworkID VARCHAR (200),
zPClockworkIDOld VARCHAR(200),
Subject1 TEXT NULL, 
ItemId1 VARCHAR (200), 
FolderId1 VARCHAR (200),
Subject2 TEXT NULL, 
ItemId2 VARCHAR (200), 
FolderId2 VARCHAR (200),
ItemCount1 int,
ExchangeItemCount1 int,
ItemCount2 int,
ExchangeItemCount2 int,
LastModifier1 VARCHAR (200) NULL,
LastModifier2 VARCHAR (200) NULL,
LastModication1 DATETIME NULL,
LastModication2 DATETIME NULL,
ItemClass1 VARCHAR (200) NULL,
ItemClass2 VARCHAR (200) NULL,
FolderName VARCHAR (200) ) ; 
create index idxprio on clockworkV2 (zPClockworkIDOld,ItemId1,ItemId2)";
                    SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);

                    // The create table and create index statements are sent as one command text,
                    // and System.Data.SQLite executes each statement in it.
                    command.ExecuteNonQuery();
                    command.Dispose();

                    sql = "create table FolderStatistic (id INTEGER PRIMARY KEY, ItemCount int, isLeft int, ItemClass VARCHAR (200) NULL, Foldername VARCHAR (200) NULL)";
                    command = new SQLiteCommand(sql, m_dbConnection);

                    command.ExecuteNonQuery();
                    command.Dispose();


                    sql = "create table Revisions (id int, Subject TEXT NULL, FolderID VARCHAR (200), ItemID VARCHAR (200), ExMixedFoldersID VARCHAR (200), ItemCount int, ExchangeItemCount int, LastModifierName VARCHAR (200) NULL, LastModified DATETIME NULL)";
                    command = new SQLiteCommand(sql, m_dbConnection);

                    command.ExecuteNonQuery();
                    command.Dispose();

                    _justUpdated = true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown so the constructor can make its second
                // attempt.
                RegisterException(ex);
                Logger.Log("Could not update local database", ex.Message, Logger.loglevel.error);
                throw;
            }
        }
        private void RegisterException(Exception ex)
        {
            // Only exceptions whose message contains "Data not found" are handled further. All
            // others return at once and are left to the caller's rethrow.
            bool send = ex.Message.Contains("Data not found");

            if (send == false)
                return;

            try
            {
                Logger.Log("Sending Exception...", ex.Message, Logger.loglevel.error);

                // Deletes LogFile.txt in the mandant's data directory. Any error while doing so is
                // logged and swallowed, so it never replaces the original exception, which the
                // caller rethrows.
                string sav1path_server = ExMixedFoldersService.GetDBDataPath(this._mandant);
                string logFile = Path.Combine(sav1path_server, "LogFile.txt");
                if (File.Exists(logFile))
                    File.Delete(logFile);
            }
            catch (Exception e)
            {
                Logger.Log("Sending Exception...", e.Message, Logger.loglevel.error);
            }
        }
        //fügt ein hinzugefügtes oder geupdatetes Item ein
        public void insertLeftElem(string ItemID, string ExMixedFoldersID, string FolderID, string Subject, int ItemCount, int ExchangeItemCount, string foldername, string LastModifiedName, DateTime LastModifiedTime, string Itemclass)
        {
            // Forwards every argument to insertElem with table clockworkV2. insertRightElem passes
            // the same values, so both write the same pair of rows.
            insertElem(ItemID, ExMixedFoldersID, FolderID, Subject, ItemCount, ExchangeItemCount, "clockworkV2", foldername, LastModifiedName, LastModifiedTime, Itemclass);
        }
        public void insertRightElem(string ItemID, string ExMixedFoldersID, string FolderID, string Subject, int ItemCount, int ExchangeItemCount, string foldername, string LastModifiedName, DateTime LastModifiedTime, string Itemclass)
        {
            insertElem(ItemID, ExMixedFoldersID, FolderID, Subject, ItemCount, ExchangeItemCount, "clockworkV2", foldername, LastModifiedName, LastModifiedTime, Itemclass);
        }

        /// <summary>
        /// Returns the IDs of items stored with this subject in the given folder, taken from either
        /// slot of each row.
        /// </summary>
        public List<string> GetAllElementsWithSameSubjectAndFolder(string Subject, string FolderID, string Table)
        {
            List<string> subjects = new List<string>();
            try
            {
                if (Subject == null)
                    Subject = "";
                // Encoded the same way insertElem stores Subject1 and Subject2, so the comparison
                // can match; "Hi" becomes "SGk=", and a null subject becomes "" and encodes to "".
                // Base64 text contains no apostrophe, so inlining it between quotes keeps the
                // literal intact.
                Subject = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Subject));

                // Table is inserted as raw SQL text, while FolderID is bound as a parameter. UNION
                // merges the slot-1 and slot-2 results and drops duplicates, so an ID found in
                // both slots is listed once.
                string sql = string.Format("select ItemId1 from {2} where Subject1='{1}' AND (FolderId1=@FolderID) UNION select ItemId2 from {2} where Subject2='{1}' AND (FolderId2=@FolderID)", FolderID, Subject, Table);

                using (SQLiteConnection m_dbConnection = new SQLiteConnection(_connectionstring))
                {
                    m_dbConnection.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                    command.Parameters.AddWithValue("@FolderID", FolderID ?? "");

                    lock (_revisionsDBLock)
                    {
                        // The read runs under the shared lock, so it does not interleave with
                        // insertElem's check and insert. NULL IDs are skipped.
                        SQLiteDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                subjects.Add(reader.GetString(0));
                        }
                        reader.Dispose();
                        command.Dispose();
                    }
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                RegisterException(ex);
                throw;
            }
            return subjects;
        }
        //fügt ein hinzugefügtes oder geupdatetes Item ein

        public void insertElem(string ItemID, string ExMixedFoldersID, string FolderID, string Subject, int ItemCount, int ExchangeItemCount, string Table, string foldername, string LastModifiedName, DateTime LastModifiedTime, string itemClass)
        {

            // Adds an item only if its ID is not yet in either ItemId column of the table. An ID
            // already present in either slot leaves the table unchanged.
            try
            {
                if (Subject == null)
                    Subject = "";
                Subject = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Subject));
                // foldername must not be null: Encoding.GetBytes throws ArgumentNullException for
                // it, and that exception is registered and rethrown.
                foldername = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(foldername));

                // Of the format arguments only {4}, the table name, is used; the ID is bound as
                // @ItemID. The query returns 1 when any row holds the ID in either slot.
                string sql = string.Format(@"SELECT 1 from {4} where
(     ItemId1 =@ItemID or ItemId2=@ItemID )
limit 1;", ItemID, ExMixedFoldersID, FolderID, Subject, Table);
                using (SQLiteConnection m_dbConnection = new SQLiteConnection(_connectionstring))
                {
                    m_dbConnection.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                    command.Parameters.AddWithValue("@ItemID", ItemID ?? "");
                    command.Parameters.AddWithValue("@ExMixedFoldersID", ExMixedFoldersID ?? "");
                    command.Parameters.AddWithValue("@FolderID", FolderID ?? "");

                    // The existence check and the insert run inside one lock, so two callers in
                    // this process cannot both see count 0 and add the same item twice.
                    lock (_revisionsDBLock)
                    {
                        object result = command.ExecuteScalar(System.Data.CommandBehavior.SingleResult);
                        // ExecuteScalar yields null when no row matches and otherwise the boxed
                        // long 1, giving count 0 or 1.
                        long count = result == null ? 0 : (long)result;
                        if (count == 0)
                        {
                            // The first statement always stores the item in slot 1, with empty
                            // slot-2 fields and zero slot-2 counts. The second stores it again in
                            // slot 2 unless some row already has that ItemId2. For ItemID "A1"
                            // both statements run and two rows result. For a null or empty ID the
                            // first row's ItemId2 is '' as well, so the second statement is
                            // skipped.
                            sql = string.Format(@"insert into {4} (ItemId1, zPClockworkID, FolderId1, Subject1, Subject2, ItemId2, ItemCount1, ExchangeItemCount1, ItemCount2, ExchangeItemCount2, FolderName, LastModication1, LastModifier1, ItemClass1) select @ItemID, @ExMixedFoldersID, @FolderID, '{3}', '' , '', {5}, {6},0,0,'{7}', {8} , @LastModifierName, @ItemClass;
insert into {4} (ItemId2, zPClockworkID, FolderId2, Subject2, Subject1, ItemId1, ItemCount2,ExchangeItemCount2, ItemCount1, ExchangeItemCount1, FolderName, LastModication2, LastModifier2, ItemClass2) select @ItemID, @ExMixedFoldersID, @FolderID, '{3}', '' , '', {5},{6},0,0,'{7}', {8} , @LastModifierName, @ItemClass
where not EXISTS(SELECT 1 FROM {4} WHERE ItemId2=@ItemID);
", ItemID, ExMixedFoldersID, FolderID, Subject, Table, ItemCount, ExchangeItemCount, foldername, this.convertDateTime(LastModifiedTime), LastModifiedName, itemClass);
                            SQLiteCommand insertCommand = new SQLiteCommand(sql, m_dbConnection);
                            // LastModifiedName and itemClass reach the SQL only through these
                            // parameters, even though they are also passed to string.Format above.
                            // Subject, folder name, counts and the datetime expression are written
                            // into the SQL text.
                            insertCommand.Parameters.AddWithValue("@ItemID", ItemID ?? "");
                            insertCommand.Parameters.AddWithValue("@ExMixedFoldersID", ExMixedFoldersID ?? "");
                            insertCommand.Parameters.AddWithValue("@FolderID", FolderID ?? "");
                            insertCommand.Parameters.AddWithValue("@LastModifierName", LastModifiedName ?? "");
                            insertCommand.Parameters.AddWithValue("@ItemClass", itemClass ?? "");
                            insertCommand.ExecuteNonQuery();
                            insertCommand.Dispose();
                        }
                    }
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                RegisterException(ex);
                throw;
            }
        }
        /// <summary>
        /// Builds a SQLite datetime(...) call, not a value, for direct inclusion in SQL text.
        /// Fields are zero-padded, so 7 milliseconds becomes 007. The DateTime is used as given,
        /// with no time-zone conversion. SQLite's datetime() returns seconds precision, so the
        /// milliseconds are not kept in the stored text.
        /// </summary>
        private string convertDateTime(DateTime d)
        {
            string sqlFormattedDate = "datetime('{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6:D3}')";
            return string.Format(sqlFormattedDate, d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, d.Millisecond);
        }
        /// <summary>
        /// Reads slot 1, then slot 2, of clockworkV2. It returns one entry per distinct count and
        /// folder name with a count above zero, sorted by count descending within each slot. Slot-1
        /// entries come first and have IsLeft set to true.
        /// </summary>
        public List<FolderStatistics> ExportFolderStatistic()
        {
            List<FolderStatistics> stats = new List<FolderStatistics>();
            try
            {
                int i = 0;
                do
                {
                    // i selects the column suffix: 0 gives ItemCount1 and ItemClass1, 1 gives
                    // ItemCount2 and ItemClass2. ItemCount>0 drops the zero counts that insertElem
                    // writes into the unused slot. ItemClass is not grouped, so SQLite takes its
                    // value from one row of each group.
                    string sql = string.Format(@"select ItemCount{0},ItemClass{0},FolderName from clockworkV2 where ItemCount{0}>0 group by ItemCount{0}, FolderName order by ItemCount{0} desc", (i == 0 ? "1" : "2"));
                    using (SQLiteConnection m_dbConnection = new SQLiteConnection(_connectionstring))
                    {
                        m_dbConnection.Open();
                        SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                        SQLiteDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
                        while (reader.Read())
                        {
                            FolderStatistics s = new FolderStatistics();
                            int j = 0;
                            s.IsLeft = i == 0;
                            // Count is returned as text, not as a number.
                            if (!reader.IsDBNull(j)) s.Count = reader.GetInt32(j).ToString();
                            if (!reader.IsDBNull(++j))
                            {
                                s.ItemClass = reader.GetString(j); ;
                            }
                            // Foldername is the Base64 form that insertElem stored; it is not
                            // decoded here.
                            if (!reader.IsDBNull(++j)) s.Foldername = reader.GetString(j);

                            stats.Add(s);
                        }
                        reader.Dispose();
                        command.Dispose();
                    }
                    i++;
                } while (i <= 1);
            }
            catch (Exception ex)
            {
                RegisterException(ex);
                throw;
            }
            return stats;
        }

        //exportiert alle Revisionen
        public List<RevisionData> ExportRevisionData()
        {
            // Returns one RevisionData per clockworkV2 row, so an item added with a non-empty ID
            // appears twice, once per slot. Subjects and folder names are returned in their stored
            // Base64 form.
            List<RevisionData> revisions = new List<RevisionData>();

            try
            {
                string sql = string.Format(@"select zPClockworkID, zPClockworkIDOld, Subject1, ItemId1, FolderId1, Subject2, ItemId2, FolderId2, ItemCount1, ExchangeItemCount1, ItemCount2, ExchangeItemCount2, LastModifier1, LastModifier2, LastModication1, LastModication2,ItemClass1,ItemClass2, FolderName from {0}", "clockworkV2");

                using (SQLiteConnection m_dbConnection = new SQLiteConnection(_connectionstring))
                {
                    m_dbConnection.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                    // SequentialAccess requires columns to be read in increasing order, which the
                    // ++i chain does. Its order must match the select list above.
                    SQLiteDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
                    while (reader.Read())
                    {
                        RevisionData data = new RevisionData();
                        int i = 0;
                        if (!reader.IsDBNull(i)) data.ExMixedFoldersID = reader.GetString(i);
                        // zPClockworkIDOld is used only when zPClockworkID was NULL or empty.
                        if (!reader.IsDBNull(++i))
                        {
                            if (string.IsNullOrEmpty(data.ExMixedFoldersID)) data.ExMixedFoldersID = reader.GetString(i);
                        }
                        if (!reader.IsDBNull(++i)) data.Subject1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.ItemId1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.FolderId1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.Subject2 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.ItemId2 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.FolderId2 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.ItemCount1 = reader.GetInt32(i);
                        if (!reader.IsDBNull(++i)) data.ExchangeItemCount1 = reader.GetInt32(i);
                        if (!reader.IsDBNull(++i)) data.ItemCount2 = reader.GetInt32(i);
                        if (!reader.IsDBNull(++i)) data.ExchangeItemCount2 = reader.GetInt32(i);
                        if (!reader.IsDBNull(++i)) data.LastModifier1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.LastModifier2 = reader.GetString(i);
                        // The modification times come back as the text that SQLite's datetime()
                        // stored, so they are read as strings.
                        if (!reader.IsDBNull(++i)) data.LastModication1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.LastModication2 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.ItemClass1 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.ItemClass2 = reader.GetString(i);
                        if (!reader.IsDBNull(++i)) data.FolderName = reader.GetString(i);
                        revisions.Add(data);
                    }
                    reader.Dispose();
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                RegisterException(ex);
                throw;
            }
            return revisions;
        }
    }
}
