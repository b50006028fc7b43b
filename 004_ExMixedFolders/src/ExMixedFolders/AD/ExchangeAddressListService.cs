using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace ExMixedFolders.AD
{
    /// <summary>The directory server of an account (its domain) and the naming context below which its objects lie.</summary>
    public class LdapServer
    {
        public LdapServer(string server)
        {
            Server = server;
        }

        public string Server { get; private set; }

        public object RootNamingContext
        {
            get
            {
                // Reads the server's RootDSE and prefers rootDomainNamingContext, then
                // defaultNamingContext, then the first of namingContexts; "" when none of them has
                // a value.
                using (DirectoryEntry rootDse = new DirectoryEntry("LDAP://" + Server + "/RootDSE"))
                {
                    foreach (string name in new[] { "rootDomainNamingContext", "defaultNamingContext", "namingContexts" })
                        if (rootDse.Properties.Contains(name) && rootDse.Properties[name].Count > 0)
                            return rootDse.Properties[name][0];
                }
                return "";
            }
        }
    }

    /// <summary>
    /// Exchange's address lists as the directory keeps them: objects of class addressBookContainer (the global ones
    /// below "CN=All Global Address Lists"); an entry belongs to a list when its showInAddressBook names the list.
    /// </summary>
    public class ExchangeAddressListService
    {
        private readonly string server;
        private readonly string searchbase;

        public ExchangeAddressListService(string server, string searchbase)
        {
            this.server = server;
            this.searchbase = searchbase;
        }

        public IEnumerable<AddressList> GetAllAddressLists()
        {
            // displayName falls back to cn when it is missing, so a list without a display name
            // still gets a name.
            return Search("(objectClass=addressBookContainer)", "distinguishedName", "displayName", "cn")
                .Select(r => new AddressList(this, Value(r, "displayName") ?? Value(r, "cn"), Value(r, "distinguishedName")))
                .ToList();
        }

        public IEnumerable<AddressList> GetGlobalAddressLists()
        {
            // The leading comma makes this match only lists below the "All Global Address Lists"
            // container, never the container itself, since its own DN begins with that CN.
            return GetAllAddressLists().Where(l => l.DistinguishedName.ToLowerInvariant().Contains(",cn=all global address lists,")).ToList();
        }

        internal IEnumerable<SearchResult> Search(string filter, params string[] properties)
        {
            // An empty searchbase binds to the server's default naming context.
            using (DirectoryEntry root = new DirectoryEntry("LDAP://" + server + (string.IsNullOrEmpty(searchbase) ? "" : "/" + searchbase)))
            using (DirectorySearcher searcher = new DirectorySearcher(root, filter, properties, SearchScope.Subtree))
            {
                // A page size makes the search paged, so more results come back than one
                // server-side size limit would allow.
                searcher.PageSize = 500;
                // The results are copied into a list before the collection is disposed at the end
                // of the using.
                using (SearchResultCollection results = searcher.FindAll())
                    return results.Cast<SearchResult>().ToList();
            }
        }

        private static string Value(SearchResult result, string name)
        {
            return result.Properties.Contains(name) && result.Properties[name].Count > 0 ? result.Properties[name][0].ToString() : null;
        }
    }

    public class AddressList
    {
        private readonly ExchangeAddressListService service;

        internal AddressList(ExchangeAddressListService service, string name, string distinguishedName)
        {
            this.service = service;
            Name = name;
            DistinguishedName = distinguishedName;
        }

        public string Name { get; private set; }
        public string DistinguishedName { get; private set; }

        public IEnumerable<SearchResult> GetMembers()
        {
            // The DN is escaped because parentheses, asterisks and backslashes in it would
            // otherwise change the filter.
            return service.Search("(showInAddressBook=" + AdQueries.EscapeLdapFilterValue(DistinguishedName) + ")", "distinguishedName");
        }
    }
}
