using ExMixedFolders;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// View of a GAL job: the contacts of an address list written into contact folder 2
    /// </summary>
    public class GalMixJobView : JobViewBase
    {
        public GalMixJobView(MixJob job, MainViewModel mainview) : base(job, mainview)
        {
        }

        public GalMixJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2)
            : base(job, mainview, serviceview1, serviceview2)
        {
        }

        protected override string FolderClassFilter(int side)
        {
            return "IPF.Contact";
        }
    }
}
