/*
 * Runs a job's scheduled backup of a mailbox folder tree and its restore, and decides for each
 * subfolder whether it takes part. SyncMixFolder and RecoverMixFolder follow one path: check the
 * job flag, move BackupStartDate forward by BackupInterval days while keeping its hour and minute,
 * reconnect ServiceAccount1 if needed, probe the mailbox with CountMailboxes, then bind FolderId1
 * and hand it to FolderBackup or FolderRecover. CanSyncSubfolder is static and filters a folder by
 * display name, hidden flag, well-known name and folder class.
 */
using System;
using System.Runtime.CompilerServices;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RecoverMixFolder(string logname) {
            // Recovery runs only when the job is flagged for it; otherwise an error is logged and
            // the schedule, pause state and config stay untouched.
            bool notRecover = !IsRecover;
            if (notRecover) {
                WriteLog((string) Strings.Get(32946), Logger.loglevel.error);
                return;
            }

            WriteLog((string) Strings.Get(32994), Logger.loglevel.info);

            // The next start becomes today plus BackupInterval days at the previous hour and
            // minute, with seconds zeroed; e.g. now 10 March 15:20, interval 7, previous time
            // 02:30 gives 17 March 02:30. This happens before the connection checks, so a failed
            // connection still moves the schedule.
            DateTime ad = DateTime.Now;
            ad = ad.AddDays(BackupInterval);
            BackupStartDate = new DateTime(ad.Year, ad.Month, ad.Day,
                BackupStartDate.Hour, BackupStartDate.Minute, 0);

            // Init is tried only when not connected, and the flag is read again afterwards because
            // Init may leave it false.
            bool dd = !ServiceAccount1.Service_is_connected;
            if (dd)
                ServiceAccount1.Init(null);

            bool df = ServiceAccount1.Service_is_connected;
            if (!df) {
                WriteLog((string) Strings.Get(33090), Logger.loglevel.error);
            } else if (CountMailboxes(ServiceAccount1) < 1) {
                // Reached when CountMailboxes returns 0, meaning the mailbox root could not be
                // bound.
                WriteLog((string) Strings.Get(33030), Logger.loglevel.error);
            } else {
                // Same property set as SyncMixFolder, so the backup and restore paths start from a
                // root folder with the same loaded properties.
                PropertySet hdc = new PropertySet(BasePropertySet.IdOnly,
                    new PropertyDefinitionBase[]
                    {
                        PropertyInformation.KnownExtendedProperties.Instance.PidTagAttributeHidden,
                        FolderSchema.DisplayName,
                        FolderSchema.ChildFolderCount,
                        FolderSchema.ParentFolderId,
                        FolderSchema.TotalCount,
                        FolderSchema.FolderClass
                    });

                Folder mixfolder =
                    ExMixedFoldersService.FolderBind(
                        ServiceAccount1.Service, FolderId1, hdc, "");

                FolderRecover mixfolderRecover =
                    new FolderRecover(mixfolder);

                // The restore is keyed by SMixJobID and Backup_directory, the same two values the
                // backup path passes.
                mixfolderRecover.Recover(SMixJobID, Backup_directory);
            }

            // Logged on all three branches, whether or not a restore actually ran.
            WriteLog((string) Strings.Get(33182), Logger.loglevel.info);

            // After any recovery attempt, successful or not, the job is left paused and its
            // configuration saved.
            Paused = true;
            SaveConfig(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SyncMixFolder(string logname) {
            // Returns silently while the current time is before BackupStartDate, so the method can
            // be called repeatedly and acts only once the scheduled moment is reached.
            bool be = DateTime.Compare(DateTime.Now,
                          BackupStartDate) <
                      0;
            if (be)
                return;

            // Checked after the schedule test; because the date is not advanced on this path,
            // every later call logs this error again.
            bool notBackup = !IsBackup;
            if (notBackup) {
                WriteLog((string) Strings.Get(33214), Logger.loglevel.error);
                return;
            }

            WriteLog((string) Strings.Get(33258), Logger.loglevel.info);

            // The schedule is advanced before the work starts, so a backup that fails or cannot
            // connect is not retried until the next interval.
            DateTime dg = DateTime.Now;
            dg = dg.AddDays(BackupInterval);
            BackupStartDate = new DateTime(dg.Year, dg.Month, dg.Day,
                BackupStartDate.Hour, BackupStartDate.Minute, 0);

            bool dd = !ServiceAccount1.Service_is_connected;
            if (dd)
                ServiceAccount1.Init(null);

            bool df = ServiceAccount1.Service_is_connected;
            if (!df) {
                WriteLog((string) Strings.Get(33292),
                    Logger.loglevel.error);
            } else if (CountMailboxes(ServiceAccount1) < 1) {
                WriteLog((string) Strings.Get(33030), Logger.loglevel.error);
            } else {
                PropertySet hdc = new PropertySet(BasePropertySet.IdOnly,
                    new PropertyDefinitionBase[]
                    {
                        PropertyInformation.KnownExtendedProperties.Instance.PidTagAttributeHidden,
                        FolderSchema.DisplayName,
                        FolderSchema.ChildFolderCount,
                        FolderSchema.ParentFolderId,
                        FolderSchema.TotalCount,
                        FolderSchema.FolderClass
                    });

                Folder mixfolder =
                    ExMixedFoldersService.FolderBind(
                        ServiceAccount1.Service, FolderId1, hdc, "");

                FolderBackup mixfolderBackup =
                    new FolderBackup(mixfolder);

                // The backup also gets the log name, the command and arguments to run afterwards,
                // and whether subfolders are included.
                mixfolderBackup.Backup(logname, SMixJobID,
                    Backup_directory, AfterBackupCMD, AfterBackupArgs, SyncSubfolders);
            }

            WriteLog((string) Strings.Get(33380), Logger.loglevel.info);
        }

        // the job's mailbox of side 1 on that connection: 1 when its folder tree can be bound, else 0
        private int CountMailboxes(ExchangeServiceAcc account)
        {
            // Mailbox1 takes precedence over the account's own address; if both are empty, the
            // root of the account's default mailbox is bound.
            string mailbox = string.IsNullOrEmpty(Mailbox1) ? account.MailAddress : Mailbox1;
            try
            {
                // Only ServiceResponseException counts as a missing mailbox; any other exception
                // from the bind propagates to the caller.
                Folder.Bind(account.Service, string.IsNullOrEmpty(mailbox) ? new FolderId(WellKnownFolderName.MsgFolderRoot)
                    : new FolderId(WellKnownFolderName.MsgFolderRoot, new Mailbox(mailbox)), PropertySet.IdOnly);
                return 1;
            }
            catch (ServiceResponseException)
            {
                return 0;
            }
        }

        /// <summary>
        /// syncThis starts true and every check can only clear it; later checks are guarded by it,
        /// so the first exclusion decides and skips further server calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanSyncSubfolder(ExchangeService service_from, Folder sf1, string logname,
            bool isMirror, WellKnownFolderName? fname)
        {

            bool syncThis = true;
            string sftname = "";
            try
            {
                // DisplayName is compared only when loaded, since reading an unloaded property in
                // the EWS managed API throws, which the catch would turn into an exclusion.
                if (sf1.GetLoadedPropertyDefinitions().Contains(FolderSchema.DisplayName))
                {
                    if (sf1.DisplayName == "NonIPMSubtree")
                    {
                        Logger.Log(logname, "Excluding " + sf1.DisplayName, Logger.loglevel.debug);
                        syncThis = false;
                    }
                    else if (sf1.DisplayName == "Calendar Logging")
                    {
                        Logger.Log(logname, "Excluding " + sf1.DisplayName, Logger.loglevel.debug);
                        syncThis = false;
                    }
                    else if (sf1.DisplayName == "Sync Issues")
                    {
                        Logger.Log(logname, "Excluding " + sf1.DisplayName, Logger.loglevel.debug);
                        syncThis = false;
                    }
                    // Kept for the read-error message below; it stays empty when the name was not
                    // loaded.
                    sftname = sf1.DisplayName;
                }




                // For mirror jobs on servers above 2010 SP2 the folder is bound again; if that
                // bind throws, the catch excludes the folder.
                if (isMirror)
                {
                    Folder mixsubsubfolder;

                    if (service_from.RequestedServerVersion > ExchangeVersion.Exchange2010_SP2)
                    {
                        mixsubsubfolder = ExMixedFoldersService.FolderBind(
                           service_from, sf1.Id, new PropertySet(BasePropertySet.IdOnly,
                               FolderSchema.WellKnownFolderName), "");
                    }
                    else
                        mixsubsubfolder = sf1;
                }

                if (syncThis)
                {
                    // Property set for a possible rebind; it always asks for the hidden attribute.
                    PropertySet ps = new PropertySet(BasePropertySet.IdOnly,
                                        PropertyInformation.KnownExtendedProperties.Instance.PidTagAttributeHidden);


                    // The well-known name is requested only from Exchange 2013 onward.
                    if (service_from.RequestedServerVersion >= ExchangeVersion.Exchange2013)
                    {
                        // Set identifier of the well-known folder to retrieve.
                        ps.Add(FolderSchema.WellKnownFolderName);
                    }

                    bool isHidden = false;
                    // If the class is already loaded it is checked now; otherwise FolderClass is
                    // added to ps so a later bind fetches it.
                    if (sf1.GetLoadedPropertyDefinitions().Contains(FolderSchema.FolderClass))
                    {

                        if (excludedFolderTypes.Contains(sf1.FolderClass))
                        {
                            Logger.Log(logname, "Excluding " + sf1.FolderClass.ToString() + " Folder Type", Logger.loglevel.debug3);
                            syncThis = false;

                        }
                    }
                    else
                    {
                        ps.Add(FolderSchema.FolderClass);
                    }

                    if (syncThis)
                    {
                        Folder mixsubsubfolder_details = null;
                        // sf1 is reused when its hidden attribute is already loaded, saving a
                        // server round trip; otherwise the folder is bound by its unique id with
                        // ps.
                        if (sf1.GetLoadedPropertyDefinitions().Contains(PropertyInformation.KnownExtendedProperties.Instance.PidTagAttributeHidden))
                        {
                            mixsubsubfolder_details = sf1;
                        }
                        else
                        {
                            mixsubsubfolder_details = ExMixedFoldersService.FolderBind(
                          service_from, sf1.Id.UniqueId, ps, "");
                        }

                        // A folder without the hidden property counts as not hidden.
                        if (mixsubsubfolder_details.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagAttributeHidden, out isHidden))
                            if (isHidden)
                                syncThis = false;

                        if (syncThis)
                        {
                            // fname comes from the caller; when it is null, the well-known-folder
                            // check is skipped.
                            if (fname != null && excludedWellKnownFolders.Contains(fname.Value))
                            {
                                Logger.Log(logname, "Excluding " + fname.ToString() + " MAPI Folder", Logger.loglevel.debug3);
                                syncThis = false;
                            }
                            else
                            {
                                // If the bound details lack FolderClass, the folder is bound once
                                // more with FolderClass forced into ps before the class test.
                                if (mixsubsubfolder_details.GetLoadedPropertyDefinitions().Contains(FolderSchema.FolderClass))
                                {

                                    if (excludedFolderTypes.Contains(mixsubsubfolder_details.FolderClass))
                                    {
                                        Logger.Log(logname, "Excluding " + mixsubsubfolder_details.FolderClass.ToString() + " Folder Type", Logger.loglevel.debug3);
                                        syncThis = false;

                                    }
                                }
                                else
                                    if (!mixsubsubfolder_details.GetLoadedPropertyDefinitions().Contains(FolderSchema.FolderClass))
                                    {
                                        if (!ps.Contains(FolderSchema.FolderClass))
                                            ps.Add(FolderSchema.FolderClass);

                                        mixsubsubfolder_details = ExMixedFoldersService.FolderBind(
                                    service_from, sf1.Id.UniqueId, ps, "");

                                        if (excludedFolderTypes.Contains(mixsubsubfolder_details.FolderClass))
                                        {
                                            Logger.Log(logname, "Excluding " + mixsubsubfolder_details.FolderClass.ToString() + " Folder Type", Logger.loglevel.debug3);
                                            syncThis = false;
                                        }
                                    }
                            }
                        }
                    }

                }
            }
            catch (Exception e2)
            {
                // Any exception from a bind or property read excludes only this folder instead of
                // breaking the caller's walk, logged at debug3 with the name if known.
                Logger.Log(logname, "Excluding " + sftname + " because of read error, " +
                    e2.Message, Logger.loglevel.debug3);
                syncThis = false;
            }
            // True only when no rule above excluded the folder and no read error occurred.
            return syncThis;
        }
    }
}
