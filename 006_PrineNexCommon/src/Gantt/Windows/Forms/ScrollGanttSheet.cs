#pragma warning disable 1634, 1691
using System.ComponentModel;
using System.Security.Permissions;

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

#pragma warning disable 618
namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Main control for gantt charts.
	/// </summary>
	[DefaultProperty("RowController"),
	DefaultEvent("GanttSheetClick"),
	Designer("PrineNex.Common.Gantt.Windows.Forms.Design.ScrollGanttSheetDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.ComponentModel.Design.IDesigner)),
	SecurityPermission(SecurityAction.Assert, Unrestricted=true)]
	public abstract class ScrollGanttSheet : Panel ,  ITimeScrollable, ITimeLine , ISupportInitialize, PrineNex.Common.Gantt.Data.IGanttModelProvider {

		/// <summary>
		/// The sheet's horizontal scrollbar is forced visible. The time scale is added after the
		/// sheet, so it is docked first and takes the top strip, and the sheet fills the rest.
		/// </summary>
		protected ScrollGanttSheet() {
			SetStyle(ControlStyles.Selectable , false);
			_timeScale = new TimeScale();
			_timeScale.BorderStyle = BorderStyle.None;
			_timeScale.VisibleDurationChanged += DurationHasChanged;
			_timeScale.VisibleWidthChanged += VisibleWidthHasChanged;
			_timeScale.RowsChanged += TimeScaleRowsHasChanged;
			_timeScale.BackColor = SystemColors.Control;
			_timeScale.ForeColor = SystemColors.ControlText;
			_timeScale.BackgroundColor = SystemColors.Control;

		    _sheet = CreateGanttSheet();
			_sheet.SetDesignHost(this);
			_sheet.BorderStyle = BorderStyle.None;
			_sheet.HScrollBar = PrineNex.Common.Windows.Forms.ScrollBarVisibility.Visible;
			_sheet.TimeRectangleChanged += SheetHasChanged;
			
			_timeScale.Dock = DockStyle.Top;
			_sheet.Dock = DockStyle.Fill;

			SuspendLayout();
			Controls.Add(_sheet);
			Controls.Add(_timeScale);
			ResumeLayout();

			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			BackgroundColor =  SystemColors.AppWorkspace;
			
		    BorderStyle = BorderStyle.Fixed3D;	
            // Assigning null installs and wires a default LinearTimeLine into both child controls.
            // This must come after the children are created, because the setter uses them.
            TimeLine = null;
		}

		/// <summary>
		/// Creates the embedded Gantt sheet.
		/// </summary>
		protected abstract GanttSheet CreateGanttSheet();

		/// <summary>
		/// The time line handlers are detached and replaced with a fresh default, so a shared time
		/// line stops calling into this disposed control.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The Disposed handler is removed first so that disposing a shared component time
				// line later cannot reassign this control's time line.
				if (_timeLine is System.ComponentModel.IComponent) {
					((System.ComponentModel.IComponent)_timeLine).Disposed -= DetachTimeLine;
				}

				_timeLine.TimeLineChanging -= new TimeLineChangeEventHandler(TimeLineIsChanging);
				_timeLine.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
				_timeLine = new LinearTimeLine();

				if (_sheet != null) {
					_sheet.Dispose();
				}

				if (_timeScale != null) {
					_timeScale.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		internal void SetDesignHost(System.ComponentModel.IComponent host) {
			GanttSheet.SetDesignHost(host);
		}

	//---------------------------------------------------------------- 
	//  PROPERTIES 
	//---------------------------------------------------------------- 

        internal bool IsEmbeddedInAWebControl
        {
            get
            {
                return TimeScale.IsEmbeddedInAWebControl;
            }
            // This flag is copied to both children. The getter reads only the time scale's value.
            set
            {
				TimeScale.IsEmbeddedInAWebControl = value;
				GanttSheet.IsEmbeddedInAWebControl = value;
            }
        }

        #region - Time Bounds -

        /// <summary>
        /// The scrolling time bounds of the Gantt sheet.
        /// </summary>
        [Category("Data"), Description("The scrolling time bounds of the Gantt sheet."),
        RefreshProperties(RefreshProperties.All)]
        public ITimeRange TimeBounds {
            get { return GanttSheet.TimeBounds; }
            set { GanttSheet.TimeBounds = value; }
        }
        private bool ShouldSerializeTimeBounds() {
            return GanttSheet.ShouldSerializeTimeBounds();
        }
        private void ResetTimeBounds() {
            GanttSheet.ResetTimeBounds();
        }

        /// <summary>
        /// The right and left margin for time scrolling.
        /// </summary>
        [Category("Behavior"), Description("The right and left margin for time scrolling."),
        DefaultValue(50), Localizable(true),
        RefreshProperties(RefreshProperties.All)]
        public int TimeMargin
        {
            get { return GanttSheet.TimeMargin; }
            set { GanttSheet.TimeMargin = value; }
        }

	    #endregion - Time Bounds -

        #region - Initialization / Pagination -

        /// <summary>
        /// Initializes the control.
        /// </summary>
        public void BeginInit() {
            // Both children enter initialization together so that neither reacts to half-loaded
            // properties.
            _initializing = true;
            _timeScale.BeginInit();
            _sheet.BeginInit();
        }

        internal bool IsInitializing
        {
            get
            {
                return _initializing;
            }
        }

        /// <summary>
        /// Acknowledge the control initialization is complete
        /// </summary>
        public void EndInit() {
            // _initializing is cleared first because SyncGridWithTimeScale and SheetHasChanged do
            // nothing while it is set. The margin and grid steps that follow would otherwise be
            // skipped.
            _initializing = false;
			UpdateTimeScaleMargin();
			_timeScale.EndInit();
			_sheet.EndInit();
			if (AutoGrid) {
				SyncGridWithTimeScale();
			}

			UpdateSmallScrollBarIncrement();

			// The stored duration is applied only when a handle exists and the value is positive.
			// Otherwise it stays in _duration until OnCreateControl applies it.
			if (IsHandleCreated && _duration.Ticks > 0) {
				VisibleDuration = _duration;
				_duration = TimeSpan.Zero;
			}
		}

        #endregion - Initialization -

        #region - Layout -

        /// <summary>
        /// Indicates whether the control should have a border
        /// </summary>
		[Category("Appearance"), DefaultValue(BorderStyle.Fixed3D), 
		Description("Inidicates whether or not the panel should have a border.")]
		public new BorderStyle BorderStyle {
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}


        /// <summary>
        /// The background image of the control
        /// </summary>
		/// <value>The background image.</value>
		[
		DefaultValue(null),
		Category("Appearance"),
		Localizable(true),
		Description("The background image of the control.")
		]
		public override Image BackgroundImage
        {
            get { return GanttSheet.BackgroundImage; }
            set { GanttSheet.BackgroundImage = value; }
        }

		[Browsable(false)]
		public override ImageLayout BackgroundImageLayout
		{
			get { return base.BackgroundImageLayout; }
			set { base.BackgroundImageLayout = value; }
		}

        /// <summary>
        /// The background color of the embedded sheet
        /// </summary>
		[
		DefaultValue(typeof(Color), "Window"),
		Category("Colors"),
		Localizable(true),
		Description("The background color."),
		RefreshProperties(RefreshProperties.All),
		]
		public override Color BackColor {
            get { return GanttSheet.BackColor;}
            // Both this panel and the sheet store the color, but the getter reads the sheet's
            // value, since that is what is painted.
            set {
                base.BackColor = value;
                GanttSheet.BackColor = value;
            }
        }

        /// <summary>
        /// The alternating background color of the embedded sheet
        /// </summary>
		[
		Category("Colors"),
		AmbientValue(typeof(Color), ""),
		Localizable(true),
		Description("The alternating background color.")
		]
		public Color AlternatingBackColor {
			get { return GanttSheet.AlternatingBackColor; }
			set { GanttSheet.AlternatingBackColor = value; }
		}

        /// <summary>
        /// Occurs when the AlternatingBackColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the AlternatingBackColor property is changed on the control.")
		]
		public event EventHandler AlternatingBackColorChanged {
			add { GanttSheet.AlternatingBackColorChanged += value; }
			remove { GanttSheet.AlternatingBackColorChanged -= value; }
		}

        internal bool ShouldSerializeAlternatingBackColor() 
        {
            PropertyDescriptor  AlternatingBackColorAttribute = TypeDescriptor.GetProperties(this.GanttSheet) [ "AlternatingBackColor" ];
            if (AlternatingBackColorAttribute == null) {
                return false;
            }
            return AlternatingBackColorAttribute.ShouldSerializeValue(this.GanttSheet);
        }

        /// <summary>
        /// The foreground color of the embedded sheet
        /// </summary>
		[
		DefaultValue(typeof(Color), "WindowText"),
		Category("Colors"),
		Localizable(true),
		Description("The foreground color.")
		]
		public override Color ForeColor {
			get { return base.ForeColor; }
			set {
				base.ForeColor = value;
				GanttSheet.ForeColor = value;
			}
		}

        /// <summary>
        /// The background color of the non-row area of the chart
        /// </summary>
		[
		DefaultValue(typeof(Color), "AppWorkspace"),
		Category("Colors"),
		Localizable(true),
		Description("The color of the non-row area of the chart.")
		]
		public Color BackgroundColor {
			get { return GanttSheet.BackgroundColor; }
			set { GanttSheet.BackgroundColor = value; }
		}

        /// <summary>
        /// Occurs when the BackgroundColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the BackgroundColor property is changed on the control.")
		]
		public event EventHandler BackgroundColorChanged {
			add { GanttSheet.BackgroundColorChanged += value; }
			remove { GanttSheet.BackgroundColorChanged -= value; }
		}

        /// <summary>
        /// The color of grid lines
        /// </summary>
		[
		DefaultValue(typeof(Color), "Control"),
		Category("Colors"),
		Localizable(true),
		Description("The color of grid lines.")
		]
		public Color GridLineColor {
			get { return GanttSheet.GridLineColor; }
			set { GanttSheet.GridLineColor = value; }
		}

        /// <summary>
        /// Occurs when the GridLineColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the GridLineColor property is changed on the control.")
		]
		public event EventHandler GridLineColorChanged {
			add { GanttSheet.GridLineColorChanged += value; }
			remove { GanttSheet.GridLineColorChanged -= value; }
		}

        /// <summary>
        /// The style of horizontal grid lines
        /// </summary>
		[
		DefaultValue(PrineNex.Common.Windows.Forms.GridLineStyle.Solid),
		Category("Appearance"),
		Localizable(true),
		Description("The style of horizontal grid lines.")
		]
		public PrineNex.Common.Windows.Forms.GridLineStyle GridLineStyle {
			get { return GanttSheet.GridLineStyle; }
			set { GanttSheet.GridLineStyle = value; }
		}

        /// <summary>
        /// Occurs when the GridLineStyle property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the GridLineStyle property is changed on the control.")
		]
		public event EventHandler GridLineStyleChanged {
			add { GanttSheet.GridLineStyleChanged += value; }
			remove { GanttSheet.GridLineStyleChanged -= value; }
		}

        /// <summary>
        /// The background color of the time scale
        /// </summary>
		[
		DefaultValue(typeof(Color), "Control"),
		Category("Colors"),
		Localizable(true),
		Description("The background color of the time scale.")
		]
		public Color TimeScaleBackColor {
			get { return _timeScale.BackColor; }
			set{ _timeScale.BackColor = value; }
		}

        /// <summary>
        /// Occurs when the TimeScaleBackColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the TimeScaleBackColor property is changed on the control.")
		]
		public event EventHandler TimeScaleBackColorChanged {
			add { _timeScale.BackColorChanged += value; }
			remove { _timeScale.BackColorChanged -= value; }
		}

        /// <summary>
        /// The foreground color of the time scale
        /// </summary>
		[
		DefaultValue(typeof(Color), "ControlText"),
		Category("Colors"),
		Localizable(true),
		Description("The foreground color of the time scale.")
		]
		public Color TimeScaleForeColor {
			get { return _timeScale.ForeColor; }
			set {_timeScale.ForeColor = value; }
		}

        /// <summary>
        /// Occurs when the TimeScaleForeColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the TimeScaleForeColor property is changed on the control.")
		]
		public event EventHandler TimeScaleColorChanged {
			add { _timeScale.ForeColorChanged += value; }
			remove { _timeScale.ForeColorChanged -= value; }
		}

        /// <summary>
        /// The background color of selected rows
        /// </summary>
		[
		DefaultValue(typeof(Color), "Highlight"),
		Category("Colors"),
		Localizable(true),
		Description("The background color of selected rows.")
		]
		public Color SelectionBackColor {
			get { return GanttSheet.SelectionBackColor; }
			set { GanttSheet.SelectionBackColor = value; }
		}

        /// <summary>
        /// Occurs when the SelectionBackColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the SelectionBackColor property is changed on the control.")
		]
		public event EventHandler SelectionBackColorChanged {
			add { GanttSheet.SelectionBackColorChanged += value; }
			remove { GanttSheet.SelectionBackColorChanged -= value; }
		}

        /// <summary>
        /// The foreground color of selected rows
        /// </summary>
		[
		DefaultValue(typeof(Color), "HighlightText"),
		Category("Colors"),
		Localizable(true),
		Description("The foreground color of selected rows.")
		]
		public Color SelectionForeColor {
			get { return GanttSheet.SelectionForeColor; }
			set { GanttSheet.SelectionForeColor = value; }
		}

        /// <summary>
        /// Occurs when the SelectionForeColor property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the SelectionForeColor property is changed on the control.")
		]
		public event EventHandler SelectionForeColorChanged {
			add { GanttSheet.SelectionForeColorChanged += value; }
			remove { GanttSheet.SelectionForeColorChanged -= value; }
		}

        #endregion - Layout -

        #region - Events -

		/// <summary>
		/// Occurs when the Gantt sheet is clicked.
		/// </summary>
        [Category("Action"), Description("Occurs when the Gantt sheet is clicked.")]
        public event EventHandler GanttSheetClick {
			add { GanttSheet.Click += value; }
			remove { GanttSheet.Click -= value; }
		}

		/// <summary>
		/// Occurs when the time scale is clicked.
		/// </summary>
        [Category("Action"), Description("Occurs when the time scale is clicked.")]
        public event EventHandler TimeScaleClick {
			add { TimeScale.Click += value; }
			remove { TimeScale.Click -= value; }
		}

		/// <summary>
		/// Occurs when the Gantt sheet is double-clicked.
		/// </summary>
        [Category("Action"), Description("Occurs when the Gantt sheet is double-clicked.")]
        public event EventHandler GanttSheetDoubleClick {
			add { GanttSheet.DoubleClick += value; }
			remove { GanttSheet.DoubleClick -= value; }
		}

		/// <summary>
		/// Occurs when the time scale is double-clicked.
		/// </summary>
        [Category("Action"), Description("Occurs when the time scale is double-clicked.")]
        public event EventHandler TimeScaleDoubleClick {
			add { TimeScale.DoubleClick += value; }
			remove { TimeScale.DoubleClick -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over the Gantt sheet and the mouse button is pressed.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is over the Gantt sheet and the mouse button is pressed.")]
        public event MouseEventHandler GanttSheetMouseDown {
			add { GanttSheet.MouseDown += value; }
			remove { GanttSheet.MouseDown -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over the time scale and the mouse button is pressed.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is over the time scale and the mouse button is pressed.")]
        public event MouseEventHandler TimeScaleMouseDown {
			add { TimeScale.MouseDown += value; }
			remove { TimeScale.MouseDown -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer enters the Gantt sheet.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer enters the Gantt sheet.")]
        public event EventHandler GanttSheetMouseEnter {
			add { GanttSheet.MouseEnter += value; }
			remove { GanttSheet.MouseEnter -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer enters the time scale.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer enters the time scale.")]
        public event EventHandler TimeScaleMouseEnter {
			add { TimeScale.MouseEnter += value; }
			remove { TimeScale.MouseEnter -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer hovers over the Gantt sheet.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer hovers over the Gantt sheet.")]
        public event EventHandler GanttSheetMouseHover {
			add { GanttSheet.MouseHover += value; }
			remove { GanttSheet.MouseHover -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer hovers over the time scale.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer hovers over the time scale.")]
        public event EventHandler TimeScaleMouseHover {
			add { TimeScale.MouseHover += value; }
			remove { TimeScale.MouseHover -= value; }
		}
		
		/// <summary>
		/// Occurs when the mouse pointer leaves the Gantt sheet.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer leaves the Gantt sheet.")]
        public event EventHandler GanttSheetMouseLeave {
			add { GanttSheet.MouseLeave += value; }
			remove { GanttSheet.MouseLeave -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer leaves the time scale.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer leaves the time scale.")]
        public event EventHandler TimeScaleMouseLeave {
			add { TimeScale.MouseLeave += value; }
			remove { TimeScale.MouseLeave -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is moved over the Gantt sheet.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is moved over the Gantt sheet.")]
        public event MouseEventHandler GanttSheetMouseMove {
			add { GanttSheet.MouseMove += value; }
			remove { GanttSheet.MouseMove -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is moved over the time scale.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is moved over the time scale.")]
        public event MouseEventHandler TimeScaleMouseMove {
			add { TimeScale.MouseMove += value; }
			remove { TimeScale.MouseMove -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over the Gantt sheet and a mouse button is released.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is over the Gantt sheet and a mouse button is released.")]
        public event MouseEventHandler GanttSheetMouseUp {
			add { GanttSheet.MouseUp += value; }
			remove { GanttSheet.MouseUp -= value; }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over the time scale and a mouse button is released.
		/// </summary>
        [Category("Mouse"), Description("Occurs when the mouse pointer is over the time scale and a mouse button is released.")]
        public event MouseEventHandler TimeScaleMouseUp {
			add { TimeScale.MouseUp += value; }
			remove { TimeScale.MouseUp -= value; }
		}

		#endregion - Events -

		#region - Gantt Sheet Actions -

		/// <summary>
		/// The embedded Gantt sheet
		/// </summary>

		[ReadOnly(true), Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GanttSheet GanttSheet {
			get { return _sheet; }
		}

		/// <summary>
		/// Indicates whether the handling of Gantt sheet rows painting is done by the control or by the user.
		/// </summary>

        [
        DefaultValue(false),
        Category("Behavior"),
        Localizable(true),
        Description("Indicates if the user will handle the painting of Gantt sheet rows.")
        ]
        public bool GanttSheetOwnerDraw {
			get { return GanttSheet.OwnerDraw; }
			set { GanttSheet.OwnerDraw = value; }
		}

		/// <summary>
		/// Occurs when the OwnerDraw property of the Gantt sheet is changed.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the GanttSheetOwnerDraw property is changed on the control.")
		]
		public event EventHandler GanttSheetOwnerDrawChanged {
			add { GanttSheet.OwnerDrawChanged += value;	}
			remove { GanttSheet.OwnerDrawChanged -= value; }
		}

		/// <summary>
		/// Occurs when the Gantt sheet draws rows in owner draw mode.
		/// </summary>
		[
        Category("Behavior"),
        Description("Occurs when the Gantt sheet draws rows in owner draw mode.")
        ]
		public event DrawGanttSheetRowEventHandler DrawGanttSheetRow {
			add { GanttSheet.DrawRow += value; }
			remove { GanttSheet.DrawRow -= value; }
		}

		/// <summary>
		/// Indicates whether multiple rows can be selected.
		/// </summary>

        [
        DefaultValue(true),
        Category("Behavior"),
        Localizable(true),
        Browsable(true),
        Description("Allows multiple rows to be selected.")
        ]
		public bool MultiSelect {
			get { return GanttSheet.MultiSelect; }
			set { GanttSheet.MultiSelect = value; }
		}

		/// <summary>
		/// Occurs when the MultiSelect property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the MultiSelect property is changed on the control.")
		]
		public event EventHandler MultiSelectChanged {
			add { GanttSheet.MultiSelectChanged += value; }
			remove { GanttSheet.MultiSelectChanged -= value; }
		}

		/// <summary>
		/// The vertical alignment of the contents of a row in the Gantt sheet.
		/// </summary>

		[
		DefaultValue(StringAlignment.Near),
		Category("Appearance"),
		Description("The vertical alignment of the contents of a row.")
		]
		public StringAlignment VerticalAlignment {
			get { return GanttSheet.VerticalAlignment;	}
			set { GanttSheet.VerticalAlignment = value; }
		}

		/// <summary>
		/// Occurs when the VerticalAlignment property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the VerticalAlignment property is changed on the control.")
		]
		public event EventHandler VerticalAlignmentChanged {
			add { GanttSheet.VerticalAlignmentChanged += value; }
			remove { GanttSheet.VerticalAlignmentChanged -= value; }
		}

		/// <summary>
		/// Indicates whether rows are automatically resized based on their content.
		/// </summary>

		[
		DefaultValue(false),
		Category("Layout"),
		Description("Indicates whether rows are automatically resized based on their content.")
		]
		public bool AutoSizedRows {
			get { return GanttSheet.AutoSizedRows; }
			set { GanttSheet.AutoSizedRows = value; }
		}

		/// <summary>
		/// Occurs when the AutoSizedRows is changed on the control.
		/// </summary>
		
		[
		Category("Property Changed"),
		Description("Occurs when the AutoSizedRows property is changed on the control.")
		]
		public event EventHandler AutoSizedRowsChanged {
			add { GanttSheet.AutoSizedRowsChanged += value; }
			remove { GanttSheet.AutoSizedRowsChanged -= value; }
		}

		/// <summary>
		/// The height of activity bars.
		/// </summary>
		[
		AmbientValue(-1),
		Category("Layout"),
		Description("The height of activity bars.")
		]
		public int ActivityBarHeight {
			get { return GanttSheet.ActivityBarHeight; }
			set { GanttSheet.ActivityBarHeight = value; }
		}

		private bool ShouldSerializeActivityBarHeight() {
			return GanttSheet.ShouldSerializeActivityBarHeight();
		}

		/// <summary>
		/// Occurs when the ActivityBarHeight property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the ActivityBarHeight property is changed on the control.")
		]
		public event EventHandler ActivityBarHeightChanged {
			add { GanttSheet.ActivityBarHeightChanged += value;	}
			remove { GanttSheet.ActivityBarHeightChanged -= value; }
		}

		/// <summary>
		/// The collection of styles for activities.
		/// </summary>

		[
		Editor("PrineNex.Common.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor)),
		Category("Appearance"),
		Description("The collection of styles for activities."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		MergableProperty(false)
		]
		public ActivityBarStyleCollection ActivityBarStyles {
			get { return GanttSheet.ActivityBarStyles;	}
		}

		private bool ShouldSerializeActivityBarStyles() {
			return GanttSheet.ShouldSerializeActivityBarStyles();
		}

		/// <summary>
		/// Resets the activity bar styles back to their default values.
		/// </summary>
		public void ResetActivityBarStyles() {
			GanttSheet.ResetActivityBarStyles(DesignMode);
		}

		/// <summary>
		/// The cursor used to indicate that an activity can be moved in the Gantt sheet.
		/// </summary>

		[
		Category("Behavior"),
		Description("The cursor used to indicate that an activity can be moved in the Gantt sheet."),
		Browsable(true)
		]
		public Cursor MoveCursor {
			get { return GanttSheet.MoveCursor; }
			set { GanttSheet.MoveCursor = value; }
		}
 
		private bool ShouldSerializeMoveCursor() {
			return GanttSheet.ShouldSerializeMoveCursor();
		}

		private void ResetMoveCursor() {
			GanttSheet.ResetMoveCursor();
		}
		
		/// <summary>
		/// Occurs when the MoveCursor property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the MoveCursor property is changed on the control.")
		]
		public event EventHandler MoveCursorChanged {
			add { GanttSheet.MoveCursorChanged += value; }
			remove { GanttSheet.MoveCursorChanged -= value; }
		}

		/// <summary>
		/// The cursor used to move an activity.
		/// </summary>

		[
		Category("Behavior"),
		Description("The cursor used to move an activity."),
		Browsable(true)
		]
		public Cursor MoveActivityCursor {
			get { return GanttSheet.MoveActivityCursor; }
			set { GanttSheet.MoveActivityCursor = value; }
		}

		private bool ShouldSerializeMoveActivityCursor() {
			return GanttSheet.ShouldSerializeMoveActivityCursor();
		}
		
		private void ResetMoveActivityCursor() {
			GanttSheet.ResetMoveActivityCursor();
		}

		/// <summary>
		/// Event fired before the time interval of an activity is changed using the mouse pointer.
		/// </summary>
        [Category("Behavior"), Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
        public event BeforeEditActivityEventHandler BeforeEditActivity {
			add { GanttSheet.BeforeEditActivity += value; }
			remove { GanttSheet.BeforeEditActivity -= value; }
		}

		/// <summary>
		/// Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited.
		/// </summary>
        [Category("Behavior"), Description("Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited.")]
        public event QueryActivityEditableEventHandler QueryActivityEditable {
			add { GanttSheet.QueryActivityEditable += value; }
			remove { GanttSheet.QueryActivityEditable -= value; }
		}

		/// <summary>
		/// The cursor used to resize an activity to the east.
		/// </summary>

		[
		Category("Behavior"),
		Description("The cursor used to resize an activity to the east."),
		Browsable(true)
		]
		public Cursor SizeEastCursor {
			get { return GanttSheet.SizeEastCursor; }
			set { GanttSheet.SizeEastCursor = value; }
		}
 
		private bool ShouldSerializeSizeEastCursor() {
			return GanttSheet.ShouldSerializeSizeEastCursor();
		}

		private void ResetSizeEastCursor() {
			GanttSheet.ResetSizeEastCursor();
		}
		
		/// <summary>
		/// Occurs when the SizeEastCursor property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the SizeEastCursor property is changed on the control.")
		]
		public event EventHandler SizeEastCursorChanged {
			add { GanttSheet.SizeEastCursorChanged += value; }
			remove { GanttSheet.SizeEastCursorChanged -= value; }
		}

		/// <summary>
		/// The cursor used to resize an activity to the west.
		/// </summary>

		[
		Category("Behavior"),
		Description("The cursor used to resize an activity to the west."),
		Browsable(true)
		]
		public Cursor SizeWestCursor {
			get { return GanttSheet.SizeWestCursor; }
			set { GanttSheet.SizeWestCursor = value; }
		}
 
		private bool ShouldSerializeSizeWestCursor() {
			return GanttSheet.ShouldSerializeSizeWestCursor();
		}

		private void ResetSizeWestCursor() {
			GanttSheet.ResetSizeWestCursor();
		}
		
		/// <summary>
		/// Occurs when the SizeWestCursor property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the SizeWestCursor property is changed on the control.")
		]
		public event EventHandler SizeWestCursorChanged {
			add { GanttSheet.SizeWestCursorChanged += value; }
			remove { GanttSheet.SizeWestCursorChanged -= value; }
		}

		/// <summary>
		/// Indicates whether the vertical grid should be painted on the non-row area of the Gantt sheet.
		/// </summary>

		[
		DefaultValue(false),
		Category("Appearance"),
		Description("Indicates whether the vertical grid should be painted on the non-row area of the Gantt sheet."),
		Browsable(true)
		]
		public bool VerticalGridToBottom {
			get { return GanttSheet.VerticalGridToBottom; }
			set { GanttSheet.VerticalGridToBottom = value; }
		}

		/// <summary>
		/// Occurs when the VerticalGridToBottom property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the VerticalGridToBottom property is changed on the control.")
		]
		public event EventHandler VerticalGridToBottomChanged {
			add { GanttSheet.VerticalGridToBottomChanged += value; }
			remove { GanttSheet.VerticalGridToBottomChanged -= value; }
		}
		
		/// <summary>
		/// The collection of vertical grids of the Gantt sheet.
		/// </summary>

		[
		Editor("PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor)),
		Category("Appearance"),
		Description("The collection of vertical grids of the Gantt sheet."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		MergableProperty(false)
		]
		public TimeGridCollection TimeGrids {
			get { return GanttSheet.TimeGrids; }
		}
		
		private bool ShouldSerializeTimeGrids() {
			return GanttSheet.ShouldSerializeTimeGrids();
		}

		internal void ResetTimeGrids() {
			GanttSheet.ResetTimeGrids(this, "TimeGrids");
		}

		/// <summary>
		/// Indicates whether selected rows should be painted on the Gantt sheet.
		/// </summary>

		[
		DefaultValue(true),
		Category("Appearance"),
		Description("Indicates whether selected rows should be painted on the Gantt sheet.")
		]
		public bool ShowSelectedRowsOnGanttSheet {
			get { return GanttSheet.ShowSelectedRows; }
			set { GanttSheet.ShowSelectedRows = value; }
		}
		
		/// <summary>
		/// Occurs when the ShowSelectedRow property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the ShowSelectedRowsOnGanttSheet property is changed on the control.")
		]
		public event EventHandler ShowSelectedRowsOnGanttSheetChanged {
			add { GanttSheet.ShowSelectedRowsChanged += value; }
			remove { GanttSheet.ShowSelectedRowsChanged -= value; }
		}

		/// <summary>
		/// The collection of date indicators.
		/// </summary>

		[
		Editor("PrineNex.Common.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor)),
		Category("Appearance"),
		Description("The collection of date indicators."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		MergableProperty(false)
		]
		public DateIndicatorCollection DateIndicators {
			get { return GanttSheet.DateIndicators; }
		}
		
		private bool ShouldSerializeDateIndicators() {
			return GanttSheet.ShouldSerializeDateIndicators();
		}

		private void ResetDateIndicators() {
			GanttSheet.ResetDateIndicators();
		}

		/// <summary>
		/// Indicates whether tooltips should be displayed using activity bar styles.
		/// </summary>

		[
		DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether tooltips should be displayed using activity bar styles.")
		]
		public bool EnableStyleToolTips {
			get { return GanttSheet.EnableStyleToolTips; }
			set { GanttSheet.EnableStyleToolTips = value; }
		}

		/// <summary>
		/// Occurs when the EnableStyleToolTips property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the EnableStyleToolTips property is changed on the control.")
		]
		public event EventHandler EnableStyleToolTipsChanged {
			add { GanttSheet.EnableStyleToolTipsChanged += value; }
			remove { GanttSheet.EnableStyleToolTipsChanged -= value; }
		}

		/// <summary>
		/// The format of tooltip for activities.
		/// </summary>

		[
		Category("Behavior"),
		Description("The format of tooltip for activities.")
		]
		public string ActivityToolTip {
			get { return GanttSheet.ActivityToolTip; }
			set { GanttSheet.ActivityToolTip = value; }
		}

		private bool ShouldSerializeActivityToolTip() {
			return GanttSheet.ShouldSerializeActivityToolTip();
		}

		private void ResetActivityToolTip() {
			GanttSheet.ResetActivityToolTip();
		}

		/// <summary>
		/// Occurs when the ActivityToolTip property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the ActivityToolTip property is changed on the control.")
		]
		public event EventHandler ActivityToolTipChanged {
			add { GanttSheet.ActivityToolTipChanged += value; }
			remove { GanttSheet.ActivityToolTipChanged -= value; }
		}
		
		/// <summary>
		/// Indicates whether tooltips should be displayed on activities.
		/// </summary>

		[
		DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether tooltips should be displayed on activities.")
		]
		public bool ShowTooltips {
			get { return GanttSheet.ShowTooltips; }
			set { GanttSheet.ShowTooltips = value; }
		}
		
		/// <summary>
		/// Occurs when the ShowTooltips property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the ShowTooltips property is changed on the control.")
		]
		public event EventHandler ShowToolTipsChanged {
			add { GanttSheet.ShowToolTipsChanged += value; }
			remove { GanttSheet.ShowToolTipsChanged -= value; }
		}
		
		/// <summary>
		/// Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer.
		/// </summary>

		[
		DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer.")
		]
		public bool CanEditActivities {
			get { return GanttSheet.CanEditActivities; }
			set { GanttSheet.CanEditActivities = value; }
		}

		/// <summary>
		/// Occurs when the CanEditActivities property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the CanEditActivities property is changed on the control.")
		]
		public event EventHandler CanEditActivitiesChanged {
			add { GanttSheet.CanEditActivitiesChanged += value; }
			remove { GanttSheet.CanEditActivitiesChanged -= value; }
		}

		/// <summary>
		/// Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous.
		/// </summary>
		[
		DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous.")
		]
		public bool InstantEditing {
			get { return GanttSheet.InstantEditing; }
			set { GanttSheet.InstantEditing = value; }
		}

		/// <summary>
		/// Occurs when the InstantEditing property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the InstantEditing property is changed on the control.")
		]
		public event EventHandler InstantEditingChanged {
			add { GanttSheet.InstantEditingChanged += value; }
			remove { GanttSheet.InstantEditingChanged -= value; }
		}

		/// <summary>
		/// The time unit used for snapping date and time values.
		/// </summary>
		[
		DefaultValue(TimeUnit.Hour),
		Category("Behavior"),
		Description("The time unit used for snapping date and time values.")
		]
		public TimeUnit SnapUnit {
			get { return GanttSheet.SnapUnit; }
			set { GanttSheet.SnapUnit = value; }
		}

		/// <summary>
		/// The visibility of the vertical scrollbar.
		/// </summary>
        [
        DefaultValue(PrineNex.Common.Windows.Forms.ScrollBarVisibility.AsNeeded),
        Category("Layout"),
        Browsable(true),
        Description("The visibility of the vertical scrollbar."),
        Localizable(true)
        ]
		public PrineNex.Common.Windows.Forms.ScrollBarVisibility VScrollBar {
			get { return GanttSheet.VScrollBar; }
			set { GanttSheet.VScrollBar = value; }
		}

		/// <summary>
		/// The visibility of the horizontal scrollbar.
		/// </summary>
        [
        DefaultValue(PrineNex.Common.Windows.Forms.ScrollBarVisibility.AsNeeded),
        Category("Layout"),
        Browsable(true),
        Description("The visibility of the horizontal scrollbar."),
        Localizable(true)
        ]
		public PrineNex.Common.Windows.Forms.ScrollBarVisibility HScrollBar {
			get { return GanttSheet.HScrollBar; }
			set { GanttSheet.HScrollBar = value; }
		}

		#endregion - Gantt Sheet Actions -

		#region - TimeScale Actions -

		/// <summary>
		/// The embedded time scale
		/// </summary>

		[ReadOnly(true), Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TimeScale TimeScale {
			get { return _timeScale; }
		}

		/// <summary>
		/// Occurs when the rows of the time scale have changed.
		/// </summary>

		[
		Category("TimeScale"),
		Description("Occurs when the rows of the time scale have changed.")
		]
		public event EventHandler TimeScaleRowsChanged {
			add { TimeScale.RowsChanged += value; }
			remove { TimeScale.RowsChanged -= value; }
		}

		/// <summary>
		/// Occurs when the rows of the time scale must be recomputed.
		/// </summary>

		[
		Category("TimeScale"),
		Description("Occurs when the rows of the time scale must be recomputed.")
		]
		public event EventHandler AdjustTimeScaleRows {
			add { TimeScale.AdjustRows += value; }
			remove { TimeScale.AdjustRows -= value; }
		}

		/// <summary>
		/// Indicates whether the handling of rows painting is done by the control or by the user.
		/// </summary>

        [
        DefaultValue(false),
        Category("Behavior"),
        Localizable(true),
        Description("Indicates if the user will handle the painting of time scale rows.")
        ]
        public bool TimeScaleOwnerDraw {
			get { return TimeScale.OwnerDraw; }
			set { TimeScale.OwnerDraw = value; }
		}

		/// <summary>
		/// Occurs when the time scale draws rows in owner draw mode.
		/// </summary>
		[
        Category("Behavior"),
        Description("Occurs when the time scale draws rows in owner draw mode.")
        ]
		public event DrawTimeScaleRowEventHandler DrawTimeScaleRow {
			add { TimeScale.DrawRow += value; }
			remove { TimeScale.DrawRow -= value; }
		}

		/// <summary>
		/// The drawing mode for the time scale.
		/// </summary>
		[
		DefaultValue(FlatStyle.Standard),
		Category("Appearance"),
		Localizable(true),
		Description("The drawing mode for the time scale.")
		]
		public FlatStyle FlatStyle	{
			get { return TimeScale.FlatStyle;	}
			set { TimeScale.FlatStyle = value; }
		}

		/// <summary>
		/// The number of animation steps when zooming.
		/// </summary>
		[
		DefaultValue(0),
		Category("Behavior"), 
		Browsable(true),
		Description("The number of animation steps when zooming.")
		]
		public int ZoomAnimationSteps {
			get { return TimeScale.ZoomAnimationSteps; }
			// The zoom animation step count is kept the same on the time scale and the sheet so
			// that header and bars animate in step.
			set {
				TimeScale.ZoomAnimationSteps = value;
				GanttSheet.ZoomAnimationSteps = value;
			}
		}

		/// <summary>
		/// The collection of rows of the time scale.
		/// </summary>
		[
		Category("Appearance"),
		Description("The collection of rows of the time scale."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true),
		Editor("PrineNex.Common.Gantt.Windows.Forms.Design.TimeScaleRowCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor)),
		MergableProperty(false)
		]
		public TimeScaleRowCollection TimeScaleRows {
			get { return TimeScale.Rows; }
		}
		
		private bool ShouldSerializeTimeScaleRows() {
			return TimeScale.ShouldSerializeRows();
		}

		/// <summary>
		/// The policy used to handle the time scale rows.
		/// </summary>
        [
        DefaultValue(TimeScaleRowPolicy.TwoRows),
        Category("Appearance"),
        Description("The policy used to handle the time scale rows."),
        RefreshProperties(RefreshProperties.All)
        ]
        public TimeScaleRowPolicy TimeScaleRowPolicy {
            get { return TimeScale.RowPolicy; }
            set { TimeScale.RowPolicy = value; }
        }

		/// <summary>
		/// Indicates whether the user can modify the zoom level of the time scale with the mouse pointer.
		/// </summary>
        [
        DefaultValue(true),
        Category("Behavior"),
        Localizable(true),
        Description("Indicates whether the user can modify the zoom level of the time scale with the mouse pointer.")
        ]
		public bool CanZoomTimeScale {
			get { return TimeScale.CanZoom;	}
			set { TimeScale.CanZoom = value; }
		}

		/// <summary>
		/// Indicates whether the user can pan the time scale with the mouse pointer.
		/// </summary>
        [
        DefaultValue(true),
        Category("Behavior"),
        Localizable(true),
        Description("Indicates whether the user can pan the time scale with the mouse pointer.")
        ]
		public bool CanPanTimeScale	{
			get { return TimeScale.CanPan; }
			set { TimeScale.CanPan = value;	}
		}

		/// <summary>
		/// Indicates whether the separators of the time scale should be drawn.
		/// </summary>
        [
        DefaultValue(true),
        Category("Appearance"),
        Localizable(true),
        Description("Indicates whether the separators of the time scale should be drawn.")
        ]
		public bool PaintTimeScaleTicks {
			get { return TimeScale.PaintTicks; }
			set { TimeScale.PaintTicks = value; }
		}

		#endregion - TimeScale Actions -

		#region - TimeLine Actions -

		/// <summary>
		/// The time controller for the chart.
		/// </summary>
        [
        Category("Data"),
        Description("The time controller for the chart."),
        RefreshProperties(RefreshProperties.All)
        ]
        public ITimeLine TimeLine {
            get	{ return _timeLine;	}
			// Changing the time line always detaches the old one first and then attaches the new
			// one. Without this, the old time line would keep raising TimeLineChanging and
			// TimeLineChanged on this control. The new time line is then pushed to both child
			// controls so they share one conversion.
			set {
				// The cycle check runs only in the designer. At run time a time line that leads
				// back to this control is not rejected here.
				if (DesignMode) {
		            TimeControl.CheckForTimeLineCycles(this, value);
				}

				// Detach event/propChanged handlers from old timeline
				if (_timeLine is System.ComponentModel.IComponent) {
					((System.ComponentModel.IComponent)_timeLine).Disposed -= DetachTimeLine;
				}

				if (_timeLine != null) {
					_timeLine.TimeLineChanging -= new TimeLineChangeEventHandler(TimeLineIsChanging);
					_timeLine.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
				}

				// If new timeline is null, use default
				if (value == null) {
					value = new LinearTimeLine();
					_defaultTimeLine = true;
				}
				else {
					_defaultTimeLine = false;
				}

				// Set to new timeline
				_timeLine = value;

				// Attach event/propChanged handlers for new timeline
				if (_timeLine is System.ComponentModel.IComponent) {
					((System.ComponentModel.IComponent)_timeLine).Disposed += DetachTimeLine;
				}

				_timeLine.TimeLineChanging += new TimeLineChangeEventHandler(TimeLineIsChanging);
				_timeLine.TimeLineChanged += new TimeLineChangeEventHandler(TimeLineHasChanged);

				// Attach time line to Time Scale & Gantt Sheet
				_timeScale.TimeLine = value;
				_sheet.TimeLine = value;

				// Listeners are notified after every assignment, including a reset to the default.
				// The event is raised directly because the new time line raises no change event of
				// its own for being attached.
				OnTimeLineChanged(new TimeLineChangeEventArgs());
			}
		}
		/// <summary>
		/// The time line is serialized only when the host supplied one. A default time line is
		/// recreated by the constructor instead.
		/// </summary>
		private bool ShouldSerializeTimeLine() {
			return !_defaultTimeLine;
		}
		private void ResetTimeLine() {
			TimeLine = null;
		}
 
		private void DetachTimeLine(object sender, EventArgs e) {
			TimeLine = null;
		}

		#endregion - TimeLine Actions -

		#region - Model Actions ------------------

		/// <summary>
		/// The gantt model bound to the chart (calculated).
		/// </summary>
        [Browsable(false)]
        public PrineNex.Common.Gantt.Data.IGanttModel GanttModel {
			get {
				if (RowController == null) {
					return null;
                }
                return RowController.GanttModel;
            }
		}

		/// <summary>
		/// The row controller for the sheet.
		/// </summary>
        [
        DefaultValue(null),
        Category("Data"),
        Description("The row controller for the sheet.")
        ]
        public IGanttRowController RowController {
            get { return _sheet.RowController; }
            set { _sheet.RowController = value; }
        }

		#endregion - Row Access -

		#region - Grid Lines ----------------------

		/// <summary>
		/// Indicates whether the grid should be automatically adjusted with the time scale.
		/// </summary>
        [
        DefaultValue(true),
        Category("Appearance"),
        Description("Indicates whether the grid should be automatically adjusted with the time scale.")
        ]
        public bool AutoGrid {
			get { return _autoGrid; }
			// Turning AutoGrid on syncs the grids right away. Turning it off leaves the current
			// grids as they are.
			set {
				_autoGrid = value;
				if (_autoGrid) {
					SyncGridWithTimeScale();
				}
			}
		}

		#endregion - Grid Lines -------------------

		#region - Fonts ---------------------------

		/// <summary>.
		/// Overridden from Panel to trigger Refresh on all properties
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public override Font Font {
			get { return base.Font; }
			set { base.Font = value; }
		}

		/// <summary>
		/// The font used for the time scale.
		/// </summary>
        [
        AmbientValue(null),
        Category("Appearance"),
        Localizable(true),
        Description("The font used for the time scale.")
        ]
        public Font TimeScaleFont {
			get { return _timeScale.Font; }
			set { _timeScale.Font = value; }
		}

		private bool ShouldSerializeTimeScaleFont() {
			PropertyDescriptor FontAttribute = TypeDescriptor.GetProperties(this.TimeScale)["Font"];
			if (FontAttribute == null) {
				return false;
			}
			return FontAttribute.ShouldSerializeValue(this.TimeScale);
		}

		#endregion - Fonts ------------------------

		#region - Time scrolling behavior ---------

		/// <summary>
		/// Indicates whether the scrolling with the time scale is instantaneous or delayed until the user stops the interaction.
		/// </summary>
        [
        DefaultValue(true),
        Category("Behavior"),
        Description("Indicates whether the scrolling with the time scale is instantaneous or delayed until the user stops the interaction.")
        ]
        public bool InstantTimeScrolling {
			get { return _timeScale.InstantTimeScrolling; }
			// Instant scrolling is kept the same on both children so that the header and bars
			// update together while dragging.
			set { 
				_timeScale.InstantTimeScrolling = value;
				_sheet.InstantTimeScrolling = value;
			}
		}

		#endregion - Time scrolling behavior ------

		#region - Miscellaneous -------------------

		/// <summary>
		/// Specifies if the text rendering should be compatible with old version of Gantt for .NET
		/// </summary>
        [
        DefaultValue(false),
        Category("Behavior"),
        Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")
        ]
        public bool UseCompatibleTextRendering {
			get { return TimeScale.UseCompatibleTextRendering; }
			// This is applied to both children so that text in the header and in the sheet is
			// measured the same way.
			set {
				TimeScale.UseCompatibleTextRendering = value;
				GanttSheet.UseCompatibleTextRendering = value;
			}
		}

		#endregion - Miscellaneous ----------------

		#region - Event Handling ------------------

		/// <summary>
		/// Row changes can alter both the grids and the unit used for scrolling, so both are
		/// refreshed.
		/// </summary>
		private void TimeScaleRowsHasChanged(object sender, EventArgs e) {
			if (AutoGrid) {
				SyncGridWithTimeScale();
			}
		    UpdateSmallScrollBarIncrement();
		}

		private void SyncGridWithTimeScale() {
			// Grids are not synchronized during initialization or while the time scale has no
			// rows. With no rows there is nothing to copy, and deserialized grids must not be
			// overwritten mid-load.
			if (!_initializing && _timeScale.Rows.Count > 0) {

				// If the user has not edited the grids, modification tracking is switched off
				// around Synchronize. That way the automatic sync does not mark them as edited,
				// and later syncs keep replacing them. Grids the user has already edited keep
				// their modified flag.
				bool Modified = GanttSheet.IsGridsModified();
				if (!Modified) {
					GanttSheet.ForgetGridModification(true);
				}

				try {
					_sheet.TimeGrids.Synchronize(_timeScale.Rows);
				} finally {
					if (!Modified) {
						GanttSheet.ForgetGridModification(false);
					}
				}
			}
		}

		#endregion - Event Handling ---------------

		#region # Overridables #

		protected override Size DefaultSize {
			get {
				return new Size(260,200);
			}
		}

		#endregion

		#region # TimeScale & Sheet Behaviors #

		private void UpdateTimeScaleMargin() {
			// Adjust TimeScale Left & Right margins to correspond to
			// the visible area of the GanttSheet.
			int RightMargin = (RightToLeft == RightToLeft.No) ?
				ClientRectangle.Right - _sheet.TimeRectangle.Right :
				-ClientRectangle.X + _sheet.TimeRectangle.X;

			_timeScale.TimeMargins.Right = RightMargin;
		}

		/// <summary>
		/// The step is the length of one unit of the last time scale row, measured from the unit
		/// boundary at or before today. For example, a last row in days gives one day. With no rows
		/// the step is TimeSpan.Zero.
		/// </summary>
		private TimeSpan GetSmallScrollBarIncrement(){

			TimeSpan SmallScrollBarIncrement = TimeSpan.Zero;
			if( TimeScale.Rows.Count > 0 ) {

				// Smallest visible time unit.
				ITimeSampler VisibleTimeUnit = TimeScale.Rows[TimeScale.Rows.Count-1].GetTimeSampler();

				// Current time-unit
				DateTime CurrentTimeAt = VisibleTimeUnit.GetPreviousTime(DateTime.Today);

				// Next time-unit
				DateTime NextTimeAt = VisibleTimeUnit.GetNextTime(CurrentTimeAt);

				// The sampler returned by GetTimeSampler is disposed here when it supports it,
				// because it is used only for this one measurement.
				if( VisibleTimeUnit is IDisposable ){
					((IDisposable)VisibleTimeUnit).Dispose();
				}

				SmallScrollBarIncrement = (NextTimeAt - CurrentTimeAt);
			}
			return SmallScrollBarIncrement;
		}

        /// <summary>
        /// The step is converted to pixels through the sheet's time line. Zero or negative sizes,
        /// for example with no time scale rows, leave the previous SmallIncrement in place.
        /// </summary>
        private void UpdateSmallScrollBarIncrement() {
		    int SmallScrollBarIncrement = (int) this.GanttSheet.TimeLine.GetSizeOf( GetSmallScrollBarIncrement() );
		    if( SmallScrollBarIncrement > 0 ) {
		        this.GanttSheet.TimeScrollBar.SmallIncrement = SmallScrollBarIncrement;
		    }
		}

		/// <summary>
		/// Margin updates are skipped during initialization. EndInit applies the margin once
		/// instead.
		/// </summary>
		private void SheetHasChanged(object sender, EventArgs e) {
			if (!_initializing) {
				UpdateTimeScaleMargin();
			}
		}

		#endregion # TimeScale & Sheet Behaviors #

		#region # Control Overrides #

		protected override void OnCreateControl() {
			base.OnCreateControl();

			// Update duration if size or location has changed before 
			// the control has been created.
			if (!IsInitializing && _duration.Ticks > 0) {
				VisibleDuration = _duration;
				_duration = TimeSpan.Zero;
			}
		}

		/// <summary>
		/// The child controls of the ScrollGanttSheet panel
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new ControlCollection Controls {
			get { return base.Controls; }
		}

		/// <summary>
		/// The point is in this control's client coordinates. It is routed to the first visible
		/// child that contains it and translated into that child's coordinates. The sheet is tested
		/// before the time scale.
		/// </summary>
		internal void OnImageClick(Point pt) {
			if (GanttSheet.Visible) {
				if (GanttSheet.Bounds.Contains(pt)) {
					pt.Offset(-GanttSheet.Left, -GanttSheet.Top);
					GanttSheet.OnImageClick(pt);
					return;
				}
			}
			if (TimeScale.Visible) {
				if (TimeScale.Bounds.Contains(pt)) {
					pt.Offset(-TimeScale.Left, -TimeScale.Top);
					TimeScale.OnImageClick(pt);
				}
			}
		}

		#endregion # Control Overrides #

		#region # Windows Messages Overrides #

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				// With visual styles and a Fixed3D border, the sunken client edge is replaced by a
				// plain border so that WndProc can paint a flat themed border in the non-client
				// area.
				if (Application.RenderWithVisualStyles && BorderStyle == BorderStyle.Fixed3D) {
					cp.Style |= 0x00800000; //   WS_BORDER
					cp.ExStyle &= (~0x00000200); //  WS_EX_CLIENTEDGE
				}
				return cp;
			}
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m) {
			// This message is handled by drawing the flat visual-style border and is not passed to
			// the base class, so the default 3D border is not drawn over it. This happens only
			// under the same conditions as in CreateParams.
			if (m.Msg == 0x0085 && Application.RenderWithVisualStyles && BorderStyle == BorderStyle.Fixed3D) {
				PrineNex.Common.Internal.Drawing.DrawUtil.DrawFlatVisualStyleBorder(ref m);
				return;
			}

			base.WndProc(ref m);
		}

		#endregion # Windows Messages Overrides #

		#region # Update management #

        /// <summary>
        /// Updates are batched on both children. Every BeginUpdate call must be matched by an
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate() {
			_timeScale.BeginUpdate();
			_sheet.BeginUpdate();
		}

		public void EndUpdate() {
			_timeScale.EndUpdate();
			_sheet.EndUpdate();
		}

		#endregion # Update management #

		#region # ToImage #

		/// <summary>
		/// Renders the current ScrollGanttSheet into an image of format "System.Drawing.Imaging.PixelFormat.Format32bppArgb".
		/// </summary>
		/// <returns></returns>
		public Image ToImage() {

			return ToImage(PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// Renders the current ScrollGanttSheet into an image of the specified format.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public Image ToImage(PixelFormat format) {

			// Rendering needs laid-out child controls, so the handle is created first if it does
			// not exist.
			if (!IsHandleCreated) {
				CreateControl();
			}

			Image image = null;
			// A zero width or height cannot back a Bitmap, so null is returned in that case
			// instead.
			if (ClientSize.Width != 0 && ClientSize.Height != 0) {
				image = new Bitmap(ClientSize.Width, ClientSize.Height, format);
			}
			else {
				return null;
			}

			// Draws the time scale and the sheet
			using (Graphics g = Graphics.FromImage(image))	{
				using (PaintEventArgs pe = new PaintEventArgs(g, ClientRectangle))	{
					g.Clip = new Region(pe.ClipRectangle);

					using (Image GanttSheetImage = _sheet.ToImage(format)) {
						// The time scale is drawn only when it is visible. The sheet image is
						// drawn at the sheet's own Top, so that when the header is hidden the
						// sheet still sits where it appears on screen.
						using (Image TimeScaleImage	= _timeScale.Visible ? _timeScale.ToImage(format) : null) {
							if (TimeScaleImage != null) {
								g.DrawImage(TimeScaleImage, 0, 0);
							}
							if( GanttSheetImage != null ) {
								g.DrawImage(GanttSheetImage,0,_sheet.Top);
							}
						}
					}
				}
			}
				
			return image;
		}

		#endregion # ToImage #

		#region # TimeLine Events #

		/// <summary>
		/// Occurs when the time line is changing, for example when the first visible time is changing or the sheet is zooming.
		/// </summary>
		[
		Category("Time"),
		Description("Occurs when the time line is changing, for example when the first visible time is changing or the sheet is zooming.")
		]
		public event TimeLineChangeEventHandler TimeLineChanging;

		/// <summary>
		/// Occurs when the time line has changed, for example when the first visible time has changed or the sheet has zoomed.
		/// </summary>
		[
		Category("Time"),
		Description("Occurs when the time line has changed, for example when the first visible time has changed or the sheet has zoomed.")
		]
		public event TimeLineChangeEventHandler TimeLineChanged;

		/// <summary>
		/// Occurs when the visible duration has changed.
		/// </summary>
		[
		Category("Time"),
		Description("Occurs when the visible duration has changed.")
		]
		public event EventHandler VisibleDurationChanged;

		/// <summary>
		/// Occurs when the visible width has changed.
		/// </summary>
		[
		Category("Time"),
		Description("Occurs when the visible width has changed.")
		]
		public event EventHandler VisibleWidthChanged;

		#endregion # TimeLine Events #

		#region # ITimeLine Implementation #

		double ITimeLine.GetUnits(DateTime reference, DateTime time) {
			return _timeLine.GetUnits(reference, time);
		}

		DateTime ITimeLine.GetTime(DateTime reference, double units) {
			return _timeLine.GetTime(reference, units);
		}

		DateTime ITimeLine.GetNextTime(DateTime time) {
			return _timeLine.GetNextTime(time);
		}

		DateTime ITimeLine.GetPreviousTime(DateTime time) {
			return _timeLine.GetPreviousTime(time);
		}

		bool ITimeLine.IsLinear {
			get	{ return _timeLine.IsLinear; }
		}

		double ITimeLine.GetSizeOf(TimeSpan duration) {
			return _timeLine.GetSizeOf(duration);
		}

		void ITimeLine.SetTimeInterval(DateTime startTime, DateTime endTime, float width) {
			_timeLine.SetTimeInterval(startTime, endTime, width);
		}

		/// <summary>
		/// Events are re-raised with this control as the sender, so handlers never see the internal
		/// time line.
		/// </summary>
		private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e) {
			
			if (TimeLineChanging != null) {
				TimeLineChanging(this, e);
			}
		}

		private void OnTimeLineChanged(TimeLineChangeEventArgs e) {
			// The small scroll step depends on how time maps to pixels, so it is recomputed only
			// when that mapping changes and not during initialization. Plain scrolling leaves it
			// unchanged.
			if (!_initializing && e.EventType == TimeLineEventType.ConversionChanged) {
				UpdateSmallScrollBarIncrement();
			}

			if (TimeLineChanged != null) {
				TimeLineChanged(this, e);
			}
		}

		private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e) {
			OnTimeLineChanged(e);
		}

		private void DurationHasChanged(object sender, EventArgs e) {
			if (VisibleDurationChanged != null) {
				VisibleDurationChanged(this, e);
			}
		}

		private void VisibleWidthHasChanged(object sender, EventArgs e) {
			if (VisibleWidthChanged != null) {
				VisibleWidthChanged(this, e);
			}
		}

		#endregion # ITimeLine Implementation #

		#region # ITimeScrollable Implementation #

		/// <summary>
		/// The first visible time of the chart.
		/// </summary>
		[
		Category("Time"),
		Description("The first visible time for the chart."),
		Localizable(true),
		RefreshProperties(RefreshProperties.All)
		]
		public DateTime FirstVisibleTime {
			get { return _timeLine.FirstVisibleTime; }
			set { _timeLine.FirstVisibleTime = value; }
		}

		/// <summary>
		/// First visible time and visible duration are serialized only with the default time line.
		/// A host-supplied time line carries its own view state.
		/// </summary>
		private bool ShouldSerializeFirstVisibleTime() {
			return _defaultTimeLine;
		}

		bool ITimeLine.Adjusting {
            get { return _timeLine.Adjusting; }
            set { _timeLine.Adjusting = value; }
        }

		/// <summary>
		/// The visible duration for the time scale.
		/// </summary>
		[
		Category("Time"),
		Description("The visible duration for the time scale."),
		Localizable(true),
		RefreshProperties(RefreshProperties.All)
		]
		
		public TimeSpan VisibleDuration {
			// While the handle does not exist yet, or between BeginInit and EndInit, the duration
			// is held in _duration. Only after that does the time scale supply it, because its
			// visible width is not known before then.
			get { return (!IsHandleCreated|| IsInitializing) ? _duration : TimeScale.VisibleDuration; }
			set	{
				// The positive-duration check is skipped during initialization. This lets
				// deserialization assign values in any order; the stored value is applied later by
				// EndInit or OnCreateControl, and only if its Ticks are above zero.
				if (value.Ticks <= 0 && !IsInitializing)
					throw new ArgumentOutOfRangeException("value", "Visible Duration must be positive");

				// A duration set before the handle exists is held back. OnCreateControl or EndInit
				// then applies it once and resets _duration to zero, so it is not applied again.
				if (!IsHandleCreated|| IsInitializing)
					_duration = value;
				else
					TimeScale.VisibleDuration = value;
			}
		}

		private bool ShouldSerializeVisibleDuration() {
			return _defaultTimeLine;
		}

		/// <summary>
		/// The last visible time of the chart.
		/// </summary>
		[
		Category("Time"),
		Description("The last visible time of the chart."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
		RefreshProperties(RefreshProperties.All)
		]
		public DateTime LastVisibleTime {
			get { return TimeScale.LastVisibleTime;	}
			set { TimeScale.LastVisibleTime = value; }
		}
		
		/// <summary>
		/// The visible time interval for the time scale.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DateTimeInterval VisibleTimeInterval	{
			get { return TimeScale.VisibleTimeInterval;	}
			set { TimeScale.VisibleTimeInterval = value; }
		}

		/// <summary>
		/// The visible width is the width of the sheet's time rectangle, not of the whole control,
		/// so scrollbars and borders are excluded.
		/// </summary>
		int ITimeScrollable.VisibleWidth {
			get { return GanttSheet.TimeRectangle.Width; }
		}

		public void ZoomIn() {
			TimeScale.ZoomIn();
		}

		public void ZoomOut() {
			TimeScale.ZoomOut();
		}

        /// <summary>
        /// The chart scrolls back by one unit of the last time scale row. If the subtraction goes
        /// below DateTime.MinValue and throws, the view is pinned to DateTime.MinValue instead.
        /// </summary>
        public void ScrollLeft() {
            try{
                TimeSpan SmallScrollBarIncrement = GetSmallScrollBarIncrement();
                FirstVisibleTime -= SmallScrollBarIncrement;
            }catch(Exception){
                FirstVisibleTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// The chart scrolls forward by one unit. If the addition overflows, the first visible time
        /// is set so that the visible duration ends at DateTime.MaxValue.
        /// </summary>
        public void ScrollRight(){
            try{
                TimeSpan SmallScrollBarIncrement = GetSmallScrollBarIncrement();
                FirstVisibleTime += SmallScrollBarIncrement;
            }catch(Exception){
                FirstVisibleTime = DateTime.MaxValue - VisibleDuration;
            }
        }

		public void ZoomToFit(bool animate) {
			GanttSheet.ZoomToFit(animate);
		}

		public void EnsureRowVisible(int rowIndex) {
			GanttSheet.EnsureRowVisible(rowIndex);
		}

		#endregion # ITimeScrollable Implementation #

		#region # Variables #

		private TimeScale _timeScale;
		private GanttSheet _sheet;
		private bool _autoGrid = true;
		private ITimeLine _timeLine;
		private bool _defaultTimeLine;
		private TimeSpan _duration = TimeSpan.Zero;
		private bool _initializing;

		#endregion # Variables #
	}
}
