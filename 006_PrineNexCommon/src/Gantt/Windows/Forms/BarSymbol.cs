using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// A symbol drawn at the start or the end of an activity bar: a shape filled with a color and
	/// outlined with a border color, centered in a square as high as the bar.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class BarSymbol : ICloneable
	{
		private BarSymbolShape _shape = BarSymbolShape.None;
		private Color _color = Color.Black;
		private Color _borderColor = Color.Black;
		private ActivityBarStyle _style;

		/// <summary>
		/// Initializes a new instance of the BarSymbol class, with no shape.
		/// </summary>
		public BarSymbol()
		{
		}

		/// <summary>
		/// Initializes a new instance of the BarSymbol class with the given shape and color.
		/// </summary>
		public BarSymbol(BarSymbolShape shape, Color color)
		{
			_shape = shape;
			_color = color;
		}

		/// <summary>
		/// Gets or sets the shape of the symbol.
		/// </summary>
		[DefaultValue(BarSymbolShape.None)]
		public BarSymbolShape Shape
		{
			get { return _shape; }
			set
			{
				if (_shape != value)
				{
					_shape = value;
					OnBarSymbolChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the fill color of the symbol.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					OnBarSymbolChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the border color of the symbol.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		public Color BorderColor
		{
			get { return _borderColor; }
			set
			{
				if (_borderColor != value)
				{
					_borderColor = value;
					OnBarSymbolChanged(EventArgs.Empty);
				}
			}
		}

		internal ActivityBarStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		/// Occurs when a property of the symbol has changed.
		/// </summary>
		public event EventHandler BarSymbolChanged;

		/// <summary>
		/// Raises the BarSymbolChanged event, after telling the owning style.
		/// </summary>
		protected virtual void OnBarSymbolChanged(EventArgs e)
		{
			if (_style != null)
				_style.OnStyleChanged(e);
			if (BarSymbolChanged != null)
				BarSymbolChanged(this, e);
		}

		/// <summary>
		/// Returns a copy of the symbol, owned by no style.
		/// </summary>
		public object Clone()
		{
			BarSymbol copy = (BarSymbol)MemberwiseClone();
			copy._style = null;
			copy.BarSymbolChanged = null;
			return copy;
		}

		/// <summary>
		/// Returns the bounds the symbol covers when painted in the given square.
		/// </summary>
		public RectangleF GetBounds(RectangleF rect)
		{
			using (GraphicsPath path = GetPath(_shape, Rectangle.Round(rect)))
			{
				if (path == null)
					return RectangleF.Empty;
				RectangleF bounds = path.GetBounds();
				bounds.Offset(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
				return bounds;
			}
		}

		/// <summary>
		/// Paints the symbol centered in the given bounds. Shapes inside a hollow circle show the
		/// background inside the circle.
		/// </summary>
		public void Paint(Graphics g, Rectangle bounds, Brush background)
		{
			if (_shape == BarSymbolShape.None || bounds.Width <= 0 || bounds.Height <= 0)
				return;
			Matrix old = g.Transform;
			try
			{
				g.TranslateTransform(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
				float r = Math.Min(bounds.Width, bounds.Height) / 2f;
				using (Brush fill = new SolidBrush(_color))
				using (Pen border = new Pen(_borderColor))
				{
					bool inCircle, filledCircle;
					BarSymbolShape inner = GetInnerShape(_shape, out inCircle, out filledCircle);
					if (inCircle)
					{
						RectangleF circle = new RectangleF(-r, -r, 2 * r - 1, 2 * r - 1);
						g.FillEllipse(filledCircle ? fill : (background ?? Brushes.White), circle);
						g.DrawEllipse(border, circle);
						using (GraphicsPath path = CreateShape(inner, r * 0.6f))
							g.FillPath(filledCircle ? (background ?? Brushes.White) : fill, path);
					}
					else
					{
						using (GraphicsPath path = CreateShape(_shape, r))
						{
							g.FillPath(fill, path);
							g.DrawPath(border, path);
						}
					}
				}
			}
			finally
			{
				g.Transform = old;
			}
		}

		/// <summary>
		/// Returns the outline of a shape fitting the given bounds, centered on the origin; null
		/// for no shape.
		/// </summary>
		public static GraphicsPath GetPath(BarSymbolShape shape, Rectangle bounds)
		{
			if (shape == BarSymbolShape.None)
				return null;
			float r = Math.Min(bounds.Width, bounds.Height) / 2f;
			bool inCircle, filledCircle;
			BarSymbolShape inner = GetInnerShape(shape, out inCircle, out filledCircle);
			if (!inCircle)
				return CreateShape(shape, r);
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(-r, -r, 2 * r, 2 * r);
			using (GraphicsPath innerPath = CreateShape(inner, r * 0.6f))
				path.AddPath(innerPath, false);
			return path;
		}

		// The shape drawn inside a circle for the circle shapes; the shape itself otherwise.
		private static BarSymbolShape GetInnerShape(BarSymbolShape shape, out bool inCircle, out bool filledCircle)
		{
			inCircle = true;
			filledCircle = false;
			switch (shape)
			{
				case BarSymbolShape.CircleUpArrow:
					return BarSymbolShape.UpArrow;
				case BarSymbolShape.CircleDownArrow:
					return BarSymbolShape.DownArrow;
				case BarSymbolShape.CircleUpTriangle:
					return BarSymbolShape.UpTriangle;
				case BarSymbolShape.CircleDownTriangle:
					return BarSymbolShape.DownTriangle;
				case BarSymbolShape.CircleDiamond:
					return BarSymbolShape.Diamond;
			}
			filledCircle = true;
			switch (shape)
			{
				case BarSymbolShape.FilledCircleUpArrow:
					return BarSymbolShape.UpArrow;
				case BarSymbolShape.FilledCircleDownArrow:
					return BarSymbolShape.DownArrow;
				case BarSymbolShape.FilledCircleUpTriangle:
					return BarSymbolShape.UpTriangle;
				case BarSymbolShape.FilledCircleDownTriangle:
					return BarSymbolShape.DownTriangle;
				case BarSymbolShape.FilledCircleDiamond:
					return BarSymbolShape.Diamond;
			}
			inCircle = false;
			filledCircle = false;
			return shape;
		}

		// A simple shape of half-size r centered on the origin.
		private static GraphicsPath CreateShape(BarSymbolShape shape, float r)
		{
			GraphicsPath path = new GraphicsPath();
			float t = r / 3f;
			switch (shape)
			{
				case BarSymbolShape.SmallUpPentagon:
					r *= 0.6f;
					t = r / 3f;
					goto case BarSymbolShape.UpPentagon;
				case BarSymbolShape.UpPentagon:
					path.AddPolygon(new[] { new PointF(-r, r), new PointF(-r, -t), new PointF(0, -r), new PointF(r, -t), new PointF(r, r) });
					break;
				case BarSymbolShape.SmallDownPentagon:
					r *= 0.6f;
					t = r / 3f;
					goto case BarSymbolShape.DownPentagon;
				case BarSymbolShape.DownPentagon:
					path.AddPolygon(new[] { new PointF(-r, -r), new PointF(-r, t), new PointF(0, r), new PointF(r, t), new PointF(r, -r) });
					break;
				case BarSymbolShape.Circle:
					path.AddEllipse(-r, -r, 2 * r, 2 * r);
					break;
				case BarSymbolShape.Diamond:
					path.AddPolygon(new[] { new PointF(0, -r), new PointF(r, 0), new PointF(0, r), new PointF(-r, 0) });
					break;
				case BarSymbolShape.UpTriangle:
					path.AddPolygon(new[] { new PointF(0, -r), new PointF(r, r), new PointF(-r, r) });
					break;
				case BarSymbolShape.DownTriangle:
					path.AddPolygon(new[] { new PointF(-r, -r), new PointF(r, -r), new PointF(0, r) });
					break;
				case BarSymbolShape.RightTriangle:
					path.AddPolygon(new[] { new PointF(-r, -r), new PointF(r, 0), new PointF(-r, r) });
					break;
				case BarSymbolShape.LeftTriangle:
					path.AddPolygon(new[] { new PointF(r, -r), new PointF(r, r), new PointF(-r, 0) });
					break;
				case BarSymbolShape.LeftPoint:
					path.AddPolygon(new[] { new PointF(-r, -r), new PointF(r, -r), new PointF(-r, r) });
					break;
				case BarSymbolShape.RightPoint:
					path.AddPolygon(new[] { new PointF(-r, -r), new PointF(r, -r), new PointF(r, r) });
					break;
				case BarSymbolShape.Square:
					path.AddRectangle(new RectangleF(-r, -r, 2 * r, 2 * r));
					break;
				case BarSymbolShape.SmallSquare:
					path.AddRectangle(new RectangleF(-r / 2, -r / 2, r, r));
					break;
				case BarSymbolShape.SmallRectangle:
					path.AddRectangle(new RectangleF(-r, -r / 2, 2 * r, r));
					break;
				case BarSymbolShape.VerticalBar:
					path.AddRectangle(new RectangleF(-r / 4, -r, r / 2, 2 * r));
					break;
				case BarSymbolShape.UpArrow:
					path.AddPolygon(new[] { new PointF(0, -r), new PointF(r, 0), new PointF(t, 0), new PointF(t, r), new PointF(-t, r), new PointF(-t, 0), new PointF(-r, 0) });
					break;
				case BarSymbolShape.DownArrow:
					path.AddPolygon(new[] { new PointF(0, r), new PointF(r, 0), new PointF(t, 0), new PointF(t, -r), new PointF(-t, -r), new PointF(-t, 0), new PointF(-r, 0) });
					break;
				case BarSymbolShape.Star:
					PointF[] star = new PointF[10];
					for (int i = 0; i < 10; i++)
					{
						double angle = -Math.PI / 2 + i * Math.PI / 5;
						float radius = i % 2 == 0 ? r : r * 0.4f;
						star[i] = new PointF((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
					}
					path.AddPolygon(star);
					break;
				default:
					path.AddEllipse(-r, -r, 2 * r, 2 * r);
					break;
			}
			return path;
		}
	}
}
