using ExMixedFoldersConfig.ViewModel;
using System;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// Provides Methods for the "MixJob"-View
    /// </summary>
    public interface IMixJobView
    {
        bool IsGAL { get; set; }

        string SelectedGALList { get; set; }

        string Category { get; set; }

        string DefaultItemType { get; set; }

        int Direction { get; set; }

        int GalSyncInterval { get; set; }

        string ErrorText { get; set; }

        bool FilterContactLinks { get; set; }

        bool FilterMeetingRequest { get; set; }

        bool FilterPrivate { get; set; }

        bool Folder1_valid { get; set; }

        bool Folder2_valid { get; set; }

        bool Visible { get; set; }

        string FolderPath1 { get; set; }

        string FolderPath2 { get; set; }

        string FolderUniqueId1 { get; set; }

        string FolderUniqueId2 { get; set; }

        /// <summary>
        /// Creates a new MixJob with the actual values of View
        /// </summary>
        ExMixedFolders.MixJob GetMixJob();

        string ImpersonationUser1 { get; set; }

        string ImpersonationUser2 { get; set; }

        bool Init(ExMixedFolders.ExchangeServiceAcc s1, ExMixedFolders.ExchangeServiceAcc s2);

        /// <summary>
        /// Initialiation of data
        /// </summary>
        void InitView(ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2, bool asynchron);

        bool IsAppointment { get; }

        bool IsAppointmentOrTask { get; }

        bool IsContact { get; }

        bool IsImpersonationEnabled1 { get; set; }

        bool IsImpersonationEnabled2 { get; set; }

        bool IsSubfolder { get; set; }

        bool IsTask { get; }

        bool Paused { get; set; }

        int Progress { get; set; }

        bool ProgressIsIntermediate { get; set; }

        string ProgressVisible { get; set; }

        bool RemoveReminders { get; set; }

        bool RemoveRemindersEnabled { get; set; }

        bool Reset { get; set; }

        /// <summary>
        /// Gets or sets the service name in text form 
        /// </summary>
        string Servicename1 { get; set; }

        /// <summary>
        /// Gets or sets the service name in text form 
        /// </summary>
        string Servicename2 { get; set; }

        string SMixJobID { get; set; }

        string StatusText { get; set; }

        string ElemCounts { get; set; }

    }
}
