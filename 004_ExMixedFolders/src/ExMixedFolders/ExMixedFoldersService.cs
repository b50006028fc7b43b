using System.ServiceProcess;
using System.Threading;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private void IncreaseParallelism()
        {
            if (Busyexception)
            {
                QR8DN0juSL = xvbYtCPEo00Aw9ha22V();
                return;
            }

            if (!VrbMAy1r9xYsPEFX4Yj(QR8DN0juSL.AddMinutes(30), xvbYtCPEo00Aw9ha22V()) || !IncreaseAllowed)
            {
                return;
            }

            if (MaxDegreeOfParallelism < PR9pdvPiEPOd0hLTEGV(yPJNAZPyVboiRMIYRgw()))
            {
                MaxDegreeOfParallelism++;
                ThreadPool.GetAvailableThreads(out int availableWorkerThreads, out int completionPortThreads);
                ThreadPool.GetMinThreads(out int minWorkerThreads, out completionPortThreads);

                if (EsqDHuj78f == -1)
                    EsqDHuj78f = minWorkerThreads;

                if (MaxDegreeOfParallelism < availableWorkerThreads)
                {
                    if (minWorkerThreads < MaxDegreeOfParallelism)
                        minWorkerThreads = MaxDegreeOfParallelism;

                    if (minWorkerThreads > EsqDHuj78f)
                        hGEwAX1738DZWZsJfDB(minWorkerThreads, completionPortThreads);
                }

                SNVDoA112mb8DCSctXg(m8eZvvPakfevwR0hZwP(1164), pf81j41n03puplDwfR0(m8eZvvPakfevwR0hZwP(1190), MaxDegreeOfParallelism, minWorkerThreads), Logging.Logger.loglevel.debug);
            }
            else
            {
                MaxDegreeOfParallelism = PR9pdvPiEPOd0hLTEGV(yPJNAZPyVboiRMIYRgw());
            }

            QR8DN0juSL = xvbYtCPEo00Aw9ha22V();
            IncreaseAllowed = false;
        }

        private void DecreaseParallelism()
        {
            if (MaxDegreeOfParallelism > 5)
                MaxDegreeOfParallelism -= 2;
            else
                MaxDegreeOfParallelism--;

            if (MaxDegreeOfParallelism < WqN9As1S2FPrYmH9ci0(yPJNAZPyVboiRMIYRgw()))
                MaxDegreeOfParallelism = WqN9As1S2FPrYmH9ci0(yPJNAZPyVboiRMIYRgw());

            ThreadPool.GetMinThreads(out int minWorkerThreads, out int minCompletionPortThreads);

            if (MaxDegreeOfParallelism > minWorkerThreads / 2)
                minWorkerThreads = MaxDegreeOfParallelism;

            hGEwAX1738DZWZsJfDB(minWorkerThreads, minCompletionPortThreads);
            SNVDoA112mb8DCSctXg(m8eZvvPakfevwR0hZwP(1164), pf81j41n03puplDwfR0(m8eZvvPakfevwR0hZwP(1284), MaxDegreeOfParallelism, minWorkerThreads), Logging.Logger.loglevel.debug);
        }
    }
}
