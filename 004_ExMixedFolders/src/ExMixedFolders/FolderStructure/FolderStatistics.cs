/*
 * Settable data holder pairing a folder name and item class with an IsLeft flag and a count kept
 * as text.
 */
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.FolderStructure
{
    public class FolderStatistics
    {
        public bool IsLeft { get; set; }
        public string Count { get; set; }

        public string Foldername { get; set; }
        public string ItemClass { get; set; }

        public FolderStatistics()
        {
        }
    }
}
