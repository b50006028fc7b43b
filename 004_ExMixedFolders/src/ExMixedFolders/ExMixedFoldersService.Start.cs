using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ExMixedFolders.Logging;
using Microsoft.Win32;

namespace ExMixedFolders
{
    // The start and stop of the service, its data, loading the accounts and jobs, and the loop that hands the
    // jobs to the code of their kind (the pieces the decompiled files call and nothing defines).
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>
        /// Volatile because job threads poll it while OnStop clears it on another thread.
        /// </summary>
        public static volatile bool service_is_running;
        public static ExMixedFoldersService ServiceExMixedFolders;
        internal static readonly XmlSerializer jobSerializer = new XmlSerializer(typeof(MixJob));
        internal static readonly XmlSerializer serviceserializer = new XmlSerializer(typeof(ExchangeServiceAcc));
        /// <summary>
        /// Every Deserialize on jobSerializer takes this lock, both when job files are reloaded and
        /// when a subfolder job is restored.
        /// </summary>
        internal static readonly object jobFileLock = new object();
        /// <summary>
        /// Stays at 2 until StartProcessingCore reads the setting; StartJob treats any value below
        /// 1 as 1.
        /// </summary>
        internal static int MaxDegreeOfParallelism = 2;
        internal static bool IncreaseAllowed;
        internal static bool Busyexception;
        private static bool configuratorStarted;
        private static bool configuratorConnected;
        private static string lastLogMessage;

        internal readonly List<ExchangeServiceAcc> exchangeServices = new List<ExchangeServiceAcc>();
        internal readonly List<MixJob> mixJobs = new List<MixJob>();
        internal readonly object mixJobsLock = new object();
        internal readonly List<MixJob> subfolderJobs = new List<MixJob>();
        internal readonly object subfolderJobsLock = new object();
        private readonly List<MixJob> LRdXi9NCV7 = new List<MixJob>();   // the jobs running now
        private readonly List<MixJob> waitingJobs = new List<MixJob>();   // due jobs that found the parallel slots busy
        private readonly object runningJobsLock = new object();
        private DateTime lastParallelismChange = DateTime.Now;                      // last change of the parallelism
        private int initialMinWorkerThreads = -1;                                      // the thread pool's own minimum
        private int monitorTicks;
        private int timerBusy;
        private Timer timer;
        private Monitoring.SyncPerformanceCounters counters;
        private CancellationTokenSource ServiceCancellation = new CancellationTokenSource();

        public ExMixedFoldersService()
        {
            ServiceName = "ExMixedFolders";
            CanStop = true;
            CanShutdown = true;
            AutoLog = false;
        }

        protected override void OnStart(string[] args)
        {
            StartProcessing();
        }

        protected override void OnStop()
        {
            // The flag is cleared first so that RunJob returns at once and a finished job hands
            // its slot to no waiting job; only then is the token cancelled and the timer disposed.
            service_is_running = false;
            CancelToken(ServiceCancellation);
            if (timer != null)
                DisposeTimer(timer);
            // Waits for running jobs in 100 ms steps for at most 30000 ms (300 polls), then logs
            // the stop whether or not jobs are still running.
            int waited = 0;
            while (waited < 30000)
            {
                lock (runningJobsLock)
                {
                    if (LRdXi9NCV7.Count == 0)
                        break;
                }
                Thread.Sleep(100);
                waited += 100;
            }
            Logger.LogInfo(ServiceName, "Service stopped");
        }

        protected override void OnShutdown()
        {
            // A system shutdown stops the service the same way as a normal stop.
            OnStop();
        }

