// Stand-in for the Redemption MAPI library (no package is served, and MAPI needs a desktop mail profile).
// This file: the address book, its lists and entries, and MAPI tables over a list's entries, held in memory.
// Entry properties live in one bag keyed by MAPI property tag, so the typed members, the [tag] indexer
// and table columns read the same values. Free/busy is worked out from the entry's mailbox calendar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Redemption
{
    public class RDOAddressBook
    {
        private readonly MapiProfile _profile;
        internal readonly List<RDOAddressList> Lists = new List<RDOAddressList>();
        private readonly List<RDOAddressEntry> _oneOffs = new List<RDOAddressEntry>();

        internal RDOAddressBook(MapiProfile profile) { _profile = profile; }

        public RDOAddressLists AddressLists(object Refresh = null) { return new RDOAddressLists(Lists); }

        /// <summary>Adds an address book container; displayType is its PR_DISPLAY_TYPE (0x20000 global list, 0x50000 Outlook contacts ...).</summary>
        public RDOAddressList AddList(string name, int displayType)
        {
            var list = new RDOAddressList(_profile, name) { Default = Lists.Count == 0 };
            list[0x39000003] = displayType;
            Lists.Add(list);
            return list;
        }

        /// <summary>There is no address book window here: the picker ends as if cancelled.</summary>
        public RDORecipients ShowAddressBook(object Recipients = null, object Title = null, object OneAddress = null, object ForceResolution = null,
            object RecipLists = null, object ToLabel = null, object CcLabel = null, object BccLabel = null, object ParentWindow = null)
        {
            throw new COMException("MAPI_E_USER_CANCEL: no address book window is available", unchecked((int)0x80040113));
        }

        internal IEnumerable<RDOAddressEntry> AllEntries()
        {
            return Lists.SelectMany(l => l.AddressEntries.List.SelectMany(RDOAddressEntry.WithMembers)).Concat(_oneOffs);
        }

        internal RDOAddressEntry FindEntry(string entryId)
        {
            return AllEntries().FirstOrDefault(e => e.EntryID == entryId);
        }

        /// <summary>Exact name, address, SMTP address or alias; an unknown SMTP address becomes a one-off entry.</summary>
        internal RDOAddressEntry ResolveName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Func<string, bool> same = v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase);
            var entry = AllEntries().FirstOrDefault(e => same(e.Name) || same(e.Address) || same(e.SMTPAddress) || same(e.Alias));
            if (entry == null && name.Contains("@"))
            {
                entry = new RDOAddressEntry(_profile, null) { Type = "SMTP", Name = name, Address = name, SMTPAddress = name };
                _oneOffs.Add(entry);
            }
            return entry;
        }
    }

    public class RDOAddressLists : IEnumerable
    {
        private readonly List<RDOAddressList> _lists;
        internal RDOAddressLists(List<RDOAddressList> lists) { _lists = lists; }
        public int Count { get { return _lists.Count; } }
        public RDOAddressList Item(object Index) { return _lists[Convert.ToInt32(Index) - 1]; }
        public IEnumerator GetEnumerator() { return _lists.ToList().GetEnumerator(); }
    }

    public class RDOAddressList
    {
        private readonly Dictionary<object, object> _fields = new Dictionary<object, object>();

        internal RDOAddressList(MapiProfile profile, string name)
        {
            Name = name;
            EntryID = MapiError.NewId();
            AddressEntries = new RDOAddressEntries(profile, this);
        }

        public string Name { get; set; }
        public string EntryID { get; private set; }
        public bool Default { get; set; }
        public RDOAddressEntries AddressEntries { get; private set; }
        public dynamic this[object PropTag] { get { return new FieldAccessor(_fields)[PropTag]; } set { new FieldAccessor(_fields)[PropTag] = value; } }
    }

    public class RDOAddressEntries : IEnumerable
    {
        private readonly MapiProfile _profile;
        private readonly object _owner;
        internal readonly List<RDOAddressEntry> List = new List<RDOAddressEntry>();

        internal RDOAddressEntries(MapiProfile profile, object owner) { _profile = profile; _owner = owner; }

        public int Count { get { return List.Count; } }
        public RDOAddressEntry Item(object Index) { return List[Convert.ToInt32(Index) - 1]; }

        public RDOAddressEntry Add(string AddressType, string Name, string Address)
        {
            var entry = new RDOAddressEntry(_profile, this) { Type = AddressType, Name = Name, Address = Address };
            List.Add(entry);
            return entry;
        }

        /// <summary>A fresh table over the entries as they are now.</summary>
        public MAPITable MAPITable { get { return new MAPITable(List); } }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }

    public class RDOAddressEntry : StandIn.ComObject
    {
        internal const int PR_ENTRYID = 0x0FFF0102, PR_DISPLAY_NAME = 0x3001001E, PR_ADDRTYPE = 0x3002001E, PR_EMAIL_ADDRESS = 0x3003001E,
            PR_DISPLAY_TYPE = 0x39000003, PR_SMTP_ADDRESS = 0x39FE001E, PR_ACCOUNT = 0x3A00001E, PR_GIVEN_NAME = 0x3A06001E,
            PR_SURNAME = 0x3A11001E, PR_COMPANY_NAME = 0x3A16001E, PR_DEPARTMENT_NAME = 0x3A18001E, PR_COUNTRY = 0x3A26001E,
            PR_LOCALITY = 0x3A27001E, PR_STREET_ADDRESS = 0x3A29001E, PR_POSTAL_CODE = 0x3A2A001E, PR_ASSISTANT = 0x3A30001E,
            PR_EMS_AB_ASSOC_NT_ACCOUNT = unchecked((int)0x80270102);

        private readonly Dictionary<object, object> _fields = new Dictionary<object, object>();
        private readonly MapiProfile _profile;
        private readonly RDOAddressEntries _owner;

        internal RDOAddressEntry(MapiProfile profile, RDOAddressEntries owner)
        {
            _profile = profile;
            _owner = owner;
            EntryID = MapiError.NewId();
            Members = new RDOAddressEntries(profile, this);
        }

        private string Text(int tag) { return Fields[tag] as string; }

        /// <summary>Any property by tag; binary ones are read as arrays.</summary>
        public dynamic this[object PropTag] { get { return Fields[PropTag]; } set { Fields[PropTag] = value; } }
        public FieldAccessor Fields { get { return new FieldAccessor(_fields); } }

        public string EntryID { get; private set; }
        public string Name { get { return Text(PR_DISPLAY_NAME); } set { Fields[PR_DISPLAY_NAME] = value; } }
        public string Address { get { return Text(PR_EMAIL_ADDRESS); } set { Fields[PR_EMAIL_ADDRESS] = value; } }
        public string Type { get { return Text(PR_ADDRTYPE); } set { Fields[PR_ADDRTYPE] = value; } }
        public string SMTPAddress { get { return Text(PR_SMTP_ADDRESS); } set { Fields[PR_SMTP_ADDRESS] = value; } }
        public string Alias { get { return Text(PR_ACCOUNT); } set { Fields[PR_ACCOUNT] = value; } }
        public string FirstName { get { return Text(PR_GIVEN_NAME); } set { Fields[PR_GIVEN_NAME] = value; } }
        public string LastName { get { return Text(PR_SURNAME); } set { Fields[PR_SURNAME] = value; } }
        public string CompanyName { get { return Text(PR_COMPANY_NAME); } set { Fields[PR_COMPANY_NAME] = value; } }
        public string Department { get { return Text(PR_DEPARTMENT_NAME); } set { Fields[PR_DEPARTMENT_NAME] = value; } }
        public string Country { get { return Text(PR_COUNTRY); } set { Fields[PR_COUNTRY] = value; } }
        public string City { get { return Text(PR_LOCALITY); } set { Fields[PR_LOCALITY] = value; } }
        public string StreetAddress { get { return Text(PR_STREET_ADDRESS); } set { Fields[PR_STREET_ADDRESS] = value; } }
        public string PostalCode { get { return Text(PR_POSTAL_CODE); } set { Fields[PR_POSTAL_CODE] = value; } }
        public string AssistantName { get { return Text(PR_ASSISTANT); } set { Fields[PR_ASSISTANT] = value; } }
        /// <summary>0 mail user, 1 distribution list, 5 personal distribution list ...</summary>
        public int DisplayType { get { return Fields[PR_DISPLAY_TYPE] ?? 0; } set { Fields[PR_DISPLAY_TYPE] = value; } }

        /// <summary>The owner's Windows account as an S-1-... string; kept in the Exchange binary property.</summary>
        public string NTAccountSid
        {
            get
            {
                var bytes = Fields.Raw(PR_EMS_AB_ASSOC_NT_ACCOUNT) as byte[];
                return bytes == null ? null : new SecurityIdentifier(bytes, 0).Value;
            }
            set
            {
                if (value == null) { Fields[PR_EMS_AB_ASSOC_NT_ACCOUNT] = null; return; }
                var sid = new SecurityIdentifier(value);
                var bytes = new byte[sid.BinaryLength];
                sid.GetBinaryForm(bytes, 0);
                Fields[PR_EMS_AB_ASSOC_NT_ACCOUNT] = bytes;
            }
        }

        public RDOAddressEntries Members { get; private set; }
        /// <summary>The store whose calendar gives this entry's free/busy and whose Inbox receives its mail.</summary>
        public RDOStore Mailbox { get; set; }
        /// <summary>The contact item behind an entry of a contacts address list.</summary>
        public RDOContactItem Contact { get; set; }
        public RDOSession Session { get { var session = new RDOSession(); session.MAPIOBJECT = _profile; return session; } }

        public RDOContactItem GetContact() { return Contact; }

        public void Delete()
        {
            if (_owner == null) throw new COMException("MAPI_E_NO_ACCESS: a one-off entry cannot be deleted", unchecked((int)0x80070005));
            _owner.List.Remove(this);
        }

        /// <summary>There is no details window here; the request is recorded on the profile.</summary>
        public void Details(object ParentWnd = null)
        {
            _profile.DetailsShown.Add(this);
        }

        /// <summary>
        /// One character per MinPerChar slot for 30 days from Start: 0 free, 1 tentative, 2 busy, 3 out of
        /// office (only 0/1 unless CompleteFormat). Empty when the entry has no mailbox here.
        /// </summary>
        public string GetFreeBusy(DateTime Start, int MinPerChar, object CompleteFormat = null)
        {
            if (Mailbox == null) return string.Empty;
            var appointments = Mailbox.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar).Items.List.OfType<RDOAppointmentItem>().ToList();
            var complete = CompleteFormat is bool && (bool)CompleteFormat;
            var slots = new char[30 * 24 * 60 / MinPerChar];
            for (int i = 0; i < slots.Length; i++)
            {
                var from = Start.AddMinutes(i * MinPerChar);
                var to = from.AddMinutes(MinPerChar);
                var status = appointments.Where(a => a.Start < to && a.End > from).Select(a => (int)a.BusyStatus).DefaultIfEmpty(0).Max();
                slots[i] = (char)('0' + (complete ? status : Math.Min(status, 1)));
            }
            return new string(slots);
        }

        /// <summary>Static, so the entry is given as its list holds it, not as the second reference its own members see (see Ole32.cs).</summary>
        internal static IEnumerable<RDOAddressEntry> WithMembers(RDOAddressEntry entry)
        {
            return new[] { entry }.Concat(entry.Members.List.SelectMany(WithMembers));
        }

        /// <summary>A column value as MAPI tables give it: binaries as arrays of boxed bytes.</summary>
        internal object Column(int tag)
        {
            if (tag != PR_ENTRYID) return Fields[tag];
            return Enumerable.Range(0, EntryID.Length / 2).Select(i => (object)Convert.ToByte(EntryID.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    public enum RestrictionKind { RES_AND = 0, RES_OR = 1, RES_NOT = 2, RES_CONTENT = 3, RES_PROPERTY = 4 }

    [Flags]
    public enum ContentFuzzyLevel { FL_FULLSTRING = 0, FL_SUBSTRING = 1, FL_PREFIX = 2, FL_IGNORECASE = 0x10000, FL_IGNORENONSPACE = 0x20000, FL_LOOSE = 0x40000 }

    public enum PropsRelop { RELOP_LT = 0, RELOP_LE = 1, RELOP_GT = 2, RELOP_GE = 3, RELOP_EQ = 4, RELOP_NE = 5, RELOP_RE = 6 }

    public abstract class Restriction
    {
        internal abstract bool Matches(RDOAddressEntry entry);
    }

    public class RestrictionContent : Restriction
    {
        public int ulPropTag { get; set; }
        public object lpProp { get; set; }
        public ContentFuzzyLevel ulFuzzyLevel { get; set; }

        internal override bool Matches(RDOAddressEntry entry)
        {
            var value = Convert.ToString(entry.Fields[ulPropTag]) ?? string.Empty;
            var wanted = Convert.ToString(lpProp) ?? string.Empty;
            var comparison = (ulFuzzyLevel & ContentFuzzyLevel.FL_IGNORECASE) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            if ((ulFuzzyLevel & ContentFuzzyLevel.FL_SUBSTRING) != 0) return value.IndexOf(wanted, comparison) >= 0;
            if ((ulFuzzyLevel & ContentFuzzyLevel.FL_PREFIX) != 0) return value.StartsWith(wanted, comparison);
            return string.Equals(value, wanted, comparison);
        }
    }

    public class RestrictionProperty : Restriction
    {
        private const int PR_ANR = 0x360C001E;

        public int ulPropTag { get; set; }
        public PropsRelop relop { get; set; }
        public object lpProp { get; set; }

        /// <summary>PR_ANR is ambiguous name resolution: a word of the name, the alias or the SMTP address starts with the value.</summary>
        internal override bool Matches(RDOAddressEntry entry)
        {
            var wanted = Convert.ToString(lpProp) ?? string.Empty;
            if (ulPropTag == PR_ANR)
            {
                var words = (entry.Name ?? string.Empty).Split(' ').Concat(new[] { entry.Alias, entry.SMTPAddress, entry.FirstName, entry.LastName });
                return words.Any(w => w != null && w.StartsWith(wanted, StringComparison.OrdinalIgnoreCase));
            }
            var order = string.Compare(Convert.ToString(entry.Fields[ulPropTag]), wanted, StringComparison.OrdinalIgnoreCase);
            switch (relop)
            {
                case PropsRelop.RELOP_LT: return order < 0;
                case PropsRelop.RELOP_LE: return order <= 0;
                case PropsRelop.RELOP_GT: return order > 0;
                case PropsRelop.RELOP_GE: return order >= 0;
                case PropsRelop.RELOP_NE: return order != 0;
                default: return order == 0;
            }
        }
    }

    public class TableFilter : StandIn.ComObject
    {
        private readonly MAPITable _table;
        internal TableFilter(MAPITable table) { _table = table; }
        internal Restriction Restriction { get; private set; }

        public void Clear()
        {
            Restriction = null;
            _table.Apply(null);
        }

        public object SetKind(RestrictionKind Kind)
        {
            switch (Kind)
            {
                case RestrictionKind.RES_CONTENT: return Restriction = new RestrictionContent();
                case RestrictionKind.RES_PROPERTY: return Restriction = new RestrictionProperty();
                default: throw new COMException("MAPI_E_TOO_COMPLEX: restriction kind " + Kind, unchecked((int)0x80040117));
            }
        }

        public void Restrict() { _table.Apply(Restriction); }
    }

    /// <summary>Rows of an address list: Columns picks the properties, GoTo moves the cursor, GetRows reads on.</summary>
    public class MAPITable : StandIn.ComObject
    {
        private readonly List<RDOAddressEntry> _all;
        private List<RDOAddressEntry> _rows;
        private int[] _columns = { RDOAddressEntry.PR_ENTRYID, RDOAddressEntry.PR_DISPLAY_NAME };
        private int _cursor;

        internal MAPITable(List<RDOAddressEntry> entries)
        {
            _all = entries.ToList();
            _rows = _all;
            Filter = new TableFilter(this);
        }

        public TableFilter Filter { get; private set; }
        public int RowCount { get { return _rows.Count; } }

        /// <summary>Property tags as an int or long array.</summary>
        public object Columns
        {
            get { return _columns; }
            set { _columns = ((IEnumerable)value).Cast<object>().Select(t => (int)FieldAccessor.Normalize(t)).ToArray(); }
        }

        internal void Apply(Restriction restriction)
        {
            _rows = restriction == null ? _all : _all.Where(restriction.Matches).ToList();
            _cursor = 0;
        }

        public void Sort(object Columns, object Descending = null)
        {
            var tag = (int)FieldAccessor.Normalize(Columns);
            var ordered = _rows.OrderBy(e => (string)Convert.ToString(e.Fields[tag]), StringComparer.OrdinalIgnoreCase);
            _rows = (Descending is bool && (bool)Descending ? ordered.Reverse() : ordered).ToList();
            _cursor = 0;
        }

        public void GoTo(int Row) { _cursor = Math.Max(0, Math.Min(Row, _rows.Count)); }

        /// <summary>Up to Count rows from the cursor, each an array of the column values.</summary>
        public object GetRows(int Count)
        {
            // e.Column is called, not made a delegate: a delegate on a COM object would skip Mono's call into it (see Ole32.cs).
            var rows = _rows.Skip(_cursor).Take(Count).Select(e => (object)_columns.Select(tag => e.Column(tag)).ToArray()).ToArray();
            _cursor += rows.Length;
            return rows;
        }
    }
}
