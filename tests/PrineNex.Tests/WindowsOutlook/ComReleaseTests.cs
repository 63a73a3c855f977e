using System;
using System.Linq;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Exchange;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.UI;
using Redemption;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    /// <summary>
    /// The paths that end by releasing the MAPI and Outlook objects they used (Marshal.ReleaseComObject).
    /// </summary>
    [Collection("WindowsOutlook")]
    public class ComReleaseTests
    {
        private class Person : IRecipient
        {
            public string Address { get; set; }
            public string Email { get; set; }
        }

        [Fact]
        public void EachNotificationIsDeliveredOnceAndTheWarningsComeBack()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 6, 3, 9, 0, 0);
            var store = world.Profile.Stores.DefaultStore;

            OutlookWorld.OnSta(() =>
            {
                var saved = 0;
                foreach (var type in new[] { OutlookNotificationTypes.Email, OutlookNotificationTypes.HTMLEmail, OutlookNotificationTypes.Task,
                                             OutlookNotificationTypes.TaskRequest, OutlookNotificationTypes.Appointment, OutlookNotificationTypes.AppointmentRequest })
                {
                    var notification = new OutlookNotification { NotificationType = type, Subject = type.ToString(), Body = "Check the scaffold.", HtmlBody = "<img src='a/b/logo.png'>", Start = start, End = start.AddHours(1) };
                    notification.Recipients.Add(new Person { Address = "Bob Builder", Email = "bob@example.test" });
                    notification.ItemSaved += (storeId, entryId) => saved++;
                    notification.Notify();
                    Assert.False(MapiSecurity.WarningsDisabled);
                }

                var inbox = world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items.Cast<RDOMail>().ToList();
                Assert.Equal(new[] { "IPM.Note", "IPM.Note", "IPM.TaskRequest", "IPM.Schedule.Meeting.Request" }, inbox.Select(m => m.MessageClass));
                Assert.Equal("<img src='https://www.icons.example/icons/logo.png'>", inbox[1].HTMLBody);
                Assert.Equal("Task", store.GetDefaultFolder(rdoDefaultFolders.olFolderTasks).Items.Cast<RDOMail>().Single().Subject);
                var appointment = (RDOAppointmentItem)store.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar).Items.Cast<RDOMail>().Single();
                Assert.Equal(DateTime.Now.ToLongDateString() + "Check the scaffold.", appointment.Body);
                Assert.Equal(start, appointment.Start);
                Assert.Equal(2, saved);
            });
        }

        /// <summary>OlInspectorClose is an embedded interop type of Outlook.cs, which no other assembly can name.</summary>
        private static void Close(MapiItem item, string method, int saveMode)
        {
            var mode = Enum.ToObject(typeof(MapiItem).Assembly.GetType("Outlook.OlInspectorClose"), saveMode);
            typeof(MapiItem).GetMethod(method).Invoke(item, new[] { mode });
        }

        [Fact]
        public void MapiItemsTellTheirStoreAndAreSavedOnClosing()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 6, 3, 9, 0, 0);

            OutlookWorld.OnSta(() =>
            {
                var app = new OutlookStandIn.Application(world.Profile);
                var calendar = ((OutlookStandIn.Namespace)app.Session).GetDefaultFolder(global::Outlook.OlDefaultFolders.olFolderCalendar);
                var items = (OutlookStandIn.FolderItems)calendar.Items;

                var closed = (OutlookStandIn.Appointment)items.Add();
                closed.Start = start;
                Close(new MapiItem(closed), "Close", 0);
                // SaveAndClose saves even when closing discards.
                Close(new MapiItem(items.Add()), "SaveAndClose", 1);
                Assert.Equal(2, items.Count);

                using (var item = new MapiItem(items.Item(1)))
                {
                    Assert.Equal(world.Profile.Stores.DefaultStore.EntryID, item.StoreId);
                    Assert.Equal(start, item.Start);
                }
            });
        }

        [Fact]
        public void MapiAddressBookListsItsEntriesWhenPickedAndSearched()
        {
            OutlookWorld.Create();

            OutlookWorld.OnSta(() =>
            {
                var settings = new AddressBookSetting { VisibleAddressBooks = VisibleAddressBooks.GlobalAddressList };
                using (var dialog = new AddressBookDialog(settings, new MapiSession()))
                {
                    Assert.Equal("Global Address List", dialog.CurrentAddressList.Name);
                    Assert.Equal(new[] { "Ann Admin", "Bob Builder", "Team" }, dialog.Entries.Items.Cast<OutlookContact>().Select(c => c.DisplayName));

                    dialog.SearchText.Text = "bu";
                    dialog.ShowEntries();
                    Assert.Equal("Bob Builder", dialog.Entries.Items.Cast<OutlookContact>().Single().DisplayName);
                    Assert.Equal(string.Empty, dialog.Message.Text);
                }
            });
        }

        [Fact]
        public void FreeBusyThroughOutlookTellsOutOfOfficeFromBusy()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 3, 4, 8, 0, 0);
            world.AddToBobsCalendar(start.AddHours(1), start.AddHours(3), rdoBusyStatus.olOutOfOffice);

            OutlookWorld.OnSta(() =>
            {
                var app = new OutlookStandIn.Application(world.Profile);
                var services = (ExchangeMapiServices)Activator.CreateInstance(typeof(ExchangeMapiServices), app);
                var busy = Assert.Single(services.GetFreeBusy(new OutlookContact { EntryId = world.Bob.EntryID }, start, start.AddDays(2)));
                Assert.Equal(start.AddHours(1), busy.StartDateTime);
                Assert.Equal(FreeBusyEvent.IQLegacyFreeBusyStatus.OOF, busy.FreeBusyState);
            });
        }
    }
}
