/*
 * Binds a meeting cancellation item from Exchange by id and property set. The plain method only
 * moves the blocking EWS Bind call onto the thread pool. The L2 and L3 methods run that bind under
 * retry policies from RetryFactory, attaching the shared policy_Retrying handler before executing
 * and detaching it afterwards. L2 labels its policy with the host and a fixed suffix, while L3
 * uses the caller's info or, if that is empty, the host.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.Common;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    partial class ExMixedFoldersService
    {
        // Tasks
        public static Task<MeetingCancellation> MeetingCancellationBindAsync(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            return Task.Run(() => MeetingCancellation.Bind(s, id, pset));
        }

        public static async Task<MeetingCancellation> MeetingCancellationBindAsyncL2(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            MeetingCancellation c = null;

            for (; ; )
            {
                // The caller's info is always overwritten: for example, host exch01 gives
                // exch01:MeetingCancellationBindAsync.
                info = $"{s.Url.Host}:MeetingCancellationBindAsync";

                var policy = RetryFactory.MakeEWSRetryPolicyL2(info);

                policy.Retrying += RetryFactory.policy_Retrying;

                try
                {
                    // The lambda starts a fresh bind task on each attempt, so a retry never awaits
                    // an already faulted task.
                    c = await policy.ExecuteAsync(
                        () => MeetingCancellationBindAsync(s, id, pset, info));

                    break;
                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    policy.Retrying -= RetryFactory.policy_Retrying;
                }
            }

            return c;
        }

        public static async Task<MeetingCancellation> MeetingCancellationBindAsyncL3(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;

            MeetingCancellation c = null;

            var policy = RetryFactory.MakeEWSRetryPolicyL3("MeetingCancellationBindAsyncL3:" + info);

            policy.Retrying += RetryFactory.policy_Retrying;

            c = await policy.ExecuteAsync(
                () => Task.Run(() => MeetingCancellation.Bind(s, id, pset)));

            policy.Retrying -= RetryFactory.policy_Retrying;

            return c;
        }
    }
}
