using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Windows.Controls.Grid;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class GridExportTests
    {
        // Job 1: Export asks for a file in the save dialog, offering the export formats, and writes
        // the grid's rows in the format of the file's extension.
        [Fact]
        public void GridExportsToTheChosenFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "pnx-export-" + System.Guid.NewGuid().ToString("N") + ".csv");
            GridWorld.OnSta(() =>
            {
                string[] types = null;
                using (var grid = new IQDataGridView())
                using (TestForms.Show(grid, 400, 200))
                {
                    grid.SetFQN("Tests.WindowsGrid.Export");
                    grid.DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = false;
                    grid.DataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry = false;
                    var layout = new IQDataGridViewDefaultLayout();
                    layout.AddDefaultColumn("Name");
                    layout.AddDefaultColumn("Effort");
                    grid.DataBind(GridWorld.Tasks("design", "build"), layout);
                    TestForms.WhenOpens<Form>(f => TestForms.FindAll<Button>(f).Any(b => b.Text.Replace("&", "") == "Save"), dialog =>
                    {
                        ComboBox[] combos = TestForms.FindAll<ComboBox>(dialog).ToArray();
                        ComboBox typeBox = combos.Single(c => c.Items.Cast<object>().Any(i => i.ToString().EndsWith("(*.csv)")));
                        types = typeBox.Items.Cast<object>().Select(i => i.ToString()).ToArray();
                        combos.Single(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                        TestForms.FindAll<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Save").PerformClick();
                    });
                    grid.Export();
                }
                Assert.Contains("CSV (*.csv)", types);
                Assert.Equal("Excel workbook (*.xlsx)", types[0]);
            });
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("design,", lines[1]);
            Assert.StartsWith("build,", lines[2]);
        }
    }
}
