/*
 * Builds the user identity for an Outlook session, holding a SID, an address, a display name, an
 * entry id and a type tag ("WINDOWS" or "EX"). The credential constructor looks the user up
 * through ActiveDirectoryQuery. The internal constructor works from a Redemption address entry: it
 * takes the entry's NT account SID and falls back to the current Windows user when the entry is
 * SMTP, the session is offline, or the SID cannot be read. GetUserNameEx from secur32 supplies the
 * Windows display name and user principal name for those fallbacks. Constructors are the only
 * writers, and all values are exposed read-only.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Security;
using PrineNex.Common.Windows.Domain;
using PrineNex.Common.Windows.Outlook.Mapi;
using Redemption;

namespace PrineNex.Common.Windows.Outlook
{
    public class IQOutlookIdentity : IQIdentity
    {
        /// <summary>
        /// P/Invoke into secur32 that writes the current user's name, in the requested format, into
        /// userName; userNameSize is passed in as the buffer capacity.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        public static extern int GetUserNameEx(EXTENDED_NAME_FORMAT nameFormat, StringBuilder userName,
            ref uint userNameSize);

        /// <summary>
        /// Of these values, this class only passes NameDisplay and NameUserPrincipal.
        /// </summary>
        public enum EXTENDED_NAME_FORMAT
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        }

        private SecurityIdentifier _sid;
        private string _entryId;
        private string _address;
        private string _type;
        private string _userName;
        private OutlookContact _currentOutlookContact;


        public IQOutlookIdentity(string domain, string userName, string password)
            : this(new NetworkCredential(userName, password, domain))
        { }

        /// <summary>
        /// If the query result is null or not an OutlookContact, every field stays null; EntryId is
        /// never set on this path.
        /// </summary>
        public IQOutlookIdentity(NetworkCredential credentials)
            : base()
        {
            if (credentials == null)
                throw new ArgumentNullException("credentials");

            ActiveDirectoryQuery tmpQuery = new ActiveDirectoryQuery();
            OutlookContact loginContact = tmpQuery.GetContactByUserName(credentials, credentials.UserName) as OutlookContact;
            if (loginContact != null)
            {
                this._address = loginContact.Address;
                this._userName = loginContact.DisplayName;
                // loginContact.Sid is a string SID that SecurityIdentifier parses; an invalid
                // value throws here.
                this._sid = new SecurityIdentifier(loginContact.Sid);
                this._type = "WINDOWS";
                this._currentOutlookContact = loginContact;
            }
        }

        /// <summary>
        /// There are two outcomes. An entry SID, or an offline session, gives type EX with the
        /// entry's own name and address. Otherwise the current Windows user's SID is used with type
        /// WINDOWS.
        /// </summary>
        internal IQOutlookIdentity(RDOAddressEntry item)
        {
            if (item == null)
                throw new ArgumentNullException("currentRecipient");

            _entryId = item.EntryID;

            bool isOfflineSession = item.Session.Offline;
            SecurityIdentifier sid = null;

            // A COMException while reading the SID is treated as an offline session, so the EX
            // branch still runs.
            try
            {
                sid = this.GetNTAccountSid(item);
            }
            catch (COMException)
            {
                isOfflineSession = true;
            }

            if (sid != null || isOfflineSession)
            {
                // When offline with no entry SID, the current Windows SID is used only if the
                // Windows display name equals the entry's Name; otherwise the SID stays null.
                if (sid == null && isOfflineSession)
                    sid = this.TryGetWindowsUserSid(item);

                this._sid = sid;
                this._address = item.Address;
                this._userName = item.Name;
                this._type = "EX";
                this._currentOutlookContact = MapiSession.GetOutlookContact(item);

                return;
            }

            // Reached when the session is online and no SID was found. The current Windows user's
            // SID is used, and the name comes from the entry. The address also comes from the
            // entry unless it is null or "unknown" in any letter case; in that case the Windows
            // user principal name is used.
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            this._sid = wi.User;
            this._type = "WINDOWS";

            if (item != null)
                this._userName = item.Name;
            else
                this._userName = GetUserName(EXTENDED_NAME_FORMAT.NameDisplay);

            //if current item not found
            //then use domain and username
            if ((item.Address != null) && (item.Address.ToLower() != "unknown"))
                this._address = item.Address;
            else
                this._address = GetUserName(EXTENDED_NAME_FORMAT.NameUserPrincipal);
        }

        /// <summary>
        /// NTAccountSid takes precedence. An SMTP entry without one maps to the current Windows
        /// user, and any other entry type returns null.
        /// </summary>
        private SecurityIdentifier GetNTAccountSid(RDOAddressEntry item)
        {
            SecurityIdentifier sid = null;

            if (!string.IsNullOrEmpty(item.NTAccountSid))
            {
                sid = new System.Security.Principal.SecurityIdentifier(item.NTAccountSid);
            }
            else if (item.Type == "SMTP")
            {
                sid = this.GetWindowsUserSid();
            }

            return sid;
        }


        public OutlookContact CurrentOutlookContact
        {
            get { return this._currentOutlookContact; }
        }

        public string Type
        {
            get { return this._type; }
        }

        public string UserName
        {
            get { return this._userName; }
        }

        public string EntryId
        {
            get { return this._entryId; }
        }

        public override SecurityIdentifier UserSid
        {
            get { return this._sid; ; }
        }
        public string Address
        {
            get { return this._address; }
        }

        /// <summary>
        /// Matches by display name only, with an exact case-sensitive string comparison; a display
        /// name shared with another entry would also match.
        /// </summary>
        private SecurityIdentifier TryGetWindowsUserSid(RDOAddressEntry currentRecipient)
        {
            if (GetUserName(IQOutlookIdentity.EXTENDED_NAME_FORMAT.NameDisplay) == currentRecipient.Name)
                return GetWindowsUserSid();
            return null;
        }

        private SecurityIdentifier GetWindowsUserSid()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            return wi.User;
        }

        /// <summary>
        /// Returns the name of the current windows user in the specified format.
        /// </summary>
        /// <returns>The user name in the specified format, or an empty string</returns>
        private string GetUserName(EXTENDED_NAME_FORMAT format)
        {
            // The result is judged only by what was written into the 1024-character buffer; if
            // nothing was written, string.Empty is returned.
            StringBuilder userName = new StringBuilder(1024);
            uint length = (uint)userName.Capacity;
            GetUserNameEx(format, userName, ref length);
            if (userName != null && userName.Length > 0)
                return userName.ToString();

            return string.Empty;
        }
    }
}