        /// <summary>What OnStart runs: settings of the process, the accounts and jobs, the loops.</summary>
        private void StartProcessingCore()
        {
            ServiceExMixedFolders = this;
            service_is_running = true;
            // A new source on each start, because OnStop cancelled the previous one and a
            // cancelled source can't be reset.
            ServiceCancellation = new CancellationTokenSource();
            Thread current = GetCurrentThread();
            if (string.IsNullOrEmpty(GetThreadName(current)))
                SetThreadName(current, ServiceName);
            Logger.LogInfo(ServiceName, "Service starting, version " + GetAssemblyVersion(GetAssemblyName(GetExecutingAssembly())));
            CleanLog(ServiceName);

            try
            {
                // A missing Culture value leaves the resource culture as it is; a failure to read
                // or apply it is logged at debug level only.
                RegistryKey key = CreateRegistrySubKey(Registry.LocalMachine, "SOFTWARE\\ExMixedFolders");
                object culture = key == null ? null : GetRegistryValue(key, "Culture");
                if (culture != null)
                    SetResourceCulture(new System.Globalization.CultureInfo((string)culture));
            }
            catch (Exception ex)
            {
                Logger.Log(ServiceName, "Culture not read: " + ex.Message, Logger.loglevel.debug);
            }

            // These process settings and the certificate callback are set before
            // LoadServiceAccounts connects the accounts.
            SetDefaultConnectionLimit(100);
            SetMaxServicePointIdleTime(10000);
            // The callback reads exchangeServices, which stays empty until LoadServiceAccounts
            // fills it.
            SetCertificateValidationCallback(new RemoteCertificateValidationCallback(ValidateServerCertificate));
            MaxDegreeOfParallelism = GetMaxDegreeOfParallelismAutoMin(GetSettings());

            // Accounts come before the jobs, because the jobs are imported against
            // exchangeServices and then connected to those accounts.
            string datapath = GetDataPath(ServiceName);
            LoadServiceAccounts(datapath);
            ImportJobsToLoad(datapath, exchangeServices);
            ReloadJobs();
            StartAllJobs();

            // The timer is created stopped and started afterwards, so the field is assigned before
            // the first tick. The first tick comes after 1 s, then every polling interval of at
            // least 1 s: a setting of 0 gives 1000 ms, and 60 gives 60000 ms.
            timer = new Timer(TimerTick, null, Timeout.Infinite, Timeout.Infinite);
            ChangeTimer(timer, 1000, Math.Max(1, GetMaxPollingInterval(Properties.Settings.Default)) * 1000);
            Task.Run(() => MonitorJobsAsync());
            Task.Run(() => ErrorMailTask());
            Task.Run(() => CreateCounters());
            Logger.LogInfo(ServiceName, string.Format("Service started: {0} connection(s), {1} job(s) from {2}", exchangeServices.Count, mixJobs.Count, datapath));
        }

        public static string GetDataPath(string mandant)
        {
            // The result always ends in a backslash and always exists. A mandant that is empty or
            // equals the service name uses the base folder; mandant "A" gives
            // ...\ExMixedFolders\A\.
            string Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\";
            if (!String.IsNullOrEmpty(mandant) && mandant != "ExMixedFolders")
                Path = Path + mandant + "\\";
            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
            return Path;
        }

