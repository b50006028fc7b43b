/*
 * Resolves, for one change reported in a source folder, the UniqueId of its linked counterpart
 * item in the target folder, returning an empty string when no counterpart is found or it has been
 * removed. ChangeProcess starts from the stored link (RetrieveItemId), can confirm it by binding,
 * and can fall back to the item's link property. When lastcheckfolder is set, it either searches
 * the source folder by link key and then SearchMixedFolder, or verifies a known id and drops its
 * stale SQLite row. Unmodified meeting requests and messages with a live counterpart get a new
 * link id, raise MeetingRequestHandling and soft-delete the counterpart. SearchMixedFolder wraps
 * FindMatchingItemUniqueId in a bounded retry loop.
 */
using System.Xml.Serialization;
using System.Data.SQLite;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using ExMixedFolders.Logging;
using ExMixedFolders.Helper;
using System.Threading;
using System.Runtime.CompilerServices;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Userbind makes the method bind the counterpart to confirm it exists, offset is the start
        /// position of the one page searched by link key, and lastcheckfolder enables the final
        /// search or verification stage; the empty string is the "no counterpart" result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ChangeProcess(bool Userbind, FolderId srcMailboxAndfolderid, FolderId targetMailboxAndfolderid, ItemChange ItemChange, ExtendedPropertyDefinition ExMixedFoldersLinkId, int offset, ExchangeService service1, ExchangeService service2, bool lastcheckfolder)
        {
            // The empty string is the sentinel every later branch tests, so code paths that find
            // nothing leave it at "".
            string destid = "";
            string id = null;
            // The id comes from ItemChange.ItemId rather than the Item, because the Item may be
            // null, as the branch below allows.
            ItemId srcitemid = new ItemId(ItemChange.ItemId.UniqueId);
            Item srcitem = ItemChange.Item;
            object linkvalue = null;

            // The RetrieveItemId overload depends on whether the change carries a loaded item;
            // otherwise only the unique id string is available.
            if (srcitem != null)
                destid = RetrieveItemId(targetMailboxAndfolderid, srcMailboxAndfolderid, srcitem);
            else
                destid = RetrieveItemId(targetMailboxAndfolderid, srcMailboxAndfolderid, ItemChange.ItemId.UniqueId);

            try
            {
                // The block runs when either the source item carries the link property or a stored
                // counterpart id exists; otherwise the method goes straight to the final stage.
                if ((srcitem != null && ExMixedFoldersLinkId != null && srcitem.TryGetProperty(ExMixedFoldersLinkId, out linkvalue)) || !string.Equals(destid, ""))
                {
                    Item destitem = null;
                    // With Userbind, a failed IdOnly bind is only logged, leaving destitem null;
                    // the meeting case below then cannot apply.
                    if (Userbind == true)
                    {
                        try
                        {
                            destitem = ExMixedFoldersService.ItemBind(service1, new ItemId(destid), new PropertySet(BasePropertySet.IdOnly), "");
                        }
                        catch (Exception ex)
                        {
                            log(string.Concat("ExchangeHelper.Item.Bind链接的item不存在?错误:", ex.Message), Logger.loglevel.debug3);
                        }

                        if (destitem == null)
                        {
                            log(string.Concat("链接的slave item没有找到 删除他 然后重新复制到从库:", ItemChange.Item?.Subject), Logger.loglevel.debug);
                        }
                    }

                    // Applies only to Create changes whose counterpart bound, with an item that is
                    // unmodified, not a draft and not new, and whose runtime type is exactly
                    // MeetingRequest or MeetingMessage, since the full type name is compared and
                    // subclasses do not match.
                    if ((ItemChange.ChangeType == ChangeType.Create && destitem != null) & Userbind && ItemChange.Item != null && ItemChange.Item.IsUnmodified && !ItemChange.Item.IsDraft && !ItemChange.Item.IsNew && (string.Equals(ItemChange.Item.GetType().FullName, "Microsoft.Exchange.WebServices.Data.MeetingRequest") || string.Equals(ItemChange.Item.GetType().FullName, "Microsoft.Exchange.WebServices.Data.MeetingMessage")))
                    {
                        // The sync id is read before the item is updated, and its Base64 form goes
                        // into the event arguments.
                        byte[] id1class = GetSyncIdSafe(ItemChange.Item);
                        string id2 = Convert.ToBase64String(id1class);

                        Guid g = Guid.NewGuid();
                        // The formatted Guid must be valid Base64 for FromBase64String; a
                        // FormatException here is not caught by the handler below and leaves the
                        // method.
                        string shortGuid = g.ToString(((char)PropertyWhyTs.PropertyConst).ToString());
                        byte[] linkid = Convert.FromBase64String(shortGuid);
                        ItemChange.Item.SetExtendedProperty(this.ExMixedFoldersLinkId, linkid);

                        // The item is saved with its new link id before its search key is read and
                        // the event raised.
                        UpdateItem(ItemChange.Item);
                        object searchkey = null;
                        ItemChange.Item.TryGetProperty(ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.PidTagSearchKey, out searchkey);
                        if (searchkey != null)
                        {
                            // Raised only when the search key exists, carrying the Base64 search
                            // key, the Base64 sync id and the target and source folder ids.
                            MeetingRequestHandling?.Invoke(this, new MeetingRequestEventArgs(Convert.ToBase64String((byte[])searchkey), id2, targetMailboxAndfolderid.UniqueId, srcMailboxAndfolderid.UniqueId));
                        }
                        else
                        {
                            log("pidtagserach找不到", Logger.loglevel.info);
                        }
                        // The change key is recorded against the counterpart's id before that
                        // counterpart is soft-deleted, and the empty return tells the caller no
                        // counterpart remains.
                        SaveChangeKeyByFolderId(srcMailboxAndfolderid.UniqueId, destitem.Id, true);
                        DeleteJobItem(destitem, DeleteMode.SoftDelete);
                        id = "";
                        return id;
                    }
                    // When no stored id exists, the link property value is tried as an item id;
                    // linkvalue can only be set through srcitem, so srcitem is non-null here.
                    if (string.Equals(destid, ""))
                    {
                        if (linkvalue != null)
                        {
                            try
                            {
                                Item item = ExMixedFoldersService.ItemBind(service1, new ItemId(linkvalue.ToString()), new PropertySet(BasePropertySet.IdOnly), "");
                                if (item != null)
                                {
                                    // A link that resolves back to the source item itself is
                                    // rejected, so an item is never its own counterpart; bind
                                    // failures are swallowed and destid stays "".
                                    if (item.Id.UniqueId != srcitem.Id.UniqueId)
                                    {
                                        destid = linkvalue.ToString();
                                        log(string.Format("linked item found by link property"), Logger.loglevel.debug);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    log(string.Format("no linked item and no link property"), Logger.loglevel.debug3);
                }
            }
            catch (ServiceResponseException e)
            {
                if (e.ErrorCode == ServiceError.ErrorItemNotFound)
                    log(string.Format("error skip{0}code:{1}", e.Message, e.ErrorCode.ToString()), Logger.loglevel.debug);
                else
                    log(string.Format("error skip{0}code:{1}", e.Message, e.ErrorCode.ToString()), Logger.loglevel.error);
                destid = "";
            }

            // The final search runs only when no counterpart id is known and the caller asked for
            // the last check.
            bool needlastcheck = (string.Equals(destid, "") & lastcheckfolder);
            if (needlastcheck)
            {
                try
                {
                    // The link key comes from the loaded source item, or else from the items_links
                    // row for the source id, where it is stored as Base64 text.
                    byte[] linkkeyid = null;
                    if (srcitem != null)
                        linkkeyid = GetSyncIdSafe(srcitem);
                    else
                    {
                        object cc = SQLiteHelper.sqlitehelper.ExecuteScalar(string.Format("select linkid from {0} where srcid=@srcid"
                        , ExMixedFoldersService.ServiceExMixedFolders.items_links), new SQLiteParameter("@srcid", ItemChange.ItemId.UniqueId));
                        if (cc != null && cc != System.DBNull.Value)
                        {
                            linkkeyid = Convert.FromBase64String((string)cc);
                        }
                    }

                    // Without a non-empty key the search by link property is skipped and only
                    // SearchMixedFolder below is tried.
                    if (linkkeyid != null && linkkeyid.Length > 0)
                    {
                        var f = new
                        {
                            folder = ExMixedFoldersService.FolderBind(service1, srcMailboxAndfolderid, PropertySet.IdOnly, "")
                        };

                        // Only a single page of up to 100 items from offset is searched, so
                        // matches beyond that page are not seen.
                        var view = new ItemView(100, offset);
                        offset += 100;
                        view.Traversal = ItemTraversal.Shallow;
                        view.PropertySet = new PropertySet(BasePropertySet.IdOnly, this.ExMixedFoldersLinkId);
                        view.OffsetBasePoint = OffsetBasePoint.Beginning;

                        // The link property is compared with the Base64 text of the key, the same
                        // encoding used when reading it from SQLite.
                        var searchFilter1 = new SearchFilter.IsEqualTo(this.ExMixedFoldersLinkId, Convert.ToBase64String(linkkeyid));
                        // FindItems runs under the L3 retry policy, with the Retrying handler
                        // attached just for this call.
                        var rep = RetryFactory.MakeEWSRetryPolicyL3("RetryS3");
                        rep.Retrying += RetryFactory.policy_Retrying;
                        var items = rep.ExecuteAction(() =>
                        f.folder.FindItems(searchFilter1, view));
                        rep.Retrying -= RetryFactory.policy_Retrying;
                        // Several items sharing one link key are only logged at error, with each
                        // subject and sync id, pausing 500 ms per bind; per-item failures are
                        // ignored and destid is not changed here.
                        if (items.Count() > 1)
                        {
                            var cid = srcitem.Subject;
                            log(string.Concat("more than one item having the same linkkeyid:", cid), Logger.loglevel.error);
                            int n = 0;
                            foreach (var item in items)
                            {
                                try
                                {
                                    Thread.Sleep(500);
                                    n++;
                                    var dditem = ExMixedFoldersService.ItemBind(service1, new ItemId(item.Id.UniqueId), new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, this.ExMixedFoldersLinkId), "");
                                    log(string.Concat(n, ":", dditem.Subject), Logger.loglevel.error);
                                    byte[] ddlinkid = GetSyncIdSafe(dditem);
                                    if (ddlinkid != null && ddlinkid.Length > 0)
                                    {
                                        log(string.Concat(n, ":", Convert.ToBase64String(ddlinkid)), Logger.loglevel.debug);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                        // A single match is taken as is; with several, each is rebound and
                        // accepted only if its sync id equals the key byte for byte and
                        // SearchMixedFolder returns that same id. For example, with three matches
                        // where only the second's key matches and the search returns its id,
                        // destid becomes the second item's id.
                        foreach (var item in items)
                        {
                            if (!(items.Count() > 1))
                            {
                                destid = item.Id.UniqueId;
                                break;
                            }
                            Item noneed = ExMixedFoldersService.ItemBind(service1, new ItemId(item.Id.UniqueId), new PropertySet(BasePropertySet.IdOnly, this.ExMixedFoldersLinkId), "");
                            byte[] myitemlinkid = GetSyncIdSafe(noneed);
                            if (myitemlinkid == null)
                            {
                                log(string.Format("linkid of found item not found"), Logger.loglevel.error);
                                continue;
                            }
                            if (!myitemlinkid.SequenceEqual(linkkeyid))
                            {
                                continue;
                            }
                            destid = SearchMixedFolder(srcMailboxAndfolderid, srcitemid, service1, service2);
                            Thread.Sleep(500);
                            if (string.Equals(destid, item.Id.UniqueId))
                            {
                                break;
                            }
                            // A match not confirmed by SearchMixedFolder is discarded so the next
                            // candidate starts from "".
                            destid = "";
                        }
                    }
                }
                catch (System.ArgumentException ex)
                {
                    log("validateguid" + ex.Message, Logger.loglevel.debug);
                    throw;
                }
                catch (Exception ex)
                {
                    if (IsExError(ex))
                        throw;
                    log("validateguid" + ex.Message, Logger.loglevel.error);
                }
                // If the link-key search produced nothing, SearchMixedFolder is tried directly on
                // the source item id.
                if (string.Equals(destid, ""))
                {
                    log(string.Format("serach folder new..."), Logger.loglevel.debug3);
                    destid = SearchMixedFolder(srcMailboxAndfolderid, srcitemid, service1, service2);
                }
            }
            else if (lastcheckfolder)
            {
                try
                {
                    Item destitem = ExMixedFoldersService.ItemBind(service1, new ItemId(destid), new PropertySet(BasePropertySet.IdOnly), "");
                    // A null bind result and an ItemNotFound error, raised directly or inside an
                    // AggregateException, all delete the items_links rows whose srcid equals
                    // destid for the target folder and clear destid.
                    if (destitem == null)
                    {
                        log("change process slave id not found", Logger.loglevel.debug);
                        SQLiteHelper.sqlitehelper.ExecuteNonQuery(string.Format("delete from {0} where srcid=@srcid and destfolderid=@destfolderid"
                        , ExMixedFoldersService.ServiceExMixedFolders.items_links), new SQLiteParameter("@srcid", destid), new SQLiteParameter("@destfolderid", targetMailboxAndfolderid.UniqueId));
                        destid = "";
                    }
                }
                catch (AggregateException e)
                {
                    // Inner exceptions other than ItemNotFound are ignored here, and the known id
                    // is kept.
                    foreach (Exception innerException in e.InnerExceptions)
                    {
                        if (innerException is ServiceResponseException ex)
                        {
                            if (ex.ErrorCode == ServiceError.ErrorItemNotFound)
                            {
                                log("change process slave id not found", Logger.loglevel.debug);
                                SQLiteHelper.sqlitehelper.ExecuteNonQuery(string.Format("delete from {0} where srcid=@srcid and destfolderid=@destfolderid"
                                    , ExMixedFoldersService.ServiceExMixedFolders.items_links), new SQLiteParameter("@srcid", destid), new SQLiteParameter("@destfolderid", targetMailboxAndfolderid.UniqueId));
                                destid = "";
                            }
                        }
                    }
                }
                catch (Microsoft.Exchange.WebServices.Data.ServiceResponseException e)
                {
                    // Other service error codes leave destid unchanged; exception types not caught
                    // here propagate to the caller.
                    if (e.ErrorCode == ServiceError.ErrorItemNotFound)
                    {
                        log("change process slave id not found", Logger.loglevel.debug);
                        SQLiteHelper.sqlitehelper.ExecuteNonQuery(string.Format("delete from {0} where srcid=@srcid and destfolderid=@destfolderid"
                                    , ExMixedFoldersService.ServiceExMixedFolders.items_links), new SQLiteParameter("@srcid", destid), new SQLiteParameter("@destfolderid", targetMailboxAndfolderid.UniqueId));
                        destid = "";
                    }
                }
            }

            id = destid;
            return id;
        }
        /// <summary>
        /// Returns "" at once when NeedPR_SEARCH_KEY is false; otherwise returns the first result
        /// FindMatchingItemUniqueId produces, even an empty one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string SearchMixedFolder(FolderId srcmbandfolder, ItemId comitemid, ExchangeService service1, ExchangeService service2)
        {
            bool flag = NeedPR_SEARCH_KEY;
            string flag2 = "";

            if (flag == false)
            {
                log("pidtag search key not needed", Logger.loglevel.debug3);
                flag2 = "";
                return flag2;
            }
            // ArgumentException is retried until the fifth attempt, which returns ""; a transient
            // server error is retried and rethrown on the fifth; any other service error returns
            // "" at once, so there are at most five attempts.
            for (int num = 1; num <= 10; num++)
            {
                try
                {
                    flag2 = FindMatchingItemUniqueId(srcmbandfolder, comitemid, service1, service2);
                    return flag2;
                }
                catch (ArgumentException ex)
                {
                    log("serach folder by library..." + ex.Message, Logger.loglevel.debug);
                    if (num >= 5)
                    {
                        flag2 = "";
                        return flag2;
                    }
                }
                catch (ServiceResponseException e)
                {
                    if (e.ErrorCode == ServiceError.ErrorInternalServerTransientError)
                    {
                        if (num >= 5) throw;
                    }
                    else
                    {
                        flag2 = "";
                        return flag2;
                    }
                }
                // The wait grows with the attempt number, 1, 2, 3 then 4 seconds, so at most 10
                // seconds are spent waiting before the fifth attempt.
                Thread.Sleep(1000 * num);
            }
            flag2 = "";
            return flag2;
        }
    }
}
