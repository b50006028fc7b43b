using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Security;
using System.Runtime;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Wordprocessing;
using ExMixedFolders.Logging;
using Humanizer;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using Newtonsoft.Json;
using ServiceStarterClass;
using File = System.IO.File;
using System.Net.NetworkInformation;
using System.DirectoryServices;
using System.Security.Principal;
namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        private void invokeSubFolderCreated(object b, SubfolderEventArgs c)
        {
            var MixJova = (MixJob)b;
            subFolderChildFolderExists(c.subfolderfilenamepart, c.foldername, c.idFolder1, c.idFolder2, MixJova);
        }

        private void SubFolderBeforeSubFolderCreate(object b, SubfolderEventArgs c)
        {
            invokeSubFolderBeforeSubFolderCreate(b, c);
        }

        private void subFolderCreated(object b, SubfolderEventArgs c)
        {
            invokeSubFolderCreated(b, c);
        }

        private void RemoveMixJob(MixJob b)
        {
            try
            {
                new MixJobStore((string)DatabaseFile).DeleteMixJob(b.MixJobID);

                removeOldSubfoldersFromCallingList(b.MixJobID);

                lock (KbUXzA01QC)
                {
                    MVuDPsCD5G.Remove(b);
                }

                b.MeetingRequestHandling -= invokeMeetingRequestHandlingHandler;
                b.SubFolderCreated -= subFolderCreated;
                b.SubFolderBeforeCreate -= SubFolderBeforeSubFolderCreate;
                b.SubFolderDeleted -= subFolderDeleted;
                b.FolderUpdated -= subFolderUpdated;

                b = null;
            }
            catch (Exception ex1)
            {
                Logger.WriteLine("", GetResourceString(12962) + ex1, Logger.loglevel.error);
            }
        }

        private void removeOldSubfoldersFromCallingList(string id)
        {
            List<MixJob> subfolderJobs = new List<MixJob>();
            lock (KbUXzA01QC)
            {
                subfolderJobs = MVuDPsCD5G.Where(x => x.SMixJobID == id).ToList();
            }

            foreach (var sus in subfolderJobs)
            {
                new MixJobStore((string)DatabaseFile).DeleteMixJob(sus.MixJobID);
                lock (KbUXzA01QC)
                {
                    MVuDPsCD5G.Remove(sus);
                }
                sus.MeetingRequestHandling -= invokeMeetingRequestHandlingHandler;
                sus.SubFolderCreated -= subFolderCreated;
                sus.SubFolderBeforeCreate -= SubFolderBeforeSubFolderCreate;
                sus.SubFolderDeleted -= subFolderDeleted;
            }
        }

        private void subFolderChildFolderExists(string subfolderfilenamepart, string foldername,
            string idFolder1, string idFolder2, MixJob mixjob)
        {
            string newSubfolderMixJobId = mixjob.MixJobID + GetResourceString(13018) + subfolderfilenamepart;

            try
            {
                MixJob subfolderjob = null;
                bool SubFolderChildFolderExistsIgnore = false;

                MixJobStore store = new MixJobStore((string)ServiceExMixedFolders.SettingsFile);
                byte[] data = (byte[])store.GetValue(newSubfolderMixJobId, 1);

                List<MixJob> MixJobIsInList = null;
                lock (KbUXzA01QC)
                {
                    MixJobIsInList = MVuDPsCD5G.Where(x => x.MixJobID == newSubfolderMixJobId).ToList();
                }

                if (MixJobIsInList.Count() == 1 &&
                    MixJobIsInList.First().FirstPublicFolderID == idFolder1 &&
                    MixJobIsInList.First().SecondPublicFolderID == idFolder2)
                {
                    SubFolderChildFolderExistsIgnore = true;
                }
                else if (data != null)
                {
                    subfolderjob = (MixJob)mixjob.Clone();
                    subfolderjob.MixJobID = newSubfolderMixJobId;

                    try
                    {
                        using (MemoryStream stream = new MemoryStream(data))
                        {
                            lock (vIZDtv1PVk)
                            {
                                subfolderjob = (MixJob)HCdDSmEsq5.Deserialize(stream);
                            }

                            if ((subfolderjob.FirstPublicFolderID != idFolder1) ||
                                (subfolderjob.SecondPublicFolderID != idFolder2))
                            {
                                subfolderjob.FirstPublicFolderID = idFolder1;
                                subfolderjob.SecondPublicFolderID = idFolder2;
                                subfolderjob.runningJob = true;
                                MarkFolderHierarchieChange(subfolderjob, true);
                                MarkFolderHierarchieChange(subfolderjob, false);

                                Logger.WriteLine(subfolderjob.MixJobID, GetResourceString(13024), Logger.loglevel.error);
                            }
                            else
                            {
                                if (mixjob.GroupMixCompatible == false)
                                {
                                    if (mixjob.FolderInfoId != subfolderjob.FolderInfoId)
                                    {
                                        Logger.WriteLine(subfolderjob.MixJobID,
                                            GetResourceString(13082), Logger.loglevel.info);
                                        mixjob.FolderInfoId = subfolderjob.FolderInfoId;
                                    }
                                }
                            }

                            subfolderjob.SaveConfig(false);

                            Logger.WriteLine(subfolderjob.MixJobID, GetResourceString(13120),
                                Logger.loglevel.info);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine("", GetResourceString(13162) + ex, Logger.loglevel.error);
                        store.DeleteMixJob(newSubfolderMixJobId);
                        subFolderChildFolderExists(subfolderfilenamepart, foldername, idFolder1, idFolder2, mixjob);
                        return;
                    }
                }
                else
                {
                    IEnumerable<MixJob> copiedMixJobs = loadCopiedMixJobs(idFolder1, idFolder2, mixjob)
                        .Union(loadCopiedMixJobs(idFolder2, idFolder1, mixjob));
                    if (copiedMixJobs.Count() > 0)
                    {
                        Logger.WriteLine(mixjob.MixJobID, GetResourceString(12810) + copiedMixJobs.First().MixJobID,
                            Logger.loglevel.info);
                        return;
                    }

                    string oldDataFile = string.Format(GetResourceString(7818),
                        System.IO.Path.GetDirectoryName((string)DatabaseFile), newSubfolderMixJobId);
                    try
                    {
                        File.Delete(oldDataFile);
                    }
                    catch
                    {
                    }

                    subfolderjob = (MixJob)mixjob.Clone();
                    subfolderjob.MixJobID = newSubfolderMixJobId;
                    subfolderjob.FirstPublicFolderID = idFolder1;
                    subfolderjob.SecondPublicFolderID = idFolder2;

                    if (subfolderjob.FirstFolderPath.EndsWith(GetResourceString(13214)))
                        subfolderjob.FirstFolderPath = subfolderjob.FirstFolderPath + foldername;
                    else
                        subfolderjob.FirstFolderPath = subfolderjob.FirstFolderPath + GetResourceString(13214) + foldername;

                    if (subfolderjob.SecondFolderPath.EndsWith(GetResourceString(13214)))
                        subfolderjob.SecondFolderPath = subfolderjob.SecondFolderPath + foldername;
                    else
                        subfolderjob.SecondFolderPath = subfolderjob.SecondFolderPath + GetResourceString(13214) + foldername;

                    subfolderjob.SecondItemCount = subfolderjob.FirstItemCount = 0;

                    Logger.WriteLine(subfolderjob.MixJobID, GetResourceString(13220), Logger.loglevel.info);
                }

                if ((SubFolderChildFolderExistsIgnore == false) &&
                    (subfolderjob != null))
                {
                    var emxchangeServiceAccounts = S3gD7hWdNx.Where(x => x.UpdateSubfolder == true);
                    if (emxchangeServiceAccounts.Count() > 0)
                    {
                        lock (KbUXzA01QC)
                        {
                            var parentmixjobs = MVuDPsCD5G.Where(x => x.SubFoldersClass.startfolderid_exchange == subfolderjob.SubFoldersClass.startfolderid_exchange);
                            if (parentmixjobs.Count() <= 0)
                            {
                                if (emxchangeServiceAccounts.First().EmailAddress == subfolderjob.FirstMailboxAddress)
                                {
                                    subfolderjob.Preconditions(emxchangeServiceAccounts.First(), emxchangeServiceAccounts.Last(), false);
                                }
                                else
                                {
                                    subfolderjob.Preconditions(emxchangeServiceAccounts.Last(), emxchangeServiceAccounts.First(), false);
                                }

                                MVuDPsCD5G.Add(subfolderjob);
                                LogMixJobAction(GetResourceString(1124), subfolderjob);
                                subfolderjob.MeetingRequestHandling += invokeMeetingRequestHandlingHandler;
                                subfolderjob.SubFolderCreated += subFolderCreated;
                                subfolderjob.SubFolderBeforeCreate += SubFolderBeforeSubFolderCreate;
                                subfolderjob.SubFolderDeleted += subFolderDeleted;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(newSubfolderMixJobId, GetResourceString(13272) + e, Logger.loglevel.error);
            }
        }

        private IEnumerable<MixJob> GetMixJobsByFolder(string folderId, bool WithHost1)
        {
            if (WithHost1)
            {
                return MVuDPsCD5G.Union(LRdXi9NCV7).Where(execute => execute.FirstPublicFolderID == folderId);
            }

            return MVuDPsCD5G.Union(LRdXi9NCV7).Where(execute => execute.FolderInfoId == folderId);
        }

        private IEnumerable<MixJob> loadCopiedMixJobs(string folder1, string folder2, MixJob mixJob)
        {
            // this is the worst case, when we get foldercreated events in the two cross-mix-folders (public9 -> public10 and reverse (public10->public9).
            // we have to remove the double entry in the early phase while loading.
            string mainjobname = mixJob.MainJobID;
            if (string.IsNullOrEmpty(mainjobname))
            {
                mainjobname = mixJob.SMixJobID;
            }

            IEnumerable<MixJob> copiedMixJobs = MVuDPsCD5G.Where(x =>
                                      x.FirstPublicFolderID == folder1 &&
                                      x.SecondPublicFolderID == folder2 &&
                                      x.MainJobID == mainjobname);
            return copiedMixJobs;
        }
    }
}
