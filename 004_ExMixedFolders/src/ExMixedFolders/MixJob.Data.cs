using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    // The data of a job. The public read/write members are the job file format: the configuration
    // window (002) writes them with XmlSerializer into <job>.job.settings.conf and the service reads
    // them back the same way. The runtime state is internal, so the serializer leaves it out.
    public partial class MixJob
    {
        /// <summary>
        /// Backup has the same value as LeftToRight (0), so a stored 0 cannot tell the two apart,
        /// and a switch cannot list both as cases.
        /// </summary>
        public enum SyncDirection
        {
            LeftToRight = 0,
            RightToLeft = 1,
            TwoWays = 2,
            Settings2Folders = 3,
            Backup = 0
        }

        // ---- job file: identity, kind and the two sides ----
        public string SMixJobID { get; set; }
        public SyncType JobType { get; set; }
        public bool IsGAL { get; set; }
        public bool IsCategorySync { get; set; }
        public bool IsBackup { get; set; }
        public bool IsRecover { get; set; }
        public bool IsSubfolder { get; set; }
        public string MainJobID { get; set; }
        public string SVererbtMixJobID { get; set; }
        public string UniquemixID { get; set; }
        public int Direction { get; set; }
        public string Servicename1 { get; set; }
        public string Servicename2 { get; set; }
        public string Mailbox1 { get; set; }
        public string Mailbox2 { get; set; }
        public string ImpersonationUser1 { get; set; }
        public string ImpersonationUser2 { get; set; }
        public string FolderPath1 { get; set; }
        public string FolderPath2 { get; set; }
        public string FolderUniqueId1 { get; set; }
        public string FolderUniqueId2 { get; set; }
        public string LastFolderName1 { get; set; }
        public string LastFolderName2 { get; set; }
        public bool Folder1_valid { get; set; }
        public bool Folder2_valid { get; set; }
        public bool Is1PublicFolder { get; set; }
        public bool Is2PublicFolder { get; set; }
        /// <summary>
        /// XmlSerializer leaves these initial values when the element is missing, so older job
        /// files get "IPF.Note", empty filters and similar defaults.
        /// </summary>
        public string DefaultItemType { get; set; } = "IPF.Note";

        // ---- job file: options ----
        public bool Paused { get; set; }
        public bool Reset { get; set; }
        public bool SyncSubfolders { get; set; }
        public string Category { get; set; } = "";
        public string SubjectFilter { get; set; } = "";
        public bool CreateBirthday1 { get; set; }
        public bool CreateBirthday2 { get; set; }
        public bool FilterContactLinks { get; set; }
        public bool FilterMeetingRequest { get; set; }
        public bool FilterPrivate { get; set; }
        public bool CleanPrivate { get; set; }
        public bool RemoveReminders { get; set; }
        public bool SetMeetingAsAppointment { get; set; }
        public bool SetMeetingAccepted { get; set; }
        public bool SyncOnlyRespondedRequests { get; set; }
        public bool SyncOnlyFutureChanges { get; set; }
        public int? LastModificationLimit { get; set; }
        public int Migrationflags { get; set; }
        public int ErrorRetry { get; set; }
        public int RemoveDuplicates { get; set; }
        public string AddCategory1 { get; set; }
        public string AddCategory2 { get; set; }
        public string Add2Subject1 { get; set; }
        public string Add2Subject2 { get; set; }
        public bool AddOrganizer2Appointments { get; set; }
        public bool AddOrganizer2CleanedPrivate { get; set; }
        public bool CategorizeByOrganisator { get; set; }
        public bool AllowFTS { get; set; }
        public bool Forwarding { get; set; }
        public bool Incremental { get; set; }
        public bool MixAllAsReceived { get; set; }
        public bool SkipMeetingItems { get; set; }
        public bool SkipOwnMeetingItems { get; set; }
        public bool DontAllowDelete1 { get; set; }
        public bool DontAllowDelete2 { get; set; }
        public bool ProcessContactsForward { get; set; }
        public bool ProcessContactsBackward { get; set; }
        public bool CopyEmailAddress { get; set; }
        public bool BlockCopyHomeAddress { get; set; }
        public bool BlockCopyBusinessAddress { get; set; }
        public bool BlockCopyOtherAddress { get; set; }
        public bool GroupMixCompatible { get; set; }

        // ---- job file: backup / recover ----
        public string Backup_directory { get; set; }
        public bool BackupFolder_valid { get; set; }
        public int BackupInterval { get; set; } = 1;
        /// <summary>
        /// This is evaluated when the object is built, so a job file without it gets the day it was
        /// loaded.
        /// </summary>
        public DateTime BackupStartDate { get; set; } = DateTime.Today;
        public string AfterBackupCMD { get; set; }
        public string AfterBackupArgs { get; set; } = "";

        // ---- job file: GAL, category and CSV ----
        public int GalSyncInterval { get; set; }
        public string SelectedGALList { get; set; }
        public int CategorySyncInterval { get; set; }
        public string ImportFile { get; set; }
        public bool CSVDeleteItems { get; set; }

        // ---- job file: sync state, written back by the service ----
        public string Syncdata1 { get { return syncState1; } set { syncState1 = value; } }
        public string Syncdata2 { get { return syncState2; } set { syncState2 = value; } }
        public string Subfoldersyncdata1 { get; set; }
        public string Subfoldersyncdata2 { get; set; }
        /// <summary>
        /// The setter also rebuilds ownChangeKeys1 from the text. Assigning ownChangeKeysText1
        /// directly leaves the table as it was.
        /// </summary>
        public string S_myOwnChangeKey1 { get { return ownChangeKeysText1; } set { ownChangeKeysText1 = value; ownChangeKeys1 = ChangeKeyTable.Read(value); } }
        public string S_myOwnChangeKey2 { get { return ownChangeKeysText2; } set { ownChangeKeysText2 = value; ownChangeKeys2 = ChangeKeyTable.Read(value); } }
        public DateTime LastSyncTime { get; set; }

        // ---- runtime: accounts and connections ----
        internal ExchangeServiceAcc ServiceAccount1 { get; set; }
        internal ExchangeServiceAcc ServiceAccount2 { get; set; }
        internal FolderId FolderId1;      // folder 1
        internal FolderId FolderId2;      // folder 2
        internal string syncState1;        // sync state of folder 1
        internal string syncState2;        // sync state of folder 2
        internal Hashtable ownChangeKeys1 = new Hashtable();   // change keys written into folder 1
        internal Hashtable ownChangeKeys2 = new Hashtable();   // change keys written into folder 2
        internal bool moreChanges1;          // more changes pending in folder 1
        internal bool moreChanges2;          // more changes pending in folder 2
        internal string ownChangeKeysText1;        // own change keys written into folder 1
        internal string ownChangeKeysText2;        // own change keys written into folder 2
        internal string impersonatedAnchorMailbox;
        internal string anchorMailbox;
        internal string impersonatedRoutingMailbox;
        internal string routingMailbox;

        // ---- runtime: state and counters ----
        internal bool InErrorState;
        internal bool IsErrordisabled;
        internal bool InSync;
        internal bool IsDirty;
        internal bool IsReverseProcessing;
        internal string State = "";
        internal int ItemCount1;
        internal int ItemCount2;
        internal int ItemCountIncludingSubfolders1;
        internal int ItemCountIncludingSubfolders2;
        internal int Changes1;
        internal int Changes2;
        internal int Serverchanges1;
        internal int Serverchanges2;
        internal double ChangesPerHour;
        internal double SentMbytes;
        internal double ExportedMegabytes;
        internal int ForwardItemsCount;
        internal int BackwardItemsCount;
        internal readonly object forwardCountLock = new object();
        internal readonly object backwardCountLock = new object();
        internal readonly object exportedSizeLock = new object();
        /// <summary>
        /// This is static, so one lock is shared by every job in the process.
        /// </summary>
        internal static readonly object SourceLinkLock = new object();   // the jobs link a source to its copy one at a time (n_IItemChange)
        internal int syncedChanges1;
        internal int syncedChanges2;
        internal int pollTicks;
        internal bool subjobsLoaded1;
        internal bool subjobsLoaded2;
        internal bool waitForSubjobs;
        internal bool fkXSacwBmu;
        internal bool disableOnSyncFolderNotFound;
        internal bool NeedMoveFoldersToOffline;
        internal string FolderInfoId;
        internal string filename;          // the job file it was loaded from
        internal DateTime filetime;        // that file's write time when the service last read or wrote it
        internal Dictionary<string, WellKnownFolderName> wellKnownFolderMap = new Dictionary<string, WellKnownFolderName>();

        /// <summary>
        /// Joins the job to its two connections: connects them if needed, sets the impersonation of each side and
        /// the ids of the two folders. A connection that is not connected (or all with testserver) is tried first.
        /// </summary>
        public bool Init(ExchangeServiceAcc service1, ExchangeServiceAcc service2, bool testserver = false)
        {
            // The accounts are stored before the null check, so a failed Init still leaves them
            // assigned.
            ServiceAccount1 = service1;
            ServiceAccount2 = service2;
            if (service1 == null || service2 == null)
                return false;
            // Init on the account runs only when it is not connected, or always with testserver.
            // The && short-circuits it otherwise.
            if ((!service1.Service_is_connected || testserver) && !service1.Init(null, true))
                return false;
            if ((!service2.Service_is_connected || testserver) && !service2.Init(null, true))
                return false;
            // This runs on every Init, so each job puts its own impersonation on the connection.
            SetImpersonation(service1, ImpersonationUser1);
            SetImpersonation(service2, ImpersonationUser2);
            FolderId1 = ToFolderId(FolderUniqueId1, Mailbox1);
            FolderId2 = ToFolderId(FolderUniqueId2, Mailbox2);
            // The flag is combined with |=, so a true value from the job file is never cleared by
            // the path test.
            Is1PublicFolder |= IsPublicFolderPath(FolderPath1, FolderUniqueId1);
            Is2PublicFolder |= IsPublicFolderPath(FolderPath2, FolderUniqueId2);
            return true;
        }

        // a public folder: the window's folder browser writes its path under "Public" (IPM_SUBTREE), the root as its number
        private static bool IsPublicFolderPath(string path, string id)
        {
            // The id is compared with the decimal form of PublicFoldersRoot, the same form
            // ToFolderId parses. "Public/Sales" counts as public; "PublicX" does not.
            return id == ((int)WellKnownFolderName.PublicFoldersRoot).ToString() || path == "Public" || (path != null && path.StartsWith("Public/"));
        }

        private static void SetImpersonation(ExchangeServiceAcc account, string user)
        {
            if (account.Service == null)
                return;
            // "true" is matched without regard to case. In every other case the impersonation is
            // cleared, so no user set earlier stays on the connection.
            if (string.Equals(account.UseImpersonation, "true", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(user))
                account.Service.ImpersonatedUserId = new ImpersonatedUserId((ConnectingIdType)account.ImpersonationIdType, user);
            else
                account.Service.ImpersonatedUserId = null;
        }

        // a folder id of the job file: the number of a well known folder (see 002 BackupJobView) or a unique id
        private static FolderId ToFolderId(string id, string mailbox)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            int wellKnown;
            // Any integer is taken as a well-known folder number without a range check. With a
            // mailbox, the folder lies in that mailbox.
            if (int.TryParse(id, out wellKnown))
                return string.IsNullOrEmpty(mailbox) ? new FolderId((WellKnownFolderName)wellKnown) : new FolderId((WellKnownFolderName)wellKnown, new Mailbox(mailbox));
            return new FolderId(id);
        }

        // the folder paths of side 1 (2) of the two jobs lie one in the other
        public bool PathsContainEachOther(MixJob other)
        {
            return PathsContain(FolderPath1, other.FolderPath1);
        }

        public bool PathsContainEachOther2(MixJob other)
        {
            return PathsContain(FolderPath2, other.FolderPath2);
        }

        private static bool PathsContain(string a, string b)
        {
            if (a == null || b == null)
                return false;
            // "/" is appended so that "Inbox" and "Inbox2" do not count as nested, while equal
            // paths do. A null path never matches.
            return a == b || a.StartsWith(b + "/") || b.StartsWith(a + "/");
        }

        /// <summary>Forgets the sync states, so the job starts from the beginning (an imported job).</summary>
        public void ClearSyncData()
        {
            Syncdata1 = Syncdata2 = null;
            Subfoldersyncdata1 = Subfoldersyncdata2 = null;
            S_myOwnChangeKey1 = S_myOwnChangeKey2 = null;   // their setters empty the change key tables
        }

        // ---- events raised to the service ----
        internal SubFolderEventHandler syncSubfolderHandlers;
        internal SubFolderDeletedEventHandler deleteSubfolderHandlers;
        internal MeetingRequestHandlingHandler MeetingRequestHandling;
        public event SubFolderEventHandler OnSyncSubfolder { add { syncSubfolderHandlers += value; } remove { syncSubfolderHandlers -= value; } }
        public event SubFolderDeletedEventHandler OnDeleteSubfolder { add { deleteSubfolderHandlers += value; } remove { deleteSubfolderHandlers -= value; } }
        public event MeetingRequestHandlingHandler OnMeetingRequestHandling { add { MeetingRequestHandling += value; } remove { MeetingRequestHandling -= value; } }
        public event BeforeSubfolderCreate OnBeforeSubfolderCreate;
        public event FolderUpdateEventHandler OnFolderUpdate;
    }
}
