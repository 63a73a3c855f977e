// Stand-in for the DevExpress.XtraGrid library (namespace DevExpress.XtraGrid and its
// sub-namespaces), which no served package provides. Only the members this product calls: a grid
// control showing the rows of a bound list through a grid, banded grid or card (layout) view, with
// column headers the user can resize and sort by a click, grouping with group rows and summaries,
// sorting, filtering by a criteria, selection and focus, format conditions, layouts saved to and
// restored from XML, and a customization window to show or hide columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }

    public enum ColumnFilterMode { Value, DisplayText }

    public enum FormatConditionEnum { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }

    /// <summary>
    /// The control hosting a view. It paints its main view and passes the mouse to it. The views
    /// it can create are registered by name in AvailableViews.
    /// </summary>
    public class GridControl : Control, ISupportInitialize
    {
        private BaseView _mainView;
        private object _dataSource;
        private readonly InfoCollection _availableViews = new InfoCollection();
        private readonly UserLookAndFeel _lookAndFeel;
        private int _updateCount;
        private bool _loaded;

        public GridControl()
        {
            _lookAndFeel = new UserLookAndFeel(this);
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            RegisterAvailableViewsCore(_availableViews);
            _mainView = CreateDefaultView();
            if (_mainView != null)
                _mainView.SetGridControl(this);
        }

        public InfoCollection AvailableViews
        {
            get { return _availableViews; }
        }

        public UserLookAndFeel LookAndFeel
        {
            get { return _lookAndFeel; }
        }

        public ToolTipController ToolTipController { get; set; }

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (_mainView != null)
                {
                    _mainView.SetGridControl(this);
                    _mainView.OnDataSourceChanged();
                }
                Invalidate();
            }
        }

        public BaseView DefaultView
        {
            get { return _mainView; }
        }

        [DefaultValue(null)]
        public virtual object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (ReferenceEquals(_dataSource, value))
                    return;
                _dataSource = value;
                if (_mainView != null)
                    _mainView.OnDataSourceChanged();
                Invalidate();
            }
        }

        public bool IsLoaded
        {
            get { return _loaded; }
        }

        protected virtual void RegisterAvailableViewsCore(InfoCollection collection)
        {
            collection.Add(new GridInfoRegistrator());
            collection.Add(new DevExpress.XtraGrid.Registrator.BandedGridInfoRegistrator());
            collection.Add(new LayoutViewInfoRegistrator());
        }

        protected virtual BaseView CreateDefaultView()
        {
            return CreateView("GridView");
        }

        /// <summary>Creates a view through the registrator registered under the name, or null.</summary>
        public BaseView CreateView(string name)
        {
            BaseInfoRegistrator registrator = _availableViews[name];
            return registrator != null ? registrator.CreateView(this) : null;
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
            if (_updateCount == 0)
                RefreshDataSource();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Reads the rows of the data source again, keeping the focused row and the selection.</summary>
        public void RefreshDataSource()
        {
            ColumnView view = _mainView as ColumnView;
            int focused = view != null ? view.FocusedRowHandle : 0;
            int[] selected = view != null ? view.GetSelectedRows() : new int[0];
            if (_mainView != null)
                _mainView.OnDataSourceChanged();
            if (view != null)
            {
                view.FocusedRowHandle = focused;
                foreach (int rowHandle in selected)
                    view.SelectRow(rowHandle);
            }
            Invalidate();
        }

        public void ForceInitialize()
        {
            OnLoaded();
        }

        /// <summary>Shows a print preview of the main view's rows.</summary>
        public void ShowRibbonPrintPreview()
        {
            ShowPrintPreview();
        }

        public void ShowPrintPreview()
        {
            using (System.Drawing.Printing.PrintDocument document = CreatePrintDocument())
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = document;
                dialog.ShowDialog(FindForm());
            }
        }

        /// <summary>A document printing the visible columns and the data rows of the main view, page by page.</summary>
        public System.Drawing.Printing.PrintDocument CreatePrintDocument()
        {
            System.Drawing.Printing.PrintDocument document = new System.Drawing.Printing.PrintDocument();
            int next = 0;
            document.BeginPrint += (s, e) => next = 0;
            document.PrintPage += (s, e) =>
            {
                ColumnView view = _mainView as ColumnView;
                if (view == null)
                    return;
                List<GridColumn> columns = view.GetVisibleColumns();
                float lineHeight = Font.GetHeight(e.Graphics) + 4;
                float y = e.MarginBounds.Top;
                float width = columns.Count == 0 ? 0 : (float)e.MarginBounds.Width / columns.Count;
                using (Font bold = new Font(Font, FontStyle.Bold))
                {
                    for (int c = 0; c < columns.Count; c++)
                        e.Graphics.DrawString(columns[c].GetCaption(), bold, Brushes.Black, new RectangleF(e.MarginBounds.Left + c * width, y, width, lineHeight));
                }
                y += lineHeight;
                while (next < view.DataRowCount && y + lineHeight <= e.MarginBounds.Bottom)
                {
                    for (int c = 0; c < columns.Count; c++)
                        e.Graphics.DrawString(view.GetRowCellDisplayText(next, columns[c]), Font, Brushes.Black, new RectangleF(e.MarginBounds.Left + c * width, y, width, lineHeight));
                    y += lineHeight;
                    next++;
                }
                e.HasMorePages = next < view.DataRowCount;
            };
            return document;
        }

        protected virtual void OnLoaded()
        {
            _loaded = true;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!_loaded)
                OnLoaded();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_mainView != null)
                new DevExpress.XtraGrid.Drawing.BaseViewPainter(_mainView).Draw(e.Graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_mainView != null)
                _mainView.ViewMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_mainView != null)
                Cursor = _mainView.ViewMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_mainView != null)
                _mainView.ViewMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_mainView != null && !e.Handled)
                _mainView.ViewKeyDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            OnContainerLeave(e);
        }

        /// <summary>Runs when the focus leaves the grid; closes the view's editor.</summary>
        protected virtual void OnContainerLeave(EventArgs e)
        {
            if (_mainView != null)
                _mainView.CloseEditor();
        }
    }

    /// <summary>Which settings of a view go into a saved layout.</summary>
    public class OptionsLayoutGrid
    {
        private readonly OptionsColumnLayout _columns = new OptionsColumnLayout();

        public bool StoreAllOptions { get; set; }

        public bool StoreAppearance { get; set; }

        public bool StoreDataSettings { get; set; } = true;

        public bool StoreVisualOptions { get; set; } = true;

        public OptionsColumnLayout Columns
        {
            get { return _columns; }
        }
    }

    public class OptionsColumnLayout
    {
        public bool StoreAllOptions { get; set; }

        public bool StoreAppearance { get; set; }

        public bool StoreLayout { get; set; } = true;

        /// <summary>Columns of the view missing from a restored layout are kept.</summary>
        public bool AddNewColumns { get; set; } = true;

        /// <summary>Columns of a restored layout missing from the view are not created.</summary>
        public bool RemoveOldColumns { get; set; } = true;
    }

    /// <summary>
    /// A rule giving matching cells (or whole rows) an appearance: a comparison of the column value
    /// with Value1 (and Value2 for Between), or a criteria Expression.
    /// </summary>
    [Serializable]
    public class StyleFormatCondition
    {
        [NonSerialized]
        private AppearanceObject _appearance = new AppearanceObject();
        [NonSerialized]
        private GridColumn _column;
        [NonSerialized]
        internal StyleFormatConditionCollection _collection;

        public StyleFormatCondition()
        {
            Enabled = true;
        }

        public StyleFormatCondition(FormatConditionEnum condition, object tag, AppearanceObject appearance, object value1, object value2, GridColumn column, bool applyToRow)
            : this()
        {
            Condition = condition;
            Tag = tag;
            if (appearance != null)
                AssignAppearance(_appearance, appearance);
            Value1 = value1;
            Value2 = value2;
            _column = column;
            ApplyToRow = applyToRow;
        }

        public FormatConditionEnum Condition { get; set; }

        public object Tag { get; set; }

        public AppearanceObject Appearance
        {
            get { return _appearance; }
        }

        public object Value1 { get; set; }

        public object Value2 { get; set; }

        public GridColumn Column
        {
            get { return _column; }
            set { _column = value; }
        }

        /// <summary>The name of the column, used when the condition is not bound to a column object.</summary>
        public string ColumnName { get; set; }

        public bool ApplyToRow { get; set; }

        public bool Enabled { get; set; }

        public string Expression { get; set; }

        public string Name { get; set; }

        public StyleFormatConditionCollection Collection
        {
            get { return _collection; }
        }

        /// <summary>A condition can be applied: an expression condition has an expression, the others a column.</summary>
        public bool IsValid
        {
            get
            {
                if (Condition == FormatConditionEnum.None)
                    return false;
                if (Condition == FormatConditionEnum.Expression)
                    return !string.IsNullOrEmpty(Expression);
                return Column != null || ApplyToRow;
            }
        }

        internal static void AssignAppearance(AppearanceObject target, AppearanceObject source)
        {
            target.BackColor = source.BackColor;
            target.ForeColor = source.ForeColor;
            target.Font = source.Font;
            target.Options.UseBackColor = source.Options.UseBackColor;
            target.Options.UseForeColor = source.Options.UseForeColor;
            target.Options.UseFont = source.Options.UseFont;
        }

        /// <summary>
        /// Whether the condition matches a row: the expression is evaluated on the row, or the
        /// value of Column is compared with Value1 and Value2.
        /// </summary>
        public bool CheckValue(ColumnView view, int rowHandle)
        {
            if (!Enabled || view == null)
                return false;
            if (Condition == FormatConditionEnum.Expression)
            {
                if (string.IsNullOrEmpty(Expression))
                    return false;
                object row = view.GetRow(rowHandle);
                if (row == null)
                    return false;
                try
                {
                    ExpressionEvaluator evaluator = new ExpressionEvaluator(view.GetItemProperties(), CriteriaOperator.Parse(Expression));
                    return evaluator.Fit(row);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            GridColumn column = Column ?? (ColumnName != null ? view.Columns[ColumnName] : null);
            if (column == null)
                return false;
            return Matches(Condition, view.GetRowCellValue(rowHandle, column), Value1, Value2);
        }

        internal static bool Matches(FormatConditionEnum condition, object value, object value1, object value2)
        {
            switch (condition)
            {
                case FormatConditionEnum.Equal:
                    return ValueComparer.Compare(value, value1) == 0;
                case FormatConditionEnum.NotEqual:
                    return ValueComparer.Compare(value, value1) != 0;
                case FormatConditionEnum.Less:
                    return value != null && ValueComparer.Compare(value, value1) < 0;
                case FormatConditionEnum.LessOrEqual:
                    return value != null && ValueComparer.Compare(value, value1) <= 0;
                case FormatConditionEnum.Greater:
                    return value != null && ValueComparer.Compare(value, value1) > 0;
                case FormatConditionEnum.GreaterOrEqual:
                    return value != null && ValueComparer.Compare(value, value1) >= 0;
                case FormatConditionEnum.Between:
                    return value != null && ValueComparer.Compare(value, value1) >= 0 && ValueComparer.Compare(value, value2) <= 0;
                case FormatConditionEnum.NotBetween:
                    return value != null && (ValueComparer.Compare(value, value1) < 0 || ValueComparer.Compare(value, value2) > 0);
                default:
                    return false;
            }
        }
    }

    /// <summary>The format conditions of a view; each knows the collection it is in.</summary>
    public class StyleFormatConditionCollection : CollectionBase
    {
        private readonly BaseView _view;

        public StyleFormatConditionCollection(BaseView view)
        {
            _view = view;
        }

        public StyleFormatCondition this[int index]
        {
            get { return (StyleFormatCondition)List[index]; }
        }

        public StyleFormatCondition this[object tag]
        {
            get { return InnerList.Cast<StyleFormatCondition>().FirstOrDefault(c => Equals(c.Tag, tag)); }
        }

        public int Add(StyleFormatCondition condition)
        {
            return List.Add(condition);
        }

        public void AddRange(StyleFormatCondition[] conditions)
        {
            foreach (StyleFormatCondition condition in conditions)
                List.Add(condition);
        }

        public void Remove(StyleFormatCondition condition)
        {
            if (List.Contains(condition))
                List.Remove(condition);
        }

        public bool Contains(StyleFormatCondition condition)
        {
            return List.Contains(condition);
        }

        public int IndexOf(StyleFormatCondition condition)
        {
            return List.IndexOf(condition);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((StyleFormatCondition)value)._collection = this;
            Changed();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((StyleFormatCondition)value)._collection = null;
            Changed();
        }

        protected override void OnClear()
        {
            foreach (StyleFormatCondition condition in InnerList)
                condition._collection = null;
        }

        protected override void OnClearComplete()
        {
            Changed();
        }

        private void Changed()
        {
            if (_view != null)
                _view.Invalidate();
        }
    }

    /// <summary>A summary shown for a column: its kind, field and display format.</summary>
    public class GridSummaryItem
    {
        public GridSummaryItem()
        {
        }

        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }

        public SummaryItemType SummaryType { get; set; }

        public string FieldName { get; set; }

        public string DisplayFormat { get; set; }

        public object Tag { get; set; }
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem()
        {
        }

        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
            : base(summaryType, fieldName, displayFormat)
        {
        }
    }

    public class GridGroupSummaryItemCollection : CollectionBase
    {
        public GridGroupSummaryItem this[int index]
        {
            get { return (GridGroupSummaryItem)List[index]; }
        }

        public GridGroupSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            GridGroupSummaryItem item = new GridGroupSummaryItem(summaryType, fieldName, null, null);
            List.Add(item);
            return item;
        }

        public int Add(GridGroupSummaryItem item)
        {
            return List.Add(item);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;

        public bool AllowEdit { get; set; } = true;

        public bool AllowFocus { get; set; } = true;

        public bool AllowMove { get; set; } = true;

        public bool AllowShowHide { get; set; } = true;

        public bool FixedWidth { get; set; }

        public bool ReadOnly { get; set; }

        public bool ShowCaption { get; set; } = true;

        public bool ShowInCustomizationForm { get; set; } = true;

        public bool ShowInExpressionEditor { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;

        public bool AllowAutoFilter { get; set; } = true;
    }

    /// <summary>
    /// A column of a view: the field it shows, its header caption, width, position, sort order,
    /// group index, display format and editor.
    /// </summary>
    public class GridColumn
    {
        private static int _stampCounter;
        private readonly AppearanceObject _appearanceHeader = new AppearanceObject();
        private readonly AppearanceObject _appearanceCell = new AppearanceObject();
        private readonly OptionsColumn _optionsColumn = new OptionsColumn();
        private readonly OptionsColumnFilter _optionsFilter = new OptionsColumnFilter();
        private readonly FormatInfo _displayFormat = new FormatInfo();
        private readonly FormatInfo _groupFormat = new FormatInfo();
        private ColumnSortOrder _sortOrder;
        private int _sortIndex = -1;
        private int _groupIndex = -1;
        private int _width = 75;
        private int _visibleIndex = -1;
        private string _caption;
        private string _name = string.Empty;
        internal int _positionStamp;
        internal ColumnView _view;

        public GridColumn()
        {
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value ?? string.Empty; }
        }

        public string FieldName { get; set; }

        public virtual string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnChanged();
            }
        }

        /// <summary>The caption, or the field name when there is none.</summary>
        public string GetCaption()
        {
            string caption = Caption;
            return string.IsNullOrEmpty(caption) ? FieldName : caption;
        }

        public string ToolTip { get; set; }

        public Image Image { get; set; }

        public AppearanceObject AppearanceHeader
        {
            get { return _appearanceHeader; }
        }

        public AppearanceObject AppearanceCell
        {
            get { return _appearanceCell; }
        }

        public OptionsColumn OptionsColumn
        {
            get { return _optionsColumn; }
        }

        public OptionsColumnFilter OptionsFilter
        {
            get { return _optionsFilter; }
        }

        public FormatInfo DisplayFormat
        {
            get { return _displayFormat; }
        }

        public FormatInfo GroupFormat
        {
            get { return _groupFormat; }
        }

        public RepositoryItem ColumnEdit { get; set; }

        public ColumnSortMode SortMode { get; set; }

        public ColumnFilterMode FilterMode { get; set; }

        public string FieldNameSortGroup { get; set; }

        public int MinWidth { get; set; } = 20;

        public int MaxWidth { get; set; }

        public object Tag { get; set; }

        public StringAlignment ImageAlignment { get; set; }

        public int ImageIndex { get; set; } = -1;

        /// <summary>The type of the bound property, or object when the column is not bound.</summary>
        public Type ColumnType
        {
            get { return _view != null ? _view.GetColumnType(this) : typeof(object); }
        }

        public ColumnSortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                if (_sortOrder == value)
                    return;
                if (value == ColumnSortOrder.None)
                    _sortIndex = -1;
                else if (_sortIndex < 0)
                    _sortIndex = _view != null ? _view.SortedColumnCount() : 0;
                _sortOrder = value;
                DataChanged();
            }
        }

        public int SortIndex
        {
            get { return _sortIndex; }
            set
            {
                _sortIndex = value;
                if (value < 0)
                    _sortOrder = ColumnSortOrder.None;
                else if (_sortOrder == ColumnSortOrder.None)
                    _sortOrder = ColumnSortOrder.Ascending;
                DataChanged();
            }
        }

        /// <summary>The level this column groups the rows at, or -1 when the rows are not grouped by it.</summary>
        public int GroupIndex
        {
            get { return _groupIndex; }
            set
            {
                if (_groupIndex == value)
                    return;
                if (_view != null)
                    _view.SetGroupIndex(this, value);
                else
                    _groupIndex = value;
            }
        }

        internal void SetGroupIndexCore(int value)
        {
            _groupIndex = value;
            if (value >= 0 && _sortOrder == ColumnSortOrder.None)
                _sortOrder = ColumnSortOrder.Ascending;
        }

        /// <summary>Groups the rows by this column, after the columns already grouped.</summary>
        public void Group()
        {
            GroupIndex = _view != null ? _view.GroupedColumnsList().Count : 0;
        }

        public void UnGroup()
        {
            GroupIndex = -1;
        }

        public int Width
        {
            get { return _width; }
            set
            {
                int width = Math.Max(0, value);
                if (MaxWidth > 0)
                    width = Math.Min(width, MaxWidth);
                _width = width;
                OnChanged();
            }
        }

        /// <summary>The width taken in the header panel: 0 for a hidden column.</summary>
        public int VisibleWidth
        {
            get { return Visible ? _width : 0; }
        }

        /// <summary>
        /// The position among the visible columns, or -1 for a hidden column. Setting a position
        /// moves the column there; the other visible columns keep their order.
        /// </summary>
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                _visibleIndex = value < 0 ? -1 : value;
                _positionStamp = ++_stampCounter;
                if (_view != null)
                    _view.NormalizeVisibleIndexes();
                OnChanged();
            }
        }

        public bool Visible
        {
            get { return _visibleIndex >= 0; }
            set
            {
                if (value == Visible)
                    return;
                if (!value)
                {
                    VisibleIndex = -1;
                }
                else
                {
                    // Appended after the visible columns.
                    _visibleIndex = 1000000 + (++_stampCounter);
                    _positionStamp = 0;
                    if (_view != null)
                        _view.NormalizeVisibleIndexes();
                    OnChanged();
                }
            }
        }

        internal void SetVisibleIndexCore(int index)
        {
            _visibleIndex = index;
        }

        internal void SetSortCore(ColumnSortOrder order, int index)
        {
            _sortOrder = order;
            _sortIndex = order == ColumnSortOrder.None ? -1 : index;
        }

        public ColumnView View
        {
            get { return _view; }
        }

        public int AbsoluteIndex
        {
            get { return _view != null ? _view.Columns.IndexOf(this) : -1; }
        }

        protected virtual void OnChanged()
        {
            if (_view != null)
                _view.Invalidate();
        }

        private void DataChanged()
        {
            if (_view != null)
                _view.OnColumnSortChanged();
        }

        public override string ToString()
        {
            return GetCaption() ?? string.Empty;
        }
    }

    /// <summary>The options of a card field of a layout view column.</summary>
    public class OptionsField
    {
        public DevExpress.XtraGrid.Views.Layout.SortFilterButtonShowMode SortFilterButtonShowMode { get; set; }
    }

    /// <summary>A column of a layout (card) view, shown on each card by its layout field.</summary>
    public class LayoutViewColumn : GridColumn
    {
        private readonly OptionsField _optionsField = new OptionsField();

        public LayoutViewField LayoutViewField { get; set; }

        public OptionsField OptionsField
        {
            get { return _optionsField; }
        }
    }

    /// <summary>The columns of a view, found by index or by name (or field name).</summary>
    public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
    {
        private readonly ColumnView _view;

        public GridColumnCollection(ColumnView view)
        {
            _view = view;
        }

        public ColumnView View
        {
            get { return _view; }
        }

        public GridColumn this[int index]
        {
            get { return (GridColumn)List[index]; }
        }

        /// <summary>The column with the name, or else with the field name; null when there is none.</summary>
        public GridColumn this[string name]
        {
            get
            {
                if (name == null)
                    return null;
                foreach (GridColumn column in InnerList)
                {
                    if (column.Name == name)
                        return column;
                }
                return ColumnByFieldName(name);
            }
        }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn column in InnerList)
            {
                if (column.FieldName == fieldName)
                    return column;
            }
            return null;
        }

        public GridColumn ColumnByName(string name)
        {
            foreach (GridColumn column in InnerList)
            {
                if (column.Name == name)
                    return column;
            }
            return null;
        }

        public GridColumn Add(GridColumn column)
        {
            List.Add(column);
            return column;
        }

        public GridColumn Add()
        {
            return Add(CreateColumn());
        }

        /// <summary>Adds a visible column bound to the field.</summary>
        public GridColumn AddField(string fieldName)
        {
            GridColumn column = CreateColumn();
            column.FieldName = fieldName;
            column.Visible = true;
            return Add(column);
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns)
                Add(column);
        }

        public GridColumn AddVisible(string fieldName, string caption)
        {
            GridColumn column = AddField(fieldName);
            column.Caption = caption;
            return column;
        }

        public void Remove(GridColumn column)
        {
            if (List.Contains(column))
                List.Remove(column);
        }

        public int IndexOf(GridColumn column)
        {
            return List.IndexOf(column);
        }

        public bool Contains(GridColumn column)
        {
            return List.Contains(column);
        }

        protected virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            GridColumn column = (GridColumn)value;
            column._view = _view;
            if (column.GroupIndex >= 0)
                column.SetGroupIndexCore(column.GroupIndex);
            _view.NormalizeVisibleIndexes();
            _view.OnColumnsChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((GridColumn)value)._view = null;
            _view.NormalizeVisibleIndexes();
            _view.OnColumnsChanged();
        }

        protected override void OnClear()
        {
            foreach (GridColumn column in InnerList)
                column._view = null;
        }

        protected override void OnClearComplete()
        {
            _view.OnColumnsChanged();
        }

        IEnumerator<GridColumn> IEnumerable<GridColumn>.GetEnumerator()
        {
            return InnerList.Cast<GridColumn>().ToList().GetEnumerator();
        }
    }

    /// <summary>The columns of a layout view.</summary>
    public class LayoutViewColumnCollection : GridColumnCollection
    {
        public LayoutViewColumnCollection(ColumnView view) : base(view)
        {
        }

        public new LayoutViewColumn this[int index]
        {
            get { return (LayoutViewColumn)base[index]; }
        }

        public new LayoutViewColumn this[string name]
        {
            get { return base[name] as LayoutViewColumn; }
        }

        public new LayoutViewColumn AddField(string fieldName)
        {
            return (LayoutViewColumn)base.AddField(fieldName);
        }

        protected override GridColumn CreateColumn()
        {
            return new LayoutViewColumn();
        }
    }
}

