/*
 * Runs a folder backup or restore behind a progress window. Backup and Restore each bind the
 * folder by its id on the given service and pass the work to Run. Run shows an indeterminate
 * ProgressManager window and executes the action on the calling thread. It closes the window
 * whether the work finishes or throws. A failure appears as an ErrorMessage dialog with the
 * progress title in front and is not rethrown, so callers never see the exception.
 */
using System;
using System.IO;
using System.Windows;
using ExMixedFolders;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Backs up a folder (with its subfolders) into &lt;folder name&gt;.sqlite in a directory and restores a folder from
    /// there, with the service's FolderBackup and FolderRecover
    /// </summary>
    public static class BackupFolder
    {
        public static void Backup(ExchangeService service, string folderid, string path, string progresstitle)
        {
            Run(progresstitle, () =>
            {
                Folder folder = Folder.Bind(service, new FolderId(folderid));
                // The backup is stored under the tenant held by App, together with the folder's
                // display name and the chosen directory.
                new FolderBackup(folder).Backup(((App)Application.Current).Mandant, folder.DisplayName, path, null, null, true);
            });
        }

        public static void Restore(ExchangeService service, string folderid, string path, string progresstitle)
        {
            Run(progresstitle, () =>
            {
                Folder folder = Folder.Bind(service, new FolderId(folderid));
                // the backup of this folder, else the one backup in the chosen directory
                string dbfile = Dir(path) + folder.DisplayName + ".sqlite";
                string[] backups = Directory.GetFiles(path, "*.sqlite");
                // If that file is missing and the directory holds exactly one .sqlite file, that
                // file is used; with two or more, the name must match.
                if (!File.Exists(dbfile) && backups.Length == 1)
                    dbfile = backups[0];
                // Throwing here ends in Run's catch, which shows the missing path in the error
                // dialog.
                if (!File.Exists(dbfile))
                    throw new FileNotFoundException(dbfile);
                new FolderRecover(folder).Recover(folder.DisplayName, dbfile);
            });
        }

        private static string Dir(string path)
        {
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + "\\";
        }

        private static void Run(string title, Action work)
        {
            ProgressManager pm = new ProgressManager();
            pm.SetIntermediateMode(true);
            pm.BeginWaiting();
            pm.SetTitle(title);
            try
            {
                work();
            }
            catch (Exception ex)
            {
                // The progress window is closed before the modal error dialog opens, so it does
                // not stay on screen behind it.
                pm.EndWaiting();
                new ErrorMessage(title + ": " + ex.Message).ShowDialog();
                return;
            }
            pm.EndWaiting();
        }
    }
}
