/*
 * Gathers single-statement static helpers on the service class that forward to job properties, job
 * event subscriptions, the logger, file, directory and registry calls, EWS folder binding, string
 * operations, certificate and request details, threads and timers. None of them keeps state of its
 * own: each reads or writes the object passed in, or a static such as the logger or the resource
 * culture, and returns whatever the forwarded member returns. Several getters return object, so a
 * caller must cast the value back to its real type before using it. None checks its arguments, so
 * null handling is whatever the forwarded member does.
 */
using ExMixedFolders.Data;
using ExMixedFolders.FolderStructure;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;

namespace ExMixedFolders
{
    /// <summary>
    /// Represents a Windows service.
    /// </summary>
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>
        /// Calls the job's Run method directly on the calling thread; nothing here catches, so any
        /// exception Run throws reaches the caller unchanged.
        /// </summary>
        internal static void ProcessJob(MixJob job)
        {
            job.Run();
        }

        internal static void SetSyncOnlyFutureChanges(MixJob job, bool value)
        {
            job.SyncOnlyFutureChanges = value;
        }

        /// <summary>
        /// Passes both strings to Logger.DeleteErrorLogs in the same order; their meaning is set by
        /// the logger.
        /// </summary>
        internal static void DeleteLoggedErrors(string first, string second)
        {
            Logger.DeleteErrorLogs(first, second);
        }

        internal static void SetInErrorState(MixJob job, bool value)
        {
            job.InErrorState = value;
        }

        internal static bool IsBackupJob(MixJob job)
        {
            return job.IsBackup;
        }

        internal static bool IsRecoverJob(MixJob job)
        {
            return job.IsRecover;
        }

        internal static string GetServicename1(MixJob job)
        {
            return job.Servicename1;
        }

        internal static void SetServicename2(MixJob job, string value)
        {
            job.Servicename2 = value;
        }

        internal static void SetFolderUniqueId2(MixJob job, string value)
        {
            job.FolderUniqueId2 = value;
        }

        internal static string GetServicename2(MixJob job)
        {
            return job.Servicename2;
        }

        /// <summary>
        /// The property comes back boxed as object, so callers cast it before use; the same holds
        /// for the other object-returning getters below.
        /// </summary>
        internal static object GetImpersonationUser1(MixJob job)
        {
            return job.ImpersonationUser1;
        }

        /// <summary>
        /// Reads the impersonation setting from a service account, not from a job.
        /// </summary>
        internal static object GetUseImpersonation(ExchangeServiceAcc account)
        {
            return account.UseImpersonation;
        }

        internal static object GetImpersonationUser2(MixJob job)
        {
            return job.ImpersonationUser2;
        }

        internal static object GetMailbox1(MixJob job)
        {
            return job.Mailbox1;
        }

