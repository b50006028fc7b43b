/*
 * Holds a side-by-side comparison of two folders, with paired 1 and 2 properties for folder id,
 * subject, item id, last modifier, modification text, item class and two integer counts. It also
 * carries an Error flag with Info text. It has no logic, only auto-properties and a parameterless
 * constructor.
 */
namespace ExMixedFolders.FolderStructure
{
    public class RevisionData
    {
        public string FolderId1 { get; set; }

        public string FolderId2 { get; set; }

        public string Subject1 { get; set; }

        public string Subject2 { get; set; }

        public string ItemId1 { get; set; }

        public string ItemId2 { get; set; }
        public string LastModifier1 { get; set; }

        public string LastModifier2 { get; set; }

        public string LastModication1 { get; set; }

        public string LastModication2 { get; set; }

        public string ItemClass1 { get; set; }

        public string ItemClass2 { get; set; }

        public string ExMixedFoldersID { get; set; }
        public bool Error { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// Unset counts stay zero, so an unfilled pair reads as matching.
        /// </summary>
        public int ExchangeItemCount1 { get; set; }

        public int ExchangeItemCount2 { get; set; }

        public int ItemCount1 { get; set; }

        public int ItemCount2 { get; set; }
        public string FolderName { get; set; }

        public RevisionData()
        {
        }
    }
}
