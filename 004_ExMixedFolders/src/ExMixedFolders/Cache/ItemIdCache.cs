namespace ExMixedFolders.Cache
{
    /// <summary>The ids of one item in folder 1 and its copy in folder 2 (kept by ItemIdCacheManager).</summary>
    public class ItemIdCache
    {
        public string ItemId1 { get; set; }
        public string ItemId2 { get; set; }

        public ItemIdCache(string itemId1, string itemId2)
        {
            ItemId1 = itemId1;
            ItemId2 = itemId2;
        }
    }
}
