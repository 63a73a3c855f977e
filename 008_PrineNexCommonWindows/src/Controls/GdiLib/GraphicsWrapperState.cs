/*
 * Holds one saved entry of a GraphicsWrapper's font, colour, brush, pen and, optionally, transform
 * matrix for RestoreState.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace PrineNex.Common.Windows.Controls.GdiLib
{
    internal class GraphicsWrapperState
    {
        public Font Font { get; set; }

        public Color ForegroundColor { get; set; }

        public Brush ForegroundBrush { get; set; }


        public Pen ForegroundPen { get; set; }

        public Matrix TranformMatrix { get; set; }
    }
}
