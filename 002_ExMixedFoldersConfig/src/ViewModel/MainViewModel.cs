/*
 * Holds the main window's service connections and jobs as two observable collections of views,
 * filled in two stages: loading code puts the raw objects into the Uninitialized lists, and
 * Initialize turns them into views, services first, so that each job view can find its services by
 * name. GetServiceFromName searches both the built views and the waiting accounts, so it also
 * works while that is happening. EditInExcel exports the current state, reads the edited table
 * back, and rebuilds both collections through the same lists and Initialize. The status, progress
 * and dirty properties are bound to the window and raise change notification only when their value
 * really changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ExMixedFolders;
using ExMixedFoldersConfig.Excel;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// The configuration shown in the main window: the service connections and the jobs
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private string statusText = "";
        private double progressPercentage;
        private bool isDirty, progressIsIntermediate, canShowMassGenMenuItem, canShowEnterpriseMenuItem;

        /// <summary>
        /// Creates all four collections empty. Their setters are private and only this constructor
        /// assigns them, so bindings to the collections stay valid for the object's lifetime.
        /// </summary>
        public MainViewModel()
        {
            DisplayName = "MainViewModel";
            ServiceAccounts = new ObservableCollection<ExchangeServiceAccView>();
            Syncjobs = new ObservableCollection<IMixJobView>();
            UninitializedServiceAccounts = new List<ExchangeServiceAcc>();
            UninitializedSyncjobs = new List<MixJob>();
        }

        public ObservableCollection<ExchangeServiceAccView> ServiceAccounts { get; private set; }
        public ObservableCollection<IMixJobView> Syncjobs { get; private set; }

        /// <summary>
        /// Loaded service connections and jobs that Initialize turns into views
        /// </summary>
        public List<ExchangeServiceAcc> UninitializedServiceAccounts { get; private set; }
        /// <summary>
        /// Jobs waiting for Initialize. They are filled by the loading code and by EditInExcel, and
        /// emptied by Initialize.
        /// </summary>
        public List<MixJob> UninitializedSyncjobs { get; private set; }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value differs, so setting the same
        /// value again sends no notification.
        /// </summary>
        public string StatusText { get { return statusText; } set { if (value != statusText) { statusText = value; OnPropertyChanged("StatusText"); } } }
        public double ProgressPercentage { get { return progressPercentage; } set { if (value != progressPercentage) { progressPercentage = value; OnPropertyChanged("ProgressPercentage"); } } }
        public bool IsDirty { get { return isDirty; } set { if (value != isDirty) { isDirty = value; OnPropertyChanged("IsDirty"); } } }
        public bool ProgressIsIntermediate { get { return progressIsIntermediate; } set { if (value != progressIsIntermediate) { progressIsIntermediate = value; OnPropertyChanged("ProgressIsIntermediate"); } } }
        public bool CanShowMassGenMenuItem { get { return canShowMassGenMenuItem; } set { if (value != canShowMassGenMenuItem) { canShowMassGenMenuItem = value; OnPropertyChanged("CanShowMassGenMenuItem"); } } }
        public bool CanShowEnterpriseMenuItem { get { return canShowEnterpriseMenuItem; } set { if (value != canShowEnterpriseMenuItem) { canShowEnterpriseMenuItem = value; OnPropertyChanged("CanShowEnterpriseMenuItem"); } } }

        /// <summary>
        /// Makes the views of the loaded service connections and jobs
        /// </summary>
        public void Initialize()
        {
            // Iterates over a copy, so a change to the list while the views are being built does
            // not break the enumeration.
            foreach (ExchangeServiceAcc acc in UninitializedServiceAccounts.ToList())
                ServiceAccounts.Add(new ExchangeServiceAccView(acc, this));
            // The list is emptied before the jobs are built. CreateJobView then finds each service
            // among the views in ServiceAccounts instead of getting a new, unlisted view from
            // GetServiceFromName.
            UninitializedServiceAccounts.Clear();
            foreach (MixJob job in UninitializedSyncjobs)
                Syncjobs.Add(CreateJobView(job));
            UninitializedSyncjobs.Clear();
            ProgressPercentage = 1;
        }

        /// <summary>
        /// Picks the view type from the first matching flag, in the order Backup, Recover, GAL,
        /// CategorySync, CSV, and otherwise a plain MixJobView. A job with both IsBackup and
        /// IsRecover therefore becomes a backup view.
        /// </summary>
        private IMixJobView CreateJobView(MixJob job)
        {
            // Either value is null when no service has that id.
            ExchangeServiceAccView s1 = GetServiceFromName(job.Servicename1);
            ExchangeServiceAccView s2 = GetServiceFromName(job.Servicename2);
            if (job.IsBackup)
                return s1 != null ? new BackupJobView(job, this, s1, s2 ?? s1, true) : new BackupJobView(job, this);
            if (job.IsRecover)
                return s1 != null ? new RecoverJobView(job, this, s1, s2 ?? s1, true) : new RecoverJobView(job, this);
            if (job.IsGAL)
                return new GalMixJobView(job, this, s1, s2);
            if (job.IsCategorySync)
                return new CategoryMixJobView(job, this, s1, s2);
            if (job.JobType == MixJob.SyncType.CSV)
                return new CSVImportJobView(job, this, s1, s2);
            return new MixJobView(job, this, s1, s2);
        }

        /// <summary>
        /// Adds the view of a new service connection
        /// </summary>
        public void AddJobView(ExchangeServiceAccView serviceview)
        {
            ServiceAccounts.Add(serviceview);
            IsDirty = true;
        }

        /// <summary>
        /// The service connection of that name, also while the configuration is still loading
        /// </summary>
        public ExchangeServiceAccView GetServiceFromName(string servicename)
        {
            // Matches on Serviceid; if two services share an id, the first one wins.
            ExchangeServiceAccView view = ServiceAccounts.FirstOrDefault(x => x.Serviceid == servicename);
            if (view != null)
                return view;
            ExchangeServiceAcc acc = UninitializedServiceAccounts.FirstOrDefault(x => x.Serviceid == servicename);
            // This view is not added to ServiceAccounts, so each call for a waiting account
            // returns a new object.
            return acc == null ? null : new ExchangeServiceAccView(acc, this, false);
        }

        /// <summary>
        /// The status bar shows busy while any job is busy
        /// </summary>
        public void CheckJobIntermediateState()
        {
            // Uses a snapshot of the jobs. With no jobs the result is false.
            ProgressIsIntermediate = Syncjobs.ToList().Any(j => j.ProgressIsIntermediate);
        }

        /// <summary>
        /// Exports the configuration as an Excel table, lets the user edit it and imports it again (not saved until Save)
        /// </summary>
        public void EditInExcel()
        {
            EditinExcel excel = new EditinExcel();
            excel.exportToExcel(Syncjobs.Select(j => j.GetMixJob()).ToList(), ServiceAccounts.Select(s => s.GetServiceAcc()).ToList());
            // Unless the user answers Yes, nothing is read back and the current views stay as they
            // are.
            if (MessageBox.Show(Properties.Resources.txt_EditInExcel, "Excel", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            ProgressManager pm = new ProgressManager();
            excel.ImportFromExcel(pm);
            pm.EndWaiting();
            // An import that yields neither services nor jobs leaves the configuration as it is,
            // instead of clearing everything.
            if (excel.edited_services.Count == 0 && excel.edited_mixjobs.Count == 0)
                return;
            // the table holds the folder paths, not the folder ids: a job whose paths are unchanged keeps its ids
            foreach (MixJob job in excel.edited_mixjobs)
            {
                // Jobs are matched on SMixJobID. A new id, or a changed path, leaves that side's
                // folder id as imported.
                IMixJobView old = Syncjobs.FirstOrDefault(j => j.SMixJobID == job.SMixJobID);
                if (old != null && old.FolderPath1 == job.FolderPath1)
                    job.FolderUniqueId1 = old.FolderUniqueId1;
                if (old != null && old.FolderPath2 == job.FolderPath2)
                    job.FolderUniqueId2 = old.FolderUniqueId2;
            }
            // Every view is replaced. Initialize builds the new ones from the imported objects and
            // empties the Uninitialized lists again.
            ServiceAccounts.Clear();
            Syncjobs.Clear();
            UninitializedServiceAccounts.AddRange(excel.edited_services);
            UninitializedSyncjobs.AddRange(excel.edited_mixjobs);
            Initialize();
            IsDirty = true;
        }
    }
}
