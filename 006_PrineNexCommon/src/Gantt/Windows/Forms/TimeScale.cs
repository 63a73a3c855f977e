using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Util;
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary> A time scale. A time scale contains one or several time scale rows that display
	/// the timeline hierarchically. 
	/// </summary>
	/// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.TimeScaleRow"></seealso>
	/// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.TimeScaleRowCollection"></seealso>
	/// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.TimeScaleRowPolicy"></seealso>
	[Description("Displays a time scale with several rows.")]
	[Designer("PrineNex.Common.Gantt.Windows.Forms.Design.TimeScaleDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (IDesigner))]
	[DefaultProperty("RowPolicy")]
	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
	public class TimeScale:TimeControl
	{

		/// <summary> Occurs when the <see cref="TimeScale.Rows"/> has changed. </summary>
		/// <seealso cref="TimeScale.Rows"></seealso>
		[Description("Occurs when the rows of the time scale have changed.")]
		[Category("Property Changed")]
		public event EventHandler RowsChanged;

		/// <summary> Occurs when the time scale must recompute the size of the rows, according to 
		/// the <see cref="TimeScale.RowPolicy"></see>.
		/// </summary>
		[Description("Occurs when the rows of the time scale must be recomputed.")]
		[Category("Behavior")]
		public event EventHandler AdjustRows;

		/// <summary> Occurs when the time scale draws rows in owner draw mode.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the time scale draws rows in owner draw mode.")]
		public event DrawTimeScaleRowEventHandler DrawRow;
		#region Events firing

		#region OnRowsChanged

		/// <summary> Call it when the rows collection has changed.
		/// </summary>
		internal void TimeScaleRowChanged(TimeScaleRow row)
		{
			AdjustHeight();
			InternalInvalidate();
			OnRowsChanged();
		}


		/// <summary> Called when the row collection has changed.
		/// </summary>
		internal void TimeScaleRowCollectionChanged()
		{
			AdjustHeight();
			InternalInvalidate();
			OnRowsChanged();
		}

		/// <summary> Raises the <see cref="TimeScale.RowsChanged"></see> event. 
		/// </summary>
		/// <seealso cref="TimeScale.RowsChanged"></seealso>
		protected virtual void OnRowsChanged()
		{
			if(RowsChanged != null)
				RowsChanged(this, EventArgs.Empty);
		}

		#endregion

		#region OnTimeLineChanged

		protected override void OnTimeLineChanged(TimeLineChangeEventArgs e)
		{
			if (e.EventType != TimeLineEventType.FirstVisibleTimeChanged)
				OnAdjustRows(EventArgs.Empty);
			base.OnTimeLineChanged(e);
		}

		protected override void OnTimeLineChanged()
		{
			OnAdjustRows(EventArgs.Empty);
			base.OnTimeLineChanged();
		}

		#endregion

		#region OnAdjustRows
		/// <summary> Raises the <see cref="TimeScale.AdjustRows"/> event. 
		/// </summary>
		protected virtual void OnAdjustRows(EventArgs e)
		{
			if (IsInitializing)
				return;

			if (_rows == null) return;

			TimeScaleManager.AdjustRows(this);

			if (AdjustRows != null)
				AdjustRows(this, e);

			AdjustHeight();
		}

		#endregion

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (!IsInitializing)
				OnAdjustRows(EventArgs.Empty);
		}

		/// <summary> Raises the owner draw events. </summary>
		protected virtual void OnDrawRow(DrawTimeScaleRowEventArgs e)
		{
			if (DrawRow != null)
				DrawRow(this, e);
		}
		#endregion
		#region Privates

		private static readonly int _RowMargin = 2;

		private TimeScaleRowCollection _rows;
		private bool _ownerDraw;
		private System.IFormatProvider _formatInfo;
		private DateTime _firstVisibleTime;
		private DateTimeInterval _zoomInInterval;
		private bool _oldAdjusting;
		private int _posDown;
		private int _posCur;
		private DateTime _timeDown;
		private bool _panning;
		private bool _zooming;
		private Cursor _oldCursor;
		private Brush _zoomInBrush;

		private class TimeScaleDateTimeFormatInfo : ExtendedDateTimeFormatInfo
		{
			public TimeScaleDateTimeFormatInfo(TimeScale timeScale)
			{
				_timeScale = timeScale;
			}

			public void SetTimeScale(TimeScale timeScale)
			{
				_timeScale = timeScale;
			}

			public override string Format(System.String format, System.Object arg, System.IFormatProvider provider)
			{
				return base.Format(format, arg, provider);
			}

			public DateTime ReferenceDate
			{
				get
				{
					return _timeScale.ReferenceDate.Date;
				}
			}

			private string EscapeString(string str)
			{
				if (str.Length != 1)
					return str;
				return "\\" + str;
			}

			private string GetFormatString(int count)
			{
				switch (count)
				{
					case 1:
						return "";
					case 2:
						return "00";
					case 3:
						return "000";
					case 4:
						return "0000";
					default:
						StringBuilder builder = new StringBuilder(64);
						while (count-- != 0) builder.Append('0');
						return builder.ToString();
				}
			}

			private string FormatToken(System.Globalization.CultureInfo culture, DateTime time, char token, int count)
			{
				System.Globalization.Calendar calendar = culture.DateTimeFormat.Calendar;
				string formatStr = GetFormatString(count);
				int value = 0;

				switch (token)
				{
					case 'Y':
					case 'y':
						value = time.Year - ReferenceDate.Year;
						break;
					case 'H':
						value = ((time.Year - ReferenceDate.Year) * 12 + time.Month - ReferenceDate.Month) / 6;
						break;
					case 'Q':
					case 'q':
						value = ((time.Year - ReferenceDate.Year) * 12 + time.Month - ReferenceDate.Month) / 3;
						break;
					case 'M':
						{
							int yearnum = time.Year - ReferenceDate.Year;
							int months1year = 12;
							value = yearnum * months1year + time.Month - ReferenceDate.Month;
						}
						break;
					case 'W':
					case 'w':
						{
							TimeSpan span = time - ReferenceDate;
							long weekTimeSpan = 7 * TimeSpan.TicksPerDay;
							value = (int)(span.Ticks / weekTimeSpan);
						}
						break;
					case 'D':
					case 'd':
						{
							TimeSpan span = time - ReferenceDate;
							long dateTimeSpan = TimeSpan.TicksPerDay;
							value = (int)(span.Ticks / dateTimeSpan);
						}
						break;
					case 'T':
					case 't':
						{
							TimeSpan span = time - ReferenceDate;
							long halfDayTimeSpan = TimeSpan.TicksPerHour * 12;
							value = (int)(span.Ticks / halfDayTimeSpan);
						}
						break;
					case 'h':
						{
							TimeSpan span = time - ReferenceDate;
							long hourTimeSpan = TimeSpan.TicksPerHour;
							value = (int)(span.Ticks / hourTimeSpan);
						}
						break;
					case 'm':
						{
							TimeSpan span = time - ReferenceDate;
							long minuteTimeSpan = TimeSpan.TicksPerMinute;
							value = (int)(span.Ticks / minuteTimeSpan);
						}
						break;
					case 's':
						{
							TimeSpan span = time - ReferenceDate;
							long secondTimeSpan = TimeSpan.TicksPerSecond;
							value = (int)(span.Ticks / secondTimeSpan);
						}
						break;
					case 'l':
						{
							TimeSpan span = time - ReferenceDate;
							long millisecondTimeSpan = TimeSpan.TicksPerMillisecond;
							value = (int)(span.Ticks / millisecondTimeSpan);
						}
						break;
					default:
						return null;
				}
				return EscapeString(value.ToString(formatStr));
			}

			private static readonly string TOKENS = "yYHqQMWwdDTthmsl";

			protected override string PreFormatDate(string format, DateTime time, System.Globalization.CultureInfo culture)
			{
				int pos = 0;
				StringBuilder builder = new StringBuilder(64);
				int count = 0;
				char cur = '\0';
				bool isEscape = false;
				while (pos < format.Length)
				{
					char c = format[pos++];
					if (count != 0)
					{
						if (cur == c)
						{
							count++;
							continue;
						}
						string str = FormatToken(culture, time, cur, count);
						if (str != null) builder.Append(str);
						count = 0;
						isEscape = false;
					}

					if (isEscape)
					{
						if (TOKENS.IndexOf(c) != -1)
						{
							cur = c;
							count = 1;
						}
					}
					else
					{
						isEscape = c == '#';
						if (!isEscape) builder.Append(c);
					}
				}
				if (count != 0)
				{
					string str = FormatToken(culture, time, cur, count);
					if (str != null) builder.Append(str);
				}
				return builder.ToString();
			}
			private TimeScale _timeScale;
		}

		#endregion

		/// <summary> Creates a timescale.
		/// </summary>
		/// <seealso cref="TimeScale.Rows"/>
		public TimeScale() : base(null)
		{
			base.SetStyle(ControlStyles.Selectable, false);
			base.SetStyle(ControlStyles.FixedHeight, true);
			_rows = new TimeScaleRowCollection(this);
			_firstVisibleTime = this.TimeLine.FirstVisibleTime;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Rows != null)
				{
					foreach (TimeScaleRow row in Rows)
					{
						row.Dispose();
					}
				}
			}
			base.Dispose(disposing);
		}
		#region Initialization

		public override void BeginInit()
		{
			base.BeginInit();
			if (_rows != null)
			{
				Rows.Clear();
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			if (IsHandleCreated)
				OnAdjustRows(EventArgs.Empty);
		}

		#endregion

		#region OwnerDraw Handling

		/// <summary> Indicates whether the custom drawing is enabled for the 
		/// <see cref="PrineNex.Common.Gantt.Windows.Forms.TimeScale"/> control.
		/// </summary>
		/// <value>The default value is false.</value>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Indicates if the user will handle the painting of rows.")]
		[Localizable(true)]
		public bool OwnerDraw
		{
			get { return _ownerDraw; }
			set
			{
				if (_ownerDraw != value)
				{
					_ownerDraw = value;
					InternalInvalidate();
				}
			}
		}

		#endregion

		#region Custom formating

		/// <summary> Indicates the format provider that should be used to format time.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFormatProvider FormatInfo
		{
			get
			{
				if (_formatInfo == null)
					_formatInfo = new TimeScaleDateTimeFormatInfo(this);
				return _formatInfo;
			}
			set
			{
				if (_formatInfo == null || !_formatInfo.Equals(value))
				{
					TimeScaleDateTimeFormatInfo instance = _formatInfo as TimeScaleDateTimeFormatInfo;
					if (instance != null) instance.SetTimeScale(null);
					_formatInfo = value;
					if (_rows != null) _rows.InvalidateDateTextCaches();
					InternalInvalidate();
				}
			}

		}

		#endregion

		public override DateTime FirstVisibleTime
		{
			set
			{
				if (_panning && !InstantTimeScrolling)
				{
					_firstVisibleTime = value;
					Refresh();
				}
				else
					base.FirstVisibleTime = value;
			}
			get
			{
				if (_panning && !InstantTimeScrolling)
					return _firstVisibleTime;
				else
					return base.FirstVisibleTime;
			}
		}

		#region Properties

		#region Rows Handling

		/// <summary> Indicates whether scrolling is instantaneous or delayed
		/// until the user stops the interaction.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether scrolling is instantaneous or delayed until the user stops the interaction.")]
		[Localizable(true)]
		public virtual bool InstantTimeScrolling
		{
			get { return _instantTimeScrolling; }
			set { _instantTimeScrolling = value; }
		}

		private bool _instantTimeScrolling = true;

		/// <summary> The collection that manages the rows of the time scale.
		/// </summary>
		[Category("Appearance")]
		[Description("The collection of rows of the time scale.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("PrineNex.Common.Gantt.Windows.Forms.Design.TimeScaleRowCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
		[MergableProperty(false)]
		[ReadOnly(true)]
		public TimeScaleRowCollection Rows
		{
			get { return _rows; }
		}

		internal bool ShouldSerializeRows()
		{
			return _rowPolicy == TimeScaleRowPolicy.Manual;
		}

		#endregion

		/// <summary> The color used to draw the time scale ticks.
		/// </summary>
		[Category("Colors")]
		[Description("The color of the ticks.")]
		[AmbientValue(typeof(Color), "")]
		public Color TickColor
		{
			get
			{
				if (!_tickColor.IsEmpty) return _tickColor;
				else return ForeColor;
			}
			set
			{
				if (_tickColor != value)
				{
					_tickColor = value;
					InternalInvalidate();
				}
			}
		}

		private bool ShouldSerializeTickColor()
		{
			return !_tickColor.IsEmpty;
		}

		private Color _tickColor = Color.Empty;

		#region FlatStyle Handling

		/// <summary> Indicates how the separators will be drawn.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(FlatStyle.Standard)]
		[Description("The drawing mode for separators.")]
		[Localizable(true)]
		public FlatStyle FlatStyle
		{
			get
			{
				return _flatStyle;
			}
			set
			{
				if (this._flatStyle != value)
				{
					this._flatStyle = value;
					AdjustHeight();
					InternalInvalidate();
				}
			}
		}

		private bool FlatMode
		{
			get { return _flatStyle == FlatStyle.Flat || _flatStyle == FlatStyle.Popup; }
		}

		#endregion

		#region Interactivity

		/// <summary> Indicates whether the user can modify the zoom level
		/// with the mouse pointer.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether the user can modify the zoom level with the mouse pointer.")]
		[Localizable(true)]
		public bool CanZoom
		{
			get { return _canZoom; }
			set { _canZoom = value; }
		}

		/// <summary> Indicates whether the user can pan the time scale
		/// with the mouse pointer.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether the user can pan the time scale with the mouse pointer.")]
		[Localizable(true)]
		public bool CanPan
		{
			get { return _canPan; }
			set { _canPan = value; }
		}

		#endregion

		#region RowPolicy Properties
		/// <summary> The policy used to handle the time scale rows.
		/// </summary>
		/// <seealso cref="TimeScaleRowPolicy"></seealso>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		[DefaultValue(TimeScaleRowPolicy.TwoRows)]
		[Description("The policy used to handle the time scale rows.")]
		public TimeScaleRowPolicy RowPolicy
		{
			get { return _rowPolicy; }
			set
			{
				if (_rowPolicy != value)
				{
					_rowPolicy = value;
					if (!IsInitializing)
					{
						if (_rows != null)
						{
							var rows = new TimeScaleRow[Rows.Count];
							Rows.CopyTo(rows, 0);
							Rows.Clear();
							foreach (TimeScaleRow removedRow in rows)
							{
								if (removedRow.Site != null)
								{
									removedRow.Dispose();
								}
							}
						}
					}
					OnRowPolicyChanged();
				}
			}
		}

		protected virtual void OnRowPolicyChanged()
		{
			OnAdjustRows(EventArgs.Empty);
		}

		#endregion

		#region Dimension Handling

		/// <summary> Indicates whether the control adapts its height to
		/// the font height of its rows.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether the control automatically adjusts its height to the font height.")]
		[Browsable(true)]
		public override bool AutoSize
		{
			get { return _autoSize; }
			set
			{
				if (value != _autoSize)
				{
					_autoSize = value;
					AdjustHeight();
					SetStyle(ControlStyles.FixedHeight, value);
					OnAutoSizeChanged(EventArgs.Empty);
				}
			}
		}

		private void AdjustHeight()
		{
			if (IsInitializing)
				return;
			_validPreferredHeight = false;
			if (_autoSize && Height != PreferredHeight)
				Height = PreferredHeight;
		}

		private int SeparatorSize
		{
			get
			{
				if (!_paintTicks)
					return 0;
				if (!FlatMode)
					return 2;
				return 1;
			}
		}

		private int GetFixedHeightOffset(int rowCount)
		{
			int offset = TimeMargins.Top + TimeMargins.Bottom;
			int borderSpacing = SystemInformation.BorderSize.Height;
			switch (BorderStyle)
			{
				case BorderStyle.FixedSingle:
					offset += borderSpacing * 2;
					break;
				case BorderStyle.Fixed3D:
					offset += borderSpacing * 4;
					break;
			}
			if (rowCount > 0)
			{
				int sep = SeparatorSize;
				offset += rowCount * (_RowMargin * 2 + sep) - sep;
			}
			return offset;
		}

		private int FixedHeightOffset
		{
			get
			{
				return GetFixedHeightOffset(Rows.Count);
			}
		}

		/// <summary> The height computed from texts and time scale rows metrics.
		/// </summary>
		public int PreferredHeight
		{
			get
			{
				if (!_validPreferredHeight)
				{
					int rowsHeights = FixedHeightOffset;
					foreach (TimeScaleRow row in _rows)
					{
						Font rowFont = row.TextFont;
						int fontHeight = (object)rowFont == (object)Font ? FontHeight : (int)rowFont.GetHeight();
						rowsHeights += fontHeight;
					}
					_preferredHeight = rowsHeights;
					_validPreferredHeight = true;
				}
				return _preferredHeight;
			}
		}

		private int _preferredHeight;

		private bool _validPreferredHeight;

		protected override void OnReferenceDateChanged(EventArgs e)
		{
			if (_rows != null)
				_rows.InvalidateDateTextCaches();
			base.OnReferenceDateChanged(e);
		}

		protected override void OnTimeRectangleChanged(EventArgs e)
		{
			base.OnTimeRectangleChanged(e);
			AdjustHeight();
		}

		#endregion

		#region Tick Handling

		/// <summary> Indicates whether the ticks are drawn.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Indicates whether the separators should be drawn.")]
		[Localizable(true)]
		public bool PaintTicks
		{
			get
			{
				return _paintTicks;
			}
			set
			{
				if (_paintTicks != value)
				{
					_paintTicks = value;
					AdjustHeight();
					InternalInvalidate();
				}
			}
		}

		private bool _autoSize = true;
		private bool _paintTicks = true;

		#endregion

		#region Behavior

		/// <summary>
		/// Specifies if the text rendering should be compatible with old version of
		/// Gantt for .NET
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
		public bool UseCompatibleTextRendering
		{
			get
			{
				if (IsPrinting()) return true;
				if (_useCompatibleTextRendering == -1)
					return DrawUtil.UseCompatibleTextRenderingDefault;
				return _useCompatibleTextRendering == 1;
			}
			set
			{
				if (UseCompatibleTextRendering != value)
				{
					_useCompatibleTextRendering = value ? 1 : 0;
					Invalidate();
				}
			}
		}

		private int _useCompatibleTextRendering = -1;

		#endregion

		#endregion

		#region Geometry

		/// <summary> Retrieves the row at the specified position, in widget coordinate system.
		/// </summary>
		public TimeScaleRow PositionToRow(int y)
		{
			Rectangle bounds = TimeRectangle;
			if (y < bounds.Y || y > bounds.Bottom)
				return null;

			int rowCount = Rows.Count;
			if (rowCount == 0)
				return null;

			int requiredHeight = PreferredHeight - FixedHeightOffset;
			float factor = (float)(Height - FixedHeightOffset) / requiredHeight;

			int sep = SeparatorSize;
			RectangleF rowBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, 0);
			TimeScaleRow lastRow = _rows[rowCount - 1];
			Font defaultFont = Font;
			int rowIndex = 0;

			while (rowBounds.Y <= y && rowIndex < rowCount)
			{
				TimeScaleRow row = Rows[rowIndex++];
				Font rowFont = row.TextFont;
				int fontHeight = (object)rowFont == (object)defaultFont ? FontHeight : (int)rowFont.GetHeight();
				rowBounds.Height = fontHeight * factor + _RowMargin * 2;
				if (y >= rowBounds.Y && y <= rowBounds.Bottom)
					return row;
				rowBounds.Y += rowBounds.Height;
				if (_paintTicks && row != lastRow)
					rowBounds.Y += sep;
			}

			return null;
		}

		/// <summary> Computes the preferred size.
		/// </summary>
		/// <seealso cref="Control.DefaultSize"></seealso>
		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				return new Size(400, 30);
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			OnAdjustRows(EventArgs.Empty);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height,
			BoundsSpecified specified)
		{
			if (!IsInitializing && _autoSize && height != Height)
				height = PreferredHeight;
			base.SetBoundsCore(x, y, width, height, specified);
		}

		#endregion

		#region Painting

		/// <summary> Prints the time scale rows in the specified bounds. 
		/// </summary>
		public virtual void Print(PrintPageEventArgs pe, TimePrintContext context, RectangleF bounds)
		{
			Graphics g = pe.Graphics;
			Rectangle rectangle = Rectangle.Round(bounds);

			try
			{
				PrintingContext = new TimeControl.PrintContext(context, rectangle, _rows.Count);
				if (Rows.Count == 0)
					PaintEmptyTimeScale(g);
				else
					PaintRows(g);
				PaintBorders(g);
			}
			finally
			{
				PrintingContext = null;
			}
		}

		/// <summary> Paint event handler.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaintBackground(pe);
#if !PocketPC
			if (FlatStyle == FlatStyle.System)
			{
				VisualStyleElement element = VisualStyleElement.Header.Item.Normal;
				if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(element))
				{
					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(pe.Graphics, TimeRectangle);
				}
			}
