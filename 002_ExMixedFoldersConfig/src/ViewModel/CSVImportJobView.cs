/*
 * Adds to the shared job view the import file setting and a command that opens a file dialog for
 * it. A chosen file goes through ImportFile, so the job is changed and marked dirty only when the
 * path differs.
 */
using System.Windows.Input;
using ExMixedFolders;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// View of an import job: appointments or contacts from a CSV or .xlsx file into folder 2
    /// </summary>
    public class CSVImportJobView : JobViewBase
    {
        private readonly ICommand selectImportFile;

        public CSVImportJobView(MixJob job, MainViewModel mainview) : base(job, mainview)
        {
            // Both constructors build the same command; the second also starts the service
            // connections through the base.
            selectImportFile = new Command { ExecuteDelegate = x => SelectImportFileDialog() };
        }

        public CSVImportJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2)
            : base(job, mainview, serviceview1, serviceview2)
        {
            selectImportFile = new Command { ExecuteDelegate = x => SelectImportFileDialog() };
        }

        public ICommand SelectImportFile { get { return selectImportFile; } }

        /// <summary>
        /// Writes straight into the job and marks the configuration dirty only for a real change.
        /// </summary>
        public string ImportFile { get { return _job.ImportFile; } set { if (value != _job.ImportFile) { _job.ImportFile = value; Dirty("ImportFile"); } } }

        private void SelectImportFileDialog()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // Two filter entries: semicolon-separated CSV and .xlsx.
            dialog.Filter = "CSV (;)|*.csv|Excel|*.xlsx";
            // ShowDialog returns a nullable bool; cancel gives false, so ImportFile is left as it
            // was.
            if (dialog.ShowDialog() == true)
                ImportFile = dialog.FileName;
        }
    }
}
