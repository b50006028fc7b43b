// The string lookups the callers name whose definitions are missing: each returns the product's string with that id
// from the string table (gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18).
using StringTable = gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService
    {
        /// <summary>
        /// Every helper in this file forwards to the same table, so an id gives the same string
        /// whichever helper a caller uses. An unknown id throws KeyNotFoundException rather than
        /// returning null.
        /// </summary>
        internal static string GetResourceString(int id) => StringTable.vjR6Pk3o18(id);
    }

    public partial class MixJob
    {
        internal static string GetString(int id) => StringTable.vjR6Pk3o18(id);

        internal static class Strings
        {
            internal static string Get(int id) => StringTable.vjR6Pk3o18(id);
        }
    }
}

namespace Resources
{
    internal static class StringResources
    {
        internal static string GetString(int id) => StringTable.vjR6Pk3o18(id);
    }
}

namespace App.Subscriptions
{
    internal static class StringResources
    {
        internal static string GetString(int id) => StringTable.vjR6Pk3o18(id);
    }
}
