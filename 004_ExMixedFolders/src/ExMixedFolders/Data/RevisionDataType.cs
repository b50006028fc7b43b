namespace ExMixedFolders.Data
{
    /// <summary>
    /// Table of the revision database holding the items of the left and of the right folder
    /// (RevisionDB.insertLeftElem and insertRightElem both write clockworkV2)
    /// </summary>
    public static class RevisionDataType
    {
        public const string left = "clockworkV2";
        public const string right = "clockworkV2";
    }
}
