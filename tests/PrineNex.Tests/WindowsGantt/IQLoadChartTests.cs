using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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
                IQPrintDialog dialog;
                using (Bitmap page = PrintDialogTests.PreviewPage(out dialog))
                {
                    // The load curve, in blue, on the previewed page.
                    Assert.Contains(Enumerable.Range(0, page.Width * page.Height), i => { Color c = page.GetPixel(i % page.Width, i / page.Width); return c.B > 200 && c.R < 100; });
                }
                dialog.Close();
            }
        }
    }
}
