using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Forms.Printing;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class PrintingTests
    {
        // Job 9: a Gantt chart printed on the printer on as many pages as it counts, with a header.
        [Fact]
        public void ChartIsPrintedOnPagesWithHeader()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = GanttSample.Start;
            model.BeginScheduleSession();
            for (int i = 0; i < 80; i++)
                model.Activities.Add(GanttSample.Task(model, "Task " + i, 8));
            model.EndScheduleSession();
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(chart, 900, 400))
            {
                GanttPrintDocument document = new GanttPrintDocument(chart);
                document.Header = new Header("Plan", "", HeaderFooter.PagesPattern);
                Bitmap[] pages = TestForms.PrintToPdf(document.Print);

                // 80 rows do not fit on one page.
                Assert.True(pages.Length > 1);
                Assert.Equal(document.Pages, pages.Length);
                bool bar = false;
                for (int y = 100; y < 1000 && !bar; y += 2)
                    for (int x = 300; x < 800 && !bar; x += 2)
                        bar = pages[0].GetPixel(x, y).ToArgb() == Color.LightSkyBlue.ToArgb();
                Assert.True(bar);
            }
        }

        // Rows that need more pages are printed beside the table on each of them: the second band
        // of pages starts, like the first, with the table and its splitter line.
        [Fact]
        public void EveryBandOfPagesStartsWithTheTable()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = GanttSample.Start;
            model.BeginScheduleSession();
            for (int i = 0; i < 80; i++)
                model.Activities.Add(GanttSample.Task(model, "Task " + i, 8));
            model.EndScheduleSession();
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(chart, 900, 400))
            {
                GanttPrintDocument document = new GanttPrintDocument(chart);
                Bitmap[] pages = TestForms.PrintToPdf(document.Print);

                // Two pages a band, the first of each at the left of the time range.
                Assert.True(pages.Length >= 4);
                Assert.Equal(VerticalLines(pages[0]), VerticalLines(pages[2]));
            }
        }

        // The columns that are dark all along the lower part of the page, below the last rows of
        // a band: the frame's sides and the splitter line beside the table.
        private static int[] VerticalLines(Bitmap page)
        {
            int top = page.Height * 6 / 10, bottom = page.Height * 9 / 10;
            return Enumerable.Range(0, page.Width).Where(x =>
                Enumerable.Range(top, bottom - top).All(y => page.GetPixel(x, y).GetBrightness() < 0.5f)).ToArray();
        }

        // Job 4: the tree table prints its rows into the bounds a page gives it.
        [Fact]
        public void TreeTablePrintsItsGridOnThePage()
        {
            DefaultTreeModel tree = new DefaultTreeModel();
            for (int i = 0; i < 30; i++)
                tree.Add(null, new TreeTableTests.Part { Name = "Part " + i, Weight = i });
            TreeTable table = new TreeTable();
            table.Columns.Add(new TableColumn("Part", "Name") { Width = 120 });
            table.Columns.Add(new TableColumn("Weight", "Weight") { Width = 60 });
            table.TreeModel = tree;
            using (TestForms.Show(table, 300, 200))
            using (PrintDocument document = new PrintDocument())
            {
                // As a print document does: the page's origin moved to the margin, the grid's bounds from there.
                document.PrintPage += (s, e) =>
                {
                    e.Graphics.TranslateTransform(e.MarginBounds.X, e.MarginBounds.Y);
                    table.PrintGrid(e, new RectangleF(0, 0, e.MarginBounds.Width, e.MarginBounds.Height));
                };
                Bitmap page = TestForms.PrintToPdf(document.Print).Single();
                // Each row's line, across the first column inside the margin.
                int lines = Enumerable.Range(101, 1000).Count(y => page.GetPixel(160, y).ToArgb() != Color.White.ToArgb() && page.GetPixel(160, y - 1).ToArgb() == Color.White.ToArgb());
                Assert.Equal(30, lines);
            }
        }
    }
}
