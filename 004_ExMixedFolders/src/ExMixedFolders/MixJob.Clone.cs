using System.IO;
using System.Xml.Serialization;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        private static XmlSerializer cloneSerializer;

        /// <summary>
        /// A copy of the job's settings (what its job file holds) under a new id, without the sync state:
        /// the configuration window pastes and generates jobs with it
        /// </summary>
        public MixJob cloneAsNewJob(string newJobId)
        {
            if (cloneSerializer == null)
                cloneSerializer = new XmlSerializer(typeof(MixJob));
            MixJob job;
            using (StringWriter writer = new StringWriter())
            {
                cloneSerializer.Serialize(writer, this);
                using (StringReader reader = new StringReader(writer.ToString()))
                    job = (MixJob)cloneSerializer.Deserialize(reader);
            }
            job.SMixJobID = newJobId;
            job.UniquemixID = null;
            job.Syncdata1 = job.Syncdata2 = null;
            job.Subfoldersyncdata1 = job.Subfoldersyncdata2 = null;
            job.S_myOwnChangeKey1 = job.S_myOwnChangeKey2 = null;
            job.LastSyncTime = default(System.DateTime);
            job.Reset = true;
            return job;
        }
    }
}
