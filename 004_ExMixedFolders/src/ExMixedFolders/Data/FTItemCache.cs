using System;
using System.Data.SQLite;
using System.IO;

namespace ExMixedFolders.Data
{
    /// <summary>
    /// The item cache (Settings.UseFTItemCache): the exported content of an item, kept by its id and change key,
    /// so an item that has not changed since it was last exported is not exported again (MixJob.Envelope.cs).
    /// </summary>
    public class FTItemCache
    {
        private readonly object lockObj = new object();
        private readonly string dbfile;
        private readonly string connectionString;

        public FTItemCache(string dbfile)
        {
            // Backslashes become the platform separator, so a Windows-style path also works where
            // '/' is the separator.
            this.dbfile = dbfile.Replace('\\', Path.DirectorySeparatorChar);
            connectionString = string.Format("Data Source={0};Version=3;", this.dbfile);
            Execute(c =>
            {
                c.CommandText = "create table if not exists items (uniqueid text not null, changekey text not null, content blob, primary key (uniqueid, changekey))";
                return c.ExecuteNonQuery();
            });
        }

        public string DBName()
        {
            return Path.GetFileName(dbfile);
        }

        private T Execute<T>(Func<SQLiteCommand, T> run)
        {
            // The lock serialises all access to the file; each call opens and closes its own
            // connection.
            lock (lockObj)
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = connection.CreateCommand())
                        return run(command);
                }
            }
        }

        public bool Exists(string uniqueId, string changeKey)
        {
            return ExportItem(uniqueId, changeKey) != null;
        }

        public byte[] ExportItem(string uniqueId, string changeKey)
        {
            return Execute(c =>
            {
                c.CommandText = "select content from items where uniqueid=@uniqueid and changekey=@changekey";
                c.Parameters.AddWithValue("@uniqueid", uniqueId);
                // changekey is "not null", so a null change key is stored and looked up as "".
                // Null and "" are therefore the same key.
                c.Parameters.AddWithValue("@changekey", changeKey ?? "");
                object value = c.ExecuteScalar();
                // A row whose content is NULL counts as absent, so Exists returns false for it.
                return value == null || value == DBNull.Value ? null : (byte[])value;
            });
        }

        /// <summary>Keeps the content of the item's current version; older versions of the item are dropped.</summary>
        public void ImportItem(string uniqueId, string changeKey, byte[] content)
        {
            Execute(c =>
            {
                // Both statements run in one command. Together they keep at most one row per
                // uniqueid, even though the primary key would allow one per change key.
                c.CommandText = "delete from items where uniqueid=@uniqueid; insert into items (uniqueid, changekey, content) values (@uniqueid, @changekey, @content)";
                c.Parameters.AddWithValue("@uniqueid", uniqueId);
                c.Parameters.AddWithValue("@changekey", changeKey ?? "");
                c.Parameters.AddWithValue("@content", content);
                return c.ExecuteNonQuery();
            });
        }
    }
}
