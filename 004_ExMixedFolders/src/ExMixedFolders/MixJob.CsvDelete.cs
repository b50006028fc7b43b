/*
 * Removes items from the destination folder whose CSV link ID no longer appears in the caller's
 * list of source IDs. It pages through the destination folder 100 items at a time, fetching only
 * items that carry the link property. It deletes each unmatched item, then calls itself for the
 * next page. Each page query runs under an EWS retry policy, and any failure is logged and
 * rethrown to the caller.
 */
using ExMixedFolders.Logging;
using Humanizer;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BodyType = Microsoft.Exchange.WebServices.Data.BodyType;
using File = System.IO.File;
using ItemAttachment = Microsoft.Exchange.WebServices.Data.ItemAttachment;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;
using System.Data.SQLite;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;
using Random = System.Random;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// keepIDs holds the link IDs still present in the source, and offset is the zero-based
        /// position in the destination folder where this page starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckDeleted(List<string> keepIDs, int offset)
        {
            try
            {
                var folder = ExMixedFolders.ExMixedFoldersService.FolderBind(ServiceAccount2.Service, new Microsoft.Exchange.WebServices.Data.FolderId(FolderUniqueId2), Microsoft.Exchange.WebServices.Data.PropertySet.IdOnly, "");

                var view = new ItemView(100, offset);
                // From here on, offset points at the next page; the view has already taken the old
                // value.
                offset = offset + 100;
                view.Traversal = ItemTraversal.Shallow;
                view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, CSVLinkID);
                view.OffsetBasePoint = OffsetBasePoint.Beginning;
                // Only items that have the link property are fetched, so items without it are
                // never deleted here.
                var searchFilter1 = new SearchFilter.Exists(CSVLinkID);


                var adl = new Func<FindItemsResults<Item>>(() =>
                {
                    while (true)
                    {
                        try
                        {
                            return folder.FindItems(searchFilter1, view);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (OutOfMemoryException)
                        {
                            throw;
                        }
                        catch (ServiceRequestException sre)
                        {
                            WebException webExceptionInner = ExMixedFolders.Helper.RetryFactory.GetWebException(sre);
                            // A missing inner web exception, or a timeout, name resolution or
                            // connect failure, causes a pause of about 36 seconds before
                            // rethrowing; any other error is rethrown at once.
                            if (webExceptionInner == null
                                || webExceptionInner != null
                                && (
                                    webExceptionInner.Status == WebExceptionStatus.Timeout ||
                                    webExceptionInner.Status == WebExceptionStatus.NameResolutionFailure ||
                                    webExceptionInner.Status == WebExceptionStatus.ConnectFailure
                                    )
                                )
                            {
                                Thread.Sleep(35700);
                                throw; // the retry policy decides whether to try again
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                });
                var policy = ExMixedFolders.Helper.RetryFactory.MakeEWSRetryPolicyL3("CheckDeleted");
                policy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;
                FindItemsResults<Item> results = policy.ExecuteAction(adl);
                policy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;

                if (results.TotalCount > 0)
                {
                    int deleted = 0;
                    foreach (var item in results)
                    {
                        object CSV_LINK_ID_CP;
                        item.TryGetProperty(CSVLinkID, out CSV_LINK_ID_CP);
                        // Contains uses object equality, so an item is kept only when its property
                        // value equals one of the strings in keepIDs.
                        if (!((IEnumerable<object>)keepIDs).Contains(CSV_LINK_ID_CP))
                        {
                            Log(String.Format("ID {0} Subject {1} Not In Source Source Was Deleted Deleting In Destination", CSV_LINK_ID_CP.ToString(), GetSubject(item)), ExMixedFolders.Logging.Logger.loglevel.info);

                            // Public folder destinations are soft deleted, while mailbox
                            // destinations have the item moved to Deleted Items.
                            if (Is2PublicFolder)
                                DeleteItem(item, DeleteMode.SoftDelete, SMixJobID);
                            else
                                DeleteItem(item, DeleteMode.MoveToDeletedItems, SMixJobID);
                            deleted++;
                        }
                    }
                    // Deleted items leave the folder, so later items shift up. For example,
                    // starting at 0 with 3 deletions, offset is now 100 and the next page starts
                    // at 97, so no item is skipped. Each further page adds one level of recursion.
                    if (results.MoreAvailable)
                        CheckDeleted(keepIDs, offset - deleted);
                }
            }
            catch {
                // Any failure, including one the retry policy stopped retrying, is logged here and
                // passed on.
                Log("ERROR GETTING ITEMS FOR DELETE",ExMixedFolders.Logging.Logger.loglevel.error);
                throw; }           

        }
    }
}
