/*
 * Sorts an exception raised while synchronizing a source and target folder and reacts to it by
 * kind. Errors that IsTransientError accepts return at once, and aggregate exceptions are unpacked
 * so that each inner exception goes through the same handling. Exchange service errors are split
 * by error code: invalid sync state clears the caller's description through the ref parameter, and
 * a missing sync folder may set the disable flag. Other errors set InErrorState and are logged,
 * and for service errors the details of both folders are logged as well.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Runtime.CompilerServices;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSyncFolderException(Exception exeption, string info, ExchangeService source_service, ExchangeService target_service, FolderId source_FolderId, FolderId target_FolderId, ref string descripton)
        {
            bool is_lost_connection;
            bool recreate;
            ServiceResponseException serviceResponseException;
            bool is_wrong_connection;
            bool aggregate;
            AggregateException agex;

            // Checked first, so a transient error changes no state and writes no log, even if it
            // is a service error.
            if (IsTransientError(exeption))
            {
                return;
            }

            is_wrong_connection = (serviceResponseException = (exeption as ServiceResponseException)) != null;
            if (!is_wrong_connection)
            {
                aggregate = exeption is AggregateException;
                if (!aggregate)
                {
                    // Any exception that is neither a service error nor an aggregate ends here,
                    // with only its text logged.
                    InErrorState = true;
                    Log($"http status X-ExHTTPLoad{exeption.ToString()}", Logger.loglevel.error);
                    return;
                }
                agex = (AggregateException)exeption;
                Log($"Aggregate messages {info}", Logger.loglevel.info);
                foreach (Exception item in agex.InnerExceptions)
                {
                    // All inner exceptions share the same ref description, so a later one can
                    // clear it and any one can set InErrorState. For example, inner errors
                    // [ErrorInvalidSyncStateData, IOException] clear the description and then set
                    // the error state.
                    HandleSyncFolderException(item, info, source_service, target_service, source_FolderId, target_FolderId, ref descripton);
                }
                return;
            }

            is_lost_connection = serviceResponseException.ErrorCode == ServiceError.ErrorInvalidSyncStateData;
            if (is_lost_connection)
            {
                // The caller sees an empty description, and InErrorState is left unchanged.
                descripton = "";
                return;
            }

            recreate = serviceResponseException.ErrorCode == ServiceError.ErrorSyncFolderNotFound;
            if (recreate)
            {
                // When the flag is off, a missing sync folder returns silently with no state
                // change.
                if (disableOnSyncFolderNotFound)
                {
                    Log("Error disabled", Logger.loglevel.info);
                    IsErrordisabled = true;
                }
                return;
            }

            // The target URL is logged only when it is set.
            if (target_service.Url != null)
            {
                Log($"exWebService.{source_service.Url} {target_service.Url} {serviceResponseException.Message}", Logger.loglevel.error);
            }
            else
            {
                Log($"exWebService.{source_service.Url} {serviceResponseException.Message}", Logger.loglevel.error);
            }

            try
            {
                // Set before the folders are bound, so the error state holds even if reading them
                // fails.
                InErrorState = true;

                PropertySet propertySet;
                propertySet = new PropertySet(new PropertyDefinitionBase[] { FolderSchema.Id, FolderSchema.FolderClass, FolderSchema.DisplayName, FolderSchema.TotalCount });
                Log("Creating mapping for", Logger.loglevel.info);
                Microsoft.Exchange.WebServices.Data.Folder fo = ExMixedFoldersService.FolderBind(source_service, source_FolderId, propertySet, "");
                Microsoft.Exchange.WebServices.Data.Folder fo1 = ExMixedFoldersService.FolderBind(target_service, target_FolderId, propertySet, "");
                Log($"source folder: {fo.DisplayName} class: {fo.FolderClass} totalcount: {fo.TotalCount}", Logger.loglevel.info);
                Log($"target folder: {fo1.DisplayName} class: {fo1.FolderClass} totalcount: {fo1.TotalCount}", Logger.loglevel.info);
                // Only TotalCount is read, and it gives the folder's full item count rather than
                // the 100-item page size.
                Microsoft.Exchange.WebServices.Data.ItemView itemView = new ItemView(100, 0);
                itemView.Traversal = ItemTraversal.Shallow;
                itemView.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                itemView.OffsetBasePoint = OffsetBasePoint.Beginning;
                try
                {
                    Log($"count source: {fo.FindItems(itemView).TotalCount}", Logger.loglevel.info);
                    Log($"count target: {fo1.FindItems(itemView).TotalCount}", Logger.loglevel.info);
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                Log($"Unexpected Error when reading folders {e.Message}", Logger.loglevel.error);
            }
        }
    }
}
