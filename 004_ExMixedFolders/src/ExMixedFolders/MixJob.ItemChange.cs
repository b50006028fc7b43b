/*
 * Mirrors one change event from a source folder into its linked "mixed" folder on a second
 * Exchange service, or handles the linked copy when the source changes. Control first runs through
 * filters that return early: service stopped, received items in incremental mode, encrypted items,
 * meeting rules, and delete permissions. It then branches on the change type. A Delete removes or
 * touches the linked copy, a ReadFlagChange copies IsRead, and a Create or Update copies the item
 * by MIME import or, failing that, by a per-type property copy. After a copy it writes or restores
 * the link id on both items, updates counters under locks, applies categories and subject
 * prefixes, and records change keys; anything thrown and not handled inside goes to
 * HandleMixException.
 */
using ExMixedFolders.EWS_Proxy;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using System;
using System.Linq;
using System.Text;
using System.Net;
using Microsoft.Exchange.WebServices.Data;
using System.Runtime.CompilerServices;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Handles a single ItemChange read from thisFolderId on thisService and reflects it into
        /// mixedFolderId on service2. thisIsPublic and mixedIsPublic pick which rules apply.
        /// newItems is raised when a copy is created or a read flag is synced, and itemsCount is
        /// only read for log text. Results are reported only through logs, the shared counters,
        /// InErrorState and NeedMoveFoldersToOffline, never by a return value. NoInlining stops the
        /// JIT from inlining the method into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void n_IItemChange(ExchangeService thisService, ExchangeService service2,
            FolderId thisFolderId, FolderId mixedFolderId, ExtendedPropertyDefinition extPropDef,
            string thisMailboxAddress, bool thisIsPublic, bool mixedIsPublic, PropertySets pss, ref int newItems,
            ref int itemsCount, ItemChange itemChange)
        {
            // isListMixed marks that the MIME-import path produced the copy. oldAppByForwarding
            // marks that a new copy was made, so the source link still has to be copied onto it.
            // mixIsRecievedAndMixing is only computed when Incremental or Forwarding is on.
            bool isListMixed; bool oldAppByForwarding; bool mixIsRecievedAndMixing;
            // The running flag is checked once, before any bind or write, so a stop request skips
            // the whole event and not just part of it.
            if (!ExMixedFoldersService.service_is_running) return;
            // Both parameters are reassigned to what CloneEx returns, so every later call in this
            // method, including the local functions, uses those returned instances and not the
            // caller's arguments.
            thisService = thisService.CloneEx();
            service2 = service2.CloneEx();
            isListMixed = false;
            oldAppByForwarding = false;
            mixIsRecievedAndMixing = false;
            // An empty LinkId means no linked copy is known. ChangeProcess fills it, and later the
            // code compares it with "" to choose between creating a new copy and updating the
            // existing one.
            string LinkId = "";
            // Holds "Item" until the runtime type name of the changed item is known further down,
            // so log lines written earlier still name something.
            string thisItemClass = "Item";
            // TMixIsRecievedAndMixing is called first. MixAllAsReceived is only read when that
            // call returns false, and either one makes the flag true.
            if (Incremental || Forwarding)
                mixIsRecievedAndMixing = MixJob.docExMixedFunctions.TMixIsRecievedAndMixing(itemChange.Item) || MixAllAsReceived;

            // Touches a linked copy by binding only its id and propForceWrite, then writing
            // "ForceWrite->" followed by its current change key. The value is built from the
            // change key at bind time, so a write after the key has moved stores new data. Callers
            // save the result with UpdateItem, and on a conflict they call this again to pick up a
            // fresh change key.
            Item BindForceWrite(string itemId)
            {
                Item forceWriteItem = ExMixedFoldersService.ItemBind(service2, new ItemId(itemId),
                    new PropertySet(BasePropertySet.IdOnly, ExProperties.propForceWrite), "");
                forceWriteItem.SetExtendedProperty(ExProperties.propForceWrite, "ForceWrite->" + forceWriteItem.Id.ChangeKey);
                return forceWriteItem;
            }

            // Every exception not caught by an inner handler, including the many rethrows below,
            // ends in HandleMixException at the bottom, and the method then returns normally.
            try
            {
                // In incremental mode a non-delete event for an item classed as received is not
                // mixed. For an Update, any copy made earlier is removed so the mixed folder no
                // longer holds it. A Create just ends here.
                if (this.Incremental && itemChange.ChangeType != Microsoft.Exchange.WebServices.Data.ChangeType.Delete)
                {
                    if (mixIsRecievedAndMixing)
                    {
                        string _serr = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                        Log($@"NON EXISTING ITEM {_serr}", Logger.loglevel.debug);
                        if (itemChange.ChangeType == Microsoft.Exchange.WebServices.Data.ChangeType.Update)
                        {
                            DeleteLinkedItem(mixedFolderId, thisFolderId, itemChange, null, service2, thisService, mixedIsPublic);
                        }
                        return;
                    }
                }

                // Encrypted items are never copied. If the check itself throws, the event is also
                // dropped, with an error log instead of a rethrow, so it never reaches
                // HandleMixException.
                try
                {
                    if (MixJob.docExMixedFunctions.TIsEncrypted(itemChange.Item))
                    {
                        Log("Encrypted item was skipped at mix.", Logger.loglevel.debug);
                        return;
                    }
                }
                catch
                {
                    Log($@"TIsEncrypted ERR!", Logger.loglevel.error);
                    return;
                }

                // The SyncOnlyRespondedRequests test in the else-if below only runs when this
                // condition is false, meaning SkipMeetingItems is off or the change is a Delete.
                // With SkipMeetingItems on and a non-delete change, responded requests are never
                // checked.
                if (SkipMeetingItems && itemChange.ChangeType != Microsoft.Exchange.WebServices.Data.ChangeType.Delete)
                {
                    if (itemChange.Item != null && MixJob.docExMixedFunctions.IsMeeting(itemChange.Item))
                    {
                        string _id = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                        Log($"Meeting Item was skipped at mix \r\n'{_id}'.", Logger.loglevel.info);
                        return;
                    }
                }
                else if (SyncOnlyRespondedRequests && itemChange.Item != null && MixJob.docExMixedFunctions.IsMeeting(itemChange.Item) && MixJob.docExMixedFunctions.GetInReplyTo(itemChange.Item))
                {
                    string _id = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                    Log($"Responsed meeting Item was skipped at mix \r\n'{_id}'.", Logger.loglevel.info);
                    return;
                }

                // Only GetIsFromMe is tested here, with no IsMeeting check, so with this setting
                // on, any non-delete item for which GetIsFromMe is true is skipped, whatever its
                // type.
                if (SkipOwnMeetingItems && itemChange.ChangeType != Microsoft.Exchange.WebServices.Data.ChangeType.Delete)
                {
                    if (MixJob.docExMixedFunctions.GetIsFromMe(itemChange.Item))
                    {
                        string _id = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                        Log($"Responsed remains of meeting Item was skipped at mix \r\n'{_id}'.", Logger.loglevel.info);
                        return;
                    }
                }

                // Delete events never carry a usable item body here. The branch either refuses the
                // delete, keeps the copy and touches it, or removes the linked copy.
                if (itemChange.ChangeType == Microsoft.Exchange.WebServices.Data.ChangeType.Delete)
                {
                    // On bool operands, & evaluates both sides but gives the same result as &&.
                    // The Delete1 setting blocks deletes when the mixed side is public, and
                    // Delete2 blocks them when it is not.
                    if (DontAllowDelete1 & mixedIsPublic)
                    {
                        Log($@"Backward SkipDelete1", Logger.loglevel.info);
                        return;
                    }
                    if (DontAllowDelete2 && !mixedIsPublic)
                    {
                        Log($@"Forward SkipDelete2", Logger.loglevel.info);
                        return;
                    }
                    // The two checks above have already returned for their settings, so by this
                    // point skipDelete is true only when the source is public and the mixed side
                    // is not.
                    bool skipDelete = (thisIsPublic && !mixedIsPublic) || (DontAllowDelete1 & mixedIsPublic) || (DontAllowDelete2 && !mixedIsPublic);
                    if (skipDelete)
                    {
                        if (thisIsPublic)
                            Log($@"Mixes public folder, skipDelete", Logger.loglevel.debug);
                        else if (DontAllowDelete1 & mixedIsPublic)
                            Log($@"Backward SkipDelete1", Logger.loglevel.info);
                        else if (DontAllowDelete2 && !mixedIsPublic)
                            Log($@"Forward SkipDelete2", Logger.loglevel.info);

                        // Instead of deleting, the linked copy is found through ChangeProcess
                        // (with no extended property definition) and rewritten through
                        // BindForceWrite, so it stays in the mixed folder with a newer
                        // modification. An empty id means there is no copy, so nothing is touched.
                        try
                        {
                            var otherItemId = ChangeProcess(false, mixedFolderId, thisFolderId, itemChange,
                                         null, 0, service2, thisService, true);
                            if (otherItemId != "")
                            {
                                Item otherItem = BindForceWrite(otherItemId);
                                try
                                {
                                    UpdateItem(otherItem);
                                }
                                catch (ServiceResponseException ex1)
                                {
                                    // An irresolvable conflict means the change key in the bound
                                    // item is stale. The item is bound again and saved once more.
                                    // A second failure, or any other error code, goes to the catch
                                    // below.
                                    if (ex1.ErrorCode == ServiceError.ErrorIrresolvableConflict)
                                    {
                                        Log($@"CATCH skipDelete conflict {thisItemClass} {ex1.Message}", Logger.loglevel.debug);
                                        otherItem = BindForceWrite(otherItemId);
                                        UpdateItem(otherItem);
                                    }
                                    else
                                        throw;
                                }
                            }
                        }
                        catch (Exception ex12)
                        {
                            // Errors while touching are logged and not rethrown, and the method
                            // still returns, so the delete event counts as handled either way.
                            Log($@"CATCH skipDelete {thisItemClass} {ex12}", Logger.loglevel.error);
                        }

                        return;
                    }

                    // A normal delete removes the linked copy. A failure is logged here and
                    // rethrown, so HandleMixException also sees it.
                    try
                    {
                        DeleteLinkedItem(mixedFolderId, thisFolderId, itemChange, null, service2, thisService, mixedIsPublic);
                    }
                    catch
                    {
                        Log($@"ERR while deleting linked item", Logger.loglevel.error);
                        throw;
                    }
                }
                else if (itemChange.ChangeType == Microsoft.Exchange.WebServices.Data.ChangeType.ReadFlagChange)
                {
                    if (Properties.Settings.Default.DontSyncReadFlags)
                    {
                        Log($@"ReadFlagChange skipped", Logger.loglevel.info);
                        return;
                    }
                    if (Properties.Settings.Default.DontSyncPublicReadFlags && (Is1PublicFolder || Is2PublicFolder))
                    {
                        Log($@"ReadFlagChange skipped for public folder", Logger.loglevel.info);
                        return;
                    }
                    if (thisIsPublic && !mixedIsPublic)
                    {
                        Log($@"ReadFlagChange skipped for public source", Logger.loglevel.debug);
                        return;
                    }

                    Item sourceItem;
                    try
                    {
                        // The source is bound with its id only, plus Subject when detailed logging
                        // is on. The bind exists only to learn its runtime type and to describe it
                        // in the log. A failed bind is rethrown.
                        PropertySet sourcePropertySet = new PropertySet(BasePropertySet.IdOnly);
                        if (Properties.Settings.Default.LogDetails > 1)
                            sourcePropertySet.Add(ItemSchema.Subject);
                        sourceItem = ExMixedFoldersService.ItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId), sourcePropertySet, "");
                    }
                    catch
                    {
                        Log($@"ERR processing ReadFlagChange event", Logger.loglevel.error);
                        throw;
                    }

                    // The match is on the exact runtime type name, so a MeetingRequest picks its
                    // own branch even though it is also a MeetingMessage.
                    string sourceType = sourceItem.GetType().Name;

                    // Binds the linked copy through the given delegate, sets IsRead to the flag
                    // carried by the event, and saves it. A failure in either the bind or the save
                    // is logged with the source type and rethrown.
                    void SyncReadFlag(Func<EmailMessage> bind)
                    {
                        EmailMessage message;
                        try
                        {
                            message = bind();
                        }
                        catch
                        {
                            Log($@"ERR binding {sourceType} for ReadFlagChange", Logger.loglevel.error);
                            throw;
                        }
                        message.IsRead = itemChange.IsRead;
                        try
                        {
                            UpdateItem(message);
                        }
                        catch
                        {
                            Log($@"ERR saving {sourceType} for ReadFlagChange", Logger.loglevel.error);
                            throw;
                        }
                    }

                    // The linked copy id is looked up with extPropDef here, unlike the delete
                    // path, which passes null. An empty result means there is no copy, so nothing
                    // is updated and nothing is logged.
                    LinkId = ChangeProcess(false, mixedFolderId, thisFolderId, itemChange, extPropDef, 0, service2, thisService, true);
                    if (LinkId != "")
                    {
                        if (sourceType == nameof(EmailMessage))
                        {
                            SyncReadFlag(() => ExMixedFoldersService.EmailMessageBind(service2, new ItemId(LinkId), pss.lPropertyNames0, ""));
                            // Each email and meeting-type read-flag sync adds one to newItems. The
                            // PostItem fallback below does not add to it.
                            newItems = newItems + 1;
                        }
                        else if (sourceType == nameof(MeetingResponse))
                        {
                            SyncReadFlag(() => ExMixedFoldersService.MeetingResponseBind(service2, new ItemId(LinkId), pss.lPropertyNames0, ""));
                            newItems = newItems + 1;
                        }
                        else if (sourceType == nameof(MeetingCancellation))
                        {
                            SyncReadFlag(() => ExMixedFoldersService.MeetingCancellationBind(service2, new ItemId(LinkId), pss.lPropertyNames0, ""));
                            newItems = newItems + 1;
                        }
                        else if (sourceType == nameof(MeetingRequest))
                        {
                            SyncReadFlag(() => ExMixedFoldersService.MeetingRequestBind(service2, new ItemId(LinkId), pss.lPropertyNames0, ""));
                            newItems = newItems + 1;
                        }
                        else if (sourceType == nameof(MeetingMessage))
                        {
                            SyncReadFlag(() => ExMixedFoldersService.MeetingMessageBind(service2, new ItemId(LinkId), pss.lPropertyNames0, ""));
                            newItems = newItems + 1;
                        }
                        else if (sourceType != nameof(Appointment) && sourceType != nameof(Microsoft.Exchange.WebServices.Data.Task) && sourceType != nameof(ContactGroup))
                        {
                            PostItem mixedPost;
                            try
                            {
                                mixedPost = ExMixedFoldersService.PostItemBind(service2, new ItemId(LinkId), pss.lPropertyNames0, "");
                            }
                            catch
                            {
                                Log($@"ERR binding post {sourceType} for ReadFlagChange", Logger.loglevel.error);
                                throw;
                            }
                            mixedPost.IsRead = itemChange.IsRead;
                            try
                            {
                                UpdateItem(mixedPost);
                            }
                            catch
                            {
                                Log($@"ERR saving {sourceType} for ReadFlagChange", Logger.loglevel.error);
                                throw;
                            }
                        }

                        // With detailed logging on, the log line also carries the description from
                        // GetItemLastModifTime and the new IsRead value. That is why Subject was
                        // added to the source bind above.
                        if (Properties.Settings.Default.LogDetails > 1)
                        {
                            string sourceDescription = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(sourceItem);
                            Log($@"Sync read flag item ReadFlagChange... {sourceType} {sourceDescription} {itemChange.IsRead}", Logger.loglevel.info);
                        }
                        else
                        {
                            Log($@"Sync read flag item ReadFlagChange... {sourceType}", Logger.loglevel.info);
                        }
                    }
                }
                else if (itemChange.ItemId != null)
                {
                    ItemId mixed_id = null;
                    // Without the item's properties nothing can be copied. The job is marked as in
                    // error, and the method returns without throwing.
                    if (itemChange.Item == null)
                    {
                        InErrorState = true;
                        Log($@"LOGERR4215125 {ShortMixID()}, NO ITEM:{itemsCount}", Logger.loglevel.error);
                        return;
                    }
                    // Items rejected by the envelope or category filters are not copied. If an
                    // Update makes an item fail a filter, its earlier copy is deleted so the two
                    // folders stay consistent.
                    if (!IsValidEnvelope(itemChange.Item) || !IsIncludedByCategory(itemChange.Item))
                    {
                        if (itemChange.ChangeType == Microsoft.Exchange.WebServices.Data.ChangeType.Update)
                        {
                            DeleteLinkedItem(mixedFolderId, thisFolderId, itemChange, null, service2, thisService, mixedIsPublic);
                        }
                        return;
                    }

                    thisItemClass = itemChange.Item.GetType().Name;
                    // The age limit only applies to single appointments, and it compares the End
                    // time, not the modification time. For example, with a limit of 1 March, an
                    // appointment ending on 28 February is skipped. Recurring appointments and
                    // other item types pass through.
                    if (MinModificationTime.HasValue && thisItemClass == nameof(Appointment))
                    {
                        Appointment sourceAppointment = (Appointment)itemChange.Item;
                        if (sourceAppointment.AppointmentType == AppointmentType.Single)
                        {
                            if (sourceAppointment.End < MinModificationTime.Value)
                            {
                                Log($@"Item older than {MinModificationTime.Value} was skipped '{MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item)}'.", Logger.loglevel.info);
                                return;
                            }
                        }
                    }

                    // Reading a property that was not loaded throws in the EWS managed API. The
                    // guard keeps a missing subject from stopping the copy, and only a debug log
                    // is written.
                    try
                    {
                        if (itemChange.Item.Subject == null)
                            Log($@"Item without subject, NO:{itemsCount}", Logger.loglevel.debug);
                    }
                    catch (Exception ex)
                    {
                        Log($@"ERR reading subject {ex.Message}", Logger.loglevel.debug);
                    }

                    // This is true when Direction is 2, when both folders are public, when
                    // Direction is 0 and the mixed side is public, or when Direction is 1 and the
                    // mixed side is not. Example: Direction 1, both private: the left part is
                    // false and the right part is true, so the result is true. Example: Direction
                    // 0, source public and mixed private: both parts are false.
                    bool backwardLink = !(Direction != 2 && !(thisIsPublic & mixedIsPublic) && !(Direction == 0 & mixedIsPublic)) || Direction == 1 && !mixedIsPublic;
                    LinkId = ChangeProcess(backwardLink, mixedFolderId, thisFolderId, itemChange, extPropDef, 0, service2, thisService, true);

                    // For a Create, a public source with a private target never produces a copy.
                    // Otherwise an orphaned item loses its link so that it is copied anew.
                    if (itemChange.ChangeType == Microsoft.Exchange.WebServices.Data.ChangeType.Create)
                    {
                        // A new item in a public source feeding a private target is handled and
                        // then removed. It is deleted as an orphan, or the linked copy is touched,
                        // or the unlinked source is deleted. The block always returns.
                        if (thisIsPublic && !mixedIsPublic)
                        {
                            Log($@"Create event in public source", Logger.loglevel.debug);
                            try
                            {
                                // Meetings are exempt from the orphan test. An orphan loses every
                                // link entry for its id in the source folder and is soft-deleted.
                                // No return follows, so the LinkId check below still runs for it.
                                if (!MixJob.docExMixedFunctions.IsMeeting(itemChange.Item) && IsOrphanedItem(itemChange.Item, thisService, thisFolderId, service2, mixedFolderId, false))
                                {
                                    Log($@"Orphaned item '{MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item)}' will be deleted.", Logger.loglevel.info);
                                    int removedLinks = ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkRemoveAll(itemChange.ItemId.UniqueId, thisFolderId.UniqueId);
                                    Log($@"Links removed for '{MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item)}': {removedLinks}", Logger.loglevel.info);
                                    DeleteItemById(thisService, itemChange.ItemId, DeleteMode.SoftDelete);
                                }

                                // When a copy exists it is touched. The source is then
                                // soft-deleted if it is a meeting or if SetMeetingAsAppointment is
                                // on; the second test checks only the setting and not the item
                                // type. NeedMoveFoldersToOffline is set once the touch succeeds.
                                if (LinkId != "")
                                {
                                    try
                                    {
                                        Item otherItem = BindForceWrite(LinkId);
                                        try
                                        {
                                            UpdateItem(otherItem);
                                            if (MixJob.docExMixedFunctions.IsMeeting(itemChange.Item))
                                            {
                                                Log("Meeting item is deleted at source", Logger.loglevel.debug);
                                                DeleteItemById(thisService, itemChange.ItemId, DeleteMode.SoftDelete);
                                            }
                                            else if (SetMeetingAsAppointment)
                                            {
                                                Log("SetMeetingAsAppointment && item is Appointment", Logger.loglevel.debug);
                                                DeleteItemById(thisService, itemChange.ItemId, DeleteMode.SoftDelete);
                                            }
                                            else
                                            {
                                                Log("Linked item touched", Logger.loglevel.debug);
                                            }
                                            NeedMoveFoldersToOffline = true;
                                        }
                                        catch (ServiceResponseException ex1)
                                        {
                                            // On a stale change key the copy is bound again and
                                            // saved once. The offline flag is set just as on the
                                            // direct path, and any other error code is rethrown to
                                            // the catch below.
                                            if (ex1.ErrorCode == ServiceError.ErrorIrresolvableConflict)
                                            {
                                                Log($@"CATCH conflict {thisItemClass} {ex1.Message}", Logger.loglevel.debug);
                                                otherItem = BindForceWrite(LinkId);
                                                UpdateItem(otherItem);
                                                Log("Linked item touched", Logger.loglevel.debug);
                                                NeedMoveFoldersToOffline = true;
                                            }
                                            else
                                                throw;
                                        }
                                    }
                                    catch (Exception ex12)
                                    {
                                        if (!IsExError(ex12))
                                            Log($@"CATCH skipDelete {thisItemClass} {ex12}", Logger.loglevel.error);
                                    }
                                    return;
                                }

                                // No copy exists, so the link entry for this source item is
                                // removed and the source itself is soft-deleted.
                                ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(itemChange.ItemId.UniqueId, thisFolderId.UniqueId);
                                Log($@"Unlinked item '{MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item)}' is deleted at source.", Logger.loglevel.info);
                                DeleteItemById(thisService, itemChange.ItemId, DeleteMode.SoftDelete);
                            }
                            catch (ServiceResponseException ex)
                            {
                                if (ex.ErrorCode == ServiceError.ErrorItemNotFound)
                                {
                                    Log($@"Source item not found", Logger.loglevel.debug);
                                }
                            }
                            catch (Exception e)
                            {
                                // Errors that IsExError accepts are passed up to
                                // HandleMixException. All others are logged and dropped.
                                if (IsExError(e)) throw;

                                Log($@"CATCH1111 {e}", Logger.loglevel.debug);
                                Log($@"LOG412 {e.Message}", Logger.loglevel.info);
                            }
                            return;
                        }

                        // A non-meeting orphan in a private source has its link cleared. With
                        // LinkId empty, the code below creates a fresh copy instead of updating
                        // the old one.
                        if (!MixJob.docExMixedFunctions.IsMeeting(itemChange.Item) && IsOrphanedItem(itemChange.Item, thisService, thisFolderId, service2, mixedFolderId, true))
                        {
                            Log($@"Link dropped, item will be mixed anew", Logger.loglevel.info);
                            LinkId = "";
                        }
                    }
                    else if (thisIsPublic && !mixedIsPublic)
                    {
                        if (!string.IsNullOrEmpty(LinkId))
                        {
                            Log($@"Touch linked item", Logger.loglevel.debug);
                            try
                            {
                                Item otherItem = BindForceWrite(LinkId);
                                UpdateItem(otherItem);
                                NeedMoveFoldersToOffline = true;
                            }
                            catch (Exception ex12)
                            {
                                Log($@"CATCH skipDelete {thisItemClass} {ex12}", Logger.loglevel.info);
                                throw;
                            }
                        }
                        else
                        {
                            Log($@"Linked item not found", Logger.loglevel.info);
                            Log($@"Item '{MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item)}' is deleted at source.", Logger.loglevel.info);
                            DeleteItemById(thisService, itemChange.ItemId, DeleteMode.SoftDelete);
                        }
                        return;
                    }

                    // When the copy's LastModifiedTime equals the source's, no data is copied;
                    // only the link is checked. A missing link property, or one whose Base64 form
                    // differs from what the link store holds for LinkId, is rebuilt by
                    // RestoreLink, and an empty link is only logged. Example: both items show
                    // 10:00:00, so the method returns after this check.
                    try
                    {
                        if (LinkId != "")
                        {
                            // With Direction above 2 the time comparison is skipped, so every
                            // event copies the item again.
                            if (!(Direction > 2))
                            {
                                Item itm = ExMixedFoldersService.ItemBind(service2, new ItemId(LinkId), new PropertySet(BasePropertySet.IdOnly, ItemSchema.LastModifiedTime, ExMixedFoldersLinkId), "");

                                if (itm.LastModifiedTime == itemChange.Item.LastModifiedTime)
                                {
                                    string __strou = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                                    byte[] __LinkId = GetSyncIdSafe(itm);
                                    if (__LinkId == null)
                                    {
                                        var __itm = ExMixedFoldersService.ItemBind(thisService, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(itemChange.ItemId.UniqueId), new PropertySet(ExMixedFoldersLinkId), "");
                                        RestoreLink(__itm, itm, thisFolderId, mixedFolderId);
                                        Log($@"Link restored by Incremental||direction=2 SourceItem[{__strou}] {thisItemClass} LastModifiedTime {itm.LastModifiedTime}, SrcItemLastModifiedTime {itemChange.Item.LastModifiedTime} {thisMailboxAddress}", Logger.loglevel.info);
                                    }
                                    else if (__LinkId != null && __LinkId.Length != 0)
                                    {
                                        if (Convert.ToBase64String(__LinkId) != ExMixedFoldersService.ServiceExMixedFolders.items_links.GetLinkId(LinkId))
                                        {
                                            var __itm = ExMixedFoldersService.ItemBind(thisService, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(itemChange.ItemId.UniqueId), new PropertySet(ExMixedFoldersLinkId), "");
                                            RestoreLink(__itm, itm, thisFolderId, mixedFolderId);
                                            Log($@"Link restored by Incremental||direction=2 Moved SourceItem[{__strou}] {thisItemClass} LastModifiedTime {itm.LastModifiedTime}, SrcItemLastModifiedTime {itemChange.Item.LastModifiedTime} {thisMailboxAddress}", Logger.loglevel.info);
                                        }
                                    }
                                    else
                                    {
                                        Log($@"Link is empty SourceItem[{__strou}] {thisItemClass} LastModifiedTime {itm.LastModifiedTime}, SrcItemLastModifiedTime {itemChange.Item.LastModifiedTime} {thisMailboxAddress}", Logger.loglevel.info);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                    catch (ServiceResponseException e)
                    {
                        if (e.ErrorCode == ServiceError.ErrorItemNotFound)
                        {
                            ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(itemChange.ItemId.UniqueId, mixedFolderId.UniqueId);
                            LinkId = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure during the time check is logged at debug level and
                        // does not stop the copy.
                        string itemId = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                        Log($@"Err while checking last modif of Item {itemId} ({thisItemClass}): {ex.Message}", Logger.loglevel.debug);
                    }

                    // This is false only when reminders are to be removed, the target is public,
                    // and the source has a reminder. That case then skips MIME import and uses the
                    // property path, which clears the reminder explicitly.
                    bool reminderCondition = !(RemoveReminders & mixedIsPublic) || !MixJob.docExMixedFunctions.GetIsReminderSet(itemChange.Item);

                    // Email, post and meeting messages that already have a copy are not
                    // MIME-imported when either service requests an Exchange 2010 version up to
                    // SP2 and the job includes a public folder. They are updated property by
                    // property instead.
                    if ((itemChange.Item is EmailMessage || itemChange.Item is PostItem) || itemChange.Item is MeetingMessage)
                    {
                        if (!string.IsNullOrEmpty(LinkId))
                        {
                            if ((thisService.RequestedServerVersion >= ExchangeVersion.Exchange2010 && thisService.RequestedServerVersion <= ExchangeVersion.Exchange2010_SP2) ||
                                (service2.RequestedServerVersion >= ExchangeVersion.Exchange2010 && service2.RequestedServerVersion <= ExchangeVersion.Exchange2010_SP2))
                            {
                                if (Is1PublicFolder || Is2PublicFolder)
                                    reminderCondition = false;
                            }
                        }
                    }

                    // Meetings that are turned into plain appointments must use the property path,
                    // because that is where EntourageCopyAppPropsMeetingAsAppointments runs.
                    if (!SkipMeetingItems && SetMeetingAsAppointment && MixJob.docExMixedFunctions.IsMeeting(itemChange.Item)) reminderCondition = false;
                    // MIME import is used only when reminderCondition holds, the item is not a
                    // forwarded received one, CanCopyByMime accepts the two services, AllowFTS is
                    // on, and no organizer is to be added to appointments.
                    if (reminderCondition && (!(Forwarding & mixIsRecievedAndMixing) && MixJob.docExMixedFunctions.CanCopyByMime(thisService, service2) && AllowFTS && !AddOrganizer2Appointments))
                    {
                        // The flag is set before the attempt and put back to false on every
                        // failure below, so the property path then handles the same event.
                        isListMixed = true;
                        EmptyAppointmentProperties(itemChange.Item, mixedIsPublic);
                        byte[] sEmlx = null;
                        // A timeout while loading the source MIME drops this event with an info
                        // log. Every other error goes to HandleMixException. A null result means
                        // there is nothing to import, so the property path runs.
                        try
                        {
                            sEmlx = LoadCopyItemIfChanged(thisService, itemChange.ItemId);
                        }
                        catch (Exception e)
                        {
                            if (e.Message.Contains("timed out"))
                            {
                                Log($@"IGNORED {thisMailboxAddress}", Logger.loglevel.info);
                                return;
                            }
                            throw;
                        }
                        if (sEmlx != null)
                        {
                            CreateActionType chType;
                            // Stays at the current time unless the existing copy can be bound and
                            // GetChangeKeyLastModifiedTimestamp supplies a value. A failed bind
                            // keeps the current time and is only logged.
                            DateTime changeKeyLastModTime = DateTime.Now;
                            // With no copy the import creates one, and oldAppByForwarding asks for
                            // the source link to be written onto it later.
                            if (LinkId == "")
                            {
                                chType = CreateActionType.CreateNew; oldAppByForwarding = true;
                            }
                            else
                            {
                                chType = CreateActionType.Update;
                                try
                                {
                                    var list = ExMixedFoldersService.ItemBind(service2, new ItemId(LinkId), new PropertySet(BasePropertySet.IdOnly, ExProperties.propPidTagLastModificationTime,
                                        ExProperties.propVersion, ItemSchema.IsReminderSet), "");
                                    changeKeyLastModTime = GetChangeKeyLastModifiedTimestamp(itemChange.Item, list);
                                }
                                catch
                                {
                                    Log($@"Err while ChangeKeyCompare for meeting item", Logger.loglevel.debug);
                                }
                            }
                            try
                            {
                                // The running total is kept in megabytes under its own lock,
                                // because several jobs can add to it. Example: 3,145,728 bytes
                                // adds 3.0.
                                lock (exportedSizeLock)
                                {
                                    ExportedMegabytes += (long)sEmlx.Length / 1024d / 1024d;
                                }
                                // When updating, the import must give back the same UniqueId as
                                // the existing copy. Any other id throws, and the catch below
                                // sends the event to the property path.
                                mixed_id = (ItemId)MixJob.docExMixedFunctions.ImportExchangeMimeContent(service2, mixedFolderId, chType, LinkId, sEmlx);
                                if (LinkId != "")
                                {
                                    if (LinkId != mixed_id.UniqueId) throw new Exception("ERR CASE");
                                    // After an update import, the copy is bound again with the
                                    // meeting and version properties, GetChangeKey is applied, and
                                    // extPropDef is removed. Appointments are saved through
                                    // UpdateItem, after PrepareMeetingCopy for meetings. Other
                                    // items go through MoveItem with NeverOverwrite.
                                    if (chType == CreateActionType.Update)
                                    {
                                        PropertySet IDPropertySet = new PropertySet(BasePropertySet.IdOnly, AppointmentSchema.IsMeeting,
                                            ExProperties.propPidTagLastModificationTime, ExProperties.propVersion);
                                        if (thisItemClass == nameof(Appointment))
                                        {
                                            // The response status and meeting type are only loaded
                                            // when meetings are being accepted or turned into
                                            // appointments, which is when they matter to the copy.
                                            if (!SkipMeetingItems && (SetMeetingAccepted || SetMeetingAsAppointment))
                                            {
                                                IDPropertySet.Add(KnownExtendedProperties.Instance.PidLidResponseStatus);
                                                IDPropertySet.Add(KnownExtendedProperties.Instance.PidLidMeetingType);
                                            }
                                            Item mixedItem = ExMixedFoldersService.ItemBind(service2, new ItemId(LinkId), IDPropertySet, "");
                                            GetChangeKey(itemChange.Item, mixedItem, changeKeyLastModTime, mixedIsPublic);
                                            mixedItem.RemoveExtendedProperty(extPropDef);
                                            Appointment mixedAppointment = (Appointment)mixedItem;
                                            if (MixJob.docExMixedFunctions.IsMeeting(mixedAppointment))
                                            {
                                                PrepareMeetingCopy(mixedAppointment);
                                            }
                                            UpdateItem(mixedAppointment);
                                        }
                                        else
                                        {
                                            Item mixedItem = ExMixedFoldersService.ItemBind(service2, new ItemId(LinkId), IDPropertySet, "");
                                            GetChangeKey(itemChange.Item, mixedItem, changeKeyLastModTime, mixedIsPublic);
                                            mixedItem.RemoveExtendedProperty(extPropDef);
                                            MoveItem(mixedItem, ConflictResolutionMode.NeverOverwrite, 0);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Log($@"Err while creating item {e.Message}", Logger.loglevel.debug);
                                isListMixed = false;
                                mixed_id = null;
                            }
                            // After a successful import the copy is bound again and saved. For
                            // appointments, the reminder is cleared first when required. mixed_id
                            // then takes the id of that save. A null bind result also sends the
                            // event to the property path.
                            if (mixed_id != null)
                            {
                                if (thisItemClass == nameof(Appointment))
                                {
                                    Appointment it = ExMixedFoldersService.AppointmntItemBind(service2,
                                        mixed_id,
                                        new PropertySet(BasePropertySet.IdOnly, ItemSchema.IsReminderSet), "");
                                    if (it != null)
                                    {
                                        if (RemoveReminders & mixedIsPublic)
                                        {
                                            Log("SetReminder to false..", Logger.loglevel.debug);
                                            it.IsReminderSet = false;
                                        }
                                        UpdateItem(it);
                                        mixed_id = it.Id;
                                    }
                                    else
                                        isListMixed = false;
                                }
                                else
                                {
                                    Item it = ExMixedFoldersService.ItemBind(service2, mixed_id, new PropertySet(BasePropertySet.IdOnly), "");
                                    if (it != null)
                                    {
                                        UpdateItem(it);
                                        mixed_id = it.Id;
                                    }
                                    else
                                        isListMixed = false;
                                }
                            }
                            else
                                isListMixed = false;
                        }
                        else
                            isListMixed = false;
                    }

                    // Property-by-property copy for each supported type. A new copy is built in
                    // memory and passed to SetLinkIDBytes, while an existing one is bound by
                    // LinkId, merged and saved with UpdateItem.
                    if (isListMixed == false)
                    {
                        // Before the source contact is bound, HasPicture is removed from the
                        // property list when either service requests Exchange 2007 SP1, and
                        // TextBody is removed when either requests a version before 2013.
                        if (thisItemClass == nameof(Contact))
                        {
                            if (thisService.RequestedServerVersion == ExchangeVersion.Exchange2007_SP1 || service2.RequestedServerVersion == ExchangeVersion.Exchange2007_SP1)
                                pss.lPropertyNames1.Remove(ContactSchema.HasPicture);
                            if (thisService.RequestedServerVersion < ExchangeVersion.Exchange2013 || service2.RequestedServerVersion < ExchangeVersion.Exchange2013)
                                pss.lPropertyNames1.Remove(ItemSchema.TextBody);
                            Contact thisContact = ExMixedFoldersService.ContactItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                pss.lPropertyNames1, "");

                            Contact mixedContact = null;
                            // The new contact gets its extended properties before Merge_Contact.
                            // It is then passed to SetLinkIDBytes with the mixed folder id and is
                            // never passed to UpdateItem, and its Id is read afterwards.
                            if (LinkId == "")
                            {
                                mixedContact = new Contact(service2);
                                Log("EntourageCopyContactProps", Logger.loglevel.debug);
                                CopyExtendedProperties(thisContact, mixedContact, mixedIsPublic);
                                Merge_Contact(thisContact, mixedContact, false);
                                SetLinkIDBytes(mixedFolderId, mixedContact, 0);
                                oldAppByForwarding = true;
                            }
                            else
                            {
                                Log("EntourageCopyContactProps MIXED", Logger.loglevel.debug);

                                mixedContact = ExMixedFoldersService.ContactItemBind(service2, new ItemId(LinkId), pss.lPropertyNames1, "");
                                CopyExtendedProperties(thisContact, mixedContact, mixedIsPublic);
                                Merge_Contact(thisContact, mixedContact, false);
                                try
                                {
                                    UpdateItem(mixedContact);
                                }
                                catch (ServiceResponseException ex)
                                {
                                    if (ex.ErrorCode == ServiceError.ErrorItemSavePropertyError)
                                    {
                                        string mixedId = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);

                                        foreach (PropertyDefinitionBase moveNextErrorProperty in ex.Response.ErrorProperties)
                                        {
                                            Log($@"ChangeErrProp {thisItemClass} {mixedId} {moveNextErrorProperty}", Logger.loglevel.debug);
                                            mixedContact.RemoveExtendedProperty((ExtendedPropertyDefinition)moveNextErrorProperty);
                                        }

                                        UpdateItem(mixedContact);
                                    }
                                    else if (ex.Message.Contains("ErrorCorruptData"))
                                    {
                                        Log($@"LOGERR5550 {ex.Message}", Logger.loglevel.info);
                                        if (thisContact.Body != null && thisContact.Body.Text != null)
                                        {
                                            mixedContact.Body.Text = MixJob.docExMixedFunctions.GetRidOfInvalidXmlString(mixedContact.Body.Text);
                                            UpdateItem(mixedContact);
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    else
                                        throw;
                                }
                                catch (Exception e)
                                {
                                    if (e.Message.Contains("ErrorCorruptData"))
                                    {
                                        Log($"LOGERR5550 {e.Message}", Logger.loglevel.info);
                                        if (thisContact.Body != null && thisContact.Body.Text != null)
                                        {
                                            mixedContact.Body.Text = MixJob.docExMixedFunctions.GetRidOfInvalidXmlString(mixedContact.Body.Text);
                                            UpdateItem(mixedContact);
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    else
                                        throw;
                                }
                                // An existing copy already carries a link, so no link needs to be
                                // copied from the source.
                                oldAppByForwarding = false;
                            }
                            mixed_id = mixedContact.Id;
                        }
                        else if (thisItemClass == nameof(Appointment))
                        {
                            Appointment thisAppointment = null;
                            // Forwarded received appointments are bound with property list 5 on
                            // both sides, and all other appointments with list 3.
                            if (mixIsRecievedAndMixing && Forwarding)
                                thisAppointment = ExMixedFoldersService.AppointmntItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                    pss.lPropertyNames5, "");
                            else
                                thisAppointment = ExMixedFoldersService.AppointmntItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                    pss.lPropertyNames3, "");

                            Log($@"JERR5550 {(thisAppointment != null)}", Logger.loglevel.debug);
                            Appointment mixedAppointment = null;
                            // A new appointment adds one to newItems. Meetings being turned into
                            // plain appointments get EntourageCopyAppPropsMeetingAsAppointments
                            // instead of CopyExtendedProperties. For new copies the properties are
                            // copied before MixAppointment; for updates the order is reversed.
                            if (LinkId == "")
                            {
                                Log("EntourageCopyContactProps", Logger.loglevel.debug);
                                newItems = newItems + 1;
                                mixedAppointment = new Appointment(service2);
                                Log($@"EntourageCopyAppProps_00)", Logger.loglevel.debug);
                                if (!MixJob.docExMixedFunctions.IsMeeting(thisAppointment) || !SetMeetingAsAppointment)
                                    CopyExtendedProperties(thisAppointment, mixedAppointment, mixedIsPublic);
                                else
                                {
                                    EntourageCopyAppPropsMeetingAsAppointments(thisAppointment, mixedAppointment);
                                }
                                Log($@"EntourageCopyAppProps_00_1)", Logger.loglevel.debug);
                                MixAppointment(thisAppointment, mixedAppointment, mixedIsPublic);
                                // Clearing only IsReminderSet could leave the extended reminder
                                // flag in place. Both are cleared so the public copy carries no
                                // reminder.
                                if (RemoveReminders & mixedIsPublic)
                                {
                                    Log($@"SetReminder REMINDERTAG to false..", Logger.loglevel.debug);
                                    mixedAppointment.RemoveExtendedProperty(KnownExtendedProperties.Instance.PidLidReminderSet);
                                    mixedAppointment.IsReminderSet = false;
                                }
                                if (MixJob.docExMixedFunctions.IsMeeting(thisAppointment))
                                {
                                    PrepareMeetingCopy(mixedAppointment);
                                }
                                Log($@"EntourageCopyAppProps_00_2)", Logger.loglevel.debug);
                                SetLinkIDBytes(mixedFolderId, mixedAppointment, 0);
                                oldAppByForwarding = true;
                            }
                            else
                            {
                                if (mixIsRecievedAndMixing && Forwarding)
                                    mixedAppointment = ExMixedFoldersService.AppointmntItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(LinkId), pss.lPropertyNames5, "");
                                else
                                    mixedAppointment = ExMixedFoldersService.AppointmntItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(LinkId), pss.lPropertyNames3, "");
                                Log($@"EntourageCopyAppProps_01) {(mixedAppointment != null)}", Logger.loglevel.debug);
                                // If the copy cannot be bound, nothing is saved and mixed_id stays
                                // null. The event then ends in the error branch below.
                                if (mixedAppointment != null)
                                {
                                    Log($@"EntourageCopyAppProps_00_1)", Logger.loglevel.debug);
                                    MixAppointment(thisAppointment, mixedAppointment, mixedIsPublic);
                                    Log($@"EntourageCopyAppProps_00)", Logger.loglevel.debug);
                                    if (!MixJob.docExMixedFunctions.IsMeeting(thisAppointment) || !SetMeetingAsAppointment)
                                        CopyExtendedProperties(thisAppointment, mixedAppointment, mixedIsPublic);
                                    else
                                    {
                                        EntourageCopyAppPropsMeetingAsAppointments(thisAppointment, mixedAppointment);
                                    }
                                    if (RemoveReminders & mixedIsPublic)
                                    {
                                        Log($@"SetReminder REMINDERTAG to false..", Logger.loglevel.debug);
                                        mixedAppointment.RemoveExtendedProperty(KnownExtendedProperties.Instance.PidLidReminderSet);
                                        mixedAppointment.IsReminderSet = false;
                                    }
                                    if (MixJob.docExMixedFunctions.IsMeeting(mixedAppointment))
                                        PrepareMeetingCopy(mixedAppointment);
                                    Log("EntourageCopyContactProps MIXED", Logger.loglevel.debug);
                                    UpdateItem(mixedAppointment);
                                }
                                oldAppByForwarding = false;
                            }
                            if (mixedAppointment != null)
                            {
                                mixed_id = mixedAppointment.Id;
                            }
                        }
                        else if (thisItemClass == nameof(Microsoft.Exchange.WebServices.Data.Task))
                        {
                            // Tasks follow the same pattern as appointments. The corrupt-body
                            // retry only exists on the update path, and it is taken only when the
                            // source task has body text.
                            Microsoft.Exchange.WebServices.Data.Task thisTask = ExMixedFoldersService.TaskItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId), pss.lPropertyNames2, "");
                            Microsoft.Exchange.WebServices.Data.Task mixedTask = null;
                            if (LinkId == "")
                            {
                                newItems = newItems + 1;
                                mixedTask = new Microsoft.Exchange.WebServices.Data.Task(service2);
                                CopyExtendedProperties(thisTask, mixedTask, mixedIsPublic);
                                CopyTaskChanges(thisTask, mixedTask);
                                if (RemoveReminders & mixedIsPublic)
                                {
                                    Log($@"SetReminder REMINDERTAG to false..", Logger.loglevel.debug);
                                    mixedTask.RemoveExtendedProperty(KnownExtendedProperties.Instance.PidLidReminderSet);
                                    mixedTask.IsReminderSet = false;
                                }
                                SetLinkIDBytes(mixedFolderId, mixedTask, 0);
                                oldAppByForwarding = true;
                            }
                            else
                            {
                                oldAppByForwarding = false;
                                mixedTask = ExMixedFoldersService.TaskItemBind(service2, new ItemId(LinkId), pss.lPropertyNames2, "");
                                CopyExtendedProperties(thisTask, mixedTask, mixedIsPublic);
                                CopyTaskChanges(thisTask, mixedTask);
                                if (RemoveReminders & mixedIsPublic)
                                {
                                    Log($@"SetReminder REMINDERTAG to false..", Logger.loglevel.debug);
                                    mixedTask.RemoveExtendedProperty(KnownExtendedProperties.Instance.PidLidReminderSet);
                                    mixedTask.IsReminderSet = false;
                                }
                                try
                                {
                                    UpdateItem(mixedTask);
                                }
                                catch (Exception e)
                                {
                                    if (e.Message.Contains("ErrorCorruptData"))
                                    {
                                        Log($@"LOGERR5550 {e.Message}", Logger.loglevel.info);
                                        if (thisTask.Body != null && thisTask.Body.Text != null)
                                        {
                                            mixedTask.Body.Text = MixJob.docExMixedFunctions.GetRidOfInvalidXmlString(mixedTask.Body.Text);
                                            UpdateItem(mixedTask);
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    else
                                        throw;
                                }
                            }
                            mixed_id = mixedTask.Id;
                        }
                        else if (thisItemClass == nameof(ContactGroup))
                        {
                            // Contact groups are bound with property list 7 and merged by
                            // MixContactGroup. A new group is passed to SetLinkIDBytes, and an
                            // existing one is saved with UpdateItem.
                            ContactGroup thisMessage = ExMixedFoldersService.ContactGroupBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                pss.lPropertyNames7, "");

                            ContactGroup mixedMessage = null;
                            if (LinkId == "")
                            {
                                newItems = newItems + 1;
                                mixedMessage = new ContactGroup(service2);
                                Log("EntourageCopyContactProps", Logger.loglevel.debug);
                                CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                MixContactGroup(thisMessage, mixedMessage, mixedIsPublic);
                                SetLinkIDBytes(mixedFolderId, mixedMessage, 0);
                                oldAppByForwarding = true;
                            }
                            else
                            {
                                oldAppByForwarding = false;
                                mixedMessage = ExMixedFoldersService.ContactGroupBind(service2, new ItemId(LinkId),
                                    pss.lPropertyNames7, "");

                                CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                MixContactGroup(thisMessage, mixedMessage, mixedIsPublic);
                                UpdateItem(mixedMessage);
                            }
                            mixed_id = mixedMessage.Id;
                        }
                        else if (thisItemClass == nameof(EmailMessage))
                        {
                            // A failed bind of the source message is logged and rethrown. Nothing
                            // has been written to the mixed folder at that point.
                            EmailMessage thisMessage = null;
                            try
                            {
                                thisMessage = ExMixedFoldersService.EmailMessageBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                    pss.lPropertyNames8, "");
                                Log($@"IPM.Note {(thisMessage != null)}", Logger.loglevel.debug);
                            }
                            catch
                            {
                                Log($@"EmailMessageBind: Outlook User Request Time out", Logger.loglevel.debug);
                                throw;
                            }
                            EmailMessage mixedMessage = null;
                            if (LinkId == "")
                            {
                                newItems = newItems + 1;
                                mixedMessage = new EmailMessage(service2);
                                // The InternetMessageId is set before any other property. Each of
                                // the copy steps after it logs its own code and rethrows on
                                // failure.
                                mixedMessage.InternetMessageId = thisMessage.InternetMessageId;
                                try
                                { CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic); }
                                catch
                                { Log($@"LOGERR1253123 {thisItemClass}", Logger.loglevel.error); throw; }
                                try
                                { ConvertaEmailMessage(thisMessage, mixedMessage, mixedIsPublic); }
                                catch
                                { Log($@"LOGERR129D8123 {thisItemClass}", Logger.loglevel.error); throw; }
                                try
                                { EntourageCopyEmailMessageBody(thisMessage, mixedMessage); }
                                catch
                                {
                                    Log($@"LOGERR1273456233 {thisItemClass}", Logger.loglevel.error); throw;
                                }
                                // Network errors, errors that IsExError accepts, oversized
                                // messages and MIME conversion failures are rethrown. For any
                                // other failure, the source is reloaded with first-class
                                // properties and an HTML body, the body is copied (or an empty
                                // body when the source has none), and SetLinkIDBytes is tried once
                                // more.
                                try { SetLinkIDBytes(mixedFolderId, mixedMessage, 0); }
                                catch (WebException)
                                {
                                    throw;
                                }
                                catch (Exception linkException)
                                {
                                    if (IsExError(linkException)) throw;
                                    if (linkException is ServiceResponseException responseException &&
                                        (responseException.ErrorCode == ServiceError.ErrorMessageSizeExceeded || responseException.ErrorCode == ServiceError.ErrorMimeContentConversionFailed))
                                        throw;

                                    Log($@"LOGERR127345 {thisItemClass}", Logger.loglevel.info);
                                    PropertySet bodyPropertySet = new PropertySet(thisMessage.GetLoadedPropertyDefinitions());
                                    bodyPropertySet.RequestedBodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                                    bodyPropertySet.BasePropertySet = BasePropertySet.FirstClassProperties;
                                    thisMessage.Load(bodyPropertySet);
                                    if (thisMessage.Body != null)
                                        mixedMessage.Body = thisMessage.Body;
                                    else
                                        mixedMessage.Body = new MessageBody("");
                                    SetLinkIDBytes(mixedFolderId, mixedMessage, 0);
                                }

                                oldAppByForwarding = true;
                            }
                            else
                            {
                                oldAppByForwarding = false;
                                try
                                {
                                    // A failed bind of the existing copy is rethrown. It is logged
                                    // only when IsExError does not claim it.
                                    mixedMessage = ExMixedFoldersService.EmailMessageBind(service2, new ItemId(LinkId), pss.lPropertyNames8, "");
                                }
                                catch (Exception e)
                                {
                                    if (!IsExError(e))
                                        Log($@"LOGERR1273456 {thisItemClass}", Logger.loglevel.error);
                                    throw;
                                }
                                CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                ConvertaEmailMessage(thisMessage, mixedMessage, mixedIsPublic);
                                EntourageCopyEmailMessageBody(thisMessage, mixedMessage);
                                UpdateItem(mixedMessage);
                            }

                            mixed_id = mixedMessage.Id;
                        }
                        else if (thisItemClass == nameof(PostItem))
                        {
                            // New posts do not set oldAppByForwarding, so it stays false. After
                            // the copy they take the "=" path below, which restores the link only
                            // when it is missing or does not match.
                            PostItem thisMessage = ExMixedFoldersService.PostItemBind(thisService, new ItemId(itemChange.ItemId.UniqueId), pss.lPropertyNames10, "");
                            PostItem mixedMessage = null;
                            if (LinkId == "")
                            {
                                newItems = newItems + 1;
                                mixedMessage = new PostItem(service2);
                                CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                ConvertaPostItem(thisMessage, mixedMessage);
                                SetLinkIDBytes(mixedFolderId, mixedMessage, 0);
                            }
                            else
                            {
                                mixedMessage = ExMixedFoldersService.PostItemBind(service2, new ItemId(LinkId), pss.lPropertyNames10, "");
                                CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                ConvertaPostItem(thisMessage, mixedMessage);
                                UpdateItem(mixedMessage);
                            }
                            mixed_id = mixedMessage.Id;
                        }
                        else if ((thisItemClass == nameof(MeetingResponse)) | (thisItemClass == nameof(MeetingCancellation)) | (thisItemClass == nameof(MeetingRequest)) | (thisItemClass == nameof(MeetingMessage)))
                        {
                            MeetingMessage thisMessage = null;
                            try
                            {
                                thisMessage = ExMixedFoldersService.MeetingMessageBind(thisService, new ItemId(itemChange.ItemId.UniqueId),
                                    pss.lPropertyNames11, "");
                            }
                            catch (Exception e)
                            {
                                Log($@"CATCH5550 {e.Message} {itemsCount} {newItems}", Logger.loglevel.debug);
                                throw;
                            }
                            if (thisMessage != null)
                            {
                                // A new copy of a meeting message is built as a plain EmailMessage
                                // that carries the source InternetMessageId. oldAppByForwarding is
                                // not set on this path or on the update path.
                                if (LinkId == "")
                                {
                                    newItems = newItems + 1;
                                    EmailMessage emlxMixedMessage = null;
                                    emlxMixedMessage = new EmailMessage(service2);
                                    emlxMixedMessage.InternetMessageId = thisMessage.InternetMessageId;
                                    CopyExtendedProperties(thisMessage, emlxMixedMessage, mixedIsPublic);
                                    MixMeetingMessage(thisMessage, emlxMixedMessage, mixedIsPublic);
                                    try
                                    {
                                        SetLinkIDBytes(mixedFolderId, emlxMixedMessage, 0);
                                    }
                                    catch (Exception e)
                                    {
                                        // A link failure whose message contains both the
                                        // invalid-id text and the InternetMessageId-consistency
                                        // text is logged and tolerated. Any other failure is
                                        // rethrown.
                                        if (e.Message.Contains("InvalidExtendedPropertyId") && e.Message.Contains("InternetMessageId must be consistent for mime-modifications"))
                                        {
                                            Log($@"LOGLOGG5234 {e.Message}", Logger.loglevel.info);
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    mixed_id = emlxMixedMessage.Id;
                                }
                                else
                                {
                                    MeetingMessage mixedMessage = null;
                                    try
                                    {
                                        mixedMessage = ExMixedFoldersService.MeetingMessageBind(service2, new ItemId(LinkId), pss.lPropertyNames11, "");
                                    }
                                    catch (Exception e)
                                    {
                                        Log($@"LOGLOGG5403 {e.Message} {itemsCount} {newItems}", Logger.loglevel.error);
                                        throw;
                                    }
                                    // mixed_id is taken from the bound copy before the merge, so
                                    // it is set even if the later save throws.
                                    mixed_id = mixedMessage.Id;
                                    CopyExtendedProperties(thisMessage, mixedMessage, mixedIsPublic);
                                    MixMeetingMessage(thisMessage, mixedMessage, mixedIsPublic);
                                    UpdateItem(mixedMessage);
                                }
                            }
                            else
                                Log($@"LOGERR7135 {thisItemClass} {itemChange.ItemId.UniqueId}", Logger.loglevel.error);
                        }
                        else
                        {
                            // An unsupported item type marks the job as in error. Because mixed_id
                            // stays null, the error after the copy is also logged.
                            InErrorState = true;
                            Log($@"MessageItemClass {thisItemClass} IS UNHANDLED", Logger.loglevel.error);
                        }
                    }

                    // The counters are chosen by the target's side and each has its own lock. A
                    // copy into a public folder counts as backward, and any other copy counts as
                    // forward.
                    if (mixed_id != null)
                    {
                        if (mixedIsPublic)
                        {
                            lock (backwardCountLock)
                            {
                                this.BackwardItemsCount++;
                            }
                        }
                        else
                        {
                            lock (forwardCountLock)
                            {
                                this.ForwardItemsCount++;
                            }
                        }

                        // The log tag joins how the copy was made with how the link was handled.
                        // Example: a new copy made by MIME import logs "ITEM_created^", and a
                        // property update of an existing copy logs "ITEM_reused=".
                        string str = (string)"reused";
                        if (isListMixed == true)
                            str = (string)"created";
                        // A lock without braces covers the whole if/else statement that follows,
                        // so both branches, with all their binds and saves, run while
                        // SourceLinkLock is held.
                        lock (SourceLinkLock)   // two jobs that share the source: the second reads the link id the first gave it
                        if (oldAppByForwarding)
                        {
                            // The "^" path follows a new copy: the source's link property is read
                            // so the copy can take it over.
                            str = str + "^";
                            Item srcItm = null;
                            try
                            {
                                srcItm = ExMixedFoldersService.ItemBind(thisService, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(itemChange.ItemId.UniqueId),
                                    new PropertySet(ExMixedFoldersLinkId), "");
                            }
                            catch (AggregateException aggregateException)
                            {
                                // The loop never reaches a second inner exception. The first one
                                // is either rethrown or handled with a return.
                                foreach (Exception innerException in aggregateException.InnerExceptions)
                                {
                                    ServiceResponseException responseException = innerException as ServiceResponseException;
                                    if (responseException == null || responseException.ErrorCode != ServiceError.ErrorItemNotFound)
                                        throw;
                                    // If the source has vanished, a public source keeps its link
                                    // and nothing else happens. Otherwise LinkBothItems is called.
                                    // In both cases the method returns before categorizing,
                                    // applying subject prefixes and recording change keys.
                                    if (thisIsPublic && !mixedIsPublic)
                                        Log($@"Source item not found, link kept {thisMailboxAddress}", Logger.loglevel.info);
                                    else
                                        LinkBothItems(service2, thisMailboxAddress, mixed_id, responseException);
                                    return;
                                }
                            }
                            catch (ServiceResponseException ex)
                            {
                                if (ex.ErrorCode == ServiceError.ErrorItemNotFound)
                                {
                                    if (thisIsPublic && !mixedIsPublic)
                                        Log($@"Source item not found, link kept {thisMailboxAddress}", Logger.loglevel.info);
                                    else
                                        LinkBothItems(service2, thisMailboxAddress, mixed_id, ex);
                                    return;
                                }
                                throw;
                            }

                            // The copy is bound with its link property, plus Categories when
                            // categories come from the organiser, so CategorizeAndSaveItem has
                            // what it needs.
                            if (srcItm != null)
                            {
                                Item linkedItm = null;
                                if (CategorizeByOrganisator)
                                    linkedItm = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId),
                                        new PropertySet(ExMixedFoldersLinkId, ItemSchema.Categories), "");
                                else
                                    linkedItm = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId),
                                        new PropertySet(ExMixedFoldersLinkId), "");
                                byte[] sourceLink = GetSyncIdSafe(srcItm);
                                if (sourceLink != null)
                                {
                                    // a source linked already (in another job's pair too) keeps its link id: its new copy takes it
                                    linkedItm.SetExtendedProperty(ExMixedFoldersLinkId, sourceLink);
                                    UpdateItem(linkedItm);
                                }
                                // When RestoreLink returns true, the source's change key is
                                // recorded for the source folder as well.
                                if (RestoreLink(srcItm, linkedItm, thisFolderId, mixedFolderId))
                                {
                                    UpdateChangeKeys1(thisFolderId.UniqueId, srcItm.Id);
                                }
                                CategorizeAndSaveItem(itemChange.Item, linkedItm);
                            }
                            else
                            {
                                Log($@"Source item for link not found {thisMailboxAddress}", Logger.loglevel.error);
                            }
                        }
                        else
                        {
                            // The "=" path verifies the copy's link rather than taking it from the
                            // source. A missing link, or a non-empty one that differs from the
                            // link store, is rebuilt from the source item; an empty one is left as
                            // it is.
                            str = str + "=";
                            Item linkedItm = null;
                            if (CategorizeByOrganisator)
                                linkedItm = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId),
                                    new PropertySet(ExMixedFoldersLinkId, ItemSchema.Categories), "");
                            else
                                linkedItm = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId),
                                    new PropertySet(ExMixedFoldersLinkId), "");
                            byte[] linkBytes = GetSyncIdSafe(linkedItm);
                            if (linkBytes == null)
                            {
                                Item srcItm = ExMixedFoldersService.ItemBind(thisService, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(itemChange.ItemId.UniqueId),
                                    new PropertySet(ExMixedFoldersLinkId), "");
                                RestoreLink(srcItm, linkedItm, thisFolderId, mixedFolderId);
                            }
                            else if (linkBytes != null && linkBytes.Length != 0)
                            {
                                if (Convert.ToBase64String(linkBytes) != ExMixedFoldersService.ServiceExMixedFolders.items_links.GetLinkId(mixed_id.UniqueId))
                                {
                                    Item srcItm = ExMixedFoldersService.ItemBind(thisService, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(itemChange.ItemId.UniqueId),
                                        new PropertySet(ExMixedFoldersLinkId), "");
                                    RestoreLink(srcItm, linkedItm, thisFolderId, mixedFolderId);
                                }
                            }
                            CategorizeAndSaveItem(itemChange.Item, linkedItm);
                        }

                        string itemDescription = (string)MixJob.docExMixedFunctions.GetItemLastModifTime(itemChange.Item);
                        Log($@"ITEM_{str} {itemDescription} {thisMailboxAddress} {itemChange.ChangeType}", Logger.loglevel.info);

                        // Contacts get the follow-up call only in a direction that is switched on:
                        // forward when the target is private, backward when it is public.
                        if (itemChange.Item is Contact)
                        {
                            if ((ProcessContactsForward && !mixedIsPublic) || ProcessContactsBackward & mixedIsPublic)
                            {
                                SyncContactBitrhdayWithAppointmentsmex005(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId));
                            }
                        }

                        // A prefix is added only if the subject does not already contain it
                        // anywhere. Add2Subject2 is used for Direction 0 or 3 and Add2Subject1 for
                        // Direction 1. Example: prefix "[X] " and subject "Plan" give "[X] Plan",
                        // and later passes leave it unchanged. Failures, such as a copy with no
                        // subject, are logged and ignored.
                        try
                        {
                            if (!string.IsNullOrEmpty(Add2Subject2) && (Direction == 0 || Direction == 3))
                            {
                                Item tempInt = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId), new PropertySet(ItemSchema.Subject), "");
                                if (!tempInt.Subject.Contains(Add2Subject2))
                                {
                                    tempInt.Subject = $"{Add2Subject2}{tempInt.Subject}";
                                    UpdateItem(tempInt);
                                }
                            }
                            if (!string.IsNullOrEmpty(Add2Subject1) && Direction == 1)
                            {
                                Item tempInt = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId), new PropertySet(ItemSchema.Subject), "");
                                if (!tempInt.Subject.Contains(Add2Subject1))
                                {
                                    tempInt.Subject = $"{Add2Subject1}{tempInt.Subject}";
                                    UpdateItem(tempInt);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            Log($@"Item cloned from source folder only", Logger.loglevel.error);
                        }

                        // The copy is bound again so that mixed_id carries the latest change key.
                        // If that fails, the old id is kept and the change key is still recorded
                        // with it.
                        try
                        {
                            Item itm = ExMixedFoldersService.ItemBind(service2, (ItemId)MixJob.docExMixedFunctions.UnWrapItemID(mixed_id.UniqueId), new PropertySet(BasePropertySet.IdOnly), "");
                            mixed_id = itm.Id;
                        }
                        catch
                        {
                        }
                        UpdateChangeKeys1(mixedFolderId.UniqueId, mixed_id);
                    }
                    else
                    {
                        // No copy id came out of any path, so the job is marked as in error.
                        InErrorState = true;
                        Log($@"LOGERR8587", Logger.loglevel.error);
                    }
                }
                else
                {
                    InErrorState = true;
                    Log($@"LOGERR4215126 {ShortMixID()}, ERROR NO:{itemsCount}", Logger.loglevel.error);
                    return;
                }
            }
            catch (Exception exception)
            {
                HandleMixException(exception, itemChange, thisMailboxAddress, thisService, service2, thisFolderId, mixedFolderId); return;
            }
        }

    }
}
