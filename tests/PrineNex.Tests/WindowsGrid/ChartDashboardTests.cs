using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.DashboardCommon;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.XtraCharts;
using PrineNex.Common.Data;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Dashboard;
using PrineNex.Common.Windows.Outlook;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class ChartDashboardTests
    {
        // A dashboard over the tasks: an object source with a calculated field and a filter, a grid
        // item showing two of its fields and filtering on the effort.
        private const string TaskDashboard =
            "<Dashboard><DataSources>" +
            "<ObjectDataSource ComponentName=\"dashboardObjectDataSource1\" Name=\"Project\">" +
            "<CalculatedFields><CalculatedField Name=\"Total\" Expression=\"[Effort] * 2\" /></CalculatedFields>" +
            "<Filter>[Total] &gt; 5 And [Done] = False</Filter></ObjectDataSource>" +
            "</DataSources><Items>" +
            "<Grid ComponentName=\"gridDashboardItem1\" Name=\"Tasks\" DataSource=\"dashboardObjectDataSource1\"><DataItems>" +
            "<Dimension DataMember=\"Name\" UniqueName=\"DataItem0\" /><Measure DataMember=\"Effort\" UniqueName=\"DataItem1\" />" +
            "</DataItems><FilterString>[DataItem1] &gt; 15</FilterString></Grid>" +
            "</Items></Dashboard>";

        // Job 7: the chart takes the style's palette and diagram style and styles the series added
        // through it.
        [Fact]
        public void ChartUsesStylePaletteAndStylesSeries()
        {
            GridWorld.OnSta(() =>
            {
                using (var chart = new IQChart())
                {
                    var series = new Series("Effort", ViewType.Bar);
                    chart.Series.Add(series);

                    Assert.Equal(OutlookAppConfig.CurrentStyle.GetChartColorScheme().Name, chart.PaletteName);
                    var diagram = Assert.IsType<XYDiagram>(((ChartControl)chart).Diagram);
                    Assert.Equal(NumericFormat.FixedPoint, diagram.AxisY.NumericOptions.Format);
                    Assert.Equal(LegendDirection.LeftToRight, chart.Legend.Direction);
                    Assert.Same(series, ((ChartControl)chart).Series.Single());
                    Assert.True(series.Label.Antialiasing);

                    chart.Series.Clear();
                    Assert.Empty(((ChartControl)chart).Series);
                }
            });
        }

        // The dashboard's object source lists the task's fields without keys, and the fields the
        // dashboard uses come from calculated fields, filters and items, without the calculated ones.
        [Fact]
        public void DashboardListsFieldsAndFindsUsedFields()
        {
            GridWorld.OnSta(() =>
            {
                var dashboard = new IQDashboard();
                dashboard.AddDataSource("Project", GridWorld.Tasks("a"));
                var fields = ((DashboardObjectDataSource)dashboard.DataSources.Single()).GetFields().Select(f => f.Name).ToList();

                Assert.Contains("Name", fields);
                Assert.Contains("Effort", fields);
                Assert.DoesNotContain("TaskId", fields);
                Assert.DoesNotContain("ParentId", fields);

                var used = dashboard.GetUsedFields(TaskDashboard);
                Assert.Equal(new[] { "Project" }, used.Keys);
                Assert.Equal(new[] { "Done", "Effort", "Name" }, used["Project"].OrderBy(f => f));
            });
        }

        // The designer's layout carries the SQL Server source's credentials, the password encrypted; a viewer loading it
        // completes the named connection with them (it is not opened), asks for the object source's
        // data, and reads the items' filters as operators on the task's properties.
        [Fact]
        public void ViewerLoadsDesignerLayoutAndRequestsData()
        {
            GridWorld.OnSta(() =>
            {
                byte[] layout;
                using (var designer = new IQDashboardDesigner())
                {
                    designer.Dashboard.LoadFromXml(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(TaskDashboard)));
                    designer.Dashboard.DataSources.Add(new DashboardSqlDataSource("Controlling", new MsSqlConnectionParameters("db-host", "Controlling", "report", "secret")));
                    layout = designer.GetLayout();
                }
                Assert.Contains("<DatabaseInformation><Connection Server=\"db-host\" Database=\"Controlling\" UserName=\"report\" Password=\"", Encoding.UTF8.GetString(layout));
                Assert.DoesNotContain("secret", Encoding.UTF8.GetString(layout));

                var tasks = GridWorld.Tasks("a", "b");
                using (var viewer = new IQDashboardViewer())
                {
                    viewer.DataSourceRequired += (sender, e) => e.Data = e.Name == "Project" ? tasks : null;
                    Assert.True(viewer.LoadLayout(layout));

                    var sql = (SqlServerConnectionParametersBase)((DashboardSqlDataSource)viewer.Dashboard.DataSources[1]).ConnectionParameters;
                    Assert.Equal("report", sql.UserName);
                    Assert.Equal("secret", sql.Password);
                    var project = viewer.Dashboard.DataSources[0];
                    var watch = Stopwatch.StartNew();
                    while (project.Data == null && watch.Elapsed < TimeSpan.FromSeconds(10))
                    {
                        Application.DoEvents();
                    }
                    Assert.Same(tasks, project.Data);
                }

                using (var viewer = new IQDashboardViewer())
                {
                    Assert.True(viewer.LoadLayout(layout));
                    var condition = viewer.GetConditions<GridTask>("Project").Single();
                    Assert.Equal(typeof(GridTask).GetProperty("Effort"), condition.LeftOperand);
                    Assert.Equal(ExpressionOperation.Greater, condition.OperatorType);
                    Assert.Equal(15, condition.RightOperand);
                }
            });
        }

        // Reading the filters of a source that has no data yet leaves it without data afterwards,
        // so the viewer still asks for the real objects.
        [Fact]
        public void ConditionsOfUnboundSourceLeaveItUnbound()
        {
            GridWorld.OnSta(() =>
            {
                using (var viewer = new IQDashboardViewer())
                {
                    Assert.True(viewer.LoadLayout(Encoding.UTF8.GetBytes(TaskDashboard)));
                    Assert.Single(viewer.GetConditions<GridTask>("Project"));

                    Assert.Null(viewer.Dashboard.DataSources[0].Data);
                }
            });
        }
    }
}
