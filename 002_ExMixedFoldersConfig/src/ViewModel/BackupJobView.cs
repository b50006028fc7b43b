/*
 * Presents one backup job for data binding in a WPF window, keeping a MixJob in step with the
 * screen. Nearly every property reads and writes straight through to the wrapped job; most setters
 * also set the main view's IsDirty flag and raise change notifications, including those for
 * derived flags that depend on the changed value. Direction and the folder's item type decide
 * which options are available, and some setters clear or force other options to keep them
 * consistent. Two commands open a mailbox folder browser or a local directory picker on a worker
 * delegate, run the UI parts through DispatcherObject, and always finish in BrowseFolderReady,
 * which restores the cursor, progress and command state.
 */
using ExMixedFoldersConfig.Properties;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.ComponentModel;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using ExMixedFolders;
using System.Windows;
using System.Windows.Forms;
using System.IO;

namespace ExMixedFoldersConfig.ViewModel
{
    public class BackupJobView : ViewModelBase, IMixJobView
    {
        /// <summary>
        /// Base constructor used by the other two constructors. It rejects a null job or main view
        /// and builds both folder commands before any property can be bound.
        /// </summary>
        public BackupJobView(MixJob job,MainViewModel mainview)
        {
            // The job is stored before the main view is checked, so a null main view still throws
            // after the job has been assigned.
            DisplayName = "BackupJobView";
            if (job == null)
                throw new ArgumentNullException("job");

            _job = job;

            if (mainview==null)
                throw new ArgumentNullException("mainview");
            _mainview = mainview;
            // Execute runs BrowseFolder1 through the delegate's BeginInvoke, so the browse runs
            // off the calling thread. BrowseFolderReady is the completion callback, and it
            // re-enables selection even if the browse throws.
            showFolderBrowser1 = new Command
            {
                CanExecuteDelegate = todo => Folderselectallowed,
                ExecuteDelegate = todo => new Action<BackupJobView>((j) => j.BrowseFolder1()).BeginInvoke(this, new AsyncCallback(BrowseFolderReady), null),
            };
            // Uses the same asynchronous pattern and completion callback as showFolderBrowser1,
            // but runs the local backup directory picker.
            selectBackupFolder = new Command
            {
                CanExecuteDelegate = todo => Folderselectallowed,
                ExecuteDelegate = todo => new Action<BackupJobView>((j) => j.SelectBackupFolderDialog()).BeginInvoke(this, new AsyncCallback(BrowseFolderReady), null),
            };

        }
        private ICommand selectBackupFolder;
        public ICommand SelectBackupFolder { get { return selectBackupFolder; } }
        /// <summary>
        /// Requires a non-empty first folder path in addition to the general selection flag.
        /// </summary>
        private bool CanExecuteFolderSelect2()
        {
            return (!string.IsNullOrEmpty(FolderPath1))  && Folderselectallowed;
        }
        /// <summary>
        /// Both service views must be non-null here, because their accounts are read right after
        /// InitView. Each folder is marked valid only if its service reports a connection.
        /// </summary>
        public BackupJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2) : this(job, mainview)
        {
            InitView(serviceview1, serviceview2, true);
            Folder1_valid = serviceview1.GetServiceAcc().Service_is_connected;
            Folder2_valid = serviceview2.GetServiceAcc().Service_is_connected;
        }
        /// <summary>
        /// Unlike the four-argument constructor, this one passes the caller's async flag through
        /// and always marks the second folder as valid, whatever the state of the second service.
        /// </summary>
        public BackupJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool async) : this(job, mainview)
        {
            InitView (serviceview1, serviceview2, async);
            Folder1_valid = serviceview1.GetServiceAcc().Service_is_connected;
            Folder2_valid = true;
        }
        /// <summary>
        /// Prepares the view from the first service account and writes a loaded or failed message
        /// for this job to the main view's status text.
        /// </summary>
        public void InitView(ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool asynchron)
        {
            
            ExchangeServiceAcc s1 = null;
            if (serviceview1 != null)
            {
                s1 = serviceview1.GetServiceAcc();
            }
            else
            {
                Folder1_valid = false;
            }

            if (s1 != null)
            {
                // Autodiscover is stored as a string, so this writes the text form of false
                // ("False") into the account.
                s1.Autodiscover = false.ToString();
                ProgressVisible = "Visible";
                ProgressIsIntermediate = true;
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, and null
                // gives false. Any other text in UseImpersonation throws a FormatException here.
                isImpersonationEnabled1 = Convert.ToBoolean(s1.UseImpersonation);
                // Called directly with a null result, so the progress indicator shown just above
                // is hidden again within the same call.
                JobInitReady(null);
                _mainview.StatusText = "Job " + _job.SMixJobID + " loaded";
            }
            else
            {
                _mainview.StatusText = "Job " + _job.SMixJobID + " failed";
            }

        }
        /// <summary>
        /// Refreshes both folder-validity bindings and hides the progress indicator. The
        /// IAsyncResult argument is not read, which is why InitView can pass null.
        /// </summary>
        private void JobInitReady(IAsyncResult ar)
        {
            OnPropertyChanged("Folder1_valid");
            OnPropertyChanged("Folder2_valid");


            ProgressVisible = "Collapsed";
            ProgressIsIntermediate = false;
        }

        private ICommand showFolderBrowser1;
        public ICommand ShowFolderBrowser1 { get { return showFolderBrowser1; } }

        private string statusText = "waiting..";
        public string StatusText
        {
            get { return statusText; } set
            {
                if (value == statusText)
                    return;
                statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        private bool folderselectallowed = true;
        /// <summary>
        /// Gates both folder commands through their CanExecuteDelegate.
        /// </summary>
        public bool Folderselectallowed
        {
            get { return folderselectallowed; }
            set
            {
                if (value == folderselectallowed)
                    return;
                folderselectallowed = value;
                OnPropertyChanged("Folderselectallowed");
                // WPF does not re-check CanExecute on its own when this field changes. Requesting
                // a requery makes bound buttons enable or disable straight away.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private string elemCounts = "";

        public string ElemCounts
        {
            get { return elemCounts; }
            set
            {
                if (value == elemCounts)
                    return;
                elemCounts = value;
                OnPropertyChanged("ElemCounts");
            }
        }

        private MixJob _job;
        private bool visible = true;
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                OnPropertyChanged("Visible");
            }
        }

        private MainViewModel _mainview;

        private string errorText = "";
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                if (value == errorText)
                    return;
                errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }
        /// <summary>
        /// Changing the first service also recomputes whether impersonation applies, using the
        /// selected account's UseImpersonation text.
        /// </summary>
        public string Servicename1
        {
            get { return _job.Servicename1; }
            set
            {
                if (value == _job.Servicename1)
                    return;
                if(_mainview!=null)
                {
                    ExchangeServiceAccView accview = _mainview.GetServiceFromName(value);
                    // This is an exact string comparison with "True", so a stored value such as
                    // "true" in a different case counts as disabled.
                    IsImpersonationEnabled1 = accview.UseImpersonation == true.ToString();
                }

                _job.Servicename1 = value;
                _mainview.IsDirty = true;

                OnPropertyChanged("Servicename1");
            }
        }
        public string Backup_directory
        {
            get { return _job.Backup_directory; }
            set
            {
                if (value == _job.Backup_directory)
                    return;
                _job.Backup_directory = value;
                _mainview.IsDirty = true;

                OnPropertyChanged("Backup_directory");
            }
        }

        /// <summary>
        /// Mirrors Servicename1 for the second service and its impersonation flag.
        /// </summary>
        public string Servicename2
        {
            get { return _job.Servicename2; }
            set
            {
                if (value == _job.Servicename2)
                    return;
                if (_mainview != null)
                {
                    ExchangeServiceAccView accview = _mainview.GetServiceFromName(value);
                    IsImpersonationEnabled2 = accview.UseImpersonation == true.ToString();
                }

                _job.Servicename2 = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("Servicename2");
            }
        }

        public string AfterBackupCMD
        {
            get { return _job.AfterBackupCMD; }
            set
            {
                if (_job.AfterBackupCMD == value)
                    return;
                _job.AfterBackupCMD = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("AfterBackupCMD");
            }
        }
        public string AfterBackupArgs
        {
            get { return _job.AfterBackupArgs; }
            set
            {
                if (_job.AfterBackupArgs == value)
                    return;
                _job.AfterBackupArgs = value;
                _mainview.IsDirty = true;

                OnPropertyChanged("AfterBackupArgs");
            }
        }

        public int BackupInterval
        {
            get { return _job.BackupInterval; }
            set
            {
                if (_job.BackupInterval == value)
                    return;
                _job.BackupInterval = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("BackupInterval");
            }
        }
        public DateTime BackupStartDate
        {
            get { return _job.BackupStartDate; }
            set
            {
                if (_job.BackupStartDate == value)
                    return;
                _job.BackupStartDate = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("BackupStartDate");
            }
        }
        public bool Paused
        {
            get { return _job.Paused; }
            set
            {
                if (value == _job.Paused)
                    return;
                _job.Paused = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("Paused");
            }
        }

        public string Category
        {
            get { return _job.Category; }
            set
            {
                if (value == _job.Category)
                    return;
                _job.Category = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("Category");
            }
        }
        public string SubjectFilter
        {
            get { return _job.SubjectFilter; }
            set
            {
                if (value == _job.SubjectFilter)
                    return;
                _job.SubjectFilter = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("SubjectFilter");
            }
        }

        /// <summary>
        /// Validity and location fields such as this one do not set IsDirty. BrowseFolder1 and
        /// SelectBackupFolderDialog mark the job dirty once they finish.
        /// </summary>
        public bool Folder1_valid
        {
            get { return _job.Folder1_valid; }
            set
            {
                if (value == _job.Folder1_valid)
                    return;
                _job.Folder1_valid = value;

                OnPropertyChanged("Folder1_valid");
            }
        }

        public bool Folder2_valid
        {
            get { return _job.Folder2_valid; }
            set
            {
                if (value == _job.Folder2_valid)
                    return;
                _job.Folder2_valid = value;

                OnPropertyChanged("Folder2_valid");
            }
        }

        public bool BackupFolder_valid
        {
            get { return _job.BackupFolder_valid; }
            set
            {
                if (value == _job.BackupFolder_valid)
                    return;
                _job.BackupFolder_valid = value;

                OnPropertyChanged("BackupFolder_valid");
            }
        }

        public bool IsSubfolder
        {
            get { return _job.IsSubfolder; }
            set
            {
                if (value == _job.IsSubfolder)
                    return;
                _job.IsSubfolder = value;

                OnPropertyChanged("IsSubfolder");
            }
        }

        private bool isImpersonationEnabled1 = false;
        public bool IsImpersonationEnabled1
        {
            get { return isImpersonationEnabled1; }
            set
            {
                if (value == isImpersonationEnabled1)
                    return;
                isImpersonationEnabled1 = value;

                OnPropertyChanged("IsImpersonationEnabled1");
            }
        }

        private bool isImpersonationEnabled2 = false;
        public bool IsImpersonationEnabled2
        {
            get { return isImpersonationEnabled2; }
            set
            {
                if (value == isImpersonationEnabled2)
                    return;
                isImpersonationEnabled2 = value;

                OnPropertyChanged("IsImpersonationEnabled2");
            }
        }



        /// <summary>
        /// FolderPathAndMailbox1 is built from this path, so its binding is notified too.
        /// </summary>
        public string FolderPath1
        {
            get { return _job.FolderPath1; }
            set
            {
                if (value == _job.FolderPath1)
                    return;
                _job.FolderPath1 = value;

                OnPropertyChanged("FolderPath1");
                OnPropertyChanged("FolderPathAndMailbox1");
            }
        }

        public string FolderPath2
        {
            get { return _job.FolderPath2; }
            set
            {
                if (value == _job.FolderPath2)
                    return;
                _job.FolderPath2 = value;

                OnPropertyChanged("FolderPath2");
                OnPropertyChanged("FolderPathAndMailbox2");
            }
        }

        /// <summary>
        /// Shows the folder path prefixed by the mailbox in brackets when a mailbox is set. For
        /// example, mailbox "a@b" and path "\Inbox" give "[a@b]\Inbox"; an empty mailbox gives just
        /// "\Inbox".
        /// </summary>
        public string FolderPathAndMailbox1
        {
            get
            {
                if (string.IsNullOrEmpty(_job.Mailbox1))
                    return _job.FolderPath1;
                return "[" + _job.Mailbox1 + "]" + _job.FolderPath1;
            }
        }

        public string FolderPathAndMailbox2
        {
            get
            {
                if (string.IsNullOrEmpty(_job.Mailbox2))
                    return _job.FolderPath2;
                return "[" + _job.Mailbox2 + "]" + _job.FolderPath2;
            }
        }
        public string ImpersonationUser1
        {
            get { return _job.ImpersonationUser1; }
            set
            {
                if (value == _job.ImpersonationUser1)
                    return;
                _job.ImpersonationUser1 = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("ImpersonationUser1");
            }
        }

        public string ImpersonationUser2
        {
            get { return _job.ImpersonationUser2; }
            set
            {
                if (value == _job.ImpersonationUser2)
                    return;
                _job.ImpersonationUser2 = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("ImpersonationUser2");
            }
        }

        /// <summary>
        /// True for task and appointment folders, and also when no item type is set. For example,
        /// "IPF.Task" gives true, "" gives true, and "IPF.Note" gives false.
        /// </summary>
        public bool IsAppointmentOrTask
        {
            get
            {
                // IsTask and IsAppointment run first and call StartsWith on DefaultItemType, so
                // the empty-type branch below is reached only for an empty string, never for null.
                bool isat = IsTask || IsAppointment;
                if(isat==false)
                {
                    if (string.IsNullOrEmpty(DefaultItemType))
                        return true;
                }
                return isat;
            }
        }
        public bool IsTask
        {
            get
            {
                // Uses a prefix match, so derived classes such as "IPF.Task.Something" also count
                // as tasks.
                if (DefaultItemType.StartsWith("IPF.Task"))
                    return true;
                return false;
            }
        }
        public bool IsAppointment
        {
            get
            {
                if (DefaultItemType.StartsWith("IPF.Appointment"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Clearing private items applies only to appointment folders, and only when the job is not
        /// a one-way backup.
        /// </summary>
        public bool IsCleanPrivateEnabled
        {
            get { return (DefaultItemType.StartsWith("IPF.Appointment") && Direction != (int)MixJob.SyncDirection.Backup); }
        }


        public bool IsContact
        {
            get
            {
                if (DefaultItemType.StartsWith("IPF.Contact"))
                    return true;
                return false;
            }
        }


        public bool IsGAL
        {
            get
            {
                return _job.IsGAL;
            }
            set
            {
                if (value == _job.IsGAL)
                    return;
                _job.IsGAL = value;
                OnPropertyChanged("IsGAL");
            }
        }

        public string SelectedGALList  { get; set; }
        public int GalSyncInterval { get; set; }

        /// <summary>
        /// The item type drives several derived flags, so every dependent binding is notified after
        /// the new type is stored.
        /// </summary>
        public string DefaultItemType
        {
            get { return _job.DefaultItemType; }
            set
            {
                if (value == _job.DefaultItemType)
                    return;
                _job.DefaultItemType = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("DefaultItemType");
                OnPropertyChanged("IsContact");
                OnPropertyChanged("IsAppointment");
                OnPropertyChanged("IsTask");
                OnPropertyChanged("IsAppointmentOrTask");
                OnPropertyChanged("InvFilterMeetingRequest");
            }
        }

        /// <summary>
        /// The two birthday options are mutually exclusive: turning this one on turns the other
        /// off. The equality guard at the top of each setter stops the two setters from calling
        /// each other endlessly.
        /// </summary>
        public bool CreateBirthday1
        {
            get { return _job.CreateBirthday1; }
            set
            {
                if (value == _job.CreateBirthday1)
                    return;
                _job.CreateBirthday1 = value;

                _mainview.IsDirty = true;
                if (_job.CreateBirthday1)
                    CreateBirthday2 = !_job.CreateBirthday1;
                
                OnPropertyChanged("CreateBirthday1");
            }
        }
        /// <summary>
        /// Mirror of CreateBirthday1: turning this one on clears CreateBirthday1. Turning it off
        /// leaves the other option unchanged.
        /// </summary>
        public bool CreateBirthday2
        {
            get { return _job.CreateBirthday2; }
            set
            {
                if (value == _job.CreateBirthday2)
                    return;
                _job.CreateBirthday2 = value;

                _mainview.IsDirty = true;
                if (_job.CreateBirthday2)
                    CreateBirthday1 = !_job.CreateBirthday2;
               

                OnPropertyChanged("CreateBirthday2");
            }
        }

        public bool FilterContactLinks
        {
            get { return _job.FilterContactLinks; }
            set
            {
                if (value == _job.FilterContactLinks)
                    return;
                _job.FilterContactLinks = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("FilterContactLinks");
            }
        }
        /// <summary>
        /// Inverse of FilterMeetingRequest, exposed for bindings that need the negated flag.
        /// </summary>
        public bool InvFilterMeetingRequest
        {
            get { return !_job.FilterMeetingRequest; }
        }
        /// <summary>
        /// Changing this flag also notifies the inverse flag and MeetingActionActive, because both
        /// are computed from it.
        /// </summary>
        public bool FilterMeetingRequest
        {
            get { return _job.FilterMeetingRequest; }
            set
            {
                if (value == _job.FilterMeetingRequest)
                    return;
                _job.FilterMeetingRequest = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("FilterMeetingRequest");
                OnPropertyChanged("InvFilterMeetingRequest");
                OnPropertyChanged("MeetingActionActive");
            }
        }
        /// <summary>
        /// Computed: meeting actions apply only when the job is not a backup and meeting requests
        /// are not filtered out. The setter stores nothing; it only sets IsDirty and re-raises the
        /// notification.
        /// </summary>
        public bool MeetingActionActive
        {
            get
            {
                return _job.Direction!=(int)MixJob.SyncDirection.Backup && FilterMeetingRequest==false;
            }
            set
            {
                _mainview.IsDirty = true;
                OnPropertyChanged("MeetingActionActive");
            }
        }

        public bool SyncOnlyRespondedRequests
        {
            get { return _job.SyncOnlyRespondedRequests; }
            set
            {
                if (value == _job.SyncOnlyRespondedRequests)
                    return;
                _job.SyncOnlyRespondedRequests = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("SyncOnlyRespondedRequests");
            }
        }

        public bool SyncOnlyFutureChanges
        {
            get { return _job.SyncOnlyFutureChanges; }
            set
            {
                if (value == _job.SyncOnlyFutureChanges)
                    return;
                _job.SyncOnlyFutureChanges = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("SyncOnlyFutureChanges");
            }
        }
        /// <summary>
        /// In backup direction the stored value is forced to false. Because the equality check runs
        /// before that, asking for true still sets IsDirty and raises a notification while storing
        /// false.
        /// </summary>
        public bool SetMeetingAccepted
        {
            get { return _job.SetMeetingAccepted; }
            set
            {
                if (value == _job.SetMeetingAccepted)
                    return;
                if (_job.Direction == (int)MixJob.SyncDirection.Backup)
                    value = false;


                _job.SetMeetingAccepted = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("SetMeetingAccepted");
            }
        }


        /// <summary>
        /// Same backup rule as SetMeetingAccepted: in backup direction this option can only be
        /// stored as false.
        /// </summary>
        public bool CleanPrivate
        {
            get { return _job.CleanPrivate; }
            set
            {
                if (value == _job.CleanPrivate)
                    return;
                if (_job.Direction == (int)MixJob.SyncDirection.Backup)
                    value = false;
                _job.CleanPrivate = value;
                _mainview.IsDirty = true;

                OnPropertyChanged("CleanPrivate");
            }
        }

        /// <summary>
        /// Filtering private items and cleaning them cannot both be on, so enabling the filter
        /// clears CleanPrivate through its own setter, which also notifies its binding.
        /// </summary>
        public bool FilterPrivate
        {
            get { return _job.FilterPrivate; }
            set
            {
                if (value == _job.FilterPrivate)
                    return;
                _job.FilterPrivate = value;
                _mainview.IsDirty = true;

                if (FilterPrivate)
                    CleanPrivate = false;
                

                OnPropertyChanged("FilterPrivate");
            }
        }

        public bool RemoveReminders
        {
            get { return _job.RemoveReminders; }
            set
            {
                if (value == _job.RemoveReminders)
                    return;
                _job.RemoveReminders = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("RemoveReminders");
            }
        }

        public string LastFolderName1
        {
            get { return _job.LastFolderName1; }
            set
            {
                if (value == _job.LastFolderName1)
                    return;
                _job.LastFolderName1 = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("LastFolderName1");
            }
        }

        public string LastFolderName2
        {
            get { return _job.LastFolderName2; }
            set
            {
                if (value == _job.LastFolderName2)
                    return;
                _job.LastFolderName2 = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("LastFolderName2");
            }
        }

        /// <summary>
        /// Computed from Direction: reminder removal is offered only when the job is not a backup.
        /// The setter stores nothing; it only sets IsDirty and re-notifies.
        /// </summary>
        public bool RemoveRemindersEnabled
        {
            get { return !(_job.Direction == (int)MixJob.SyncDirection.Backup); }
            set
            {
                _mainview.IsDirty = true;
                OnPropertyChanged("RemoveRemindersEnabled");
            }
        }

        private bool syncSubfoldersEnabled = true;

        public bool SyncSubfoldersEnabled
        {
            get { return syncSubfoldersEnabled; }
            set
            {
                if (value == _job.SyncSubfolders)
                    return;
                syncSubfoldersEnabled = value;
                OnPropertyChanged("SyncSubfoldersEnabled");
            }
        }

        public bool SyncSubfolders
        {
            get { return _job.SyncSubfolders; }
            set
            {
                if (value == _job.SyncSubfolders)
                    return;
                _job.SyncSubfolders = value;


                _mainview.IsDirty = true;

                OnPropertyChanged("SyncSubfolders");
            }
        }

        public bool Reset
        {
            get { return _job.Reset; }
            set
            {
                if (value == _job.Reset)
                    return;
                _job.Reset = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("Reset");
            }
        }

        public string FolderUniqueId1
        {
            get { return _job.FolderUniqueId1; }
            set
            {
                if (value == _job.FolderUniqueId1)
                    return;
                _job.FolderUniqueId1 = value;

                OnPropertyChanged("FolderUniqueId1");
            }
        }

        public string FolderUniqueId2
        {
            get { return _job.FolderUniqueId2; }
            set
            {
                if (value == _job.FolderUniqueId2)
                    return;
                _job.FolderUniqueId2 = value;

                OnPropertyChanged("FolderUniqueId2");
            }
        }

        public string Mailbox1
        {
            get { return _job.Mailbox1; }
            set
            {
                if (value == _job.Mailbox1)
                    return;
                _job.Mailbox1 = value;

                OnPropertyChanged("Mailbox1");
            }
        }

        public string Mailbox2
        {
            get { return _job.Mailbox2; }
            set
            {
                if (value == _job.Mailbox2)
                    return;
                _job.Mailbox2 = value;

                OnPropertyChanged("Mailbox2");
            }
        }

        /// <summary>
        /// Whether the progress indicator shows no fixed amount of progress. Each change is
        /// reported to the main view through CheckJobIntermediateState before this view's own
        /// binding is notified.
        /// </summary>
        private bool progressIsIntermediate = false;
        public bool ProgressIsIntermediate
        {
            get { return progressIsIntermediate; }
            set
            {
                if (value == progressIsIntermediate)
                    return;
                progressIsIntermediate = value;
                _mainview.CheckJobIntermediateState();
                OnPropertyChanged("ProgressIsIntermediate");
            }
        }
        private string progressVisible = "Collapsed";
        public string ProgressVisible
        {
            get { return progressVisible; }
            set
            {
                if (value == progressVisible)
                    return;
                progressVisible = value;
                OnPropertyChanged("ProgressVisible");
            }
        }

        private int progress = 0;
        /// <summary>
        /// Visibility is updated before the equality check, so it is applied even when the value
        /// has not changed. For example, 50 shows the bar; 100 or more hides it; 0 or below hides
        /// it and also ends the indeterminate state.
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if(value>=100)
                {
                    ProgressVisible = "Collapsed";
                }
                else if (value <= 0)
                {
                    ProgressVisible = "Collapsed";
                    ProgressIsIntermediate = false;
                }
                else
                {
                    ProgressVisible = "Visible";
                }
                if (value == progress)
                    return;
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Changing direction resets the job and updates every option that depends on whether the
        /// job is a backup.
        /// </summary>
        public int Direction
        {
            get { return _job.Direction; }
            set
            {
                if (value == _job.Direction)
                    return;
                //Changed to a backup, so filtering is no use
                if (value==(int)MixJob.SyncDirection.Backup)
                    CleanPrivate = false;

                // The direction must be stored before RemoveRemindersEnabled is read below, so
                // that the read reflects the new direction.
                _job.Direction = value;
                // Setting Reset to true also sets IsDirty and notifies the Reset binding through
                // that property's setter.
                Reset = true;

                _mainview.IsDirty = true;
                OnPropertyChanged("RemoveRemindersEnabled");
                OnPropertyChanged("IsCleanPrivateEnabled");
                OnPropertyChanged("MeetingActionActive");

                // After switching to backup, reminder removal no longer applies, so it is turned
                // off.
                if (!RemoveRemindersEnabled)
                    RemoveReminders = false;

                OnPropertyChanged("Direction");
            }
        }

        public string SMixJobID
        {
            get { return _job.SMixJobID; }
            set
            {
                if (value == _job.SMixJobID)
                    return;
                _job.SMixJobID = value;

                _mainview.IsDirty = true;

                OnPropertyChanged("SMixJobID");
            }
        }

        /// <summary>
        /// Hands both service accounts to the job and returns the job's own result unchanged.
        /// </summary>
        public bool Init(ExchangeServiceAcc s1, ExchangeServiceAcc s2)
        {
            return _job.Init(s1,s2);
        }


        /// <summary>
        /// Runs on the worker started by ShowFolderBrowser1. It invalidates the first folder and
        /// blocks further selection until BrowseFolderReady turns it back on.
        /// </summary>
        private void BrowseFolder1()
        {
            Folder1_valid = false;
            Folderselectallowed = false;

            ExchangeServiceAccView accview1 = _mainview.GetServiceFromName(Servicename1);
            string smtpEmail1 = accview1.MailAddress;
            // Any impersonation left on the shared service object from an earlier browse is
            // cleared before a new one may be set.
            accview1.Service.ImpersonatedUserId = null;
            if (IsImpersonationEnabled1 && !string.IsNullOrEmpty(ImpersonationUser1))
            {
                // The impersonation id type comes from the account view as an integer and is cast
                // to the EWS ConnectingIdType. The browser is given an SMTP address only when that
                // id type is SmtpAddress; for any other id type it gets null.
                accview1.Service.ImpersonatedUserId = new ImpersonatedUserId((ConnectingIdType)accview1.ImpersonationIdType, ImpersonationUser1 );
                if (accview1.ImpersonationIdType==(int)ConnectingIdType.SmtpAddress)
                    smtpEmail1 = ImpersonationUser1;
                else
                    smtpEmail1 = null;
            }
                
            // Cursor changes and the dialog go through DispatcherObject, so they run on the
            // dispatcher's thread instead of this worker.
            DispatcherObject.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate { Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait; return null; }, new object[] { "" });
            // Re-runs account setup for the first service only, which also refreshes the
            // impersonation flag and the main status text.
            InitView(accview1, null, false);

            ProgressIsIntermediate = true;
            // Shows the folder browser as a modal dialog on the dispatcher and waits for it. The
            // worker receives the dialog's selectedFolder, which is null or has no id when nothing
            // was chosen.
            FolderBrowserReturn FolderBrowserReturn1 =(FolderBrowserReturn)DispatcherObject.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate { FolderBrowser fb=new FolderBrowser(accview1.Service,"", FolderUniqueId1, accview1.Username, smtpEmail1); fb.ShowDialog(); return fb.selectedFolder; }, new object[] { "" });
           
            if (FolderBrowserReturn1 != null && FolderBrowserReturn1.SelectedFolderId != null)
            {
                FolderPath1 = FolderBrowserReturn1.FolderPath;


                // Well-known root folders have no unique id to store, so their enum value written
                // as a decimal string is saved as the id instead. Every other folder stores its
                // EWS UniqueId.
                if (FolderBrowserReturn1.SelectedFolderId.FolderName == WellKnownFolderName.MsgFolderRoot)
                {
                    FolderUniqueId1 = ((int)WellKnownFolderName.MsgFolderRoot).ToString();
                    Folder1_valid = true;
                }
                else if (FolderBrowserReturn1.SelectedFolderId.FolderName == (WellKnownFolderName)23)
                {
                    FolderUniqueId1 = 23.ToString();
                    Folder1_valid = true;
                }
                else if (FolderBrowserReturn1.SelectedFolderId.FolderName == WellKnownFolderName.PublicFoldersRoot)
                {
                    FolderUniqueId1 = ((int)WellKnownFolderName.PublicFoldersRoot).ToString();
                    Folder1_valid = true;
                }
                else
                {
                    FolderUniqueId1 = FolderBrowserReturn1.SelectedFolderId.UniqueId;
                    Folder1_valid = true;
                }
                // A new selection clears the remembered folder name and takes its item type and
                // mailbox from the chosen folder. Changing the item type re-evaluates the contact,
                // task and appointment flags.
                LastFolderName1 = "";
                DefaultItemType = FolderBrowserReturn1.FolderClass;
                Mailbox1 = FolderBrowserReturn1.Mailbox;
               

            }
            else
            {
                Folder1_valid = false;
            }
            // The cursor is restored here and again in BrowseFolderReady. That second restore
            // covers the case where an exception stops this method earlier.
            DispatcherObject.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate { Mouse.OverrideCursor = null; return null; }, new object[] { "" });
            ProgressIsIntermediate = false;

            _mainview.IsDirty = true;
        }

        /// <summary>
        /// Remembers the last chosen backup directory for this view only, so the picker reopens
        /// there as long as the directory still exists.
        /// </summary>
        private string lastselectedExportfolder = "";

        /// <summary>
        /// The whole picker runs inside DispatcherObject.Invoke, because the Windows Forms dialog
        /// and the bound setters are used from the dispatcher's thread. Selection is turned back on
        /// by BrowseFolderReady, not here.
        /// </summary>
        private void SelectBackupFolderDialog()
        {


            DispatcherObject.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate
            {
                Folderselectallowed = false;
                System.Windows.Forms.FolderBrowserDialog folderBrowseDialog = new FolderBrowserDialog();
                folderBrowseDialog.Description = "Backup";
                if (!string.IsNullOrEmpty(lastselectedExportfolder) && Directory.Exists(lastselectedExportfolder))
                    folderBrowseDialog.SelectedPath = lastselectedExportfolder;

                if (folderBrowseDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    lastselectedExportfolder = folderBrowseDialog.SelectedPath;

                    // The chosen path is used only if it exists on disk. Otherwise the earlier
                    // Backup_directory stays in place.
                    if(Directory.Exists(folderBrowseDialog.SelectedPath))
                    {
                        Backup_directory = folderBrowseDialog.SelectedPath;
                        BackupFolder_valid = true;
                    }

                }
                // Runs even after Cancel, so an existing directory already set on the job is
                // marked valid. This method never sets the flag back to false.
                if (Directory.Exists(Backup_directory))
                {
                    BackupFolder_valid = true;
                }

                return null;
            }, new object[] { "" });



            // The job is marked dirty even when the picker was cancelled.
            _mainview.IsDirty = true;
        }
        /// <summary>
        /// Completion callback for both folder commands, running after the worker delegate ends.
        /// </summary>
        private void BrowseFolderReady(IAsyncResult ar)
        {
            // EndInvoke rethrows any exception raised by the worker delegate. Its message goes to
            // both the status and error texts instead of being lost on the worker thread.
            try
            {
                ((Action<BackupJobView>)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
            }
            catch (Exception ex)
            {
                StatusText = ErrorText = ex.Message;
            }
            // Notifies both validity bindings again, because the worker may have changed the flags
            // while the browse was running.
            OnPropertyChanged("Folder1_valid");
            OnPropertyChanged("Folder2_valid");

            ProgressVisible = "Collapsed";
            // Restores the cursor, ends the indeterminate state and re-enables folder selection on
            // the dispatcher. Re-enabling selection there also triggers the command requery on
            // that same thread.
            DispatcherObject.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate { Mouse.OverrideCursor = null; ProgressIsIntermediate = false; Folderselectallowed = true; return null; }, new object[] { "" });
        }

        /// <summary>
        /// Returns the wrapped job that every setter in this view writes to.
        /// </summary>
        public MixJob GetMixJob()
        {
            return _job;
        }
    }
}
