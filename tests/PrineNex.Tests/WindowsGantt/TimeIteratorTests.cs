using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class TimeIteratorTests
    {
        // Job 4: the snap iterator steps in hours and, while a bar is edited, snaps onto the
        // working calendar: back to the last working time when the bar end is dragged, forward
        // when the start is dragged, not at all when the whole bar is moved.
        [Fact]
        public void SnapIteratorFollowsCalendarOfEditedBar()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            GanttChart chart = new GanttChart { GanttModel = model, FirstVisibleTime = GanttSample.Start.AddDays(-1) };
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            using (Form form = TestForms.Show(chart, 900, 400))
            {
                ActivitySheet sheet = (ActivitySheet)chart.GanttSheet;
                GanttSheetTimeIterator iterator = new GanttSheetTimeIterator(TimeUnit.Hour, 1) { GanttSheet = sheet };
                // Friday 12 January 2024, 18:30: after working hours, before a weekend.
                DateTime evening = new DateTime(2024, 1, 12, 18, 30, 0);
                Assert.Equal(evening.AddMinutes(30), iterator.GetNextTime(evening));

                // Near the top of the bar, above the progress bar drawn in its middle.
                RectangleF bar = sheet.GetActivityBounds(GanttSample.Find(model, "Build"));
                int y = (int)bar.Top + 1;
                Func<int, DateTime> next = x =>
                {
                    TestForms.Mouse(sheet, "OnMouseDown", x, y);
                    DateTime time = iterator.GetNextTime(evening);
                    TestForms.Mouse(sheet, "OnMouseUp", x, y);
                    return time;
                };
                Assert.Equal(new DateTime(2024, 1, 15, 8, 0, 0), next((int)bar.Left));
                Assert.Equal(new DateTime(2024, 1, 12, 17, 0, 0), next((int)bar.Right));
                Assert.Equal(evening.AddMinutes(30), next((int)(bar.Left + bar.Width / 2)));
            }
        }

        // Job 4: week numbers of the scheduler scale follow ISO weeks (a week belongs to the year
        // holding its Thursday).
        [Fact]
        public void WeekNumberScaleShowsIsoWeek()
        {
            IQWeekNumberScale scale = new IQWeekNumberScale();
            Assert.Equal("W53", scale.FormatCaption(new DateTime(2021, 1, 3), new DateTime(2021, 1, 4)));
            Assert.Equal("W1", scale.FormatCaption(new DateTime(2024, 1, 1), new DateTime(2024, 1, 8)));
        }
    }
}
