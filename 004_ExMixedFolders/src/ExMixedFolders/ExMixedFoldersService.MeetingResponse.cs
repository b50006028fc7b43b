/*
 * Binds a meeting response item from Exchange by id and property set. MeetingResponseBindAsync
 * wraps the blocking EWS Bind in Task.Run. The L2 and L3 methods hand a task factory to a
 * RetryFactory policy, so each retry issues a new Bind, and hook the shared policy_Retrying
 * handler onto that policy around the call.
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
        public static Task<MeetingResponse> MeetingResponseBindAsync(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            return Task.Run(() => MeetingResponse.Bind(s, id, pset));
        }

        public static async Task<MeetingResponse> MeetingResponseBindAsyncL2(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            MeetingResponse r = null;

            for (; ; )
            {
                info = $"{s.Url.Host}:MeetingResponseBindAsync";

                var policy = RetryFactory.MakeEWSRetryPolicyL2(info);

                policy.Retrying += RetryFactory.policy_Retrying;

                try
                {
                    r = await policy.ExecuteAsync(
                        () => MeetingResponseBindAsync(s, id, pset, info));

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

            return r;
        }

        public static async Task<MeetingResponse> MeetingResponseBindAsyncL3(
            ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            // An empty or null info falls back to the host: for example, null with host exch01
            // gives the label MeetingResponseBindAsyncL3:exch01.
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;

            MeetingResponse r = null;

            var policy = RetryFactory.MakeEWSRetryPolicyL3("MeetingResponseBindAsyncL3:" + info);

            policy.Retrying += RetryFactory.policy_Retrying;

            // Task.Run is created inside the lambda, so every attempt the policy makes runs Bind
            // again rather than reusing one task.
            r = await policy.ExecuteAsync(
                () => Task.Run(() => MeetingResponse.Bind(s, id, pset)));

            policy.Retrying -= RetryFactory.policy_Retrying;

            return r;
        }
    }
}
