namespace PrineNex.Common.Gantt.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;

	/// <summary>
	/// Represents a time grid customized with a time range.
	/// </summary>
	public class TimeRangeGrid : TimeGrid
	{
		private ITimeRange _timeRange;

		private Color _foreColor = SystemColors.ControlDark;
		private Color _backColor = Color.Transparent;
		private HatchStyle _hatchStyle = HatchStyle.Percent25;
		private bool _useHatch = true;
		private bool _paintInside = true;

		/// <summary>
		/// Constructs a TimeRangeGrid instance.
		/// </summary>
		public TimeRangeGrid()
			: this(new TimeRange())
		{
		}

		/// <summary>
		/// Constructs a TimeRangeGrid instance.
		/// </summary>
		public TimeRangeGrid(DateTimeInterval interval)
			: this(new TimeRange(interval))
		{
		}

		/// <summary>
		/// Constructs a TimeRangeGrid instance.
		/// </summary>
		/// <param name="timeRange">Used for getting the start and end time of the grid.</param>
		public TimeRangeGrid(ITimeRange timeRange)
		{
			this._timeRange = timeRange;
			// A null range is accepted here, but the setter refuses null and Paint reads the range
			// without a check.
			if (this._timeRange != null)
				this._timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeChanged);
		}

		/// <summary>
		/// Returns or sets the time range used for the grid.
		/// </summary>
		[Browsable(false)]
		public ITimeRange TimeRange
		{
			get
			{
				return this._timeRange;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (value != this._timeRange)
				{
					if (this._timeRange != null)
						this._timeRange.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
					this._timeRange = value;
					if (this._timeRange != null)
						this._timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeChanged);
					
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		private void TimeRangeChanged(object sender, TimeRangeChangeEventArgs args)
		{
			OnTimeGridChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Returns or sets the start time of the grid time range.
		/// </summary>
		[Description("The start time of the grid time range.")]
		public DateTime StartTime
		{
			get
			{
				return this._timeRange.StartTime;
			}
			set
			{
				this._timeRange.StartTime = value;
			}
		}

		/// <summary>
		/// Returns or sets the end time of the grid time range.
		/// </summary>
		[Description("The end time of the grid time range.")]
		public DateTime EndTime
		{
			get
			{
				return this._timeRange.EndTime;
			}
			set
			{
				this._timeRange.EndTime = value;
			}
		}

		/// <summary>
		/// Returns or sets the hatch style to use for the background.
		/// </summary>
		[DefaultValue(HatchStyle.Percent25)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("The hatch style for the grid.")]
		public HatchStyle HatchStyle
		{
			get
			{
				return _hatchStyle;
			}
			set
			{
				if (value != _hatchStyle) {
					_hatchStyle = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Returns or sets a value indicating whether a hatch brush should be used for grid.
		/// </summary>
		[DefaultValue(true)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("Indicates whether to paint the grid using a hatch brush.")]
		public bool UseHatch
		{
			get
			{
				return this._useHatch;
			}
			set
			{
				if (this._useHatch != value)
				{
					this._useHatch = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Returns or sets a value indicating whether the grid is painted 
		/// inside the grid time range ot outside.
		/// </summary>
		[DefaultValue(true)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("Indicates whether to paint the grid inside or outside the grid time range.")]
		public bool PaintInside
		{
			get
			{
				return this._paintInside;
			}
			set
			{
				if (this._paintInside != value)
				{
					this._paintInside = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns or sets the foreground color of the grid.
		/// </summary>
		[Description("The foreground color of the grid.")]
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(typeof(Color), "ControlDark")]
		public Color ForeColor
		{
			get
			{
				return this._foreColor;
			}
			set
			{
				if (this._foreColor != value)
				{
					this._foreColor = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns or sets the background color of the grid.
		/// </summary>
		[Description("The background color of nonworking time areas.")]
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor
		{
			get
			{
				return this._backColor;
			}
			set
			{
				if (this._backColor != value)
				{
					this._backColor = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Draws the grid.
		/// </summary>
		/// <param name="g">A <see cref="Graphics"/> object with which to draw.</param>
		/// <param name="rect">The drawing rectangle.</param>
		protected internal override void Paint(Graphics g, RectangleF rect)
		{
			Color fore = _foreColor;
			// The hatch uses ForeColor on BackColor; without a hatch only ForeColor is used and
			// BackColor is ignored.
			Brush foreBrush = _useHatch ? 
				(Brush)new HatchBrush(_hatchStyle, _foreColor, _backColor) : 
				(Brush)new SolidBrush(fore);

			// memorize rendering origin
			Point origin = g.RenderingOrigin;

			// reference origin for textures
			if (foreBrush is HatchBrush)
			{
				// Ties the hatch pattern to the reference date and scroll offset modulo the
				// 8-pixel hatch tile, so the pattern moves with the content instead of with the
				// screen.
				int xOrigin = (int)((long)Math.Floor(TimeControl.GetLocation(TimeControl.ReferenceDate)) % 8);
				int yOrigin = (-TimeControl.VerticalOffset) % 8;

				g.RenderingOrigin = new Point(xOrigin, yOrigin);
			}

			// Pixel span of the time range; only its X and Right are used, and the band always
			// covers the full height of rect.
			RectangleF nonworkingRect = TimeControl.GetIntervalBounds(_timeRange.TimeInterval);

			// inside
			try
			{
				if (_paintInside)
				{
					// interection time line rect with grid rect
					float x1 = Math.Max(nonworkingRect.X, rect.X);
					float x2 = Math.Min(nonworkingRect.Right, rect.Right);

					// Nothing is drawn when the range lies wholly outside rect.
					if (x1 < x2)
						g.FillRectangle(foreBrush, x1, rect.Top, x2 - x1, rect.Height);
				}
					// outside
				else
				{
					if (nonworkingRect.X > rect.X)
					{
						// Range starts right of rect's left edge and runs past its right edge:
						// only the part left of the range is filled, cut at rect.Right.
						if (nonworkingRect.Right > rect.Right)
							g.FillRectangle(foreBrush, rect.X, rect.Top, Math.Min(nonworkingRect.X, rect.Right) - rect.X, rect.Height);
						else
						{
							// Range lies inside rect: the parts on both sides are filled. A range
							// ending at rect.Right gives a zero-width second fill.
							g.FillRectangle(foreBrush, rect.X, rect.Top, nonworkingRect.X - rect.X, rect.Height);
							g.FillRectangle(foreBrush, nonworkingRect.Right, rect.Top, rect.Right - nonworkingRect.Right, rect.Height);
						}
					}
					else
					{
						// Range starts at or before rect's left edge: only the part after its end
						// is filled. A range ending past rect.Right gives a negative width, which
						// GDI+ draws as nothing.
						float left = Math.Max(nonworkingRect.Right, rect.X);
						g.FillRectangle(foreBrush, left, rect.Top, rect.Right - left, rect.Height);

					}
				}
			}
			finally
			{
				foreBrush.Dispose();
				g.RenderingOrigin = origin;
			}
		}
	}
}