namespace DevExpress.XtraGrid.Columns.Serialization
{
    /// <summary>Names the element a column is written as in a saved layout.</summary>
    public static class ColumnSerializationNames
    {
        public const string Column = "Column";
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    /// <summary>Creates a kind of view and its parts (view info, mouse handler), registered by view name.</summary>
    public class BaseInfoRegistrator
    {
        public virtual string ViewName
        {
            get { return "BaseView"; }
        }

        public virtual BaseView CreateView(GridControl grid)
        {
            return new BaseView();
        }

        public virtual BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new BaseViewInfo(view);
        }

        public virtual BaseViewHandler CreateHandler(BaseView view)
        {
            return new BaseViewHandler(view);
        }
    }

    public class GridInfoRegistrator : BaseInfoRegistrator
    {
        public override string ViewName
        {
            get { return "GridView"; }
        }

        public override BaseView CreateView(GridControl grid)
        {
            return new GridView(grid);
        }

        public override BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new GridViewInfo((GridView)view);
        }

        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new GridHandler((GridView)view);
        }
    }

    public class BandedGridInfoRegistrator : GridInfoRegistrator
    {
        public override string ViewName
        {
            get { return "BandedGridView"; }
        }

        public override BaseView CreateView(GridControl grid)
        {
            return new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView(grid);
        }
    }

    public class LayoutViewInfoRegistrator : BaseInfoRegistrator
    {
        public override string ViewName
        {
            get { return "LayoutView"; }
        }

        public override BaseView CreateView(GridControl grid)
        {
            return new LayoutView(grid);
        }

        public override BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo((LayoutView)view);
        }

        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new DevExpress.XtraGrid.Views.Layout.Handler.LayoutViewHandler((LayoutView)view);
        }
    }

    /// <summary>The registrators a grid can create views with, found by view name.</summary>
    public class InfoCollection : CollectionBase
    {
        public BaseInfoRegistrator this[int index]
        {
            get { return (BaseInfoRegistrator)List[index]; }
        }

        public BaseInfoRegistrator this[string viewName]
        {
            get
            {
                // The registrator added last wins, so a grid can replace a registration.
                for (int i = List.Count - 1; i >= 0; i--)
                {
                    BaseInfoRegistrator registrator = (BaseInfoRegistrator)List[i];
                    if (registrator.ViewName == viewName)
                        return registrator;
                }
                return null;
            }
        }

        public void Add(BaseInfoRegistrator registrator)
        {
            List.Add(registrator);
        }
    }
}

namespace DevExpress.XtraGrid.Scrolling
{
    /// <summary>The scroll bars of a view.</summary>
    public class ScrollInfo
    {
        public bool HScrollVisible { get; set; }

        public bool VScrollVisible { get; set; }

        public int HScrollSize
        {
            get { return SystemInformation.HorizontalScrollBarHeight; }
        }

        public int VScrollSize
        {
            get { return SystemInformation.VerticalScrollBarWidth; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ScrollVisibility
    {
        Never,
        Always,
        Auto
    }

    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; private set; }

        public int FocusedRowHandle { get; private set; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; private set; }

        public GridColumn Column { get; private set; }

        public object Value { get; private set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>Lets a handler draw a cell itself (Handled) or change its appearance.</summary>
    public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
    {
        public RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
            : base(cache, bounds, appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            DisplayText = displayText;
        }

        public int RowHandle { get; private set; }

        public GridColumn Column { get; private set; }

        public object CellValue { get; private set; }

        public string DisplayText { get; set; }
    }

    /// <summary>What every custom draw event of a view gives: where and how to draw, and Handled.</summary>
    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance)
        {
            Cache = cache;
            Bounds = bounds;
            Appearance = appearance;
        }

        public GraphicsCache Cache { get; private set; }

        public Graphics Graphics
        {
            get { return Cache.Graphics; }
        }

        public Rectangle Bounds { get; private set; }

        public AppearanceObject Appearance { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRow)
        {
            ListSourceRow = listSourceRow;
            Visible = true;
        }

        public int ListSourceRow { get; private set; }

        public bool Visible { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void FilterControlEventHandler(object sender, FilterControlEventArgs e);

    public class FilterControlEventArgs : EventArgs
    {
        public FilterControlEventArgs(DevExpress.XtraEditors.Filtering.FilterControl filterControl)
        {
            FilterControl = filterControl;
        }

        public DevExpress.XtraEditors.Filtering.FilterControl FilterControl { get; private set; }

        public bool ShowFilterEditor { get; set; } = true;
    }

    public class ColumnViewOptionsSelection
    {
        public bool MultiSelect { get; set; }

        public bool EnableAppearanceFocusedCell { get; set; } = true;

        public bool EnableAppearanceFocusedRow { get; set; } = true;

        public bool EnableAppearanceHideSelection { get; set; } = true;
    }

    public class ColumnViewOptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; } = true;

        public bool Editable { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AllowIncrementalSearch { get; set; }
    }

    public class ColumnViewOptionsFilter
    {
        public bool AllowFilterIncrementalSearch { get; set; } = true;

        public bool AllowFilterEditor { get; set; } = true;
    }

    public class ColumnViewOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;

        public bool AlwaysVisible { get; set; }
    }

    /// <summary>
    /// A view shown by a grid control. Its parts (view info, mouse handler) come from the
    /// registrator the grid has under the view's name.
    /// </summary>
    public class BaseView : Component
    {
        public const int InvalidRowHandle = int.MinValue;

        private GridControl _gridControl;
        private BaseViewHandler _handler;
        private BaseViewInfo _viewInfo;
        private readonly StyleFormatConditionCollection _formatConditions;
        private readonly OptionsLayoutGrid _optionsLayout = new OptionsLayoutGrid();
        private int _updateCount;

        public BaseView()
        {
            _formatConditions = new StyleFormatConditionCollection(this);
        }

        public GridControl GridControl
        {
            get { return _gridControl; }
        }

        internal void SetGridControl(GridControl gridControl)
        {
            if (_gridControl == gridControl)
                return;
            _gridControl = gridControl;
            _viewInfo = null;
        }

        protected virtual string ViewName
        {
            get { return "BaseView"; }
        }

        /// <summary>The registrator the grid has under this view's name, or the view kind's own.</summary>
        public virtual BaseInfoRegistrator BaseInfo
        {
            get
            {
                BaseInfoRegistrator registrator = _gridControl != null ? _gridControl.AvailableViews[ViewName] : null;
                return registrator ?? CreateDefaultRegistrator();
            }
        }

        internal virtual BaseInfoRegistrator CreateDefaultRegistrator()
        {
            return new BaseInfoRegistrator();
        }

        public BaseViewHandler Handler
        {
            get
            {
                if (_handler == null)
                    _handler = BaseInfo.CreateHandler(this);
                return _handler;
            }
        }

        public BaseViewInfo GetViewInfo()
        {
            if (_viewInfo == null)
                _viewInfo = BaseInfo.CreateViewInfo(this);
            return _viewInfo;
        }

        public StyleFormatConditionCollection FormatConditions
        {
            get { return _formatConditions; }
        }

        public OptionsLayoutGrid OptionsLayout
        {
            get { return _optionsLayout; }
        }

        public BorderStyles BorderStyle { get; set; }

        public ScrollVisibility HorzScrollVisibility { get; set; }

        public ScrollVisibility VertScrollVisibility { get; set; }

        /// <summary>The in-place editor open in a cell; the stand-in edits no cells in place, so null.</summary>
        public BaseEdit ActiveEditor
        {
            get { return null; }
        }

        public bool IsEditing
        {
            get { return false; }
        }

        public virtual int DataRowCount
        {
            get { return 0; }
        }

        public virtual int RowCount
        {
            get { return DataRowCount; }
        }

        public virtual object GetRow(int rowHandle)
        {
            return null;
        }

        protected bool IsUpdateLocked
        {
            get { return _updateCount > 0; }
        }

        public virtual void BeginUpdate()
        {
            _updateCount++;
        }

        public virtual void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
            if (_updateCount == 0)
                OnEndUpdate();
        }

        public void BeginDataUpdate()
        {
            BeginUpdate();
        }

        public void EndDataUpdate()
        {
            EndUpdate();
        }

        internal virtual void OnEndUpdate()
        {
            Invalidate();
        }

        public virtual void RefreshData()
        {
            Invalidate();
        }

        public void CloseEditor()
        {
        }

        public void ShowEditor()
        {
        }

        public void Focus()
        {
            if (_gridControl != null)
                _gridControl.Focus();
        }

        internal virtual void OnDataSourceChanged()
        {
        }

        public void Invalidate()
        {
            if (_gridControl != null && _updateCount == 0)
                _gridControl.Invalidate();
        }

        public void LayoutChanged()
        {
            Invalidate();
        }

        /// <summary>Writes the view's layout (columns, sorting, grouping, filter, format conditions) as XML.</summary>
        public virtual void SaveLayoutToStream(Stream stream, OptionsLayoutGrid options)
        {
        }

        public void SaveLayoutToStream(Stream stream)
        {
            SaveLayoutToStream(stream, OptionsLayout);
        }

        public virtual void RestoreLayoutFromStream(Stream stream, OptionsLayoutGrid options)
        {
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            RestoreLayoutFromStream(stream, OptionsLayout);
        }

        public void SaveLayoutToXml(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                SaveLayoutToStream(stream);
        }

        public void RestoreLayoutFromXml(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                RestoreLayoutFromStream(stream);
        }

        internal virtual void Paint(Graphics g, Rectangle bounds)
        {
        }

        internal virtual void ViewMouseDown(MouseEventArgs e)
        {
            Handler.MouseDown(e);
            RaiseMouseDown(e);
        }

        internal virtual Cursor ViewMouseMove(MouseEventArgs e)
        {
            return Handler.MouseMove(e);
        }

        internal virtual void ViewMouseUp(MouseEventArgs e)
        {
            Handler.MouseUp(e);
        }

