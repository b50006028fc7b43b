// Stand-in for Microsoft.Practices.TransientFaultHandling (Transient Fault Handling Application Block):
// ITransientErrorDetectionStrategy, RetryStrategy, ExponentialBackoff and RetryingEventArgs, as 004 uses them.
using System;

namespace Microsoft.Practices.TransientFaultHandling
{
    public interface ITransientErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }

    /// <summary>
    /// Unlike the library's RetryStrategy, which gives out a ShouldRetry delegate through
    /// GetShouldRetry, this stub gives RetryPolicy only a retry count and a delay for each retry.
    /// </summary>
    public abstract class RetryStrategy
    {
        protected RetryStrategy(string name, int retryCount)
        {
            Name = name;
            RetryCount = retryCount;
        }

        public string Name { get; }

        internal int RetryCount { get; }

        /// <summary>Delay before retry number <paramref name="retry"/> (1-based).</summary>
        internal abstract TimeSpan Delay(int retry);
    }

    public class ExponentialBackoff : RetryStrategy
    {
        private readonly TimeSpan minBackoff, maxBackoff, deltaBackoff;
        private readonly Random random = new Random();

        public ExponentialBackoff(string name, int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
            : base(name, retryCount)
        {
            this.minBackoff = minBackoff;
            this.maxBackoff = maxBackoff;
            this.deltaBackoff = deltaBackoff;
        }

        internal override TimeSpan Delay(int retry)
        {
            // (2^retry - 1) deltas, each randomised by +-20%, above the minimum and capped at the maximum
            double delta;
            lock (random)
                delta = (Math.Pow(2.0, retry) - 1.0) * deltaBackoff.TotalMilliseconds * (0.8 + random.NextDouble() * 0.4);
            double ms = Math.Min(minBackoff.TotalMilliseconds + delta, maxBackoff.TotalMilliseconds);
            return TimeSpan.FromMilliseconds(Math.Max(ms, minBackoff.TotalMilliseconds));
        }
    }

    /// <summary>
    /// This class is internal in this stub, while the library's FixedInterval is public.
    /// </summary>
    internal sealed class FixedInterval : RetryStrategy
    {
        private readonly TimeSpan interval;

        public FixedInterval(int retryCount, TimeSpan interval) : base("FixedInterval", retryCount)
        {
            this.interval = interval;
        }

        internal override TimeSpan Delay(int retry) => interval;
    }

    public class RetryingEventArgs : EventArgs
    {
        public RetryingEventArgs(int currentRetryCount, TimeSpan delay, Exception lastException)
        {
            CurrentRetryCount = currentRetryCount;
            Delay = delay;
            LastException = lastException;
        }

        public int CurrentRetryCount { get; }

        public TimeSpan Delay { get; }

        public Exception LastException { get; }
    }
}
