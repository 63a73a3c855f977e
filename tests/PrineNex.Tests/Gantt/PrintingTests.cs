using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using PrineNex.Common.Windows.Forms.Printing;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class PrintingTests
    {
        // No printer is installed here, so the pages are printed onto bitmaps through the
        // document's own print events, as a print controller would.
        private static Bitmap[] PrintToBitmaps(PrintDocument document)
        {
            MethodInfo begin = typeof(PrintDocument).GetMethod("OnBeginPrint", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo page = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            begin.Invoke(document, new object[] { new PrintEventArgs() });
            var pages = new System.Collections.Generic.List<Bitmap>();
            bool more = true;
            while (more && pages.Count < 20)
            {
                Bitmap bitmap = new Bitmap(850, 1100);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings());
                    page.Invoke(document, new object[] { e });
                    more = e.HasMorePages;
                }
                pages.Add(bitmap);
            }
            return pages.ToArray();
        }

        // Job 9: a Gantt chart printed on pages, with a header counting them.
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
            using (GanttSample.Show(chart, 900, 400))
            {
                GanttPrintDocument document = new GanttPrintDocument(chart);
                document.Header = new Header("Plan", "", HeaderFooter.PagesPattern);
                Bitmap[] pages = PrintToBitmaps(document);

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
    }
}
