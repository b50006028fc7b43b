/*
 * Serves every text as a static property that returns a fixed English literal. The class keeps no
 * state apart from Culture, and no text property reads Culture, so setting it changes none of
 * them. Texts containing {0}, {1} or {2} are composite format strings for String.Format.
 */
namespace ExMixedFolders.Properties
{
    // The texts of the service (status lines sent to the configuration window, error mail, revision, log).
    public class Resources
    {
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, and the internal constructor stops code outside the assembly
        /// from creating an instance.
        /// </summary>
        internal Resources()
        {
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Takes two arguments: String.Format(ErrorMailSubject, "Job1", "SRV1") gives
        /// "ExMixedFolders service Job1 on SRV1: errors". Given only one argument, String.Format
        /// throws a FormatException.
        /// </summary>
        public static string ErrorMailSubject { get { return "ExMixedFolders service {0} on {1}: errors"; } }
        public static string ErrorMailSentError { get { return "Error mail could not be sent"; } }
        public static string FileExtensionZip { get { return ".zip"; } }
        /// <summary>
        /// Has three placeholders: with "Inbox", "Calendar" and "timeout" it reads "Error
        /// synchronising Inbox and Calendar: timeout".
        /// </summary>
        public static string API_Error1 { get { return "Error synchronising {0} and {1}: {2}"; } }
        public static string StatsNotJetImplemented { get { return "n/a"; } }
        public static string Job { get { return "Job"; } }
        public static string LastSync { get { return "Last sync"; } }
        public static string SyncStatus { get { return "Sync status"; } }
        public static string CurrentSyncState { get { return "Current state"; } }
        /// <summary>
        /// Each ...Info text is the longer description paired with the short label of the same
        /// stem, such as CurrentSyncState and CurrentSyncStateInfo just above.
        /// </summary>
        public static string CurrentSyncStateInfo { get { return "The current state of the job"; } }
        public static string timeSince { get { return "Time since last sync"; } }
        public static string timeLeft { get { return "Time left"; } }
        public static string changes_hour { get { return "Changes/hour"; } }
        public static string changes_hourInfo { get { return "Changes per hour of the last sync"; } }
        public static string changesSum { get { return "Changes"; } }
        public static string changesSumInfo { get { return "Changes since the service started"; } }
        public static string TransferedMBS { get { return "Transferred MB"; } }
        public static string TransferedMBSInfo { get { return "Megabytes transferred since the service started"; } }
        public static string FolderPairs { get { return "Folder pairs"; } }
        public static string FolderPairsInfo { get { return "Number of synchronised folder pairs"; } }
        public static string RevisionsjobsInfo { get { return "Number of revision jobs"; } }
        public static string leftFolder { get { return "Folder 1"; } }
        public static string rightFolder { get { return "Folder 2"; } }
        public static string leftCount { get { return "Items 1"; } }
        public static string rightCount { get { return "Items 2"; } }
        /// <summary>
        /// leftCount1 and rightCount1 are longer labels than leftCount and rightCount for the same
        /// counts, and each has its own Info text.
        /// </summary>
        public static string leftCount1 { get { return "Items in folder 1"; } }
        public static string leftCount1Info { get { return "Number of items in folder 1"; } }
        public static string rightCount1 { get { return "Items in folder 2"; } }
        public static string rightCount1Info { get { return "Number of items in folder 2"; } }
        public static string MaxDegreeOfParallelismInfo { get { return "Jobs running in parallel"; } }
        public static string subfolders2load { get { return "Subfolders to load"; } }
        public static string FilterActive { get { return "Filter active"; } }
        public static string Error { get { return "Error"; } }
        public static string Running { get { return "Running"; } }
        public static string LoadSubFolders { get { return "Loading subfolders"; } }
        public static string Ready { get { return "Ready"; } }
        /// <summary>
        /// birthdaySubject and birthdayBody return the same text, so a caller that uses both gets
        /// "Birthday" twice.
        /// </summary>
        public static string birthdaySubject { get { return "Birthday"; } }
        public static string birthdayBody { get { return "Birthday"; } }
        public static string weddingAnniversary { get { return "Wedding anniversary"; } }
        public static string Revision_Folder { get { return "Folder"; } }
        public static string Revision_SyncError { get { return "Sync error"; } }
        public static string Revision_HABException { get { return "The address book (HAB) could not be read"; } }
        /// <summary>
        /// Has one placeholder: with "Report" it reads "Revision: 'Report' was deleted in the other
        /// folder". The appointment variant below works the same way.
        /// </summary>
        public static string Revision_ElementDeletedInOtherFolder { get { return "Revision: '{0}' was deleted in the other folder"; } }
        public static string Revision_AppointmentDeletedInOtherFolder { get { return "Revision: appointment '{0}' was deleted in the other folder"; } }
    }
}
