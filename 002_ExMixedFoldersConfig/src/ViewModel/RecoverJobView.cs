/*
 * Presents one restore job to a WPF view by wrapping a MixJob: almost every property reads and
 * writes a field of the job, raises a change notice, and, for settings, marks the main view model
 * dirty. The two commands run folder browsing or backup-file selection through an asynchronous
 * delegate call, and both finish in BrowseFolderReady, which reports errors and re-enables
 * selection. Folderselectallowed gates both commands: it is cleared when a run starts and set
 * again only in that callback. Derived flags such as IsTask, MeetingActionActive and
 * RemoveRemindersEnabled are computed from DefaultItemType and Direction, and the setters of those
 * two raise notices for the derived names and clear options that the new direction rules out.
 */
using System;
using System.Windows.Input;
using ExMixedFolders;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using Microsoft.Exchange.WebServices.Data;
using System.Windows.Threading;
using System.ServiceProcess;

namespace ExMixedFoldersConfig.ViewModel
{
    public class RecoverJobView : ViewModelBase,IMixJobView
	{
        /// <summary>
        /// The job record that backs most bound properties; assigned once in the base constructor
        /// after a null check.
        /// </summary>
        private MixJob _job;
        /// <summary>
        /// Receives IsDirty flags, status text and intermediate-state checks, and resolves service
        /// views by name; non-null after construction.
        /// </summary>
        private MainViewModel _mainview;
        private String statusText = "waiting..";
        private ICommand selectBackupFile;
        private ICommand showFolderBrowser1;
        private bool isImpersonationEnabled1;
        private bool isImpersonationEnabled2;
        /// <summary>
        /// Starts true so both commands can execute before any selection has run.
        /// </summary>
        private bool folderselectallowed = true;
        private bool progressIsIntermediate;
        private string elemCounts = "";
        private int progress;
        private bool visible = true;
        private string errorText = "";
        private bool syncSubfoldersEnabled = true;
        /// <summary>
        /// Holds visibility as text, "Visible" or "Collapsed", for binding.
        /// </summary>
        private string progressVisible = "Collapsed";
        /// <summary>
        /// When non-empty and the directory exists, the backup file dialog opens there.
        /// </summary>
        String lastselectedExportfolder = "";


        /// <summary>
        /// Every other constructor chains here. It sets DisplayName first, then throws
        /// ArgumentNullException for a null job or mainview, then builds both commands.
        /// </summary>
        public RecoverJobView(MixJob job, MainViewModel mainview) 
        {
            this.DisplayName = "RecoverJobView";
            if (job == null)
            {
                throw new ArgumentNullException("job");
            }
            _job = job;
            if (mainview == null)
            {
                throw new ArgumentNullException("mainview");
            }
            _mainview = mainview;
            // CanExecute reads Folderselectallowed. Execute runs BrowseFolder1 through the
            // delegate's BeginInvoke, so it runs on a thread-pool thread, and BrowseFolderReady
            // runs when it completes.
            this.showFolderBrowser1 = new Command()
            {
            CanExecuteDelegate = x => {
            return this.Folderselectallowed;
            },
            ExecuteDelegate = x => { Action<RecoverJobView> brwsFolderDelegate = (j) => { j.BrowseFolder1(); }; brwsFolderDelegate.BeginInvoke(this, BrowseFolderReady, null); }
            };
            // Built the same way as the folder command, but it runs SelectBackupFileDialog and
            // uses the same completion callback.
            this.selectBackupFile = new Command()
            {
                CanExecuteDelegate = x =>
                {
                    return this.Folderselectallowed;
                },
                ExecuteDelegate = x => { Action<RecoverJobView> brwsFolderDelegate = (j) => { j.SelectBackupFileDialog(); }; brwsFolderDelegate.BeginInvoke(this, BrowseFolderReady, null); }
            };

		}

        public ICommand SelectBackupFile
        {
            get { return selectBackupFile; }
        }

