/*
 * Draws the time control's current-date marker as a vertical line of configurable width,
 * optionally flanked by two lines in a second color. Paint maps Time to an x position through
 * TimeControl, floors it, and draws only when that x falls within the rectangle's horizontal span.
 */
using System;
using System.Drawing;

using PrineNex.Common.Gantt.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    sealed class IQCurrentDateIndicator : CurrentDateIndicator
    {
        /// <summary>
        /// Pen width in pixels for the center line and for both side lines.
        /// </summary>
        private float _width = 1;
        /// <summary>
        /// Null draws only the center line.
        /// </summary>
        private Color? _gradientColor;

        #region Property Width
        /// <summary>
        /// Gets and sets width of IQCurrentDateIndicator
        /// </summary>
        public float Width
        {
            get { return this._width; }
            set { this._width = value; }
        }
        #endregion Property Width

        #region Property GradientColor
        /// <summary>
        /// Gets and sets gradient color of IQCurrentDateIndicator
        /// </summary>
        public Color? GradientColor
        {
            get { return this._gradientColor; }
            set { this._gradientColor = value; }
        }
        #endregion Property GradientColor

        #region Paint
        /// <summary>
        /// Paints the IQCurrentDateIndicator in graphics object
        /// </summary>
        /// <param name="g">The graphics object to paint into.</param>
        /// <param name="rect">The border rectangle</param>
        public override void Paint(Graphics g, RectangleF rect)
        {
            if (this.TimeControl == null)
            {
                return;
            }
            // Floor truncates toward the left, so a location of 120.7 draws at x = 120.
            int x = (int)Math.Floor(this.TimeControl.GetLocation(this.Time));

            // Both edges are inclusive; a marker outside the rectangle draws nothing.
            if (rect.X <= x && x <= rect.Right)
            {
                using (Pen pen = new Pen(this.Color, this.Width))
                {
                    pen.DashStyle = this.DashStyle;
                    g.DrawLine(pen, x, rect.Y, x, rect.Bottom);

                }

                if (this.GradientColor != null)
                {
                    //Draw the gradient
                    using (Pen pen = new Pen(this.GradientColor.Value, this.Width))
                    {
                        pen.DashStyle = this.DashStyle;
                        // The side lines sit one pixel left and right of the center and are drawn
                        // after it with the same width and dash style. With Width 1 they land
                        // beside the center line rather than on it.
                        g.DrawLine(pen, x - 1, rect.Y, x - 1, rect.Bottom);
                        g.DrawLine(pen, x + 1, rect.Y, x + 1, rect.Bottom);
                    }
                }
            }
        }
        #endregion Paint
    }
}
