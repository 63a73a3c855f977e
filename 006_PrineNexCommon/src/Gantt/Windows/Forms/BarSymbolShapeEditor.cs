/*
 * Draws a small outline preview of a bar symbol shape for a property editor, filling every shape
 * that isn't circle-based, and offers no drop-down or dialog for editing the value.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    internal class BarSymbolShapeEditor : UITypeEditor
    {
        public BarSymbolShapeEditor()
        { }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        { return true; }

        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value == null) return;
            BarSymbolShape shape = (BarSymbolShape)e.Value;
            Rectangle bounds = e.Bounds;

            // Odd sizes put the center on a whole pixel: width 16 becomes 15, so the center is X +
            // 7 with 7 pixels on each side.
            if (bounds.Height % 2 == 0) bounds.Height -= 1;
            if (bounds.Width % 2 == 0) bounds.Width -= 1;

            Graphics g = e.Graphics;
            GraphicsPath gp = BarSymbol.GetPath(shape, bounds);
            if (gp == null) return;

            // The drawing origin is moved to this center before the path is drawn.
            Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);

            // Restoring the saved transform in finally leaves the caller's Graphics unchanged even
            // if drawing throws; the path is disposed there too.
            Matrix old = g.Transform;
            try
            {
                g.TranslateTransform(center.X, center.Y);
                g.DrawPath(SystemPens.WindowText, gp);
                // The five circle-based shapes stay outlined; all other shapes are also filled.
                if (shape != BarSymbolShape.CircleDiamond &&
                    shape != BarSymbolShape.CircleDownTriangle &&
                    shape != BarSymbolShape.CircleUpTriangle &&
                    shape != BarSymbolShape.CircleDownArrow &&
                    shape != BarSymbolShape.CircleUpArrow)
                    g.FillPath(SystemBrushes.WindowText, gp);
            }
            finally
            {
                g.Transform = old;
                gp.Dispose();
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        { return UITypeEditorEditStyle.None; }
    }
}
