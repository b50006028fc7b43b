using System;
using System.Data.SQLite;
using ExMixedFolders.Helper;

namespace ExMixedFolders.Data
{
    /// <summary>
    /// The items_links table: for each item the link id it shares with its copies (the ExMixedFoldersLinkId
    /// property, base64), the folder it stands in and the folder it is linked to. Its name is the table's name
    /// (MixJob.ChangeProcess.cs formats it into its SQL).
    /// </summary>
    internal class ItemsLinks
    {
        private const string Table = "items_links";
        private readonly object initLock = new object();
        private bool created;

        public override string ToString()
        {
            return Table;
        }

        private SQLiteHelper Db
        {
            get
            {
                SQLiteHelper db = SQLiteHelper.sqlitehelper;
                // The table and index are created once per instance, before the first statement.
                // created is set only after both succeed, so a failed attempt is retried on the
                // next access.
                lock (initLock)
                {
                    if (!created)
                    {
                        // The key (srcid, destfolderid) allows one row per item and linked folder.
                        // SetLink's "insert or replace" overwrites the link id and source folder
                        // of that pair.
                        db.ExecuteNonQuery("create table if not exists " + Table + " (srcid text not null, linkid text not null, srcfolderid text not null, destfolderid text not null, primary key (srcid, destfolderid))");
                        // GetLinkedItemId, RemoveSubfolderLink and LinkRemoveAll all look rows up
                        // by link id.
                        db.ExecuteNonQuery("create index if not exists " + Table + "_linkid on " + Table + " (linkid)");
                        created = true;
                    }
                }
                return db;
            }
        }

        /// <summary>Records that item itemId (standing in folderId) carries linkId and is linked to the items of otherFolderId.</summary>
        internal void SetLink(string itemId, string linkId, string folderId, string otherFolderId)
        {
            Db.ExecuteNonQuery("insert or replace into " + Table + " (srcid, linkid, srcfolderid, destfolderid) values (@srcid, @linkid, @srcfolderid, @destfolderid)",
                new SQLiteParameter("@srcid", itemId), new SQLiteParameter("@linkid", linkId),
                new SQLiteParameter("@srcfolderid", folderId), new SQLiteParameter("@destfolderid", otherFolderId));
        }

        /// <summary>The link id of an item, "" when it has none.</summary>
        internal string GetLinkId(string itemId)
        {
            // An item linked to several folders has several rows; the value of the first matching
            // row is returned.
            object value = Db.ExecuteScalar("select linkid from " + Table + " where srcid=@srcid", new SQLiteParameter("@srcid", itemId));
            return value == null || value == DBNull.Value ? "" : (string)value;
        }

        /// <summary>The id of the item of targetFolderId that shares linkId with an item of sourceFolderId, "" when there is none.</summary>
        internal string GetLinkedItemId(string linkId, string sourceFolderId, string targetFolderId)
        {
            // The folders are swapped on purpose. The row sought is that of an item standing in
            // targetFolderId whose link points back to sourceFolderId.
            object value = Db.ExecuteScalar("select srcid from " + Table + " where linkid=@linkid and srcfolderid=@srcfolderid and destfolderid=@destfolderid",
                new SQLiteParameter("@linkid", linkId), new SQLiteParameter("@srcfolderid", targetFolderId), new SQLiteParameter("@destfolderid", sourceFolderId));
            return value == null || value == DBNull.Value ? "" : (string)value;
        }

        /// <summary>Removes the link of item itemId to the folder folderId.</summary>
        internal void LinkSetRemove(string itemId, string folderId)
        {
            Db.ExecuteNonQuery("delete from " + Table + " where srcid=@srcid and destfolderid=@destfolderid",
                new SQLiteParameter("@srcid", itemId), new SQLiteParameter("@destfolderid", folderId));
        }

        /// <summary>Removes the links of a link id to the items standing in folderId (a meeting request removed there); returns how many.</summary>
        internal int RemoveSubfolderLink(string linkId, string folderId)
        {
            return Db.ExecuteNonQuery("delete from " + Table + " where linkid=@linkid and srcfolderid=@srcfolderid",
                new SQLiteParameter("@linkid", linkId), new SQLiteParameter("@srcfolderid", folderId));
        }

        /// <summary>Removes every link of the link id that item itemId carries; returns how many were removed.</summary>
        internal int LinkRemoveAll(string itemId, string folderId)
        {
            string linkId = GetLinkId(itemId);
            // Without a link id, only this item's own rows in folderId go. Otherwise the rows of
            // every item carrying the link id go, in any folder.
            if (linkId == "")
                return Db.ExecuteNonQuery("delete from " + Table + " where srcid=@srcid and srcfolderid=@srcfolderid",
                    new SQLiteParameter("@srcid", itemId), new SQLiteParameter("@srcfolderid", folderId));
            return Db.ExecuteNonQuery("delete from " + Table + " where linkid=@linkid", new SQLiteParameter("@linkid", linkId));
        }
    }
}
