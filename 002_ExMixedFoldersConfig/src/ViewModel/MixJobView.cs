using ExMixedFolders;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// View of a sync (MIX) job: folder 1 and folder 2 kept in step in the job's direction
    /// </summary>
    public class MixJobView : JobViewBase
    {
        public MixJobView(MixJob job, MainViewModel mainview) : base(job, mainview)
        {
        }

        public MixJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2)
            : base(job, mainview, serviceview1, serviceview2)
        {
        }
    }
}
