/*
 * Holds a MixJob and the main view model and exposes the job's fields as bindable properties.
 * Setters write straight into the job. Settings that belong to the saved configuration call Dirty
 * so the main view is marked changed, while folder id, mailbox, path and validity setters only
 * notify. InitView and the two folder-browser commands do their Exchange work on thread-pool
 * tasks. The browser window itself is opened on the UI thread through DispatcherObject.Invoke, and
 * Folderselectallowed disables both commands while a browse runs. Every change of
 * ProgressIsIntermediate is reported to the main view.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using System.Windows.Threading;
using ExMixedFolders;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// What the sync, GAL, category and import job views share: the job's settings, its status and the folder browser
    /// </summary>
    public abstract class JobViewBase : ViewModelBase, IMixJobView
    {
        /// <summary>
        /// The same job object is what gets saved; every setter changes it in place.
        /// </summary>
        protected readonly MixJob _job;
        protected readonly MainViewModel _mainview;
        private readonly ICommand showFolderBrowser1;
        private readonly ICommand showFolderBrowser2;
        /// <summary>
        /// Progress visibility is kept as the Visibility names "Visible" or "Collapsed"; the status
        /// starts as "waiting..".
        /// </summary>
        private string statusText = "waiting..", errorText = "", elemCounts = "", progressVisible = "Collapsed";
        /// <summary>
        /// The impersonation switches are copies taken from the service views and are refreshed
        /// when a service name changes.
        /// </summary>
        private bool visible = true, folderselectallowed = true, progressIsIntermediate, isImpersonationEnabled1, isImpersonationEnabled2;
        private int progress;

        protected JobViewBase(MixJob job, MainViewModel mainview)
        {
            // Both arguments are required; a missing one fails here rather than at the first
            // property access.
            if (job == null)
                throw new ArgumentNullException("job");
            if (mainview == null)
                throw new ArgumentNullException("mainview");
            _job = job;
            _mainview = mainview;
            // The display name is the concrete class name, e.g. "GalMixJobView".
            DisplayName = GetType().Name;
            // Both commands can run only while no browse is active. BrowseFolder runs on a pool
            // thread, so connecting and waiting for the dialog do not block the UI thread.
            showFolderBrowser1 = new Command { CanExecuteDelegate = x => Folderselectallowed, ExecuteDelegate = x => Task.Run(() => BrowseFolder(1)) };
            showFolderBrowser2 = new Command { CanExecuteDelegate = x => Folderselectallowed, ExecuteDelegate = x => Task.Run(() => BrowseFolder(2)) };
        }

        protected JobViewBase(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2) : this(job, mainview)
        {
            // true: the services connect in the background, and the constructor returns at once.
            InitView(serviceview1, serviceview2, true);
        }

        public ICommand ShowFolderBrowser1 { get { return showFolderBrowser1; } }
        public ICommand ShowFolderBrowser2 { get { return showFolderBrowser2; } }

        /// <summary>
        /// Folder class the folder browser offers for side 1 or 2 ("" = every folder)
        /// </summary>
        protected virtual string FolderClassFilter(int side)
        {
            // Once folder 1 is chosen, side 2 is limited to the job's item type, e.g.
            // "IPF.Appointment"; side 1, or side 2 with no folder 1, offers every folder.
            return side == 2 && !string.IsNullOrEmpty(FolderUniqueId1) ? DefaultItemType : "";
        }

        public MixJob GetMixJob()
        {
            // Returns the live job, not a copy; changes through it bypass the notifications and
            // the dirty flag.
            return _job;
        }

        public bool Init(ExchangeServiceAcc s1, ExchangeServiceAcc s2)
        {
            // Delegates to the job with the two accounts and returns its result.
            return _job.Init(s1, s2);
        }

        /// <summary>
        /// Takes the impersonation switches from the services and connects them (in the background if asynchron)
        /// </summary>
        public void InitView(ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool asynchron)
        {
            // Convert.ToBoolean accepts "True" or "false" in any case and turns null into false;
            // any other text throws a FormatException here.
            if (serviceview1 != null)
                IsImpersonationEnabled1 = Convert.ToBoolean(serviceview1.UseImpersonation);
            if (serviceview2 != null)
                IsImpersonationEnabled2 = Convert.ToBoolean(serviceview2.UseImpersonation);
            Action connect = () =>
            {
                // Reading Service may connect and block, which is why this part can run in the
                // background. A folder counts as valid when the connection exists and an id is
                // stored; the folder itself is not checked.
                if (serviceview1 != null)
                    Folder1_valid = serviceview1.Service != null && !string.IsNullOrEmpty(FolderUniqueId1);
                if (serviceview2 != null)
                    Folder2_valid = serviceview2.Service != null && !string.IsNullOrEmpty(FolderUniqueId2);
                // The indeterminate progress set before the start is turned off again once the
                // connect attempt ends.
                ProgressIsIntermediate = false;
                ProgressVisible = "Collapsed";
                // Tells the main view that this job has finished loading.
                _mainview.StatusText = "Job " + _job.SMixJobID + " loaded";
            };
            // Set before the work starts; connect clears both again when it finishes.
            ProgressVisible = "Visible";
            ProgressIsIntermediate = true;
            // With asynchron false, connect runs on the caller's thread and InitView returns only
            // after it.
            if (asynchron)
                Task.Run(connect);
            else
                connect();
        }

        /// <summary>
        /// Lets the user pick folder 1 or 2 in the folder browser of the side's service (runs in the background)
        /// </summary>
        protected void BrowseFolder(int side)
        {
            // Disables both browse commands until the finally block turns them back on.
            Folderselectallowed = false;
            ProgressIsIntermediate = true;
            try
            {
                // The side's service name is looked up in the main view; an unknown name or a
                // failed connection ends with "No connection", and the finally block still runs.
                ExchangeServiceAccView accview = _mainview.GetServiceFromName(side == 1 ? Servicename1 : Servicename2);
                if (accview == null || accview.Service == null)
                {
                    StatusText = "No connection";
                    return;
                }
                string impersonated = side == 1 ? ImpersonationUser1 : ImpersonationUser2;
                string smtp = accview.MailAddress;
                // The service object belongs to the account view and keeps this setting between
                // calls. It is cleared first so that an earlier browse's impersonation does not
                // carry over.
                accview.Service.ImpersonatedUserId = null;
                // Impersonates only when the side allows it and a user is set; otherwise the
                // browser works as the account itself.
                if ((side == 1 ? IsImpersonationEnabled1 : IsImpersonationEnabled2) && !string.IsNullOrEmpty(impersonated))
                {
                    accview.Service.ImpersonatedUserId = new ImpersonatedUserId((ConnectingIdType)accview.ImpersonationIdType, impersonated);
                    // The browser gets an SMTP address only when the impersonated id is one; e.g.
                    // type SmtpAddress with user "u" passes "u", while PrincipalName passes null.
                    smtp = accview.ImpersonationIdType == (int)ConnectingIdType.SmtpAddress ? impersonated : null;
                }
                string previous = side == 1 ? FolderUniqueId1 : FolderUniqueId2;
                // The window must be created on the UI thread. Invoke blocks this pool thread
                // until the dialog closes and then returns its selection. The "" argument only
                // fills the callback's parameter.
                FolderBrowserReturn selected = (FolderBrowserReturn)DispatcherObject.Invoke((DispatcherOperationCallback)delegate
                {
                    // The wait cursor covers the browser's loading and is reset after the dialog
                    // closes.
                    Mouse.OverrideCursor = Cursors.Wait;
                    FolderBrowser fb = new FolderBrowser(accview.Service, FolderClassFilter(side), previous, accview.Username, smtp);
                    fb.ShowDialog();
                    Mouse.OverrideCursor = null;
                    return fb.selectedFolder;
                }, new object[] { "" });
                // Cancel or an empty selection leaves the job unchanged; the finally block still
                // runs.
                if (selected == null || selected.SelectedFolderId == null)
                    return;
                WellKnownFolderName? wellknown = selected.SelectedFolderId.FolderName;
                // A well-known folder is stored as the number of its enum value, any other folder
                // as its unique id.
                string id = wellknown.HasValue ? ((int)wellknown.Value).ToString() : selected.SelectedFolderId.UniqueId;
                if (side == 1)
                {
                    FolderPath1 = selected.FolderPath;
                    FolderUniqueId1 = id;
                    Mailbox1 = selected.Mailbox;
                    // The stored last folder name is cleared whenever a new folder is picked.
                    _job.LastFolderName1 = "";
                    // Side 1 always sets the job's item type, which then limits what the side-2
                    // browser offers.
                    DefaultItemType = selected.FolderClass;
                    Folder1_valid = true;
                }
                else
                {
                    FolderPath2 = selected.FolderPath;
                    FolderUniqueId2 = id;
                    Mailbox2 = selected.Mailbox;
                    _job.LastFolderName2 = "";
                    // Side 2 sets the item type only while no folder 1 is chosen.
                    if (string.IsNullOrEmpty(FolderUniqueId1))
                        DefaultItemType = selected.FolderClass;
                    Folder2_valid = true;
                }
                // Marks dirty once for all the folder fields, since their setters only notify.
                _mainview.IsDirty = true;
            }
            finally
            {
                // Runs even on the early returns and on errors; an exception thrown above still
                // ends the task.
                ProgressIsIntermediate = false;
                Folderselectallowed = true;
            }
        }

        protected void Dirty(string property)
        {
            _mainview.IsDirty = true;
            OnPropertyChanged(property);
        }

        public bool Folderselectallowed
        {
            get { return folderselectallowed; }
            set
            {
                // The early return avoids requerying the commands when nothing changed.
                if (value == folderselectallowed)
                    return;
                folderselectallowed = value;
                OnPropertyChanged("Folderselectallowed");
                // The requery is queued onto the dispatcher because this setter is called from
                // pool threads. The buttons then re-read CanExecute without waiting for the next
                // user input.
                DispatcherObject.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
        }

        public string SMixJobID { get { return _job.SMixJobID; } set { if (value != _job.SMixJobID) { _job.SMixJobID = value; Dirty("SMixJobID"); } } }
        /// <summary>
        /// A new direction also sets Reset on the job and refreshes RemoveRemindersEnabled. When
        /// the direction becomes Backup, RemoveReminders is cleared, so a Backup job never keeps
        /// reminder removal.
        /// </summary>
        public int Direction { get { return _job.Direction; } set { if (value != _job.Direction) { _job.Direction = value; Reset = true; Dirty("Direction"); OnPropertyChanged("RemoveRemindersEnabled"); if (!RemoveRemindersEnabled) RemoveReminders = false; } } }
        public bool IsGAL { get { return _job.IsGAL; } set { if (value != _job.IsGAL) { _job.IsGAL = value; Dirty("IsGAL"); } } }
        public string SelectedGALList { get { return _job.SelectedGALList; } set { if (value != _job.SelectedGALList) { _job.SelectedGALList = value; Dirty("SelectedGALList"); } } }
        public int GalSyncInterval { get { return _job.GalSyncInterval; } set { if (value != _job.GalSyncInterval) { _job.GalSyncInterval = value; Dirty("GalSyncInterval"); } } }
        public string Category { get { return _job.Category; } set { if (value != _job.Category) { _job.Category = value; Dirty("Category"); } } }
        public bool FilterContactLinks { get { return _job.FilterContactLinks; } set { if (value != _job.FilterContactLinks) { _job.FilterContactLinks = value; Dirty("FilterContactLinks"); } } }
        public bool FilterMeetingRequest { get { return _job.FilterMeetingRequest; } set { if (value != _job.FilterMeetingRequest) { _job.FilterMeetingRequest = value; Dirty("FilterMeetingRequest"); } } }
        public bool FilterPrivate { get { return _job.FilterPrivate; } set { if (value != _job.FilterPrivate) { _job.FilterPrivate = value; Dirty("FilterPrivate"); } } }
        public bool RemoveReminders { get { return _job.RemoveReminders; } set { if (value != _job.RemoveReminders) { _job.RemoveReminders = value; Dirty("RemoveReminders"); } } }
        /// <summary>
        /// Derived from the direction: false only for Backup. The setter ignores its value and only
        /// raises the notification.
        /// </summary>
        public bool RemoveRemindersEnabled { get { return _job.Direction != (int)MixJob.SyncDirection.Backup; } set { OnPropertyChanged("RemoveRemindersEnabled"); } }
        public bool Reset { get { return _job.Reset; } set { if (value != _job.Reset) { _job.Reset = value; Dirty("Reset"); } } }
        public bool Paused { get { return _job.Paused; } set { if (value != _job.Paused) { _job.Paused = value; Dirty("Paused"); } } }
        /// <summary>
        /// Only notifies and does not mark the configuration dirty, unlike the settings around it.
        /// </summary>
        public bool IsSubfolder { get { return _job.IsSubfolder; } set { if (value != _job.IsSubfolder) { _job.IsSubfolder = value; OnPropertyChanged("IsSubfolder"); } } }
        public bool SyncSubfolders { get { return _job.SyncSubfolders; } set { if (value != _job.SyncSubfolders) { _job.SyncSubfolders = value; Dirty("SyncSubfolders"); } } }
        /// <summary>
        /// Choosing a service reloads that account's impersonation switch; an unknown name turns it
        /// off.
        /// </summary>
        public string Servicename1 { get { return _job.Servicename1; } set { if (value != _job.Servicename1) { _job.Servicename1 = value; IsImpersonationEnabled1 = UsesImpersonation(value); Dirty("Servicename1"); } } }
        public string Servicename2 { get { return _job.Servicename2; } set { if (value != _job.Servicename2) { _job.Servicename2 = value; IsImpersonationEnabled2 = UsesImpersonation(value); Dirty("Servicename2"); } } }
        public string ImpersonationUser1 { get { return _job.ImpersonationUser1; } set { if (value != _job.ImpersonationUser1) { _job.ImpersonationUser1 = value; Dirty("ImpersonationUser1"); } } }
        public string ImpersonationUser2 { get { return _job.ImpersonationUser2; } set { if (value != _job.ImpersonationUser2) { _job.ImpersonationUser2 = value; Dirty("ImpersonationUser2"); } } }
        /// <summary>
        /// Mailbox and path setters also notify the combined text and do not mark dirty;
        /// BrowseFolder does that after setting them all.
        /// </summary>
        public string Mailbox1 { get { return _job.Mailbox1; } set { if (value != _job.Mailbox1) { _job.Mailbox1 = value; OnPropertyChanged("Mailbox1"); OnPropertyChanged("FolderPathAndMailbox1"); } } }
        public string Mailbox2 { get { return _job.Mailbox2; } set { if (value != _job.Mailbox2) { _job.Mailbox2 = value; OnPropertyChanged("Mailbox2"); OnPropertyChanged("FolderPathAndMailbox2"); } } }
        public string FolderPath1 { get { return _job.FolderPath1; } set { if (value != _job.FolderPath1) { _job.FolderPath1 = value; OnPropertyChanged("FolderPath1"); OnPropertyChanged("FolderPathAndMailbox1"); } } }
        public string FolderPath2 { get { return _job.FolderPath2; } set { if (value != _job.FolderPath2) { _job.FolderPath2 = value; OnPropertyChanged("FolderPath2"); OnPropertyChanged("FolderPathAndMailbox2"); } } }
        /// <summary>
        /// Example: mailbox "m" and path "\Inbox" give "[m]\Inbox"; with no mailbox only the path
        /// is returned.
        /// </summary>
        public string FolderPathAndMailbox1 { get { return string.IsNullOrEmpty(_job.Mailbox1) ? _job.FolderPath1 : "[" + _job.Mailbox1 + "]" + _job.FolderPath1; } }
        public string FolderPathAndMailbox2 { get { return string.IsNullOrEmpty(_job.Mailbox2) ? _job.FolderPath2 : "[" + _job.Mailbox2 + "]" + _job.FolderPath2; } }
        /// <summary>
        /// Only notifies; an empty id makes FolderClassFilter and InitView treat the side as unset.
        /// </summary>
        public string FolderUniqueId1 { get { return _job.FolderUniqueId1; } set { if (value != _job.FolderUniqueId1) { _job.FolderUniqueId1 = value; OnPropertyChanged("FolderUniqueId1"); } } }
        public string FolderUniqueId2 { get { return _job.FolderUniqueId2; } set { if (value != _job.FolderUniqueId2) { _job.FolderUniqueId2 = value; OnPropertyChanged("FolderUniqueId2"); } } }
        public bool Folder1_valid { get { return _job.Folder1_valid; } set { if (value != _job.Folder1_valid) { _job.Folder1_valid = value; OnPropertyChanged("Folder1_valid"); } } }
        public bool Folder2_valid { get { return _job.Folder2_valid; } set { if (value != _job.Folder2_valid) { _job.Folder2_valid = value; OnPropertyChanged("Folder2_valid"); } } }
        public string DefaultItemType
        {
            // Null reads as "", so the StartsWith checks below never see null.
            get { return _job.DefaultItemType ?? ""; }
            set
            {
                // Compares with the raw job value, so setting "" while the job holds null still
                // stores "" and marks dirty.
                if (value == _job.DefaultItemType)
                    return;
                _job.DefaultItemType = value;
                Dirty("DefaultItemType");
                // The type flags below derive from this value, so each of them is notified too.
                OnPropertyChanged("IsContact");
                OnPropertyChanged("IsAppointment");
                OnPropertyChanged("IsTask");
                OnPropertyChanged("IsAppointmentOrTask");
            }
        }
        public bool IsAppointment { get { return DefaultItemType.StartsWith("IPF.Appointment"); } }
        public bool IsTask { get { return DefaultItemType.StartsWith("IPF.Task"); } }
        public bool IsContact { get { return DefaultItemType.StartsWith("IPF.Contact"); } }
        /// <summary>
        /// An empty type also counts as appointment or task.
        /// </summary>
        public bool IsAppointmentOrTask { get { return IsTask || IsAppointment || DefaultItemType.Length == 0; } }
        public bool IsImpersonationEnabled1 { get { return isImpersonationEnabled1; } set { if (value != isImpersonationEnabled1) { isImpersonationEnabled1 = value; OnPropertyChanged("IsImpersonationEnabled1"); } } }
        public bool IsImpersonationEnabled2 { get { return isImpersonationEnabled2; } set { if (value != isImpersonationEnabled2) { isImpersonationEnabled2 = value; OnPropertyChanged("IsImpersonationEnabled2"); } } }
        public bool Visible { get { return visible; } set { if (value != visible) { visible = value; OnPropertyChanged("Visible"); } } }
        public string StatusText { get { return statusText; } set { if (value != statusText) { statusText = value; OnPropertyChanged("StatusText"); } } }
        public string ErrorText { get { return errorText; } set { if (value != errorText) { errorText = value; OnPropertyChanged("ErrorText"); } } }
        public string ElemCounts { get { return elemCounts; } set { if (value != elemCounts) { elemCounts = value; OnPropertyChanged("ElemCounts"); } } }
        public string ProgressVisible { get { return progressVisible; } set { if (value != progressVisible) { progressVisible = value; OnPropertyChanged("ProgressVisible"); } } }
        public bool ProgressIsIntermediate
        {
            get { return progressIsIntermediate; }
            set
            {
                if (value == progressIsIntermediate)
                    return;
                progressIsIntermediate = value;
                // Every change is reported to the main view before the property notification.
                _mainview.CheckJobIntermediateState();
                OnPropertyChanged("ProgressIsIntermediate");
            }
        }
        public int Progress
        {
            get { return progress; }
            set
            {
                // Example: 0 and 100 hide the bar, while 1 to 99 show it. A value of 0 or less
                // also ends indeterminate mode. Both steps run before the equality check, so even
                // an unchanged value applies them.
                ProgressVisible = value > 0 && value < 100 ? "Visible" : "Collapsed";
                if (value <= 0)
                    ProgressIsIntermediate = false;
                if (value == progress)
                    return;
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private bool UsesImpersonation(string servicename)
        {
            ExchangeServiceAccView accview = _mainview.GetServiceFromName(servicename);
            // Only the exact text "True", which bool.ToString yields, counts; a null setting or an
            // unknown service name gives false.
            return accview != null && accview.UseImpersonation == true.ToString();
        }
    }
}
