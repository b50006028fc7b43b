/*
 * Holds this part's shared editing state: the lists of mix jobs and service accounts being edited,
 * a file name, and a semicolon-separated column header.
 */
using System;
using System.Collections.Generic;



namespace ExMixedFoldersConfig.Excel
{
    partial class EditinExcel
    {
        /// <summary>
        /// These lists start empty rather than null, so items can be added without a null check.
        /// </summary>
        public List<ExMixedFolders.MixJob> edited_mixjobs = new List<ExMixedFolders.MixJob>();
        public List<ExMixedFolders.ExchangeServiceAcc> edited_services = new List<ExMixedFolders.ExchangeServiceAcc>();
        public string filename = "";

        /// <summary>
        /// Column names are split by semicolons, and only some semicolons are followed by a space,
        /// so split names may keep a leading space.
        /// </summary>
        string header = "Type; Name; ServiceUrl; Domain; Email; User; Password; ServerVersion; AutoDiscover; Trust; Impersonation; ImpersonationType; ProxyUrl; ProxyPort; ProxyUser; ProxyPassword; Connection1; Folder1;Mailbox1; UserId1; Direction; Connection2; Folder2; Mailbox2;UserId2; SyncSubfolders; Reset; FolderClass;GalSyncInterval;GalFilter;FilterMeetingRequest;RemoveReminders;SetMeetingAsAppointment;SetMeetingAccepted;SyncOnlyRespondedRequests;CategorySyncInterval;Migrationflags;Disabled;BackupInterval;Backuppath;AfterBackupCMD;AfterBackupARGS;SyncOnlyFutureChanges;LastModificationDaysBack;ImportFile;ErrorRetry";

     
    }
}
