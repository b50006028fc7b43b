/*
 * Relays service status to a configurator process over WCF named pipes and handles the
 * mixed-folder events for meeting requests and subfolders. Log lines are sent synchronously, while
 * progress is handed to a background task. Both senders share the static configuratorStarted flag
 * and write configuratorConnected and lastLogMessage. Meeting-request removal finds the other jobs
 * for the source folder and soft-deletes the items that match the search key in each job's second
 * folder. It then removes the subfolder link. Subfolder recovery finds the job that joins the
 * event's two folder ids, falling back to a wildcard match, and attaches it.
 */
using System;
using System.Management;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Data.SQLite;
using System.Linq;
using ExMixedFolders.Logging;
using ExMixedFoldersConfig;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Wildcard value for the event's second folder id; recoverSubfolders uses it in its
        /// fallback match.
        /// </summary>
        private const string AnyFolderId = "*";

        /// <summary>
        /// Sends one log line to the configurator. It returns without sending when COMPUTERNAME
        /// equals a fixed machine name, when mixid or logtext is empty, or when configuratorStarted
        /// is false. A subfolder job reports under its MainJobID. All exceptions are swallowed, so
        /// logging never throws into the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void sendLogInformationToConfigurator(string servicename, string mixid, string logtext, bool isError, MixJob job) {
            if (System.String.Compare (Environment.GetEnvironmentVariable ("COMPUTERNAME"), "EXEDGE2016", false, System.Globalization.CultureInfo.CurrentCulture) == 0) {
                return;
            }
            if (mixid == "") {
                return;
            }
            if (logtext == "") {
                return;
            }
            // Reset before the started check, so the flag is left false whenever nothing is sent;
            // it turns true only after a successful call.
            configuratorConnected = false;
            if (job != null && job.IsSubfolder) {
                mixid = job.MainJobID;
            }
            if (!configuratorStarted) {
                return;
            }
            lastLogMessage = logtext;
            try {
                var channelFactory = servicename == "ExMixedFolders"
                    ? new System.ServiceModel.ChannelFactory<IExServiceInformation>(
                            new System.ServiceModel.NetNamedPipeBinding(System.ServiceModel.NetNamedPipeSecurityMode.None),
                            new System.ServiceModel.EndpointAddress("net.pipe://localhost/ExMixedFoldersConfig/ExMixedFoldersPipeServiceInformation"))
                         : new System.ServiceModel.ChannelFactory<IExServiceInformation>(
                            new System.ServiceModel.NetNamedPipeBinding(System.ServiceModel.NetNamedPipeSecurityMode.None),
                            new System.ServiceModel.EndpointAddress(string.Format("net.pipe://localhost/ExMixedFoldersConfig{0}/ExMixedFoldersPipeServiceInformation", servicename)));
                var proxy = channelFactory.CreateChannel();
                // The status call is made only when the factory reports Opened and a proxy exists;
                // otherwise nothing is sent and configuratorConnected stays false.
                if (channelFactory.State == System.ServiceModel.CommunicationState.Opened) {
                    if (proxy != null) {
                        var _mixid = mixid;
                        try {
                            // If the configurator's pipe is not listening or the call fails, both
                            // catches leave configuratorConnected false.
                            proxy.serviceStatusInformation(_mixid, logtext, isError);
                            configuratorConnected = true;
                        } catch (System.ServiceModel.EndpointNotFoundException) {
                        } catch (Exception) {
                        }
                    }
                }
                // Dispose runs in finally, so the factory is released even if Close throws.
                try {
                    channelFactory.Close();
                } finally {
                    ((IDisposable) channelFactory).Dispose();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Progress counterpart of the log sender. The arguments are copied into a state object
        /// before the skip checks. The skip checks are the same except that there is no logtext and
        /// no subfolder remapping. The pipe work then runs off the caller's thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void sendProgressInformationToConfigurator(string servicename, string mixid, int progress, MixJob job) {
            bi progressState = new bi();
            progressState.job = job;
            progressState.mixid = mixid;
            progressState.servicename = servicename;
            progressState.progress = progress;
            if (String.Compare (Environment.GetEnvironmentVariable ("COMPUTERNAME"), "EXEDGE2016", false, System.Globalization.CultureInfo.CurrentCulture) == 0) {
                return;
            }
            if (progressState.mixid == "") {
                return;
            }
            if (!configuratorStarted) {
                return;
            }
            // Fire-and-forget: the task is not awaited, and its exceptions are not observed here.
            Task.Factory.StartNew(new Action(progressState.uw));
        }

        /// <summary>
        /// Handler for meeting-request removal raised by job b. It runs removeItemsBySearchKey
        /// against each other job that GetMixJobsByFolder returns for the source folder. It sums
        /// the removed counts and then removes the link for oldMixedFoldersID. Errors are logged
        /// and never rethrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnMeetingRequestRemoval (object b, MeetingRequestEventArgs c) {
            try { 
                MixJob job = (MixJob)b;
                int num = 0;
                int num2 = 0;
                int count = 0;

                string text = "Removing";
                // Matching direction (source→target of this job) decides the GetMixJobsByFolder
                // flag and which folder id keys the link removal.
                if (job.FolderUniqueId1 == c.sourcefolder && job.FolderUniqueId2 == c.targetfolder) {
                    // The raising job is excluded so only the other jobs' copies are removed.
                    foreach (var n in GetMixJobsByFolder(c.sourcefolder, true).Except(new List<MixJob>(){job})) {
                        count++;
                        // A job without a second account service contributes 0, because
                        // removeItemsBySearchKey logs and returns early on a null service.
                        num += removeItemsBySearchKey(c.searchkey, (string)n.FolderUniqueId2, n.ServiceAccount2?.Service, n);
                    }
                    num2 = (int)items_links.RemoveSubfolderLink(c.oldMixedFoldersID, c.targetfolder);
                } else {
                    foreach (var n in GetMixJobsByFolder(c.sourcefolder, false).Except(new List<MixJob>(){job})) {
                        count++;
                        num += removeItemsBySearchKey(c.searchkey, (string)n.FolderUniqueId2, n.ServiceAccount2?.Service, n);
                    }
                    text = "Removal in this direction is not allowed";
                    // In the reverse direction the link is removed by source folder instead of
                    // target folder.
                    num2 = (int)items_links.RemoveSubfolderLink(c.oldMixedFoldersID, c.sourcefolder);
                }
                ExMixedFolders.Logging.Logger.msg(System.Reflection.MethodInfo.GetCurrentMethod().Name, string.Format("{0} : found {1} items, removed {3} items, removed {2} links", num, count, num2, text), ExMixedFolders.Logging.Logger.loglevel.info);
            } catch (Exception exc) {
                ExMixedFolders.Logging.Logger.msg(System.Reflection.MethodInfo.GetCurrentMethod().Name, string.Format("Removal of items not successful: {0}", GetExceptionMessageChain(exc)), ExMixedFolders.Logging.Logger.loglevel.error);
            }
        }

        /// <summary>
        /// Soft-deletes the items in one folder whose PidTagSearchKey equals searchkey and returns
        /// how many it deleted. The view is a single shallow page of 20 from the beginning, so one
        /// call handles at most 20 items.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int removeItemsBySearchKey(string searchkey, string sourcepath, Microsoft.Exchange.WebServices.Data.ExchangeService sourceservice, MixJob job) {
            bj query = new bj();
            if ((object)sourceservice == null) {
                ExMixedFolders.Logging.Logger.msg(System.Reflection.MethodInfo.GetCurrentMethod().Name, "recoverItems: Unable to bind to folder", ExMixedFolders.Logging.Logger.loglevel.error);
                return 0;
            }
            sourceservice = sourceservice.CloneEx();
            int removed = 0;
            Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition extendedPropertyDefinition = ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.PidTagSearchKey;
            Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition subjectprop = ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.PidTagSubject;
            // Binds with IdOnly; the bound folder is what the retried search runs against.
            query.folder = FolderBind(sourceservice, new Microsoft.Exchange.WebServices.Data.FolderId(sourcepath), new Microsoft.Exchange.WebServices.Data.PropertySet(Microsoft.Exchange.WebServices.Data.BasePropertySet.IdOnly), "");
            query.view = new Microsoft.Exchange.WebServices.Data.ItemView(20, 0);
            query.view.Traversal = Microsoft.Exchange.WebServices.Data.ItemTraversal.Shallow;
            // Only the id, search key and subject are loaded; the subject is used only for the
            // debug log.
            query.view.PropertySet = new Microsoft.Exchange.WebServices.Data.PropertySet(
                        Microsoft.Exchange.WebServices.Data.BasePropertySet.IdOnly,
                        new Microsoft.Exchange.WebServices.Data.PropertyDefinitionBase[]
                        {
                                extendedPropertyDefinition,
                                subjectprop
                        });
            query.view.OffsetBasePoint = Microsoft.Exchange.WebServices.Data.OffsetBasePoint.Beginning;
            query.searchFilter1 = new Microsoft.Exchange.WebServices.Data.SearchFilter.IsEqualTo (extendedPropertyDefinition, searchkey);

            // The search runs through a retry policy. The retry handler is attached just for this
            // call and detached afterwards; it is not detached if every retry fails and
            // ExecuteAction throws.
            Microsoft.Practices.TransientFaultHandling.RetryPolicy policy = ExMixedFolders.Helper.RetryFactory.MakeEWSRetryPolicyL3("removeItemsBySearchKey");
            policy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;
            Microsoft.Exchange.WebServices.Data.FindItemsResults<Microsoft.Exchange.WebServices.Data.Item> findResults = policy.ExecuteAction<Microsoft.Exchange.WebServices.Data.FindItemsResults<Microsoft.Exchange.WebServices.Data.Item>>(query.ux);
            policy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;

            foreach (var item in findResults) {
                ExMixedFolders.Logging.Logger.msg(job.SMixJobID, string.Format("Found '{0}' and removing it", MixJob.GetSubject(item)), ExMixedFolders.Logging.Logger.loglevel.debug);
                // Link records for the item in this folder are dropped before the item is deleted.
                items_links.LinkRemoveAll(item.Id.UniqueId, sourcepath);
                // SoftDelete, so the item is not purged outright.
                MixJob.DeleteItem(item, Microsoft.Exchange.WebServices.Data.DeleteMode.SoftDelete, "Item was moved to another mixedfolders path and is removed during ReAuthorizationMeetingRequest");
                removed++;
            }
            return removed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int OnSubfolderCheck(object b, SubfolderEventArgs c) {
            return 0;
        }

        /// <summary>
        /// Reports a code through c.retval. It is 1 if no copied job is found, 2 if one or more are
        /// found, and 0 if exactly one is found and its accounts are connected. For example, two
        /// jobs give 2, and one job with a disconnected account gives 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRegisterMeetingRequest(object b, SubfolderEventArgs c) {
            MixJob job = (MixJob)b;
            int retval = 1;
            try {
                IEnumerable<MixJob> source = this.loadCopiedMixJobs(c.idFolder1, c.idFolder1, job);
                // Count() enumerates the sequence, and source is enumerated again below for First
                // and Count.
                if (source.Count<MixJob>() > 0) {
                    ExMixedFolders.Logging.Logger.msg(job.SMixJobID, "Registering meetingrequest '" + source.First<MixJob>().SMixJobID, ExMixedFolders.Logging.Logger.loglevel.info);
                    retval = 2;
                    if (source.Count<MixJob>() == 1 && this.AreJobAccountsConnected (source.First<MixJob>())) {
                        retval = 0;
                    }
                }
            } catch (Exception exc) {
                ExMixedFolders.Logging.Logger.msg(c.foldername, "Error occured (OnRegisterMeetingRequest): " + GetExceptionMessageChain(exc), ExMixedFolders.Logging.Logger.loglevel.error);
            }
            // Written after the try, so an exception leaves whatever code had been reached: 1, or
            // 2 if it failed after a job was found.
            c.retval = retval;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSubfolderRecovery (object b, SubfolderEventArgs c) {
            recoverSubfolders(b, c);
        }

        /// <summary>
        /// First looks for a job whose two folder ids equal the event's two ids in either order,
        /// and the first hit wins. Otherwise, when the event's second id is "*", any job holding
        /// idFolder1 as either folder matches. Nothing is attached when no job matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void recoverSubfolders(object b, SubfolderEventArgs c) {
            MixJob match = null;
            foreach (MixJob job in mixJobs) {
                if ((job.FolderUniqueId1 == c.idFolder1 && job.FolderUniqueId2 == c.idFolder2) ||
                    (job.FolderUniqueId1 == c.idFolder2 && job.FolderUniqueId2 == c.idFolder1)) {
                    match = job;
                    break;
                }
            }
            if (match == null) {
                // The fallback scan runs under mixJobsLock.
                lock (mixJobsLock) {
                    foreach (MixJob job in mixJobs) {
                        if ((job.FolderUniqueId1 == c.idFolder1 && AnyFolderId == c.idFolder2) ||
                            (AnyFolderId == c.idFolder2 && job.FolderUniqueId2 == c.idFolder1)) {
                            match = job;
                            break;
                        }
                    }
                }
            }
            if (match != null) {
                AttachMixJob(match);
            }
        }
    }
}
