using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    // The pieces ExMixedFoldersService.ConfiguratorEvents.cs and .SubfolderUpdate.cs call and nothing defines: the state handed to the thread that
    // sends a job's progress to the configuration window, the search of removeItemsBySearchKey, and the helpers of the
    // meeting request and subfolder handlers.
    public partial class ExMixedFoldersService
    {
        private readonly object jobLock = new object();

        // a job's progress, sent to the window on its own thread (sendProgressInformationToConfigurator)
        private sealed class bi
        {
            public MixJob job;
            public string mixid;
            public string servicename;
            public int progress;

            internal void uw()
            {
                // With no service instance registered, the progress is dropped.
                ServiceExMixedFolders?.threadJob(job, progress, servicename, mixid);
            }
        }

        // the items of a folder with a search key (removeItemsBySearchKey, run under its retry policy)
        private sealed class bj
        {
            public Folder folder;
            public ItemView view;
            public SearchFilter searchFilter1;

            /// <summary>
            /// Holds the folder, filter and view, so the search can be run again by the retry
            /// policy.
            /// </summary>
            internal FindItemsResults<Item> ux()
            {
                return folder.FindItems(searchFilter1, view);
            }
        }

        // the job is joined to its two connections, and both are connected (OnRegisterMeetingRequest)
        private bool AreJobAccountsConnected(MixJob job)
        {
            // Each account is null-checked before its connection state is read.
            return job.ServiceAccount1 != null && job.ServiceAccount1.Service_is_connected
                && job.ServiceAccount2 != null && job.ServiceAccount2.Service_is_connected;
        }


        // keeps the job of that id where it lives (a sub-job in the service's database, see MixJob.SaveConfig)
        private void writeToDatabase(string id)
        {
            MixJob job;
            // An unknown id saves nothing.
            if (SubfoldersXjobs.TryGetValue(id, out job))
                job.SaveConfig(false);
        }
    }

    public partial class MixJob
    {
        // the property that marks a folder as mixed by the job of that unique id
        internal static ExtendedPropertyDefinition makeFolderLinkProp(string uniquemixid)
        {
            // The name carries the job id, so each job gets its own property under the same GUID:
            // id "J1" gives "ExMixedFoldersFolderLinkJ1".
            return new ExtendedPropertyDefinition(ExProperties.myguid, "ExMixedFoldersFolderLink" + uniquemixid, MapiPropertyType.String);
        }
    }
}
