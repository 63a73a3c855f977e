/*
 * Builds and runs LDAP searches against Exchange address lists and the global catalog, returning
 * raw AdEntry results. GetAddressLists finds the Exchange organisation through the configuration
 * naming context and lists the address book containers under one list type. GetAddressListsMembers
 * searches the global catalog for mail-enabled, visible users, optionally limited to one address
 * book. Both pass their searcher through ApplyFilterSettings, which turns QueryOptions into
 * paging, an OR filter, sorting and loaded attributes. The remaining helpers escape or clean
 * filter text and render GUIDs and SIDs as byte-escaped filter values.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineNex.Common.Windows.Domain
{
    public class QueryGlobalAddressList
    {
        public static List<AdEntry> GetAddressLists(ActiveDirectoryConnection connection, GlobalAddressListType gal, QueryOptions<ADProperty> opts)
        {
            string basePath;
            var lists = new List<AdEntry>();
            string sGALName;

            using (DirectoryEntry root = connection.GetLdapDirectoryEntry("RootDSE"))
            {
                // The configuration naming context is read from RootDSE, so the Exchange services
                // path needs no hard-coded forest name.
                basePath = string.Format("CN=Microsoft Exchange, CN=Services, {0}", root.Properties[ADProperty.CONFIGURTIONNAMINGCONTEXT.ToString()].Value);
            }

            using (DirectoryEntry exchangesearchroot = connection.GetLdapDirectoryEntry(basePath))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(exchangesearchroot, "(objectclass=msExchOrganizationContainer)"))
                {
                    sGALName = (string)searcher.FindOne().Properties[ADProperty.DISTINGUISHEDNAME.ToString()][0];
                }
            }

            // gal.ToString() supplies the leading relative name of the list container path, which
            // is joined to the organisation's distinguished name.
            string sGALCommon = gal.ToString() + ",CN=Address Lists Container, " + sGALName;

            using (DirectorySearcher searcher2 = new DirectorySearcher(connection.GetLdapDirectoryEntry(sGALCommon), "(objectClass=addressBookContainer)"))
            {
                // OneLevel returns only the direct child containers, not nested ones.
                searcher2.SearchScope = SearchScope.OneLevel;
                ApplyFilterSettings(searcher2, opts);

                using (SearchResultCollection result = searcher2.FindAll())
                {
                    foreach (SearchResult found in result)
                    {
                        var entry = AdEntry.FromSearchResult(found);
                        lists.Add(entry);
                    }
                }
            }

            return lists;
        }

        public static List<AdEntry> GetAddressListsMembers(ActiveDirectoryConnection connection,QueryOptions<ADProperty> opts,string addressBookPath=null)
        {
            var lists = new List<AdEntry>();

            // The first child of the global catalog root serves as the search base.
            DirectoryEntry path = connection.GetGCDirectoryEntry(string.Empty).Children.Cast<DirectoryEntry>().First();

            string sLDAPUserFilter = "";
            if (addressBookPath != null)
            {
                // The address book path is escaped, so any parentheses or asterisks in it match
                // literally.
                sLDAPUserFilter = string.Format("(showInAddressBook={0})",EscapeLdapFilterValue(addressBookPath));
            }

            string sLDAPFilter = "(&(objectclass=user)(mailnickname=*)(!msExchHideFromAddressLists=*)"+sLDAPUserFilter+")";
            using (DirectorySearcher searcher = new DirectorySearcher(path, @sLDAPFilter))
            {
                ApplyFilterSettings(searcher, opts);
                searcher.SearchScope = SearchScope.Subtree;

                using (SearchResultCollection result = searcher.FindAll())
                {
                    foreach (SearchResult found in result)
                    {
                        var entry = AdEntry.FromSearchResult(found);
                        lists.Add(entry);
                    }
                }
            }
            return lists;
        }

        /// <summary>
        /// Returns the outlook contact with the specified SID from the global address list.
        /// </summary>
        public static PrineNex.Common.Windows.Outlook.OutlookContact GetContactBySid(ActiveDirectoryConnection adc, string sid)
        {
            var opts = new QueryOptions<ADProperty>();

            var mapping = AdEntryConverter.OutlookContactMapping();
            opts.SelectProperties.AddRange(mapping.GetAllAdProperties());
         

            opts.FilterProperties.Add(mapping.GetAdProperty(k => k.Sid));
            // The SID becomes its byte-escaped binary form. WashLDAPFilter later leaves this
            // unchanged because it holds only backslashes and hex digits. For example, S-1-5-18
            // becomes \01\01\00\00\00\00\00\05\12\00\00\00.
            opts.FilterText = QueryGlobalAddressList.SidToAdString(new SecurityIdentifier(sid));

            var entries = GetAddressListsMembers(adc, opts);
            // Only the first matching entry is mapped; no match gives null.
            if (entries.Count > 0)
            {
                return mapping.MapEntry(entries[0]);
            }

            return null;
        }


        public static void ApplyFilterSettings(DirectorySearcher searcher, QueryOptions<ADProperty> options)
        {
            // Sets a non-positive page size and a zero offset to 1 on the options object itself,
            // then requests PageSize entries starting at Offset.
            if (options.UsePaging)
            {
                if (options.PageSize <= 0) options.PageSize = 1;
                if (options.Offset == 0) options.Offset = 1;
                searcher.VirtualListView = new DirectoryVirtualListView(0, options.PageSize - 1, options.Offset);
            }
            if (options.FilterProperties != null && 
                options.FilterProperties.Count > 0 && 
                !string.IsNullOrEmpty(options.FilterText))
            {
                // Builds an OR over all filter properties with the same cleaned text and ANDs it
                // with the searcher's filter. For example, filter (objectclass=user), properties
                // cn and mail, and text ab give (&(objectclass=user)(|(cn=ab)(mail=ab))).
                string f = @"(|";
                
                foreach(var p in options.FilterProperties)
                {
                    f += @"("+p.ToString()+"="+WashLDAPFilter(options.FilterText)+")";
                }
                f += @")";
                // The existing filter is wrapped in parentheses only when it does not already
                // start with one, so the combined filter stays valid.
                string existing = searcher.Filter.TrimStart().StartsWith("(") ? searcher.Filter : "(" + searcher.Filter + ")";
                searcher.Filter = @"(&" + existing + f + ")";
            }
      
            // Without a sort property, the sort falls back to NAME.
            searcher.Sort.PropertyName = (options.SortProperty ?? ADProperty.NAME).ToString();
            searcher.Sort.Direction = options.SortAscending ? SortDirection.Ascending : SortDirection.Descending;

            if (options.SelectProperties != null && options.SelectProperties.Count > 0)
            {
                foreach (ADProperty p in options.SelectProperties)
                {
                    searcher.PropertiesToLoad.Add(p.ToString());
                }

                // Values are loaded only when specific attributes are selected; otherwise
                // PropertyNamesOnly keeps whatever the searcher already had.
                searcher.PropertyNamesOnly = false;
            }
        }

        /// <summary>
        /// Removes all Characters out of the string that can be used for LDAP Injection. (alphanumerical only)
        /// </summary>
        public static string WashLDAPFilter(string query)
        {
            // Each run of characters other than ASCII letters, digits, asterisk and backslash
            // becomes one space, so "a(b)c" gives "a b c". The asterisk stays and still acts as a
            // wildcard in the filter.
            Regex r = new Regex("[^a-zA-Z0-9*\\\\]+", RegexOptions.Multiline | RegexOptions.Singleline);
            return r.Replace(query, " ");
        }

        /// <summary>
        /// Escapes backslash, asterisk, parentheses and NUL as a backslash plus two hex digits, one
        /// character at a time, so an escaped backslash is never escaped again. For example, "a*b"
        /// becomes "a\2ab". Null stays null.
        /// </summary>
        internal static string EscapeLdapFilterValue(string value)
        {
            if (value == null) return null;

            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
       
        /// <summary>
        /// Writes each byte of Guid.ToByteArray as a backslash and two hex digits, in the order the
        /// byte array gives them, so the first three groups come out byte-reversed.
        /// </summary>
        public static string GuidToAdString(Guid g)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in g.ToByteArray())
            {
                sb.Append(@"\" + b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces the same byte-escaped form from a SID's binary representation, for use as a
        /// filter value in objectSid matches.
        /// </summary>
        public static string SidToAdString(SecurityIdentifier g)
        {
            StringBuilder sb = new StringBuilder();
            var binarySid = new byte[g.BinaryLength];
            g.GetBinaryForm(binarySid, 0);

            foreach (byte b in binarySid)
            {
                sb.Append(@"\" + b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
