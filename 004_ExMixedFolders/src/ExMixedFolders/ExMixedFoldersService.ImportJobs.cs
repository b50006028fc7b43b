/*
 * Converts pending "*.jobtoload" files in a data folder into job settings files. Each file is
 * deserialized into a MixJob, stripped of its folder and mix identifiers, and bound to the two
 * matching service accounts. Its folder ids are then resolved again from the stored paths. When
 * the needed ids resolve, the job is written to a matching ".job.settings.conf" file and the
 * source file is deleted; otherwise the source stays on disk and an error is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private static void ImportJobsToLoad(object datapath, List<ExchangeServiceAcc> serviceAccounts)
        {
            foreach (string file in Directory.GetFiles((string)datapath, "*.jobtoload"))
            {
                try
                {
                    // The running flag is checked for each file, so a stop request leaves the
                    // remaining files untouched on disk.
                    if (ExMixedFoldersService.service_is_running)
                    {
                        string jobId = Path.GetFileName(file);
                        // For example, "abc.jobtoload" becomes the job id "abc".
                        jobId = jobId.Replace(".jobtoload", "");
                        MixJob job = new MixJob();

                        using (TextReader textReader = new StreamReader(file))
                        {
                            lock (ExMixedFoldersService.jobFileLock)
                            {
                                job = (MixJob)ExMixedFoldersService.jobSerializer.Deserialize(textReader);
                            }
                            ExMixedFolders.Logging.Logger.Log("", "Job loaded", ExMixedFolders.Logging.Logger.loglevel.info);
                        }

                        // Stored ids are cleared so that they are rebuilt from the paths below
                        // rather than carried over from the file.
                        job.FolderUniqueId2 = (job.FolderUniqueId1 = null);
                        job.SMixJobID = jobId;
                        job.UniquemixID = null;
                        // An account matches if its service id and mailbox equal either side of
                        // the job.
                        IEnumerable<ExchangeServiceAcc> accounts = from i in serviceAccounts
                                                                   where i.Serviceid == job.Servicename1 && i.MailAddress == job.Mailbox1 || i.Serviceid == job.Servicename2 && i.MailAddress == job.Mailbox2
                                                                   select i;
                        if (accounts.Count<ExchangeServiceAcc>() > 0)
                        {
                            // With a single match, First and Last are the same account and both
                            // sides get it. When nothing matches, Init is skipped.
                            if (accounts.First<ExchangeServiceAcc>().Serviceid == job.Servicename1)
                            {
                                job.Init(accounts.First<ExchangeServiceAcc>(), accounts.Last<ExchangeServiceAcc>(), false);
                            }
                            else
                            {
                                job.Init(accounts.Last<ExchangeServiceAcc>(), accounts.First<ExchangeServiceAcc>(), false);
                            }
                        }
                        bool isMix = job.JobType == MixJob.SyncType.MIX;
                        if (isMix)
                        {
                            job.FolderUniqueId1 = ExMixedFoldersService.GetFolderIdFromPath(job.FolderPath1, job.ServiceAccount1, job.Mailbox1, true, job.DefaultItemType);
                        }
                        job.FolderUniqueId2 = ExMixedFoldersService.GetFolderIdFromPath(job.FolderPath2, job.ServiceAccount2, job.Mailbox2, true, job.DefaultItemType);
                        // A MIX job needs both folder ids; any other type needs only the second.
                        if ((!string.IsNullOrEmpty(job.FolderUniqueId1) || !isMix) &&
                            !string.IsNullOrEmpty(job.FolderUniqueId2))
                        {
                            using (TextWriter textWriter = TextWriter.Synchronized(new StreamWriter(file.Replace(".jobtoload", ".job.settings.conf"))))
                            {
                                job.IsDirty = false;
                                job.ClearSyncData();

                                ExMixedFoldersService.jobSerializer.Serialize(textWriter, job);
                            }
                            // Deleting only after a successful write leaves a failed file in place
                            // for the next call.
                            File.Delete(file);
                        }
                        else
                        {
                            ExMixedFolders.Logging.Logger.LogError("Err1168", "Service associated to mailbox not available.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is caught per file, so one bad file does not stop the loop.
                    ExMixedFolders.Logging.Logger.LogError("Err1168", string.Format("Bad file format in {0}. Data or file is corrupted :{1}", file, ex));
                }
            }
        }
    }
}
