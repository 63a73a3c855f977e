using System;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class IQGanttChartTests
    {
        /// <summary>
        /// The product's chart on a plan, with the name column and week/day scale rows; placed in
        /// the view first when one is given, as a view does before it assigns the layout.
        /// </summary>
        internal static IQGanttChart Chart(PlanModel model, Control view = null)
        {
            IQAppDomain.Register();
            // Rows are sorted by the default sorter whenever the filter is applied.
            IQGanttChart chart = new IQGanttChart { Name = "planChart", Dock = DockStyle.Fill, DefaultRowSorter = "PositionNumber", GanttModel = model };
            if (view != null)
                view.Controls.Add(chart);
            IQGanttChartViewDefaultLayout layout = new IQGanttChartViewDefaultLayout();
            layout.AddDefaultColumn("Name", 120);
            chart.AssignLayout<PlanActivity>(layout);
            chart.TimeScaleRowPolicy = TimeScaleRowPolicy.Manual;
            chart.TimeScaleRows.Set(new[] { new TimeScaleRow(TimeUnit.Week), new TimeScaleRow(TimeUnit.Day) });
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            return chart;
        }

        // Job 1: the chart draws a custom-coloured bar in its colour, finds the insert position of
        // a drop on a row's top edge, and indents a row under the one above (dropping their link).
        [Fact]
        public void ChartColoursBarsFindsDropPositionAndIndents()
        {
            PlanModel model = PlanModel.Project();
            PlanActivity design = PlanModel.Find(model, "Design"), build = PlanModel.Find(model, "Build"), test = PlanModel.Find(model, "Test");
            build.CustomColor = Color.Blue.ToArgb();
            IQGanttChart chart = Chart(model);
            using (Form form = TestForms.Show(chart, 900, 400))
            {
                Assert.IsType<GanttSheetTimeIterator>(chart.GanttSheet.SnapController);
                ActivitySheet sheet = chart.GanttSheet;
                RectangleF buildBar = sheet.GetActivityBounds(build), designBar = sheet.GetActivityBounds(design);
                using (Bitmap image = (Bitmap)sheet.ToImage())
                {
                    Color blue = image.GetPixel((int)(buildBar.Left + buildBar.Width / 2), (int)buildBar.Top + 2);
                    Color grey = image.GetPixel((int)(designBar.Left + designBar.Width / 2), (int)designBar.Top + 2);
                    Assert.True(blue.B > 200 && blue.R < 100 && grey.R > 150, blue + " " + grey);
                }

                Rectangle cell = chart.GanttTable.GetCellBounds(2, 0);
                Point onTopEdge = chart.GanttTable.PointToScreen(new Point(cell.Left + 5, cell.Top + 1));
                Tuple<IGanttActivity, int?> drop = new IQGanttChartDropInfo(chart).GetDropArea(onTopEdge);
                Assert.Same(test, drop.Item1);
                Assert.Equal(2, drop.Item2);

                chart.SetSelected(build, true);
                HierarchyChangeResult result = chart.ChangeNodeHierarchy(IQGanttChart.HierarchyChanges.Indent);
                Assert.Equal(HierarchyChangeResults.Success, result.Result);
                Assert.Same(design, build.Parent);
                Assert.Null(model.FindConstraint(design.ID, build.ID));
            }
        }

        // A chart away from its parent's origin finds the activity and the drop position under a
        // point of its table.
        [Fact]
        public void ChartAwayFromOriginFindsActivityAndDropPosition()
        {
            PlanModel model = PlanModel.Project();
            PlanActivity test = PlanModel.Find(model, "Test");
            IQGanttChart chart = Chart(model);
            using (Form form = TestForms.Show(chart, 900, 400))
            {
                chart.Dock = DockStyle.None;
                chart.SetBounds(300, 60, 580, 300);
                Application.DoEvents();

                Rectangle cell = chart.GanttTable.GetCellBounds(2, 0);
                Point inCell = chart.GanttTable.PointToScreen(new Point(cell.Left + 5, cell.Top + cell.Height / 2));
                Assert.Same(test, chart.GetActivityAt(inCell));

                Point onTopEdge = chart.GanttTable.PointToScreen(new Point(cell.Left + 5, cell.Top + 1));
                Tuple<IGanttActivity, int?> drop = new IQGanttChartDropInfo(chart).GetDropArea(onTopEdge);
                Assert.Same(test, drop.Item1);
                Assert.Equal(2, drop.Item2);
            }
        }
    }
}
