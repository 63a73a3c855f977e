using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.UI;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class ContactPickerTests
    {
        /// <summary>
        /// Works the address book window once it is up: picks the address book, the entries named, and OK.
        /// </summary>
        private static void WhenAddressBookOpens(string addressBook, params string[] names)
        {
            TestForms.WhenOpens<AddressBookDialog>(f => true, dialog =>
            {
                dialog.AddressBooks.SelectedItem = dialog.AddressBooks.Items.Cast<IQAddressList>().Single(l => l.Name == addressBook);
                foreach (var name in names)
                {
                    dialog.Entries.SelectedItems.Add(dialog.Entries.Items.Cast<OutlookContact>().Single(c => c.Name == name));
                }
                dialog.AddSelectedEntries();
                dialog.DialogResult = DialogResult.OK;
            });
        }

        [Fact]
        public void AddressBookOffersTheVisibleBooksAndReturnsThePicked()
        {
            var world = OutlookWorld.Create();
            world.Profile.AddressBook.AddList("Directory", 0x20000)[0x0FF70003] = 1;
            TeamContactLoader.Fill();
            ContactLoader.Register(typeof(TeamContactLoader));

            OutlookWorld.OnSta(() =>
            {
                var settings = new AddressBookSetting { AllowMultiSelect = true, VisibleAddressBooks = VisibleAddressBooks.GarraToAddressBooks | VisibleAddressBooks.OutlookAddressBooks };
                using (var dialog = new AddressBookDialog(settings, new MapiSession()))
                {
                    Assert.Equal(new[] { "Project team", "Contacts" }, dialog.LoadAddressLists().Select(l => l.Name));
                }
                using (var dialog = new AddressBookDialog(new AddressBookSetting { VisibleAddressBooks = VisibleAddressBooks.LDAPAddressList }, new MapiSession()))
                {
                    Assert.Equal(new[] { "Directory" }, dialog.LoadAddressLists().Select(l => l.Name));
                }

                WhenAddressBookOpens("Project team", "Bob Builder", "Wendy Works");
                var picked = MapiSession.OpenRecipientSelector(settings);
                Assert.Equal(new[] { "Bob Builder", "Wendy Works" }, picked.Select(c => c.Name));
                Assert.All(picked, c => Assert.Equal(OutlookContactType.GARRATO, c.Type));
            });
        }
        private class HostView : PrineNex.Common.Windows.Views.IQView
        {
        }

        [Fact]
        public void PickerAndListsTakeTheContactsPickedInTheAddressBook()
        {
            OutlookWorld.Create();
            TeamContactLoader.Fill();
            ContactLoader.Register(typeof(TeamContactLoader));

            OutlookWorld.OnSta(() =>
            {
                using (var view = new HostView())
                {
                    var picker = new IQContactPicker { AllowMultiContacts = true, Dock = DockStyle.Top };
                    var linkedList = new IQContactLinkedListBox { Dock = DockStyle.Top };
                    var outlookList = new IQOutlookContactList { Dock = DockStyle.Fill };
                    view.Controls.AddRange(new Control[] { outlookList, linkedList, picker });
                    view.Show();
                    var changed = new List<IOutlookContact>();
                    picker.ContactChanged += changed.Add;

                    WhenAddressBookOpens("Project team", "Bob Builder", "Wendy Works");
                    var browse = (Button)typeof(IQContactPicker).GetField("btnBrowse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
                    browse.PerformClick();
                    Assert.Equal(new[] { "Bob Builder", "Wendy Works" }, picker.Contacts.Select(c => c.Name));
                    Assert.Equal(2, changed.Count);
                    // Each picked contact goes to the top of the quick-access list.
                    Assert.Equal(new[] { "Wendy Works", "Bob Builder" }, picker.QuickAccessContacts.Select(c => c.Name));

                    WhenAddressBookOpens("Project team", "Wendy Works");
                    linkedList.ShowNewRecipientDialogSelector();
                    Assert.Equal("Wendy Works", linkedList.Contacts.Single().Name);

                    WhenAddressBookOpens("Project team", "Bob Builder");
                    Assert.Equal("Bob Builder", outlookList.ShowNewRecipientDialogSelector().Single().Name);
                    Assert.Equal("Bob Builder", outlookList.Contacts.Single().Name);
                }
            });
        }

        /// <summary>A record with an organizer contact and no contact id.</summary>
        private class Meeting : BusinessObject
        {
            public OutlookContact Organizer { get; set; }
            protected override void LockObject() { }
            protected override void UnlockObject() { }
        }

        [Fact]
        public void BusinessPickerLoadsTheContactOfARecordWithoutContactId()
        {
            OutlookWorld.Create();
            OutlookWorld.OnSta(() =>
            {
                using (var view = new HostView())
                {
                    var picker = new IQBusinessObjectContactPicker { ContactMember = "Organizer", Dock = DockStyle.Top };
                    view.Controls.Add(picker);
                    view.Show();
                    var meeting = new Meeting { Organizer = new OutlookContact { Name = "Bob Builder", DisplayName = "Bob Builder" } };

                    picker.SetControlData(meeting);

                    Assert.Equal("Bob Builder", picker.FirstContact.Name);
                    Assert.Same(meeting, picker.DataSource);
                }
            });
        }

        [Fact]
        public void PickerInAFormGrowsWithItsLinksAndTheMessageLoopSettles()
        {
            OutlookWorld.Create();
            OutlookWorld.OnSta(() =>
            {
                using (var form = new Form { Width = 300, Height = 300 })
                {
                    var picker = new IQContactPicker { AllowMultiContacts = true, Dock = DockStyle.Top };
                    form.Controls.Add(picker);
                    form.Show();
                    Application.DoEvents();
                    picker.Contacts.Add(new OutlookContact { Name = "Paula Polier", DisplayName = "Paula Polier" });
                    Application.DoEvents();
                    int oneLine = picker.Height;

                    foreach (var name in new[] { "Bob Builder", "Wendy Works", "Cid Carpenter", "Dora Driver", "Eve External", "Ines Installer", "Mo Mason" })
                    {
                        picker.Contacts.Add(new OutlookContact { Name = name, DisplayName = name });
                    }
                    Application.DoEvents();

                    Assert.True(picker.Height > oneLine, picker.Height + " > " + oneLine);
                    var links = (IQContactLinkedListBox)typeof(IQContactPicker).GetField("lcbContacts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
                    Assert.Equal(8, links.Labels.Count);
                    Assert.All(links.Labels.Cast<Control>(), l => Assert.True(links.ContentPanel.ClientRectangle.Contains(l.Bounds), l.Text + " " + l.Bounds + " in " + links.ContentPanel.ClientRectangle));
                }
            }, TimeSpan.FromSeconds(30));
        }
    }
}
