using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.ILOGViews
{
    [Collection("Gantt WinForms")]
    public class CellEditorTests
    {
        /// <summary>Shows and reads grams as "1500 g".</summary>
        public class GramsConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                return int.Parse(((string)value).Replace(" g", ""), CultureInfo.InvariantCulture);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                return ((int)value).ToString(CultureInfo.InvariantCulture) + " g";
            }
        }

        public class Item
        {
            [TypeConverter(typeof(GramsConverter))]
            public int Weight { get; set; }
            public decimal Price { get; set; }
        }

        // Job 5: the cell editor of 006's table shows and reads a cell through the column's type
        // converter, or, with an edit format, through the column's format provider (German
        // decimals); text neither can read is refused.
        [Fact]
        public void CellIsEditedThroughConverterOrFormatProvider()
        {
            DefaultTreeModel items = new DefaultTreeModel();
            items.Add(null, new Item { Weight = 1500, Price = 1.5m });
            TreeTable table = new TreeTable();
            table.Columns.Add(new TableColumn("Weight", "Weight"));
            table.Columns.Add(new TableColumn("Price", "Price") { EditFormat = "N2", FormatInfo = new CultureInfo("de-DE") });
            table.TreeModel = items;
            DefaultTreeTableCellEditor cells = new DefaultTreeTableCellEditor();
            int validated = 0;
            cells.EditingValidated += (s, e) => validated++;

            GenericValueEditor editor = (GenericValueEditor)cells.GetEditorControl(table, 1500, false, 0, 0);
            Assert.Equal("1500 g", editor.Text);
            Type(editor, "2000 g");
            cells.ValidateEditing();
            Assert.Equal(2000, cells.Value);

            cells.GetEditorControl(table, 1.5m, false, 0, 1);
            Assert.Equal("1,50", editor.Text);
            Type(editor, "2,25");
            cells.ValidateEditing();
            Assert.Equal(2.25m, cells.Value);
            Assert.Equal(2, validated);

            Type(editor, "two");
            Assert.Throws<FormatException>(() => cells.ValidateEditing());
            Assert.Equal(2, validated);
        }

        /// <summary>Types into the editor's text box, leaving the value to the validation.</summary>
        static void Type(Control editor, string text)
        {
            foreach (TextBox box in TestForms.FindAll<TextBox>(editor))
                box.Text = text;
        }
    }
}
