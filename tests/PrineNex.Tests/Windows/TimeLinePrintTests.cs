using System;
using System.Drawing;
using System.Linq;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Helpers;
using PrineNex.Common.Windows.Controls;
using Xunit;

namespace PrineNex.Tests.Windows
{
    public class TimeLinePrintTests
    {
        // Job 6: the timeline printed through its print dialog is laid out across the page's width.
        [Fact]
        public void TimelineIsPrintedAcrossThePage()
        {
            IQTimeLineTraces timeline = new IQTimeLineTraces { PrintUserName = "tester", PrintPageIndicatorLocalized = "Page {0}" };
            Guid project = Guid.NewGuid(), user = Guid.NewGuid();
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = project, Type = BorTypes.project.ToString(), ObjectName = "Bridge", AddInfo = "2024-1" });
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = user, Type = BorTypes.user.ToString(), ObjectName = "Jane" });
            for (int i = 0; i < 12; i++)
                timeline.Traces.Add(new TraceJs
                {
                    ActionLocalized = "{tBo}: {tVal}", ActionDateTime = DateTime.Now.AddDays(-i), ChangedById = user, ProjectId = project,
                    ReplValues = new ReplaceValues { tBo = user.ToString(), tVal = i + "h" }
                });
            using (TestForms.Show(timeline, 500, 300))
            {
                TestForms.AcceptNextDialog();
                Bitmap page = TestForms.PrintToPdf(() => timeline.Print(null))[0];
                // The entries' lines reach the right half of the page.
                Assert.Contains(Enumerable.Range(0, page.Height), y => page.GetPixel(700, y).ToArgb() != Color.White.ToArgb());
            }
        }
    }
}
