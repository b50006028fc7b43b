/*
 * Starts the Windows service and resolves Exchange folder paths to folders or folder ids through
 * EWS. Main registers process-wide handlers for unhandled and unobserved task exceptions, creates
 * the service instance, names it and runs it. GetFolderIdFromPath turns the root names into the
 * numeric value of a well known folder. For any other path it picks the starting root with
 * GetWellKnownFolderFromPath and walks the path with GetFolderFromPath. That walk binds the root,
 * strips the root prefix from the path, then searches each segment among the children of the
 * folder found before it, creating missing folders when asked.
 */
using ExMixedFolders.Helper;
using System;
using System.ServiceProcess;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;
using System.Security.Principal;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Mail;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        static void Main(string[] Args)
        {
            // LicenseManager.Validate throws when no valid license is granted; this sits outside
            // the try, so such a failure ends Main without the log entry below.
            System.ComponentModel.LicenseManager.Validate(typeof(ExMixedFoldersService));
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionTrapper);
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            try
            {
                ServiceExMixedFolders = new ExMixedFoldersService();

                // The first command line argument, when given, overrides the default service name.
                if (Args.Length > 0)
                {
                    ServiceExMixedFolders.ServiceName = Args[0];
                }
                else
                {
                    ServiceExMixedFolders.ServiceName = "ExMixedFolders";
                }

                ServiceBase.Run(ServiceExMixedFolders);
            }
            catch (Exception exe)
            {
                // Only the message is logged; Main then returns and the service does not run.
                Logger.Log("ServiceStart", exe.Message, Logger.loglevel.error);
            }
        }

        static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Logger.Log("TaskExp", e.Exception.Message);
        }

        /// <summary>
        /// Returns the id of the folder for the given path: the number of the well known
        /// folder for a root, otherwise the unique id of the found or created folder.
        /// </summary>
        private static string GetFolderIdFromPath(string path, dynamic connection, string mailbox, bool createIfNotThere, string folderClass)
        {
            string folderId = null;

            // Both the short name and the enum name are accepted. The id returned for a root is
            // the enum's integer value as text, not an EWS unique id, so callers get two kinds of
            // id from this method.
            if (path == "Public" || path == WellKnownFolderName.PublicFoldersRoot.ToString())
            {
                folderId = ((int)WellKnownFolderName.PublicFoldersRoot).ToString();
            }
            else if (path == "Mailbox" || path == WellKnownFolderName.MsgFolderRoot.ToString())
            {
                folderId = ((int)WellKnownFolderName.MsgFolderRoot).ToString();
            }
            else if (path == "Archive" || path == WellKnownFolderName.ArchiveInbox.ToString())
            {
                folderId = ((int)WellKnownFolderName.ArchiveInbox).ToString();
            }
            else if (connection != null && connection.Service != null)
            {
                Logger.Log("FolderId", "Resolving folder: " + path);
                Folder folder = GetFolderFromPath((ExchangeService)connection.Service, path, mailbox, GetWellKnownFolderFromPath(path), createIfNotThere, folderClass);
                // Null when GetFolderFromPath could not resolve every segment.
                folderId = folder != null ? folder.Id.UniqueId : null;
            }
            else
            {
                Logger.Log("FolderId", "No Exchange connection available.");
            }

            return folderId;
        }

        /// <summary>
        /// Summary description for FolderHandling.
        /// Point of insert to move the mail to the right folder! 
        /// </summary>
        public static Folder GetFolderFromPath(ExchangeService service, string path, string Mailbox, WellKnownFolderName startfolder, bool createIfNotThere = false, string FolderClassForCreatedFolder = "IPF.Note")
        {
            Folder returnedFolder = null;
            // Counts resolved segments; it must equal the segment count at the end, or the result
            // is null.
            int i = 0;
            #region ewsfind
            Folder startPointFolder = null;

            // An empty mailbox binds the root of the service's own mailbox; otherwise the same
            // well known folder is bound in the named mailbox.
            if (string.IsNullOrEmpty(Mailbox))
            {
                startPointFolder = Folder.Bind(service, startfolder);
            }
            else
            {
                FolderId rootfolderid = new FolderId(startfolder, new Microsoft.Exchange.WebServices.Data.Mailbox(Mailbox));
                startPointFolder = Folder.Bind(service, rootfolderid);
            }

            #endregion

            if (path == WellKnownFolderName.MsgFolderRoot.ToString())
            {
                return startPointFolder;
            }
            if (path == WellKnownFolderName.PublicFoldersRoot.ToString())
            {
                return startPointFolder;
            }

            // Replace removes every occurrence, not only a leading one. Example:
            // "Mailbox\Inbox\Reports" under MsgFolderRoot becomes "Inbox\Reports".
            if (startfolder == WellKnownFolderName.MsgFolderRoot)
            {
                path = path.Replace("Mailbox\\", "");
            }

            if (startfolder == WellKnownFolderName.PublicFoldersRoot)
            {
                path = path.Replace("\\Public", "");
                path = path.Replace("PublicFolders\\", "");
            }
            else if (startfolder == WellKnownFolderName.ArchiveInbox)
            {
                path = path.Replace("Archive\\", "");
            }

            #region createpath
            returnedFolder = startPointFolder;
            // Each lookup lists at most 1000 child folders of the current level, with no paging.
            FolderView fview = new FolderView(1000);
            // Backslash and slash both separate segments, and empty entries are dropped, so
            // "\Inbox//Reports" gives ["Inbox", "Reports"].
            string[] directories = path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            for (int folderi = 0; folderi < directories.Length; folderi++)
            {
                string queryfoldername = directories[folderi];

                // A first segment equal to the root's display name counts as resolved without a
                // lookup.
                if (folderi == 0 && startPointFolder.DisplayName == queryfoldername)
                {
                    i++;
                    continue;
                }

                // Each segment gets a fresh retry policy around FindFolders, hooked to the shared
                // Retrying handler.
                var retryPolicy = ExMixedFolders.Helper.RetryFactory.MakeEWSRetryPolicyL1("GetFolderFromPath");
                retryPolicy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;

                FindFoldersResults findResults = retryPolicy.ExecuteAction<FindFoldersResults>(() =>
                    {
                        return service.FindFolders(returnedFolder.Id, fview);
                    });

                var query = from folders in findResults.Folders
                            where folders.DisplayName == queryfoldername
                            select folders;
                // The name match is exact and case-sensitive, and it needs exactly one hit. With
                // no hit or with duplicate names, the segment is created when allowed; otherwise
                // it stays unresolved.
                if (query.Count() == 1)
                {
                    returnedFolder = query.First();
                    i++;
                }
                else if (createIfNotThere)
                {
                    Folder tempfolder = new Folder(returnedFolder.Service);
                    Logger.Log("ExMixedFolders", string.Format("Creating folder {0} for path {1}", queryfoldername, path));
                    tempfolder.FolderClass = FolderClassForCreatedFolder;
                    tempfolder.DisplayName = queryfoldername;
                    // Save creates the folder under the current parent. The new folder then
                    // becomes the parent, so the rest of the chain is created beneath it.
                    tempfolder.Save(returnedFolder.Id);
                    returnedFolder = tempfolder;
                    i++;
                }
            }

            // Example: in "A\B\C" with B missing and no creation, C is searched under A. Even if C
            // is found there, i is 2, not 3, so null is returned.
            if (i != directories.Length)
            {
                returnedFolder = null;
            }
            #endregion

            return returnedFolder;
        }

        public static WellKnownFolderName GetWellKnownFolderFromPath(string folderpath)
        {
            // Paths with no recognised prefix, including "Mailbox\...", default to the mailbox
            // root. The prefix checks are case-sensitive.
            WellKnownFolderName wkfn = WellKnownFolderName.MsgFolderRoot;

            if (folderpath.StartsWith("\\Public"))
            {
                wkfn = WellKnownFolderName.PublicFoldersRoot;
            }
            else if (folderpath.StartsWith("Public\\"))
            {
                wkfn = WellKnownFolderName.PublicFoldersRoot;
            }
            else if (folderpath.StartsWith("Archive\\"))
            {
                wkfn = WellKnownFolderName.ArchiveInbox;
            }

            return wkfn;
        }
    }
}
