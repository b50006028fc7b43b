/*
 * Mirrors content between two Exchange folders, one reached through ServiceAccount1 and one
 * through ServiceAccount2, connecting either account on demand before any work.
 * SynchronizeSubfolders2 mirrors the subfolder structure and records success in subjobsLoaded2, so
 * later calls skip it unless a public folder is involved. SynchronizeItems runs at most one
 * direction of item sync per call, chosen by doSync1 together with Direction. It passes sync
 * state, own change keys and more-changes flags by ref, so each pass continues from the state the
 * previous call left behind.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// The subfolder pass runs once per job, or on every call when either side is a public
        /// folder; it is skipped when SyncSubfolders is off or Direction is 3, and a skip still
        /// sets subjobsLoaded2 so later calls return early as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SynchronizeSubfolders2()
        {
            bool isActiveDirectoryConnection = Direction == 3;
            bool needsSync = (!subjobsLoaded2 || Is1PublicFolder || Is2PublicFolder) && SyncSubfolders && !isActiveDirectoryConnection;
            if (!needsSync)
            {
                subjobsLoaded2 = true;
                return;
            }

            if (!IsConnected(ServiceAccount1))
                Connect(ServiceAccount1, null);
            if (!IsConnected(ServiceAccount2))
                Connect(ServiceAccount2, null);
            // If either account is still not connected, the method returns without touching
            // subjobsLoaded2, so the next call retries.
            if (!IsConnected(ServiceAccount2) || !IsConnected(ServiceAccount1))
                return;

            try
            {
                // Account 2's service and folder are passed before account 1's, and the last flag
                // is true only when Direction is 1.
                MixSubfolders((ExchangeService)PrepareService(GetService(ServiceAccount2)), (ExchangeService)PrepareService(GetService(ServiceAccount1)), FolderId2, FolderId1, true, Direction == 1);
                subjobsLoaded2 = true;
            }
            catch (AggregateException ex)
            {
                // Every inner exception is logged separately, and subjobsLoaded2 is reset to false
                // so the next call repeats the whole subfolder pass.
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    Log((string)Concat(GetString(31058), GetMessage(innerException)), Logger.loglevel.info);
                }
                subjobsLoaded2 = false;
            }
            catch (Exception ex)
            {
                Log((string)Concat(GetString(31058), GetMessage(ex)), Logger.loglevel.info);
                subjobsLoaded2 = false;
            }
        }

        /// <summary>
        /// Only jobs with JobType 0 sync items; any other type returns 0 at once. The counter for
        /// the chosen side is zeroed first, so it holds only this pass's changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int SynchronizeItems(bool doSync1)
        {
            if (JobType != 0)
                return 0;

            if (doSync1)
                Changes1 = 0;
            else
                Changes2 = 0;

            try
            {
                string message = (string)(doSync1 ? GetString(12072) : GetString(12080));
                Log(message, Logger.loglevel.debug3);
                if (ServiceAccount1 == null || ServiceAccount2 == null)
                {
                    Log((string)GetString(31114), Logger.loglevel.error);
                }
                else
                {
                    if (!IsConnected(ServiceAccount1))
                        Connect(ServiceAccount1, null);
                    if (!IsConnected(ServiceAccount2))
                        Connect(ServiceAccount2, null);
                    if (IsConnected(ServiceAccount2) && IsConnected(ServiceAccount1))
                    {
                        ExtendedPropertyDefinition myprop1 = Myprop1;
                        ExtendedPropertyDefinition myprop2 = Myprop2;
                        int tickCount = GetTickCount();
                        bool flag = Direction == 3;
                        // With Direction 3 both passes are allowed, and doSync1 picks which one
                        // runs now. With Direction 2 and doSync1 true, only the side-1 pass runs,
                        // and side 2 needs a second call with false.
                        if (((Direction == 0 || Direction == 2) || flag) && doSync1)
                        {
                            string description = (string)Format(GetString(31162), FolderPath1, FolderPath2, GetManagedThreadId(GetCurrentThread()).ToString());
                            Log((string)FormatWithArgs(GetString(31216), new object[] { description, Category, (object)IsSubfolder, getSubscriptionInfo1()
                            }), Logger.loglevel.debug);
                            // The two passes cross their arguments: this pass gets myprop2 with
                            // ownChangeKeys1 before ownChangeKeys2, and the reverse pass gets
                            // myprop1 with the pair swapped.
                            Changes1 = GetChangeCount(SyncFolderItems((ExchangeService)GetService(ServiceAccount1), (ExchangeService)GetService(ServiceAccount2), FolderId1, FolderId2, Is1PublicFolder, Is2PublicFolder, myprop2, ref ownChangeKeys1, ref ownChangeKeys2, ref syncState1, ref moreChanges1, description, flag, true));
                        }
                        ExMixedFoldersService.IncreaseAllowed = true;
                        if ((Direction == 1 || Direction == 2 || flag) && !doSync1)
                        {
                            string description2 = (string)Format(GetString(31312), FolderPath1, FolderPath2, GetManagedThreadId(GetCurrentThread()).ToString());
                            Log((string)FormatWithArgs(GetString(31366), new object[] { description2, Category, (object)IsSubfolder, getSubscriptionInfo1()
                            }), Logger.loglevel.debug);
                            Changes2 = GetChangeCount(SyncFolderItems((ExchangeService)GetService(ServiceAccount2), (ExchangeService)GetService(ServiceAccount1), FolderId2, FolderId1, Is2PublicFolder, Is1PublicFolder, myprop1, ref ownChangeKeys2, ref ownChangeKeys1, ref syncState2, ref moreChanges2, description2, flag, false));
                        }
                        // IncreaseAllowed is set to true after each branch whether or not that
                        // pass ran.
                        ExMixedFoldersService.IncreaseAllowed = true;
                        tickCount = GetTickCount() - tickCount;
                        // The rate is changes per minute. For example, 10 changes over 5000 ms
                        // gives 10*60/5 = 120. It is skipped when nothing synced or no time
                        // elapsed, which avoids dividing by zero.
                        if (syncedChanges1 + syncedChanges2 > 0 && tickCount > 0)
                        {
                            double num3 = (double)((syncedChanges1 + syncedChanges2) * 60) / ((double)tickCount / 1000.0);
                            Log((string)Concat(GetString(31460), num3), Logger.loglevel.debug3);
                            ReportRate(GetOwner(), SMixJobID, Concat(GetString(31460), (object)((double)((syncedChanges1 + syncedChanges2) * 60) / ((double)tickCount / 1000.0))), false, this);
                        }
                    }
                    else
                    {
                        Log((string)GetString(31498), Logger.loglevel.error);
                    }
                }
            }
            catch (ServiceRequestException ex)
            {
                // If the message contains a specific text, both accounts are disconnected so the
                // next call reconnects, and the method returns 0. Any other error is only logged,
                // and the counters are still returned.
                if (ContainsText(GetMessage(ex), GetString(31528)))
                {
                    Log((string)Concat(GetString(31542), ((object)ex).ToString()), Logger.loglevel.error);
                    Disconnect(ServiceAccount1);
                    Disconnect(ServiceAccount2);
                    return 0;
                }
                Log((string)Concat(GetString(31588), ((object)ex).ToString()), Logger.loglevel.error);
            }
            catch (Exception ex2)
            {
                Log((string)Format(GetString(31634), FolderPath1, FolderPath2, ex2.ToString()), Logger.loglevel.error);
            }
            // The result sums both synced-change fields, not just the pass run in this call.
            return syncedChanges1 + syncedChanges2;
        }
    }
}
