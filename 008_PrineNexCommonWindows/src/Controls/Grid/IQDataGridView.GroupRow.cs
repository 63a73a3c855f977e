using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public partial class IQDataGridView
    {
        /// <summary>
        /// Group rows of image columns (their group format is "[#image]") show the grouped image
        /// followed by the group text; other group rows keep the grid's own drawing.
        /// </summary>
        protected void GridView_CustomDrawGroupRow( object sender, RowObjectCustomDrawEventArgs e )
        {
            GridView view = sender as GridView ?? GridView;
            Image image = view.GetGroupRowValue( e.RowHandle ) as Image;

            if ( image == null )
            {
                return;
            }

            Rectangle bounds = e.Bounds;
            int indent = view.GetRowLevel( e.RowHandle ) * 16 + 16;
            int size = System.Math.Min( image.Height, bounds.Height - 2 );

            e.Graphics.FillRectangle( SystemBrushes.Control, bounds );
            e.Graphics.DrawImage( image, new Rectangle( bounds.X + indent, bounds.Y + ( bounds.Height - size ) / 2, size, size ) );

            Rectangle textBounds = new Rectangle( bounds.X + indent + size + 4, bounds.Y, bounds.Width - indent - size - 4, bounds.Height );
            TextRenderer.DrawText( e.Graphics, view.GetGroupRowDisplayText( e.RowHandle ), e.Appearance.Font, textBounds, SystemColors.ControlText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis );

            e.Handled = true;
        }
    }
}
