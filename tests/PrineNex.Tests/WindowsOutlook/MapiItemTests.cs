using System;
using System.IO;
using System.Linq;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using Redemption;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class MapiItemTests
    {
        /// <summary>
        /// OlSaveAsType is one of the embedded interop types of Outlook.cs, which no other assembly can
        /// name, so it is passed by reflection.
        /// </summary>
        private static void SaveAsMsg(MapiItem item, string path)
        {
            var olMSG = Enum.ToObject(typeof(MapiItem).Assembly.GetType("Outlook.OlSaveAsType"), 3);
            typeof(MapiItem).GetMethod("SaveAs").Invoke(item, new[] { path, olMSG });
        }

        [Fact]
        public void WrapsOutlookItemsAndReadsAddressLists()
        {
            var world = OutlookWorld.Create();
            var outbox = world.Profile.Stores.DefaultStore.GetDefaultFolder(rdoDefaultFolders.olFolderOutbox);
            var sent = outbox.Items.Add();
            sent.Subject = "Weekly report";
            sent.HTMLBody = "<p>numbers</p>";
            sent.ConversationIndex = new string('A', 50);
            sent.Recipients.Add("Bob Builder");
            sent.Send();
            var ldap = world.Profile.AddressBook.AddList("Directory", 0x20000);
            ldap[0x0FF70003] = 1;
            var msgFile = Path.Combine(Path.GetTempPath(), "mapiitem-" + Guid.NewGuid() + ".msg");

            OutlookWorld.OnSta(() =>
            {
                var app = new OutlookStandIn.Application(world.Profile);
                var sentItems = ((OutlookStandIn.Namespace)app.Session).GetDefaultFolder(global::Outlook.OlDefaultFolders.olFolderSentMail);
                using (var item = new MapiItem(((OutlookStandIn.FolderItems)sentItems.Items).Item(1)))
                {
                    Assert.Equal(MapiItemTypes.MailItem, item.Type);
                    Assert.Equal("Weekly report", item.Subject);
                    Assert.Equal("Ann Admin", item.Sender);
                    Assert.Equal("Bob Builder", item.Recipient);
                    // Only the thread's first 44 characters are kept.
                    Assert.Equal(new string('A', 44), item.ConversationIndex);
                    Assert.EndsWith("@standin.local>", item.MessageId);

                    item.Categories = "Site";
                    Assert.Equal("Site", sent.Categories);
                    SaveAsMsg(item, msgFile);
                }

                using (var session = new MapiSession())
                {
                    Assert.Equal("Weekly report", session.GetMessageFromMsgFile(msgFile, false).Subject);

                    var lists = session.GetAddressLists().Cast<RDOAddressList>().Select(l => new IQAddressList(l)).ToList();
                    Assert.Equal(new[] { AddressListType.olExchangeGlobalAddressList, AddressListType.olOutlookAddressList, AddressListType.olOutlookLdapAddressList },
                                 lists.Select(l => l.Type).ToArray());
                    Assert.True(lists[0].IsDefault);

                    var entries = lists[0].AddressListEntries;
                    Assert.Equal(3, entries.Count);
                    Assert.All(entries, e => Assert.Equal("EX", e.Type));
                    Assert.Equal(new[] { "Ann Admin", "Bob Builder", "Team" }, entries.Select(e => e.DisplayName));
                    Assert.Equal("bob@example.test", entries[1].Email);
                }
            });
            File.Delete(msgFile);
        }
        [Fact]
        public void GarraToAddressBooksComeFromTheRegisteredLoader()
        {
            TeamContactLoader.Fill();
            ContactLoader.Register(typeof(TeamContactLoader));
            var book = new IQAddressList(ContactLoader.Instance.GetGarraToAddressBooks().Single());

            Assert.Equal(AddressListType.olGarraToAddressList, book.Type);
            Assert.Equal("Project team", book.Name);
            Assert.All(book.AddressListEntries, c => Assert.Equal(DisplayTypes.GarraTo, c.DisplayType));
            Assert.Equal("Bob Builder", book.SearchByName("bob").Single().Name);

            var bob = book.AddressListEntries[0];
            Assert.Equal("Scaffolding; Welding", bob.SkillText);
            Assert.True(MapiSession.OpenRecipientDetails(bob, IntPtr.Zero));
            Assert.Same(bob, TeamContactLoader.Opened.Single());
            new MapiSession().DeleteRecipient(bob, null);
            Assert.Equal("Wendy Works", TeamContactLoader.Team.Single().Name);
        }
    }
}
