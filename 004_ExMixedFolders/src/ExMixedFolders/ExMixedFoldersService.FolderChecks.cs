/*
 * Keeps the paired Exchange folders of mix jobs aligned: it renames one side when the other side's
 * display name changed, and it soft-deletes one side when its partner can no longer be bound.
 * CheckMixedFolders walks the shared job list under mixJobsLock, calls CheckFolderDeleting for
 * each eligible job, and saves that job's config after a deletion. FolderBind wraps Folder.Bind in
 * a retry policy and lets failures reach the caller. The async bind variants instead route
 * failures to ErrorHandler and can return null. ItemBind runs ItemBindAsync on the thread pool and
 * blocks until it has a result.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using ExMixedFolders.Logging;
using ExMixedFolders.Helper;
using System.Net;
using Microsoft.Exchange.WebServices.Data;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace ExMixedFolders
{
	public partial class ExMixedFoldersService : ServiceBase
	{
        /// <summary>
        /// When the two display names differ, the names last recorded on the job decide which side
        /// was renamed. The source side is checked first, so it wins when both changed. A Direction
        /// of 1 blocks renaming the target, and 0 blocks renaming the source. Example:
        /// LastFolderName1 is "A", the source is now "B", the target is still "A", and Direction is
        /// 2; the target becomes "B" and both recorded names become "B". The method returns true
        /// only after a rename; any exception is logged and yields false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckCreateFolders(MixJob j)
		{
			bool checkCreateFolders = false;
			try
			{
                // Only the id and display name are loaded, because nothing else of either folder
                // is read.
                Folder sourceFolder = FolderBind(j.ServiceAccount1.Service, new FolderId(j.FolderUniqueId1), new PropertySet(BasePropertySet.IdOnly, FolderSchema.DisplayName), "");

                Folder targetFolder = FolderBind(j.ServiceAccount2.Service, new FolderId(j.FolderUniqueId2), new PropertySet(BasePropertySet.IdOnly, FolderSchema.DisplayName), "");

                if (sourceFolder.DisplayName != targetFolder.DisplayName)
                {
                    if (sourceFolder.DisplayName != j.LastFolderName1 && (j.Direction != 1))
                    {
                        // source folder was renamed: rename the target folder
                        j.LastFolderName1 = j.LastFolderName2 = targetFolder.DisplayName = sourceFolder.DisplayName;

                        checkCreateFolders = true;

                        Logger.log(j.SMixJobID, string.Format(GetResourceString(13308), targetFolder.DisplayName, sourceFolder.DisplayName), Logger.loglevel.info);

                        targetFolder.DisplayName = sourceFolder.DisplayName;
                        // Update writes the new name to the server; the recorded names on the job
                        // were already set before this call, and if Update throws, the catch below
                        // logs it and the method returns false.
                        targetFolder.Update();
                    }
                    else if (targetFolder.DisplayName != j.LastFolderName2 && (j.Direction != 0))
                    {
                        // target folder was renamed: rename the source folder
                        j.LastFolderName1 = j.LastFolderName2 = sourceFolder.DisplayName = targetFolder.DisplayName;

                        checkCreateFolders = true;

                        Logger.log(j.SMixJobID, string.Format(GetResourceString(13362), sourceFolder.DisplayName, targetFolder.DisplayName), Logger.loglevel.info);

                        sourceFolder.DisplayName = targetFolder.DisplayName;
                        sourceFolder.Update();
                    }
                }
            }
			catch (Exception ex)
			{
				Logger.log("", GetResourceString(13416) + ex.Message, Logger.loglevel.error);
            }
			return checkCreateFolders;
		}

        /// <summary>
        /// Finds a folder that vanished on one side by trying to bind it, then soft-deletes its
        /// partner on the other side. A Direction of 1 skips the source check and 0 skips the
        /// target check. Each check is also skipped by the DontAllowDelete flag of the side that
        /// would lose its folder. Both checks can run in one call, and the method returns true if
        /// either one deleted a folder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckFolderDeleting(MixJob j)
		{
			bool checkFolderDeleting = false;
			try
			{
                if ((j.Direction != 1) && !j.DontAllowDelete2)
                {
                    // The bound folder is discarded because the call only probes whether the
                    // folder exists. Only a ServiceResponseException with ErrorItemNotFound counts
                    // as gone; any other exception goes to the outer catch, which logs it and
                    // returns the flag as it stands.
                    try
                    {
                        Folder srcFolder = FolderBind(j.ServiceAccount1.Service, new FolderId(j.FolderUniqueId1), PropertySet.IdOnly, "");
                    }
                    catch (ServiceResponseException se)
                    {
                        if (se.ErrorCode == ServiceError.ErrorItemNotFound)
                        {
                            Folder delfo = FolderBind(j.ServiceAccount2.Service, new FolderId(j.FolderUniqueId2), PropertySet.IdOnly, "");

                            // SoftDelete is used, so the partner is not purged outright;
                            // subFolderDeleted is then told which pair disappeared.
                            MixJob.DeleteFolder(delfo, DeleteMode.SoftDelete);
                            SubfolderEventArgs eve = new SubfolderEventArgs(j.FolderUniqueId1, j.FolderUniqueId2, "", j.FolderUniqueId1);
                            subFolderDeleted(j, eve);

                            checkFolderDeleting = true;
                        }
                    }
                }

                if ((j.Direction != 0) && !j.DontAllowDelete1)
                {
                    try
                    {
                        Folder sourceFolder = FolderBind(j.ServiceAccount2.Service, new FolderId(j.FolderUniqueId2), PropertySet.IdOnly, "");
                    }
                    catch (ServiceResponseException se)
                    {
                        if (se.ErrorCode == ServiceError.ErrorItemNotFound)
                        {
                            Folder srcFolder = FolderBind(j.ServiceAccount1.Service, new FolderId(j.FolderUniqueId1), PropertySet.IdOnly, "");

                            MixJob.DeleteFolder(srcFolder, DeleteMode.SoftDelete);
                            // Unlike the first branch, the last event argument here is empty
                            // rather than the source folder id.
                            SubfolderEventArgs eve = new SubfolderEventArgs(j.FolderUniqueId1, j.FolderUniqueId2, "", "");
                            subFolderDeleted(j, eve);

                            checkFolderDeleting = true;
                        }
                    }
                }
            }
            catch (Exception ex)
			{
                Logger.log("", GetResourceString(13480) + ex.Message, Logger.loglevel.error);
            }
			return checkFolderDeleting;
		}

		/// <summary>
		/// Holds mixJobsLock across the whole scan, so other code taking the same lock waits until
		/// every job is checked or the loop stops. Clearing service_is_running ends the scan early.
		/// Any exception aborts the remaining jobs and is logged, and the method returns true if
		/// any job lost a folder before that point.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CheckMixedFolders()
		{
			bool checkMixedFolders = false;
			try
			{
				lock (mixJobsLock)
				{
                    for (int i = 0; i < mixJobs.Count(); i++)
                    {
                        if (!service_is_running)
                        {
                            break;
                        }

                        MixJob j = mixJobs[i];
                        if (GetJobKind(j) != "mix" || IsErrorDisabled(j) || !AreJobAccountsConnected(j) || string.IsNullOrEmpty(j.Syncdata1 + j.Syncdata2))
                            continue;   // only a connected MIX job that has synced its pair mirrors a deletion; a disabled one was handled already

                        if (CheckFolderDeleting(j))
                        {
                            j.SaveConfig(true);   // the sync state was the gone pair's: a restarted service leaves the copy where it is
                            checkMixedFolders = true;
                        }
                    }
                }
			}
			catch (Exception e)
			{
                Logger.log(GetResourceString(13544), e.Message, Logger.loglevel.error);
            }
			return checkMixedFolders;
		}

        /// <summary>
        /// Returning normally means the exception is tolerated; throwing means it is fatal. A
        /// ServiceRequestException is tolerated while retrycount is below 5. So is an
        /// ArgumentException whose message contains none of four resource strings, under the same
        /// count limit. Every other exception type is rethrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ErrorHandler(object e, int retrycount)
        {
            int count = retrycount;

            switch (e)
            {
                case System.AggregateException ag:

                    // Each inner exception is handled recursively, and the first one that is not
                    // tolerated is thrown in place of the aggregate. If every inner one is
                    // tolerated, the aggregate itself is rethrown, so this case never returns
                    // normally.
                    foreach (Exception exc in ag.InnerExceptions)
                    {
                        Logger.log(GetResourceString(13592), string.Format(GetResourceString(13604)), Logger.loglevel.debug);

                        ErrorHandler(exc, count);
                    }
                    throw (Exception)e;

                case ServiceRequestException sre:
                    if (sre.InnerException is System.Net.WebException wex)
                    {
                        if (wex.Status == WebExceptionStatus.ConnectFailure || wex.Status == WebExceptionStatus.KeepAliveFailure)
                        {
                            // The wait grows with retrycount: a count of 3 sleeps 180,000 ms,
                            // which is three minutes. The count of 0 passed by the bind methods
                            // here does not wait at all.
                            System.Threading.Thread.Sleep(count * 60000);
                        }
                    }

                    Logger.log(GetResourceString(13592), GetResourceString(13632) + sre.Message, Logger.loglevel.debug);

                    if (count >= 5)
                    {
                        throw (Exception)e;
                    }
                    break;

                case System.ArgumentException aex:
                    if (aex.Message.Contains(GetResourceString(13668))
                        || aex.Message.Contains(GetResourceString(13698))
                        || aex.Message.Contains(GetResourceString(13716))
                        || aex.Message.Contains(GetResourceString(13740)))
                    {
                        throw (Exception)e;
                    }

                    Logger.log(GetResourceString(13592), GetResourceString(13808) + aex.Message, Logger.loglevel.debug);

                    if (count >= 5)
                    {
                        throw (Exception)e;
                    }
                    break;

                default:
                    throw (Exception)e;
            }
        }

        /// <summary>
        /// The info text names the retry policy and defaults to the service URL. There is no catch,
        /// so once the policy gives up, its exception reaches the caller; CheckFolderDeleting
        /// relies on this to spot ErrorItemNotFound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Folder FolderBind(ExchangeService s, FolderId id, PropertySet pset, string info = "")
        {
            Folder result = null;

            if (string.IsNullOrEmpty(info))
            {
                info = s.Url.ToString();
            }

            // define retry strategy
            Microsoft.Practices.TransientFaultHandling.RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL3(GetResourceString(13874) + info);
            // The Retrying handler is attached only around ExecuteAction and detached after it
            // returns.
            policy.Retrying += RetryFactory.policy_Retrying;

            result = policy.ExecuteAction(() => { return Folder.Bind(s, id, pset); });

            policy.Retrying -= RetryFactory.policy_Retrying;

            return result;
        }

        // Unique Task FolderBind: FolderBindAsync
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static async Task<Folder> FolderBindAsync(ExchangeService s, FolderId id, PropertySet pset, string info = "")
        {
            // define retry strategy
            Microsoft.Practices.TransientFaultHandling.RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL3(info);
            policy.Retrying += RetryFactory.policy_Retrying;

            try
            {
                // The bind runs synchronously, and Task.FromResult wraps an already finished
                // result, so the await completes at once. Unlike FolderBind, info is not defaulted
                // to the URL and the policy name gets no resource prefix.
                Folder result = policy.ExecuteAction(() => { return Folder.Bind(s, id, pset); });
                return await System.Threading.Tasks.Task.FromResult(result);
            }
            catch (Exception e)
            {
                // With a count of 0, ErrorHandler tolerates a ServiceRequestException and most
                // ArgumentExceptions, and the method then returns null, so callers must check for
                // null.
                ErrorHandler(e, 0);

                return null;
            }
            finally
            {
                // The finally block detaches the handler whether the bind succeeded, returned null
                // or rethrew.
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Item ItemBind(ExchangeService s, ItemId id, PropertySet pset, string info = "")
		{
            if (string.IsNullOrEmpty(info))
            {
                info = s.Url.ToString();
            }

            // Because info is filled in before the hand-off, ItemBindAsync's own default is
            // skipped. Reading Result blocks until the pool thread finishes. A failure surfaces
            // here wrapped in an AggregateException, and a tolerated failure yields null.
            return System.Threading.Tasks.Task.Run(() => ItemBindAsync(s, id, pset, info)).Result;
        }

        // Unique Task: ItemBindAsync
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static async Task<Item> ItemBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            // define retry strategy
            if (string.IsNullOrEmpty(info)) info = s.Url.ToString();

            Microsoft.Practices.TransientFaultHandling.RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL3(info);
            policy.Retrying += RetryFactory.policy_Retrying;

            try
            {
                // Works the same way as FolderBindAsync, but for items, including the null return
                // when ErrorHandler lets the exception pass.
                Item item = policy.ExecuteAction(() => { return Item.Bind(s, id, pset); });

                return await System.Threading.Tasks.Task.FromResult<Item>(item);
            }
            catch (Exception e)
            {
                ErrorHandler(e, 0);

                return null;
            }
            finally
            {
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
        }
    }
}
