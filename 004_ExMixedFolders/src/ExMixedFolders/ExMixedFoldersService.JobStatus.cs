/*
 * Decides which mix jobs to start when a folder hierarchy reports a change, and builds status
 * reports for jobs that sync subfolders. MarkFolderHierarchieChange holds mixJobsLock while it
 * picks subfolder jobs, reverse-direction jobs, or the nearest parent job, walking up through
 * SubfoldersXjobs ids, and hands them to StartAllAllowedJobs. sendLogInformationToConfigurator
 * seeds totals from a job's own counts, then ParallelSendLogInformationToConfigurator walks the
 * job tree, summing counts and changes. That walk stores inclusive counts on each subjob and
 * appends one HTML row per subjob, written to a SlideChanges_<id>.svg file under the log path.
 * HasConsistentItemCounts and the insync test compare left and right counts by the same direction
 * rules.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace ExMixedFolders
{
    using Properties;
    using ExMixedFolders.Logging;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// class ExMixedFoldersService
    /// </summary>
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>
        /// Starts the jobs for a change reported on job, returning after the first branch that
        /// applies; the upward search overwrites job.SMixJobID, so the caller's object is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkFolderHierarchieChange(MixJob job, bool is_left_to_right)
        {
            lock (mixJobsLock) // only process one change per time
            {
                List<MixJob> subjobs = null;
                // Deferred query: it is re-run against mixJobs each time it is enumerated below,
                // always while mixJobsLock is held, so each lookup sees the current list.
                var jobs_with_subfolders = mixJobs.Where(j => j.SyncSubfolders && j.JobType == MixJob.SyncType.MIX);

                if (!job.IsSubfolder) // we update only our subfolders
                { // this job could be a folder sync or subfolder sync job because both get notifications, but we need to process only the subfolder syncs
                    // Selects SUBMIX jobs j for which IsSubfolderOf(job, j) holds; an empty list
                    // is still passed on.
                    subjobs = mixJobs.Where(j => j.JobType == MixJob.SyncType.SUBMIX).Where(j => IsSubfolderOf(job, j)).ToList();
                    StartAllAllowedJobs(subjobs);
                    return;
                }


                bool contains = true;

                if (!is_left_to_right)
                {
                    // Arguments are swapped relative to the other lookups: this selects
                    // subfolder-syncing MIX jobs j for which IsSubfolderOf(j, job) holds, flags
                    // them for reverse processing before starting them, then starts job itself.
                    subjobs = jobs_with_subfolders.Where(j => IsSubfolderOf(j, job)).ToList();
                    subjobs.ForEach(a => a.IsReverseProcessing = true);
                    StartAllAllowedJobs(subjobs);
                    StartAllAllowedJobs(job);
                    return; // the left->right job already has been marked for processing. We are processing the very same job with changed direction
                    // otherwise we would process the left->right and the right->left job with the same job item 
                    // and we could run into problematic race conditions
                }

                // Every earlier assignment to subjobs is followed by return, so subjobs is still
                // null here and this block always runs.
                if (subjobs == null) // if this is a direct subfolder
                {
                    subjobs = jobs_with_subfolders.Where(j => IsSubfolderOf(job, j)).ToList();
                    if (subjobs.Count > 0) // if our direct parentfolder
                    { // then only the direct parent folder has to trigger the start for all its subfolders
                        StartAllAllowedJobs(subjobs);
                        return;
                    }
                    // contains starts true, so the first pass repeats the query above; later
                    // passes run after job.SMixJobID is replaced by the id from
                    // SubFolderSyncJobID, and the loop ends on a match or when the derived id is
                    // missing from SubfoldersXjobs.
                    while (contains)
                    { // search if there is a  job which is a parrentfolder for the current folder
                        subjobs = jobs_with_subfolders.Where(j => IsSubfolderOf(job, j)).ToList();

                        if (subjobs.Count > 0) // if our direct parentfolder
                        { // then only the direct parent folder has to trigger the start for all its subfolders
                            StartAllAllowedJobs(subjobs);
                            return;
                        }
                        else
                        { //search for xum job
                            string jobid = SubFolderSyncJobID(job.SMixJobID);
                            contains = SubfoldersXjobs.ContainsKey(jobid);
                            if (contains)
                                job.SMixJobID = jobid;
                        }
                    }
                    // Reached only when no id in the chain matched; job then carries the last id
                    // found in SubfoldersXjobs, or its own id if none was.
                    StartAllAllowedJobs(job); // if there is no other job for the parent folder start all for the current folder hierarchie
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartAllAllowedJobs(IGrouping<string, MixJob> b)
        {
            // Exceptions from the parallel bodies are collected instead of thrown, so every job in
            // the group is attempted.
            var exceptions = new ConcurrentQueue<Exception>();
            // Items go through object and back with as; the static type MixJob makes each call use
            // the single-job overload.
            Parallel.ForEach(b.Cast<object>(), new ParallelOptions() { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, job => // process the jobs simoultaneously
                {
                    try
                    {
                        this.StartAllAllowedJobs(job as MixJob);
                    }
                    catch (Exception ex)
                    {
                        exceptions.Enqueue(ex);
                    }
                });

            // The else pairs with this if: IncreaseAllowed becomes true only when no job threw;
            // otherwise each message is logged under the tag IncreaseAllowed and the flag is left
            // as it was.
            if (exceptions.Count > 0)
                foreach (var ex in exceptions)
                    Logger.Log(("IncreaseAllowed"), ex.Message, Logger.loglevel.error);
            else
                IncreaseAllowed = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task StartAllJobsAsyncAll()
        {
           // LongRunning hints the scheduler to use a dedicated thread rather than the thread
           // pool; awaiting lets an exception from StartAllJobs reach whoever awaits this method.
           await Task.Factory.StartNew(()=> StartAllJobs(), TaskCreationOptions.LongRunning); // run in a new thread
        }


        /// <summary>
        /// SubfolderOfJob  returns the subjob from a list that is accessable through the mainjob
        /// </summary>
        /// <param name="mainjob"></param>
        /// <param name="subjobs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MixJob> SubfolderOfJob(MixJob mainjob, List<MixJob> subjobs)
        {
            return subjobs.Where(j => IsSubfolderOf(mainjob, j)).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Is1SubjobOf(MixJob job, List<MixJob> subjobs)
        {
            // TrueForAll returns true on an empty list, so a job with no matching subjobs yields
            // true; Is2SubjobOf differs only by using PathsContainEachOther2.
            return SubfolderOfJob(job, subjobs).TrueForAll(j => j.PathsContainEachOther(job));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Is2SubjobOf(MixJob job, List<MixJob> subjobs)
        {
            return SubfolderOfJob(job, subjobs).TrueForAll(j => j.PathsContainEachOther2(job));
        }

        /// <summary>
        /// HasConsistentItemCounts tests if the item counts of both sides fit to the sync direction of the job
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasConsistentItemCounts(MixJob job)
        {
            // A public-folder side whose count is zero or negative returns true before any
            // direction rule is checked.
            if ((job.Is1PublicFolder && job.ItemCount1 <= 0) || (job.Is2PublicFolder && job.ItemCount2 <= 0))
                return true;

            // With SyncSubfolders set, directions 0 to 3 always pass; otherwise 2 and 3 need equal
            // counts, 0 needs side 2 to hold at least as many as side 1, and 1 the reverse. E.g.
            // Direction 0 with counts 10 and 8 fails.
            if (job.Direction == 2 || job.Direction == 3)
                return job.SyncSubfolders || job.ItemCount1 == job.ItemCount2;
            if (job.Direction == 0)
                return job.SyncSubfolders || job.ItemCount2 >= job.ItemCount1;
            if (job.Direction == 1)
                return job.SyncSubfolders || job.ItemCount1 >= job.ItemCount2;

            // Any Direction value other than 0 to 3 is treated as inconsistent.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendLogInformationToConfigurator(MixJob job, List<MixJob> jobs)
        {
            try
            {
                // Only MIX jobs are reported; other job types produce no output.
                if (job.JobType == MixJob.SyncType.MIX)
                {
                    // Locals start from the job's own counts; for a top-level job with subfolder
                    // sync they become totals over the whole tree once the aggregator adds into
                    // them by ref.
                    int itemcount1 = job.ItemCount1;
                    int itemcount2 = job.ItemCount2;
                    int changes1 = job.Changes1;
                    int changes2 = job.Changes2;

                    List<string> logs = new List<string>();

                    if (job.SyncSubfolders && !job.IsSubfolder) // here the logs from the subfolder jobs are integrated into the folder sync job
                    {
                        logs.Add(string.Format("MixJob: {0}", job.SMixJobID));
                        logs.Add("&nbsp;");
                        logs.Add(string.Format("<br/><b>{0}</b> | <b>{1}</b> | <b>{2}</b> | <b>{3}</b> {4} {5}</br>",
                            new object[] { Resources.Job, Resources.changes_hour, Resources.leftCount, Resources.rightCount, job.SMixJobID, Resources.LastSync }));
                        ParallelSendLogInformationToConfigurator(jobs, job, ref itemcount1, ref itemcount2, ref changes1, ref changes2, ref logs);

                        logs.Add("<br/><br/>");
                        logs.Add("");

                        // The HTML lines are written to SlideChanges_<id>.svg in the service's log
                        // folder, replacing any earlier file; the aggregator links rows to such
                        // files when a subjob has one.
                        File.WriteAllLines(string.Format("{0}\\SlideChanges_{1}.svg", Logger.GetLogFilePath(ServiceName), job.SMixJobID), logs.ToArray());
                    }
                    else if (!job.IsSubfolder)
                    {
                        // Without subfolder sync the inclusive counts are just the job's own
                        // counts.
                        job.ItemCountIncludingSubfolders1 = itemcount1;
                        job.ItemCountIncludingSubfolders2 = itemcount2;
                    }

                    // The message reports changes on both sides, only left or only right; with no
                    // changes a subfolder job sends nothing, and a top-level job sends unless it
                    // syncs subfolders and both totals are zero.
                    if (changes1 > 0 && changes2 > 0)
                        sendLogInformationToConfigurator(ServiceExMixedFolders.ServiceName, job.SMixJobID,
                            string.Format("Items: {0} / {1}, changes: {2} / {3}", new object[] { itemcount1, itemcount2, changes1, changes2 }), false, job);
                    else if (changes1 > 0)
                        sendLogInformationToConfigurator(ServiceExMixedFolders.ServiceName, job.SMixJobID,
                            string.Format("Items: {0} / {1}, changes left: {2}", itemcount1, itemcount2, changes1), false, job);
                    else if (changes2 > 0)
                        sendLogInformationToConfigurator(ServiceExMixedFolders.ServiceName, job.SMixJobID,
                           string.Format("Items: {0} / {1}, changes right: {2}", itemcount1, itemcount2, changes2), false, job);
                    else
                    {
                        if (!job.IsSubfolder)
                        {
                            if ((!job.SyncSubfolders || itemcount1 > 0 || itemcount2 > 0) || !job.SyncSubfolders)
                            {
                                // A public folder with a zero count shows the
                                // StatsNotJetImplemented text instead of 0.
                                sendLogInformationToConfigurator(ServiceExMixedFolders.ServiceName, job.SMixJobID,
                                    string.Format("Items: {0} / {1}, no changes",
                                        (job.Is1PublicFolder && itemcount1 == 0) ? Resources.StatsNotJetImplemented : itemcount1.ToString(),
                                        (job.Is2PublicFolder && itemcount2 == 0) ? Resources.StatsNotJetImplemented : itemcount2.ToString()), false, job);
                            }
                        }
                    }
                }
            }
            catch (System.IO.IOException ex1)
            {
                // IO errors, such as failing to write the report file, are logged at info; any
                // other exception at error.
                Logger.Log(job.SMixJobID, String.Format(Resources.API_Error1, job.FolderPath1, job.FolderPath2, ex1.Message), Logger.loglevel.info);
            }
            catch (Exception ex)
            {
                Logger.Log(job.SMixJobID, String.Format(Resources.API_Error1, job.FolderPath1, job.FolderPath2, ex.Message), Logger.loglevel.error);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParallelSendLogInformationToConfigurator(List<MixJob> jobs, MixJob job, 
            ref int itemcount1, ref int itemcount2, 
            ref int changes1, ref int changes2, 
            ref List<string> logs)
        {
            // Runs sequentially and depth-first, visiting subjobs in FolderPath1 order, so each
            // subfolder's row is followed by the rows of its own subfolders.
            foreach (MixJob subjob in jobs.Where(j => IsSubfolderOf(job, j)).OrderBy(j => j.FolderPath1).ToList())
            {
                // The totals are shared by ref across the recursion; their difference from these
                // snapshots after the recursive call is the subjob's counts plus all its
                // descendants'. E.g. totals 100/90, subjob 10/12 with one child 5/5: totals end at
                // 115/107 and the subjob gets 15/17.
                int before1 = itemcount1;
                int before2 = itemcount2;
                itemcount1 = itemcount1 + subjob.ItemCount1;
                itemcount2 = itemcount2 + subjob.ItemCount2;
                changes1 = changes1 + subjob.Changes1;
                changes2 = changes2 + subjob.Changes2;
                ParallelSendLogInformationToConfigurator(jobs, subjob, ref itemcount1, ref itemcount2, ref changes1, ref changes2, ref logs);
                // This overwrites the running totals that the recursive call stored on the subjob
                // at its end, so these steps must stay in this order.
                subjob.ItemCountIncludingSubfolders1 = itemcount1 - before1;
                subjob.ItemCountIncludingSubfolders2 = itemcount2 - before2;

                // In sync means no changes on either side, the InSync flag, and counts fitting the
                // direction by the HasConsistentItemCounts rules without the subfolder exemption.
                bool insync = subjob.Changes1 == 0 && subjob.Changes2 == 0 && subjob.InSync;
                if (subjob.Direction == 2 || subjob.Direction == 3)
                    insync = insync && subjob.ItemCount1 == subjob.ItemCount2;
                else if (subjob.Direction == 0)
                    insync = insync && !(subjob.ItemCount1 > subjob.ItemCount2);
                else if (subjob.Direction == 1)
                    insync = insync && !(subjob.ItemCount2 > subjob.ItemCount1);

                // This test uses the running totals, not the subjob's own counts; when it holds on
                // a public side the count comparison is dropped.
                if ((subjob.Is1PublicFolder && itemcount1 == 0) || (subjob.Is2PublicFolder && itemcount2 == 0))
                    insync = subjob.Changes1 == 0 && subjob.Changes2 == 0 && subjob.InSync;

                string folder = subjob.FolderPath1;
                string logfile = string.Format("{0}\\SlideChanges_{1}.svg", Logger.GetLogFilePath(ServiceName), subjob.SMixJobID);
                // When the subjob has its own report file, its folder cell becomes a link by bare
                // file name, relative to the report being built.
                if (File.Exists(logfile))
                {
                    logfile = string.Format("SlideChanges_{0}.svg", subjob.SMixJobID);
                    folder = "<a href=\"" + logfile + "\">" + folder + "</a>";
                }

                // An error state forces notinsync.
                if (insync)
                    insync = !subjob.InErrorState;

                string state = insync ? "insync" : "notinsync";
                // Pending server changes take precedence over insync and notinsync, then an
                // unloaded subjob list shows loading.
                if (subjob.Serverchanges1 + subjob.Serverchanges2 > 0)
                    state = "serverchanges";
                else if (!subjob.SubjobsAreLoaded())
                    state = "loading";

                // Row columns: the subjob's own two counts, folder, state, changes per hour, last
                // sync time, and the retry count when in error.
                logs.Add(string.Format("<br/>{0} | {1} | {2} | {3} | {4} | {5} {6}", new object[] { subjob.ItemCount1, subjob.ItemCount2, folder, state, subjob.ChangesPerHour, subjob.LastSyncTime,
                    subjob.InErrorState ? string.Concat("retry ", subjob.ErrorRetry) : "" }));
            }
            // For the top-level call these are the final tree totals; in recursive calls the
            // caller replaces them with its computed difference.
            job.ItemCountIncludingSubfolders1 = itemcount1;
            job.ItemCountIncludingSubfolders2 = itemcount2;
        }

    }
}
