using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class GanttChartTests
    {
        // Job 1: the Gantt chart shows the table, the scheduled bars, and a link drawn with the mouse.
        [Fact]
        public void ChartShowsScheduledBarsAndCreatesLinkWithMouse()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (Form form = TestForms.Show(chart, 900, 400))
            {
                ActivitySheet sheet = (ActivitySheet)chart.GanttSheet;
                IActivity build = GanttSample.Find(model, "Build"), test = GanttSample.Find(model, "Test"),
                    docs = GanttSample.Find(model, "Docs");
                RectangleF buildBar = sheet.GetActivityBounds(build), testBar = sheet.GetActivityBounds(test);
                Assert.True(buildBar.Right <= testBar.Left);
                Assert.Equal(6, chart.TableColumns.Count);
                Assert.Equal("Build", chart.GetActivityAt(1).Name);

                using (Bitmap image = (Bitmap)sheet.ToImage())
                {
                    Color center = image.GetPixel((int)(buildBar.Left + buildBar.Width / 2), (int)(buildBar.Top + buildBar.Height / 2));
                    Assert.Equal(Color.LightSkyBlue.ToArgb(), center.ToArgb());
                }

                // Without instant editing, a mostly vertical drag from Docs to Test draws a link
                // between them.
                sheet.InstantEditing = false;
                RectangleF docsBar = sheet.GetActivityBounds(docs);
                int x = (int)(docsBar.Left + docsBar.Width / 2), y = (int)(docsBar.Top + docsBar.Height / 2);
                Point target = new Point((int)(testBar.Left + testBar.Width / 2), (int)(testBar.Top + testBar.Height / 2));
                Assert.Equal(test, sheet.HitTest(target).Activity);
                TestForms.Mouse(sheet, "OnMouseDown", x, y);
                TestForms.Mouse(sheet, "OnMouseMove", x, y - 20);
                TestForms.Mouse(sheet, "OnMouseMove", target.X, target.Y);
                TestForms.Mouse(sheet, "OnMouseUp", target.X, target.Y);

                Assert.NotNull(model.FindConstraint(docs.ID, test.ID));
                Assert.Equal(4, model.Constraints.Count);
            }
        }

        // A plain click on a bar, then a drag from an empty part of another row, selects rows and
        // leaves the clicked task where it is.
        [Fact]
        public void DragAfterClickOnABarSelectsRowsAndMovesNoTask()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IActivity monday = model.NewActivity(), wednesday = model.NewActivity();
            monday.StartTime = GanttSample.Start;
            monday.EndTime = GanttSample.Start.AddHours(8);
            wednesday.StartTime = GanttSample.Start.AddDays(2);
            wednesday.EndTime = GanttSample.Start.AddDays(2).AddHours(8);
            model.Activities.AddRange(new[] { monday, wednesday });
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(chart, 900, 400))
            {
                ActivitySheet sheet = (ActivitySheet)chart.GanttSheet;
                RectangleF bar = sheet.GetActivityBounds(monday);
                int x = (int)(bar.Left + bar.Width / 2), y = (int)(bar.Top + bar.Height / 2);
                TestForms.Mouse(sheet, "OnMouseDown", x, y);
                TestForms.Mouse(sheet, "OnMouseUp", x, y);

                // Wednesday's row is empty on Monday.
                y = (int)(sheet.GetActivityBounds(wednesday).Top + bar.Height / 2);
                Assert.Equal(GanttSheet.HitTestType.None, sheet.HitTest(new Point(x, y)).Type);
                TestForms.Mouse(sheet, "OnMouseDown", x, y);
                TestForms.Mouse(sheet, "OnMouseMove", x + 40, y);
                TestForms.Mouse(sheet, "OnMouseMove", x + 80, y);
                TestForms.Mouse(sheet, "OnMouseUp", x + 80, y);

                Assert.Equal(GanttSample.Start, monday.StartTime);
                Assert.Equal(0, model.Constraints.Count);
            }
        }

        // With ghost editing, dragging a bar's start edge moves the start and keeps the end, in
        // the outline and the edit event as in what the release writes. (The default progress
        // bar holds the start edge of a task, so the chart shows the task bar alone.)
        [Fact]
        public void GhostDragOfTheStartEdgeKeepsTheEnd()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IActivity a = model.NewActivity();
            a.StartTime = GanttSample.Start;
            a.EndTime = GanttSample.Start.AddDays(2);
            model.Activities.Add(a);
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            chart.ActivityBarStyles.Set(new[] { new ActivityBarStyle() });
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(chart, 900, 400))
            {
                ActivitySheet sheet = (ActivitySheet)chart.GanttSheet;
                DateTimeInterval edited = GanttSample.DragStartEdge(sheet, sheet.GetActivityBounds(a));

                Assert.True(a.StartTime > GanttSample.Start);
                Assert.Equal(GanttSample.Start.AddDays(2), a.EndTime);
                Assert.Equal(new DateTimeInterval(a.StartTime, a.EndTime), edited);
            }
        }

        // A style collection of its own (not listening to its styles) tells its listeners of
        // every style added or inserted, as of one removed.
        [Fact]
        public void BarStyleCollectionReportsEachInsert()
        {
            ActivityBarStyleCollection styles = new ActivityBarStyleCollection();
            int changes = 0;
            styles.CollectionChanged += (s, e) => changes++;
            styles.Add(new ActivityBarStyle());
            styles.Insert(0, new ActivityBarStyle());
            styles.RemoveAt(0);
            Assert.Equal(3, changes);
        }
    }
}
