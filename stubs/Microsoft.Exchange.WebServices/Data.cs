// Stand-in for Exchange Web Services (Microsoft.Exchange.WebServices.Data; no package is served and no
// Exchange server can be had). The client classes the product calls, answering from the mailboxes
// registered with ExchangeServer (see ExchangeServer.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013 }
    public enum WellKnownFolderName { Contacts, Calendar, Inbox }
    public enum LogicalOperator { And, Or }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum PhysicalAddressKey { Business, Home, Other }
    public enum PhoneNumberKey { BusinessPhone, HomePhone, MobilePhone }
    public enum MeetingAttendeeType { Organizer, Required, Optional, Room, Resource }
    public enum LegacyFreeBusyStatus { Free, Tentative, Busy, OOF, WorkingElsewhere, NoData }
    public enum SuggestionQuality { Excellent, Good, Fair, Poor }
    public enum FreeBusyViewType { None, MergedOnly, FreeBusy, FreeBusyMerged, Detailed, DetailedMerged }
    public enum AvailabilityData { FreeBusy, Suggestions, FreeBusyAndSuggestions }
    public enum ServiceResult { Success, Warning, Error }

    public class ServiceLocalException : Exception { public ServiceLocalException(string message) : base(message) { } }
    public class ServiceRemoteException : Exception { public ServiceRemoteException(string message) : base(message) { } }
    public class ServiceRequestException : ServiceRemoteException { public ServiceRequestException(string message) : base(message) { } }
    public class ServiceResponseException : ServiceRemoteException { public ServiceResponseException(string message) : base(message) { } }

    public class ExchangeCredentials
    {
        internal NetworkCredential Credential { get; private set; }
        public static implicit operator ExchangeCredentials(NetworkCredential credentials)
        {
            return credentials == null ? null : new ExchangeCredentials { Credential = credentials };
        }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion) { RequestedServerVersion = requestedServerVersion; }

        public ExchangeVersion RequestedServerVersion { get; private set; }
        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }

        /// <summary>The mailbox calendars' events in the window, one result per attendee; an unknown attendee is an error.</summary>
        public GetUserAvailabilityResults GetUserAvailability(IEnumerable<AttendeeInfo> attendees, TimeWindow timeWindow, AvailabilityData requestedData, AvailabilityOptions options)
        {
            var mailbox = ExchangeServer.Connect(this);
            var results = new ServiceResponseCollection<AttendeeAvailability>();
            foreach (var attendee in attendees)
            {
                var calendar = mailbox.Calendar(attendee.SmtpAddress);
                var availability = new AttendeeAvailability(calendar == null ? ServiceResult.Error : ServiceResult.Success);
                if (calendar != null)
                {
                    availability.CalendarEvents.AddRange(calendar.Where(e => e.StartTime < timeWindow.EndTime && e.EndTime > timeWindow.StartTime).OrderBy(e => e.StartTime));
                }
                results.Add(availability);
            }
            return new GetUserAvailabilityResults { AttendeesAvailability = results };
        }
    }

    public class AttendeeInfo
    {
        public AttendeeInfo(string smtpAddress, MeetingAttendeeType attendeeType, bool excludeConflicts)
        {
            SmtpAddress = smtpAddress;
            AttendeeType = attendeeType;
            ExcludeConflicts = excludeConflicts;
        }
        public string SmtpAddress { get; private set; }
        public MeetingAttendeeType AttendeeType { get; private set; }
        public bool ExcludeConflicts { get; private set; }
    }

    public class TimeWindow
    {
        public TimeWindow(DateTime startTime, DateTime endTime) { StartTime = startTime; EndTime = endTime; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
    }

    public class AvailabilityOptions
    {
        public int MeetingDuration { get; set; }
        public int MaximumNonWorkHoursSuggestionsPerDay { get; set; }
        public SuggestionQuality MinimumSuggestionQuality { get; set; }
        public FreeBusyViewType RequestedFreeBusyView { get; set; }
    }

    public class CalendarEvent
    {
        internal CalendarEvent(DateTime start, DateTime end, LegacyFreeBusyStatus status) { StartTime = start; EndTime = end; FreeBusyStatus = status; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public LegacyFreeBusyStatus FreeBusyStatus { get; private set; }
    }

    public class AttendeeAvailability
    {
        internal AttendeeAvailability(ServiceResult result) { Result = result; CalendarEvents = new List<CalendarEvent>(); }
        public ServiceResult Result { get; private set; }
        public List<CalendarEvent> CalendarEvents { get; private set; }
    }

    public class ServiceResponseCollection<T> : IEnumerable<T> where T : AttendeeAvailability
    {
        private readonly List<T> _responses = new List<T>();
        internal void Add(T response) { _responses.Add(response); }
        public int Count { get { return _responses.Count; } }

        /// <summary>Error if any response failed, else Success.</summary>
        public ServiceResult OverallResult
        {
            get { return _responses.Any(r => r.Result == ServiceResult.Error) ? ServiceResult.Error : ServiceResult.Success; }
        }

        public IEnumerator<T> GetEnumerator() { return _responses.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GetUserAvailabilityResults
    {
        public ServiceResponseCollection<AttendeeAvailability> AttendeesAvailability { get; internal set; }
    }

    public class FolderId
    {
        public FolderId(string uniqueId) { UniqueId = uniqueId; }
        public FolderId(WellKnownFolderName folderName) { FolderName = folderName; }
        public string UniqueId { get; private set; }
        public WellKnownFolderName? FolderName { get; private set; }
        public static implicit operator FolderId(string uniqueId) { return new FolderId(uniqueId); }
        public static implicit operator FolderId(WellKnownFolderName folderName) { return new FolderId(folderName); }
    }

    public class ItemId
    {
        public ItemId(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; private set; }
    }

    public abstract class PagedView
    {
        protected PagedView(int pageSize, int offset) { PageSize = pageSize; Offset = offset; }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        internal IEnumerable<T> Page<T>(IEnumerable<T> all) { return all.Skip(Offset).Take(PageSize); }
    }

    public class FolderView : PagedView
    {
        public FolderView(int pageSize) : base(pageSize, 0) { }
        public FolderView(int pageSize, int offset) : base(pageSize, offset) { }
    }

    public class ItemView : PagedView
    {
        public ItemView(int pageSize) : base(pageSize, 0) { }
        public ItemView(int pageSize, int offset) : base(pageSize, offset) { }
    }

    /// <summary>A property a search filter can test; reads the value from an item.</summary>
    public class PropertyDefinition
    {
        internal PropertyDefinition(string name, Func<Item, string> read) { Name = name; Read = read; }
        public string Name { get; private set; }
        internal Func<Item, string> Read { get; private set; }
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition StoreEntryId = new PropertyDefinition("StoreEntryId", i => i.StoreEntryId);
    }

    public static class ContactSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition("DisplayName", i => (i as Contact)?.DisplayName);
        public static readonly PropertyDefinition EmailAddress1 = new PropertyDefinition("EmailAddress1", i =>
        {
            EmailAddress address = null;
            var contact = i as Contact;
            return contact != null && contact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress1, out address) ? address.Address : null;
        });
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);

        /// <summary>Case-insensitive substring test, as the server does by default.</summary>
        public class ContainsSubstring : SearchFilter
        {
            private readonly PropertyDefinition _property;
            private readonly string _value;
            public ContainsSubstring(PropertyDefinition propertyDefinition, string value) { _property = propertyDefinition; _value = value; }
            internal override bool Matches(Item item)
            {
                var text = _property.Read(item);
                return text != null && text.IndexOf(_value, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        public class SearchFilterCollection : SearchFilter
        {
            private readonly List<SearchFilter> _filters = new List<SearchFilter>();
            public LogicalOperator LogicalOperator { get; set; }
            public int Count { get { return _filters.Count; } }
            public void Add(SearchFilter searchFilter) { _filters.Add(searchFilter); }
            internal override bool Matches(Item item)
            {
                return LogicalOperator == LogicalOperator.Or ? _filters.Any(f => f.Matches(item)) : _filters.All(f => f.Matches(item));
            }
        }
    }

    public class Item
    {
        public ItemId Id { get; internal set; }
        public string StoreEntryId { get; internal set; }
    }

    public class EmailAddress
    {
        public EmailAddress(string address) { Address = address; }
        public string Address { get; set; }
        public static implicit operator EmailAddress(string address) { return new EmailAddress(address); }
    }

    public class PhysicalAddressEntry
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string CountryOrRegion { get; set; }
    }

    /// <summary>Keyed entries as the EWS dictionaries hold them: an unset key is absent.</summary>
    public class KeyedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _entries = new Dictionary<TKey, TValue>();
        public TValue this[TKey key] { get { return _entries[key]; } set { _entries[key] = value; } }
        public bool Contains(TKey key) { return _entries.ContainsKey(key); }
        public bool TryGetValue(TKey key, out TValue value) { return _entries.TryGetValue(key, out value); }
    }

    public class EmailAddressDictionary : KeyedDictionary<EmailAddressKey, EmailAddress> { }
    public class PhysicalAddressDictionary : KeyedDictionary<PhysicalAddressKey, PhysicalAddressEntry> { }
    public class PhoneNumberDictionary : KeyedDictionary<PhoneNumberKey, string> { }

    public class Contact : Item
    {
        public Contact()
        {
            EmailAddresses = new EmailAddressDictionary();
            PhysicalAddresses = new PhysicalAddressDictionary();
            PhoneNumbers = new PhoneNumberDictionary();
        }

        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string AssistantName { get; set; }
        public EmailAddressDictionary EmailAddresses { get; private set; }
        public PhysicalAddressDictionary PhysicalAddresses { get; private set; }
        public PhoneNumberDictionary PhoneNumbers { get; private set; }

        public static Contact Bind(ExchangeService service, ItemId id)
        {
            var contact = ExchangeServer.Connect(service).AllFolders().SelectMany(f => f.Items).OfType<Contact>().FirstOrDefault(c => c.Id.UniqueId == id.UniqueId);
            return contact ?? throw new ServiceResponseException("The specified object was not found in the store.");
        }
    }

    public class Folder
    {
        public FolderId Id { get; internal set; }
        public string DisplayName { get; set; }
    }

    public class ContactsFolder : Folder
    {
        private readonly ExchangeMailbox _mailbox;

        internal ContactsFolder(ExchangeMailbox mailbox, string id, string displayName)
        {
            _mailbox = mailbox;
            Id = new FolderId(id);
            DisplayName = displayName;
        }

        internal List<ContactsFolder> Children { get; } = new List<ContactsFolder>();
        internal List<Item> Items { get; } = new List<Item>();

        public int ChildFolderCount { get { return Children.Count; } }
        public int TotalCount { get { return Items.Count; } }

        public static ContactsFolder Bind(ExchangeService service, WellKnownFolderName name)
        {
            if (name != WellKnownFolderName.Contacts) throw new ServiceResponseException("The specified folder is not a contacts folder.");
            return ExchangeServer.Connect(service).Contacts;
        }

        public static ContactsFolder Bind(ExchangeService service, FolderId id)
        {
            if (id.FolderName.HasValue) return Bind(service, id.FolderName.Value);
            var folder = ExchangeServer.Connect(service).AllFolders().FirstOrDefault(f => f.Id.UniqueId == id.UniqueId);
            return folder ?? throw new ServiceResponseException("The specified object was not found in the store.");
        }

        public FindFoldersResults FindFolders(FolderView view)
        {
            return new FindFoldersResults(view.Page(Children).Cast<Folder>().ToList());
        }

        public FindItemsResults<Item> FindItems(ItemView view)
        {
            return FindItems(Items, view);
        }

        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view)
        {
            return FindItems(Items.Where(searchFilter.Matches).ToList(), view);
        }

        /// <summary>One page of the matching items, at most the server's find count limit of them.</summary>
        private FindItemsResults<Item> FindItems(List<Item> matching, ItemView view)
        {
            var page = view.Page(matching).Take(_mailbox.FindCountLimit).ToList();
            var nextOffset = view.Offset + page.Count;
            return new FindItemsResults<Item>(page, matching.Count, nextOffset < matching.Count ? nextOffset : (int?)null);
        }
    }

    public class FindFoldersResults
    {
        internal FindFoldersResults(List<Folder> folders) { Folders = new Collection<Folder>(folders); }
        public Collection<Folder> Folders { get; private set; }
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        private readonly List<TItem> _items;
        internal FindItemsResults(List<TItem> items, int totalCount, int? nextPageOffset)
        {
            _items = items;
            TotalCount = totalCount;
            NextPageOffset = nextPageOffset;
        }

        /// <summary>All items that match in the folder, not only this page's.</summary>
        public int TotalCount { get; private set; }

        /// <summary>True when items past this page remain; NextPageOffset is then where the next page starts, else null.</summary>
        public bool MoreAvailable { get { return NextPageOffset.HasValue; } }
        public int? NextPageOffset { get; private set; }
        public IEnumerator<TItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
