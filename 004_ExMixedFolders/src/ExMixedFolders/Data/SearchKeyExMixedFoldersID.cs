/*
 * Pairs a search key string with an ExMixedFoldersID string in a settable holder.
 */
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.Data
{
    public class SearchKeyExMixedFoldersID
    {
        public string SearchKey { get; set; }
        public string ExMixedFoldersID { get; set; }

        /// <summary>
        /// Both properties stay null until assigned.
        /// </summary>
        public SearchKeyExMixedFoldersID()
        {
        }
    }
}