        public static string GetDBDataPath(string mandant)
        {
            // A non-empty DBDataPath setting replaces the data folder. A backslash is added so
            // that file names can be appended, and the mandant subfolder follows the same rule as
            // in GetDataPath.
            string path = Properties.Settings.Default.DBDataPath;
            if (string.IsNullOrEmpty(path))
                return GetDataPath(mandant);
            if (!path.EndsWith("\\"))
                path += "\\";
            if (!String.IsNullOrEmpty(mandant) && mandant != "ExMixedFolders")
                path = path + mandant + "\\";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Reads the service connections (*.service.settings.conf) and connects them.</summary>
        private void LoadServiceAccounts(string datapath)
        {
            // Accounts are collected first and swapped in under the lock at the end, so readers
            // never see a half-filled list.
            List<ExchangeServiceAcc> accounts = new List<ExchangeServiceAcc>();
            foreach (string file in (string[])GetFiles(datapath, "*.service.settings.conf"))
            {
                try
                {
                    ExchangeServiceAcc account;
                    using (TextReader reader = new StreamReader(file))
                    {
                        account = (ExchangeServiceAcc)serviceserializer.Deserialize(reader);
                    }
                    // An empty id is taken from the file name: "x.service.settings.conf" gives
                    // "x".
                    if (string.IsNullOrEmpty(account.Serviceid))
                        account.Serviceid = Path.GetFileName(file).Replace(".service.settings.conf", "");
                    string password = ExchangeServiceAcc.DecryptMessage(account.Password, ExchangeServiceAcc.PasswordKey);
                    // An account that fails to connect is logged but still added; only a file that
                    // can't be read is skipped.
                    if (!account.Init(password, true))
                        Logger.LogError(account.Serviceid, "Connection " + account.Serviceid + " can't connect to " + account.Serviceurl);
                    accounts.Add(account);
                }
                catch (Exception ex)
                {
                    Logger.LogError("Err1168", string.Format("Bad file format in {0}. Data or file is corrupted :{1}", file, ex.Message));
                }
            }
            // The list itself is the lock, as in ValidateServerCertificate and
            // GetServiceAccountById.
            lock (exchangeServices)
            {
                ClearAccounts(exchangeServices);
                exchangeServices.AddRange(accounts);
            }
        }

        /// <summary>Reads the jobs (*.job.settings.conf): new and changed files are (re)loaded, removed ones dropped.</summary>
        internal void ReloadJobs()
        {
            string datapath = GetDataPath(ServiceName);
            List<MixJob> loaded = new List<MixJob>();
            List<MixJob> current;
            lock (mixJobsLock)
            {
                // A snapshot, so the files are read outside the lock.
                current = new List<MixJob>(mixJobs);
            }
            foreach (string file in (string[])GetFiles(datapath, "*.job.settings.conf"))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                MixJob known = current.FirstOrDefault(j => j.filename == file);
                // An unchanged file, by the same path and UTC write time, keeps the same MixJob
                // object, so the running and waiting lists still match it. A changed file yields a
                // new object.
                if (known != null && known.filetime == written)
                {
                    loaded.Add(known);
                    continue;
                }
                try
                {
                    MixJob job;
                    using (TextReader reader = new StreamReader(file))
                    {
                        lock (jobFileLock)
                        {
                            job = (MixJob)jobSerializer.Deserialize(reader);
                        }
                    }
                    // An empty id is taken from the file name: "x.job.settings.conf" gives "x".
                    if (string.IsNullOrEmpty(job.SMixJobID))
                        job.SMixJobID = Path.GetFileName(file).Replace(".job.settings.conf", "");
                    job.filename = file;
                    job.filetime = written;
                    loaded.Add(job);
                    Logger.LogInfo(job.SMixJobID, "Job loaded from " + Path.GetFileName(file));
                }
                catch (Exception ex)
                {
                    // A file that fails to load is not added to loaded, so its previously loaded
                    // job is dropped as well.
                    Logger.LogError("Err1168", string.Format("Bad file format in {0}. Data or file is corrupted :{1}", file, ex.Message));
                }
            }
            lock (mixJobsLock)
            {
                // jobs without a file (the sub-jobs the service made for subfolders) stay
                loaded.AddRange(mixJobs.Where(j => j.filename == null));
                mixJobs.Clear();
                mixJobs.AddRange(loaded);
            }
        }

        /// <summary>Connects every job that is not connected yet (RunMixJob initialises a job with its two accounts).</summary>
        internal void StartAllJobs()
        {
            List<MixJob> jobs;
            lock (mixJobsLock)
            {
                jobs = new List<MixJob>(mixJobs);
            }
            foreach (MixJob job in jobs)
            {
                // Stops connecting as soon as the service is stopping.
                if (!service_is_running)
                    return;
                if (job.ServiceAccount1 == null || job.ServiceAccount2 == null)
                    RunMixJob(job);
            }
        }

