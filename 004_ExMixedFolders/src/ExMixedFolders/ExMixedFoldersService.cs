/*
 * Adjusts the service's degree of parallelism up or down and keeps the thread pool's minimum
 * worker threads in step with it. IncreaseParallelism raises it by one only after the 30-minute
 * wait has passed and IncreaseAllowed is set, then clears that flag. DecreaseParallelism lowers it
 * at once. Both log the new values at debug level.
 */
using System.ServiceProcess;
using System.Threading;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private void IncreaseParallelism()
        {
            // While Busyexception is set, each call moves lastParallelismChange to now, so the
            // 30-minute wait starts over.
            if (Busyexception)
            {
                lastParallelismChange = GetNow();
                return;
            }

            if (!IsEarlier(lastParallelismChange.AddMinutes(30), GetNow()) || !IncreaseAllowed)
            {
                return;
            }

            if (MaxDegreeOfParallelism < GetMaxDegreeOfParallelismAutoMax(GetSettings()))
            {
                MaxDegreeOfParallelism++;
                ThreadPool.GetAvailableThreads(out int availableWorkerThreads, out int completionPortThreads);
                ThreadPool.GetMinThreads(out int minWorkerThreads, out completionPortThreads);

                // The value -1 marks that the pool's starting minimum hasn't been recorded yet;
                // SetMinThreads runs only when the new minimum exceeds that baseline.
                if (initialMinWorkerThreads == -1)
                    initialMinWorkerThreads = minWorkerThreads;

                // completionPortThreads now holds the pool minimum from GetMinThreads, not the
                // available count.
                if (MaxDegreeOfParallelism < availableWorkerThreads)
                {
                    if (minWorkerThreads < MaxDegreeOfParallelism)
                        minWorkerThreads = MaxDegreeOfParallelism;

                    if (minWorkerThreads > initialMinWorkerThreads)
                        SetMinThreads(minWorkerThreads, completionPortThreads);
                }

                WriteLog(GetResourceString(1164), FormatText(GetResourceString(1190), MaxDegreeOfParallelism, minWorkerThreads), Logging.Logger.loglevel.debug);
            }
            else
            {
                // At or above the auto maximum the value is clamped to it, and the timestamp and
                // flag are still reset.
                MaxDegreeOfParallelism = GetMaxDegreeOfParallelismAutoMax(GetSettings());
            }

            lastParallelismChange = GetNow();
            IncreaseAllowed = false;
        }

        private void DecreaseParallelism()
        {
            // Example: 8 becomes 6 and 5 becomes 4, then it is raised to the auto minimum if it
            // falls below it.
            if (MaxDegreeOfParallelism > 5)
                MaxDegreeOfParallelism -= 2;
            else
                MaxDegreeOfParallelism--;

            if (MaxDegreeOfParallelism < GetMaxDegreeOfParallelismAutoMin(GetSettings()))
                MaxDegreeOfParallelism = GetMaxDegreeOfParallelismAutoMin(GetSettings());

            ThreadPool.GetMinThreads(out int minWorkerThreads, out int minCompletionPortThreads);

            // Example: with a minimum of 20 and a degree of 12, 12 > 10, so the minimum becomes
            // 12. With a degree of 8, the minimum 20 is set again unchanged.
            if (MaxDegreeOfParallelism > minWorkerThreads / 2)
                minWorkerThreads = MaxDegreeOfParallelism;

            SetMinThreads(minWorkerThreads, minCompletionPortThreads);
            WriteLog(GetResourceString(1164), FormatText(GetResourceString(1284), MaxDegreeOfParallelism, minWorkerThreads), Logging.Logger.loglevel.debug);
        }
    }
}
