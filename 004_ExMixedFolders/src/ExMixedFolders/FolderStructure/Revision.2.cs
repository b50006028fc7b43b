/*
 * Builds a revision of two Exchange folder trees, a left one and a right one, by writing one row
 * per item into a RevisionDB cache, and can also soft-delete duplicate appointments and contacts
 * on one side. CreateRevision must run before either export method, because it creates the cache
 * that they read. It walks the whole left tree and then the right one through the recursive
 * Revision_. Revision_ stores each item's id, link id, subject and modification data, adds a row
 * for each empty folder and adds error rows for subfolders that fail. When duplicate removal is on
 * for the side being walked, FillCache groups items by subject, keeps only matching candidates and
 * deletes every one but the earliest-modified.
 */
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExMixedFolders.FolderStructure
{
    using Resources = ExMixedFolders.Properties.Resources;

    public class Revision
    {
        /// <summary>
        /// CreateRevision creates a new one on every call. All inserts and both export methods go
        /// through it, so CreateRevision must have run first.
        /// </summary>
        private RevisionDB cache;
        /// <summary>
        /// Assigned from f1 in the constructor and walked as the left side.
        /// </summary>
        Folder t;
        /// <summary>
        /// Assigned from f2 in the constructor and walked as the right side.
        /// </summary>
        Folder s;
        /// <summary>
        /// When subfolders are listed, this excludes folders whose hidden attribute is true. It is
        /// shared by all instances.
        /// </summary>
        private static SearchFilter folderfilter = new SearchFilter.IsNotEqualTo(KnownExtendedProperties.Instance.PidTagAttributeHidden, true);
        /// <summary>
        /// Set when removeDuplicates is 1, and turns on duplicate removal for the left side only.
        /// </summary>
        private bool removeall;
        /// <summary>
        /// Set when removeDuplicates is 2, and turns on duplicate removal for the right side only.
        /// </summary>
        private bool removedouble;

        /// <summary>
        /// Create Folder Structure From Exchange Folders
        /// </summary>
        /// <param name="f1">Leftmost Exchange Folder</param>
        /// <param name="f2">Rightmost Exchange Folder</param>
        /// <param name="removeDuplicates">1 removes duplicates in the left folder, 2 in the right folder</param>
        public Revision(Folder f1, Folder f2, int removeDuplicates = 0)
        {
            bool removeduplicates, removeall;
            t = f1;
            // With removeDuplicates 1 only removeall is set, and with 2 only removedouble is set.
            // Any other value, including the default 0, leaves both off, so at most one side is
            // ever cleaned.
            removeall = removeDuplicates == 1;
            removeduplicates = removeDuplicates == 2;
            if (removeall)
                removeduplicates = false;
            this.removedouble = removeduplicates;
            this.removeall = removeall;
            s = f2;
        }
        /// <summary>
        /// returns a List of Transformed RevisionFolders contained in the current Folder;
        /// </summary>
        /// <returns>List of RevisionData</returns>
        public List<RevisionData> ExportRevisionData()
        {
            // Reads from the cache built by the most recent CreateRevision call.
            return cache.ExportRevisionData();
        }
        /// <summary>
        /// returns Folder Statistics
        /// </summary>
        /// <returns>List of Folder Statistics</returns>
        public List<FolderStatistics> ExportFolderStatistic()
        {
            return cache.ExportFolderStatistic();
        }
        /// <summary>
        /// creates revision from exchange folders
        /// </summary>
        public bool CreateRevision(string mandant, string jobname,bool syncsubfolders)
        {
            // Either walk can throw, and the catch rethrows, so the method returns true or throws;
            // it never returns false.
            bool success=false;
            try
            {
                // Replaces any cache from an earlier call on this instance before either side is
                // walked.
                cache = new RevisionDB(mandant,jobname);                
                //start revision of left Folder
                ExFolder r1 = new ExFolder(t);
                // The left side is finished, including its subfolders and any duplicate removal,
                // before the right side starts. The returned subfolder list is not used.
                Revision_(r1,true, mandant, syncsubfolders);
                //start revision on right Folder
                ExFolder r2 = new ExFolder(s);
                Revision_(r2,false, mandant, syncsubfolders);
                success = true;
            }
            catch
            {
                throw;
            }
            return success;
        }
        /// <summary>
        /// Writes the items of the folder and of its subfolders into the revision cache
        /// </summary>
        /// <param name="structure">folder to be transformed into revision</param>
        /// <param name="isleft">true if the folder is on the left side</param>
        /// <returns>all subfolders, empty list if subfolders are not synchronized</returns>
        private IEnumerable<ExFolder> Revision_(ExFolder structure,bool isleft,string Mandant, bool syncsubfolders)
        {
            // This path, with the folder class in brackets, is stored in every row of this folder
            // and is hashed for the empty-folder row.
            string FolderPath = ExFolder.FolderPath(structure.Folder()) + " [" + structure.Folder().FolderClass + "]";
            Logger.Log("", FolderPath + " [" + structure.TotalItemCount + "]", Logger.loglevel.debug);
            //get all items from the folder
            IEnumerable<Item> items = structure.GetItems(new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, new ExProperties().ExMixedFoldersLinkId, ItemSchema.LastModifiedName, ItemSchema.LastModifiedTime, ItemSchema.ItemClass));
            // Precedence groups this as (isleft && removeall) || (!isleft && removedouble). For
            // example, with removeDuplicates 1 it is true on the left walk and false on the right
            // one.
            var deletecache = isleft && removeall || !isleft && removedouble;
            // Items are inserted from several threads at once, so these cache calls run
            // concurrently.
            items.AsParallel().ForAll(item => //now for all items do....
           {
               string subject = item.Subject;
               byte[] o = new byte[] { };
               string base64;
               // An item without the link id property still gets a row, with the
               // Revision_SyncError resource text written as its link id.
               if (item.TryGetProperty(new ExProperties().ExMixedFoldersLinkId, out o))
               {
                   base64 = Convert.ToBase64String(o);
               }
               else
               {
                   base64 = Resources.Revision_SyncError;
               }
               if (isleft)
                   cache.insertLeftElem(item.Id.UniqueId, base64, structure.Folderid.UniqueId, subject, items.Count(), structure.TotalItemCount, FolderPath, item.LastModifiedName, item.LastModifiedTime, item.ItemClass);
               else
                   cache.insertRightElem(item.Id.UniqueId, base64, structure.Folderid.UniqueId, subject, items.Count(), structure.TotalItemCount, FolderPath, item.LastModifiedName, item.LastModifiedTime, item.ItemClass);
           });
            // ForAll has returned by now, so every item of this folder is already in the cache
            // when FillCache looks up duplicates by subject and folder.
            if (deletecache)
                FillCache(items, structure.Folderid.UniqueId, isleft);
            // For an empty folder, one row is written with the Revision_Folder resource as item id
            // and the hash of FolderPath as link id, so the folder itself still has a row.
            if (items.Count() == 0)
            {
                if (isleft)
                    cache.insertLeftElem(Resources.Revision_Folder, FolderPath.GetHashCode().ToString(), structure.Folderid.UniqueId, Resources.Revision_SyncError, items.Count(), structure.TotalItemCount, FolderPath, Resources.Revision_SyncError, DateTime.Now, "");
                else
                    cache.insertRightElem(Resources.Revision_Folder, FolderPath.GetHashCode().ToString(), structure.Folderid.UniqueId, Resources.Revision_SyncError, items.Count(), structure.TotalItemCount, FolderPath, Resources.Revision_SyncError, DateTime.Now, "");
            }
            //Make subfolders...
            if (syncsubfolders)
            {
                // Recursion follows the folder tree, and each subfolder is walked with the same
                // side, mandant and subfolder setting.
                foreach (ExFolder f in ExFolder.GetSubfolders(structure, folderfilter))
                {
                    WellKnownFolderName? wellKnownFolder = ExFolder.GetWellKnownFolderNameFromFolder(f.Folder());

                    // Subfolders rejected by CanSyncSubfolder are skipped without a row, together
                    // with everything below them.
                    if (MixJob.CanSyncSubfolder(f.Folder().Service, f.Folder(), "", false, wellKnownFolder))
                    {
                        try
                        {
                            // A new retry policy for each subfolder reruns that subfolder's whole
                            // walk when the policy retries.
                            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL2(Resources.Revision_SyncError);
                            policy.Retrying += RetryFactory.policy_Retrying;
                            policy.ExecuteAction(() => { Revision_(f, isleft, Mandant, syncsubfolders); });
                            policy.Retrying -= RetryFactory.policy_Retrying;
                        }
                        catch (Exception ex)
                        {
                            // Once the policy stops retrying, the error is logged, along with each
                            // inner exception of an AggregateException. A row with the message as
                            // both item id and link id is then written under the parent folder's
                            // id and path, and the loop goes on with the next subfolder.
                            Logger.Log("", ex.Message, Logger.loglevel.error);
                            if (ex is AggregateException)
                            {
                                AggregateException aex = ex as AggregateException;
                                foreach (Exception aex2 in aex.InnerExceptions)
                                {
                                    Logger.Log("", aex2.Message, Logger.loglevel.error);
                                }
                            }
                            if (isleft)
                                cache.insertLeftElem(ex.Message, ex.Message, structure.Folderid.UniqueId, Resources.Revision_HABException, 0, 0, FolderPath + "", Resources.Revision_HABException, DateTime.Now, "");
                            else
                                cache.insertRightElem(ex.Message, ex.Message, structure.Folderid.UniqueId, Resources.Revision_HABException, 0, 0, FolderPath + "", Resources.Revision_HABException, DateTime.Now, "");
                        }
                    }
                }
            }
            else
            {
                // Without subfolder sync the walk stops here and returns an empty list.
                return new List<ExFolder>();
            }
            // Lists the subfolders again for the caller; the recursion above ignores this value.
            return ExFolder.GetSubfolders(structure, folderfilter);
        }
        /// <summary>
        /// removes duplicate appointments and contacts of the folder
        /// </summary>
        private void FillCache(IEnumerable<Item> b, string ExchangeFolder, bool isleft = true)
        {
            try
            {
                // Works on a copy, handling the head item and then removing it. Items that are
                // neither appointments nor contacts are passed over.
                var items = new List<Item>(b);
                while (items.Count() > 0)
                {
                    var message = items[0];
                    try
                    {
                        Appointment appointment = message as Appointment;
                        Contact contact = message as Contact;
                        if (appointment != null)
                        {
                            fillCacheWithAppointment(ExchangeFolder, isleft, appointment);
                        }
                        else if (contact != null)
                        {
                            fillCacheWithContact(ExchangeFolder, isleft, contact);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged at debug level, and the loop goes on
                        // with the next item.
                        Logger.Log("", ex.Message, Logger.loglevel.debug);
                    }
                    items.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("", ex.Message, Logger.loglevel.error);
            }
            // Logged whether or not an error occurred.
            Logger.Log("", "Done ", Logger.loglevel.info);
            return;
        }

        private void fillCacheWithContact(string ExFolder, bool isleft, Contact contact)
        {
            bool moreThanOneTouch;
            List<string> sortedEntriesOfCache;

            // The bound contact is discarded. Any exception it raises ends the work on this
            // contact in FillCache's catch.
            ExMixedFoldersService.ContactItemBind(contact.Service, new ItemId(contact.Id.UniqueId), PropertySet.IdOnly, "");
            // Ids of the cached rows on this side that have the same subject and folder; they are
            // the duplicate candidates.
            sortedEntriesOfCache = cache.GetAllElementsWithSameSubjectAndFolder(contact.Subject, ExFolder, isleft ? RevisionDataType.left : RevisionDataType.right);
            moreThanOneTouch = sortedEntriesOfCache.Count() > 1;

            // Zero or one match leaves nothing to clean. Zero is also logged at debug level.
            if (!moreThanOneTouch)
            {
                if (sortedEntriesOfCache.Count() == 0)
                    Logger.Log("", string.Format("No revision ({0}) found for element {1}", sortedEntriesOfCache.Count(), contact.Subject), Logger.loglevel.debug);
                return;
            }
            Logger.Log("", string.Format("Element requires more than one touch! Number of revisions: {0} {1}", sortedEntriesOfCache.Count(), contact.Subject), Logger.loglevel.debug);
            MixJob.LoadItem(contact, new PropertySet(BasePropertySet.IdOnly, ContactSchema.EmailAddress2, ContactSchema.EmailAddress1, ItemSchema.LastModifiedTime));
            EmailAddress l1 = null, l2 = null;
            // A missing address slot stays null and is compared as absent below.
            contact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress1, out l1);
            contact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress2, out l2);

            //drop entries whose e-mail addresses differ from the contact
            for (int count = 0; count < sortedEntriesOfCache.Count(); count++)
            {
                try
                {
                    Contact l_s = ExMixedFoldersService.ContactItemBind(contact.Service, new ItemId(sortedEntriesOfCache[count]),
                        new PropertySet(BasePropertySet.IdOnly, ContactSchema.EmailAddress2,
                        ContactSchema.EmailAddress1, ItemSchema.LastModifiedTime), "");
                    EmailAddress r1 = null, r2 = null;
                    l_s.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress1, out r1);
                    l_s.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress2, out r2);
                    // Example: the contact has address 1 a@x and no address 2, and a cached entry
                    // has a@x and b@x. The null checks on address 2 disagree, so that entry is
                    // dropped. Equal addresses, or both missing, keep an entry.
                    bool diff = (r1 != null && l1 != null && r1.Address != l1.Address)
                        || (r2 != null && l2 != null && r2.Address != l2.Address)
                        || (r1 == null) != (l1 == null)
                        || (r2 == null) != (l2 == null);
                    if (diff)
                    {
                        sortedEntriesOfCache.RemoveAt(count);
                        count--;
                    }
                }
                catch (Exception)
                {
                    // Entries that cannot be bound are dropped from the candidates as well.
                    sortedEntriesOfCache.RemoveAt(count);
                    count--;
                }
            }

            //delete the newer of two equal elements until one is left
            while (sortedEntriesOfCache.Count() > 1)
            {
                try
                {
                    Contact first = ExMixedFoldersService.ContactItemBind(contact.Service, new ItemId(sortedEntriesOfCache[0]),
                        new PropertySet(BasePropertySet.IdOnly, ItemSchema.LastModifiedTime, ItemSchema.Subject), "");
                    Contact second = ExMixedFoldersService.ContactItemBind(contact.Service, new ItemId(sortedEntriesOfCache[1]),
                        new PropertySet(BasePropertySet.IdOnly, ItemSchema.LastModifiedTime, ItemSchema.Subject), "");
                    // Example: if first was modified at 10:05 and second at 10:00, first is
                    // deleted. With equal times, second is deleted. Each round therefore keeps the
                    // earlier-modified entry at the front.
                    if (first.LastModifiedTime > second.LastModifiedTime)
                    {
                        MixJob.DeleteItem(first, DeleteMode.SoftDelete, "");
                        sortedEntriesOfCache.Remove(first.Id.UniqueId);
                    }
                    else
                    {
                        MixJob.DeleteItem(second, DeleteMode.SoftDelete, "");
                        sortedEntriesOfCache.Remove(second.Id.UniqueId);
                    }
                    Logger.Log("", string.Format(Resources.Revision_ElementDeletedInOtherFolder, MixJob.GetSubject(first)), Logger.loglevel.info);
                }
                catch (Exception ex)
                {
                    // Any failure stops cleaning this contact and leaves the remaining candidates
                    // undeleted.
                    Logger.Log("", ex.Message, Logger.loglevel.debug);
                    return;
                }
            }
        }

        private void fillCacheWithAppointment(string ExchangeFolder, bool isleft, Appointment source)
        {
            bool moreThanOneTouch;
            List<string> sortedEntriesOfCache;

            // The bound appointment is discarded. Any exception it raises ends the work on this
            // appointment in FillCache's catch.
            ExMixedFoldersService.AppointmntItemBind(source.Service, new ItemId(source.Id.UniqueId), PropertySet.IdOnly, "");
            sortedEntriesOfCache = cache.GetAllElementsWithSameSubjectAndFolder(source.Subject, ExchangeFolder, isleft ? RevisionDataType.left : RevisionDataType.right);
            moreThanOneTouch = sortedEntriesOfCache.Count() > 1;
            // Unlike the contact case, nothing is logged when there are fewer than two matches.
            if (!moreThanOneTouch)
                return;

            MixJob.LoadItem(source, new PropertySet(BasePropertySet.IdOnly, AppointmentSchema.Start, AppointmentSchema.End, ItemSchema.LastModifiedTime));

            //drop entries with a different start or end
            for (int count = 0; count < sortedEntriesOfCache.Count(); count++)
            {
                try
                {
                    Appointment firstItemInCache = ExMixedFoldersService.AppointmntItemBind(source.Service, new ItemId(sortedEntriesOfCache[count]),
                         new PropertySet(BasePropertySet.IdOnly, AppointmentSchema.Start, AppointmentSchema.End, ItemSchema.LastModifiedTime), "");
                    // A candidate stays only if both Start and End equal the source's. For
                    // example, an entry with the same subject that starts an hour later is
                    // dropped.
                    bool newAppointment = (firstItemInCache.Start != source.Start || firstItemInCache.End != source.End);
                    if (newAppointment)
                    {
                        sortedEntriesOfCache.RemoveAt(count);
                        count--;
                    }
                }
                catch
                {
                    // Entries that cannot be bound are dropped from the candidates.
                    sortedEntriesOfCache.RemoveAt(count);
                    count--;
                }
            }

            //delete the newer of two equal appointments until one is left
            while (sortedEntriesOfCache.Count() > 1)
            {
                // There is no try here: a bind or delete failure leaves this method and is logged
                // by FillCache, which ends the cleanup for this subject group.
                Appointment first = ExMixedFoldersService.AppointmntItemBind(source.Service, new ItemId(sortedEntriesOfCache[0]),
                    new PropertySet(BasePropertySet.IdOnly, ItemSchema.LastModifiedTime), "");
                Appointment second = ExMixedFoldersService.AppointmntItemBind(source.Service, new ItemId(sortedEntriesOfCache[1]),
                    new PropertySet(BasePropertySet.IdOnly, ItemSchema.LastModifiedTime), "");
                // Same rule as for contacts, but removal is by list position, so the kept entry
                // sits at index 0 after each round.
                if (first.LastModifiedTime > second.LastModifiedTime)
                {
                    MixJob.DeleteItem(first, DeleteMode.SoftDelete, "");
                    sortedEntriesOfCache.RemoveAt(0);
                }
                else
                {
                    MixJob.DeleteItem(second, DeleteMode.SoftDelete, "");
                    sortedEntriesOfCache.RemoveAt(1);
                }
                // The logged subject is the source appointment's, not the deleted one's.
                Logger.Log("", string.Format(Resources.Revision_AppointmentDeletedInOtherFolder, MixJob.GetSubject(source)), Logger.loglevel.info);
            }
        }
    }
}
