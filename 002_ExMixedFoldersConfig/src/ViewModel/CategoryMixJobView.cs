using ExMixedFolders;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// View of a category job: the category list of mailbox 1 merged into mailbox 2
    /// </summary>
    public class CategoryMixJobView : JobViewBase
    {
        public CategoryMixJobView(MixJob job, MainViewModel mainview) : base(job, mainview)
        {
        }

        public CategoryMixJobView(MixJob job, MainViewModel mainview, ExchangeServiceAccView serviceview1, ExchangeServiceAccView serviceview2)
            : base(job, mainview, serviceview1, serviceview2)
        {
        }

        public int CategorySyncInterval { get { return _job.CategorySyncInterval; } set { if (value != _job.CategorySyncInterval) { _job.CategorySyncInterval = value; Dirty("CategorySyncInterval"); } } }
    }
}
