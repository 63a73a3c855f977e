/*
 * Wraps either a Redemption MAPI address list or an IAddressList and presents its name, kind and
 * entries as OutlookContact lists. For a MAPI list, AddressListEntries creates only empty
 * placeholder contacts, one per address entry, each hooked to DataRequest. When a placeholder asks
 * for data, contact_DataRequest reads up to 50 MAPI table rows starting at that contact's position
 * and fills the placeholders from them. Searches use either a MAPI table restriction or an
 * in-memory scan of the IAddressList contacts, chosen by Type. Name, Type and the entry list are
 * computed once and cached, and Reload drops only the entry cache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Windows.Outlook;
using Redemption;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Windows.Outlook
{
    internal class IQAddressList
    {
        /// <summary>
        /// Standard MAPI property tags: the high 16 bits hold the property id and the low 16 bits
        /// its type (0x001E string, 0x0003 integer, 0x0102 binary). The order in which tags are
        /// placed in a column set is the order of the values in each row read.
        /// </summary>
        private const int PR_ENTRYID = 0x0FFF0102;
        private const int PR_DISPLAY_NAME = 0x3001001E;
        private const int PR_SMTP_ADDRESS = 0x39FE001E;
        private const int PR_DISPLAY_TYPE = 0x39000003;
        private const int PR_DISPLAY_TYPE_EX = 0x39050003;
        private const int PR_EMAIL_ADDRESS = 0x3003001E;
        private const int PR_DEPARTMENT_NAME = 0x3A18001E;
        private const int PR_COMPANY_NAME = 0x3A16001E;
        private const int PR_TITLE = 0x3A17001E;
        private const int PR_BUSINESS_TELEPHONE_NUMBER = 0x3A08001E;
        private const int PR_OFFICE_LOCATION = 0x3A19001E;
        private const int PR_ACCESS_LEVEL = 0x0FF70003;
        private const int PR_ANR = 0x360C001E;
        /// <summary>
        /// Extra binary column, requested only when contact_DataRequest reads rows of Exchange
        /// lists.
        /// </summary>
        private const long ExchangeAddressBookBinaryTag = 0x80270102L;

        /// <summary>
        /// Each constructor sets one of the two inner lists and leaves the other null, and every
        /// property and search branches on which one is set.
        /// </summary>
        private     readonly RDOAddressList _innerMapiList;
        private readonly IAddressList _innerGarraToList;
        /// <summary>
        /// Cache for Type; null means it has not been computed yet.
        /// </summary>
        public AddressListType? _type = null;

        private string _name = null;

        #region Public Properties

        public IAddressList InnerGarraToList
        {
            get { return _innerGarraToList; }
        }

        public RDOAddressList InnerMapiList
        {
            get { return _innerMapiList; }
        }

        public string Name
        {
            get
            {
                // The name is cached once a non-null value is found, and the MAPI list is checked
                // before the IAddressList. If neither list is set, the property returns null and
                // tries again on the next read.
                if (_name == null)
                {
                    if (InnerMapiList != null)
                    {
                        _name = InnerMapiList.Name;
                    }
                    else if (InnerGarraToList != null)
                    {
                        _name = InnerGarraToList.ToString();
                    }
                }
                return _name;
            }
        }


        /// <summary>
        /// Only a MAPI list can report being the default; an instance built on an IAddressList is
        /// never default.
        /// </summary>
        public bool IsDefault
        {
            get { return _innerMapiList != null && _innerMapiList.Default; }
        }

        /// <summary>
        /// Returns null both when there is no MAPI list and when reaching the table throws any
        /// exception, so callers can probe it without a try block.
        /// </summary>
        protected Redemption.MAPITable MapiTable
        {
            get {
                try
                {
                    if (InnerMapiList == null)
                    {
                        return null;
                    }
                    
                    return InnerMapiList.AddressEntries.MAPITable; }
                catch (System.Exception )
                {
                    return null;
                }
                }
        }


        /// <summary>
        /// Computed on first read and cached in _type. It starts as olOtherList, is refined from
        /// PR_DISPLAY_TYPE for a MAPI list, and becomes olGarraToAddressList for an IAddressList
        /// instance.
        /// </summary>
        public AddressListType Type
        {
            get
            {
                if (_type == null)
                {
                    _type = AddressListType.olOtherList;
                    if (InnerMapiList != null)
                    {
                        var listTypeStr = InnerMapiList[PR_DISPLAY_TYPE];

                        var listType = 0;
                        if (listTypeStr != null)
                        {
                            // The property value is turned into a string and parsed. A missing or
                            // unparseable value leaves listType at 0, which falls to the default
                            // case; a value of 196608 parses to 0x30000 and gives
                            // olExchangeContainer.
                            int.TryParse(listTypeStr.ToString(), out listType);
                        }
                        switch (listType)
                        {
                            case 0x30000:
                                _type = AddressListType.olExchangeContainer;
                                break;
                            case 0x20000:
                                // A 0x20000 container with no PR_ACCESS_LEVEL value is taken as
                                // the Exchange global address list; one that has the value is
                                // treated as an LDAP list.
                                if (InnerMapiList[PR_ACCESS_LEVEL] == null)
                                {
                                    _type = AddressListType.olExchangeGlobalAddressList;
                                }
                                else
                                {
                                    _type = AddressListType.olOutlookLdapAddressList;
                                }
                                break;
                            case 0x50000:
                                _type = AddressListType.olOutlookAddressList;
                                break;
                            default:
                                _type = AddressListType.olOtherList;
                                break;
                        }
                    }
                    else if (InnerGarraToList != null)
                    {
                        _type = AddressListType.olGarraToAddressList;
                    }
                }
                return _type.Value;
            }
        }

        private BusinessObjectList<OutlookContact> _addressListEntries = null;
        /// <summary>
        /// Built on first read. An IAddressList is copied as already filled contacts, while a MAPI
        /// list yields placeholders that are loaded later in batches. The list stays null if
        /// neither inner list is set, and the setter replaces the cached list outright.
        /// </summary>
        public BusinessObjectList<OutlookContact> AddressListEntries
        {
            get
            {
                if (_addressListEntries == null)
                {
                    
                    if (InnerGarraToList != null)
                    {
                        _addressListEntries = GetGarraToContacts(InnerGarraToList);
                    }
                    else if (InnerMapiList != null)
                    {
                        _addressListEntries = GetMapiContacts(InnerMapiList);
                    }
                }
                return _addressListEntries;
            }
            set { _addressListEntries = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Wraps a MAPI address list, whose entries are read lazily through its MAPI table.
        /// </summary>
        public IQAddressList(Redemption.RDOAddressList addressList)
        {
            _innerMapiList = addressList;
        }

        /// <summary>
        /// Wraps an IAddressList, whose contacts are taken as already loaded.
        /// </summary>
        public IQAddressList(IAddressList iAddressList)
        {
            _innerGarraToList = iAddressList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates one empty contact per address entry without reading any entry data. The data
        /// arrives later, when a contact raises DataRequest.
        /// </summary>
        private PrineNex.Common.Data.BusinessObjects.BusinessObjectList<OutlookContact> GetMapiContacts(Redemption.RDOAddressList addressList)
        {
            BusinessObjectList<OutlookContact> addressListEntries = new BusinessObjectList<OutlookContact>();
            // If the table cannot be reached, this is logged as an ArgumentNullException naming
            // the list, and an empty list is returned instead of throwing.
            if (MapiTable == null)
            {
                Exception exception = new ArgumentNullException("MAPI Table of " + Name + " is null");
                Telemetry.EventLogger.WriteEntry(exception);
                return addressListEntries;
            }

            int count = addressList.AddressEntries.Count;
            for (int i = 0; i < count; i++)
            {
                OutlookContact contact = new OutlookContact();
                // The contact's Type string follows the list kind; a kind not listed here leaves
                // it unset.
                switch (Type)
                {
                    case AddressListType.olExchangeContainer:
                    case AddressListType.olExchangeGlobalAddressList:
                        contact.Type = "EX";
                        break;
                    case AddressListType.olOutlookAddressList:
                        contact.Type = "SMTP";
                        break;
                    case AddressListType.olOutlookLdapAddressList:
                        contact.Type = "WINDOWS";
                        break;
                    case AddressListType.olOtherList:
                        contact.Type = "FAX";
                        break;
                }

                // All placeholders share this handler, which fills the requesting contact and the
                // entries after it in one table read.
                contact.DataRequest += contact_DataRequest;
                addressListEntries.Add(contact);
            }
            return addressListEntries;
        }

        /// <summary>
        /// Wraps each source contact as an OutlookContact tagged GARRATO; a null Contacts
        /// collection yields an empty list.
        /// </summary>
        private BusinessObjectList<OutlookContact> GetGarraToContacts(IAddressList addressList)
        {
            BusinessObjectList<OutlookContact> addressListEntries = new BusinessObjectList<OutlookContact>();
            if (addressList.Contacts != null)
            {
                foreach (IOutlookContact outlookContact in addressList.Contacts)
                {
                    OutlookContact contact = new OutlookContact(outlookContact) { Type = "GARRATO", DisplayType = DisplayTypes.GarraTo };
                    addressListEntries.Add(contact);
                }
            }

            return addressListEntries;
        }

        /// <summary>
        /// Fills a batch of placeholders starting at the requesting contact. The contact's position
        /// in AddressListEntries is used as its row number in the MAPI table, so the table's row
        /// order has to match the entry order.
        /// </summary>
        private void contact_DataRequest(object sender, EventArgs e)
        {
            var contact = sender as OutlookContact;
            var index = AddressListEntries.IndexOf(contact);
            var counter = AddressListEntries.Count;
            var rest = counter - index;
            // The batch size is the smaller of 50 and the number of entries left from this index.
            // With 120 entries, a request at index 100 reads 20 rows (100 to 119), and a request
            // at index 10 reads 50 rows (10 to 59).
            var count = rest > 50 ? 50 : rest;
            // The table is read straight from the MAPI list rather than through MapiTable, so a
            // failure here propagates to the code that raised DataRequest.
            MAPITable mapiTable = InnerMapiList.AddressEntries.MAPITable;
            try
            {
                // Removes any restriction so that the row positions cover the whole list and match
                // the entry indices.
                mapiTable.Filter.Clear();
                var columns = new List<long>
                         {
                             PR_ENTRYID,
                             PR_DISPLAY_NAME,
                             PR_SMTP_ADDRESS,
                             PR_DISPLAY_TYPE,
                             PR_DISPLAY_TYPE_EX,
                             PR_EMAIL_ADDRESS,
                             PR_DEPARTMENT_NAME,
                             PR_COMPANY_NAME,
                             PR_TITLE,
                             PR_BUSINESS_TELEPHONE_NUMBER,
                             PR_OFFICE_LOCATION
                         };
                // Exchange lists are sorted by display name before reading and get the extra
                // binary column, so their rows carry twelve values instead of eleven. The column
                // set then fixes the order of values in each row, and GoTo moves the cursor to the
                // requesting contact's row.
                if (Type == AddressListType.olExchangeGlobalAddressList || Type == AddressListType.olExchangeContainer)
                {
                    // Sort
                    mapiTable.Sort(PR_DISPLAY_NAME, false);
                    columns.Add(ExchangeAddressBookBinaryTag);
                }
              // Columns
               mapiTable.Columns = columns.ToArray();
               
                // go to
                mapiTable.GoTo(index);

                // GetRows returns an array of rows, each an array of column values; a null result
                // is treated as no rows.
                object[] contacts = mapiTable.GetRows(count) as Object[];
                if (contacts == null)
                    contacts = new object[0];

                // i indexes the rows read and x the matching entry. If fewer rows come back than
                // were asked for, the remaining placeholders are left unfilled.
                for (int i = 0, x = index; x < index + count; x++, i++)
                {
                    if (contacts.Length > i)
                    {
                        var contactData = contacts[i] as object[];
                        AddressListEntries[x].UpdateData(contactData);
                    }
                }
            }
            finally
            {
                // Releases the filter and table COM objects even when reading fails.
                if (mapiTable != null)
                {
                    if (mapiTable.Filter != null)
                        Marshal.ReleaseComObject(mapiTable.Filter);
                    Marshal.ReleaseComObject(mapiTable);
                }
            }
        }
        #endregion

        /// <summary>
        /// Matches by name: an IAddressList is scanned using each contact's text, while a MAPI list
        /// is searched through a table restriction.
        /// </summary>
        internal BusinessObjectList<OutlookContact> SearchByName(string searchString)
        {
            BusinessObjectList<OutlookContact> outlookContacts = new BusinessObjectList<OutlookContact>();
            if (Type == AddressListType.olGarraToAddressList)
            {
                outlookContacts = SearchGarraToAddressEntries(searchString, false);
            }
            else
            {
                outlookContacts = SearchMapiAddressEntries(searchString, false);
            }
            return outlookContacts;
        }

        /// <summary>
        /// Uses the same dispatch as SearchByName but passes fullText true, so an IAddressList is
        /// matched through each contact's ContainsString instead of its text.
        /// </summary>
        internal BusinessObjectList<OutlookContact> SearchFullText(string searchString)
        {
            BusinessObjectList<OutlookContact> outlookContacts = new BusinessObjectList<OutlookContact>();
            if (Type == AddressListType.olGarraToAddressList)
            {
                outlookContacts = SearchGarraToAddressEntries(searchString, true);
            }
            else
            {
                outlookContacts = SearchMapiAddressEntries(searchString, true);
            }
            return outlookContacts;
        }


        /// <summary>
        /// Restricts the MAPI table to the search string and builds contacts straight from the
        /// returned rows. These contacts therefore carry their data and are not wired to
        /// DataRequest. Any COMException is logged and yields an empty list.
        /// </summary>
        private BusinessObjectList<OutlookContact> SearchMapiAddressEntries(string searchString, bool fullText = true)
        {
            try
            {
                BusinessObjectList<OutlookContact> outlookContacts = new BusinessObjectList<OutlookContact>();
                int[] columns = new[]
                                    {
                                        PR_ENTRYID, PR_DISPLAY_NAME, PR_SMTP_ADDRESS,
                                        PR_DISPLAY_TYPE,
                                        PR_DISPLAY_TYPE_EX,
                                        PR_EMAIL_ADDRESS,
                                        PR_DEPARTMENT_NAME,
                                        PR_COMPANY_NAME,
                                        PR_TITLE,
                                        PR_BUSINESS_TELEPHONE_NUMBER,
                                        PR_OFFICE_LOCATION
                                    };

                // Null when the table cannot be reached, in which case the search returns no
                // contacts.
                MAPITable mapiTable = GetMapiTable();
                if (mapiTable == null)
                {
                    return outlookContacts;
                }
                try
                {
                    mapiTable.Filter.Clear();
                    mapiTable.Columns = columns;
                    // Exchange lists use a case-insensitive substring match on the display name.
                    // Other lists use an equality restriction on PR_ANR, the MAPI ambiguous name
                    // resolution property.
                    if (Type == AddressListType.olExchangeGlobalAddressList || Type == AddressListType.olExchangeContainer)
                    {
                        var restrictIncludeSubstring =
                            (RestrictionContent)mapiTable.Filter.SetKind(RestrictionKind.RES_CONTENT);
                        restrictIncludeSubstring.ulPropTag = PR_DISPLAY_NAME;
                        restrictIncludeSubstring.lpProp = searchString;
                        restrictIncludeSubstring.ulFuzzyLevel =
                            ContentFuzzyLevel.FL_SUBSTRING | ContentFuzzyLevel.FL_IGNORECASE;
                        mapiTable.Filter.Restrict();
                    }
                    else
                    {
                        var restrictIncludeSubstring =
                          (RestrictionProperty)mapiTable.Filter.SetKind(RestrictionKind.RES_PROPERTY);
                        restrictIncludeSubstring.ulPropTag = PR_ANR;
                        restrictIncludeSubstring.relop = PropsRelop.RELOP_EQ;
                        restrictIncludeSubstring.lpProp = searchString;
                        mapiTable.Filter.Restrict();
                    }
                    // Only the global address list is sorted, and the sort is applied after the
                    // restriction.
                    if (Type == AddressListType.olExchangeGlobalAddressList)
                    {
                        mapiTable.Sort(PR_DISPLAY_NAME, false);
                    }

                    // At most 50 matches are returned; any further rows are not read.
                    object[] contacts = mapiTable.GetRows(50) as Object[];
                    if (contacts == null)
                        contacts = new object[0];

                    for (int i = 0; i < contacts.Length; i++)
                    {
                        var contact = contacts[i] as object[];
                        var outlookContact = new OutlookContact(contact);

                        switch (Type)
                        {
                            case AddressListType.olExchangeContainer:
                            case AddressListType.olExchangeGlobalAddressList:
                                outlookContact.Type = "EX";
                                break;

                            case AddressListType.olOutlookAddressList:
                                outlookContact.Type = "SMTP";
                                break;

                            case AddressListType.olOutlookLdapAddressList:
                                outlookContact.Type = "WINDOWS";
                                break;

                            case AddressListType.olOtherList:
                                outlookContact.Type = "FAX";
                                break;
                        }
                        outlookContacts.Add(outlookContact);
                    }
                }
                finally
                {
                    if (mapiTable != null)
                    {
                        if (mapiTable.Filter != null)
                            Marshal.ReleaseComObject(mapiTable.Filter);
                        Marshal.ReleaseComObject(mapiTable);
                    }
                }
                return outlookContacts;
            }
            catch (COMException exception)
            {
                EventLogger.WriteEntry(exception);
                return new BusinessObjectList<OutlookContact>();
            }
        }

        /// <summary>
        /// Unlike MapiTable, this turns only a COMException into null; other exceptions propagate.
        /// </summary>
        private MAPITable GetMapiTable()
        {
            try
            {
                return InnerMapiList.AddressEntries.MAPITable;
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Scans the IAddressList in memory and skips items that are not IOutlookContact. In
        /// full-text mode, a non-null ContainsString result counts as a match. Otherwise the
        /// contact's ToString must contain the search string ignoring case, so "ab" matches a
        /// contact whose text is "Abc".
        /// </summary>
        private BusinessObjectList<OutlookContact> SearchGarraToAddressEntries(string searchString, bool fullText = true)
        {
            BusinessObjectList<OutlookContact> outlookContacts = new BusinessObjectList<OutlookContact>();
            IAddressList addressList = InnerGarraToList;
            if (addressList != null && addressList.Contacts != null)
            {
                foreach (BusinessObject businessObject in addressList.Contacts)
                {
                    if (businessObject is IOutlookContact)
                    {
                        if (fullText? businessObject.ContainsString(searchString) != null : businessObject.ToString().ToLower().Contains(searchString.ToLower()))
                        {
                            OutlookContact contact = new OutlookContact(businessObject as IOutlookContact) { DisplayType = DisplayTypes.GarraTo, Type = "GARRATO" };
                            outlookContacts.Add(contact);
                        }
                    }
                }
            }
            return outlookContacts;
        }

        /// <summary>
        /// Keeps each entry that has at least one skill whose PrimaryKeyValue is contained in
        /// skills. The break stops after the first hit, so each contact is added only once.
        /// </summary>
        internal BusinessObjectList<OutlookContact> FilterBySkills(BusinessObjectList<BusinessObject> skills)
        {
            BusinessObjectList<OutlookContact> outlookContacts = new BusinessObjectList<OutlookContact>();
            foreach (OutlookContact outlookContact in AddressListEntries)
            {
                foreach (BusinessObject businessObject in outlookContact.Skills)
                {
                    if (skills.Contains(businessObject.PrimaryKeyValue))
                    {
                        outlookContacts.Add(outlookContact);
                        break;
                    }
                }
            }
            return outlookContacts;
        }

        /// <summary>
        /// Reloads the IAddressList source if there is one and drops the cached entries, so the
        /// next read of AddressListEntries rebuilds them. Name and Type keep their cached values.
        /// </summary>
        internal void Reload()
        {
            if (InnerGarraToList != null)
            {
                InnerGarraToList.Reload();
            }
            _addressListEntries = null;
        }
    }
}
