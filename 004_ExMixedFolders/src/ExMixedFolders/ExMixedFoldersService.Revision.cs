using System;
using ExMixedFolders.FolderStructure;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService
    {
        /// <summary>
        /// The revision of a job (ProcessJobs): the items of its two folders go into &lt;DBDataPath&gt;\&lt;job id&gt;.db;
        /// with RemoveDuplicates 1 (2) the newer of two equal contacts or appointments of folder 1 (2) is deleted.
        /// </summary>
        private static void RevisionJob(MixJob job, string mandant)
        {
            // Both accounts are looked up again on every revision, so a job whose connections were
            // dropped meanwhile is skipped.
            ExchangeServiceAcc account1 = (ExchangeServiceAcc)GetServiceAccount1(job);
            ExchangeServiceAcc account2 = (ExchangeServiceAcc)GetServiceAccount2(job);
            // Without two connected accounts and both folder ids there is nothing to compare, so
            // the job is skipped and nothing is logged.
            if (account1 == null || account2 == null || !IsServiceConnected(account1) || !IsServiceConnected(account2)
                || job.FolderId1 == null || job.FolderId2 == null)
                return;
            try
            {
                PropertySet properties = new PropertySet(BasePropertySet.IdOnly, ((KnownExtendedProperties)GetKnownExtendedProperties()).PidTagAttributeHidden,
                    FolderSchema.DisplayName, FolderSchema.ChildFolderCount, FolderSchema.ParentFolderId, FolderSchema.TotalCount, FolderSchema.FolderClass);
                // Both folders are bound with the same property set, so the two sides of the
                // revision carry the same fields.
                Folder folder1 = FolderBind((ExchangeService)InvokeServiceHelper(account1.Service), job.FolderId1, properties, "");
                Folder folder2 = FolderBind((ExchangeService)InvokeServiceHelper(account2.Service), job.FolderId2, properties, "");
                Revision revision = new Revision(folder1, folder2, GetRemoveDuplicates(job));
                // The entry count is logged only when CreateJobRevision reports success.
                if (CreateJobRevision(revision, mandant, job.SMixJobID, job.SyncSubfolders))
                    Logger.LogInfo(job.SMixJobID, string.Format("Revision: {0} entries in {1}{2}.db",
                        GetRevisionDataCount(revision.ExportRevisionData()), ResolveDBDataPath(mandant), job.SMixJobID));
            }
            catch (Exception ex)
            {
                // A failed bind or revision is logged with its whole message chain and not
                // rethrown, so the caller's loop goes on.
                Logger.LogError(job.SMixJobID, "Revision failed: " + GetExceptionMessageChain(ex));
            }
        }
    }
}
