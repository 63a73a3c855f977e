using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using PrineNex.Common.Windows.Domain;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Exchange;
using Redemption;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class ExchangeTests
    {
        private static Contact NewContact(string name, string email)
        {
            var contact = new Contact { DisplayName = name, GivenName = name.Split(' ')[0], Surname = name.Split(' ')[1], CompanyName = "Builders Ltd" };
            if (email != null)
            {
                contact.EmailAddresses[EmailAddressKey.EmailAddress1] = email;
            }
            return contact;
        }

        [Fact]
        public void ReadsExchangeContactsAndFreeBusy()
        {
            ExchangeServer.Reset();
            var mailbox = ExchangeServer.AddMailbox(new Uri("https://mail.example.test/EWS/Exchange.asmx"));
            var suppliers = mailbox.AddContactsFolder("Suppliers");
            var bob = mailbox.AddContact(suppliers, NewContact("Bob Builder", "bob@example.test"));
            bob.PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry { Street = "Main St 1", City = "Berlin", PostalCode = "10115" };
            bob.PhoneNumbers[PhoneNumberKey.BusinessPhone] = "+49 30 1234";
            mailbox.AddContact(suppliers, NewContact("Bea Bricks", "bea@example.test"));
            mailbox.AddContact(suppliers, NewContact("Bill Nomail", null));
            var start = new DateTime(2030, 1, 7, 0, 0, 0);
            mailbox.AddCalendarEvent("bob@example.test", start.AddDays(1), start.AddDays(1).AddHours(2), LegacyFreeBusyStatus.Busy);
            mailbox.AddCalendarEvent("bob@example.test", start.AddDays(50), start.AddDays(51), LegacyFreeBusyStatus.OOF);

            var ews = new ExchangeWebServices("https://mail.example.test");
            Assert.Equal(ExchangeServerState.Online, ews.State);
            Assert.Equal(new[] { "Contacts", "Suppliers" }, ews.GetAllContactFolders().Select(f => f.DisplayName));

            var opts = new QueryOptions<string> { FilterText = "bob" };
            opts.FilterProperties.Add("DisplayName");
            var found = ews.GetAllContacts(suppliers.Id.UniqueId, opts);
            var contact = (OutlookContact)Assert.Single(found);
            Assert.Equal("Berlin", contact.Location);
            Assert.Equal("+49 30 1234", contact.Phone);
            Assert.Equal("SMTP", contact.Type);
            // Contacts without an e-mail address are dropped.
            Assert.Equal(2, ews.GetAllContacts(suppliers.Id.UniqueId).Count);
            Assert.Equal("Bob Builder", ews.GetContactByEntryId(bob.Id.UniqueId).Name);

            // 60 days are asked for in 42-day windows.
            var events = ews.GetFreeBusy(contact, start, start.AddDays(60));
            Assert.Equal(new[] { FreeBusyEvent.IQLegacyFreeBusyStatus.Busy, FreeBusyEvent.IQLegacyFreeBusyStatus.OOF }, events.Select(e => e.FreeBusyState).ToArray());
            Assert.Equal(TimeSpan.FromHours(2), events[0].Duration);

            Assert.Equal(ExchangeServerState.Offline, new ExchangeWebServices("https://other.example.test").State);
            Assert.Equal(ExchangeServerState.MissingUrl, new ExchangeWebServices(null).State);
        }

        [Fact]
        public void ListsEveryContactPastTheServersFindLimit()
        {
            ExchangeServer.Reset();
            var mailbox = ExchangeServer.AddMailbox(new Uri("https://mail.example.test/EWS/Exchange.asmx"));
            // The server returns at most two items a request.
            mailbox.FindCountLimit = 2;
            foreach (var name in new[] { "Ann Able", "Ben Baker", "Cid Cook", "Dan Dyer", "Eve Eng" })
            {
                mailbox.AddContact(mailbox.Contacts, NewContact(name, name.Split(' ')[0].ToLowerInvariant() + "@example.test"));
            }

            var ews = new ExchangeWebServices("https://mail.example.test");
            Assert.Equal(new[] { "Ann Able", "Ben Baker", "Cid Cook", "Dan Dyer", "Eve Eng" }, ews.GetAllContacts(mailbox.Contacts.Id.UniqueId).Select(c => c.Name));
            // A paged listing still returns just the page asked for.
            var opts = new QueryOptions<string> { UsePaging = true, PageSize = 2, Offset = 2 };
            Assert.Equal(new[] { "Cid Cook", "Dan Dyer" }, ews.GetAllContacts(mailbox.Contacts.Id.UniqueId, opts).Select(c => c.Name));
        }

        [Fact]
        public void MapiFreeBusyReadsEveryStretchOfTheRange()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 3, 4, 8, 0, 0);
            var calendar = world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar);
            foreach (var day in new[] { 0, 33 })
            {
                var meeting = (RDOAppointmentItem)calendar.Items.Add();
                meeting.Start = start.AddDays(day).AddHours(1);
                meeting.End = start.AddDays(day).AddHours(2);
                meeting.BusyStatus = rdoBusyStatus.olTentative;
                meeting.Save();
            }

            OutlookWorld.OnSta(() =>
            {
                // Without an Outlook application the MAPI session answers; it gives 30 days a call.
                var services = (ExchangeMapiServices)Activator.CreateInstance(typeof(ExchangeMapiServices), new object[] { null });
                var events = services.GetFreeBusy(new OutlookContact { EntryId = world.Bob.EntryID }, start, start.AddDays(40));
                Assert.Equal(new[] { start.AddHours(1), start.AddDays(33).AddHours(1) }, events.Select(e => e.StartDateTime).ToArray());
                Assert.All(events, e => Assert.Equal(FreeBusyEvent.IQLegacyFreeBusyStatus.Tentative, e.FreeBusyState));
            });
        }
    }
}