        /// <summary>The timer tick: every job that is due is handed to the code of its kind.</summary>
        private void TimerTick(object state)
        {
            // A tick that fires while the previous one still runs returns at once, so ticks never
            // overlap.
            if (Interlocked.Exchange(ref timerBusy, 1) == 1)
                return;
            try
            {
                CheckMixedFolders();   // first, every deleted job folder: it drops its sub-jobs before the lists below are read, and its job before a run aborts on it
                List<MixJob> jobs;
                List<MixJob> subjobs;
                lock (mixJobsLock)
                {
                    jobs = new List<MixJob>(mixJobs);
                }
                lock (subfolderJobsLock)
                {
                    subjobs = new List<MixJob>(subfolderJobs);
                }
                // Blocks the timer thread until the database check ends; ProcessJobs runs only
                // when it returns true.
                if (CheckDatabaseAsync(jobs).Result)
                    ProcessJobs(subjobs, jobs, ServiceName, false);
                // Main jobs are offered before sub-jobs, so they take the free parallel slots
                // first.
                foreach (MixJob job in jobs.Concat(subjobs))
                {
                    if (!service_is_running)
                        break;
                    StartAllAllowedJobs(job);
                }
                UpdateCounters(jobs.Concat(subjobs).ToList());
            }
            catch (Exception ex)
            {
                Logger.LogError(ServiceName, "Job loop: " + ex.Message);
            }
            finally
            {
                // Cleared in finally, so a failed tick doesn't block all later ticks.
                Interlocked.Exchange(ref timerBusy, 0);
            }
        }

        /// <summary>The service's performance counters (Monitoring/SyncPerformanceCounters.cs, one instance a service).</summary>
        private void CreateCounters()
        {
            try
            {
                counters = new Monitoring.SyncPerformanceCounters(ServiceName);
            }
            catch (Exception ex)
            {
                Logger.Log(ServiceName, "Performance counters not available: " + ex.Message, Logger.loglevel.debug);
            }
        }

        /// <summary>Each tick sets the counters from the jobs: pairs, waiting and running ones, items and changes.</summary>
        private void UpdateCounters(List<MixJob> jobs)
        {
            // A local copy, because CreateCounters runs on another task and may set the field late
            // or never; null means no counters.
            Monitoring.SyncPerformanceCounters c = counters;
            if (c == null)
                return;
            int running;
            lock (runningJobsLock)
            {
                running = LRdXi9NCV7.Count;
            }
            c.Activity = running;
            c.FolderPairs = jobs.Count;
            // Waiting means unpaused jobs minus running ones, floored at 0: 10 unpaused and 2
            // running gives 8.
            c.FolderPairsWaitingToSync = Math.Max(0, jobs.Count(j => !IsPaused(j)) - running);
            c.MaxDegreeOfParallelism = MaxDegreeOfParallelism;
            c.Items1 = jobs.Sum(j => (long)j.ItemCount1);
            c.Items2 = jobs.Sum(j => (long)j.ItemCount2);
            c.Serverchanges1 = jobs.Sum(j => (long)j.Serverchanges1);
            c.Serverchanges2 = jobs.Sum(j => (long)j.Serverchanges2);
        }

        private void StartAllAllowedJobs(MixJob job)
        {
            // Paused and error-disabled jobs are neither started nor queued.
            if (IsPaused(job) || IsErrorDisabled(job))
                return;
            StartJob(GetJobKind(job), job);
        }

        private void StartAllAllowedJobs(List<MixJob> jobs)
        {
            foreach (MixJob job in jobs)
                StartAllAllowedJobs(job);
        }

        /// <summary>
        /// The first match wins, so a backup job that is also a GAL job counts as "backup".
        /// </summary>
        private static string GetJobKind(MixJob job)
        {
            if (IsBackupJob(job))
                return "backup";
            if (IsRecoverJob(job))
                return "recover";
            if (job.IsGAL)
                return "gal";
            if (IsCategorySyncJob(job))
                return "category";
            if (GetJobType(job) == MixJob.SyncType.CSV)
                return "csv";
            return "mix";
        }

