/*
 * Resolves an Active Directory group by common name and returns the distinct mail addresses of its
 * user members. GetAllUsersFromGroup finds the group with a subtree search whose filter value
 * passes through EscapeLdapFilterValue. It then asks GetAllMemberValues for every member
 * distinguished name, binds each one and reads its mail. GetAllMemberValues reuses the same
 * searcher and changes its PropertiesToLoad while paging.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ExMixedFolders.AD
{
    public static class AdQueries
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetAllUsersFromGroup(string domain, string group)
        {
            var userList = new List<string>();
            var rootEntry = new DirectoryEntry("LDAP://" + domain);
            var ouSearcher = new DirectorySearcher("(&(objectClass=group)(cn=" + EscapeLdapFilterValue(group) + "))"); // Search essentially must find single group

            ouSearcher.SearchRoot = rootEntry;
            ouSearcher.SearchScope = SearchScope.Subtree;

            var result = ouSearcher.FindOne(); // Search essentially must find single group
            if (result == null)
                throw new ArgumentException(string.Format("Group {0} not found", group), "group");

            foreach (var memberPropertyName in result.Properties.PropertyNames)
            {
                // Large groups return members under a ranged name such as "member;range=0-1499"
                // instead of "member", so both forms are accepted.
                if (memberPropertyName.ToString() == "member" || memberPropertyName.ToString().StartsWith("member;range="))
                {
                    foreach (string memberDistinguishedName in GetAllMemberValues(ouSearcher, result, memberPropertyName.ToString()))
                    {
                        var userEntry = new DirectoryEntry("LDAP://" + domain + "/" + memberDistinguishedName.ToString()); // e.g. retrieve the user by LDAP query itself

                        // Only members whose objectClass contains user and that have an
                        // objectCategory are read; other members are skipped.
                        if (userEntry.Properties["ObjectClass"].Contains("user")
                            && userEntry.Properties["objectCategory"].Count > 0)
                        {
                            try
                            {
                                // Users with no mail attribute are skipped without a message; only
                                // a present but empty attribute is logged.
                                if (userEntry.Properties.Contains("mail"))
                                {
                                    if (userEntry.Properties["mail"].Count > 0)
                                        userList.Add(userEntry.Properties["mail"][0].ToString());
                                    else
                                        Console.WriteLine("User at path {0} does not have a valid email", userEntry.Path);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while reading one member is logged and the loop goes
                                // on with the next member.
                                Console.WriteLine(ex.Message);
                            }
                        }
                    }
                }
            }

            // Distinct drops an address that appears more than once, for example when several
            // members share it.
            return userList.Distinct().ToList();
        }

        internal static string EscapeLdapFilterValue(string value)
        {
            if (value == null)
                return string.Empty;
            // Backslash is replaced first so the backslashes added by the later replacements are
            // not escaped again; for example "a*b" becomes "a\2ab".
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        private static List<string> GetAllMemberValues(DirectorySearcher searcher, SearchResult result, string propertyName)
        {
            var members = new List<string>();
            while (true)
            {
                foreach (string value in result.Properties[propertyName])
                    members.Add(value);

                // A plain "member" attribute, or a range ending in "-*", is the last page.
                if (!propertyName.StartsWith("member;range=") || propertyName.EndsWith("-*"))
                    break;

                // For "member;range=0-1499" the text after the last dash is 1499, so next is 1500
                // and the next query asks for "member;range=1500-*".
                var next = int.Parse(propertyName.Substring(propertyName.LastIndexOf('-') + 1)) + 1;
                searcher.PropertiesToLoad.Clear();
                searcher.PropertiesToLoad.Add("member;range=" + next + "-*");
                result = searcher.FindOne();
                if (result == null)
                    break;

                // The server answers with the actual range it returned, such as
                // "member;range=1500-2999", and that name drives the next pass.
                propertyName = result.Properties.PropertyNames.Cast<object>().Select(n => n.ToString())
                    .FirstOrDefault(n => n.StartsWith("member;range="));
                if (propertyName == null)
                    break;
            }
            return members;
        }
    }
}
