/*
 * Carries two folder names, a search key and an earlier id as public mutable strings for an event
 * about a meeting request; the constructor copies them without checks, so nulls pass through.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.ServiceProcess;
using Exception = System.Exception;
using System.Net.Http;
using System.Net.Http.Formatting;
using Word=DocumentFormat.OpenXml.Wordprocessing;
using A=DocumentFormat.OpenXml.Drawing;
using Humanizer;

namespace ExMixedFolders
{
    public class MeetingRequestEventArgs : EventArgs
    {
        public string sourcefolder;
        public string targetfolder; 
        public string searchkey;
        public string oldMixedFoldersID;
        /// <summary>
        /// Parameter order differs from field order, and since all four are strings, arguments
        /// passed in field order compile but land in the wrong fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MeetingRequestEventArgs(string searchkey, string oldMixedFoldersID, string sourcefolder, string targetfolder)
        {
            this.searchkey = searchkey;
            this.oldMixedFoldersID = oldMixedFoldersID;
            this.sourcefolder = sourcefolder;
            this.targetfolder = targetfolder;   
        }
    }
} // namespace: ExMixedFolders
