using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Drawing2D;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms {
    /// <summary>
    /// Represents a component that draws nonworking time areas in a <see cref="TimeGrid"/> instance.
    /// </summary>
    [DesignerSerializer("PrineNex.Common.Gantt.Windows.Forms.Design.WorkingTimesGridSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(CodeDomSerializer))]
	public class WorkingTimesGrid : TimeGrid {
		private static readonly Color DefaultNonWorkingTimeForeColor = SystemColors.ControlDark;
		private static readonly Color  DefaultNonWorkingTimeBackColor = Color.Transparent;

		private WorkCalendar _calendar;
		private bool	_useHatch;
		private Color	_foreColor = WorkingTimesGrid.DefaultNonWorkingTimeForeColor;
		private Color	_backColor = WorkingTimesGrid.DefaultNonWorkingTimeBackColor;
		private HatchStyle _hatchStyle = HatchStyle.Percent25;
		private int		_minSize = 20;
        /// <summary>
        /// Initializes a new instance of <see cref="WorkingTimesGrid"/>.
        /// </summary>
		public WorkingTimesGrid() : base() {
		}
        /// <summary>
        /// Initializes a new instance of <see cref="WorkingTimesGrid"/> with a specified work calendar.
        /// </summary>
        /// <param name="calendar">The work calendar that defines the working and nonworking times.</param>
		public WorkingTimesGrid(WorkCalendar calendar) : this() {
			Calendar = calendar;
		}
		#region properties
		/// <summary>
        /// Gets or sets the minimum width for a nonworking time strip to be drawn.
		/// </summary>
		/// <value>
        /// The minimum width for a nonworking time strip to be drawn in pixels.
		/// </value>
		[DefaultValue(20)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("The minimum size of non-working time strips.")]
		public int MinStripSize {
			get {
				return _minSize;
			}
			set {
				if (value < 1) {
                    throw new ArgumentOutOfRangeException("value", value, "MinStripSize must be greater than 0.");
				}
				// Notifications are raised only on a real change, so equal assignments cause no
				// repaint.
				if (_minSize != value) {
					_minSize = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
        /// Gets or sets the hatch style to be used, if the <see cref="UseHatch"/> property is set to <see langword="true"/>.
		/// </summary>
		/// <value>
        /// A <see cref="HatchStyle"/> value that represents the hatch style for drawing the nonworking time areas.
		/// </value>
		[DefaultValue(HatchStyle.Percent25)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("The hatch style for the nonworking time areas.")]
		public HatchStyle HatchStyle {
			get {
				return _hatchStyle;
			}
			set {
				if (value != _hatchStyle) {
					_hatchStyle = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
        /// Gets or sets a value indicating whether to use a hatch brush to draw the nonworking time strips.
		/// </summary>
		/// <value>
        /// <see langword="true"/>, if a hatch brush should be used to draw the nonworking time areas; <see langword="false"/> to use solid colors.
		/// </value>
		[DefaultValue(false)]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("Indicates whether to paint nonworking time area using a hatch brush.")]
		public bool UseHatch {
			get {
				return _useHatch;
			}
			set {
				if (_useHatch != value) {
					_useHatch = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
        /// Gets or sets the color used to draw the nonworking time strips.
		/// </summary>
		/// <value>
        /// A <see cref="Color"/> value that represents the foreground color of the nonworking time areas.
		/// </value>
		[Description("The foreground color of nonworking time areas.")]
		[Category("Appearance")]
		[Localizable(true)]
		public Color ForeColor {
			get {
				return _foreColor;
			}
			set {
				if (_foreColor != value) {
					_foreColor = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
        private bool ShouldSerializeForeColor() {
            return this.ForeColor != WorkingTimesGrid.DefaultNonWorkingTimeForeColor;
        }

        private void ResetForeColor() {
            this.ForeColor = WorkingTimesGrid.DefaultNonWorkingTimeForeColor;
        }
		/// <summary>
        /// Gets or sets the background color used to draw the nonworking time strips.
		/// </summary>
		/// <value>
        /// A <see cref="Color"/> value that represents the background color of a nonworking time area.
		/// </value>
		[Description("The background color of nonworking time areas.")]
		[Category("Appearance")]
		[Localizable(true)]
		public Color BackColor {
			get {
				return _backColor;
			}
			set {
				if (_backColor != value) {
					_backColor = value;
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}
        private bool ShouldSerializeBackColor() {
            return this.BackColor != WorkingTimesGrid.DefaultNonWorkingTimeBackColor;
        }

        private void ResetBackColor() {
            this.BackColor = WorkingTimesGrid.DefaultNonWorkingTimeBackColor;
        }
		/// <summary>
        /// Gets or sets the work calendar that defines the working and nonworking times to display.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the value of this property is <see langword="null"/>, the work calendar of the scheduling resource
        /// or activity given by the <see cref="DataBoundElement.DataContext"/> property, the work calendar assigned
        /// to the underlying scheduling model or the <see cref="WorkCalendar.Standard"/> work calendar
        /// will be used as a default calendar.
        /// </para>
        /// </remarks>
 		/// <value>
        /// The <see cref="WorkCalendar"/> object that defines the working and nonworking times to display.
		/// </value>
		[DefaultValue(null)]
		[Category("Data")]
		[Description("The calendar object that defines working times.")]
        [TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.CalendarReferenceConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
		public WorkCalendar Calendar {
			get {
				return _calendar;
			}
			set {
				if (_calendar != value) {
					// Predefined calendars are never subscribed to, so they must not be
					// unsubscribed either; only user calendars raise Changed and Disposed here.
					if (_calendar != null && !(_calendar.IsPredefinedCalendar)) {
						_calendar.Changed -= new EventHandler(CalendarChanged);
						_calendar.Disposed -= new EventHandler(OnWorkCalendarDisposed);
					}
					_calendar = value;
					if (_calendar != null && !(_calendar.IsPredefinedCalendar)) {
						_calendar.Changed += new EventHandler(CalendarChanged);
						_calendar.Disposed += new EventHandler(OnWorkCalendarDisposed);
					}
					OnTimeGridChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Setting Calendar to null detaches the handlers and repaints, so painting falls back to
		/// the data context, model or standard calendar.
		/// </summary>
		private void OnWorkCalendarDisposed(object sender, EventArgs e) {
			Calendar = null;
		}
        /// <summary> 
        /// Gets the calendar to be used for drawing the nonworking times.
        /// </summary>
        /// <returns>The <see cref="WorkCalendar"/> object to be used for drawing the nonworking times.</returns>
		/// <remarks>
		/// <para>
        /// If the value of the <see cref="Calendar"/> property is not <see langword="null"/>, it is used.<br/>
        /// Otherwise, a work calendar specified via the <see cref="DataBoundElement.DataContext"/> property (with a higher precedence of the value that comes from the scheduling resource)
		/// is used, if not <see langword="null"/>.<br/>
        /// Otherwise, the work calendar assigned to the underlying scheduling model is used, if not <see langword="null"/>.<br/>
        /// Otherwise, the <see cref="WorkCalendar.Standard"/> work calendar is returned.
        /// </para>
		/// </remarks>
		protected virtual WorkCalendar GetCalendar() {
			if (Calendar != null) {
				return Calendar;
			}
			// Without a time control that provides a Gantt model there is no context to resolve a
			// calendar from, so nothing is painted.
			if (!(TimeControl is IGanttModelProvider)) {
				return null;
			}
			IGanttModel model = ((IGanttModelProvider) TimeControl).GanttModel;
			if (model == null) {
				return null;
			}
			if (this.DataContext != null) {
				SchedulingActivity activity = this.DataContext as SchedulingActivity;
				SchedulingResource resource = this.DataContext as SchedulingResource;
				SchedulingReservation reservation = this.DataContext as SchedulingReservation;
				// A reservation carries both sides, so its resource and activity replace whatever
				// the plain casts gave; the resource calendar still wins over the activity
				// calendar below.
				if (reservation != null) {
					activity = reservation.Activity as SchedulingActivity;
					resource = reservation.Resource as SchedulingResource;
				}
				if (resource != null && resource.Calendar != null) {
					return resource.Calendar;
				} else if (activity != null && activity.Calendar != null) {
					return activity.Calendar;
				}
			}
			// Only a project scheduling model has its own calendar; any other model falls back to
			// the standard calendar. A project model whose calendar is null yields null, and Paint
			// then draws nothing.
			ProjectSchedulingModel schedulingModel = model as ProjectSchedulingModel;
			if (schedulingModel == null) {
				return WorkCalendar.Standard;
			} else {
				return schedulingModel.Calendar;
			}
		}

		#endregion
		
        /// <summary>
        /// Paint this instance using the provided graphics surface.
        /// </summary>
        /// <param name="g">
        /// A <see cref="Graphics"/> instance that represents the graphics to use to paint.  
        /// </param>
        /// <param name="rect">
        /// A <see cref="RectangleF"/> value that specifies the bounds where to paint.
        /// </param>
        protected internal override void Paint(Graphics g, RectangleF rect) {
			WorkCalendar calendar = GetCalendar();

			if (calendar == null) {
				// No calendar: nothing to do
				return;
			}

			// Create the brush:
			Color foreColor = this.ShouldSerializeForeColor() == false ? 
				Color.FromArgb(100, _foreColor) : _foreColor;

			Brush brush = _useHatch ? 
				// Hatch brush:
				new HatchBrush(_hatchStyle, this._foreColor, this._backColor) : 
				// Solid brush:
				new SolidBrush(foreColor) as Brush;

            Point oldRenderingOrigin = g.RenderingOrigin;

			// Align the hatch to fully utilize caching
			// By setting the RenderingOrigin property, the hatch pattern will align correctly without requiring re-creations.
			if (brush is HatchBrush) {
				// The origin is taken modulo 8, the size of a hatch pattern cell, so the pattern
				// stays fixed to the timeline while scrolling instead of crawling across the
				// strips.
				int x = (int) (Math.Floor(TimeControl.GetLocation(TimeControl.ReferenceDate)) % 8);
				int y = (-TimeControl.VerticalOffset) % 8;
				g.RenderingOrigin = new Point(x, y);
			}

			// RenderingOrigin must be restored and the brush disposed even when painting fails,
			// because the Graphics object is shared with other grids.
			try {
				this.PaintNonWorkingTimeIntervals(g, calendar, brush, rect);
			} catch (InvalidOperationException) { 
				// interval suddenly not valid, most likely due invalid date values at the TimeControl
			} finally {
				// Release resource:
				brush.Dispose();
				// Reset RenderingOrigin:
				g.RenderingOrigin = oldRenderingOrigin;
			}
		}
		/// <summary>
		/// Paint non-working times in current visible interval using specified <see cref="Graphics"/> surface and <see cref="Brush"/>.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> surface used for paint.</param>
		/// <param name="calendar">The <see cref="WorkCalendar"/>.</param>
		/// <param name="brush">The <see cref="Brush"/> used for paint.</param>
		/// <param name="rect">The whole paint visible area.</param>
		private void PaintNonWorkingTimeIntervals(
            Graphics g, WorkCalendar calendar, Brush brush, RectangleF rect) {
			double minSizeInPixels = (double) this._minSize;

			// Get daily size:
			double sizeOfOneDay = ((ITimeLine) this.TimeControl).GetSizeOf(TimeSpan.FromDays(1));
			// Minimum time span that can be drawn:
			double minTimeSpanInDays = (minSizeInPixels - 1D) / sizeOfOneDay;
			// Size of the minimum time span in pixels:
			double sizeInPixels = ((ITimeLine) this.TimeControl).GetSizeOf(TimeSpan.FromDays(minTimeSpanInDays));

			try {
				// Get first date time
				DateTime firstDate;
				// Starting from the previous working time makes a nonworking period that began
				// before the visible range be drawn from its true start, not cut at the left edge.
				try {
					// Try to get the previous working time:
					if (calendar.HasPreviousWorkingTime(TimeControl.FirstVisibleTime)) {
						firstDate = calendar.PreviousWorkingTime(TimeControl.FirstVisibleTime);
					} else {
						firstDate = TimeControl.FirstVisibleTime;
					}
				} catch(Exception) {
					// Something wrong: start at the earliest possible date:
					firstDate = DateTime.MinValue;
				}

				// Get last date time
				DateTime lastDate;
				try {
					lastDate = calendar.HasNextWorkingTime(TimeControl.LastVisibleTime) ?
						// NextWorkingTime 
						calendar.NextWorkingTime(TimeControl.LastVisibleTime) :
						// No NextWorkingTime, 
						// Last visible DateTime:
						TimeControl.LastVisibleTime;
				} catch(Exception) {
					// Exception by any cause: 
					// return MaxValue:
					lastDate = DateTime.MaxValue;
				}
				
				// The loop alternates: next nonworking start, then next working start as its end,
				// clipped to lastDate, until the start passes lastDate.
				if (!calendar.HasNextNonWorkingTime(firstDate)) {
					// nothing to do...
					return;
				}
				DateTime startTime;
				// obtain next non-working time
				startTime = calendar.NextNonWorkingTime(firstDate);
				
				// start algorithm
				while(startTime < lastDate) {
					DateTime endTime;
                    if (!calendar.HasNextWorkingTime(startTime)) {
						// Use last date as a limit:
                        endTime = lastDate;
                    } else {
                        endTime = calendar.NextWorkingTime(startTime);
                    }
					if (endTime > lastDate) {
						endTime = lastDate;
					}

					DateTimeInterval interval = new DateTimeInterval(startTime, endTime);

					// Strips narrower than MinStripSize pixels are skipped entirely rather than
					// drawn as slivers.
					if (((ITimeLine) this.TimeControl).GetSizeOf(interval.Duration) >= this.MinStripSize) {
						RectangleF strip = this.TimeControl.GetIntervalBounds(interval);
						// Evaluate vertical limits:
						strip.Y = rect.Y;
						strip.Height = rect.Height;
						
						// Only paint if the calculated width is one pixel or bigger:
						if (strip.Width >= 1 && g.IsVisible(strip)) {
							// Call virtual method PaintNonWorkingTime:
							this.PaintNonWorkingTime(g, brush, interval, strip);
						}
					}

					// When the minimum strip covers a day or more, the scan jumps ahead by that
					// span so a zoomed-out view does not visit every short night one by one.
					if (minTimeSpanInDays >= 1 && sizeInPixels < minSizeInPixels) {
						// minimum size of days:
						endTime = calendar.PreviousWorkingTime(endTime.AddDays(minTimeSpanInDays));
					}
					
					if (!calendar.HasNextNonWorkingTime(endTime)) {
						// No next non-working time
						return;
					}
					startTime = calendar.NextNonWorkingTime(endTime);
				}
			} catch(Exception) {}
		}
        /// <summary>
        /// Paint a specified non-working time area.
        /// </summary>
        /// <param name="g">A <see cref="Graphics"/> instance that represents the graphics of time grid.</param>
        /// <param name="brush">A <see cref="Brush"/> instance that represents the current brush.</param>
        /// <param name="interval">A <see cref="DateTimeInterval"/> that represents the non-working time.</param>
        /// <param name="rect">A <see cref="RectangleF"/> that represents the non-working time area to paint.</param>
        protected virtual void PaintNonWorkingTime(Graphics g, Brush brush, DateTimeInterval interval, RectangleF rect) {
			g.FillRectangle(brush, rect);
		}

		private void CalendarChanged(object sender, EventArgs e) {
			OnTimeGridChanged(EventArgs.Empty);
		}
	}
}
