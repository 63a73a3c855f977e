/*
 * Wraps an Exchange Web Services connection to list contact folders, read contacts, look up one
 * contact by id and fetch a mailbox's free/busy times. The constructor builds the service URL,
 * probes it by binding the Contacts folder, and records the outcome in State and ConnectionError.
 * Every later call goes through InnerExchangeService, which is created lazily and takes whatever
 * Url and Credentials have been set. Query settings arrive as QueryOptions<string> and are turned
 * into EWS views and filters by the static Create helpers. Results are converted into AdFolder,
 * OutlookContact and FreeBusyEvent objects.
 */
namespace PrineNex.Common.Windows.Outlook.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.XtraEditors;
    using PrineNex.Common.Windows.Domain;
    using Microsoft.Exchange.WebServices.Data;
    using System.Net.Mail;
    using System.Net;
    using System.Security.Principal;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    [Serializable]
    public class ExchangeWebServices : IExchangeService
    {
        public ExchangeServerState State => _state;

        /// <summary>
        /// Excluded from serialization, so a deserialized instance has this field null and
        /// InnerExchangeService rebuilds the service on first use from the stored Url and
        /// Credentials.
        /// </summary>
        [NonSerialized]
        private ExchangeService _exchangeService;

        private string _connectionError;
        private ExchangeServerState _state;
        private Uri _url;
        private NetworkCredential _credentials;

        /// <summary>
        /// Provide ADO like credentials to operate exchange server
        /// </summary>
        public NetworkCredential Credentials
        {
            get { return _credentials; }
            set
            {
                _credentials = value;
                // Pushes the value to the live service as well, creating the service if needed, so
                // later requests use the new credentials.
                InnerExchangeService.Credentials = value;
            }
        }

        /// <summary>
        /// Exchange server url for a specific mailbox, with our without a trailing slash '/'.
        /// </summary>
        public Uri Url
        {
            get { return _url; }
            set
            {
                // _url is assigned before InnerExchangeService is touched, so if this access is
                // what creates the service, its lazy setup already copies the new address.
                _url = value;
                InnerExchangeService.Url = value;
            }
        }

        public ExchangeService InnerExchangeService
        {
            get
            {
                if (_exchangeService == null)
                {
                    // Created with the Exchange 2010 SP2 schema version and the current Windows
                    // user's credentials; explicit Credentials, when set, are assigned afterwards.
                    _exchangeService = new ExchangeService(ExchangeVersion.Exchange2010_SP2);
                    _exchangeService.UseDefaultCredentials = true;

                    //Setting Exchange Url
                    if (Url != null)
                    {
                        _exchangeService.Url = Url;
                    }

                    if (Credentials != null)
                    {
                        _exchangeService.Credentials = Credentials;
                    }
                }

                return _exchangeService;
            }
        }

        public string ConnectionError => _connectionError;

        public ExchangeWebServices(string exchangeUrl)
        {

            var winIdentity = WindowsIdentity.GetCurrent();
            InnerExchangeService.UseDefaultCredentials = true;

            // A null or empty URL leaves the state MissingUrl and returns before any URL is set or
            // any request is made.
            if (string.IsNullOrEmpty(exchangeUrl))
            {
                _state = ExchangeServerState.MissingUrl;

                return;
            }

            try
            {
                // The trailing slash is normalised, so a base ending in "host" and one ending in
                // "host/" both yield "host/EWS/Exchange.asmx".
                if (!exchangeUrl.EndsWith("/"))
                    exchangeUrl += "/";

                Url = new Uri(exchangeUrl + "EWS/Exchange.asmx");
                // Binding the Contacts folder serves only as a probe. Success marks the server
                // Online, and any exception, including a malformed URL from the Uri constructor,
                // is kept as ConnectionError and marks it Offline.
                ContactsFolder.Bind(InnerExchangeService, WellKnownFolderName.Contacts);

                _state = ExchangeServerState.Online;
            }
            catch (Exception err)
            {
                _connectionError = err.Message;
                _state = ExchangeServerState.Offline;
            }
        }

        bool ServerCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Liefert alle lokale Contact-Ordner. Ohnen die öFfentlichen Ordner.
        /// </summary>
        /// <returns></returns>
        public List<AdFolder> GetAllContactFolders()
        {

            // The root Contacts folder always comes first, followed by its direct children only;
            // subfolders of those are not searched.
            List<AdFolder> allFolders = new List<AdFolder>();

            try
            {
                ContactsFolder contactRootFolder = ContactsFolder.Bind(InnerExchangeService, WellKnownFolderName.Contacts);
                allFolders.Add(ContactsFolderToExchangeFolder(contactRootFolder));

                // The view is sized to the child count, so one FindFolders call returns every
                // direct child.
                int childFolderCount = contactRootFolder.ChildFolderCount;

                if (childFolderCount > 0)
                {
                    FindFoldersResults findFolderRes = contactRootFolder.FindFolders(new FolderView(childFolderCount));

                    foreach (Folder folder in findFolderRes.Folders)
                    {
                        AdFolder expFolder = ContactsFolderToExchangeFolder(folder as ContactsFolder);
                        allFolders.Add(expFolder);
                    }
                }
            }
            catch (ServiceResponseException)
            {
            }

            // A ServiceResponseException from any step is swallowed, so the list holds whatever
            // was added before the failure, possibly nothing; other exceptions propagate.
            return allFolders;
        }

        public List<AdFolder> GetAllContactFolders(QueryOptions<string> opts)
        {

            List<AdFolder> allFolders = new List<AdFolder>();

            try
            {
                ContactsFolder contactRootFolder = ContactsFolder.Bind(InnerExchangeService, WellKnownFolderName.Contacts);
                allFolders.Add(ContactsFolderToExchangeFolder(contactRootFolder));

                if (contactRootFolder.ChildFolderCount > 0)
                {
                    // Paging here applies only to the child folders; the root folder is added
                    // regardless of PageSize and Offset.
                    FindFoldersResults findFolderRes = contactRootFolder.FindFolders(CreateFolderView(opts));

                    foreach (Folder folder in findFolderRes.Folders)
                    {
                        AdFolder expFolder = ContactsFolderToExchangeFolder(folder as ContactsFolder);
                        allFolders.Add(expFolder);
                    }
                }
            }
            catch (ServiceResponseException)
            {
            }

            return allFolders;
        }

        public static FolderView CreateFolderView(QueryOptions<string> opts)
        {
            // PageSize is the number of entries per request and Offset the position of the first
            // one taken, so 50 and 100 give entries 100 to 149.
            return new FolderView(opts.PageSize, opts.Offset);
        }

        public static ItemView CreateItemView(QueryOptions<string> opts)
        {
            return new ItemView(opts.PageSize, opts.Offset);
        }

        public static SearchFilter.SearchFilterCollection CreateSearchFilter(QueryOptions<string> opts)
        {
            // Returns null when there are no options or no filter text, which GetAllContacts
            // treats as an unfiltered search.
            if (opts != null && !string.IsNullOrEmpty(opts.FilterText))
            {
                SearchFilter.SearchFilterCollection filterCollection = new SearchFilter.SearchFilterCollection();
                // Conditions are joined with Or, so an item matches when the text occurs in any
                // selected field. Property names must match exactly, such as "DisplayName" or
                // "Email", and other names are ignored.
                filterCollection.LogicalOperator = LogicalOperator.Or;

                if (opts.FilterProperties.Contains("DisplayName"))
                {
                    filterCollection.Add(new SearchFilter.ContainsSubstring(ContactSchema.DisplayName, opts.FilterText));
                }

                if (opts.FilterProperties.Contains("Email"))
                {
                    filterCollection.Add(new SearchFilter.ContainsSubstring(ContactSchema.EmailAddress1, opts.FilterText));
                }

                if (opts.FilterProperties.Contains("EntryId"))
                {
                    filterCollection.Add(new SearchFilter.ContainsSubstring(ItemSchema.StoreEntryId, opts.FilterText));
                }

                return filterCollection;
            }

            return null;
        }

        /// <summary>
        /// Keeps only the folder's unique id and display name.
        /// </summary>
        public static AdFolder ContactsFolderToExchangeFolder(ContactsFolder folder)
        {
            return new AdFolder
            {
                FolderId = folder.Id.UniqueId,
                DisplayName = folder.DisplayName
            };
        }

        public string CheckExchangeAccount()
        {
            // An empty string means the Contacts folder could be bound. A ServiceResponseException
            // returns its message, while other exceptions reach the caller.
            string result = string.Empty;

            try
            {
                ContactsFolder.Bind(InnerExchangeService, WellKnownFolderName.Contacts);
            }
            catch (ServiceResponseException err)
            {
                return err.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns contacts of a given folder. Specific options like using paging, setting page size etc. are done via QueryOptions argument.
        /// </summary>
        /// <param name="folderId">
        /// </param>
        /// <param name="opts">
        /// </param>
        /// <returns>
        /// </returns>
        public List<IOutlookContact> GetAllContacts(string folderId, QueryOptions<string> opts = null)
        {

            // The folder is first bound from its unique id, then the ContactsFolder overload does
            // the querying.
            ContactsFolder contactFolder = ContactsFolder.Bind(InnerExchangeService, folderId);
            return GetAllContacts(contactFolder, opts);

        }

        public List<IOutlookContact> GetAllContacts(ContactsFolder contactFolder, QueryOptions<string> opts = null)
        {

            List<IOutlookContact> outlookContacts = new List<IOutlookContact>();

            // Folder empty
            if (contactFolder.TotalCount == 0)
            {
                return outlookContacts;
            }

            // Retrieve contact from the subset
            ItemView contactView = null;

            // Take subset as query options says so
            if (opts != null && opts.UsePaging)
            {
                contactView = CreateItemView(opts);
            }
            else
            {
                // Take all
                contactView = new ItemView(contactFolder.TotalCount);
            }

            // Create filter if query options says so
            Microsoft.Exchange.WebServices.Data.SearchFilter.SearchFilterCollection searchFilter = CreateSearchFilter(opts);

            // With paging the loop runs once and returns just that page. Without paging, the view
            // starts sized to the whole folder and the loop keeps following NextPageOffset while
            // the server reports more items, so a server-side page limit still yields every item.
            FindItemsResults<Item> findResults = null;
            List<Item> foundItems = new List<Item>();
            do
            {
                if (searchFilter != null)
                {
                    findResults = contactFolder.FindItems(searchFilter, contactView);
                }
                else
                {
                    findResults = contactFolder.FindItems(contactView);
                }
                foundItems.AddRange(findResults);
                if (findResults.NextPageOffset.HasValue)
                {
                    // Moving the offset before the loop test lets the next pass request the
                    // following page.
                    contactView.Offset = findResults.NextPageOffset.Value;
                }
            }
            while (!(opts != null && opts.UsePaging) && findResults.MoreAvailable && findResults.NextPageOffset.HasValue);

            // Convert result items to our interface suitable items
            foreach (var outlookItem in foundItems)
            {
                // Add condition "OutlookItemType.Contact" to ensure that we drop contact list items, etc.
                if (outlookItem is Contact)
                {
                    // Cast to EWS contact type
                    Contact exchangeContact = (outlookItem as Contact);

                    // Not supported for distribution lists
                    EmailAddress emailAddress = null;
                    // TryGetValue leaves emailAddress null when the contact has no first email
                    // entry, and the check below then skips the contact.
                    exchangeContact.EmailAddresses
                        .TryGetValue(EmailAddressKey.EmailAddress1, out emailAddress);

                    // Only add contacts with valid email address
                    if (emailAddress != null && !string.IsNullOrEmpty(emailAddress.Address))
                    {
                        // Only contacts with a non-empty first email address reach the converter,
                        // which reads that entry through the indexer and relies on it being
                        // present.
                        OutlookContact outlookItemConverted = ExchangeContactToOutlookContact(exchangeContact);
                        outlookContacts.Add(outlookItemConverted);
                    }
                }
                else
                {
                    // Not supported
                }
            }


            return outlookContacts;
        }


        public OutlookContact ExchangeContactToOutlookContact(Contact exContact)
        {
            OutlookContact outContact = new OutlookContact();
            // The first email address fills both Address and Email, and Type is fixed to "SMTP".
            outContact.Address = exContact.EmailAddresses[EmailAddressKey.EmailAddress1].Address;
            outContact.FirstName = exContact.GivenName;
            outContact.LastName = exContact.Surname;
            outContact.Name = exContact.DisplayName;
            outContact.EntryId = exContact.Id.UniqueId;
            outContact.CompanyName = exContact.CompanyName;
            // Street, zip, location and country come from the business postal address only and
            // stay unset when it is missing.
            if (exContact.PhysicalAddresses.Contains(PhysicalAddressKey.Business))
            {
                PhysicalAddressEntry physEntry = exContact.PhysicalAddresses[PhysicalAddressKey.Business];
                outContact.Street = physEntry.Street;
                outContact.Zip = physEntry.PostalCode;
                outContact.Location = physEntry.City;
                outContact.Country = physEntry.CountryOrRegion;
            }
            outContact.DisplayName = exContact.DisplayName;
            outContact.Department = exContact.Department;
            outContact.Assistenz = exContact.AssistantName;
            // Missing business or mobile numbers become empty strings rather than null.
            outContact.Phone = exContact.PhoneNumbers.Contains(PhoneNumberKey.BusinessPhone) ? exContact.PhoneNumbers[PhoneNumberKey.BusinessPhone]: "";
            outContact.Mobile = exContact.PhoneNumbers.Contains(PhoneNumberKey.MobilePhone) ? exContact.PhoneNumbers[PhoneNumberKey.MobilePhone] : "";

            outContact.Email = exContact.EmailAddresses[EmailAddressKey.EmailAddress1].Address;
            outContact.Type = "SMTP";
            return outContact;
        }

        /// <summary>
        /// State: 0 (Available), 1 (potentially available), 2 (busy), 3(out of office?), 4(no daa)
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <returns></returns>
        public List<FreeBusyEvent> GetFreeBusy(IOutlookContact contact, DateTime startDateTime, DateTime endDateTime)
        {
            AvailabilityOptions availabilityOptions = new AvailabilityOptions();
            // The meeting duration and suggestion settings go into the request, but only the
            // FreeBusy view and the returned calendar events are used here.
            availabilityOptions.MeetingDuration = 60;
            availabilityOptions.MaximumNonWorkHoursSuggestionsPerDay = 4;
            availabilityOptions.MinimumSuggestionQuality = SuggestionQuality.Good;
            availabilityOptions.RequestedFreeBusyView = FreeBusyViewType.FreeBusy;

            List<AttendeeInfo> attendees = new List<AttendeeInfo>();
            // The contact is queried by email address as a single attendee, so the result lists
            // that one mailbox's events.
            AttendeeInfo ai = new AttendeeInfo(contact.Email, MeetingAttendeeType.Resource, true);
            attendees.Add(ai);

            // Days is truncated, so a range of 42 days and 23 hours still fits in one window; a
            // range of 43 whole days or more is split.
            TimeSpan span = new TimeSpan(endDateTime.Ticks - startDateTime.Ticks);
            // For a 100-day range, requests start at day 0, 42 and 84, each window covering at
            // most 42 days.
            TimeWindow timeWindow = span.Days <= 42 ? new TimeWindow(startDateTime, endDateTime) : new TimeWindow(startDateTime, startDateTime.AddDays(42));

            GetUserAvailabilityResults gar = InnerExchangeService.GetUserAvailability(attendees,
                timeWindow,
                AvailabilityData.FreeBusy,
                availabilityOptions);
            List<FreeBusyEvent> freeBusyEvents = new List<FreeBusyEvent>();
            // Only a Success or Warning result collects events and moves on to later windows. Any
            // other result returns no events for this window or the ones after it.
            if (gar.AttendeesAvailability.OverallResult == ServiceResult.Success ||
                gar.AttendeesAvailability.OverallResult == ServiceResult.Warning)
            {
                foreach (AttendeeAvailability availability in gar.AttendeesAvailability)
                {
                    foreach (CalendarEvent calEvent in availability.CalendarEvents)
                    {
                        // Starts as Free, so a status outside the five listed cases is reported as
                        // Free.
                        FreeBusyEvent.IQLegacyFreeBusyStatus status = FreeBusyEvent.IQLegacyFreeBusyStatus.Free;
                        switch (calEvent.FreeBusyStatus)
                        {
                            case LegacyFreeBusyStatus.Free:
                                status = FreeBusyEvent.IQLegacyFreeBusyStatus.Free;
                                break;
                            case LegacyFreeBusyStatus.Tentative:
                                status = FreeBusyEvent.IQLegacyFreeBusyStatus.Tentative;
                                break;
                            case LegacyFreeBusyStatus.Busy:
                                status = FreeBusyEvent.IQLegacyFreeBusyStatus.Busy;
                                break;
                            case LegacyFreeBusyStatus.OOF:
                                status = FreeBusyEvent.IQLegacyFreeBusyStatus.OOF;
                                break;
                            case LegacyFreeBusyStatus.NoData:
                                status = FreeBusyEvent.IQLegacyFreeBusyStatus.NoData;
                                break;
                        }
                        FreeBusyEvent fbe = new FreeBusyEvent(calEvent.StartTime, calEvent.EndTime, status);
                        freeBusyEvents.Add(fbe);
                    }
                }
                // Recursion depth grows with the range length, one level per 42 days.
                if (span.Days > 42)
                {
                    var newStartDateTime = startDateTime.AddDays(42);
                    // For a 50-day range, the first call covers days 0 to 42 and this call asks
                    // for days 42 to 50; its events are appended after this window's events.
                    var newFreeBusyEvents = GetFreeBusy(contact, newStartDateTime, endDateTime);
                    if (newFreeBusyEvents.Count > 0)
                    {
                        freeBusyEvents.AddRange(newFreeBusyEvents);
                    }
                }

            }
            return freeBusyEvents;
        }

        public OutlookContact GetContactByEntryId(string entryid)
        {
            // The entry id is treated as an EWS item id and bound directly as a Contact.
            var folderid = new ItemId(entryid);
            var exchangeContact = Microsoft.Exchange.WebServices.Data.Contact.Bind(InnerExchangeService, folderid);
            if (exchangeContact != null)
            {
                // The converter expects the contact to have a first email address.
                var c = ExchangeContactToOutlookContact(exchangeContact);
                return c;
            }
            return null;
        }
    }
}
