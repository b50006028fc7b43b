/*
 * Runs RevisionJob over jobs chosen by state, but only when the database data path setting is
 * non-empty. In a prerevision pass, ProcessJobs takes Synced or Queued jobs; otherwise it takes
 * all the rest, processing them in parallel with the Mandant value as a string.
 */
using ExMixedFolders.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Humanizer;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static async Task<bool> CheckDatabaseAsync(List<MixJob> jobs)
        {
            try
            {
                // The result depends on this setting alone, and any exception also yields false.
                if (!string.IsNullOrEmpty(Settings.Default.DBDataPath))
                {
                    return true;
                }
                return false;
            }
            catch
            {
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ProcessJobs(List<MixJob> tempsubjobs, List<MixJob> jobs, object Mandant, bool prerevision)
        {
            // The cast sits outside the try, so a non-string Mandant throws InvalidCastException
            // to the caller, while null passes through.
            string mandant = (string)Mandant;
            try
            {

                if (!string.IsNullOrEmpty(Settings.Default.DBDataPath))
                {
                    int _flag = 2;
                    if (prerevision) _flag = 1;
                    // Ignoring case, the two passes split the list: prerevision takes exactly
                    // Synced or Queued jobs, and the other pass takes every remaining job.
                    var query = from j in jobs 
                                where 
                                // Determine job state for prerevision scenarios
                                ((_flag == 1 && (string.Equals(j.State, "Synced", StringComparison.OrdinalIgnoreCase) || string.Equals(j.State, "Queued", StringComparison.OrdinalIgnoreCase))) || 
                                 (_flag != 1 && !string.Equals(j.State, "Synced", StringComparison.OrdinalIgnoreCase) && !string.Equals(j.State, "Queued", StringComparison.OrdinalIgnoreCase)))                              
                                select j;
                    // A failing job makes ForEach throw an AggregateException, which the empty
                    // catch discards.
                    Parallel.ForEach(query.Cast<object>(), new ParallelOptions
                    {
                        MaxDegreeOfParallelism = MaxDegreeOfParallelism
                    }, delegate (object job2)
                    {
                        MixJob job3 = (MixJob)job2;
                        RevisionJob(job3, mandant);
                    });
                }

            }
            catch
            {
            }
        }
    }
}