        internal virtual void ViewKeyDown(KeyEventArgs e)
        {
        }

        internal void RaiseMouseDown(MouseEventArgs e)
        {
            MouseEventHandler handler = _mouseDown;
            if (handler != null)
                handler(this, e);
        }

        private MouseEventHandler _mouseDown;

        public event MouseEventHandler MouseDown
        {
            add { _mouseDown += value; }
            remove { _mouseDown -= value; }
        }
    }

    /// <summary>
    /// A view with columns over the rows of the grid's data source: the rows are filtered by the
    /// active filter, sorted by the sorted columns and grouped by the grouped columns. Data rows
    /// have handles 0, 1, ... in that order, group rows -1, -2, ...
    /// </summary>
    public class ColumnView : BaseView
    {
        private readonly GridColumnCollection _columns;
        private readonly ColumnViewOptionsSelection _optionsSelection;
        private readonly ColumnViewOptionsBehavior _optionsBehavior = new ColumnViewOptionsBehavior();
        private readonly ColumnViewOptionsFilter _optionsFilter = new ColumnViewOptionsFilter();
        private readonly ColumnViewOptionsFind _optionsFind = new ColumnViewOptionsFind();
        private readonly List<int> _selection = new List<int>();
        private readonly HashSet<string> _expandedGroups = new HashSet<string>();
        private IList _list;
        private PropertyDescriptorCollection _properties = PropertyDescriptorCollection.Empty;
        private List<object> _rows = new List<object>();
        private List<int> _rowSourceIndexes = new List<int>();
        private List<GroupRow> _groups = new List<GroupRow>();
        private List<GroupRow> _topGroups = new List<GroupRow>();
        private List<int> _visibleRows;
        private int _focusedRowHandle = InvalidRowHandle;
        private GridColumn _focusedColumn;
        private CriteriaOperator _activeFilter;
        private bool _dataDirty = true;
        private int _topRowIndex;

        /// <summary>A group row: the rows whose grouped columns have the same values up to its level.</summary>
        internal class GroupRow
        {
            public int Handle;
            public int Level;
            public GridColumn Column;
            public object Value;
            public string Key;
            public GroupRow Parent;
            public readonly List<GroupRow> ChildGroups = new List<GroupRow>();
            public readonly List<int> DataRows = new List<int>();
        }

        public ColumnView()
        {
            _columns = CreateColumnCollection();
            _optionsSelection = CreateOptionsSelection();
        }

        public ColumnView(GridControl grid) : this()
        {
            if (grid != null)
                SetGridControl(grid);
        }

        protected virtual GridColumnCollection CreateColumnCollection()
        {
            return new GridColumnCollection(this);
        }

        internal virtual ColumnViewOptionsSelection CreateOptionsSelection()
        {
            return new ColumnViewOptionsSelection();
        }

        public GridColumnCollection Columns
        {
            get { return _columns; }
        }

        public ColumnViewOptionsSelection OptionsSelection
        {
            get { return _optionsSelection; }
        }

        public ColumnViewOptionsBehavior OptionsBehavior
        {
            get { return _optionsBehavior; }
        }

        public ColumnViewOptionsFilter OptionsFilter
        {
            get { return _optionsFilter; }
        }

        public ColumnViewOptionsFind OptionsFind
        {
            get { return _optionsFind; }
        }

        public object Images { get; set; }

        public object DataSource
        {
            get { return GridControl != null ? GridControl.DataSource : null; }
        }

        public event EventHandler ColumnPositionChanged;

        public event ColumnEventHandler ColumnWidthChanged;

        public event SelectionChangedEventHandler SelectionChanged;

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public event EventHandler ColumnFilterChanged;

        public event CellValueChangedEventHandler CellValueChanged;

        public event CancelEventHandler ShowingEditor;

        public event EventHandler ShownEditor;

        public event EventHandler HiddenEditor;

        public event FilterControlEventHandler FilterEditorCreated;

        public event RowFilterEventHandler CustomRowFilter;

        public event EventHandler DataSourceChanged;

        public event EventHandler RowCountChanged;

        /// <summary>The visible columns, in their visible order.</summary>
        public List<GridColumn> GetVisibleColumns()
        {
            List<GridColumn> visible = new List<GridColumn>();
            foreach (GridColumn column in _columns)
            {
                if (column.Visible)
                    visible.Add(column);
            }
            visible.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
            return visible;
        }

        public IEnumerable<GridColumn> VisibleColumns
        {
            get { return GetVisibleColumns(); }
        }

        internal int VisibleColumnCount
        {
            get { return GetVisibleColumns().Count; }
        }

        public GridColumn FocusedColumn
        {
            get { return _focusedColumn; }
            set
            {
                _focusedColumn = value;
                Invalidate();
            }
        }

        /// <summary>Gives the visible columns the positions 0, 1, ... in their requested order.</summary>
        internal void NormalizeVisibleIndexes()
        {
            List<GridColumn> visible = new List<GridColumn>();
            foreach (GridColumn column in _columns)
            {
                if (column.Visible)
                    visible.Add(column);
            }
            // A column moved to a position goes before the column already there.
            List<GridColumn> ordered = visible
                .Select((c, i) => new { Column = c, Order = i })
                .OrderBy(x => x.Column.VisibleIndex)
                .ThenByDescending(x => x.Column._positionStamp)
                .ThenBy(x => x.Order)
                .Select(x => x.Column)
                .ToList();
            for (int i = 0; i < ordered.Count; i++)
                ordered[i].SetVisibleIndexCore(i);
        }

        public void ClearSorting()
        {
            foreach (GridColumn column in _columns)
            {
                if (column.GroupIndex < 0)
                    column.SetSortCore(ColumnSortOrder.None, -1);
            }
            OnColumnSortChanged();
        }

        internal int SortedColumnCount()
        {
            return _columns.Cast<GridColumn>().Count(c => c.SortOrder != ColumnSortOrder.None);
        }

        protected internal virtual void RaiseColumnWidthChanged(GridColumn column)
        {
            if (ColumnWidthChanged != null)
                ColumnWidthChanged(this, new ColumnEventArgs(column));
        }

        protected internal virtual void RaiseColumnPositionChanged(GridColumn column)
        {
            if (ColumnPositionChanged != null)
                ColumnPositionChanged(column, EventArgs.Empty);
        }

        internal virtual void OnColumnsChanged()
        {
            _dataDirty = true;
            Invalidate();
        }

        internal virtual void OnColumnSortChanged()
        {
            _dataDirty = true;
            if (!IsUpdateLocked)
                EnsureData();
            Invalidate();
        }

        internal List<GridColumn> GroupedColumnsList()
        {
            return _columns.Cast<GridColumn>().Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
        }

        /// <summary>Groups by the column at the level (or ungroups it for -1); the other grouped columns keep their order.</summary>
        internal void SetGroupIndex(GridColumn column, int value)
        {
            List<GridColumn> grouped = GroupedColumnsList();
            grouped.Remove(column);
            if (value >= 0)
                grouped.Insert(Math.Min(value, grouped.Count), column);
            else
                column.SetGroupIndexCore(-1);
            for (int i = 0; i < grouped.Count; i++)
                grouped[i].SetGroupIndexCore(i);
            OnStartGrouping();
            _dataDirty = true;
            if (!IsUpdateLocked)
                EnsureData();
            OnEndGrouping();
            Invalidate();
        }

        internal virtual void OnStartGrouping()
        {
        }

        internal virtual void OnEndGrouping()
        {
        }

        public int GroupCount
        {
            get { return GroupedColumnsList().Count; }
        }

        /// <summary>The properties of the rows of the data source.</summary>
        public PropertyDescriptorCollection GetItemProperties()
        {
            EnsureData();
            return _properties;
        }

        internal Type GetColumnType(GridColumn column)
        {
            EnsureData();
            PropertyDescriptor property = column.FieldName != null ? _properties.Find(column.FieldName, false) : null;
            return property != null ? property.PropertyType : typeof(object);
        }

        internal override void OnDataSourceChanged()
        {
            _dataDirty = true;
            _selection.Clear();
            _focusedRowHandle = InvalidRowHandle;
            _topRowIndex = 0;
            object dataSource = DataSource;
            IList list = dataSource == null ? null : ListBindingHelper.GetList(dataSource) as IList;
            if (list == null && dataSource is IEnumerable)
                list = ((IEnumerable)dataSource).Cast<object>().ToList();
            _list = list;
            _properties = dataSource != null ? ListBindingHelper.GetListItemProperties(dataSource) : PropertyDescriptorCollection.Empty;
            if (_properties.Count == 0 && _list != null && _list.Count > 0 && _list[0] != null)
                _properties = TypeDescriptor.GetProperties(_list[0]);
            if (_list != null && _columns.Count == 0 && OptionsBehavior.AutoPopulateColumns)
                PopulateColumns();
            EnsureData();
            if (DataSourceChanged != null)
                DataSourceChanged(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>Creates a visible column for each property of the rows.</summary>
        public void PopulateColumns()
        {
            foreach (PropertyDescriptor property in _properties)
            {
                if (!property.IsBrowsable)
                    continue;
                GridColumn column = _columns.AddField(property.Name);
                column.Name = "col" + property.Name;
                column.Caption = property.DisplayName;
            }
        }

        /// <summary>Builds the rows again when the data, filter, sorting or grouping changed.</summary>
        internal void EnsureData()
        {
            if (!_dataDirty)
                return;
            _dataDirty = false;
            int oldRowCount = _visibleRows != null ? _visibleRows.Count : 0;
            BuildRows();
            if (_focusedRowHandle != InvalidRowHandle && !IsValidRowHandle(_focusedRowHandle))
                _focusedRowHandle = InvalidRowHandle;
            if (_focusedRowHandle == InvalidRowHandle && _rows.Count > 0 && _topGroups.Count == 0)
                _focusedRowHandle = 0;
            _selection.RemoveAll(h => !IsValidRowHandle(h));
            if (RowCountChanged != null && oldRowCount != _visibleRows.Count)
                RowCountChanged(this, EventArgs.Empty);
        }

        private void BuildRows()
        {
            List<int> indexes = new List<int>();
            if (_list != null)
            {
                ExpressionEvaluator evaluator = null;
                if (!ReferenceEquals(_activeFilter, null) && ActiveFilterEnabled)
                    evaluator = new ExpressionEvaluator(_properties, _activeFilter);
                for (int i = 0; i < _list.Count; i++)
                {
                    object item = _list[i];
                    bool visible = evaluator == null || evaluator.Fit(item);
                    if (CustomRowFilter != null)
                    {
                        RowFilterEventArgs args = new RowFilterEventArgs(i);
                        args.Visible = visible;
                        CustomRowFilter(this, args);
                        if (args.Handled)
                            visible = args.Visible;
                    }
                    if (visible)
                        indexes.Add(i);
                }
            }

            List<GridColumn> grouped = GroupedColumnsList();
            List<GridColumn> sorted = _columns.Cast<GridColumn>()
                .Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None)
                .OrderBy(c => c.SortIndex)
                .ToList();
            List<GridColumn> order = grouped.Concat(sorted).ToList();
            if (order.Count > 0)
            {
                // A stable sort keeps the data source order among equal rows.
                int[] positions = indexes.ToArray();
                int[] ranks = Enumerable.Range(0, positions.Length).ToArray();
                Array.Sort(ranks, (a, b) =>
                {
                    foreach (GridColumn column in order)
                    {
                        int result = CompareValues(column, _list[positions[a]], _list[positions[b]]);
                        if (result != 0)
                            return column.SortOrder == ColumnSortOrder.Descending ? -result : result;
                    }
                    return a.CompareTo(b);
                });
                indexes = ranks.Select(r => positions[r]).ToList();
            }

            _rowSourceIndexes = indexes;
            _rows = indexes.Select(i => _list[i]).ToList();
            _groups = new List<GroupRow>();
            _topGroups = new List<GroupRow>();
            if (grouped.Count > 0)
            {
                for (int rowHandle = 0; rowHandle < _rows.Count; rowHandle++)
                {
                    GroupRow parent = null;
                    List<GroupRow> level = _topGroups;
                    string key = string.Empty;
                    for (int l = 0; l < grouped.Count; l++)
                    {
                        object value = GetValue(_rows[rowHandle], grouped[l]);
                        key += "|" + grouped[l].FieldName + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
                        GroupRow group = level.Count > 0 && ValueComparer.Compare(level[level.Count - 1].Value, value) == 0 ? level[level.Count - 1] : null;
                        if (group == null)
                        {
                            group = new GroupRow { Handle = -1 - _groups.Count, Level = l, Column = grouped[l], Value = value, Parent = parent, Key = key };
                            _groups.Add(group);
                            level.Add(group);
                        }
                        parent = group;
                        level = group.ChildGroups;
                    }
                    parent.DataRows.Add(rowHandle);
                }
            }
            _visibleRows = null;
            BuildVisibleRows();
        }

        private void BuildVisibleRows()
        {
            List<int> visible = new List<int>();
            if (_topGroups.Count == 0)
            {
                for (int i = 0; i < _rows.Count; i++)
                    visible.Add(i);
            }
            else
            {
                foreach (GroupRow group in _topGroups)
                    AddVisible(group, visible);
            }
            _visibleRows = visible;
        }

        private void AddVisible(GroupRow group, List<int> visible)
        {
            visible.Add(group.Handle);
            if (!_expandedGroups.Contains(group.Key))
                return;
            if (group.ChildGroups.Count > 0)
            {
                foreach (GroupRow child in group.ChildGroups)
                    AddVisible(child, visible);
            }
            else
            {
                visible.AddRange(group.DataRows);
            }
        }

        private int CompareValues(GridColumn column, object a, object b)
        {
            if (column.SortMode == ColumnSortMode.DisplayText)
                return string.Compare(GetDisplayText(column, GetValue(a, column)), GetDisplayText(column, GetValue(b, column)), StringComparison.CurrentCulture);
            return ValueComparer.Compare(GetValue(a, column), GetValue(b, column));
        }

        internal object GetValue(object row, GridColumn column)
        {
            if (row == null || column == null || column.FieldName == null)
                return null;
            PropertyDescriptor property = _properties.Find(column.FieldName, false);
            if (property == null)
                property = TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
            if (property == null)
                return null;
            object value = property.GetValue(row);
            return value == DBNull.Value ? null : value;
        }

        internal string GetDisplayText(GridColumn column, object value)
        {
            return DisplayTextHelper.GetDisplayText(column.DisplayFormat, value);
        }

        internal GroupRow GetGroup(int rowHandle)
        {
            EnsureData();
            int index = -1 - rowHandle;
            return rowHandle < 0 && rowHandle != InvalidRowHandle && index < _groups.Count ? _groups[index] : null;
        }

        internal bool IsExpanded(GroupRow group)
        {
            return _expandedGroups.Contains(group.Key);
        }

        internal void SetExpanded(GroupRow group, bool expanded, bool recursive)
        {
            if (expanded)
                _expandedGroups.Add(group.Key);
            else
                _expandedGroups.Remove(group.Key);
            if (recursive)
            {
                foreach (GroupRow child in group.ChildGroups)
                    SetExpanded(child, expanded, true);
            }
        }

        internal void VisibleRowsChanged()
        {
            int oldCount = _visibleRows != null ? _visibleRows.Count : 0;
            BuildVisibleRows();
            if (RowCountChanged != null && oldCount != _visibleRows.Count)
                RowCountChanged(this, EventArgs.Empty);
            Invalidate();
        }

        internal List<GroupRow> Groups
        {
            get
            {
                EnsureData();
                return _groups;
            }
        }

        internal List<GroupRow> TopGroups
        {
            get
            {
                EnsureData();
                return _topGroups;
            }
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return IsDataRow(rowHandle) || GetGroup(rowHandle) != null;
        }

        public bool IsDataRow(int rowHandle)
        {
            EnsureData();
            return rowHandle >= 0 && rowHandle < _rows.Count;
        }

        public bool IsGroupRow(int rowHandle)
        {
            return GetGroup(rowHandle) != null;
        }

        public override int DataRowCount
        {
            get
            {
                EnsureData();
                return _rows.Count;
            }
        }

        /// <summary>The rows shown: group rows and the data rows of expanded groups.</summary>
        public override int RowCount
        {
            get
            {
                EnsureData();
                return _visibleRows.Count;
            }
        }

        public int GetVisibleRowHandle(int rowVisibleIndex)
        {
            EnsureData();
            return rowVisibleIndex >= 0 && rowVisibleIndex < _visibleRows.Count ? _visibleRows[rowVisibleIndex] : InvalidRowHandle;
        }

        public int GetVisibleIndex(int rowHandle)
        {
            EnsureData();
            return _visibleRows.IndexOf(rowHandle);
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            EnsureData();
            return IsDataRow(rowHandle) ? _rowSourceIndexes[rowHandle] : -1;
        }

        public override object GetRow(int rowHandle)
        {
            EnsureData();
            return rowHandle >= 0 && rowHandle < _rows.Count ? _rows[rowHandle] : null;
        }

        public DataRow GetDataRow(int rowHandle)
        {
            DataRowView view = GetRow(rowHandle) as DataRowView;
            return view != null ? view.Row : null;
        }

        public object GetFocusedRow()
        {
            return GetRow(FocusedRowHandle);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group != null)
                return group.Column == column ? group.Value : null;
            return GetValue(GetRow(rowHandle), column);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            GridColumn column = _columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName };
            return GetValue(GetRow(rowHandle), column);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return GetDisplayText(column, GetRowCellValue(rowHandle, column));
        }

