/*
 * Binds Exchange items by id through the EWS managed API: tasks, meeting requests and meeting
 * cancellations. Each method wraps the synchronous Bind call in a retry policy from RetryFactory
 * and runs every attempt on the thread pool. Each method subscribes the shared policy_Retrying
 * handler for the length of its call and unsubscribes it in a finally block. Only the task variant
 * logs failures, and all three let the final exception reach the caller.
 */
using ExMixedFolders.Bypass;
using ExMixedFolders.Data;
using ExMixedFolders.Exchange;
using ExMixedFolders.Exchange.AccessTokenBase;
using ExMixedFolders.Exchange.VersionStrategy;
using ExMixedFolders.Helper;
using ExMixedFolders.Localization;
using ExMixedFolders.Logging;
using ExMixedFolders.Settings;
using ExMixedFolders.Technician;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        #region Methods

        private static async Task<Microsoft.Exchange.WebServices.Data.Task> TaskBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info = null)
        {
            // Without info, the service host is used, so the retry factory receives the fixed
            // prefix plus that host; info "abc" gives "300930abc".
            if (String.IsNullOrEmpty(info)) info = s.Url.Host;
            Microsoft.Exchange.WebServices.Data.Task taskFolder = null;
            var policyRetry = Helper.RetryFactory.MakeEWSRetryPolicyL3("300930" + info);
            // The handler stays attached only until the finally block below removes it, whether
            // Bind succeeds or throws.
            policyRetry.Retrying += Helper.RetryFactory.policy_Retrying;
            try
            {
                // The lambda starts a fresh Task.Run on each attempt, so a retry calls Bind again
                // rather than awaiting a task that already failed.
                taskFolder = await policyRetry.ExecuteAsync(
                    () => System.Threading.Tasks.Task.Run(() => Microsoft.Exchange.WebServices.Data.Task.Bind(s, id, pset))).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Item-not-found errors are not logged; any other error is logged at info level
                // with the host and the message.
                if (!(ex is ServiceResponseException && (ex as ServiceResponseException).ErrorCode == ServiceError.ErrorItemNotFound))
                    Logger.Log("TaskBindAsync", string.Format(Localize.ExchangeInstance0ErrorAtTaskBinding1, s.Url.Host, ex.Message), Logger.loglevel.info);
                // The exception is rethrown in both cases, keeping its original stack trace.
                throw;
            }
            finally
            {
                policyRetry.Retrying -= Helper.RetryFactory.policy_Retrying;
            }
            return taskFolder;
        }

        /// <summary>
        /// Same flow as TaskBindAsync but without a catch, so failures propagate unlogged.
        /// </summary>
        private static async Task<MeetingRequest> MeetingRequestBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info = null)
        {
            if (String.IsNullOrEmpty(info)) info = s.Url.Host;
            MeetingRequest taskFolder = null;
            var policyRetry = Helper.RetryFactory.MakeEWSRetryPolicyL3("420700" + info);
            policyRetry.Retrying += Helper.RetryFactory.policy_Retrying;
            try
            {
                taskFolder = await policyRetry.ExecuteAsync(
                    () => System.Threading.Tasks.Task.Run(() => MeetingRequest.Bind(s, id, pset))).ConfigureAwait(false);
            }
            finally
            {
                policyRetry.Retrying -= Helper.RetryFactory.policy_Retrying;
            }
            return taskFolder;
        }

        /// <summary>
        /// Same pattern for cancellations, with its own prefix for the retry policy.
        /// </summary>
        private static async Task<MeetingCancellation> MeetingCancellationBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info = null)
        {
            if (String.IsNullOrEmpty(info)) info = s.Url.Host;
            MeetingCancellation meetingCancellation = null;
            var policyRetry = Helper.RetryFactory.MakeEWSRetryPolicyL3("909054" + info);
            policyRetry.Retrying += Helper.RetryFactory.policy_Retrying;
            try
            {
                meetingCancellation = await policyRetry.ExecuteAsync(
                    () => System.Threading.Tasks.Task.Run(() => MeetingCancellation.Bind(s, id, pset))).ConfigureAwait(false);
            }
            finally
            {
                policyRetry.Retrying -= Helper.RetryFactory.policy_Retrying;
            }
            return meetingCancellation;
        }
        #endregion
    }
}
