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
            IQTimeLineTraces timeline = Timeline(12, i => DateTime.Now.AddDays(-i));
            using (TestForms.Show(timeline, 500, 300))
            {
                TestForms.AcceptNextDialog();
                Bitmap page = TestForms.PrintToPdf(() => timeline.Print(null))[0];
                // The entries' lines reach the right half of the page.
                Assert.Contains(Enumerable.Range(0, page.Height), y => page.GetPixel(700, y).ToArgb() != Color.White.ToArgb());
            }
        }

        // Job 6: a timeline longer than a page goes on, on the next page, from where the first
        // page's footer begins, so no day is lost under the footer.
        [Fact]
        public void TimelineLongerThanAPageLosesNoDayAtThePageBreak()
        {
            // Two entries today, then one a day: 19 days, each drawn with one line across a half
            // of the page; the third day's line falls where the first page's footer sits.
            IQTimeLineTraces timeline = Timeline(20, i => DateTime.Now.AddDays(i < 2 ? 0 : -i));
            using (TestForms.Show(timeline, 500, 300))
            {
                TestForms.AcceptNextDialog();
                Bitmap[] pages = TestForms.PrintToPdf(() => timeline.Print(null));
                Func<Bitmap, int, bool> line = (page, y) => page.GetPixel(300, y).R < 200 || page.GetPixel(500, y).R < 200;
                Assert.Equal(19, pages.Sum(page => Enumerable.Range(1, page.Height - 1).Count(y => line(page, y) && !line(page, y - 1))));
            }
        }

        static IQTimeLineTraces Timeline(int count, Func<int, DateTime> time)
        {
            IQTimeLineTraces timeline = new IQTimeLineTraces { PrintUserName = "tester", PrintPageIndicatorLocalized = "Page {0}" };
            Guid project = Guid.NewGuid(), user = Guid.NewGuid();
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = project, Type = BorTypes.project.ToString(), ObjectName = "Bridge", AddInfo = "2024-1" });
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = user, Type = BorTypes.user.ToString(), ObjectName = "Jane" });
            for (int i = 0; i < count; i++)
                timeline.Traces.Add(new TraceJs
                {
                    ActionLocalized = "{tBo}: {tVal}", ActionDateTime = time(i), ChangedById = user, ProjectId = project,
                    ReplValues = new ReplaceValues { tBo = user.ToString(), tVal = i + "h" }
                });
            return timeline;
        }
    }
}
