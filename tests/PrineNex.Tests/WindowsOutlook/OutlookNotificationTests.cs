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
    public class OutlookNotificationTests
    {
        private class Person : IRecipient
        {
            public string Address { get; set; }
            public string Email { get; set; }
        }

        private class FileAttachment : IAttachment
        {
            public byte[] Content { get { return File.ReadAllBytes(FilePath); } }
            public string FileName { get { return Path.GetFileName(FilePath); } }
            public string FilePath { get; set; }
        }

        [Fact]
        public void NotificationsBecomeMeetingsTaskUpdatesAndMails()
        {
            var world = OutlookWorld.Create();
            var start = new DateTime(2030, 5, 6, 9, 0, 0);
            var plan = Path.GetTempFileName();
            File.WriteAllText(plan, "plan");

            OutlookWorld.OnSta(() =>
            {
                var meeting = new OutlookNotification { Subject = "Site visit", Body = "Bring boots", Start = start, End = start.AddHours(2) };
                meeting.CcRecipients.Add(new Person { Address = "/o=Org/cn=Recipients/cn=bob", Email = "bob@example.test" });
                meeting.SetReminder(rdoBusyStatus.olBusy);
                var request = (RDOAppointmentItem)world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items.Item(1);
                Assert.Equal("IPM.Schedule.Meeting.Request", request.MessageClass);
                Assert.Equal(start, request.Start);
                Assert.Equal(rdoMeetingStatus.olMeeting, request.MeetingStatus);

                RDOTaskItem task;
                using (var session = new MapiSession())
                {
                    task = (RDOTaskItem)session.CreateItem(global::Outlook.OlItemType.olTaskItem);
                    task.Subject = "Order scaffold";
                    task.Save();
                }
                var update = new OutlookNotification { Subject = "Order scaffold (late)", End = start.AddDays(3), PercentComplete = 100 };
                Assert.True(update.UpdateOutlookItems(task.EntryID, ((RDOFolder)task.Parent).StoreID));
                Assert.Equal("Order scaffold (late)", task.Subject);
                Assert.Equal(start.AddDays(3), task.DueDate);
                Assert.True(task.Complete);
                // An entry the store does not have is reported, not thrown.
                Assert.False(update.UpdateOutlookItems("0000", world.BobsMailbox.EntryID));

                var mail = new OutlookNotification { Subject = "Plan", Body = "see attachment", HtmlBody = "<p>see attachment</p>" };
                mail.Categories.Add("Site");
                mail.Recipients.Add(new Person { Address = "Bob Builder", Email = "bob@example.test" });
                mail.CcRecipients.Add(new Person { Email = "eve@partner.test" });
                mail.Attachments.Add(new FileAttachment { FilePath = plan });
                mail.Display();
                var shown = world.Profile.Inspectors.Single();
                Assert.Equal("Bob Builder", shown.To);
                Assert.Equal("Eve External", shown.CC);
                Assert.Equal("Site", shown.Categories);
                Assert.Equal(1, shown.Attachments.Count);
                Assert.False(MapiSecurity.WarningsDisabled);
            });
            File.Delete(plan);
        }

        [Fact]
        public void HtmlMailWithAnEmptyImageAndAnUnknownRecipientReachesTheOthersWithEveryCategory()
        {
            var world = OutlookWorld.Create();
            OutlookWorld.OnSta(() =>
            {
                var mail = new OutlookNotification { NotificationType = OutlookNotificationTypes.HTMLEmail, Subject = "Handover", HtmlBody = "<p><img src=\"\">Keys at the site office</p>" };
                mail.Categories.Add("Site");
                mail.Categories.Add("Urgent");
                // E-mail combined with a task is a combination of flags, refused like the others, not an HTML mail.
                Assert.Throws<ArgumentOutOfRangeException>(() => mail.NotificationType = OutlookNotificationTypes.Email | OutlookNotificationTypes.Task);
                // A name that resolves nowhere, and no e-mail address to fall back on.
                mail.Recipients.Add(new Person { Address = "Nobody Known" });
                mail.Recipients.Add(new Person { Address = "Bob Builder", Email = "bob@example.test" });
                mail.Notify();

                var received = (RDOMail)world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items.Item(1);
                Assert.Equal("Handover", received.Subject);
                Assert.Equal("Site, Urgent", received.Categories);
            });
        }
    }
}
