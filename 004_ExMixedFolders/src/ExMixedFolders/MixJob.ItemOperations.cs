/*
 * Wraps Exchange Web Services item and folder calls (delete, load and move) so that transient
 * failures are retried through policies from RetryFactory. The load methods, DeleteItem and
 * MoveItem each build a fresh policy per call, attach RetryFactory.policy_Retrying to its Retrying
 * event, and detach it again only after the call succeeds. DeleteItem falls back to a hard delete
 * when a move-to-Deleted-Items delete fails. DeleteItemWithoutNotifications chooses delete
 * overloads by the requested server version, with 4 as the threshold. MoveItem handles specific
 * EWS errors by altering or resending the item and calling itself with a counter, then rethrows
 * once the counter reaches 3.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Delete given Item, logging with the id of this job
        /// See <see cref="DeleteItem(Item, DeleteMode, string)"/>
        /// </summary>
        /// <param name="item">Item to delete</param>
        /// <param name="mode">Deletion mode</param>
        private void DeleteJobItem(
            Item item,
            DeleteMode mode = DeleteMode.SoftDelete
        )
        {
            // SMixJobID becomes the log prefix, so the fallback message from DeleteItem is tagged
            // with this job. The mode defaults to SoftDelete.
            DeleteItem(item, mode, SMixJobID);
        }

        /// <summary>
        /// Takes object so that the non-appointment path can call Delete through dynamic, which
        /// binds the overload against the item's runtime type. The argument must still be an Item,
        /// because every branch casts it to reach Service.
        /// </summary>
        private static void DeleteItemWithoutNotifications(
            object item,
            DeleteMode mode = DeleteMode.SoftDelete
        )
        {
            bool isAppointment = false;
            Appointment appointment = null;
            bool canSendCancellations;
            // Appointment detection compares the runtime type's full name against the
            // ExMixedFolders.WebServices.Data prefix instead of using an is check. A matching type
            // that does not derive from Appointment makes the cast throw InvalidCastException.
            if (item.GetType().ToString().StartsWith("ExMixedFolders.WebServices.Data"))
            {
                appointment = (Appointment)item;
                isAppointment = true;
            }
            if (isAppointment)
            {
                if ((int)((Item)item).Service.RequestedServerVersion >= 4) // Exchange2007 doesnt support SendCancellation -> ArgumentException
                    canSendCancellations = true;
                else
                    canSendCancellations = false;
                // When the version is below 4, the appointment branch ends without calling Delete.
                if (canSendCancellations == true)
                    appointment.Delete(mode, SendCancellationsMode.SendToNone);
            }
            else
            {
                // Catch ArgumentException from Exchange 2007
                try
                {
                    // Because the call is dynamic, the one- or two-argument Delete overload is
                    // resolved at run time against the item's concrete type.
                    if ((int)(((Item)item).Service.RequestedServerVersion) < 4)
                    { ((dynamic)item).Delete(mode); }
                    else
                        ((dynamic)item).Delete(mode, true);
                }
                catch (ArgumentException)
                {
                    // When Delete throws ArgumentException, the item is deleted by id through the
                    // service instead. From version 4 on, the fifth DeleteItems argument passes
                    // suppressReadReceipt as true.
                    var service = ((Item)item).Service;
                    if ((int)(service.RequestedServerVersion) >= 4)
                    {
                        service.DeleteItems(
                            new ItemId[] { ((Item)item).Id },
                            mode,
                            SendCancellationsMode.SendToNone,
                            AffectedTaskOccurrence.AllOccurrences,
                            true
                        );
                    }
                    else
                    {
                        // Neither DeleteItems call is covered by the ServiceVersionException
                        // clause below. Sibling catch clauses only see exceptions from the try
                        // block, so a failure here reaches the caller.
                        service.DeleteItems(
                            new ItemId[] { ((Item)item).Id },
                            mode,
                            SendCancellationsMode.SendToNone,
                            AffectedTaskOccurrence.AllOccurrences
                        );
                    }
                }
                /**
                 *  Exchange 2007 doesn't support instances/occurrences deleting
                 */
                catch (ServiceVersionException)
                {
                    ((dynamic)item).Delete(mode);
                }
            }
        }

        /// <summary>
        /// Deletes one item under the L1 EWS retry policy. Appointments use the overload with
        /// SendCancellationsMode.SendToNone so that no cancellations are sent. loginfo is used only
        /// as the prefix of the fallback log line.
        /// </summary>
        public static void DeleteItem(
            Item item,
            DeleteMode mode,
            string loginfo
        )
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyRemovePublicFolderItem");
            policy.Retrying += RetryFactory.policy_Retrying;
            try
            {
                policy.ExecuteAction(() =>
                {
                    // Delete the item.
                    if (item is Appointment) ((Appointment)item).Delete(mode, SendCancellationsMode.SendToNone); else item.Delete(mode);
                });
            }
            catch
            {
                // The catch runs only after the policy has given up. For MoveToDeletedItems the
                // item is treated as already moved, as the log text says, and a HardDelete is
                // issued under the same policy. Any other mode rethrows with the original stack.
                if (mode == DeleteMode.MoveToDeletedItems)
                {
                    Logger.log(loginfo, string.Format("DeleteMode=MoveToDeletedItems, ItemId={0}: Should be already deleted, deleting permanently now (again) for good..", item.Id.ToString()), Logger.loglevel.debug);

                    // If the HardDelete also fails, that exception escapes from the catch and the
                    // detach below is skipped.
                    policy.ExecuteAction(() =>
                    {
                        // OK to retry, Should already be deleted, we want it gone for good
                        item.Delete(DeleteMode.HardDelete);
                    });
                }
                else
                { throw; }

            }
            // Reached only when the delete, or its HardDelete fallback, succeeded.
            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Downloads the attachment content under its own L1 policy. There is no catch, so an
        /// exception left after the retries propagates to the caller.
        /// </summary>
        private void LoadFileAttachment(
            FileAttachment attachment
        )
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyLoadAttachement");

            policy.Retrying += RetryFactory.policy_Retrying;

            policy.ExecuteAction(new Action(() =>
            {
                attachment.Load();
            }));

            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Loads the attached item with the given property set, using the same retry pattern as
        /// LoadFileAttachment but a different policy name.
        /// </summary>
        private void LoadItemAttachment(
            ItemAttachment attachmentItem,
            PropertySet psPropset
        )
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyLoadItemAttachment");
            policy.Retrying += RetryFactory.policy_Retrying;

            policy.ExecuteAction(new Action(() =>
            {
                attachmentItem.Load(psPropset);
            }));

            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Same body as LoadItem apart from the policy name handed to RetryFactory. Both call
        /// Item.Load with the given property set.
        /// </summary>
        public static void LoadProperties4Item(Item item, PropertySet psPropset)
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyLoadPropertiesForItem");
            policy.Retrying += RetryFactory.policy_Retrying;

            policy.ExecuteAction(new Action(() =>
            {
                item.Load(psPropset);
            }));

            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Load Item into memory from EWS
        /// </summary>
        /// <param name="item">Item to load</param>
        /// <param name="psPropset">Propertyset</param>
        public static void LoadItem(Item item, PropertySet psPropset)
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyLoadItem");
            policy.Retrying += RetryFactory.policy_Retrying;

            policy.ExecuteAction(new Action(() =>
            {
                item.Load(psPropset);
            }));
            
            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Folder counterpart of LoadProperties4Item: it loads the requested folder properties
        /// under an L1 policy and lets failures propagate.
        /// </summary>
        private void LoadProperties4Folder(
            Folder folder,
            PropertySet psPropset
        )
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL1("PolicyLoadPropertiesForFolder");
            policy.Retrying += RetryFactory.policy_Retrying;
            policy.ExecuteAction(new Action(() =>
            {
                folder.Load(psPropset);
            }));
            policy.Retrying -= RetryFactory.policy_Retrying;
        }

        /// <summary>
        /// Moves item to fid and reacts to known EWS errors by calling itself with counter
        /// increased. counter starts at 0 and each retrying handler checks counter &lt; 3, so an
        /// item gets at most four move attempts (counter 0, 1, 2 and 3) before the handler
        /// rethrows.
        /// </summary>
        private void MoveItem(
            FolderId fid,
            Item item,
            int counter = 0
            )
        {
            try
            {
                RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL2("PolicyMoveItem");   //Mobility might disconnect momentarily
                policy.Retrying += RetryFactory.policy_Retrying;
                policy.ExecuteAction(new Action(() =>
                {
                    item.Move(fid);
                }));
                // Runs only after a successful move. On failure, control jumps to a catch clause
                // and the handler stays attached to this per-call policy.
                policy.Retrying -= RetryFactory.policy_Retrying;

                /*
                 * Catch ServiceXmlSerializationException if represenation of the item contains xmlinvalid character
                 * this exception may occur in http://connect.microsoft.com/Exchange/feedback/details/510864/serviceobjectconversion-exceptions-for-items-clientmaxstringlength
                 * 
                 */
            }
            catch (Microsoft.Exchange.WebServices.Data.ServiceXmlSerializationException ex)
            {
                Log($"ServiceXmlSerializationException caught for item '{item.Id}'. Trying to recover the item. Exceptiondetails: {ex.ToString()}, counter:{counter}", Logger.loglevel.debug);
                /**
                 * The exception message may contain the value of the invalid charachter
                 */
                if (counter == 0)
                {
                    // On the first recovery attempt, Categories is read through reflection and
                    // taken in string form. If that string is longer than two characters, its last
                    // two characters are dropped and the rest is split on commas; for example,
                    // "a,b,c" (length 5) becomes "a,b" and then the list a, b. Otherwise
                    // Categories is cleared.
                    if (item.GetType().GetProperty("Categories").GetValue(item, null).ToString().Length > 2) item.GetType().GetProperty("Categories").SetValue(item, new StringList(item.GetType().GetProperty("Categories").GetValue(item, null).ToString().Substring(0, item.GetType().GetProperty("Categories").GetValue(item, null).ToString().Length - 2).Split(',')), null); else item.GetType().GetProperty("Categories").SetValue(item, new StringList(), null);
                }
                else
                    item.GetType().GetProperty("Categories").SetValue(item, new StringList(item.GetType().GetProperty("Categories").GetValue(item, null).ToString().Split(new Char[] { '\x00' })[0].Split(',')));
                // Later attempts cut the string form at the first NUL character and split the
                // remainder on commas. An exception rethrown by a nested call leaves through this
                // catch block and is not handled again by this call's other clauses.
                if (counter < 3) { MoveItem( fid, item, counter = counter + 1 ); }
                else { string invItemId = item.Id.ToString(); Log($"ServiceXmlSerializationException caught for item '{invItemId}'. Max retries of 3 to fix the item reached -> give up", Logger.loglevel.info); throw; }
                
            }
            catch (Microsoft.Exchange.WebServices.Data.ServiceResponseException ex)
            {
                // These two codes only log the property definitions listed in the error response.
                // The item is not changed, so each retry resends the same item.
                if (ex.ErrorCode == Microsoft.Exchange.WebServices.Data.ServiceError.ErrorCorruptData ||
                    ex.ErrorCode == Microsoft.Exchange.WebServices.Data.ServiceError.ErrorInvalidPropertyForOperation
                    )
                {
                    string invItemId = item.Id.ToString();
                    foreach (PropertyDefinitionBase propDef in ex.Response.ErrorProperties)
                    {
                        Log($"Item '{invItemId}' contains invalid extended property (or corrupted data) '{propDef}', counter:{counter}", Logger.loglevel.debug);
                        bool isLoaded = item.GetLoadedPropertyDefinitions().Contains(propDef);
                    }
                    if (counter < 3) { MoveItem(fid, item, counter = counter + 1); }
                    else { Log($"Item '{invItemId}' contains invalid extended property (or corrupted data) '{ex.ToString()}', counter:{counter}", Logger.loglevel.info); throw; }
                }
                else if (ex.ErrorCode== Microsoft.Exchange.WebServices.Data.ServiceError.ErrorTimeZone)
                {
                    Folder destFolder = null;
                    // Servers above version 3 are asked for the folder's WellKnownFolderName;
                    // older ones are asked only for the id and DisplayName.
                    if ((int)item.Service.RequestedServerVersion > 3)
                        destFolder = ExMixedFoldersService.FolderBind(((Item)item).Service, fid, new PropertySet(FolderSchema.WellKnownFolderName, FolderSchema.DisplayName), "");
                    else
                        destFolder = ExMixedFoldersService.FolderBind(((Item)item).Service, fid, new PropertySet(BasePropertySet.IdOnly, FolderSchema.DisplayName), "");
                    // Both branches log and rethrow; the DeletedItems check only selects which
                    // message is written.
                    if (getWellKnownFolderName(destFolder) == WellKnownFolderName.DeletedItems)
                    { 
                        Log(string.Format("Destination Folder '{0}' is a calendar, but item '{1}' cannot be moved there.", destFolder.DisplayName, item.Id.ToString()), Logger.loglevel.error);
                        throw;
                    }
                    else
                    {
                        Log(string.Format("Item '{1}' cannot be moved to folder '{0}'. Sorry.", destFolder.DisplayName, item.Id.ToString()), Logger.loglevel.error);
                        throw;
                    }
                }
                else if (ex.ErrorCode == Microsoft.Exchange.WebServices.Data.ServiceError.ErrorInvalidRecipients)
                {
                    // Only this exact server message counts as recoverable. The item is cast to
                    // Appointment, so a non-appointment item throws InvalidCastException from
                    // inside this handler. Its LegacyFreeBusyStatus is set to NoData before the
                    // move is retried.
                    if (ex.Message == @"Invalid recipients in specified list of recipients. Error Message: Global Address List could not be used for this action. Please use a single Mailbox")
                    {
                        ((Microsoft.Exchange.WebServices.Data.Appointment)item).LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.NoData;
                        if (counter < 3) { MoveItem(fid, item, counter = counter + 1); }
                        else { var invItemId = item.Id.ToString(); Log($"'{invItemId}' contains invalid recipient of blocked senders, counter:{counter}", Logger.loglevel.info); throw; }
                    } else
                    {
                        // Any other invalid-recipient message is logged and rethrown without a
                        // retry.
                        var invItemId = item.Id.ToString();
                        Log($"'{invItemId}' contains invalid recipient(s)' {ex.ToString()}, counter:{counter}", Logger.loglevel.info); throw;
                    } 
                        
                }
                else
                {
                    // Any other response error code is logged at info level and rethrown without a
                    // retry.
                    var invItemId = item.Id.ToString();
                    Log($"'{invItemId}' caused this error (which we havent been prepared for) {ex.ToString()}, counter:{counter}", Logger.loglevel.info); throw;
                }
            }
            catch (System.ArgumentException ex)
            {
                Log($"This item caused this error (which we havent been prepared for) {ex.ToString()}, counter:{counter}", Logger.loglevel.debug);
                // ArgumentException is retried up to the same counter limit without changing the
                // item.
                if (counter < 3) { MoveItem(fid, item, counter = counter + 1); }
                else { var invItemId = item.Id.ToString(); Log($"'{invItemId}' caused this error (which we havent been prepared for) {ex.ToString()}, counter:{counter}", Logger.loglevel.info); throw; }
            }
            catch (System.Exception ex)
            {
                // All remaining exception types are logged at info level and rethrown unchanged,
                // with no retry.
                var invItemId = item.Id.ToString();
                Log($"'{invItemId}' caused this error (which we havent been prepared for) {ex.ToString()}, counter:{counter}", Logger.loglevel.info); throw;
            }
        }

        /// <summary>
        /// Move item to target folder
        /// </summary>
        /// <param name="fid">Target folder</param>
        /// <param name="item">Item to move</param>
        private void MoveItemToFolder(
            FolderId fid,
            Item item
        )
        {
            // Moves the item without a retry policy or error handling, unlike MoveItem. The same
            // type-name prefix test as in DeleteItemWithoutNotifications decides whether Move is
            // called through an Appointment reference; both paths pass the same folder id.
            bool isAppointment = false;
            Appointment appointment = null;
            if (item.GetType().ToString().StartsWith("ExMixedFolders.WebServices.Data"))
            { 
                appointment = (Appointment)item;
                isAppointment = true;
            }
            if (isAppointment)
                appointment.Move(fid);
            else
                item.Move(fid);
        }

        private void UpdateItem(
                Item item
            )
        {
            // Forwards to the MoveItem overload that takes a ConflictResolutionMode, passing
            // AutoResolve and 0 as its third argument.
            MoveItem(item, ConflictResolutionMode.AutoResolve, 0);
        }

    }
}
