/*
 * Holds settable values describing one item and its folder; there is no logic or validation here.
 */
namespace ExMixedFolders.FolderStructure
{
    public class RecoverData
    {

        public string Subject { get; set; }

        public string ItemId { get; set; }

        /// <summary>
        /// No range is enforced, so any int, including zero or negative, is accepted.
        /// </summary>
        public int Level { get; set; }

        public string FolderName { get; set; }

        public string FolderPath { get; set; }

        public string FolderClass { get; set; }

    }
}
