using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Windows.Forms;
using PrineNex.Common.Windows.ADObjectPicker;
using PrineNex.Common.Windows.Domain;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class ActiveDirectoryTests
    {
        private static AdEntry UserEntry()
        {
            var sid = new SecurityIdentifier(OutlookWorld.AnnSid);
            var sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);
            var entry = new AdEntry();
            entry.AddPropertyValue("cn", "Ann Admin");
            entry.AddPropertyValue("displayName", "Ann Admin");
            entry.AddPropertyValue("userPrincipalName", "ann@example.test");
            entry.AddPropertyValue("mail", "ann@example.test");
            entry.AddPropertyValue("postalcode", "10115");
            entry.AddPropertyValue("objectsid", sidBytes);
            return entry;
        }

        [Fact]
        public void DirectoryEntriesBecomeContactsAndThePickerRuns()
        {
            var entry = UserEntry();
            var contact = AdEntryConverter.ToOutlookContact(entry, true);
            Assert.Equal("Ann Admin (ann@example.test)", contact.DisplayName);
            // Without an X.400 address the mail address is the contact's address.
            Assert.Equal("ann@example.test", contact.Address);
            Assert.Equal("EX", contact.Type);

            var mapped = AdEntryConverter.OutlookContactMapping().MapEntry(entry);
            Assert.Equal(OutlookWorld.AnnSid, mapped.Sid);
            Assert.Equal("10115", mapped.Zip);

            Assert.Equal("Ann admin *", QueryGlobalAddressList.WashLDAPFilter("Ann (admin)*"));
            Assert.StartsWith(@"\01\05\00\00\00\00\00\05\15\00\00\00", QueryGlobalAddressList.SidToAdString(new SecurityIdentifier(OutlookWorld.AnnSid)));
            // No directory answers here: the lookup gives null rather than throwing.
            Assert.Null(new ActiveDirectoryQuery().GetContactBySid(new NetworkCredential("ann", "secret", "localhost:1"), OutlookWorld.AnnSid));

            List<PrineNex.Common.Windows.Outlook.OutlookContact> users = null;
            string searchMessage = null;
            OutlookWorld.OnSta(() =>
            {
                TestForms.WhenOpens<IQActiveDirectoryPicker.PickerForm>(f => true, picker =>
                {
                    picker.NameBox.Text = "Ann";
                    picker.RunSearch();
                    searchMessage = picker.Message.Text;
                    picker.DialogResult = DialogResult.OK;
                });
                users = ActiveDirectoryDialog.ShowDialog();
            });
            // The picker searched the machine's directory, found none, and nothing was picked.
            Assert.NotEmpty(searchMessage);
            Assert.Empty(users);
        }
    }
}
