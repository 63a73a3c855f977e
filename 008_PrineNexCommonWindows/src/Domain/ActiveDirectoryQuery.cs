/*
 * Reads Active Directory user objects and maps them onto OutlookContact instances. Lookups by SID
 * or by account name bind to the domain with explicit credentials, run a one-result subtree search
 * and map the hit. The GetGlobalAddressList overloads all funnel into the seven-argument version,
 * which lists mail-enabled users not hidden from address lists, optionally as one sorted page.
 * Every path ends in GetContactByEntry, which reads attribute values from the bound DirectoryEntry
 * through two property readers and sets Type to "EX".
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Principal;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Domain
{
    public class ActiveDirectoryQuery
    {
        #region Public API

        public IOutlookContact GetContactBySid(NetworkCredential credentials, string sid)
        {
            return GetContactBySidOrUserName(credentials, sid, null);
        }

        public IOutlookContact GetContactByUserName(NetworkCredential credentials, string userName)
        {
            return GetContactBySidOrUserName(credentials, null, userName);
        }

        /// <summary>
        /// Returns null on every failure, because any exception is swallowed, including one from a
        /// null credentials argument. A search with no hit also gives null.
        /// </summary>
        private IOutlookContact GetContactBySidOrUserName(NetworkCredential credentials, string sid = null, string userName = null)
        {
            try
            {
                sid = String.IsNullOrEmpty(sid) ? String.Empty : string.Format(@"/<SID={0}>", sid);
                var domainEntry = new DirectoryEntry(string.Format(@"LDAP://{0}{1}", credentials.Domain, sid),
                                                     credentials.UserName, credentials.Password);

                using (DirectorySearcher searcher = new DirectorySearcher(domainEntry))
                {
                    DirectoryEntry ent = new DirectoryEntry(searcher.SearchRoot.Path);

                    // The account name is escaped before it goes into the filter. With no name,
                    // the searcher keeps its default filter and FindOne returns the first object
                    // in cn order.
                    if (!string.IsNullOrEmpty(userName))
                        searcher.Filter = "(SAMAccountName=" + QueryGlobalAddressList.EscapeLdapFilterValue(userName) +")";

                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.PropertiesToLoad.Add("cn");
                    searcher.PropertiesToLoad.Add("objectSid");
                    searcher.PropertiesToLoad.Add("legacyExchangeDN");
                    searcher.PropertiesToLoad.Add("displayName");
                    searcher.PropertiesToLoad.Add("mail");

                    // Only attribute names come back in the search result; the values are read
                    // later from the DirectoryEntry that GetContactByEntry receives.
                    searcher.PropertyNamesOnly = true;

                    searcher.Sort.Direction = SortDirection.Ascending;
                    searcher.Sort.PropertyName = "cn";

                    SearchResult result = searcher.FindOne();

                    if (result != null)
                    {
                        IOutlookContact user = GetContactByEntry(result.GetDirectoryEntry());
                        if (user != null)
                        {
                            return user;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Null input gives null. Otherwise each contact gets a fresh random EntryId, so two calls
        /// for the same object never share one.
        /// </summary>
        internal OutlookContact GetContactByEntry(DirectoryEntry directoryEntry)
        {
            OutlookContact user = null;
            if (directoryEntry != null)
            {
                user = new OutlookContact();
                user.CompanyName = GetPropertyValue(directoryEntry, "company");
                user.Country = GetPropertyValue(directoryEntry, "co");
                user.Department = GetPropertyValue(directoryEntry, "department");
                user.DisplayName = GetPropertyValue(directoryEntry, "displayName");
                user.Email = GetPropertyValue(directoryEntry, "mail");
                user.Fax = GetPropertyValue(directoryEntry, "facsimileTelephoneNumber");
                user.FirstName = GetPropertyValue(directoryEntry, "givenName");
                user.Initials = GetPropertyValue(directoryEntry, "initials");
                user.LastName = GetPropertyValue(directoryEntry, "sn");
                user.Location = GetPropertyValue(directoryEntry, "l");
                user.Mobile = GetPropertyValue(directoryEntry, "mobile");
                user.Name = GetPropertyValue(directoryEntry, "cn");
                user.Notes = GetPropertyValue(directoryEntry, "info");
                user.Pager = GetPropertyValue(directoryEntry, "pager");
                user.Phone = GetPropertyValue(directoryEntry, "telephoneNumber");
                user.Sid = GetPropertyValue(directoryEntry, "objectSid");
                user.Street = GetPropertyValue(directoryEntry, "streetAddress");
                user.Title = GetPropertyValue(directoryEntry, "title");
                user.Zip = GetPropertyValue(directoryEntry, "postalCode");
                user.Address = GetPropertyValue(directoryEntry, "legacyExchangeDN");
                user.Image = GetPropertyBitmapValue(directoryEntry, ActiveDirectoryQueryProperties.THUMBNAILPHOTO_FIELDNAME);
                user.EntryId = Guid.NewGuid().ToString();

                // DisplayName is reassigned several times and the last applicable step wins. The
                // displayName attribute takes precedence. Otherwise the entry Name, or
                // sAMAccountName when Name is empty, is prefixed with the local machine name; if a
                // Fullname property exists, the result is wrapped after it. For example, machine
                // PC01, Name jdoe and Fullname J Doe give "J Doe (PC01\jdoe)".
                user.DisplayName = directoryEntry.Name;
                if (string.IsNullOrEmpty(user.DisplayName))
                {
                    user.DisplayName = GetPropertyValue(directoryEntry, "sAMAccountName");
                }

                // Falls back to the mail address when legacyExchangeDN is empty.
                if (string.IsNullOrEmpty(user.Address))
                {
                    user.Address = user.Email;
                }

                if (directoryEntry.Properties.Contains("displayName"))
                {
                    user.DisplayName = directoryEntry.Properties["displayName"].Value.ToString();
                }
                else
                {
                    user.DisplayName = Environment.MachineName + @"\" + user.DisplayName;
                    if (directoryEntry.Properties.Contains("Fullname"))
                    {
                        user.DisplayName = directoryEntry.Properties["Fullname"].Value.ToString() + " (" + user.DisplayName + ")";
                    }
                }
                
                user.Type = "EX";
            }
            return user;
        }

        /// <summary>
        /// Returns an empty string, never null, when the entry, the property or its value is
        /// missing.
        /// </summary>
        private string GetPropertyValue(DirectoryEntry directoryEntry, string property)
        {
            if (directoryEntry != null
                && directoryEntry.Properties[property] != null
                && directoryEntry.Properties[property].Value != null)
            {
                //Special binary case:
                if (directoryEntry.Properties[property].Value.GetType() == typeof (Byte[]))
                {
                    // Any byte array value is read as a binary SID starting at offset 0 and
                    // returned in S-1-... string form, which is how objectSid becomes a readable
                    // Sid.
                    return new SecurityIdentifier((byte[]) directoryEntry.Properties[property].Value, 0).ToString();
                }

                return directoryEntry.Properties[property].Value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the raw bytes only when the value is a byte array. Anything else, or a missing
        /// value, gives null, so Image is null for entries without a photo.
        /// </summary>
        private byte[] GetPropertyBitmapValue(DirectoryEntry directoryEntry, string property)
        {
            if (directoryEntry != null
                && directoryEntry.Properties[property] != null
                && directoryEntry.Properties[property].Value != null)
            {
                if (directoryEntry.Properties[property].Value.GetType() == typeof (Byte[]))
                {

                    return (Byte[]) directoryEntry.Properties[property].Value;
                }
            }
            return null;
        }

        /// <summary>
        /// With no sort direction given, the seven-argument overload sorts descending by cn and
        /// does not page.
        /// </summary>
        public List<IOutlookContact> GetGlobalAddressList(string domain)
        {
            return GetGlobalAddressList(domain, null, null);
        }

        /// <summary>
        /// This overload always pages, because pageSize and offset arrive as values; the
        /// seven-argument overload turns them into the view window.
        /// </summary>
        public List<IOutlookContact> GetGlobalAddressList(string domain, int pageSize, int offset, bool sortAscending, string sortByFieldName)
        {
            return GetGlobalAddressList(domain, null, null, pageSize, offset, sortAscending, sortByFieldName);
        }

        /// <summary>
        /// Passes the credentials' domain, user name and password on; a null credentials argument
        /// throws here.
        /// </summary>
        public List<IOutlookContact> GetGlobalAddressList(NetworkCredential credentials)
        {
            return GetGlobalAddressList(credentials.Domain, credentials.UserName, credentials.Password);
        }

        /// <summary>
        /// Retrieves all outlook contacts of the domain from the Active directory.
        /// </summary>
        public List<IOutlookContact> GetGlobalAddressList(string domain, string username, string password)
        {
            return GetGlobalAddressList(domain, username, password, null, null, null, null);
        }

        /// <summary>
        /// Retrieves all outlook contacts of the domain from the Active directory.
        /// </summary>
        public List<IOutlookContact> GetGlobalAddressList(string domain, string username, string password, int? pageSize, int? offset, bool? sortAscending, string sortByFieldName)
        {
            // The paging window starts at target offset skip and returns 0 entries before it and
            // end entries after it. For example, pageSize 50 and offset 101 give end 49 and skip
            // 101, which selects entries 101 to 150 in sort order. A pageSize or offset that is
            // null, zero or negative is treated as 1.
            int start = 0, end, skip;
            SortDirection sortschema;
            string fieldname;

            const string DEFAULT_SORT_FIELD_NAME = "cn";

            end = (pageSize > 0 ? pageSize.Value : 1) - 1;
            skip = (offset > 0 ? offset.Value : 1);

            // Only an explicit true sorts ascending; null and false both sort descending.
            sortschema = sortAscending == true ? SortDirection.Ascending : SortDirection.Descending;
            fieldname = sortByFieldName ?? DEFAULT_SORT_FIELD_NAME;

            var outlookContacts = new List<IOutlookContact>();

            string sLDAPConnection = string.Format("LDAP://{0}", domain);

            DirectoryEntry rootEntry;

            // Explicit credentials are used only when both user name and password are non-empty;
            // otherwise the bind uses the current Windows identity.
            if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
            {
                rootEntry = new DirectoryEntry(sLDAPConnection, username, password);
            }
            else
            {
                rootEntry = new DirectoryEntry(sLDAPConnection);
            }

            using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
            {
                using (DirectoryEntry ent = new DirectoryEntry(searcher.SearchRoot.Path))
                {
                    // Matches mail-enabled users (mailnickname set) that are not flagged as hidden
                    // from address lists.
                    searcher.Filter = "(&(objectclass=user)(mailnickname=*)(!msExchHideFromAddressLists=*))";
                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.PropertiesToLoad.Add("company");
                    searcher.PropertiesToLoad.Add("cn"); // first name + lastname
                    searcher.PropertiesToLoad.Add("mail"); //smtp
                    searcher.PropertiesToLoad.Add("displayName");
                    // The virtual list view is set only when both values are present. Together
                    // with Sort, it makes the server return just the requested slice.
                    if (pageSize.HasValue && offset.HasValue)
                        searcher.VirtualListView = new DirectoryVirtualListView(start, end, skip);
                    searcher.PropertyNamesOnly = true;
                    searcher.Sort.Direction = sortschema;
                    searcher.Sort.PropertyName = fieldname;

                    foreach (SearchResult resEnt in searcher.FindAll())
                    {
                        // Each result's DirectoryEntry is disposed once GetContactByEntry has read
                        // it.
                        using (DirectoryEntry objResult = resEnt.GetDirectoryEntry())
                        {
                            IOutlookContact user = GetContactByEntry(objResult);
                            if (user != null)
                            {
                                outlookContacts.Add(user);
                            }
                        }
                    }

                    return outlookContacts;
                }
            }
        }
        #endregion

    }
}
