/*
 * Wraps a Redemption RDO session for Outlook/MAPI access. The session opens lazily on the first
 * read of RDOSession, in one of three ways: it attaches a supplied MAPIOBJECT, logs on to a named
 * profile, or logs on with no profile. Instance methods look up folders, items, stores and address
 * entries through that session. Static helpers open their own short-lived session to turn address
 * entries into OutlookContact objects, expanding entries with members and skipping duplicates, and
 * to show contact details or address-book dialogs. A thread-static session is made per thread by
 * Initialize, which needs an STA thread, and Dispose logs off only sessions the instance logged on
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Security;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Threading;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Outlook.UI;
using PrineNex.Common.Windows.Views;
using Outlook;

namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// Each instance holds at most one RDO session, cached from the first read of RDOSession until
    /// Dispose clears it. Offline, GetOutlookContacts, OpenRecipientDetails and
    /// OpenRDORecipientSelector each create a new instance in a using block, so that session is
    /// logged off when they return.
    /// </summary>
    public class MapiSession : IDisposable
    {
        #region static

        /// <summary>
        /// The RDOSession getter checks this for null to decide whether Initialize must run first.
        /// Because the field is thread-static, every new thread starts with null and triggers
        /// Initialize again.
        /// </summary>
        [ThreadStatic] private static MapiSession _threadAffinitySession;

        #endregion

        #region fields

        /// <summary>
        /// Created lazily by the RDOSession getter and set back to null by Dispose, but only when
        /// this instance logged the session on.
        /// </summary>
        private Redemption.RDOSession _rdoSession;
        /// <summary>
        /// Profile passed to Logon when no MAPIOBJECT was supplied; null or empty means Logon is
        /// called without a profile name.
        /// </summary>
        private readonly string _profileName;
        /// <summary>
        /// Cache for CurrentUser; Dispose clears it together with the session.
        /// </summary>
        private Redemption.RDOAddressEntry _currentUser;
        /// <summary>
        /// MAPI object handed in by the caller. When set, the session is attached to it instead of
        /// logging on, and Dispose then leaves the session open.
        /// </summary>
        private dynamic _MAPIOBJECT;

        #endregion

        #region constants

        public const int MAPI_MODIFY = 1;
        public const int MAPI_NO_CACHE = 512;
        public const int MAPI_BEST_ACCESS = 16;

        #endregion

        #region properties

        /// <summary>
        /// Opens the session on first access, choosing the first of these that applies: attach
        /// _MAPIOBJECT, log on to _profileName, or call Logon with every argument missing. Later
        /// reads return the cached session.
        /// </summary>
        protected Redemption.RDOSession RDOSession
        {
            get
            {
                if (_rdoSession == null)
                {
                    // On first use on this thread, Initialize creates the thread-static session
                    // before this instance creates its own; it throws unless the thread is STA.
                    if (_threadAffinitySession == null)
                    {
                        IQAppDomain.Invoke(() => Initialize());
                    }

                    _rdoSession = MapiLoader.CreateRDOSession();

                    if (_MAPIOBJECT != null)
                    {
                        // Assigning MAPIOBJECT reuses the existing MAPI session, so no Logon call
                        // is made on this path.
                        _rdoSession.MAPIOBJECT = _MAPIOBJECT;
                    }
                    else if (!string.IsNullOrEmpty(_profileName))
                    {
                        // Type.Missing fills each optional COM parameter, so Redemption applies
                        // its defaults for everything but the profile name.
                        _rdoSession.Logon(_profileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        // AuthentificationUI
                        _rdoSession.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                return _rdoSession;
            }
        }

        /// <summary>
        /// Takes the current user from the first mail account in account order and normalises it
        /// with CheckAddressEntry. It falls back to RDOSession.CurrentUser when there is no mail
        /// account or the lookup throws a COMException. The result is cached until Dispose.
        /// </summary>
        protected Redemption.RDOAddressEntry CurrentUser
        {
            get
            {
                if (_currentUser == null)
                {
                    try
                    {
                        Redemption.RDOAccountOrderList orderList = RDOSession.Accounts.GetOrder(Redemption.rdoAccountCategory.acMail);

                        if (orderList != null && orderList.Count > 0)
                        {
                            // The order list is indexed from 1, so Item(1) is the mail account
                            // listed first.
                            Redemption.RDOAddressEntry user = orderList.Item(1).CurrentUser;

                            user = CheckAddressEntry(user);
                            _currentUser = user;
                        }
                    }
                    catch (COMException)
                    {

                    }
                }

                // Reached when the account list was empty, or when a COMException above was
                // swallowed before _currentUser was set.
                if (_currentUser == null)
                {
                    _currentUser = RDOSession.CurrentUser;
                }
                return _currentUser;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Uses the profile name from OutlookAppConfig, so the session logs on to that profile, or
        /// without a profile name if it is null or empty.
        /// </summary>
        public MapiSession()
            : this(OutlookAppConfig.CurrentProfileName)
        {
        }

        protected MapiSession(string profileName)
        {
            _profileName = profileName;
        }

        /// <summary>
        /// Attaches to an existing MAPI session object and leaves _profileName null; Dispose will
        /// not log this session off.
        /// </summary>
        public MapiSession(object MAPIOBJECT)
        {
            _MAPIOBJECT = MAPIOBJECT;
        }

        #endregion

        #region public methods

        [HandleProcessCorruptedStateExceptions]
        public IQOutlookIdentity GetCurrentIdentity()
        {
            try
            {
                // Reading CurrentUser may open the session and resolve the user first; any
                // exception reaches the caller unchanged.
                return new IQOutlookIdentity(CurrentUser);
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal string GetCurrentSMTPAdress()
        {
            // Reads the SMTP address property for entries of type "EX" and the plain email address
            // property for every other type. Each CurrentUser read after the first comes from the
            // cache.
            return CurrentUser.Type == "EX" ? (string)CurrentUser[PropTag.SMTPAddress] : (string)CurrentUser[PropTag.EmailAddress];
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Flattens the recipients into unique OutlookContact objects through
        /// ResolveRDOAddressEntry, skipping recipients without an address entry, then calls
        /// ResolveAll on the collection. It returns null, not an empty list, when recipients is
        /// null or has no items.
        /// </summary>
        private List<OutlookContact> ResolveRDORecipients(Redemption.RDORecipients recipients)
        {
            var resolvedRecipientsList = new List<OutlookContact>();

            if (recipients != null && 0 < recipients.Count)
            {
                foreach (Redemption.RDORecipient recipient in recipients)
                {
                    if (recipient.AddressEntry != null)
                    {
                        ResolveRDOAddressEntry(recipient.AddressEntry, resolvedRecipientsList);
                        GC.Collect();
                    }
                }

                recipients.ResolveAll();
                return resolvedRecipientsList;
            }
            return null;
        }

        /// <summary>
        /// Works recursively. Entries with DisplayType 1 or 5 are expanded by resolving each of
        /// their Members the same way, and nested entries of those types recurse again. Any other
        /// entry becomes one OutlookContact after CheckAddressEntry. A contact is left out when
        /// GetOutlookContact returns null or DoContactExistInList already finds it. Example: an
        /// entry of DisplayType 1 whose members are A, B and A again yields two contacts.
        /// </summary>
        private void ResolveRDOAddressEntry(Redemption.RDOAddressEntry addressEntry, List<OutlookContact> outlookContactList)
        {
            if (addressEntry.DisplayType == 1 || addressEntry.DisplayType == 5)
            {
                Redemption.RDOAddressEntries members = addressEntry.Members;

                // An entry of DisplayType 1 or 5 that has no members adds nothing to the list.
                if (members != null && members.Count > 0)
                {
                    foreach (Redemption.RDOAddressEntry member in members)
                    {
                        ResolveRDOAddressEntry(member, outlookContactList);
                    }
                }
            }
            else
            {
                addressEntry = CheckAddressEntry(addressEntry);

                var recipient = GetOutlookContact(addressEntry);
                if (recipient != null && !DoContactExistInList(recipient, outlookContactList))
                {
                    outlookContactList.Add(recipient);
                }
            }
        }

        /// <summary>
        /// For "EX" entries whose Name equals their Address, re-reads the entry by EntryID through
        /// the session, with 1 as the second argument, releases the original COM object and returns
        /// the new one. Any other entry is returned as passed in, and so is this one if the re-read
        /// throws a COMException, which is logged. Callers must use the return value, because the
        /// argument may already be released.
        /// </summary>
        private Redemption.RDOAddressEntry CheckAddressEntry(Redemption.RDOAddressEntry ae)
        {
            if (ae.Name == ae.Address && ae.Type == "EX")
            {
                try
                {
                    // Fix für fehlenden Local X500 Eintrag 
                    Redemption.RDOAddressEntry ae2 = RDOSession.GetAddressEntryFromID(ae.EntryID, 1);
                    // The original wrapper is released only after the replacement was obtained, so
                    // a failed lookup still returns a usable entry.
                    Marshal.ReleaseComObject(ae);
                    return ae2;
                }
                catch (COMException ex)
                {
                    EventLogger.WriteEntry(ex);
                    return ae;
                }
            }
            return ae;
        }

        /// <summary>
        /// Looks up an address entry by EntryID and normalises it with CheckAddressEntry; lookup
        /// exceptions reach the caller.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private Redemption.RDOAddressEntry GetAddressEntryFromID(string entryId)
        {
            try
            {
                Redemption.RDOAddressEntry ae = RDOSession.GetAddressEntryFromID(entryId);
                return CheckAddressEntry(ae);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region MapiSession methods

        [HandleProcessCorruptedStateExceptions]
        public void DeleteRecipient(IOutlookContact contact, object addressBook)
        {
            // "GARRATO" contacts are handled by ContactLoader. All other contacts need a non-empty
            // EntryId before the address entry is resolved and deleted.
            if (contact.Type == "GARRATO")
            {
                ContactLoader.Instance.DeleteContact(contact, addressBook);
            }
            else
            {
                if (string.IsNullOrEmpty(contact.EntryId))
                {
                    throw new StringArgumentNullOrEmptyException("recipientId");
                }

                try
                {
                    // The resolved address entry is deleted directly; any failure to look it up or
                    // delete it is thrown to the caller.
                    GetAddressEntryFromID(contact.EntryId).Delete();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// A linear scan that treats two contacts as the same when their EntryIds are equal, or
        /// when both Name and Address are equal; null list items are skipped. Example: a list item
        /// with EntryId "a" still matches a contact with EntryId "b" if both have the same Name and
        /// Address.
        /// </summary>
        private bool DoContactExistInList(IOutlookContact contact, List<OutlookContact> list)
        {
            foreach (IOutlookContact item in list)
            {
                if (item != null)
                {
                    if ((item.EntryId.Equals(contact.EntryId)
                        || (item.Name.Equals(contact.Name) && item.Address.Equals(contact.Address))))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the session has at least one account. The first access through RDOSession may
        /// open the session and log on.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ExistOutlookAccount()
        {
            try
            {
                return RDOSession.Accounts.Count > 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches the items of the default folder of the given type with Items.Find, using key as
        /// the filter, and returns the result untyped.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal object FindItem(Redemption.rdoDefaultFolders type, string key)
        {
            try
            {
                return RDOSession.GetDefaultFolder(type).Items.Find(key);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the Deleted Items default folder of the store with the given ID. A missing store
        /// or folder does nothing, and every exception is swallowed, so the caller gets no sign of
        /// failure.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void RemoveDeletedItemsFolder(string storeId)
        {
            try
            {
                Redemption.RDOStore store = RDOSession.GetStoreFromID(storeId);
                if (store != null)
                {
                    Redemption.RDOFolder folder = store.GetDefaultFolder(Redemption.rdoDefaultFolders.olFolderDeletedItems);
                    if (folder != null)
                    {
                        folder.Delete();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds or creates a folder named applicationName under the parent of the default Inbox.
        /// It is created as a tasks folder when Folders.Item returns null or throws. The store name
        /// and then the folder name are appended to folders, which is created when the caller
        /// passes null (hence ref), and the folder's EntryID is returned. Example: an empty list
        /// ends as two entries, the store name followed by the folder name.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string CreateGarraToMAPIFolder(string applicationName, ref List<string> folders)
        {
            if (folders == null)
            {
                folders = new List<string>();
            }

            Redemption.RDOFolder rdoFolder2 = RDOSession.GetDefaultFolder(Redemption.rdoDefaultFolders.olFolderInbox).Parent;
            Redemption.RDOFolder rdoFolder1 = null;

            try
            {
                rdoFolder1 = rdoFolder2.Folders.Item(applicationName);

                if (rdoFolder1 == null)
                {
                    rdoFolder1 = rdoFolder2.Folders.Add(applicationName, OlDefaultFolders.olFolderTasks);
                }
            }
            catch
            {
                // Reached when the lookup by name throws instead of returning null; the folder is
                // then created as in the null case, and a failure here propagates.
                rdoFolder1 = rdoFolder2.Folders.Add(applicationName, OlDefaultFolders.olFolderTasks);
            }

            folders.Add(rdoFolder2.Store.Name);
            folders.Add(rdoFolder1.Name);

            return rdoFolder1.EntryID;
        }

        [HandleProcessCorruptedStateExceptions]
        public Redemption.RDOMail GetMessageFromMsgFile(string fileName, bool createNew)
        {
            try
            {
                // createNew is passed to Redemption unchanged, and any exception reaches the
                // caller.
                return RDOSession.GetMessageFromMsgFile(fileName, createNew);
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public Redemption.RDOFolder GetDefaultFolder(Redemption.rdoDefaultFolders type)
        {
            try
            {
                return RDOSession.GetDefaultFolder(type);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the Outlook item type to a default folder and adds a new item to that folder's
        /// Items. Mail items go to the Outbox, and any type not listed in the switch falls back to
        /// the Inbox, the initial value of type.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public object CreateItem(OlItemType olItemType)
        {
            try
            {
                Redemption.rdoDefaultFolders type = Redemption.rdoDefaultFolders.olFolderInbox;

                switch (olItemType)
                {
                    case OlItemType.olAppointmentItem:
                        type = Redemption.rdoDefaultFolders.olFolderCalendar;
                        break;
                    case OlItemType.olContactItem:
                        type = Redemption.rdoDefaultFolders.olFolderContacts;
                        break;
                    case OlItemType.olJournalItem:
                        type = Redemption.rdoDefaultFolders.olFolderJournal;
                        break;
                    case OlItemType.olMailItem:
                        type = Redemption.rdoDefaultFolders.olFolderOutbox;
                        break;
                    case OlItemType.olNoteItem:
                        type = Redemption.rdoDefaultFolders.olFolderNotes;
                        break;
                    case OlItemType.olTaskItem:
                        type = Redemption.rdoDefaultFolders.olFolderTasks;
                        break;
                }

                return RDOSession.GetDefaultFolder(type).Items.Add();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null for a null entryId. Otherwise it tries the session-wide lookup first. If
        /// that throws, it asks each store other than the default one in turn, ignoring per-store
        /// failures, and returns the first message found. If every attempt fails it returns null
        /// rather than throwing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public object GetItemFromID(string entryId)
        {
            try
            {
                if (entryId == null)
                {
                    return null;
                }
                return RDOSession.GetMessageFromID(entryId);
            }
            catch
            {
                // Fallback path, reached only when the session-wide lookup threw; DefaultStore is
                // read again from Stores for each store compared.
                foreach (Redemption.RDOStore store in RDOSession.Stores)
                {
                    try
                    {
                        if (store != RDOSession.Stores.DefaultStore)
                        {
                            return store.GetMessageFromID(entryId);
                        }
                    }
                    catch (Exception)
                    {
                        // retry
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the message up in the given store only, with no fallback; a bad store or entry ID
        /// surfaces as an exception.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal object GetItemFromID(string entryId, string storeId)
        {
            try
            {
                return RDOSession.GetStoreFromID(storeId).GetMessageFromID(entryId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Converts an Outlook object model object into its Redemption counterpart; any failure
        /// yields null instead of an exception.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal object GetRDOObject(object mapiItem)
        {
            try
            {
                return RDOSession.GetRDOObjectFromOutlookObject(mapiItem);
            }
            catch
            {
                return null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        internal Redemption.RDOAddressLists GetAddressLists()
        {
            try
            {
                // Returns the address book's lists from the session; exceptions reach the caller.
                return RDOSession.AddressBook.AddressLists();
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        internal Redemption.RDOAddressList GetAddressListFromId(string entryId)
        {
            try
            {
                return RDOSession.GetAddressListFromID(entryId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resolves the entry by ID through GetAddressEntryFromID, which also applies
        /// CheckAddressEntry. It then returns the string from the entry's GetFreeBusy, called with
        /// runner, precision and true unchanged.
        /// </summary>
        public string GetFreeBusy(string entryId, DateTime runner, int precision)
        {
            Redemption.RDOAddressEntry entry = GetAddressEntryFromID(entryId);
            return entry.GetFreeBusy(runner, precision, true);
        }

        #endregion

        #region Datacustodian

        /// <summary>
        /// Creates the thread-static session for the current thread and makes it log on. On a
        /// thread that is not STA it throws before anything is created, so the RDOSession getter
        /// will call it again on the next access.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static void Initialize()
        {
            try
            {
                if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                {
                    throw new Exception("Initalize Mapi Session in STA thread.");
                }

                // Assigned before the RDOSession read below, so the nested getter sees a non-null
                // thread session and does not call Initialize again.
                _threadAffinitySession = new MapiSession();
                // The read itself opens and logs on the session; the value is not needed.
                var temp = _threadAffinitySession.RDOSession;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Logs off and clears the session and the cached user only when this instance logged on
        /// itself. A session attached through MAPIOBJECT stays open and referenced, and a session
        /// never opened needs no work. The thread-static session is not touched.
        /// </summary>
        public void Dispose()
        {
            if (_rdoSession != null)
            {
                if (_MAPIOBJECT == null)
                {
                    _rdoSession.Logoff();

                    _rdoSession = null;
                    _currentUser = null;
                }
            }
        }

        /// <summary>
        /// Opens a separate session with the configured profile, reads its Offline flag and logs
        /// off again, so every read costs a full logon and logoff.
        /// </summary>
        public static bool Offline
        {
            get
            {
                using (var mapiSesssion = new MapiSession())
                {
                    return mapiSesssion.RDOSession.Offline;
                }
            }
        }

        /// <summary>
        /// Returns the first contact resolved for the entry ID, or null when resolution gives null
        /// or an empty list. For an entry with members, this is the first expanded member.
        /// </summary>
        public static OutlookContact GetOutlookContact(string entryId)
        {
            var list = GetOutlookContacts(entryId);
            return list == null ? null : list.FirstOrDefault();
        }

        /// <summary>
        /// Opens its own session, resolves the entry by ID and expands it with
        /// ResolveRDOAddressEntry. Every exception is swallowed and turned into null, so null means
        /// either nothing was found or the lookup failed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal static List<OutlookContact> GetOutlookContacts(string entryId)
        {
            try
            {
                using (var session = new MapiSession())
                {
                    Redemption.RDOAddressEntry addressEntry = session.GetAddressEntryFromID(entryId);

                    if (addressEntry != null)
                    {
                        var recipients = new List<OutlookContact>();
                        session.ResolveRDOAddressEntry(addressEntry, recipients);
                        return recipients;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Copies the entry's fields and extended properties into a new OutlookContact while
        /// security warnings are disabled. The finally block turns them back on for every exit
        /// path, including exceptions and the early null return.
        /// </summary>
        internal static OutlookContact GetOutlookContact(Redemption.RDOAddressEntry addressEntry)
        {
            MapiSecurity.DisableSecurtiyWarnings();
            try
            {
                // Name is copied into both Name and DisplayName. Image comes from GetPicture,
                // which may open an extra session or write and delete a temporary file.
                OutlookContact recipient = new OutlookContact
                {
                    EntryId = addressEntry.EntryID,                             // Exchange
                    Name = addressEntry.Name,
                    Address = addressEntry.Address,
                    Type = addressEntry.Type,
                    FirstName = addressEntry.FirstName,
                    LastName = addressEntry.LastName,
                    CompanyName = addressEntry.CompanyName,
                    Street = addressEntry.StreetAddress,
                    Zip = addressEntry.PostalCode,
                    Location = addressEntry.City,
                    DisplayName = addressEntry.Name,
                    Country = addressEntry.Country,
                    Department = addressEntry.Department,
                    Assistenz = addressEntry.AssistantName,
                    Email = addressEntry.SMTPAddress,
                    Initials = (string)addressEntry[PropTag.Initials],
                    Phone = (string)addressEntry[PropTag.BusinessTelephoneNumber],
                    Phone2 = (string)addressEntry[PropTag.Business2TelephoneNumber],
                    Fax = (string)addressEntry[PropTag.BusinessFax],
                    Pager = (string)addressEntry[PropTag.PagerTelephoneNumber],
                    Mobile = (string)addressEntry[PropTag.MobileTelephoneNumber],
                    Notes = (string)addressEntry[PropTag.Comment],
                    Title = (string)addressEntry[PropTag.DisplayNamePrefix],
                    Position = (string)addressEntry[PropTag.Profession],
                    Website = (string)addressEntry[PropTag.PersonalHomepage],
                    Image = GetPicture(addressEntry)
                };

                // An entry without a Type yields null, which ResolveRDOAddressEntry then leaves
                // out of its list.
                if (addressEntry.Type == null)
                {
                    return null;
                }

                // The SID is taken from the entry's own NTAccountSid first. Failing that, and only
                // when the entry has no linked contact but has an alias, it comes from an
                // IQIdentity built from the address, and Type becomes "WINDOWS" if that identity
                // has a SID. Otherwise Sid stays unset.
                if (addressEntry.NTAccountSid != null)
                {
                    recipient.Sid = addressEntry.NTAccountSid;
                }
                else if (addressEntry.GetContact() == null)
                {
                    if (addressEntry.Alias != null)
                    {
                        // External user or outlook archived user
                        var identity = new IQIdentity(addressEntry.Address);

                        if (identity.UserSid != null)
                        {
                            recipient.Sid = identity.UserSid.Value;
                            recipient.Type = "WINDOWS";
                        }
                    }
                }
                return recipient;
            }
            finally
            {
                MapiSecurity.EnableSecurtiyWarnings();
            }
        }

        /// <summary>
        /// Shows details for a contact: "GARRATO" contacts through ContactLoader, all others
        /// through Redemption's Details dialog owned by handle. It returns false only when the
        /// resolved entry has no Type. Any exception, including the one for an empty EntryId, falls
        /// back to ContactInfoDialog and still returns true.
        /// </summary>
        public static bool OpenRecipientDetails(IOutlookContact contact, IntPtr handle)
        {
            try
            {
                if (contact.Type == "GARRATO")
                {
                    ContactLoader.Instance.OpenContactDialog(contact);
                }
                else
                {
                    if (string.IsNullOrEmpty(contact.EntryId))
                    {
                        throw new StringArgumentNullOrEmptyException("recipientId");
                    }

                    using (var session = new MapiSession())
                    {
                        Redemption.RDOAddressEntry addressEntry = session.GetAddressEntryFromID(contact.EntryId);
                        if (addressEntry.Type == null)
                        {
                            return false;
                        }
                        addressEntry.Details(handle.ToInt32());
                    }
                }
            }
            catch (Exception)
            {
                using (var dialog = new ContactInfoDialog(contact))
                {
                    dialog.ShowDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// Shows AddressBookDialog modally over settings.ParentForm, backed by a new MapiSession.
        /// Selected contacts are resolved only when it closes with OK; otherwise an empty list is
        /// returned, never null.
        /// </summary>
        public static List<OutlookContact> OpenRecipientSelector(AddressBookSetting settings)
        {
            using (var addressBookDialog = new AddressBookDialog(settings, new MapiSession()))
            {
                addressBookDialog.ShowDialog(settings.ParentForm);

                if (addressBookDialog.DialogResult == DialogResult.OK)
                {
                    return addressBookDialog.ResolveSelectedContacts();
                }

                return new List<OutlookContact>();
            }
        }

        /// <summary>
        /// Shows Redemption's own address book dialog. Null texts become empty strings, and the
        /// dialog has no parent window when ParentForm is null. A COMException yields an empty
        /// list, while ResolveRDORecipients returns null when the collection is empty. The
        /// recipients collection is released in finally after it has been resolved.
        /// </summary>
        private static List<OutlookContact> OpenRDORecipientSelector(AddressBookSetting options)
        {
            string dialogTitleText = options.DialogTitleText != null ? options.DialogTitleText : string.Empty;
            string selectorButtonText = options.SelectorButtonText != null ? options.SelectorButtonText : string.Empty;
            IntPtr hWndParent = options.ParentForm != null ? options.ParentForm.Handle : IntPtr.Zero;

            using (var session = new MapiSession())
            {
                Redemption.RDORecipients recipients = null;
                try
                {
                    // !AllowMultiSelect is passed as the one-address argument, so a caller that
                    // disallows multi-select gets a dialog limited to a single recipient.
                    recipients = session.RDOSession.AddressBook.ShowAddressBook(null, dialogTitleText, !options.AllowMultiSelect, true, 1, selectorButtonText, null, null, hWndParent.ToInt32());
                    return session.ResolveRDORecipients(recipients);
                }
                catch (COMException)
                {
                    return new List<OutlookContact>();
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (recipients != null)
                    {
                        Marshal.ReleaseComObject(recipients);
                    }
                }
            }
        }

        /// <summary>
        /// GetPicture from RdoAddressEntry
        /// </summary>
        private static byte[] GetPicture(Redemption.RDOAddressEntry addressEntry)
        {
            // Exchange ("EX") entries read the picture from a property of the entry itself. Every
            // other type goes through the linked contact item, which GetContact may return as
            // null.
            string type = addressEntry.Type;

            // User from GALeintrag
            if (type == "EX")
            {
                return GetExPicture(addressEntry);
            }

            // Contact Picture
            return GetContactPicture(addressEntry.GetContact());
        }

        /// <summary>
        /// Reads the picture property only when online and when the configured Outlook version is
        /// neither 2003 nor 2007. Each call reads Offline, which opens and closes a separate
        /// session. A value that is not an object array, or any exception, gives null.
        /// </summary>
        private static byte[] GetExPicture(Redemption.RDOAddressEntry exUser)
        {
            if (!Offline && (OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2003) 
                         && (OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2007))
            {
                try
                {
                    var images = exUser["http://schemas.microsoft.com/mapi/proptag/0x8C9E0102"] as object[];
                    if (images != null)
                    {
                        // The property comes back as an object array, so each element is cast to a
                        // byte to build the result.
                        return images.Cast<byte>().ToArray();
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// On a contact that reports HasPicture, converts the first attachment named
        /// "ContactPicture.jpg"; otherwise returns null.
        /// </summary>
        private static byte[] GetContactPicture(Redemption.RDOContactItem contact)
        {
            if (contact != null && contact.HasPicture)
            {
                foreach (Redemption.RDOAttachment attachment in contact.Attachments)
                {
                    if (attachment.DisplayName == "ContactPicture.jpg")
                    {
                        return GetContactPicture(attachment, contact);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Saves the attachment to a temp file named after the contact's EntryID, loads it as an
        /// Image and re-encodes it as PNG bytes. If a file with that name already exists, nothing
        /// is saved and null is returned, and the same happens when SaveAsFile produced no file.
        /// </summary>
        private static byte[] GetContactPicture(Redemption.RDOAttachment attachment, Redemption.RDOContactItem contact)
        {
            string filePath = Path.Combine(Path.GetTempPath(), "Contact_" + contact.EntryID + ".jpg");

            if (!File.Exists(filePath))
            {
                attachment.SaveAsFile(filePath);

                if (File.Exists(filePath))
                {
                    // The using block sits inside the try, so the image is disposed and its hold
                    // on the file released before File.Delete runs in finally.
                    try
                    {
                        using (Image image = Image.FromFile(filePath))
                        {
                            if (image != null)
                            {
                                return BinaryUtils.SerializeImage(image, ImageFormat.Png);
                            }
                        }
                    }
                    finally
                    {
                        File.Delete(filePath);
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
