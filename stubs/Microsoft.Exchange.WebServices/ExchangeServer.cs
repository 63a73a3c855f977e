// Stand-in for an Exchange server behind Exchange Web Services (no server or package can be had here).
// The host side of the EWS stand-in: a test or example registers mailboxes by their EWS address and fills
// them with contacts folders, contacts and calendar events; ExchangeService answers from them. An address
// nobody registered behaves like a server that cannot be reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public static class ExchangeServer
    {
        private static readonly Dictionary<string, ExchangeMailbox> _mailboxes = new Dictionary<string, ExchangeMailbox>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers a mailbox at an EWS address such as https://mail.example.test/EWS/Exchange.asmx.</summary>
        public static ExchangeMailbox AddMailbox(Uri url, NetworkCredential requiredCredentials = null)
        {
            var mailbox = new ExchangeMailbox { RequiredCredentials = requiredCredentials };
            lock (_mailboxes) { _mailboxes[url.AbsoluteUri] = mailbox; }
            return mailbox;
        }

        public static void Reset()
        {
            lock (_mailboxes) { _mailboxes.Clear(); }
        }

        internal static ExchangeMailbox Connect(ExchangeService service)
        {
            if (service.Url == null) throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
            ExchangeMailbox mailbox;
            lock (_mailboxes)
            {
                if (!_mailboxes.TryGetValue(service.Url.AbsoluteUri, out mailbox))
                    throw new ServiceRequestException("The request failed. Unable to connect to the remote server " + service.Url.Host);
            }
            var required = mailbox.RequiredCredentials;
            var given = service.Credentials != null ? service.Credentials.Credential : null;
            if (required != null && (given == null || given.UserName != required.UserName || given.Password != required.Password || given.Domain != required.Domain))
                throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
            return mailbox;
        }
    }

    public class ExchangeMailbox
    {
        private readonly Dictionary<string, List<CalendarEvent>> _calendars = new Dictionary<string, List<CalendarEvent>>(StringComparer.OrdinalIgnoreCase);
        private int _nextId;

        public ExchangeMailbox()
        {
            Contacts = new ContactsFolder(this, NewId("F"), "Contacts");
        }

        public NetworkCredential RequiredCredentials { get; set; }

        /// <summary>Most items one FindItems request returns, whatever the view asks for (Exchange's EWSFindCountLimit, 1000 by default).</summary>
        public int FindCountLimit { get; set; } = 1000;

        /// <summary>The well-known Contacts folder.</summary>
        public ContactsFolder Contacts { get; private set; }

        public ContactsFolder AddContactsFolder(string displayName)
        {
            var folder = new ContactsFolder(this, NewId("F"), displayName);
            Contacts.Children.Add(folder);
            return folder;
        }

        public Contact AddContact(ContactsFolder folder, Contact contact)
        {
            contact.Id = new ItemId(NewId("I"));
            contact.StoreEntryId = contact.Id.UniqueId;
            folder.Items.Add(contact);
            return contact;
        }

        /// <summary>An event in the calendar of the mailbox user with this SMTP address.</summary>
        public void AddCalendarEvent(string smtpAddress, DateTime start, DateTime end, LegacyFreeBusyStatus status)
        {
            List<CalendarEvent> events;
            if (!_calendars.TryGetValue(smtpAddress, out events)) _calendars[smtpAddress] = events = new List<CalendarEvent>();
            events.Add(new CalendarEvent(start, end, status));
        }

        internal List<CalendarEvent> Calendar(string smtpAddress)
        {
            List<CalendarEvent> events;
            return _calendars.TryGetValue(smtpAddress ?? string.Empty, out events) ? events : null;
        }

        internal IEnumerable<ContactsFolder> AllFolders()
        {
            return new[] { Contacts }.Concat(Contacts.Children);
        }

        private string NewId(string prefix)
        {
            return prefix + "AAMkAD" + (++_nextId).ToString("D6");
        }
    }
}
