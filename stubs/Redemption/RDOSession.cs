// Stand-in for the Redemption MAPI library (no package is served, and MAPI needs a desktop mail profile).
// This file: the session, its profiles, stores and folders, held in memory. MapiProfile is the stand-in's
// host side: what a mail profile, its message stores and its address book server hold on a desktop.
// The objects the product releases with Marshal.ReleaseComObject (folders, messages, recipients, address
// entries, tables) derive from StandIn.ComObject, so they are COM objects under Mono (see Ole32.cs for that
// and for what Mono then asks of their code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Redemption
{
    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12,
        olFolderTasks = 13, olFolderDrafts = 16
    }

    public enum rdoAccountCategory { acStore = 1, acMail = 2, acAddressBook = 3 }

    /// <summary>Error codes the stand-in raises the way MAPI does.</summary>
    internal static class MapiError
    {
        public static COMException NotFound(string what) { return new COMException("MAPI_E_NOT_FOUND: " + what, unchecked((int)0x8004010F)); }
        public static COMException NotLoggedOn() { return new COMException("MAPI_E_NOT_INITIALIZED: the session is not logged on", unchecked((int)0x80040605)); }
        public static string NewId() { return Guid.NewGuid().ToString("N").ToUpperInvariant(); }
    }

    /// <summary>
    /// A mail profile: its stores (the first is the default), accounts, address book and user.
    /// Profiles are created on first use by name; Reset forgets them all.
    /// </summary>
    public class MapiProfile
    {
        private static readonly Dictionary<string, MapiProfile> _profiles = new Dictionary<string, MapiProfile>(StringComparer.OrdinalIgnoreCase);

        static MapiProfile() { Ole32.Map(); }

        public static string DefaultProfileName { get; set; } = "Outlook";

        public static MapiProfile Get(string name)
        {
            lock (_profiles)
            {
                MapiProfile profile;
                if (!_profiles.TryGetValue(name, out profile))
                {
                    _profiles[name] = profile = new MapiProfile(name);
                }
                return profile;
            }
        }

        public static void Reset()
        {
            lock (_profiles) { _profiles.Clear(); }
        }

        private MapiProfile(string name)
        {
            Name = name;
            Stores = new RDOStores(this);
            Accounts = new RDOAccounts();
            AddressBook = new RDOAddressBook(this);
            AddStore("Mailbox - " + name);
        }

        public string Name { get; private set; }
        public bool Offline { get; set; }
        public RDOStores Stores { get; private set; }
        public RDOAccounts Accounts { get; private set; }
        public RDOAddressBook AddressBook { get; private set; }
        public RDOAddressEntry CurrentUser { get; set; }
        /// <summary>Items shown with Display (there is no inspector window here).</summary>
        public List<RDOMail> Inspectors { get; } = new List<RDOMail>();
        /// <summary>Entries whose Details were asked for (there is no details window here).</summary>
        public List<RDOAddressEntry> DetailsShown { get; } = new List<RDOAddressEntry>();

        public RDOStore AddStore(string name)
        {
            var store = new RDOStore(this, name);
            Stores.List.Add(store);
            return store;
        }

        /// <summary>Adds a mail account whose user is <paramref name="user"/>.</summary>
        public RDOAccount AddAccount(string name, RDOAddressEntry user)
        {
            var account = new RDOAccount { Name = name, CurrentUser = user };
            Accounts.List.Add(account);
            return account;
        }

        internal RDOMail FindMessage(string entryId)
        {
            return Stores.List.Select(s => s.FindMessage(entryId)).FirstOrDefault(m => m != null);
        }
    }

    public class RDOSession
    {
        static RDOSession() { Ole32.Map(); }

        private MapiProfile _profile;

        internal MapiProfile Profile
        {
            get
            {
                if (_profile == null) throw MapiError.NotLoggedOn();
                return _profile;
            }
        }

        /// <summary>The MAPI session object; here the profile, so two sessions can share one.</summary>
        public object MAPIOBJECT
        {
            get { return _profile; }
            set
            {
                var profile = value as MapiProfile;
                if (profile == null) throw new COMException("MAPIOBJECT is not a MAPI session", unchecked((int)0x80070057));
                _profile = profile;
            }
        }

        public bool LoggedOn { get { return _profile != null; } }

        public void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMail)
        {
            var name = ProfileName as string;
            _profile = MapiProfile.Get(string.IsNullOrEmpty(name) ? MapiProfile.DefaultProfileName : name);
        }

        public void Logoff()
        {
            _profile = null;
        }

        public bool Offline { get { return Profile.Offline; } }
        public RDOAddressEntry CurrentUser { get { return Profile.CurrentUser; } }
        public RDOAccounts Accounts { get { return Profile.Accounts; } }
        public RDOStores Stores { get { return Profile.Stores; } }
        public RDOAddressBook AddressBook { get { return Profile.AddressBook; } }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return Stores.DefaultStore.GetDefaultFolder(FolderType);
        }

        public RDOStore GetStoreFromID(string StoreID)
        {
            var store = Stores.List.FirstOrDefault(s => s.EntryID == StoreID);
            if (store == null) throw MapiError.NotFound("store " + StoreID);
            return store;
        }

        /// <summary>Looks only in the default store, as MAPI does without a store id.</summary>
        public RDOMail GetMessageFromID(string EntryIDMessage)
        {
            return Stores.DefaultStore.GetMessageFromID(EntryIDMessage);
        }

        public RDOAddressEntry GetAddressEntryFromID(string EntryID, object Flags = null)
        {
            return Profile.AddressBook.FindEntry(EntryID) ?? throw MapiError.NotFound("address entry " + EntryID);
        }

        public RDOAddressList GetAddressListFromID(string EntryID)
        {
            return Profile.AddressBook.Lists.FirstOrDefault(l => l.EntryID == EntryID) ?? throw MapiError.NotFound("address list " + EntryID);
        }

        /// <summary>An Outlook object hands over its MAPI object through its MAPIOBJECT property.</summary>
        public object GetRDOObjectFromOutlookObject(object OutlookObject)
        {
            if (OutlookObject is RDOMail || OutlookObject is RDOFolder) return OutlookObject;
            var property = OutlookObject == null ? null : OutlookObject.GetType().GetProperty("MAPIOBJECT");
            if (property == null) throw new COMException("not an Outlook object", unchecked((int)0x80070057));
            return property.GetValue(OutlookObject, null);
        }

        public RDOMail GetMessageFromMsgFile(string FileName, bool CreateNew)
        {
            return MsgFile.Open(Profile, FileName, CreateNew);
        }
    }

    public class RDOAccount
    {
        public string Name { get; set; }
        public RDOAddressEntry CurrentUser { get; set; }
    }

    public class RDOAccounts : IEnumerable
    {
        internal readonly List<RDOAccount> List = new List<RDOAccount>();
        public int Count { get { return List.Count; } }
        public RDOAccountOrderList GetOrder(rdoAccountCategory Category) { return new RDOAccountOrderList(List); }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    public class RDOAccountOrderList : IEnumerable
    {
        private readonly List<RDOAccount> _accounts;
        internal RDOAccountOrderList(List<RDOAccount> accounts) { _accounts = accounts.ToList(); }
        public int Count { get { return _accounts.Count; } }
        /// <summary>1-based, like every MAPI collection.</summary>
        public RDOAccount Item(object Index) { return _accounts[Convert.ToInt32(Index) - 1]; }
        public IEnumerator GetEnumerator() { return _accounts.GetEnumerator(); }
    }

    public class RDOStores : IEnumerable
    {
        private readonly MapiProfile _profile;
        internal readonly List<RDOStore> List = new List<RDOStore>();
        internal RDOStores(MapiProfile profile) { _profile = profile; }
        public int Count { get { return List.Count; } }
        public RDOStore DefaultStore { get { return List[0]; } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    public class RDOStore
    {
        private readonly Dictionary<rdoDefaultFolders, RDOFolder> _defaultFolders = new Dictionary<rdoDefaultFolders, RDOFolder>();

        internal RDOStore(MapiProfile profile, string name)
        {
            Profile = profile;
            Name = name;
            EntryID = MapiError.NewId();
            RootFolder = RDOFolder.Create(this, null, "Root", rdoDefaultFolders.olFolderInbox);
            IPMRootFolder = RootFolder.Folders.Add("Top of Information Store");
            var names = new Dictionary<rdoDefaultFolders, string>
            {
                { rdoDefaultFolders.olFolderInbox, "Inbox" }, { rdoDefaultFolders.olFolderOutbox, "Outbox" },
                { rdoDefaultFolders.olFolderSentMail, "Sent Items" }, { rdoDefaultFolders.olFolderDeletedItems, "Deleted Items" },
                { rdoDefaultFolders.olFolderDrafts, "Drafts" }, { rdoDefaultFolders.olFolderCalendar, "Calendar" },
                { rdoDefaultFolders.olFolderContacts, "Contacts" }, { rdoDefaultFolders.olFolderTasks, "Tasks" },
                { rdoDefaultFolders.olFolderNotes, "Notes" }, { rdoDefaultFolders.olFolderJournal, "Journal" }
            };
            foreach (var pair in names)
            {
                _defaultFolders[pair.Key] = IPMRootFolder.Folders.Add(pair.Value, pair.Key);
            }
        }

        internal MapiProfile Profile { get; private set; }
        public string Name { get; set; }
        public string EntryID { get; private set; }
        public RDOFolder RootFolder { get; private set; }
        public RDOFolder IPMRootFolder { get; private set; }

        /// <summary>Throws MAPI_E_NOT_FOUND once the folder was deleted, as MAPI does.</summary>
        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            RDOFolder folder;
            if (!_defaultFolders.TryGetValue(FolderType, out folder) || folder.Deleted) throw MapiError.NotFound("default folder " + FolderType);
            return folder;
        }

        public RDOMail GetMessageFromID(string EntryIDMessage)
        {
            return FindMessage(EntryIDMessage) ?? throw MapiError.NotFound("message " + EntryIDMessage);
        }

        internal RDOMail FindMessage(string entryId)
        {
            return entryId == null ? null : RootFolder.AllItems().FirstOrDefault(m => m.EntryID == entryId);
        }
    }

    public class RDOFolder : StandIn.ComObject
    {
        private RDOFolder(RDOStore store, RDOFolder parent, string name, rdoDefaultFolders defaultItemType)
        {
            Store = store;
            Parent = parent;
            Name = name;
            DefaultItemType = defaultItemType;
            EntryID = MapiError.NewId();
        }

        /// <summary>
        /// A new folder whose subfolders and items have it as their parent as created: inside its own members
        /// (the constructor too) a COM object is a second reference, which is no COM object (see Ole32.cs).
        /// </summary>
        internal static RDOFolder Create(RDOStore store, RDOFolder parent, string name, rdoDefaultFolders defaultItemType)
        {
            var folder = new RDOFolder(store, parent, name, defaultItemType);
            folder.Folders = new RDOFolders(folder);
            folder.Items = new RDOItems(folder);
            return folder;
        }

        public string Name { get; set; }
        public string EntryID { get; private set; }
        public string StoreID { get { return Store.EntryID; } }
        public RDOStore Store { get; private set; }
        public RDOFolder Parent { get; private set; }
        public RDOFolders Folders { get; private set; }
        public RDOItems Items { get; private set; }
        /// <summary>The kind of item Items.Add creates (the folder type given on creation).</summary>
        public rdoDefaultFolders DefaultItemType { get; private set; }
        internal bool Deleted { get; private set; }

        public void Delete()
        {
            if (Parent != null) Parent.Folders.List.Remove(this);
            Deleted = true;
        }

        internal IEnumerable<RDOMail> AllItems()
        {
            return Items.List.Concat(Folders.List.SelectMany(f => f.AllItems()));
        }
    }

    public class RDOFolders : IEnumerable
    {
        private readonly RDOFolder _owner;
        internal readonly List<RDOFolder> List = new List<RDOFolder>();
        internal RDOFolders(RDOFolder owner) { _owner = owner; }

        public int Count { get { return List.Count; } }

        /// <summary>By 1-based index or by name; a missing name gives null.</summary>
        public RDOFolder Item(object Index)
        {
            if (Index is string)
            {
                return List.FirstOrDefault(f => string.Equals(f.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
            }
            return List[Convert.ToInt32(Index) - 1];
        }

        /// <summary>Type is a default folder number (the Outlook and Redemption enums share them).</summary>
        public RDOFolder Add(string Name, object Type = null)
        {
            if (Item(Name) != null) throw new COMException("MAPI_E_COLLISION: a folder named " + Name + " exists", unchecked((int)0x80040604));
            var itemType = Type == null || Type == System.Type.Missing ? _owner.DefaultItemType : (rdoDefaultFolders)Convert.ToInt32(Type);
            var folder = RDOFolder.Create(_owner.Store, _owner, Name, itemType);
            List.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    public class RDOItems : IEnumerable
    {
        private readonly RDOFolder _folder;
        internal readonly List<RDOMail> List = new List<RDOMail>();
        internal RDOItems(RDOFolder folder) { _folder = folder; }

        public int Count { get { return List.Count; } }
        public RDOMail Item(object Index) { return List[Convert.ToInt32(Index) - 1]; }

        /// <summary>A new unsaved item of the folder's kind; it joins the folder when saved.</summary>
        public RDOMail Add(object Type = null)
        {
            RDOMail item;
            switch (_folder.DefaultItemType)
            {
                case rdoDefaultFolders.olFolderCalendar: item = new RDOAppointmentItem(); break;
                case rdoDefaultFolders.olFolderTasks: item = new RDOTaskItem(); break;
                case rdoDefaultFolders.olFolderContacts: item = new RDOContactItem(); break;
                case rdoDefaultFolders.olFolderNotes: item = new RDOMail { MessageClass = "IPM.StickyNote" }; break;
                case rdoDefaultFolders.olFolderJournal: item = new RDOMail { MessageClass = "IPM.Activity" }; break;
                default: item = new RDOMail(); break;
            }
            RDOMail.Attach(item, _folder.Store.Profile, _folder);
            return item;
        }

        /// <summary>
        /// Restriction of the form [Property] = 'value' (quotes inside doubled); gives the first
        /// match or null.
        /// </summary>
        public RDOMail Find(string Filter)
        {
            var match = Regex.Match(Filter ?? string.Empty, @"^\s*\[([^\]]+)\]\s*=\s*'((?:[^']|'')*)'\s*$");
            if (!match.Success) throw new COMException("cannot parse the restriction " + Filter, unchecked((int)0x80070057));
            var value = match.Groups[2].Value.Replace("''", "'");
            return List.FirstOrDefault(m => string.Equals(Convert.ToString(m.GetNamed(match.Groups[1].Value)), value, StringComparison.OrdinalIgnoreCase));
        }

        internal void Join(RDOMail item)
        {
            if (!List.Contains(item)) List.Add(item);
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }
}