#endif
		}

		private void PaintBorders(Graphics g)
		{
			if (FlatMode)
				return;
			if (IsPrinting())
			{
				using (Pen borderPen = new Pen(ControlPaint.ContrastControlDark))
				{
					g.DrawRectangle(borderPen, TimeRectangle);
				}
			}
			else
			{
				Rectangle borderRect = TimeRectangle;
				ControlPaint.DrawBorder(g, borderRect, SystemColors.ActiveBorder,
					ButtonBorderStyle.Solid);
			}

		}

		/// <summary> Paint event handler.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (Rows.Count == 0)
				PaintEmptyTimeScale(e.Graphics);
			else
			{
				PaintRows(e.Graphics);

				if (_zooming && _zoomInInterval.Duration > TimeSpan.Zero)
					PaintZoomInInterval(e.Graphics);

				PaintBorders(e.Graphics);
			}
			base.OnPaint(e);
		}

		private Brush CreateZoomInBrush()
		{
			GenericColor bkgcolor = GenericColor.FromColor(BackColor);
			float luminance = bkgcolor.GetColorComponent(ColorComponentType.Luminance);
			if (luminance == 0f) luminance = 1f;
			if (luminance > 0.5)
				bkgcolor = bkgcolor.SetColorComponent(ColorComponentType.Luminance, (float)(luminance * 0.33));
			else
				bkgcolor = bkgcolor.SetColorComponent(ColorComponentType.Luminance, Math.Min(luminance * 3, 1));

			return new SolidBrush(Color.FromArgb(50, bkgcolor.ToColor()));
		}

		/// <summary> Draws the visual feedback associated to the interval the user is zooming in.
		/// </summary>
		protected virtual void PaintZoomInInterval(Graphics g)
		{
			RectangleF rectangle = this.GetIntervalBounds(_zoomInInterval);
			if (!rectangle.IsEmpty)
			{
				if (_zoomInBrush == null)
					_zoomInBrush = CreateZoomInBrush();
				g.FillRectangle(_zoomInBrush, rectangle);
			}
		}

		/// <summary> Paints a separator. 
		/// </summary>
		protected virtual void PaintSeparator(Graphics g, Pen pen, PointF pos, float width)
		{
			if (FlatMode)
			{
				g.DrawLine(pen, pos.X, pos.Y, pos.X + width, pos.Y);
			}
			else
			{
				pos.X += 1;
				width -= 3;
				if (width < 0) width = 0;
				VisualStyleElement element = VisualStyleElement.ToolBar.SeparatorVertical.Normal;
				if (!IsPrinting() && _flatStyle == FlatStyle.System
					 && Application.RenderWithVisualStyles
					 && VisualStyleRenderer.IsElementDefined(element))
				{
					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(g, new Rectangle((int)pos.X, (int)pos.Y - 1, (int)width, 3));
					return;
				}
				using (Pen borderPen = new Pen(ControlPaint.ContrastControlDark))
				{
					g.DrawLine(borderPen, pos.X, pos.Y, pos.X + width, pos.Y);
				}
				Pen lightPen = System.Drawing.SystemPens.ControlLightLight;
				g.DrawLine(lightPen, pos.X, pos.Y + 1, pos.X + width, pos.Y + 1);
			}
		}

		#region Painting

		private void PaintEmptyTimeScale(Graphics g)
		{
			if (DesignMode)
			{
				TextRenderer.DrawText(g, "TimeScale does not contain any visible row !",
					Font, TimeRectangle, ForeColor,
				  TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}

		/// <summary> Paints the time scale rows. You can overide it to draw rows in your own style/way
		/// if the <see cref="TimeScale.OwnerDraw"/> property is set to true.
		///  
		/// </summary>
		///<seealso cref="TimeScale.OwnerDraw"></seealso>   
		protected virtual void PaintRows(Graphics g)
		{
			Rectangle bounds = TimeRectangle;
			int rowCount = Rows.Count;
			Region oldClip = g.Clip;
			g.IntersectClip(bounds);
			Pen sepPen = new Pen(TickColor);
			try
			{
				int requiredHeight = PreferredHeight - FixedHeightOffset;
				float factor = (float)(Height - FixedHeightOffset) / requiredHeight;

				int sep = SeparatorSize;
				RectangleF rowBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, 0);
				Font defaultFont = Font;
				TimeScaleRow lastRow = _rows[rowCount - 1];
				foreach (TimeScaleRow row in _rows)
				{
					Font rowFont = row.TextFont;
					int fontHeight = (object)rowFont == (object)defaultFont ? FontHeight : (int)rowFont.GetHeight();
					rowBounds.Height = fontHeight * factor + _RowMargin * 2;
					if (OwnerDraw)
					{
						_ownerDrawArgs.Initialize(g, row, rowBounds);
						OnDrawRow(_ownerDrawArgs);
						_ownerDrawArgs.Clean();
					}
					else
						row.Paint(g, rowBounds);
					rowBounds.Y += rowBounds.Height;
					if (_paintTicks && row != lastRow)
					{
						PaintSeparator(g, sepPen, new PointF(rowBounds.X, rowBounds.Y), rowBounds.Width);
						rowBounds.Y += sep;
					}
				}
			}
			finally
			{
				sepPen.Dispose();
				g.Clip = oldClip;
			}
		}

		#endregion
		#endregion

		#region Events Handlers

		private void StartPanning()
		{
			_panning = true;
			if (!InstantTimeScrolling)
				_firstVisibleTime = TimeLine.FirstVisibleTime;
		}

		private void EndPanning()
		{
			_panning = false;
			if (!InstantTimeScrolling)
				TimeLine.FirstVisibleTime = _firstVisibleTime;

		}

		internal void OnImageClick(Point pt)
		{
			Rectangle bounds = TimeRectangle;
			if (bounds.Contains(pt))
			{
				DateTime time = GetTime(pt.X);
				long date = time.Ticks - VisibleDuration.Ticks / 2;
				if (date > 0)
					FirstVisibleTime = new DateTime(date);
				else
					FirstVisibleTime = DateTime.MinValue;
			}
		}

		private bool InInteraction
		{
			get { return _panning || _zooming; }
		}

		protected override void WndProc(ref Message m)
		{
#if !PocketPC // Windows Mobile does not have system messages like these
			if (m.Msg == 0x1F)
			{
				if (InInteraction)
				{
					StopInteraction(false);
					InternalInvalidate();
				}

				_cancelInteraction = true;
			}
			else if (m.Msg == 0x7B)
			{
				if (InInteraction)
					return;
			}
#endif
			base.WndProc(ref m);
		}

		bool _cancelInteraction;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_cancelInteraction = false;
			base.OnMouseDown(e);
			if (_cancelInteraction)
				return;
			Rectangle bounds = TimeRectangle;
			if (e.Button == MouseButtons.Left && bounds.Contains(e.X, e.Y))
			{
				_posDown = e.X;
				_posCur = _posDown;
				_timeDown = FirstVisibleTime;
				if (Control.ModifierKeys == Keys.None)
				{
					if (CanZoom && e.Clicks == 2)
					{
						TimeScaleRow row = PositionToRow(e.Y);
						if (row != null)
						{
							// Click in a row
							_zooming = true;
							DateTime targetTime = GetTime(e.X);
							ITimeSampler sampler = row.GetTimeSampler();
							DateTime preTime = sampler.GetPreviousTime(targetTime);
							DateTime postTime = sampler.GetNextTime(preTime); ;
							if (sampler is IDisposable) ((IDisposable)sampler).Dispose();
							if (postTime > preTime)
								SetTimeInterval(preTime, postTime, true);
							_zooming = false;
							return;
						}
					}
					else if (CanPan)
					{
						StartPanning();
						_oldCursor = Cursor;
						_oldAdjusting = TimeLine.Adjusting;
						TimeLine.Adjusting = true;
						Cursor = Cursors.Hand;
						return;
					}
				}
				else if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					if (CanZoom)
					{
						_zooming = true;
						_oldCursor = Cursor;
						Cursor = Cursors.Hand;
						DateTime timeDown = GetTime(_posDown);
						_zoomInInterval = new DateTimeInterval(timeDown, timeDown);
						return;
					}
				}
				else if ((Control.ModifierKeys & Keys.Shift) != 0)
				{
					if (CanZoom && e.Clicks == 2)
					{
						_zooming = true;
						ZoomOut();
						_zooming = false;
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_panning)
			{
				double delta = _posDown - e.X;
				if (RightToLeft == RightToLeft.Yes)
					delta = -delta;

				FirstVisibleTime = GetTime(_timeDown, delta);
			}
			else if (_zooming)
			{
				_posCur = e.X;

				DateTime timeDown = GetTime(_posDown);

				if (timeDown < FirstVisibleTime)
					timeDown = FirstVisibleTime;

				DateTime timeCur = GetTime(_posCur);

				DateTime lastTime = LastVisibleTime;

				if (timeCur > lastTime)
					timeCur = lastTime;

				_zoomInInterval = new DateTimeInterval(timeDown, timeCur);
				InternalInvalidate();
				if (CanInvalidate)
					Update();
			}
		}

		#endregion

		#region Methods

		private void StopInteraction()
		{
			StopInteraction(true);
		}

		private void StopInteraction(bool validate)
		{
			if (_panning || _zooming)
			{
				Cursor = _oldCursor;
				_oldCursor = null;
			}

			if (_panning)
			{
				EndPanning();
				TimeLine.Adjusting = _oldAdjusting;
			}
			else if (_zooming)
			{
				_zooming = false;
				if (_zoomInBrush != null)
				{
					_zoomInBrush.Dispose();
					_zoomInBrush = null;
				}
				if (validate)
				{
					DateTimeInterval oldVisInterval = VisibleTimeInterval;
					if (_zoomInInterval.Duration > TimeSpan.Zero)
						SetTimeInterval(_zoomInInterval.Start, _zoomInInterval.End, true);
					if (VisibleTimeInterval == oldVisInterval)
						// Handle the case where the actual visible time interval is the same
						// than the one that existed before the zoom-in attempt
						InternalInvalidate();
				}
				_zoomInInterval = DateTimeInterval.Empty;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				StopInteraction();
			}
		}

		#endregion

		#region Fields

		private TimeScaleRowPolicy _rowPolicy = TimeScaleRowPolicy.TwoRows;
		private bool _canZoom = true;
		private bool _canPan = true;
		private FlatStyle _flatStyle = FlatStyle.Standard;

		private DrawTimeScaleRowEventArgs _ownerDrawArgs = new DrawTimeScaleRowEventArgs();

		#endregion

	}
}
