/*
 * Gantt date indicator that draws a vertical line of adjustable Width at the x position of its
 * Time. When GradientColor is set, it draws a second line one pixel to the left.
 */
using System;
using System.Drawing;
using PrineNex.Common.Gantt.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
	internal sealed class IQDateIndicator : DateIndicator
	{
		private float _width = 1.0f;

		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		private Color? _gradientColor;

		public Color? GradientColor
		{
			get { return _gradientColor; }
			set { _gradientColor = value; }
		}

		public override void Paint(Graphics g, RectangleF rect)
		{
			if (TimeControl == null)
			{
				return;
			}
			// The location is floored to a whole pixel. Nothing is drawn when that pixel falls
			// outside the rectangle's horizontal range, with both edges counting as inside.
			int xPos = (int)(Math.Floor(TimeControl.GetLocation(Time)));

			if (xPos >= rect.X && xPos <= rect.Right)
			{
				using (Pen pen = new Pen(Color, Width))
				{
					pen.DashStyle = this.DashStyle;
					g.DrawLine(pen, xPos, rect.Y, xPos, rect.Bottom);
				}

				if (GradientColor != null)
				{
					using (Pen pen = new Pen(GradientColor.Value, Width))
					{
						pen.DashStyle = this.DashStyle;
						g.DrawLine(pen, xPos - 1, rect.Y, xPos - 1, rect.Bottom);
					}
				}
			}
		}
	}
}
