/*
 * Looks up a directory user by mail address or x400Address and exposes the result as a
 * never-authenticated IIdentity. A constructor fixes the lookup key and takes a server alias from
 * the text after '@'. The first read of UserSid or Name goes through ResultProperties, which calls
 * GetSearchResult and caches the property collection it returns. GetSearchResult runs the same
 * search against the alias server and the current user's domain at once and prefers the one that
 * answered first. Static members build random SIDs and query the current domain on the IQAppDomain
 * background invoker, discarding the outcome.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Net.Mail;
using System.Security.Principal;
using System.Text;
using System.Xml.Serialization;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Security
{
    /// <summary>
    /// After construction the lookup key never changes; directory data is fetched on first demand
    /// and kept in plain fields, with no locking around them.
    /// </summary>
    public class IQIdentity : IIdentity
    {
        private SecurityIdentifier _sid;
        private string _name;

        public virtual SecurityIdentifier UserSid
        {
            get
            {
                // Only a null field triggers work. A missing objectSID leaves _sid null, so every
                // later read checks again, and searches the directory again while ResultProperties
                // is still null.
                if (null == _sid)
                {
                    ResultPropertyCollection properties = ResultProperties;
                    if (properties != null)
                    {
                        ResultPropertyValueCollection values = ResultProperties["objectSID"];
                        if (0 < values.Count)
                        {
                            // The attribute's first value is read as the binary SID form, starting
                            // at offset 0.
                            _sid = new SecurityIdentifier(values[0] as byte[], 0);
                        }
                    }
                }
                return _sid;
            }
        }

        private ResultPropertyCollection _resultProperties;

        private ResultPropertyCollection ResultProperties
        {
            get
            {
                // Only a non-null collection is cached. When GetSearchResult finds nothing, the
                // field stays null and the next read repeats the whole search, including its wait.
                if (_resultProperties==null)
                {
                    SearchResult result = GetSearchResult();
                    if (result != null)
                    {
                        _resultProperties = result.Properties;
                    }
                }
                return _resultProperties;
            }
        }

        private string _exchangeServerAlias;
        public string ExchangeServerAlias
        {
            get { return _exchangeServerAlias; }
        }

        private string _x400Address;
        public string X400Address
        {
            get { return _x400Address; }
        }

        private string _userPrincipalName;
        public string UserPrincipalName
        {
            get
            {
                return _userPrincipalName;
            }
        }

        /// <summary>
        /// The full address becomes UserPrincipalName and the mail search key, and the text after
        /// the first '@' becomes the alias, so "a@b" yields "b". An address without '@' is used
        /// whole as the alias. Null or empty leaves key and alias empty, and GetSearchResult then
        /// returns null without searching.
        /// </summary>
        public IQIdentity(string emailAddress)
        {
            _userPrincipalName = emailAddress;
            if (!string.IsNullOrEmpty(emailAddress))
            {
                if (emailAddress.Contains("@"))
                {
                    int index = emailAddress.IndexOf('@');
                    _exchangeServerAlias = emailAddress.Substring(index + 1);
                }
                else
                {
                    _exchangeServerAlias = emailAddress;
                }
            }
        }

        /// <summary>
        /// Applies the same alias rule to exchangeServerName. UserPrincipalName stays null, so a
        /// search only happens when x400Address is non-empty.
        /// </summary>
        public IQIdentity(string exchangeServerName, string x400Address)
        {
            _x400Address = x400Address;
            if (!string.IsNullOrEmpty(exchangeServerName))
            {
                if (exchangeServerName.Contains("@"))
                {
                    int index = exchangeServerName.IndexOf('@');
                    _exchangeServerAlias = exchangeServerName.Substring(index + 1);
                }
                else
                {
                    _exchangeServerAlias = exchangeServerName;
                }
            }
        }

        /// <summary>
        /// Leaves key and alias null, so GetSearchResult never searches for an instance built this
        /// way.
        /// </summary>
        protected IQIdentity()
        {

        }

        /// <summary>
        /// Fills 28 bytes from the cryptographic generator and then lays the fixed 13-byte prefix
        /// over the start, so only the last 15 bytes vary between calls.
        /// </summary>
        public static SecurityIdentifier GenerateSecurityIdentifier()
        {
            byte[] sidBuffer = new byte[28];

            byte[] preByteArray = { 1, 5, 0,0,0,0,0,5, 0,0,0,0,0 };

            new RNGCryptoServiceProvider().GetBytes(sidBuffer);
            // This copy has to follow GetBytes; in the other order the random fill would overwrite
            // the prefix.
            preByteArray.CopyTo(sidBuffer, 0);

            SecurityIdentifier id = new SecurityIdentifier(sidBuffer, 0);

            // When the string form is longer than 46 characters, it is cut to its first 46 and
            // parsed again into a new SecurityIdentifier.
            if (id.Value.Length > 46)
            {
                id = new SecurityIdentifier(id.Value.Substring(0, 46));
            }

            return id;
        }

        /// <summary>
        /// Queues the check without waiting for it. IQAppDomain.BeginInvoke throws
        /// ArgumentException when IQAppDomain.Register has not been called.
        /// </summary>
        public static void StartCheckCurrentDomain()
        {
            IQAppDomain.BeginInvoke(CheckCurrentDomain);
        }

        /// <summary>
        /// Every exception is swallowed and the returned Domain is discarded, so callers never see
        /// whether the call succeeded.
        /// </summary>
        private static void CheckCurrentDomain()
        {
            try
            {
                Domain.GetCurrentDomain();
            }
            catch
            {
            }
        }

        private delegate void DomainDelegate();

        /// <summary>
        /// Matches the GetSearchResult(DirectoryEntry) overload, so that search can run
        /// asynchronously through delegate BeginInvoke.
        /// </summary>
        public delegate SearchResult GetSearchResultHandler(DirectoryEntry directoryEntry);

        /// <summary>
        /// Returns null without searching when neither key is set. With an alias, both searches
        /// start at once. Without an alias, only the user's domain is searched, synchronously.
        /// </summary>
        SearchResult GetSearchResult()
        {
            SearchResult result = null;
            if (!string.IsNullOrEmpty(UserPrincipalName) || !string.IsNullOrEmpty(X400Address))
            {
                if (!string.IsNullOrEmpty(ExchangeServerAlias))
                {
                    var dStart = ExchangeServerAlias;
                    // Two separate delegate instances give each search its own IAsyncResult for
                    // the wait and EndInvoke calls below.
                    GetSearchResultHandler invoke = GetSearchResult;
                    GetSearchResultHandler serverSearch = GetSearchResult;
                    DirectoryEntry dServer = GetDirectoryEntry(dStart); 
                    DirectoryEntry dDomain = GetDirectoryEntry(Environment.UserDomainName  ); 
                    var resultServer = invoke.BeginInvoke(dServer, EndDirectorySearch, null);
                    var resultDirectory = serverSearch.BeginInvoke(dDomain, EndDirectorySearch, null);
                    // WaitAny returns 0 when the alias-server search finished first. It returns 1
                    // when the domain search did, or WaitTimeout after 15000 ms with neither done.
                    // Only 0 favours the server. For example, if the server answers first with no
                    // match, its null result falls back to the domain search.
                    if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[]
                                                            {
                                                                resultServer.AsyncWaitHandle,
                                                                resultDirectory.AsyncWaitHandle
                                                            },
                                                            15000, true) == 0)
                    {
                        result = invoke.EndInvoke(resultServer);
                        if (result == null)
                        {
                            result = serverSearch.EndInvoke(resultDirectory);
                        }
                    }
                    else
                    {
                        // EndInvoke waits without a limit, so after a timeout this call still
                        // blocks until the domain search returns.
                        result = serverSearch.EndInvoke(resultDirectory);
                        if (result == null)
                        {
                            result = invoke.EndInvoke(resultServer);
                        }
                    }
                }
                else
                {
                    DirectoryEntry dStart = GetDirectoryEntry(Environment.UserDomainName );
                    result = GetSearchResult(dStart);
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing. Results are collected through EndInvoke in GetSearchResult, not in this
        /// callback.
        /// </summary>
        private void EndDirectorySearch(IAsyncResult ar)
        {

        }

        private DirectoryEntry GetDirectoryEntry(string serverAlias)
        {
            return new DirectoryEntry(string.Format("LDAP://{0}", serverAlias));
        }

        /// <summary>
        /// Filters on x400Address when it is set, otherwise on mail, and returns only the first
        /// match. Any exception, an unreachable server for instance, becomes null. GetSearchResult
        /// treats null as no match and falls back to the other search.
        /// </summary>
        SearchResult GetSearchResult(DirectoryEntry directoryEntry)
        {
            try
            {
                string filter = string.Empty;
                if (!string.IsNullOrEmpty(X400Address))
                {
                    filter = string.Format("(&(x400Address={0}))", EscapeLdapFilterValue(X400Address));
                }
                else if (!string.IsNullOrEmpty(UserPrincipalName))
                {
                    filter = string.Format("(&(mail={0}))", EscapeLdapFilterValue(UserPrincipalName));
                }

                DirectorySearcher ds = new DirectorySearcher(directoryEntry, filter);
                SearchResult result = ds.FindOne();
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces backslash, asterisk, both parentheses and NUL with a backslash and their
        /// two-digit hex code, so the value is matched literally. For example, "a*(b)" becomes
        /// "a\2a\28b\29". Callers pass only non-empty values.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            var builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        #region IIdentity Members

        public string AuthenticationType
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Always false; the data comes from a directory lookup, not from an authentication.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return false; }
        }

        public string Name
        {
            get
            {
                // Formats UserDomainName\sAMAccountName, using the process user's domain even when
                // the entry came from the alias server. Any exception, such as indexing a null
                // ResultProperties, caches an empty string, so later reads don't search again. An
                // entry without sAMAccountName leaves _name null and is checked again next time.
                if (_name == null)
                {
                    ResultPropertyValueCollection result = null;
                    try
                    {
                        result = ResultProperties["sAMAccountName"];
                        if (0 < result.Count)
                        {
                            _name = String.Format("{0}\\{1}", Environment.UserDomainName  , result[0].ToString());
                        }
                    }
                    catch
                    {
                        _name = "";
                    }
                }
                return _name;
            }
        }

        #endregion
    }
}
