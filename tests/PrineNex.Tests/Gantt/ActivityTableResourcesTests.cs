using System.ComponentModel;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class ActivityTableResourcesTests
    {
        // The table's Resources column shows the reserved resources, as the bar's label does.
        [Fact]
        public void ResourcesColumnNamesTheReservedResource()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            IResource carl = model.NewResource();
            carl.Name = "Carl";
            model.Resources.Add(carl);
            model.Reservations.Add(model.NewReservation(GanttSample.Find(model, "Design"), carl));
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            using (TestForms.Show(chart, 900, 300))
            {
                Assert.Equal("Design", chart.GetActivityAt(0).Name);
                Assert.Equal("Carl", chart.GanttTable.Columns.FindColumnsByMappingName("Reservations")[0].GetTextValue(0));
            }
        }
    }
}