        /// <summary>
        /// True only when FolderPath1 has text and selection is currently allowed.
        /// </summary>
        private bool CanExecuteFolderSelect2()
        {
            return !string.IsNullOrEmpty(this.FolderPath1) && this.Folderselectallowed;
        }

        /// <summary>
        /// serviceview1 and serviceview2 must both be non-null here, because GetServiceAcc is
        /// called on each to copy its connection state into the two validity flags after InitView.
        /// </summary>
        public RecoverJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2)
            : this(job, mainview)
        {
            InitView(serviceview1, serviceview2, true);
            this.Folder1_valid = serviceview1.GetServiceAcc().Service_is_connected;
            this.Folder2_valid = serviceview2.GetServiceAcc().Service_is_connected;
        }
        /// <summary>
        /// Here serviceview2 is never dereferenced, either in this body or in InitView. So it may
        /// be null, and Folder2_valid is forced true whatever the second service's state.
        /// </summary>
        public RecoverJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool async)
            : this(job, mainview)
        {
            InitView(serviceview1, serviceview2,async);
            this.Folder1_valid = serviceview1.GetServiceAcc().Service_is_connected;
            this.Folder2_valid = true;
        }

        /// <summary>
        /// Only serviceview1 is used. A null view marks folder 1 invalid, leaves service null and
        /// reports failure. Otherwise autodiscover is stored as the text "False", progress is shown
        /// as indeterminate, the impersonation flag is parsed, and JobInitReady runs at once, which
        /// hides the progress again.
        /// </summary>
        public void InitView(ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool asynchron)
        {

            ExchangeServiceAcc service = null;

            if (serviceview1 != null)
                service = serviceview1.GetServiceAcc();
            else
                Folder1_valid = false;
            if (service != null)
            {
                service.Autodiscover = false.ToString();
                this.ProgressVisible = "Visible";
                this.ProgressIsIntermediate = true;
                // Convert.ToBoolean on a string accepts only "True" or "False" (case-insensitive)
                // and throws FormatException for other text. The field is written directly, so no
                // notice for IsImpersonationEnabled1 is raised.
                isImpersonationEnabled1 = Convert.ToBoolean(service.UseImpersonation);
                JobInitReady(null);
                _mainview.StatusText = "Job " + _job.SMixJobID + " loaded";
            }
            else
            {
                _mainview.StatusText = "Job " + _job.SMixJobID + " failed";
            }
        }

        /// <summary>
        /// Called directly with a null argument, not as an async callback. Re-announcing both
        /// validity flags makes bindings re-read them from the job before the progress display is
        /// reset.
        /// </summary>
        void JobInitReady(IAsyncResult ar)
        {
            OnPropertyChanged("Folder1_valid");
            OnPropertyChanged("Folder2_valid");
            this.ProgressVisible = "Collapsed";
            this.ProgressIsIntermediate = false;
        }

        public ICommand ShowFolderBrowser1
        {
            get { return showFolderBrowser1; }
        }

        public String StatusText
        {
            get { return statusText; }
            set
            {
                // As in the other setters, returning on an equal value avoids a change notice when
                // nothing changed.
                if (value == statusText)
                    return;
                statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public bool Folderselectallowed
        {
            get { return folderselectallowed; }
            set 
            {
                if (value == folderselectallowed)
                    return;
                folderselectallowed = value;
                OnPropertyChanged("Folderselectallowed");
                // Makes WPF re-query CanExecute, so both command buttons enable or disable as soon
                // as selection is blocked or allowed.
                CommandManager.InvalidateRequerySuggested();
            }
        }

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
        /// Before the name is stored, the named service view is looked up and its UseImpersonation
        /// text is compared with "True" (true.ToString()). The comparison is an exact string
        /// comparison, so "true" gives false.
        /// </summary>
        public String Servicename1
        {
            get { return _job.Servicename1; }
            set
            {
                if (value == _job.Servicename1)
                    return;
                if(_mainview != null)
                {
                    ExchangeServiceAccView serviceview = _mainview.GetServiceFromName(value);
                    IsImpersonationEnabled1 = serviceview.UseImpersonation == true.ToString();
                }
                _job.Servicename1 = value;
                _mainview.IsDirty = true;
                OnPropertyChanged("Servicename1");
            }
        }

        /// <summary>
        /// Holds the path of the chosen .sqlite file, as stored by SelectBackupFileDialog, not a
        /// directory.
        /// </summary>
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
        /// Works the same way as Servicename1, for the second service and IsImpersonationEnabled2.
        /// </summary>
        public String Servicename2
        {
            get { return _job.Servicename2; }
            set
            {
                if (value == _job.Servicename2)
                    return;
                if (_mainview != null)
                {
                    ExchangeServiceAccView serviceview = _mainview.GetServiceFromName(value);
                    IsImpersonationEnabled2 = serviceview.UseImpersonation == true.ToString();
                }
                _job.Servicename2 = value;
                _mainview.IsDirty = true;
                OnPropertyChanged("Servicename2");

            }
        }

 

        public String AfterBackupCMD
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

        public String AfterBackupArgs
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

        /// <summary>
        /// Like the other job settings here, a real change is written to the job, marks the main
        /// view dirty and raises its own notice.
        /// </summary>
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

        public String Category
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

        public String SubjectFilter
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
        /// The validity flags are stored in the job but do not mark the main view dirty.
        /// </summary>
        public Boolean Folder1_valid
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

        public Boolean Folder2_valid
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

        public Boolean BackupFolder_valid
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

        public Boolean IsSubfolder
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




        /// <summary>
        /// Set through Servicename1 or written directly by InitView. Only the setter raises a
        /// notice.
        /// </summary>
        public Boolean IsImpersonationEnabled1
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
        
        public Boolean IsImpersonationEnabled2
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
        /// FolderPathAndMailbox1 is computed from this path, so it is announced too. The main view
        /// is marked dirty by BrowseFolder1, not here.
        /// </summary>
        public String FolderPath1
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

        public String FolderPath2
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
        /// An empty or null Mailbox1 gives the bare path. For example, Mailbox1 "M" with
        /// FolderPath1 "\Inbox" gives "[M]\Inbox".
        /// </summary>
        public String FolderPathAndMailbox1
        {
            get 
            {
                if (string.IsNullOrEmpty(_job.Mailbox1))
                    return _job.FolderPath1;
                return "[" + _job.Mailbox1 + "]" + _job.FolderPath1;
            }
        }

        public String FolderPathAndMailbox2
        {
            get 
            {
                if (string.IsNullOrEmpty(_job.Mailbox2))
                    return _job.FolderPath2;
                return "[" + _job.Mailbox2 + "]" + _job.FolderPath2;
            }
        }

        public String ImpersonationUser1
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

        public String ImpersonationUser2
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
        /// For an empty DefaultItemType no prefix matches, so the first branch returns true. So ""
        /// gives true, "IPF.Task" gives true and "IPF.Note" gives false.
        /// </summary>
        public Boolean IsAppointmentOrTask
        {
            get
            {
                if (!(IsTask || IsAppointment) && string.IsNullOrEmpty(this.DefaultItemType))
                    return true;
                return (IsTask || IsAppointment);
             }
        }

        /// <summary>
        /// A prefix test, so subclasses such as "IPF.Task.X" also count as tasks.
        /// </summary>
        public Boolean IsTask
        {
            get 
            {
                if (this.DefaultItemType.StartsWith("IPF.Task"))
                    return true;
                return false;
            }
        }

        public Boolean IsAppointment
        {
            get
            {
                if (this.DefaultItemType.StartsWith("IPF.Appointment"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only for appointment folders whose direction is not LeftToRight. The Direction
        /// setter announces it.
        /// </summary>
        public Boolean IsCleanPrivateEnabled
        {
            get
            {
                return (this.DefaultItemType.StartsWith("IPF.Appointment")) && (this.Direction != (int)MixJob.SyncDirection.LeftToRight);
            }
        }

        public Boolean IsContact
        {
            get
            {
                if (this.DefaultItemType.StartsWith("IPF.Contact"))
                    return true;
                return false;
            }
        }

        public Boolean IsGAL
        {
            get { return _job.IsGAL; }
            set
            {
                if (value == _job.IsGAL)
                    return;
                _job.IsGAL = value;
                OnPropertyChanged("IsGAL");
            }
        }

        /// <summary>
        /// Plain auto-properties: held only in this view, not written to the job, and not
        /// announced.
        /// </summary>
        public String SelectedGALList { get; set; }

        public int GalSyncInterval { get; set; }


        /// <summary>
        /// A new item type changes the four derived type flags, so each of them is announced after
        /// the job is updated.
        /// </summary>
        public String DefaultItemType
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
            }
        }




      
        /// <summary>
        /// Setting this true forces CreateBirthday2 false through its setter. That nested call
        /// stops there, because it sets false, so there is no recursion. Setting false leaves
        /// CreateBirthday2 as it is.
        /// </summary>
        public Boolean CreateBirthday1
        {
            get { return _job.CreateBirthday1; }
            set
            {
                if (value == _job.CreateBirthday1)
                    return;
                _job.CreateBirthday1 = value;
                _mainview.IsDirty = true;
                if (_job.CreateBirthday1)
                {
                    this.CreateBirthday2 = !_job.CreateBirthday1;
                }
                OnPropertyChanged("CreateBirthday1");
            }
        }

        /// <summary>
        /// Mirrors CreateBirthday1: setting true clears CreateBirthday1, so at most one of the two
        /// is true after a set.
        /// </summary>
        public Boolean CreateBirthday2
        {
            get { return _job.CreateBirthday2; }
            set
            {
                if (value == _job.CreateBirthday2)
                    return;
                _job.CreateBirthday2 = value;
                _mainview.IsDirty = true;
                if (_job.CreateBirthday2)
                {
                    this.CreateBirthday1 = !_job.CreateBirthday2;
                }
                OnPropertyChanged("CreateBirthday2");
            }
        }

        public Boolean FilterContactLinks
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
        /// Read-only inverse of FilterMeetingRequest, announced by that setter.
        /// </summary>
        public Boolean InvFilterMeetingRequest
        {
            get { return !_job.FilterMeetingRequest; }
        }

        /// <summary>
        /// MeetingActionActive depends on this flag as well, so it is announced with the inverse.
        /// </summary>
        public Boolean FilterMeetingRequest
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
        /// True only when the direction is not LeftToRight and meeting requests are not filtered.
        /// The setter ignores its value; it only marks the main view dirty and re-announces.
        /// </summary>
        public Boolean MeetingActionActive
        {
            get 
            { 
                return ((_job.Direction != (int)MixJob.SyncDirection.LeftToRight)&&(!this.FilterMeetingRequest)); 
            }
            set 
            {
                _mainview.IsDirty = true;
                OnPropertyChanged("MeetingActionActive");
            }
        }

        public Boolean SyncOnlyRespondedRequests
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

        public Boolean SyncOnlyFutureChanges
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
        /// In LeftToRight direction any value is stored as false. The equality test runs before
        /// that, so setting true while false is stored still marks dirty and raises a notice, even
        /// though false is written again.
        /// </summary>
        public Boolean SetMeetingAccepted
        {
            get { return _job.SetMeetingAccepted; }
            set
            {
                if (value == _job.SetMeetingAccepted)
                    return;
                if(_job.Direction == (int)MixJob.SyncDirection.LeftToRight)
                    value = false;
                _job.SetMeetingAccepted = value;
                _mainview.IsDirty = true;
                OnPropertyChanged("SetMeetingAccepted");
            }
        }

        /// <summary>
        /// Same rule as SetMeetingAccepted: LeftToRight direction stores false whatever value was
        /// asked for.
        /// </summary>
        public Boolean CleanPrivate
        {
            get { return _job.CleanPrivate; }
            set
            {
                if (value == _job.CleanPrivate)
                    return;
                if (_job.Direction == (int)MixJob.SyncDirection.LeftToRight)
                    value = false;

                _job.CleanPrivate = value;
                _mainview.IsDirty = true;
                OnPropertyChanged("CleanPrivate");
            }
        }

        /// <summary>
        /// Turning private filtering on clears CleanPrivate through its setter, so both are never
        /// left set by this path.
        /// </summary>
        public Boolean FilterPrivate
        {
            get { return _job.FilterPrivate; }
            set
            {
                if (value == _job.FilterPrivate)
                    return;
                _job.FilterPrivate = value;
                _mainview.IsDirty = true;
                if (this.FilterPrivate == true)
                {
                    this.CleanPrivate = false;
                }
                OnPropertyChanged("FilterPrivate");
            }
        }

        public Boolean RemoveReminders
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

        public String LastFolderName1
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

        public String LastFolderName2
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
        /// Derived from Direction; the setter ignores its value. The Direction setter uses this
        /// flag to clear RemoveReminders.
        /// </summary>
        public Boolean RemoveRemindersEnabled
        {
            get
            {
                return ((_job.Direction != (int)MixJob.SyncDirection.LeftToRight));
            }
            set
            {
                _mainview.IsDirty = true;
                OnPropertyChanged("RemoveRemindersEnabled");
            }
        }

        /// <summary>
        /// Held only in this view, not in the job, and not marked dirty.
        /// </summary>
        public Boolean SyncSubfoldersEnabled
        {
            get { return syncSubfoldersEnabled; }
            set
            {
                if (value == syncSubfoldersEnabled)
                    return;
                syncSubfoldersEnabled = value;
                OnPropertyChanged("SyncSubfoldersEnabled");
            }
        }

        public Boolean SyncSubfolders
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

        public Boolean Reset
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

        /// <summary>
        /// Holds either a folder UniqueId or, for well-known roots, the enum's integer value as
        /// text; see BrowseFolder1.
        /// </summary>
        public String FolderUniqueId1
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

        public String FolderUniqueId2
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

        public String Mailbox1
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

        public String Mailbox2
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
        /// On each real change the main view model is asked to re-check the jobs' intermediate
        /// state before the notice is raised.
        /// </summary>
        public Boolean ProgressIsIntermediate
        {
            get 
            {
                return progressIsIntermediate; 
            }
            set
            {
                if (value == progressIsIntermediate)
                    return;
                progressIsIntermediate = value;
                _mainview.CheckJobIntermediateState();

                OnPropertyChanged("ProgressIsIntermediate");
            }
        }

        public String ProgressVisible
        {
            get { return this.progressVisible;}
            set
            {
                if (value == this.progressVisible)
                    return;
                this.progressVisible = value;
                OnPropertyChanged("ProgressVisible");
            }
        }

        /// <summary>
        /// Visibility is applied before the equality test, so repeating a value still re-applies
        /// it. For example, 50 gives "Visible"; 100 gives "Collapsed"; 0 or less gives "Collapsed"
        /// and also clears the intermediate state.
        /// </summary>
        public int Progress
        {
            get { return this.progress;}
            set 
            {
                if (value >= 100)
                {
                    this.ProgressVisible = "Collapsed";
                }
                else if (value <= 0)
                {
                    this.ProgressVisible = "Collapsed";
                    this.ProgressIsIntermediate = false;
                }
                else
                {
                    this.ProgressVisible = "Visible";
                }
                if (value == this.progress)
                    return;
                this.progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// The order matters. CleanPrivate is cleared while the old direction is still stored.
        /// Reset is forced true on any change. RemoveRemindersEnabled is read after the new
        /// direction is stored, so switching to LeftToRight also clears RemoveReminders.
        /// </summary>
        public int Direction
        {
            get { return _job.Direction; }
            set
            {
                if (value == _job.Direction)
                    return;
                if (value == (int)MixJob.SyncDirection.LeftToRight)
                {
                    this.CleanPrivate = false;
                }
                _job.Direction = value;
                this.Reset = true;
                _mainview.IsDirty = true;
                OnPropertyChanged("RemoveRemindersEnabled");
                OnPropertyChanged("IsCleanPrivateEnabled");
                OnPropertyChanged("MeetingActionActive");
                if (!this.RemoveRemindersEnabled)
                {
                    this.RemoveReminders = false;
                }
                OnPropertyChanged("Direction");

            }
        }

        public String SMixJobID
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
        /// Forwards both service accounts to the job's own Init and returns its result.
        /// </summary>
        public bool Init(ExchangeServiceAcc s1, ExchangeServiceAcc s2)
        {
            return _job.Init(s1, s2);
        }

        public MixJob GetMixJob()
        {
            return _job;
        }

        /// <summary>
        /// Runs on the thread-pool thread started by the folder command. It blocks selection and
        /// marks folder 1 invalid first, so a failure or cancel leaves it invalid. It resolves the
        /// service by name, sets impersonation, then shows the browser and applies the result.
        /// </summary>
        private void BrowseFolder1()
        {
            this.Folder1_valid = false;

            this.Folderselectallowed = false;
            ExchangeServiceAccView _serviceview1 = _mainview.GetServiceFromName(Servicename1);
            
            String SmtpEmailAddress = _serviceview1.MailAddress;
            // Clears any earlier impersonation, so the browser connects as the service account
            // unless the check below applies.
            _serviceview1.Service.ImpersonatedUserId = null;
            if (IsImpersonationEnabled1 && !string.IsNullOrEmpty(ImpersonationUser1))
            {
                // The stored int is cast to ConnectingIdType. Only an SMTP-type id gives the
                // browser a mailbox address; any other id type passes null.
                _serviceview1.Service.ImpersonatedUserId = new ImpersonatedUserId((ConnectingIdType)_serviceview1.ImpersonationIdType, ImpersonationUser1);
                if (_serviceview1.ImpersonationIdType == (int)ConnectingIdType.SmtpAddress)
                    SmtpEmailAddress = ImpersonationUser1;
                else
                    SmtpEmailAddress = null;
            }
            // The wait cursor is set through DispatcherObject.Invoke and restored in the finally
            // block, so an exception still resets it.
            DispatcherObject.Invoke(
                        (DispatcherOperationCallback)delegate(object arg)
                        {
                            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                            return (null);
                        }, new Object[] { "" });
            try
            {
                // Re-initialises with only the first service; folder 2's validity is left
                // unchanged.
                this.InitView(_serviceview1, null, false);
                ProgressIsIntermediate = true;
                // The dialog is built and shown inside DispatcherObject.Invoke, and its
                // selectedFolder comes back as the invoke result. A null result or a null
                // SelectedFolderId counts as cancel.
                FolderBrowserReturn FBResult = (FolderBrowserReturn)DispatcherObject.Invoke(
                            (DispatcherOperationCallback)delegate(object arg)
                            {
                                FolderBrowser fb = new FolderBrowser(_serviceview1.Service, "", FolderUniqueId1, _serviceview1.Username, SmtpEmailAddress);
                                fb.ShowDialog();
                                return (fb.selectedFolder);

                            }, new Object[] { "" });
                if ((FBResult != null) && (FBResult.SelectedFolderId != null))
                {
                    this.FolderPath1 = FBResult.FolderPath;
                    // The message root, public folders root and archive root are stored as the
                    // WellKnownFolderName integer as text. Any other folder is stored by its
                    // UniqueId.
                    if (FBResult.SelectedFolderId.FolderName == WellKnownFolderName.MsgFolderRoot)
                    {
                        this.FolderUniqueId1 = ((int)WellKnownFolderName.MsgFolderRoot).ToString();
                        this.Folder1_valid = true;
                    }
                    else if (FBResult.SelectedFolderId.FolderName == WellKnownFolderName.PublicFoldersRoot)
                    {
                        this.FolderUniqueId1 = ((int)WellKnownFolderName.PublicFoldersRoot).ToString();
                        this.Folder1_valid = true;
                    }
                    else if (FBResult.SelectedFolderId.FolderName == WellKnownFolderName.ArchiveMsgFolderRoot)
                    {
                        this.FolderUniqueId1 = ((int)WellKnownFolderName.ArchiveMsgFolderRoot).ToString();
                        this.Folder1_valid = true;
                    }
                    else
                    {
                        this.FolderUniqueId1 = FBResult.SelectedFolderId.UniqueId;
                        this.Folder1_valid = true;
                    }
                    this.LastFolderName1 = "";
                    // Setting the folder class re-announces IsTask, IsAppointment, IsContact and
                    // IsAppointmentOrTask.
                    this.DefaultItemType = FBResult.FolderClass;
                    this.Mailbox1 = FBResult.Mailbox;
                }
                else
                {
                    this.Folder1_valid = false;
                }
            }
            finally
            {
                DispatcherObject.Invoke(
                        (DispatcherOperationCallback)delegate(object arg)
                        {
                            System.Windows.Input.Mouse.OverrideCursor = null;
                            return (null);
                        }, new Object[] { "" });

                this.ProgressIsIntermediate = false;
                // Runs in the finally block, so even a cancelled browse marks the main view dirty.
                _mainview.IsDirty = true;
            }
        }



        /// <summary>
        /// The whole dialog runs inside DispatcherObject.Invoke. An OK result with an existing file
        /// stores its path. This method never sets BackupFolder_valid false.
        /// </summary>
        private void SelectBackupFileDialog()
        {
            DispatcherObject.Invoke(
                        (DispatcherOperationCallback)delegate(object arg)
                        {
                            this.Folderselectallowed = false;
                            OpenFileDialog fb = new OpenFileDialog();
                            if (!String.IsNullOrEmpty(lastselectedExportfolder) && Directory.Exists(lastselectedExportfolder))
                            {
                                fb.InitialDirectory = lastselectedExportfolder;
                            }
                            // The filter pairs the label "sqlite" with the pattern *.sqlite.
                            fb.Filter = "sqlite|*.sqlite";
                            DialogResult result = fb.ShowDialog();

                            if (result == System.Windows.Forms.DialogResult.OK && File.Exists(fb.FileName))
                            {
                                this.Backup_directory = fb.FileName;
                                this.BackupFolder_valid = true;
                            }
                            // Runs after a cancel as well: a previously stored path that still
                            // exists keeps the backup marked valid.
                            if (File.Exists(this.Backup_directory))
                            {
                                this.BackupFolder_valid = true;
                            }

                            return (null);

                        }, new Object[] { "" });

            _mainview.IsDirty = true;

        }


        /// <summary>
        /// Completion callback for both commands; it runs on a thread-pool thread. EndInvoke
        /// rethrows any exception from the browse or file method, and the message goes to both
        /// StatusText and ErrorText. Selection is re-enabled through DispatcherObject.Invoke, which
        /// also makes the commands re-query CanExecute.
        /// </summary>
        void BrowseFolderReady(IAsyncResult ar)
        {
            try
            {
                ((Action<RecoverJobView>)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
            }
            catch (Exception ex)
            {
                StatusText = ErrorText = ex.Message;
            }
            OnPropertyChanged("Folder1_valid");
            OnPropertyChanged("Folder2_valid");
            this.ProgressVisible = "Collapsed";
            DispatcherObject.Invoke(
                        (DispatcherOperationCallback)delegate(object arg)
                        {
                            ProgressIsIntermediate = false;
                            this.Folderselectallowed = true;
                            return (null);

                        }, new Object[] { "" });

        }


	}
}
