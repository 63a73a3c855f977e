using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class MessageDialogTests
    {
        public class SampleContact : IOutlookContact
        {
            public string EntryId { get; set; }
            public string Name { get; set; }
            public byte[] Image { get; set; }
            public string Address { get; set; }
            public string Sid { get; set; }
            public string Type { get; set; }
            public string Title { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string CompanyName { get; set; }
            public string Street { get; set; }
            public string Zip { get; set; }
            public string Location { get; set; }
            public string Country { get; set; }
            public string DisplayName { get; set; }
            public string Supervisor { get; set; }
            public string Initials { get; set; }
            public string Department { get; set; }
            public string Assistenz { get; set; }
            public string Phone { get; set; }
            public string Phone2 { get; set; }
            public string Fax { get; set; }
            public string Mobile { get; set; }
            public string Pager { get; set; }
            public string Notes { get; set; }
            public string Email { get; set; }
            public DateTime? Birthday { get; set; }
            public string Position { get; set; }
            public string Website { get; set; }
        }

        public MessageDialogTests()
        {
            WindowsSample.EnsureRegistry();
            IQAppDomain.Register();
        }

        // Job 3: the message dialog shows one button per choice; a click runs its action and answers.
        [Fact]
        public void MessageDialogAnswersWithTheClickedButton()
        {
            bool deleted = false;
            List<MessageBoxButton> buttons = new List<MessageBoxButton>
            {
                new MessageBoxButton { Text = "Keep", DialogResult = DialogResult.Cancel },
                new MessageBoxButton { Text = "Delete", DialogResult = DialogResult.Yes, OnClick = () => deleted = true }
            };
            string shownText = null;
            TestForms.WhenOpens<IQMessageDialog>(f => true, dialog =>
            {
                shownText = string.Join("|", TestForms.FindAll<IQLabel>(dialog).Select(l => l.Text));
                TestForms.FindAll<IQFlatButton>(dialog).Single(b => b.Text == "Delete").PerformClick();
            });

            DialogResult result = IQMessageDialog.Show("Delete", "Delete the project?", buttons);

            Assert.Equal(DialogResult.Yes, result);
            Assert.True(deleted);
            Assert.Equal("Delete the project?", shownText);
        }

        // Job 3: the contact details dialog shows the contact's name, address and phone numbers.
        [Fact]
        public void ContactDialogShowsTheContact()
        {
            SampleContact contact = new SampleContact
            {
                Title = "Dr. ", FirstName = "Jane", LastName = "Doe", DisplayName = "Jane Doe", Email = "jane@example.org",
                Street = "Main Street 1", Zip = "12345", Location = "Springfield", Country = "Utopia", Phone = "555-1", Notes = "Met at the fair"
            };
            using (ContactInfoDialog dialog = new ContactInfoDialog(contact))
            {
                dialog.Show();
                Application.DoEvents();

                Assert.Equal("Dr. Jane Doe", Find(dialog, "txtName").Text);
                Assert.Equal("jane@example.org", Find(dialog, "txtMail").Text);
                Assert.Equal("Main Street 1\r\n12345 Springfield\r\n\r\nUtopia", Find(dialog, "txtAddress").Text);
                Assert.Equal("555-1", Find(dialog, "txtPhone").Text);
                Assert.Equal("Met at the fair", dialog.TxtNotes.Text);
                // The dialog sizes to its content, but not below its minimum size.
                Assert.True(dialog.Width >= 525 && dialog.Height >= 441, dialog.Size.ToString());
            }
        }

        private static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }
    }
}
