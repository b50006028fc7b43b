/*
 * Binds a meeting message item from Exchange by id and property set, following a three-layer
 * pattern. The plain method is a thread-pool wrapper around the synchronous EWS Bind. The L2
 * variant is retried under MakeEWSRetryPolicyL2, and the L3 variant under MakeEWSRetryPolicyL3.
 * Both retrying variants share the static RetryFactory.policy_Retrying handler, subscribing it
 * before executing and unsubscribing it after.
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
        public static Task<MeetingMessage> MeetingMessageBindAsync(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            return Task.Run(() => MeetingMessage.Bind(s, id, pset));
        }

        public static async Task<MeetingMessage> MeetingMessageBindAsyncL2(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            MeetingMessage m = null;

            for (; ; )
            {
                info = $"{s.Url.Host}:MeetingMessageBindAsync";

                var policy = RetryFactory.MakeEWSRetryPolicyL2(info);

                policy.Retrying += RetryFactory.policy_Retrying;

                try
                {
                    m = await policy.ExecuteAsync(
                        () => MeetingMessageBindAsync(s, id, pset, info));

                    // Leaves the loop once a bind succeeds; failures the policy gives up on
                    // propagate through the rethrow.
                    break;
                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, so the handler is detached even when the
                    // bind throws.
                    policy.Retrying -= RetryFactory.policy_Retrying;
                }
            }

            return m;
        }

        public static async Task<MeetingMessage> MeetingMessageBindAsyncL3(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;

            MeetingMessage m = null;

            var policy = RetryFactory.MakeEWSRetryPolicyL3("MeetingMessageBindAsyncL3:" + info);

            policy.Retrying += RetryFactory.policy_Retrying;

            m = await policy.ExecuteAsync(
                () => Task.Run(() => MeetingMessage.Bind(s, id, pset)));

            policy.Retrying -= RetryFactory.policy_Retrying;

            return m;
        }
    }
}
