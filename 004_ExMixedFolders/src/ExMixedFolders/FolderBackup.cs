/*
 * Backs up an Exchange folder, and optionally its subfolders, into a BackupDB by exporting each
 * item's raw bytes through EWSProxy and storing one row per item. Backup opens the database and
 * starts the recursion at the root folder. Afterwards it can start an external process on the
 * finished backup file. The backupDb field is set only in Backup, so BackupFolder and StoreItem
 * must run after it. The static hiddenFilter is shared by every instance and recursion level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ExMixedFolders.Data;
using ExMixedFolders.FolderStructure;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    internal partial class FolderBackup
    {
        private Folder rootFolder;
        private BackupDB backupDb;
        /// <summary>
        /// Matches only folders whose hidden attribute is not true, so hidden subfolders are never
        /// enumerated. It is built once in the static constructor.
        /// </summary>
        private static SearchFilter hiddenFilter;

        static FolderBackup()
        {
            InitializeRuntime();
            hiddenFilter = new SearchFilter.IsNotEqualTo(KnownExtendedProperties.Instance.PidTagAttributeHidden, true);
        }

        /// <summary>
        /// Stores the root folder only; nothing is read from Exchange and no database is opened
        /// until Backup runs.
        /// </summary>
        public FolderBackup(Folder folder)
        {
            InitializeRuntime();
            rootFolder = folder;
        }

        /// <summary>
        /// Either returns true or throws. Errors from creating the database or from backing up the
        /// root folder propagate, while a failing post command is only logged.
        /// </summary>
        public bool Backup(string mandant, string name, string backupPath, string postCommand, string postArguments, bool subfolders)
        {
            bool result = false;
            // the file names are appended to the directory, which the window's folder dialog writes without a closing separator
            backupPath = backupPath.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            try
            {
                backupDb = new BackupDB(mandant, name, backupPath, true);
                ExFolder folder = new ExFolder(rootFolder);
                BackupFolder(folder, true, mandant, backupPath, subfolders);
                try
                {
                    if (!string.IsNullOrEmpty(postCommand))
                    {
                        // The backup file path is the looked-up pattern formatted with name and
                        // appended to backupPath. This is why backupPath must end with a
                        // separator.
                        string backupFile = backupPath + string.Format(GetString(402954), name);
                        // Each occurrence of one looked-up token in postArguments is replaced by
                        // the backup file path, placed between two copies of another looked-up
                        // string.
                        string arguments = postArguments.Replace(GetString(15004), GetString(36920) + backupFile + GetString(36920));
                        Logger.Log(GetString(402990), string.Format(GetString(403018), postCommand, arguments), Logger.loglevel.debug);
                        // The process is started but not waited for, so Backup returns while it
                        // may still be running.
                        Process.Start(postCommand, arguments);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(GetString(402990), string.Format(GetString(403044), postCommand, postArguments, ex.Message), Logger.loglevel.error);
                }
                result = true;
            }
            catch
            {
                throw;
            }
            return result;
        }

        private void BackupFolder(ExFolder folder, bool isLeft, string mandant, string backupPath, bool subfolders)
        {
            string folderClass = folder.Folder().FolderClass;
            string folderPath = ExFolder.FolderPath(folder.Folder());
            string displayName = folder.Folder().DisplayName;
            Logger.Log(GetString(403078), string.Concat(folderPath, GetString(8728), folder.TotalItemCount, GetString(1012)), Logger.loglevel.debug);

            // Only ids and subjects are loaded here; the item content itself comes from the export
            // calls below.
            IEnumerable<Item> items = folder.GetItems(new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { ItemSchema.Subject }));
            List<Item> remaining = new List<Item>(items);
            while (remaining.Count() > 0)
            {
                // Items are exported ten at a time, so 25 items take three passes of 10, 10 and 5.
                List<Item> batch = remaining.Take(10).ToList();
                Dictionary<ItemId, byte[]> exported = new Dictionary<ItemId, byte[]>();
                foreach (Item item in batch)
                    exported.Add(item.Id, null);

                try
                {
                    // Every batch id starts with a null value, and the export call replaces the
                    // dictionary with its filled result. The service is taken from the first item
                    // of the whole folder.
                    EWSProxy.ExportItems(items.First().Service, exported, out exported);
                    foreach (KeyValuePair<ItemId, byte[]> kvp in exported)
                    {
                        // Results are matched back by UniqueId because the returned keys need not
                        // be the same ItemId objects. When no item matches, a looked-up fallback
                        // subject is used.
                        Item match = batch.Where(x => x.Id.UniqueId == kvp.Key.UniqueId).FirstOrDefault();
                        string subject = GetString(53716);
                        if (match != null)
                            subject = match.Subject;
                        StoreItem(folder, kvp.Value, folderPath, kvp.Key.UniqueId, subject, folderClass, displayName);
                    }
                }
                catch (Exception ex)
                {
                    // If the batch call fails, each item in the batch is exported on its own.
                    // Items that return no data are skipped, and a failure on one item is logged
                    // without stopping the rest.
                    Logger.Log(GetString(403078), folderPath + GetString(403132) + ex.Message, Logger.loglevel.debug);
                    byte[] data;
                    foreach (Item item in batch)
                    {
                        try
                        {
                            data = null;
                            EWSProxy.ExportItem(item.Service, item.Id, out data);
                            if (data != null)
                                StoreItem(folder, data, folderPath, item.Id.UniqueId, item.Subject, folderClass, displayName);
                        }
                        catch (Exception itemEx)
                        {
                            Logger.Log(GetString(403078), folderPath + GetString(9722) + itemEx.Message, Logger.loglevel.error);
                        }
                    }
                }

                // Removing the batch just processed shortens the list, so the loop ends once every
                // item has had one batch attempt.
                remaining = remaining.Except(batch).ToList();
            }

            if (!subfolders)
                return;

            foreach (ExFolder subfolder in ExFolder.GetSubfolders(folder, hiddenFilter))
            {
                WellKnownFolderName? wellKnownFolderName = ExFolder.GetWellKnownFolderNameFromFolder(subfolder.Folder());
                // Each non-hidden subfolder is backed up only if MixJob allows it to be synced.
                if (MixJob.CanSyncSubfolder(subfolder.Folder().Service, subfolder.Folder(), GetString(403180), false, wellKnownFolderName))
                {
                    try
                    {
                        RetryPolicy retryPolicyL2 = RetryFactory.MakeEWSRetryPolicyL2(GetString(403078));
                        retryPolicyL2.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
                        // The retry policy wraps the whole recursive call, so a retry repeats that
                        // subfolder's items and all of its descendants.
                        retryPolicyL2.ExecuteAction(() => BackupFolder(subfolder, isLeft, mandant, backupPath, subfolders));
                        retryPolicyL2.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(GetString(403078), ex.Message, Logger.loglevel.error);
                        if (ex is AggregateException)
                        {
                            AggregateException aggregateException = ex as AggregateException;
                            foreach (Exception inner in aggregateException.InnerExceptions)
                                Logger.Log(GetString(403078), inner.Message, Logger.loglevel.error);
                        }
                        // Once retries are exhausted, an error row keyed by the exception message
                        // is written under the parent folder's id, and the loop goes on to the
                        // next subfolder.
                        backupDb.insertElem(ex.Message, folder.Folderid.UniqueId, GetString(403224), folderPath + GetString(403240), GetString(53716), null, GetString(53716), "");
                    }
                }
            }
        }

        private void StoreItem(ExFolder folder, byte[] data, string folderPath, string itemId, string subject, string folderClass, string displayName)
        {
            backupDb.insertElem(itemId, folder.Folderid.UniqueId, GetString(403224), folderPath, displayName, data, subject, folderClass);
        }

        /// <summary>
        /// Called from both the static and the instance constructor, so it runs before the hidden
        /// filter is built and again for every new instance.
        /// </summary>
        internal static void InitializeRuntime()
        {
            HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
        }

        /// <summary>
        /// Every log text, format pattern and fallback value in this class is fetched by numeric id
        /// through this helper.
        /// </summary>
        private static string GetString(int id)
        {
            return (string)gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
        }
    }
}
