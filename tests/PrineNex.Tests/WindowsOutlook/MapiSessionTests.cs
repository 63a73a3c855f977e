using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using Redemption;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class MapiSessionTests
    {
        [Fact]
        public void SessionLogsOnAndReadsContactsFoldersFreeBusyAndMsgFiles()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 3, 4, 8, 0, 0);
            var meeting = (RDOAppointmentItem)world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar).Items.Add();
            meeting.Start = start.AddHours(1);
            meeting.End = start.AddHours(2);
            meeting.BusyStatus = rdoBusyStatus.olBusy;
            meeting.Save();
            var msgFile = Path.Combine(Path.GetTempPath(), "mapisession-" + Guid.NewGuid() + ".msg");

            OutlookWorld.OnSta(() =>
            {
                using (var session = new MapiSession())
                {
                    var identity = session.GetCurrentIdentity();
                    Assert.Equal("EX", identity.Type);
                    Assert.Equal(OutlookWorld.AnnSid, identity.UserSid.Value);
                    Assert.Equal("ann@example.test", identity.CurrentOutlookContact.Email);
                    Assert.True(session.ExistOutlookAccount());

                    // A distribution list comes back as its members.
                    var members = MapiSession.GetOutlookContacts(world.Team.EntryID);
                    Assert.Equal(new[] { "Cid Carpenter", "Dora Driver" }, members.Select(m => m.Name));
                    var bob = MapiSession.GetOutlookContact(world.Bob.EntryID);
                    Assert.Equal("+49 30 1234", bob.Phone);
                    Assert.Equal("Site", bob.Department);

                    var folders = new List<string>();
                    var folderId = session.CreateGarraToMAPIFolder("GarraTo", ref folders);
                    Assert.Equal(new[] { "Mailbox - Tests", "GarraTo" }, folders);
                    Assert.Equal(folderId, session.CreateGarraToMAPIFolder("GarraTo", ref folders));

                    var task = (RDOTaskItem)session.CreateItem(global::Outlook.OlItemType.olTaskItem);
                    task.Subject = "Check scaffold";
                    task.Save();
                    Assert.Equal("Check scaffold", ((RDOMail)session.GetItemFromID(task.EntryID)).Subject);

                    // 30-minute slots from 08:00: free, free, then busy 09:00 to 10:00.
                    Assert.StartsWith("002200", session.GetFreeBusy(world.Bob.EntryID, start, 30));

                    var created = session.GetMessageFromMsgFile(msgFile, true);
                    created.Subject = "Saved as msg";
                    created.Save();
                }

                using (var session = new MapiSession())
                {
                    Assert.Equal("Saved as msg", session.GetMessageFromMsgFile(msgFile, false).Subject);
                }
            });
            File.Delete(msgFile);
        }

        [Fact]
        public void ContactWithPictureIsReadWithItsImage()
        {
            var world = OutlookWorld.Create();
            var ines = world.ContactsList.AddressEntries.Add("SMTP", "Ines Installer", "ines@partner.test");
            ines.Contact = new RDOContactItem { FullName = "Ines Installer" };
            ines.Contact.Save();
            var jpeg = Path.Combine(Path.GetTempPath(), "mapisession-" + Guid.NewGuid() + ".jpg");
            using (var bitmap = new Bitmap(8, 6))
            {
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }
            ines.Contact.Attachments.Add(jpeg, null, null, "ContactPicture.jpg");
            File.Delete(jpeg);

            OutlookWorld.OnSta(() =>
            {
                var contact = MapiSession.GetOutlookContact(ines.EntryID);
                Assert.Equal("Ines Installer", contact.Name);
                using (var image = Image.FromStream(new MemoryStream(contact.Image)))
                {
                    Assert.Equal(new Size(8, 6), image.Size);
                }
            });
        }
    }
}
