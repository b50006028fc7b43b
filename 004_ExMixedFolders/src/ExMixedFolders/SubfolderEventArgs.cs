using System;

namespace ExMixedFolders
{
    // What a job tells the service about one of its subfolders (MixJob.MixSubfolders.cs raises it, ExMixedFoldersService.ConfiguratorEvents/SubfolderJobs/SubfolderUpdate.cs handle it).
    public class SubfolderEventArgs : EventArgs
    {
        public string idFolder1;
        public string idFolder2;
        public string foldername;
        public string subfolderfilenamepart;
        /// <summary>
        /// The constructor doesn't set retval, so it starts at 0. The other fields are stored as
        /// given, null included.
        /// </summary>
        public int retval;

        public SubfolderEventArgs(string idFolder1, string idFolder2, string foldername, string subfolderfilenamepart)
        {
            this.idFolder1 = idFolder1;
            this.idFolder2 = idFolder2;
            this.foldername = foldername;
            this.subfolderfilenamepart = subfolderfilenamepart;
        }
    }
}
