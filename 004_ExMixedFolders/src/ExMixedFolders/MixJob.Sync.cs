using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    /// <summary>
    /// The property sets n_IItemChange (MixJob.ItemChange.cs) binds the items of each kind with, taken from ItemPropertySets.
    /// A new instance for each sync, because the sync removes properties the server version does not know.
    /// </summary>
    internal class PropertySets
    {
        internal readonly PropertySet lPropertyNames0;
        internal readonly PropertySet lPropertyNames1;
        internal readonly PropertySet lPropertyNames2;
        internal readonly PropertySet lPropertyNames3;
        internal readonly PropertySet lPropertyNames5;
        internal readonly PropertySet lPropertyNames7;
        internal readonly PropertySet lPropertyNames8;
        internal readonly PropertySet lPropertyNames10;
        internal readonly PropertySet lPropertyNames11;

        internal PropertySets()
        {
            ItemPropertySets sets = ItemPropertySets.Create();
            lPropertyNames0 = sets.propReference;
            lPropertyNames1 = sets.propContact;
            lPropertyNames2 = sets.propReminder;
            lPropertyNames3 = sets.propAppointment;
            lPropertyNames5 = sets.propAppointmentWithoutAttachments;
            lPropertyNames7 = sets.propContactGroup;
            lPropertyNames8 = sets.propEmail;
            lPropertyNames10 = sets.propPostItem;
            lPropertyNames11 = sets.propReceipt;
            // n_IItemChange gives a new copy of a mail or meeting message the InternetMessageId of its source
            lPropertyNames8.Add(EmailMessageSchema.InternetMessageId);
            lPropertyNames11.Add(EmailMessageSchema.InternetMessageId);
        }
    }

    /// <summary>
    /// The change keys a job wrote itself (MixJob.ChangeKeys.cs SaveChangeKeyByFolderId): item id -> change key, or the
    /// deleted mark for an item the job deleted. The sync skips these changes, so a copy does not travel back.
    /// </summary>
    internal static class ChangeKeyTable
    {
        internal const string DeletedMark = "deleted";

        internal static void UpdateItem(this Hashtable table, ItemId itemId, bool deleted)
        {
            // A later call for the same id overwrites the earlier entry. A delete stores the mark
            // instead of a change key.
            table[itemId.UniqueId] = deleted ? DeletedMark : itemId.ChangeKey;
        }

        /// <summary>The table from its text in the job (SerializeChangeKeys: "id=changekey;..."; an id may end in base64's
        /// '=' padding, a change key does not begin with one).</summary>
        internal static Hashtable Read(string text)
        {
            Hashtable table = new Hashtable();
            // Null text gives an empty table. Empty entries between ';' are skipped, and a later
            // duplicate id overwrites an earlier one.
            foreach (string entry in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = entry.IndexOf('=');
                // The split is at the last '=' of the first run of '=', so the id keeps its
                // padding. Example: "AAMk==CQAB" gives id "AAMk==" and change key "CQAB"; "abc="
                // gives "abc" with an empty key.
                while (i >= 0 && i + 1 < entry.Length && entry[i + 1] == '=')
                    i++;
                // An entry with no '=', or with a single leading '=', is dropped.
                if (i > 0)
                    table[entry.Substring(0, i)] = entry.Substring(i + 1);
            }
            return table;
        }

        /// <summary>True (and forgotten) when the change is one the job made itself.</summary>
        internal static bool IsOwnChange(this Hashtable table, ItemChange change)
        {
            // This locks the table object itself, so it excludes only writers that lock the same
            // table.
            lock (table)
            {
                object value = table[change.ItemId.UniqueId];
                if (value == null)
                    return false;
                // A delete counts as own only against the deleted mark, and any other change only
                // when its change key equals the stored one. An edit made since by someone else
                // has another change key and is copied.
                bool own = change.ChangeType == ChangeType.Delete ? (string)value == DeletedMark : (string)value == change.ItemId.ChangeKey;
                if (own)
                    table.Remove(change.ItemId.UniqueId);
                return own;
            }
        }
    }

    /// <summary>What an attached item is loaded with before it is copied (MixJob.Attachments.cs): all its first-class properties and its MIME content.</summary>
    internal static class TaggedPropertySetPropertySets
    {
        /// <summary>
        /// A new set per call, so a caller may add properties without changing the others.
        /// </summary>
        private static PropertySet WithItemMime()
        {
            return new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent);
        }

        internal static PropertySet EmailMessageAttachmentWithItemMimePlusExtended
        {
            get
            {
                PropertySet set = WithItemMime();
                // Adds every extended property definition PropertyInformation knows, so the
                // attached mail is loaded with them.
                set.AddRange(PropertyInformation.KnownExtendedProperties.Instance.GetAllPropertyDefinitions());
                return set;
            }
        }

        internal static PropertySet AppointmentAttachmentWithItemMime => WithItemMime();

        internal static PropertySet TaskAttachmentWithItemMime => WithItemMime();

        internal static PropertySet MeetingMessageAttachmentWithItemMime => WithItemMime();

        internal static PropertySet ContactAttachmentWithItemMime => WithItemMime();

        internal static PropertySet PostItemAttachmentWithItemMime => WithItemMime();
    }

    internal static class ExchangeServiceCopy
    {
        /// <summary>A service of its own for one change (MixJob.ItemChange.cs), with the same server, credentials, user and headers.</summary>
        internal static ExchangeService CloneEx(this ExchangeService service)
        {
            // Only the settings listed here are taken over; every other setting of the copy starts
            // at the ExchangeService defaults.
            ExchangeService copy = new ExchangeService(service.RequestedServerVersion);
            copy.Url = service.Url;
            copy.Credentials = service.Credentials;
            copy.UseDefaultCredentials = service.UseDefaultCredentials;
            copy.ImpersonatedUserId = service.ImpersonatedUserId;
            copy.Timeout = service.Timeout;
            foreach (KeyValuePair<string, string> header in service.HttpHeaders)
                copy.HttpHeaders[header.Key] = header.Value;
            return copy;
        }
    }

    internal static class ExceptionText
    {
        /// <summary>The exception with its stack trace, for the log (MixJob.LinkBothItems.cs).</summary>
        internal static string StackTraceString(this Exception ex)
        {
            return ex.ToString();
        }
    }

    public partial class MixJob
    {
        /// <summary>
        /// One set of link property definitions is shared by all jobs of the process.
        /// </summary>
        private static readonly ExProperties linkProperties = new ExProperties();
        private static readonly object itemCacheLock = new object();
        private static FTItemCache itemCache;

        /// <summary>The link id the copies of an item share.</summary>
        internal ExtendedPropertyDefinition ExMixedFoldersLinkId
        {
            get { return linkProperties.ExMixedFoldersLinkId; }
        }

        /// <summary>Marks the appointments a contact's birthday (1) or wedding anniversary (0) made (MixJob.Birthdays.cs).</summary>
        internal ExtendedPropertyDefinition IsContactLink4Birthday
        {
            get { return linkProperties.IsContactLink4Birthday; }
        }

        /// <summary>The name a contact's birthday appointment carries and finds it by.</summary>
        private static string GetCNMapping(Contact contact)
        {
            return contact.Subject;
        }

        /// <summary>The bytes a birthday appointment keeps of its contact: the contact's link id, else its id.</summary>
        private byte[] GetBinary(Contact contact)
        {
            // Without a link id, the UTF-8 bytes of the contact's unique id are kept instead.
            return GetSyncIdSafe(contact) ?? Encoding.UTF8.GetBytes(contact.Id.UniqueId);
        }

        /// <summary>The item cache of the service when Settings.UseFTItemCache is set, else null.</summary>
        internal static FTItemCache FT_ItemCache
        {
            get
            {
                // The setting is read on every access: with it off the result is null, even when a
                // cache was created before.
                if (!Properties.Settings.Default.UseFTItemCache)
                    return null;
                lock (itemCacheLock)
                {
                    // Created once per process under itemCacheLock, on the first access with the
                    // setting on.
                    if (itemCache == null)
                        itemCache = new FTItemCache(ExMixedFoldersService.GetDBDataPath(ExMixedFoldersService.ServiceExMixedFolders.ServiceName) + "FTItemCache.db");
                    return itemCache;
                }
            }
        }

        /// <summary>
        /// A run of the job (ExMixedFoldersService.ProcessJob). MIX: the subfolders of both sides, then the items of
        /// folder 1 into folder 2 and of folder 2 into folder 1, as Direction says (SynchronizeItems checks it).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Run()
        {
            // GAL, category and CSV jobs run their own sync here and leave at the check below.
            // That check also stops paused jobs before any folder is touched.
            if (IsGAL)
                MakeGalSync();
            else if (IsCategorySync)
                pollDataFromExchange();
            else if (JobType == SyncType.CSV)
                doCSV();
            if (JobType != SyncType.MIX || IsGAL || IsCategorySync || Paused)
                return;
            if (SyncSubfolders)
                ExMixedFoldersService.ServiceExMixedFolders.AttachMixJob(this);   // first: a run that finds a folder gone drops the sub-jobs
            // No items are synchronised when a folder cannot be bound or is not set.
            if (!ResolveFolderIds())
                return;
            // Subfolders come first, so a folder found gone disables the job before its items are
            // synchronised.
            SynchronizeSubfolders1();
            SynchronizeSubfolders2();
            if (IsErrordisabled)
                return;   // MixSubfolders found a folder of the job gone and aborted the run
            SynchronizeItems(true);
            SynchronizeItems(false);
            LastSyncTime = DateTime.Now;
            // The job counts as in sync only with no error and no more changes waiting on either
            // side.
            InSync = !InErrorState && !moreChanges1 && !moreChanges2;
            CountMessages();
            // Written before SaveConfig, so the saved job carries the current change keys.
            SerializeChangeKeys();
            SaveConfig(false); // the job keeps its sync state: a main job in its file, a sub-job in the service's database
            ExMixedFoldersService.ServiceExMixedFolders.ReportMixJob(this);
        }

        /// <summary>
        /// The two folders by their unique ids (a job may name a well-known folder), bound each run; false when one
        /// does not exist, and when it is gone the run aborts as MixSubfolders' does (the service drops the job).
        /// </summary>
        private bool ResolveFolderIds()
        {
            // Tells which bind failed: false means folder 1 is gone, true means folder 2.
            bool bound1 = false;
            try
            {
                // A null id is not bound; the check after the try reports it.
                if (FolderId1 != null)
                    FolderId1 = ExMixedFoldersService.FolderBind(ServiceAccount1.Service, FolderId1, new PropertySet(BasePropertySet.IdOnly), "").Id;
                bound1 = true;
                if (FolderId2 != null)
                    FolderId2 = ExMixedFoldersService.FolderBind(ServiceAccount2.Service, FolderId2, new PropertySet(BasePropertySet.IdOnly), "").Id;
            }
            catch (Exception ex)
            {
                InErrorState = true;
                Log(string.Format("Folder of the job not found ({0} / {1}): {2}", FolderPath1, FolderPath2, ex.Message), Logger.loglevel.error);
                // Only ErrorItemNotFound drops the job. Any other error marks the run failed, and
                // the job is tried again next run.
                if ((ex as ServiceResponseException)?.ErrorCode == ServiceError.ErrorItemNotFound)
                {
                    if (bound1)
                        DeleteSubfolderExMixJobID();
                    else
                        DeleteSourceExMixJobID();
                    IsErrordisabled = true;
                }
                return false;
            }
            if (FolderId1 == null || FolderId2 == null)
            {
                InErrorState = true;
                Log(string.Format("Job without folder ({0} / {1})", FolderPath1, FolderPath2), Logger.loglevel.error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the changes of folder thisFolderId since the sync state into the folder mixedFolderId
        /// (n_IItemChange for each change), skipping the changes this job made itself, and keeps the new sync state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int SyncFolderItems(ExchangeService thisService, ExchangeService service2, FolderId thisFolderId, FolderId mixedFolderId,
            bool thisIsPublic, bool mixedIsPublic, ExtendedPropertyDefinition extPropDef, ref Hashtable thisChangeKeys, ref Hashtable mixedChangeKeys,
            ref string syncState, ref bool pending, string description, bool settingsFolders, bool doSync1)
        {
            int newItems = 0;
            int itemsCount = 0;
            int changes = 0;
            string thisMailboxAddress = doSync1 ? Mailbox1 : Mailbox2;
            PropertySets pss = new PropertySets();
            PropertySet changeProperties = new PropertySet(BasePropertySet.FirstClassProperties, ExMixedFoldersLinkId);
            // Stays true when the service stops midway, so the folder counts as not fully
            // synchronised.
            pending = true;
            bool more;
            do
            {
                // A lambda cannot capture a ref parameter, so the state is copied for the request.
                string state = syncState;
                RetryPolicy policy = RetryFactory.MakeEWSRetryPolicySyncFolderItemsStrategy();
                policy.Retrying += RetryFactory.policy_Retrying;
                ChangeCollection<ItemChange> itemChanges;
                try
                {
                    // At most 512 changes per request, normal items only, with no item ids
                    // ignored.
                    itemChanges = policy.ExecuteAction(() => thisService.SyncFolderItems(thisFolderId, changeProperties, null, 512, SyncFolderItemsScope.NormalItems, state));
                }
                finally
                {
                    policy.Retrying -= RetryFactory.policy_Retrying;
                }
                // The batch is cached before any change of it is applied.
                CacheItemsIfChanged(thisService, itemChanges.ToList());
                foreach (ItemChange itemChange in itemChanges)
                {
                    // Returning here keeps syncState at the start of this batch, so the batch is
                    // fetched again next run.
                    if (!ExMixedFoldersService.service_is_running)
                        return changes;
                    // The job's own changes are counted too, and n_IItemChange may also change
                    // this count.
                    itemsCount++;
                    // Own changes are skipped and not counted in changes.
                    if (thisChangeKeys.IsOwnChange(itemChange))
                        continue;
                    changes++;
                    n_IItemChange(thisService, service2, thisFolderId, mixedFolderId, extPropDef, thisMailboxAddress, thisIsPublic, mixedIsPublic, pss,
                        ref newItems, ref itemsCount, itemChange);
                }
                // The sync state advances only after the whole batch was handled, and the change
                // keys are saved with it.
                syncState = itemChanges.SyncState;
                more = itemChanges.MoreChangesAvailable;
                SerializeChangeKeys();
            } while (more && ExMixedFoldersService.service_is_running);
            pending = more;
            if (doSync1)
                syncedChanges1 = changes;
            else
                syncedChanges2 = changes;
            Log(string.Format("{0}: {1} changes, {2} new items{3}", description, changes, newItems, settingsFolders ? " (settings folders)" : ""), Logger.loglevel.debug);
            return changes;
        }

        internal static int GetChangeCount(object changes)
        {
            // The argument must be a boxed int; unboxing any other type throws
            // InvalidCastException.
            return (int)changes;
        }

        /// <summary>Deletes the linked copy of a deleted (or no longer wanted) item in the other folder, and its links.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteLinkedItem(FolderId mixedFolderId, FolderId thisFolderId, ItemChange itemChange, ExtendedPropertyDefinition extPropDef,
            ExchangeService service2, ExchangeService thisService, bool mixedIsPublic)
        {
            // The id of the linked copy in mixedFolderId. When it is empty or null, nothing is
            // deleted.
            string linkedId = ChangeProcess(false, mixedFolderId, thisFolderId, itemChange, extPropDef, 0, service2, thisService, false);
            if (string.IsNullOrEmpty(linkedId))
            {
                Log("Linked item of a deleted item not found", Logger.loglevel.debug);
                return;
            }
            // Recorded as the job's own delete before it is made, so the sync of the other folder
            // skips the delete change it causes.
            SaveChangeKeyByFolderId(mixedFolderId.UniqueId, new ItemId(linkedId), true);
            try
            {
                DeleteItemById(service2, new ItemId(linkedId), DeleteMode.SoftDelete);
                Log("Linked item deleted" + (mixedIsPublic ? " (folder 1)" : " (folder 2)"), Logger.loglevel.info);
            }
            catch (ServiceResponseException ex)
            {
                // A copy already gone is no error, and the links are removed all the same. Any
                // other error leaves the links in place.
                if (ex.ErrorCode != ServiceError.ErrorItemNotFound)
                    throw;
            }
            // this job's pair only: the copy may be linked in another job's pair too (a folder two jobs share)
            ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(itemChange.ItemId.UniqueId, mixedFolderId.UniqueId);
            ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(linkedId, thisFolderId.UniqueId);
        }

        /// <summary>
        /// An item that carries a link id none of whose copies stands in the other folder any more.
        /// dropLink: the link of the item is forgotten, so it is copied anew.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOrphanedItem(Item item, ExchangeService thisService, FolderId thisFolderId, ExchangeService service2, FolderId mixedFolderId, bool dropLink)
        {
            byte[] linkBytes = GetSyncIdSafe(item);
            // With no link id, or an empty one, the item was never linked and is not orphaned.
            if (linkBytes == null || linkBytes.Length == 0)
                return false;
            string linkedId = RetrieveItemId(thisFolderId, mixedFolderId, item);
            if (linkedId == "")
                return false;   // linked in another job's pair only (a folder two jobs share): this job copies it, links kept
            try
            {
                // The linked copy still exists under its id.
                if (ExMixedFoldersService.ItemBind(service2, new ItemId(linkedId), new PropertySet(BasePropertySet.IdOnly), "") != null)
                    return false;
            }
            catch (Exception ex)
            {
                // Only a not-found continues; other errors reach the caller.
                if (!IsItemNotFound(ex))
                    throw;
            }
            Folder mixedFolder = ExMixedFoldersService.FolderBind(service2, mixedFolderId, new PropertySet(BasePropertySet.IdOnly), "");
            // The copy may stand in the folder under another id, so one match on the base64 link
            // id is enough to keep the item linked.
            FindItemsResults<Item> found = mixedFolder.FindItems(new SearchFilter.IsEqualTo(ExMixedFoldersLinkId, Convert.ToBase64String(linkBytes)), new ItemView(1));
            if (found.Items.Count > 0)
                return false;
            if (dropLink)
            {
                // only this job's pair: the item's link into mixedFolderId and its lost copy's link back
                ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(item.Id.UniqueId, mixedFolderId.UniqueId);
                ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(linkedId, thisFolderId.UniqueId);
            }
            return true;
        }

        private static bool IsItemNotFound(Exception ex)
        {
            // Every inner exception must be a not-found. An AggregateException with no inner
            // exceptions counts as not found.
            if (ex is AggregateException)
                return ((AggregateException)ex).InnerExceptions.All(IsItemNotFound);
            ServiceResponseException sre = ex as ServiceResponseException;
            return sre != null && sre.ErrorCode == ServiceError.ErrorItemNotFound;
        }

        /// <summary>Gives a new copy the link id (a new one) and saves it into the folder.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLinkIDBytes(FolderId mixedFolderId, Item mixedItem, int retries)
        {
            // A new link id is set on every attempt, retries included.
            mixedItem.SetExtendedProperty(ExMixedFoldersLinkId, BytesFriedmanHash(Guid.NewGuid().ToString("D")));
            try
            {
                if (mixedItem is Appointment)
                    ((Appointment)mixedItem).Save(mixedFolderId, SendInvitationsMode.SendToNone);
                else
                    mixedItem.Save(mixedFolderId);
            }
            catch (ServiceRequestException ex)
            {
                // Up to four attempts, waiting 1, 2 and 3 seconds between them. Only
                // ServiceRequestException is retried; anything else propagates at once.
                if (retries >= 3)
                    throw;
                Log("Saving the copy failed, retrying: " + ex.Message, Logger.loglevel.debug);
                Thread.Sleep(1000 * (retries + 1));
                SetLinkIDBytes(mixedFolderId, mixedItem, retries + 1);
            }
        }

        /// <summary>The 16 bytes of the link id made from a text.</summary>
        private static byte[] BytesFriedmanHash(string text)
        {
            // The MD5 of the UTF-8 text: the same text always gives the same 16 bytes.
            using (MD5 md5 = MD5.Create())
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Makes the source item carry the link id of its copy and records both in items_links.
        /// True when the source item was saved (its new change key is then the job's own).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestoreLink(Item srcItem, Item linkedItem, FolderId thisFolderId, FolderId mixedFolderId)
        {
            // Evaluated before CompareItemCreationTimes, which sets the link id on both items. The
            // source is saved there when the copy already has a link id, or when neither has one.
            bool sourceSaved = GetSyncIdSafe(linkedItem) != null || GetSyncIdSafe(srcItem) == null;
            CompareItemCreationTimes(linkedItem, srcItem, thisFolderId, mixedFolderId);
            return sourceSaved;
        }

        /// <summary>When did the copy last take a change from its source (the job's own stamp), else now.</summary>
        private DateTime GetChangeKeyLastModifiedTimestamp(Item sourceItem, Item mixedItem)
        {
            DateTime stamp;
            // Without the job's stamp on the copy the current time is used, so a source time is
            // normally not newer and only a missing version raises the version below.
            if (mixedItem.TryGetProperty(ExProperties.propPidTagLastModificationTime, out stamp))
                return stamp;
            return DateTime.Now;
        }

        /// <summary>Stamps the copy with the source's last modification and raises its version.</summary>
        private void GetChangeKey(Item sourceItem, Item mixedItem, DateTime lastStamp, bool mixedIsPublic)
        {
            int version;
            if (!mixedItem.TryGetProperty(ExProperties.propVersion, out version))
                version = 0;
            // The version rises only when the source changed after the copy's stamp, or when the
            // copy has no version yet. Example: version 3 stamped 10:00 with the source changed at
            // 10:05 becomes version 4, stamped 10:05.
            if (sourceItem.LastModifiedTime > lastStamp || version == 0)
                mixedItem.SetExtendedProperty(ExProperties.propVersion, version + 1);
            // The stamp always takes the source's time, even when it is not newer.
            mixedItem.SetExtendedProperty(ExProperties.propPidTagLastModificationTime, sourceItem.LastModifiedTime);
            // A source without a last modifier name leaves the copy's as it was.
            if (!string.IsNullOrEmpty(sourceItem.LastModifiedName))
                mixedItem.SetExtendedProperty(ExProperties.propLastModifier, sourceItem.LastModifiedName);
        }

        /// <summary>Before the content of an appointment is copied as a whole: drop what must not travel to the other side.</summary>
        private void EmptyAppointmentProperties(Item item, bool mixedIsPublic)
        {
            if (!(item is Appointment))
                return;
            // Reminders are removed only from copies going to the public side.
            if (RemoveReminders && mixedIsPublic)
                item.RemoveExtendedProperty(PropertyInformation.KnownExtendedProperties.Instance.PidLidReminderSet);
            if (SetMeetingAsAppointment)
                item.RemoveExtendedProperty(PropertyInformation.KnownExtendedProperties.Instance.PidLidMeetingType);
        }

        /// <summary>A copy of a meeting: accepted when the job says so (SetMeetingResponseAccepted), never sending anything.</summary>
        private void PrepareMeetingCopy(Appointment appointment)
        {
            SetMeetingResponseAccepted(appointment);
        }

        /// <summary>A meeting copied as a plain appointment: its own fields without the attendees.</summary>
        private void EntourageCopyAppPropsMeetingAsAppointments(Appointment source, Appointment target)
        {
            CopyExtendedProperties(source, target, false);
            // Removed after the copy, so a meeting's response status and meeting type never reach
            // the plain appointment.
            target.RemoveExtendedProperty(PropertyInformation.KnownExtendedProperties.Instance.PidLidResponseStatus);
            target.RemoveExtendedProperty(PropertyInformation.KnownExtendedProperties.Instance.PidLidMeetingType);
        }

        /// <summary>The body of a mail, as the source has it.</summary>
        private void EntourageCopyEmailMessageBody(EmailMessage source, EmailMessage target)
        {
            // A source without a body leaves the target's body unchanged; otherwise the target
            // gets a new MessageBody with the same type and text.
            if (source.Body != null)
                target.Body = new MessageBody(source.Body.BodyType, source.Body.Text);
        }

        /// <summary>Errors the caller must see (a lost connection, a stopping service) rather than log.</summary>
        private static bool IsExError(Exception ex)
        {
            // One matching inner exception is enough; an empty AggregateException is no such
            // error.
            if (ex is AggregateException)
                return ((AggregateException)ex).InnerExceptions.Any(IsExError);
            return ex is ServiceRequestException || ex is ThreadAbortException || ex is OperationCanceledException;
        }

        private string ShortMixID()
        {
            // Null or empty is returned as is. Example: "abcdefghij" gives "abcdefgh", and "abc"
            // stays "abc".
            return string.IsNullOrEmpty(SMixJobID) || SMixJobID.Length <= 8 ? SMixJobID : SMixJobID.Substring(0, 8);
        }

        // The job's log: one method, called under the names the files use.
        internal void Log(string text, Logger.loglevel level)
        {
            Logger.Log(SMixJobID, text, level);
        }

        internal void WriteLog(string text, Logger.loglevel level) => Log(text, level);

        internal void log(string text, Logger.loglevel level) => Log(text, level);

        // What CopyExtendedProperties (MixJob_PropertIesRevision.cs) needs: the job's own link properties, which are
        // not copied, and the texts of PidLidResponseStatus (id 33304) as EWS names them.

        /// <summary>On an item of folder 1 / 2: the id of its copy in the other folder (ChangeProcess reads it).</summary>
        internal ExtendedPropertyDefinition Myprop1
        {
            get { return new ExtendedPropertyDefinition(ExProperties.myguid, "ExMixedFoldersCopy1", MapiPropertyType.String); }
        }

        internal ExtendedPropertyDefinition Myprop2
        {
            get { return new ExtendedPropertyDefinition(ExProperties.myguid, "ExMixedFoldersCopy2", MapiPropertyType.String); }
        }

        private const string PR_SENSITIVITY_NORMAL = "Unknown";
        private const string PR_SENSITIVITY_PERSONAL = "Organizer";
        private const string PR_SENSITIVITY_PRIVATE = "Tentative";
        private const string PR_SENSITIVITY_CONFIDENTIAL = "Accept";
        private const string PR_VALUE_4 = "Decline";
        private const string PR_VALUE_5 = "NoResponseReceived";
        private const string PROP_MAYBE = "Value of property {1} (id {2}) has an unknown format: {0}";
        private const string PROP_THANG1 = "Value of property {1} (id {2}) could not be converted: {0}";
        private const string PROP_THANG2 = "Property {1} (id {2}) not copied: {0}";

        /// <summary>The item has changes not yet saved.</summary>
        private static bool EwsIsEdited(Item item)
        {
            return item.IsNew || item.IsDirty;
        }

        /// <summary>The categories the job's category filter (Category, ';'-separated, '~' = excluded) names.</summary>
        private CategoryPatterns CategoryFilterPatterns
        {
            // Null when the job has no filter; a new pattern set is made on each access.
            get { return string.IsNullOrEmpty(Category) ? null : new CategoryPatterns(Category); }
        }

        /// <summary>The folders the job mixes on side 1 / side 2 (MixJob.Attachments.cs copies inline attachments as such when both have one).</summary>
        private List<FolderId> primaryFolders
        {
            // Holds one folder, or none while the folder id is not set.
            get { return new List<FolderId> { FolderId1 }.Where(f => f != null).ToList(); }
        }

        private List<FolderId> secondaryFolders
        {
            get { return new List<FolderId> { FolderId2 }.Where(f => f != null).ToList(); }
        }

        /// <summary>Folder classes of the store's own folders: not shown in the window (002), not synchronised as subfolders.</summary>
        public static readonly List<string> excludedFolderTypes = new List<string>
        {
            "IPF.Configuration", "IPF.Contact.RecipientCache", "IPF.Contact.MOC.QuickContacts", "IPF.Contact.MOC.ImContactList",
            "IPF.Contact.GalContacts", "IPF.Note.OutlookHomepage"
        };

        /// <summary>Well-known folders of the store's own housekeeping, never synchronised as subfolders (CanSyncSubfolder, MixJob.MixFolder.cs).</summary>
        private static readonly List<WellKnownFolderName> excludedWellKnownFolders = new List<WellKnownFolderName>
        {
            WellKnownFolderName.SyncIssues, WellKnownFolderName.Conflicts, WellKnownFolderName.LocalFailures, WellKnownFolderName.ServerFailures,
            WellKnownFolderName.RecoverableItemsRoot, WellKnownFolderName.RecoverableItemsDeletions, WellKnownFolderName.RecoverableItemsVersions,
            WellKnownFolderName.RecoverableItemsPurges, WellKnownFolderName.RecipientCache, WellKnownFolderName.QuickContacts
        };

        // MixSubfolders (MixJob.MixSubfolders.cs): the subfolders it looks at, the folders it creates, the jobs it gives up.
        /// <summary>Every subfolder (CanSyncSubfolder then leaves out the hidden and excluded ones).</summary>
        private SearchFilter AllSubfoldersFilter
        {
            // Matches every folder that has a display name.
            get { return new SearchFilter.Exists(FolderSchema.DisplayName); }
        }

        /// <summary>Folder 1 is gone: the service drops this (sub)job.</summary>
        private void DeleteSourceExMixJobID()
        {
            // The last argument names the folder found gone. With no handler attached, nothing
            // happens.
            deleteSubfolderHandlers?.Invoke(this, new SubfolderEventArgs(FolderUniqueId1, FolderUniqueId2, "Folder does not exist anymore", FolderUniqueId1));
        }

        /// <summary>Folder 2 is gone: the service drops this (sub)job.</summary>
        private void DeleteSubfolderExMixJobID()
        {
            deleteSubfolderHandlers?.Invoke(this, new SubfolderEventArgs(FolderUniqueId1, FolderUniqueId2, "Folder does not exist anymore", FolderUniqueId2));
        }

        private void CreateContactsFolder(FolderId parentId, Folder source, ContactsFolder target) => CreateLikeFolder(parentId, source, target);

        private void CreateCalendarFolder(FolderId parentId, Folder source, CalendarFolder target) => CreateLikeFolder(parentId, source, target);

        private void CreateTasksFolder(FolderId parentId, Folder source, TasksFolder target) => CreateLikeFolder(parentId, source, target);

        private void CleaneOutlookFolderAndCreate(FolderId parentId, Folder source, Folder target) => CreateLikeFolder(parentId, source, target);

        /// <summary>Creates under parentId a folder with the name and class of source.</summary>
        private void CreateLikeFolder(FolderId parentId, Folder source, Folder target)
        {
            target.DisplayName = source.DisplayName;
            // An empty source class leaves the class the target folder type sets.
            if (!string.IsNullOrEmpty(source.FolderClass))
                target.FolderClass = source.FolderClass;
            SaveFolder(target, parentId);
        }

        /// <summary>The copy of a subfolder takes its name from the original (a renamed folder) and the window hears of it.</summary>
        private void SyncFolderSettings(Folder source, Folder target)
        {
            // Only the name is kept in step; the same name means no update and no event.
            if (target.DisplayName == source.DisplayName)
                return;
            Log(string.Format("Mixfolder: renamed {0} to {1}", target.DisplayName, source.DisplayName), Logger.loglevel.info);
            target.DisplayName = source.DisplayName;
            UpdateFolder(target);
            OnFolderUpdate?.Invoke(this, new SubfolderEventArgs(source.Id.UniqueId, target.Id.UniqueId, source.DisplayName, source.Id.UniqueId));
        }

        /// <summary>
        /// Keeps the job: a job of a job file in its file, a sub-job of a subfolder in the service's database
        /// (its main job's id names it there, ExMixedFoldersService.AttachMixJob loads it back).
        /// </summary>
        internal void SaveConfig(bool clearSyncData)
        {
            if (clearSyncData)
                ClearSyncData();
            XmlSerializer serializer = ExMixedFoldersService.jobSerializer;
            // A job with a file is written to it; a sub-job without one goes to the service's
            // database.
            if (filename != null)
            {
                lock (ExMixedFoldersService.jobFileLock)
                {
                    // The file is overwritten as a whole, under jobFileLock.
                    using (StreamWriter writer = new StreamWriter(filename))
                        serializer.Serialize(writer, this);
                    filetime = File.GetLastWriteTimeUtc(filename);   // the service's own write is no change to reload
                }
                return;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                // The shared serializer is used under the same lock as on the file path; the
                // database write happens outside the lock.
                lock (ExMixedFoldersService.jobFileLock)
                {
                    serializer.Serialize(stream, this);
                }
                new C.SQLExecutor(ExMixedFoldersService.ServiceExMixedFolders.ServiceName).set_config(SMixJobID, MainJobID, FolderPath1, 1, stream.ToArray());
            }
        }

        /// <summary>The number of items in folder 1 or 2 (ItemCount1/2 of the status).</summary>
        internal int CountMsgs(bool folder1)
        {
            ExchangeServiceAcc account = folder1 ? ServiceAccount1 : ServiceAccount2;
            FolderId folderId = folder1 ? FolderId1 : FolderId2;
            // When not connected or without a folder, the count is 0 and ItemCount1/2 keep their
            // values.
            if (account == null || folderId == null || !account.Service_is_connected)
                return 0;
            Folder folder;
            try
            {
                folder = ExMixedFoldersService.FolderBind(account.Service, folderId, new PropertySet(BasePropertySet.IdOnly, FolderSchema.TotalCount), "");
            }
            catch (ServiceResponseException ex)
            {
                // Only ServiceResponseException is logged and counted as 0; other errors reach the
                // caller.
                Log(string.Format("Items of {0} not counted: {1}", folder1 ? FolderPath1 : FolderPath2, ex.Message), Logger.loglevel.error);
                return 0;
            }
            if (folder1)
                ItemCount1 = folder.TotalCount;
            else
                ItemCount2 = folder.TotalCount;
            return folder.TotalCount;
        }

        /// <summary>The mailbox the requests of a domain are routed to: the impersonated user of that domain, else the first the directory knows.</summary>
        private static string ResolveRoutingMailbox(ExchangeService service, string domain)
        {
            string user = service.ImpersonatedUserId != null ? service.ImpersonatedUserId.Id : null;
            // The impersonated user wins when its address ends in "@" + domain, case ignored.
            // Otherwise the first directory match is used, else the impersonated user or null.
            if (!string.IsNullOrEmpty(user) && user.EndsWith("@" + domain, StringComparison.OrdinalIgnoreCase))
                return user;
            NameResolutionCollection found = service.ResolveName("@" + domain, ResolveNameSearchLocation.DirectoryOnly, false);
            return found.Count > 0 ? found[0].Mailbox.Address : user;
        }

        /// <summary>The names of a contact (Merge_Contact, MixJob.MergeContact.cs); a dry run only logs what differs.</summary>
        private void Merge_Contact_Names(Contact source, Contact target, bool dryRun)
        {
            Action<string, Func<Contact, string>, Action<string>> merge = (name, get, set) =>
            {
                string value;
                // A name the source does not have loaded is skipped, and one the target lacks
                // counts as null and is set.
                try { value = get(source); } catch (ServiceObjectPropertyException) { return; }
                string current = null;
                try { current = get(target); } catch (ServiceObjectPropertyException) { }
                // Ordinal string equality: equal values are not written, so the contact stays
                // unchanged.
                if (current == value)
                    return;
                if (dryRun)
                    Log(string.Format("Contact {0}: '{1}' -> '{2}'", name, current, value), Logger.loglevel.debug);
                else
                    set(value);
            };
            merge("GivenName", c => c.GivenName, v => target.GivenName = v);
            merge("MiddleName", c => c.MiddleName, v => target.MiddleName = v);
            merge("Surname", c => c.Surname, v => target.Surname = v);
            merge("Initials", c => c.Initials, v => target.Initials = v);
            merge("NickName", c => c.NickName, v => target.NickName = v);
            merge("DisplayName", c => c.DisplayName, v => target.DisplayName = v);
            merge("FileAs", c => c.FileAs, v => target.FileAs = v);
            merge("CompanyName", c => c.CompanyName, v => target.CompanyName = v);
            merge("Department", c => c.Department, v => target.Department = v);
        }

        /// <summary>The item's PR_SEARCH_KEY in hex, for the log.</summary>
        private static string SearchKeyHex(Item item)
        {
            byte[] key;
            // BitConverter gives pairs of hex digits joined by '-', e.g. "0A-1B". The result is
            // empty when the item has no search key.
            return item.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSearchKey, out key) && key != null ? BitConverter.ToString(key) : "";
        }

        /// <summary>Single appointments that ended before this are not copied (LastModificationLimit days back), else null.</summary>
        internal DateTime? MinModificationTime
        {
            // Local time minus the limit: a limit of 7 read at noon gives noon seven days earlier.
            get { return LastModificationLimit.HasValue ? DateTime.Now.AddDays(-LastModificationLimit.Value) : (DateTime?)null; }
        }

        // What MoveToSync (MixJob.MoveItem.cs) calls.
        /// <summary>The kind of item an item class names (IPM.Contact -> Contact ...).</summary>
        private static object ItemTypeGetClassName(string itemClass)
        {
            if (string.IsNullOrEmpty(itemClass)) return nameof(Item);
            // The prefix tests are case-sensitive: "IPM.Note.SMIME" gives EmailMessage, but
            // "ipm.note" gives Item.
            if (itemClass.StartsWith("IPM.Appointment")) return nameof(Appointment);
            if (itemClass.StartsWith("IPM.Contact")) return nameof(Contact);
            if (itemClass.StartsWith("IPM.DistList")) return nameof(ContactGroup);
            if (itemClass.StartsWith("IPM.Task")) return nameof(Task);
            if (itemClass.StartsWith("IPM.Post")) return nameof(PostItem);
            if (itemClass.StartsWith("IPM.Schedule.Meeting")) return nameof(MeetingMessage);
            if (itemClass.StartsWith("IPM.Note")) return nameof(EmailMessage);
            return nameof(Item);
        }

        /// <summary>A meeting item on a server up to the given version: its content must be re-read before it is mirrored.</summary>
        private bool CheckMeetingWorkaround(Item item, ExchangeVersion version)
        {
            // Only meetings on a service requested at the given version or older are reloaded.
            if (item.Service.RequestedServerVersion > version || !docExMixedFunctions.IsMeeting(item))
                return false;
            item.Load(new PropertySet(BasePropertySet.FirstClassProperties));
            return true;
        }

        /// <summary>The copy of an item made through its exported content, saved by the other service next to the item.</summary>
        private Item CreateMirror(Item item, ExchangeService serviceTo)
        {
            byte[] content = LoadCopyItemIfChanged(item.Service, item.Id);
            ItemId copyId = (ItemId)docExMixedFunctions.ImportExchangeMimeContent(serviceTo, item.ParentFolderId, EWS_Proxy.CreateActionType.CreateNew, "", content);
            // Bound with the link id property, so the caller can read it at once.
            return ExMixedFoldersService.ItemBind(serviceTo, copyId, new PropertySet(BasePropertySet.FirstClassProperties, ExMixedFoldersLinkId), "");
        }

        /// <summary>Search the other folder for a copy by PR_SEARCH_KEY when no link finds it (ChangeProcess, MixJob.ChangeProcess.cs).</summary>
        internal bool NeedPR_SEARCH_KEY = true;

        // The calls of MixJob.SynchronizeItems.cs whose definitions are missing.
        internal static bool IsConnected(ExchangeServiceAcc account) => account.Service_is_connected;

        internal static bool Connect(ExchangeServiceAcc account, string password) => account.Init(password);

        internal static void Disconnect(ExchangeServiceAcc account) => account.Unconnect();

        internal static object GetService(ExchangeServiceAcc account) => account.Service;

        /// <summary>The service with the anchor mailbox header of its impersonated user (MixJob.cs).</summary>
        internal object PrepareService(object service)
        {
            SetImpersonationAnchorHeader((ExchangeService)service);
            return service;
        }

        internal static string GetMessage(Exception ex) => ex.Message;

        internal static object Concat(object first, object second) => string.Concat(first, second);

        internal static object Format(string format, object first, object second, object third) => string.Format(format, first, second, third);

        internal static object FormatWithArgs(string format, object[] args) => string.Format(format, args);

        /// <summary>
        /// Milliseconds since system start as an int. It turns negative after about 24.9 days, so
        /// compare differences only.
        /// </summary>
        internal static int GetTickCount() => Environment.TickCount;

        internal static bool ContainsText(string text, string part) => text != null && text.Contains(part);

        internal static string GetOwner() => ExMixedFoldersService.ServiceExMixedFolders.ServiceName;

        internal static void ReportRate(string owner, string logname, object text, bool isError, MixJob job)
        {
            ExMixedFoldersService.sendLogInformationToConfigurator(owner, logname, (string)text, isError, job);
        }

        /// <summary>How the job learns of changes in folder 1, for the log.</summary>
        internal string getSubscriptionInfo1()
        {
            return Properties.Settings.Default.StreamingNotificationAllowed ? "streaming notifications" : "polling";
        }

        internal static object GetCurrentThread() => Thread.CurrentThread;

        internal static int GetManagedThreadId(object thread) => ((Thread)thread).ManagedThreadId;
    }

    /// <summary>The patterns of a job's category filter: "a;b;~c" (MixJob.ItemChecks.cs reads the same text).</summary>
    internal class CategoryPatterns
    {
        private readonly string[] patterns;

        internal CategoryPatterns(string category)
        {
            // Empty entries are dropped: "a;;~b" gives two patterns. The text must not be null.
            patterns = category.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The category starts with one of the included patterns.</summary>
        internal bool IfMatchPatternDoCategory(string category)
        {
            // Excluded patterns never match here. The match is a case-insensitive prefix, so
            // "Work" matches "Work/Project".
            return patterns.Any(p => !p.StartsWith("~") && category.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The category contains one of the patterns (included or excluded).</summary>
        internal bool ifContainsDoCategory(string category)
        {
            // The '~' is stripped and the pattern may stand anywhere in the category, so "~Priv"
            // matches "Private".
            return patterns.Any(p => category.IndexOf(p.TrimStart('~'), StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>The format of the short link id a meeting request gets (Guid.ToString format "N", valid base64).</summary>
    internal enum PropertyWhyTs
    {
        /// <summary>
        /// Stored as the character's code; cast it to char to use it as a format string.
        /// </summary>
        PropertyConst = 'N'
    }
}
