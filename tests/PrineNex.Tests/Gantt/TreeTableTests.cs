using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class TreeTableTests
    {
        public class Part
        {
            public string Name { get; set; }
            public int Weight { get; set; }
        }

        // Job 4: a tree of parts in the table: expand/collapse, selection, a cell edited through
        // the cell editor, and an image of the table.
        [Fact]
        public void TreeOfPartsIsExpandedSelectedAndEdited()
        {
            Part bike = new Part { Name = "Bike", Weight = 9 }, wheel = new Part { Name = "Wheel", Weight = 2 },
                frame = new Part { Name = "Frame", Weight = 4 }, spoke = new Part { Name = "Spoke", Weight = 1 };
            DefaultTreeModel tree = new DefaultTreeModel();
            tree.Add(null, bike);
            tree.Add(bike, wheel);
            tree.Add(bike, frame);
            tree.Add(wheel, spoke);

            TreeTable table = new TreeTable();
            TreeColumn parts = new TreeColumn("Part", "Name") { Width = 120 };
            parts.ExpandedButtonImage = new Bitmap(9, 9);
            parts.CollapsedButtonImage = new Bitmap(9, 9);
            table.Columns.Add(parts);
            table.Columns.Add(new TableColumn("Weight", "Weight") { Width = 60 });
            table.TreeModel = tree;
            using (TestForms.Show(table, 300, 200))
            {
                table.ExpandAll();
                Assert.Equal(4, table.RowCount);
                table.CollapseRow(wheel);
                Assert.Equal(3, table.RowCount);
                Assert.Equal(frame, table.GetValueAt(2));

                table.SetSelectionInterval(1, 2);
                Assert.Equal(new object[] { wheel, frame }, table.GetSelectedRows());

                Assert.True(table.EditCell(2, 1));
                GenericValueEditor editor = null;
                foreach (Control child in table.Controls)
                    editor = child as GenericValueEditor ?? editor;
                Assert.Equal(4, editor.Value);
                editor.Text = "5";
                table.ValidateAndStopEditing();
                Assert.Equal(5, frame.Weight);
                Assert.False(table.IsEditing());

                Assert.NotNull(table.ToImage());
            }
        }
    }
}
