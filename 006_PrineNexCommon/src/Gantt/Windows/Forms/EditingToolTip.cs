/*
 * Keeps one shared borderless window that shows the activity name and the edited from/to values
 * near the pointer while an interval is dragged or resized. The static ShowToolTip overloads
 * create the instance lazily, record the owner control, edited object, style, action and interval,
 * size and place the window, then start a timer. The window appears when that timer ticks, or
 * sooner if Update is called while the timer is still pending. Update repaints with new values
 * only while the tip is visible for the same owner. HideToolTip cancels any pending show and hides
 * the window for that owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using PrineNex.Common.Resources;
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;

using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Util;
using System.Security.Permissions;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Tool tip window showing the time interval of an activity while it is edited.
	/// </summary>
	[ 
		SecurityPermission ( SecurityAction.Assert, Unrestricted=true ),
		UIPermissionAttribute(SecurityAction.Assert, Unrestricted=true)
	]
	internal class EditingToolTip : Form 
	{
		/// <summary>
		/// Shared by every caller and created by the first ShowToolTip or UpdateToolTipPosition
		/// call; the constructor is private, so there is at most one tip at a time.
		/// </summary>
		private static EditingToolTip _Instance = null;
		
		private Timer _timer;
		private Control _sheet;
		/// <summary>
		/// Working area of the screen under the pointer. It is stored as an object so that null can
		/// mean not looked up yet, and it is cleared on hide, so one show keeps the area where it
		/// started.
		/// </summary>
		private object _screen;
		private ActivityBarStyle _style;
		private ActivityBarStyle.EditAction _action;
		private object _editedObject;
		private bool _showDates;
		private DateTimeInterval _interval;
		/// <summary>
		/// Interval at show time, compared with == against _interval. While they are equal, the
		/// text paints grey for an existing activity and sizing uses the bold font.
		/// </summary>
		private DateTimeInterval _initialInterval;
		/// <summary>
		/// Its X is reused by UpdateTooltipBounds(int), so vertical moves keep the horizontal
		/// anchor of the first show.
		/// </summary>
		private Point _initialPoint;

		private static readonly string _startLabel;
		private static readonly string _endLabel;
		private static readonly string _createLabel;
		private static readonly string _durationLabel;
		private static readonly string _dateFormat;
		private static readonly Font _boldFont;
		/// <summary>
		/// Labels are read from resources once; the start, end and duration labels get a trailing
		/// colon so a value can follow them on the same row.
		/// </summary>
		static EditingToolTip()
		{
			_createLabel = IQResourceManager.StringResources.GetString( "EditingToolTip.createTask" );
			_startLabel = IQResourceManager.StringResources.GetString( "startTime" )+":";
			_endLabel = IQResourceManager.StringResources.GetString( "endTime" ) + ":";
			_durationLabel = IQResourceManager.StringResources.GetString( "duration" )+":";
			_dateFormat = IQResourceManager.StringResources.GetString ( "EditingToolTip.DateFormat" );
			_boldFont = new Font( Control.DefaultFont, FontStyle.Bold );
		}

		protected override CreateParams CreateParams 
		{
			get 
			{
				CreateParams cp = base.CreateParams;
				if ( DrawUtil.UseDropShadows ) 
				{
					cp.ClassStyle |= 0x20000; // SHADOW 
				}
				return cp;
			}
		}
		
		/// <summary>
		/// The form is not selectable and is later shown with SW_SHOWNA, so it should appear
		/// without taking activation from the control being edited.
		/// </summary>
		private EditingToolTip()
		{
			ShowInTaskbar = false;
			SetStyle( ControlStyles.Selectable, false );
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);

			this.FormBorderStyle = FormBorderStyle.None;
			this.BackColor = Color.White;
            this.ForeColor = System.Drawing.SystemColors.InfoText;
			this.StartPosition = FormStartPosition.Manual;
		}

		internal static void ShowToolTip( Control owner, object obj, Point p, ActivityBarStyle.EditAction action, DateTimeInterval interval )
		{
			ShowToolTip( owner, obj, p, action, interval, true );
		}

		internal static void ShowToolTip( Control owner, object obj, Point p, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool showdates)
		{
			if ( _Instance == null ) 
			{
				_Instance = new EditingToolTip();
			}
			// These overloads pass a null style, so FromLabel and ToLabel fall back to the start
			// and end labels and the end value is painted as the raw interval end.
			_Instance.ShowTooltipInternal( obj, owner, p, null, action, interval, showdates );
		}

		/// <summary>
		/// Moves the tip to a new Y while keeping the first X; nothing happens until a show has
		/// recorded an owner control.
		/// </summary>
		internal static void UpdateToolTipPosition(int y)
		{
			if (_Instance == null)
			{
				_Instance = new EditingToolTip();
			}
			_Instance.UpdateTooltipBounds(y);
		}

		internal static void ShowToolTip( Control owner, object obj, Point p, ActivityBarStyle style, ActivityBarStyle.EditAction action, DateTimeInterval interval )
		{
			ShowToolTip( owner, obj, p, style, action, interval, true);
		}

		internal static void ShowToolTip( Control owner, object obj, Point p, ActivityBarStyle style, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool showdates)
		{
			if ( _Instance == null ) 
			{
				_Instance = new EditingToolTip();
			}
			_Instance.ShowTooltipInternal( obj, owner, p, style, action, interval, showdates );
		}


		/// <summary>
		/// Both intervals get the same value, so painting starts in the unchanged state. Bounds are
		/// computed before the timer starts so the window is already placed when it appears.
		/// </summary>
		private void ShowTooltipInternal( object obj, Control owner, Point p, ActivityBarStyle style, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool showdates )
		{
			_editedObject = obj;
            _sheet = owner;
			_style = style;
			_action = action;
			_interval = interval;
			_initialInterval = interval;
			_initialPoint = p;
			_showDates = showdates;
			UpdateTooltipBounds( p );
			StartTimer();
        }

		/// <summary>
		/// Any earlier timer is disposed first, so at most one show is pending; the delay equals
		/// the system double-click time.
		/// </summary>
		private void StartTimer()
		{
			StopTimer();
			_timer = new Timer();
			_timer.Interval = SystemInformation.DoubleClickTime;
			_timer.Tick += new EventHandler(OnTimerTick);
			_timer.Start();
		}

		private void StopTimer()
		{
			if ( _timer != null ) 
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}
		}

        /// <summary>
        /// Stopping the timer makes the tick fire once. SW_SHOWNA shows the window without
        /// activating it.
        /// </summary>
        private void ShowToolTip()
        {
            this.OnSystemColorsChanged( EventArgs.Empty );
			StopTimer();
			if ( ! this.Visible ) 
			{
				UnsafeNativeMethods.ShowWindow( this.Handle, UnsafeNativeMethods.SW_SHOWNA );
			}
			this.Update();
        }

		private void OnTimerTick(object sender, EventArgs e)
		{
			ShowToolTip();
		}

        internal static void Update( Control sheet, ActivityBarStyle.EditAction action, DateTimeInterval interval)
		{
			Update( sheet, action, interval, true );
		}

		internal static void Update( Control sheet, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool showdates )
		{
			if ( _Instance != null ) 
			{
				_Instance.UpdateInternal( sheet, action, interval, showdates );
			}
		}

        /// <summary>
        /// A pending timer means the tip is not shown yet; an update forces it up at once. New
        /// values are then applied only if the tip belongs to this sheet, so calls from other
        /// controls are ignored.
        /// </summary>
        private void UpdateInternal( Control sheet, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool dates)
        {
			// Should display
			if ( _timer != null ) 
			{
                this.ShowToolTip();
			}

			// only update if visible
			if ( IsVisible ( sheet ) ) 
			{
				_showDates = dates;
				_interval = interval;
				_action = action;
				Invalidate();
				Update();
			}
		}

		/// <summary>
		/// Picks the format by runtime type. Doubles and floats are treated as fractions and
		/// integer and decimal types as hundredths, both shown as a percent with no decimals: int
		/// 45 becomes 0.45, shown as 45 % in the current culture. Any other type uses ToString.
		/// </summary>
		private string ConvertToString( object value )
		{
			if ( value is DateTime ) 
			{
				return ((DateTime)value).ToShortDateTimeString();
			}
			else if ( value is TimeSpan ) 
			{
				return string.Format( ExtendedTimeSpanFormatInfo.GetInstance( CultureInfo.CurrentCulture ), "{0:G}", (TimeSpan)value );
			}
			double val;
			if ( value is double ) 
			{
				val = (double)value;
			}
			else if ( value is float )
			{
				val = (float)value;
			}
            else if (value is Decimal)
            {
				val = (double )(decimal)value / 100;
			}
			else if ( value is long )
			{
				val = (long)value / 100.0;
			}
			else if ( value is int )
			{
				val = (int)value / 100.0;
			}
			else if ( value is short ) 
			{
				val = (short)value / 100.0;
			}
			else
			{
				return value.ToString();
			}
			return string.Format( CultureInfo.CurrentCulture, "{0:p0}", val );
		}
		
		private string ToolTipTitle
		{
			get 
			{
				// A reservation shows its activity's name; when no activity is found, the create
				// label is shown instead.
				IActivity act = _editedObject is IReservation ? ((IReservation)_editedObject).Activity : (IActivity)_editedObject;
				if ( act != null )
				{
					return act.Name;
				}
				return _createLabel;
			}
		}

		/// <summary>
		/// Only StartTime, EndTime and Duration are translated; any other property name is shown as
		/// is.
		/// </summary>
		private string GetPropertyNameTranslation( string propertyName )
		{
			switch ( propertyName )
			{
				case "StartTime":
					return _startLabel;
				case "EndTime":
					return _endLabel;
				case "Duration":
					return _durationLabel;
				default:
					return propertyName;
			}
		}

		private string FromLabel
		{
			get 
			{
				if ( _style != null ) 
				{
					return GetPropertyNameTranslation( _style.FromProperty );
				}
				return _startLabel;
			}
		}
		private string ToLabel
		{
			get 
			{
				if ( _style != null ) 
				{
					return GetPropertyNameTranslation( _style.ToProperty );
				}
				return _endLabel;
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			IActivity act = _editedObject is IReservation ? ((IReservation)_editedObject).Activity : (IActivity)_editedObject;

			Font font = Control.DefaultFont;

			// The text is grey while an existing activity's interval is still unchanged, otherwise
			// the info-text colour. A new brush is made for each paint and disposed in finally.
			Brush brush = ( act != null && _initialInterval == _interval ) ? new  SolidBrush ( Color.FromArgb(160,160,160) ) : new SolidBrush( SystemColors.InfoText );
			Rectangle rect = this.ClientRectangle;
			Graphics g = e.Graphics;

			// The border is shrunk by one pixel so its right and bottom edges fall inside the
			// client area.
			rect.Width = rect.Width - 1;
			rect.Height = rect.Height - 1;
			e.Graphics.DrawRectangle ( new Pen( Color.FromArgb( 118, 118, 118 ) ), rect );

			Rectangle actRect = this.ClientRectangle;
			actRect.Inflate( -1, -1 );
			// Each of the three rows (title, from, to) is font height plus 2, which matches the
			// height computed in UpdateTooltipBounds.
			actRect.Height = font.Height + 2;
			bool rtl = _sheet.RightToLeft == RightToLeft.Yes;
			StringFormat format = new StringFormat( StringFormat.GenericTypographic );
			try
			{
				if ( rtl )
				{
					format.FormatFlags = format.FormatFlags | StringFormatFlags.DirectionRightToLeft;
				}
				format.Alignment = StringAlignment.Near;
				format.Trimming = StringTrimming.EllipsisCharacter;
				Rectangle nameRect = actRect;
				nameRect.Inflate ( -5, 0 );
				string name = ToolTipTitle;
				g.DrawString ( name, font, brush, nameRect, format );
				
				// The label is drawn Near and the value Far in the same rectangle, so they sit at
				// opposite ends of the row; the RTL flag mirrors both.
				format.Trimming = StringTrimming.None;
				actRect.Y = actRect.Y + actRect.Height;
				actRect.Inflate( -5, 0 );
				format.Alignment = StringAlignment.Near;
				g.DrawString ( FromLabel, font, brush, actRect, format );
				if ( _showDates ) 
				{
					format.Alignment = StringAlignment.Far;
					DateTime date = _interval.Start;

					g.DrawString ( ConvertToString( date ), font, brush, actRect, format );
				}
				actRect.Y = actRect.Y + actRect.Height;
				format.Alignment = StringAlignment.Near;
				g.DrawString ( ToLabel, font, brush, actRect, format );
				if ( _showDates ) 
				{
					format.Alignment = StringAlignment.Far;
					// With a style, the end value comes from the style for the edited object as an
					// object, and ConvertToString chooses its format by that value's type.
					object end = _style == null ? _interval.End : _style.GetToPropertyValue( _editedObject, _interval.End );
					g.DrawString ( ConvertToString( end ), font, brush, actRect, format );
				}
            }
			finally
			{
				brush.Dispose();
				format.Dispose();
			}
		}
		
		private void UpdateTooltipBounds(int y)
		{
			if ( _sheet == null )
			{
				return;
			}
			UpdateTooltipBounds( new Point( _initialPoint.X, y ) );
		}

		private void UpdateTooltipBounds( Point p )
		{
			Font font = _initialInterval == _interval ? _boldFont : Control.DefaultFont;
			Rectangle bounds;
			// The box is sized and placed in owner client coordinates so that its right edge is at
			// p.X and its bottom is 5 pixels above p.Y. For example, p=(300,200), width 120 and
			// height 51 give (180,144,120,51).
			using (Graphics g = this.CreateGraphics())
			{
				int height = ( (font.Height+2) * 3) + 3;
				// The width is the wider of the two labels, each measured with DateTime.MinValue
				// formatted by the resource date format as a sample date.
				int width = (int)Math.Max( g.MeasureString( FromLabel + DateTime.MinValue.ToString( _dateFormat, CultureInfo.CurrentCulture ), font ).Width,
										   g.MeasureString( ToLabel + DateTime.MinValue.ToString( _dateFormat, CultureInfo.CurrentCulture), font ).Width );

				// Real place
				bounds = new Rectangle( p.X - width, p.Y - height - 5 , width, height );
            }
			// To screen coordinates
			bounds = _sheet.RectangleToScreen( bounds );
			// Know the working area
			if ( _screen == null )
			{
				// Looked up once per show from the current mouse position.
				_screen = UnsafeNativeMethods.GetWorkingArea( Control.MousePosition );
			}
			// Update coordinates to respect working area
			Rectangle wa = (Rectangle)_screen;
			// The top and left edges are clamped first and the right edge last, so when the tip is
			// wider than the area, the right clamp decides X.
			if( bounds.Top < wa.Top ) 
			{
				bounds.Y = wa.Top;
			}
			if( bounds.X < wa.X ) 
			{
				bounds.X = wa.X;
			}
			if( bounds.Right > wa.Right ) 
			{
				bounds.X = wa.Right - bounds.Width; 
			}
			// Update tip location
			Location = new Point( bounds.X, bounds.Y );
			Size = new Size(bounds.Width, bounds.Height );
		}

		internal static void HideToolTip(Control parent)
		{
			if ( _Instance != null ) 
			{
				_Instance.HideTooltipInternal( parent );
			}
		}

		internal static bool IsVisible (Control sheet)
		{
			// True only for the owner the tip was last shown for, so one control cannot update or
			// hide another control's tip.
			return _Instance != null && _Instance._sheet == sheet && _Instance.Visible;
		}
	
		/// <summary>
		/// The timer and cached data are cleared whatever sheet is passed, so a pending show is
		/// cancelled; the window is hidden and detached only for its own owner.
		/// </summary>
		private void HideTooltipInternal( Control sheet ) 
		{
			StopTimer();
			_screen = null;
			_editedObject = null;
			if ( IsVisible( sheet ) ) 
			{
				_sheet = null;
				Hide();
			}
		}
	}
}
