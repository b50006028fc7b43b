using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Humanizer;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml.Serialization;

namespace ExMixedFolders
{
    public partial class MixJob
    {

        /// <summary>
        /// Only acts when meetings stay meetings (SetMeetingAsAppointment off) and
        /// SetMeetingAccepted is on; otherwise the appointment is left untouched.
        /// </summary>
        void SetMeetingResponseAccepted(Appointment appointment)
        {
            if (!SetMeetingAsAppointment && SetMeetingAccepted)
            {
                // The existing value is dropped before 3 is written, so any value already on the
                // item is replaced rather than kept alongside.
                appointment.RemoveExtendedProperty(KnownExtendedProperties.Instance.PidLidResponseStatus);
                appointment.SetExtendedProperty(KnownExtendedProperties.Instance.PidLidResponseStatus, 3);
            }
        }

        /// <summary>
        /// binds the linked item, saves its change key for its parent folder and deletes it
        /// </summary>
        /// <param name="service">a valid session</param>
        /// <param name="targetFolderId">id of the target folder</param>
        /// <param name="newLinkedItemId">id of the linked item</param>
        /// <param name="ese">exception which is thrown if the linked item cannot be handled</param>
        void LinkBothItems(ExchangeService service, string targetFolderId, ItemId newLinkedItemId, ServiceResponseException ese)
        {
            WriteLog($"start for {targetFolderId}", Logger.loglevel.info);

            try
            {
                // Binds by UniqueId alone, so the change key carried by newLinkedItemId is not
                // used. Only the link id and the parent folder id are loaded.
                var itemToLink = ExMixedFoldersService.ItemBind
                              (service, new ItemId(newLinkedItemId.UniqueId), new PropertySet(ExMixedFoldersLinkId,
                              ItemSchema.ParentFolderId), "");

                // Must run before the delete: once the item is gone it can no longer be bound to
                // read its parent folder and id.
                SaveChangeKeyByFolderId(itemToLink.ParentFolderId.UniqueId, itemToLink.Id, true);

                //soft delete the item (avoid ghost-items)
                DeleteJobItem(itemToLink, DeleteMode.SoftDelete);
            }
            catch (AggregateException ex)
            {
                //caused by autodiscovery
                using (var ies = ex.InnerExceptions.GetEnumerator())
                {
                    // The AggregateException is swallowed only if every inner exception is a
                    // ServiceResponseException with ErrorItemNotFound. Any other inner exception
                    // rethrows the whole AggregateException.
                    while (ies.MoveNext())
                    {
                        // A rethrow from this catch block does not reach the catch (Exception)
                        // below, so ese is not substituted for it.
                        bool isT = ies.Current is ServiceResponseException;
                        if (isT)
                        {
                            //finding the root cause
                            ServiceResponseException sre = (ServiceResponseException)ies.Current;

                            //anything else than 'object not found in store'
                            bool isRootCause = (sre.ErrorCode != ServiceError.ErrorItemNotFound);

                            //if root cause found .. rethrow
                            if (isRootCause)
                            {
                                //throw exchangeserviceexception for abort a task
                                throw;
                            }

                            //continue also if it's a exception
                            continue;
                        }

                        //you should never hit the code for throwing a
                        //programming error
                        throw;
                    }
                }

            }
            catch (ServiceResponseException ex)
            {
                //no throw, to save the commonly item to the source folder
                if (ex.ErrorCode != ServiceError.ErrorItemNotFound)
                    throw;
            }
            catch (Exception ex)
            {
                // The original exception survives only in this log line; the caller receives ese
                // instead.
                WriteLog($"unable to find ExmixedLinkId [linkBothItems] error: {ex.StackTraceString()} folder: {targetFolderId}", Logger.loglevel.info);
                throw ese;
            }

        }

        /// <summary>
        /// Only Task and Appointment twins are handled, and only when CategorizeByOrganisator is
        /// set. itemToSave is saved only when a new category was added. Errors are logged, never
        /// thrown.
        /// </summary>
        void CategorizeAndSaveItem(Item twinItem, Item itemToSave)
        {
            //is it a task item ?
            if (CategorizeByOrganisator && twinItem is Task)
            {
                try
                {
                    string owner = (twinItem as Task).Owner;
                    // Contains runs before the empty check, so a null or empty owner is tested
                    // against the categories first.
                    bool notCategorized = !itemToSave.Categories.Contains(owner);

                    if (notCategorized)
                    {
                        //does the organisator exist?
                        if (!string.IsNullOrEmpty(owner))
                        {
                            itemToSave.Categories.Add(owner);

                            //the final save
                            UpdateItem(itemToSave);
                        }
                        else
                            WriteLog($"item has no Organizer object {owner}", Logger.loglevel.info);
                    }
                    else
                        WriteLog($"Organizer category already set {owner}", Logger.loglevel.debug);
                }
                catch (Exception ex)
                {
                    WriteLog($"error [categorizeAndSaveItem] {ex.StackTraceString()}", Logger.loglevel.error);
                }
            }
            else if (CategorizeByOrganisator && twinItem is Appointment)
            {
                try
                {
                    Appointment appointment = twinItem as Appointment;
                    // If Organizer is unset or not loaded, this throws and the catch below logs
                    // it; the item is then not saved.
                    bool notCategorized = !itemToSave.Categories.Contains(appointment.Organizer.Name);

                    if (notCategorized)
                    {
                        //does the organisator exist?
                        if (!string.IsNullOrEmpty(appointment.Organizer.Name))
                        {
                            itemToSave.Categories.Add(appointment.Organizer.Name);

                            //the final save
                            UpdateItem(itemToSave);
                        }
                        else
                            WriteLog($"item has no Organizer object {appointment.Organizer}", Logger.loglevel.info);
                    }
                    else
                        WriteLog($"Organizer category already set {appointment.Organizer.Name}", Logger.loglevel.debug);
                }
                catch (Exception ex)
                {
                    WriteLog($"error [categorizeAndSaveItem] {ex.StackTraceString()}", Logger.loglevel.error);
                }
            }
        }
    }
}
