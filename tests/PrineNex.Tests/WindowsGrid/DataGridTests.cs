using System.Linq;
using System.Text;
using DevExpress.Data;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls.Grid;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class DataGridTests
    {
        private static IQDataGridView NewGrid()
        {
            var grid = new IQDataGridView();
            grid.SetFQN("Tests.WindowsGrid.Tasks");
            grid.DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = false;
            grid.DataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry = false;
            return grid;
        }

        private static IQDataGridViewDefaultLayout DefaultLayout()
        {
            var layout = new IQDataGridViewDefaultLayout();
            layout.AddDefaultColumn("Name", 150);
            layout.AddDefaultColumn("Effort");
            layout.AddDefaultDirection("Name", DirectionTypes.SortAsc);
            return layout;
        }

        // Job 1: columns come from the prompt names, the default layout shows, sizes and sorts
        // them, and a layout saved from one grid restores columns and sorting in another.
        [Fact]
        public void GridColumnsComeFromMetadataAndSavedLayoutRestores()
        {
            GridWorld.OnSta(() =>
            {
                var layout = DefaultLayout();
                using (var grid = NewGrid())
                using (var other = NewGrid())
                {
                    grid.DataBind(GridWorld.Tasks("b", "a", "c"), layout);

                    Assert.Equal(new[] { "Name", "Effort", "Category" }, grid.GridView.Columns.Select(c => c.FieldName));
                    Assert.Equal(new[] { "Name", "Effort" }, grid.GridView.VisibleColumns.Select(c => c.FieldName));
                    Assert.Equal((int)System.Math.Round(150 * PrineNex.Common.Controls.ControlHelper.ScaleFactorWidth), grid.GridView.Columns["Name"].Width);
                    Assert.Equal("a", grid.GetSelectedBusinessObject<GridTask>().Name);

                    grid.GridView.Columns["Category"].VisibleIndex = 0;
                    grid.GridView.ClearSorting();
                    grid.GridView.Columns["Effort"].SortOrder = ColumnSortOrder.Descending;
                    byte[] saved = grid.GetLayout();

                    other.DataBind(GridWorld.Tasks("b", "a", "c"), layout);
                    Assert.True(other.LoadLayout(saved));

                    Assert.Equal(new[] { "Category", "Name", "Effort" }, other.GridView.VisibleColumns.Select(c => c.FieldName));
                    Assert.Equal(new[] { "c", "a", "b" }, other.GetFilteredItems<GridTask>().Select(t => t.Name));
                }
            });
        }

        // Binding the same list again keeps the focused and selected row.
        [Fact]
        public void RebindingTheSameListKeepsTheSelection()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("b", "a", "c");
                using (var grid = NewGrid())
                {
                    grid.DataBind(tasks, DefaultLayout());
                    grid.GridView.ClearSelection();
                    grid.GridView.SelectRow(2);
                    grid.GridView.FocusedRowHandle = 2;
                    Assert.Equal("c", grid.GetSelectedBusinessObject<GridTask>().Name);

                    grid.DataBind(tasks, DefaultLayout());

                    Assert.Equal(new[] { 2 }, grid.GridView.GetSelectedRows());
                    Assert.Equal("c", ((GridTask)grid.GridView.GetFocusedRow()).Name);
                }
            });
        }

        // A layout stored by the former grid (GridEXLayoutFile) is converted: groups and sort keys
        // name the columns by their position among the keyed columns.
        [Fact]
        public void FormerGridLayoutIsConverted()
        {
            GridWorld.OnSta(() =>
            {
                const string former = "<GridEXLayoutFile><RootTable><Columns>" +
                    "<Column0><Key>Name</Key><Width>90</Width><Position>1</Position></Column0>" +
                    "<Column1><Width>5</Width></Column1>" +
                    "<Column2><Key>Category</Key><Position>0</Position></Column2>" +
                    "<Column3><Key>Effort</Key><Visible>False</Visible></Column3>" +
                    "</Columns><SortKeys><SortKey0><ColIndex>0</ColIndex></SortKey0></SortKeys>" +
                    "<Groups><Group0><ColIndex>1</ColIndex></Group0></Groups></RootTable></GridEXLayoutFile>";

                using (var grid = NewGrid())
                {
                    grid.DataBind(GridWorld.Tasks("b", "a", "c"), DefaultLayout());
                    Assert.True(grid.LoadLayout(Encoding.UTF8.GetBytes(former)));

                    Assert.Equal(new[] { "Category", "Name" }, grid.GridView.VisibleColumns.Select(c => c.FieldName));
                    Assert.Equal(90, grid.GridView.Columns["Name"].Width);
                    Assert.Equal(new[] { "Category" }, grid.GridView.GroupedColumns.Select(c => c.FieldName));
                    Assert.Equal(ColumnSortOrder.Ascending, grid.GridView.Columns["Name"].SortOrder);
                }
            });
        }

        // Grouping by the category column splits "A; B" into one row per category, and each group
        // row sums the first numeric column.
        [Fact]
        public void CategoryGroupingSplitsRowsAndSumsGroups()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("a", "b");
                tasks[0].Category = "Build; Plan";
                tasks[1].Category = "Plan";
                var format = new IQDataGridViewFormat();
                format.SetCategoryColumn("Category", ";");
                format.AddColumnFormat("Effort", ColumnFormats.Percentage);

                using (var grid = NewGrid())
                {
                    grid.DataBind(tasks, DefaultLayout(), format);
                    grid.GridView.Columns["Category"].Group();

                    Assert.Equal(3, grid.DataRowCount);
                    var view = grid.GridView;
                    Assert.Equal(new[] { "Build (10 %)", "Plan (15 %)" },
                        Enumerable.Range(0, view.RowCount).Select(view.GetVisibleRowHandle).Where(view.IsGroupRow).Select(view.GetGroupRowDisplayText));

                    grid.GridView.Columns["Category"].UnGroup();
                    Assert.Same(tasks, grid.DataSource);
                }
            });
        }

        // Binding the tasks again keeps the group the user expanded open and the other one closed.
        [Fact]
        public void RebindingKeepsExpandedGroups()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("a", "b", "c");
                using (var grid = NewGrid())
                {
                    grid.DataBind(tasks, DefaultLayout());
                    grid.GridView.Columns["Category"].Group();
                    var view = grid.GridView;
                    view.CollapseAllGroups();
                    int[] groups = Enumerable.Range(0, view.RowCount).Select(view.GetVisibleRowHandle).Where(view.IsGroupRow).ToArray();
                    int plan = groups.Single(g => view.GetGroupRowDisplayText(g).StartsWith("Plan"));
                    int build = groups.Single(g => view.GetGroupRowDisplayText(g).StartsWith("Build"));
                    view.ExpandGroupRow(plan);

                    var again = new BusinessObjectList<GridTask>();
                    again.AddRange(tasks);
                    grid.DataBind(again, DefaultLayout());

                    Assert.True(view.GetRowExpanded(plan));
                    Assert.False(view.GetRowExpanded(build));
                }
            });
        }

        // An auto-sized grid with the default cap (-1) takes the height of its rows and does not
        // collapse.
        [Fact]
        public void AutoSizedGridWithoutCapShowsItsRows()
        {
            GridWorld.OnSta(() =>
            {
                using (var grid = NewGrid())
                {
                    grid.Size = new System.Drawing.Size(400, 20);
                    grid.AutoSize = true;
                    grid.DataBind(GridWorld.Tasks("a", "b", "c"), DefaultLayout());

                    Assert.True(grid.Height > 60, "height " + grid.Height);
                }
            });
        }
    }
}
