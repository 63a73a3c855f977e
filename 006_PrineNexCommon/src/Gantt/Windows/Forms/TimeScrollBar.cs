using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents a <see cref="ScrollBar"/> that allows to scroll the content of a component over a period of time.
	/// </summary>
	/// <seealso cref="ITimeScrollable">Contract of a class which is scrolled by a TimeScrollBar.</seealso>
	/// <seealso cref="TimeScrollable">Base implementation of ITimeScrollable.</seealso>
	/// <seealso cref="ITimeRange">Contract of a class which describes a TimeRange.</seealso>
	/// <seealso cref="TimeRange">Default simple implementation of ITimeRange.</seealso>
	/// <seealso cref="ScrollBar">For more information on the Windows ScrollBar.</seealso>
	[ DefaultProperty("TimeScrollable")]
	[ Designer("PrineNex.Common.Gantt.Windows.Forms.Design.TimeScrollBarDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
	[ Description("Displays an horizontal scrollbar that allows to scroll over a period of time.")]
	[ SecurityPermission(SecurityAction.Assert, Unrestricted=true)]
	public class TimeScrollBar : HScrollBar
	{
		/// <summary>
		/// The upper bound for the integer value of the scrollbar; times are mapped linearly onto
		/// 0..MaxScrollBarValue so that the thumb is fine-grained at any zoom.
		/// </summary>
		private static readonly int MaxScrollBarValue = 214748364;

		/// <summary>
		/// Sent when the window is to stop mouse capture; the handler releases the capture and
		/// recreates the handle to reset the native tracking state.
		/// </summary>
		private const int WM_CANCELMODE = 0x001F;

		private ITimeScrollable _timeScrollable;
		private ITimeRange _timeRange;
		private int _smallIncrement;
		private bool _defaultTimeRange;

		private const int DefaultTimeMargin = 50;
		private const int DefaultSmallIncrement = 0;

		private bool _updating;
		private bool _arrowScrolling;
		private bool _oldAdjusting;

		private DateTime _firstVisibleTime;

		/// <summary>
		/// Constructor with <b>null</b> as parameter value for <b>timeScrollable</b>.
		/// </summary>
		public TimeScrollBar() : this((ITimeScrollable)null){}

		/// <summary>
		/// Sets the <see cref="TimeScrollable" /> property to the specified arguments.
		/// </summary>
		/// <param name="timeScrollable">The ITimeScrollable to scroll with this scrollbar.</param>
		public TimeScrollBar(ITimeScrollable timeScrollable)
		{
			// Setting TimeRange to null installs a default TimeRange, so _timeRange is never null
			// after construction.
			TimeRange = null;
			TimeScrollable = timeScrollable;
		}

		DateTimeInterval _interval = DateTimeInterval.Empty;
		private int _timeMargin = DefaultTimeMargin;
		/// <summary>
		/// Dispose of this scrollbar.
		/// </summary>
		/// <param name="disposing">true if you want to dispose TimeScrollable and TimeRange.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(_timeScrollable is IComponent){
					((IComponent)_timeScrollable).Disposed -= new EventHandler(DetachTimeScrollable);
				}
				if (_timeScrollable != null)
				{
					_timeScrollable.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
					_timeScrollable.VisibleWidthChanged -= new EventHandler(VisibleWidthChanged);
					_timeScrollable = null;
				}

				if(_timeRange is IComponent){
					((IComponent)_timeRange).Disposed -= new EventHandler(DetachTimeRange);
				}
				if (_timeRange != null){
					_timeRange.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeHasChanged);
					// A fresh TimeRange is put in instead of null so that MinimumTime and
					// MaximumTime still work after disposal.
					_timeRange = new TimeRange();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Gets or sets the object to scroll in time accordingly to this scrollbar thumb position.
		/// </summary>
		[ RefreshProperties(RefreshProperties.All)]
		[ Category("Data"), Description("The object to scroll in time accordingly to the scrollbar.")]
		[ DefaultValue(null)]
		public ITimeScrollable TimeScrollable{
			get{
				return _timeScrollable;
			}
			set{
				if (_timeScrollable != value)
				{
					if(_timeScrollable is IComponent){
						((IComponent)_timeScrollable).Disposed -= new EventHandler(DetachTimeScrollable);
					}

					if (_timeScrollable != null)
					{
						_timeScrollable.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
						_timeScrollable.VisibleWidthChanged -= new EventHandler(VisibleWidthChanged);
					}
					_timeScrollable = value;

					if(_timeScrollable is IComponent){
						((IComponent)_timeScrollable).Disposed += new EventHandler(DetachTimeScrollable);
					}

					if (_timeScrollable != null)
					{
						_timeScrollable.TimeLineChanged += new TimeLineChangeEventHandler(TimeLineHasChanged);
						_timeScrollable.VisibleWidthChanged += new EventHandler(VisibleWidthChanged);
					}
					OnTimeScrollableChanged();
				}
			}
		}

		void DetachTimeScrollable(object sender, EventArgs e)
		{
			TimeScrollable = null;
		}

		/// <summary>
		/// Gets or sets the time range specifying the scrollbar bounds at any moment.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITimeRange TimeRange{
			get{
				return _timeRange;
			}
			set{
				// The null test makes the first assignment run even when the value is null, so the
				// default range and its handler are attached.
				if (_timeRange==null || _timeRange != value)
				{
					if(_timeRange is IComponent){
						((IComponent)_timeRange).Disposed -= new EventHandler(DetachTimeRange);
					}

					if (_timeRange != null)
						_timeRange.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeHasChanged);

					// Remembers that the range is the built-in default; ShouldSerializeTimeRange
					// and the min/max serialization checks depend on it.
					_defaultTimeRange = (value == null);
					_timeRange = value == null ? new TimeRange() : value;

					if(_timeRange is IComponent){
						((IComponent)_timeRange).Disposed += new EventHandler(DetachTimeRange);
					 }

					_timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeHasChanged);
					OnTimeRangeChanged();
				}
			}
		}

		void DetachTimeRange(object sender, EventArgs e)
		{
			TimeRange = null;
		}

		private bool ShouldSerializeTimeRange(){
			return (!_defaultTimeRange);
		}

		/// <summary>
		/// Gets or sets the margin in pixels added to TimedeInterval of TimeRange.
		/// </summary>
		[ RefreshProperties(RefreshProperties.All)]
		[ Category("Behavior"), Description("The margin in pixels added to the interval of the time range."), DefaultValue(DefaultTimeMargin), Localizable(true)]
		public int TimeMargin{
			get{
				return _timeMargin;
			}
			set{
				// This tests the stored margin, not the new value, so a negative value is not
				// rejected here.
				if (_timeMargin < 0)
				{
					throw new ArgumentOutOfRangeException("value", "Cannot set a negative margin !");
				}
				if (_timeMargin != value)
				{
					_timeMargin = value;
					OnTimeMarginChanged();
				}
			}
		}
		/// <summary>
		/// Gets or sets the number of pixels added or removed to the current scrollbar value when the arrows are pressed.
		/// </summary>
		[ Category("Behavior"), Description("The number of pixels added or removed to the current scrollbar value when the arrows are pressed."), DefaultValue(DefaultSmallIncrement), Localizable(true)]
		public int SmallIncrement{
			get{
				return _smallIncrement;
			}
			set{
				// This checks the current increment rather than the incoming value.
				if (_smallIncrement < 0)
				{
					throw new ArgumentOutOfRangeException("value", "Cannot set a negative increment !");
				}
				_smallIncrement = value;
			}
		}

		int GetSmallIncrement(){
			if (_smallIncrement != 0)
				return _smallIncrement;

			if (_timeScrollable == null)
				return 0;

			// Zero means automatic: one tenth of the visible width, at least one pixel. For
			// example, a visible width of 640 gives 64, and a width of 5 gives 1.
			return Math.Max(1, _timeScrollable.VisibleWidth/10);
		}
		/// <summary>
		/// Gets or sets the minimum time for the thumb.
		/// (shortcut for <see cref="ITimeRange.StartTime" />).
		/// </summary>
		[ Category("Behavior"), Description("The minimum time for the thumb.")]
		public DateTime MinimumTime{
			get{
				return _timeRange.StartTime;
			}
			set{
				_timeRange.StartTime = value;
			}
		}

		private bool ShouldSerializeMinimumTime(){
			return (_defaultTimeRange && PrineNex.Common.Gantt.TimeRange.DefaultStartTime != MinimumTime);
		}

		/// <summary>
		/// Gets or sets the maximum time for the thumb.
		/// (shortcut for <see cref="ITimeRange.EndTime" />).
		/// </summary>
		[ Category("Behavior"), Description("The maximum time for the thumb.")]
		public DateTime MaximumTime{
			get{
				return _timeRange.EndTime;
			}
			set{
				_timeRange.EndTime = value;
			}
		}

		private bool ShouldSerializeMaximumTime(){
			return (_defaultTimeRange && PrineNex.Common.Gantt.TimeRange.DefaultEndTime != MaximumTime);
		}

		/// <summary>
		/// Gets or sets the maximum time span for the thumb.
		/// (shortcut for <see cref="ITimeRange.TimeInterval" />).
		/// </summary>
		[Browsable(false)]
		public DateTimeInterval TimeBounds{
			get{
				return _timeRange.TimeInterval;
			}
			set{
				_timeRange.TimeInterval = value;
			}
		}

		private bool ShouldSerializeTimeBounds(){
			return false;
		}

		/// <summary>
		/// Gets or sets a value indicating if the scrolling occurs every time
		/// the user moves the thumb or when the thumb is released.
		/// </summary>
		[ Category("Behavior"), Description("Indicates whether the scrolling occurs every time the user moves the thumb or only when the thumb is released."), DefaultValue(true)]
		public bool InstantTimeScrolling{
			get{
				return _instantScrolling;
			}
			set{
				_instantScrolling = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if a tooltip will be displayed when the thumb is moving.
		/// </summary>
		[ Category("Behavior"), Description("Indicates whether a tooltip will be displayed when moving the thumb."), DefaultValue(true)]
		public bool ShowToolTip{
			get { return _showTooltip; }
			set{ _showTooltip = value; }
		}

		/// <summary>
		/// Gets or sets the date format of the tooltip.
		/// </summary>
		[ Category("Appearance"), Description("The date format for the tooltip."), DefaultValue("D")]
		public string DateFormat{
			get { return _dateFormat; }
			set { _dateFormat = value; }
		}

		private bool _instantScrolling = true;
		private bool _showTooltip = true;
		private string _dateFormat = "D";

		/// <summary>
		/// Hide Minimum property.
		/// </summary>
		[ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected new int Minimum{
			get { return base.Minimum; }
			set{base.Minimum = value;}
		}
		/// <summary>
		/// Hide Maximum property.
		/// </summary>
		[ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected new int Maximum{
			get { return base.Maximum; }
			set{base.Maximum = value;}
		}
		/// <summary>
		/// Hide Value property.
		/// </summary>
		[ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected new int Value{
			get { return base.Value; }
			set{base.Value = value;}
		}
		/// <summary>
		/// Hide SmallChange property.
		/// </summary>
		[ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected new int SmallChange{
			get { return base.SmallChange; }
			set{base.SmallChange = value;}
		}
		/// <summary>
		/// Hide LargeChange property.
		/// </summary>
		[ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected new int LargeChange{
			get { return base.LargeChange; }
			set{base.LargeChange = value;}
		}

		// Handles the TimeRangeChanged event from the internal time range.
		private void TimeRangeHasChanged(object sender, TimeRangeChangeEventArgs e)
		{
			OnTimeRangeChanged();
		}

		// Handles the TimeLineChanged event from the time scrollable.
		private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e)
		{
			OnTimeScrollableChanged();
		}
		// Handles the VisibleWidthChanged event from the time scrollable.
		private void VisibleWidthChanged(object sender, EventArgs e)
		{
			OnTimeScrollableChanged();
		}

		/// <summary>
		/// Updates the scrollbar values after the time scrollable changed.
		/// </summary>
		protected virtual void OnTimeScrollableChanged(){
			UpdateIntervalWithMargin();
			UpdateValues();
		}

		/// <summary>
		/// Updates the scrollbar values after the time range changed.
		/// </summary>
		protected virtual void OnTimeRangeChanged()
		{
			UpdateIntervalWithMargin();
			UpdateValues();
		}

		/// <summary>
		/// Updates the scrollbar values after the time margin changed.
		/// </summary>
		protected virtual void OnTimeMarginChanged()
		{
			UpdateIntervalWithMargin();
			UpdateValues();

		}

		bool UpdateIntervalWithMargin()
		{
			if(_timeScrollable == null){
				_interval = TimeBounds;
				return true;
			}
			// Widens the range by TimeMargin pixels on each side, converted to time at the
			// scrollable's current scale.
			DateTime min = _timeScrollable.GetTime(MinimumTime, -TimeMargin);
			DateTime max = _timeScrollable.GetTime(MaximumTime, TimeMargin);

			// Reports a change only when an end moved, so callers can tell whether the range
			// differs.
			if (_interval.Start != min || _interval.End != max)
			{
				_interval = new DateTimeInterval(min,max);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Obtain the text to display for a given time.
		/// </summary>
		/// <param name="time">The time for which to get the text.</param>
		/// <returns>The text which represents time.</returns>
		protected virtual string GetTooltipText(DateTime time){
			return time.ToString(DateFormat, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Obtain the tooltip rectangle for a given text and a given time.
		/// </summary>
		/// <param name="tooltipText">The tooltip text.</param>
		/// <param name="font">The tooltip font.</param>
		/// <param name="time">The time for which to get the tooltip rectangle.</param>
		protected virtual Rectangle GetTooltipRectangle(string tooltipText, Font font, DateTime time){
			using (Graphics g = CreateGraphics())
			{
				SizeF sizeF = g.MeasureString(tooltipText, font);
				Size size = new Size((int)(sizeF.Width + 4f), (int)(sizeF.Height + 4f));

				Rectangle scrollbarBounds = ClientRectangle;
				Point toolTipStart =
					new Point(scrollbarBounds.X + scrollbarBounds.Width / 2 - size.Width / 2,
							  scrollbarBounds.Top - 10 - size.Height);
				return RectangleToScreen(new Rectangle(toolTipStart, size));
			}
		}

		DateTime FirstVisibleTime{
			get{
				// When scrolling is deferred, dragging updates only the local copy and the
				// scrollable is moved at EndScroll.
				if (InstantTimeScrolling)
					return _timeScrollable.FirstVisibleTime;
				else
					return _firstVisibleTime;
			}
			set{
				if (InstantTimeScrolling)
					_timeScrollable.FirstVisibleTime = value;
				else
					_firstVisibleTime = value;
			}
		}

		DateTime LastVisibleTime{
			get{
				return _timeScrollable.GetTime(FirstVisibleTime, _timeScrollable.VisibleWidth);
			}
		}

		/// <summary>
		/// Raises the <see cref="Scroll" /> event.
		/// </summary>
		/// <param name="e">An <see cref="System.Windows.Forms.ScrollEventArgs" /> that contains the event data. </param>
		protected override void OnScroll(ScrollEventArgs e)
		{
			base.OnScroll (e);

			if (_timeScrollable == null)
				return;

			switch (e.Type)
			{
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.LargeDecrement:
				case ScrollEventType.LargeIncrement:
					// Stops OnValueChanged from converting the value back to a time while DoScroll
					// has already moved the view.
					_arrowScrolling = true;
					DoScroll(e.Type);
					// Puts the thumb at the position of the new time, so the view and the thumb
					// stay in step.
					e.NewValue = GetValue(FirstVisibleTime);
					break;
				case ScrollEventType.EndScroll:
					// The adjusting state saved at the start of the drag is restored.
					if (_timeScrollable.Adjusting)
						_timeScrollable.Adjusting = _oldAdjusting;
					_arrowScrolling = false;
					if (!InstantTimeScrolling)
						_timeScrollable.FirstVisibleTime = _firstVisibleTime;
					if (ShowToolTip)
						ToolTipWindow.HideTooltip(this);
					break;
				default:
					if (!_timeScrollable.Adjusting)
					{
						// Saves the state before the drag starts so that EndScroll can restore it.
						_oldAdjusting = _timeScrollable.Adjusting;
						_timeScrollable.Adjusting = true;
					}
					if(ShowToolTip && !ToolTipWindow.IsVisible(this))
						ToolTipWindow.ShowTooltip(this);
					break;
			}
		}

		/// <summary>
		/// Raises the <see cref="ValueChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnValueChanged(EventArgs e)
		{
			// Changes made by UpdateValues (_updating) or by arrow scrolling are not mapped back
			// to a time, which would move the view twice.
			if(_timeScrollable != null && !_arrowScrolling && !_updating){
				DateTime previous = FirstVisibleTime;
				_updating = true;
				DateTime current = GetTime(Value);
				// Rounds the move to whole units from the previous time so that the view snaps to
				// the scrollable's unit grid.
				FirstVisibleTime = _timeScrollable.GetTime(previous, (int)_timeScrollable.GetUnits(previous, current));
				if(ToolTipWindow.IsVisible(this))
					ToolTipWindow.ShowTooltip(this);
				_updating = false;
			}
			base.OnValueChanged(e);
		}

		internal void DoScroll(ScrollEventType type){
			if (_timeScrollable == null)
				return;

			// Despite its name, this is true for both decrements, which move left.
			bool isSmallScroll = type == ScrollEventType.LargeDecrement || type == ScrollEventType.SmallDecrement;
			bool isLargeScroll = type == ScrollEventType.LargeIncrement || type == ScrollEventType.LargeDecrement;

			try
			{
				int scrollValue = isLargeScroll ? _timeScrollable.VisibleWidth : GetSmallIncrement();

				if (isSmallScroll) scrollValue = -scrollValue;

				DateTime scrolled = _timeScrollable.GetTime(FirstVisibleTime, scrollValue);

				// If the view was clipped by the minima bound, reset view to minimum,
				// otherwise view may have an incorrect length, because GetTime will return
				// the time minus scrollValue.
				// Same thing with Maxima.

				if (isLargeScroll){
					if (isSmallScroll){
						if (scrolled < MinimumTimeWithMargin) scrolled = MinimumTimeWithMargin;
					}
					else{
						if (_timeScrollable.GetTime(scrolled, _timeScrollable.VisibleWidth) > MaximumTimeWithMargin)
							scrolled = _timeScrollable.GetTime(MaximumTimeWithMargin, -_timeScrollable.VisibleWidth);
					}
				}

				DateTime previous = FirstVisibleTime;
				FirstVisibleTime = _timeScrollable.GetTime(previous, (int)_timeScrollable.GetUnits(previous, scrolled));
			}
			catch (Exception)
			{
				// GetTime beyond the DateTime range throws, so the view is pinned to the earliest
				// time or to the latest full view.
				if (isSmallScroll)
					FirstVisibleTime = DateTime.MinValue;
				else
					FirstVisibleTime = _timeScrollable.GetTime(DateTime.MaxValue, -_timeScrollable.VisibleWidth);
			}
		}

		/// <summary>
		/// Converts the <see cref="Minimum"/> and <see cref="TimeMargin"/> to <see cref="DateTime"/> .
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal DateTime MinimumTimeWithMargin{
			get{
				// The lower bound grows to include the current view, so a view outside the range
				// still maps to a value of zero or more.
				return _interval.Start < FirstVisibleTime ? _interval.Start : FirstVisibleTime;
			}
		}

		/// <summary>
		/// Converts the <see cref="Maximum"/> and <see cref="TimeMargin"/> to <see cref="DateTime"/> .
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal DateTime MaximumTimeWithMargin{
			get{
				// Likewise, the upper bound is extended to the end of the visible window.
				return _interval.End < LastVisibleTime ? LastVisibleTime : _interval.End;
			}
		}

		/// <summary>
		/// Obtain the date time corresponding to a value.
		/// </summary>
		public DateTime GetTime(int value){
			if(_timeScrollable == null)
				return DateTime.MinValue;

			// Linear mapping: for example, a value equal to half of Maximum - Minimum gives the
			// time halfway between the bounds, in scrollable units.
			double pctof = ((double)value/(double)(Maximum - Minimum));
			double units = _timeScrollable.GetUnits(MinimumTimeWithMargin, MaximumTimeWithMargin);
			return _timeScrollable.GetTime(MinimumTimeWithMargin, units*pctof);
		}
		/// <summary>
		/// Obtain the value corresponding to a date time.
		/// </summary>
		public int GetValue(DateTime time){
			if(_timeScrollable == null)
				return Minimum;

			double units = _timeScrollable.GetUnits(MinimumTimeWithMargin, MaximumTimeWithMargin);
			// Floored so that the value never overshoots the time; UpdateValues clamps the result
			// to Minimum..Maximum.
			return (int)Math.Floor(_timeScrollable.GetUnits(MinimumTimeWithMargin, time)/units*(Maximum - Minimum));
		}

		int GetExtent(int width){
			double units = _timeScrollable.GetUnits(MinimumTimeWithMargin, MaximumTimeWithMargin);
			// Converts a pixel width into scrollbar value units and sets the size of the thumb.
			return (int)Math.Floor(width/units*(Maximum - Minimum));
		}

		void UpdateValues(){
			if (_timeScrollable == null) return;

			// Suppresses OnValueChanged while the bounds and the value are reset.
			_updating = true;
			_firstVisibleTime = _timeScrollable.FirstVisibleTime;
			Minimum = 0;
			Maximum = MaxScrollBarValue;

			int val = GetValue(FirstVisibleTime);

			if(val < Minimum)
				val = Minimum;
			else if(val > Maximum)
				val = Maximum;

			// LargeChange is kept at 1 or more, since the base scrollbar requires a positive page
			// size.
			LargeChange = Math.Max(1, GetExtent(_timeScrollable.VisibleWidth));
			SmallChange = Math.Max(1, LargeChange/10);

			base.Value = val;
			_updating = false;
		}

		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows Message.</param>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CANCELMODE)
			{
				Capture = false;
				RecreateHandle();
				return;
			}

			// Width of the track between the two arrow buttons.
			int trackWidth = Width - (2 * SystemInformation.HorizontalScrollBarArrowWidth);

			if (m.Msg == UnsafeNativeMethods.WM_LBUTTONDOWN || m.Msg == UnsafeNativeMethods.WM_LBUTTONDBLCLK)
			{
				// The low word of LParam is the client x coordinate of the click.
				int x = (int)m.LParam & 0xFFFF;
				// X is 0 for the horizontal scroll bar Up arrow.  If X < width of left button area, let the base handle the message
				// because the user pressed the left arrow.
				if (x >= SystemInformation.HorizontalScrollBarArrowWidth && trackWidth > 0 && x < Width - SystemInformation.HorizontalScrollBarArrowWidth)
				{
					Int32 maximum = Maximum;
					Int32 minimum = Minimum;
					Int32 largeChange = LargeChange;

					//the following prevents the control to do a LargeDecrement when the ScrollBar
					//does not want to move at the moment the user clicks on the decrement zone;
					//this happens when: 1- Minimum == Maximum
					//				   2- Maximum - Minimum == LargeChange - 1
					if (minimum == maximum || maximum - minimum == largeChange-1)
						return;

					// Estimated thumb width; when the thumb fills the track the click is swallowed
					// so that no page scroll happens.
					int thumbWidth = (int)(((float)LargeChange / (float)(Maximum - Minimum)) * trackWidth) + 1;
					if (thumbWidth >= trackWidth)
						return;
				}
			}
			base.WndProc(ref m);
		}

		[UIPermission(SecurityAction.Assert, Unrestricted=true)]
		internal class ToolTipWindow : Form{

			/// <summary>
			/// One tooltip window is shared by every scrollbar, and _scrollbar records which one
			/// currently owns it.
			/// </summary>
			private static ToolTipWindow _Instance;
			private Label _label;
			private TimeScrollBar _scrollbar;
			/// <summary>
			/// The working area is boxed and cached for the length of a drag; HideTooltip clears
			/// it, so the next drag measures it again at the mouse.
			/// </summary>
			private object _screen;

			private ToolTipWindow():base(){
				this.ShowInTaskbar = false;
				this.SetStyle(ControlStyles.Selectable, false);
				this.FormBorderStyle = FormBorderStyle.None;
				this.BackColor = SystemColors.Info;
				this.ForeColor = SystemColors.InfoText;
				this.StartPosition = FormStartPosition.Manual;

				_label = new Label();
				_label.AutoSize = false;
				_label.Dock = DockStyle.Fill;
				_label.BorderStyle = BorderStyle.FixedSingle;
				_label.TextAlign = ContentAlignment.MiddleCenter;
				this.Controls.Add(_label);
			}
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams result = base.CreateParams;
					if (DrawUtil.UseDropShadows)
						result.ClassStyle |= UnsafeNativeMethods.CS_DROPSHADOW;
					return result;
				}
			}
			internal static void ShowTooltip(TimeScrollBar scrollbar){
				if (_Instance == null)
				{
					_Instance = new ToolTipWindow();
				}
				ToolTipWindow ttwindow = _Instance;
				ttwindow.ShowTooltipInternal(scrollbar);
			}

			private void ShowTooltipInternal(TimeScrollBar scrollbar){
				_scrollbar = scrollbar;
				if(_scrollbar.TimeScrollable == null)
					return;

				UpdateLabel();
				UpdateTooltipBounds();

				// SW_SHOWNA shows the window without activating it, so the scrollbar keeps focus
				// and mouse capture.
				if (!Visible)
				{
					// first use ShowWindow with window handle to prevent the tooltip window from taking focus.
					UnsafeNativeMethods.ShowWindow(Handle, UnsafeNativeMethods.SW_SHOWNA);
				}
				else
					Update();
			}

			private void UpdateLabel()
			{
				_label.Text = _scrollbar.GetTooltipText(_scrollbar.FirstVisibleTime);
			}

			private void UpdateTooltipBounds()
			{
				IntPtr handle = Handle;

				Rectangle bounds = _scrollbar.GetTooltipRectangle(_label.Text, _label.Font, _scrollbar.FirstVisibleTime);

				if (_screen == null)
					_screen = UnsafeNativeMethods.GetWorkingArea(Control.MousePosition);

				Rectangle screenArea = (Rectangle)_screen;
				// The tooltip is kept on the working area; the right edge is checked last and
				// takes priority over the left.
				if (bounds.Top < screenArea.Top)
					bounds.Y = screenArea.Top;
				if (bounds.X < screenArea.X)
					bounds.X = screenArea.X;
				if (bounds.Right > screenArea.Right)
					bounds.X = screenArea.Right - bounds.Width;

				if(Visible)
				{
					Rectangle rect = Bounds;
					// While the tooltip is showing it never shrinks, which stops the width from
					// jittering as the date text changes.
					if(bounds.Width < rect.Width) {
						bounds.Width = rect.Width;
						bounds.X = rect.X;
					}
				}

				Location = new Point(bounds.X, bounds.Y);
				Size = new Size(bounds.Width, bounds.Height);
				if(Visible)
					UpdateBounds();
			}
			internal static void HideTooltip(TimeScrollBar scrollbar){
				if (_Instance != null)
				{
					_Instance.HideTooltipInternal(scrollbar);
				}
			}

			internal static bool IsVisible(TimeScrollBar scrollbar){
				return _Instance != null && _Instance._scrollbar == scrollbar && _Instance.Visible;
			}

			private void HideTooltipInternal(TimeScrollBar scrollbar)
			{
				_screen = null;
				// Hides only when the caller owns the tooltip, so one scrollbar cannot hide the
				// tooltip of another.
				if (IsVisible(scrollbar))
				{
					_scrollbar = null;
					Hide();
				}
			}
		}
	}
}
