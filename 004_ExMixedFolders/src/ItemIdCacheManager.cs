/*
 * Keeps an in-memory list of id pairs treated as unordered: adding skips a pair already stored in
 * either order, lookup returns an id's partner from the newest pair containing it, and removal
 * drops one pair per call. GetCache returns the live list, so callers' edits affect later lookups.
 */
using System.Collections.Generic;
using ExMixedFolders.Cache;

class ItemIdCacheManager
{
    List<ItemIdCache> itemIdCache;

    public ItemIdCacheManager()
    {
        itemIdCache = new List<ItemIdCache>();
    }

    public void CacheItemId(string id1, string id2)
    {
        bool exists = itemIdCache.Exists(c =>
        {
            if(c.ItemId1 == id1 && c.ItemId2 == id2)
                    return true;
            if(c.ItemId1 == id2 && c.ItemId2 == id1)
                    return true;			
            return false;
        });
        if (exists)
            return;

        itemIdCache.Add(new ItemIdCache(id1, id2));
    }

    public string GetSecondOppositeFirstCachedItemId(string id)
    {
        // FindLast makes the newest pair win, e.g. after (a,b) then (c,a), looking up a returns c.
        ItemIdCache cache = itemIdCache.FindLast(c => { return c.ItemId1 == id || c.ItemId2 == id; });
        bool match = cache != null;

        if (!match)
            return null;

        bool innerMatch = cache.ItemId1 == id;

        if (innerMatch)
            return cache.ItemId2;

        innerMatch = cache.ItemId2 == id;

        return innerMatch ? cache.ItemId1 : null;
    }

    public bool RemoveInclusion(string id)
    {
        // A pair holding the id first is removed before any holding it second, even an older one.
        ItemIdCache cache = itemIdCache.FindLast(c => { return c.ItemId1 == id; });
        bool match = cache != null;

        if (match)
        {
            itemIdCache.Remove(cache);
            return true;
        }

        cache = itemIdCache.FindLast(c => { return c.ItemId2 == id; });
        match = cache != null;

        if (match)
        {
            itemIdCache.Remove(cache);
            return true;
        }

        return false;
    }
    
    public List<ItemIdCache> GetCache()
    {
        return itemIdCache;
    }
}
