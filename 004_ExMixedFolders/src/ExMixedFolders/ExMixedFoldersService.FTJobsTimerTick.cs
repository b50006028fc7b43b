/*
 * Runs one pass of the timer-driven sync loop: snapshots the shared job and sub-job lists under
 * their locks, refreshes and filters the snapshot, updates per-job state flags and starts two
 * background change-check tasks. Unless FT_SourceSideOnly returns true, it then handles
 * source-only sub-jobs and splits the remaining jobs into two sets. Jobs that overlap another job
 * are handled one by one, pairing jobs that share a guid for item counting. All other jobs run in
 * parallel. Tick-count timestamps gate a once-a-minute item count and an hourly folder status
 * reset, and the pass ends by recording its run time.
 */
using ExMixedFolders.Classes;
using ExMixedFolders.LicensingHelper.Helpers;
using ExMixedFolders.Logging;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Application = System.Windows.Forms.Application;
using System.Data.SqlClient;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>
        /// Handles each timer tick. The MixJob objects in the snapshots are the same instances as
        /// in FT_Jobs and FT_SubJobs, so any field set here is visible to the live lists. Only the
        /// list membership is private to this pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private
void EventHandler(object b, ElapsedEventArgs c)
        {
            // Counter and entry timestamp are updated before the try block, so they move on every
            // tick even if the pass later throws.
            loopcount++;
            lastMainEntry = Getnewtimestamp();

            try
            {
                List<MixJob> tempjobs;
                List<MixJob> tempsubjobs;

                // The list is copied under key2 so the lock is held only briefly, and later
                // filtering and reassignment of tempjobs never touch FT_Jobs itself.
                lock (key2)
                {
                    tempjobs = new List<MixJob>(FT_Jobs);
                }

                // First refresh runs against an empty sub-job list with true. It comes before the
                // enabled filter, so disabled jobs are passed in too. A second call with the
                // sub-job snapshot and false follows further down.
                ReplaceJobsfromxml(new List<MixJob>(), tempjobs, ServiceName, true);

                tempjobs = tempjobs.Where(x => x.enabled).ToList();

                lock (key3)
                {
                    tempsubjobs = new List<MixJob>(FT_SubJobs);
                }

                foreach (MixJob mainjob in tempjobs.Where(x => x.valid_mainjob))
                {
                    // Clears bit 16 of mixedstate, e.g. 18 becomes 2. A job whose state was
                    // exactly 16 becomes 0 and so qualifies for the mixed-state check below.
                    mainjob.mixedstate &= ~16;

                    // Sub-jobs belong to a main job when their subjob field equals the main job's
                    // url_source. The main job joins the reset only when it copies or includes its
                    // own folder.
                    List<MixJob> subjobs = tempsubjobs.Where(y => y.subjob == mainjob.url_source).ToList();

                    if (mainjob.copymainfolder || mainjob.includemainfolder)
                        subjobs.Add(mainjob);

                    subjobs.ForEach(job => job.HC_performed = false);
                }


                // For jobs in state 0 or 1, if the job or any of its sub-jobs has never recorded a
                // full sync or full target sync (still DateTime.MinValue), bit 2 is set. For
                // example, state 1 with one unsynced sub-job becomes 3.
                foreach (MixJob mainjob in tempjobs.Where(x => x.mixedstate == 0 || x.mixedstate == 1))
                {
                    var subjobs = tempsubjobs.Where(y => y.subjob == mainjob.url_source).ToList();

                    subjobs.Add(mainjob);

                    if (!subjobs.TrueForAll(x => x.fulltargetsyncedDT > DateTime.MinValue) || !subjobs.TrueForAll(x => x.fullsyncedDT > DateTime.MinValue))
                    {
                        mainjob.mixedstate |= 2;
                    }
                }



                // A new check task starts only when none exists or the previous one has finished,
                // so at most one of each runs across overlapping ticks.
                if (DC_s == null || DC_s.IsCompleted) DC_s = Task.Run(() => Task_CheckChanges());

                if (C_s == null || C_s.IsCompleted) C_s = Task.Run(() => Task_CheckChangesC2());

                // Ends any "copy now" override on the live list by restoring the saved timeout and
                // marking the saved value as unused with -1. The snapshots hold the same objects,
                // so the copytimeout == 1 test further down sees the restored values.
                lock (key2)
                {
                    FT_Jobs.Where(x => x.copyitemsnow == true).ToList().ForEach(item =>
                    {
                        item.copytimeout = item.copyitemsnow_original_timeout;
                        item.copyitemsnow = false;
                        item.copyitemsnow_original_timeout = -1;
                    });
                }

                lock (key3)
                {
                    FT_SubJobs.Where(x => x.copyitemsnow == true).ToList().ForEach(item =>
                    {
                        item.copytimeout = item.copyitemsnow_original_timeout;
                        item.copyitemsnow = false;
                        item.copyitemsnow_original_timeout = -1;
                    });
                }


                // Deferred query: it runs again at each Count() and at the OrderBy, each time with
                // a fresh timestamp. lastresynccheckDT is read as ticks. Example: resynctimeinmin
                // 30 with the last check 45 minutes ago makes the job due.
                IEnumerable<MixJob> resyncjobs = tempjobs.Where(q => q.resynctimeinmin > 0 && Getnewtimestamp().Subtract(new DateTime(q.lastresynccheckDT)).TotalMinutes >= q.resynctimeinmin);



                ReplaceJobsfromxml(tempsubjobs, tempjobs, ServiceName, false);



                // When any job is a full-hierarchy job and resyncs are due, this pass works only
                // on the due jobs, ordered by NextResyncFoldertoProcess. If no resync is due, both
                // lists stay as they were.
                if (tempjobs.Where(x => x.subjob != null && x.subjob.Contains("fullhierarchie")).Count() > 0)
                {

                    if (resyncjobs.Count() > 0)
                    {

                        Logger(null, "Resync...start " + resyncjobs.Count(), ExMixedFolders.Logging.Logger.loglevel.debug);


                        tempjobs = resyncjobs.OrderBy(x => x.NextResyncFoldertoProcess).ToList();
                        // Full-hierarchy sub-jobs are dropped. The remaining ones are kept only if
                        // their subjob_targetfolder equals a due job's url_source, then sorted by
                        // url_source.
                        tempsubjobs.RemoveAll(x => x.subjob != null && x.subjob.Contains("fullhierarchie"));
                        List<MixJob> tempsubjobs_addsub2 = new List<MixJob>();

                        foreach (MixJob j in tempjobs)
                        {
                            tempsubjobs_addsub2.AddRange(tempsubjobs.Where(x => x.subjob_targetfolder != null && x.subjob_targetfolder.Equals(j.url_source)));
                        }

                        tempsubjobs = tempsubjobs_addsub2.OrderBy(x => x.url_source).ToList();
                    }


                }




                bool ad = false;

                int starttick = Environment.TickCount;

                // Everything up to the run-time record is skipped when this returns true.
                ad = FT_SourceSideOnly();

                Logger("", "FT_SourceSideOnly sync mode is disabled", ExMixedFolders.Logging.Logger.loglevel.debug3);
                if (ad == false)
                {
                    // Sub-jobs with copytimeout 1 get both hierarchy-change marks and a
                    // source-only sync, and are then removed from the list so the cleanup steps
                    // below do not handle them again.
                    foreach (var s in tempsubjobs.Where(x => x.copytimeout == 1))
                    {
                        Logger(s.url_source, "Syncmode: only source items", ExMixedFolders.Logging.Logger.loglevel.info);
                        MarkFolderHierarchieChange(s, true);
                        MarkFolderHierarchieChange(s, false);
                        SyncSourceOnly(s);
                    }



                    tempsubjobs = tempsubjobs.Where(x => x.copytimeout != 1).ToList();

                    var tempsubjobs_addsub = new List<MixJob>();

                    // Collects sub-jobs that are neither dual-sync nor use-subjob, keeping only
                    // the first one per url_source. For example, two such entries with the same
                    // url_source contribute one.
                    foreach (MixJob subj in tempsubjobs)
                    {
                        if (!subj.dualsync && !subj.usesubjob)
                        {
                            if (tempsubjobs_addsub.Where(x => x.url_source == subj.url_source).Count() < 1)
                                tempsubjobs_addsub.Add(subj);
                        }
                    }

                    foreach (var grp in tempsubjobs_addsub.GroupBy(x => x.subjob).Select(x => x))

                    {
                        Logger(grp.Key, "Syncmode: only source items - OUTSTANDING items: " + grp.Count(), ExMixedFolders.Logging.Logger.loglevel.debug3);
                        CleanupArrayONLYSOURCE(grp);
                    }

                    // Second cleanup covers the rest: dual-sync and use-subjob sub-jobs plus
                    // url_source duplicates skipped above. Except also yields each remaining
                    // element only once.
                    foreach (var grp in tempsubjobs.Except(tempsubjobs_addsub).GroupBy(x => x.subjob).Select(x => x))

                    {
                        Logger(grp.Key, "Syncmode: only source items - OUTSTANDING items: " + grp.Count(), ExMixedFolders.Logging.Logger.loglevel.debug3);
                        CleanupArrayONLYSOURCE(grp);
                    }

                    List<MixJob> jobsToProcess;

                    // Copy of the main jobs, so that removals during grouping below do not alter
                    // tempjobs.
                    lock (key2)
                    {
                        jobsToProcess = new List<MixJob>(tempjobs);
                    }




                    // Runs at most once per 60000 ms. Subtracting int tick counts gives the right
                    // interval even after TickCount wraps. Example: last 10,000, now 75,000 gives
                    // 65,000, so counting runs.
                    if (Environment.TickCount - lastItemCountTick >= 60000)
                    {
                        lastItemCountTick = Environment.TickCount;

                        ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();

                        // Counts items per job in parallel. .Result blocks each worker until its
                        // count finishes. Failures go into a queue instead of stopping the loop,
                        // and are logged once it completes.
                        Parallel.ForEach(jobsToProcess.Cast<object>(), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, jb =>
                        {

                            try
                            {


                                // With persistent job data, counts are read from the item cache
                                // file. Otherwise null is passed as the cache. The source count
                                // needs a filename and the item-count setting set to "true".
                                if (ServiceExMixedFolders.persistentjobdata)
                                {
                                    MixJob j2 = (MixJob)jb;

                                    if (j2.filename != null && Config.ReadSetting(Config.SettingItemCountFolder, "false") == "true")
                                        j2.itemCount = CountItems_persy(ServiceExMixedFolders.FT_ItemCache, j2.filename).Result;

                                    if (j2.itemCountTargetFolder)
                                    {
                                        j2.itemCountTargetFolderValue = CountItems_persy(ServiceExMixedFolders.FT_ItemCache, j2.guid).Result;

                                    }

                                }
                                else
                                {

                                    MixJob j2 = (MixJob)jb;

                                    if (j2.filename != null && Config.ReadSetting(Config.SettingItemCountFolder, "false") == "true")
                                        j2.itemCount = CountItems_persy(null, j2.filename).Result;

                                    if (j2.itemCountTargetFolder)
                                    {
                                        j2.itemCountTargetFolderValue = CountItems_persy(null, j2.guid).Result;

                                    }


                                }


                            }
                            catch (Exception ex)
                            {
                                exceptions.Enqueue(ex);
                            }

                        });


                        if (exceptions.Count > 0)

                        {

                            foreach (var ex in exceptions)
                            {
                                Logger(null, ex.ToString(), ExMixedFolders.Logging.Logger.loglevel.error);
                            }


                        }


                        // After counting, target-folder jobs reset their counts and jobs still at
                        // -1 are refreshed before counters are updated. That last parallel pass
                        // has no own handler, so a failure there surfaces as an AggregateException
                        // and is caught by the outer catch.
                        foreach (var jb2 in jobsToProcess)

                        {
                            if (jb2.itemCountTargetFolder)
                                jb2.ResetItemCount();
                        }


                        foreach (var jb2 in jobsToProcess.Where(x => x.itemCount == -1))
                        {
                            Logger(null, "Item count missing: " + jb2.url_source, ExMixedFolders.Logging.Logger.loglevel.debug);
                            jb2.RefreshItemCount();
                        }

                        Parallel.ForEach(jobsToProcess.Cast<object>(), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, UpdateJobCounters);

                    }


                    // Drops jobs with a nonzero errorlevel. Decrementing i after RemoveAt makes
                    // the loop revisit the index where the next job now sits.
                    for (var i = 0; i < jobsToProcess.Count; i++)
                    {
                        if (jobsToProcess[i].errorlevel != 0)
                        {
                            jobsToProcess.RemoveAt(i);
                            i--;

                        }

                    }



                    // Moves every job that overlaps another remaining job into tempjobs_sort.
                    // Overlap means shared source or target, source equal to the other job's
                    // target, or, for dual-sync and use-subjob jobs, matching subjob target
                    // fields. Example: A and B share url_target and C is separate. A moves, then B
                    // has no partner left, so B and C stay and run in parallel later.
                    List<MixJob> tempjobs_sort = new List<MixJob>();

                    for (var ifolder = 0; ifolder < jobsToProcess.Count && ifolder >= 0; ifolder++)

                    {
                        for (var itarget = 0; itarget < jobsToProcess.Count; itarget++)
                        {
                            if (ifolder == itarget) continue;
                            bool tchanged = false;
                            if (jobsToProcess[ifolder].dualsync)
                            {
                                if (jobsToProcess[itarget].subjob_targetfolder == jobsToProcess[ifolder].subjob_targetfolder || jobsToProcess[itarget].subjob_targetfolder == jobsToProcess[ifolder].subjob_TargetURL || jobsToProcess[itarget].subjob_TargetURL == jobsToProcess[ifolder].subjob_targetfolder)
                                    tchanged = true;
                            }

                            if (jobsToProcess[ifolder].usesubjob)
                            {

                                if (jobsToProcess[itarget].subjob_TargetURL == jobsToProcess[ifolder].subjob_TargetURL || jobsToProcess[itarget].subjob_targetfolder == jobsToProcess[ifolder].subjob_TargetURL || jobsToProcess[itarget].subjob_TargetURL == jobsToProcess[ifolder].subjob_targetfolder)
                                    tchanged = true;
                            }


                            if (tchanged || jobsToProcess[itarget].url_source == jobsToProcess[ifolder].url_source || jobsToProcess[itarget].url_target == jobsToProcess[ifolder].url_target ||
                              jobsToProcess[itarget].url_source == jobsToProcess[ifolder].url_target || jobsToProcess[itarget].url_target == jobsToProcess[ifolder].url_source)

                            {

                                // If the other job's source or target is two characters or
                                // shorter, a match also needs equal full source and target URLs or
                                // equal source and target folder ids.
                                if (jobsToProcess[itarget].url_source.Length <= 2 || jobsToProcess[itarget].url_target.Length <= 2)
                                {
                                    if (jobsToProcess[itarget].url_source_full == jobsToProcess[ifolder].url_source_full && jobsToProcess[itarget].url_target_full == jobsToProcess[ifolder].url_target_full ||
                                      jobsToProcess[itarget].folderid_source == jobsToProcess[ifolder].folderid_source && jobsToProcess[itarget].folderid_target == jobsToProcess[ifolder].folderid_target)
                                    {
                                        tempjobs_sort.Add(jobsToProcess[ifolder]);
                                        jobsToProcess.Remove(jobsToProcess[ifolder]);
                                        // After the removal the next job shifts into ifolder, so
                                        // stepping back and breaking makes the outer loop test
                                        // that job.
                                        ifolder--;
                                        break;
                                    }
                                }
                                else
                                {
                                    tempjobs_sort.Add(jobsToProcess[ifolder]);
                                    jobsToProcess.Remove(jobsToProcess[ifolder]);
                                    ifolder--;
                                    break;
                                }


                            }
                        }
                    }


                    // A single leftover job is moved too, so the parallel run below only starts
                    // when two or more jobs remain.
                    if (jobsToProcess.Count() == 1) { tempjobs_sort.Add(jobsToProcess[0]); jobsToProcess.Remove(jobsToProcess[0]); }



                    // Finds pairs of jobs in tempjobs_sort that share a guid and reads both jobs'
                    // item counters in parallel, from the persistent cache or from SQL. The pair
                    // is then removed from the list.
                    for (var ifolder = 0; ifolder < tempjobs_sort.Count && ifolder >= 0; ifolder++)

                    {
                        var folder = tempjobs_sort[ifolder].guid;

                        for (var itarget = 0; itarget < tempjobs_sort.Count; itarget++)
                        {
                            if (ifolder == itarget) continue;

                            if (folder == tempjobs_sort[itarget].guid)
                            {
                                List<MixJob> jobsToProcessParallel = new List<MixJob>();
                                jobsToProcessParallel.Add(tempjobs_sort[itarget]);
                                jobsToProcessParallel.Add(tempjobs_sort[ifolder]);


                                var exceptions2 = new ConcurrentQueue<Exception>();
                                Parallel.ForEach(jobsToProcessParallel.Cast<object>(), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, jb =>
                                {

                                    try
                                    {

                                        using (ExPSTStore s = new ExPSTStore())
                                        {

                                            if (ServiceExMixedFolders.persistentjobdata)
                                                s.GetItemCounterPersy((MixJob)jb, ServiceExMixedFolders.file_IncrementalSyncFolderCache, "itemscounter_pst");
                                            else
                                                s.GetItemCounterSQL((MixJob)jb, "itemscounter");


                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        exceptions2.Enqueue(ex);
                                    }

                                });


                                if (exceptions2.Count > 0)

                                {

                                    foreach (var ex in exceptions2)
                                    {

                                        Logger(null, ex.ToString(), ExMixedFolders.Logging.Logger.loglevel.error);

                                    }


                                }
                                // A match is only found with itarget after ifolder, because
                                // earlier entries were already compared against the whole list.
                                // Removing itarget first therefore leaves ifolder pointing at the
                                // right job.
                                tempjobs_sort.Remove(tempjobs_sort[itarget]);
                                tempjobs_sort.Remove(tempjobs_sort[ifolder]);
                                ifolder--;
                                ifolder--;
                                break;
                            }


                        }
                    }



                    // Selects jobs whose currenttimeEns exceeds itemuntil by more than
                    // 10,000,000,000. For example, 3e10 against 1e10 gives a difference of 2e10,
                    // so the job is selected.
                    var jobs_really_to_work = tempjobs_sort.Where(x => x.currenttimeEns - x.itemuntil > (long)1e10).ToList();


                    // First pass checks the source side and starts the job when changes are
                    // counted. Iterating a separate list makes removing from tempjobs_sort safe
                    // here.
                    foreach (MixJob job in jobs_really_to_work)
                    {
                        if (service_is_running)
                        {
                            Logger(job.url_source, "Checking job", ExMixedFolders.Logging.Logger.loglevel.debug);

                            if (job.GetChangeCount(false) != 0)
                                StartJob("mix", job);

                            tempjobs_sort.Remove(job);
                        }
                    }


                    // Second pass checks the target side of the same jobs. A job flagged for
                    // resync skips that check and only has the flag cleared. Removing an already
                    // removed job has no effect.
                    foreach (MixJob job in jobs_really_to_work)
                    {
                        if (!service_is_running)
                            continue;

                        if (!job.resync)
                        {
                            Logger(job.url_source, "Checking job target", ExMixedFolders.Logging.Logger.loglevel.debug);

                            if (job.GetChangeCount(true) != 0)
                                StartJob("mix", job);
                        }
                        else
                        {
                            job.resync = false;
                            Logger(job.url_source, "Job reset", ExMixedFolders.Logging.Logger.loglevel.debug);
                        }

                        tempjobs_sort.Remove(job);
                    }


                    // Jobs left in tempjobs_sort, neither paired nor selected above, start only
                    // when they report pending changes.
                    foreach (MixJob job in tempjobs_sort)
                    {
                        if (service_is_running && job.pendingchanges != 0)
                            StartJob("mix", job);
                    }


                    var exceptions3 = new ConcurrentQueue<Exception>();
                    // Jobs that overlap no other job run side by side. Each failure is queued and
                    // logged after all have finished.
                    Parallel.ForEach(jobsToProcess.Cast<object>(), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, jb =>
                    {
                        try
                        {
                            RunJob((MixJob)jb);
                        }
                        catch (Exception ex)
                        {
                            exceptions3.Enqueue(ex);
                        }
                    });


                    if (exceptions3.Count > 0)
                    {
                        foreach (var ex in exceptions3)
                        {
                            Logger(null, ex.ToString(), ExMixedFolders.Logging.Logger.loglevel.error);
                        }
                    }


                    // Hourly (3,600,000 ms), folder status is reset in both the XML and the
                    // config. The item cache is deleted once it exceeds 1,073,741,824 bytes (1
                    // GiB). If the cache file is missing, reading its Length throws, and the outer
                    // catch logs it.
                    if (Environment.TickCount - lastFolderStatusResetTick >= 3600000)
                    {
                        lastFolderStatusResetTick = Environment.TickCount;

                        ReplaceResetFolderstatusinXml();
                        Config.ResetFolderStatus(ServiceName);

                        if (ServiceExMixedFolders.FT_ItemCache != null)
                        {
                            FileInfo f = new FileInfo(Environment.ExpandEnvironmentVariables(ServiceExMixedFolders.FT_ItemCache));
                            if (f.Length > 1073741824L)
                            {
                                Logger(null, string.Format("Removing item cache"), ExMixedFolders.Logging.Logger.loglevel.debug);
                                File.Delete(Environment.ExpandEnvironmentVariables(ServiceExMixedFolders.FT_ItemCache));

                            }
                        }

                    }


                }

                string t7 = "";

                // Run time in minutes with a leading underscore, e.g. 90,000 ms gives "_1.5". This
                // also runs when the source-side-only path skipped the sync steps.
                string mixer = "_" + ((Environment.TickCount - starttick) / 1000d / 60d);
                Config.WriteSetting(ServiceExMixedFolders.SettingsFile, "Mixlog", mixer, false, null);
                Logger(t7, "Mixlog " + mixer, ExMixedFolders.Logging.Logger.loglevel.debug);




            }
            catch (Exception e)
            {
                // Any failure in the pass is logged here, and the tick still ends normally.
                Logger((string)null, e.ToString(), ExMixedFolders.Logging.Logger.loglevel.error);


            }

            // Set after the try block, so it runs whether the pass succeeded or failed.
            lastCheck = 9999;
        }



    }



}
