/*
 * Holds the settings for pairing one folder on one Exchange connection with a folder on another,
 * plus public-folder flags, a link property and direction switches.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Collections.Concurrent;
namespace ExMixedFolders
{
    public class SyncObject
    {
        public ExchangeService service_from;
        public ExchangeService service_to;
        public FolderId folderId_from;
        public FolderId folderId_to;
        public bool folderFromIspublicFolder;
        public bool folderToIspublicFolder;
        /// <summary>
        /// Only the source side has an extended property definition; there is no matching field for
        /// the target.
        /// </summary>
        public ExtendedPropertyDefinition linkprop_from;
        public bool forceRightMirrorMode = false;
        public bool is_left_to_right = true;

    }
}
