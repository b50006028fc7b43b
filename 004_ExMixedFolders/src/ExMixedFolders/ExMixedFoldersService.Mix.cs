using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    // What the MIX job (MixJob.ItemChange/.MoveItem/.ChangeProcess.cs) and the *Bind family of ExMixedFoldersService.Binds.cs call on the service
    // and nothing defines: the item links table, the binds of contacts and appointments, the retry they share.
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>The links between the items of the mixed folders (table items_links).</summary>
        internal readonly ItemsLinks items_links = new ItemsLinks();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Contact ContactItemBind(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            // A null or empty info becomes "Bind " plus the host of the service Url. A null Url
            // gives just "Bind ".
            if (info == null || info == "")
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            // The retried bind runs on a pool thread and the caller blocks on Result until it
            // ends. A failure therefore arrives wrapped in an AggregateException, not as the
            // bind's own exception.
            return System.Threading.Tasks.Task.Run(async () => (Contact)await ExecuteWithRetryAsync<Item>(() => System.Threading.Tasks.Task.Run(() => (Item)Contact.Bind(s, id, pset)), info)).Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Appointment AppointmntItemBind(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            // Same info default as ContactItemBind: "Bind " plus the Url host.
            if (info == null || info == "")
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            // Same blocking shape as ContactItemBind. Failures surface as an AggregateException
            // from Result.
            return System.Threading.Tasks.Task.Run(async () => (Appointment)await ExecuteWithRetryAsync<Item>(() => System.Threading.Tasks.Task.Run(() => (Item)Appointment.Bind(s, id, pset)), info)).Result;
        }

        /// <summary>Runs a bind with the L3 retry policy of the EWS calls, logging its retries.</summary>
        internal static async System.Threading.Tasks.Task<T> ExecuteWithRetryAsync<T>(Func<System.Threading.Tasks.Task<T>> action, string info)
        {
            // Each call builds its own policy from info, so the retry log lines carry the text of
            // this bind.
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL3(info);
            policy.Retrying += RetryFactory.policy_Retrying;
            try
            {
                // The policy calls action again on every attempt, and each call starts a new bind
                // task. A retry therefore binds afresh and never reuses a failed task.
                return await policy.ExecuteAsync(action);
            }
            finally
            {
                // Runs whether the bind succeeds, exhausts its retries or throws, so the handler
                // never stays on the policy after the run.
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
        }

        // The sub-jobs of subfolders (ExMixedFoldersService.SubfolderJobs.cs creates and persists them): what the jobs raise.
        /// <summary>
        /// Joins a job to the service: its subfolders become sub-jobs; its persisted sub-jobs are loaded, and a subfolder
        /// deleted or renamed on one side is deleted or renamed on the other (CheckFolderDeleting, CheckCreateFolders,
        /// ExMixedFoldersService.FolderChecks.cs).
        /// </summary>
        internal void AttachMixJob(MixJob job)
        {
            // Detaching first makes a repeated AttachMixJob leave each handler attached once.
            // Removing a handler that is not attached does nothing.
            job.OnMeetingRequestHandling -= OnMeetingRequestRemoval;
            job.OnSyncSubfolder -= subFolderCreated;
            job.OnBeforeSubfolderCreate -= SubFolderBeforeSubFolderCreate;
            job.OnDeleteSubfolder -= subFolderDeleted;
            job.OnFolderUpdate -= subFolderUpdated;
            job.OnMeetingRequestHandling += OnMeetingRequestRemoval;
            job.OnSyncSubfolder += subFolderCreated;
            job.OnBeforeSubfolderCreate += SubFolderBeforeSubFolderCreate;
            job.OnDeleteSubfolder += subFolderDeleted;
            job.OnFolderUpdate += subFolderUpdated;
            // A job that does not sync subfolders gets its handlers but loads no sub-jobs and runs
            // no folder checks.
            if (!job.SyncSubfolders)
                return;
            C.SQLExecutor store = new C.SQLExecutor(ServiceName);
            foreach (string id in store.GetList(job.SMixJobID))
            {
                lock (subfolderJobsLock)
                {
                    // A sub-job already held is skipped, so attaching the parent again adds no
                    // duplicate.
                    if (subfolderJobs.Any(x => x.SMixJobID == id))
                        continue;
                }
                byte[] data = store.get_config(id, 1);
                // An id with no stored config is skipped silently.
                if (data == null)
                    continue;
                MixJob subfolderjob;
                using (MemoryStream stream = new MemoryStream(data))
                {
                    // All deserializing through jobSerializer goes through jobFileLock; the loader
                    // in p.hh takes the same lock.
                    lock (jobFileLock)
                    {
                        subfolderjob = (MixJob)jobSerializer.Deserialize(stream);
                    }
                }
                // A loaded sub-job starts paused exactly when its parent is.
                subfolderjob.Paused = job.Paused;
                // Without both parent accounts the sub-job stays uninitialised. The filter below
                // then leaves it out of the folder checks.
                if (job.ServiceAccount1 != null && job.ServiceAccount2 != null)
                    subfolderjob.Init(job.ServiceAccount1, job.ServiceAccount2, false);
                lock (subfolderJobsLock)
                {
                    subfolderJobs.Add(subfolderjob);
                }
                // The recursion wires the sub-job's own handlers and, if it syncs subfolders,
                // loads its sub-jobs too.
                AttachMixJob(subfolderjob);
                LogMixJobAction("Subfolder job loaded", subfolderjob);
            }
            // The checks run on a copy taken under the lock, outside it, because a deletion check
            // can remove jobs from subfolderJobs.
            List<MixJob> subjobs;
            lock (subfolderJobsLock)
            {
                subjobs = subfolderJobs.Where(x => x.MainJobID == job.SMixJobID && x.ServiceAccount1 != null && x.ServiceAccount2 != null).ToList();
            }
            foreach (MixJob subfolderjob in subjobs)
            {
                // A sub-job whose folder turns out deleted is not checked for folders to create.
                if (!CheckFolderDeleting(subfolderjob))
                    CheckCreateFolders(subfolderjob);
            }
        }

        /// <summary>After a run of a MIX job: its status (with its sub-jobs' in SlideChanges_<id>.svg) goes to the window.</summary>
        internal void ReportMixJob(MixJob job)
        {
            sendLogInformationToConfigurator(job, LoadedJobs());
        }

        /// <summary>The jobs and sub-jobs the service holds now.</summary>
        private List<MixJob> LoadedJobs()
        {
            // Each list is copied under its own lock, main jobs first, and the caller gets a new
            // list it can read without locking.
            List<MixJob> jobs;
            lock (mixJobsLock)
            {
                jobs = new List<MixJob>(mixJobs);
            }
            lock (subfolderJobsLock)
            {
                jobs.AddRange(subfolderJobs);
            }
            return jobs;
        }

        /// <summary>A subfolder without a copy on the other side: created (1), unless it had a sub-job (its copy was deleted: 2).</summary>
        private void invokeSubFolderBeforeSubFolderCreate(object b, SubfolderEventArgs c)
        {
            MixJob job = (MixJob)b;
            // The key is the parent's SMixJobID, then resource string 13018, then the subfolder's
            // file name part.
            string id = job.SMixJobID + GetResourceString(13018) + c.subfolderfilenamepart;
            // 1 when no config is stored under that key, 2 when one is.
            c.retval = new C.SQLExecutor(ServiceName).get_config(id, 1) == null ? 1 : 2;
        }

        /// <summary>One folder of a (sub)job is gone: its sub-jobs (and the job itself when it is a sub-job) are removed.</summary>
        private void subFolderDeleted(object b, SubfolderEventArgs c)
        {
            MixJob job = (MixJob)b;
            List<MixJob> gone;
            lock (subfolderJobsLock)
            {
                // Matches the job itself, its direct sub-jobs, and any job on either deleted
                // folder id.
                gone = subfolderJobs.Where(x => x == job || x.MainJobID == job.SMixJobID || x.FolderUniqueId1 == c.idFolder1 || x.FolderUniqueId2 == c.idFolder2).ToList();
            }
            // Only sub-jobs are removed. A main job whose folder is gone stays in place,
            // error-disabled and logged.
            foreach (MixJob subfolderjob in gone.Where(x => x.IsSubfolder))
            {
                LogMixJobAction("Subfolder job removed", subfolderjob);
                RemoveMixJob(subfolderjob);
            }
            if (!job.IsSubfolder)
            {
                job.IsErrordisabled = true;
                Logger.Log(job.SMixJobID, "Folder of the job deleted: " + c.foldername, Logger.loglevel.error);
            }
        }

        /// <summary>A subfolder was renamed: its sub-job takes the new name.</summary>
        private void subFolderUpdated(object b, SubfolderEventArgs c)
        {
            List<MixJob> renamed;
            lock (subfolderJobsLock)
            {
                // A job matches on either folder id, and every match is renamed.
                renamed = subfolderJobs.Where(x => x.FolderUniqueId1 == c.idFolder1 || x.FolderUniqueId2 == c.idFolder2).ToList();
            }
            foreach (MixJob subfolderjob in renamed)
            {
                // Both sides take the same new name.
                subfolderjob.LastFolderName1 = subfolderjob.LastFolderName2 = c.foldername;
                // The rename is persisted with SaveConfig(false).
                subfolderjob.SaveConfig(false);
                LogMixJobAction("Subfolder job renamed", subfolderjob);
            }
        }

        private static void LogMixJobAction(string action, MixJob job)
        {
            Logger.Log(job.SMixJobID, string.Format("{0}: {1} / {2}", action, job.FolderPath1, job.FolderPath2), Logger.loglevel.info);
        }

        /// <summary>The messages of an exception and of its inner exceptions, for the log.</summary>
        internal static string GetExceptionMessageChain(Exception ex)
        {
            // Each inner exception of an AggregateException is followed, recursively. For other
            // exceptions only the InnerException chain is followed. Example: an aggregate "A"
            // holding "B", whose inner exception is "C", gives "A -> B -> C".
            string chain = ex.Message;
            if (ex is AggregateException)
            {
                foreach (Exception inner in ((AggregateException)ex).InnerExceptions)
                    chain += " -> " + GetExceptionMessageChain(inner);
            }
            else if (ex.InnerException != null)
                chain += " -> " + GetExceptionMessageChain(ex.InnerException);
            return chain;
        }

        internal static object GetServiceInfo(ExchangeService s) => s.Url;

        /// <summary>
        /// The object must be a Uri or null; any other type throws InvalidCastException.
        /// </summary>
        internal static object FormatServiceInfo(object url) => "Bind " + (url == null ? "" : ((Uri)url).Host);
    }
}
