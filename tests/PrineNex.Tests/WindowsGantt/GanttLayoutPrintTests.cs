using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Common.Windows.Views;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class GanttLayoutPrintTests
    {
        public class PlanView : IQForm
        {
        }

        // Job 2: printing opens the preview with a copy of the chart (right-angle links) printed
        // under the dialog's header; the column widths and order the user set are saved when the
        // view closes and come back when the next view assigns its layout.
        [Fact]
        public void PrintShowsChartCopyAndColumnLayoutIsRestored()
        {
            Registry.CurrentUser.CreateSubKey("Software").Close();
            using (RegistryKey defaults = ControlConfiguration.GetRKDefaults())
                defaults.DeleteValue(typeof(PlanView).Namespace + ".PlanView.planChart_GanttChartColumns", false);
            PlanModel model = PlanModel.Project();
            PlanView view = new PlanView { Name = "PlanView", Width = 900, Height = 400 };
            IQGanttChart chart = IQGanttChartTests.Chart(model, view);
            view.Show();
            Application.DoEvents();
            chart.GetTableColumn("Name").Width = 200;
            chart.TableColumns.Move(1, 2);

            BeforePrintEventArgs before = null;
            chart.BeforePrint += (s, e) => before = e;
            chart.Print("Plan", "Apollo", "P-1", "tester");
            Assert.Equal(ConstraintLinkStyle.RightAngle, before.PrintChart.ConstraintLinkStyle);
            IQPrintDialog dialog = Application.OpenForms.OfType<IQPrintDialog>().Single();
            PrintDocument document = dialog.Controls.OfType<PrintPreviewControl>().Single().Document;
            Assert.IsType<IQGanttPrintDocument>(document);

            // No printer here: the first page is printed onto a bitmap through the document's events.
            using (Bitmap page = TestForms.PrintToBitmaps(document, 1100, 850, 1)[0])
            {
                // The header line (document header, project) is drawn above the margin.
                Assert.Contains(Enumerable.Range(0, 1100), x => page.GetPixel(x, 35).R < 128);
            }
            dialog.Close();
            Assert.True(before.PrintChart.IsDisposed);
            view.Dispose();

            using (view = new PlanView { Name = "PlanView" })
            {
                IQGanttChart restored = IQGanttChartTests.Chart(model, view);
                Assert.Equal(new[] { "IsDoneImage", "Start", "Name" }, restored.TableColumns.Cast<TableColumn>().Select(c => c.MappingName));
                Assert.Equal(200, restored.GetTableColumn("Name").Width);
            }
        }
    }
}
