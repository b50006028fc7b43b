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
            var ouSearcher = new DirectorySearcher("(&(objectClass=group)(cn=" + group + "))"); // Search essentially must find single group

            ouSearcher.SearchRoot = rootEntry;
            ouSearcher.SearchScope = SearchScope.Subtree;

            var result = ouSearcher.FindOne(); // Search essentially must find single group

            foreach (var memberPropertyName in result.Properties.PropertyNames)
            {
                if (memberPropertyName.ToString() == "member" || memberPropertyName.ToString().StartsWith("member;range="))
                {
                    foreach (string memberDistinguishedName in result.Properties[memberPropertyName.ToString()])
                    {
                        var userEntry = new DirectoryEntry("LDAP://" + domain + "/" + memberDistinguishedName.ToString()); // e.g. retrieve the user by LDAP query itself

                        if (userEntry.Properties["ObjectClass"].Contains("user")
                            && userEntry.Properties["objectCategory"].Count > 0)
                        {
                            try
                            {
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
                                Console.WriteLine(ex.Message);
                            }
                        }
                    }
                }
            }

            return userList.Distinct().ToList();
        }
    }
}
