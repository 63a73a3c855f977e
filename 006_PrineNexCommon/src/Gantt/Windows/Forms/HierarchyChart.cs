using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    #region Documentation
    /// <summary>
    /// Defines a hierarchy visualization.
    /// </summary>
    /// <description>
    /// <para>
    /// A hierarchy chart contains a <see cref="GanttTable"/> and a <see cref="GanttSheet"/>.
    /// </para>
    /// <para>
    /// The chart is useful to build interactive Gantt charts where dependencies and cost computations can be computed automatically from
    /// changes made on the displayed Gantt diagram.
    /// </para>
    /// <para>
    /// Since the Gantt table and Gantt sheet are aligned horizontally and vertically, the superposition can be seen as a whole.
    /// </para>
    /// <para>
    /// Activities of a Gantt diagram are cells of the data model. They can be dragged with the mouse pointer to be moved or resized
    /// to the actual time of the system.
    /// </para>
    /// <para>
    /// There are different time scales for different kinds of Gantt charts according to their range: minutes, hours, days, weeks, etc. The
    /// time scale can be animated to easily simulate and present the evolution facility.
    /// </para>
    /// <para>
    /// These components can be used with the Solver components to try Gantt solutions and to validate production plans. The Solver user interface
    /// controls are also based on the HierarchyChart class.
    /// </para>
    /// </description>
    /// <related type="Article">Getting started</related>
    /// <related type="Article">Gantt table</related>
    /// <related type="Article">Gantt sheet</related>
    /// <related type="Article">Time scale</related>
    /// <related type="Article">Gantt chart</related>
    /// <related type="Sample">Hierarchy</related>
    /// <related type="Sample">Schedule</related>
    /// <related type="Sample">Animation</related>
    /// <related type="Sample">Solver</related>
    /// <related type="Sample">Planning optimizer</related>
    /// <related type="Sample">Custom model</related>
    /// <related type="Sample">Unbounded model</related>
    /// <related type="Sample">Batch updates</related>
    /// <related type="Sample">System tasks</related>
    /// <related type="Sample">Date range</related>
    /// <related type="Sample">Pert</related>
    /// <related type="Sample">Specialized columns</related>
    /// <related type="Sample">Time scale rows</related>
    /// <related type="Sample">Time scale orientation</related>
    /// <related type="Sample">Interactive Gantt chart</related>
    /// <related type="Sample">Interactive solver</related>
    #endregion
    [DefaultProperty("GanttModel")]
    [DefaultEvent("GanttSheetClick")]
    [Designer("PrineNex.Common.Gantt.Windows.Forms.Design.HierarchyChartDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, " +
              "PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
    [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert,
        Unrestricted = true)]
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, 
        Unrestricted = true)]
    public abstract class HierarchyChart : Control, ISupportInitialize, ITimeScrollable, ITimeLine, IGanttRowController, IRowController,
        IGanttModelProvider
    {
        /// <summary>
        /// Table on one side of the splitter; the splitter position is read and written as this
        /// control's Width.
        /// </summary>
        private GanttTable _table;
        /// <summary>
        /// Right-hand (or left-hand in right-to-left layout) part that holds the time scale and the
        /// Gantt sheet; it fills whatever width the table and splitter leave.
        /// </summary>
        private ScrollGanttSheet _scrollSheet;
        private Splitter _splitter;
        /// <summary>
        /// Width the table should have when the chart is wide enough. OnResize shrinks the table
        /// below this when space runs out and grows it back up to this value when space returns, so
        /// the user's chosen width survives a temporary narrowing.
        /// </summary>
        private int _maxSplitterPos;
        /// <summary>
        /// Time line shared with the scroll sheet. It is never left null after construction: a null
        /// assignment is replaced by a LinearTimeLine.
        /// </summary>
        private ITimeLine _timeLine;
        /// <summary>
        /// True when _timeLine is the LinearTimeLine built here rather than one given by the
        /// caller. It decides which time properties the designer serializes.
        /// </summary>
        private bool _defaultTimeLine;
        /// <summary>
        /// Set between BeginInit and EndInit. OnResize reads it to leave the table width alone
        /// while properties are still being loaded.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Built lazily from the current GanttModel and dropped when the model changes, so it never
        /// filters against a replaced model.
        /// </summary>
        private IQGanttChartRowFilter _currentRowFilter;

        /// <summary>
        /// Creates the GanttTable object.
        /// </summary>
        protected abstract GanttTable CreateGanttTable();

        /// <summary>
        /// Creates the ScrollGanttSheet object.
        /// </summary>
        protected abstract ScrollGanttSheet CreateScrollGanttSheet();

        /// <summary>
        /// Occurs when the position of the splitter is changed.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the position of the splitter is changed.")]
        public event EventHandler SplitterPositionChanged;

        /// <summary>
        /// Builds a new chart.
        /// </summary>
        protected HierarchyChart()
        {
            // The table is created first because several later steps (column events, row
            // controller, dock and width) need it to exist.
            _table = CreateGanttTable();
            _table.SetDesignHost(this);
            // Each newly added column gets a width handler, so resizing any column moves the
            // splitter to the new total width.
            _table.Columns.CollectionChanged += Columns_CollectionChanged;
            // A column header sort request on the table is routed to SortRows on the chart, so
            // sorting from the header and from code follow the same path.
            _table.Sorting += _table_ColumnSort;

            _splitter = new Splitter();
            // The scroll sheet is created after the splitter but before any TimeScale access.
            // TimeScale is read through the scroll sheet and would fail before this line.
            _scrollSheet = CreateScrollGanttSheet();
            _scrollSheet.SetDesignHost(this);

            // The table's column header height follows the time scale height, keeping the first
            // data row of both halves on the same pixel line.
            TimeScale.SizeChanged += TimeScaleSizeChanged;
            _scrollSheet.VisibleDurationChanged += DurationHasChanged;
            _scrollSheet.VisibleWidthChanged += VisibleWidthHasChanged;
            _table.RowControllerChanged += RowControllerHasChanged;
            _table.GanttModelChanging += GanttModelIsChanging;
            _table.GanttModelChanged += GanttModelHasChanged;
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            FlatStyle = FlatStyle.Standard;
            _table.TabIndex = 1;
            // The table's own vertical scroll bar is hidden. Vertical scrolling is exposed through
            // the sheet's VScrollBar property, so both halves share one bar.
            _table.VScrollBar = ScrollBarVisibility.Hidden;
            // The table keeps its horizontal bar so columns wider than the splitter position can
            // still be reached.
            _table.HScrollBar = ScrollBarVisibility.Visible;
            _splitter.BackColor = SystemColors.Control;
            _splitter.SplitterMoved += SplitterHasMoved;
            _splitter.DoubleClick += SplitterDoubleClick;
            // The sheet takes its rows, heights and first visible row from the table. This keeps
            // bars aligned with their table rows during scrolling, expanding and filtering.
            _scrollSheet.RowController = _table;
            // Called once by hand because the size event only fires on later changes; without this
            // the header heights could differ until the first time scale resize.
            TimeScaleSizeChanged(TimeScale, EventArgs.Empty);
            // In right-to-left layout the table and splitter dock on the right and the sheet fills
            // the left.
            if (RightToLeft != RightToLeft.Yes)
            {
                _table.Dock = DockStyle.Left;
                _scrollSheet.Dock = DockStyle.Fill;
                _splitter.Dock = DockStyle.Left;
            }
            else
            {
                _table.Dock = DockStyle.Right;
                _scrollSheet.Dock = DockStyle.Fill;
                _splitter.Dock = DockStyle.Right;
            }
            // Layout is suspended while the three controls are added so docking is computed once,
            // with all of them present.
            SuspendLayout();
            // The add order matters. Windows Forms docks controls starting from the last one
            // added, so the table takes its edge first, the splitter sits next to it, and the
            // sheet fills the rest. Reordering these lines would put the splitter or sheet at the
            // edge.
            Controls.Add(_scrollSheet);
            Controls.Add(_splitter);
            Controls.Add(_table);
            ResumeLayout(true);
            // The initial table width becomes the remembered splitter position that OnResize
            // restores toward.
            _maxSplitterPos = GanttTable.Width;
            // Installs the default LinearTimeLine and hooks its change events. Skipping this would
            // leave _timeLine null, and every ITimeLine member and Dispose would then throw.
            TimeLine = null;
            // Add listener to focus Gantt table when the scrolling gantt sheet 
            // is clicked on.
            GanttSheet.MouseDown += ScrollGanttSheetMouseDown;
            // A click on the sheet or the time scale moves focus to the table, so keyboard
            // navigation always acts on the table, which owns the rows and selection.
            TimeScale.MouseDown += ScrollGanttSheetMouseDown;
            // Lets the chart itself take focus, for example for the Ctrl+mouse wheel zoom handled
            // in OnMouseWheel.
            SetStyle(ControlStyles.Selectable, true);
            _table.Focus();
        }

        /// <summary>
        /// Sort requests from the table header go to SortRows so the large-model prompt, the
        /// OnSorting/OnSorted hooks and CurrentRowSorter apply to them too.
        /// </summary>
        void _table_ColumnSort(object sender, GarraTo.Common.Gantt.Windows.Forms.ColumnSortEventArgs e) { SortRows(e.ColumnName, e.Ascending); }

        /// <summary>
        /// Called when the columns of the table change.
        /// </summary>
        private void Columns_CollectionChanged(object sender, TableColumnsChangeEventArgs e)
        {
            // A change notice with no column list has nothing to subscribe to.
            if (e.Columns == null)
            {
                return;
            }
            foreach (var column in e.Columns)
            {
                // The handler is removed before it is added, so a column reported twice is still
                // subscribed only once and does not adjust the splitter twice per change.
                column.WidthChanged -= Column_WidthChanged;
                column.WidthChanged += Column_WidthChanged;
            }
        }

        private void Column_WidthChanged(object sender, EventArgs e)
        {
            // Any column width change resizes the table to the sum of all column widths; see
            // AdjustSplitter.
            AdjustSplitter();
        }

        /// <summary>
        /// Releases all the resources used by this component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only when disposing; the base class still runs in both cases.
            if (disposing)
            {
                // A component time line holds a reference back to this chart through its Disposed
                // event; removing it lets the chart be collected while the time line lives on.
                if (_timeLine is IComponent)
                {
                    ((IComponent) _timeLine).Disposed -= DetachTimeLine;
                }

                // The change handlers are removed so a shared time line stops calling into a
                // disposed chart.
                _timeLine.TimeLineChanging -= TimeLineIsChanging;
                _timeLine.TimeLineChanged -= TimeLineHasChanged;
                // A fresh LinearTimeLine replaces the field, and no handlers are attached to it.
                // Calls arriving after disposal still find a non-null time line.
                _timeLine = new LinearTimeLine();
                if (_table != null)
                {
                    _table.Dispose();
                }
                if (_scrollSheet != null)
                {
                    _scrollSheet.Dispose();
                }
                if (_splitter != null)
                {
                    _splitter.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Forwarded to both halves so they use the same mode. The getter reads only the table, so
        /// both must be set together through this property.
        /// </summary>
        internal bool IsEmbeddedInAWebControl
        {
            set
            {
                GanttTable.IsEmbeddedInAWebControl = value;
                ScrollGanttSheet.IsEmbeddedInAWebControl = value;
            }
            get { return GanttTable.IsEmbeddedInAWebControl; }
        }

        /// <summary>Signals the object that initialization is starting.</summary>
        public void BeginInit()
        {
            // The flag is set before the children start their own initialization, so resizes
            // triggered by property loading do not move the splitter.
            _initializing = true;
            _table.BeginInit();
            _scrollSheet.BeginInit();
        }

        /// <summary>Signals the object that initialization is complete.</summary>
        public void EndInit()
        {
            // Children are ended in the reverse order from BeginInit, sheet first, so the table
            // finishes last, after the sheet it drives as row controller.
            _scrollSheet.EndInit();
            _table.EndInit();
            // Cleared only after both children are done; until then OnResize keeps ignoring size
            // changes.
            _initializing = false;
        }

        internal bool IsInitializing
        {
            get { return _initializing; }
        }

        internal ScrollGanttSheet ScrollGanttSheet
        {
            get { return _scrollSheet; }
        }

        /// <summary>Gets or sets the text associated with this control.</summary>
        /// <returns>The text associated with this control.</returns>
        [Browsable(false)]
        public override string Text
        {
            set { base.Text = value; }
            get { return base.Text; }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the grid should be automatically adjusted with the time 
        /// scale.
        /// </summary>
        /// <value>
        /// <c>true</c> to automatically adjust the grid; otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("A Boolean value indicating whether the grid should be automatically adjusted with the time scale.")]
        public bool AutoGrid
        {
            get { return _scrollSheet.AutoGrid; }
            set { _scrollSheet.AutoGrid = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if scrolling is instantaneous or delayed until the user releases the mouse.
        /// </summary>
        /// <value>
        /// <c>true</c> if scrolling is instantaneous; <c>false</c> if it is delayed. The default is <c>true</c>.
        /// </value>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Localizable(true)]
        [Description("Indicates if scrolling is instantaneous or delayed until the user releases the mouse.")]
        public bool InstantTimeScrolling
        {
            get { return _scrollSheet.InstantTimeScrolling; }
            set { _scrollSheet.InstantTimeScrolling = value; }
        }

        /// <summary>
        /// Gets the default size of the hierarchy chart controller.
        /// </summary>
        protected override Size DefaultSize
        {
            // 400 by 200 pixels when dropped on a form without an explicit size.
            get { return new Size(400, 200); }
        }

        /// <summary>
        /// Gets the collection of controls inside the hierarchy chart.
        /// </summary>
        /// <value>
        /// A collection of type <see cref="System.Windows.Forms.Control"/>.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Control.ControlCollection Controls
        {
            // Hidden from designer serialization so the table, splitter and sheet built in the
            // constructor are not written out and duplicated when the form is loaded.
            get { return base.Controls; }
        }

        /// <summary>Called when the <see cref="RightToLeft" /> property has changed.</summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            // Layout is suspended so the table and splitter switch sides in one pass; the sheet
            // stays on Fill and takes the remaining side.
            SuspendLayout();
            // Only RightToLeft.No puts the table on the left here, while the constructor tests for
            // Yes. An Inherit value can therefore dock differently at construction and after a
            // later change.
            if (RightToLeft == RightToLeft.No)
            {
                _table.Dock = DockStyle.Left;
                _splitter.Dock = DockStyle.Left;
            }
            else
            {
                _table.Dock = DockStyle.Right;
                _splitter.Dock = DockStyle.Right;
            }
            ResumeLayout();
        }

        /// <summary>
        /// Keeps the table from covering the sheet when the chart narrows and lets it grow back to
        /// the remembered width when the chart widens.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skipped while initializing, because size and splitter values may still be arriving
            // in any order.
            if (!_initializing)
            {
                // The table plus the splitter no longer fit. The table takes all remaining width;
                // the sheet gets none. Example: Width 200, splitter 3, table 300 gives a table of
                // 197.
                if (Width - SplitterWidth < GanttTable.Width)
                {
                    // _maxSplitterPos is left unchanged here, so the user's width can come back
                    // when the chart is enlarged again.
                    GanttTable.Width = Width - SplitterWidth;
                    OnSplitterPositionChanged(EventArgs.Empty);
                }
                else
                {
                    // Grows back toward the remembered width without exceeding the space. Example:
                    // _maxSplitterPos 300, splitter 3, Width 500 gives min(300, 497) = 300; Width
                    // 250 gives 247.
                    int pos = Math.Min(_maxSplitterPos, Width - SplitterWidth);
                    // The event is raised only when the width actually changes, so an ordinary
                    // resize with room to spare does not notify listeners.
                    if (pos != GanttTable.Width)
                    {
                        GanttTable.Width = pos;
                        OnSplitterPositionChanged(EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>Gets or sets the background color.</summary>
        /// <returns>The background <see cref="System.Drawing.Color" />.</returns>
        [Description("The background color.")]
        [Category("Colors")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof (Color), "Window")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                // The base value is stored as well so the designer default and ResetBackColor
                // compare against this control's own color.
                base.BackColor = value;
                GanttTable.BackColor = value;
                ScrollGanttSheet.BackColor = value;
            }
        }

        /// <summary>Resets the <see cref="BackColor" /> property to its default value.</summary>
        public override void ResetBackColor()
        {
            // Kept equal to the DefaultValue attribute (Window) so reset and serialization agree.
            BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Gets or sets the alternating background color.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property AlternatingBackColor As Color</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Color AlternatingBackColor { set; get; }</pre>
        /// </summary>
        /// <returns>
        /// The alternating background <see cref="System.Drawing.Color" />. The default is
        /// the <see cref="Control.BackColor"/> color.
        /// </returns>
        [Description("The alternating background color.")]
        [Category("Colors")]
        [Localizable(true)]
        [AmbientValue(typeof (Color), "")]
        public Color AlternatingBackColor
        {
            // The getter reads the table only; the setter writes both halves so the row banding
            // matches across the splitter.
            get { return GanttTable.AlternatingBackColor; }
            set
            {
                GanttTable.AlternatingBackColor = value;
                GanttSheet.AlternatingBackColor = value;
            }
        }

        /// <summary>
        /// Occurs when the AlternatingBackColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event AlternatingBackColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler AlternatingBackColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the AlternatingBackColor property is changed on the control.")]
        public event EventHandler AlternatingBackColorChanged
        {
            // The event is the table's, since the table holds the value returned by the getter. A
            // change made directly on GanttSheet raises nothing here.
            add { GanttTable.AlternatingBackColorChanged += value; }
            remove { GanttTable.AlternatingBackColorChanged -= value; }
        }

        private bool ShouldSerializeAlternatingBackColor()
        {
            // The decision is delegated to the table's own property descriptor, which knows
            // whether the value is ambient. A missing descriptor means nothing is serialized.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(GanttTable)["AlternatingBackColor"];
            if (pd == null)
            {
                return false;
            }
            return pd.ShouldSerializeValue(GanttTable);
        }

        /// <summary>
        /// Gets or sets the background color for rows groups.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property GroupBackColor As Color</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Color GroupBackColor { set; get; }</pre>
        /// </summary>
        /// <returns>
        /// The background <see cref="System.Drawing.Color" />. The default is the
        /// <see cref="Control.BackColor"/> value.
        /// </returns>
        [Description("The background color for rows groups.")]
        [Category("Colors")]
        [Localizable(true)]
        [AmbientValue(typeof (Color), "")]
        public Color GroupBackColor
        {
            get { return GanttTable.GroupBackColor; }
            set { GanttTable.GroupBackColor = value; }
        }

        /// <summary>
        /// Occurs when the GroupBackColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event GroupBackColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler GroupBackColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GroupBackColor property is changed on the control.")]
        public event EventHandler GroupBackColorChanged
        {
            add { GanttTable.GroupBackColorChanged += value; }
            remove { GanttTable.GroupBackColorChanged -= value; }
        }

        private bool ShouldSerializeGroupBackColor()
        {
            // Same delegation as for AlternatingBackColor. The table alone stores the group color,
            // and the sheet is not updated by the setter.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(GanttTable)["GroupBackColor"];
            if (pd == null)
            {
                return false;
            }
            return pd.ShouldSerializeValue(GanttTable);
        }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        /// <returns>The foreground <see cref="System.Drawing.Color" />.</returns>
        [Description("The foreground color.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color), "WindowText")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                GanttTable.ForeColor = value;
                ScrollGanttSheet.ForeColor = value;
            }
        }

        /// <summary>Resets the <see cref="ForeColor" /> property to its default value.</summary>
        public override void ResetForeColor()
        {
            // Kept equal to the DefaultValue attribute (WindowText).
            ForeColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Gets or sets the color of the non-row area of the chart.
        /// </summary>
        /// <returns>
        /// The non-row area <see cref="System.Drawing.Color" />. The default is
        /// <see cref="System.Drawing.SystemColors.AppWorkspace"/>.
        /// </returns>
        [Description("The color of the non-row area of the chart.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color), "AppWorkspace")]
        public Color BackgroundColor
        {
            // Read from the table only; both halves are written so the empty area below the last
            // row has one color.
            get { return GanttTable.BackgroundColor; }
            set
            {
                GanttTable.BackgroundColor = value;
                ScrollGanttSheet.BackgroundColor = value;
            }
        }

        /// <summary>
        /// Occurs when the BackgroundColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event BackgroundColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler BackgroundColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BackgroundColor property is changed on the control.")]
        public event EventHandler BackgroundColorChanged
        {
            add { GanttTable.BackgroundColorChanged += value; }
            remove { GanttTable.BackgroundColorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the color of grid lines.
        /// </summary>
        /// <returns>
        /// The grid lines <see cref="System.Drawing.Color" />. The 
        /// default is the <see cref="SystemColors.Control"/> color.
        /// </returns>
        [Description("The color of grid lines.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color), "Control")]
        public Color GridLineColor
        {
            get { return GanttTable.GridLineColor; }
            set
            {
                GanttTable.GridLineColor = value;
                GanttSheet.GridLineColor = value;
            }
        }

        /// <summary>
        /// Occurs when the GridLineColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event GridLineColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler GridLineColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GridLineColor property is changed on the control.")]
        public event EventHandler GridLineColorChanged
        {
            add { GanttTable.GridLineColorChanged += value; }
            remove { GanttTable.GridLineColorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the background color of selected rows.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property SelectionBackColor As Color</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Color SelectionBackColor { set; get; }</pre>
        /// </summary>
        /// <returns>
        /// The selection background <see cref="System.Drawing.Color" />. The default is
        /// the <see cref="SystemColors.Highlight"/> color.
        /// </returns>
        [Description("The background color of selected rows.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color), "Highlight")]
        public Color SelectionBackColor
        {
            // Both halves are written so a selected row is highlighted in the table and the sheet
            // alike.
            get { return GanttTable.SelectionBackColor; }
            set
            {
                GanttTable.SelectionBackColor = value;
                GanttSheet.SelectionBackColor = value;
            }
        }

        /// <summary>
        /// Occurs when the SelectionBackColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event SelectionBackColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler SelectionBackColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SelectionBackColor property is changed on the control.")]
        public event EventHandler SelectionBackColorChanged
        {
            add { GanttTable.SelectionBackColorChanged += value; }
            remove { GanttTable.SelectionBackColorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the foreground color of selected rows.
        /// </summary>
        /// <returns>
        /// The selection foreground <see cref="System.Drawing.Color" />. The default is
        /// the <see cref="SystemColors.HighlightText"/> color.
        /// </returns>
        [Description("The foreground color of selected rows.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color), "HighlightText")]
        public Color SelectionForeColor
        {
            get { return GanttTable.SelectionForeColor; }
            set
            {
                GanttTable.SelectionForeColor = value;
                GanttSheet.SelectionForeColor = value;
            }
        }

        /// <summary>
        /// Occurs when the SelectionForeColor property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event SelectionForeColorChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler SelectionForeColorChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SelectionForeColor property is changed on the control.")]
        public event EventHandler SelectionForeColorChanged
        {
            add { GanttTable.SelectionForeColorChanged += value; }
            remove { GanttTable.SelectionForeColorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the background image of the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Overrides Property BackgroundImage As Image</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public override Image BackgroundImage { set; get; }</pre>
        /// </summary>
        /// <returns>The background <see cref="System.Drawing.Image"/>.</returns>
        [Category("Appearance")]
        [DefaultValue((string) null)]
        [Description("The background image of the control.")]
        [Localizable(true)]
        public override Image BackgroundImage
        {
            // The getter reads the sheet while the setter writes the sheet and the table. The base
            // control's own BackgroundImage is never set.
            get { return GanttSheet.BackgroundImage; }
            set
            {
                GanttSheet.BackgroundImage = value;
                GanttTable.BackgroundImage = value;
            }
        }

        /// <summary>
        /// Hidden in the designer because the layout is stored on the base control, which does not
        /// draw the image; the children draw it.
        /// </summary>
        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        /// <summary>
        /// Gets or sets the border style of the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property BorderStyle As BorderStyle</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public BorderStyle BorderStyle { set; get; }</pre>
        /// </summary>
        /// <returns>The border <see cref="System.Windows.Forms.BorderStyle" />. The default is
        /// <see cref="System.Windows.Forms.BorderStyle.Fixed3D"/>.
        /// </returns>
        [Category("Appearance")]
        [DefaultValue(BorderStyle.Fixed3D)]
        [Description("The border style of the control.")]
        [Localizable(true)]
        public BorderStyle BorderStyle
        {
            // Both halves get the same border. SplitterDoubleClick reads the table's border style
            // to compute its width.
            get { return _table.BorderStyle; }
            set
            {
                _table.BorderStyle = value;
                _scrollSheet.BorderStyle = value;
            }
        }

        /// <summary>
        /// Occurs when the BorderStyle property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event BorderStyleChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler BorderStyleChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BorderStyle property is changed on the control.")]
        public event EventHandler BorderStyleChanged
        {
            add { GanttTable.BorderStyleChanged += value; }
            remove { GanttTable.BorderStyleChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the style of horizontal grid lines.
        /// </summary>
        /// <returns>
        /// The style of horizontal grid lines. The default is <see cref="PrineNex.Common.Windows.Forms.GridLineStyle.Solid"/>.
        /// </returns>
        [Description("The style of horizontal grid lines.")]
        [Category("Appearance")]
        [DefaultValue(GridLineStyle.Solid)]
        [Localizable(true)]
        public GridLineStyle GridLineStyle
        {
            get { return GanttTable.GridLineStyle; }
            set
            {
                GanttTable.GridLineStyle = value;
                GanttSheet.GridLineStyle = value;
            }
        }

        /// <summary>
        /// Occurs when the GridLineStyle property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event GridLineStyleChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler GridLineStyleChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GridLineStyle property is changed on the control.")]
        public event EventHandler GridLineStyleChanged
        {
            add { GanttTable.GridLineStyleChanged += value; }
            remove { GanttTable.GridLineStyleChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the font of the text in the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Overrides Property Font As Font</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public override Font Font { set; get; }</pre>
        /// </summary>
        /// <returns>An <see cref="System.Drawing.Font"/> value.</returns>
        [RefreshProperties(RefreshProperties.All)]
        public override Font Font
        {
            // Overridden only to add RefreshProperties.All, so the property grid refreshes values
            // that depend on the font. OnFontChanged pushes the font to the children.
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Gets or sets the font used for headers.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property HeaderFont As Font</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Font HeaderFont { set; get; }</pre>
        /// </summary>
        /// <returns>The header <see cref="System.Drawing.Font"/> value.</returns>
        [Description("The font used for headers.")]
        [Category("Appearance")]
        [Localizable(true)]
        [AmbientValue((String) null)]
        public Font HeaderFont
        {
            get { return GanttTable.HeaderFont; }
            set
            {
                // The header font is applied to the table column headers and the time scale
                // together, since both lie in the same header band.
                GanttTable.HeaderFont = value;
                // A taller font can make the time scale taller; TimeScaleSizeChanged then raises
                // the table header to match.
                TimeScale.Font = value;
            }
        }

        /// <summary>
        /// Occurs when the HeaderFont property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the HeaderFont property is changed on the control.")]
        public event EventHandler HeaderFontChanged
        {
            add { GanttTable.HeaderFontChanged += value; }
            remove { GanttTable.HeaderFontChanged -= value; }
        }

        private bool ShouldSerializeHeaderFont()
        {
            // Delegated to the table's descriptor, which treats the font as ambient; no descriptor
            // means nothing is serialized.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(GanttTable)["HeaderFont"];
            if (pd == null)
            {
                return false;
            }
            return pd.ShouldSerializeValue(GanttTable);
        }

        /// <summary>Raises the <see cref="Control.FontChanged" /> event.</summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Applied after the base handler so the children get the already updated Font.
            GanttTable.Font = Font;
            GanttSheet.Font = Font;
        }

        /// <summary>
        /// Gets or sets the drawing mode for headers.
        /// </summary>
        /// <returns>
        /// The drawing mode for headers. The default is <see cref="FlatStyle.Standard"/>
        /// mode.
        /// </returns>
        [Description("The drawing mode for headers.")]
        [Category("Appearance")]
        [DefaultValue(FlatStyle.Standard)]
        [Localizable(true)]
        public FlatStyle FlatStyle
        {
            get { return GanttTable.FlatStyle; }
            set
            {
                // The table headers and the time scale are drawn in the same style so the header
                // band looks uniform.
                GanttTable.FlatStyle = value;
                TimeScale.FlatStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the position of the splitter.
        /// </summary>
        /// <value>An integer that defines the position in pixels.</value>
        [Category("Layout")]
        [Description("The position of the splitter.")]
        [Localizable(true)]
        public int SplitterPosition
        {
            // The splitter position is the table width. No separate offset is stored.
            get { return _table.Width; }
            set
            {
                // A negative width is rejected before clamping.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "SplitterPosition cannot be negative");
                }
                // Clamped to the chart width. The splitter width is not subtracted here, so the
                // next OnResize may shrink the table by that much.
                value = Math.Min(value, Width);
                // A repeated value does nothing and raises no event.
                if (SplitterPosition != value)
                {
                    _table.Width = value;
                    // An explicit position also becomes the width OnResize restores toward.
                    _maxSplitterPos = value;
                    OnSplitterPositionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the splitter.
        /// </summary>
        /// <returns>The width of the splitter in pixels.</returns>
        [Category("Layout")]
        [Description("The width of the splitter.")]
        [Localizable(true)]
        [DefaultValue(3)]
        public int SplitterWidth
        {
            get { return _splitter.Width; }
            set
            {
                // Zero is allowed and hides the splitter; a negative value is rejected.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "SplitterWidth cannot be negative");
                }
                if (SplitterWidth != value)
                {
                    _splitter.Width = value;
                }
            }
        }

        private void SplitterHasMoved(object sender, SplitterEventArgs e)
        {
            // Must run before _maxSplitterPos is updated. CalculateColumnWidth scales columns by
            // the new table width over the previous remembered width.
            if (AutoColumnWidth)
            {
                CalculateColumnWidth();
            }
            // The position the user dragged to becomes the new width to restore on resize.
            _maxSplitterPos = GanttTable.Width;
            OnSplitterPositionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Calculate the new size of the columns when the table has a new width. This is used
        /// when the user moves the splitter.
        /// </summary>
        public void CalculateColumnWidth()
        {
            // Scale factor from the old table width to the new one. Example: old 300, new 450
            // gives 1.5, so a 100-pixel column becomes 150. Each width is truncated to int, so the
            // sum can fall a few pixels short.
            float coeff = (float) GanttTable.Width/(float) _maxSplitterPos;
            foreach (TableColumn column in TableColumns)
            {
                // The width handler is detached while a column is scaled. Otherwise every column
                // would call AdjustSplitter and reset the splitter mid-loop.
                column.WidthChanged -= Column_WidthChanged;
                try
                {
                    column.Width = (int) (column.Width*coeff);
                }
                finally
                {
                    // Reattached in finally so a failing width assignment cannot leave the column
                    // unsubscribed for good.
                    column.WidthChanged += Column_WidthChanged;
                }
            }
            // After scaling, the splitter snaps to the new column total plus one, which also
            // overwrites _maxSplitterPos.
            AdjustSplitter();
            // Header cells are rebuilt because their bounds depend on the column widths just
            // changed.
            GanttTable.CreateHeaderColumns();
        }

        /// <summary>
        /// Double-clicking the splitter fits the table exactly to its content: row header, columns
        /// and borders.
        /// </summary>
        private void SplitterDoubleClick(object sender, EventArgs e)
        {
            // The row header counts only when it is shown.
            int colWidth = GanttTable.RowHeadersVisible ? GanttTable.RowHeaderWidth : 0;
            foreach (TableColumn column in GanttTable.Columns)
            {
                colWidth += column.Width;
            }
            int borderSize;
            // Border thickness per side in pixels for each style; it appears twice, once for each
            // side of the table.
            switch (GanttTable.BorderStyle)
            {
                case BorderStyle.FixedSingle:
                    borderSize = 1;
                    break;
                case BorderStyle.Fixed3D:
                    borderSize = 2;
                    break;
                default:
                    borderSize = 0;
                    break;
            }
            // Example: row header 35, columns 200 and 100, no horizontal scroll, Fixed3D: 335 + 4
            // + 1 = 340, capped at Width minus the splitter. Subtracting HorizontalOffset drops
            // the part of the columns already scrolled out of view.
            GanttTable.Width = Math.Min(Width - _splitter.Width, colWidth - GanttTable.HorizontalOffset + 2*borderSize + 1);
            // The fitted width becomes the width OnResize restores toward.
            _maxSplitterPos = GanttTable.Width;
            OnSplitterPositionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="SplitterPositionChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> object to pass to the 
        /// event handler when the event is raised.</param>
        protected virtual void OnSplitterPositionChanged(EventArgs e)
        {
            if (SplitterPositionChanged != null)
            {
                SplitterPositionChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the splitter can be moved.
        /// </summary>
        /// <value>
        /// <c>true</c> if the splitter can be moved, otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        [Category("Behavior")]
        [Description("Indicates whether the splitter can be moved.")]
        [Localizable(true)]
        [DefaultValue(true)]
        public bool CanMoveSplitter
        {
            // A disabled splitter cannot be dragged. SplitterPosition can still be set from code.
            get { return _splitter.Enabled; }
            set { _splitter.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the flag indicating if the text should be rendered with the same
        /// function (DrawString(...)) as it was in version 5.10.
        /// </summary>
        /// <value>
        /// <c>false</c> if version 6.0 text rendering mode should be used,
        /// <c>true</c> if version 5.10 text rendering mode should be used.
        /// </value>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
        public bool UseCompatibleTextRendering
        {
            get { return GanttTable.UseCompatibleTextRendering; }
            set
            {
                // Both halves must use the same text renderer or text metrics, and so row content,
                // would differ across the splitter.
                GanttTable.UseCompatibleTextRendering = value;
                _scrollSheet.UseCompatibleTextRendering = value;
            }
        }

        /// <summary>
        /// Occurs when the Gantt table is clicked.
        /// </summary>
        [Description("Occurs when the Gantt table is clicked.")]
        [Category("Action")]
        public event EventHandler GanttTableClick
        {
            // These events are forwarded to the children, so the sender a handler receives is the
            // child control, not the chart.
            add { GanttTable.Click += value; }
            remove { GanttTable.Click -= value; }
        }

        /// <summary>
        /// Occurs when the Gantt sheet is clicked.
        /// </summary>
        [Description("Occurs when the Gantt sheet is clicked.")]
        [Category("Action")]
        public event EventHandler GanttSheetClick
        {
            add { GanttSheet.Click += value; }
            remove { GanttSheet.Click -= value; }
        }

        /// <summary>
        /// Occurs when the time scale is clicked.
        /// </summary>
        [Description("Occurs when the time scale is clicked.")]
        [Category("Action")]
        public event EventHandler TimeScaleClick
        {
            add { TimeScale.Click += value; }
            remove { TimeScale.Click -= value; }
        }

        /// <summary>
        /// Occurs when the Gantt table is double-clicked.
        /// </summary>
        [Description("Occurs when the Gantt table is double-clicked.")]
        [Category("Action")]
        public event EventHandler GanttTableDoubleClick
        {
            add { GanttTable.DoubleClick += value; }
            remove { GanttTable.DoubleClick -= value; }
        }

        /// <summary>
        /// Occurs when the Gantt sheet is double-clicked.
        /// </summary>
        [Description("Occurs when the Gantt sheet is double-clicked.")]
        [Category("Action")]
        public event EventHandler GanttSheetDoubleClick
        {
            add { GanttSheet.DoubleClick += value; }
            remove { GanttSheet.DoubleClick -= value; }
        }

        /// <summary>
        /// Occurs when the time scale is double-clicked.
        /// </summary>
        [Description("Occurs when the time scale is double-clicked.")]
        [Category("Action")]
        public event EventHandler TimeScaleDoubleClick
        {
            add { TimeScale.DoubleClick += value; }
            remove { TimeScale.DoubleClick -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the Gantt Table and the mouse button is pressed.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the Gantt Table and the mouse button is pressed.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttTableMouseDown
        {
            add { GanttTable.MouseDown += value; }
            remove { GanttTable.MouseDown -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the Gantt sheet and the mouse button is pressed.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the Gantt sheet and the mouse button is pressed.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttSheetMouseDown
        {
            add { GanttSheet.MouseDown += value; }
            remove { GanttSheet.MouseDown -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the time scale and the mouse button is pressed.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the time scale and the mouse button is pressed.")]
        [Category("Mouse")]
        public event MouseEventHandler TimeScaleMouseDown
        {
            add { TimeScale.MouseDown += value; }
            remove { TimeScale.MouseDown -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer enters the Gantt table.
        /// </summary>
        [Description("Occurs when the mouse pointer enters the Gantt table.")]
        [Category("Mouse")]
        public event EventHandler GanttTableMouseEnter
        {
            add { GanttTable.MouseEnter += value; }
            remove { GanttTable.MouseEnter -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer enters the Gantt sheet.
        /// </summary>
        [Description("Occurs when the mouse pointer enters the Gantt sheet.")]
        [Category("Mouse")]
        public event EventHandler GanttSheetMouseEnter
        {
            add { GanttSheet.MouseEnter += value; }
            remove { GanttSheet.MouseEnter -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer enters the time scale.
        /// </summary>
        [Description("Occurs when the mouse pointer enters the time scale.")]
        [Category("Mouse")]
        public event EventHandler TimeScaleMouseEnter
        {
            add { TimeScale.MouseEnter += value; }
            remove { TimeScale.MouseEnter -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer hovers over the Gantt table.
        /// </summary>
        [Description("Occurs when the mouse pointer hovers over the Gantt table.")]
        [Category("Mouse")]
        public event EventHandler GanttTableMouseHover
        {
            add { GanttTable.MouseHover += value; }
            remove { GanttTable.MouseHover -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer hovers over the Gantt sheet.
        /// </summary>
        [Description("Occurs when the mouse pointer hovers over the Gantt sheet.")]
        [Category("Mouse")]
        public event EventHandler GanttSheetMouseHover
        {
            add { GanttSheet.MouseHover += value; }
            remove { GanttSheet.MouseHover -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer hovers over the time scale.
        /// </summary>
        [Description("Occurs when the mouse pointer hovers over the time scale.")]
        [Category("Mouse")]
        public event EventHandler TimeScaleMouseHover
        {
            add { TimeScale.MouseHover += value; }
            remove { TimeScale.MouseHover -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer leaves the Gantt table.
        /// </summary>
        [Description("Occurs when the mouse pointer leaves the Gantt table.")]
        [Category("Mouse")]
        public event EventHandler GanttTableMouseLeave
        {
            add { GanttTable.MouseLeave += value; }
            remove { GanttTable.MouseLeave -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer leaves the Gantt sheet.
        /// </summary>
        [Description("Occurs when the mouse pointer leaves the Gantt sheet.")]
        [Category("Mouse")]
        public event EventHandler GanttSheetMouseLeave
        {
            add { GanttSheet.MouseLeave += value; }
            remove { GanttSheet.MouseLeave -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer leaves the time scale.
        /// </summary>
        [Description("Occurs when the mouse pointer leaves the time scale.")]
        [Category("Mouse")]
        public event EventHandler TimeScaleMouseLeave
        {
            add { TimeScale.MouseLeave += value; }
            remove { TimeScale.MouseLeave -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is moved over the Gantt table.
        /// </summary>
        [Description("Occurs when the mouse pointer is moved over the Gantt table.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttTableMouseMove
        {
            add { GanttTable.MouseMove += value; }
            remove { GanttTable.MouseMove -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is moved over the Gantt sheet.
        /// </summary>
        [Description("Occurs when the mouse pointer is moved over the Gantt sheet.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttSheetMouseMove
        {
            add { GanttSheet.MouseMove += value; }
            remove { GanttSheet.MouseMove -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is moved over the time scale.
        /// </summary>
        [Description("Occurs when the mouse pointer is moved over the time scale.")]
        [Category("Mouse")]
        public event MouseEventHandler TimeScaleMouseMove
        {
            add { TimeScale.MouseMove += value; }
            remove { TimeScale.MouseMove -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the Gantt table and a mouse button is released.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the Gantt table and a mouse button is released.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttTableMouseUp
        {
            add { GanttTable.MouseUp += value; }
            remove { GanttTable.MouseUp -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the Gantt sheet and a mouse button is released.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the Gantt sheet and a mouse button is released.")]
        [Category("Mouse")]
        public event MouseEventHandler GanttSheetMouseUp
        {
            add { GanttSheet.MouseUp += value; }
            remove { GanttSheet.MouseUp -= value; }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the time scale and a mouse button is released.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the time scale and a mouse button is released.")]
        [Category("Mouse")]
        public event MouseEventHandler TimeScaleMouseUp
        {
            add { TimeScale.MouseUp += value; }
            remove { TimeScale.MouseUp -= value; }
        }

        /// <summary>
        /// Recomputes the location of the splitter according to the width and position of the columns.
        /// </summary>
        public void AdjustSplitter()
        {
            // The table width is set to the sum of the column widths plus one pixel. Example:
            // columns of 120 and 80 give 201. The row header width is not added here, unlike
            // SplitterDoubleClick. The value goes through SplitterPosition, so it is clamped to
            // Width and also becomes the remembered width.
            SplitterPosition = TableColumns.Sum(c => c.Width) + 1;
        }

        /// <summary>
        /// Occurs when a node is being expanded or collapsed.
        /// </summary>
        [Description("Occurs when a node is being expanded or collapsed.")]
        [Category("Behavior")]
        public event NodeStateChangeEventHandler NodeStateChanging
        {
            add { GanttTable.NodeStateChanging += value; }
            remove { GanttTable.NodeStateChanging -= value; }
        }

        /// <summary>
        /// Occurs after a node has been expanded or collapsed.
        /// </summary>
        [Description("Event fired after a node has been expanded or collapsed.")]
        [Category("Behavior")]
        public event NodeStateChangeEventHandler NodeStateChanged
        {
            add { GanttTable.NodeStateChanged += value; }
            remove { GanttTable.NodeStateChanged -= value; }
        }

        /// <summary>
        /// Indicates if the user will handle the painting of table cells.
        /// </summary>
        /// <value>
        /// <c>true</c> if the user edits the painting of table cells,
        /// otherwise <c>false</c>.
        /// </value>
        [Description("Indicates if the user will handle the painting of table cells.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Localizable(true)]
        public bool GanttTableOwnerDraw
        {
            get { return GanttTable.OwnerDraw; }
            set { GanttTable.OwnerDraw = value; }
        }

        /// <summary>
        /// Occurs when the GanttTableOwnerDraw property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GanttTableOwnerDraw property is changed on the control.")]
        public event EventHandler GanttTableOwnerDrawChanged
        {
            add { GanttTable.OwnerDrawChanged += value; }
            remove { GanttTable.OwnerDrawChanged -= value; }
        }

        /// <summary>
        /// Occurs when the table draw cells in owner draw mode.
        /// </summary>
        [Description("Occurs when the table draw cells in owner draw mode.")]
        [Category("Behavior")]
        public event DrawTableCellEventHandler DrawGanttTableCell
        {
            add { GanttTable.DrawTableCell += value; }
            remove { GanttTable.DrawTableCell -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if multiple rows can be selected.
        /// </summary>
        /// <value>
        /// <c>true</c> is be selected if several rows are selected, <c>false</c> otherwise.
        /// </value>
        [Description("Allows multiple rows to be selected.")]
        [Category("Behavior")]
        [Browsable(true)]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool MultiSelect
        {
            get { return GanttTable.MultiSelect; }
            set
            {
                // Both halves are written so selection by clicking in either one follows the same
                // rule.
                GanttTable.MultiSelect = value;
                GanttSheet.MultiSelect = value;
            }
        }

        /// <summary>
        /// Occurs when the MultiSelect property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the MultiSelect property is changed on the control.")]
        public event EventHandler MultiSelectChanged
        {
            add { GanttTable.MultiSelectChanged += value; }
            remove { GanttTable.MultiSelectChanged -= value; }
        }

        /// <summary>
        /// Gets the collection of columns of the table.
        /// </summary>
        /// <value>The collection of columns of the table.</value>
        [Description("The collection of columns of the table.")]
        [Category("Appearance")]
        [Editor(
            "PrineNex.Common.Windows.Forms.Design.TableColumnCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, " +
            "PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [MergableProperty(false)]
        public TableColumnCollection TableColumns
        {
            get { return GanttTable.Columns; }
        }

        internal bool ShouldSerializeTableColumns()
        {
            // Delegated to the table, which holds the collection behind TableColumns.
            return GanttTable.ShouldSerializeColumns();
        }

        internal void ResetTableColumns()
        {
            // The owner and property name are passed so the table can report the reset against
            // this chart's property.
            GanttTable.ResetColumns(this, "TableColumns");
        }

        /// <summary>
        /// The Field Chooser allows the user to select and customize the columns.
        /// </summary>
        public void ShowFieldChooser()
        {
            GanttTable.ShowFieldChooser();
        }

        /// <summary>
        /// Gets or sets the preferred height of rows.
        /// </summary>
        /// <returns>The value of the preferred height of rows.</returns>
        [Browsable(true)]
        [Description("The preferred height of rows.")]
        [Category("Layout")]
        [Localizable(true)]
        [AmbientValue(-1)]
        public int PreferredRowHeight
        {
            get { return GanttTable.PreferredRowHeight; }
            set { GanttTable.PreferredRowHeight = value; }
        }

        private bool ShouldSerializePreferredRowHeight()
        {
            // The descriptor is used without a null check, unlike
            // ShouldSerializeAlternatingBackColor; the table must expose PreferredRowHeight.
            return TypeDescriptor.GetProperties(GanttTable)["PreferredRowHeight"].ShouldSerializeValue(GanttTable);
        }

        /// <summary>Gets or sets the width of the row headers of the table.</summary>
        /// <value>An integer value defining the width of the row headers for the table. The default is 35.</value>
        [Description("The width of the row headers of the table.")]
        [Category("Layout")]
        [DefaultValue(35)]
        [Localizable(true)]
        public int RowHeaderWidth
        {
            get { return GanttTable.RowHeaderWidth; }
            set { GanttTable.RowHeaderWidth = value; }
        }

        /// <summary>
        /// Occurs when the RowHeaderWidth property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the RowHeaderWidth property is changed on the control.")]
        public event EventHandler RowHeaderWidthChanged
        {
            add { GanttTable.RowHeaderWidthChanged += value; }
            remove { GanttTable.RowHeaderWidthChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether row headers are visible.
        /// </summary>
        /// <value>
        /// if <c>true</c>  row headers are visible, otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        [Description("The visibility of row headers.")]
        [Category("Layout")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool RowHeadersVisible
        {
            get { return GanttTable.RowHeadersVisible; }
            set { GanttTable.RowHeadersVisible = value; }
        }

        /// <summary>
        /// Occurs when the RowHeadersVisible property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the RowHeadersVisible property is changed on the control.")]
        public event EventHandler RowHeadersVisibleChanged
        {
            add { GanttTable.RowHeadersVisibleChanged += value; }
            remove { GanttTable.RowHeadersVisibleChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the rows can be resized with the mouse pointer.
        /// </summary>
        /// <value>
        /// <c>true</c> if the rows can be resized with the mouse,
        /// <c>false</c> if they cannot.
        /// </value>
        [Category("Behavior")]
        [Description("Indicates whether the user can resize rows using the mouse pointer.")]
        [Browsable(true)]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool CanResizeRows
        {
            get { return GanttTable.CanResizeRows; }
            set { GanttTable.CanResizeRows = value; }
        }

        /// <summary>
        /// Occurs when the CanResizeRows property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the CanResizeRows property is changed on the control.")]
        public event EventHandler CanResizeRowsChanged
        {
            add { GanttTable.CanResizeRowsChanged += value; }
            remove { GanttTable.CanResizeRowsChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the columns of the table can be resized with the mouse.
        /// </summary>
        /// <value>
        /// <c>true</c> if columns can be resized, otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        [Browsable(true)]
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Indicates if the columns of the table can be resized with the mouse.")]
        [Localizable(true)]
        public bool CanResizeTableColumns
        {
            get { return GanttTable.CanResizeColumns; }
            set { GanttTable.CanResizeColumns = value; }
        }

        /// <summary>
        /// Occurs when the CanResizeTableColumns property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the CanResizeTableColumns property is changed on the control.")]
        public event EventHandler CanResizeTableColumnsChanged
        {
            add { GanttTable.CanResizeColumnsChanged += value; }
            remove { GanttTable.CanResizeColumnsChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the columns of the table can be moved with the mouse.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property CanMoveTableColumns As Boolean</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Boolean CanMoveTableColumns { set; get; }</pre>
        /// </summary>
        /// <value>
        /// <c>true</c> if columns can be moved, otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        [Browsable(true)]
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Indicates if the columns of the table can be moved with the mouse.")]
        [Localizable(true)]
        public bool CanMoveTableColumns
        {
            get { return GanttTable.CanMoveColumns; }
            set { GanttTable.CanMoveColumns = value; }
        }

        /// <summary>
        /// Occurs when the CanMoveTableColumns property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the CanMoveTableColumns property is changed on the control.")]
        public event EventHandler CanMoveTableColumnsChanged
        {
            add { GanttTable.CanMoveColumnsChanged += value; }
            remove { GanttTable.CanMoveColumnsChanged -= value; }
        }

        /// <summary>
        /// Gets a reference on the embedded table.
        /// </summary>
        /// <value>A <see cref="GanttTable"/> object.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public GanttTable GanttTable
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets or sets a string used to filter rows depending on column values.
        /// </summary>
        [Description("A filter expression to show subsets of rows depending on their column values.")]
        [DefaultValue("")]
        [Category("Data")]
        [Localizable(true)]
        public string RowFilter
        {
            get { return GanttTable.RowFilter; }
            set { GanttTable.RowFilter = value; }
        }

        [Browsable(false)]
        public bool GanttTableNeedsMapping
        {
            get { return GanttTable.NeedsMapping; }
        }

        public void ResetGanttTableView() { GanttTable.ResetView(); }

        public void SortRows(object node, string mappingName, bool ascending, int depth) { GanttTable.SortRows(node, mappingName, ascending, depth); }

        /// <summary>
        /// Sorts the whole tree by one mapping name. It takes the model path when the table does
        /// not need mapping and the table path otherwise, and it always records the sorter in
        /// CurrentRowSorter on success.
        /// </summary>
        public void SortRows(string mappingName, bool ascending)
        {
            GanttTable table = GanttTable;
            // A chart whose table is gone has nothing to sort.
            if (table == null)
                return;

            // An empty name falls back to DefaultRowSorter, which is how ResetRowSorter restores
            // the default order.
            if (string.IsNullOrEmpty(mappingName))
                mappingName = DefaultRowSorter;

            // When no mapping is needed the activities are sorted directly in the Gantt model, not
            // in the table view.
            if (!table.NeedsMapping)
            {
                // Counts every activity in the tree, not only the visible rows; the count decides
                // whether to warn and batch.
                int totalActivityCount = TreeModelUtil.GetTotalChildCount(table.TreeModel, null);

                // Above 5000 activities the user is asked first, and the model is put into update
                // mode so the sort does not raise a notification per moved activity.
                if (totalActivityCount > 5000)
                {
                    // Any answer other than Yes ends the call before BeginUpdate, so there is
                    // nothing to undo.
                    if (
                        MessageBox.Show(this, IQResourceManager.StringResources.GetString("SORTBY_COUNT_WARNING"),
                            IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;

                    // Only called inside the over-5000 branch. The finally block repeats the same
                    // test so the calls stay paired.
                    GanttModel.BeginUpdate();
                }

                // Repainting of both halves is suspended for the duration of the sort.
                BeginUpdate();
                try
                {
                    // The hooks bracket the sort so a subclass can prepare and finish, and
                    // OnSorted marks the sorted column in the header.
                    OnSorting(mappingName);
                    // The last argument, -1, is passed the same way on the table path and in the
                    // sort overloads that cover the whole tree.
                    GanttModelUtil.SortActivities(GanttModel.Activities, mappingName, ascending, -1);
                    OnSorted(mappingName);
                    // Recorded only after a successful sort; a failed sort leaves the previous
                    // sorter in place.
                    CurrentRowSorter = mappingName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The count cannot change between the two tests, so EndUpdate on the model
                    // runs exactly when BeginUpdate did.
                    if (totalActivityCount > 5000)
                        GanttModel.EndUpdate();

                    // Always reached, even after an error, so repainting is resumed.
                    EndUpdate();
                }
                // The model path ends here and does not fall through to the table sort.
                return;
            }
            BeginUpdate();
            try
            {
                OnSorting(mappingName);
                // When mapping is needed the table sorts its own rows from the root (null node)
                // through all depths.
                table.SortRows(null, mappingName, ascending, -1);
                OnSorted(mappingName);
                CurrentRowSorter = mappingName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// An empty name sorts ascending by DefaultRowSorter; see SortRows.
        /// </summary>
        public void ResetRowSorter() { SortRows(string.Empty, true); }

        protected virtual void OnSorting(string sorter) { }

        /// <summary>
        /// Subclasses that override this must call the base method, or the header no longer shows
        /// the sort column.
        /// </summary>
        protected virtual void OnSorted(string sorter) { GanttTable.ApplySortColumn(sorter); }

        public IQGanttChartRowFilter CurrentRowFilter
        {
            get
            {
                // Created on first use for the current model and cached until OnGanttModelChanged
                // clears it. Activity and reservation settings therefore persist across calls for
                // one model.
                if (this._currentRowFilter == null)
                    this._currentRowFilter = new IQGanttChartRowFilter(this.GanttModel);

                return this._currentRowFilter;
            }
        }

        public string DefaultRowSorter { get; set; }

        public string CurrentRowSorter { get; protected set; }

        public IRowGroup CurrentRowGroup { get; protected set; }

        public void ResetRowFilter()
        {
            // Resets only the activity part; a reservation filter set through the
            // WorkPackageFilters overload stays in effect.
            this.CurrentRowFilter.ActivityFilter = SchedulePlanningFilters.AllPlannings;

            this.ApplyRowFilter(this.CurrentRowFilter);
        }

        public void SetRowFilter(SchedulePlanningFilters filter)
        {
            // Changes only the activity criterion of the shared filter object; any reservation
            // criterion already set is kept.
            this.CurrentRowFilter.ActivityFilter = filter;

            this.ApplyRowFilter(this.CurrentRowFilter);
        }

        public void SetRowFilter(WorkPackageFilters filter)
        {
            // Changes only the reservation criterion; the activity criterion is kept.
            this.CurrentRowFilter.ReservationFilter = filter;

            this.ApplyRowFilter(this.CurrentRowFilter);
       }

        /// <summary>
        /// Applies a filter and brings the view back to a consistent state, all inside one update
        /// batch run through IQAppDomain.Invoke.
        /// </summary>
        protected void ApplyRowFilter(IRowFilter filter)
        {
            IQAppDomain.Invoke(new Action(delegate
            {
                this.BeginUpdate();

                try
                {
                    // Resolves to the IRowFilter overload, which hands the filter to the table.
                    // The enum overloads are not called again.
                    this.SetRowFilter(filter);
                    // If the filter leaves neither a group nor a filter, the view is rebuilt in
                    // full.
                    this.CheckTableViewState();
                    // The old first row may not exist in the filtered set, so the view returns to
                    // the top.
                    this.FirstVisibleRow = 0;
                    // Filtering can change the row order, so the current sorter is reapplied,
                    // always ascending. An earlier descending sort is not kept here.
                    this.SortRows(this.CurrentRowSorter, true);
                }
                finally
                {
                    // Always reached, so a failing filter does not leave the table and sheet
                    // suspended.
                    this.EndUpdate();
                }
            }));
        }

        public void SetRowFilter(IRowFilter filter) { GanttTable.SetRowFilter(filter); }

        public void SortRows(object node, IComparer comparer, int depth) { GanttTable.SortRows(node, comparer, depth); }

        public void SortRows(IComparer comparer) { GanttTable.SortRows(null, comparer, -1); }

        /// <summary>
        /// Re-sorts ascending by the last recorded sorter; an empty sorter falls back to
        /// DefaultRowSorter.
        /// </summary>
        public void SortRows() { this.SortRows(this.CurrentRowSorter, true); }

        /// <summary>
        /// Re-applies the current group, for example after the data has changed.
        /// </summary>
        public void SetRowGroup() { this.SetRowGroup(this.CurrentRowGroup); }

        public void SetRowGroup(SchedulePlanningGroups group)
        {
            // Only these three group kinds build a TreeViewGroup; any other value removes
            // grouping.
            switch (group)
            {
                case SchedulePlanningGroups.CompletedAndIncompletedTasks:
                case SchedulePlanningGroups.Milestone:
                case SchedulePlanningGroups.Duration:
                    this.SetRowGroup(new TreeViewGroup(group, IQResourceManager.StringResources));
                    break;
                default:
                    this.ResetRowGroup();
                    break;
            }
        }

        /// <summary>
        /// The order matters: set the group, record it, normalize the view, sort, then scroll to
        /// the top, all within one update batch.
        /// </summary>
        public void SetRowGroup(IRowGroup group)
        {
            try
            {
                // Called inside try so EndUpdate in finally always pairs with it.
                this.BeginUpdate();
                GanttTable.SetRowGroup(group);
                // Recorded before sorting so later calls to SetRowGroup() reapply this group.
                this.CurrentRowGroup = group;
                CheckTableViewState();
                // Duration groups are sorted by the Duration column first. That call sets
                // CurrentRowSorter to "Duration", so the SortRows that follows sorts by Duration
                // again.
                if (group != null && group.Type == SchedulePlanningGroups.Duration)
                    SortRows("Duration", true);
                SortRows();
                // The first visible row is reset after sorting because grouping changes which rows
                // exist.
                FirstVisibleRow = 0;
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// A null group removes grouping; SetRowGroup also sets CurrentRowGroup to null and
        /// re-sorts.
        /// </summary>
        public void ResetRowGroup() { this.SetRowGroup(null); }

        /// <summary>
        /// Rebuilds the tree view only when neither a group nor a filter is set, so a view emptied
        /// by removing both shows all rows again.
        /// </summary>
        protected void CheckTableViewState() {
            var table = GanttTable;
            if (table.TreeModelView.RowGroup == null && table.TreeModelView.RowFilter == null)
                table.TreeModelView.ResetView();
        }
        #region Gantt sheet

        /// <summary>
        /// Gets a reference on the Gantt sheet.
        /// </summary>
        /// <value>
        /// A <see cref="GanttSheet"/> object.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public GanttSheet GanttSheet
        {
            // The sheet lives inside the scroll sheet, which also holds the time scale.
            get { return _scrollSheet.GanttSheet; }
        }

        /// <summary>
        /// Indicates if the user will handle the painting of Gantt sheet rows.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Gantt sheet requests the painting of rows to the user,
        /// otherwise <c>false</c>.
        /// </value>
        [Description("Indicates if the user will handle the painting of Gantt sheet rows.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Localizable(true)]
        public bool GanttSheetOwnerDraw
        {
            get { return GanttSheet.OwnerDraw; }
            set { GanttSheet.OwnerDraw = value; }
        }

        /// <summary>
        /// Occurs when the GanttSheetOwnerDraw property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GanttSheetOwnerDraw property is changed on the control.")]
        public event EventHandler GanttSheetOwnerDrawChanged
        {
            add { GanttSheet.OwnerDrawChanged += value; }
            remove { GanttSheet.OwnerDrawChanged -= value; }
        }

        /// <summary>
        /// Occurs when the Gantt sheet draws rows in owner draw mode.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event DrawGanttSheetRow As DrawGanttSheetRowEventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event DrawGanttSheetRowEventHandler DrawGanttSheetRow</pre>
        /// </summary>
        [Description("Occurs when the Gantt sheet draws rows in owner draw mode.")]
        [Category("Behavior")]
        public event DrawGanttSheetRowEventHandler DrawGanttSheetRow
        {
            add { GanttSheet.DrawRow += value; }
            remove { GanttSheet.DrawRow -= value; }
        }

        /// <summary>Gets or sets the vertical alignment of the contents of a row.</summary>
        /// <returns>The vertical alignment of nodes within a row.</returns>
        [Category("Appearance")]
        [DefaultValue(StringAlignment.Near)]
        [Description("The vertical alignment of the contents of a row.")]
        public StringAlignment VerticalAlignment
        {
            get { return GanttSheet.VerticalAlignment; }
            set
            {
                // The table and the sheet are given the same vertical alignment so cell text and
                // bars sit at the same height in each row; the getter reads the sheet.
                GanttTable.VerticalTextAlignment = value;
                GanttSheet.VerticalAlignment = value;
            }
        }

        /// <summary>
        /// Occurs when the VerticalAlignment property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the VerticalAlignment property is changed on the control.")]
        public event EventHandler VerticalAlignmentChanged
        {
            add { GanttSheet.VerticalAlignmentChanged += value; }
            remove { GanttSheet.VerticalAlignmentChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether rows are automatically resized based on their content.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(false)]
        [Description("Indicates whether rows are automatically resized based on their content.")]
        public bool AutoSizedRows
        {
            get { return GanttSheet.AutoSizedRows; }
            set
            {
                // A value equal to the current one is ignored, so the row-resize setting is not
                // touched again.
                if (AutoSizedRows != value)
                {
                    GanttSheet.AutoSizedRows = value;
                    if (value)
                    {
                        // With automatic heights the user may not resize rows; they would be
                        // overridden by the content size.
                        GanttTable.CanResizeRows = false;
                    }
                    else
                    {
                        // Switching back lets the table reapply its stored heights. CanResizeRows
                        // is not turned back on and stays false.
                        GanttTable.ApplyRowHeightIfNeeded();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the AutoSizedRows property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the AutoSizedRows property is changed on the control.")]
        public event EventHandler AutoSizedRowsChanged
        {
            add { GanttSheet.AutoSizedRowsChanged += value; }
            remove { GanttSheet.AutoSizedRowsChanged -= value; }
        }

        /// <summary>Gets or sets the height of activity bars.</summary>
        /// <value>A number in pixel defining the height of the activity bars for all activities.</value>
        /// <remarks>
        /// <para>
        /// If a row is automatically sized this value indicates the minimum height for each bar drawn.
        /// </para>
        /// </remarks>
        [AmbientValue(-1)]
        [Description("The height of activity bars.")]
        [Category("Layout")]
        public int ActivityBarHeight
        {
            get { return GanttSheet.ActivityBarHeight; }
            set { GanttSheet.ActivityBarHeight = value; }
        }

        private bool ShouldSerializeActivityBarHeight()
        {
            // Delegated to the sheet, which stores the bar height.
            return GanttSheet.ShouldSerializeActivityBarHeight();
        }

        /// <summary>
        /// Occurs when the ActivityBarHeight property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ActivityBarHeight property is changed on the control.")]
        public event EventHandler ActivityBarHeightChanged
        {
            add { GanttSheet.ActivityBarHeightChanged += value; }
            remove { GanttSheet.ActivityBarHeightChanged -= value; }
        }

        /// <summary>
        /// Gets the collection of styles for activities.
        /// </summary>
        /// <value>A collection of <see cref="ActivityBarStyle"/> objects.</value>
        [Editor(
            "PrineNex.Common.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor, " +
            "ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        [Description("The collection of styles for activities.")]
        [MergableProperty(false)]
        public ActivityBarStyleCollection ActivityBarStyles
        {
            get { return GanttSheet.ActivityBarStyles; }
        }

        private bool ShouldSerializeActivityBarStyles()
        {
            return GanttSheet.ShouldSerializeActivityBarStyles();
        }

        /// <summary>
        /// Empties the collection of styles of activities.
        /// </summary>
        public void ResetActivityBarStyles()
        {
            // DesignMode is passed so the sheet can treat a designer reset differently from a
            // runtime one.
            GanttSheet.ResetActivityBarStyles(DesignMode);
        }

        /// <summary>
        /// Gets or sets the cursor used to change the layout of the Gantt chart in the Gantt Sheet.
        /// </summary>
        /// <value>A cursor.</value>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("The cursor used to indicate that an activity can be moved in the Gantt sheet.")]
        public Cursor MoveCursor
        {
            get { return GanttSheet.MoveCursor; }
            set { GanttSheet.MoveCursor = value; }
        }

        private bool ShouldSerializeMoveCursor()
        {
            return GanttSheet.ShouldSerializeMoveCursor();
        }

        private void ResetMoveCursor()
        {
            GanttSheet.ResetMoveCursor();
        }

        /// <summary>
        /// Occurs when the MoveCursor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the MoveCursor property is changed on the control.")]
        public event EventHandler MoveCursorChanged
        {
            add { GanttSheet.MoveCursorChanged += value; }
            remove { GanttSheet.MoveCursorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the cursor used to change the layout of an interval in a row in the Gantt sheet.
        /// </summary>
        /// <value>A cursor.</value>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("The cursor used to move an activity.")]
        public Cursor MoveActivityCursor
        {
            get { return GanttSheet.MoveActivityCursor; }
            set { GanttSheet.MoveActivityCursor = value; }
        }

        private bool ShouldSerializeMoveActivityCursor()
        {
            return GanttSheet.ShouldSerializeMoveActivityCursor();
        }

        private void ResetMoveActivityCursor()
        {
            GanttSheet.ResetMoveActivityCursor();
        }

        /// <summary>
        /// Gets or sets the cursor used to change the size of an interval in a row in the Gantt sheet.
        /// </summary>
        /// <value>A cursor.</value>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("The cursor used to resize an activity to the east.")]
        public Cursor SizeEastCursor
        {
            get { return GanttSheet.SizeEastCursor; }
            set { GanttSheet.SizeEastCursor = value; }
        }

        private bool ShouldSerializeSizeEastCursor()
        {
            return GanttSheet.ShouldSerializeSizeEastCursor();
        }

        private void ResetSizeEastCursor()
        {
            GanttSheet.ResetSizeEastCursor();
        }

        /// <summary>
        /// Occurs when the SizeEastCursor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SizeEastCursor property is changed on the control.")]
        public event EventHandler SizeEastCursorChanged
        {
            add { GanttSheet.SizeEastCursorChanged += value; }
            remove { GanttSheet.SizeEastCursorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the cursor used to change the size of an activity in the Gantt sheet.
        /// </summary>
        /// <value>A cursor.</value>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("The cursor used to resize an activity to the west.")]
        public Cursor SizeWestCursor
        {
            get { return GanttSheet.SizeWestCursor; }
            set { GanttSheet.SizeWestCursor = value; }
        }

        private bool ShouldSerializeSizeWestCursor()
        {
            return GanttSheet.ShouldSerializeSizeWestCursor();
        }

        private void ResetSizeWestCursor()
        {
            GanttSheet.ResetSizeWestCursor();
        }

        /// <summary>
        /// Occurs when the SizeWestCursor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SizeWestCursor property is changed on the control.")]
        public event EventHandler SizeWestCursorChanged
        {
            add { GanttSheet.SizeWestCursorChanged += value; }
            remove { GanttSheet.SizeWestCursorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the vertical grid should be painted on non-row area of the Gantt 
        /// sheet.
        /// </summary>
        /// <value>
        /// <c>true</c> if the vertical grid should be painted on non-row area, otherwise <c>false</c>.
        /// </value>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Indicates whether the vertical grid should be painted on non-row area of the Gantt sheet.")]
        [DefaultValue(false)]
        public bool VerticalGridToBottom
        {
            get { return GanttSheet.VerticalGridToBottom; }
            set { GanttSheet.VerticalGridToBottom = value; }
        }

        /// <summary>
        /// Occurs when the VerticalGridToBottom property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event VerticalGridToBottomChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler VerticalGridToBottomChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the VerticalGridToBottom property is changed on the control.")]
        public event EventHandler VerticalGridToBottomChanged
        {
            add { GanttSheet.VerticalGridToBottomChanged += value; }
            remove { GanttSheet.VerticalGridToBottomChanged -= value; }
        }

        /// <summary>
        /// Gets the collection of vertical grids of the Gantt sheet.
        /// </summary>
        /// <value>A collection of <see cref="TimeGrid"/> objects.</value>
        [Editor(
            "PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridCollectionEditor, ILOG.Gantt.Design, " +
            "Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        [Description("The collection of vertical grids of the Gantt sheet.")]
        [MergableProperty(false)]
        public TimeGridCollection TimeGrids
        {
            get { return GanttSheet.TimeGrids; }
        }

        private bool ShouldSerializeTimeGrids()
        {
            return GanttSheet.ShouldSerializeTimeGrids();
        }

        internal void ResetTimeGrids()
        {
            // The owner and property name let the sheet report the reset against this chart's
            // property.
            GanttSheet.ResetTimeGrids(this, "TimeGrids");
        }

        /// <summary>
        /// Occurs before the time interval of an activity is changed using the mouse pointer.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event BeforeEditActivity As BeforeEditActivityEventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event BeforeEditActivityEventHandler BeforeEditActivity</pre>
        /// </summary>
        [Category("Behavior")]
        [Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
        public event BeforeEditActivityEventHandler BeforeEditActivity
        {
            add { GanttSheet.BeforeEditActivity += value; }
            remove { GanttSheet.BeforeEditActivity -= value; }
        }

        /// <summary>
        /// Occurs before the time interval of an activity is changed using the 
        /// mouse pointer to check if the activity can be edited.
        /// </summary>
        [Category("Behavior")]
        [Description(
            "Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited")]
        public event QueryActivityEditableEventHandler QueryActivityEditable
        {
            add { GanttSheet.QueryActivityEditable += value; }
            remove { GanttSheet.QueryActivityEditable -= value; }
        }

        /// <summary>
        /// Specifies if selection rows should be shown on the Gantt sheet.
        /// </summary>
        /// <value>
        /// <c>true</c> if if selection rows should be shown on the Gantt sheet, <c>false</c> if not.
        /// </value>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description("Indicates whether selected rows should be painted on the Gantt sheet.")]
        public bool ShowSelectedRowsOnGanttSheet
        {
            get { return GanttSheet.ShowSelectedRows; }
            set { GanttSheet.ShowSelectedRows = value; }
        }

        /// <summary>
        /// Occurs when the ShowSelectedRowsOnGanttSheet property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event ShowSelectedRowsOnGanttSheetChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler ShowSelectedRowsOnGanttSheetChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ShowSelectedRowsOnGanttSheet property is changed on the control.")]
        public event EventHandler ShowSelectedRowsOnGanttSheetChanged
        {
            add { GanttSheet.ShowSelectedRowsChanged += value; }
            remove { GanttSheet.ShowSelectedRowsChanged -= value; }
        }

        /// <summary>
        /// Gets the collection of date indicators.
        /// </summary>
        /// <value>A collection of <see cref="DateIndicator"/> objects.</value>
        [Editor(
            "PrineNex.Common.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor, ILOG.Gantt.Design, " +
            "Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        [Description("The collection of date indicators.")]
        [MergableProperty(false)]
        public DateIndicatorCollection DateIndicators
        {
            get { return GanttSheet.DateIndicators; }
        }

        private bool ShouldSerializeDateIndicators()
        {
            return GanttSheet.ShouldSerializeDateIndicators();
        }

        /// <summary>
        /// Empties the collection of date indicators.
        /// </summary>
        private void ResetDateIndicators()
        {
            GanttSheet.ResetDateIndicators();
        }

        /// <summary>
        /// Indicates whether tooltips should be displayed using activity bar styles.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property EnableStyleToolTips As Boolean</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Boolean EnableStyleToolTips { set; get; }</pre>
        /// </summary>
        /// <value>
        /// <c>true</c> if style tooltips should be displayed, otherwise <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [Description("Indicates whether tooltips should be displayed using activity bar styles.")]
        [DefaultValue(true)]
        public bool EnableStyleToolTips
        {
            get { return GanttSheet.EnableStyleToolTips; }
            set { GanttSheet.EnableStyleToolTips = value; }
        }

        /// <summary>
        /// Occurs when the EnableStyleToolTips property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event EnableStyleToolTipsChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler EnableStyleToolTipsChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the EnableStyleToolTips property is changed on the control.")]
        public event EventHandler EnableStyleToolTipsChanged
        {
            add { GanttSheet.EnableStyleToolTipsChanged += value; }
            remove { GanttSheet.EnableStyleToolTipsChanged -= value; }
        }

        /// <summary>Gets or sets the format of tooltip for activities.</summary>
        /// <value>A string in the given format.</value>
        /// <remarks>
        /// <para>
        /// The format includes:
        /// <list type="bullet">
        /// <item>{%0} for the task name: Project phase</item>
        /// <item>{%1} for start time: 10/19/2002 6:00:00 PM</item>
        /// <item>{%2} for end time: 10/26/2002 5:00:00 PM</item>
        /// <item>{%3} for duration: 5 Days</item>
        /// <item>{%4} for resources: People</item>
        /// <item>{%5} for Cost: $1,000.00</item>
        /// <item>{%6} for Comment</item>
        /// <item>{%7} for user data</item>
        /// </list>
        /// </para>
        /// </remarks>
        [Category("Behavior")]
        [Description("The format of tooltip for activities.")]
        public string ActivityToolTip
        {
            get { return GanttSheet.ActivityToolTip; }
            set { GanttSheet.ActivityToolTip = value; }
        }

        private bool ShouldSerializeActivityToolTip()
        {
            return GanttSheet.ShouldSerializeActivityToolTip();
        }

        private void ResetActivityToolTip()
        {
            GanttSheet.ResetActivityToolTip();
        }

        /// <summary>
        /// Occurs when the ActivityToolTip property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event ActivityToolTipChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler ActivityToolTipChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ActivityToolTip property is changed on the control.")]
        public event EventHandler ActivityToolTipChanged
        {
            add { GanttSheet.ActivityToolTipChanged += value; }
            remove { GanttSheet.ActivityToolTipChanged -= value; }
        }

        /// <summary>
        /// Indicates whether tooltips should be displayed on activities.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property ShowTooltips As Boolean</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Boolean ShowTooltips { set; get; }</pre>
        /// </summary>
        /// <value>
        /// <c>true</c> if tooltips should be displayed, otherwise <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [Description("Indicates whether tooltips should be displayed on activities.")]
        [DefaultValue(true)]
        public bool ShowTooltips
        {
            get { return GanttSheet.ShowTooltips; }
            set { GanttSheet.ShowTooltips = value; }
        }

        /// <summary>
        /// Occurs when the ShowTooltips property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event ShowToolTipsChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler ShowToolTipsChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ShowTooltips property is changed on the control.")]
        public event EventHandler ShowToolTipsChanged
        {
            add { GanttSheet.ShowToolTipsChanged += value; }
            remove { GanttSheet.ShowToolTipsChanged -= value; }
        }

        /// <summary>
        /// Indicates whether the user can modify the start time, end time or duration of the displayed activities 
        /// with the mouse pointer.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property CanEditActivities As Boolean</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Boolean CanEditActivities { set; get; }</pre>
        /// </summary>
        /// <value>
        /// <c>true</c> if activities can be modified, otherwise <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description(
            "Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer."
            )]
        public bool CanEditActivities
        {
            get { return GanttSheet.CanEditActivities; }
            set { GanttSheet.CanEditActivities = value; }
        }

        /// <summary>
        /// Occurs when the CanEditActivities property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the CanEditActivities property is changed on the control.")]
        public event EventHandler CanEditActivitiesChanged
        {
            add { GanttSheet.CanEditActivitiesChanged += value; }
            remove { GanttSheet.CanEditActivitiesChanged -= value; }
        }

        /// <summary>
        /// Indicates whether the modification of the time interval of an activity with the mouse pointer
        /// is instantaneous.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property InstantEditing As Boolean</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Boolean InstantEditing { set; get; }</pre>
        /// </summary>
        /// <value>
        /// <c>true</c> if the time interval of an activity is changed instantaneously, otherwise <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [Description(
            "Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous."
            )]
        [DefaultValue(true)]
        public bool InstantEditing
        {
            get { return GanttSheet.InstantEditing; }
            set { GanttSheet.InstantEditing = value; }
        }

        /// <summary>
        /// Occurs when the InstantEditing property is changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event InstantEditingChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler InstantEditingChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the InstantEditing property is changed on the control.")]
        public event EventHandler InstantEditingChanged
        {
            add { GanttSheet.InstantEditingChanged += value; }
            remove { GanttSheet.InstantEditingChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the time unit used for snapping date and time values.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property SnapUnit As TimeUnit</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public TimeUnit SnapUnit { set; get; }</pre>
        /// </summary>
        /// <value>
        /// The <see cref="TimeUnit"/> for snapping date and time values. The default is 
        /// <see cref="TimeUnit.Hour"/>.
        /// </value>
        [Category("Behavior")]
        [Description("The time unit used for snapping date and time values.")]
        [DefaultValue(TimeUnit.Hour)]
        public TimeUnit SnapUnit
        {
            get { return GanttSheet.SnapUnit; }
            set { GanttSheet.SnapUnit = value; }
        }

        /// <summary>Gets or sets a value indicating whether the vertical scroll bar is shown.</summary>
        /// <value>
        /// One of the <see cref="PrineNex.Common.Windows.Forms.ScrollBarVisibility"/> values. The default is <see cref="PrineNex.Common.Windows.Forms.ScrollBarVisibility.AsNeeded"/>.
        /// </value>
        [Browsable(true)]
        [DefaultValue(ScrollBarVisibility.AsNeeded)]
        [Category("Layout")]
        [Description("The visibility of the vertical scrollbar.")]
        [Localizable(true)]
        public ScrollBarVisibility VScrollBar
        {
            get { return GanttSheet.VScrollBar; }
            set { GanttSheet.VScrollBar = value; }
        }

        /// <summary>
        /// Number of animation steps when zooming.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(0)]
        [Description("The number of animation steps when zooming.")]
        public int ZoomAnimationSteps
        {
            get { return _scrollSheet.ZoomAnimationSteps; }
            set { _scrollSheet.ZoomAnimationSteps = value; }
        }

        #endregion

        #region Time scale

        /// <summary>
        /// Indicates if the user will handle the painting of time scale rows.
        /// </summary>
        /// <value>
        /// <c>true</c> if the time scale asks to the user to paint 
        /// time scale rows, otherwise <c>false</c>.
        /// </value>
        [Description("Indicates if the user will handle the painting of time scale rows.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Localizable(true)]
        public bool TimeScaleOwnerDraw
        {
            get { return TimeScale.OwnerDraw; }
            set { TimeScale.OwnerDraw = value; }
        }

        /// <summary>
        /// Occurs when the time scale draws rows in owner draw mode.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event DrawTimeScaleRow As DrawTimeScaleRowEventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event DrawTimeScaleRowEventHandler DrawTimeScaleRow</pre>
        /// </summary>
        [Description("Occurs when the time scale draws rows in owner draw mode.")]
        [Category("Behavior")]
        public event DrawTimeScaleRowEventHandler DrawTimeScaleRow
        {
            add { TimeScale.DrawRow += value; }
            remove { TimeScale.DrawRow -= value; }
        }

        /// <summary>
        /// Occurs when the rows of the time scale have changed.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event TimeScaleRowsChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler TimeScaleRowsChanged</pre>
        /// </summary>
        [Category("TimeScale")]
        [Description("Occurs when the rows of the time scale have changed.")]
        public event EventHandler TimeScaleRowsChanged
        {
            add { TimeScale.RowsChanged += value; }
            remove { TimeScale.RowsChanged -= value; }
        }

        /// <summary>
        /// Occurs when the rows of the time scale must be recomputed.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event AdjustTimeScaleRows As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler AdjustTimeScaleRows</pre>
        /// </summary>
        [Category("TimeScale")]
        [Description("Occurs when the rows of the time scale must be recomputed.")]
        public event EventHandler AdjustTimeScaleRows
        {
            add { TimeScale.AdjustRows += value; }
            remove { TimeScale.AdjustRows -= value; }
        }

        /// <summary>
        /// Gets the collection of rows of the time scale.
        /// </summary>
        /// <value>A collection of <see cref="TimeScaleRow"/> objects.</value>
        [Category("Appearance")]
        [Description("The collection of rows of the time scale.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Editor(
            "PrineNex.Common.Gantt.Windows.Forms.Design.TimeScaleRowCollectionEditor, ILOG.Gantt.Design, " +
            "Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [MergableProperty(false)]
        public TimeScaleRowCollection TimeScaleRows
        {
            get { return TimeScale.Rows; }
        }

        private bool ShouldSerializeTimeScaleRows()
        {
            return TimeScale.ShouldSerializeRows();
        }

        /// <summary>
        /// Gets or sets the policy used to handle the time scale rows.
        /// </summary>
        /// <returns>
        /// One of the <see cref="TimeScaleRowPolicy"/> values. The default is
        /// <see cref="TimeScaleRowPolicy.TwoRows"/>.
        /// </returns>
        [RefreshProperties(RefreshProperties.All)]
        [Description("The policy used to handle the time scale rows.")]
        [Category("Appearance")]
        [DefaultValue(TimeScaleRowPolicy.TwoRows)]
        public TimeScaleRowPolicy TimeScaleRowPolicy
        {
            // The row policy changes which time scale rows exist, so RefreshProperties.All makes
            // the property grid reload TimeScaleRows.
            set { TimeScale.RowPolicy = value; }
            get { return TimeScale.RowPolicy; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can modify the zoom level of the 
        /// time scale with the mouse pointer.
        /// </summary>
        /// <value>
        /// <c>true</c> is the time scale level can be changed with the mouse pointer, otherwise <c>false</c>. 
        /// The default is <c>true</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// Double-clicking on a time scale row zooms in, while double-clicking with the right mouse button zooms out.
        /// While the mouse is down when zooming, you have immediate feedback on the time scale state that will change
        /// on mouse up if you release the mouse pointer on a row in the time scale.
        /// </para>
        /// <para>
        /// The default behavior of the mouse to modify the time scale has priority over the mouse usage for panning
        /// gestures. However, it is allowed to pan the chart when the zoom interaction is not active, for instance
        /// after a double click. A single click and drag gesture in the upper half of the time scale will pan the
        /// time scale. The zoom  mouse cursor is displayed in the upper part of the time scale indicating that the
        /// system is set to accept double-clicks to zoom the time scale. To move the mouse cursor into a panning mode,
        /// click once into the area that you wish to pan. Moving the mouse while holding the left mouse button will
        /// pan the time scale and update the Gantt chart.
        /// </para>
        /// </remarks>
        [Category("Behavior")]
        [Description("Indicates whether the user can modify the zoom level of the time scale with the mouse pointer.")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool CanZoomTimeScale
        {
            get { return TimeScale.CanZoom; }
            set { TimeScale.CanZoom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can pan the time scale with the mouse pointer.
        /// </summary>
        /// <value>
        /// <c>true</c> if time scale can be panned, otherwise <c>false</c>. The default is <c>true</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// The default behavior of the mouse to modify the time scale has priority over the mouse usage for panning
        /// gestures. However, it is allowed to pan the chart when the zoom interaction is not active, for instance
        /// after a double click. A single click and drag gesture in the upper half of the time scale will pan the
        /// time scale. The zoom  mouse cursor is displayed in the upper part of the time scale indicating that the
        /// system is set to accept double-clicks to zoom the time scale. To move the mouse cursor into a panning mode,
        /// click once into the area that you wish to pan. Moving the mouse while holding the left mouse button will
        /// pan the time scale and update the Gantt chart.
        /// </para>
        /// </remarks>
        [Category("Behavior")]
        [Description("Indicates whether the user can pan the time scale with the mouse pointer.")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool CanPanTimeScale
        {
            get { return TimeScale.CanPan; }
            set { TimeScale.CanPan = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the separators of the time scale should be drawn. This 
        /// property only makes sense when the <see cref="TimeScaleRowPolicy"/> is set to <see cref="TimeScaleRowPolicy.TwoRows"/>
        /// because this mode uses two rows.
        /// </summary>
        [Description("Indicates whether or not the separators of the time scale should be drawn.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool PaintTimeScaleTicks
        {
            get { return TimeScale.PaintTicks; }
            set { TimeScale.PaintTicks = value; }
        }

        #endregion

        #region Outline support

        public bool IsRowExpanded(int row)
        {
            // Row indexes follow the table's current view. The sheet reads the same rows through
            // the table, so expanding here updates both halves.
            return GanttTable.IsRowExpanded(row);
        }

        public void ExpandRow(int row)
        {
            GanttTable.ExpandRow(row);
        }

        public void CollapseRow(int row)
        {
            GanttTable.CollapseRow(row);
        }

        public void ExpandAll(int row)
        {
            GanttTable.ExpandAll(row);
        }

        public void CollapseAll(int row)
        {
            GanttTable.CollapseAll(row);
        }

        public void ExpandAll()
        {
            GanttTable.ExpandAll();
        }

        public void CollapseAll()
        {
            GanttTable.CollapseAll();
        }

        /// <summary>
        /// Shows the nodes that are outlined up to a given level. Any row deeper than the given level will be
        /// collapsed.
        /// </summary>
        public void ShowOutlineLevel(int level) { GanttTable.ShowOutlineLevel(level); }

        #endregion

        /// <summary>
        /// Gets a reference on the TimeScale object.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property TimeScale As TimeScale</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public TimeScale TimeScale { set; get; }</pre>
        /// </summary>
        /// <returns>The time scale <see cref="TimeScale">Time scale</see> object.</returns>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        public TimeScale TimeScale
        {
            // The time scale belongs to the scroll sheet; this property only reads it.
            get { return _scrollSheet.TimeScale; }
        }

        /// <summary>
        /// Gets or sets the time controller for the chart.
        /// </summary>
        /// <value>An object implementing the <see cref="ITimeLine"/> interface</value>
        /// <remarks>
        /// Setting <c>null</c> restores a default linear time line.
        /// </remarks>
        /// <exception cref="ArgumentException">If the TimeLine property is a cycle.</exception>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Data")]
        [Description("The time controller for the chart.")]
        public ITimeLine TimeLine
        {
            // Replaces the time line used by the chart and its sheet, moving all event hooks from
            // the old one to the new one.
            set
            {
                // The cycle check runs only in the designer, where a time line can be wired to
                // another control that leads back to this chart.
                if (DesignMode)
                    TimeControl.CheckForTimeLineCycles(this, value);
                // The old Disposed hook is removed first so disposing an abandoned time line no
                // longer resets this chart.
                if (_timeLine is IComponent)
                    ((IComponent) _timeLine).Disposed -= DetachTimeLine;
                // The null check covers the first call from the constructor, where no time line
                // exists yet.
                if (_timeLine != null)
                {
                    _timeLine.TimeLineChanging -= TimeLineIsChanging;
                    _timeLine.TimeLineChanged -= TimeLineHasChanged;
                }
                // Null never stays: it is replaced by a new LinearTimeLine, and the flag marks it
                // as owned so its time values are serialized.
                if (value == null)
                {
                    value = new LinearTimeLine();
                    _defaultTimeLine = true;
                }
                else
                {
                    _defaultTimeLine = false;
                }
                _timeLine = value;
                // When a component time line is disposed, DetachTimeLine sets the property back to
                // a default LinearTimeLine.
                if (_timeLine is IComponent)
                    ((IComponent) _timeLine).Disposed += DetachTimeLine;
                _timeLine.TimeLineChanging += TimeLineIsChanging;
                _timeLine.TimeLineChanged += TimeLineHasChanged;
                // The scroll sheet gets the same object so both halves compute positions from one
                // time line.
                _scrollSheet.TimeLine = value;
                // Raised on every assignment, including the switch to a default time line, with
                // empty event data.
                OnTimeLineChanged(new TimeLineChangeEventArgs());
            }
            get { return _timeLine; }
        }

        private bool ShouldSerializeTimeLine()
        {
            // A time line supplied by the caller is serialized; the default one is rebuilt by the
            // constructor.
            return !_defaultTimeLine;
        }

        private void ResetTimeLine()
        {
            TimeLine = null;
        }

        private void DetachTimeLine(object sender, EventArgs e)
        {
            // The disposed time line is replaced by a new default, and the setter removes the
            // handlers from it.
            TimeLine = null;
        }

        /// <summary>
        /// Called when the size of the time scale is changed.
        /// When the size of the time scale is greater, the row header of the
        /// Gantt table must be greater too.
        /// </summary>
        private void TimeScaleSizeChanged(object sender, EventArgs e)
        {
            // Keeps the first data row of the table and the first bar row of the sheet on the same
            // line whenever the time scale height changes.
            _table.ColumnHeaderHeight = TimeScale.Height;
        }

        /// <summary>
        /// Occurs when the GanttModel property is changing on the control.
        /// Initializing the GanttModel property fires this event. Setting the GanttModel property to a new value
        /// also fires this event.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event GanttModelChanging As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler GanttModelChanging</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GanttModel property is changing on the control.")]
        public event EventHandler GanttModelChanging;

        /// <summary>
        /// Occurs when the GanttModel property has changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event GanttModelChanged As EventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event EventHandler GanttModelChanged</pre>
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GanttModel property has changed on the control.")]
        public event EventHandler GanttModelChanged;

        /// <summary>
        /// Gets or sets the Gantt data model for the chart.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property GanttModel As IGanttModel</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public IGanttModel GanttModel { set; get; }</pre>
        /// </summary>
        /// <value>An object implementing the <see cref="IGanttModel"/> interface.
        /// </value>
        [Category("Data")]
        [Description("The Gantt data model for the chart.")]
        public IGanttModel GanttModel
        {
            // The model is stored on the table. The chart learns of changes through the table's
            // GanttModelChanging and GanttModelChanged events.
            set { _table.GanttModel = value; }
            get { return _table.GanttModel; }
        }

        private bool ShouldSerializeGanttModel()
        {
            return _table.ShouldSerializeGanttModel();
        }

        private void ResetGanttModel()
        {
            _table.ResetGanttModel();
        }

        /// <summary>
        /// Raises the <see cref="GanttModelChanging"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> containing the event data.</param>
        protected virtual void OnGanttModelChanging(EventArgs e)
        {
            if (GanttModelChanging != null)
            {
                GanttModelChanging(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="GanttModelChanged" />  event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> containing the event data.</param>
        protected virtual void OnGanttModelChanged(EventArgs e)
        {
            // The cached filter was built for the previous model, so it is dropped before
            // listeners run; the next CurrentRowFilter access builds one for the new model.
            _currentRowFilter = null;
            if (GanttModelChanged != null)
                GanttModelChanged(this, e);
        }

        /// <summary>
        /// When true, dragging the splitter scales all columns in proportion; see SplitterHasMoved.
        /// </summary>
        public bool AutoColumnWidth { get; set; }

        /// <summary>
        /// Suspends repainting of the table and the Gantt sheet.
        /// </summary>
        public void BeginUpdate()
        {
            // Each BeginUpdate must be matched by EndUpdate, because both halves are suspended
            // together.
            _table.BeginUpdate();
            _scrollSheet.BeginUpdate();
        }

        /// <summary>
        /// Resume the layout logic.
        /// </summary>
        public void EndUpdate()
        {
            // The table resumes before the sheet, in the same order BeginUpdate used.
            _table.EndUpdate();
            _scrollSheet.EndUpdate();
        }

        /// <summary>
        /// Returns an <see cref="Image" /> that represents the entire <see cref="HierarchyChart" />..
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Function ToImage As Image</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Image ToImage</pre>
        /// </summary>
        /// <returns>The <see cref="PrineNex.Common.Gantt.Windows.Forms.HierarchyChart" /> as image.</returns>
        public Image ToImage()
        {
            // 32 bits per pixel with alpha is used when no format is given.
            return ToImage(PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Returns an <see cref="Image" /> that represents the entire <see cref="HierarchyChart" /> after converting
        /// it with the specified <see cref="PixelFormat" />.
        /// </summary>
        /// <param name="format">
        /// Member of the <see cref="PixelFormat" /> enumeration that
        /// specifies the format to which to convert the <see cref="HierarchyChart" />.
        /// </param>
        /// <returns>The <see cref="HierarchyChart" /> as image.</returns>
        public Image ToImage(PixelFormat format)
        {
            // The handle is created first so the children have a real layout and bounds to render.
            if (!IsHandleCreated)
            {
                CreateControl();
            }

            // A zero-width or zero-height client area returns null and no bitmap is created.
            if (ClientSize.Width == 0 || ClientSize.Height == 0)
                return null;

            // The image is the client area only, so the control's own border is left out.
            Bitmap result = new Bitmap(ClientSize.Width, ClientSize.Height, format);
            using (Graphics gr = Graphics.FromImage(result))
            {
                using (PaintEventArgs pe = new PaintEventArgs(gr, ClientRectangle))
                {
                    gr.Clip = new Region(pe.ClipRectangle);
                    // The sheet image is taken whole and placed at the sheet's left edge, so both
                    // halves keep their on-screen positions.
                    using (Image scrollSheetImage = _scrollSheet.ToImage(format))
                    {
                        // A hidden table adds no image, and the sheet image is drawn on its own.
                        using (Image tableImage = _table.Visible ? _table.ToImage(format) : null)
                        {
                            // In right-to-left layout the sheet is at the left edge and the table
                            // is drawn at its docked left position.
                            if (RightToLeft == RightToLeft.Yes)
                            {
                                if (scrollSheetImage != null)
                                {
                                    gr.DrawImage(scrollSheetImage, 0, 0);
                                }
                                if (tableImage != null)
                                {
                                    gr.DrawImage(tableImage, _table.Left, 0);
                                }
                            }
                            else
                            {
                                if (tableImage != null)
                                {
                                    gr.DrawImage(tableImage, 0, 0);
                                }
                                if (scrollSheetImage != null)
                                {
                                    // Draw Scroll Gantt sheet image at its correct position.
                                    gr.DrawImage(scrollSheetImage, _scrollSheet.Left, 0);
                                }
                            }

                            // The splitter is painted last as a plain Control-colored strip over
                            // its bounds, covering any overlap at the seam.
                            gr.FillRectangle(SystemBrushes.Control, _splitter.Bounds);
                        }
                    }
                }
            }
            // The caller owns the returned bitmap and must dispose of it.
            return result;
        }

        #region IRowController Members

        /// <summary>
        /// Occurs when the row controller changes.
        /// </summary>
        [Description("Occurs when the row controller changes.")]
        [Category("Property Changed")]
        public event RowControllerChangeEventHandler RowControllerChanged;


        /// <summary>
        /// Explicit so the flag is reachable only through IRowController; it is forwarded to the
        /// table.
        /// </summary>
        bool IRowController.FirstVisibleRowAdjusting
        {
            get { return _table.FirstVisibleRowAdjusting; }
            set { _table.FirstVisibleRowAdjusting = value; }
        }


        /// <summary>
        /// Gets or sets the index of the first visible row.
        /// </summary>
        /// <returns>
        /// An integer that represents the index of the first visible row.
        /// </returns>
        /// <seealso cref="CurrentRow" />
        /// <remarks>
        /// <para>
        /// If filtering and nodes expanding and collapsing are not used, this property
        /// designates the top visible row a UI, starting by row <c>0</c>.
        /// </para>
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int FirstVisibleRow
        {
            get { return _table.FirstVisibleRow; }
            // Writes go to the table, which is the sheet's row controller, so the sheet scrolls
            // with it.
            set { _table.FirstVisibleRow = value; }
        }


        /// <summary>
        /// Gets or sets the index of the current row.
        /// </summary>
        /// <returns>The index of the current row.</returns>
        /// <seealso cref="FirstVisibleRow" />
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRow
        {
            get { return _table.CurrentRow; }
            set { _table.CurrentRow = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the selection is currently adjusting because the 
        /// mouse button or keys are currently changing it.
        /// </summary>
        /// <value>
        /// <c>true</c> when the selection is adjusting; <c>false</c> when the selection adjusting is
        /// finished.
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectionAdjusting
        {
            get { return GanttTable.SelectionAdjusting; }
            set { GanttTable.SelectionAdjusting = value; }
        }

        /// <summary>
        /// Occurs when the selection has changed on the control.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Event SelectionChanged As TableSelectionChangedEventHandler</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public event TableSelectionChangedEventHandler SelectionChanged</pre>
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when the selection has changed on the control.")]
        public event TableSelectionChangedEventHandler SelectionChanged
        {
            add { GanttTable.SelectionChanged += value; }
            remove { GanttTable.SelectionChanged -= value; }
        }

        /// <summary>
        /// Row indexes are those of the table view and apply to the sheet as well.
        /// </summary>
        public int[] GetSelection()
        {
            return _table.GetSelection();
        }

        public void SetSelectionInterval(int index0, int index1)
        {
            _table.SetSelectionInterval(index0, index1);
        }

        public void AddSelectionInterval(int index0, int index1)
        {
            _table.AddSelectionInterval(index0, index1);
        }

        public void RemoveSelectionInterval(int index0, int index1)
        {
            _table.RemoveSelectionInterval(index0, index1);
        }

        public void SetSelected(int row, bool value)
        {
            _table.SetSelected(row, value);
        }

        public bool IsSelected(int row)
        {
            return _table.IsSelected(row);
        }

        public void ClearSelection()
        {
            _table.ClearSelection();
        }


        /// <summary>
        /// Positions and heights come from the table, which the sheet uses to lay out bars in the
        /// same rows.
        /// </summary>
        public int GetRowPosition(int row)
        {
            return _table.GetRowPosition(row);
        }


        public int GetRowHeight(int row)
        {
            return _table.GetRowHeight(row);
        }


        public void SetRowHeight(int row, int height)
        {
            _table.SetRowHeight(row, height);
        }


        public void SetRowHeights(int height)
        {
            _table.SetRowHeights(height);
        }


        /// <summary>
        /// Gets the number of rows of the table.
        /// </summary>
        /// <value>An integer value. This is an absolute row count of the data and
        /// does not include filter or outline settings. 
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RowCount
        {
            // Counts data rows regardless of filtering and outline state, so it can exceed the
            // number of rows shown.
            get { return _table.RowCount; }
        }

        public object GetValueAt(int index)
        {
            return _table.GetValueAt(index);
        }

        public int IndexOfRow(object row)
        {
            return _table.IndexOfRow(row);
        }

        #endregion

        private void ScrollGanttSheetMouseDown(object sender, MouseEventArgs e)
        {
            // Focus is not requested again when the table already has it, which avoids extra focus
            // events on each click.
            if (!_table.Focused)
            {
                _table.Focus();
            }
        }

        private void RowControllerHasChanged(object sender,
                                             RowControllerChangeEventArgs e)
        {
            // The table is given as the sender of the inner event, but listeners here receive the
            // chart as sender.
            if (RowControllerChanged != null)
                RowControllerChanged(this, e);
        }

        private void GanttModelIsChanging(object sender, EventArgs e)
        {
            OnGanttModelChanging(e);
        }

        private void GanttModelHasChanged(object sender, EventArgs e)
        {
            OnGanttModelChanged(e);
        }

        #region;// Implements ITimeLine

        /// <summary>
        /// Occurs when the time line has changed, for example when the first visible time has changed
        /// or the sheet has zoomed.
        /// </summary>
        [Category("Time")]
        [Description(
            "Occurs when the time line has changed, for example when the first visible time has changed or the sheet has zoomed."
            )]
        public event TimeLineChangeEventHandler TimeLineChanged;

        /// <summary>
        /// Occurs when the time line is changing, for example when the first visible time is changing
        /// or the sheet is zooming.
        /// </summary>
        [Category("Time")]
        [Description(
            "Occurs when the time line is changing, for example when the first visible time is changing or the sheet is zooming."
            )]
        public event TimeLineChangeEventHandler TimeLineChanging;

        /// <summary>
        /// Occurs when the visible time duration has changed.
        /// </summary>
        [Category("Time")]
        [Description("Occurs when the visible time duration has changed.")]
        public event EventHandler VisibleDurationChanged;

        /// <summary>
        /// Occurs when the visible width has changed.
        /// </summary>
        [Category("Time")]
        [Description("Occurs when the visible width has changed.")]
        public event EventHandler VisibleWidthChanged;

        /// <summary>
        /// Every ITimeLine member is explicit and forwards to the current _timeLine, so the chart
        /// can serve as the time line of another control.
        /// </summary>
        double ITimeLine.GetUnits(DateTime reference, DateTime time)
        {
            return _timeLine.GetUnits(reference, time);
        }

        DateTime ITimeLine.GetTime(DateTime reference, double units)
        {
            return _timeLine.GetTime(reference, units);
        }

        DateTime ITimeLine.GetNextTime(DateTime time)
        {
            return _timeLine.GetNextTime(time);
        }

        DateTime ITimeLine.GetPreviousTime(DateTime time)
        {
            return _timeLine.GetPreviousTime(time);
        }

        bool ITimeLine.IsLinear
        {
            get { return _timeLine.IsLinear; }
        }

        double ITimeLine.GetSizeOf(TimeSpan duration)
        {
            return _timeLine.GetSizeOf(duration);
        }

        /// <summary>
        /// Forwarded directly; the new interval is reported back through the time line's change
        /// events.
        /// </summary>
        void ITimeLine.SetTimeInterval(DateTime startTime, DateTime endTime, float width)
        {
            _timeLine.SetTimeInterval(startTime, endTime, width);
        }

        bool ITimeLine.Adjusting
        {
            set { _timeLine.Adjusting = value; }
            get { return _timeLine.Adjusting; }
        }

        #endregion

        private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e)
        {
            // Changes from the time line are raised again with the chart as sender, so listeners
            // need not follow a time line swap.
            if (TimeLineChanging != null)
                TimeLineChanging(this, e);
        }

        /// <summary>
        /// Called by the TimeLine setter as well as by the time line's own change event.
        /// </summary>
        private void OnTimeLineChanged(TimeLineChangeEventArgs e)
        {
            if (TimeLineChanged != null)
                TimeLineChanged(this, e);
        }

        private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e)
        {
            OnTimeLineChanged(e);
        }

        private void DurationHasChanged(object sender, EventArgs e)
        {
            if (VisibleDurationChanged != null)
            {
                VisibleDurationChanged(this, e);
            }
        }

        private void VisibleWidthHasChanged(object sender, EventArgs e)
        {
            if (VisibleWidthChanged != null)
            {
                VisibleWidthChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the first visible time for the chart.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property FirstVisibleTime As DateTime</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public DateTime FirstVisibleTime { set; get; }</pre>
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Time")]
        [Description("The first visible time for the chart.")]
        [Localizable(true)]
        public DateTime FirstVisibleTime
        {
            // Goes to the time line, not the time scale. With a shared time line this moves every
            // control that uses it.
            get { return _timeLine.FirstVisibleTime; }
            set { _timeLine.FirstVisibleTime = value; }
        }

        private bool ShouldSerializeFirstVisibleTime()
        {
            // Only the default time line's start is serialized; an external time line keeps its
            // own state.
            return _defaultTimeLine;
        }

        /// <summary>
        /// Gets or sets the visible duration of the chart.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Time")]
        [Description("The visible duration of the chart.")]
        [Localizable(true)]
        public TimeSpan VisibleDuration
        {
            get { return _scrollSheet.VisibleDuration; }
            set { _scrollSheet.VisibleDuration = value; }
        }

        private bool ShouldSerializeVisibleDuration()
        {
            // As with FirstVisibleTime, only serialized when the chart owns its time line.
            return _defaultTimeLine;
        }

        /// <summary>
        /// Gets or sets the last visible time of the chart.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property LastVisibleTime As DateTime</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public DateTime LastVisibleTime { set; get; }</pre>
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Time")]
        [Description("The last visible time of the chart.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime LastVisibleTime
        {
            // Hidden from serialization because FirstVisibleTime and VisibleDuration already fix
            // this value.
            get { return TimeScale.LastVisibleTime; }
            set { TimeScale.LastVisibleTime = value; }
        }

        /// <summary>
        /// Gets or sets the time interval visible in the time scale.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property VisibleTimeInterval As DateTimeInterval</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public DateTimeInterval VisibleTimeInterval { set; get; }</pre>
        /// </summary>
        /// <value>
        /// The visible <see cref="DateTimeInterval"/> displayed in the time scale.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DateTimeInterval VisibleTimeInterval
        {
            get { return TimeScale.VisibleTimeInterval; }
            set { TimeScale.VisibleTimeInterval = value; }
        }

        int ITimeScrollable.VisibleWidth
        {
            // The width in pixels of the time area of the sheet, which is smaller than the scroll
            // sheet when scroll bars take space.
            get { return GanttSheet.TimeRectangle.Width; }
        }

        /// <summary>
        /// Gets or sets the scrolling time bounds of the Gantt sheet.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property TimeBounds As ITimeRange</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public ITimeRange TimeBounds { set; get; }</pre>
        /// </summary>
        /// <value>
        /// A range that implements the <see cref="ITimeRange"/> interface.
        /// </value>
        /// <remarks>
        /// <para>
        /// When scrolling a Gantt sheet, the user can scroll time before the beginning of the data or end of 
        /// the data. In order to prevent the display showing an empty area of the sheet, this property defines
        /// a time range in which the user can scroll.
        /// </para>
        /// </remarks>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Data")]
        [Description("The scrolling time bounds of the Gantt sheet.")]
        public ITimeRange TimeBounds
        {
            get { return GanttSheet.TimeBounds; }
            set { GanttSheet.TimeBounds = value; }
        }

        private bool ShouldSerializeTimeBounds()
        {
            return GanttSheet.ShouldSerializeTimeBounds();
        }

        private void ResetTimeBounds()
        {
            GanttSheet.ResetTimeBounds();
        }

        /// <summary>
        /// Gets or sets the right and left margin for time scrolling.
        /// """<div class="CaptionPrefix">Visual Basic&#160;Syntax: </div>
        /// <pre>Public Property TimeMargin As Integer</pre>
        /// """<div class="CaptionPrefix">C#&#160;Syntax: </div>
        /// <pre>public Int32 TimeMargin { set; get; }</pre>
        /// </summary>
        /// <value>
        /// An integer value defining the left and right margins of the visible part of the time scale 
        /// for time scrolling. The default is <c>50</c>.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [Description("The right and left margin for time scrolling.")]
        [Category("Behavior")]
        [DefaultValue(50)]
        [Localizable(true)]
        public int TimeMargin
        {
            get { return GanttSheet.TimeMargin; }
            set { GanttSheet.TimeMargin = value; }
        }

        /// <summary>
        /// Raises the MouseWheel event.
        /// </summary>
        /// <param name="e">
        /// An EventArgs that contains the event data.
        /// </param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base handler runs first so plain wheel events still reach subscribers.
            base.OnMouseWheel(e);
            // Only Ctrl+wheel zooms; wheel up zooms in and wheel down, or a zero delta, zooms out.
            if ((ModifierKeys & Keys.Control) != 0)
            {
                if (e.Delta > 0)
                    ZoomIn();
                else
                    ZoomOut();
            }
        }

        /// <summary>
        /// Handles a click performed on an image.
        /// </summary>
        /// <param name="pt">The point that has been clicked in image coordinates.</param>
        internal void OnImageClick(Point pt)
        {
            // The point is in chart image coordinates. It goes to the table when inside the
            // table's bounds, otherwise to the sheet, translated to that child's own origin.
            if (_table.Visible)
            {
                if (_table.Bounds.Contains(pt))
                {
                    pt.Offset(-_table.Left, -_table.Top);
                    _table.OnImageClick(pt);
                    // The table takes the click first, so a point that also falls inside the
                    // sheet's bounds is not passed on.
                    return;
                }
            }
            if (_scrollSheet.Visible)
            {
                // Points on the splitter or outside both children are ignored.
                if (_scrollSheet.Bounds.Contains(pt))
                {
                    pt.Offset(-_scrollSheet.Left, -_scrollSheet.Top);
                    _scrollSheet.OnImageClick(pt);
                }
            }
        }

        #region Interaction commands

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ScrollUp() { GanttTable.ScrollUp(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ScrollDown() { GanttTable.ScrollDown(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void PageUp() { GanttTable.PageUp(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void PageDown() { GanttTable.PageDown(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void RemoveSelectedRows() { GanttTable.RemoveSelectedRows(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void CutToClipboard() { GanttTable.CutToClipboard(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void CopyToClipboard() { GanttTable.CopyToClipboard(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void PasteFromClipboard() { GanttTable.PasteFromClipboard(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ZoomIn() { TimeScale.ZoomIn(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ZoomOut() { TimeScale.ZoomOut(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ScrollLeft() { ScrollGanttSheet.ScrollLeft(); }

        /// <summary>
        /// Simulates the pressing of the specific key.
        /// </summary>
        public void ScrollRight() { ScrollGanttSheet.ScrollRight(); }

        /// <summary>
        /// Fits the first visible time and visible duration properties to the range of activities.
        /// </summary>
        /// <param name="animate">Indicates the animation mode.</param>
        public void ZoomToFit(bool animate) { GanttSheet.ZoomToFit(animate); }

        /// <summary>
        /// Changes the scrolling position in order that the given row is visible.
        /// </summary>
        /// <param name="rowIndex">An integer that represents the index of the row.</param>
        public void EnsureRowVisible(int rowIndex) { GanttTable.EnsureRowVisible(rowIndex); }

        #endregion

    }
}
