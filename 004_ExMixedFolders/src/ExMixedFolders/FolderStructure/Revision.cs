/*
 * Creates a timestamped revision database for a pair of folder names and defines the per-item
 * record used with revisions. CreateRevision builds the data directory, names the database from
 * the first folder and a timestamp, adds its tables, and reports success as a boolean instead of
 * throwing.
 */
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using System;
using System.IO;

namespace ExMixedFolders.FolderStructure
{
    public sealed class Revision
    {
        public bool CreateRevision(string folderName1, string folderName2, bool syncsubfolders)
        {
            try
            {
                string revisionID = DateTime.Now.GetFolderTimestampString();
                string folderPath = FolderPaths.GetDBDataPath(folderName1);
                Directory.CreateDirectory(folderPath);

                string dBName = FolderPaths.GetDBName(folderName1, revisionID);
                // Concat adds no separator, so the data path must already end with one for the
                // file to land inside the directory.
                string dataBasePath = string.Concat(folderPath, dBName);
                var rev = new FTItemCache(dataBasePath, folderName1, folderName2);
                rev.AddTablesIfNotExist(syncsubfolders);

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Revision.CreateRevision", ex);

                // The cleanup builds the backup path by appending the name and a slash and deletes
                // it with all its contents; an exception from this delete reaches the caller.
                if (Directory.Exists(FolderPaths.GetBackupPath() + folderName1 + "/"))
                    Directory.Delete(FolderPaths.GetBackupPath() + folderName1 + "/", true);
            }

            return false;
        }
    };

    public sealed class RevisionData
    {
        public bool Error { get; set; }
        public string ItemId1 { get; set; }
        public string ItemId2 { get; set; }
        public string FolderId1 { get; set; }
        public string FolderId2 { get; set; }
        public string Subject1 { get; set; }
        public string Subject2 { get; set; }
        public string FolderName { get; set; }
    }
}
