/*
 * Classifies an exception raised while mixing one item change between a source and a target
 * Exchange folder and decides how it is reported. Transient errors, as judged by EWSRetryStrategy,
 * are rethrown to the caller. Every other error is logged through WriteLog and LogMixError, and
 * most cases set the shared InErrorState flag. Exchange response errors are split by their numeric
 * ServiceError code, and AggregateException is unwrapped by recursing on each inner exception with
 * the same change and folder context.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.DirectoryServices;
using System.ServiceProcess;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Configuration.Install;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Either rethrows a transient error or logs and returns, so the caller only sees an
        /// exception when it is transient. The service and folder arguments are used only in the
        /// access-denied branch, to read effective rights.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleMixException(Exception exception, ItemChange change, String description, ExchangeService sourceService, ExchangeService targetService, FolderId sourceFolderId, FolderId targetFolderId)
        {
            // Transient errors leave this method unhandled so that a retrying caller can see them.
            // InErrorState is not touched in that case.
            if (IsTransientError(exception))
            {
                throw exception;
            }

            // Computed before the type checks because the branches below report the item id. The
            // change and its ItemId must be non-null here.
            String itemId = change.ItemId.ToString();

            // Property errors log the failing property definition, then the generic two error
            // lines.
            if (exception is ServiceObjectPropertyException)
            {
                ServiceObjectPropertyException propertyException = (ServiceObjectPropertyException)exception;
                WriteLog("Mixing failed on property " + propertyException.PropertyDefinition.ToString(), Logger.loglevel.error);
                LogMixError(description, itemId, exception);
                InErrorState = true;
                return;
            }

            if (exception is ServiceResponseException)
            {
                ServiceResponseException responseException = (ServiceResponseException)exception;
                String responseCodeMessage = "";
                // The code prefix is added to description, so every later log line in this branch
                // that uses description carries it, as in "Error code X: " followed by the
                // original text.
                description = "Error code " + responseException.Response.ErrorCode.ToString() + ": " + description;

                // Looks up an explanatory message for the code. Any failure is ignored and leaves
                // responseCodeMessage empty, so logging still goes on.
                try
                {
                    ExMixedFolders.Helper.ResponseCodeInfo? responseCodeInfo = new ExMixedFolders.Helper.ResponseCodeHelper().GetResponseCodeInfo(responseException.Response.ErrorCode);
                    if (responseCodeInfo.HasValue)
                    {
                        responseCodeInfo = new ExMixedFolders.Helper.ResponseCodeHelper().GetResponseCodeInfo(responseException.Response.ErrorCode);
                        responseCodeMessage = responseCodeInfo.Value.Message;
                    }
                }
                catch
                {
                }

                // The enum is compared as an integer. The branches below are tested in order and
                // only the first match runs.
                int errorCode = (int)responseException.Response.ErrorCode;

                // The next three codes are only logged and do not set InErrorState. One of them is
                // logged at info level as a skip rather than a failure.
                if (errorCode == 393)
                {
                    WriteLog(String.Format("Mixing of {0} failed: {1}", ShortMixID(), responseException.Message), Logger.loglevel.error);
                }
                else if (errorCode == 355)
                {
                    WriteLog("Mixing failed: " + responseException, Logger.loglevel.error);
                }
                else if (errorCode == 361)
                {
                    WriteLog(String.Format("Mixing of {0} skipped: {1}", ShortMixID(), responseException.Message), Logger.loglevel.info);
                }
                else if (errorCode == 203)
                {
                    // Lists each property from ErrorProperties against the mix id. If that list is
                    // empty, only the flag changes.
                    InErrorState = true;
                    foreach (PropertyDefinitionBase property in responseException.Response.ErrorProperties)
                    {
                        WriteLog(String.Format("Mixing of {0} failed on property {1}", ShortMixID(), property.ToString()), Logger.loglevel.error);
                    }
                }
                else if (errorCode == 127)
                {
                    // Returns early, so the response-code info line at the end is not written for
                    // this code.
                    InErrorState = true;
                    WriteLog("Mixing failed: " + responseException.Message, Logger.loglevel.error);
                    return;
                }
                else if (errorCode == 244)
                {
                    InErrorState = true;
                    foreach (PropertyDefinitionBase property in responseException.Response.ErrorProperties)
                    {
                        WriteLog(String.Format("Mixing of {0} failed on property {1}", ShortMixID(), property.ToString()), Logger.loglevel.error);
                    }
                }
                else if (errorCode == 247)
                {
                    // Also returns early. This message carries the item id instead of the mix id.
                    InErrorState = true;
                    WriteLog(String.Format("Mixing failed: {0}, item {1}", responseException.Message, itemId), Logger.loglevel.error);
                    return;
                }
                else if (errorCode == 249)
                {
                    // Not-found is logged at info level without setting InErrorState. The wording
                    // depends on whether the change was a delete.
                    if (change.ChangeType == ChangeType.Delete)
                    {
                        WriteLog("Item of a delete notification not found: " + description, Logger.loglevel.info);
                    }
                    else
                    {
                        WriteLog("Item not found: " + description, Logger.loglevel.info);
                    }
                }
                else if (errorCode == 119)
                {
                    // Sets the flag and writes three error lines that end with a hint to check the
                    // mixed-folder configuration.
                    InErrorState = true;
                    WriteLog("Mixing failed: " + responseException.Message, Logger.loglevel.error);
                    WriteLog("Mixing of this item is stopped.", Logger.loglevel.error);
                    WriteLog("Check the configuration of the mixed folders.", Logger.loglevel.error);
                }
                else if (responseException.Response.ErrorCode == ServiceError.ErrorAccessDenied || errorCode == 59)
                {
                    // Access problems read EffectiveRights on both folders, asking only for that
                    // one property. The log then shows what the account may do on each side.
                    InErrorState = true;
                    String targetRights = "";
                    String sourceRights = "";
                    // Bind failures are swallowed. A failed source bind leaves both rights strings
                    // empty, because the target bind is never reached.
                    try
                    {
                        Folder sourceFolder = ExMixedFoldersService.FolderBind(sourceService, sourceFolderId, new PropertySet(new PropertyDefinitionBase[] { FolderSchema.EffectiveRights }), "");
                        EffectiveRights rights = sourceFolder.EffectiveRights;
                        sourceRights = rights.ToString();
                        Folder targetFolder = ExMixedFoldersService.FolderBind(targetService, targetFolderId, new PropertySet(new PropertyDefinitionBase[] { FolderSchema.EffectiveRights }), "");
                        rights = targetFolder.EffectiveRights;
                        targetRights = rights.ToString();
                    }
                    catch
                    {
                    }
                    LogMixError(description, itemId, responseException);
                    WriteLog("Effective rights on target folder: " + targetRights, Logger.loglevel.error);
                    WriteLog("Effective rights on source folder: " + sourceRights, Logger.loglevel.error);
                }
                else if (errorCode == 252)
                {
                    // Sets the flag, writes the generic lines, then each error property, then a
                    // summary line naming the description.
                    InErrorState = true;
                    LogMixError(description, itemId, responseException);
                    foreach (PropertyDefinitionBase property in responseException.Response.ErrorProperties)
                    {
                        WriteLog("Error property: " + property.ToString(), Logger.loglevel.error);
                    }
                    WriteLog("Mixing failed for " + description, Logger.loglevel.error);
                }
                else if (errorCode == 147)
                {
                    // Handled exactly like the branch above.
                    InErrorState = true;
                    LogMixError(description, itemId, responseException);
                    foreach (PropertyDefinitionBase property in responseException.Response.ErrorProperties)
                    {
                        WriteLog("Error property: " + property.ToString(), Logger.loglevel.error);
                    }
                    WriteLog("Mixing failed for " + description, Logger.loglevel.error);
                }
                else
                {
                    // Any other code sets the flag and writes only the generic error lines.
                    InErrorState = true;
                    LogMixError(description, itemId, responseException);
                }

                // Reached by every response branch that does not return early. The line is written
                // only when the lookup produced a non-empty message.
                if (!String.IsNullOrEmpty(responseCodeMessage))
                {
                    WriteLog("Response code info: " + responseCodeMessage, Logger.loglevel.info);
                }
                return;
            }

            if (exception is ServiceRequestException)
            {
                // InErrorState and the detailed request line are set only when an inner exception
                // exists. The generic error lines are written either way.
                ServiceRequestException requestException = (ServiceRequestException)exception;
                String innerText = "";
                if (requestException.InnerException != null)
                {
                    innerText = requestException.InnerException.ToString();
                    InErrorState = true;
                    WriteLog("Request failed: " + (requestException.ToString() + " Inner exception: " + innerText), Logger.loglevel.error);
                }
                LogMixError(description, itemId, exception);
                return;
            }

            if (exception is AggregateException)
            {
                // Each inner exception goes through the full handling. A transient inner exception
                // is rethrown and stops processing of the remaining ones.
                AggregateException aggregateException = (AggregateException)exception;
                WriteLog("Handling inner exceptions for " + description, Logger.loglevel.info);
                foreach (Exception innerException in aggregateException.InnerExceptions)
                {
                    HandleMixException(innerException, change, description, sourceService, targetService, sourceFolderId, targetFolderId);
                }
                return;
            }

            // Fallback for every other exception type. It logs the detail with the inner exception
            // only when one is present, then sets the flag and writes the generic lines.
            String innerErrorText = "";
            if (exception.InnerException != null)
            {
                innerErrorText = exception.InnerException.ToString();
                WriteLog(String.Format("Mixing failed: {0}, item {1}", exception.ToString() + " Inner exception: " + innerErrorText, itemId), Logger.loglevel.error);
            }
            InErrorState = true;
            LogMixError(description, itemId, exception);
        }

        /// <summary>
        /// Writes two error lines: first the exception type and message, then the item id with the
        /// description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogMixError(String description, String itemId, Exception exception)
        {
            WriteLog("Mixing error " + exception.GetType().ToString() + " in catch with error " + exception.Message, Logger.loglevel.error);
            WriteLog(String.Format("Mixing failed for item {0}, {1}", itemId, description), Logger.loglevel.error);
        }

        /// <summary>
        /// Creates a new EWSRetryStrategy on each call and leaves the transient decision entirely
        /// to its IsTransient method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsTransientError(Exception exception)
        {
            return new ExMixedFolders.Helper.EWSRetryStrategy().IsTransient(exception);
        }

        /// <summary>
        /// Makes the same delegation for a bare ServiceError, passing null as the second argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsTransientServiceError(ServiceError serviceError)
        {
            return new ExMixedFolders.Helper.EWSRetryStrategy().IsTransientByServiceError(serviceError, null);
        }

    }
}
