namespace PrineNex.Common.Gantt.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;

	using PrineNex.Common.Windows.Forms;

	/// <summary>
	/// Represents a time line which regularly repeats it pattern.
	/// </summary>
	public class DefaultTimeGrid : TimeGrid
	{

		// DEFAULT VALUES FOR THE UNIT
		private TimeUnit _timeUnit = PrineNex.Common.Gantt.TimeUnit.Day;
		private TimeSpan _unitDuration = TimeSpan.FromDays(1);
		private int _steps = 1;

		private GridLineStyle _dashStyle = GridLineStyle.Dot;
		private Color _color = SystemColors.ControlDark;

		/// <summary>
		/// Constructs a default grid.
		/// </summary>
		public DefaultTimeGrid()
		{
		}

		/// <summary>
		/// Returns or sets the style of the dash pattern for vertical grid lines.
		/// </summary>
		/// <value>A <c>GridLineStyle</c> indicating the style of dash pattern for vertical grid lines. The default value is <c>LineStyle.Dot</c>.</value>
		[Description("The style of horizontal grid lines.")]
		[Category("Appearance")]
		[DefaultValue(GridLineStyle.Dot)]
		[Localizable(true)]
		public GridLineStyle DashStyle	
		{
			get
			{
				return this._dashStyle;
			}
			set
			{
				if (this._dashStyle != value)
				{
					this._dashStyle = value; 
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns or sets the color of grid lines.
		/// </summary>
		/// <value>A <c>Color</c> indicating the color of grid lines. The default is <c>SystemColors.ControlDark</c>.</value>
		[Description("The color of grid lines.")]
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(typeof(Color), "ControlDark")]
		public Color Color	
		{
			get
			{
				return this._color;
			}
			set
			{
				if (this._color != value)
				{
					this._color = value; 
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns or sets the unit duration of this grid.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		[Description("The unit duration of this row.")]
		public TimeSpan UnitDuration
		{
			get { return this._unitDuration; }
			set
			{
				if (_unitDuration != value)
				{
					// In design mode a duration set from the property grid switches the grid to
					// duration mode, so the duration is the one used.
					if (DesignMode)
						TimeUnit = TimeUnit.None;
					// A zero or negative duration falls back to one day rather than throwing,
					// unlike SetUnitDuration.
					this._unitDuration = (value.Ticks <= 0) ? TimeSpan.FromDays(1) : value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The duration is only written out when it drives the grid, that is when TimeUnit is None.
		/// </summary>
		private bool ShouldSerializeUnitDuration()
		{
			return (_timeUnit == TimeUnit.None);
		}

		private void ResetUnitDuration()
		{
			UnitDuration = TimeSpan.FromDays(1);
		}


		/// <summary>
		/// Returns or sets the time unit to use.
		/// </summary>
		[Category("Appearance")]
		[Description("The time unit of this grid.")]
		[DefaultValue(TimeUnit.Day)]
		public TimeUnit TimeUnit
		{
			get { return this._timeUnit; }
			set
			{
				if (this._timeUnit != value)
				{
					this._timeUnit = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}


		/// <summary>
		/// Returns or sets the unit steps of the grid.
		/// </summary>
		[Category("Appearance")]
		[Description("The unit steps of the grid.")]
		[DefaultValue(1)]
		public int Steps
		{
			get { return this._steps; }
			set
			{
				if (this._steps != value)
				{
					// Steps is kept at 1 or more, e.g. 0 or -3 are stored as 1.
					this._steps = value < 1 ? 1 : value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets the TimeUnit and Step.
		/// </summary>
		/// <param name="timeUnit">The <see cref="PrineNex.Common.Gantt.TimeUnit"/> to use.</param>
		/// <param name="steps">The length of the grid.</param>
		public void SetTimeUnit(TimeUnit timeUnit, int steps)
		{
			// Both values change together and raise one change notification instead of two.
			if (timeUnit != this._timeUnit || steps != this._steps)
			{
				this._steps = steps < 1 ? 1 : steps;
				this._timeUnit = timeUnit;
				OnTimeGridChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the UnitDuration and Step.
		/// </summary>
		/// <param name="unitDuration">The <see cref="PrineNex.Common.Gantt.TimeUnit"/> to use.</param>
		/// <param name="steps">The length of the grid.</param>
		public void SetUnitDuration(TimeSpan unitDuration, int steps)
		{
			// Unlike the UnitDuration setter, a non-positive duration is rejected here.
			if (unitDuration.Ticks <= 0)
				throw new ArgumentOutOfRangeException("unitDuration", "The duration must be greater than 1.");

			// Passing the same duration still switches the grid to duration mode when TimeUnit was
			// not None.
			if (this._timeUnit != TimeUnit.None || this._unitDuration != unitDuration || steps != this._steps)
			{
				this._timeUnit = TimeUnit.None;
				this._unitDuration = unitDuration;
				this._steps = steps < 1 ? 1 : steps;
				OnTimeGridChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a time sampler.
		/// </summary>
		/// <returns>A <see cref="ITimeSampler"/>.</returns>
		public ITimeSampler GetTimeSampler()
		{
			// Painting catches this exception, so a detached grid simply draws nothing.
			if (TimeControl == null)
				throw new InvalidOperationException("Grid not connected to a TimeControl !");

			return this.GetTimeSampler(TimeControl.FirstVisibleTime, TimeControl.LastVisibleTime);
		}

		/// <summary>
		/// Gets a time sampler.
		/// </summary>
		/// <param name="startTime">The start time of the sampling.</param>
		/// <param name="endTime">The end time of the sampling.</param>
		/// <returns>A <see cref="ITimeSampler"/>.</returns>
		protected virtual ITimeSampler GetTimeSampler(DateTime startTime, DateTime endTime)
		{
			DefaultTimeSampler ts;
			if (this._timeUnit == PrineNex.Common.Gantt.TimeUnit.None)
				ts = new DefaultTimeSampler(startTime, endTime, this._unitDuration, this._steps);
			else
				ts = new DefaultTimeSampler(startTime, endTime, this._timeUnit, this._steps);
			ts.ReferenceDate = TimeControl.ReferenceDate;
			ts.TimeLine = TimeControl;
			return ts;
		}

		/// <summary>
		/// Draws the grid.
		/// </summary>
		/// <param name="g">A <see cref="Graphics"/> object with which to draw.</param>
		/// <param name="rect">The drawing rectangle.</param>
		protected internal override void Paint(Graphics g, RectangleF rect)
		{
			// nothing to do if dashstyle is LineStyle.None
			if (this._dashStyle == GridLineStyle.None)
				return;

			Pen pen = new Pen(this.Color);

			// memorize rendering origin
			Point origin = g.RenderingOrigin;

			// set up dash style for custom styles
			if (this._dashStyle != GridLineStyle.Solid)
			{
				switch (this._dashStyle)
				{
					case GridLineStyle.Dash:
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
						break;
					case GridLineStyle.Dot:
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						break;
					case GridLineStyle.DashDot:
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
						break;
					case GridLineStyle.DashDotDot:
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
						break;
				}

				// Sum of the dash pattern lengths; shifting rect up by VerticalOffset modulo this
				// keeps the dashes steady while scrolling. E.g. a pattern summing to 4 with offset
				// 10 moves the top up by 2 and adds 2 to the height.
				int total = 0;
				foreach (float value in pen.DashPattern)
					total += (int)value;

				rect.Y -= TimeControl.VerticalOffset % total;
				rect.Height += TimeControl.VerticalOffset % total;
			}
			

			// paints lines
			try
			{
				PaintGridLines(g, pen, rect);
			}
			catch (InvalidOperationException)
			{
				// Raised by GetTimeSampler when the grid has no control; the grid is skipped.
				return;
			}
			finally
			{
				pen.Dispose();
				g.RenderingOrigin = origin;
			}
		}

		private void PaintGridLines(Graphics g, Pen pen, RectangleF rect)
		{

			ITimeSampler ts = GetTimeSampler();
			try
			{
				// Starts from the unit boundary at or before the first visible time so the first
				// line left of the view is also drawn.
				DateTime t = ts.GetPreviousTime(ts.StartTime);
				ts.StartTime = t;

				DateTime nextTime = ts.GetNextTime(t);

				// to avoid a time consumming drawing of too many lines...
				if (((ITimeLine)TimeControl).GetSizeOf(nextTime - t) <= 5)
					return;

				RectangleF origin = g.ClipBounds;
				// One pixel of margin so a line on the clip edge is still drawn.
				origin.Inflate(1, 1);

				// draws subdivisions line / columns
				foreach (DateTime d in ts)
				{
					float pos = (float)GetLocation(d);

					// exits if location is outside clipping area
					if (RightToLeft && pos < origin.Left)
						break;
					else if (!RightToLeft && pos > origin.Right)
						break;

					g.DrawLine(pen, pos, rect.Y, pos, rect.Bottom);
				}
			}
			finally
			{
				// The sampler is disposed only when it implements IDisposable.
				if (ts is IDisposable)
					((IDisposable)ts).Dispose();
			}
		}
	}
}
