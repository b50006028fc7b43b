/*
 * Works out which Exchange well-known folder a folder is, if any, and searches a folder's
 * soft-deleted items for one item id. On Exchange 2013 and later the folder's WellKnownFolderName
 * property is read directly or loaded with a rebind. For older servers, or when that fails, the
 * code falls back to wellKnownFolderMap, which buildWellKnownFolderMap fills on demand by binding
 * well-known names and recording the ones whose id matches the folder. isWellKnownFolder builds on
 * getWellKnownFolderName, while the soft-deleted search pages through recent items under a retry
 * policy.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using ExMixedFolders.Helper;
using System.Security.Principal;
using System.Configuration;
using Microsoft.Practices.TransientFaultHandling;
using System.IO;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        public bool ForceUpdatedElement
        {
            get
            {
                return fkXSacwBmu;
            }
            set
            {
                fkXSacwBmu = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void buildWellKnownFolderMap(Folder folder)
        {
            // Every WellKnownFolderName value is tried, and each bind is a server round trip, so
            // this runs only when the map has no entry for the folder.
            var folderIds = (WellKnownFolderName[])Enum.GetValues(typeof(WellKnownFolderName));
            foreach (var fname in folderIds)
            {
                // These names are never bound; LocalFailures is skipped only when the requested
                // version is below Exchange 2013.
                if (fname == WellKnownFolderName.ArchiveMsgFolderRoot || fname == WellKnownFolderName.ArchiveInbox || fname == WellKnownFolderName.ArchiveRecoverableItemsRoot || fname == WellKnownFolderName.ArchiveRecoverableItemsDeletions || fname == WellKnownFolderName.ArchiveRecoverableItemsVersions || fname == WellKnownFolderName.ArchiveRecoverableItemsPurges || fname == WellKnownFolderName.SyncIssues || fname == WellKnownFolderName.ConversationHistory || fname == WellKnownFolderName.AdminAuditLogs || fname == WellKnownFolderName.Directory || (fname == WellKnownFolderName.LocalFailures && folder.Service.RequestedServerVersion < ExchangeVersion.Exchange2013))
                    continue;
                // Any failure, such as a folder missing from the mailbox or a failing Add, is
                // swallowed and the loop moves on to the next name.
                try
                {
                    // IdOnly is enough here because only the bound folder's id is compared.
                    var xfolder = ExMixedFoldersService.FolderBind(folder.Service, fname, new PropertySet(BasePropertySet.IdOnly), "");
                    if (xfolder != null && xfolder.Id.UniqueId == folder.Id.UniqueId)
                    {
                        // Only names whose bound id equals this folder's id are recorded.
                        wellKnownFolderMap.Add(xfolder.Id.UniqueId, fname);
                    }
                }
                catch { }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private WellKnownFolderName? getWellKnownFolderName(Folder folder)
        {
            bool errorOccured = false;            
            if (folder.Service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
            {
                // If the property is already loaded, no server call is needed.
                if (folder.GetLoadedPropertyDefinitions().Contains(FolderSchema.WellKnownFolderName))
                {
                    return folder.WellKnownFolderName;
                }
                else
                {
                    try
                    {
                        // The rebind requests only the one property that is needed.
                        var nfolder = ExMixedFoldersService.FolderBind(folder.Service, folder.Id, new PropertySet(FolderSchema.WellKnownFolderName), "");
                        return nfolder.WellKnownFolderName;
                    }
                    catch { errorOccured = true; }
                }
            }
            else
            {
                errorOccured = true;
            }
            
            if (errorOccured)
            {
                // Where is deferred, so the query runs again at First and sees entries added by
                // buildWellKnownFolderMap.
                var wkft = wellKnownFolderMap.Where(a => a.Key == folder.Id.UniqueId);
                if (wkft.Count() == 0)
                {
                    buildWellKnownFolderMap(folder);                    
                }
                try
                {
                    // First throws when the map still has no entry for this id, which sends
                    // control to the catch.
                    return wkft.First().Value;
                }
                catch
                {
                    // FolderId.FolderName holds a well-known name only if the id was created from
                    // one; otherwise the result is null.
                    return folder.Id.FolderName;
                }
            }
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool isWellKnownFolder(Folder folder, WellKnownFolderName wellKnownFolderName)
        {
            // This starts as true, so servers below Exchange 2013 go straight to the fallback
            // lookup.
            bool errorOccured = true;
            if (folder.Service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
            {
                try
                {
                    // Reading a property that was not loaded throws in the managed API, and
                    // getWellKnownFolderName can then load it or use the map.
                    WellKnownFolderName? foldername = folder.WellKnownFolderName;
                    return wellKnownFolderName == foldername;
                }
                catch
                {
                    errorOccured = true;
                }
            }
            if (errorOccured)
            {
                WellKnownFolderName? foldername = getWellKnownFolderName(folder);
                return wellKnownFolderName == foldername;
            }
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Item FindDeletedObjectInSoftDeletedObjects( string id, Folder folder, ItemTraversal it = ItemTraversal.SoftDeleted)
        {
            // The view starts at offset 0 and returns pages of up to 10 items.
            var view = new ItemView(10, 0);
            view.Traversal = it;
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, ItemSchema.LastModifiedTime, ExMixedFoldersLinkId, ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.PidTagSearchKey);
            view.OffsetBasePoint = OffsetBasePoint.Beginning;
            view.OrderBy.Add(ItemSchema.LastModifiedTime, SortDirection.Descending);
            // Only items modified within the last 24 hours by the local clock are searched, so an
            // older soft-deleted item is not found.
            SearchFilter sf = new SearchFilter.IsGreaterThan(ItemSchema.LastModifiedTime, DateTime.Now.AddDays(-1));
            // A call is retried up to 10 times, 1.5 seconds apart, for errors that
            // EWSRetryStrategy treats as transient.
            var roption = new RetryPolicy<EWSRetryStrategy>(10, TimeSpan.FromSeconds(1.5));
            roption.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;
            FindItemsResults<Item> findResults;
            do
            {
                findResults = roption.ExecuteAction(() => folder.FindItems(sf, view));
                foreach (var xresult in findResults)
                {
                    if (xresult.Id.UniqueId == id)
                    {
                        WriteLog("FindDelItem ItemId " + xresult.Id.UniqueId + " " + SearchKeyHex(xresult), Logger.loglevel.debug);
                        return xresult;
                    }
                }
                // The offset moves to the next page; for example, after the first page
                // NextPageOffset is 10.
                if (findResults.NextPageOffset.HasValue)
                {
                    view.Offset = findResults.NextPageOffset.Value;
                }
            } while (findResults.MoreAvailable);
            roption.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;
            // The result is null when no page contains an item with the given id.
            return null;
        }
    }
}
