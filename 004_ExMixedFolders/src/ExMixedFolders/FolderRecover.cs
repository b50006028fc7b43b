/*
 * Restores backed-up Exchange items from a backup database into a folder tree under a chosen
 * destination folder. Recover reads the recover records in the order the database returns them.
 * When a record's folder path differs from the previous record's, it rebuilds that path below the
 * destination through RecoverFolderStructure. It then uploads the stored item bytes into that
 * folder. RecoverFolderStructure walks the path one name at a time, searching each level's
 * children through EWS under a retry policy and creating missing levels when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.FolderStructure;

namespace ExMixedFolders
{
    internal class FolderRecover
    {
        private Folder destinationFolder;
        /// <summary>
        /// Opened by each Recover call and kept so item content can be fetched per record inside
        /// the loop.
        /// </summary>
        private Data.BackupDB backupDb;

        /// <summary>
        /// Creates Folder Recover Class
        /// </summary>
        /// <param name="destinationFolder">Recover destination Folder</param>
        public FolderRecover(Folder destinationFolder)
        {
            this.destinationFolder = destinationFolder;
        }

        /// <summary>
        /// Recover data from backup database
        /// </summary>
        /// <param name="rootfoldername">The recover folder name</param>
        /// <param name="dbpath">Path of the backup database</param>
        public bool Recover(string rootfoldername, string dbpath)
        {
            bool success = false;
            backupDb = new Data.BackupDB(dbpath);
            List<RecoverData> recoverDataList = backupDb.ExportRecoverData();
            Folder currentFolder = destinationFolder;
            // Starting empty makes the first record resolve its folder, unless that record's path
            // is itself empty, in which case items go straight into the destination folder.
            string lastFolderPath = "";
            foreach (RecoverData recoverData in recoverDataList)
            {
                // Consecutive records with the same path reuse the resolved folder. A path that
                // reappears later is looked up again and finds the folder created earlier.
                if (lastFolderPath != recoverData.FolderPath)
                {
                    // Paths are resolved from destinationFolder, not from currentFolder, so every
                    // record's path is taken relative to the destination root.
                    currentFolder = RecoverFolder(recoverData, destinationFolder, true);
                }

                if (null != currentFolder)
                {
                    byte[] content = backupDb.GetItemData(recoverData.ItemId);
                    if (null != content)
                    {
                        // The backed-up bytes are uploaded as a new item in the resolved folder.
                        Helper.EWSProxy.UploadItem(destinationFolder.Service, currentFolder.Id, EWS_Proxy.CreateActionType.CreateNew, "", content);
                        Logging.Logger.Log("Restore of", string.Format("Item:{0} to Folder:{1}  has been succeded!", recoverData.Subject, currentFolder.DisplayName), Logging.Logger.loglevel.info);
                    }
                    else
                    {
                        Logging.Logger.Log("Restore of", string.Format("Item:{0} has failed!", recoverData.ItemId), Logging.Logger.loglevel.error);
                    }
                }
                else
                {
                    Logging.Logger.Log("Restore of", string.Format("Folder:{0} could not be recovered!", recoverData.FolderPath), Logging.Logger.loglevel.error);
                }

                // Updated even when the folder failed, so later records with the same path keep
                // the null folder and each logs the folder error.
                lastFolderPath = recoverData.FolderPath;
            }

            success = true;
            return success;
        }


        private Folder RecoverFolder(RecoverData recoverData, Folder parentFolder, bool createIfMissing = true)
        {
            // Creation is requested, and new folders take the class recorded for the item.
            return RecoverFolderStructure(parentFolder.Service, recoverData.FolderPath, parentFolder, true, recoverData.FolderClass);
        }
        /// <summary>
        /// Create folder if not exist
        /// </summary>
        /// <param name="service">Exchange Mail service</param>
        /// <param name="folderpath">Folder path, parts separated by '/'</param>
        /// <param name="root">Folder the path starts from</param>
        /// <param name="createIfMissing">Create missing folders</param>
        /// <param name="folderclass">Folder class of created folders</param>
        /// <returns>Folder</returns>
        public static Folder RecoverFolderStructure(ExchangeService service, string folderpath, Folder root, bool createIfMissing = false, string folderclass = "IPF.Note")
        {
            if (folderpath == null)
            {
                Logging.Logger.Log("RecoverFolderStructure", "Folder path is missing!", Logging.Logger.loglevel.error);
                return null;
            }

            // Example: "MsgFolderRoot/Inbox/Old" becomes "/Inbox/Old", which splits into ["Inbox",
            // "Old"].
            if (folderpath.StartsWith(WellKnownFolderName.MsgFolderRoot.ToString()))
            {
                folderpath = folderpath.Replace(WellKnownFolderName.MsgFolderRoot.ToString(), "");
            }

            Folder returnedFolder = root;
            // No paging is done, so only the first 1000 child folders of each level are examined.
            FolderView fview = new FolderView(1000);
            int foundCount = 0;
            char[] separator = { '/', '\\' };
            string[] folderNames = folderpath.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            for (int index = 0; index < folderNames.Length; index++)
            {
                string foldername = folderNames[index];

                // A leading name equal to the root's own name counts as already matched. Example:
                // root "Restore" with path "Restore/Inbox" finds Inbox directly under root.
                if (index == 0 && root.DisplayName == foldername)
                {
                    foundCount++;
                    continue;
                }

                var findPolicy = Helper.RetryFactory.MakeEWSRetryPolicyL3("RecoverFolderStructure");
                findPolicy.Retrying += new EventHandler<Microsoft.Practices.TransientFaultHandling.RetryingEventArgs>(Helper.RetryFactory.policy_Retrying);
                FindFoldersResults results = findPolicy.ExecuteAction<FindFoldersResults>(() => service.FindFolders(returnedFolder.Id, fview));
                IEnumerable<Folder> matches = Enumerable.Where(results.Folders, f => f.DisplayName == foldername);
                // Exactly one match is required. Zero matches, or several folders with the same
                // name, fall through to creation when it is enabled.
                if (Enumerable.Count(matches) == 1)
                {
                    returnedFolder = Enumerable.First(matches);
                    foundCount++;
                }
                else if (createIfMissing)
                {
                    Folder newFolder = new Folder(returnedFolder.Service);
                    newFolder.FolderClass = folderclass;
                    newFolder.DisplayName = foldername;
                    var savePolicy = Helper.RetryFactory.MakeEWSRetryPolicyL3("RecoverFolderStructure");
                    savePolicy.Retrying += new EventHandler<Microsoft.Practices.TransientFaultHandling.RetryingEventArgs>(Helper.RetryFactory.policy_Retrying);
                    // Captured before returnedFolder is reassigned, so the lambda saves the new
                    // folder under the intended parent.
                    Folder parentFolder = returnedFolder;
                    savePolicy.ExecuteAction(() => { newFolder.Save(parentFolder.Id); });
                    returnedFolder = newFolder;
                    foundCount++;
                }
            }

            // A level that was neither found nor created leaves foundCount short. Example: with
            // creation off, path "A/B/C" with B missing gives 2 against 3, so null is returned.
            if (foundCount != folderpath.Split(separator, StringSplitOptions.RemoveEmptyEntries).Length)
            {
                returnedFolder = null;
            }

            return returnedFolder;
        }
    }
}