        /// <summary>Writes the value into the row's property and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null)
                return;
            PropertyDescriptor property = _properties.Find(column.FieldName, false) ?? TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
            if (property == null || property.IsReadOnly)
                return;
            object converted = value;
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                try
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return;
                }
            }
            property.SetValue(row, converted);
            Invalidate();
            if (CellValueChanged != null)
                CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            SetRowCellValue(rowHandle, _columns.ColumnByFieldName(fieldName), value);
        }

        /// <summary>Removes the row from the data source.</summary>
        public virtual void DeleteRow(int rowHandle)
        {
            int index = GetDataSourceRowIndex(rowHandle);
            if (index < 0 || _list == null || _list.IsReadOnly || _list.IsFixedSize)
                return;
            _list.RemoveAt(index);
            _selection.Remove(rowHandle);
            _dataDirty = true;
            EnsureData();
            Invalidate();
        }

        public int FocusedRowHandle
        {
            get
            {
                EnsureData();
                return _focusedRowHandle;
            }
            set
            {
                EnsureData();
                int newHandle = IsValidRowHandle(value) ? value : (value == InvalidRowHandle ? value : _focusedRowHandle);
                if (newHandle == _focusedRowHandle)
                    return;
                int previous = _focusedRowHandle;
                _focusedRowHandle = newHandle;
                MakeRowVisible(newHandle);
                if (FocusedRowChanged != null)
                    FocusedRowChanged(this, new FocusedRowChangedEventArgs(previous, newHandle));
                Invalidate();
            }
        }

        public void MoveNext()
        {
            int index = GetVisibleIndex(FocusedRowHandle);
            if (index + 1 < RowCount)
                FocusedRowHandle = GetVisibleRowHandle(index + 1);
        }

        public void MovePrev()
        {
            int index = GetVisibleIndex(FocusedRowHandle);
            if (index > 0)
                FocusedRowHandle = GetVisibleRowHandle(index - 1);
        }

        public int TopRowIndex
        {
            get { return _topRowIndex; }
            set
            {
                _topRowIndex = Math.Max(0, Math.Min(value, Math.Max(0, RowCount - 1)));
                Invalidate();
            }
        }

        public void MakeRowVisible(int rowHandle)
        {
            int index = GetVisibleIndex(rowHandle);
            if (index >= 0 && index < _topRowIndex)
                _topRowIndex = index;
        }

        public int SelectedRowsCount
        {
            get
            {
                EnsureData();
                return _selection.Count;
            }
        }

        public int[] GetSelectedRows()
        {
            EnsureData();
            return _selection.ToArray();
        }

        public bool IsRowSelected(int rowHandle)
        {
            EnsureData();
            return _selection.Contains(rowHandle);
        }

        /// <summary>Selects the row; without multi-select the row replaces the selection.</summary>
        public void SelectRow(int rowHandle)
        {
            EnsureData();
            if (!IsValidRowHandle(rowHandle) || _selection.Contains(rowHandle))
                return;
            if (!OptionsSelection.MultiSelect && _selection.Count > 0)
            {
                _selection.Clear();
                RaiseSelectionChanged(CollectionChangeAction.Refresh, InvalidRowHandle);
            }
            _selection.Add(rowHandle);
            RaiseSelectionChanged(CollectionChangeAction.Add, rowHandle);
        }

        public void UnselectRow(int rowHandle)
        {
            if (_selection.Remove(rowHandle))
                RaiseSelectionChanged(CollectionChangeAction.Remove, rowHandle);
        }

        public void ClearSelection()
        {
            if (_selection.Count == 0)
                return;
            _selection.Clear();
            RaiseSelectionChanged(CollectionChangeAction.Refresh, InvalidRowHandle);
        }

        public void SelectAll()
        {
            EnsureData();
            for (int i = 0; i < _rows.Count; i++)
            {
                if (!_selection.Contains(i))
                    _selection.Add(i);
            }
            RaiseSelectionChanged(CollectionChangeAction.Refresh, InvalidRowHandle);
        }

        protected void RaiseSelectionChanged(CollectionChangeAction action, int rowHandle)
        {
            Invalidate();
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(action, rowHandle));
        }

        public bool ActiveFilterEnabled { get; set; } = true;

        /// <summary>The criteria rows must fit to be shown; null shows all rows.</summary>
        public CriteriaOperator ActiveFilterCriteria
        {
            get { return _activeFilter; }
            set
            {
                _activeFilter = value;
                _dataDirty = true;
                OnActiveFilterChanged(this, EventArgs.Empty);
            }
        }

        public string ActiveFilterString
        {
            get { return ReferenceEquals(_activeFilter, null) ? string.Empty : _activeFilter.ToString(); }
            set { ActiveFilterCriteria = CriteriaOperator.Parse(value); }
        }

        protected virtual void OnActiveFilterChanged(object sender, EventArgs e)
        {
            ApplyColumnsFilterCore(false, false);
        }

        protected virtual void ApplyColumnsFilterCore(bool updateMRU, bool ignoreActiveFilter)
        {
            _dataDirty = true;
            if (!IsUpdateLocked)
                EnsureData();
            if (ColumnFilterChanged != null)
                ColumnFilterChanged(this, EventArgs.Empty);
            Invalidate();
        }

        public void ClearColumnsFilter()
        {
            ActiveFilterCriteria = null;
        }

        /// <summary>Opens the filter editor: a window where the active filter is typed as criteria text.</summary>
        public void ShowFilterEditor(GridColumn defaultColumn)
        {
            DevExpress.XtraEditors.Filtering.FilterControl filterControl = new DevExpress.XtraEditors.Filtering.FilterControl();
            foreach (GridColumn column in _columns)
            {
                if (column.OptionsFilter.AllowFilter)
                    filterControl.FilterColumns.Add(new GridFilterColumn(column));
            }
            FilterControlEventArgs args = new FilterControlEventArgs(filterControl);
            if (FilterEditorCreated != null)
                FilterEditorCreated(this, args);
            if (!args.ShowFilterEditor)
                return;
            using (Form form = new Form())
            {
                form.Text = DevExpress.XtraGrid.Localization.GridLocalizer.Active.GetLocalizedString(DevExpress.XtraGrid.Localization.GridStringId.FilterPanelCustomizeButton);
                form.Size = new Size(400, 140);
                form.StartPosition = FormStartPosition.CenterParent;
                TextBox text = new TextBox { Dock = DockStyle.Top, Text = ActiveFilterString };
                if (defaultColumn != null && text.Text.Length == 0)
                    text.Text = "[" + defaultColumn.FieldName + "] = ";
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(GridControl != null ? GridControl.FindForm() : null) == DialogResult.OK)
                    ActiveFilterString = text.Text;
            }
        }

        public override void RefreshData()
        {
            _dataDirty = true;
            EnsureData();
            base.RefreshData();
        }

        internal override void OnEndUpdate()
        {
            EnsureData();
            base.OnEndUpdate();
        }

        protected internal virtual void RaiseShowingEditor(CancelEventArgs e)
        {
            if (ShowingEditor != null)
                ShowingEditor(this, e);
        }

        protected internal virtual void RaiseShownEditor()
        {
            if (ShownEditor != null)
                ShownEditor(this, EventArgs.Empty);
        }

        protected internal virtual void RaiseHiddenEditor()
        {
            if (HiddenEditor != null)
                HiddenEditor(this, EventArgs.Empty);
        }

        /// <summary>The appearance of a cell after the format conditions matching its row.</summary>
        public AppearanceObject GetCellAppearance(int rowHandle, GridColumn column)
        {
            AppearanceObject appearance = new AppearanceObject();
            StyleFormatCondition.AssignAppearance(appearance, column.AppearanceCell);
            foreach (StyleFormatCondition condition in FormatConditions)
            {
                if (!condition.ApplyToRow && condition.Column != column)
                    continue;
                if (!condition.CheckValue(this, rowHandle))
                    continue;
                if (condition.Appearance.Options.UseBackColor || condition.Appearance.BackColor != Color.Empty)
                    appearance.BackColor = condition.Appearance.BackColor;
                if (condition.Appearance.Options.UseForeColor || condition.Appearance.ForeColor != Color.Empty)
                    appearance.ForeColor = condition.Appearance.ForeColor;
                if (condition.Appearance.Options.UseFont)
                    appearance.Font = condition.Appearance.Font;
            }
            return appearance;
        }

        /// <summary>Writes the visible rows to a file: comma-separated for Csv, a table for Html, tab-separated else.</summary>
        public void Export(ExportTarget target, string filePath)
        {
            List<GridColumn> columns = GetVisibleColumns();
            StringBuilder text = new StringBuilder();
            bool html = target == ExportTarget.Html || target == ExportTarget.Mht;
            string separator = target == ExportTarget.Csv ? "," : "\t";
            if (html)
                text.Append("<html><body><table><tr>").Append(string.Concat(columns.Select(c => "<th>" + System.Net.WebUtility.HtmlEncode(c.GetCaption()) + "</th>"))).Append("</tr>");
            else
                text.AppendLine(string.Join(separator, columns.Select(c => Quote(c.GetCaption(), target))));
            for (int i = 0; i < DataRowCount; i++)
            {
                int rowHandle = i;
                if (html)
                    text.Append("<tr>").Append(string.Concat(columns.Select(c => "<td>" + System.Net.WebUtility.HtmlEncode(GetRowCellDisplayText(rowHandle, c)) + "</td>"))).Append("</tr>");
                else
                    text.AppendLine(string.Join(separator, columns.Select(c => Quote(GetRowCellDisplayText(rowHandle, c), target))));
            }
            if (html)
                text.Append("</table></body></html>");
            File.WriteAllText(filePath, text.ToString(), Encoding.UTF8);
        }

        private static string Quote(string value, ExportTarget target)
        {
            if (target != ExportTarget.Csv || value == null || value.IndexOfAny(new[] { ',', '"', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public override void SaveLayoutToStream(Stream stream, OptionsLayoutGrid options)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("XtraSerializer");
            root.SetAttribute("version", "1.0");
            root.SetAttribute("application", ViewName);
            document.AppendChild(root);
            bool all = options == null || options.StoreAllOptions;
            XmlElement columns = document.CreateElement("Columns");
            root.AppendChild(columns);
            foreach (GridColumn column in _columns)
            {
                XmlElement element = document.CreateElement(DevExpress.XtraGrid.Columns.Serialization.ColumnSerializationNames.Column);
                element.SetAttribute("Name", column.Name);
                element.SetAttribute("FieldName", column.FieldName ?? string.Empty);
                if (all || options.Columns.StoreLayout || options.Columns.StoreAllOptions)
                {
                    element.SetAttribute("VisibleIndex", column.VisibleIndex.ToString(CultureInfo.InvariantCulture));
                    element.SetAttribute("Width", column.Width.ToString(CultureInfo.InvariantCulture));
                }
                if (all || options.StoreDataSettings)
                {
                    element.SetAttribute("SortOrder", column.SortOrder.ToString());
                    element.SetAttribute("SortIndex", column.SortIndex.ToString(CultureInfo.InvariantCulture));
                    element.SetAttribute("GroupIndex", column.GroupIndex.ToString(CultureInfo.InvariantCulture));
                }
                if (all || options.Columns.StoreAppearance || options.Columns.StoreAllOptions)
                    element.SetAttribute("Caption", column.Caption ?? string.Empty);
                columns.AppendChild(element);
            }
            if (all || options.StoreDataSettings)
            {
                XmlElement filter = document.CreateElement("ActiveFilterString");
                filter.InnerText = ActiveFilterString;
                root.AppendChild(filter);
            }
            if (all || options.StoreVisualOptions)
                SaveViewOptions(root);
            if (all || options.StoreAppearance)
            {
                XmlElement conditions = document.CreateElement("FormatConditions");
                root.AppendChild(conditions);
                foreach (StyleFormatCondition condition in FormatConditions)
                    conditions.AppendChild(LayoutSerializer.WriteCondition(document, condition));
            }
            document.Save(stream);
        }

        internal virtual void SaveViewOptions(XmlElement root)
        {
        }

        internal virtual void RestoreViewOptions(XmlElement root)
        {
        }

        public override void RestoreLayoutFromStream(Stream stream, OptionsLayoutGrid options)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "XtraSerializer")
                throw new XmlException("The stream holds no view layout.");
            bool addNewColumns = options == null || options.Columns.AddNewColumns;
            bool removeOldColumns = options == null || options.Columns.RemoveOldColumns;
            BeginUpdate();
            try
            {
                List<GridColumn> restored = new List<GridColumn>();
                XmlNode columns = root.SelectSingleNode("Columns");
                if (columns != null)
                {
                    foreach (XmlElement element in columns.ChildNodes.OfType<XmlElement>())
                    {
                        string name = element.GetAttribute("Name");
                        string fieldName = element.GetAttribute("FieldName");
                        GridColumn column = (!string.IsNullOrEmpty(name) ? _columns.ColumnByName(name) : null) ?? _columns.ColumnByFieldName(fieldName);
                        if (column == null)
                        {
                            if (removeOldColumns)
                                continue;
                            column = _columns.Add();
                            column.Name = name;
                            column.FieldName = fieldName;
                        }
                        restored.Add(column);
                        if (element.HasAttribute("VisibleIndex"))
                            column.SetVisibleIndexCore(int.Parse(element.GetAttribute("VisibleIndex"), CultureInfo.InvariantCulture));
                        if (element.HasAttribute("Width"))
                            column.Width = int.Parse(element.GetAttribute("Width"), CultureInfo.InvariantCulture);
                        if (element.HasAttribute("SortOrder"))
                            column.SetSortCore((ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), element.GetAttribute("SortOrder")), int.Parse(element.GetAttribute("SortIndex"), CultureInfo.InvariantCulture));
                        if (element.HasAttribute("GroupIndex"))
                            column.SetGroupIndexCore(int.Parse(element.GetAttribute("GroupIndex"), CultureInfo.InvariantCulture));
                        if (element.HasAttribute("Caption"))
                            column.Caption = element.GetAttribute("Caption");
                    }
                }
                if (!addNewColumns)
                {
                    foreach (GridColumn column in _columns.Cast<GridColumn>().Where(c => !restored.Contains(c)).ToList())
                        _columns.Remove(column);
                }
                NormalizeVisibleIndexes();
                XmlNode filter = root.SelectSingleNode("ActiveFilterString");
                if (filter != null)
                    ActiveFilterString = filter.InnerText;
                RestoreViewOptions(root);
                XmlNode conditions = root.SelectSingleNode("FormatConditions");
                if (conditions != null)
                {
                    FormatConditions.Clear();
                    foreach (XmlElement element in conditions.ChildNodes.OfType<XmlElement>())
                        FormatConditions.Add(LayoutSerializer.ReadCondition(element, _columns));
                }
                _dataDirty = true;
            }
            finally
            {
                EndUpdate();
            }
        }

        internal void GridFilterChanged()
        {
            _dataDirty = true;
        }
    }

    /// <summary>A column offered in the filter editor.</summary>
    internal class GridFilterColumn : DevExpress.XtraEditors.Filtering.FilterColumn
    {
        private readonly GridColumn _column;

        public GridFilterColumn(GridColumn column)
        {
            _column = column;
        }

        public override string ColumnCaption
        {
            get { return _column.GetCaption(); }
        }
    }

    /// <summary>Writes format conditions into a layout and reads them back.</summary>
    internal static class LayoutSerializer
    {
        public static XmlElement WriteCondition(XmlDocument document, StyleFormatCondition condition)
        {
            XmlElement element = document.CreateElement("Condition");
            element.SetAttribute("Condition", condition.Condition.ToString());
            element.SetAttribute("ApplyToRow", condition.ApplyToRow ? "true" : "false");
            element.SetAttribute("Enabled", condition.Enabled ? "true" : "false");
            if (condition.Column != null)
                element.SetAttribute("Column", condition.Column.Name);
            if (condition.ColumnName != null)
                element.SetAttribute("ColumnName", condition.ColumnName);
            if (condition.Expression != null)
                element.SetAttribute("Expression", condition.Expression);
            if (condition.Name != null)
                element.SetAttribute("Name", condition.Name);
            WriteValue(element, "Value1", condition.Value1);
            WriteValue(element, "Value2", condition.Value2);
            WriteValue(element, "Tag", condition.Tag);
            AppearanceObject appearance = condition.Appearance;
            if (appearance.Options.UseBackColor || appearance.BackColor != Color.Empty)
                element.SetAttribute("BackColor", ColorText(appearance.BackColor));
            if (appearance.Options.UseForeColor || appearance.ForeColor != Color.Empty)
                element.SetAttribute("ForeColor", ColorText(appearance.ForeColor));
            if (appearance.Options.UseFont && appearance.Font != null)
                element.SetAttribute("Font", new FontConverter().ConvertToInvariantString(appearance.Font));
            return element;
        }

        public static StyleFormatCondition ReadCondition(XmlElement element, GridColumnCollection columns)
        {
            StyleFormatCondition condition = new StyleFormatCondition();
            condition.Condition = (FormatConditionEnum)Enum.Parse(typeof(FormatConditionEnum), element.GetAttribute("Condition"));
            condition.ApplyToRow = element.GetAttribute("ApplyToRow") == "true";
            condition.Enabled = element.GetAttribute("Enabled") != "false";
            if (element.HasAttribute("Column"))
                condition.Column = columns[element.GetAttribute("Column")];
            if (element.HasAttribute("ColumnName"))
                condition.ColumnName = element.GetAttribute("ColumnName");
            if (element.HasAttribute("Expression"))
                condition.Expression = element.GetAttribute("Expression");
            if (element.HasAttribute("Name"))
                condition.Name = element.GetAttribute("Name");
            condition.Value1 = ReadValue(element, "Value1");
            condition.Value2 = ReadValue(element, "Value2");
            condition.Tag = ReadValue(element, "Tag");
            if (element.HasAttribute("BackColor"))
            {
                condition.Appearance.BackColor = ReadColor(element.GetAttribute("BackColor"));
                condition.Appearance.Options.UseBackColor = true;
            }
            if (element.HasAttribute("ForeColor"))
            {
                condition.Appearance.ForeColor = ReadColor(element.GetAttribute("ForeColor"));
                condition.Appearance.Options.UseForeColor = true;
            }
            if (element.HasAttribute("Font"))
            {
                condition.Appearance.Font = (Font)new FontConverter().ConvertFromInvariantString(element.GetAttribute("Font"));
                condition.Appearance.Options.UseFont = true;
            }
            return condition;
        }

        // A named colour is written by its name, any other as its ARGB value.
        private static string ColorText(Color color)
        {
            return color.IsNamedColor ? color.Name : color.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        private static Color ReadColor(string text)
        {
            int argb;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb) ? Color.FromArgb(argb) : Color.FromName(text);
        }

        // A value is written with its type, so numbers, dates, booleans, strings and enums come back as they were.
        private static void WriteValue(XmlElement element, string name, object value)
        {
            if (value == null)
                return;
            Type type = value.GetType();
            if (!(type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is DateTime || value is Guid))
                return;
            string text = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            element.SetAttribute(name, text);
            element.SetAttribute(name + "Type", type.AssemblyQualifiedName);
        }

        private static object ReadValue(XmlElement element, string name)
        {
            if (!element.HasAttribute(name))
                return null;
            string text = element.GetAttribute(name);
            Type type = Type.GetType(element.GetAttribute(name + "Type"), false);
            if (type == null)
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(Guid))
                return new Guid(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    /// <summary>The sizes and positions of the parts of a view.</summary>
    public class BaseViewInfo
    {
        public BaseViewInfo(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; private set; }

        public Rectangle Bounds { get; protected set; }

        public virtual void Calc(Graphics g, Rectangle bounds)
        {
            Bounds = bounds;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base.Handler
{
    /// <summary>Handles the mouse for a view.</summary>
    public class BaseViewHandler
    {
        private readonly BaseView _view;

        public BaseViewHandler(BaseView view)
        {
            _view = view;
        }

        protected BaseView BaseView
        {
            get { return _view; }
        }

        protected internal virtual void MouseDown(MouseEventArgs e)
        {
        }

        protected internal virtual Cursor MouseMove(MouseEventArgs e)
        {
            return Cursors.Default;
        }

        protected internal virtual void MouseUp(MouseEventArgs e)
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    [Flags]
    public enum ScrollStyleFlags
    {
        None = 0,
        LiveVertScroll = 1,
        LiveHorzScroll = 2
    }

    public enum DrawFocusRectStyle
    {
        None,
        CellFocus,
        RowFocus,
        RowFullFocus
    }

    public enum GridMultiSelectMode
    {
        RowSelect,
        CellSelect
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;

        public bool ColumnAutoWidth { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public bool RowAutoHeight { get; set; }

        public bool ShowColumnHeaders { get; set; } = true;

        public DefaultBoolean ShowVerticalLines { get; set; } = DefaultBoolean.Default;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;

        public bool AllowGroup { get; set; } = true;

        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;

        public bool EnableFooterMenu { get; set; } = true;

        public bool EnableGroupPanelMenu { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;

        public bool EnableMasterViewMode { get; set; } = true;
    }

    public class GridOptionsSelection : ColumnViewOptionsSelection
    {
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
    {
        public RowObjectCustomDrawEventArgs(GraphicsCache cache, int rowHandle, Rectangle bounds, AppearanceObject appearance)
            : base(cache, bounds, appearance)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }

    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

    public class ColumnHeaderCustomDrawEventArgs : CustomDrawEventArgs
    {
        public ColumnHeaderCustomDrawEventArgs(GraphicsCache cache, GridColumn column, Rectangle bounds, AppearanceObject appearance)
            : base(cache, bounds, appearance)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>Raised before a view's context menu is shown; Allow false keeps it closed.</summary>
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.XtraGrid.Menu.GridMenuType menuType, ContextMenuStrip menu, GridHitInfo hitInfo)
        {
            MenuType = menuType;
            Menu = menu;
            HitInfo = hitInfo;
            Allow = true;
        }

        public DevExpress.XtraGrid.Menu.GridMenuType MenuType { get; private set; }

        public ContextMenuStrip Menu { get; private set; }

        public GridHitInfo HitInfo { get; private set; }

        public bool Allow { get; set; }
    }

    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    public class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs e, int rowHandle)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// A view painting a row of column headers (caption, image and sort glyph of each visible
    /// column, in their visible order), the group panel, and the rows below: group rows with their
    /// value and summaries, data rows with the display text of each cell.
    /// </summary>
    public class GridView : ColumnView
    {
        private readonly GridOptionsView _optionsView = new GridOptionsView();
        private readonly GridOptionsCustomization _optionsCustomization = new GridOptionsCustomization();
        private readonly GridOptionsMenu _optionsMenu = new GridOptionsMenu();
        private readonly GridOptionsDetail _optionsDetail = new GridOptionsDetail();
        private readonly GridGroupSummaryItemCollection _groupSummary = new GridGroupSummaryItemCollection();
        // Read by name through reflection by callers sizing the grid to its rows.
        private DevExpress.XtraGrid.Scrolling.ScrollInfo scrollInfo = new DevExpress.XtraGrid.Scrolling.ScrollInfo();
        private Form _customizationForm;

        public GridView()
        {
            GroupFormat = "{0}: [#image]{1} {2}";
        }

        public GridView(GridControl ownerGrid) : base(ownerGrid)
        {
            GroupFormat = "{0}: [#image]{1} {2}";
        }

        protected override string ViewName
        {
            get { return "GridView"; }
        }

        internal override BaseInfoRegistrator CreateDefaultRegistrator()
        {
            return new GridInfoRegistrator();
        }

        internal override ColumnViewOptionsSelection CreateOptionsSelection()
        {
            return new GridOptionsSelection();
        }

        public GridOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public GridOptionsCustomization OptionsCustomization
        {
            get { return _optionsCustomization; }
        }

        public GridOptionsMenu OptionsMenu
        {
            get { return _optionsMenu; }
        }

        public GridOptionsDetail OptionsDetail
        {
            get { return _optionsDetail; }
        }

        public new GridOptionsSelection OptionsSelection
        {
            get { return (GridOptionsSelection)base.OptionsSelection; }
        }

        public GridGroupSummaryItemCollection GroupSummary
        {
            get { return _groupSummary; }
        }

        /// <summary>The text of a group row: {0} caption, {1} value, {2} summaries.</summary>
        public string GroupFormat { get; set; }

        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

        /// <summary>The height of the header panel; -1 for the height of the font.</summary>
        public int ColumnPanelRowHeight { get; set; } = -1;

        public int RowHeight { get; set; } = -1;

        public ScrollStyleFlags ScrollStyle { get; set; }

        public Form CustomizationForm
        {
            get { return _customizationForm != null && !_customizationForm.IsDisposed ? _customizationForm : null; }
        }

        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;

        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;

        public event EventHandler StartGrouping;

        public event EventHandler EndGrouping;

        public event CustomSummaryExistEventHandler CustomSummaryExists;

        public event CustomSummaryEventHandler CustomSummaryCalculate;

        public event EventHandler ShowCustomizationForm;

        public event EventHandler HideCustomizationForm;

        public event RowClickEventHandler RowClick;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        /// <summary>Shows the column menu of a header: sorting, grouping and the column chooser.</summary>
        internal void ShowColumnMenu(GridHitInfo hitInfo, Point location)
        {
            if (!OptionsMenu.EnableColumnMenu || hitInfo.Column == null || GridControl == null)
                return;
            GridColumn column = hitInfo.Column;
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Sort Ascending", null, (s, e) => column.SortOrder = ColumnSortOrder.Ascending);
            menu.Items.Add("Sort Descending", null, (s, e) => column.SortOrder = ColumnSortOrder.Descending);
            menu.Items.Add("Clear Sorting", null, (s, e) => column.SortOrder = ColumnSortOrder.None);
            if (OptionsCustomization.AllowGroup)
                menu.Items.Add(column.GroupIndex >= 0 ? "UnGroup" : "Group By This Column", null, (s, e) => column.GroupIndex = column.GroupIndex >= 0 ? -1 : GroupCount);
            menu.Items.Add("Column Chooser", null, (s, e) => ShowCustomization());
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(DevExpress.XtraGrid.Menu.GridMenuType.Column, menu, hitInfo);
            if (PopupMenuShowing != null)
                PopupMenuShowing(this, args);
            if (args.Allow)
                menu.Show(GridControl, location);
        }

        public List<GridColumn> GroupedColumns
        {
            get { return GroupedColumnsList(); }
        }

        internal override void OnStartGrouping()
        {
            if (StartGrouping != null)
                StartGrouping(this, EventArgs.Empty);
        }

        internal override void OnEndGrouping()
        {
            if (EndGrouping != null)
                EndGrouping(this, EventArgs.Empty);
        }

        public int GetParentRowHandle(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group != null)
                return group.Parent != null ? group.Parent.Handle : InvalidRowHandle;
            if (!IsDataRow(rowHandle))
                return InvalidRowHandle;
            GroupRow parent = Groups.FirstOrDefault(g => g.ChildGroups.Count == 0 && g.DataRows.Contains(rowHandle));
            return parent != null ? parent.Handle : InvalidRowHandle;
        }

        public int GetChildRowCount(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group == null)
                return 0;
            return group.ChildGroups.Count > 0 ? group.ChildGroups.Count : group.DataRows.Count;
        }

        public int GetChildRowHandle(int rowHandle, int childIndex)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group == null || childIndex < 0)
                return InvalidRowHandle;
            if (group.ChildGroups.Count > 0)
                return childIndex < group.ChildGroups.Count ? group.ChildGroups[childIndex].Handle : InvalidRowHandle;
            return childIndex < group.DataRows.Count ? group.DataRows[childIndex] : InvalidRowHandle;
        }

        public int GetRowLevel(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group != null)
                return group.Level;
            return IsDataRow(rowHandle) ? GroupCount : 0;
        }

        public bool GetRowExpanded(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            return group != null && IsExpanded(group);
        }

        public void SetRowExpanded(int rowHandle, bool expanded)
        {
            SetRowExpanded(rowHandle, expanded, false);
        }

        public void SetRowExpanded(int rowHandle, bool expanded, bool recursive)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group == null)
                return;
            SetExpanded(group, expanded, recursive);
            VisibleRowsChanged();
        }

        public void ExpandGroupRow(int rowHandle)
        {
            ExpandGroupRow(rowHandle, false);
        }

        public void ExpandGroupRow(int rowHandle, bool recursive)
        {
            SetRowExpanded(rowHandle, true, recursive);
        }

        public void CollapseGroupRow(int rowHandle)
        {
            SetRowExpanded(rowHandle, false, false);
        }

        public void ExpandAllGroups()
        {
            foreach (GroupRow group in Groups)
                SetExpanded(group, true, false);
            VisibleRowsChanged();
        }

        public void CollapseAllGroups()
        {
            foreach (GroupRow group in Groups)
                SetExpanded(group, false, false);
            VisibleRowsChanged();
        }

        public object GetGroupRowValue(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            return group != null ? group.Value : null;
        }

        /// <summary>The text of a group row, made with GroupFormat from the column caption, value and summaries.</summary>
        public string GetGroupRowDisplayText(int rowHandle)
        {
            GroupRow group = GetGroup(rowHandle);
            if (group == null)
                return null;
            string value = GetDisplayText(group.Column, group.Value);
            string format = (GroupFormat ?? "{1}").Replace("[#image]", string.Empty);
            return string.Format(CultureInfo.CurrentCulture, format, group.Column.GetCaption(), value, GetGroupSummaryText(group)).Trim();
        }

        private string GetGroupSummaryText(GroupRow group)
        {
            List<string> texts = new List<string>();
            foreach (GridGroupSummaryItem item in _groupSummary)
            {
                if (CustomSummaryExists != null)
                {
                    CustomSummaryExistEventArgs exists = new CustomSummaryExistEventArgs(group.Handle, group.Level, item);
                    CustomSummaryExists(this, exists);
                    if (!exists.Exists)
                        continue;
                }
                List<int> rows = new List<int>();
                CollectDataRows(group, rows);
                object value = CalculateSummary(item, group, rows);
                string format = string.IsNullOrEmpty(item.DisplayFormat) ? "{0}" : item.DisplayFormat;
                try
                {
                    texts.Add(string.Format(CultureInfo.CurrentCulture, format, value));
                }
                catch (FormatException)
                {
                    texts.Add(Convert.ToString(value, CultureInfo.CurrentCulture));
                }
            }
            return string.Join(" ", texts);
        }

        private static void CollectDataRows(GroupRow group, List<int> rows)
        {
            rows.AddRange(group.DataRows);
            foreach (GroupRow child in group.ChildGroups)
                CollectDataRows(child, rows);
        }

        private object CalculateSummary(GridGroupSummaryItem item, GroupRow group, List<int> rows)
        {
            GridColumn column = Columns.ColumnByFieldName(item.FieldName);
            switch (item.SummaryType)
            {
                case SummaryItemType.Count:
                    return rows.Count;
                case SummaryItemType.Sum:
                    return rows.Sum(r => Convert.ToDecimal(GetRowCellValue(r, column) ?? 0m, CultureInfo.InvariantCulture));
                case SummaryItemType.Min:
                    return rows.Select(r => GetRowCellValue(r, column)).OrderBy(v => v, Comparer<object>.Create(ValueComparer.Compare)).FirstOrDefault();
                case SummaryItemType.Max:
                    return rows.Select(r => GetRowCellValue(r, column)).OrderBy(v => v, Comparer<object>.Create(ValueComparer.Compare)).LastOrDefault();
                case SummaryItemType.Average:
                    return rows.Count == 0 ? 0m : rows.Average(r => Convert.ToDecimal(GetRowCellValue(r, column) ?? 0m, CultureInfo.InvariantCulture));
                case SummaryItemType.Custom:
                    if (CustomSummaryCalculate == null)
                        return null;
                    CustomSummaryEventArgs args = new CustomSummaryEventArgs(CustomSummaryProcess.Start, item, group.Handle, group.Level, null);
                    CustomSummaryCalculate(this, args);
                    foreach (int row in rows)
                    {
                        CustomSummaryEventArgs calculate = new CustomSummaryEventArgs(CustomSummaryProcess.Calculate, item, row, group.Level, GetRowCellValue(row, column));
                        calculate.TotalValue = args.TotalValue;
                        CustomSummaryCalculate(this, calculate);
                        args.TotalValue = calculate.TotalValue;
                    }
                    CustomSummaryEventArgs finalize = new CustomSummaryEventArgs(CustomSummaryProcess.Finalize, item, group.Handle, group.Level, null);
                    finalize.TotalValue = args.TotalValue;
                    CustomSummaryCalculate(this, finalize);
                    return finalize.TotalValue;
                default:
                    return null;
            }
        }

        /// <summary>Returns the column whose header contains x, or null.</summary>
        public GridColumn GetColumnAt(int x, out Rectangle bounds)
        {
            int left = 0;
            GridViewInfo info = (GridViewInfo)GetViewInfo();
            Rectangle header = info.ColumnPanelBounds;
            foreach (GridColumn column in GetVisibleColumns())
            {
                if (x >= left && x < left + column.Width)
                {
                    bounds = new Rectangle(left, header.Top, column.Width, header.Height);
                    return column;
                }
                left += column.Width;
            }
            bounds = Rectangle.Empty;
            return null;
        }

        /// <summary>What is at a point of the view: the group panel, a column header, a group row or a cell.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo hitInfo = new GridHitInfo();
            hitInfo.HitPoint = point;
            GridViewInfo info = (GridViewInfo)GetViewInfo();
            info.Calc(null, GridControl != null ? GridControl.ClientRectangle : info.Bounds);
            if (info.ViewRects.GroupPanel.Contains(point))
            {
                hitInfo.HitTest = GridHitTest.GroupPanel;
                return hitInfo;
            }
            Rectangle bounds;
            if (info.ColumnPanelBounds.Contains(point))
            {
                hitInfo.Column = GetColumnAt(point.X, out bounds);
                hitInfo.HitTest = hitInfo.Column != null ? GridHitTest.Column : GridHitTest.ColumnPanel;
                return hitInfo;
            }
            int rowHandle = info.GetRowAt(point.Y);
            if (rowHandle == InvalidRowHandle)
            {
                hitInfo.HitTest = GridHitTest.EmptyRow;
                return hitInfo;
            }
            hitInfo.RowHandle = rowHandle;
            if (IsGroupRow(rowHandle))
            {
                hitInfo.HitTest = GridHitTest.RowGroupButton;
                return hitInfo;
            }
            hitInfo.Column = GetColumnAt(point.X, out bounds);
            hitInfo.HitTest = hitInfo.Column != null ? GridHitTest.RowCell : GridHitTest.Row;
            return hitInfo;
        }

        /// <summary>Opens a window listing the columns, where the user shows or hides them.</summary>
        public void ShowCustomization()
        {
            if (_customizationForm != null && !_customizationForm.IsDisposed)
            {
                _customizationForm.Activate();
                return;
            }
            Form form = new Form();
            form.Text = DevExpress.XtraGrid.Localization.GridLocalizer.Active.GetLocalizedString(DevExpress.XtraGrid.Localization.GridStringId.CustomizationCaption);
            form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            form.ShowInTaskbar = false;
            form.Size = new Size(200, 260);
            CheckedListBox list = new CheckedListBox();
            list.Dock = DockStyle.Fill;
            list.CheckOnClick = true;
            foreach (GridColumn column in Columns)
            {
                if (column.OptionsColumn.ShowInCustomizationForm)
                    list.Items.Add(column, column.Visible);
            }
            list.ItemCheck += delegate (object sender, System.Windows.Forms.ItemCheckEventArgs e)
            {
                GridColumn column = (GridColumn)list.Items[e.Index];
                column.Visible = e.NewValue == CheckState.Checked;
                RaiseColumnWidthChanged(column);
            };
            form.Controls.Add(list);
            form.FormClosed += delegate
            {
                if (HideCustomizationForm != null)
                    HideCustomizationForm(this, EventArgs.Empty);
            };
            _customizationForm = form;
            if (ShowCustomizationForm != null)
                ShowCustomizationForm(this, EventArgs.Empty);
            form.Show(GridControl != null ? GridControl.FindForm() : null);
        }

        public void ColumnsCustomization()
        {
            ShowCustomization();
        }

        public void ColumnsCustomization(Point showPoint)
        {
            ShowCustomization();
            if (_customizationForm != null)
            {
                _customizationForm.StartPosition = FormStartPosition.Manual;
                _customizationForm.Location = showPoint;
            }
        }

        public void DestroyCustomization()
        {
            if (_customizationForm != null)
                _customizationForm.Close();
        }

        internal override void SaveViewOptions(XmlElement root)
        {
            XmlElement options = root.OwnerDocument.CreateElement("OptionsView");
            options.SetAttribute("ShowGroupPanel", OptionsView.ShowGroupPanel ? "true" : "false");
            root.AppendChild(options);
        }

        internal override void RestoreViewOptions(XmlElement root)
        {
            XmlElement options = root.SelectSingleNode("OptionsView") as XmlElement;
            if (options != null && options.HasAttribute("ShowGroupPanel"))
                OptionsView.ShowGroupPanel = options.GetAttribute("ShowGroupPanel") == "true";
        }

        internal void RaiseRowClick(RowClickEventArgs e)
        {
            if (RowClick != null)
                RowClick(this, e);
        }

        internal override void ViewKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
                MoveNext();
            else if (e.KeyCode == Keys.Up)
                MovePrev();
            else
                return;
            if (!e.Shift || !OptionsSelection.MultiSelect)
                ClearSelection();
            SelectRow(FocusedRowHandle);
            e.Handled = true;
        }

        internal override void Paint(Graphics g, Rectangle bounds)
        {
            GridViewInfo info = (GridViewInfo)GetViewInfo();
            info.Calc(g, bounds);
            Font font = GridControl.Font;
            ImageCollection images = Images as ImageCollection;
            using (GraphicsCache cache = new GraphicsCache(g))
            {
                if (!info.ViewRects.GroupPanel.IsEmpty)
                {
                    g.FillRectangle(SystemBrushes.ControlDark, info.ViewRects.GroupPanel);
                    string text = GroupCount == 0 ? DevExpress.XtraGrid.Localization.GridLocalizer.Active.GetLocalizedString(DevExpress.XtraGrid.Localization.GridStringId.GridGroupPanelText) : string.Join("  >  ", GroupedColumns.Select(c => c.GetCaption()));
                    using (Brush brush = new SolidBrush(SystemColors.ControlLightLight))
                        g.DrawString(text, font, brush, Rectangle.Inflate(info.ViewRects.GroupPanel, -4, -4));
                }

                int left = bounds.Left;
                Rectangle header = info.ColumnPanelBounds;
                foreach (GridColumn column in GetVisibleColumns())
                {
                    Rectangle cell = new Rectangle(left, header.Top, column.Width, header.Height);
                    left += column.Width;
                    if (cell.Width <= 0 || header.Height <= 0)
                        continue;
                    if (CustomDrawColumnHeader != null)
                    {
                        ColumnHeaderCustomDrawEventArgs args = new ColumnHeaderCustomDrawEventArgs(cache, column, cell, column.AppearanceHeader);
                        CustomDrawColumnHeader(this, args);
                        if (args.Handled)
                            continue;
                    }
                    using (Brush back = new SolidBrush(GridControl.BackColor))
                        g.FillRectangle(back, cell);
                    g.DrawRectangle(SystemPens.ControlDark, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                    Rectangle text = Rectangle.Inflate(cell, -3, -1);
                    if (column.SortOrder != ColumnSortOrder.None && text.Width > 12)
                    {
                        int cx = text.Right - 5;
                        int cy = text.Top + text.Height / 2;
                        Point[] glyph = column.SortOrder == ColumnSortOrder.Ascending
                            ? new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
                            : new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
                        g.FillPolygon(SystemBrushes.ControlDark, glyph);
                        text.Width -= 12;
                    }
                    Image image = column.Image;
                    if (image == null && images != null && column.ImageIndex >= 0 && column.ImageIndex < images.Images.Count)
                        image = images.Images[column.ImageIndex];
                    if (image != null)
                    {
                        int x = column.ImageAlignment == StringAlignment.Center ? text.X + (text.Width - image.Width) / 2
                            : column.ImageAlignment == StringAlignment.Far ? text.Right - image.Width : text.X;
                        g.DrawImage(image, x, text.Y + (text.Height - image.Height) / 2, image.Width, image.Height);
                        continue;
                    }
                    using (StringFormat format = column.AppearanceHeader.TextOptions.GetStringFormat())
                    using (Brush fore = new SolidBrush(GridControl.ForeColor))
                        g.DrawString(column.GetCaption(), font, fore, text, format);
                }

                foreach (KeyValuePair<int, Rectangle> row in info.RowBounds)
                    PaintRow(cache, row.Key, row.Value, font);
            }
        }

        private void PaintRow(GraphicsCache cache, int rowHandle, Rectangle bounds, Font font)
        {
            Graphics g = cache.Graphics;
            bool selected = IsRowSelected(rowHandle) && FocusRectStyle != DrawFocusRectStyle.None;
            if (IsGroupRow(rowHandle))
            {
                AppearanceObject appearance = new AppearanceObject();
                if (CustomDrawGroupRow != null)
                {
                    RowObjectCustomDrawEventArgs args = new RowObjectCustomDrawEventArgs(cache, rowHandle, bounds, appearance);
                    CustomDrawGroupRow(this, args);
                    if (args.Handled)
                        return;
                }
                g.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Control, bounds);
                int indent = GetRowLevel(rowHandle) * 16;
                string glyph = GetRowExpanded(rowHandle) ? "\u25BC " : "\u25B6 ";
                g.DrawString(glyph + GetGroupRowDisplayText(rowHandle), font, selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText, bounds.X + indent + 2, bounds.Y + 2);
                return;
            }
            int left = bounds.Left + GroupCount * 16;
            foreach (GridColumn column in GetVisibleColumns())
            {
                Rectangle cell = new Rectangle(left, bounds.Top, column.Width, bounds.Height);
                left += column.Width;
                if (cell.Width <= 0)
                    continue;
                object value = GetRowCellValue(rowHandle, column);
                AppearanceObject appearance = GetCellAppearance(rowHandle, column);
                if (appearance.Font == null)
                    appearance.Font = font;
                RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(cache, cell, appearance, rowHandle, column, value, GetDisplayText(column, value));
                if (CustomDrawCell != null)
                {
                    CustomDrawCell(this, args);
                    if (args.Handled)
                        continue;
                }
                Color back = selected ? SystemColors.Highlight : (appearance.BackColor.IsEmpty ? GridControl.BackColor : appearance.BackColor);
                Color fore = selected ? SystemColors.HighlightText : (appearance.ForeColor.IsEmpty ? GridControl.ForeColor : appearance.ForeColor);
                using (Brush brush = new SolidBrush(back))
                    g.FillRectangle(brush, cell);
                if (value is Image)
                {
                    Image image = (Image)value;
                    g.DrawImage(image, cell.X + 2, cell.Y + (cell.Height - Math.Min(image.Height, cell.Height)) / 2, Math.Min(image.Width, cell.Width), Math.Min(image.Height, cell.Height));
                }
                else if (value is bool)
                {
                    ControlPaint.DrawCheckBox(g, cell.X + 3, cell.Y + (cell.Height - 13) / 2, 13, 13, (bool)value ? ButtonState.Checked : ButtonState.Normal);
                }
                else
                {
                    using (Brush brush = new SolidBrush(fore))
                    using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, LineAlignment = StringAlignment.Center })
                        g.DrawString(args.DisplayText, appearance.Font ?? font, brush, Rectangle.Inflate(cell, -3, 0), format);
                }
                if (OptionsView.ShowVerticalLines != DefaultBoolean.False)
                    g.DrawLine(SystemPens.ControlLight, cell.Right - 1, cell.Top, cell.Right - 1, cell.Bottom);
            }
            g.DrawLine(SystemPens.ControlLight, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            if (rowHandle == FocusedRowHandle && FocusRectStyle != DrawFocusRectStyle.None && GridControl.Focused)
                ControlPaint.DrawFocusRectangle(g, bounds);
        }
    }

    namespace ViewInfo
    {
        public enum GridHitTest
        {
            None,
            Column,
            ColumnEdge,
            ColumnPanel,
            GroupPanel,
            GroupPanelColumn,
            Row,
            RowCell,
            RowIndicator,
            RowGroupButton,
            RowPreview,
            EmptyRow,
            VScrollBar,
            HScrollBar,
            Footer
        }

        /// <summary>What is at a point of a grid view: the column whose header is there, or the row and cell.</summary>
        public class GridHitInfo
        {
            public GridHitInfo()
            {
                RowHandle = BaseView.InvalidRowHandle;
            }

            public GridColumn Column { get; set; }

            public GridHitTest HitTest { get; set; }

            public int RowHandle { get; set; }

            public Point HitPoint { get; set; }

            public bool InColumn
            {
                get { return Column != null && (HitTest == GridHitTest.Column || HitTest == GridHitTest.None); }
            }

            public bool InColumnPanel
            {
                get { return HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnPanel; }
            }

            public bool InRow
            {
                get { return HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowGroupButton; }
            }

            public bool InRowCell
            {
                get { return HitTest == GridHitTest.RowCell; }
            }

            public bool InGroupRow
            {
                get { return HitTest == GridHitTest.RowGroupButton; }
            }

            public bool InGroupPanel
            {
                get { return HitTest == GridHitTest.GroupPanel; }
            }

            public bool IsValid
            {
                get { return HitTest != GridHitTest.None; }
            }
        }

        /// <summary>A cell on screen: its row, column and bounds.</summary>
        public class GridCellInfo
        {
            public GridCellInfo(int rowHandle, GridColumn column, Rectangle bounds)
            {
                RowHandle = rowHandle;
                Column = column;
                Bounds = bounds;
            }

            public int RowHandle { get; private set; }

            public GridColumn Column { get; private set; }

            public Rectangle Bounds { get; private set; }
        }

        /// <summary>The rectangles of the view's parts.</summary>
        public class GridViewRects
        {
            public Rectangle GroupPanel { get; set; }

            public Rectangle ColumnPanel { get; set; }

            public Rectangle Rows { get; set; }
        }

        /// <summary>
        /// The layout of a grid view: group panel, column header panel and the rows shown from
        /// the top row down to the bottom of the view.
        /// </summary>
        public class GridViewInfo : BaseViewInfo
        {
            private readonly GridViewRects _viewRects = new GridViewRects();
            private readonly List<KeyValuePair<int, Rectangle>> _rowBounds = new List<KeyValuePair<int, Rectangle>>();

            public GridViewInfo(GridView view) : base(view)
            {
            }

            public new GridView View
            {
                get { return (GridView)base.View; }
            }

            public GridViewRects ViewRects
            {
                get { return _viewRects; }
            }

            internal Rectangle ColumnPanelBounds
            {
                get
                {
                    if (_viewRects.ColumnPanel.IsEmpty && Bounds.IsEmpty)
                        Calc(null, View.GridControl != null ? View.GridControl.ClientRectangle : Rectangle.Empty);
                    return _viewRects.ColumnPanel;
                }
            }

            internal List<KeyValuePair<int, Rectangle>> RowBounds
            {
                get { return _rowBounds; }
            }

            internal int FontHeight
            {
                get { return (View.GridControl != null ? View.GridControl.Font : Control.DefaultFont).Height; }
            }

            internal int HeaderHeight
            {
                get { return View.ColumnPanelRowHeight > 0 ? View.ColumnPanelRowHeight : FontHeight + 8; }
            }

            internal int RowHeight
            {
                get { return View.RowHeight > 0 ? View.RowHeight : FontHeight + 6; }
            }

            internal int GroupPanelHeight
            {
                get { return View.OptionsView.ShowGroupPanel ? FontHeight + 16 : 0; }
            }

            public override void Calc(Graphics g, Rectangle bounds)
            {
                base.Calc(g, bounds);
                int top = bounds.Top;
                _viewRects.GroupPanel = GroupPanelHeight > 0 ? new Rectangle(bounds.Left, top, bounds.Width, GroupPanelHeight) : Rectangle.Empty;
                top += GroupPanelHeight;
                int headerHeight = View.OptionsView.ShowColumnHeaders ? HeaderHeight : 0;
                _viewRects.ColumnPanel = new Rectangle(bounds.Left, top, bounds.Width, headerHeight);
                top += headerHeight;
                _viewRects.Rows = new Rectangle(bounds.Left, top, bounds.Width, Math.Max(0, bounds.Bottom - top));
                _rowBounds.Clear();
                int rowHeight = RowHeight;
                for (int i = View.TopRowIndex; i < View.RowCount && top < bounds.Bottom; i++)
                {
                    _rowBounds.Add(new KeyValuePair<int, Rectangle>(View.GetVisibleRowHandle(i), new Rectangle(bounds.Left, top, bounds.Width, rowHeight)));
                    top += rowHeight;
                }
                ((DevExpress.XtraGrid.Scrolling.ScrollInfo)typeof(GridView).GetField("scrollInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(View)).HScrollVisible =
                    View.HorzScrollVisibility != ScrollVisibility.Never && !View.OptionsView.ColumnAutoWidth && View.GetVisibleColumns().Sum(c => c.Width) > bounds.Width;
            }

            internal int GetRowAt(int y)
            {
                foreach (KeyValuePair<int, Rectangle> row in _rowBounds)
                {
                    if (y >= row.Value.Top && y < row.Value.Bottom)
                        return row.Key;
                }
                return BaseView.InvalidRowHandle;
            }

            /// <summary>The height the view needs to show all its rows, at most the height of the bounds.</summary>
            public int CalcRealViewHeight(Rectangle viewRect)
            {
                int height = GroupPanelHeight + (View.OptionsView.ShowColumnHeaders ? HeaderHeight : 0) + View.RowCount * RowHeight + 2;
                return viewRect.Height >= 0 ? Math.Min(height, viewRect.Height) : height;
            }

            /// <summary>The cell of the row and column shown on screen, or null.</summary>
            public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column)
            {
                if (View.GridControl != null)
                    Calc(null, View.GridControl.ClientRectangle);
                foreach (KeyValuePair<int, Rectangle> row in _rowBounds)
                {
                    if (row.Key != rowHandle)
                        continue;
                    int left = row.Value.Left + View.GroupCount * 16;
                    foreach (GridColumn visible in View.GetVisibleColumns())
                    {
                        if (visible == column)
                            return new GridCellInfo(rowHandle, column, new Rectangle(left, row.Value.Top, column.Width, row.Value.Height));
                        left += visible.Width;
                    }
                }
                return null;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
    /// <summary>
    /// The mouse handler of a grid view: dragging the right edge of a header resizes its column,
    /// a click on a header sorts by its column, a click on a row focuses and selects it (Ctrl adds
    /// to the selection), a click on a group row expands or collapses it.
    /// </summary>
    public class GridHandler : BaseViewHandler
    {
        private const int ResizeMargin = 3;
        private GridColumn _resizing;
        private int _resizeStartX;
        private int _resizeStartWidth;

        public GridHandler(GridView gridView) : base(gridView)
        {
        }

        public GridView View
        {
            get { return (GridView)BaseView; }
        }

        private bool InHeader(int y)
        {
            GridViewInfo info = (GridViewInfo)View.GetViewInfo();
            Rectangle header = info.ColumnPanelBounds;
            return y >= header.Top && y < header.Bottom;
        }

        // The column whose right edge is at x, or null.
        private GridColumn GetResizeColumn(int x)
        {
            int right = 0;
            foreach (GridColumn column in View.GetVisibleColumns())
            {
                right += column.Width;
                if (Math.Abs(x - right) <= ResizeMargin)
                    return column;
            }
            return null;
        }

        protected internal override void MouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && InHeader(e.Y))
                View.ShowColumnMenu(View.CalcHitInfo(e.Location), e.Location);
            if (e.Button != MouseButtons.Left)
                return;
            if (InHeader(e.Y))
            {
                _resizing = GetResizeColumn(e.X);
                if (_resizing != null)
                {
                    _resizeStartX = e.X;
                    _resizeStartWidth = _resizing.Width;
                    return;
                }
                Rectangle bounds;
                GridColumn column = View.GetColumnAt(e.X, out bounds);
                if (column != null)
                    DoMouseSortColumn(column, Control.ModifierKeys);
                return;
            }
            GridHitInfo hitInfo = View.CalcHitInfo(e.Location);
            if (!hitInfo.InRow)
                return;
            if (hitInfo.InGroupRow)
                View.SetRowExpanded(hitInfo.RowHandle, !View.GetRowExpanded(hitInfo.RowHandle));
            bool add = (Control.ModifierKeys & Keys.Control) != 0 && View.OptionsSelection.MultiSelect;
            if (!add)
                View.ClearSelection();
            if (add && View.IsRowSelected(hitInfo.RowHandle))
                View.UnselectRow(hitInfo.RowHandle);
            else
                View.SelectRow(hitInfo.RowHandle);
            View.FocusedRowHandle = hitInfo.RowHandle;
            if (hitInfo.Column != null)
                View.FocusedColumn = hitInfo.Column;
            View.RaiseRowClick(new RowClickEventArgs(e, hitInfo.RowHandle));
        }

        protected internal override Cursor MouseMove(MouseEventArgs e)
        {
            if (_resizing != null)
            {
                _resizing.Width = Math.Max(4, _resizeStartWidth + e.X - _resizeStartX);
                return Cursors.VSplit;
            }
            return InHeader(e.Y) && GetResizeColumn(e.X) != null ? Cursors.VSplit : Cursors.Default;
        }

        protected internal override void MouseUp(MouseEventArgs e)
        {
            if (_resizing != null)
            {
                GridColumn column = _resizing;
                _resizing = null;
                if (column.Width != _resizeStartWidth)
                    View.RaiseColumnWidthChanged(column);
            }
        }

        /// <summary>Sorts by the clicked column: ascending, then descending on the next click.</summary>
        protected virtual void DoMouseSortColumn(GridColumn column, Keys key)
        {
            if (column.OptionsColumn.AllowSort == DefaultBoolean.False)
                return;
            ColumnSortOrder order = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            if ((key & Keys.Control) == 0)
                View.ClearSorting();
            column.SortOrder = order;
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    /// <summary>A band: a header over a group of columns.</summary>
    public class GridBand
    {
        private readonly GridBandColumnCollection _columns;

        public GridBand()
        {
            _columns = new GridBandColumnCollection(this);
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; } = true;

        public int Width { get; set; } = 75;

        internal BandedGridView View { get; set; }

        public GridBandColumnCollection Columns
        {
            get { return _columns; }
        }
    }

    /// <summary>The columns of a band. Adding a column puts it into the band's view too.</summary>
    public class GridBandColumnCollection : CollectionBase
    {
        private readonly GridBand _band;

        public GridBandColumnCollection(GridBand band)
        {
            _band = band;
        }

        public BandedGridColumn this[int index]
        {
            get { return (BandedGridColumn)List[index]; }
        }

        public void Add(BandedGridColumn column)
        {
            List.Add(column);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            BandedGridColumn column = (BandedGridColumn)value;
            if (column.OwnerBand != null && column.OwnerBand != _band)
                column.OwnerBand.Columns.List.Remove(column);
            column.OwnerBand = _band;
            if (_band.View != null && !_band.View.Columns.Contains(column))
                _band.View.Columns.Add(column);
        }
    }

    public class GridBandCollection : CollectionBase
    {
        private readonly BandedGridView _view;

        public GridBandCollection(BandedGridView view)
        {
            _view = view;
        }

        public GridBand this[int index]
        {
            get { return (GridBand)List[index]; }
        }

        /// <summary>The band with the name, or null.</summary>
        public GridBand this[string name]
        {
            get { return InnerList.Cast<GridBand>().FirstOrDefault(b => b.Name == name); }
        }

        public GridBand Add(GridBand band)
        {
            List.Add(band);
            return band;
        }

        protected override void OnInsertComplete(int index, object value)
        {
            GridBand band = (GridBand)value;
            band.View = _view;
            foreach (BandedGridColumn column in band.Columns)
            {
                if (!_view.Columns.Contains(column))
                    _view.Columns.Add(column);
            }
        }
    }

    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }

        public int RowIndex { get; set; }

        public int ColVIndex { get; set; }
    }

    public class BandedGridOptionsView : GridOptionsView
    {
        public int BandColumnsPerBand { get; set; }

        public bool ShowBands { get; set; } = true;
    }

    public class BandedGridOptionsCustomization : GridOptionsCustomization
    {
        public bool AllowChangeColumnParent { get; set; }

        public bool AllowBandMoving { get; set; } = true;
    }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        public BandedGridColumnCollection(ColumnView view) : base(view)
        {
        }

        public new BandedGridColumn this[int index]
        {
            get { return (BandedGridColumn)base[index]; }
        }

        public new BandedGridColumn this[string name]
        {
            get { return base[name] as BandedGridColumn; }
        }

        protected override GridColumn CreateColumn()
        {
            return new BandedGridColumn();
        }
    }

    /// <summary>A grid view whose columns sit under bands.</summary>
    public class BandedGridView : GridView
    {
        private readonly GridBandCollection _bands;
        private readonly BandedGridOptionsView _optionsView = new BandedGridOptionsView();
        private readonly BandedGridOptionsCustomization _optionsCustomization = new BandedGridOptionsCustomization();

        public BandedGridView()
        {
            _bands = new GridBandCollection(this);
        }

        public BandedGridView(GridControl ownerGrid) : base(ownerGrid)
        {
            _bands = new GridBandCollection(this);
        }

        protected override string ViewName
        {
            get { return "BandedGridView"; }
        }

        protected override GridColumnCollection CreateColumnCollection()
        {
            return new BandedGridColumnCollection(this);
        }

        public new BandedGridColumnCollection Columns
        {
            get { return (BandedGridColumnCollection)base.Columns; }
        }

        public GridBandCollection Bands
        {
            get { return _bands; }
        }

        public new BandedGridOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public new BandedGridOptionsCustomization OptionsCustomization
        {
            get { return _optionsCustomization; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    public enum LayoutViewMode { SingleRecord, Row, Column, MultiRow, MultiColumn, Carousel }

    public enum ScrollBarOrientation { Default, Horizontal, Vertical }

    public enum SortFilterButtonShowMode { Default, Nowhere, Both, InFieldValue, InFieldCaption }

    /// <summary>A card field: the layout item showing a column's value on a card.</summary>
    public class LayoutViewField : DevExpress.XtraLayout.LayoutControlItem
    {
        private readonly AppearanceObject _appearanceItemCaption = new AppearanceObject();
        private readonly LayoutViewFieldOptionsToolTip _optionsToolTip = new LayoutViewFieldOptionsToolTip();

        public string FieldName { get; set; }

        public int EditorPreferredWidth { get; set; }

        /// <summary>Where the field sits on the card, relative to the card's content area.</summary>
        public Point Location { get; set; }

        public Size Size { get; set; }

        public bool AllowHotTrack { get; set; } = true;

        public AppearanceObject AppearanceItemCaption
        {
            get { return _appearanceItemCaption; }
        }

        public LayoutViewFieldOptionsToolTip OptionsToolTip
        {
            get { return _optionsToolTip; }
        }
    }

    public class LayoutViewFieldOptionsToolTip
    {
        public bool EnableIconToolTip { get; set; } = true;

        public string ToolTip { get; set; }
    }

    public class OptionsItemText
    {
        public int TextToControlDistance { get; set; }
    }

    /// <summary>A card: the items (fields) laid out on it and, for a shown card, its row and background.</summary>
    public class LayoutViewCard
    {
        private readonly List<DevExpress.XtraLayout.BaseLayoutItem> _items = new List<DevExpress.XtraLayout.BaseLayoutItem>();
        private readonly OptionsItemText _optionsItemText = new OptionsItemText();

        public List<DevExpress.XtraLayout.BaseLayoutItem> Items
        {
            get { return _items; }
        }

        public OptionsItemText OptionsItemText
        {
            get { return _optionsItemText; }
        }

        public DevExpress.XtraLayout.Utils.GroupElementLocation ExpandButtonLocation { get; set; }

        public bool GroupBordersVisible { get; set; } = true;

        public DevExpress.XtraLayout.Utils.Padding Padding { get; set; }

        public DevExpress.XtraLayout.Utils.Padding Spacing { get; set; }

        public string Text { get; set; }

        public int RowHandle { get; set; } = BaseView.InvalidRowHandle;

        public Image BackgroundImage { get; set; }

        public ImageLayout BackgroundImageLayout { get; set; }

        public bool BackgroundImageVisible { get; set; }

        public bool Expanded { get; set; } = true;

        public Rectangle Bounds { get; set; }
    }

    public class LayoutViewOptionsMultiRecordMode
    {
        public ScrollBarOrientation MultiColumnScrollBarOrientation { get; set; }

        public ScrollBarOrientation MultiRowScrollBarOrientation { get; set; }

        public bool StretchCardToViewWidth { get; set; }

        public int MaxCardColumns { get; set; }

        public int MaxCardRows { get; set; }
    }

    public class LayoutViewOptionsView
    {
        public ContentAlignment ContentAlignment { get; set; }

        public bool ShowCardCaption { get; set; } = true;

        public bool ShowHeaderPanel { get; set; } = true;

        public bool ShowCardExpandButton { get; set; } = true;

        public bool ShowCardFieldBorders { get; set; }

        public LayoutViewMode ViewMode { get; set; } = LayoutViewMode.SingleRecord;
    }

    public class LayoutViewAppearances
    {
        private readonly AppearanceObject _cardCaption = new AppearanceObject();
        private readonly AppearanceObject _fieldValue = new AppearanceObject();

        public AppearanceObject CardCaption
        {
            get { return _cardCaption; }
        }

        public AppearanceObject FieldValue
        {
            get { return _fieldValue; }
        }
    }

    /// <summary>
    /// A card view: one card per data row, laid out from the template card, in rows of cards
    /// wrapping at the view's width. Each card shows its caption and its fields' values.
    /// </summary>
    public class LayoutView : ColumnView
    {
        private readonly LayoutViewOptionsMultiRecordMode _optionsMultiRecordMode = new LayoutViewOptionsMultiRecordMode();
        private readonly LayoutViewOptionsView _optionsView = new LayoutViewOptionsView();
        private readonly LayoutViewAppearances _appearance = new LayoutViewAppearances();
        private readonly HashSet<int> _collapsedCards = new HashSet<int>();
        private LayoutViewCard _templateCard = new LayoutViewCard();

        public LayoutView()
        {
        }

        public LayoutView(GridControl grid) : base(grid)
        {
        }

        protected override string ViewName
        {
            get { return "LayoutView"; }
        }

        internal override BaseInfoRegistrator CreateDefaultRegistrator()
        {
            return new DevExpress.XtraGrid.Registrator.LayoutViewInfoRegistrator();
        }

        protected override GridColumnCollection CreateColumnCollection()
        {
            return new LayoutViewColumnCollection(this);
        }

        public new LayoutViewColumnCollection Columns
        {
            get { return (LayoutViewColumnCollection)base.Columns; }
        }

        public LayoutViewOptionsMultiRecordMode OptionsMultiRecordMode
        {
            get { return _optionsMultiRecordMode; }
        }

        public LayoutViewOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public LayoutViewAppearances Appearance
        {
            get { return _appearance; }
        }

        public LayoutViewCard TemplateCard
        {
            get { return _templateCard; }
            set
            {
                _templateCard = value ?? new LayoutViewCard();
                Invalidate();
            }
        }

        public int CardHorzInterval { get; set; } = 2;

        public int CardVertInterval { get; set; } = 2;

        public Size CardMinSize { get; set; } = new Size(200, 20);

        public new DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo ViewInfo
        {
            get
            {
                DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo info = (DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo)GetViewInfo();
                info.Calc(null, GridControl != null ? GridControl.ClientRectangle : new Rectangle(0, 0, 800, 600));
                return info;
            }
        }

        public event DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardCaptionEventHandler CustomDrawCardCaption;

        public event DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomCardLayoutEventHandler CustomCardLayout;

        public event DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCardCaptionImageEventHandler CustomCardCaptionImage;

        public event RowCellCustomDrawEventHandler CustomDrawCardFieldValue;

        public event DevExpress.XtraGrid.Views.Layout.Events.LayoutViewFieldValueStyleEventHandler CustomFieldValueStyle;

        /// <summary>The caption of a card: "Record N of M" unless overridden.</summary>
        public virtual string GetCardCaption(int rowHandle)
        {
            if (!IsDataRow(rowHandle))
                return string.Empty;
            return string.Format(CultureInfo.CurrentCulture, "Record {0} of {1}", rowHandle + 1, DataRowCount);
        }

        public bool GetCardCollapsed(int rowHandle)
        {
            return _collapsedCards.Contains(rowHandle);
        }

        public void ExpandCard(int rowHandle)
        {
            if (_collapsedCards.Remove(rowHandle))
                Invalidate();
        }

        public void CollapseCard(int rowHandle)
        {
            if (IsDataRow(rowHandle) && _collapsedCards.Add(rowHandle))
                Invalidate();
        }

        /// <summary>What is at a point of the view: a card, and the field of a column on it.</summary>
        public DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitInfo CalcHitInfo(Point point)
        {
            DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitInfo hitInfo = new DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitInfo();
            foreach (LayoutViewCard card in ViewInfo.VisibleCards)
            {
                if (!card.Bounds.Contains(point))
                    continue;
                hitInfo.RowHandle = card.RowHandle;
                hitInfo.HitTest = DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitTest.Card;
                int captionHeight = OptionsView.ShowCardCaption ? CaptionHeight : 0;
                if (point.Y < card.Bounds.Top + captionHeight)
                {
                    hitInfo.HitTest = DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitTest.CardCaption;
                    return hitInfo;
                }
                foreach (KeyValuePair<LayoutViewColumn, Rectangle> field in GetFieldBounds(card))
                {
                    if (field.Value.Contains(point))
                    {
                        hitInfo.Column = field.Key;
                        hitInfo.HitTest = DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitTest.FieldValue;
                    }
                }
                return hitInfo;
            }
            return hitInfo;
        }

        internal int CaptionHeight
        {
            get { return (GridControl != null ? GridControl.Font : Control.DefaultFont).Height + 6; }
        }

        /// <summary>Where the fields of the visible columns are on a card.</summary>
        internal List<KeyValuePair<LayoutViewColumn, Rectangle>> GetFieldBounds(LayoutViewCard card)
        {
            List<KeyValuePair<LayoutViewColumn, Rectangle>> result = new List<KeyValuePair<LayoutViewColumn, Rectangle>>();
            int top = card.Bounds.Top + (OptionsView.ShowCardCaption ? CaptionHeight : 0);
            int fieldHeight = (GridControl != null ? GridControl.Font : Control.DefaultFont).Height + 4;
            int y = top;
            foreach (LayoutViewColumn column in Columns.Cast<GridColumn>().OfType<LayoutViewColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                LayoutViewField field = column.LayoutViewField;
                Rectangle bounds;
                if (field != null && _templateCard.Items.Contains(field) && field.Size.Height > 0)
                    bounds = new Rectangle(card.Bounds.Left + field.Location.X, top + field.Location.Y, Math.Min(field.Size.Width, card.Bounds.Width), field.Size.Height);
                else
                {
                    bounds = new Rectangle(card.Bounds.Left, y, card.Bounds.Width, fieldHeight);
                    y += fieldHeight;
                }
                result.Add(new KeyValuePair<LayoutViewColumn, Rectangle>(column, bounds));
            }
            return result;
        }

        internal override void ViewMouseDown(MouseEventArgs e)
        {
            base.ViewMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewHitInfo hitInfo = CalcHitInfo(e.Location);
            if (!hitInfo.InCard)
                return;
            bool add = (Control.ModifierKeys & Keys.Control) != 0 && OptionsSelection.MultiSelect;
            if (!add)
                ClearSelection();
            SelectRow(hitInfo.RowHandle);
            FocusedRowHandle = hitInfo.RowHandle;
        }

        internal override void Paint(Graphics g, Rectangle bounds)
        {
            DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo info = (DevExpress.XtraGrid.Views.Layout.ViewInfo.LayoutViewInfo)GetViewInfo();
            info.Calc(g, bounds);
            Font font = GridControl.Font;
            using (GraphicsCache cache = new GraphicsCache(g))
            {
                foreach (LayoutViewCard card in info.VisibleCards)
                {
                    bool selected = IsRowSelected(card.RowHandle);
                    g.FillRectangle(SystemBrushes.Window, card.Bounds);
                    if (card.BackgroundImageVisible && card.BackgroundImage != null)
                        g.DrawImage(card.BackgroundImage, card.Bounds);
                    else if (selected)
                        g.FillRectangle(SystemBrushes.Highlight, card.Bounds);
                    g.DrawRectangle(SystemPens.ControlDark, card.Bounds.X, card.Bounds.Y, card.Bounds.Width - 1, card.Bounds.Height - 1);
                    if (OptionsView.ShowCardCaption)
                        PaintCaption(cache, card, font);
                    foreach (KeyValuePair<LayoutViewColumn, Rectangle> field in GetFieldBounds(card))
                        PaintField(cache, card, field.Key, field.Value, font, selected);
                }
            }
        }

        private void PaintCaption(GraphicsCache cache, LayoutViewCard card, Font font)
        {
            Rectangle captionBounds = new Rectangle(card.Bounds.X, card.Bounds.Y, card.Bounds.Width, CaptionHeight);
            string caption = GetCardCaption(card.RowHandle);
            Image image = null;
            if (CustomCardCaptionImage != null)
            {
                DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCardCaptionImageEventArgs imageArgs = new DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCardCaptionImageEventArgs(card.RowHandle);
                CustomCardCaptionImage(this, imageArgs);
                image = imageArgs.Image;
            }
            int textLeft = captionBounds.X + 3;
            if (image != null)
            {
                cache.Graphics.DrawImage(image, textLeft, captionBounds.Y + 2, Math.Min(image.Width, captionBounds.Height - 4), Math.Min(image.Height, captionBounds.Height - 4));
                textLeft += captionBounds.Height;
            }
            AppearanceObject appearance = new AppearanceObject();
            StyleFormatCondition.AssignAppearance(appearance, Appearance.CardCaption);
            if (appearance.Font == null)
                appearance.Font = font;
            if (appearance.ForeColor.IsEmpty)
                appearance.ForeColor = SystemColors.ControlText;
            if (CustomDrawCardCaption != null)
            {
                DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardCaptionEventArgs args = new DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardCaptionEventArgs(
                    cache, card.RowHandle, caption, captionBounds, new Rectangle(textLeft, captionBounds.Y + 3, captionBounds.Right - textLeft, captionBounds.Height - 6), appearance);
                CustomDrawCardCaption(this, args);
                if (args.Handled)
                    return;
            }
            using (Brush brush = new SolidBrush(appearance.ForeColor))
                cache.Graphics.DrawString(caption ?? string.Empty, appearance.Font, brush, textLeft, captionBounds.Y + 3);
        }

        private void PaintField(GraphicsCache cache, LayoutViewCard card, LayoutViewColumn column, Rectangle bounds, Font font, bool selected)
        {
            object value = GetRowCellValue(card.RowHandle, column);
            AppearanceObject appearance = GetCellAppearance(card.RowHandle, column);
            if (CustomFieldValueStyle != null)
                CustomFieldValueStyle(this, new DevExpress.XtraGrid.Views.Layout.Events.LayoutViewFieldValueStyleEventArgs(card.RowHandle, column, appearance));
            if (appearance.Font == null)
                appearance.Font = font;
            RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(cache, bounds, appearance, card.RowHandle, column, value, GetDisplayText(column, value));
            if (CustomDrawCardFieldValue != null)
            {
                CustomDrawCardFieldValue(this, args);
                if (args.Handled)
                    return;
            }
            if (value is Image)
            {
                cache.Graphics.DrawImage((Image)value, bounds);
                return;
            }
            string text = column.OptionsColumn.ShowCaption ? column.GetCaption() + ": " + args.DisplayText : args.DisplayText;
            Color fore = selected ? SystemColors.HighlightText : (appearance.ForeColor.IsEmpty ? SystemColors.ControlText : appearance.ForeColor);
            using (Brush brush = new SolidBrush(fore))
                cache.Graphics.DrawString(text, appearance.Font, brush, bounds);
        }

        protected virtual DevExpress.XtraGrid.Views.Printing.BaseViewPrintInfo CreatePrintInfoInstance(DevExpress.XtraGrid.Views.Printing.PrintInfoArgs args)
        {
            return new DevExpress.XtraGrid.Views.Printing.BaseViewPrintInfo(args);
        }

        internal void RaiseCustomCardLayout(LayoutViewCard card)
        {
            if (CustomCardLayout != null)
                CustomCardLayout(this, new DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomCardLayoutEventArgs(card.RowHandle));
        }
    }

    namespace Events
    {
        public delegate void LayoutViewCustomDrawCardCaptionEventHandler(object sender, LayoutViewCustomDrawCardCaptionEventArgs e);

        /// <summary>Lets a handler draw a card caption itself.</summary>
        public class LayoutViewCustomDrawCardCaptionEventArgs : EventArgs
        {
            public LayoutViewCustomDrawCardCaptionEventArgs(GraphicsCache cache, int rowHandle, string cardCaption, Rectangle captionBounds, Rectangle textBounds, AppearanceObject appearance)
            {
                Cache = cache;
                RowHandle = rowHandle;
                CardCaption = cardCaption;
                CaptionBounds = captionBounds;
                Info = new CardCaptionInfo { TextBounds = textBounds };
                Appearance = appearance;
            }

            public GraphicsCache Cache { get; private set; }

            public Graphics Graphics
            {
                get { return Cache.Graphics; }
            }

            public int RowHandle { get; private set; }

            public string CardCaption { get; set; }

            public Rectangle CaptionBounds { get; private set; }

            public CardCaptionInfo Info { get; private set; }

            public AppearanceObject Appearance { get; private set; }

            public bool Handled { get; set; }
        }

        public class CardCaptionInfo
        {
            public Rectangle TextBounds { get; set; }
        }

        public delegate void LayoutViewCustomCardLayoutEventHandler(object sender, LayoutViewCustomCardLayoutEventArgs e);

        public class LayoutViewCustomCardLayoutEventArgs : EventArgs
        {
            public LayoutViewCustomCardLayoutEventArgs(int rowHandle)
            {
                RowHandle = rowHandle;
            }

            public int RowHandle { get; private set; }
        }

        public delegate void LayoutViewCardCaptionImageEventHandler(object sender, LayoutViewCardCaptionImageEventArgs e);

        public class LayoutViewCardCaptionImageEventArgs : EventArgs
        {
            public LayoutViewCardCaptionImageEventArgs(int rowHandle)
            {
                RowHandle = rowHandle;
            }

            public int RowHandle { get; private set; }

            public Image Image { get; set; }
        }

        public delegate void LayoutViewFieldValueStyleEventHandler(object sender, LayoutViewFieldValueStyleEventArgs e);

        public class LayoutViewFieldValueStyleEventArgs : EventArgs
        {
            public LayoutViewFieldValueStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
            {
                RowHandle = rowHandle;
                Column = column;
                Appearance = appearance;
            }

            public int RowHandle { get; private set; }

            public GridColumn Column { get; private set; }

            public AppearanceObject Appearance { get; private set; }
        }
    }

    namespace ViewInfo
    {
        public enum LayoutViewHitTest { None, Card, CardCaption, FieldCaption, FieldValue, FieldPopupActionArea }

        /// <summary>What is at a point of a layout view: a card and the column of a field on it.</summary>
        public class LayoutViewHitInfo
        {
            public LayoutViewHitInfo()
            {
                RowHandle = BaseView.InvalidRowHandle;
            }

            public LayoutViewHitTest HitTest { get; set; }

            public int RowHandle { get; set; }

            public GridColumn Column { get; set; }

            public bool InCard
            {
                get { return HitTest != LayoutViewHitTest.None; }
            }

            public bool InCardCaption
            {
                get { return HitTest == LayoutViewHitTest.CardCaption; }
            }

            public bool InField
            {
                get { return Column != null; }
            }

            public bool InFieldValue
            {
                get { return HitTest == LayoutViewHitTest.FieldValue; }
            }
        }

        /// <summary>
        /// The layout of a card view: the cards shown, each CardMinSize (stretched to the view
        /// width when asked), in rows wrapping at the view's width.
        /// </summary>
        public class LayoutViewInfo : BaseViewInfo
        {
            private readonly List<LayoutViewCard> _visibleCards = new List<LayoutViewCard>();
            private readonly Dictionary<int, LayoutViewCard> _cards = new Dictionary<int, LayoutViewCard>();

            public LayoutViewInfo(LayoutView view) : base(view)
            {
            }

            public new LayoutView View
            {
                get { return (LayoutView)base.View; }
            }

            public List<LayoutViewCard> VisibleCards
            {
                get { return _visibleCards; }
            }

            public override void Calc(Graphics g, Rectangle bounds)
            {
                base.Calc(g, bounds);
                _visibleCards.Clear();
                LayoutView view = View;
                if (view == null)
                    return;
                int columns = Math.Max(1, view.OptionsMultiRecordMode.MaxCardColumns > 0 ? view.OptionsMultiRecordMode.MaxCardColumns : bounds.Width / Math.Max(1, view.CardMinSize.Width + view.CardHorzInterval));
                int cardWidth = view.OptionsMultiRecordMode.StretchCardToViewWidth
                    ? Math.Max(view.CardMinSize.Width, (bounds.Width - (columns + 1) * view.CardHorzInterval) / columns)
                    : view.CardMinSize.Width;
                int fieldHeight = (view.GridControl != null ? view.GridControl.Font : Control.DefaultFont).Height + 4;
                int x = bounds.Left + view.CardHorzInterval;
                int y = bounds.Top + view.CardVertInterval;
                int rowHeight = 0;
                int column = 0;
                for (int rowHandle = 0; rowHandle < view.DataRowCount && y < bounds.Bottom; rowHandle++)
                {
                    int fields = view.GetCardCollapsed(rowHandle) ? 0 : view.Columns.Cast<GridColumn>().Count(c => c.Visible);
                    int height = Math.Max(view.CardMinSize.Height, (view.OptionsView.ShowCardCaption ? view.CaptionHeight : 0) + fields * fieldHeight + 4);
                    LayoutViewCard card;
                    if (!_cards.TryGetValue(rowHandle, out card))
                    {
                        card = new LayoutViewCard();
                        _cards[rowHandle] = card;
                    }
                    card.RowHandle = rowHandle;
                    card.Bounds = new Rectangle(x, y, cardWidth, height);
                    _visibleCards.Add(card);
                    view.RaiseCustomCardLayout(card);
                    rowHeight = Math.Max(rowHeight, height);
                    column++;
                    x += cardWidth + view.CardHorzInterval;
                    if (column >= columns)
                    {
                        column = 0;
                        x = bounds.Left + view.CardHorzInterval;
                        y += rowHeight + view.CardVertInterval;
                        rowHeight = 0;
                    }
                }
            }
        }
    }

    namespace Handler
    {
        /// <summary>Handles the mouse for a layout view.</summary>
        public class LayoutViewHandler : BaseViewHandler
        {
            public LayoutViewHandler(LayoutView view) : base(view)
            {
            }

            public LayoutView View
            {
                get { return (LayoutView)BaseView; }
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    /// <summary>A card view: the layout view's cards without a layout template.</summary>
    public class CardView : LayoutView
    {
        public CardView()
        {
        }

        public CardView(GridControl grid) : base(grid)
        {
        }

        protected override string ViewName
        {
            get { return "CardView"; }
        }
    }

    namespace Handler
    {
        public class CardViewHandler : DevExpress.XtraGrid.Views.Layout.Handler.LayoutViewHandler
        {
            public CardViewHandler(CardView view) : base(view)
            {
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Printing
{
    public class PrintInfoArgs
    {
        public PrintInfoArgs(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; private set; }
    }

    /// <summary>What a view prints.</summary>
    public class BaseViewPrintInfo
    {
        public BaseViewPrintInfo(PrintInfoArgs args)
        {
            Args = args;
        }

        public PrintInfoArgs Args { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Drawing
{
    /// <summary>Paints a view into the bounds of its grid control.</summary>
    public class BaseViewPainter
    {
        public BaseViewPainter(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; private set; }

        public virtual void Draw(Graphics graphics, Rectangle bounds)
        {
            View.Paint(graphics, bounds);
        }
    }
}

namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        GridGroupPanelText,
        CustomizationCaption,
        FilterPanelCustomizeButton
    }

    /// <summary>The grid's texts; the active localizer can be replaced.</summary>
    public class GridLocalizer
    {
        private static GridLocalizer _active = new GridLocalizer();

        public static GridLocalizer Active
        {
            get { return _active; }
            set { _active = value ?? new GridLocalizer(); }
        }

        public virtual string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.GridGroupPanelText:
                    return "Drag a column header here to group by that column";
                case GridStringId.CustomizationCaption:
                    return "Customization";
                default:
                    return "Filter Editor";
            }
        }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>The kinds of a grid view's context menu.</summary>
    public enum GridMenuType
    {
        Column,
        Group,
        Summary,
        Row,
        User
    }
}

namespace DevExpress.XtraGrid.Utils
{
    using System;
    using System.Globalization;
    using DevExpress.Utils;

    /// <summary>Compares cell values: nulls first, numbers by value, strings by the current culture.</summary>
    internal static class ValueComparer
    {
        public static int Compare(object a, object b)
        {
            if (a == DBNull.Value)
                a = null;
            if (b == DBNull.Value)
                b = null;
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            if (a is string || b is string)
                return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
            if (a.GetType() != b.GetType())
            {
                try
                {
                    b = Convert.ChangeType(b, a.GetType(), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return string.CompareOrdinal(a.ToString(), b.ToString());
                }
            }
            IComparable comparable = a as IComparable;
            return comparable != null ? comparable.CompareTo(b) : (a.Equals(b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString()));
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal || value is uint || value is ulong;
        }
    }

    /// <summary>Turns a cell value into text with a column's display format.</summary>
    internal static class DisplayTextHelper
    {
        public static string GetDisplayText(FormatInfo format, object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            string formatString = format != null ? format.FormatString : null;
            // The format's culture (FormatInfo.Format) where the format info has one.
            System.Reflection.PropertyInfo formatProperty = format != null ? format.GetType().GetProperty("Format") : null;
            IFormatProvider provider = (formatProperty != null ? formatProperty.GetValue(format, null) as IFormatProvider : null) ?? CultureInfo.CurrentCulture;
            try
            {
                if (!string.IsNullOrEmpty(formatString))
                {
                    if (formatString.Contains("{0"))
                        return string.Format(provider, formatString, value);
                    IFormattable formattable = value as IFormattable;
                    if (formattable != null)
                        return formattable.ToString(formatString, provider);
                }
            }
            catch (FormatException)
            {
            }
            return Convert.ToString(value, provider);
        }
    }
}
