/*
 * Keeps folder and item records in a single-table SQLite file and reads them back. One constructor
 * builds or reuses a database file from a directory and name and creates the Folders table; the
 * other opens a file at a full path. insertElem writes rows with foldername, foldernameshort and
 * subject stored as Base64 of their UTF-8 bytes, and ExportRecoverData decodes those columns on
 * the way out. Each method opens its own connection from the stored connection string. A static
 * lock serializes creation, inserts and the filename lookup, while GetItemData and
 * ExportRecoverData read without it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ExMixedFolders.Logging;

namespace ExMixedFolders.Data
{
    public class BackupDB
    {
        /// <summary>
        /// Empty until createDatabase or the path constructor sets it; every query method builds
        /// its connection from this value.
        /// </summary>
        private string _connectionstring;
        private string _mandant;
        /// <summary>
        /// Static, so it is shared by every BackupDB instance in the process, not just this one.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// True only when createDatabase created a new file and table; stays false when an existing
        /// file is reused or the path constructor is used.
        /// </summary>
        private bool _justupdated = false;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackupDB(string mandant, string dbname, string path, bool deleteDB = true)
        {
            _connectionstring = "";
            _mandant = "";
            _mandant = mandant;

            lock (_lock) { 
                // A failed first attempt is retried once with the same arguments, still under the
                // static lock; if the retry also throws, the exception leaves the constructor.
                // With deleteDB left at its default of true, any existing file is removed first.
                try
                {
                    createDatabase(mandant, dbname, deleteDB, path);
                }
                catch
                {
                    createDatabase(mandant, dbname, deleteDB, path);
                }
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackupDB(string path)
        {
            _connectionstring = "";
            _mandant = (string)("");
            try
            {

                    // The path is used as given, with no table creation, so the file is expected
                    // to already hold the Folders table.
                    _connectionstring = (string)(string.Format("Data Source={0};", path));
                
                using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                {
                    con.Open();

                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Logger.Log("Fatal", string.Format("Error {0}", ex), Logger.loglevel.error);
                throw;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createDatabase(string mandant, string dbname, bool dropTable, string path)
        {
            // The name is appended directly to path, so path must end with a separator: "data/"
            // plus "m1" gives "data/m1.sqlite".
            string dbpath = (string)(path + string.Format("{0}.sqlite", dbname));
            if (dropTable)
            {
                // File.Delete does not throw when the file is absent, so a first run with
                // dropTable set proceeds normally.
                File.Delete(dbpath);
            }

            _connectionstring = (string)(String.Format("Data Source={0};", dbpath));
            try
            {
                // The connection string is already set above, so reusing an existing file still
                // leaves the instance usable; the schema is not checked and _justupdated stays
                // false.
                if (!dropTable && File.Exists(dbpath)) return;
                SQLiteConnection.CreateFile(dbpath);
                using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                {
                    con.Open();
                    using (SQLiteCommand command = (SQLiteCommand)(new SQLiteCommand("Create Table Folders (ItemID TEXT, FolderID TEXT, Type TEXT, foldername TEXT, foldernameshort TEXT, itemdata Blob,  Subject TEXT, FolderClass TEXT, FolderLevel INTEGER)", con)))
                    {
                        command.ExecuteNonQuery();
                    }
                    // Set only after the table was created without error.
                    _justupdated = true;
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Logger.Log("Fatal", string.Format("Database creation failed {0}", ex), Logger.loglevel.error);
                throw;
            }
        }
        
        public bool JustUpdated { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _justupdated;
            }
        }
        
        /// <summary>
        /// Only messages reporting a malformed database image are logged here; every other
        /// exception passes through silently and is left to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(Exception ex)
        {
            if (!ex.Message.Contains("database disk image is malformed"))
            {
                return;
            }

            Logger.Log("Fatal", ex.Message, Logger.loglevel.error);
        }
        /// <summary>
        /// Looks up the row by itemid, casts the scalar to long and formats it as sixteen uppercase
        /// hex digits plus ".dat", so 255 becomes "00000000000000FF.dat". When no row matches, the
        /// scalar is null, the unboxing cast throws, and the general catch logs and rethrows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetItemIdFilename(string ItemID)
        {
            string sql = "SELECT foldername FROM folders WHERE itemid=@itemid";

            try
            {
                string ret = "";
                lock (_lock)
                {
                    using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                    {
                        con.Open();
                        using (SQLiteCommand command = new SQLiteCommand(sql, con))
                        {
                            command.Parameters.AddWithValue("@itemid", ItemID);

                            object o = command.ExecuteScalar(System.Data.CommandBehavior.SingleResult);

                            long hashval = (long)o;
                            ret = hashval.ToString("X16") + ".dat";

                        }
                        return ret;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // Corrupt-database errors get their own log text; either way the exception is
                // rethrown.
                if (ex.Message.Contains("database disk image is malformed"))
                {
                    Logger.Log("Fatal", string.Format("Failed to query itemid {0}. Database is corrupt {1}", ItemID, ex, sql), Logger.loglevel.error);
                }
                else
                {
                    Logger.Log("Fatal", string.Format("Failed to query itemid {0} {1}. ", ItemID, ex), Logger.loglevel.error);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log("Fatal", string.Format("Failed to query itemid {0} {1}. ", ex, ItemID), Logger.loglevel.error);
                throw;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void insertElem(string ItemID,  string FolderID, string Table, string foldername, string foldernameshort, byte[] itemdata, string subject, string folderclass)            
        {
            try
            {
                // A null or empty subject becomes "", whose Base64 form is also "", so
                // ExportRecoverData skips decoding it.
                if (string.IsNullOrEmpty(subject)) subject = (string)"";
                subject = (string)Convert.ToBase64String(Encoding.UTF8.GetBytes(subject));
                int lvl = 0;
                // The level is the number of Split pieces, and only when a slash is present:
                // "a/b/c" gives 3, "a/" gives 2 because of the empty trailing piece, and "a" gives
                // 0, not 1. A null foldername throws here.
                if (foldername.Contains("/")) lvl = foldername.Split(new char[] { '/' }).Count();
                foldername = (string)Convert.ToBase64String(Encoding.UTF8.GetBytes(foldername));
                foldernameshort = (string)Convert.ToBase64String(Encoding.UTF8.GetBytes(foldernameshort));
                SQLiteCommand command;
                string sql;
                using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                {
                    con.Open();
                    // The connection is opened outside the lock; only building and running the
                    // insert is serialized.
                    lock (_lock)
                    {
                        sql = (string)"INSERT INTO Folders(ItemID, FolderID, Type, foldername, Subject, FolderClass, FolderLevel, foldernameshort, itemdata) VALUES(@ItemID, @FolderID, @Table, @foldername, @subject, @folderclass, @lvl, @foldernameshort, @itemdata)";

                        command = new SQLiteCommand(sql, con);
                        command.Parameters.AddWithValue("@ItemID", ItemID);
                        command.Parameters.AddWithValue("@FolderID", FolderID);
                        command.Parameters.AddWithValue("@Table", Table);
                        command.Parameters.AddWithValue("@foldername", foldername);
                        command.Parameters.AddWithValue("@subject", subject);
                        command.Parameters.AddWithValue("@folderclass", folderclass);
                        command.Parameters.AddWithValue("@lvl", lvl);
                        command.Parameters.AddWithValue("@foldernameshort", foldernameshort);
                        // itemdata is bound explicitly as Binary so the bytes land in the Blob
                        // column.
                        var val = new SQLiteParameter("@itemdata", System.Data.DbType.Binary);
                        val.Value = itemdata;

                        command.Parameters.Add(val);
                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                }

            }
            catch (Exception ex)
            {
                Log(ex);
                throw;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatTimestamp(DateTime when)
        {
            // Produces four-digit year, two-digit month, day, hour, minute and second, and
            // three-digit milliseconds, joined by dashes, a space, colons and a dot.
            string datestr = (string)"{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6:000}";

             return (string)(string.Format(datestr, when.Year, when.Month, when.Day, when.Hour, when.Minute, when.Second, when.Millisecond));
        }
        /// <summary>
        /// Reads only the first matching row, without taking the static lock. A NULL itemdata value
        /// makes the byte[] cast throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] GetItemData(string itemID)        
        {
            byte[] ret = null;
            bool retval;
            string sql = (string)"Select itemdata from Folders where itemID=@itemID";
            try
            {
                using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                {
                    con.Open();
                    SQLiteCommand command = new SQLiteCommand(sql, con);
                    command.Parameters.AddWithValue("@itemID", itemID);
                    SQLiteDataReader sqliteDataReader = (SQLiteDataReader)(command.ExecuteReader(System.Data.CommandBehavior.SingleResult));
                    retval = (bool)(sqliteDataReader.Read());
                    if (retval) ret = (byte[])(sqliteDataReader["itemdata"]);
                    sqliteDataReader.Dispose();
                    command.Dispose();
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Both "no matching row" and "empty blob" are reported to the caller as null.
            if (ret == null || ret.Length == 0) return null;
            return ret;
        }
        /// <summary>
        /// Returns one RecoverData per row, in the order SQLite yields them, with foldername mapped
        /// to FolderPath and foldernameshort to FolderName. NULL columns leave the object's
        /// defaults in place, and any error is passed to Log and rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ExMixedFolders.FolderStructure.RecoverData> ExportRecoverData()
        {
            List<ExMixedFolders.FolderStructure.RecoverData> retFoldersRaw = new  List< ExMixedFolders.FolderStructure.RecoverData>();
            try
            {
                string sql = "SELECT Subject, ItemID, FolderLevel, foldername, foldernameshort, FolderClass FROM folders";

                using (SQLiteConnection con = new SQLiteConnection(_connectionstring))
                {
                    con.Open();

                    SQLiteCommand command = new SQLiteCommand(sql, con);
                    // SequentialAccess requires columns to be read in ascending order, which the
                    // increasing index below keeps.
                    SQLiteDataReader rdr = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);

                    while (rdr.Read())
                    {
                        var val = new ExMixedFolders.FolderStructure.RecoverData();

                        // The index is pre-incremented before each read, so the assignment order
                        // must match the column order of the SELECT.
                        int index = 0;
                        if (!rdr.IsDBNull(index)) val.Subject = rdr.GetString(index);
                        if (!rdr.IsDBNull(++index)) val.ItemId = rdr.GetString(index);
                        if (!rdr.IsDBNull(++index)) val.Level = rdr.GetInt32(index);
                        if (!rdr.IsDBNull(++index)) val.FolderPath = rdr.GetString(index);
                        if (!rdr.IsDBNull(++index)) val.FolderName = rdr.GetString(index);
                        if (!rdr.IsDBNull(++index)) val.FolderClass = rdr.GetString(index);

                        // Empty or null values are left as is, while any non-Base64 text in these
                        // columns makes FromBase64String throw and abort the whole export.
                        if (!string.IsNullOrEmpty(val.FolderName)) val.FolderName =(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(val.FolderName)));
                        if (!string.IsNullOrEmpty(val.FolderPath)) val.FolderPath = (System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(val.FolderPath)));
                        if (!string.IsNullOrEmpty(val.Subject)) val.Subject = (System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(val.Subject)));
                        retFoldersRaw.Add(val);
                    }
                    rdr.Dispose();
                    command.Dispose();
                    
                }
                return retFoldersRaw;
            }
            catch (Exception ex)
            {
                Log(ex);
                throw;
            }
        }
    }
}
