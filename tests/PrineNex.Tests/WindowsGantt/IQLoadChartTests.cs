using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class IQLoadChartTests
    {
        // Job 3: the load chart of a resource booked twice at once reaches 200%, keeps a single
        // date marker, and prints its load curve in the print preview.
        [Fact]
        public void LoadChartShowsOverloadAndPrintsIt()
        {
            PlanModel model = PlanModel.Project();
            model.AutomaticResourceLeveling = false;
            IResource ann = model.NewResource();
            ann.Name = "Ann";
            model.Resources.Add(ann);
            // Build and Docs both start when Design ends.
            model.Reservations.AddRange(new[] { model.NewReservation(PlanModel.Find(model, "Build"), ann), model.NewReservation(PlanModel.Find(model, "Docs"), ann) });

            IQLoadChart chart = new IQLoadChart { GanttModel = model, Resource = ann, FirstVisibleTime = GanttSample.Start.AddDays(-1) };
            using (TestForms.Show(chart, 600, 200))
            {
                Assert.Equal(2.0, chart.RealMaxScaleValue, 3);
                chart.AddDateIndicator(Color.Red, DashStyle.Dash, 2);
                chart.AddDateIndicator(Color.Blue, DashStyle.Solid, 1);
                Assert.Equal(1, chart.DateIndicators.Count);

                chart.Print("tester", GanttSample.Start, GanttSample.Start.AddDays(7));
                IQPrintDialog dialog = Application.OpenForms.OfType<IQPrintDialog>().Single();
                PrintDocument document = dialog.Controls.OfType<PrintPreviewControl>().Single().Document;
                // No printer here: the page is printed onto a bitmap through the document's events.
                using (Bitmap page = TestForms.PrintToBitmaps(document, 1100, 850, 1)[0])
                {
                    int drawn = 0;
                    for (int y = 70; y < 400; y += 3)
                        for (int x = 60; x < 1040; x += 3)
                            if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                                drawn++;
                    Assert.True(drawn > 1000, drawn.ToString());
                }
                dialog.Close();
            }
        }
    }
}
