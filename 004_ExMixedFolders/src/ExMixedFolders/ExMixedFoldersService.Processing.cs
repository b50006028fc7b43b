/*
 * Runs the service's sync jobs. RunMixJob finds a MixJob's source and target Exchange accounts and
 * passes them to MixJobProxy.InitMixJob. It then reports the result to the log and the
 * configurator and clears impersonation on both accounts' services. HandleMixJob sends a job
 * either to recovery or, if it is not paused, to a backup sync under the service name. The many
 * static helpers wrap framework, settings and MixJob calls behind object-typed parameters and cast
 * each argument to its real type, so a wrong type throws InvalidCastException at the cast.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;


namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartProcessing()
        {
            // NoInlining keeps this a separate stack frame, so the start path stays visible in
            // traces.
            StartProcessingCore();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunMixJob(object b)
        {
            // Returns silently while the service flag is cleared, so a job queued during a stop
            // does no account lookup, logging or initialisation.
            if (!service_is_running)
            {
                return;
            }

            // A non-MixJob argument fails here, before any account lookup.
            var work = (MixJob)b;
            ExchangeServiceAcc sourceAccount = GetServiceAccountById(GetServicename1(work));
            ExchangeServiceAcc targetAccount = GetServiceAccountById(GetServicename2(work));

            // For CSV or GAL jobs both accounts resolve through the second service name. With
            // Servicename1 "A" and Servicename2 "B", source and target both come from "B".
            if (GetJobType(work) == MixJob.SyncType.CSV || work.IsGAL)
            {
                sourceAccount = GetServiceAccountById(GetServicename2(work));
            }

            // Backup and recover jobs use a single account for both sides. This step runs after
            // the CSV/GAL override, so a CSV backup job ends with both sides on the account found
            // for Servicename2.
            if (IsBackupJob(work) || IsRecoverJob(work))
            {
                targetAccount = sourceAccount;
            }

            // The null checks come after the reassignments, so for backup or recover jobs a
            // missing account is reported only through the source message, with Servicename1 as
            // its argument.
            if (sourceAccount == null)
            {
                WriteLog(GetMixJobId(work), FormatText(GetString(14292), GetServicename1(work)), Logger.loglevel.error);
                return;
            }

            // Message 14208 is formatted with Servicename2, the name the target was looked up by.
            if (targetAccount == null)
            {
                WriteLog(GetMixJobId(work), FormatText(GetString(14208), GetServicename2(work)), Logger.loglevel.error);
                return;
            }

            // The final false argument is passed straight to InitMixJob. On success the
            // configurator gets a progress value of 0 for this job id; on failure the job is
            // removed from the running set and an error is logged.
            if (MixJobProxy.InitMixJob(work, sourceAccount, targetAccount, false))
            {
                sendProgressInformationToConfigurator((string)GetServiceNameOf(ServiceExMixedFolders), (string)GetMixJobId(work), 0, null);
                WriteLog(GetMixJobId(work), FormatText((string)GetString(14100), new object[0]), Logger.loglevel.info);
            }
            else
            {
                // runningJobsLock is held during the removal from LRdXi9NCV7 so the collection is
                // not changed while other holders of that lock use it.
                lock (runningJobsLock)
                {
                    LRdXi9NCV7.Remove(work);
                }
                WriteLog(GetMixJobId(work), GetString(14142), Logger.loglevel.error);
            }

            // The impersonation reset runs after both success and failure, so the account services
            // keep no user identity after initialisation.
            if (GetAccountService(sourceAccount) != null)
            {
                ((Microsoft.Exchange.WebServices.Data.ExchangeService)GetAccountService(sourceAccount)).ImpersonatedUserId = null;
            }

            if (GetAccountService(targetAccount) != null)
            {
                ((Microsoft.Exchange.WebServices.Data.ExchangeService)GetAccountService(targetAccount)).ImpersonatedUserId = null;
            }
        }

        /// <summary>
        /// Recovery takes precedence: a job that reports both recover and backup is only recovered.
        /// A job that is neither does nothing here, and a paused backup job is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleMixJob(object b)
        {
            var work = (MixJob)b;
            if (IsRecoverJob(work))
            {
                work.RecoverMixFolder((string)GetServiceName(this));
                return;
            }

            if (IsBackupJob(work) && !IsPaused(work))
            {
                work.SyncMixFolder((string)GetServiceName(this));
            }
        }

        internal static void RunRuntimeCheck()
        {
            HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static int GetTickCount()
        {
            return Environment.TickCount;
        }

        internal static object GetSettings()
        {
            return Properties.Settings.Default;
        }

        /// <summary>
        /// The argument must be the Properties.Settings instance, for example the object returned
        /// by GetSettings.
        /// </summary>
        internal static int GetMaxDegreeOfParallelismAutoMax(object b) =>
                ((Properties.Settings)b).MaxDegreeOfParallelismAutoMax;

        internal static object GetServiceName(object b) =>
                ((ServiceBase)b).ServiceName;

        internal static void StartSubscriptionLicenseDownload(object b)
        {
            DownloadSubscriptionLicense((string)b);
        }

        internal static object GetCurrentDomain()
        {
            return AppDomain.CurrentDomain;
        }

        internal static object GetBaseDirectory(object b) =>
                ((AppDomain)b).BaseDirectory;

        /// <summary>
        /// RunMixJob uses the returned text as a format string (ids 14292 and 14208) or as a
        /// message (14142). Callers cast it to string.
        /// </summary>
        internal static object GetString(int id)
        {
            return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
        }

        internal static object ConcatText(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }

        internal static object StartProcess(object fileName)
        {
            return Process.Start((string)fileName);
        }

        /// <summary>
        /// This is process-wide and applies to ServicePoints created after the call, covering every
        /// Exchange connection the process opens.
        /// </summary>
        internal static void SetDefaultConnectionLimit(int b)
        {
            ServicePointManager.DefaultConnectionLimit = b;
        }

        internal static void SetMaxServicePointIdleTime(int b)
        {
            // The value is in milliseconds and is also process-wide.
            ServicePointManager.MaxServicePointIdleTime = b;
        }

        internal static void SetCertificateValidationCallback(object callback)
        {
            // Replaces the process-wide certificate check for every later HTTPS request. A
            // delegate of another type fails the cast, while null passes and restores default
            // validation.
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)callback;
        }

        internal static bool GetUseFTItemCache(object b) => ((Properties.Settings)b).UseFTItemCache;

        internal static object GetLogFilePath(object b)
        {
            return Logger.GetLogFilePath((string)b);
        }

        /// <summary>
        /// With force true an existing destination file is overwritten; with false an existing
        /// destination throws IOException.
        /// </summary>
        internal static void CopyFile(object a, object b, bool force)
        {
            File.Copy((string)a, (string)b, force);
        }

        internal static bool IsLicensedAsEnterprise()
        {
            return EnterpriseLic.IsLicensedAsEnterprise();
        }

        internal static void WriteLog(object a, object b, Logger.loglevel level)
        {
            Logger.Log((string)a, (string)b, level);
        }

        internal static bool IsLicensedAsSubscription(object serial)
        {
            return EnterpriseLic.IsLicensedAsSubscription((string)serial);
        }

        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }

        /// <summary>
        /// StartNew schedules the action at once on the factory's scheduler and returns the running
        /// Task, typed as object.
        /// </summary>
        internal static object StartTask(object factory, object action) =>
                ((TaskFactory)factory).StartNew((Action)action);

        internal static object GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        internal static object GetAssemblyName(object b) => ((Assembly)b).GetName();

        internal static object GetAssemblyVersion(object b) => ((AssemblyName)b).Version;

        internal static int GetLogLevel(object b) => ((Properties.Settings)b).LogLevel;

        /// <summary>
        /// Null array elements are treated as empty strings, and a null array throws
        /// ArgumentNullException.
        /// </summary>
        internal static object ConcatAll(object parts)
        {
            return string.Concat((string[])parts);
        }

        internal static bool GetSyncSubfolders(object b) => ((MixJob)b).SyncSubfolders;

        internal static object GetMixJobId(object b) => ((MixJob)b).SMixJobID;

        internal static void SetMaxDegreeOfParallelism(object options, int value) =>
                ((ParallelOptions)options).MaxDegreeOfParallelism = value;

        /// <summary>
        /// Only the thread that holds the monitor on this object may call this; any other caller
        /// gets SynchronizationLockException.
        /// </summary>
        internal static void ExitMonitor(object b)
        {
            Monitor.Exit(b);
        }

        internal static object ResolveDataPath(object b)
        {
            return GetDataPath((string)b);
        }

        internal static object ConcatText(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive, and two nulls compare equal.
        /// </summary>
        internal static bool TextEquals(object a, object b)
        {
            return (string)a == (string)b;
        }


        internal static void SerializeToStream(object serializer, object stream, object data) =>
                ((XmlSerializer)serializer).Serialize((Stream)stream, data);

        internal static void SetIsDirty(object b, bool value) => ((MixJob)b).IsDirty = value;

        internal static object GetServiceNameOf(object b) => ((ServiceBase)b).ServiceName;

        internal static object GetMainJobId(object b) => ((MixJob)b).MainJobID;

        internal static object GetInheritedMixJobId(object b) => ((MixJob)b).SVererbtMixJobID;

        internal static object GetStreamBytes(object b) => ((MemoryStream)b).ToArray();


        internal static void DisposeObject(object b) => ((IDisposable)b).Dispose();

        /// <summary>
        /// Every member call on the returned wrapper is serialized, so several threads can write to
        /// one log writer without interleaving inside a call.
        /// </summary>
        internal static object SynchronizedWriter(object writer)
        {
            return TextWriter.Synchronized((TextWriter)writer);
        }

        /// <summary>
        /// Both XML serializer wrappers rely on the serializer having been built for the runtime
        /// type of data.
        /// </summary>
        internal static void SerializeToWriter(object serializer, object writer, object data) =>
                ((XmlSerializer)serializer).Serialize((TextWriter)writer, data);

        internal static object GetExceptionMessage(object b) => ((Exception)b).Message;

        /// <summary>
        /// DateTime comparison uses ticks only and ignores Kind, so a local and a UTC value are
        /// compared as plain numbers.
        /// </summary>
        internal static bool IsEarlier(DateTime a, DateTime b)
        {
            return a < b;
        }

        /// <summary>
        /// Returns false and leaves the pool unchanged if either value is negative or above the
        /// pool's maximum.
        /// </summary>
        internal static bool SetMinThreads(int workerThreads, int completionPortThreads)
        {
            return ThreadPool.SetMinThreads(workerThreads, completionPortThreads);
        }

        internal static object FormatText(object format, object a, object b)
        {
            return string.Format((string)format, a, b);
        }

        internal static int GetMaxDegreeOfParallelismAutoMin(object b) =>
                ((Properties.Settings)b).MaxDegreeOfParallelismAutoMin;


        internal static object GetAssemblyOf(Type type)
        {
            return Assembly.GetAssembly(type);
        }

        internal static object GetAssemblyLocation(object b) => ((Assembly)b).Location;

        internal static object GetFileVersionInfo(object fileName)
        {
            return FileVersionInfo.GetVersionInfo((string)fileName);
        }

        internal static object FormatText(object format, object a)
        {
            return string.Format((string)format, a);
        }

        internal static bool FileExists(object s)
        {
            return File.Exists((string)s);
        }

        internal static object GetDefaultEncoding()
        {
            return Encoding.Default;
        }

        /// <summary>
        /// Reads from the current position to the end of the reader, so repeated calls after the
        /// first return an empty string.
        /// </summary>
        internal static object ReadToEnd(object reader) => ((TextReader)reader).ReadToEnd();

        internal static int GetLength(object a) => ((string)a).Length;

        internal static int GetSubscriptionMailboxCount(object serial)
        {
            return EnterpriseLic.SubscriptionMailboxCount((string)serial);
        }

        internal static object GetFiles(object path, object searchPattern)
        {
            return Directory.GetFiles((string)path, (string)searchPattern);
        }

        internal static object GetServiceId(object b) => ((ExchangeServiceAcc)b).Serviceid;

        internal static object GetAccountUsername(object b) => ((ExchangeServiceAcc)b).Username;

        /// <summary>
        /// ToLower uses the current culture, so results can differ between machines with different
        /// regional settings.
        /// </summary>
        internal static object ToLower(object a) => ((string)a).ToLower();

        /// <summary>
        /// Contains is ordinal and case-sensitive. Callers wanting a case-blind match lower both
        /// sides first, for example with ToLower.
        /// </summary>
        internal static bool ContainsText(object a, object b) => ((string)a).Contains((string)b);

        /// <summary>
        /// Empties the account list in place, so every holder of that list sees it empty.
        /// </summary>
        internal static void ClearAccounts(object a) => ((List<ExchangeServiceAcc>)a).Clear();

        internal static bool TextNotEquals(object a, object b)
        {
            return (string)a != (string)b;
        }

        internal static bool IsPaused(object b) => ((MixJob)b).Paused;

        internal static void DeleteFile(object path)
        {
            File.Delete((string)path);
        }

        /// <summary>
        /// These MixJob setters cast the value to string, so a null value is stored as null rather
        /// than rejected.
        /// </summary>
        internal static void SetSubfolderSyncData1(object b, object v) => ((MixJob)b).Subfoldersyncdata1 = (string)v;

        internal static void SetSubfolderSyncData2(object b, object v) => ((MixJob)b).Subfoldersyncdata2 = (string)v;

        internal static void SetReset(object b, bool v) => ((MixJob)b).Reset = v;

        internal static bool GetReset(object b) => ((MixJob)b).Reset;

        internal static void SetOwnChangeKey1(object b, object v) => ((MixJob)b).S_myOwnChangeKey1 = (string)v;

        internal static void SetOwnChangeKey2(object b, object v) => ((MixJob)b).S_myOwnChangeKey2 = (string)v;

        internal static void SetSyncData1(object b, object v) => ((MixJob)b).Syncdata1 = (string)v;

        internal static void SetSyncData2(object b, object v) => ((MixJob)b).Syncdata2 = (string)v;

        /// <summary>
        /// SentMbytes is a double holding megabytes; the value is stored as given.
        /// </summary>
        internal static void SetSentMbytes(object b, double v) => ((MixJob)b).SentMbytes = v;

        internal static bool GetSyncOnlyFutureChanges(object b) => ((MixJob)b).SyncOnlyFutureChanges;
    }
}
