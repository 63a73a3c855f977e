using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class IQScheduleChartTests
    {
        // Job 3: the resource schedule draws an overbooked reservation (150%) in the overdue
        // colours and a plain one in blue, and its saved layout brings back the expanded team
        // and the selected member.
        [Fact]
        public void ScheduleMarksOverbookingAndRestoresLayout()
        {
            PlanModel model = PlanModel.Project();
            model.AutomaticResourceLeveling = false;
            PlanResource team = (PlanResource)model.NewResource(), ann = (PlanResource)model.NewResource(), bob = (PlanResource)model.NewResource();
            team.Name = "Team";
            ann.Name = "Ann";
            bob.Name = "Bob";
            model.Resources.Add(team);
            team.ChildResources.Add(ann);
            team.ChildResources.Add(bob);
            PlanReservation design = (PlanReservation)model.NewReservation(PlanModel.Find(model, "Design"), ann);
            design.Units = 1.5f;
            PlanReservation build = (PlanReservation)model.NewReservation(PlanModel.Find(model, "Build"), bob);
            model.Reservations.AddRange(new[] { design, build });

            IQScheduleChart chart = new IQScheduleChart { GanttModel = model, FirstVisibleTime = GanttSample.Start.AddDays(-1) };
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            using (TestForms.Show(chart, 900, 300))
            {
                chart.Expand(team);
                ScheduleSheet sheet = (ScheduleSheet)chart.GanttSheet;
                RectangleF overbooked = sheet.GetActivityBounds(design), plain = sheet.GetActivityBounds(build);
                using (Bitmap image = (Bitmap)sheet.ToImage())
                {
                    Color red = image.GetPixel((int)(overbooked.Left + 3), (int)(overbooked.Top + overbooked.Height / 2));
                    Color blue = image.GetPixel((int)(plain.Left + 3), (int)(plain.Top + plain.Height / 2));
                    Assert.True(red.R > red.B && blue.B > blue.R, red + " " + blue);
                }

                chart.SetSelected(2, true);
                IQGanttChartLayout layout = chart.GetLayout();
                chart.CollapseAll();
                chart.ClearSelection();
                Assert.Equal(1, chart.RowCount);

                chart.LoadLayout(layout);
                Assert.True(chart.IsExpanded(team));
                Assert.Same(bob, chart.GetSelectedResources()[0]);
            }
        }
    }
}
