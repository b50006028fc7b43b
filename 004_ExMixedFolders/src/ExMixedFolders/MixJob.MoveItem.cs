/*
 * Saves changes to EWS items under retry policies, patches the item after known service errors
 * before retrying, and keeps an item linked to its mirror in another folder. MoveToSync binds the
 * changed source item, mirrors it with CreateMirror, stamps both copies with one link id in
 * CompareItemCreationTimes, then saves them. The link id is kept as the ExMixedFoldersLinkId
 * property on each item and as entries in the shared items_links store, which the RetrieveItemId
 * overloads read to find the counterpart item for a folder pair.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using ExMixedFolders.Logging;
using ExMixedFolders.Helper;

namespace ExMixedFolders
{
    public partial class MixJob
    {
      /// <summary>
      /// Each catch branch adjusts the item for a known error and calls this method again with
      /// retries raised by one. With the first call, that allows at most four attempts (retries 0
      /// to 3) before the exception is rethrown. A failing recursive call rethrows through its own
      /// handlers, so the caller sees the last exception.
      /// </summary>
      private void MoveItem(Item item, ConflictResolutionMode mode, int retries = 0)
      {
        try
        {
          var policy = RetryFactory.MakeEWSRetryPolicyL1("MoveItem");
          policy.Retrying += RetryFactory.policy_Retrying;
          policy.ExecuteAction(() => MoveItemPlain(item, mode));
          policy.Retrying -= RetryFactory.policy_Retrying;
        }
        catch (ServiceXmlSerializationException e)
        {
          Logger.LogMessage($"ServiceXmlSerializaio: item {item.Subject}, exception {e}, retries {retries}", Logger.loglevel.debug);
          // The first retry drops the last two characters of the subject, and a subject of two
          // characters or fewer becomes empty. Later retries strip trailing null characters, so
          // "Report\0" becomes "Report".
          if (retries == 0) item.Subject = item.Subject.Length > 2 ? item.Subject.Remove(item.Subject.Length - 2) : "";
          else item.Subject = item.Subject.TrimEnd('\0');
          if (retries < 3) MoveItem(item, mode, ++retries);
          else
          {
            String itemsubj = item.Subject;
            Logger.LogMessage($"ServiceXmlSerializaio fail: item {itemsubj}, exception {e}, expired retries {retries}", Logger.loglevel.info);
            throw;
          }
        }
        catch (ServiceResponseException e)
        {
          // Every property the server lists in the response is removed from the item before the
          // retry. Other error codes outside the cross-mailbox case are rethrown at once.
          if (e.ErrorCode == ServiceError.ErrorInvalidPropertyForOperation || e.ErrorCode == ServiceError.ErrorMoveCopyFailed)
          {
            var subject = item.Subject;
            foreach (var property in e.Response.ErrorProperties)
            {
              Logger.LogMessage($"MoveItem {subject}: remove invalid property {property}, retries {retries}", Logger.loglevel.debug);
              item.RemoveExtendedProperty((ExtendedPropertyDefinition)property);
            }
            if (retries < 3) MoveItem(item, mode, ++retries);
            else
            {
              Logger.LogMessage($"ServiceXmlSerializaio fail: item {subject}, exception {e}, expired retries {retries}", Logger.loglevel.info);
              throw;
            }
          }
          else if (e.ErrorCode == ServiceError.ErrorCrossMailboxMoveCopy)
          {
            // Only this exact server message is handled: the appointment's free/busy status is set
            // to NoData, then the call retries. Any other cross-mailbox error is logged and
            // rethrown.
            if (e.Message == "Reference Appointment must have at least one mailbox person attendee")
            {
              ((Appointment)item).LegacyFreeBusyStatus = LegacyFreeBusyStatus.NoData;
              if (retries < 3) MoveItem(item, mode, ++retries);
              else
              {
                var itemsubj = item.Subject;
                Logger.LogMessage($"MoveItem fail {itemsubj}: {e}, expired retries {retries}", Logger.loglevel.info);
                throw;
              }
            }
            else
            {
              String itemsubj = item.Subject;
              Logger.LogMessage($"MoveItem fail {itemsubj}: {e}, expired retries {retries}", Logger.loglevel.info);
              throw;
            }
          }
          else throw;
        }
        catch (ArgumentException e)
        {
          Logger.LogMessage($"MoveItem, ArgumentException: {e}, retries {retries}", Logger.loglevel.debug);
          if (retries < 3) MoveItem(item, mode, ++retries);
          else
          {
            var itemsubj = item.Subject;
            Logger.LogMessage($"MoveItem fail {itemsubj}: {e}, expired retries {retries}", Logger.loglevel.info);
            throw;
          }
        }
        catch (ServiceValidationException e)
        {
          // This inner catch also receives rethrows from the recursive call and from the
          // exhausted-retry branch, so those failures end logged at error level.
          try
          {
            Logger.LogMessage($"MoveItem, Workaround ServiceValidationException {e}", Logger.loglevel.info);
            // Attachments with a null or empty name are renamed to IS_Exception before the retry.
            if (item.Attachments.Count > 0) foreach (var attachment in item.Attachments) if (string.IsNullOrEmpty(attachment.Name)) attachment.Name = "IS_Exception";
            if (retries < 3) MoveItem(item, mode, ++retries);
            else
            {
              var subject = item.Subject;
              Logger.LogMessage($"MoveItem fail {subject}: {e}, expired retries {retries}", Logger.loglevel.info);
              throw;
            }
          }
          catch (Exception ex)
          {
            Logger.LogMessage($"MoveItem {ex} cannt remove attachment {item.Subject}?", Logger.loglevel.error);
            throw;
          }
        }
        catch (Exception e)
        {
          var subject = item.Subject;
          Logger.LogMessage($"MoveItem fail {subject}: {e}, expired retries {retries}", Logger.loglevel.info);
          throw;
        }
      }

      /// <summary>
      /// Persists the item with Update rather than a move call. An object whose runtime type is
      /// exactly Appointment is updated with SendToNone, so no meeting messages are sent. Other
      /// items use the two-argument overload when the service targets Exchange 2013 or later. They
      /// fall back to the single-argument overload otherwise, or when that call throws
      /// ServiceVersionException.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static void MoveItemPlain(object item, ConflictResolutionMode mode)
      {
        bool isAppt = item.GetType().Equals(typeof(Appointment));

        if (isAppt)
        {
          ((Appointment)item).Update(mode, SendInvitationsOrCancellationsMode.SendToNone);
          return;
        }
        try
        {
          if (((Item)item).Service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
          {
            ((Item)item).Update(mode, true);
          }
          else
          {
            ((Item)item).Update(mode);
          }
        }
        catch (ServiceVersionException)
        {
          ((Item)item).Update(mode);
        }
      }

      /// <summary>
      /// Finds the link id stored for the source item id, then the item linked to it for this
      /// folder pair. Returns an empty string when no link exists.
      /// </summary>
      private string RetrieveItemId(FolderId sourceFolder, FolderId targetFolder, string sourceItemId)
      {
        var targetItemId = "";
        var linkId = ExMixedFoldersService.ServiceExMixedFolders.items_links.GetLinkId(sourceItemId);
        if (!string.IsNullOrEmpty(linkId))
          targetItemId = ExMixedFoldersService.ServiceExMixedFolders.items_links.GetLinkedItemId(linkId, sourceFolder.UniqueId, targetFolder.UniqueId);
        return targetItemId;
      }

      /// <summary>
      /// Reads the link id from the item's property as Base64, the form that
      /// CompareItemCreationTimes stores. A missing or zero-length property gives an empty string.
      /// </summary>
      private string RetrieveItemId(FolderId sourceFolder, FolderId targetFolder, Item item)
      {
        byte[] syncId;
        var sourceFolderId = sourceFolder.UniqueId;
        var targetFolderId = targetFolder.UniqueId;
        string succ = "";
        if (item.TryGetProperty(ExMixedFoldersLinkId, out syncId) && syncId.Length != 0)
          succ = ExMixedFoldersService.ServiceExMixedFolders.items_links.GetLinkedItemId(Convert.ToBase64String(syncId), sourceFolderId, targetFolderId);
        return succ;
      }

      /// <summary>
      /// Returns null when the property is absent. Other failures are logged and rethrown.
      /// </summary>
      private byte[] GetSyncIdSafe(Item item)
      {
        byte[] syncId;
        try
        {
          if (item.TryGetProperty(ExMixedFoldersLinkId, out syncId)) return syncId;
          return null;
        }
        catch (Exception e)
        {
          Logger.LogMessage($"GetSyncIdSafe, {e}", Logger.loglevel.error);
          throw;
        }
      }

      /// <summary>
      /// Gives both items one shared link id; no times are compared. If savedItem already has an
      /// id, item is stamped with it and saved, and the result is false. Otherwise item's id, or a
      /// new one built from a GUID, is written to savedItem, and also to item when new. Both are
      /// saved and the result is true.
      /// </summary>
      private bool CompareItemCreationTimes(Item savedItem, Item item, FolderId folder1, FolderId folder2)
      {
        bool linked = false;
        string linkId = "";
        byte[] folderItemLink1 = GetSyncIdSafe(savedItem);
        if (folderItemLink1 != null)
        {
          item.SetExtendedProperty(ExMixedFoldersLinkId, folderItemLink1);
          UpdateItem(item);
          linkId = Convert.ToBase64String(folderItemLink1);
        }
        else
        {
          folderItemLink1 = GetSyncIdSafe(item);
          if (folderItemLink1 == null)
          {
            linkId = Guid.NewGuid().ToString("D");
            folderItemLink1 = BytesFriedmanHash(linkId);
            linkId = Convert.ToBase64String(folderItemLink1);
            savedItem.SetExtendedProperty(ExMixedFoldersLinkId, folderItemLink1);
            UpdateItem(savedItem);
            linked = true;
            item.SetExtendedProperty(ExMixedFoldersLinkId, folderItemLink1);
            UpdateItem(item);
          }
          else
          {
            savedItem.SetExtendedProperty(ExMixedFoldersLinkId, folderItemLink1);
            UpdateItem(savedItem);
            linked = true;
            linkId = Convert.ToBase64String(folderItemLink1);
          }
        }
        // The two items are registered with their folder pairs reversed, so a lookup from either
        // side finds the other.
        ExMixedFoldersService.ServiceExMixedFolders.items_links.SetLink(savedItem.Id.UniqueId, linkId, folder2.UniqueId, folder1.UniqueId);
        ExMixedFoldersService.ServiceExMixedFolders.items_links.SetLink(item.Id.UniqueId, linkId, folder1.UniqueId, folder2.UniqueId);
        return linked;
      }

      /// <summary>
      /// A transient failure repeats the whole sequence from Item.Bind onwards. Returns the source
      /// item id, or null when the mirror is not in linked_folder.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private string MoveToSync(bool useMeetingWorkaround, FolderId linked_folder, FolderId fromfolder, ItemChange elem, ExtendedPropertyDefinition prop2, int offset, ExchangeService service_to, ExchangeService service_from)
      {
        string succ;
        var policy = RetryFactory.MakeEWSRetryPolicyL1("MoveItem");
        policy.Retrying += RetryFactory.policy_Retrying;
        succ = policy.ExecuteAction(() => aev());
        policy.Retrying -= RetryFactory.policy_Retrying;
        return succ;

        string aev()
        {
          var changedMessage = Item.Bind(service_from, elem.ItemId);
          if (useMeetingWorkaround)
          {
            // The result only decides whether a debug line is logged.
            if (CheckMeetingWorkaround(changedMessage,
              ExchangeVersion.Exchange2010_SP2))
            {
              Logger.LogMessage($"Restart", Logger.loglevel.debug);
            }
          }
          dynamic savedMessage = CreateMirror(changedMessage, service_to);

          if (savedMessage.ParentFolderId.UniqueId != linked_folder.UniqueId)
          {
            Logger.LogMessage($"Saved Message item {savedMessage.Subject} of type {(string)ItemTypeGetClassName(savedMessage.ItemClass)} may not be in linked folder {savedMessage.ParentFolderId}, may moving to {linked_folder} unnecessary!", Logger.loglevel.debug);
            return null;
          }
          else Logger.LogMessage($"Saved Message item {savedMessage.Subject} of type {(string)ItemTypeGetClassName(savedMessage.ItemClass)} already in linked folder {linked_folder}, moving to it unnessessary!", Logger.loglevel.debug);
          // For a newly linked pair, only the mirror is saved, without MoveItem's workarounds.
          if (this.CompareItemCreationTimes(savedMessage, changedMessage, fromfolder, linked_folder))
          {
            MoveItemPlain((Item)savedMessage, ConflictResolutionMode.AlwaysOverwrite);
            Logger.LogMessage($"TimeLinked items {changedMessage.Subject} of type {(string)ItemTypeGetClassName(changedMessage.ItemClass)} and {savedMessage.Subject} of type {(string)ItemTypeGetClassName(savedMessage.ItemClass)}, offset {offset}", Logger.loglevel.info);
            return elem.ItemId.UniqueId;
          }
          // An already linked pair with an offset of 30 or more returns without saving. Below
          // that, both items go through MoveItem.
          if (offset >= 30) return elem.ItemId.UniqueId;
          MoveItem(changedMessage, ConflictResolutionMode.AlwaysOverwrite);
          MoveItem(savedMessage, ConflictResolutionMode.AlwaysOverwrite);
          Logger.LogMessage($"MoveToSync already in folder, synchronized onsite {savedMessage.Id.UniqueId}, created remote {changedMessage.Id.UniqueId}, timediff {offset}!", Logger.loglevel.debug);
          return elem.ItemId.UniqueId;
        }
      }
    }
}
