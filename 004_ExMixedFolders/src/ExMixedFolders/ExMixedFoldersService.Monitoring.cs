/*
 * Runs a background loop that, while service_is_running stays true, ticks about once per second
 * and counts ticks in monitorTicks. Every interval ticks it reloads jobs and runs SecondPass on a
 * copy of each mix job against a snapshot of the subfolder jobs. Every tenth tick it reloads
 * settings and shortens the interval while a configurator process is running. All exceptions are
 * swallowed so the loop keeps going.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private async Task MonitorJobsAsync()
        {
            int interval = 300;
            while (service_is_running)
            {
                try
                {
                    // Strictly greater: with interval 60 the pass runs on tick 61.
                    if (monitorTicks > interval)
                    {
                        monitorTicks = 0;
                        ReloadJobs();

                        List<MixJob> tempsubfolders;
                        // Lists are copied under their locks so SecondPass works without holding
                        // them.
                        lock (subfolderJobsLock)
                        {
                            tempsubfolders = new List<MixJob>(subfolderJobs);
                        }

                        List<MixJob> jobs;
                        lock (mixJobsLock)
                        {
                            jobs = new List<MixJob>(mixJobs);
                        }

                        new List<MixJob>(jobs).ForEach(j => SecondPass(j, tempsubfolders));
                    }

                    // After a reset monitorTicks is 0, so this also runs straight after each job
                    // pass.
                    if (monitorTicks % 10 == 0)
                    {
                        try
                        {
                            Properties.Settings.Default.Reload();
                        }
                        catch
                        {
                        }

                        try
                        {
                            IEnumerable<int> configurators = Process.GetProcesses().Where(IsConfiguratorProcess).Select(ConfiguratorProcessId);
                            configuratorStarted = configurators.Count() > 0;
                            // Check more often while the configurator is open
                            interval = configuratorStarted ? 60 : 600;
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                await Task.Delay(1000);
                monitorTicks++;
            }
        }
    }
}
