using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Runtime.CompilerServices;
using ExMixedFolders.Logging;

namespace ExMixedFolders.Helper
{
    public static class RetryFactory
    {
        private static EWSRetryStrategy l1Strategy;
        private static EWSRetryStrategy l2Strategy;
        private static EWSRetryStrategy l3Strategy;

        /// <summary>
        /// L1 Retry Policy
        /// </summary>
        /// <param name="name">Name, used for logging purposes only</param>
        /// <returns></returns>
        public static RetryPolicy MakeEWSRetryPolicyL1(string name)
        {
            if (l1Strategy == null)
            {
                l1Strategy = new EWSRetryStrategy();
            }
            name = "L1" + name;
            RetryPolicy retryPolicy = null;
            if (true)
            {
                retryPolicy = MakeEWSRetryPolicy(l1Strategy, name);
            }
            return retryPolicy;
        }

        /// <summary>
        /// L2 Retry Policy
        /// </summary>
        /// <param name="name">Name, used for logging purposes only</param>
        /// <returns></returns>
        public static RetryPolicy MakeEWSRetryPolicyL2(string name)
        {
            if (l2Strategy == null)
            {
                l2Strategy = new EWSRetryStrategy();
            }
            name = "L2"+name;
            RetryPolicy retryPolicy = null;
            if (true)
            {
                retryPolicy = MakeEWSRetryPolicy(l2Strategy, name, retryCount:6, maxBackoff:60, deltaBackoff:10);
            }
            return retryPolicy;
        }

        /// <summary>
        /// SRF Retry Policy, used for individual SRF sync strategies
        /// </summary>
        /// <returns></returns>
        public static RetryPolicy MakeEWSRetryPolicySyncFolderItemsStrategy()
        {
            if (l2Strategy == null)
            {
                l2Strategy = new EWSRetryStrategy();
            }
            RetryPolicy retryPolicy = null;
            if (true)
            {
                retryPolicy = MakeEWSRetryPolicy(l2Strategy, "SyncFolderItemsStrategy",retryCount:3,maxBackoff:60 , deltaBackoff:10 );
            }
            return retryPolicy;
        }

        /// <summary>
        /// L3 Retry Policy
        /// </summary>
        /// <param name="name">Name, used for logging purposes only</param>
        /// <returns></returns>
        public static RetryPolicy MakeEWSRetryPolicyL3(string name)
        {
            if (l3Strategy == null)
            {
                l3Strategy = new EWSRetryStrategy();
            }
            name = "L3" + name;
            RetryPolicy retryPolicy = null;
            if (true)
            {
                retryPolicy = MakeEWSRetryPolicy(l3Strategy, name, retryCount:4, maxBackoff:30, deltaBackoff:5);
            }
            return retryPolicy;
        }

        /// <summary>
        /// Generic EWS Strategy, internal function shared accross the other retry policies
        /// </summary>
        /// <param name="strategy">Transient error detection strategy</param>
        /// <param name="name">Name of the retry strategy</param>
        /// <param name="retryCount">Maximum number of retries</param>
        /// <param name="maxBackoff">Maximum back-off time in seconds</param>
        /// <param name="deltaBackoff">Back-off delta in seconds</param>
        /// <returns></returns>
        private static RetryPolicy MakeEWSRetryPolicy(object strategy, object name, int retryCount=10, double maxBackoff=300d, double deltaBackoff=2d)
        {
            TimeSpan maxBackoffTime = TimeSpan.FromSeconds(maxBackoff);
            TimeSpan deltaBackoffTime = TimeSpan.FromSeconds(deltaBackoff);
            TimeSpan minBackoffTime = TimeSpan.FromSeconds(0d);
            ExponentialBackoff backoff = new ExponentialBackoff((string)name, retryCount, minBackoffTime, maxBackoffTime, deltaBackoffTime);
            RetryPolicy retryPolicy = new RetryPolicy((ITransientErrorDetectionStrategy)strategy, backoff);

            return retryPolicy;
        }

        /// <summary>
        /// The WebException behind a failed request (the exception itself or one of its inner exceptions), else null.
        /// </summary>
        public static System.Net.WebException GetWebException(Exception ex)
        {
            while (ex != null && !(ex is System.Net.WebException))
                ex = ex.InnerException;
            return (System.Net.WebException)ex;
        }

/// <summary>
/// Log policy retryingg during a request.
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
[MethodImpl(MethodImplOptions.NoInlining)]
public static void policy_Retrying(object sender, RetryingEventArgs e)
    {
        string FilteredLogString = "";
        RetryPolicy policy = (RetryPolicy)sender;
        string log;

        if (policy != null)
        {
            FilteredLogString = policy.RetryStrategy.Name;
        }

        log = $"Retry - Count:{e.CurrentRetryCount}, Delay:{e.Delay.Seconds}, Exception:{e.LastException.Message}. LogSource{FilteredLogString}";

        if (e.CurrentRetryCount > 3)
        {
            Logger.LogInfo("retryfactory", log);
            return;
        }

        Logger.Log("retryfactory", log, Logger.loglevel.debug);

    }

}
}
