#pragma warning disable 1591

namespace PrineNex.Common.Gantt.Windows.Forms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using Util.Collections;
    using PrineNex.Common.Internal.Expressions;
    using PrineNex.Common.Internal;
    using PrineNex.Common.Internal.Drawing;
    using Gantt.Data;
    using PrineNex.Common.Windows.Forms;
    using System.Windows.Forms;
    using System.Security.Permissions;
    using Printing;

	[Designer("PrineNex.Common.Gantt.Windows.Forms.Design.GanttSheetDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
		typeof (IDesigner))]
	[DefaultProperty("RowController")]
	[SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    [UIPermission(SecurityAction.Assert, Unrestricted = true)]
    public abstract class GanttSheet : 
		TimeControl, 
		IGanttModelProvider
	{
		#region NESTED STUFF

		/// ILUsage:nodoc
		public enum HitTestType
		{
			/// ILUsage:nodoc 
			Activity,

			/// ILUsage:nodoc
			Constraint,

			/// ILUsage:nodoc
			Reservation,

			/// ILUsage:nodoc
			None,

			/// A position on a row holding an activity: the Activity value
			Position = Activity
		}

		/// ILUsage:nodoc
		public struct HitTestInfo
		{
			/// ILUsage:nodoc
			public ActivityBarStyle.HitTestInfo StyleInfo
            {
                get { return styleInfo; }
			}

			/// ILUsage:nodoc
			public HitTestType Type
            {
                get { return type; }
			}

			/// ILUsage:nodoc
			public IActivity Activity
			{
				// Each object accessor returns null unless the hit type matches.
				get
				{
					if (type != HitTestType.Activity) return null;
					return activity;
				}
			}

			/// ILUsage:nodoc
			public IReservation Reservation
			{
				get
				{
					if (type != HitTestType.Reservation) return null;
					return reservation;
				}
			}

			/// ILUsage:nodoc
			public IConstraint Constraint
			{
				get
				{
					if (type != HitTestType.Constraint) return null;
					return constraint;
				}
			}

			/// ILUsage:nodoc
			public int Row
            {
                get { return rowIndex; }
			}

			/// ILUsage:nodoc
			public DateTime Date
            {
                get { return date; }
			}

			internal IActivity activity;
			internal IReservation reservation;
			internal IConstraint constraint;
			internal HitTestType type;
			internal int rowIndex;
			internal DateTime date;
			internal ActivityBarStyle.HitTestInfo styleInfo;
		}

		/// <summary>
		/// Printing always starts at row 0, and the width is the print rectangle's width.
		/// </summary>
		internal class GanttSheetPrintContext : PrintContext
		{
			public GanttSheetPrintContext(TimePrintContext timeContext, RectangleF clientRect, int rowCount) 
				: base(timeContext, Rectangle.Round(clientRect), rowCount)
			{
			}

			public int Width
			{
				get { return ClientRect.Width; }
			}

			public int FirstVisibleRow
			{
				get { return 0; }
			}
		}

		#region Rows

		/// <summary>
		/// position holds the row's top offset in pixels from the first row. It is maintained by
		/// RecomputeRowPositions.
		/// </summary>
		internal class GanttSheetRow
		{
			public GanttSheetRow(GanttSheet sheet, int height, object node)
			{
				this.sheet = sheet;
				this.node = node;
				this.height = height;
			}

			/// <summary>
			/// Gets/Sets the height of the current instance.
			/// </summary>
			public int Height
			{
				get { return height; }
				set
				{
					// The change hook fires only when the height actually changes.
					if (value != height)
					{
						height = value;
						OnRowHeightChanged();
					}
				}
			}

			protected virtual void OnRowHeightChanged()
			{
			}

            public object node;
            public GanttSheet sheet;
            public int position;
			private int height;
		}

		internal class GanttSheetRowCollection : Collection<GanttSheetRow>
		{
			public GanttSheetRowCollection(GanttSheet sheet)
			{
				_sheet = sheet;
			}

			public virtual GanttSheetRow NewInstance(int height, object node)
			{
				return new GanttSheetRow(_sheet, height, node);
			}

			public GanttSheet Sheet
			{
				get { return _sheet; }
			}

			private GanttSheet _sheet;
		}

		#endregion

		#endregion

		#region CURSORS

		private static Cursor GetCursor(string resourceName)
		{
			return new Cursor(
				typeof (GanttSheet).Assembly.GetManifestResourceStream(resourceName)
				);
		}

		/// ILUsage:nodoc
		public static readonly Cursor PercentCursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeAllCursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeEWCursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeECursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeWCursor;

		/// ILUsage:nodoc
		public static readonly Cursor LinkCursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeNSCursor;

		/// ILUsage:nodoc
		public static readonly Cursor SizeNSPlusCursor;

		public static readonly Cursor CrossCursor;

		#endregion

		#region STYLE

		internal const int activityStartDelta = 3;

		internal static string _defaultActivityToolTipFormat;

		#endregion

		#region EVENTS STUFF

		private static readonly object EventVerticalAlignmentChanged = new object();
		private static readonly object EventAutoSizedRows = new object();
		private static readonly object EventBeginInteraction = new object();
		private static readonly object EventEndInteraction = new object();
		private static readonly object EventOwnerDrawChanged = new object();
		private static readonly object EventActivityBarHeightChanged = new object();
		private static readonly object EventAlternatingBackColorChanged = new object();
		private static readonly object EventSelectionBackColorChanged = new object();
		private static readonly object EventSelectionForeColorChanged = new object();
		private static readonly object EventGridLineColorChanged = new object();
		private static readonly object EventGridLineStyleChanged = new object();
		private static readonly object EventMultiSelectChanged = new object();
		private static readonly object EventCanEditActivitiesChanged = new object();
		private static readonly object EventInstantEditingChanged = new object();
		private static readonly object EventActivityToolTipChanged = new object();
		private static readonly object EventShowToolTipsChanged = new object();
		private static readonly object EventEnableStyleToolTipsChanged = new object();
		private static readonly object EventShowEditingToolTipsChanged = new object();
		private static readonly object EventShowSelectedRowsChanged = new object();
		private static readonly object EventVerticalGridToBottomChanged = new object();
		private static readonly object EventMoveCursorChanged = new object();
		private static readonly object EventSizeEastCursorChanged = new object();
		private static readonly object EventSizeWestCursorChanged = new object();

		#endregion

		#region FIELDS

		#region flags

		private const ushort FlagPaintGridToBottom = 0x1;
		private const ushort FlagVScrollBarVisible = 0x2;
		private const ushort FlagHScrollBarVisible = 0x4;
		private const ushort FlagCursorNeedRestore = 0x8;
		private const ushort FlagRightToLeft = 0x10;
		private const ushort FlagTimeRectangleValid = 0x20;
		private const ushort FlagSettingVerticalScrollbarValues = 0x40;
		private const ushort FlagCanEditActivities = 0x80;
		private const ushort FlagInstantEditing = 0x100;
		private const ushort FlagShowTooltips = 0x200;
		private const ushort FlagShowSelectedRows = 0x400;
		private const ushort FlagShowEditingTooltips = 0x800;
		private const ushort FlagMultiSelect = 0x1000;
		private const ushort FlagEnableStyleToolTip = 0x2000;
		private const ushort FlagAutoSizedRows = 0x4000;

		#endregion 

		/// <summary>
		/// -1 means not yet computed or not set. See GetFontHeight and ActivityBarHeight.
		/// </summary>
		private int _fontHeight = -1;
		private int _activityBarHeight = -1;
		private string _activityTooltip;
		private Expression _activityTooltipExpression;
		private ActivityEvaluationContext _activityTooltipContext;

		private IGanttRowController _rowController;
		internal GanttSheetRowCollection _rows;
		private bool _ownerDraw;
		private int _verticalOffset;
		private VScrollBar _vScrollBar;
		private TimeScrollBar _hScrollBar;

		//tooltip
		internal ToolTip _tooltip;
		/// <summary>
		/// The tooltip target is null when no object is being described.
		/// </summary>
		internal HitTestInfo? _tooltipObject;

		//cursors
		private Cursor _restoreCursor;
		private Cursor _moveCursor;
		private Cursor _moveActivityCursor;
		private Cursor _resizeEastCursor;
		private Cursor _resizeWestCursor;
		private Color _gridLineColor;
		private Color _alternatingBackColor;
		private Color _selectionBackColor;
		private Color _selectionForeColor;
		private GridLineStyle _gridLineStyle;

		//Scroll bar stuff
		private ScrollBarVisibility _vScrollBarVisibility;
		private ScrollBarVisibility _hScrollBarVisibility;

		//Bar styles
		private readonly ActivityBarStyleCollection _activityBarStyles;
		private ushort _flags;
		private bool _stylesModified;
		private bool _gridsModified;
		private bool _defaultTimeBounds;
		private ITimeIterator _snapController;
		private TimeUnit _snapUnit;
		private Rectangle _timeRectangle;
		private int _selectionAnchor;
		private Hashtable _stylesCache = new Hashtable();
		private bool _oldAdjusting;
		private bool _refreshingFromRowController;
		private readonly DateIndicatorCollection _timeIndicators;
		private DrawGanttSheetRowEventArgs _ownerDrawArgs = new DrawGanttSheetRowEventArgs();
		private readonly TimeGridCollection _grids;
		private IComponent _designHost;
		/// <summary>
		/// -1 means unset, 0 means false and 1 means true.
		/// </summary>
		private int _useCompatibleTextRendering = -1;
		private StringAlignment _verticalAlignment = StringAlignment.Near;
		private bool _previousVisibleTimeIsValid;
		private DateTime _previousVisibleTime;
		private bool _forgetGridModif;
		private Hashtable _nonEditableActivities = new Hashtable();
		private bool _cancelInteraction;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new instance of <see cref="GanttSheet"/>.
		/// </summary>
		protected GanttSheet() : base((ITimeLine) null)
		{
			// Double-buffered user painting with a redraw on resize.
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true
				);
			SetFlag(FlagRightToLeft, this.RightToLeft == System.Windows.Forms.RightToLeft.Yes);
			SetFlag(FlagCanEditActivities, true);
			SetFlag(FlagInstantEditing, true);
			SetFlag(FlagMultiSelect, true);
			SetFlag(FlagEnableStyleToolTip, true);

			_moveCursor = SizeAllCursor;
			_moveActivityCursor = SizeEWCursor;
			_resizeEastCursor = SizeECursor;
			_resizeWestCursor = SizeWCursor;

			_tooltip = new ToolTip();

			_activityTooltip = _defaultActivityToolTipFormat;
			_activityTooltipExpression = new Expression(_activityTooltip);

			_activityBarStyles = new ActivityBarStyleCollection();
			// The default styles are created before the change handler is attached, and the
			// modified flag is then cleared, so the defaults are not serialized as user changes.
			_activityBarStyles.ListenToStylesModifications = true;
			CreateDefaultBarStyles();
			_activityBarStyles.CollectionChanged += BarStylesChanged;
			_stylesModified = false;

			CreateScrollBars();

			_grids = new TimeGridCollection(this);
			CreateDefaultGrids();
			_gridsModified = false;
			_gridLineStyle = GridLineStyle.Solid;
			InitColors();

			// Null installs the default time range.
			TimeBounds = null;
			SnapUnit = TimeUnit.Hour;
			ShowTooltips = true;
			ShowEditingToolTips = true;
			ShowSelectedRows = true;
			// The indicator collection is created last.
			_timeIndicators = new DateIndicatorCollection(this);
		}

		/// <summary>
		/// Releases the resources used by the control.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Disposing detaches the row controller, unhooks its events and disposes the owned
			// grids, scroll bars and tooltip.
			if (disposing)
			{
				if (_rowController != null)
				{
					IComponent cmp = _rowController as IComponent;
					if (cmp != null)
					{
						cmp.Disposed -= DetachRowController;
					}
					OnGanttRowControllerChanging(null);
					_rowController = null;
				}
				foreach (TimeGrid grid in TimeGrids)
				{
					grid.Dispose();
				}
				if (_vScrollBar != null)
				{
					_vScrollBar.Dispose();
				}
				if (_hScrollBar != null)
				{
					_hScrollBar.Dispose();
				}
				if (_tooltip != null)
				{
					_tooltip.Dispose();
					_tooltip = null;
				}
			}
			base.Dispose(disposing);
		}

		internal void SetDesignHost(IComponent host)
		{
			_designHost = host;
		}

		/// <summary>
		/// Sixteen boolean states packed in one ushort. Each flag constant is a single bit.
		/// </summary>
		private void SetFlag(ushort flag, bool value)
		{
			if (value)
			{
				_flags |= flag;
			}
			else
			{
				_flags = (ushort) (_flags & ~flag);
			}
		}

		private bool GetFlag(ushort flag)
		{
			return (_flags & flag) != 0;
		}

		private void FireEvent(object key, EventArgs e)
		{
			EventHandler handler = (EventHandler) Events[key];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void InitColors()
		{
			_gridLineColor = SystemColors.Control;
			BackColor = SystemColors.Window;
			BackgroundColor = SystemColors.AppWorkspace;
			ForeColor = SystemColors.WindowText;
			_alternatingBackColor = Color.Empty;
			_selectionBackColor = SystemColors.Highlight;
			_selectionForeColor = SystemColors.HighlightText;
		}

		#endregion

		#region Cursors

		/// <summary>
		/// Gets/Sets the cursor displayed to indicate that an activity can be moved.
		/// </summary>
		[Category("Appearance")]
		[Browsable(true)]
		[Description("The cursor displayed to indicate that an activity can be moved.")]
		public Cursor MoveCursor
		{
			get { return _moveCursor; }
			set
			{
				// Setting null throws here, because Equals is called on the new value.
				if (!value.Equals(_moveCursor))
				{
					_moveCursor = value;
					OnMoveCursorChanged(EventArgs.Empty);
				}
			}
		}

		internal bool ShouldSerializeMoveCursor()
		{
			return _moveCursor != SizeAllCursor;
		}

		internal void ResetMoveCursor()
		{
			_moveCursor = SizeAllCursor;
		}

		/// <summary>
		/// Gets/Sets the cursor used to move an activity.
		/// </summary>
		[Category("Appearance")]
		[Browsable(true)]
		[Description("The cursor used to move an activity.")]
		public Cursor MoveActivityCursor
		{
			get { return _moveActivityCursor; }
			set
			{
				if (!value.Equals(_moveActivityCursor))
				{
					_moveActivityCursor = value;
				}
			}
		}

		internal bool ShouldSerializeMoveActivityCursor()
		{
			return _moveActivityCursor != SizeEWCursor;
		}

		internal void ResetMoveActivityCursor()
		{
			_moveActivityCursor = SizeEWCursor;
		}

		/// <summary>
		/// Gets/Sets the cursor used to resize an activity to the east.
		/// </summary>
		[Category("Appearance")]
		[Browsable(true)]
		[Description("The cursor used to resize an activity to the east.")]
		public Cursor SizeEastCursor
		{
			get { return _resizeEastCursor; }
			set
			{
				if (!value.Equals(_resizeEastCursor))
				{
					_resizeEastCursor = value;
					OnSizeEastCursorChanged(EventArgs.Empty);
				}
			}
		}

		internal bool ShouldSerializeSizeEastCursor()
		{
			return _resizeEastCursor != SizeECursor;
		}

		internal void ResetSizeEastCursor()
		{
			_resizeEastCursor = SizeECursor;
		}

		/// <summary>
		/// Gets/Sets the cursor used to resize an activity to the west.
		/// </summary>
		[Category("Appearance")]
		[Browsable(true)]
		[Description("The cursor used to resize an activity to the west.")]
		public Cursor SizeWestCursor
		{
			get { return _resizeWestCursor; }
			set
			{
				if (!value.Equals(_resizeWestCursor))
				{
					_resizeWestCursor = value;
					OnSizeWestCursorChanged(EventArgs.Empty);
				}
			}
		}

		internal bool ShouldSerializeSizeWestCursor()
		{
			return _resizeWestCursor != SizeWCursor;
		}

		internal void ResetSizeWestCursor()
		{
			_resizeWestCursor = SizeWCursor;
		}

		#endregion

		#region Events specific

		/// <summary>
		/// Occurs when the <see cref="MoveCursor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the MoveCursor property is changed on the control.")]
		public event EventHandler MoveCursorChanged
		{
			add { Events.AddHandler(EventMoveCursorChanged, value); }
			remove { Events.RemoveHandler(EventMoveCursorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="MoveCursorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnMoveCursorChanged(EventArgs e)
		{
			FireEvent(EventMoveCursorChanged, e);
		}

		/// <summary>
		/// Occurs when the <see cref="SizeEastCursor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the SizeEastCursor property is changed on the control.")]
		public event EventHandler SizeEastCursorChanged
		{
			add { Events.AddHandler(EventSizeEastCursorChanged, value); }
			remove { Events.RemoveHandler(EventSizeEastCursorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="SizeEastCursorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnSizeEastCursorChanged(EventArgs e)
		{
			FireEvent(EventSizeEastCursorChanged, e);
		}

		/// <summary>
		/// Occurs when the <see cref="SizeWestCursor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the SizeWestCursor property is changed on the control.")]
		public event EventHandler SizeWestCursorChanged
		{
			add { Events.AddHandler(EventSizeWestCursorChanged, value); }
			remove { Events.RemoveHandler(EventSizeWestCursorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="SizeWestCursorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnSizeWestCursorChanged(EventArgs e)
		{
			FireEvent(EventSizeWestCursorChanged, e);
		}

		/// <summary>
		/// Occurs when the <see cref="VerticalGridToBottom"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the VerticalGridToBottom property is changed on the control.")]
		public event EventHandler VerticalGridToBottomChanged
		{
			add { Events.AddHandler(EventVerticalGridToBottomChanged, value); }
			remove { Events.RemoveHandler(EventVerticalGridToBottomChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="VerticalGridToBottomChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnVerticalGridToBottomChanged(EventArgs e)
		{
			FireEvent(EventVerticalGridToBottomChanged, e);
		}

		#endregion

		#region ActivityBarHeight and row heights

		/// <summary>
		/// Gets/Sets the height of activity bars.
		/// </summary>
		/// <remarks>
		/// If this property is set to a negative value, the height of activity bars will be computed
		/// based on the font.
		/// </remarks>
		[AmbientValue(-1)]
		[Category("Layout")]
		[Description("The height of activity bars.")]
		public int ActivityBarHeight
		{
			get
			{
				// A negative stored height means the bar height follows the font height.
				if (_activityBarHeight < 0) return GetFontHeight();
				return _activityBarHeight;
			}
			set
			{
				// The old and new values are compared through the getter, so switching between -1
				// and an explicit value equal to the font height fires no event.
				int old = ActivityBarHeight;
				_activityBarHeight = value;
				if (ActivityBarHeight != old)
				{
					InternalInvalidate();
					OnActivityBarHeightChanged(EventArgs.Empty);
				}
			}
		}

		internal bool ShouldSerializeActivityBarHeight()
		{
			return _activityBarHeight >= 0;
		}

		/// <summary>
		/// Occurs when the <see cref="ActivityBarHeight"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ActivityBarHeight property is changed on the control.")]
		public event EventHandler ActivityBarHeightChanged
		{
			add { Events.AddHandler(EventActivityBarHeightChanged, value); }
			remove { Events.RemoveHandler(EventActivityBarHeightChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="ActivityBarHeightChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnActivityBarHeightChanged(EventArgs e)
		{
			FireEvent(EventActivityBarHeightChanged, e);
			CheckRowSizes();
		}

		#endregion

		#region UseCompatibleTextRendering

		/// <summary>
		/// Gets/Sets a value indicating wether the text rendering should be compatible
		/// with the old version of Gantt (versions 3.0 and 3.5)
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property doesn't really need to be exposed since we do correspond to
		/// the graphics.TextRenderingHint = TextRenderingHint.GDIPlusOutline of .NET so
		/// in most cases we have the same rendering.
		/// There is differences when printing with big scalings. Setting this value to
		/// <c>true</c> may help, though rendering with this mode may be slower and due
		/// to a strange Gdi+ bug text colors migh change.
		/// </para>
		/// <para>
		/// In version 3.6, the default value is unspecified.
		/// UseCompatibleTextRendering property on Windows.Forms controls.
		/// But this cannot be set for compatibility issues. Thus we have a local
		/// implementation with the exact same semantics.
		/// In version 3.7, this property will only be here to support the old Gdi+
		/// rendering (<c>true</c> value), and its semantics will become unspecified
		/// (depending on the DefaultDrawingProvider used), which is that of the
		/// UseCompatibleTextRendering property on Windows.Forms controls.
		/// </para>
		/// </remarks>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
		public bool UseCompatibleTextRendering
		{
			get
			{
				// Printing always uses compatible text rendering. An unset value of -1 falls back
				// to the library default.
				if (IsPrinting()) return true;
				if (_useCompatibleTextRendering == -1) return DrawUtil.UseCompatibleTextRenderingDefault;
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

		#endregion

		#region Date indicators stuff

		/// <summary>
		/// Gets the collection of date indicators.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
			    typeof (UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		[MergableProperty(false)]
		[Description("The collection of date indicators.")]
		public DateIndicatorCollection DateIndicators
		{
			get { return _timeIndicators; }
		}

		internal bool ShouldSerializeDateIndicators()
		{
			return DateIndicators.Count > 0;
		}

		internal void ResetDateIndicators()
		{
			DateIndicators.Clear();
		}

		#endregion

		#region DefaultSize

		/// <summary>
		/// Gets the default size of <see cref="GanttSheet"/>.
		/// </summary>
		protected override Size DefaultSize
		{
			get { return new Size(260, 160); }
		}

		#endregion

		#region Drawing, resizing

		/// <summary>
		/// Raises the <see cref="Control.RightToLeftChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			SetFlag(FlagRightToLeft, RightToLeft == System.Windows.Forms.RightToLeft.Yes);
			LayoutScrollBars();
			base.OnRightToLeftChanged(e);
		}

		internal bool IsRightToLeft()
		{
			return GetFlag(FlagRightToLeft);
		}

		/// <summary>
		/// Raises the <see cref="TimeControl.TimeLineChanging"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
        protected override void OnTimeLineChanging(TimeLineChangeEventArgs e)
		{
			// Only a first-visible-time change remembers the previous time. Any other timeline
			// change disables the blit shortcut in OnTimeLineChanged.
			base.OnTimeLineChanging(e);
			if (e.EventType == TimeLineEventType.FirstVisibleTimeChanged)
			{
				_previousVisibleTime = FirstVisibleTime;
				_previousVisibleTimeIsValid = true;
			} else
			{
				_previousVisibleTimeIsValid = false;
			}
		}

		/// <summary>
		/// Two times are compatible when they differ by a whole number of pixel units, within 1e-9.
		/// Only then can the window content be shifted by an integer blit without leaving subpixel
		/// errors.
		/// </summary>
		private bool DateTimeAreCompatible(DateTime d1, DateTime d2)
		{
			double duration = GetUnits(d2, d1);
			return Math.Abs(Math.Round(duration) - duration) < 1E-9;
		}

		/// <summary>
		/// Raises the <see cref="TimeControl.TimeLineChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnTimeLineChanged(TimeLineChangeEventArgs e)
		{
			// Tooltips are hidden because the object under the pointer moves with the timeline.
			if (_tooltip != null)
			{
				_tooltip.SetToolTip(this, null);
				_tooltipObject = null;
				_tooltip.Active = false;
			}
			// The fast path applies only when the scale is unchanged and the shift is a whole
			// number of pixels. Conversion changes always repaint everything.
			if (e.EventType != TimeLineEventType.ConversionChanged && _previousVisibleTimeIsValid
				&& DateTimeAreCompatible(_previousVisibleTime, e.FirstVisibleTime))
			{
				if (!IsHandleCreated)
				{
					InternalInvalidate();
				}
				else
				{
					// The shift in pixels between the old and new first visible times.
					long delta =
						(long) Math.Round(GetUnits(e.FirstVisibleTime, _previousVisibleTime));
					if (delta != 0)
					{
						// A shift as wide as the time area or wider leaves nothing reusable, so
						// the whole area is repainted instead of blitted.
						if (Math.Abs(delta) < TimeRectangle.Width)
						{
							// In right-to-left layout, time runs leftward, so the pixel shift is
							// mirrored.
							if (IsRightToLeft()) delta = -delta;
							ScrollWindow((int) delta, 0);
						}
						else
						{
							InternalInvalidate();
						}
					}
				}
			} else
			{
				InternalInvalidate();
			}
			// While the timeline is being adjusted, the paint is flushed immediately so dragging
			// stays in sync.
			if (TimeLine.Adjusting) InternalUpdate();
			// The remembered time is used once. A later change needs a fresh TimeLineChanging.
			_previousVisibleTimeIsValid = false;
			if (e.EventType == TimeLineEventType.ConversionChanged)
			{
				OnVisibleDurationChanged(EventArgs.Empty);
			}
			RaiseTimeLineChanged(e);
		}

		#endregion

		#region Scrollbars

		private void CreateScrollBars()
		{
			// vertical scroll bar
			SetFlag(FlagVScrollBarVisible, false);
			_vScrollBarVisibility = ScrollBarVisibility.AsNeeded;
			_vScrollBar = new InternalVScrollBar();
			_vScrollBar.Cursor = Cursors.Default;
			_vScrollBar.ValueChanged += HandleVerticalScroll;
			_vScrollBar.Scroll += HandleVerticalScrollBarScroll;

			// horizontal scroll bar
			SetFlag(FlagHScrollBarVisible, true);
			_hScrollBarVisibility = ScrollBarVisibility.AsNeeded;
			_hScrollBar = new TimeScrollBar(this);
			_hScrollBar.Cursor = Cursors.Default;
			Controls.AddRange(new Control[] {_vScrollBar, _hScrollBar});
		}

		/// ILUsage:nodoc
		protected override void OnTimeRectangleChanged(EventArgs e)
		{
			SetFlag(FlagTimeRectangleValid, false);
			base.OnTimeRectangleChanged(e);
			UpdateScroll();
		}

		/// ILUsage:nodoc
		public override Rectangle TimeRectangle
		{
			// The result is cached until the flag is cleared by OnTimeRectangleChanged. While
			// printing, the print context rectangle is used instead.
			get
			{
				if (_printing) return PrintingContext.ClientRect;
				if ((_flags & FlagTimeRectangleValid) == 0)
				{
					Rectangle r = base.TimeRectangle;
					// The scroll bars' space is subtracted, and the size never goes below 0. In
					// right-to-left layout, the vertical bar sits at the left, so the area starts
					// after it.
					if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible))
						r.Height = Math.Max(0, r.Height - _hScrollBar.Height);
					if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible))
					{
						if (IsRightToLeft()) r.X = _vScrollBar.Width;
						r.Width = Math.Max(0, r.Width - _vScrollBar.Width);
					}
					_timeRectangle = r;
					SetFlag(FlagTimeRectangleValid, true);
				}
				return _timeRectangle;
			}
		}

		internal override int VerticalOffset
		{
			get { return IsPrinting() ? 0 : _verticalOffset; }
		}

		/// <summary>
		/// Raises the <see cref="Control.BorderStyleChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnBorderStyleChanged(EventArgs e)
		{
			base.OnBorderStyleChanged(e);
			LayoutScrollBars();
			InternalInvalidate();
		}

		/// <summary>
		/// Raises the <see cref="Control.CreateControl"/> method.
		/// </summary>
		protected override void OnCreateControl()
		{
			// The bar sizes come from system metrics and are applied once the control exists.
			base.OnCreateControl();
			_vScrollBar.Width = VScrollBarWidth;
			_hScrollBar.Height = HScrollBarHeight;
			LayoutScrollBars();
		}

		private int VScrollBarWidth
		{
			get { return GetFlag(FlagVScrollBarVisible) ? SystemInformation.VerticalScrollBarWidth : 0; }
		}

		private int HScrollBarHeight
		{
			get { return GetFlag(FlagHScrollBarVisible) ? SystemInformation.HorizontalScrollBarHeight : 0; }
		}

		/// <summary>
		/// Gets the <see cref="TimeScrollBar"/> used by the current instance.
		/// </summary>
		[Browsable(false)]
		public TimeScrollBar TimeScrollBar
		{
			get { return _hScrollBar; }
		}

		internal VScrollBar VScrollBarControl
		{
			get { return _vScrollBar; }
		}

		internal HScrollBar HScrollBarControl
		{
			get { return _hScrollBar; }
		}

		/// <summary>
		/// Computes the bar value for line-up, line-down and end-of-drag so that scrolling moves by
		/// whole rows of varying height instead of a fixed SmallChange. A return of -1 means the
		/// value should be left as it is.
		/// </summary>
		private int GetNewVScrollBarValue(ScrollEventType type)
		{
			switch (type)
			{
				case ScrollEventType.SmallDecrement:
					int currentRow = RowIndexFromPosition(_vScrollBar.Value);
					// At the first row, a line-up goes to the top.
					if (currentRow <= 0) return 0;
					return Math.Max(0, _vScrollBar.Value - GetRowHeight(currentRow - 1));
				case ScrollEventType.SmallIncrement:
				{
					currentRow = RowIndexFromPosition(_vScrollBar.Value);
					// At the last row there is nothing further to reveal, so -1 tells the caller
					// to keep the value the scroll bar proposed.
					if (currentRow >= RowCount - 1) return -1;
					// The increment is the current row's height, capped at the largest reachable
					// thumb position.
					return Math.Min(_vScrollBar.Value + GetRowHeight(currentRow),
						_vScrollBar.Maximum - _vScrollBar.LargeChange + 1);
				}
				// On end of drag, the thumb snaps to the start of the row under it.
				default:
					currentRow = Math.Max(0, Math.Min(RowIndexFromPosition(_vScrollBar.Value),
						RowCount - 1));
					return PositionFromRowIndex(currentRow);
			}
		}

		/// <summary>
		/// SmallChange is 0 (see UpdateVerticalScroll), so row-sized line steps are supplied here.
		/// While the thumb is dragged, the controller is put into adjusting mode, and its previous
		/// state is restored on EndScroll.
		/// </summary>
		private void HandleVerticalScrollBarScroll(object sender, ScrollEventArgs e)
		{
			ScrollEventType type = e.Type;
			if (type == ScrollEventType.SmallDecrement ||
				type == ScrollEventType.SmallIncrement ||
				type == ScrollEventType.EndScroll)
			{
				int val = GetNewVScrollBarValue(e.Type);
				if (val >= 0)
					e.NewValue = val;
				if (e.Type == ScrollEventType.EndScroll &&
					RowController != null && RowController.FirstVisibleRowAdjusting)
				{
					RowController.FirstVisibleRowAdjusting = _oldAdjusting;
				}
			}
			else
			{
				// The previous adjusting state is saved only when entering adjusting mode. This
				// way, repeated drag events cannot overwrite the saved value with true.
				if (RowController != null && !RowController.FirstVisibleRowAdjusting)
				{
					_oldAdjusting = RowController.FirstVisibleRowAdjusting;
					RowController.FirstVisibleRowAdjusting = true;
				}
			}
		}

		/// <summary>
		/// The flag guard ignores value changes that this class makes itself. A failed user scroll
		/// is reported through InteractionException and then reverts the bar to the current offset.
		/// </summary>
		private void HandleVerticalScroll(object sender, EventArgs e)
		{
			// Values set by UpdateVerticalScroll and VerticalScrollTo are skipped here.
			if (GetFlag(FlagSettingVerticalScrollbarValues)) return;
			try
			{
				VerticalScrollTo(_vScrollBar.Value, true);
			} catch (Exception ex)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
				VerticalScrollTo(VerticalOffset, true);
			}
		}

		private void UpdateControllerScroll()
		{
			if (RowController != null &&
				RowController.FirstVisibleRow != FirstVisibleRow)
			{
				RowController.FirstVisibleRow = FirstVisibleRow;
			}
		}

		/// <summary>
		/// Gets/Sets the visibility of the vertical scrollbar.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(ScrollBarVisibility.AsNeeded)]
		[Category("Layout")]
		[Localizable(true)]
		[Description("The visibility of the vertical scrollbar.")]
		public ScrollBarVisibility VScrollBar
		{
			get { return _vScrollBarVisibility; }
			set
			{
				_vScrollBarVisibility = value;
				UpdateScroll();
			}
		}

		/// <summary>
		/// Gets/Sets the visibility of the horizontal scrollbar.
		/// </summary>
		[DefaultValue(ScrollBarVisibility.AsNeeded)]
		[Browsable(true)]
		[Category("Layout")]
		[Localizable(true)]
		[Description("The visibility of the horizontal scrollbar.")]
		public ScrollBarVisibility HScrollBar
		{
			get { return _hScrollBarVisibility; }
			set
			{
				_hScrollBarVisibility = value;
				// A hidden horizontal bar is detached from this sheet, so it no longer drives the
				// timeline.
				if (_hScrollBarVisibility == ScrollBarVisibility.Hidden)
				{
					_hScrollBar.TimeScrollable = null;
				} else
				{
					_hScrollBar.TimeScrollable = this;
				}
				UpdateScroll();
			}
		}

		private void UpdateScrollBarForcedVisibility(ScrollBarVisibility visibility, ushort flag)
		{
			switch (visibility)
			{
				case ScrollBarVisibility.Visible:
					SetFlag(flag, true);
					break;
				case ScrollBarVisibility.Hidden:
					SetFlag(flag, false);
					break;
			}
		}

		private int GetVisibleHeight()
		{
			return Math.Max(0, TimeRectangle.Height);
		}

		private bool IsVerticalScrollBarNeeded()
		{
			// This uses the base rectangle minus the horizontal bar, not the cached TimeRectangle,
			// so the answer does not depend on the current vertical bar state.
			if (RowCount == 0) return false;
			int y = base.TimeRectangle.Height - HScrollBarHeight;
			return y > 0 && (GetRowHeightSum() > y);
		}

		/// <summary>
		/// The horizontal bar is always considered needed, so in AsNeeded mode it is always shown.
		/// </summary>
		private bool IsHorizontalScrollBarNeeded()
		{
			return true;
		}

		/// <summary>
		/// When both bars are AsNeeded, each is first assumed hidden. Showing one can shrink the
		/// area enough to require the other, so a second check is done with the first bar counted.
		/// </summary>
		private void UpdateScrollBarVisibility()
		{
			if (_vScrollBar == null || _hScrollBar == null) return;
			bool oldVVisible = GetFlag(FlagVScrollBarVisible);
			bool oldHVisible = GetFlag(FlagHScrollBarVisible);
			if (_hScrollBarVisibility == ScrollBarVisibility.AsNeeded &&
				_vScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				SetFlag(FlagVScrollBarVisible, false);
				SetFlag(FlagHScrollBarVisible, false);
				bool hNeeded = IsHorizontalScrollBarNeeded();
				bool vNeeded = IsVerticalScrollBarNeeded();
				if (hNeeded || vNeeded)
				{
					if (hNeeded && vNeeded)
					{
						SetFlag(FlagVScrollBarVisible, true);
						SetFlag(FlagHScrollBarVisible, true);
					} else if (hNeeded)
					{
						SetFlag(FlagHScrollBarVisible, true);
						SetFlag(FlagVScrollBarVisible, IsVerticalScrollBarNeeded());
					} else
					{
						SetFlag(FlagVScrollBarVisible, true);
						SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
					}
				}
			} else if (_hScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
				SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
			} else if (_vScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
				SetFlag(FlagVScrollBarVisible, IsVerticalScrollBarNeeded());
			} else
			{
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
			}
			// The bar sizes, layout and the cached time rectangle are refreshed only when
			// visibility actually changed.
			if (oldVVisible != GetFlag(FlagVScrollBarVisible) ||
				oldHVisible != GetFlag(FlagHScrollBarVisible))
			{
				_vScrollBar.Width = VScrollBarWidth;
				_hScrollBar.Height = HScrollBarHeight;
				LayoutScrollBars();
				OnTimeRectangleChanged(EventArgs.Empty);
				InternalInvalidate();
			}
		}

		private int GetRowHeightSum()
		{
			int height = 0;
			int count = RowCount;
			if (count > 0)
			{
				height = PositionFromRowIndex(count - 1) + GetRowHeight(count - 1);
			}
			return height;
		}

		/// <summary>
		/// Gets/Sets the index of the first visible row.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FirstVisibleRow
		{
			// The setter throws on a negative index, or on one at or beyond RowCount when rows
			// exist. The target offset is capped at the largest reachable thumb position, so rows
			// near the end may not reach the top.
			get { return RowIndexFromPosition(VerticalOffset); }
			set
			{
				if (value < 0 || (RowCount != 0 && value >= RowCount))
				{
					throw new IndexOutOfRangeException(
						"FirstVisibleRow must be  between 0 and the row count-1");
				}
				int newOffset = PositionFromRowIndex(value);
				newOffset = Math.Min(newOffset, _vScrollBar.Maximum - _vScrollBar.LargeChange + 1);
				if (newOffset != VerticalOffset)
				{
					VerticalScrollTo(newOffset, true);
				}
			}
		}

		/// <summary>
		/// ScrollWindow shifts the pixels of the time area in place. Nothing is done when the
		/// control is embedded in a web control.
		/// </summary>
		private void ScrollWindow(int x, int y)
		{
			if (IsEmbeddedInAWebControl) return;
			RECT r = new RECT(TimeRectangle);
			UnsafeNativeMethods.ScrollWindow(Handle, x, y, ref r, ref r);
		}

		private void VerticalScrollTo(int value)
		{
			VerticalScrollTo(value, false);
		}

		private void VerticalScrollTo(int value, bool blit)
		{
			if (_rowController == null) return;
			if (_tooltip != null)
			{
				_tooltip.SetToolTip(this, null);
				_tooltipObject = null;
				_tooltip.Active = false;
			}
			// The value is clamped to the reachable thumb range before it is pushed to the bar.
			// The flag stops the resulting ValueChanged from re-entering this method through
			// HandleVerticalScroll.
			value = Math.Max(_vScrollBar.Minimum, value);
			value = Math.Min(_vScrollBar.Maximum - _vScrollBar.LargeChange + 1, value);
			SetFlag(FlagSettingVerticalScrollbarValues, true);
			try
			{
				_vScrollBar.Value = value;
			} finally
			{
				SetFlag(FlagSettingVerticalScrollbarValues, false);
			}
			// The offset always snaps to the top of a row. With rows of 20 px, a value of 47
			// becomes 40, the start of row 2.
			int rowIndex = Math.Max(0, Math.Min(RowIndexFromPosition(value), RowCount - 1));
			int actualValue = PositionFromRowIndex(rowIndex);
			int oldOffset = VerticalOffset;
			// When the snapped offset has not changed, nothing is scrolled, so a request inside
			// the current top row is a no-op.
			if (actualValue == oldOffset) return;
			// If the row controller rejects the new first visible row, the offset is rolled back
			// before the exception propagates. This keeps the sheet and the controller in
			// agreement.
			try
			{
				_verticalOffset = actualValue;
				// The offset is not pushed back to the controller while this sheet is itself
				// applying a change that came from that controller. This prevents a notification
				// loop.
				if (!_refreshingFromRowController)
				{
					_rowController.FirstVisibleRow = FirstVisibleRow;
				}
			} catch (Exception)
			{
				_verticalOffset = oldOffset;
				throw;
			}
			// Blitting moves the existing pixels and repaints only the uncovered strip. Without
			// blit, and when the controller is not adjusting, the whole area is invalidated
			// instead.
			if (blit || _rowController.FirstVisibleRowAdjusting)
			{
				ScrollWindow(0, oldOffset - actualValue);
			}
			else
			{
				InternalInvalidate();
			}
			// An immediate update is needed after a blit so the exposed strip is painted before
			// the next scroll step.
			if (blit || _rowController.FirstVisibleRowAdjusting)
			{
				InternalUpdate();
			}
		}

		private void UpdateVerticalScroll()
		{
			int rowCount = RowCount;
			int minimum = 0;
			int currentValue = _vScrollBar.Value;
			int visibleHeight = GetVisibleHeight();
			int totalHeight = GetRowHeightSum();
			int maximum = totalHeight;
			int largeChange = visibleHeight;
			if (totalHeight > visibleHeight)
			{
				int testPosition = totalHeight - visibleHeight;
				int insideRow = RowIndexFromPosition(testPosition);
				if (rowCount != 0 && insideRow < rowCount)
				{
					// When the total row height exceeds the visible height, the maximum is padded
					// so that the last scroll position lands on a row boundary. For example, with
					// rows of 20 px, a total of 100 and a visible height of 50, the test position
					// is 50, which starts row 2 exactly, so nothing is added. With a visible
					// height of 45, the test position is 55, inside row 2 (40 to 60), so the
					// padding is 20 - 55 + 40 - 1 = 4 and the maximum becomes 104.
					maximum += Math.Max(0, GetRowHeight(insideRow) - testPosition + PositionFromRowIndex(insideRow) - 1);
				}
			}
			// When everything fits, the large change is clamped to the whole range plus one. That
			// value is what disables the scroll bar further down.
			if (largeChange > maximum + 1)
			{
				largeChange = maximum + 1;
			}
			// The value is kept within the largest reachable thumb position, Maximum - LargeChange
			// + 1, as Windows Forms scroll bars expect.
			if (currentValue > maximum - largeChange + 1)
			{
				currentValue = maximum - largeChange + 1;
			}
			currentValue = Math.Max(minimum, Math.Min(maximum, currentValue));
			// The flag stops HandleVerticalScroll from reacting to the ValueChanged events raised
			// while the bar is reconfigured here.
			SetFlag(FlagSettingVerticalScrollbarValues, true);
			if (_vScrollBar.Minimum != minimum)
			{
				_vScrollBar.Minimum = minimum;
			}
			if (_vScrollBar.Maximum != maximum)
			{
				_vScrollBar.Maximum = maximum;
			}
			if (_vScrollBar.LargeChange != largeChange)
			{
				_vScrollBar.LargeChange = largeChange;
			}
			if (_vScrollBar.Value != currentValue)
			{
				_vScrollBar.Value = currentValue;
			}
			// SmallChange must be set to 0 in order to let the small change
			// events fire up
			_vScrollBar.SmallChange = 0;
			// The bar is disabled exactly when the large change covers the whole range, which is
			// the clamped case above.
			_vScrollBar.Enabled = !(largeChange == maximum + 1);
			int currentRow = RowIndexFromPosition(currentValue);
			// The offset is re-snapped to the start of the row containing the value, so a partly
			// shown row is never left at the top.
			VerticalScrollTo(PositionFromRowIndex(currentRow));
			SetFlag(FlagSettingVerticalScrollbarValues, false);
		}

		/// <summary>
		/// Nothing happens before the window handle exists, because the bar ranges depend on the
		/// laid-out client size.
		/// </summary>
		internal void UpdateScroll()
		{
			if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated) return;
			UpdateScrollBarVisibility();
			UpdateVerticalScroll();
		}

		/// <summary>
		/// Forces the Gantt sheet to scroll so that the specified row is visible.
		/// </summary>
		/// <param name="rowIndex">The index of the row to ensure visiblility on.</param>
		/// <exception cref="IndexOutOfRangeException"> If the provided index isn't correct.</exception>
		public void EnsureRowVisible(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= RowCount)
			{
				throw new IndexOutOfRangeException("rowIndex is not a valid index");
			}
			// A row above the top scrolls so that it becomes the first row. A row below the bottom
			// scrolls so that its bottom meets the area's bottom. A row already fully visible
			// causes no scroll.
			int remoteRowPosition = PositionFromRowIndex(rowIndex);
			int remoteRowActualPosition = remoteRowPosition - VerticalOffset;
			int newOffset = 0;
			if (remoteRowActualPosition <= 0)
			{
				newOffset = remoteRowPosition;
			}
			else
			{
				int rowHeight = GetRowHeight(rowIndex);
				int remoteRowPosLimit = remoteRowActualPosition + rowHeight;
				int visibleHeight = GetVisibleHeight();
				// When the visible height is 0, no scroll is attempted.
				if (visibleHeight > 0 && remoteRowPosLimit > visibleHeight)
				{
					newOffset = remoteRowPosition - visibleHeight + rowHeight;
					// If the computed offset falls inside a different row, it is pushed past that
					// row, because offsets always snap to row starts and snapping back would hide
					// the target again.
					int insideRow = RowIndexFromPosition(newOffset);
					if (insideRow != rowIndex)
					{
						newOffset += Math.Max(0, GetRowHeight(insideRow) - (newOffset - PositionFromRowIndex(insideRow)));
					}
				} else
				{
					// no need to scroll
					return;
				}
			}
			VerticalScrollTo(newOffset, true);
		}

		/// <summary>
		/// In right-to-left layout, the vertical bar goes on the left and the horizontal bar starts
		/// after it. The sizes never go below 0.
		/// </summary>
		private void LayoutScrollBars()
		{
			if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated) return;
			Size cs = ClientSize;
			_vScrollBar.SuspendLayout();
			_hScrollBar.SuspendLayout();
			if (!IsRightToLeft())
			{
				_hScrollBar.Location = new Point(0, cs.Height - HScrollBarHeight);
				_vScrollBar.Location = new Point(cs.Width - VScrollBarWidth, 0);
			} else
			{
				_hScrollBar.Location = new Point(VScrollBarWidth, cs.Height - HScrollBarHeight);
				_vScrollBar.Location = new Point(0, 0);
			}
			_hScrollBar.Width = Math.Max(0, cs.Width - VScrollBarWidth);
			_vScrollBar.Height = Math.Max(0, cs.Height - HScrollBarHeight);
			_vScrollBar.ResumeLayout();
			_hScrollBar.ResumeLayout();
		}

		/// <summary>
		/// Raises the <see cref="Control.SystemColorsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			// System metrics may have changed, so bar sizes, ranges, layout and the cached
			// rectangle are all refreshed.
			base.OnSystemColorsChanged(e);
			if (_hScrollBar == null || _vScrollBar == null) return;
			if (HScrollBarHeight != 0) _hScrollBar.Height = HScrollBarHeight;
			if (VScrollBarWidth != 0) _vScrollBar.Width = VScrollBarWidth;
			UpdateScroll();
			LayoutScrollBars();
			OnTimeRectangleChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Performs the work of setting the bounds of the control.
		/// </summary>
		/// <param name="x">Parameter for Control.SetBoundsCore</param>
		/// <param name="y">Parameter for Control.SetBoundsCore</param>
		/// <param name="width">Parameter for Control.SetBoundsCore</param>
		/// <param name="height">Parameter for Control.SetBoundsCore</param>
		/// <param name="specified">Parameter for Control.SetBoundsCore</param>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			LayoutScrollBars();
		}

		#endregion

		#region Grids

		/// <summary>
		/// Creates the grid collection when a valid <see cref="GanttSheet"/> is requested.
		/// </summary>
		protected virtual void CreateDefaultGrids()
		{
			TimeGrid grid = new DefaultTimeGrid();
			TimeGrids.Add(grid);
			grid = new WorkingTimesGrid();
			TimeGrids.Add(grid);
		}

		/// <summary>
		/// Gets the collection of vertical grids.
		/// </summary>
		[Category("Appearance")]
		[MergableProperty(false)]
		[Editor("PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
			typeof (UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The collection of vertical grids.")]
		public TimeGridCollection TimeGrids
		{
			get { return _grids; }
		}

		internal bool ShouldSerializeTimeGrids()
		{
			return _gridsModified;
		}

		internal bool IsGridsModified()
		{
			return _gridsModified;
		}

		private bool InternalDesignMode
		{
			get
			{
				if (DesignMode) return true;
				if (_designHost != null && _designHost.Site != null
					&& _designHost.Site.DesignMode) return true;
				return false;
			}
		}

		private ISite DesignSite
		{
			get
			{
				if (_designHost != null) return _designHost.Site;
				return Site;
			}
		}

		internal void ForgetGridModification(bool forget)
		{
			_forgetGridModif = forget;
		}

		internal override void TimeGridChanged(TimeGrid grid)
		{
			// Grid changes made during a reset are not counted as user changes.
			if (!_forgetGridModif) _gridsModified = true;
			base.TimeGridChanged(grid);
		}

		internal void ResetTimeGrids()
		{
			ResetTimeGrids(this, "TimeGrids");
		}

		/// <summary>
		/// Outside a designer, the grids are recreated directly. In a designer, the removal runs in
		/// a transaction with change notifications so it can be undone, and only grids with a site
		/// are destroyed as components.
		/// </summary>
		internal void ResetTimeGrids(IComponent component, string propertyName)
		{
			ForgetGridModification(true);
			try
			{
				IDesignerHost host =
					((component != null && component.Site != null) ? (component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost) : null);
				if (host == null)
				{
					TimeGrids.Clear();
					CreateDefaultGrids();
				} else
				{
					PropertyDescriptor descr =
						TypeDescriptor.GetProperties(component)[propertyName];
					using (DesignerTransaction t = host.CreateTransaction("Reset Time Grids"))
					{
						IComponentChangeService changeService =
							host.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
						if (changeService != null)
						{
							changeService.OnComponentChanging(component, descr);
						}
						TimeGrid[] grids = TimeGrids.ToArray();
						TimeGrids.Clear();
						if (changeService != null)
						{
							changeService.OnComponentChanged(component, descr, null, null);
						}
						int nGrids = grids.Length;
						for (int i = 0; i < nGrids; i++)
						{
							// Do not remove unattached grids
							if (grids[i].Site != null)
							{
								host.DestroyComponent(grids[i]);
							}
						}
						t.Commit();
					}
					CreateDefaultGrids();
				}
				_gridsModified = false;
			} finally
			{
				ForgetGridModification(false);
			}
		}

		#endregion

		#region Time handling, zooming

		/// <summary>
		/// Gets/Sets the desired snapping unit.
		/// </summary>
		/// <remarks>
		/// The snapping unit will be used by default to adjust the positions
		/// of activities.
		/// </remarks>
		[Category("Behavior")]
		[DefaultValue(TimeUnit.Hour)]
		[Description("The time unit used for snapping date and time values.")]
		public TimeUnit SnapUnit
		{
			get { return _snapUnit; }
			// TimeUnit.None disables snapping. Any other unit snaps to single steps of that unit.
			set
			{
				_snapUnit = value;
				_snapController = (_snapUnit == TimeUnit.None)
					? null
					: new DefaultTimeIterator(_snapUnit, 1);
			}
		}

		/// <summary>
		/// Gets/Sets the <see cref="ITimeIterator"/> used to compute consecutive
		/// values in a snapping operation.
		/// </summary>
		/// <remarks>
		/// Setting this value might take precedance over the value of <see cref="SnapUnit"/>.
		/// Use <see langword="null"/> to disable any snapping.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITimeIterator SnapController
		{
			get { return _snapController; }
			set { _snapController = value; }
		}

		/// ILUsage:nodoc
		protected virtual DateTime SnapTime(DateTime time)
		{
			// Snaps to the nearer boundary of the snap unit. When both are equally far, the later
			// boundary wins.
			if (_snapController != null)
			{
				DateTime prev = _snapController.GetPreviousTime(time);
				DateTime next = _snapController.GetNextTime(time);
				TimeSpan delta1 = time - prev;
				TimeSpan delta2 = next - time;
				time = (delta1 < delta2) ? prev : next;
			}
			return time;
		}

		/// ILUsage:nodoc
		protected internal virtual DateTime SnapTime(DateTime time, object obj,
			ActivityBarStyle style, ActivityBarStyle.EditAction action)
		{
			// A style may snap the time itself. It returns false to fall back to the sheet's snap
			// unit.
			if (style == null || !style.SnapTime(obj, action, ref time))
				time = SnapTime(time);
			return time;
		}

		/// <summary>
		/// Gets/Sets the time range used to determine scrolling bounds.
		/// </summary>
		[Category("Data")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The scrolling time bounds of the Gantt sheet.")]
		public ITimeRange TimeBounds
		{
			get { return _hScrollBar.TimeRange; }
			// The default-range flag is set before the range is created, so that the model hooks
			// attach it to the Gantt model. A replaced default range is first detached from the
			// model.
			set
			{
				if (_defaultTimeBounds
					&& (TimeBounds as GanttTimeRange) != null)
				{
					(TimeBounds as GanttTimeRange).GanttModel = null;
				}
				_defaultTimeBounds = value == null;
				if (_defaultTimeBounds)
				{
					value = CreateDefaultTimeRange();
				}
				_hScrollBar.TimeRange = value;
			}
		}

		/// <summary>
		/// Creates the default time range value of the <see cref="TimeBounds"/> property.
		/// </summary>
		/// <returns>The default time range value.</returns>
		protected virtual ITimeRange CreateDefaultTimeRange()
		{
			return new TimeRange();
		}

		internal bool ShouldSerializeTimeBounds()
		{
			return !_defaultTimeBounds;
		}

		internal void ResetTimeBounds()
		{
			TimeBounds = null;
		}

		/// <summary>
		/// Gets/Sets the time margin used when scrolling horizontaly.
		/// </summary>
		/// <remarks>
		/// This property can be used to allow a user to scroll beyond the
		/// time bounds of a <see cref="ITimeRange"/>.
		/// </remarks>
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(50)]
		[Localizable(true)]
		[Description("The right and left margin for time scrolling.")]
		public int TimeMargin
		{
			get { return _hScrollBar.TimeMargin; }
			set { _hScrollBar.TimeMargin = value; }
		}

		#endregion

		#region Internal methods

		/// ILUsage:nodoc
		protected internal virtual void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds,
			Font font, Brush fore, Brush back, bool rightToLeft)
		{
			object node = (RowController != null) ? RowController.GetValueAt(rowIndex) : null;
			_grids.Paint(g, rowBounds, true, true, node);
		}

		/// ILUsage:nodoc
		protected internal virtual void PaintRowBackground(Graphics g, int rowIndex,
			Rectangle rowBounds, Brush brush)
		{
			g.FillRectangle(brush, rowBounds);
			object node = (RowController != null) ? RowController.GetValueAt(rowIndex) : null;
			_grids.Paint(g, rowBounds, false, true, node);
		}

		#endregion

		#region Row controller handling

		/// <summary>
		/// Gets/Sets the associated row controller.
		/// </summary>
		/// <remarks>
		/// A <see cref="GanttSheet"/> uses an <see cref="IGanttRowController"/> to
		/// represent the Gantt rows it contains. This property defines the row controller
		/// used by the Gantt sheet.
		/// </remarks>
		[Category("Data")]
		[Description("The row controller.")]
		[DefaultValue(null)]
		public IGanttRowController RowController
		{
			get { return _rowController; }
			set
			{
				// The old controller's Disposed hook is removed first, so a disposed former
				// controller can no longer detach the current one.
				if (value != _rowController)
				{
					IComponent cmp = _rowController as IComponent;
					if (cmp != null)
					{
						cmp.Disposed -= DetachRowController;
					}
					// The changing notification runs while the old controller is still set, so its
					// handlers and model hooks can be removed.
					OnGanttRowControllerChanging(value);
					_rowController = value;
					cmp = _rowController as IComponent;
					if (cmp != null)
					{
						cmp.Disposed += DetachRowController;
					}
					OnGanttRowControllerChanged();
				}
			}
		}

		/// <summary>
		/// When a controller component is disposed, the sheet drops it instead of keeping a
		/// reference to a dead component.
		/// </summary>
		private void DetachRowController(object sender, EventArgs e)
		{
			RowController = null;
		}

		/// <summary>
		/// Gets the model used by the associated <see cref="IGanttRowController"/>.
		/// </summary>
		[Browsable(false)]
		public IGanttModel GanttModel
		{
			get
			{
				if (RowController == null) return null;
				return RowController.GanttModel;
			}
		}

		/// ILUsage:nodoc
		protected virtual void OnGanttRowControllerChanging(IGanttRowController rowController)
		{
			if (_rowController != null)
			{
				_rowController.RowControllerChanged -= RowControllerChanged;
				_rowController.GanttModelChanging -= GanttModelChanging;
				_rowController.GanttModelChanged -= GanttModelChanged;
			}
			OnGanttModelChanging();
		}

		/// ILUsage:nodoc
		protected virtual void OnGanttModelChanging()
		{
			if (_defaultTimeBounds
				&& (TimeBounds as GanttTimeRange) != null)
			{
				(TimeBounds as GanttTimeRange).GanttModel = null;
			}
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged -= ActivitiesChanged;
			}
		}

		/// <summary>
		/// The removal recurses into child activities, so that a deleted parent also clears its
		/// locked descendants.
		/// </summary>
		private void ActivitiesRemoved(System.Collections.Generic.ICollection<IActivity> activities)
		{
			foreach (IActivity act in activities)
			{
				ResetNonEditableActivities(act);
				if (act.ChildActivities.Count > 0)
				{
					ActivitiesRemoved(act.ChildActivities);
				}
			}
		}

		/// <summary>
		/// Additions need no action. Deletions drop the removed activities and their descendants
		/// from the non-editable set. Any other change prunes entries that are no longer in this
		/// model.
		/// </summary>
		private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
		{
			switch (e.Action)
			{
				case ActivitiesAction.Add:
					break;
				case ActivitiesAction.Delete:
					ActivitiesRemoved(e.Children);
					break;
				default:
					ResetNonEditableActivities(true);
					break;
			}
		}

		/// ILUsage:nodoc
		protected virtual void OnGanttRowControllerChanged()
		{
			// Both the rebuild and the first scroll are treated as coming from the controller, so
			// that the controller's own value is not written back to it.
			_refreshingFromRowController = true;
			try
			{
				RefreshFromRowController();
				if (_rowController != null)
				{
					_rowController.RowControllerChanged += RowControllerChanged;
					_rowController.GanttModelChanging += GanttModelChanging;
					_rowController.GanttModelChanged += GanttModelChanged;
					// The first visible row is taken over from the controller, which throws if
					// that value is outside 0..RowCount-1 while rows exist.
					FirstVisibleRow = _rowController.FirstVisibleRow;
				}
			} finally
			{
				_refreshingFromRowController = false;
			}
			// The model hooks are attached after the flag is cleared. They run even when the
			// controller is null, which clears the model state.
			OnGanttModelChanged();
		}

		/// ILUsage:nodoc
		protected virtual void OnGanttModelChanged()
		{
			ResetActivityBarStylesCache();
			ResetNonEditableActivities(false);
			if (_defaultTimeBounds
				&& (TimeBounds as GanttTimeRange) != null)
			{
				(TimeBounds as GanttTimeRange).GanttModel = GanttModel;
			}
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged += ActivitiesChanged;
			}
		}

		private void GanttModelChanging(object sender, EventArgs e)
		{
			OnGanttModelChanging();
		}

		private void GanttModelChanged(object sender, EventArgs e)
		{
			OnGanttModelChanged();
		}

		/// <summary>
		/// The flag is raised so that any scroll done while mirroring a controller change is not
		/// echoed back to the controller.
		/// </summary>
		private void RowControllerChanged(object sender, RowControllerChangeEventArgs e)
		{
			_refreshingFromRowController = true;
			try
			{
				switch (e.Action)
				{
					case RowControllerAction.Add:
						if (e.RowCount > 0)
						{
							// The values are read after the controller has inserted its rows,
							// starting at the reported index.
							object[] values = new object[e.RowCount];
							for (int i = 0; i < e.RowCount; i++)
							{
								values[i] = RowController.GetValueAt(e.Row + i);
							}
							InsertRows(e.Row, values);
						}
						break;
					case RowControllerAction.Delete:
						if (e.RowCount > 0)
						{
							RemoveRows(e.Row, e.RowCount);
						}
						break;
					case RowControllerAction.Reset:
						RefreshFromRowController();
						// After a reset, the first visible row is re-read from the controller
						// because the sheet's rows were rebuilt.
						FirstVisibleRow = _rowController.FirstVisibleRow;
						break;
					case RowControllerAction.Resize:
						SetRowHeight(e.Row, e.Height);
						break;
					case RowControllerAction.Scroll:
						FirstVisibleRow = RowController.FirstVisibleRow;
						break;
					case RowControllerAction.SelectionChanged:
						if (ShowSelectedRows)
						{
							for (int i = 0; i < e.RowCount; i++)
							{
								InvalidateRow(e.Row + i);
							}
							// During an ongoing selection change, the row repaint is forced at
							// once so the highlight follows the pointer.
							if (RowController.SelectionAdjusting) InternalUpdate();
						}
						break;
				}
			} finally
			{
				_refreshingFromRowController = false;
			}
		}

		/// <summary>
		/// An index equal to RowCount is accepted and yields the bottom of the last row. Any other
		/// out-of-range index throws from the collection.
		/// </summary>
		private int PositionFromRowIndex(int rowIndex)
		{
			int count = RowCount;
			if (count == 0) return 0;
			if (rowIndex == count)
			{
				GanttSheetRow grow = GetRow(count - 1);
				return grow.position + grow.Height;
			}
			return GetRow(rowIndex).position;
		}

		/// <summary>
		/// This is a binary search over the cumulative row positions. It returns the row whose span
		/// [position, next position) contains the given pixel. With no rows it returns 0, and past
		/// the last row's bottom it returns RowCount, which callers clamp.
		/// </summary>
		internal int RowIndexFromPosition(int position)
		{
			int count = RowCount;
			if (count == 0) return 0;
			int min = 0, max = count;
			while (max > min)
			{
				int mid = (min + max) / 2;
				// The last row has no successor, so its end is computed as its position plus its
				// height.
				int bigPosition = (mid + 1) < count
					? GetRow(mid + 1).position
					: GetRow(mid).position + GetRow(mid).Height;
				if (position < bigPosition) max = mid;
				else min = mid + 1;
			}
			return min;
		}

		internal GanttSheetRow GetRow(int index)
		{
			return _rows[index];
		}

		/// <summary>
		/// The positions are a prefix sum of heights, so every row from the index onward must be
		/// recomputed after any height change, insertion or removal. Otherwise hit-testing and
		/// scrolling drift.
		/// </summary>
		private void RecomputeRowPositions(int index)
		{
			GanttSheetRow prev = (index == 0) ? null : _rows[index - 1];
			int count = RowCount;
			for (int i = index; i < count; i++)
			{
				GanttSheetRow row = _rows[i];
				// The first row always starts at 0.
				row.position = (prev == null) ? 0 : prev.position + prev.Height;
				prev = row;
			}
		}

		/// <summary>
		/// Gets the number of rows in the Gantt sheet.
		/// </summary>
		[Browsable(false)]
		public int RowCount
		{
			get { return _rows.Count; }
		}

		/// <summary>
		/// Returns the row height for a row.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		public int GetRowHeight(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= RowCount)
			{
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			}
			return GetRow(rowIndex).Height;
		}

		/// <summary>
		/// Changes the row height for a row.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		/// <param name="newHeight">The new height of the row in pixels.</param>
		public void SetRowHeight(int rowIndex, int newHeight)
		{
			if (rowIndex < 0 || rowIndex >= RowCount)
			{
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			}
			if (newHeight < 0)
			{
				throw new ArgumentOutOfRangeException("newHeight",
					"row height must be a positive integer");
			}
			if (GetRowHeight(rowIndex) != newHeight)
			{
				_rows[rowIndex].Height = newHeight;
				// Only later rows move when a height changes, so recomputation starts after the
				// resized row.
				RecomputeRowPositions(rowIndex + 1);
				UpdateScroll();
				InternalInvalidate();
				// The controller is told last, after the sheet's own layout is consistent.
				_rowController.SetRowHeight(rowIndex, newHeight);
			}
		}

		private void RemoveAllRows()
		{
			_rows.Clear();
			UpdateScroll();
			InternalInvalidate();
		}

		/// <summary>
		/// The heights of the new rows are read from the controller at their final indices, so the
		/// controller must already contain the inserted rows when this runs.
		/// </summary>
		private void InsertRows(int index, object[] nodes)
		{
			int currentIndex = index;
			List<GanttSheetRow> newRows = new List<GanttSheetRow>(nodes.Length);
			foreach (object value in nodes)
			{
				int height = _rowController.GetRowHeight(currentIndex);
				GanttSheetRow inst = _rows.NewInstance(height, value);
				newRows.Add(inst);
				currentIndex++;
			}
			_rows.InsertRange(index, newRows);
			RecomputeRowPositions(index);
			UpdateScroll();
			InternalInvalidate();
		}

		private void RemoveRows(int index, int length)
		{
			_rows.RemoveRange(index, length);
			RecomputeRowPositions(index);
			UpdateScroll();
			InternalInvalidate();
		}

		/// <summary>
		/// Rebuilds all rows from the controller. Positions are accumulated inline because the list
		/// starts empty.
		/// </summary>
		private void RefreshFromRowController()
		{
			RemoveAllRows();
			IGanttRowController controller = RowController;
			if (controller != null)
			{
				int count = controller.RowCount;
				if (count > 0)
				{
					int position = 0;
					List<GanttSheetRow> newRows = new List<GanttSheetRow>(count);
					for (int i = 0; i < count; i++)
					{
						object value = controller.GetValueAt(i);
						int rowHeight = controller.GetRowHeight(i);
						GanttSheetRow row = _rows.NewInstance(rowHeight, value);
						newRows.Add(row);
						row.position = position;
						position += rowHeight;
					}
					_rows.AddRange(newRows);
				}
			}
			UpdateScroll();
			InternalInvalidate();
		}

		/// <summary>
		/// Returns the row index <paramref name="position"/> inside.
		/// </summary>
		/// <param name="position">The position to test.</param>
		/// <returns>the row index <paramref name="position"/> inside or -1.</returns>
		/// <remarks>
		/// If <paramref name="position"/> doesn't lie inside a row, this method
		/// returns -1.
		/// </remarks>
		public int RowFromPosition(int position)
		{
			// The client Y is converted to content space by adding the scroll offset and removing
			// the time area's top. Positions above the first row and below the last row both yield
			// -1.
			int index = RowIndexFromPosition(position + VerticalOffset - TimeRectangle.Y);
			if (index < 0) return -1;
			if (index >= RowCount) return -1;
			return index;
		}

		/// <summary>
		/// Returns the absolute Y position of a row in pixels.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		public int GetRowPosition(int rowIndex)
		{
			return TimeRectangle.Y + PositionFromRowIndex(rowIndex) - VerticalOffset;
		}

		/// <summary>
		/// Returns the bounding rectangle of a row.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		/// <returns>A Rectangle.</returns>
		public Rectangle GetRowBounds(int rowIndex)
		{
			Rectangle r = TimeRectangle;
			int py = r.Y + PositionFromRowIndex(rowIndex) - VerticalOffset;
			int rowHeight = GetRowHeight(rowIndex);
			return new Rectangle(r.X, py, r.Width, rowHeight);
		}

		/// <summary>
		/// Invalidates the specified a row.
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		public void InvalidateRow(int rowIndex)
		{
			// Only the visible part of the row is invalidated. A row scrolled completely out of
			// view yields an empty intersection and triggers no repaint.
			if (CanInvalidate)
			{
				Rectangle r = GetRowBounds(rowIndex);
				r.Intersect(TimeRectangle);
				if (r.Width > 0)
					if (r.Height > 0)
						Invalidate(r);
			}
		}

		#endregion

		#region Activity bar styles

		/// <summary>
		/// Creates the default activity bar styles.
		/// </summary>
		protected virtual void CreateDefaultBarStyles()
		{
		}

		private void BarStylesChanged(object sender, EventArgs e)
		{
			OnActivityBarStylesChanged();
		}

		/// <summary>
		/// Gets the collection of styles for activities.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
			typeof (UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		[MergableProperty(false)]
		[Description("The collection of styles for activities.")]
		public ActivityBarStyleCollection ActivityBarStyles
		{
			get { return _activityBarStyles; }
		}

		internal bool ShouldSerializeActivityBarStyles()
		{
			return _stylesModified;
		}

		/// <summary>
		/// NumberOfLines is evaluated on both collections before copying. The instance argument is
		/// not used.
		/// </summary>
		internal static void SetDesignTimeBarStyles(object instance, ActivityBarStyleCollection styles,
			ActivityBarStyleCollection collection)
		{
			styles.NumberOfLines();
			collection.NumberOfLines();
			styles.Set(collection);
		}

		/// <summary>
		/// NumberOfLines is called before clearing and after recreating, so the line layout is
		/// recomputed for both collections. The design argument is not used here.
		/// </summary>
		internal void ResetActivityBarStyles(bool design)
		{
			ActivityBarStyles.NumberOfLines();
			ActivityBarStyles.Clear();
			CreateDefaultBarStyles();
			ActivityBarStyles.NumberOfLines();
			_stylesModified = false;
		}

		/// <summary>
		/// Restores the default activity bar styles.
		/// </summary>
		public void ResetActivityBarStyles()
		{
			ResetActivityBarStyles(DesignMode);
		}

		internal void ResetActivityBarStylesCache()
		{
			_stylesCache.Clear();
			foreach (ActivityBarStyle style in _activityBarStyles)
			{
				style.ResetPropertyDescriptors();
			}
		}

		internal void ResetActivityBarStyleCache(object obj)
		{
			_stylesCache.Remove(obj);
		}

		internal void ResetActivityBarStyleCache(System.Collections.ICollection collection)
		{
			foreach (object obj in collection)
			{
				_stylesCache.Remove(obj);
			}
		}

		private ActivityBarStyleCollection GetCachedActivityBarStyles(object obj)
		{
			return (ActivityBarStyleCollection) _stylesCache[obj];
		}

		private void AddActivityBarStylesToCache(object obj, ActivityBarStyleCollection styles)
		{
			_stylesCache[obj] = styles;
		}

		internal ActivityBarStyleCollection InternalGetActivityBarStyles(object obj)
		{
			return GetActivityBarStyles(obj);
		}

		/// <summary>
		/// Returns the activity bar styles that accept the specified object.
		/// </summary>
		/// <param name="obj">The object to test.</param>
		/// <returns>The collection of accepting styles.</returns>
		public virtual ActivityBarStyleCollection GetActivityBarStyles(object obj)
		{
			// Styles are cached per object until the styles change or the model changes.
			// ResetActivityBarStyleCache must be called when an object's properties affect which
			// styles accept it.
			ActivityBarStyleCollection styles = GetCachedActivityBarStyles(obj);
			if (styles != null) return styles;
			styles = new ActivityBarStyleCollection();
			foreach (ActivityBarStyle style in _activityBarStyles)
			{
				if (style.Accept(obj))
				{
					styles.Add(style);
				}
			}
			AddActivityBarStylesToCache(obj, styles);
			return styles;
		}

		#endregion

		#region Printing

		private GanttSheetPrintContext GanttSheetPrintingContext
		{
			get { return (GanttSheetPrintContext) PrintingContext; }
		}

		/// <summary>
		/// Prints the Gantt sheet into the specified bounds.
		/// </summary>
		/// <param name="pe">The print page event arguments.</param>
		/// <param name="context">The time print context.</param>
		/// <param name="bounds">The bounds to print into.</param>
		public virtual void Print(PrintPageEventArgs pe, TimePrintContext context, RectangleF bounds)
		{
			Graphics g = pe.Graphics;
			bool ownContext = false;
			if (!IsPrinting())
			{
				PrintingContext = new GanttSheetPrintContext(context, bounds, RowCount);
				ownContext = true;
			}
			try
			{
				// Paint order: row backgrounds, grids below the rows, the rows, grids on top, then
				// date indicators.
				PaintBackgroundRows(g);
				PaintGrids(g, false);
				PaintRows(g);
				PaintGrids(g, true);
				PaintDateIndicators(g);
			} finally
			{
				if (ownContext)
				{
					PrintingContext = null;
				}
			}
		}

		#endregion

		#region Paint handling

		/// <summary>
		/// Occurs when the Gantt sheet draws rows in owner draw mode.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the Gantt sheet draws rows in owner draw mode.")]
		public event DrawGanttSheetRowEventHandler DrawRow;

		/// ILUsage:nodoc
		protected virtual void OnActivityBarStylesChanged()
		{
			_stylesModified = true;
			ResetActivityBarStylesCache();
			CheckRowSizes();
			InternalInvalidate();
		}

		/// <summary>
		/// Raises the <see cref="DrawRow"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnDrawRow(DrawGanttSheetRowEventArgs e)
		{
			if (DrawRow != null) DrawRow(this, e);
		}

		/// ILUsage:nodoc
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// The cached font height is cleared. A font-derived bar height then changes and raises
			// its event, while an explicit height only triggers a row size check.
			_fontHeight = -1;
			if (_activityBarHeight < 0)
			{
				OnActivityBarHeightChanged(EventArgs.Empty);
			} else
			{
				CheckRowSizes();
			}
			InternalInvalidate();
		}

		/// <summary>
		/// Gets/Sets the color used to draw grid lines.
		/// </summary>
		[Category("Colors")]
		[Description("The color of grid lines.")]
		[DefaultValue(typeof (Color), "Control")]
		[Localizable(true)]
		public Color GridLineColor
		{
			get { return _gridLineColor; }
			set
			{
				if (_gridLineColor != value)
				{
					_gridLineColor = value;
					InternalInvalidate();
					OnGridLineColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="GridLineColor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the GridLineColor property is changed on the control.")]
		public event EventHandler GridLineColorChanged
		{
			add { Events.AddHandler(EventGridLineColorChanged, value); }
			remove { Events.RemoveHandler(EventGridLineColorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="GridLineColorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnGridLineColorChanged(EventArgs e)
		{
			FireEvent(EventGridLineColorChanged, e);
		}

		/// ILUsage:nodoc
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			// When no alternating color is set, it mirrors BackColor, so a back color change also
			// counts as an alternating color change.
			if (_alternatingBackColor == Color.Empty)
			{
				InternalInvalidate();
				OnAlternatingBackColorChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/Sets the background color.
		/// </summary>
		[Category("Colors")]
		[Description("The background color.")]
		[DefaultValue(typeof (Color), "Window")]
		[Localizable(true)]
		[RefreshProperties(RefreshProperties.All)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// Gets/Sets the background color of non-row area.
		/// </summary>
		/// <remarks>
		/// This color is shown on the background of the content area
		/// when not enough rows are present to fill the visible area.
		/// </remarks>
		[Category("Colors")]
		[Description("The color of the non-row area of the sheet.")]
		[DefaultValue(typeof (Color), "AppWorkspace")]
		[Localizable(true)]
		public Color BackgroundColor
		{
			get { return base.BackgroundColor; }
			set { base.BackgroundColor = value; }
		}

		/// <summary>
		/// Gets/Sets the foreground color.
		/// </summary>
		[Category("Colors")]
		[Description("The foreground color.")]
		[DefaultValue(typeof (Color), "WindowText")]
		[Localizable(true)]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		/// <summary>
		/// Gets/Sets the color of alternating background of rows.
		/// </summary>
		[Category("Colors")]
		[Localizable(true)]
		[AmbientValue(typeof (Color), "")]
		[Description("The alternating background color.")]
		public Color AlternatingBackColor
		{
			get
			{
				if (_alternatingBackColor == Color.Empty) return BackColor;
				return _alternatingBackColor;
			}
			set
			{
				if (_alternatingBackColor != value)
				{
					_alternatingBackColor = value;
					InternalInvalidate();
					OnAlternatingBackColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="AlternatingBackColor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the AlternatingBackColor property is changed on the control.")]
		public event EventHandler AlternatingBackColorChanged
		{
			add { Events.AddHandler(EventAlternatingBackColorChanged, value); }
			remove { Events.RemoveHandler(EventAlternatingBackColorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="AlternatingBackColorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnAlternatingBackColorChanged(EventArgs e)
		{
			FireEvent(EventAlternatingBackColorChanged, e);
		}

		private bool ShouldSerializeAlternatingBackColor()
		{
			return _alternatingBackColor != Color.Empty;
		}

		/// <summary>
		/// Gets/Sets the color of the background of selected rows.
		/// </summary>
		[Category("Colors")]
		[Localizable(true)]
		[DefaultValue(typeof (Color), "Highlight")]
		[Description("The background color of selected rows.")]
		public Color SelectionBackColor
		{
			get { return _selectionBackColor; }
			set
			{
				if (_selectionBackColor != value)
				{
					_selectionBackColor = value;
					InternalInvalidate();
					OnSelectionBackColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="SelectionBackColor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the SelectionBackColor property is changed on the control.")]
		public event EventHandler SelectionBackColorChanged
		{
			add { Events.AddHandler(EventSelectionBackColorChanged, value); }
			remove { Events.RemoveHandler(EventSelectionBackColorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="SelectionBackColorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnSelectionBackColorChanged(EventArgs e)
		{
			FireEvent(EventSelectionBackColorChanged, e);
		}

		/// <summary>
		/// Gets/Sets the color of the foreground of selected rows.
		/// </summary>
		[Category("Colors")]
		[Localizable(true)]
		[DefaultValue(typeof (Color), "HighlightText")]
		[Description("The foreground color of selected rows.")]
		public Color SelectionForeColor
		{
			get { return _selectionForeColor; }
			set
			{
				if (_selectionForeColor != value)
				{
					_selectionForeColor = value;
					InternalInvalidate();
					OnSelectionForeColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="SelectionForeColor"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the SelectionForeColor property is changed on the control.")]
		public event EventHandler SelectionForeColorChanged
		{
			add { Events.AddHandler(EventSelectionForeColorChanged, value); }
			remove { Events.RemoveHandler(EventSelectionForeColorChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="SelectionForeColorChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnSelectionForeColorChanged(EventArgs e)
		{
			FireEvent(EventSelectionForeColorChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether selected rows
		/// should be painted.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Indicates whether selected rows should be painted.")]
		public bool ShowSelectedRows
		{
			get { return GetFlag(FlagShowSelectedRows); }
			set
			{
				if (value != ShowSelectedRows)
				{
					SetFlag(FlagShowSelectedRows, value);
					InternalInvalidate();
					OnShowSelectedRowsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ShowSelectedRows"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ShowSelectedRows property is changed on the control.")]
		public event EventHandler ShowSelectedRowsChanged
		{
			add { Events.AddHandler(EventShowSelectedRowsChanged, value); }
			remove { Events.RemoveHandler(EventShowSelectedRowsChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="ShowSelectedRowsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnShowSelectedRowsChanged(EventArgs e)
		{
			FireEvent(EventShowSelectedRowsChanged, e);
		}

		/// <summary>
		/// Gets/Sets the vertical aligmnent of row contents.
		/// </summary>
		/// <remarks>
		/// This property can be used when rows have different heights.
		/// In that case, the row would be tall enough to allow inner layout
		/// of vertical text and bars.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(StringAlignment.Near)]
		[Description("The vertical alignment of the contents of a row.")]
		public StringAlignment VerticalAlignment
		{
			get { return _verticalAlignment; }
			set
			{
				if (_verticalAlignment != value)
				{
					_verticalAlignment = value;
					InternalInvalidate();
					OnVerticalAlignmentChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="VerticalAlignment"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the VerticalAlignment property is changed on the control.")]
		public event EventHandler VerticalAlignmentChanged
		{
			add { Events.AddHandler(EventVerticalAlignmentChanged, value); }
			remove { Events.RemoveHandler(EventVerticalAlignmentChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="VerticalAlignmentChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnVerticalAlignmentChanged(EventArgs e)
		{
			FireEvent(EventVerticalAlignmentChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether rows are drawn by the owner or not.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Localizable(true)]
		[Description("Indicates if the user will handle the painting of rows.")]
		public bool OwnerDraw
		{
			get { return _ownerDraw; }
			set
			{
				if (_ownerDraw != value)
				{
					_ownerDraw = value;
					InternalInvalidate();
					OnOwnerDrawChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="OwnerDraw"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the OwnerDraw property is changed on the control.")]
		public event EventHandler OwnerDrawChanged
		{
			add { Events.AddHandler(EventOwnerDrawChanged, value); }
			remove { Events.RemoveHandler(EventOwnerDrawChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="OwnerDrawChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnOwnerDrawChanged(EventArgs e)
		{
			FireEvent(EventOwnerDrawChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether vertical grids should be shown on the
		/// bottom part of this instance (there might not be enough rows to fill the
		/// sheet vertically).
		/// </summary>
		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(false)]
		[Description("Indicates whether the vertical grid should be painted on the non-row area of the sheet.")]
		public bool VerticalGridToBottom
		{
			get { return GetFlag(FlagPaintGridToBottom); }
			set
			{
				if (value != VerticalGridToBottom)
				{
					SetFlag(FlagPaintGridToBottom, value);
					OnVerticalGridToBottomChanged(EventArgs.Empty);
					InternalInvalidate();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the style of grid lines.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(GridLineStyle.Solid)]
		[Description("The style of horizontal grid lines.")]
		[Localizable(true)]
		public GridLineStyle GridLineStyle
		{
			get { return _gridLineStyle; }
			set
			{
				if (_gridLineStyle != value)
				{
					_gridLineStyle = value;
					InternalInvalidate();
					OnGridLineStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="GridLineStyle"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the GridLineStyle property is changed on the control.")]
		public event EventHandler GridLineStyleChanged
		{
			add { Events.AddHandler(EventGridLineStyleChanged, value); }
			remove { Events.RemoveHandler(EventGridLineStyleChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="GridLineStyleChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnGridLineStyleChanged(EventArgs e)
		{
			FireEvent(EventGridLineStyleChanged, e);
		}

		/// <summary>
		/// Paints the to image.
		/// </summary>
		/// <param name="format">The format.</param>
		public override Image ToImage(System.Drawing.Imaging.PixelFormat format)
		{
			Image image = base.ToImage(format);
			if (image != null)
			{
				if (GetFlag(FlagHScrollBarVisible) || GetFlag(FlagVScrollBarVisible))
				{
					using (Graphics g = Graphics.FromImage(image))
					{
						if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible))
						{
							using (ScrollBarWrapper wrapper = new ScrollBarWrapper(_hScrollBar))
							{
								wrapper.Paint(g, _hScrollBar.Location);
							}
						}
						if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible))
						{
							using (ScrollBarWrapper wrapper = new ScrollBarWrapper(_vScrollBar))
							{
								wrapper.Paint(g, _vScrollBar.Location);
							}
						}
					}
				}
			}
			return image;
		}

		/// <summary>
		/// Raises the <see cref="Control.PaintBackground"/> event.
		/// </summary>
		/// <param name="pe">Parameter for <see cref="Control.OnPaintBackground"/>.</param>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			// The flat background is skipped only when an image covers the whole client area. In
			// high contrast mode, the image is never drawn.
			Rectangle r1 = TimeRectangle;
			Rectangle r2 = ClientRectangle;
			bool drawRectangle = r1 != r2;
			Image image = BackgroundImage;
			bool drawImage = image != null && 
				!SystemInformation.HighContrast;
			if (drawRectangle || !drawImage)
			{
				PaintBackground(pe.Graphics, r2, BackgroundColor);
			}
			if (drawImage)
			{
				PaintBackgroundImage(pe.Graphics, r1, image);
			}
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="pe">Parameter for <see cref="Control.OnPaint"/>.</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			PaintRectangleBetweenScrollBars(g);
			// Painting is clipped to the time area so the scroll bar corner is not overwritten.
			// Any painting exception is swallowed so that one bad row does not abort the paint
			// cycle, and the clip is always restored.
			Region oldClip = g.Clip;
			g.IntersectClip(TimeRectangle);
			try
			{
				PaintBackgroundRows(g);
				PaintGrids(g, false);
				PaintRows(g);
				PaintGrids(g, true);
				PaintDateIndicators(g);
			} catch
			{
			}
			finally
			{
				g.Clip = oldClip;
			}
			base.OnPaint(pe);
		}

		/// <summary>
		/// Limits the grid height to the bottom of the last row. When there are no rows, the height
		/// is 0.
		/// </summary>
		private Rectangle GetStrictGridRectangle()
		{
			Rectangle r = TimeRectangle;
			if (RowCount == 0)
			{
				r.Height = 0;
			}
			else
			{
				int maxGridHeight = GetRowPosition(RowCount - 1) + GetRowHeight(RowCount - 1);
				r.Height = Math.Min(r.Height, maxGridHeight);
			}
			return r;
		}

		private Rectangle GetGridTimeRectangle()
		{
			// When printing, or when VerticalGridToBottom is set, the grids cover the whole time
			// area.
			if (IsPrinting() || GetFlag(FlagPaintGridToBottom)) return TimeRectangle;
			return GetStrictGridRectangle();
		}

		/// <summary>
		/// Paints date indicators.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to use for paining.</param>
		private void PaintDateIndicators(Graphics g)
		{
			if (DateIndicators.Count > 0)
			{
				Region oldClip = g.Clip;
				RectangleF timeRect = GetGridTimeRectangle();
				// Nothing is painted into an empty area. The clip is not changed before this
				// return.
				if (timeRect.Height == 0 || timeRect.Width == 0) return;
				g.IntersectClip(timeRect);
				try
				{
					foreach (DateIndicator i in DateIndicators)
					{
						i.Paint(g, timeRect);
					}
				} finally
				{
					g.Clip = oldClip;
				}
			}
		}

		/// <summary>
		/// Paints the rectangle between scroll bars.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		private void PaintRectangleBetweenScrollBars(Graphics g)
		{
			int vWidth = VScrollBarWidth;
			int hHeight = HScrollBarHeight;
			if (vWidth > 0 && hHeight > 0)
			{
				Size size = ClientSize;
				if (!IsRightToLeft())
				{
					g.FillRectangle(SystemBrushes.Control,
						size.Width - vWidth, size.Height - hHeight,
						vWidth, hHeight);
				} else
				{
					g.FillRectangle(SystemBrushes.Control, 0, size.Height - hHeight,
						vWidth, hHeight);
				}
			}
		}

		/// <summary>
		/// Paints the grids.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="showOnTop">Whether only the grids having draw on top' property
		/// set to true should be drawn.</param>
		private void PaintGrids(Graphics g, bool showOnTop)
		{
			// The grids are painted over the rows first, then separately over the empty area below
			// them, without any node context.
			Rectangle r = GetStrictGridRectangle();
			_grids.Paint(g, r, showOnTop, true, null);
			if (VerticalGridToBottom)
			{
				r.Y = r.Bottom;
				r.Height = Math.Max(0, TimeRectangle.Height - r.Height);
				// We clear the context to explicitly tell that we don't want per node grids
				_grids.Paint(g, r, showOnTop, false, null);
			}
		}

		private void PaintRows(Graphics g)
		{
			int count = RowCount;
			if (count == 0) return;
			Rectangle area = TimeRectangle;
			int startingRow = IsPrinting()
				? GanttSheetPrintingContext.FirstVisibleRow
				: FirstVisibleRow;
			int width = IsPrinting()
				? GanttSheetPrintingContext.Width - area.X
				: area.Width;

			// Only the rows that intersect the clip are painted, and the loop stops after the
			// first row below the clip.
			Rectangle clip = Rectangle.Round(g.ClipBounds);
			Rectangle rect = new Rectangle(area.X, area.Y, width, 0);
			bool rightToLeft = IsRightToLeft();
			Region oldClip = g.Clip;
			Brush backBrush = BackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(BackColor)
				: new SolidBrush(BackColor);
			Brush foreBrush = ForeColor.IsSystemColor
				? SystemBrushes.FromSystemColor(ForeColor)
				: new SolidBrush(ForeColor);
			Brush altBackBrush = AlternatingBackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(AlternatingBackColor)
				: new SolidBrush(AlternatingBackColor);
			Brush selectedBackBrush = SelectionBackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(SelectionBackColor)
				: new SolidBrush(SelectionBackColor);
			Brush selectedForeBrush = SelectionForeColor.IsSystemColor
				? SystemBrushes.FromSystemColor(SelectionForeColor)
				: new SolidBrush(SelectionForeColor);
			Pen gridPen = SystemPens.Control;
			int dashOffset = 0;
			// The solid style draws no separator lines here. Other styles use a pen in the grid
			// color, with the dash phase aligned to the reference date, so the dashes stay fixed
			// to time while scrolling.
			if (GridLineStyle != GridLineStyle.Solid)
			{
				gridPen = new Pen(_gridLineColor);
				switch (GridLineStyle)
				{
					case GridLineStyle.Dash:
						gridPen.DashStyle = DashStyle.Dash;
						break;
					case GridLineStyle.Dot:
						gridPen.DashStyle = DashStyle.Dot;
						break;
					case GridLineStyle.DashDot:
						gridPen.DashStyle = DashStyle.DashDot;
						break;
					case GridLineStyle.DashDotDot:
						gridPen.DashStyle = DashStyle.DashDotDot;
						break;
				}
                int dashLength = 0;
				if (gridPen.DashStyle != DashStyle.Solid)
				{
					foreach (float f in gridPen.DashPattern)
					{
						dashLength += (int) f;
					}
				}
				if (dashLength != 0)
				{
					// The phase is the reference date's pixel location modulo the pattern length,
					// folded into 0..length-1. For example, a location of -7 with a pattern of 4
					// gives floor(7) % 4 = 3.
					dashOffset = (int) Math.Floor(-GetLocation(ReferenceDate)) % dashLength;
					if (dashOffset < 0) dashOffset = dashLength + dashOffset;
				}
			}
			Font f_ = Font;
			try
			{
				int currentHeight = area.Y;
				for (int i = startingRow; i < count; i++)
				{
					int height = GetRowHeight(i);
					rect.Y = currentHeight;
					rect.Height = height;
					// A row is drawn when it touches the clip. The test is inclusive at both ends.
					if (currentHeight <= clip.Bottom && currentHeight + height >= clip.Y)
					{
						g.Clip = oldClip;
						g.IntersectClip(rect);
						Brush bb = backBrush;
						Brush fb;
						// The selection colors are not used when printing.
						if (!IsPrinting() && ShowSelectedRows && RowController.IsSelected(i))
						{
							bb = selectedBackBrush;
							fb = selectedForeBrush;
						}
						else
						{
							fb = foreBrush;
							// Even rows use the back color and odd rows use the alternating color,
							// which falls back to the back color when unset.
							if (i%2 == 0)
							{
								bb = backBrush;
							}
							else
							{
								bb = altBackBrush;
							}
						}
						if (OwnerDraw)
						{
							// The owner-draw args object is reused for every row and cleared after
							// each call. Handlers must not keep it.
							_ownerDrawArgs.Initialize(g, this, i, rect, bb, fb, Font, false, rightToLeft);
							OnDrawRow(_ownerDrawArgs);
							_ownerDrawArgs.Clean();
						}
						else
						{
							PaintRow(g, i, rect, f_, fb, bb, rightToLeft);
						}
						if (GridLineStyle != GridLineStyle.Solid)
						{
							g.DrawLine(gridPen, rect.X - dashOffset, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
						}
					}
					currentHeight += height;
					if (currentHeight > clip.Bottom) break;
				}
			} finally
			{
				if (GridLineStyle != GridLineStyle.Solid)
				{
					gridPen.Dispose();
				}
				// Only brushes made here are disposed. System brushes are shared and must not be
				// disposed.
				if (!BackColor.IsSystemColor)
				{
					backBrush.Dispose();
				}
				if (!ForeColor.IsSystemColor)
				{
					foreBrush.Dispose();
				}
				if (!AlternatingBackColor.IsSystemColor)
				{
					altBackBrush.Dispose();
				}
				if (!SelectionBackColor.IsSystemColor)
				{
					selectedBackBrush.Dispose();
				}
				if (!SelectionForeColor.IsSystemColor)
				{
					selectedForeBrush.Dispose();
				}
				g.Clip = oldClip;
			}
		}

		private void PaintBackgroundRows(Graphics g)
		{
			int count = RowCount;
			if (count == 0) return;
			int startingRow = IsPrinting()
				? GanttSheetPrintingContext.FirstVisibleRow
				: FirstVisibleRow;

			Brush backBrush = BackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(BackColor)
				: new SolidBrush(BackColor);
			Brush altBackBrush = AlternatingBackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(AlternatingBackColor)
				: new SolidBrush(AlternatingBackColor);
			Brush selectedBackBrush = SelectionBackColor.IsSystemColor
				? SystemBrushes.FromSystemColor(SelectionBackColor)
				: new SolidBrush(SelectionBackColor);

			Rectangle clip = Rectangle.Round(g.ClipBounds);
			// The clip is grown by 1 pixel so that rows touching its edge are not skipped through
			// rounding.
			clip.Inflate(1, 1);
			bool backgroundImage = BackgroundImage != null;

			Rectangle r = TimeRectangle;
			try
			{
				for (int i = startingRow; i < count; i++)
				{
					// With a background image, only the selected rows get a fill, so the image
					// shows through the other rows.
					bool draw = !backgroundImage;
					int height = GetRowHeight(i);
					r.Height = height;
					if (r.Y <= clip.Bottom && r.Y + height >= clip.Y)
					{
						Brush brush;
						if (!IsPrinting() && ShowSelectedRows && RowController.IsSelected(i))
						{
							brush = selectedBackBrush;
							draw = true;
						}
						else
						{
							if (i%2 == 0)
							{
								brush = backBrush;
							}
							else
							{
								brush = altBackBrush;
							}
						}
						if (draw)
						{
							if (OwnerDraw)
							{
								_ownerDrawArgs.Initialize(g, this, i, r, brush, null, null, true, IsRightToLeft());
								OnDrawRow(_ownerDrawArgs);
								_ownerDrawArgs.Clean();
							}
							else
							{
								PaintRowBackground(g, i, r, brush);
							}
						}
					}
					r.Y += height;
					if (r.Y > clip.Bottom) break;
				}
			} finally
			{
				if (!BackColor.IsSystemColor)
				{
					backBrush.Dispose();
				}
				if (!AlternatingBackColor.IsSystemColor)
				{
					altBackBrush.Dispose();
				}
				if (!SelectionBackColor.IsSystemColor)
				{
					selectedBackBrush.Dispose();
				}
			}
		}

		#endregion

		#region Auto-resizing of rows

		/// <summary>
		/// Gets/Sets a value indicating whether rows should automatically resized or not.
		/// </summary>
		/// <remarks>
		/// When this property is set to false, rows grow only in order to display
		/// all the content of activities, but never decrease in height. When the
		/// property is set to true, rows automatically resize to an optimal size
		/// depending on the content.
		/// </remarks>
		[Category("Layout")]
		[DefaultValue(false)]
		[Description("Indicates whether rows are automatically resized based on their content.")]
		public bool AutoSizedRows
		{
			get { return GetFlag(FlagAutoSizedRows); }
			set
			{
				if (value != AutoSizedRows)
				{
					SetFlag(FlagAutoSizedRows, value);
					OnAutoSizedRowsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="AutoSizedRows"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the AutoSizedRows property is changed on the control.")]
		public event EventHandler AutoSizedRowsChanged
		{
			add { Events.AddHandler(EventAutoSizedRows, value); }
			remove { Events.RemoveHandler(EventAutoSizedRows, value); }
		}

		/// <summary>
		/// Raises the <see cref="AutoSizedRowsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnAutoSizedRowsChanged(EventArgs e)
		{
			FireEvent(EventAutoSizedRows, e);
			CheckRowSizes();
		}

		#endregion

		#region Interactive handling

		/// <summary>
		/// Returns information about what lies at the specified point.
		/// </summary>
		/// <param name="point">The point to test.</param>
		/// <returns>A <see cref="HitTestInfo"/>.</returns>
		public abstract HitTestInfo HitTest(Point point);

		/// <summary>
		/// Gets the <see cref="System.Windows.Forms.ToolTip"/> for this <see cref="GanttSheet"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolTip ToolTip
		{
			get { return _tooltip; }
		}

		/// <summary>
		/// Occurs when an interaction starts on the control.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when an interaction starts on the control.")]
		public event EventHandler BeginInteraction
		{
			add { Events.AddHandler(EventBeginInteraction, value); }
			remove { Events.RemoveHandler(EventBeginInteraction, value); }
		}

		/// <summary>
		/// Raises the <see cref="BeginInteraction"/> event.
		/// </summary>
		/// <param name="args">Event arguments used when notifying listeners.</param>
		protected virtual void OnBeginInteraction(EventArgs args)
		{
			FireEvent(EventBeginInteraction, args);
		}

		/// <summary>
		/// Occurs when an interaction ends on the control.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when an interaction ends on the control.")]
		public event EventHandler EndInteraction
		{
			add { Events.AddHandler(EventEndInteraction, value); }
			remove { Events.RemoveHandler(EventEndInteraction, value); }
		}

		/// <summary>
		/// Raises the <see cref="EndInteraction"/> event.
		/// </summary>
		/// <param name="args">Event arguments used when notifying listeners.</param>
		protected virtual void OnEndInteraction(EventArgs args)
		{
			FireEvent(EventEndInteraction, args);
		}

		/// <summary>
		/// Raises the <see cref="QueryActivityEditable"/> event.
		/// </summary>
		/// <param name="args">Event arguments used when notifying listeners.</param>
		protected virtual void OnQueryActivityEditable(QueryActivityEditableEventArgs args)
		{
			if (QueryActivityEditable != null)
			{
				QueryActivityEditable(this, args);
			}
		}

		/// <summary>
		/// Returns whether the specified activity can be edited interactively.
		/// </summary>
		/// <param name="activity">The activity to test.</param>
		/// <returns><c>true</c> if the activity can be edited.</returns>
		public virtual bool IsActivityEditable(IActivity activity)
		{
			// An activity is editable unless it was locked through SetActivityEditable. The
			// QueryActivityEditable handlers can still override the result in either direction.
			bool editable = !_nonEditableActivities.Contains(activity);
			QueryActivityEditableEventArgs args = new QueryActivityEditableEventArgs(activity, editable);
			OnQueryActivityEditable(args);
			return args.CanEditActivity;
		}

		/// <summary>
		/// Occurs before an activity is changed by a mouse interaction, to check whether
		/// the activity can be edited.
		/// </summary>
		[Category("Behavior")]
		[Description("Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited.")]
		public event QueryActivityEditableEventHandler QueryActivityEditable;

		/// <summary>
		/// With keepState false, or with no model, every lock is dropped. Otherwise only the
		/// entries that left this model are removed. They are collected first because the Hashtable
		/// cannot be changed while its keys are enumerated.
		/// </summary>
		private void ResetNonEditableActivities(bool keepState)
		{
			if (!keepState || GanttModel == null)
			{
				_nonEditableActivities.Clear();
				return;
			}
			List<IActivity> toRemove = null;
			foreach (IActivity activity in _nonEditableActivities.Keys)
			{
				if (activity.GanttModel != GanttModel || !activity.IsInModel)
				{
					if (toRemove == null)
					{
						toRemove = new List<IActivity>();
					}
					toRemove.Add(activity);
				}
			}
			if (toRemove != null)
			{
				foreach (IActivity activity in toRemove)
				{
					_nonEditableActivities.Remove(activity);
				}
			}
		}

		private void ResetNonEditableActivities(IActivity activity)
		{
			if (_nonEditableActivities[activity] != null)
			{
				_nonEditableActivities.Remove(activity);
			}
		}

		/// <summary>
		/// Sets whether the specified activity can be edited interactively.
		/// </summary>
		/// <param name="activity">The activity.</param>
		/// <param name="editable"><c>true</c> to allow editing.</param>
		public void SetActivityEditable(IActivity activity, bool editable)
		{
			if (activity == null)
			{
				throw new ArgumentNullException("activity");
			}
			// Only activities in the current model can be locked or unlocked. This keeps the set
			// prunable by ResetNonEditableActivities.
			if (activity.GanttModel != GanttModel || !activity.IsInModel)
			{
				throw new ArgumentException("The activity is not in the edited model");
			}
			if (editable)
			{
				_nonEditableActivities.Remove(activity);
			}
			else
			{
				// The activity is stored as both key and value. A non-null value is what the
				// single-activity reset tests for.
				_nonEditableActivities[activity] = activity;
			}
		}

		/// <summary>
		/// Determines whether the specified key is an input key.
		/// </summary>
		/// <param name="key">The key to test.</param>
		/// <returns><c>true</c> if the key is handled by the control.</returns>
		protected override bool IsInputKey(Keys key)
		{
			switch (key)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					return true;
				default:
					return base.IsInputKey(key);
			}
		}

		private int CurrentRow
		{
			get
			{
				if (_rowController != null) return _rowController.CurrentRow;
				return 0;
			}
			set
			{
				if (_rowController != null)
				{
					_rowController.CurrentRow = value;
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="Control.KeyDown"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Navigation errors are reported through InteractionException rather than thrown.
			try
			{
				switch (e.KeyCode)
				{
					case Keys.Left:
					case Keys.Right:
						e.Handled = true;
						break;
					case Keys.Up:
						if (CurrentRow > 0)
						{
							CurrentRow -= 1;
							EnsureRowVisible(CurrentRow);
						}
						e.Handled = true;
						break;
					case Keys.Down:
						if (CurrentRow < RowCount - 1)
						{
							CurrentRow += 1;
							EnsureRowVisible(CurrentRow);
						}
						e.Handled = true;
						break;
					case Keys.Home:
						CurrentRow = 0;
						EnsureRowVisible(0);
						e.Handled = true;
						break;
					case Keys.End:
						if (RowCount > 0)
						{
							CurrentRow = RowCount - 1;
							EnsureRowVisible(CurrentRow);
						}
						e.Handled = true;
						break;
					case Keys.PageUp:
						if (RowCount > 0)
						{
							// PageUp aims at the row that brings the current row's bottom to the
							// visible bottom. A partly hidden top row is skipped in favor of the
							// next one.
							int visibleHeight = GetVisibleHeight();
							int position = Math.Max(0,
								PositionFromRowIndex(CurrentRow) + GetRow(CurrentRow).Height - visibleHeight);
							int row = RowIndexFromPosition(position);
							if (row != RowCount - 1 && row != 0 &&
								PositionFromRowIndex(row) - VerticalOffset < 0)
							{
								row++;
							}
							EnsureRowVisible(row);
						}
						e.Handled = true;
						break;
					case Keys.PageDown:
						if (RowCount > 0)
						{
							int visibleHeight = GetVisibleHeight();
							// PageDown aims one visible height below the current row. A row that
							// would be cut off at the bottom is replaced by the previous one.
							int position = PositionFromRowIndex(CurrentRow) + visibleHeight;
							int row = Math.Min(RowCount - 1, RowIndexFromPosition(position));
							if (row != RowCount - 1 && row != 0 &&
								PositionFromRowIndex(row) + GetRow(row).Height - VerticalOffset > visibleHeight)
							{
								row--;
							}
							EnsureRowVisible(row);
						}
						e.Handled = true;
						break;
				}
				base.OnKeyDown(e);
			} catch (Exception ex)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
			}
		}

		/// <summary>
		/// The anchor is only valid while it indexes an existing row. Row removals can invalidate
		/// it.
		/// </summary>
		private bool ValidSelectionAnchor()
		{
			return _selectionAnchor >= 0 && _selectionAnchor < RowCount;
		}

		/// <summary>
		/// A click on an image copy of the sheet is replayed. Scroll bar parts are mapped to scroll
		/// actions, and any other point becomes a left mouse down and up.
		/// </summary>
		internal void OnImageClick(Point pt)
		{
			if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible))
			{
				if (_hScrollBar.Bounds.Contains(pt))
				{
					using (ScrollBarWrapper wrapper = new ScrollBarWrapper(_hScrollBar))
					{
						pt.Offset(-_hScrollBar.Left, -_hScrollBar.Top);
						ScrollEventType type = wrapper.HitTest(pt);
						switch (type)
						{
							case ScrollEventType.SmallDecrement:
							case ScrollEventType.SmallIncrement:
							case ScrollEventType.LargeDecrement:
							case ScrollEventType.LargeIncrement:
								_hScrollBar.DoScroll(type);
								break;
							default:
								wrapper.OnClick(pt);
								break;
						}
						return;
					}
				}
			}
			if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible))
			{
				if (_vScrollBar.Bounds.Contains(pt))
				{
					using (ScrollBarWrapper wrapper = new ScrollBarWrapper(_vScrollBar))
					{
						pt.Offset(-_vScrollBar.Left, -_vScrollBar.Top);
						ScrollEventType type = wrapper.HitTest(pt);
						if (type == ScrollEventType.SmallDecrement
							|| type == ScrollEventType.SmallIncrement)
						{
							int value = GetNewVScrollBarValue(type);
							if (value >= 0)
							{
								_vScrollBar.Value = value;
							}
						}
						else
						{
							wrapper.OnClick(pt);
						}
					}
					return;
				}
			}
			MouseEventArgs args =
				new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
			OnMouseDown(args);
			OnMouseUp(args);
		}

	    protected override void WndProc(ref Message m)
		{
			// On WM_CANCELMODE, such as when focus is taken away, any interaction is cancelled,
			// the cursor is restored and the tooltips are hidden.
			if (m.Msg == (int) UnsafeNativeMethods.WM_CANCELMODE)
			{
				_cancelInteraction = true;
				RestoreCursor();
				if (_tooltip != null)
				{
					_tooltip.SetToolTip(this, null);
					_tooltipObject = null;
					_tooltip.Active = false;
				}
				EditingToolTip.HideToolTip(this);
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Raises the <see cref="Control.MouseDown"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// WM_CANCELMODE raised during the base handler sets the flag. The click is then
			// ignored so the interaction does not start.
			try
			{
				_cancelInteraction = false;
				base.OnMouseDown(e);
				if (_cancelInteraction)
					return;
				Rectangle r = TimeRectangle;
				// Only single clicks inside the time area on a row change the selection.
				if (e.Clicks == 1 && r.Contains(e.X, e.Y))
				{
					int row = RowFromPosition(e.Y);
					if (row != -1)
					{
						bool update = true;
						// A right click keeps an existing selection that includes the row, so a
						// context action can apply to all selected rows.
						if (e.Button == MouseButtons.Right)
						{
							RowController.CurrentRow = row;
							if (!RowController.IsSelected(row))
							{
								RowController.SetSelectionInterval(row, row);
							}
							_selectionAnchor = row;
						} else if (e.Button == MouseButtons.Left)
						{
							// Shift-click extends from the anchor. This works only with
							// MultiSelect on and an anchor inside the current row range.
							if (MultiSelect &&
								((Control.ModifierKeys & Keys.Shift) != 0) &&
								ValidSelectionAnchor())
							{
								int begin = (_selectionAnchor < row) ? _selectionAnchor : row;
								int end = (_selectionAnchor > row) ? _selectionAnchor : row;
								RowController.CurrentRow = row;
								RowController.SetSelectionInterval(begin, end);
							} else
							{
								bool multi =
									((Control.ModifierKeys & Keys.Control) != 0);
								RowController.CurrentRow = row;
								if (multi)
								{
									// Ctrl-click toggles the row. Without MultiSelect, it replaces
									// the selection instead of adding to it.
									if (RowController.IsSelected(row))
									{
										RowController.RemoveSelectionInterval(row, row);
									} else if (MultiSelect)
									{
										RowController.AddSelectionInterval(row, row);
									} else
									{
										RowController.SetSelectionInterval(row, row);
									}
								} else
								{
									RowController.SetSelectionInterval(row, row);
								}
								_selectionAnchor = row;
							}
						} else
						{
							update = false;
						}
						// A controller that is a control is repainted at once, so its selection
						// matches the sheet's.
						if (update && RowController is Control)
						{
							((Control) RowController).Update();
						}
					}
				}
			} catch (Exception ex)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
			}
		}

		/// <summary>
		/// Raises the <see cref="Control.MouseWheel"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			try
			{
				base.OnMouseWheel(e);
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					if (e.Delta > 0)
					{
						ZoomIn();
					} else
					{
						ZoomOut();
					}
				} else if (((ModifierKeys == Keys.None)) && RowCount > 0)
				{
					// Without modifier keys, the wheel scrolls by whole rows, one row per scroll
					// line. For example, a delta of -120 with 3 lines moves 3 rows down. Ctrl
					// zooms instead.
					int value = VerticalOffset;
					int delta = SystemInformation.MouseWheelScrollLines * (e.Delta/120);
					int row = RowIndexFromPosition(value);
					for (int i = 0; i < Math.Abs(delta); i++)
					{
						if (delta < 0)
						{
							// Scrolling stops at the last row and at the first row.
							if (row >= RowCount - 1) break;
							value += GetRowHeight(row++);
						} else
						{
							if (row == 0) break;
							value -= GetRowHeight(row = row - 1);
						}
					}
					VerticalScrollTo(value, true);
				}
			} catch (Exception ex)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
			}
		}

		/// <summary>
		/// Raises the <see cref="GanttSheet.InteractionException"/> event.
		/// </summary>
		/// <param name="args">Event arguments used when notifying listeners.</param>
		protected virtual void OnInteractionException(UnhandledExceptionEventArgs args)
		{
			if (InteractionException != null)
			{
				InteractionException(this, args);
			}
		}

		/// <summary>
		/// The original cursor is saved only on the first temporary change, so chained temporary
		/// cursors restore to the original one.
		/// </summary>
		internal void SetTemporaryCursor(Cursor c)
		{
			if (!GetFlag(FlagCursorNeedRestore))
			{
				SetFlag(FlagCursorNeedRestore, true);
				_restoreCursor = Cursor;
			}
			Cursor = c;
		}

		internal void RestoreCursor()
		{
			if (GetFlag(FlagCursorNeedRestore))
			{
				SetFlag(FlagCursorNeedRestore, false);
				Cursor = _restoreCursor;
			}
		}

		/// <summary>
		/// Occurs when the Gantt sheet fires up an exception during an interaction.
		/// The exception is thrown in the interactivity code and triggers this event
		/// when unhandled.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when an exception is being thrown during an interaction in the control.")]
		public event UnhandledExceptionEventHandler InteractionException;

		/// <summary>
		/// Gets/Sets a value indicating whether multiple rows can be selected.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Localizable(true)]
		[Category("Behavior")]
		[Description("Allows multiple rows to be selected.")]
		public bool MultiSelect
		{
			get { return GetFlag(FlagMultiSelect); }
			set
			{
				if (MultiSelect != value)
				{
					SetFlag(FlagMultiSelect, value);
					OnMultiSelectChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="MultiSelect"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the MultiSelect property is changed on the control.")]
		public event EventHandler MultiSelectChanged
		{
			add { Events.AddHandler(EventMultiSelectChanged, value); }
			remove { Events.RemoveHandler(EventMultiSelectChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="MultiSelectChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnMultiSelectChanged(EventArgs e)
		{
			FireEvent(EventMultiSelectChanged, e);
		}

		/// <summary>
		/// Occurs before an activity was changed by a mouse interaction.
		/// </summary>
		/// <remarks>
		/// This event occurs before the time interval of an activity is changed
		/// using the mouse pointer.
		/// </remarks>
		[Category("Behavior")]
		[Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
		public event BeforeEditActivityEventHandler BeforeEditActivity;

		/// <summary>
		/// Raises the <see cref="BeforeEditActivity"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnBeforeEditActivity(BeforeEditActivityEventArgs e)
		{
			if (BeforeEditActivity != null)
			{
				BeforeEditActivity(this, e);
			}
		}

		/// <summary>
		/// Gets/Sets the format expression used for activity tooltips.
		/// </summary>
		[Category("Behavior")]
		[Description("The format of tooltip for activities.")]
		public string ActivityToolTip
		{
			get { return _activityTooltip; }
			set
			{
				// Null is stored as empty. The expression is parsed before anything is assigned,
				// so a parse failure leaves the old tooltip in place.
				if (value == null) value = string.Empty;
				if (value != _activityTooltip)
				{
					Expression expression = new Expression(value);
					expression.Parse();
					_activityTooltip = value;
					_activityTooltipExpression = expression;
					OnActivityToolTipChanged(EventArgs.Empty);
				}
			}
		}

		internal bool ShouldSerializeActivityToolTip()
		{
			return ActivityToolTip != _defaultActivityToolTipFormat;
		}

		internal void ResetActivityToolTip()
		{
			ActivityToolTip = _defaultActivityToolTipFormat;
		}

		/// <summary>
		/// Occurs when the <see cref="ActivityToolTip"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ActivityToolTip property is changed on the control.")]
		public event EventHandler ActivityToolTipChanged
		{
			add { Events.AddHandler(EventActivityToolTipChanged, value); }
			remove { Events.RemoveHandler(EventActivityToolTipChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="ActivityToolTipChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnActivityToolTipChanged(EventArgs e)
		{
			FireEvent(EventActivityToolTipChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether tooltips should be shown on activities.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether tooltips should be displayed on activities.")]
		public bool ShowEditingToolTips
		{
			get { return GetFlag(FlagShowEditingTooltips); }
			set
			{
				if (value != ShowEditingToolTips)
				{
					SetFlag(FlagShowEditingTooltips, value);
					OnShowEditingToolTipsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ShowEditingToolTips"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ShowEditingToolTips property is changed on the control.")]
		public event EventHandler ShowEditingToolTipsChanged
		{
			add { Events.AddHandler(EventShowEditingToolTipsChanged, value); }
			remove { Events.RemoveHandler(EventShowEditingToolTipsChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="ShowEditingToolTipsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnShowEditingToolTipsChanged(EventArgs e)
		{
			FireEvent(EventShowEditingToolTipsChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether tooltips should be shown on tooltips.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether tooltips should be displayed on activities.")]
		public bool ShowTooltips
		{
			get { return GetFlag(FlagShowTooltips); }
			set
			{
				if (value != ShowTooltips)
				{
					SetFlag(FlagShowTooltips, value);
					OnShowToolTipsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ShowTooltips"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ShowTooltips property is changed on the control.")]
		public event EventHandler ShowToolTipsChanged
		{
			add { Events.AddHandler(EventShowToolTipsChanged, value); }
			remove { Events.RemoveHandler(EventShowToolTipsChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="ShowToolTipsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnShowToolTipsChanged(EventArgs e)
		{
			FireEvent(EventShowToolTipsChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether tooltips should be shown on tooltips.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether tooltips should be displayed using activity bar styles.")]
		public bool EnableStyleToolTips
		{
			get { return GetFlag(FlagEnableStyleToolTip); }
			set
			{
				if (value != EnableStyleToolTips)
				{
					SetFlag(FlagEnableStyleToolTip, value);
					OnEnableStyleToolTipsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="EnableStyleToolTips"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the EnableStyleToolTips property is changed on the control.")]
		public event EventHandler EnableStyleToolTipsChanged
		{
			add { Events.AddHandler(EventEnableStyleToolTipsChanged, value); }
			remove { Events.RemoveHandler(EventEnableStyleToolTipsChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="EnableStyleToolTipsChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnEnableStyleToolTipsChanged(EventArgs e)
		{
			FireEvent(EventEnableStyleToolTipsChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether scrolling is instantaneous or
		/// delayed.
		/// </summary>
		/// <remarks>
		/// If scrolling is delayed, then time scrollbars will always scroll to
		/// the new scroll value only when the user releases the thumb.
		/// </remarks>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Localizable(true)]
		[Description("Indicates if scrolling with the time scrollbar is instantaneous or delayed until the user releases the thumb.")]
		public bool InstantTimeScrolling
		{
			get { return _hScrollBar.InstantTimeScrolling; }
			set { _hScrollBar.InstantTimeScrolling = value; }
		}

		/// <summary>
		/// Gets/Sets a value indicating wether activities can be edited interactively.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer.")]
		public bool CanEditActivities
		{
			get { return GetFlag(FlagCanEditActivities); }
			set
			{
				if (value != CanEditActivities)
				{
					SetFlag(FlagCanEditActivities, value);
					OnCanEditActivitiesChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="CanEditActivities"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the CanEditActivities property is changed on the control.")]
		public event EventHandler CanEditActivitiesChanged
		{
			add { Events.AddHandler(EventCanEditActivitiesChanged, value); }
			remove { Events.RemoveHandler(EventCanEditActivitiesChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="CanEditActivitiesChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnCanEditActivitiesChanged(EventArgs e)
		{
			FireEvent(EventCanEditActivitiesChanged, e);
		}

		/// <summary>
		/// Gets/Sets a value indicating whether modification of activities is
		/// instantaneous or not.
		/// </summary>
		/// <remarks>
		/// When this property is set to false, activities are rendered with
		/// a temporary bar showing the desired new time interval. When it is set
		/// to <c>true</c>, the new interval is rendered directly at the new position.
		/// </remarks>
		[Category("Behavior")]
		[Description("Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous.")]
		[DefaultValue(true)]
		public bool InstantEditing
		{
			get { return GetFlag(FlagInstantEditing); }
			set
			{
				if (value != InstantEditing)
				{
					SetFlag(FlagInstantEditing, value);
					OnInstantEditingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="InstantEditing"/> property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the InstantEditing property is changed on the control.")]
		public event EventHandler InstantEditingChanged
		{
			add { Events.AddHandler(EventInstantEditingChanged, value); }
			remove { Events.RemoveHandler(EventInstantEditingChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="InstantEditingChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments used when notifying listeners.</param>
		protected virtual void OnInstantEditingChanged(EventArgs e)
		{
			FireEvent(EventInstantEditingChanged, e);
		}

		internal virtual void CheckRowSizes()
		{
		}

		/// <summary>
		/// Zooms so that everything set in the <see cref="TimeBounds"/>
		/// becomes visible.
		/// </summary>
		/// <param name="animate"><see langword="true"/> to use a smooth zooming
		/// effect</param>
		public void ZoomToFit(bool animate)
		{
			// For a linear timeline, the visible interval is solved so that the time bounds fill
			// the width minus the margin on each side. If the margin leaves no room, it is
			// dropped. The results are clamped to the DateTime range.
			int maxNumberOfIterations = 5;
			if (TimeLine.IsLinear)
			{
				double margin = _hScrollBar.TimeMargin;
				double timeWidth = TimeRectangle.Width;
				// A width of 2 pixels or less is too small to fit anything.
				if (timeWidth <= 2)
					return;
				if (timeWidth - 2 * margin < 0)
					margin = 0;
				double maxTicks = TimeBounds.EndTime.Ticks;
				double minTicks = TimeBounds.StartTime.Ticks;
				// This solves for the interval start that maps the bounds start to pixel margin
				// and the bounds end to width - margin. The interval end is then mirrored around
				// the bounds.
				double minValue = (margin*maxTicks + (margin - timeWidth)*minTicks)/(2*margin - timeWidth);
				double maxValue = maxTicks + minTicks - minValue;
				if (minValue > DateTime.MaxValue.Ticks)
				{
					minValue = minTicks;
				}
				if (minValue < DateTime.MinValue.Ticks)
				{
					minValue = minTicks;
				}
				if (maxValue > DateTime.MaxValue.Ticks)
				{
					maxValue = maxTicks;
				}
				if (maxValue < DateTime.MinValue.Ticks)
				{
					maxValue = maxTicks;
				}
				if (maxValue > minValue)
				{
					SetTimeInterval(new DateTime((long)minValue),
						new DateTime((long)maxValue), animate);
				}
			} else
			{
				// A non-linear timeline changes scale as the interval changes, so the margins are
				// re-read and applied several times to converge.
				for (int i = 0; i < maxNumberOfIterations; i++)
				{
					SetTimeInterval(_hScrollBar.MinimumTimeWithMargin,
						_hScrollBar.MaximumTimeWithMargin);
				}
			}
		}

        #region UseActivityCursors handling

        #region Style cursors access

        /// <summary>
		/// Returns the cursor to use for a <see cref="ActivityBarStyle"/>.
		/// </summary>
		/// <param name="obj">The object used by the style.</param>
		/// <param name="style">The activity bar style.</param>
		/// <param name="action">The desired action to perform.</param>
		/// <returns>A <see cref="Cursor"/>.</returns>
		public virtual Cursor GetStyleCursor(object obj, ActivityBarStyle style,
			ActivityBarStyle.EditAction action)
		{
			// A style's own cursor wins. The start and end edges map to the west and east cursors,
			// swapped in right-to-left layout.
			Cursor c = style.GetCursor(obj, action);
			if (c != null) return c;
			switch (action)
			{
				case ActivityBarStyle.EditAction.FromProperty:
					if (IsRightToLeft()) return SizeEastCursor;
					return SizeWestCursor;
				case ActivityBarStyle.EditAction.ToProperty:
					if (!IsRightToLeft()) return SizeEastCursor;
					return SizeWestCursor;
				case ActivityBarStyle.EditAction.FromAndToProperties:
					return MoveCursor;
				default:
					return null;
			}
		}

		#endregion

		#region Style actions helpers

		/// <summary>
		/// Returns the edit action after a left button down in an activity given
		/// a specified style.
		/// </summary>
		/// <param name="obj">The object the style applies to.</param>
		/// <param name="style">The activity bar style.</param>
		/// <param name="type">The hit test type being performed.</param>
		/// <returns>An <see cref="ActivityBarStyle.EditAction"/>, telling what activity
		/// change will be performed.</returns>
		public virtual ActivityBarStyle.EditAction GetStyleEditAction(object obj, 
			ActivityBarStyle style, ActivityBarStyle.HitTestType type)
		{
			return style.GetEditAction(obj, type);
		}

		/// <summary>
		/// Returns the tooltip to be shown when hovering over an activity with the
		/// mouse pointer.
		/// </summary>
		/// <param name="activity">The activity that is being hovered.</param>
		/// <returns>The tooltip associated with the activity at a given point.</returns>
		public virtual string GetActivityToolTip(IActivity activity)
		{
			// A single evaluation context is reused. Its object is cleared afterward so the
			// activity is not kept alive. Evaluation errors yield a fixed text.
			if (_activityTooltipContext == null)
			{
				_activityTooltipContext = new ActivityEvaluationContext(activity);
			} else
			{
				_activityTooltipContext.Object = activity;
			}
			try
			{
				return _activityTooltipExpression.EvalString(_activityTooltipContext);
			} catch (FormatException)
			{
				return "Bad Format";
			} catch (ArgumentException)
			{
				return "Bad Format";
			} catch (InvalidCastException)
			{
				return "Bad Format";
			} finally
			{
				_activityTooltipContext.Object = null;
			}
		}

        #endregion

        #region Cursors and tooltip on per-object per-style basis

        /// <summary>
		/// Returns the tooltip to be shown when hovering over an activity with the
		/// mouse pointer on the given style level.
		/// </summary>
		/// <param name="obj">The bar activity obtained from the <see cref="GanttSheet.RowController"/>.</param>
		/// <param name="style">The current style</param>
		/// <returns>A string (potentially empty).</returns>
		public virtual string GetStyleToolTip(object obj, ActivityBarStyle style)
		{
			return style.GetToolTip(obj);
		}

		#endregion
		#endregion

		#region Accessors

		internal int ComputeStyleLines()
		{
			int numberOfLines = ActivityBarStyles.NumberOfLines();
			return numberOfLines;
		}

		internal int GetStyleHeight()
		{
			return GetStyleHeight(ActivityBarStyles, 0);
		}

		internal int GetStyleHeight(int margin)
		{
			return GetStyleHeight(ActivityBarStyles, margin);
		}
		
		/// <summary>
		/// The layout height is n lines, where each extra line adds font height plus margin. For
		/// example, 3 lines with a font height of 13, a bar of 13 and a margin of 4 gives (13+4)*2
		/// + 13 + 4 = 51.
		/// </summary>
		internal int GetStyleHeight(ActivityBarStyleCollection styles, int margin)
		{
			int n = styles.NumberOfLines();
			return (GetFontHeight() + margin)*(n - 1) + ActivityBarHeight + margin;
		}

		internal int GetFontHeight()
		{
			// -1 marks the font height as not yet cached. It is reset by OnFontChanged.
			if (_fontHeight == -1)
			{
				_fontHeight = FontHeight;
			}
			return _fontHeight;
		}

		internal int GetRowPositionWithAlignment(int rowIndex, ActivityBarStyleCollection styles)
		{
			return GetRowPosition(rowIndex) + GetRowOffsetWithAlignment(rowIndex, styles);

		}

		internal int GetRowOffsetWithAlignment(int rowIndex, ActivityBarStyleCollection styles)
		{
			int rowHeight = GetRowHeight(rowIndex);
			return GetVerticalOffsetWithAlignment(rowHeight, styles);
		}

		/// <summary>
		/// The row offset for vertical alignment. Center never goes negative. Far can go negative
		/// when the content is taller than the row.
		/// </summary>
		internal int GetVerticalOffsetWithAlignment(int rowHeight, ActivityBarStyleCollection styles)
		{
			if (styles == null) return 0;
			int layoutHeight = GetStyleHeight(styles, 4);
			int offset;
			switch (VerticalAlignment)
			{
				case StringAlignment.Near:
					offset = 0;
					break;
				case StringAlignment.Center:
					offset = Math.Max(0, (rowHeight - layoutHeight)/2);
					break;
				case StringAlignment.Far:
					offset = rowHeight - layoutHeight;
					break;
				default:
					throw new Exception();
			}
			return offset;
		}

		#endregion

		#endregion

		#region Static initialization

		static GanttSheet()
		{

			SizeAllCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.MoveCursor.cur");
			SizeEWCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.MoveActivityCursor.cur");
			SizeECursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.MoveActivityCursor.cur");
			SizeWCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.ResizeW.cur");
			SizeNSCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.MoveReservationCursor.cur");
			SizeNSPlusCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.CopyReservationCursor.cur");
			PercentCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.PercentCursor.cur");
			LinkCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.Link.cur");
			CrossCursor = GetCursor("GarraTo.Common.Gantt.Resources.Cursors.CreateActivityCursor.cur");

			_defaultActivityToolTipFormat =
					"$activity + ' : ' + ((Name != '')? Name : ID) + '\\n' + $startTime + ' : ' + StartTime + '\\n' + $endTime + ' : ' + EndTime"
						+ "+ '     ' + $duration + ' : ' + Duration";
		}

        #endregion
    }
}
