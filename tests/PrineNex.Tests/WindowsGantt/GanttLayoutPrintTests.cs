using System.Drawing;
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
            IQPrintDialog dialog;
            using (Bitmap page = PrintDialogTests.PreviewPage(out dialog))
            {
                Assert.IsType<IQGanttPrintDocument>(dialog.Controls.OfType<PrintPreviewControl>().Single().Document);
                Assert.True(page.Width * page.Height > 20000 && PrintDialogTests.Ink(page) > 500, page.Size + " " + PrintDialogTests.Ink(page));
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
