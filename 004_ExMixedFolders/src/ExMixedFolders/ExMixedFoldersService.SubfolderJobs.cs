/*
 * Creates, reloads and removes child MixJobs that mirror subfolders of a running MixJob. A
 * parent's subfolder event reaches subFolderChildFolderExists, which builds the child ID from the
 * parent ID and the subfolder name part. It then skips a child that is already loaded, restores a
 * stored configuration, or clones the parent into a new child. A new or restored child is
 * initialized with the parent's service accounts, added to the shared subfolderJobs list and
 * hooked to the service's event handlers. Removal deletes stored records, drops the job and its
 * children from the list and unhooks the handlers; the list is accessed under subfolderJobsLock.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Security;
using System.Runtime;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Wordprocessing;
using ExMixedFolders.Logging;
using Humanizer;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using Newtonsoft.Json;
using File = System.IO.File;
using System.Net.NetworkInformation;
using System.DirectoryServices;
using System.Security.Principal;
namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private void invokeSubFolderCreated(object b, SubfolderEventArgs c)
        {
            // The sender is cast directly, so an event raised by anything other than a MixJob
            // throws here.
            var MixJova = (MixJob)b;
            subFolderChildFolderExists(c.subfolderfilenamepart, c.foldername, c.idFolder1, c.idFolder2, MixJova);
        }

        private void SubFolderBeforeSubFolderCreate(object b, SubfolderEventArgs c)
        {
            invokeSubFolderBeforeSubFolderCreate(b, c);
        }

        /// <summary>
        /// Subscribed to each job's OnSyncSubfolder and passes straight through to
        /// invokeSubFolderCreated.
        /// </summary>
        private void subFolderCreated(object b, SubfolderEventArgs c)
        {
            invokeSubFolderCreated(b, c);
        }

        /// <summary>
        /// Steps run in order: stored record, then child jobs, then list entry and handlers. An
        /// exception at any step is logged and skips every later step, so the job can stay listed
        /// and hooked.
        /// </summary>
        private void RemoveMixJob(MixJob b)
        {
            try
            {
                new C.SQLExecutor(ServiceName).DeleteMixJob(b.SMixJobID);

                removeOldSubfoldersFromCallingList(b.SMixJobID);

                lock (subfolderJobsLock)
                {
                    subfolderJobs.Remove(b);
                }

                b.OnMeetingRequestHandling -= OnMeetingRequestRemoval;
                b.OnSyncSubfolder -= subFolderCreated;
                b.OnBeforeSubfolderCreate -= SubFolderBeforeSubFolderCreate;
                b.OnDeleteSubfolder -= subFolderDeleted;
                b.OnFolderUpdate -= subFolderUpdated;

                b = null;
            }
            catch (Exception ex1)
            {
                Logger.WriteLine("", GetResourceString(12962) + ex1, Logger.loglevel.error);
            }
        }

        /// <summary>
        /// Removes every listed job whose MainJobID is the given ID. The matches are copied under
        /// the lock, so the store deletions run without holding it; each list removal takes the
        /// lock again.
        /// </summary>
        private void removeOldSubfoldersFromCallingList(string id)
        {
            List<MixJob> subfolderJobs = new List<MixJob>();
            lock (this.subfolderJobsLock)
            {
                subfolderJobs = this.subfolderJobs.Where(x => x.MainJobID == id).ToList();
            }

            foreach (var sus in subfolderJobs)
            {
                new C.SQLExecutor(ServiceName).DeleteMixJob(sus.SMixJobID);
                lock (this.subfolderJobsLock)
                {
                    this.subfolderJobs.Remove(sus);
                }
                sus.OnMeetingRequestHandling -= OnMeetingRequestRemoval;
                sus.OnSyncSubfolder -= subFolderCreated;
                sus.OnBeforeSubfolderCreate -= SubFolderBeforeSubFolderCreate;
                sus.OnDeleteSubfolder -= subFolderDeleted;
            }
        }

        /// <summary>
        /// Handles a subfolder found under mixjob in three cases: already loaded with the same
        /// folder pair (nothing to do), stored config present (restore), or neither (create from a
        /// clone of the parent).
        /// </summary>
        private void subFolderChildFolderExists(string subfolderfilenamepart, string foldername,
            string idFolder1, string idFolder2, MixJob mixjob)
        {
            // The child ID is the parent ID, a separator from resources and the name part; parent
            // "A" with part "B" gives "A" + separator + "B".
            string newSubfolderMixJobId = mixjob.SMixJobID + GetResourceString(13018) + subfolderfilenamepart;

            try
            {
                MixJob subfolderjob = null;
                bool SubFolderChildFolderExistsIgnore = false;

                C.SQLExecutor store = new C.SQLExecutor(ServiceName);
                // A null result counts as "no stored config" and leads to the create branch.
                byte[] data = (byte[])store.get_config(newSubfolderMixJobId, 1);

                List<MixJob> MixJobIsInList = null;
                lock (subfolderJobsLock)
                {
                    MixJobIsInList = subfolderJobs.Where(x => x.SMixJobID == newSubfolderMixJobId).ToList();
                }

                // Only exactly one listed job with this ID and both matching folder IDs counts as
                // already running; the flag then skips the init and registration below.
                if (MixJobIsInList.Count() == 1 &&
                    MixJobIsInList.First().FolderUniqueId1 == idFolder1 &&
                    MixJobIsInList.First().FolderUniqueId2 == idFolder2)
                {
                    SubFolderChildFolderExistsIgnore = true;
                }
                else if (data != null)
                {
                    subfolderjob = mixjob.cloneAsNewJob(newSubfolderMixJobId);

                    try
                    {
                        using (MemoryStream stream = new MemoryStream(data))
                        {
                            lock (jobFileLock)
                            {
                                // jobSerializer is shared, so jobFileLock keeps deserializations
                                // from using it at the same time.
                                subfolderjob = (MixJob)jobSerializer.Deserialize(stream);
                            }

                            // The stored job points at other folders, so it takes the new IDs,
                            // drops its old sync state and marks both sides' hierarchy as changed
                            // before it is saved.
                            if ((subfolderjob.FolderUniqueId1 != idFolder1) ||
                                (subfolderjob.FolderUniqueId2 != idFolder2))
                            {
                                subfolderjob.FolderUniqueId1 = idFolder1;
                                subfolderjob.FolderUniqueId2 = idFolder2;
                                subfolderjob.ClearSyncData();
                                MarkFolderHierarchieChange(subfolderjob, true);
                                MarkFolderHierarchieChange(subfolderjob, false);

                                Logger.WriteLine(subfolderjob.SMixJobID, GetResourceString(13024), Logger.loglevel.error);
                            }
                            else
                            {
                                // When the parent is not GroupMixCompatible, a differing
                                // FolderInfoId is copied from the child onto the parent itself,
                                // not the other way round.
                                if (mixjob.GroupMixCompatible == false)
                                {
                                    if (mixjob.FolderInfoId != subfolderjob.FolderInfoId)
                                    {
                                        Logger.WriteLine(subfolderjob.SMixJobID,
                                            GetResourceString(13082), Logger.loglevel.info);
                                        mixjob.FolderInfoId = subfolderjob.FolderInfoId;
                                    }
                                }
                            }

                            subfolderjob.SaveConfig(false);

                            Logger.WriteLine(subfolderjob.SMixJobID, GetResourceString(13120),
                                Logger.loglevel.info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unreadable stored config is deleted and the method is called again.
                        // The retry reads the store once more, so it takes the create branch when
                        // the delete has removed the record.
                        Logger.WriteLine("", GetResourceString(13162) + ex, Logger.loglevel.error);
                        store.DeleteMixJob(newSubfolderMixJobId);
                        subFolderChildFolderExists(subfolderfilenamepart, foldername, idFolder1, idFolder2, mixjob);
                        return;
                    }
                }
                else
                {
                    // Both orientations are checked because cross-mixed folders can each raise a
                    // create event for the same pair. Folder 1 to 2 and 2 to 1 would otherwise
                    // give two child jobs.
                    IEnumerable<MixJob> copiedMixJobs = loadCopiedMixJobs(idFolder1, idFolder2, mixjob)
                        .Union(loadCopiedMixJobs(idFolder2, idFolder1, mixjob));
                    if (copiedMixJobs.Count() > 0)
                    {
                        Logger.WriteLine(mixjob.SMixJobID, GetResourceString(12810) + copiedMixJobs.First().SMixJobID,
                            Logger.loglevel.info);
                        return;
                    }

                    // The data file path comes from a resource format string and the service's DB
                    // data path. Errors while deleting it are swallowed, so a locked or missing
                    // file does not stop creation.
                    string oldDataFile = string.Format(GetResourceString(7818),
                        GetDBDataPath(ServiceName), newSubfolderMixJobId);
                    try
                    {
                        File.Delete(oldDataFile);
                    }
                    catch
                    {
                    }

                    subfolderjob = mixjob.cloneAsNewJob(newSubfolderMixJobId);
                    subfolderjob.FolderUniqueId1 = idFolder1;
                    subfolderjob.FolderUniqueId2 = idFolder2;
                    // Children of a child inherit the root's ID, so every descendant shares one
                    // MainJobID and RemoveMixJob on the root finds them all.
                    subfolderjob.MainJobID = string.IsNullOrEmpty(mixjob.MainJobID) ? mixjob.SMixJobID : mixjob.MainJobID;
                    subfolderjob.IsSubfolder = true;
                    subfolderjob.LastFolderName1 = subfolderjob.LastFolderName2 = foldername;

                    // Joins the folder name without doubling the separator: a path already ending
                    // in it gets the name appended directly, any other path gets separator plus
                    // name.
                    if (subfolderjob.FolderPath1.EndsWith(GetResourceString(13214)))
                        subfolderjob.FolderPath1 = subfolderjob.FolderPath1 + foldername;
                    else
                        subfolderjob.FolderPath1 = subfolderjob.FolderPath1 + GetResourceString(13214) + foldername;

                    if (subfolderjob.FolderPath2.EndsWith(GetResourceString(13214)))
                        subfolderjob.FolderPath2 = subfolderjob.FolderPath2 + foldername;
                    else
                        subfolderjob.FolderPath2 = subfolderjob.FolderPath2 + GetResourceString(13214) + foldername;

                    // Item counts start at zero for the new child rather than copying the parent's
                    // totals.
                    subfolderjob.ItemCount2 = subfolderjob.ItemCount1 = 0;
                    subfolderjob.SaveConfig(false);

                    Logger.WriteLine(subfolderjob.SMixJobID, GetResourceString(13220), Logger.loglevel.info);
                }

                if ((SubFolderChildFolderExistsIgnore == false) &&
                    (subfolderjob != null))
                {
                    // Null accounts are dropped. With only one account left, First and Last are
                    // the same object and both sides initialize with it; with none, the child is
                    // saved but not started.
                    var emxchangeServiceAccounts = new[] { mixjob.ServiceAccount1, mixjob.ServiceAccount2 }.Where(x => x != null);
                    if (emxchangeServiceAccounts.Count() > 0)
                    {
                        lock (subfolderJobsLock)
                        {
                            // Checked again under the lock so that two events racing for the same
                            // child cannot both add it.
                            var parentmixjobs = subfolderJobs.Where(x => x.SMixJobID == subfolderjob.SMixJobID);
                            if (parentmixjobs.Count() <= 0)
                            {
                                // The account whose MailAddress matches the child's Mailbox1 is
                                // passed first, keeping account order aligned with mailbox sides.
                                if (emxchangeServiceAccounts.First().MailAddress == subfolderjob.Mailbox1)
                                {
                                    subfolderjob.Init(emxchangeServiceAccounts.First(), emxchangeServiceAccounts.Last(), false);
                                }
                                else
                                {
                                    subfolderjob.Init(emxchangeServiceAccounts.Last(), emxchangeServiceAccounts.First(), false);
                                }

                                subfolderJobs.Add(subfolderjob);
                                LogMixJobAction(GetResourceString(1124), subfolderjob);
                                subfolderjob.OnMeetingRequestHandling += OnMeetingRequestRemoval;
                                subfolderjob.OnSyncSubfolder += subFolderCreated;
                                subfolderjob.OnBeforeSubfolderCreate += SubFolderBeforeSubFolderCreate;
                                subfolderjob.OnDeleteSubfolder += subFolderDeleted;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(newSubfolderMixJobId, GetResourceString(13272) + e, Logger.loglevel.error);
            }
        }

        /// <summary>
        /// With WithHost1 true, jobs match on FolderUniqueId1; otherwise they match on
        /// FolderInfoId. Union also removes duplicates across the two lists. The query is lazy and
        /// runs only when the caller enumerates it, so the lists are read at that point.
        /// </summary>
        private IEnumerable<MixJob> GetMixJobsByFolder(string folderId, bool WithHost1)
        {
            if (WithHost1)
            {
                return subfolderJobs.Union(LRdXi9NCV7).Where(execute => execute.FolderUniqueId1 == folderId);
            }

            return subfolderJobs.Union(LRdXi9NCV7).Where(execute => execute.FolderInfoId == folderId);
        }

        private IEnumerable<MixJob> loadCopiedMixJobs(string folder1, string folder2, MixJob mixJob)
        {
            // this is the worst case, when we get foldercreated events in the two cross-mix-folders (public9 -> public10 and reverse (public10->public9).
            // we have to remove the double entry in the early phase while loading.
            string mainjobname = mixJob.MainJobID;
            // A job with no MainJobID is itself the root, so its own ID is the main job name
            // children carry.
            if (string.IsNullOrEmpty(mainjobname))
            {
                mainjobname = mixJob.SMixJobID;
            }

            IEnumerable<MixJob> copiedMixJobs;
            lock (subfolderJobsLock)
            {
                // ToList materializes the matches while the lock is held, so the returned sequence
                // no longer reads the shared list.
                copiedMixJobs = subfolderJobs.Where(x =>
                                      x.FolderUniqueId1 == folder1 &&
                                      x.FolderUniqueId2 == folder2 &&
                                      x.MainJobID == mainjobname).ToList();
            }
            return copiedMixJobs;
        }
    }
}
