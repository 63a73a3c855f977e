using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Windows.ADObjectPicker;
using PrineNex.Common.Windows.Domain;
using PrineNex.Common.Windows.Outlook;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class ActiveDirectoryPickTests
    {
        // OK on a found user binds its entry; where the bind needs credentials the system's prompt
        // is asked, and a cancelled prompt skips the entry: the picker returns.
        [Fact]
        public void OkOnAFoundUserReturnsWhenTheCredentialPromptIsCancelled()
        {
            List<OutlookContact> users = null;
            string picked = null;
            OutlookWorld.OnSta(() =>
            {
                TestForms.WhenOpens<IQActiveDirectoryPicker.PickerForm>(f => true, picker =>
                {
                    // No directory server runs here: the user is listed as the search lists a found one.
                    picker.Results.Items.Add("CN=Ann Admin,CN=Users,DC=example,DC=test");
                    picker.Results.SelectedIndex = 0;
                    picked = picker.Picked.Single();
                    picker.DialogResult = DialogResult.OK;
                });
                users = ActiveDirectoryDialog.ShowDialog();
            });
            Assert.Equal("CN=Ann Admin,CN=Users,DC=example,DC=test", picked);
            Assert.Empty(users);
        }
    }
}
