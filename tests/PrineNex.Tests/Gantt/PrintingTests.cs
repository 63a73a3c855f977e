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
