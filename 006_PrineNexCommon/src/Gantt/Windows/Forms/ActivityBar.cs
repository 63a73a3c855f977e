using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics;

using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Describes the fill style of an activity bar.
	/// </summary>
	public enum ActivityBarFillStyle
	{
		/// <summary>
		/// A pattern decreased from bottom to top and from left to right is applied.
		/// </summary>
		HatchPattern,
		/// <summary>
		/// The cell is painted with a horizontal gradient composed of both colors.
		/// </summary>
		HorizontalGradient,
		/// <summary>
		/// The cell is painted with a vertical gradient composed of both colors.
		/// </summary>
		VerticalGradient,
		/// <summary>
		/// The cell is painted with a vertical gradient composed of both colors but with
		/// the simmetry effect that mean that the gradient is horizontally repeated.
		/// </summary>
		VerticalGradientRepeated,
		/// <summary>
		/// The cell is painted with the repeated vertical gradient of both colors.
		/// </summary>
		Gradient2,
		/// <summary>
		/// The cell is painted like an appointment: the repeated vertical gradient of both colors.
		/// </summary>
		OutlookStyle,
	}

	/// <summary>
	/// Represents the appearance of a single line in the plan view area.
	/// </summary>
	public class ActivityBar : IDisposable, ICloneable
	{
		private ActivityBarStyle _style = null;

		private Color _color = Color.LightSkyBlue;	
		private Color _secondColor = Color.Empty;	
		private Color _borderColor = Color.Black;
		private HatchStyle _hatchstyle = System.Drawing.Drawing2D.HatchStyle.Percent50;
		private ActivityBarFillStyle _fillStyle = ActivityBarFillStyle.HorizontalGradient;
		
		private float _bottomOffset;
		private float _topOffset;

		private Pen _borderPen;
		private Brush _colorBrush = null;

		/// <summary>
		/// Initializes a new instance of the ActivityBar class. Default properties are BorderColor=Black, Color=LightSkyBlue,
		/// HatchStyle=Percent50.
		/// </summary>
		public ActivityBar()
		{
		}

		/// <summary>
		/// Gets or sets the color of the activity bar border.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Localizable(false)]
		public Color BorderColor 
		{ 
			get { return _borderColor; } 
			set
			{ 
				if(_borderColor != value)
				{
					_borderColor = value;
					// The cached pen is built from the old color, so it is dropped here and
					// rebuilt lazily on the next Paint.
					if (_borderPen != null) _borderPen.Dispose();
					_borderPen = null;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}
        
		/// <summary>
		/// Gets or sets the color of the activity bar.
		/// </summary>
		[DefaultValue(typeof(Color), "LightSkyBlue")]
		[Localizable(false)]
		public Color Color 
		{ 
			get { return _color;}
			set 
			{ 
				if(value != _color)
				{
					_color = value;
					// The cached solid brush only serves the case Color == SecondColor, so it is
					// dropped whenever Color changes.
					if (_colorBrush != null) _colorBrush.Dispose();
					_colorBrush = null;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a secondary color of the activity bar.
		/// </summary>
		/// <remarks>
		/// If not Empty the fill style uses the gradient or the second color to fill the bar's interior.
		/// </remarks>
		[Localizable(false)]
		public Color SecondColor
		{
			// An unset second color falls back to Color, so a bar with no second color paints as a
			// solid fill rather than a gradient.
			get { return _secondColor == Color.Empty ? Color : _secondColor;}
			set
			{
				if(value != _secondColor)
				{
					_secondColor = value;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeSecondColor()
		{
			return (_secondColor != Color.Empty);
		}

		private void ResetSecondColor()
		{
			SecondColor = System.Drawing.Color.Empty;
		}
		
		/// <summary>
		/// Gets the hatch background color.
		/// </summary>
		[Browsable(false)]
		public Color HatchBackColor
		{
			// An unset second color leaves the gaps of the hatch pattern transparent, so whatever
			// is behind the bar shows through.
			get { return _secondColor == Color.Empty ? Color.Transparent : _secondColor;}
		}
		
		/// <summary>
		/// Gets or sets a HatchStyle to use when drawing the activity bar.
		/// </summary>
		[DefaultValue(HatchStyle.Percent50)]
		[Localizable(false)]
		public HatchStyle HatchStyle
		{
			get { return _hatchstyle;}
			set 
			{ 
				if(value != _hatchstyle)
				{
					_hatchstyle = value;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a fill style
		/// </summary>
		[DefaultValue(ActivityBarFillStyle.HorizontalGradient)]
		[Localizable(false)]
		public ActivityBarFillStyle FillStyle
		{
			get { return _fillStyle; }
			set
			{
				if (value != _fillStyle)
				{
					_fillStyle = value;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Raised when value parameter is less than 0 or grater than 1.</exception>
		[DefaultValue((float)0)]
		[Localizable(false)]
		public float BottomMargin
		{
			get { return _bottomOffset;}
			set
			{
				// Margins are fractions of the row height, so 0.25 on a 20 px row removes 5 px.
				if(value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("value", "BottomMargin must be between 0 and 1");
				}
				if(value != _bottomOffset)
				{
					_bottomOffset = value;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Raised when value parameter is less than 0 or grater than 1.</exception>
		[DefaultValue((float)0)]
		[Localizable(false)]
		public float TopMargin
		{
			get { return _topOffset;}
			set
			{
				if(value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("value", "TopMargin must be between 0 and 1");
				}
				if(_topOffset != value)
				{
					_topOffset = value;
					OnActivityBarChanged(EventArgs.Empty);
				}
			}
		}

		internal ActivityBarStyle Style
		{
			set { _style = value;}
			get { return _style;}
		}
		
		/// <summary>
		/// Occurs when the properties of the ActivityBar instance have been changed.
		/// </summary>
		public event EventHandler ActivityBarChanged = null; 
		
		/// <summary>
		/// Raises the ActivityBarChanged event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data. </param>
		protected virtual void OnActivityBarChanged(EventArgs e)
		{
			// The owning style is told first, then outside subscribers; the style is null for
			// clones and for bars not yet attached.
			if(_style != null) _style.OnStyleChanged(e);
			if (ActivityBarChanged != null)
				ActivityBarChanged(this,e);
		}

		/// <summary>
		/// Releases all resources used by this ActivityBar.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases all unmanaged resources used by this ActivityBar,
		/// and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">A value indicating whether to release managed resources or not.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(_borderPen != null) _borderPen.Dispose();
				if (_colorBrush != null) _colorBrush.Dispose();
			}
		}
		
		/// <summary>
		/// Frees resources used by the ActivityBar instance.
		/// </summary>
		~ActivityBar()
		{
			Dispose(false);
		}

		/// <summary>
		/// Linear interpolation of each ARGB channel. For example, from black to white over 0..100
		/// at pos 25 gives roughly 63 per channel, since the float result is truncated. If fromX
		/// equals toX, pos is 0 and fromColor is returned before any division.
		/// </summary>
		private Color GetGradientColor( Color fromColor, Color toColor, int fromX, int toX, int pos )
		{
			// Translate the position to make fromX = 0
			int xSize = toX - fromX;
			pos -= fromX;
			if( pos == 0 ) return fromColor;
			if( pos == xSize) return toColor;

			int alpha = (int)((float)fromColor.A + (float)(toColor.A - fromColor.A) / (float)xSize * (float)pos);
			int red = (int)((float)fromColor.R + (float)(toColor.R - fromColor.R) / (float)xSize * (float)pos);
			int green =  (int)((float)fromColor.G + (float)(toColor.G - fromColor.G) / (float)xSize * (float)pos);
			int blue = (int)((float)fromColor.B + (float)(toColor.B - fromColor.B) / (float)xSize * (float)pos);
			return Color.FromArgb(alpha, red, green, blue);
		}
	
		/// <summary>
		/// Renders this ActivityBar.
		/// </summary>
		/// <param name="g"><see cref="Graphics"/> object used to draw this activity bar.</param>
		/// <param name="obj"><see cref="Object"/> which can be a <see cref="IActivity"/> or a <see cref="IReservation"/> representing the task's state.</param>
		/// <param name="barBounds">The bar's bounds.</param>
		public virtual void Paint(Graphics g, object obj, RectangleF barBounds)
		{
			RectangleF clip = g.ClipBounds;

			RectangleF cell = barBounds;
			// Trims the part of the bar left of the clip region, keeping one bar height of slack
			// so the border and hatch still line up at the visible edge.
			float left = Math.Max(clip.X - cell.Height, cell.X);
			cell.Width -= left - cell.X;
			cell.X = left;
			// Trims the right side in the same way, again keeping one bar height beyond the clip
			// edge.
			if(cell.Right - cell.Height > clip.Right)
			{
				cell.Width = clip.Right + cell.Height - cell.X;
			}
			if(cell.Width <= 0 || cell.Height == 0)
			{
				return;
			}
			// GetBounds applies the top and bottom margins; the result is then cropped to integer
			// coordinates.
			Rectangle r = DrawUtil.CropRectangle(GetBounds(g, obj, cell));
			// Make sure that the rectangle has only integer coordinates
			if(r.Y + r.Height > barBounds.Y + barBounds.Height)
			{
				r.Height = r.Height - 1;
			}
			// Margins can collapse the bar to an empty rectangle, and nothing is drawn in that
			// case.
			if(r.Width == 0 || r.Height == 0)
			{
				return;
			}
			Brush brush = null;
			bool freebrush = true;
			Point origin = Point.Empty;
				
			if(FillStyle == ActivityBarFillStyle.HatchPattern)
			{
				origin = g.RenderingOrigin;
				// The hatch origin is anchored to the full bar rather than the clipped cell, so
				// the pattern stays fixed when the bar is partly scrolled out of view; the origin
				// is restored in the finally block.
				g.RenderingOrigin = Point.Ceiling(new PointF(barBounds.X, barBounds.Y));
				brush = new HatchBrush(HatchStyle, Color, HatchBackColor);
			}
			else if(Color == SecondColor)
			{
				// A solid color uses a cached brush that this instance owns, which is why
				// freebrush is false and the brush is not disposed after painting.
				if(_colorBrush == null)
				{
					_colorBrush = new SolidBrush(Color);
				}
				brush = (_colorBrush);
				freebrush = false;
			}
			else if(_fillStyle == ActivityBarFillStyle.HorizontalGradient)
			{
				// The colors are taken at the clipped edges of r within the full bar. This keeps a
				// partly visible bar showing only its own slice of the whole gradient, instead of
				// squeezing the full gradient into the visible part.
				Rectangle rect = Rectangle.Ceiling(barBounds);
				Color from = GetGradientColor(Color, SecondColor, rect.X, rect.Right, r.X);
				Color to   = GetGradientColor(Color, SecondColor, rect.X, rect.Right, r.Right);
				brush = new LinearGradientBrush(cell, from, to, LinearGradientMode.Horizontal);
			}
			else if(_fillStyle == ActivityBarFillStyle.VerticalGradient)
			{
				brush = new LinearGradientBrush(cell, Color, SecondColor, LinearGradientMode.Vertical);
			}
			else
			{
				// The gradient covers half the cell height; the brush tiles beyond that.
				cell.Height = (int)(cell.Height / 2);
				brush =	new LinearGradientBrush(cell,
					Color, SecondColor,
					LinearGradientMode.Vertical);
				// it's better with the wrapmode tile, but in forbid the color interpolation as mentionned in the documentation
				((LinearGradientBrush)brush).WrapMode = WrapMode.TileFlipX;
			}
			try
			{
				g.FillRectangle(brush, r);
				// A bar 1 px wide is widened to 2 for the border, because DrawRectangle subtracts
				// 1 below and a zero width would hide the outline.
				if(r.Width == 1)
				{
					r.Width = 2;
				}
				if(_borderPen == null)
				{
					_borderPen = new Pen(BorderColor);
				}
				// Width and height are reduced by 1 so the outline stays inside r.
				g.DrawRectangle(_borderPen, r.X, r.Y, r.Width - 1, r.Height - 1);
			}
			catch(Exception ex)
			{
				// Drawing errors are only traced, so one faulty bar does not break painting of the
				// whole chart.
				System.Diagnostics.Debug.WriteLine(ex.StackTrace);
			}
			finally
			{
				// restore previous state
				if(FillStyle == ActivityBarFillStyle.HatchPattern)
				{
					g.RenderingOrigin = origin;
				}
				if(freebrush)
				{
					brush.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Returns the refined bounds of this ActivityBar. 
		/// </summary>
		/// <param name="g"><see cref="Graphics"/> object used to draw this activity bar.</param>
		/// <param name="bounds">The beginning bounds.</param>
		/// <returns>The refines bounds.</returns>
		[Obsolete("Use the GetBounds methods that takes an object instead.")]
		public RectangleF GetBounds(Graphics g, RectangleF bounds)
		{
			return GetBounds(g, null, bounds);
		}

		/// <summary>
		/// Returns the refined bounds of this ActivityBar. 
		/// </summary>
		/// <param name="g"><see cref="Graphics"/> object used to draw this activity bar.</param>
		/// <param name="obj"><see cref="Object"/> which can be a <see cref="IActivity"/> or a <see cref="IReservation"/> representing the task's state.</param>
		/// <param name="bounds">The beginning bounds.</param>
		/// <returns>The refines bounds.</returns>
		public virtual RectangleF GetBounds(Graphics g, object obj, RectangleF bounds)
		{
			// When the margins add up to the whole height or more, nothing is left, so the bar is
			// empty.
			if(_topOffset + _bottomOffset >= 1)
			{
				return RectangleF.Empty;
			}
			float full = bounds.Height;
			float topoffset = full * _topOffset;
			float both = full * (_bottomOffset + _topOffset);
			bounds.Y = bounds.Y + topoffset;
			if(full - both > 0)
			{
				bounds.Height = full - both;
				return bounds;
			}
			return RectangleF.Empty;
		}

		/// <summary>
		/// Creates an exact copy of this ActivityBar object.
		/// </summary>
		/// <returns>An ActivityBar object that represents  an exact copy of the original.</returns>
		public virtual object Clone()
		{
			ActivityBar cl = (ActivityBar) MemberwiseClone();
			// The clone shares no style and no GDI objects with the source. It rebuilds its own
			// pen and brush, and disposing one instance leaves the other intact.
			cl._style = null;
			cl._borderPen = null;
			cl._colorBrush = null;
			return cl;
		}
	}
}
