// Stand-in for the DevExpress.XtraPivotGrid library (namespace DevExpress.XtraPivotGrid and its
// sub-namespaces), which no served package provides. Only the members this product calls: a pivot
// grid's fields, found by field name, with their widths.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPivotGrid.ViewInfo;

namespace DevExpress.XtraPivotGrid
{
    /// <summary>A field of a pivot grid.</summary>
    public class PivotGridField
    {
        public PivotGridField()
        {
        }

        public PivotGridField(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; } = 100;
    }

    public class PivotGridFieldCollection : CollectionBase
    {
        public PivotGridField this[int index]
        {
            get { return (PivotGridField)List[index]; }
        }

        /// <summary>The field with the field name, or null.</summary>
        public PivotGridField this[string fieldName]
        {
            get { return InnerList.Cast<PivotGridField>().FirstOrDefault(f => f.FieldName == fieldName); }
        }

        public PivotGridField Add(PivotGridField field)
        {
            List.Add(field);
            return field;
        }
    }

    /// <summary>A pivot grid: its fields as headers across the control.</summary>
    public class PivotGridControl : Control
    {
        private readonly PivotGridFieldCollection _fields = new PivotGridFieldCollection();

        public PivotGridControl()
        {
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public PivotGridFieldCollection Fields
        {
            get { return _fields; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (KeyValuePair<PivotGridField, Rectangle> header in new PivotGridViewInfo(this).GetHeaderBounds())
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, header.Value);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, header.Value);
                e.Graphics.DrawString(header.Key.Caption ?? header.Key.FieldName ?? string.Empty, Font, SystemBrushes.ControlText, header.Value);
            }
        }
    }
}

namespace DevExpress.XtraPivotGrid.ViewInfo
{
    /// <summary>Where a pivot grid's field headers are.</summary>
    public class PivotGridViewInfo
    {
        private readonly PivotGridControl _control;

        public PivotGridViewInfo(PivotGridControl control)
        {
            _control = control;
        }

        public List<KeyValuePair<PivotGridField, Rectangle>> GetHeaderBounds()
        {
            List<KeyValuePair<PivotGridField, Rectangle>> result = new List<KeyValuePair<PivotGridField, Rectangle>>();
            int left = 0;
            foreach (PivotGridField field in _control.Fields)
            {
                result.Add(new KeyValuePair<PivotGridField, Rectangle>(field, new Rectangle(left, 0, field.Width, _control.Font.Height + 6)));
                left += field.Width;
            }
            return result;
        }
    }
}
