// Stand-in for the DevExpress.XtraGrid library (namespace DevExpress.XtraGrid and its
// sub-namespaces), which no served package provides. Only the members this product calls: a grid
// control showing the column headers of its grid view, which the user can resize, sort by a click
// (through the view's handler) and show or hide from a customization window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// The control hosting a view. It paints the column header panel of its grid view and passes
    /// the mouse to the view.
    /// </summary>
    public class GridControl : Control
    {
        private BaseView _mainView;

        public GridControl()
        {
            BackColor = SystemColors.Control;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (_mainView != null)
                    _mainView.SetGridControl(this);
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_mainView != null)
                _mainView.Paint(e.Graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_mainView != null)
                _mainView.MouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_mainView != null)
                Cursor = _mainView.MouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_mainView != null)
                _mainView.MouseUp(e);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>A column of a view: its header caption, width, position and sort order.</summary>
    public class GridColumn
    {
        private readonly AppearanceObject _appearanceHeader = new AppearanceObject();
        private readonly OptionsColumn _optionsColumn = new OptionsColumn();
        private readonly OptionsColumnFilter _optionsFilter = new OptionsColumnFilter();
        private ColumnSortOrder _sortOrder;
        private int _width = 75;
        private int _visibleIndex = -1;
        internal ColumnView _view;

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public AppearanceObject AppearanceHeader
        {
            get { return _appearanceHeader; }
        }

        public OptionsColumn OptionsColumn
        {
            get { return _optionsColumn; }
        }

        public OptionsColumnFilter OptionsFilter
        {
            get { return _optionsFilter; }
        }

        public StringAlignment ImageAlignment { get; set; }

        public int ImageIndex { get; set; } = -1;

        public ColumnSortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
                Changed();
            }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = Math.Max(0, value);
                Changed();
            }
        }

        /// <summary>The width taken in the header panel: 0 for a hidden column.</summary>
        public int VisibleWidth
        {
            get { return Visible ? _width : 0; }
        }

        /// <summary>The position among the visible columns, or -1 for a hidden column.</summary>
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                _visibleIndex = value < 0 ? -1 : value;
                Changed();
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
                    VisibleIndex = -1;
                else
                    VisibleIndex = _view != null ? _view.VisibleColumnCount : 0;
            }
        }

        public ColumnView View
        {
            get { return _view; }
        }

        private void Changed()
        {
            if (_view != null)
                _view.Invalidate();
        }

        public override string ToString()
        {
            return Caption ?? FieldName ?? string.Empty;
        }
    }

    public class OptionsColumn
    {
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public bool ShowInCustomizationForm { get; set; } = true;

        public bool ShowInExpressionEditor { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    /// <summary>The columns of a view, found by index or by field name.</summary>
    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> _list = new List<GridColumn>();
        private readonly ColumnView _view;

        internal GridColumnCollection(ColumnView view)
        {
            _view = view;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public GridColumn this[int index]
        {
            get { return _list[index]; }
        }

        public GridColumn this[string fieldName]
        {
            get { return _list.Find(c => c.FieldName == fieldName); }
        }

        public GridColumn Add(GridColumn column)
        {
            column._view = _view;
            _list.Add(column);
            _view.Invalidate();
            return column;
        }

        public void Clear()
        {
            foreach (GridColumn column in _list)
                column._view = null;
            _list.Clear();
            _view.Invalidate();
        }

        public IEnumerator<GridColumn> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    /// <summary>Creates the parts of a kind of view: its mouse handler.</summary>
    public class BaseInfoRegistrator
    {
        public virtual BaseViewHandler CreateHandler(BaseView view)
        {
            return new BaseViewHandler(view);
        }
    }

    public class GridInfoRegistrator : BaseInfoRegistrator
    {
        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new GridHandler((GridView)view);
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

    /// <summary>A view shown by a grid control. Its mouse input goes to the handler its registrator creates.</summary>
    public class BaseView : Component
    {
        private GridControl _gridControl;
        private BaseViewHandler _handler;

        public BaseView()
        {
        }

        public GridControl GridControl
        {
            get { return _gridControl; }
        }

        internal void SetGridControl(GridControl gridControl)
        {
            _gridControl = gridControl;
        }

        public virtual BaseInfoRegistrator BaseInfo
        {
            get { return new BaseInfoRegistrator(); }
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

        public BorderStyles BorderStyle { get; set; }

        public ScrollVisibility HorzScrollVisibility { get; set; }

        public ScrollVisibility VertScrollVisibility { get; set; }

        public virtual void RefreshData()
        {
            Invalidate();
        }

        internal void Invalidate()
        {
            if (_gridControl != null)
                _gridControl.Invalidate();
        }

        internal virtual void Paint(Graphics g, Rectangle bounds)
        {
        }

        internal virtual void MouseDown(MouseEventArgs e)
        {
            Handler.MouseDown(e);
        }

        internal virtual Cursor MouseMove(MouseEventArgs e)
        {
            return Handler.MouseMove(e);
        }

        internal virtual void MouseUp(MouseEventArgs e)
        {
            Handler.MouseUp(e);
        }
    }

    /// <summary>A view with columns.</summary>
    public class ColumnView : BaseView
    {
        private readonly GridColumnCollection _columns;

        public ColumnView()
        {
            _columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns
        {
            get { return _columns; }
        }

        public object Images { get; set; }

        public event EventHandler ColumnPositionChanged;

        public event ColumnEventHandler ColumnWidthChanged;

        internal int VisibleColumnCount
        {
            get
            {
                int count = 0;
                foreach (GridColumn column in _columns)
                {
                    if (column.Visible)
                        count++;
                }
                return count;
            }
        }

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

        public void ClearSorting()
        {
            foreach (GridColumn column in _columns)
                column.SortOrder = ColumnSortOrder.None;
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

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;

        public bool ColumnAutoWidth { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public DefaultBoolean ShowVerticalLines { get; set; } = DefaultBoolean.Default;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
    }

    public class GridOptionsFilter
    {
        public bool AllowFilterIncrementalSearch { get; set; } = true;
    }

    public class GridOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    /// <summary>
    /// A view painting a row of column headers: caption, image and sort glyph of each visible
    /// column, in their visible order.
    /// </summary>
    public class GridView : ColumnView
    {
        private readonly GridOptionsView _optionsView = new GridOptionsView();
        private readonly GridOptionsCustomization _optionsCustomization = new GridOptionsCustomization();
        private readonly GridOptionsMenu _optionsMenu = new GridOptionsMenu();
        private readonly GridOptionsFilter _optionsFilter = new GridOptionsFilter();
        private readonly GridOptionsFind _optionsFind = new GridOptionsFind();
        private Form _customizationForm;

        public GridView()
        {
        }

        public GridView(GridControl ownerGrid)
        {
            if (ownerGrid != null)
                ownerGrid.MainView = this;
        }

        public override BaseInfoRegistrator BaseInfo
        {
            get { return new GridInfoRegistrator(); }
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

        public GridOptionsFilter OptionsFilter
        {
            get { return _optionsFilter; }
        }

        public GridOptionsFind OptionsFind
        {
            get { return _optionsFind; }
        }

        /// <summary>The height of the header panel; -1 for the height of the font.</summary>
        public int ColumnPanelRowHeight { get; set; } = -1;

        public ScrollStyleFlags ScrollStyle { get; set; }

        /// <summary>Returns the column whose header contains x, or null.</summary>
        public GridColumn GetColumnAt(int x, out Rectangle bounds)
        {
            int left = 0;
            int height = GridControl != null ? GridControl.ClientSize.Height : 0;
            foreach (GridColumn column in GetVisibleColumns())
            {
                if (x >= left && x < left + column.Width)
                {
                    bounds = new Rectangle(left, 0, column.Width, height);
                    return column;
                }
                left += column.Width;
            }
            bounds = Rectangle.Empty;
            return null;
        }

        internal override void Paint(Graphics g, Rectangle bounds)
        {
            Font font = GridControl.Font;
            int left = bounds.Left;
            ImageCollection images = Images as ImageCollection;
            foreach (GridColumn column in GetVisibleColumns())
            {
                Rectangle cell = new Rectangle(left, bounds.Top, column.Width, bounds.Height);
                left += column.Width;
                if (cell.Width <= 0)
                    continue;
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
                if (images != null && column.ImageIndex >= 0 && column.ImageIndex < images.Images.Count && images.Images[column.ImageIndex] != null)
                {
                    Image image = images.Images[column.ImageIndex];
                    int x = column.ImageAlignment == StringAlignment.Center ? text.X + (text.Width - image.Width) / 2
                        : column.ImageAlignment == StringAlignment.Far ? text.Right - image.Width : text.X;
                    g.DrawImage(image, x, text.Y + (text.Height - image.Height) / 2, image.Width, image.Height);
                    continue;
                }
                using (StringFormat format = column.AppearanceHeader.TextOptions.GetStringFormat())
                using (Brush fore = new SolidBrush(GridControl.ForeColor))
                    g.DrawString(column.Caption ?? column.FieldName, font, fore, text, format);
            }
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
            form.Text = "Customization";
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
            list.ItemCheck += delegate (object sender, ItemCheckEventArgs e)
            {
                GridColumn column = (GridColumn)list.Items[e.Index];
                column.Visible = e.NewValue == CheckState.Checked;
                RaiseColumnWidthChanged(column);
            };
            form.Controls.Add(list);
            _customizationForm = form;
            form.Show(GridControl != null ? GridControl.FindForm() : null);
        }
    }

    namespace ViewInfo
    {
        /// <summary>What is at a point of a grid view: the column whose header is there.</summary>
        public class GridHitInfo
        {
            public GridColumn Column { get; set; }

            public bool InColumn
            {
                get { return Column != null; }
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
    /// <summary>
    /// The mouse handler of a grid view: dragging the right edge of a header resizes its column,
    /// a click on a header sorts by its column.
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
            if (e.Button != MouseButtons.Left)
                return;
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
        }

        protected internal override Cursor MouseMove(MouseEventArgs e)
        {
            if (_resizing != null)
            {
                _resizing.Width = Math.Max(4, _resizeStartWidth + e.X - _resizeStartX);
                return Cursors.VSplit;
            }
            return GetResizeColumn(e.X) != null ? Cursors.VSplit : Cursors.Default;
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
