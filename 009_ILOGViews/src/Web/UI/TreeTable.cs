using ILOG.Views.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace ILOG.Views.Web.UI
{
    using Windows = PrineNex.Common.Windows;

    /*
     * The TreeTable control.
     */
    [ParseChildren(false),
     ToolboxData("<{0}:TreeTable runat=server></{0}:TreeTable>"),
     PersistChildren(false),
     Description("Displays a hierarchical table of data."),
     Designer("ILOG.Views.Web.UI.Design.TreeTableDesigner"),
     DefaultProperty("Columns"),
     LicenseProvider(typeof(ILOGWinFormsLicenseProvider))
    ]
    public class TreeTable : ImageControl, Windows.Forms.IRowController
    {

        /*
         * The encapsulated TreeTable control.
         */
        private Windows.Forms.TreeTable _innerControl;

        /*
         * The event handlers.
         */
        private Windows.Forms.NodeStateChangeEventHandler NodeStateChangingEvent;
        private Windows.Forms.NodeStateChangeEventHandler NodeStateChangedEvent;
        private Windows.Forms.RowControllerChangeEventHandler RowControllerChangeEvent;
        private Windows.Forms.DrawTableCellEventHandler DrawTableCellEvent;
        private Windows.Forms.TableSelectionChangedEventHandler SelectionChangedEvent;

        public TreeTable()
            : this(new Windows.Forms.TreeTable(false))
        {
        }

        /*
         * Whether the columns are automatically saved in the view state for reload
         */
        private bool _enableColumnViewState = true;

        /// <summary>
        /// Wraps the given Windows Forms table and forwards its events with this control as the
        /// sender. Every handler added here is removed again in Dispose.
        /// </summary>
        protected TreeTable(Windows.Forms.TreeTable innerControl)
        {
            // The license check runs before anything else, so a failing check leaves the control
            // unconfigured.
            innerControl.ValidateLicense(typeof(TreeTable), this);
            _innerControl = innerControl;
            _innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // Web users cannot edit cells, so the inner table starts read-only.
            _innerControl.ReadOnly = true; // default for web controls
            _innerControl.RowControllerChanged +=
                new Windows.Forms.RowControllerChangeEventHandler(RowControllerHasChanged);
            _innerControl.DrawTableCell +=
                new Windows.Forms.DrawTableCellEventHandler(DrawOwnerTableCell);
            _innerControl.SelectionChanged +=
               new Windows.Forms.TableSelectionChangedEventHandler(SelectionHasChanged);
            _innerControl.NodeStateChanging +=
                new Windows.Forms.NodeStateChangeEventHandler(NodeStateIsChanging);
            _innerControl.NodeStateChanged +=
                new Windows.Forms.NodeStateChangeEventHandler(NodeStateHasChanged);
            _innerControl.Columns.CollectionChanged +=
                new Windows.Forms.TableColumnsChangeEventHandler(Columns_CollectionChanged);
            // Paired with the EndInit call in OnInit on a first request, or in LoadViewState on a
            // postback. Properties set while the inner control is initializing, including those
            // restored from view state, are applied together when EndInit runs.
            _innerControl.BeginInit();
        }

        internal Windows.Forms.TreeTable InnerControl
        {
            get
            {
                // The window handle is created lazily, on first access through this property. The
                // constructor and Dispose use the field directly and so never force handle
                // creation.
                if (!(_innerControl.IsHandleCreated))
                {
                    _innerControl.CreateControl();
                }
                return _innerControl;
            }
        }

        public override void Dispose()
        {
            // A new delegate built on the same target and method compares equal to the one added
            // in the constructor, so these removals detach the original handlers.
            _innerControl.RowControllerChanged -=
                new Windows.Forms.RowControllerChangeEventHandler(RowControllerHasChanged);
            _innerControl.DrawTableCell -=
                new Windows.Forms.DrawTableCellEventHandler(DrawOwnerTableCell);
            _innerControl.SelectionChanged -=
                new Windows.Forms.TableSelectionChangedEventHandler(SelectionHasChanged);
            _innerControl.NodeStateChanging -=
                new Windows.Forms.NodeStateChangeEventHandler(NodeStateIsChanging);
            _innerControl.NodeStateChanged -=
                new Windows.Forms.NodeStateChangeEventHandler(NodeStateHasChanged);
            _innerControl.Columns.CollectionChanged -=
                new Windows.Forms.TableColumnsChangeEventHandler(Columns_CollectionChanged);
            // Base disposal runs before the inner control is disposed.
            base.Dispose();
            _innerControl.Dispose();
        }
        /*
         * Callback function for when the columns changed.
         */
        private void Columns_CollectionChanged(Object sender, Windows.Forms.TableColumnsChangeEventArgs e)
        {
            // Only in the designer: sited columns are taken out of the designer container whenever
            // the collection changes. Outside design mode this handler does nothing.
            if ((Site != null) && (Site.DesignMode))
            {
                // Remove the sited columns from the designer container
                foreach (Windows.Forms.TableColumn tc in this.Columns)
                {
                    if (tc.Site != null)
                        tc.Site.Container.Remove(tc);
                }
            }
        }

        /*
         * Propagate events.
         */
        private void RowControllerHasChanged(Object sender, Windows.Forms.RowControllerChangeEventArgs e)
        {
            // The event is re-raised with this control as the sender, not the inner table. Nothing
            // is raised when no handler is attached.
            if (RowControllerChangeEvent != null)
                RowControllerChangeEvent(this, e);
        }
        private void DrawOwnerTableCell(Object sender, Windows.Forms.DrawTableCellEventArgs e)
        {
            if (DrawTableCellEvent != null)
                DrawTableCellEvent(this, e);
        }
        private void SelectionHasChanged(Object sender, Windows.Forms.TableSelectionChangedEventArgs e)
        {
            if (SelectionChangedEvent != null)
                SelectionChangedEvent(this, e);
        }
        private void NodeStateIsChanging(Object sender, Windows.Forms.NodeStateChangeEventArgs e)
        {
            if (NodeStateChangingEvent != null)
                NodeStateChangingEvent(this, e);
        }
        private void NodeStateHasChanged(Object sender, Windows.Forms.NodeStateChangeEventArgs e)
        {
            if (NodeStateChangedEvent != null)
                NodeStateChangedEvent(this, e);
        }

        #region ITreeModel interface
        /*
         * Returns a child node of a node.
         */
        public Object GetChild(Object node, int index)
        {
            return InnerControl.GetChild(node, index);
        }

        /*
         * Returns the number of children of a node.
         */
        public int GetChildCount(Object node)
        {
            return InnerControl.GetChildCount(node);
        }

        /*
         * Checks if a node is a leaf or not.
         */
        public bool IsLeaf(Object node)
        {
            return InnerControl.IsLeaf(node);
        }
        /*
         * Returns the index of a child node.
         */
        public int GetIndexOfChild(Object node, Object child)
        {
            return InnerControl.GetIndexOfChild(node, child);
        }

        /*
         * Returns the parent node of a node.
         */
        public Object GetParent(Object node)
        {
            return InnerControl.GetParent(node);
        }
        #endregion

        #region Control view properties
        /*
         * Whether the columns are automatically saved in the view state for reload.
         */
        [DefaultValue(true),
         Category("Behavior"),
         Description("Whether the control automatically saves its columns for use in round-trips.")
        ]
        public bool EnableColumnViewState
        {
            get
            {
                return _enableColumnViewState;
            }
            set
            {
                _enableColumnViewState = value;
            }
        }

        /*
         * The border color.
         */
        [Category("Colors")]
        public override Color BorderColor
        {
            get
            {
                return base.BorderColor;
            }
            set
            {
                base.BorderColor = value;
            }
        }

        /*
         * The widget size.
         */
        [ViewStateProperty]
        public override Unit Width
        {
            get
            {
                return Unit.Pixel(InnerControl.Width);
            }
            set
            {
                // Only the Unit's number is passed on; its type is ignored, and the fraction is
                // truncated by the cast. 120.7px gives 120. The base width is then read back from
                // the inner control, so both hold the same pixel value.
                InnerControl.Width = (int)value.Value;
                base.Width = Unit.Pixel(InnerControl.Width);
            }
        }

        [ViewStateProperty]
        public override Unit Height
        {
            get
            {
                return Unit.Pixel(InnerControl.Height);
            }
            set
            {
                // The same rule as Width: only the truncated number is used, and base.Height is
                // synced from the inner control.
                InnerControl.Height = (int)value.Value;
                base.Height = Unit.Pixel(InnerControl.Height);
            }
        }

        /*
         * The font used.
         */
        [AmbientValue(null),
         Description("The font used to draw text."),
         Category("Appearance"),
         ViewStateProperty
        ]
        public Font TextFont
        {
            get
            {
                return InnerControl.Font;
            }
            set
            {
                InnerControl.Font = value;
            }
        }

        /*
         * Whether to serialize the Font property.
         */
        private bool ShouldSerializeTextFont()
        {
            // Serialization follows the inner control's own decision for its Font property.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["Font"];
            return pd.ShouldSerializeValue(InnerControl);
        }
        /*
         * The WebControl font.
         */
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)
        ]
        public override FontInfo Font
        {
            get
            {
                // The WebControl font is hidden from the designer. Text is drawn with TextFont
                // instead.
                return base.Font;
            }
        }

        #endregion

        #region Tree model management properties
        /*
         * The treeModelView.
         */
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)
        ]
        public Windows.Forms.TreeModelView TreeModelView
        {
            get
            {
                return InnerControl.TreeModelView;
            }
        }

        /*
         * The ITreeModel object.
         */
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Windows.Forms.ITreeModel TreeModel
        {
            get
            {
                return InnerControl.TreeModel;
            }
            set
            {
                InnerControl.TreeModel = value;
            }
        }

        /*
         * Event invoked when a node is about to change its expanded/collapsed state.
         */
        [Description("Occurs when a node is being expanded or collapsed."),
         Category("Behavior")
        ]
        public event Windows.Forms.NodeStateChangeEventHandler NodeStateChanging
        {
            // Synchronized accessors lock on this instance while the handler list is changed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.NodeStateChangingEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.NodeStateChangingEvent -= value;
            }
        }   

        /*
         * Event invoked when a node has changed its expanded/collapsed state.
         */
        [Description("Event fired after a node has been expanded or collapsed."),
         Category("Behavior")
        ]
        public event Windows.Forms.NodeStateChangeEventHandler NodeStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.NodeStateChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.NodeStateChangedEvent -= value;
            }
        }

        public bool IsLeaf(int row)
        {
            return InnerControl.IsLeaf(row);
        }
        /*
         * Checks if a given row is expanded or not.
         */
        public bool IsRowExpanded(int row)
        {
            return InnerControl.IsRowExpanded(row);
        }
        /*
         * Checks if a node is expanded or not.
         */
        public bool IsRowExpanded(Object node)
        {
            return InnerControl.IsRowExpanded(node);
        }
        /*
         * Expands a row.
         */
        public void ExpandRow(Object node)
        {
            InnerControl.ExpandRow(node);
        }

        /*
         * Expands a row.
         */
        public void ExpandRow(int row)
        {
            InnerControl.ExpandRow(row);
        }
        /*
         * Collapses a row.
         */
        public void CollapseRow(Object node)
        {
            InnerControl.CollapseRow(node);
        }

        /*
         * Collapses a row.
         */
        public void CollapseRow(int row)
        {
            InnerControl.CollapseRow(row);
        }

        /*
         * Checks if a node is visible or not.
         */
        public bool IsRowVisible(Object node)
        {
            return InnerControl.IsRowVisible(node);
        }

        /*
         * Expands the branch under a node.
         */
        public void ExpandAll(Object node)
        {
            InnerControl.ExpandAll(node);
        }

        /*
         * Expands the branch under a node.
         */
        public void ExpandAll(int row)
        {
            InnerControl.ExpandAll(row);
        }

        /*
         * Expands all nodes.
         */
        public void ExpandAll()
        {
            InnerControl.ExpandAll();
        }

        /*
         * Sets the outline level to a given level.
         */
        public void ShowOutlineLevel(int level)
        {
            InnerControl.ShowOutlineLevel(level);
        }

        /*
         * Collapses the branch under a node.
         */
        public void CollapseAll(Object node)
        {
            InnerControl.CollapseAll(node);
        }

        /*
         * Collapses the branch under a node.
         */
        public void CollapseAll(int row)
        {
            InnerControl.CollapseAll(row);
        }

        /*
         * Collapses all nodes.
         */
        public void CollapseAll()
        {
            InnerControl.CollapseAll();
        }
        #endregion

        #region Rows and Columns

        #region IRowController interface

        /*
         * Event invoked when the row controller has changed.
         */
        [Browsable(false)]
        public event Windows.Forms.RowControllerChangeEventHandler RowControllerChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.RowControllerChangeEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.RowControllerChangeEvent -= value;
            }
        }

        /*
         * Whether the first visible row is currently automatically adjusting.
         */
        bool Windows.Forms.IRowController.FirstVisibleRowAdjusting
        {
            // This wrapper never reports automatic adjustment, and values set through the
            // interface are discarded.
            get
            {
                return false;
            }
            set { }
        }

        /*
         * The position of the row currently displayed at the top of the control
         * (not counting the non-visible column headers row)
         * If the row is Int32.MinValue, there are actually no rows.
         * Setting does not change the selection.
         * Default is Int32.MinValue.
         */
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int FirstVisibleRow
        {
            get
            {
                return InnerControl.FirstVisibleRow;
            }
            set
            {
                InnerControl.FirstVisibleRow = value;
            }
        }

        /*
         * The position of the current row.
         * A value of Int32.MinValue means the data has no rows.
         */
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int CurrentRow
        {
            get
            {
                return InnerControl.CurrentRow;
            }
            set
            {
                InnerControl.CurrentRow = value;
            }
        }

        /*
         * Returns the position (location) of a row in the control's client coordinates.
         * This does not take column headers nor visible rows being on top into account.
         */
        public int GetRowPosition(int row)
        {
            return InnerControl.GetRowPosition(row);
        }
        #endregion

        #region Row height methods
        /*
         * Gets the height of a row.
         */
        public int GetRowHeight(int rowIndex)
        {
            return InnerControl.GetRowHeight(rowIndex);
        }

        /*
         * Sets the height of a row.
         */
        public void SetRowHeight(int rowIndex, int newHeight)
        {
            InnerControl.SetRowHeight(rowIndex, newHeight);
        }

        /*
         * Sets the height of all rows (except the column headers).
         * Convenient for application performance.
         */
        public void SetRowHeights(int height)
        {
            InnerControl.SetRowHeights(height);
        }

        /*
         * Gets the height of a row.
         */
        public int GetRowHeight(Object node)
        {
            return InnerControl.GetRowHeight(node);
        }

        /*
         * Sets the height of a row.
         */
        public void SetRowHeight(Object node, int height)
        {
            InnerControl.SetRowHeight(node, height);
        }

        #endregion

        #region Row access methods
        /*
         * The number of rows.
         */
        [Browsable(false)]
        public int RowCount
        {
            get
            {
                return InnerControl.RowCount;
            }
        }

        /*
         * Returns the node at a row index.
         */
        public Object GetValueAt(int rowIndex)
        {
            return InnerControl.GetValueAt(rowIndex);
        }

        /*
         * Returns the row index of a node.
         */
        public int IndexOfRow(Object node)
        {
            return InnerControl.IndexOfRow(node);
        }

        #endregion

        #region Columns
        /*
         * The collection of columns.
         */
        [Browsable(true),
         MergableProperty(false),
         PersistenceMode(PersistenceMode.InnerProperty),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
         Editor("ILOG.Views.Windows.Forms.Design.TableColumnCollectionEditor", typeof(UITypeEditor)),
         Description("The collection of columns."),
         Category("Appearance"),
         ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(String))
        ]
        public Windows.Forms.TableColumnCollection Columns
        {
            get
            {
                return InnerControl.Columns;
            }
        }
        /*
         * Tells if the columns are initialized or not.
         */
        internal bool ShouldSerializeColumns()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["Columns"];
            return pd.ShouldSerializeValue(InnerControl);
        }
        /*
         * Resets the created columns.
         */
        internal void ResetColumns()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["Columns"];
            pd.ResetValue(InnerControl);
        }
        #endregion

        #region Colors and drawing

        /*
         * The background color.
         */
        [Category("Colors"), ViewStateProperty, RefreshProperties(RefreshProperties.All), Description("The background color."), DefaultValue(typeof(Color), "Window")]
        public override Color BackColor
        {
            get
            {
                return InnerControl.BackColor;
            }
            set
            {
                InnerControl.BackColor = value;
            }
        }

        /*
         * The alternating background color.
         */
        [AmbientValue(typeof(Color), ""), ViewStateProperty, Category("Colors"), Description("The alternating background color.")]
        public Color AlternatingBackColor
        {
            get
            {
                return InnerControl.AlternatingBackColor;
            }
            set
            {
                InnerControl.AlternatingBackColor = value;
            }
        }

        /*
         * Tells that the AlternatingBackColor must be serialized.
         */
        private bool ShouldSerializeAlternatingBackColor()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["AlternatingBackColor"];
            return pd.ShouldSerializeValue(InnerControl);
        }
        /*
         * The color of group rows.
         */
        [AmbientValue(typeof(Color), ""), ViewStateProperty, Category("Colors"), Description("The background color for rows groups.")]
        public Color GroupBackColor
        {
            get
            {
                return InnerControl.GroupBackColor;
            }
            set
            {
                InnerControl.GroupBackColor = value;
            }
        }
        /*
         * Tells that the GroupBackColor must be serialized.
         */
        private bool ShouldSerializeGroupBackColor()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["GroupBackColor"];
            return pd.ShouldSerializeValue(InnerControl);
        }

        /*
         * The foreground color.
         */
        [Category("Colors"), ViewStateProperty, Description("The foreground color."), DefaultValue(typeof(Color), "WindowText")]
        public override Color ForeColor
        {
            get
            {
                return InnerControl.ForeColor;
            }
            set
            {
                InnerControl.ForeColor = value;
            }
        }

        /*
         * The background color of the widget client rectangle outside the
         * table rectangle.
         */
        [Category("Colors"), ViewStateProperty, Description("The color of the nonrow area of the grid."), DefaultValue(typeof(Color), "AppWorkspace")]
        public Color BackgroundColor
        {
            get
            {
                return InnerControl.BackgroundColor;
            }
            set
            {
                InnerControl.BackgroundColor = value;
            }
        }

        /*
         * The color of grid lines.
         */
        [Category("Colors"), ViewStateProperty, Description("The color of grid lines."), DefaultValue(typeof(Color), "Control")]
        public Color GridLineColor
        {
            get
            {
                return InnerControl.GridLineColor;
            }
            set
            {
                InnerControl.GridLineColor = value;
            }
        }

        /*
         * The color of row and column headers.
         */
        [Category("Colors"), ViewStateProperty, Description("The background color of row and column headers."), DefaultValue(typeof(Color), "Control")]
        public Color HeaderBackColor
        {
            get
            {
                return InnerControl.HeaderBackColor;
            }
            set
            {
                InnerControl.HeaderBackColor = value;
            }
        }

        [Category("Colors"), ViewStateProperty, Description("The foreground color of row and column headers."), DefaultValue(typeof(Color), "ControlText")]
        public Color HeaderForeColor
        {
            get
            {
                return InnerControl.HeaderForeColor;
            }
            set
            {
                InnerControl.HeaderForeColor = value;
            }
        }

        [Category("Colors"), ViewStateProperty, Description("The background color of selected rows."), DefaultValue(typeof(Color), "Highlight")]
        public Color SelectionBackColor
        {
            get
            {
                return InnerControl.SelectionBackColor;
            }
            set
            {
                InnerControl.SelectionBackColor = value;
            }
        }

        /*
         * The color of cell in selected rows.
         */
        [Category("Colors"), ViewStateProperty, Description("The foreground color of selected rows."), DefaultValue(typeof(Color), "HighlightText")]
        public Color SelectionForeColor
        {
            get
            {
                return InnerControl.SelectionForeColor;
            }
            set
            {
                InnerControl.SelectionForeColor = value;
            }
        }

        /*
         * Whether the user wants to draw the content of cells.
         * Default is false.
         */
        [DefaultValue(false),
         Category("Behavior"),
         Description("Indicates if the user will handle the painting of cells."),
         ViewStateProperty
        ]
        public bool OwnerDraw
        {
            get
            {
                return InnerControl.OwnerDraw;
            }
            set
            {
                InnerControl.OwnerDraw = value;
            }
        }

        /*
         * The style of grid lines.
         */
        [Category("Appearance"),
         Description("The style of grid lines."),
         DefaultValue(Windows.Forms.GridLineStyle.Solid),
         ViewStateProperty
        ]
        public Windows.Forms.GridLineStyle GridLineStyle
        {
            get
            {
                return InnerControl.GridLineStyle;
            }
            set
            {
                InnerControl.GridLineStyle = value;
            }
        }

        /*
         * The font used to draw column headers.
         */
        [AmbientValue(null),
         Description("The font used for column headers."),
         Category("Appearance"),
         ViewStateProperty
        ]
        public Font HeaderFont
        {
            get
            {
                return InnerControl.HeaderFont;
            }
            set
            {
                InnerControl.HeaderFont = value;
            }
        }

        /*
         * Whether to serialize the HeaderFont property.
         */
        private bool ShouldSerializeHeaderFont()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["HeaderFont"];
            return pd.ShouldSerializeValue(InnerControl);
        }

        /*
         * The drawing mode for headers.
         */
        [DefaultValue(FlatStyle.Standard),
         Category("Appearance"),
         Description("The drawing mode for headers."),
         ViewStateProperty
        ]
        public FlatStyle FlatStyle
        {
            get
            {
                return (FlatStyle)(InnerControl.FlatStyle);
            }
            set
            {
                InnerControl.FlatStyle = (System.Windows.Forms.FlatStyle)(value);
            }
        }
        #endregion

        #region Layout properties


        /*
         * The visibility of column headers.
         */
        [DefaultValue(true),
         Category("Layout"),
         Description("The visibility of column headers."),
         ViewStateProperty
        ]
        public bool ColumnHeadersVisible
        {
            get
            {
                return InnerControl.ColumnHeadersVisible;
            }
            set
            {
                InnerControl.ColumnHeadersVisible = value;
            }
        }

        /*
         * The visibility of row headers.
         */
        [DefaultValue(true),
         Category("Layout"),
         Description("The visibility of row headers."),
         ViewStateProperty]
        public bool RowHeadersVisible
        {
            get
            {
                return InnerControl.RowHeadersVisible;
            }
            set
            {
                InnerControl.RowHeadersVisible = value;
            }
        }

        /*
         * The height of column header.
         */
        [AmbientValue(-1),
         Category("Layout"),
         Description("The height of column header."),
         ViewStateProperty
        ]
        public int ColumnHeaderHeight
        {
            get
            {
                return InnerControl.ColumnHeaderHeight;
            }
            set
            {
                InnerControl.ColumnHeaderHeight = value;
            }
        }

        /*
         * Whether to serialize the ColumnHeaderHeight property.
         */
        private bool ShouldSerializeColumnHeaderHeight()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["ColumnHeaderHeight"];
            return pd.ShouldSerializeValue(InnerControl);
        }

        /*
         * The width of row headers.
         */
        [DefaultValue(35),
         Category("Layout"),
         Description("The width of row headers."),
         ViewStateProperty
        ]
        public int RowHeaderWidth
        {
            get
            {
                return InnerControl.RowHeaderWidth;
            }
            set
            {
                InnerControl.RowHeaderWidth = value;
            }
        }

        /*
         * Default row height.
         */
        [AmbientValue(-1),
         Browsable(true),
         Category("Layout"),
         Description("The preferred height of rows."),
         ViewStateProperty
        ]
        public int PreferredRowHeight
        {
            get
            {
                return InnerControl.PreferredRowHeight;
            }
            set
            {
                InnerControl.PreferredRowHeight = value;
                // In the designer, every existing row is resized at once so the preview reflects
                // the new height. At run time only the preferred height is stored.
                if ((Site != null) && (Site.DesignMode))
                {
                    // Force resizing the table with this setting
                    SetRowHeights(PreferredRowHeight);
                }
            }
        }
        /*
         * Whether to serialize the PreferredRowHeight property.
         */
        private bool ShouldSerializePreferredRowHeight()
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["PreferredRowHeight"];
            return pd.ShouldSerializeValue(InnerControl);
        }

        /*
         * The visibility of the vertical scrollbar.
         */
        [Browsable(true),
         DefaultValue(Windows.Forms.ScrollBarVisibility.AsNeeded),
         Category("Layout"),
         Description("The visibility of the vertical scrollbar."),
         ViewStateProperty
        ]
        public Windows.Forms.ScrollBarVisibility VScrollBar
        {
            get
            {
                return InnerControl.VScrollBar;
            }
            set
            {
                InnerControl.VScrollBar = value;
            }
        }

        /*
         * The visibility of the horizontal scrollbar.
         */
        [DefaultValue(Windows.Forms.ScrollBarVisibility.AsNeeded),
         Browsable(true),
         Category("Layout"),
         Description("The visibility of the horizontal scrollbar."),
         ViewStateProperty
        ]
        public Windows.Forms.ScrollBarVisibility HScrollBar
        {
            get
            {
                return InnerControl.HScrollBar;
            }
            set
            {
                InnerControl.HScrollBar = value;
            }
        }

        /*
         * The current horizontal scroll position.
         * A value of 0 shows the leftmost columns, i.e. no horizontal shift has been applied.
         */
        [Browsable(false),
         DefaultValue(0),
         ViewStateProperty
        ]
        public int HorizontalOffset
        {
            get
            {
                return InnerControl.HorizontalOffset;
            }
            set
            {
                InnerControl.HorizontalOffset = value;
            }
        }

        /*
         * Ensure that a row is visible, adjusting scorllbars if needed.
         */
        public void EnsureRowVisible(int rowIndex)
        {
            InnerControl.EnsureRowVisible(rowIndex);
        }

        #endregion
        #endregion

        #region Events

        #region TableCell events
        /*
         * Event invoked when the table draw cells in owner draw mode
         */
        [Description("Occurs when the table draw cells in owner draw mode."), Category("Behavior")]
        public event Windows.Forms.DrawTableCellEventHandler DrawTableCell
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.DrawTableCellEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.DrawTableCellEvent -= value;
            }
        }
        #endregion

        #region Selection properties and methods

        /*
         * Event invoked when the selection changes.
         */
        [Description("Occurs when the selection has changed on the control."),
         Category("Behavior")
        ]
        public event Windows.Forms.TableSelectionChangedEventHandler SelectionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.SelectionChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.SelectionChangedEvent -= value;
            }
        }
        /*
         * Whether the selection is currently automatically adjusting.
         */
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool Windows.Forms.IRowController.SelectionAdjusting
        {
            get
            {
                return false;
            }
            set { }
        }

        /*
         * Checks if a row is selected or not.
         */
        public bool IsSelected(int rowIndex)
        {
            return InnerControl.IsSelected(rowIndex);
        }

        /*
         * Sets a row as selected or not.
         */
        public void SetSelected(int rowIndex, bool value)
        {
            InnerControl.SetSelected(rowIndex, value);
        }

        /*
         * Gets the selection as a list of row indices.
         */
        public Int32[] GetSelection()
        {
            return InnerControl.GetSelection();
        }

        /*
         * Gets the selected nodes.
         */
        public Object[] GetSelectedRows()
        {
            return InnerControl.GetSelectedRows();
        }

        /*
         * Checks if the selection is empty or not.
         */
        public bool IsSelectionEmpty()
        {
            return InnerControl.IsSelectionEmpty();
        }

        /*
         * Unselects all rows.
         */
        public void ClearSelection()
        {
            InnerControl.ClearSelection();
        }
        /*
         * Removes an interval from selection.
         */
        public void RemoveSelectionInterval(int index0, int index1)
        {
            InnerControl.RemoveSelectionInterval(index0, index1);
        }

        /*
         * Adds an interval to the selection.
         */
        public void AddSelectionInterval(int index0, int index1)
        {
            InnerControl.AddSelectionInterval(index0, index1);
        }

        /*
         * Sets a selection interval.
         * If one of the indices is -1, the selection is emptied.
         */
        public void SetSelectionInterval(int index0, int index1)
        {
            InnerControl.SetSelectionInterval(index0, index1);
        }

        #endregion

        #region Scroll methods

        /*
         * Scroll up one row.
         * Does not change the selection.
         */
        public void ScrollUp()
        {
            InnerControl.ScrollUp();
        }

        /*
         * Scroll down one row.
         * Does not change the selection.
         */
        public void ScrollDown()
        {
            InnerControl.ScrollDown();
        }

        /*
         * Scroll up one page.
         * Does not change the selection.
         */
        public void PageUp()
        {
            InnerControl.PageUp();
        }

        /*
         * Scroll down one page.
         * Does not change the selection.
         */
        public void PageDown()
        {
            InnerControl.PageDown();
        }
        #endregion
        #endregion

        #region Life cycle
        /*
         * Completes the initialization of the inner control on a normal request.
         */
        protected override void OnInit(EventArgs e)
        {
            // On a first request, or when view state cannot be restored, initialization ends here.
            // On a postback with view state it is left open so that LoadViewState can apply the
            // saved properties first.
            if ((EnableViewState == false) || (Page == null) || !Page.IsPostBack)
            {
                // Ok, this is a normal request...complete any *our* initialization.
                InnerControl.EndInit();
            }
            base.OnInit(e);
        }


        /*
         * Loads the view state and completes the initialization on postback.
         */
        protected override void LoadViewState(Object savedState)
        {
            // Saved properties are restored before EndInit, so they are applied as part of
            // initialization.
            base.LoadViewState(savedState);
            // The check prevents a second EndInit when OnInit already ended initialization.
            if (InnerControl.IsInitializing())
            {// ...but we do need to finish the intialization process on postback.
                InnerControl.EndInit();
            }
        }
        #endregion

        #region Rendering overrides
        /*
         * Generate the image for this widget.
         */
        protected override void GenerateImageURL()
        {
            // Any exception raised while rendering the image is turned into an error message on
            // the control instead of propagating out of the page.
            try
            {
                // Generate the image.
                Image = InnerControl.ToImage();
                base.GenerateImageURL();
            }
            catch (Exception e)
            {
                SetErrorMessage(e.ToString());
            }
        }
        #endregion

        /*
         * Methods to get positions and size of elements.
         */
        [Browsable(false)]
        public Rectangle CellsRectangle
        {
            get
            {
                return InnerControl.CellsRectangle;
            }

        }
 
        /*
         * Returns the bounds of a row.
         * Empty if the row is beyond visible bounds.
         * Clipped if the row is partially visible.
         */
        public Rectangle GetRowBounds(int row)
        {
            return InnerControl.GetRowBounds(row);
        }

        /*
         * Returns the bounds of a column.
         * Empty if the column is beyond visible bounds.
         * Clipped if the column is partially visible.
         */
        public Rectangle GetColumnBounds(int column)
        {
            return InnerControl.GetColumnBounds(column);
        }

        /*
         * Returns the bounds of a range of rows.
         * Empty if the row is beyond visible bounds.
         * Clipped if the row is partially visible.
         */
        public Rectangle GetRowBounds(int fromIndex, int toIndex)
        {
            return InnerControl.GetRowBounds(fromIndex, toIndex);
        }

        /*
         * Returns the bounds of a cell.
         */
        public Rectangle GetCellBounds(int rowIndex, int columnIndex)
        {
            return InnerControl.GetCellBounds(rowIndex, columnIndex);
        }

        /*
         * Returns the column index containing a point in the widget.
         */
        public int ColumnFromPoint(int x)
        {
            return InnerControl.ColumnFromPoint(x);
        }

        /*
         * Returns information about a point in the table.
         */
        public Windows.Forms.TreeTable.HitTestInfo HitTest(Point point)
        {
            return InnerControl.HitTest(point);
        }


        /*
         * Indicates the control is interactive when Enabled
         */
        protected override bool IsInteractive
        {
            get
            {
                // A disabled control is rendered as a non-interactive image.
                return Enabled;
            }
        }

        /*
         * Indicates a click event has occured.
         */
        protected override void OnClick(ImageClickEventArgs e)
        {
            // The click is given to the inner table first, so that Click handlers raised by the
            // base already see the resulting expansion or selection change.
            InnerControl.OnImageClick(new Point(e.X, e.Y));
            base.OnClick(e);
        }

        /*
         * Adds clientMapAreas for each cell ToolTip.
         */
        protected override void RenderImageMapAreas(HtmlTextWriter writer)
        {
            // One image-map area is written for each visible tooltip area, clipped to the cells
            // rectangle.
            Rectangle rect = CellsRectangle;
            int first = ColumnFromPoint(rect.Left);
            // A negative index means no column lies at the left edge of the cells, so no areas are
            // written.
            if (first < 0)
            {
                return;
            }
            int count = Columns.Count;
            for (int j = first; j < count; j++)
            {
                Windows.Forms.TableColumn column = Columns[j];
                // Columns are visited left to right. Once a column starts past the right edge, no
                // later column can be visible, so the whole method returns.
                if (GetColumnBounds(j).Left > rect.Right)
                    return;

                if (column.ShowToolTip)
                {
                    // Rows are scanned from the first visible row and stop at the first row
                    // positioned below the cells rectangle.
                    for (int i = Math.Max(FirstVisibleRow, 0); i < RowCount; i++)
                    {
                        if (GetRowPosition(i) > rect.Bottom)
                        {
                            break;
                        }
                        Rectangle[] areas = column.GetToolTipAreas(i);
                        Rectangle cellRect = GetCellBounds(i, j);
                        foreach (Rectangle r in areas)
                        {
                            // The centre of the area is used as the probe point for the tooltip
                            // queries. An area at (4, 2) sized 10x6 gives the point (9, 5).
                            Point pos = new Point(r.X + (r.Width / 2), r.Y + (r.Height / 2));
                            r.Offset(cellRect.Location);
                            r.Intersect(rect);
                            // Areas with no width or height would produce no usable map region, so
                            // they are skipped.
                            if (r.Width == 0 || r.Height == 0)
                                continue;

                            string toolTip = column.ShouldShowToolTip(i, pos)
                                ? column.GetToolTipValue(i, pos)
                                : null;
                            // Null and empty tooltips write no area.
                            if (toolTip != null && toolTip.Length > 0)
                            {
                                AddToolTipMapArea(writer, r, toolTip, null);
                            }
                        }

                    }
                }
            }
        }

        /**
         * Filtering saved properties.
         */
        protected override void FilterViewStateProperties(IDictionary properties)
        {
            base.FilterViewStateProperties(properties);
            // When column view state is off, columns are dropped from the saved properties and
            // must be rebuilt on each request.
            if (!EnableColumnViewState)
                properties.Remove("Columns");
        }

        /**
         * Adds a column parsed from persistence, replacing the default columns.
         */
        protected override void AddParsedSubObject(object obj)
        {
            if (obj is Windows.Forms.TableColumn)
            {
                // The first parsed column replaces the default columns. While the collection still
                // equals its defaults it is cleared; once it differs, further parsed columns are
                // appended.
                if (!ShouldSerializeColumns())
                    Columns.Clear();
                Columns.Add(obj as Windows.Forms.TableColumn);
            }
            else
                base.AddParsedSubObject(obj);
        }
    }
}
