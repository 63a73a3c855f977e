using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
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
            using (TestForms.Show(chart, 900, 400))
            {
                GanttPrintDocument document = new GanttPrintDocument(chart);
                document.Header = new Header("Plan", "", HeaderFooter.PagesPattern);
                Bitmap[] pages = TestForms.PrintToBitmaps(document, 850, 1100, 20);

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