        /// <summary>
        /// Null and "" both give true, so callers need no separate null check.
        /// </summary>
        internal static bool IsNullOrEmptyText(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        internal static object GetMailbox2(MixJob job)
        {
            return job.Mailbox2;
        }

        /// <summary>
        /// Empties the list in place, so every other holder of the same list reference also sees it
        /// empty.
        /// </summary>
        internal static void ClearJobList(List<MixJob> jobs)
        {
            jobs.Clear();
        }

        /// <summary>
        /// Advances a non-generic enumerator; false means the end was reached and Current must not
        /// be read afterwards.
        /// </summary>
        internal static bool MoveToNext(IEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }

        internal static void ClearTextList(List<string> texts)
        {
            texts.Clear();
        }

        internal static object GetAddCategory1(MixJob job)
        {
            return job.AddCategory1;
        }

        internal static object GetAddCategory2(MixJob job)
        {
            return job.AddCategory2;
        }

        internal static void SetInSync(MixJob job, bool value)
        {
            job.InSync = value;
        }

        /// <summary>
        /// += adds to the job's event without removing earlier subscribers, so subscribing the same
        /// handler twice makes it run twice per event; the four helpers below follow the same
        /// pattern.
        /// </summary>
        internal static void AddMeetingRequestHandler(MixJob job, MixJob.MeetingRequestHandlingHandler handler)
        {
            job.OnMeetingRequestHandling += handler;
        }

        internal static void AddSyncSubfolderHandler(MixJob job, MixJob.SubFolderEventHandler handler)
        {
            job.OnSyncSubfolder += handler;
        }

        internal static void AddDeleteSubfolderHandler(MixJob job, MixJob.SubFolderDeletedEventHandler handler)
        {
            job.OnDeleteSubfolder += handler;
        }

        internal static void AddBeforeSubfolderCreateHandler(MixJob job, MixJob.BeforeSubfolderCreate handler)
        {
            job.OnBeforeSubfolderCreate += handler;
        }

        internal static void AddFolderUpdateHandler(MixJob job, MixJob.FolderUpdateEventHandler handler)
        {
            job.OnFolderUpdate += handler;
        }

        /// <summary>
        /// Creates the file or overwrites it entirely; it throws if the target directory does not
        /// exist.
        /// </summary>
        internal static void WriteTextFile(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        internal static object GetLoggingPath(Properties.Settings settings)
        {
            return settings.LoggingPath;
        }

        internal static object GetAccountService(ExchangeServiceAcc account)
        {
            return account.Service;
        }

        internal static void WriteInfoLog(string title, string message)
        {
            Logger.LogInfo(title, message);
        }

        /// <summary>
        /// Delegates to GetWellKnownFolderFromPath on this class.
        /// </summary>
        internal static WellKnownFolderName ResolveWellKnownFolder(string path)
        {
            return GetWellKnownFolderFromPath(path);
        }

        internal static FolderId GetFolderId(Microsoft.Exchange.WebServices.Data.Folder folder)
        {
            return folder.Id;
        }

        internal static string GetUniqueId(ServiceId id)
        {
            return id.UniqueId;
        }

        internal static void WriteErrorLog(string title, string message)
        {
            Logger.LogError(title, message);
        }

        internal static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Folder.Bind asks the server through the given service and throws if the folder cannot be
        /// bound; BindFolder below does the same for a FolderId instead of a well-known name.
        /// </summary>
        internal static Microsoft.Exchange.WebServices.Data.Folder BindWellKnownFolder(ExchangeService service, WellKnownFolderName folderName)
        {
            return Microsoft.Exchange.WebServices.Data.Folder.Bind(service, folderName);
        }

        internal static Microsoft.Exchange.WebServices.Data.Folder BindFolder(ExchangeService service, FolderId folderId)
        {
            return Microsoft.Exchange.WebServices.Data.Folder.Bind(service, folderId);
        }

        /// <summary>
        /// Replaces every occurrence, case-sensitively; throws if oldValue is null or empty.
        /// </summary>
        internal static string ReplaceText(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }

        /// <summary>
        /// With RemoveEmptyEntries, "a//b" split on '/' gives ["a","b"]; with None it gives
        /// ["a","","b"].
        /// </summary>
        internal static string[] SplitText(string text, char[] separators, StringSplitOptions options)
        {
            return text.Split(separators, options);
        }

        internal static string GetFolderDisplayName(Microsoft.Exchange.WebServices.Data.Folder folder)
        {
            return folder.DisplayName;
        }

        /// <summary>
        /// Builds the retry policy through RetryFactory using the given name and returns it as
        /// object.
        /// </summary>
        internal static object CreateEwsRetryPolicy(string name)
        {
            return RetryFactory.MakeEWSRetryPolicyL3(name);
        }

        internal static ExchangeService GetObjectService(ServiceObject serviceObject)
        {
            return serviceObject.Service;
        }

        /// <summary>
        /// Setting class and display name only changes the local object; nothing reaches the server
        /// until SaveFolder is called.
        /// </summary>
        internal static void SetFolderClass(Microsoft.Exchange.WebServices.Data.Folder folder, string folderClass)
        {
            folder.FolderClass = folderClass;
        }

        internal static void SetFolderDisplayName(Microsoft.Exchange.WebServices.Data.Folder folder, string displayName)
        {
            folder.DisplayName = displayName;
        }

        /// <summary>
        /// Saving with a parent folder id creates the folder on the server under that parent,
        /// carrying the class and name set beforehand.
        /// </summary>
        internal static void SaveFolder(Microsoft.Exchange.WebServices.Data.Folder folder, FolderId parentFolderId)
        {
            folder.Save(parentFolderId);
        }

        /// <summary>
        /// Uses the culture-sensitive StartsWith overload; "Inbox/Sub" starts with "Inbox" gives
        /// true.
        /// </summary>
        internal static bool StartsWithText(string text, string value)
        {
            return text.StartsWith(value);
        }

        /// <summary>
        /// The aggregate holds the exceptions of a faulted task that nothing observed.
        /// </summary>
        internal static AggregateException GetUnobservedException(System.Threading.Tasks.UnobservedTaskExceptionEventArgs args)
        {
            return args.Exception;
        }

        internal static void WriteLog(string title, string message)
        {
            Logger.Log(title, message);
        }

        internal static object GetTrustEachCert(ExchangeServiceAcc account)
        {
            return account.TrustEachCert;
        }

        internal static object GetServiceUrl(ExchangeServiceAcc account)
        {
            return account.Serviceurl;
        }

        internal static object GetAccountDomain(ExchangeServiceAcc account)
        {
            return account.GetDomain();
        }

        internal static string GetUriHost(Uri uri)
        {
            return uri.Host;
        }

        /// <summary>
        /// The address is the request's current URI, which may differ from the one it was created
        /// with after a redirect.
        /// </summary>
        internal static Uri GetRequestAddress(HttpWebRequest request)
        {
            return request.Address;
        }

        /// <summary>
        /// "{0} at {1}" with ["x","y"] gives "x at y"; a placeholder index beyond the array length
        /// throws FormatException.
        /// </summary>
        internal static string FormatText(string format, object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// The array is empty when the chain was built without problems.
        /// </summary>
        internal static X509ChainStatus[] GetChainStatus(X509Chain chain)
        {
            return chain.ChainStatus;
        }

        internal static string GetCertificateSubject(X509Certificate certificate)
        {
            return certificate.Subject;
        }

        internal static string GetCertificateIssuer(X509Certificate certificate)
        {
            return certificate.Issuer;
        }

        /// <summary>
        /// Signals every token from this source; registered callbacks run synchronously inside this
        /// call.
        /// </summary>
        internal static void CancelToken(CancellationTokenSource tokenSource)
        {
            tokenSource.Cancel();
        }

        /// <summary>
        /// After disposal the timer queues no further callbacks, though one already running can
        /// still finish.
        /// </summary>
        internal static void DisposeTimer(Timer timer)
        {
            timer.Dispose();
        }

        internal static Thread GetCurrentThread()
        {
            return Thread.CurrentThread;
        }

        /// <summary>
        /// Returns null for a thread that was never named.
        /// </summary>
        internal static string GetThreadName(Thread thread)
        {
            return thread.Name;
        }

        internal static void SetThreadName(Thread thread, string name)
        {
            thread.Name = name;
        }

        /// <summary>
        /// Opens the subkey if it exists, otherwise creates it, returning a writable key the caller
        /// must dispose.
        /// </summary>
        internal static RegistryKey CreateRegistrySubKey(RegistryKey key, string subKey)
        {
            return key.CreateSubKey(subKey);
        }

        /// <summary>
        /// Returns null when no value with that name exists under the key.
        /// </summary>
        internal static object GetRegistryValue(RegistryKey key, string name)
        {
            return key.GetValue(name);
        }

        /// <summary>
        /// Resources.Culture is static, so this changes the culture of every later resource lookup
        /// in the process.
        /// </summary>
        internal static void SetResourceCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
        }

        /// <summary>
        /// dueTime 0 fires at once and Timeout.Infinite stops the timer; period Timeout.Infinite
        /// makes it fire only once, e.g. (0, 60000) fires now and then every 60 seconds.
        /// </summary>
        internal static bool ChangeTimer(Timer timer, int dueTime, int period)
        {
            return timer.Change(dueTime, period);
        }

        internal static int GetMaxPollingInterval(Properties.Settings settings)
        {
            return settings.MaxPollingInterval;
        }

        internal static int GetMigrationflags(MixJob job)
        {
            return job.Migrationflags;
        }

        internal static void SetMigrationflags(MixJob job, int value)
        {
            job.Migrationflags = value;
        }

        internal static bool IsErrorDisabled(MixJob job)
        {
            return job.IsErrordisabled;
        }

        internal static bool IsInErrorState(MixJob job)
        {
            return job.InErrorState;
        }

        /// <summary>
        /// IsCompleted is also true for faulted or canceled tasks, not only for successful ones.
        /// </summary>
        internal static bool IsTaskCompleted(System.Threading.Tasks.Task task)
        {
            return task.IsCompleted;
        }

        internal static bool IsFirstPublicFolder(MixJob job)
        {
            return job.Is1PublicFolder;
        }

        internal static bool IsSecondPublicFolder(MixJob job)
        {
            return job.Is2PublicFolder;
        }

        /// <summary>
        /// Count on a concurrent queue is a snapshot that other threads can change right after it
        /// is read.
        /// </summary>
        internal static int GetExceptionCount(ConcurrentQueue<Exception> exceptions)
        {
            return exceptions.Count;
        }

        internal static bool IsCategorySyncJob(MixJob job)
        {
            return job.IsCategorySync;
        }

        internal static void ResetJob(MixJob job)
        {
            job.ClearSyncData();
        }

        internal static MixJob.SyncType GetJobType(MixJob job)
        {
            return job.JobType;
        }

        /// <summary>
        /// Later items shift down one index, e.g. removing index 2 of 5 moves the former index 3 to
        /// index 2, so a forward loop must not advance its index after a removal.
        /// </summary>
        internal static void RemoveJobAt(List<MixJob> jobs, int index)
        {
            jobs.RemoveAt(index);
        }

        internal static int GetJobCount(List<MixJob> jobs)
        {
            return jobs.Count;
        }

        internal static object GetFolderPath1(MixJob job)
        {
            return job.FolderPath1;
        }

        internal static object GetFolderPath2(MixJob job)
        {
            return job.FolderPath2;
        }

        internal static string GetFolderUniqueId1(MixJob job)
        {
            return job.FolderUniqueId1;
        }

        internal static string GetFolderUniqueId2(MixJob job)
        {
            return job.FolderUniqueId2;
        }

        internal static object GetDefaultItemType(MixJob job)
        {
            return job.DefaultItemType;
        }

        /// <summary>
        /// Passes the flag to CountMsgs, whereas GetJobTally below calls the parameterless
        /// CountMessages.
        /// </summary>
        internal static int GetJobResultCount(MixJob job, bool value)
        {
            return job.CountMsgs(value);
        }

        internal static bool GetForceUpdatedElement(MixJob job)
        {
            return job.ForceUpdatedElement;
        }

        internal static void SetForceUpdatedElement(MixJob job, bool value)
        {
            job.ForceUpdatedElement = value;
        }

        internal static int GetJobTally(MixJob job)
        {
            return job.CountMessages();
        }

        internal static void CleanLog(string name)
        {
            Logger.Clean(name);
        }

        internal static object GetCacheDbName(FTItemCache cache)
        {
            return cache.DBName();
        }

        internal static long GetFileLength(FileInfo file)
        {
            return file.Length;
        }

        /// <summary>
        /// Forwards all five arguments unchanged and in the same order to
        /// sendLogInformationToConfigurator.
        /// </summary>
        internal static void ForwardLogToConfigurator(string first, string second, string third, bool isError, MixJob job)
        {
            sendLogInformationToConfigurator(first, second, third, isError, job);
        }

        internal static object GetServiceAccount1(MixJob job)
        {
            return job.ServiceAccount1;
        }

        internal static bool IsServiceConnected(ExchangeServiceAcc account)
        {
            return account.Service_is_connected;
        }

        internal static object GetServiceAccount2(MixJob job)
        {
            return job.ServiceAccount2;
        }

        /// <summary>
        /// Delegates to GetService on this class and returns its result as object.
        /// </summary>
        internal static object InvokeServiceHelper(object value)
        {
            return GetService(value);
        }

        internal static object GetKnownExtendedProperties()
        {
            return KnownExtendedProperties.Instance;
        }

        internal static int GetRemoveDuplicates(MixJob job)
        {
            return job.RemoveDuplicates;
        }

        /// <summary>
        /// Returns Revision.CreateRevision's result: true when the revision database was set up,
        /// false after the error was logged.
        /// </summary>
        internal static bool CreateJobRevision(Revision revision, string folderName1, string folderName2, bool syncsubfolders)
        {
            return revision.CreateRevision(folderName1, folderName2, syncsubfolders);
        }

        internal static object ResolveDBDataPath(string folderName)
        {
            return GetDBDataPath(folderName);
        }

        /// <summary>
        /// Creates every missing parent directory and does nothing when the path already exists.
        /// </summary>
        internal static DirectoryInfo CreateFolderDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Null parts count as empty, e.g. ("a", null, "b", "c") gives "abc"; no separator is
        /// inserted.
        /// </summary>
        internal static string JoinText(string first, string second, string third, string fourth)
        {
            return string.Concat(first, second, third, fourth);
        }

        internal static int GetRevisionDataCount(List<RevisionData> revisionData)
        {
            return revisionData.Count;
        }

        /// <summary>
        /// Only the subject fields of RevisionData get setters here; ids, folder name and the error
        /// flag are read-only through these helpers.
        /// </summary>
        internal static bool HasRevisionError(RevisionData data)
        {
            return data.Error;
        }

        internal static string GetRevisionItemId1(RevisionData data)
        {
            return data.ItemId1;
        }

        internal static string GetRevisionItemId2(RevisionData data)
        {
            return data.ItemId2;
        }

        internal static string GetRevisionFolderId1(RevisionData data)
        {
            return data.FolderId1;
        }

        internal static string GetRevisionFolderId2(RevisionData data)
        {
            return data.FolderId2;
        }

        internal static string GetRevisionSubject1(RevisionData data)
        {
            return data.Subject1;
        }

        internal static void SetRevisionSubject1(RevisionData data, string value)
        {
            data.Subject1 = value;
        }

        internal static string GetRevisionSubject2(RevisionData data)
        {
            return data.Subject2;
        }

        internal static void SetRevisionSubject2(RevisionData data, string value)
        {
            data.Subject2 = value;
        }

        internal static string GetRevisionFolderName(RevisionData data)
        {
            return data.FolderName;
        }
    }
}
