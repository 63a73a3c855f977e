using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    // A click on a scroll bar's arrow moves the picture through ScrollWindow; afterwards the screen
    // shows what a fresh paint of the new state shows.
    [Collection("Gantt WinForms")]
    public class ScrollRepaintTests
    {
        [Fact]
        public void GanttSheetScrolledInTimeShowsAFreshPicture()
        {
            GanttChart chart = new GanttChart();
            chart.GanttModel = GanttSample.Project();
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (Form form = TestForms.Show(chart, 900, 400))
            {
                GanttSheet sheet = chart.GanttSheet;
                DateTime before = sheet.FirstVisibleTime;
                ClickRightArrow(sheet.TimeScrollBar);
                Assert.True(sheet.FirstVisibleTime > before);
                AssertScreenIsAFreshPaint(sheet);
            }
        }

        [Fact]
        public void TreeTableScrolledSidewaysShowsAFreshPicture()
        {
            DefaultTreeModel tree = new DefaultTreeModel();
            for (int i = 0; i < 8; i++)
                tree.Add(null, new TreeTableTests.Part { Name = "Part " + i, Weight = i });
            TreeTable table = new TreeTable();
            table.Columns.Add(new TableColumn("Part", "Name") { Width = 200 });
            table.Columns.Add(new TableColumn("Weight", "Weight") { Width = 200 });
            table.TreeModel = tree;
            using (Form form = TestForms.Show(table, 300, 200))
            {
                ClickRightArrow(table.HScrollBarControl);
                Assert.True(table.HorizontalOffset > 0);
                AssertScreenIsAFreshPaint(table);
            }
        }

        private static void ClickRightArrow(ScrollBar bar)
        {
            TestForms.Mouse(bar, "OnMouseDown", bar.Width - 4, bar.Height / 2);
            TestForms.Mouse(bar, "OnMouseUp", bar.Width - 4, bar.Height / 2);
            Settle();
        }

        private static void AssertScreenIsAFreshPaint(Control control)
        {
            using (Bitmap scrolled = Grab(control))
            {
                control.Invalidate(true);
                control.Update();
                Settle();
                using (Bitmap fresh = Grab(control))
                {
                    int differing = 0;
                    for (int y = 0; y < fresh.Height; y++)
                        for (int x = 0; x < fresh.Width; x++)
                            if (scrolled.GetPixel(x, y) != fresh.GetPixel(x, y))
                                differing++;
                    Assert.Equal(0, differing);
                }
            }
        }

        private static void Settle()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static Bitmap Grab(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
            return bitmap;
        }
    }
}
