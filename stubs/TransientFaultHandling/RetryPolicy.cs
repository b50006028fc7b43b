// Stand-in for Microsoft.Practices.TransientFaultHandling.RetryPolicy and RetryPolicy<T>: runs an action, and while it
// throws an exception the detection strategy calls transient and retries are left, raises Retrying and waits the
// strategy's delay before the next try; otherwise the exception goes to the caller.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Practices.TransientFaultHandling
{
    public class RetryPolicy
    {
        private readonly ITransientErrorDetectionStrategy detection;

        public RetryPolicy(ITransientErrorDetectionStrategy errorDetectionStrategy, RetryStrategy retryStrategy)
        {
            detection = errorDetectionStrategy ?? throw new ArgumentNullException(nameof(errorDetectionStrategy));
            RetryStrategy = retryStrategy ?? throw new ArgumentNullException(nameof(retryStrategy));
        }

        public RetryStrategy RetryStrategy { get; }

        public event EventHandler<RetryingEventArgs> Retrying;

        // Decides after a failed try: the delay before the next one, or false to give up.
        private bool ShouldRetry(int retry, Exception ex, out TimeSpan delay)
        {
            delay = TimeSpan.Zero;
            if (retry > RetryStrategy.RetryCount || !detection.IsTransient(ex))
                return false;
            delay = RetryStrategy.Delay(retry);
            Retrying?.Invoke(this, new RetryingEventArgs(retry, delay, ex));
            return true;
        }

        public virtual void ExecuteAction(Action action)
        {
            ExecuteAction<object>(() => { action(); return null; });
        }

        public virtual TResult ExecuteAction<TResult>(Func<TResult> func)
        {
            for (int retry = 1; ; retry++)
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    if (!ShouldRetry(retry, ex, out TimeSpan delay))
                        throw;
                    if (delay > TimeSpan.Zero)
                        Thread.Sleep(delay);
                }
            }
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc)
        {
            for (int retry = 1; ; retry++)
            {
                TimeSpan delay;
                try
                {
                    return await taskFunc().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    if (!ShouldRetry(retry, ex, out delay))
                        ExceptionDispatchInfo.Capture(ex).Throw();
                }
                if (delay > TimeSpan.Zero)
                    await Task.Delay(delay).ConfigureAwait(false);
            }
        }
    }

    public class RetryPolicy<T> : RetryPolicy where T : ITransientErrorDetectionStrategy, new()
    {
        public RetryPolicy(int retryCount, TimeSpan retryInterval)
            : base(new T(), new FixedInterval(retryCount, retryInterval))
        {
        }
    }
}
