using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace PrineNex.Common.Windows.Controls.Grid
{
  public partial class IQGridColumn
  {
    /// <summary>
    /// Draws the column header with the editor of the repository item in front of the caption.
    /// For a check editor this is a check box that is checked while every row of the column is
    /// true, so a click on the header (see view_MouseDown) reads as ticking or unticking it.
    /// </summary>
    private void DrawRepositoryItem(ColumnHeaderCustomDrawEventArgs e, RepositoryItem item)
    {
      Graphics graphics = e.Cache.Graphics;
      Rectangle bounds = e.Bounds;

      graphics.FillRectangle(SystemBrushes.Control, bounds);
      graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);

      int textLeft = bounds.X + 3;
      if (item is RepositoryItemCheckEdit)
      {
        const int size = 13;
        ControlPaint.DrawCheckBox(graphics, bounds.X + 3, bounds.Y + (bounds.Height - size) / 2, size, size,
          AllRowsChecked() ? ButtonState.Checked : ButtonState.Normal);
        textLeft += size + 3;
      }

      Rectangle textBounds = new Rectangle(textLeft, bounds.Y, bounds.Right - textLeft - 2, bounds.Height);
      TextRenderer.DrawText(graphics, Caption, e.Appearance.Font, textBounds, SystemColors.ControlText,
        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
      e.Handled = true;
    }
  }
}
