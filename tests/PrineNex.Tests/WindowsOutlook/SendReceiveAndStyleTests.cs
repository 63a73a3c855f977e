using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.VisualStyle;
using Redemption;
using Xunit;

namespace PrineNex.Tests.WindowsOutlook
{
    [Collection("WindowsOutlook")]
    public class SendReceiveAndStyleTests
    {
        [Fact]
        public void SendReceiveSendsTheOutboxAndStyleFollowsTheVersion()
        {
            var world = OutlookWorld.Create();
            var outbox = world.Profile.Stores.DefaultStore.GetDefaultFolder(rdoDefaultFolders.olFolderOutbox);
            var waiting = outbox.Items.Add();
            waiting.Subject = "Offer";
            waiting.Recipients.Add("bob@example.test");
            waiting.Save();

            var app = new OutlookStandIn.Application(world.Profile);
            // The extension takes an embedded interop type of Outlook.cs, so it is called by reflection.
            typeof(OutlookExtensions).GetMethod("SyncSendReceive").Invoke(null, new object[] { app });
            var sendReceive = ((OutlookStandIn.Namespace)app.Session).SendReceiveAll;
            var clock = Stopwatch.StartNew();
            while (sendReceive.Runs == 0 && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }
            Assert.Equal(0, outbox.Items.Count);
            Assert.Equal("Offer", world.BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items.Item(1).Subject);

            Assert.Equal(OutlookVersion.Outlook2010, OutlookAppConfig.SetCurrrentOutlookInformation("14.0.7015.1000", "Black", "Tests"));
            OutlookAppConfig.ResetVisualStyle();
            Assert.IsType<Outlook2010VisualStyle>(OutlookAppConfig.CurrentStyle);
            Assert.Equal("Office 2010 Black", OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName());

            // 2013 and later show Silver without a suffix; an unknown scheme is Blue on 2007 only.
            OutlookAppConfig.SetCurrrentOutlookInformation("15.0.4569.1506", "Silver", "Tests");
            OutlookAppConfig.ResetVisualStyle();
            Assert.Equal("Office 2013", OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName());
            Assert.Equal(OutlookColorScheme.Blue, OutlookAppConfig.GetOutlookColorScheme("colorful", OutlookVersion.Outlook2007));
            Assert.Equal(OutlookColorScheme.Silver, OutlookAppConfig.GetOutlookColorScheme("colorful", OutlookVersion.Outlook2016));

            OutlookAppConfig.SetCurrrentOutlookInformation("16.0.4266.1001", "DarkGray", "Tests");
            OutlookAppConfig.ResetVisualStyle();
            Assert.IsType<Outlook2016VisualStyle>(OutlookAppConfig.CurrentStyle);
            Assert.Equal(Color.FromArgb(102, 102, 102), OutlookAppConfig.CurrentStyle.GetControlBackColor());
        }
    }
}