        /// <summary>Runs the job on the thread pool unless it runs already; while the parallel jobs are all busy it waits
        /// for the next free one.</summary>
        internal void StartJob(string kind, MixJob job)
        {
            // The check and the add happen under one lock, so two callers can't start the same job
            // twice. A job that finds the slots full is queued once, in order of arrival.
            lock (runningJobsLock)
            {
                if (LRdXi9NCV7.Contains(job))
                    return;
                if (LRdXi9NCV7.Count >= Math.Max(1, MaxDegreeOfParallelism))
                {
                    if (!waitingJobs.Contains(job))
                        waitingJobs.Add(job);
                    return;
                }
                waitingJobs.Remove(job);
                LRdXi9NCV7.Add(job);
            }
            Logger.Log(job.SMixJobID, string.Format("Starting {0} job", kind), Logger.loglevel.debug);
            // LongRunning asks for a dedicated thread, since a job can run for a long time.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    RunJob(job);
                }
                catch (Exception ex)
                {
                    Logger.LogError(job.SMixJobID, "Job failed: " + ex.Message);
                }
                finally
                {
                    // LoadedJobs is read before the lock is taken. The nested StartJob below takes
                    // runningJobsLock again on the same thread, which C# locks allow.
                    List<MixJob> loaded = LoadedJobs();
                    lock (runningJobsLock)
                    {
                        LRdXi9NCV7.Remove(job);
                        waitingJobs.RemoveAll(j => !loaded.Contains(j));   // removed or replaced by a reload meanwhile
                        if (waitingJobs.Count > 0 && service_is_running)
                            StartJob(GetJobKind(waitingJobs[0]), waitingJobs[0]);   // the longest waiting job takes the slot
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>Hands a job to the code of its kind; a job whose accounts don't connect is logged and skipped.</summary>
        internal void RunJob(MixJob job)
        {
            if (!service_is_running)
                return;
            // A job whose accounts aren't connected gets one connection attempt. If that fails it
            // returns without running, and the finally in StartJob frees its slot.
            if (job.ServiceAccount1 == null || job.ServiceAccount2 == null
                || !job.ServiceAccount1.Service_is_connected || !job.ServiceAccount2.Service_is_connected)
            {
                RunMixJob(job);
                if (job.ServiceAccount1 == null || job.ServiceAccount2 == null
                    || !job.ServiceAccount1.Service_is_connected || !job.ServiceAccount2.Service_is_connected)
                    return;
            }
            string kind = GetJobKind(job);
            Logger.LogInfo(job.SMixJobID, string.Format("Job handed to {0}", kind));
            if (kind == "backup" || kind == "recover")
                HandleMixJob(job);
            else
                ProcessJob(job);
        }

        /// <summary>Sub-jobs of subfolders: a subfolder job follows the pause of its main job and is connected like it.</summary>
        private void SecondPass(MixJob job, List<MixJob> subfolders)
        {
            // Only direct sub-jobs, whose MainJobID is this job's id. A sub-job is connected only
            // while it has no account and the main job has both.
            foreach (MixJob sub in subfolders.Where(s => s.MainJobID == job.SMixJobID))
            {
                sub.Paused = job.Paused;
                if (sub.ServiceAccount1 == null && job.ServiceAccount1 != null && job.ServiceAccount2 != null)
                    sub.Init(job.ServiceAccount1, job.ServiceAccount2, false);
            }
        }

        internal static bool IsSubfolderOf(MixJob job, MixJob candidate)
        {
            // The "/" keeps "Inbox" from matching "InboxOld/X"; "Inbox/X" matches. A job is never
            // its own subfolder, and a null FolderPath2 on either side skips the second test.
            return candidate != job && candidate.FolderPath1 != null && job.FolderPath1 != null
                && candidate.FolderPath1.StartsWith(job.FolderPath1 + "/")
                && (candidate.FolderPath2 == null || job.FolderPath2 == null || candidate.FolderPath2.StartsWith(job.FolderPath2 + "/"));
        }

        // the id of the job whose subfolder job this is (a subfolder job's id is its main job's id + "_" + part)
        private static string SubFolderSyncJobID(string id)
        {
            // "J_1" gives "J" and "J_1_2" gives "J_1". An id with no "_", or with "_" only at
            // index 0, comes back unchanged; null stays null.
            int i = id == null ? -1 : id.LastIndexOf('_');
            return i > 0 ? id.Substring(0, i) : id;
        }

        // the jobs the service knows, by id
        private Dictionary<string, MixJob> SubfoldersXjobs
        {
            get
            {
                Dictionary<string, MixJob> jobs = new Dictionary<string, MixJob>();
                List<MixJob> all = new List<MixJob>(mixJobs);
                lock (subfolderJobsLock)
                {
                    all.AddRange(subfolderJobs);
                }
                // Jobs without an id are left out. A later entry with the same id, such as a
                // sub-job, replaces the earlier one.
                foreach (MixJob job in all.Where(j => j.SMixJobID != null))
                    jobs[job.SMixJobID] = job;
                return jobs;
            }
        }

        // the ExchangeService an object stands for (ExFolder, ExItems and the forwarders pass the service on through it)
        internal static Microsoft.Exchange.WebServices.Data.ExchangeService GetService(object service)
        {
            // A plain cast: any object that isn't an ExchangeService throws InvalidCastException.
            return (Microsoft.Exchange.WebServices.Data.ExchangeService)service;
        }

        // the folder is the well known folder of that name (in the folder id's mailbox)
        internal static bool IsWellKnownFolderName(Microsoft.Exchange.WebServices.Data.ExchangeService service, Microsoft.Exchange.WebServices.Data.FolderId folderId, Microsoft.Exchange.WebServices.Data.WellKnownFolderName name)
        {
            if (folderId == null)
                return false;
            // An id given by well-known name is compared with no server call. Otherwise the named
            // folder of the same mailbox is bound and the unique ids are compared.
            if (folderId.FolderName.HasValue)
                return folderId.FolderName.Value == name;
            Microsoft.Exchange.WebServices.Data.Folder folder = FolderBind(service, new Microsoft.Exchange.WebServices.Data.FolderId(name, folderId.Mailbox), Microsoft.Exchange.WebServices.Data.PropertySet.IdOnly, "");
            return folder != null && folder.Id.UniqueId == folderId.UniqueId;
        }

        private ExchangeServiceAcc GetServiceAccountById(string serviceid)
        {
            lock (exchangeServices)
            {
                return exchangeServices.FirstOrDefault(a => (string)GetServiceId(a) == serviceid);
            }
        }

        private void ModifyParallelism()
        {
            // One busy report lowers the parallelism once and is then cleared; every other call
            // raises it.
            if (Busyexception)
            {
                Busyexception = false;
                DecreaseParallelism();
            }
            else
            {
                IncreaseParallelism();
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // A certificate without policy errors is accepted. Otherwise it is accepted only when
            // the request host equals, case-insensitively, the host of an account whose
            // TrustEachCert is "true". Every refusal is logged with subject, issuer, errors and
            // chain status.
            if (errors == SslPolicyErrors.None)
                return true;
            HttpWebRequest request = sender as HttpWebRequest;
            string host = request == null ? null : GetUriHost(GetRequestAddress(request));
            lock (exchangeServices)
            {
                foreach (ExchangeServiceAcc account in exchangeServices)
                {
                    string url = (string)GetServiceUrl(account) ?? "";
                    Uri serviceUri;
                    if (string.Equals((string)GetTrustEachCert(account), "true", StringComparison.OrdinalIgnoreCase) && host != null
                        && Uri.TryCreate(url, UriKind.Absolute, out serviceUri) && string.Equals(serviceUri.Host, host, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            string status = chain == null ? "" : string.Join(", ", GetChainStatus(chain).Select(s => s.StatusInformation));
            WriteLog("Certificate", FormatText("Certificate {0} (issuer {1}) refused: {2} {3}",
                new object[] { GetCertificateSubject(certificate), GetCertificateIssuer(certificate), errors, status }));
            return false;
        }

        private static bool IsConfiguratorProcess(Process process)
        {
            // Matches by name prefix, ignoring case.
            return process.ProcessName.StartsWith("ExMixedFoldersConfig", StringComparison.OrdinalIgnoreCase);
        }

        private static int ConfiguratorProcessId(Process process)
        {
            return process.Id;
        }

        private static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Log("Unhandled", e.ExceptionObject.ToString(), Logger.loglevel.error);
        }
    }
}
