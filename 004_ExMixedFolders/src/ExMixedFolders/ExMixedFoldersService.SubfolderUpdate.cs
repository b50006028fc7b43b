/*
 * Handles a subfolder event by finding the mix job whose folder pair contains the event's folder
 * id. It clears the link property from that folder, soft-deletes the partner folder on the other
 * account, and then, under jobLock, persists the job and removes it. It also pushes job progress
 * over a named pipe to a configuration service and ignores any communication failures.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceProcess;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;
using ExMixedFoldersConfig;
using Humanizer;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        #region EventHandler

        /// <summary>
        /// Callers cannot await this async void method, so its catch block is the only place
        /// failures from binding, updating or deleting are reported.
        /// </summary>
        protected async void OnSubfolderUpdate(object sender, SubfolderEventArgs e)
        {
            try
            {
                // Only a single match leads to deletion, so the list is materialized once here and
                // then counted and indexed.
                var job = loadCopiedMixJobs(e.idFolder1, e.idFolder1, (MixJob)sender).ToList();

                // If zero jobs match, nothing is deleted and nothing is logged. If several match,
                // each one is logged as an error and nothing is deleted.
                if (job.Count() == 1)
                {
                    // The link property is built from the job's UniquemixID, so it marks exactly
                    // this job's folder pair.
                    ExtendedPropertyDefinition folderPidTagName = MixJob.makeFolderLinkProp(job[0].UniquemixID);
                    if (job[0].FolderUniqueId1 == e.idFolder1)
                    {
                        // The event folder is on side 1, so the side-2 folder is bound with IdOnly
                        // for deletion. The event folder is bound with the link property loaded so
                        // that the property can be removed.
                        Folder folder1 = await ExMixedFoldersService.FolderBindAsync(job[0].ServiceAccount2.Service, new FolderId(job[0].FolderUniqueId2), PropertySet.IdOnly, "");
                        Folder folder2 = await ExMixedFoldersService.FolderBindAsync(job[0].ServiceAccount1.Service, new FolderId(job[0].FolderUniqueId1), new PropertySet(BasePropertySet.IdOnly, folderPidTagName), "");
                        bool isDeleted = folder2.RemoveExtendedProperty(folderPidTagName);
                        MixJob.UpdateFolder(folder2);
                        Logger.Log(job[0].SMixJobID, String.Format("Folder {0} was deleted ", job[0].LastFolderName2), Logger.loglevel.info);
                        
                        // The link property is cleared from the surviving folder before its
                        // partner is soft-deleted.
                        MixJob.DeleteFolder(folder1, DeleteMode.SoftDelete);

                        // jobLock makes the database write and the removal of the job from the
                        // in-memory set happen as one step for other threads that take the same
                        // lock.
                        lock (this.jobLock)
                        {

                            writeToDatabase(job[0].SMixJobID);
                            RemoveMixJob(job[0]);
                        }

                        folder1 = null;
                        folder2 = null;
                    }

                    else if (job[0].FolderUniqueId2 == e.idFolder1)
                    {
                        // This branch mirrors the one above with the sides swapped: the side-1
                        // folder is deleted and the side-2 event folder loses its link property.
                        Folder folder1 = await ExMixedFoldersService.FolderBindAsync(job[0].ServiceAccount1.Service, new FolderId(job[0].FolderUniqueId1), PropertySet.IdOnly, "");
                        Folder folder2 = await ExMixedFoldersService.FolderBindAsync(job[0].ServiceAccount2.Service, new FolderId(job[0].FolderUniqueId2), new PropertySet(BasePropertySet.IdOnly, folderPidTagName), "");
                        bool isDeleted = folder2.RemoveExtendedProperty(folderPidTagName);
                        MixJob.UpdateFolder(folder2);
                        Logger.Log(job[0].SMixJobID, String.Format("Folder {0} was deleted ", job[0].LastFolderName1), Logger.loglevel.info);
                        MixJob.DeleteFolder(folder1, DeleteMode.SoftDelete);

                        lock (this.jobLock)
                        {

                            writeToDatabase(job[0].SMixJobID);
                            RemoveMixJob(job[0]);
                        }

                        folder1 = null;
                        folder2 = null;
                    }

                    folderPidTagName = null;
                }
                else
                {
                    foreach (MixJob mixJob in job)
                    {
                        Logger.Log(mixJob.SMixJobID, String.Format("MixJob  {0}  was not deleted due  exception {1} ", mixJob.SMixJobID + " " + mixJob.FolderUniqueId1, mixJob.FolderUniqueId2), Logger.loglevel.error);
                    }
                }

                job = null;
            }
            catch (Exception excp)
            {
                // The failure is logged under the event's folder name, because the job may not
                // have been found.
                Logger.Log(e.foldername, String.Format("Delete was failed due following reason: {0}", excp), Logger.loglevel.error);
            }
        }

        #endregion

        #region Methods

        public void threadJob(MixJob job, int progress, string servicename, string mixid)
        {

            // Progress for a subfolder job is reported under its main job id, so the receiver sees
            // a single job.
            if (job != null && job.IsSubfolder)
                mixid = job.MainJobID;

            try
            {
                NetNamedPipeBinding namedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                ChannelFactory<IExServiceInformation> channelFactory = null;

                // The default service name uses the fixed pipe path. Any other name is added to
                // the path, giving each service instance its own endpoint.
                if (servicename == "ExMixedFolders")
                    channelFactory = new ChannelFactory<IExServiceInformation>(namedPipeBinding, new EndpointAddress(@"net.pipe://localhost/ExMixedFoldersConfig/ExMixedFoldersPipeServiceInformation"));
                else
                    channelFactory = new ChannelFactory<IExServiceInformation>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), new EndpointAddress(@"net.pipe://localhost/ExMixedFoldersConfig" + servicename + @"/ExMixedFoldersPipeServiceInformation"));

                IExServiceInformation exService = channelFactory.CreateChannel();

                // jobProgress is only called when the factory reports Opened, and an exception
                // from that call is discarded.
                if (channelFactory.State == CommunicationState.Opened)
                {
                    if (exService != null)
                    {
                        try
                        {
                            exService.jobProgress(mixid, progress);
                        }
                        catch
                        {
                        }
                    }
                }

                try
                {
                    channelFactory.Close();
                }
                finally
                {
                    // Abort runs in the finally block, so it runs even after Close succeeds.
                    channelFactory.Abort();
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
