namespace PrineNex.Common.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
  using System.Linq;
  using System.Windows.Forms;
    using GarraTo.Common.Gantt.Windows.Forms;
    using PrineNex.Common.Internal.Collections;
    using PrineNex.Common.Gantt.Windows.Forms;

    /// <summary>
    /// Represents a user interface object to display information in a table form.
    /// </summary>
	[DefaultProperty("Columns")]
	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, Unrestricted=true)]
	[System.Security.Permissions.UIPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, Unrestricted=true)]
	[DesignerAttribute("PrineNex.Common.Windows.Forms.Design.TreeTableDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
	[Description("Displays a hierarchical table of data.")]
	public partial class TreeTable : Control, IRowController, ISupportInitialize
    {
        #region Auto Generated Fields (begin)

        private HeaderControl _headerControl;

        private IComponent _designHost;

        private PrintingContext _printingContext;

        private TreeModelView _view;

        private TableColumnCollection _columns;

        private StringAlignment _verticalAlignment;

        private bool _adjusting;

        private bool _oldAdjusting;

        private int _updating;

        private Font _headerFont;

        private Color _alternatingBackColor;

        private Color _backgroundColor;

        private Color _selectionBackColor;

        private Color _selectionForeColor;

        private Color _groupBackColor;

        private Color _gridLineColor;

        private GridLineStyle _gridLineStyle;

        private int _rowHeaderWidth;

        private bool _rowHeaderVisible;

        private bool _columnHeaderVisible;

        private int _currentRow;

        private int _currentCol;

        private int _preferredColumnWidth;

        private int _horizontalOffset;

        private int _verticalOffset;

        private HScrollBar _hScrollBar;

        private VScrollBar _vScrollBar;

        private ScrollBarVisibility _vScrollBarVisibility;

        private ScrollBarVisibility _hScrollBarVisibility;

        private int _resizeRowPos;

        private int _resizedRow;

        private int _resizeColumnPos;

        private Point _movedColumnPos;

        private int _destinationColumnIndex;

        private Point _initialMoveColumnPos;

        private Point _lastMouseDown;

        private int _resizedColumn;

        private int _movedColumn;

        private Cursor _restoreCursor;

        private Timer _editTimer;

        private bool _allowEditOnButtonUp;

        internal ToolTip _tooltip;

        private ulong _flags;
        // ----------
        // Flag values
        // ----------
        private const ulong FlagMultiSelect = 0x00000001;
        private const ulong FlagReadOnly = 0x00000002;
        private const ulong FlagUpdatingScroll = 0x00000004;
        private const ulong FlagInitializing = 0x00000008;
        private const ulong FlagInMultipleSelection = 0x00000010;
        private const ulong FlagResizingRow = 0x00000020;
        private const ulong FlagResizingColumn = 0x00000040;
        private const ulong FlagCanResizeRow = 0x00000080;
        private const ulong FlagCanResizeColumn = 0x00000100;
        private const ulong FlagSettingVerticalScrollbarValues = 0x00000200;
        private const ulong FlagScrollingHorizontally = 0x00000400;
        private const ulong FlagMovingColumn = 0x00000800;
        private const ulong FlagCanMoveColumn = 0x00001000;
        private const ulong FlagLargeExpandCollapse = 0x00002000;
        private const ulong FlagVScrollBarVisible = 0x00004000;
        private const ulong FlagHScrollBarVisible = 0x00008000;
        private const ulong FlagAutoExpand = 0x00010000;

        #endregion Auto Generated Fields (end)

        internal const int defaultRowHeaderWidth = 35;

        private bool _ownerDraw;

        internal const int defaultPreferredColumnWidth = 75;

        private ITreeTableCellEditor _defaultEditor;

        private ITreeTableCellEditor _defaultTimeSpanEditor;

        private ITreeTableCellEditor _cellEditor;

        private Control _editorComp;

        private int _fontHeight;

        private bool _columnsModified;

        private bool _settingValueWithEditor;

        private const int MIN = -1;

        private const int MAX = int.MaxValue;

        private bool _selectionAdjusting;

        private bool _cancelInteraction;

        private bool _sorting;

        private System.Collections.Generic.List<TableRow> _rows = new System.Collections.Generic.List<TableRow>();

        private HashSet _selectedRows = new HashSet();

        private HashSet _expandedCollapsedRows = new HashSet();

        private Hashtable _tableRowsCache = new Hashtable();

        private Hashtable _rowIndexes = new Hashtable();

        private bool _editingNavigation = true;

        private int _columnHeaderHeight = -1;

        private int _preferredRowHeight = -1;

        private int _selectionAnchor = -1;

        private int _editingRow = -1;

        private int _editingColumn = -1;

        private BorderStyle _borderStyle = BorderStyle.Fixed3D;

        internal Rectangle _tooltipObject = new Rectangle(-1, -1, -1, -1);

        private FlatStyle _flatStyle = FlatStyle.Standard;

        private int _lastDragPosition = -1;

        private int _minSelectedIndex = MAX;

        private int _maxSelectedIndex = MIN;

        private int _firstChangedIndex = MAX;

        private int _lastChangedIndex = MIN;

        private int _firstAdjustedIndex = MAX;

        private int _lastAdjustedIndex = MIN;

        private DrawTableCellEventArgs _ownerDrawArgs = new DrawTableCellEventArgs();

        private int _useCompatibleTextRendering = -1;

        /// <summary>
        /// Occurs when a property affecting row metrics is changed, or when rows are added or removed.
        /// </summary>
        [Browsable(false)]
        public event RowControllerChangeEventHandler RowControllerChanged;
        /// <summary>
        /// Initializes a new instance of the TreeTable class.
        /// </summary>
        public TreeTable()
        {
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);

            // Construction starts outside initializing mode, so the control works without
            // BeginInit and EndInit.
            SetFlag(FlagInitializing, false);
            _columns = new TableColumnCollection(this);
            _columns.CollectionChanged+=new TableColumnsChangeEventHandler(_columns_CollectionChanged);

            // Configure header
            Controls.Add(HeaderControl.GridControl);

            // scrollbars
            CreateScrollBars();

      _fontHeight = ComputePreferredFontHeight();
      InitColors();

      _gridLineStyle = GridLineStyle.Solid;
      _rowHeaderVisible = true;
      _columnHeaderVisible = true;
      _rowHeaderWidth = defaultRowHeaderWidth;
      _preferredColumnWidth = defaultPreferredColumnWidth;

      _tooltip = new ToolTip();

      SetFlag(FlagMultiSelect, true);
      SetFlag(FlagCanResizeColumn, true);
      SetFlag(FlagCanMoveColumn, true);
      SetFlag(FlagCanResizeRow, true);
      SetFlag(FlagAutoExpand, true);

      _view = new TreeModelView(new DefaultTreeModel());
      _view.TreeModelChanged +=
                new TreeModelChangeEventHandler(this.TreeChanged);

      PreferredHeaderHeightChanged +=OnPreferredHeaderHeightChanged;
      _columnsModified = false;
      // This runs after the view and flags exist, since the scroll computation depends on them.
      UpdateScroll();
  }

        #region Auto Generated Methods (begin)
        /// <summary>
        /// Occurs when the header height has changed
        /// </summary>
        public event PreferredHeaderHeightChangedEventHandler PreferredHeaderHeightChanged;
        internal void OnPreferredHeaderHeightChanged(object sender, EventArgs e)
        {
            HeaderControl.ColumnPanelRowHeight = PreferredHeaderHeight;
            HeaderControl.GridControl.MaximumSize = new Size(0, PreferredHeaderHeight);
        }

        private int _preferredHeaderHeight = -1;
    /// <summary>
    /// Gets/Sets the headerheight in points
    /// </summary>
    public int PreferredHeaderHeight
    {
      get
      {
        return _preferredHeaderHeight;
      }
      set
      {
        if (_preferredHeaderHeight != value)
        {
          _preferredHeaderHeight = value;
          // This is raised without a null check, so it relies on the handler the constructor
          // attaches.
          PreferredHeaderHeightChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets the grid view that displays the column headers, creating it on first use.
    /// </summary>
    protected HeaderControl HeaderControl
    {
      get
      {
        if (_headerControl == null)
        {
          DevExpress.XtraGrid.GridControl gridControl = new DevExpress.XtraGrid.GridControl();
          gridControl.BackColor = Color.White;
          gridControl.Height = PreferredHeaderHeight;
          gridControl.MaximumSize = new Size(0, PreferredHeaderHeight);
          gridControl.Dock = DockStyle.Fill;
          _headerControl = new HeaderControl(gridControl, this);
          _headerControl.ColumnPanelRowHeight = PreferredHeaderHeight;
          _headerControl.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.None;
          _headerControl.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
          _headerControl.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
          _headerControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
          _headerControl.OptionsCustomization.AllowColumnMoving = true;
          _headerControl.OptionsView.ShowGroupPanel = false;
          _headerControl.OptionsView.ColumnAutoWidth = false;
          _headerControl.OptionsMenu.EnableColumnMenu = false;
          _headerControl.OptionsFilter.AllowFilterIncrementalSearch = false;
          _headerControl.OptionsFind.AllowFindPanel = false;
          _headerControl.OptionsView.ShowIndicator = false;
          _headerControl.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
          _headerControl.ColumnPositionChanged += new EventHandler(_headerControl_ColumnPositionChanged);
          _headerControl.ColumnWidthChanged += new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(_headerControl_ColumnWidthChanged);
          gridControl.MainView = _headerControl;
        }
        return _headerControl;
      }
    }
    internal void ShowFieldChooser()
    {
      HeaderControl.ShowCustomization();
    }
    private void _columns_CollectionChanged(object sender, TableColumnsChangeEventArgs e)
    {
      this.CreateHeaderColumns();
    }
    internal void OnSorting(DevExpress.XtraGrid.Columns.GridColumn sortColumn)
    {
      if (Sorting != null)
      {
        if (sortColumn != null)
        {
          try
          {
            this._sorting = true;
            // the user event sets the sort
            ColumnSortEventArgs columnSortEventArgs = new ColumnSortEventArgs(sortColumn.SortOrder== DevExpress.Data.ColumnSortOrder.None ? string.Empty : sortColumn.FieldName,
                                                                              sortColumn.SortOrder != DevExpress.Data.ColumnSortOrder.Descending);
            Sorting(this, columnSortEventArgs);
          }
          finally
          {
            this._sorting = false;
          }
        }
      }
    }
    internal void ApplySortColumn(string sorter)
    {
      // While the Sorting event runs, the handler may set the sort itself. Ignoring that call
      // keeps the header state the user just set.
      if (_sorting)
      {
        return;
      }
      HeaderControl.ClearSorting();
      DevExpress.XtraGrid.Columns.GridColumn sortColumn = HeaderControl.Columns[sorter];
      if (sortColumn != null)
      {
        sortColumn.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
      }
      HeaderControl.RefreshData();
    }
    private void _headerControl_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
    {
      ApplyHeaderChanges();
    }
    private void _headerControl_ColumnPositionChanged(object sender, EventArgs e)
    {
      ApplyHeaderChanges();
    }
    private void ApplyHeaderChanges()
    {
      try
      {
        // The handler is detached so that moving or resizing Columns does not rebuild the header
        // grid while it is being read. It is reattached in finally.
        Columns.CollectionChanged -= _columns_CollectionChanged;
        foreach (DevExpress.XtraGrid.Columns.GridColumn column in HeaderControl.Columns)
        {
          TableColumn tableColumn = Columns.FirstOrDefault(c => c.MappingName == column.FieldName);
          if (tableColumn != null)
          {
            // A hidden header column maps to width 0, which CreateHeaderColumns in turn reads as
            // hidden.
            tableColumn.Width = column.Visible ? column.VisibleWidth : 0;
            int currentIndex = Columns.IndexOf(tableColumn);
            int newIndex = column.VisibleIndex;
            // Hidden columns have VisibleIndex -1 and keep their position in Columns.
            if ((currentIndex != newIndex)&&(newIndex>=0)&&(newIndex<Columns.Count))
            {
              Columns.Move(currentIndex, newIndex);
            }
          }
        }
        HeaderControl.GridControl.Size =new Size(Width, PreferredHeaderHeight);
      }
      finally
      {
        Columns.CollectionChanged += _columns_CollectionChanged;
      }
    }

    /// <summary>
    /// Creates the HeaderDataGrid's columns from the Columns collection.
    /// </summary>
    public void CreateHeaderColumns( )
    {
      DevExpress.Utils.ImageCollection jumpLink = new DevExpress.Utils.ImageCollection();
      jumpLink.IsDpiAware = DevExpress.Utils.DefaultBoolean.True;
      HeaderControl.Columns.Clear();
      int gridWidth = 0;
      for (int i=0; i<Columns.Count; i++)
      {
        TableColumn ganttColumn = Columns[i];

        // create grid column
        DevExpress.XtraGrid.Columns.GridColumn column = CreateHeaderColumn(ganttColumn);
        column.VisibleIndex = Columns.IndexOf(ganttColumn);
        // Width 0 means the column is hidden. It is created with the default width so that showing
        // it from the field chooser gives it a usable size.
        if (ganttColumn.Width != 0)
        {
          column.Visible = true;
          column.Width = ganttColumn.Width;
          gridWidth += ganttColumn.Width;

        }
        else
        {
          // defaultwidth
          column.Width = defaultPreferredColumnWidth;
          column.Visible = false;
        }

        if (ganttColumn is ImageTableColumn || ganttColumn is InfoColumn)
        {
          
          // The image index is the position just added in the shared collection, because only
          // image and info columns contribute images.
          jumpLink.AddImage(ganttColumn.HeaderImage);
          column.ImageAlignment = StringAlignment.Center;
          column.ImageIndex = jumpLink.Images.Count - 1;
        }

        HeaderControl.Columns.Add(column);
      }
      HeaderControl.Images = jumpLink;
      HeaderControl.GridControl.Size = new Size(gridWidth, PreferredHeaderHeight);
    }
    private DevExpress.XtraGrid.Columns.GridColumn CreateHeaderColumn(TableColumn ganttColumn)
    {
      string fieldName = ganttColumn.MappingName;
      string headerText = ganttColumn.HeaderText;
      DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn
      {
        FieldName = fieldName,
        Caption = headerText,
        AppearanceHeader = { Options = { UseTextOptions = true }, TextOptions = { HAlignment = DevExpress.Utils.HorzAlignment.Center, VAlignment = DevExpress.Utils.VertAlignment.Center } },
        OptionsColumn = { ShowInCustomizationForm = true, AllowSort = ganttColumn.AllowSort
                                                                        ? DevExpress.Utils.DefaultBoolean.True
                                                                        : DevExpress.Utils.DefaultBoolean.False, ShowInExpressionEditor = false },
        OptionsFilter = { AllowFilter = false }
      };
            return column;
    }
    /// <summary>
    /// Allows TreeTable to clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _view.TreeModelChanged -=
                        new TreeModelChangeEventHandler(this.TreeChanged);
        // Detaching the model after unsubscribing stops model events from reaching a disposed
        // control.
        _view.TreeModel = null;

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
        foreach (TableColumn column in Columns)
        {
          column.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion Auto Generated Methods (end)
    internal bool IsGroup(int index)
    {
      // A row whose value is not a node in the tree model is a group row.
      object node = this.GetValueAt(index);
      return !TreeModel.Contains(node);
    }


    #region IRowController Members

    /// <summary>
    /// Gets the node at <CODE>index</CODE> for the specified node.  Used to
    /// traverse the tree hierarchy.  If <CODE>index</CODE> is &lt; 0 or &gt;
    /// than the child count of <CODE>node</CODE> a System.ArgumentOutOfRangeException is thrown.
    /// </summary>
    public object GetChild(object node, int index)
    {
      return _view.GetChild(node, index);
    }

    /// <summary>
    /// Gets the child count of <CODE>node</CODE>.  If <CODE>node</CODE> is
    /// null throws a System.ArgumentNullException.
    /// </summary>
    public int GetChildCount(object node)
    {
      return _view.GetChildCount(node);
    }

    /// <summary>
    /// Gets whether <CODE>node</CODE> is a leaf.  If <CODE>node</CODE> is
    /// null throws a System.ArgumentNullException.
    /// </summary>
    public bool IsLeaf(object node)
    {
      return _view.IsLeaf(node);
    }

    /// <summary>Returns the index of <CODE>child</CODE> in
    /// <CODE>parent</CODE>.  If <CODE>parent</CODE>
    /// is null or <CODE>child</CODE> is null, returns -1.
    /// </summary>
    public int GetIndexOfChild(object node, object child)
    {
      return _view.GetIndexOfChild(node, child);
    }

    /// <summary>
    /// Returns the parent of <CODE>node</CODE>.
    /// </summary>
    public object GetParent(object node)
    {
      return _view.GetParent(node);
    }
    /// <summary>
    /// Occurs when a node is expanded or collapsed.
    /// </summary>
    [Category("Behavior")]
    [Description("Occurs when a node is being expanded or collapsed.")]
    public event NodeStateChangeEventHandler NodeStateChanging;

    /// <summary>
    /// Raises the NodeStateChanging event.
    /// </summary>
    protected virtual void OnNodeStateChanging(NodeStateChangeEventArgs e)
    {
      if (NodeStateChanging != null)
      {
        NodeStateChanging( this, e );
      }
    }
    /// <summary>
    /// Occurs when a node is expanded or collapsed.
    /// </summary>
    [Category("Behavior")]
    [Description("Event fired after a node has been expanded or collapsed.")]
    public event NodeStateChangeEventHandler NodeStateChanged;

    /// <summary>
    /// Raises the NodeStateChanged event.
    /// </summary>
    protected virtual void OnNodeStateChanged(NodeStateChangeEventArgs e)
    {
      if (NodeStateChanged != null)
      {
        NodeStateChanged(this, e);
      }
    }
    /// <summary>
    /// Forwards the call to the TreeModelView
    /// </summary>
    public bool IsLeaf(int row)
    {
      object node = this.GetValueAt(row);
      return _view.IsLeaf(node);
    }

    /// <summary>
    /// Checks wether a row is expanded.
    /// </summary>
    /// <param name="row">The index of the row.</param>
    /// <returns>True if the node is expanded.</returns>
    public bool IsRowExpanded(int row)
    {
      object node = GetValueAt(row);
      // With AutoExpand on, _expandedCollapsedRows lists collapsed nodes; with it off, it lists
      // expanded nodes. The same set means the opposite in each mode, so every read and write must
      // check AutoExpand.
      return AutoExpand ? !_expandedCollapsedRows.Contains(node) : _expandedCollapsedRows.Contains(node);
    }

    /// <summary>
    /// Checks wether a node is expanded.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>True if the node is expanded.</returns>
    public bool IsRowExpanded(object node)
    {
      // A null node is the virtual root, which counts as always expanded so that top-level nodes
      // are treated as visible.
      if(node == null)
      {
        return true;
      }
      return AutoExpand ? !_expandedCollapsedRows.Contains(node) : _expandedCollapsedRows.Contains(node);
    }

    /// <summary>
    /// Gets/Sets a value that indicates whether nodes are to be automatically expanded.
    /// </summary>
    [Description("Indicates the default expand/collapse state of tree nodes.")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool AutoExpand
    {
      get
      {
        return GetFlag(FlagAutoExpand);
      }
      set
      {
        if (AutoExpand != value)
        {
          // The flag must be set before RecomputeExpandedCollapsedRows, because that method reads
          // AutoExpand to decide the new meaning of the set.
          SetFlag(FlagAutoExpand, value);
          if (this.DesignMode )
          {
            RefreshFromModel();
          }
          else
          {
            RecomputeExpandedCollapsedRows();
          }
          OnAutoExpandChanged(EventArgs.Empty);

          InternalInvalidate();
        }
      }
    }
    // Since we use a HashSet a a "blacklist" the logic is bit complicated
    private void RecomputeExpandedCollapsedRow(object node, HashSet expandedCollapsedRows)
    {
      // The set is read in the current mode while the new set is built. The caller flips the flag
      // first, so the meaning of each entry is inverted here. Only non-leaf nodes are kept,
      // because leaves have no expand state.
      bool stored= _expandedCollapsedRows.Contains(node);
      if (AutoExpand)
      {
        // After switching to AutoExpand, a node stored as expanded in the old whitelist stays
        // expanded. The new set is a blacklist, so the node is recorded only if it was not stored.
        // Example: stored=false gives an entry, so the node reads as collapsed, as it did under
        // the old whitelist.
        if (!stored && !IsLeaf(node))
        {
          expandedCollapsedRows.Add(node);
        }
      }
      else
      {
        // After switching AutoExpand off, nodes that were not blacklisted were expanded, so they
        // go into the new whitelist.
        if (!stored && !IsLeaf(node))
        {
          expandedCollapsedRows.Add(node);
        }
      }
    }
    private void RecomputeExpandedCollapsedRows()
    {
      HashSet ec = new HashSet();
      foreach (TableRow row in _rows)
      {
        RecomputeExpandedCollapsedRow(row.value, ec);
      }

      // Cached rows are visited as well as visible ones, so nodes hidden under collapsed parents
      // keep their state across the mode switch.
      foreach (TableRow row in _tableRowsCache.Values)
      {
        RecomputeExpandedCollapsedRow(row.value, ec);
      }

      _expandedCollapsedRows = ec;
    }

    #region AutoExpandChanged event (begin)

    /// <summary>Occurs when the AutoExpand property is changed on the control.</summary>
    [Category("Property Changed")]
    [Description("Occurs when the AutoExpand property is changed on the control.")]
    public event EventHandler AutoExpandChanged
    {
      add { Events.AddHandler(EventAutoExpandChanged, value); }
      remove { Events.RemoveHandler(EventAutoExpandChanged, value); }
    }
    #endregion AutoExpandChanged event (end)
    #region OnAutoExpandChanged method (begin)
    /// <summary>Raises the AutoExpandChanged event.</summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    /// <remarks>
    /// <p>
    /// Raising an event invokes the event handler through a delegate. For more information, see Raising an Event.
    /// </p>
    /// <p>The OnAutoExpandChanged method also allows derived classes to handle the event without attaching a delegate. 
    /// This is the preferred technique for handling the event in a derived class.
    /// </p>
    /// <p>
    /// Notes to Inheritors: When overriding OnAutoExpandChanged in a derived class, 
    /// be sure to call the base class's OnAutoExpandChanged method so that registered 
    /// delegates receive the event.
    /// </p>
    /// </remarks>
    protected virtual void OnAutoExpandChanged(EventArgs e) { FireEvent(EventAutoExpandChanged, e); }
    #endregion OnAutoExpandChanged method (end)

    private bool _hideExpandedParents = false;
    [Browsable(false)]
    internal bool HideExpandedParent
    {
      get
      {
        return _hideExpandedParents;
      }
      set
      {
        _hideExpandedParents = value;
        RefreshFromModel();
      }
    }
    /// <summary>
    /// Expands a node.
    /// </summary>
    /// <param name="node">The node to expand.</param>
    public void ExpandRow(object node)
    {
      // A null node counts as expanded, so expanding the virtual root does nothing.
      if (IsRowExpanded(node) || IsLeaf(node))
      {
        return;
      }

      NodeStateChangeEventArgs nodeStateEvent = new NodeStateChangeEventArgs(node, true);
      OnNodeStateChanging(nodeStateEvent);

      if (nodeStateEvent.Cancel)
      {
        return;
      }
      // Blacklist mode records expanded by removing the entry; whitelist mode records it by adding
      // one.
      if (AutoExpand)
      {
        this._expandedCollapsedRows.Remove(node);
      }
      else
      {
        this._expandedCollapsedRows.Add(node);
      }

      int index = this.IndexOfRow(node);

      if (index != -1)
      {
        // The parent must already be marked expanded at this point, so that GetVisibleRows
        // includes its open descendants.
        System.Collections.IList allChildren = GetVisibleRows(node);

        // insert the new nodes after the original node
        InsertRows(index + 1, allChildren, true);

        // The parent row is removed only after its children are inserted at index + 1. Removing it
        // first would shift the insert position.
        if (HideExpandedParent)
        {
          this.RemoveRows(index, 1, true);
        }
      }
      OnNodeStateChanged(nodeStateEvent);
    }

    /// <summary>
    /// Expands a node informing the observer object that the node was expanded.
    /// </summary>
    /// <param name="row">The row to expand.</param>
    public void ExpandRow(int row)
    {
      ExpandRow(GetValueAt(row));
    }

    /// <summary>
    /// Collapses a node.
    /// </summary>
    /// <param name="node">The node to collapse.</param>
    public void CollapseRow(object node)
    {
      if (!IsRowExpanded(node))
      {
        return;
      }

      NodeStateChangeEventArgs nodeStateEvent = new NodeStateChangeEventArgs(node, false);
      OnNodeStateChanging(nodeStateEvent);

      if (nodeStateEvent.Cancel)
      {
        return;
      }

      int index = this.IndexOfRow(node);

      if (index != -1)
      {
        // GetLastDescendant follows the expanded chain down to the last visible row under the
        // node. Rows from index + 1 to lastIndex are its visible subtree. Example: node at 4 with
        // last descendant at 9 removes 5 rows starting at 5.
        object lastChild = GetLastDescendant(node);

        if (lastChild == null)
        {
          lastChild = node;
        }
        int lastIndex = this.IndexOfRow(lastChild);

        if (lastIndex == -1)
        {
          // A visible node whose last visible descendant has no row means the row list and the
          // expand state disagree.
          throw new System.IndexOutOfRangeException("CollapseRow: lastIndex == -1 !");
        }
        int removeCount = lastIndex - index;

        if (removeCount > 0)
        {
          this.RemoveRows(index + 1, removeCount, true);
        }
      }
      else if (HideExpandedParent && GetChildCount(node) > 0)
      {
        int index1 = IndexOfFirstDescendant(node);
        int index2 = IndexOfLastDescendant(node);
        if (index1 == -1 || index2 == -1)
        {
          return;
        }
        RemoveRows(index1, index2 - index1 + 1, true);
        InsertRows(index1, new object[] { node }, true);
      }

      // The state is updated only after the rows are removed, because GetLastDescendant relies on
      // the node still reading as expanded.
      if (AutoExpand)
      {
        // Hashset as blacklist
        this._expandedCollapsedRows.Add(node);
      }
      else
      {
        this._expandedCollapsedRows.Remove(node);
      }

      OnNodeStateChanged(nodeStateEvent);
    }

    public int IndexOfFirstDescendant(object node)
    {
      // Descends through first children until one has a row. It returns -1 if no descendant is
      // visible.
      object child = TreeModelUtil.GetFirstChild(_view, node);

      while (child != null)
      {
        int idx = this.IndexOfRow(child);

        if (idx != -1)
        {
          return idx;
        }
        child = TreeModelUtil.GetFirstChild(_view, child);
      }
      return -1;
    }

    public int IndexOfLastDescendant(object node)
    {
      object lastChild = GetLastDescendant(node);

      if (lastChild == null)
      {
        return -1;
      }
      else
      {
        return IndexOfRow(lastChild);
      }
    }

    /// <summary>
    /// Collapses a node.
    /// </summary>
    /// <param name="row">The row to collapse.</param>
    public void CollapseRow(int row)
    {
      CollapseRow(GetValueAt(row));
    }

    /// <summary>
    /// Returns true if a node is visible. I.e. all its parent nodes are expanded.
    /// </summary>
    /// <param name="node">The node to check visibility</param>
    /// <returns>True if the node is visible.</returns>
    public bool IsRowVisible(object node)
    {
      // null marks the virtual root, don't put it into _rowIndexTable!
      return node == null || _rowIndexes.Contains(node);
    }

    private object GetPreviousVisible(object node)
    {
      // With no previous sibling, the parent comes just before the node. Otherwise the previous
      // sibling's deepest visible descendant does.
      object sib = TreeModelUtil.GetUpSibling(_view, node);

      if (sib == null)
      {
        return GetParent(node);
      }
      else
      {
        object child = GetLastDescendant(sib);

        if (child == null)
        {
          return sib;
        }
        else
        {
          return child;
        }
      }
    }

    private object GetNextVisible(object node)
    {
      // Visible children come first. After that comes the next sibling of the node or of the
      // nearest ancestor that has one. It returns null after the last visible node.
      if (_view.GetChildCount(node) > 0 && IsRowExpanded(node))
      {
        return TreeModelUtil.GetFirstChild(_view, node);
      }
      // return the next sibling
      object sib = TreeModelUtil.GetSibling(_view, node);

      if (sib != null)
      {
        return sib;
      }
      // recursion
      object up = _view.GetParent(node);

      while (up != null)
      {
        sib = TreeModelUtil.GetSibling(_view, up);

        if (sib != null)
        {
          return sib;
        }
        up = _view.GetParent(up);
      }
      return null;
    }
    /// <summary>
    /// Expands all tree nodes for the indicated node.
    /// </summary>
    /// <param name="node">The parent node.</param>
    public void ExpandAll(object node)
    {
      // Children are expanded before their parent, so each ExpandRow call inserts a subtree that
      // is already fully open in one pass.
      for (int i = GetChildCount(node), counter = 0; counter < i; counter++)
      {
        ExpandAll(GetChild(node, counter));
      }
      if (node != null && !IsRowExpanded(node)) {
        ExpandRow(node);
      }
    }

    /// <summary>
    /// Expands all tree nodes from a specified node.
    /// </summary>
    /// <param name="row">Row.</param>
    public void ExpandAll(int row)
    {
      ExpandAll(GetValueAt(row));
    }

    /// <summary>
    /// Expands all tree nodes.
    /// </summary>
    public void ExpandAll()
    {
      // FlagLargeExpandCollapse is held for the whole batch and cleared in finally, so it cannot
      // stay set after an exception. The change event, scroll update and repaint are done once at
      // the end.
      SetFlag(FlagLargeExpandCollapse, true);

      try
      {
        ExpandAll((object)null);

        OnRowControllerChanged(new RowControllerChangeEventArgs());

        UpdateScroll();
        InternalInvalidate();
      }
      finally
      {
        SetFlag(FlagLargeExpandCollapse, false);
      }
    }

    /// <summary>
    /// Expands the tree to the specified level starting at the (invisible) root node.
    /// </summary>
    /// <param name="level">The level</param>
    public void ShowOutlineLevel(int level)
    {
      if (level < 1)
      {
        throw new System.ArgumentOutOfRangeException("level must be greater or equal to 1");
      }

      SetFlag(FlagLargeExpandCollapse, true);

      try
      {
        // Level is shifted by one because the recursion counts the invisible root as level 1.
        // Example: ShowOutlineLevel(1) passes 2, which leaves only top-level nodes visible with
        // all of them collapsed.
        if (ShowOutlineLevel((object)null, level + 1))
        {
          OnRowControllerChanged(new RowControllerChangeEventArgs());

          UpdateScroll();
          InternalInvalidate();
        }
      }
      finally
      {
        SetFlag(FlagLargeExpandCollapse, false);
      }
    }
    private bool ShowOutlineLevel(object node, int level)
    {
      bool changed = false;

      if (level > 1)
      {
        int count = this.GetChildCount(node);

        if (level == 2)
        {
          // On the last expanded level the children are visited from last to first, so removing
          // rows for one child does not move the rows of children still to be handled.
          for (int i = 0; i < count; i++)
          {
            changed |= ShowOutlineLevel(
                    this.GetChild(node, count - i - 1),
                    level - 1);
          }
        }
        else
        {
          for (int i = 0; i < count; i++)
          {
            changed |= ShowOutlineLevel(
                    this.GetChild(node, i), level - 1);
          }
        }

        // Descendants are handled before the node is expanded, so the inserted rows already
        // reflect their final state.
        if (node != null && !IsLeaf(node) && !IsRowExpanded(node))
        {
          this.ExpandRow(node);
          changed = true;
        }
      }
      else
      {
        if (node != null && this.IsRowExpanded(node))
        {
          this.CollapseRow(node);
          changed = true;
        }
      }
      return changed;
    }
    /// <summary>
    /// Collapses all tree nodes for the given node.
    /// </summary>
    /// <param name="node">The root node.</param>
    /// <remarks>
    /// <p><b>Starting from version 2.4.2 you can call this method with the null parameter!<br/></b>
    /// This will consider the virtual root node invisible and
    /// work on all child nodes of the virtual root (= all top-level nodes).</p>
    /// </remarks>
    public void CollapseAll(object node)
    {
      if (node == null)
      {
        int count = GetChildCount(null);

        for (int i = 0; i < count; i++)
        {
          // Top-level nodes are collapsed from last to first, which keeps the indexes of earlier
          // rows valid while later rows are removed. Their subtrees are collapsed afterwards,
          // while they are hidden.
          CollapseRow(GetChild(null, count - 1 - i));
        }
        for (int i = 0; i < count; i++)
        {
          CollapseAll(GetChild(null, count - 1 - i));
        }
        return;
      }

      // The node is collapsed before its children, so each removal happens once at the top of the
      // subtree. The children are then collapsed while hidden.
      if (this.IsRowExpanded(node))
      {
        this.CollapseRow(node);
      }

      for (int i = GetChildCount(node), counter = 0; counter < i; counter++)
      {
        this.CollapseAll(GetChild(node, i - 1 - counter));
      }
    }

    /// <summary>
    /// Collapses all tree nodes.
    /// </summary>
    public void CollapseAll(int row)
    {
      CollapseAll(GetValueAt(row));
    }
    /// <summary>
    /// Collapses all tree nodes.
    /// </summary>
    public void CollapseAll()
    {
      SetFlag(FlagLargeExpandCollapse, true);

      try
      {
        CollapseAll((object)null);

        OnRowControllerChanged(new RowControllerChangeEventArgs());

        UpdateScroll();
        InternalInvalidate();
      }
      finally
      {
        SetFlag(FlagLargeExpandCollapse, false);
      }
    }
    internal void ToggleExpandRow(int row)
    {
      if (IsLeaf(row))
      {
        return;
      }
      if (IsRowExpanded(row))
      {
        CollapseRow(row);
      }
      else
      {
        // The row that followed the node before expanding marks where its new children end.
        object nextRowValue =
                row + 1 < RowCount ? GetValueAt(row + 1) : null;

        ExpandRow(row);

        // A NodeStateChanging handler may have cancelled the expand.
        if (!IsRowExpanded(row))
        {
          return;
        }

        // The last child row comes just before the old next row, or is the last row when nothing
        // followed. Example: row 3 followed by row 4, which moves to row 10 after expanding, gives
        // 9.
        int lastChildIndexAfterExpand =
                (nextRowValue != null
                ? IndexOfRow(nextRowValue)
                : RowCount) - 1;

        if (lastChildIndexAfterExpand >= 0)
        {
          EnsureRowVisible(row, lastChildIndexAfterExpand);
        }
      }
    }
    private object GetLastDescendant(object node)
    {
      object lastChild = node;

      while (_view.GetChildCount(lastChild) > 0 &&
              IsRowExpanded(lastChild))
      {
        lastChild = TreeModelUtil.GetLastChild(_view, lastChild);
      }

      // Returns null when the node is not expanded or has no children, not the node itself.
      if (lastChild != node)
      {
        return lastChild;
      }
      else
      {
        return null;
      }
    }
    private object GetLastChild(object node)
    {
      return TreeModelUtil.GetLastChild(_view, node);
    }

    private object GetFirstChild(object node)
    {
      return TreeModelUtil.GetFirstChild(_view, node);
    }

    /// <summary>
    /// Initializes the control. Used when the control's properties are set in a batch
    /// </summary>
    /// <remarks>
    ///	<p>Have to call this function before setting the properties, and then
    ///	EndInit when properties are completely set.
    ///	If EndInit is not called, Control is not usable!
    ///	<br>
    ///	This function mainly unactivate the control drawing when properties are set.
    ///	BeginInit / EndInit are to use as their twins of the ISupportInitialize!!</p>
    /// </remarks>
    public void BeginInit()
    {
      if ( IsInitializing() )
      {
        return;
      }
      SetFlag( FlagInitializing, true );
    }

    /// <summary>
    /// Initializes the control. Used when the control's properties are set in a batch.
    /// </summary>
    /// <remarks>
    ///	<p>Have to call this function after the properties were set, and then
    ///	BeginInit before properties setting.
    ///	If BeginInit is not called, Control is not usable!
    ///	<br/>
    ///	This function mainly unactivates the control drawing when properties are set.
    ///	BeginInit / EndInit are to use as their twins of the ISupportInitialize!!</p>
    /// </remarks>
    public void EndInit()
    {
      if (!IsInitializing())
      {
        return;
      }

      SetFlag( FlagInitializing, false );

      // Columns receive EndInitTable only after the flag is cleared, so they see a table that has
      // finished initializing.
      foreach(TableColumn column in Columns)
      {
        column.EndInitTable();
      }
    }

    /// <summary>
    /// </summary>
    /// <returns><CODE>true</CODE> if <CODE>BeginInit</CODE> 
    /// has been called, and <CODE>EndInit</CODE> not yet; <CODE>false</CODE> otherwise.</returns>
    public bool IsInitializing()
    {
      return GetFlag(FlagInitializing);
    }

    /// <summary>
    /// Gets/sets the value indicating whether the first visible row must adjust
    /// </summary>
    /// <remarks>
    /// <p>
    /// When this property is set back to false, the row controller change is
    /// reported for the first visible row.
    /// </p>
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool FirstVisibleRowAdjusting
    {
      get
      {
        return _adjusting;
      }
      set
      {
        if (_adjusting != value)
        {
          _adjusting = value;
          // The change is reported once when adjusting ends, not on each intermediate move.
          if (!_adjusting)
          {
            OnRowControllerChanged(
              new RowControllerChangeEventArgs(FirstVisibleRow));
          }
        }
      }
    }
    /// <summary>
    /// Gets/Sets the first visible row.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual int FirstVisibleRow
    {
      get
      {
        return RowIndexFromPosition(VerticalOffset);
      }
      set
      {
        // With zero rows only 0 is accepted.
        if (value < 0 || RowCount != 0 && value >= RowCount)
        {
          throw new System.IndexOutOfRangeException("FirstVisibleRow must be  between 0 and the row count-1");
        }
        int offset = PositionFromRowIndex(value);

        // The offset is clamped so the last page is not scrolled past the end of the scroll bar
        // range.
        offset = Math.Min(offset,
                _vScrollBar.Maximum - _vScrollBar.LargeChange + 1);

        if (offset != VerticalOffset)
        {
          // A pending edit is validated before scrolling moves the editor's row.
          InternalValidateEditing();
          VerticalScrollTo(offset);
        }
      }
    }

    /// <summary>
    /// Gets/Sets the Current Row
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int CurrentRow
    {
      get
      {
        return _currentRow;
      }

      set
      {
        if (_currentRow != value)
        {
          // edition might be canceled
          SetCurrentCell(value, _currentCol);
        }
      }
    }
    /// <summary>
    /// Gets the position of row in pixels, relative to the top of control.
    /// </summary>
    public int GetRowPosition(int row)
    {
      // Row positions are relative to the client area, which starts below the visible column
      // header.
      return VisibleColumnHeaderHeight + PositionFromRowIndex(row) - VerticalOffset;
    }

    /// <summary>
    /// Returns the height of a specified row in pixels
    /// </summary>
    public int GetRowHeight(int rowIndex)
    {
      if (rowIndex < 0 || rowIndex >= _rows.Count)
      {
        throw new System.IndexOutOfRangeException("The value must be between 0 and RowCount-1");
      }
      return GetRow(rowIndex).height;
    }

    private bool InternalSetRowHeight(int rowIndex, int newHeight)
    {
      // Returns true only when the height actually changed, so callers can skip relayout.
      if (GetRowHeight(rowIndex) != newHeight)
      {
        GetRow(rowIndex).height = newHeight;
        return true;
      }
      return false;
        }
    #endregion
    }
}
