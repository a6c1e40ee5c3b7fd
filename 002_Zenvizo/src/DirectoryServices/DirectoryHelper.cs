/*
 * Authenticates users and reads their group memberships, either against the machine's domain over
 * LDAP or against local accounts through the WinNT provider. The domain and local root entries are
 * built lazily with double-checked locking on one shared lock, and are forced to bind before being
 * cached. The authenticate methods return nothing on success and throw when binding with the given
 * credentials fails. The info methods strip any "DOMAIN\" prefix, find the user, and join the
 * group names with '|' into a DirectoryUserInfos, or return null if no user is found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using System.Collections;

namespace Zenvizo.DirectoryServices
{
    public static class DirectoryHelper
    {
        private static DirectoryEntry domainRoot;
        private static DirectoryEntry localRoot;
        /// <summary>
        /// This single lock guards the lazy creation of both cached roots.
        /// </summary>
        private static object padLock = "For locking";

        #region Active directory commands

        private static DirectoryEntry GetDomainRoot()
        {
            // The outer check skips the lock once the root exists. The inner check stops two
            // waiting threads from both building it.
            if (domainRoot == null)
            {
                lock (padLock)
                {
                    if (domainRoot == null)
                    {
                        var domain = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
                        string[] domainParts = domain.Split('.');
                        StringBuilder builder = new StringBuilder();
                        builder.Append("LDAP://");
                        foreach (var part in domainParts)
                        {
                            builder.AppendFormat("DC={0},", part);
                        }
                        builder.Remove(builder.Length - 1, 1);

                        var root = new DirectoryEntry(builder.ToString());
                        // Reading NativeObject binds now, so a bad path throws here instead of on
                        // first use, and only a bound root is kept.
                        var nativeObject = root.NativeObject;
                        domainRoot = root;
                    }
                }
            }
            return domainRoot;
        }

        private static DirectoryEntry GetLocalRoot()
        {
            if (localRoot == null)
            {
                lock (padLock)
                {
                    if (localRoot == null)
                    {
                        // Binds to the local machine's account store. Like the domain root, it is
                        // kept only after binding succeeds.
                        var root = new DirectoryEntry("WinNT://.");
                        var nativeObject = root.NativeObject;
                        localRoot = root;
                    }
                }
            }
            return localRoot;
        }

        public static void AuthenticateDomainUser(string username, string password)
        {
            // Reuses the domain root's path with the caller's credentials. Reading NativeObject
            // forces a bind, which throws when the credentials are rejected.
            using (DirectoryEntry entry = new DirectoryEntry(GetDomainRoot().Path, username, password, AuthenticationTypes.Secure))
            {
                var nativeObject = entry.NativeObject;
            }
        }

        public static void AuthenticateLocalUser(string username, string password)
        {
            // Enumerating children forces the bind with these credentials. The loop stops at the
            // first user, because only the bind matters.
            using (DirectoryEntry entry = new DirectoryEntry("WinNT://" + Environment.MachineName, username, password))
            {
                entry.Children.SchemaFilter.Clear();
                entry.Children.SchemaFilter.Add("User");
                foreach (DirectoryEntry dirEntry in entry.Children)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces each filter metacharacter with a backslash and two hex digits, so a user name
        /// cannot change the filter's structure. For example, "a*b" becomes "a\2ab".
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        public static DirectoryUserInfos GetDomainUserInfos(string username)
        {
            DirectoryUserInfos result = null;

            if (username.LastIndexOf("\\") >= 0)
            {
                username = username.Substring(username.LastIndexOf("\\") + 1);
            }

            StringBuilder groups = new StringBuilder();
            DirectoryEntry entry = GetDomainRoot();
            DirectorySearcher searcher = new DirectorySearcher(entry);
            string filterValue = EscapeLdapFilterValue(username);
            // Matches a user object by either its common name or its account name. FindOne returns
            // only the first hit.
            searcher.Filter = "(&(objectClass=user)(|(cn=" + filterValue + ")(SAMAccountName=" + filterValue + ")))";
            searcher.PropertiesToLoad.Add("MemberOf");
            searcher.PropertiesToLoad.Add("sAMAccountName");
            var user = searcher.FindOne();
            searcher.Dispose();
            if (user != null)
            {
                for (int i = 0; i < user.Properties["MemberOf"].Count; i++)
                {
                    string member = user.Properties["MemberOf"][i].ToString();
                    // For a value such as "CN=Admins,OU=Groups,DC=a,DC=b", the text between the
                    // first '=' and the first ',' gives "Admins".
                    string groupName = member.Substring(member.IndexOf("=")+1, member.IndexOf(",") - member.IndexOf("=")-1);
                    groups.AppendFormat("|{0}", groupName);
                }

                var ldapSplit = user.Path.Split('/')[2].Split(',');
                // The login is the account name, not the common name of the path.
                var userName = user.Properties["sAMAccountName"][0].ToString();
                var domainName = string.Empty;
                // Walks back from the last part while parts start with "DC=", overwriting each
                // time. For DC=a,DC=b, this reads "b", then "a", then stops at OU, leaving "a".
                for (int i = (ldapSplit.Length - 1); ldapSplit[i].StartsWith("DC="); i--)
                {
                    domainName = ldapSplit[i].Split('=')[1];
                }

                result = new DirectoryUserInfos("Kerberos",
                                                 domainName,
                                                 userName,
                                                 groups.ToString().TrimStart('|'));
            }
            return result;
        }

        public static DirectoryUserInfos GetLocalUserInfos(string username)
        {
            DirectoryUserInfos result = null;

            if (username.LastIndexOf("\\") >= 0)
            {
                username = username.Substring(username.LastIndexOf("\\") + 1);
            }
            StringBuilder groups = new StringBuilder();
            DirectoryEntry entry = GetLocalRoot();
            
            // This changes the filter on the shared cached root's children, restricting
            // enumeration to User entries.
            entry.Children.SchemaFilter.Clear();
            entry.Children.SchemaFilter.Add("User");

            foreach (DirectoryEntry user in entry.Children)
            {
                // Compares names case-insensitively across all local users, and the first match
                // wins.
                if (user.Name.ToUpperInvariant() == username.ToUpperInvariant())
                {
                    // Groups returns COM group objects. Each one is wrapped to read its path, and
                    // the name after the last '/' is kept, so ".../PC/Users" gives "Users".
                    foreach (object group in (IEnumerable)user.Invoke("Groups"))
                    {
                        using (DirectoryEntry groupEntry = new DirectoryEntry(group))
                        {
                            var path = groupEntry.Path;
                            var groupName = path.Substring(path.LastIndexOf("/") + 1);
                            groups.AppendFormat("|{0}", groupName);
                        }
                    }
                    result = new DirectoryUserInfos("NTLM",
                                                     Environment.MachineName,
                                                     user.Name,
                                                     groups.ToString().TrimStart('|'));
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
