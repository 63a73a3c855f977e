// Stand-in for the DevExpress.XtraTreeList library (namespace DevExpress.XtraTreeList and its
// sub-namespaces), which no served package provides. Only the members this product calls: a tree
// of nodes with columns, filled node by node (unbound) or from a bound list whose rows name their
// parent by key, with focus, selection, expanding and collapsing, a find filter, hit testing and
// painting of the visible nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum FilterMode { Default, Standard, Smart, Extended, ParentBranch, EntireBranch, Matches }

    public enum HitInfoType { None, Empty, Cell, Column, ColumnPanel, Button, StateImage, SelectImage, Row, RowIndent, FindPanel }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; private set; }

        public TreeListNode Node { get; private set; }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;

        public bool EnableAppearanceFocusedRow { get; set; } = true;

        public bool MultiSelect { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowHorzLines { get; set; } = true;

        public bool ShowVertLines { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public bool ShowColumns { get; set; } = true;

        public bool ShowAutoFilterRow { get; set; }
    }

    public class TreeListOptionsFind
    {
        public bool AllowFindPanel { get; set; }

        public bool AlwaysVisible { get; set; }

        public bool ShowClearButton { get; set; } = true;

        public bool ShowCloseButton { get; set; } = true;

        public bool ShowFindButton { get; set; } = true;

        public FindMode FindMode { get; set; }

        public bool ClearFindOnClose { get; set; }

        /// <summary>The field names the find filter searches, ";"-separated, or "*" for all columns.</summary>
        public string FindFilterColumns { get; set; } = "*";

        public int FindDelay { get; set; } = 1000;
    }

    public class TreeListOptionsFilter
    {
        public FilterMode FilterMode { get; set; }
    }

    public class TreeListOptionsBehavior
    {
        public bool EnableFiltering { get; set; }

        public bool Editable { get; set; } = true;
    }

    /// <summary>The find panel: a box whose text filters the nodes.</summary>
    public class FindPanel : Panel
    {
        private readonly TextBox _findEdit = new TextBox();

        public FindPanel(TreeList treeList)
        {
            Height = _findEdit.Height + 6;
            Dock = DockStyle.Top;
            _findEdit.Dock = DockStyle.Fill;
            Controls.Add(_findEdit);
            _findEdit.TextChanged += (s, e) => treeList.ApplyFindFilter(_findEdit.Text);
        }

        public TextBox FindEdit
        {
            get { return _findEdit; }
        }
    }

    /// <summary>The repository items of a tree list; an editor is created by its name ("PictureEdit", "CheckEdit", ...).</summary>
    public class TreeListRepositoryItemCollection : RepositoryItemCollection
    {
        public RepositoryItem Add(string editorName)
        {
            Type type = typeof(RepositoryItem).Assembly.GetType("DevExpress.XtraEditors.Repository.RepositoryItem" + editorName, false);
            RepositoryItem item = type != null ? (RepositoryItem)Activator.CreateInstance(type) : new RepositoryItem();
            Add(item);
            return item;
        }
    }

    /// <summary>What is at a point of a tree list: the node and column there.</summary>
    public class TreeListHitInfo
    {
        public TreeListNode Node { get; set; }

        public TreeListColumn Column { get; set; }

        public HitInfoType HitInfoType { get; set; }

        public Point MousePoint { get; set; }
    }

    /// <summary>
    /// A tree of nodes with columns. Nodes are appended one by one with a value per column, or
    /// built from DataSource: each row becomes a node under the row whose KeyFieldName value equals
    /// its ParentFieldName value.
    /// </summary>
    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeListColumnCollection _columns;
        private readonly TreeListNodes _nodes;
        private readonly TreeListMultiSelection _selection;
        private readonly TreeListOptionsSelection _optionsSelection = new TreeListOptionsSelection();
        private readonly TreeListOptionsView _optionsView = new TreeListOptionsView();
        private readonly TreeListOptionsFind _optionsFind = new TreeListOptionsFind();
        private readonly TreeListOptionsFilter _optionsFilter = new TreeListOptionsFilter();
        private readonly TreeListOptionsBehavior _optionsBehavior = new TreeListOptionsBehavior();
        private readonly TreeListRepositoryItemCollection _repositoryItems = new TreeListRepositoryItemCollection();
        private object _dataSource;
        private TreeListNode _focusedNode;
        private FindPanel _findPanel;
        private string _findText = string.Empty;
        private int _updateCount;
        private int _nextId;
        private int _topIndex;

        public TreeList()
        {
            _columns = new TreeListColumnCollection(this);
            _nodes = new TreeListNodes(this, null);
            _selection = new TreeListMultiSelection(this);
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public TreeListColumnCollection Columns
        {
            get { return _columns; }
        }

        public TreeListNodes Nodes
        {
            get { return _nodes; }
        }

        public TreeListMultiSelection Selection
        {
            get { return _selection; }
        }

        public TreeListOptionsSelection OptionsSelection
        {
            get { return _optionsSelection; }
        }

        public TreeListOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public TreeListOptionsFind OptionsFind
        {
            get { return _optionsFind; }
        }

        public TreeListOptionsFilter OptionsFilter
        {
            get { return _optionsFilter; }
        }

        public TreeListOptionsBehavior OptionsBehavior
        {
            get { return _optionsBehavior; }
        }

        public TreeListRepositoryItemCollection RepositoryItems
        {
            get { return _repositoryItems; }
        }

        public object SelectImageList { get; set; }

        public object StateImageList { get; set; }

        /// <summary>The height of a node; -1 for the height of the font (or of the tallest state image).</summary>
        public int RowHeight { get; set; } = -1;

        public string KeyFieldName { get; set; } = "ID";

        public string ParentFieldName { get; set; } = "ParentID";

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        public event EventHandler SelectionChanged;

        /// <summary>The find panel, created when it is allowed and always visible.</summary>
        protected FindPanel FindPanel
        {
            get
            {
                if (_findPanel == null && OptionsFind.AllowFindPanel && OptionsFind.AlwaysVisible)
                {
                    _findPanel = new FindPanel(this);
                    Controls.Add(_findPanel);
                }
                return _findPanel;
            }
        }

        public string FindFilterText
        {
            get { return _findText; }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                RefreshDataSource();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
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
                Invalidate();
        }

        public void BeginUnboundLoad()
        {
            BeginUpdate();
        }

        public void EndUnboundLoad()
        {
            EndUpdate();
        }

        public void ForceInitialize()
        {
            if (_dataSource != null && _nodes.Count == 0)
                RefreshDataSource();
        }

        /// <summary>Builds the nodes again from the data source; the nodes of rows seen before keep their expanded state.</summary>
        public void RefreshDataSource()
        {
            if (_dataSource == null)
            {
                if (_nodes.Count > 0 && _nodes.Cast<TreeListNode>().Any(n => n.DataRecord != null))
                    _nodes.Clear();
                Invalidate();
                return;
            }
            IList list = ListBindingHelper.GetList(_dataSource) as IList;
            if (list == null)
                return;
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(_dataSource);
            HashSet<object> expanded = new HashSet<object>(AllNodes().Where(n => n.Expanded && n.DataRecord != null).Select(n => n.DataRecord));
            object focused = _focusedNode != null ? _focusedNode.DataRecord : null;
            _nodes.ClearCore();
            _selection.ClearCore();
            _focusedNode = null;
            if (_columns.Count == 0)
                PopulateColumns(properties);
            PropertyDescriptor key = properties.Find(KeyFieldName ?? string.Empty, true);
            PropertyDescriptor parent = properties.Find(ParentFieldName ?? string.Empty, true);
            Dictionary<object, TreeListNode> byKey = new Dictionary<object, TreeListNode>();
            List<KeyValuePair<object, TreeListNode>> pending = new List<KeyValuePair<object, TreeListNode>>();
            foreach (object row in list)
            {
                TreeListNode node = new TreeListNode(NextId(), this);
                node.DataRecord = row;
                object keyValue = key != null ? key.GetValue(row) : null;
                if (keyValue != null && !byKey.ContainsKey(keyValue))
                    byKey.Add(keyValue, node);
                pending.Add(new KeyValuePair<object, TreeListNode>(parent != null ? parent.GetValue(row) : null, node));
            }
            foreach (KeyValuePair<object, TreeListNode> item in pending)
            {
                TreeListNode parentNode;
                if (item.Key != null && byKey.TryGetValue(item.Key, out parentNode) && parentNode != item.Value)
                    parentNode.Nodes.AddCore(item.Value);
                else
                    _nodes.AddCore(item.Value);
            }
            foreach (TreeListNode node in AllNodes())
            {
                node.Expanded = expanded.Contains(node.DataRecord);
                if (focused != null && ReferenceEquals(node.DataRecord, focused))
                    _focusedNode = node;
            }
            if (_focusedNode == null && _nodes.Count > 0)
                _focusedNode = _nodes[0];
            Invalidate();
        }

        private void PopulateColumns(PropertyDescriptorCollection properties)
        {
            foreach (PropertyDescriptor property in properties)
            {
                if (!property.IsBrowsable || property.Name == KeyFieldName || property.Name == ParentFieldName)
                    continue;
                TreeListColumn column = _columns.Add();
                column.FieldName = property.Name;
                column.Caption = property.DisplayName;
                column.Visible = true;
            }
        }

        internal int NextId()
        {
            return _nextId++;
        }

        /// <summary>Appends a node holding a value per column, under the parent node or at the root.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(NextId(), this);
            object[] values = nodeData as object[];
            if (values != null)
            {
                for (int i = 0; i < values.Length && i < _columns.Count; i++)
                    node.SetValueCore(_columns[i], values[i]);
            }
            if (parentNode != null)
                parentNode.Nodes.AddCore(node);
            else
                _nodes.AddCore(node);
            if (_focusedNode == null)
                _focusedNode = node;
            Invalidate();
            return node;
        }

        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, FindNodeByID(parentNodeId));
        }

        public TreeListNode FindNodeByID(int id)
        {
            return AllNodes().FirstOrDefault(n => n.Id == id);
        }

        public TreeListNode FindNodeByFieldValue(string fieldName, object value)
        {
            TreeListColumn column = _columns.ColumnByFieldName(fieldName);
            return AllNodes().FirstOrDefault(n => Equals(column != null ? n.GetValue(column) : n.GetValue(fieldName), value));
        }

        /// <summary>The row of the data source a node shows; null for an unbound node.</summary>
        public object GetDataRecordByNode(TreeListNode node)
        {
            return node != null ? node.DataRecord : null;
        }

        /// <summary>All nodes, parents before their children.</summary>
        internal List<TreeListNode> AllNodes()
        {
            List<TreeListNode> result = new List<TreeListNode>();
            AddAll(_nodes, result);
            return result;
        }

        private static void AddAll(TreeListNodes nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode node in nodes)
            {
                result.Add(node);
                AddAll(node.Nodes, result);
            }
        }

        public TreeListNode FocusedNode
        {
            get { return _focusedNode; }
            set
            {
                if (_focusedNode == value)
                    return;
                TreeListNode old = _focusedNode;
                _focusedNode = value;
                if (value != null)
                {
                    for (TreeListNode parent = value.ParentNode; parent != null; parent = parent.ParentNode)
                        parent.Expanded = true;
                    if (!OptionsSelection.MultiSelect)
                        _selection.Set(value);
                }
                Invalidate();
                OnFocusedNodeChanged(old, value);
            }
        }

        protected virtual void OnFocusedNodeChanged(TreeListNode oldNode, TreeListNode node)
        {
            if (FocusedNodeChanged != null)
                FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(oldNode, node));
        }

        internal void OnSelectionChanged()
        {
            Invalidate();
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        internal void OnNodesChanged(TreeListNode removed)
        {
            if (removed != null)
            {
                if (_focusedNode != null && (_focusedNode == removed || _focusedNode.HasAsParent(removed)))
                    FocusedNode = null;
                _selection.RemoveTree(removed);
            }
            Invalidate();
        }

        public void ExpandAll()
        {
            foreach (TreeListNode node in AllNodes())
                node.Expanded = true;
            Invalidate();
        }

        public void CollapseAll()
        {
            foreach (TreeListNode node in AllNodes())
                node.Expanded = false;
            Invalidate();
        }

        /// <summary>
        /// Shows only the nodes with a cell containing the text (and their parents); an empty text
        /// shows all nodes again.
        /// </summary>
        public void ApplyFindFilter(string filterText)
        {
            _findText = filterText ?? string.Empty;
            if (_findPanel != null && _findPanel.FindEdit.Text != _findText)
                _findPanel.FindEdit.Text = _findText;
            foreach (TreeListNode node in _nodes)
                ApplyFilter(node);
            Invalidate();
        }

        private bool ApplyFilter(TreeListNode node)
        {
            bool childVisible = false;
            foreach (TreeListNode child in node.Nodes)
                childVisible |= ApplyFilter(child);
            bool match = _findText.Length == 0 || FindColumns().Any(c => (node.GetDisplayText(c) ?? string.Empty).IndexOf(_findText, StringComparison.CurrentCultureIgnoreCase) >= 0);
            node.Visible = match || childVisible;
            return node.Visible;
        }

        private IEnumerable<TreeListColumn> FindColumns()
        {
            string columns = OptionsFind.FindFilterColumns;
            if (string.IsNullOrEmpty(columns) || columns == "*")
                return _columns.Cast<TreeListColumn>();
            string[] names = columns.Split(';');
            return _columns.Cast<TreeListColumn>().Where(c => names.Contains(c.FieldName));
        }

        public void ClearColumnsFilter()
        {
            ApplyFindFilter(string.Empty);
        }

        /// <summary>The nodes shown from top to bottom: visible nodes whose parents are expanded.</summary>
        public List<TreeListNode> GetVisibleNodes()
        {
            List<TreeListNode> result = new List<TreeListNode>();
            AddVisible(_nodes, result);
            return result;
        }

        private static void AddVisible(TreeListNodes nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode node in nodes)
            {
                if (!node.Visible)
                    continue;
                result.Add(node);
                if (node.Expanded)
                    AddVisible(node.Nodes, result);
            }
        }

        internal int NodeHeight
        {
            get
            {
                if (RowHeight > 0)
                    return RowHeight;
                int height = Font.Height + 6;
                ImageList images = StateImageList as ImageList;
                return images != null ? Math.Max(height, images.ImageSize.Height + 2) : height;
            }
        }

        private int ContentTop
        {
            get { return (_findPanel != null ? _findPanel.Height : 0) + (OptionsView.ShowColumns ? Font.Height + 8 : 0); }
        }

        private List<TreeListColumn> VisibleColumns()
        {
            return _columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        }

        /// <summary>What is at a point: the column header, or the node and cell.</summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            TreeListHitInfo hitInfo = new TreeListHitInfo { MousePoint = point };
            if (_findPanel != null && point.Y < _findPanel.Height)
            {
                hitInfo.HitInfoType = HitInfoType.FindPanel;
                return hitInfo;
            }
            TreeListColumn column = ColumnAt(point.X);
            if (point.Y < ContentTop)
            {
                hitInfo.Column = column;
                hitInfo.HitInfoType = column != null ? HitInfoType.Column : HitInfoType.ColumnPanel;
                return hitInfo;
            }
            List<TreeListNode> visible = GetVisibleNodes();
            int index = _topIndex + (point.Y - ContentTop) / NodeHeight;
            if (index < 0 || index >= visible.Count)
            {
                hitInfo.HitInfoType = HitInfoType.Empty;
                return hitInfo;
            }
            TreeListNode node = visible[index];
            hitInfo.Node = node;
            int indent = (node.Level + 1) * 16;
            if (point.X < indent)
            {
                hitInfo.HitInfoType = point.X >= indent - 16 && node.HasChildren ? HitInfoType.Button : HitInfoType.RowIndent;
                return hitInfo;
            }
            hitInfo.Column = column;
            hitInfo.HitInfoType = column != null ? HitInfoType.Cell : HitInfoType.Row;
            return hitInfo;
        }

        private TreeListColumn ColumnAt(int x)
        {
            int left = 0;
            List<TreeListColumn> columns = VisibleColumns();
            for (int i = 0; i < columns.Count; i++)
            {
                int width = i == 0 ? Math.Max(columns[i].Width, ClientSize.Width - columns.Skip(1).Sum(c => c.Width)) : columns[i].Width;
                if (x >= left && x < left + width)
                    return columns[i];
                left += width;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            TreeListHitInfo hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node == null || e.Button != MouseButtons.Left)
                return;
            if (hitInfo.HitInfoType == HitInfoType.Button)
            {
                hitInfo.Node.Expanded = !hitInfo.Node.Expanded;
                Invalidate();
                return;
            }
            if (OptionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0)
                hitInfo.Node.Selected = !hitInfo.Node.Selected;
            else
                _selection.Set(hitInfo.Node);
            FocusedNode = hitInfo.Node;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeListHitInfo hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node != null && hitInfo.HitInfoType != HitInfoType.Button && hitInfo.Node.HasChildren)
            {
                hitInfo.Node.Expanded = !hitInfo.Node.Expanded;
                Invalidate();
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            List<TreeListNode> visible = GetVisibleNodes();
            int index = _focusedNode != null ? visible.IndexOf(_focusedNode) : -1;
            if (e.KeyCode == Keys.Down && index + 1 < visible.Count)
                FocusedNode = visible[index + 1];
            else if (e.KeyCode == Keys.Up && index > 0)
                FocusedNode = visible[index - 1];
            else if (e.KeyCode == Keys.Right && _focusedNode != null)
                _focusedNode.Expanded = true;
            else if (e.KeyCode == Keys.Left && _focusedNode != null)
                _focusedNode.Expanded = false;
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _topIndex = Math.Max(0, Math.Min(GetVisibleNodes().Count - 1, _topIndex - Math.Sign(e.Delta) * 3));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_updateCount > 0)
                return;
            Graphics g = e.Graphics;
            List<TreeListColumn> columns = VisibleColumns();
            int top = _findPanel != null ? _findPanel.Height : 0;
            if (OptionsView.ShowColumns)
            {
                int headerHeight = Font.Height + 8;
                int left = 0;
                for (int i = 0; i < columns.Count; i++)
                {
                    int width = ColumnWidth(columns, i);
                    Rectangle cell = new Rectangle(left, top, width, headerHeight);
                    g.FillRectangle(SystemBrushes.Control, cell);
                    g.DrawRectangle(SystemPens.ControlDark, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                    g.DrawString(columns[i].Caption ?? columns[i].FieldName ?? string.Empty, Font, SystemBrushes.ControlText, Rectangle.Inflate(cell, -3, -3));
                    left += width;
                }
                top += headerHeight;
            }
            int height = NodeHeight;
            List<TreeListNode> visible = GetVisibleNodes();
            for (int i = _topIndex; i < visible.Count && top < ClientSize.Height; i++)
            {
                TreeListNode node = visible[i];
                bool selected = node.Selected || (node == _focusedNode && OptionsSelection.EnableAppearanceFocusedRow);
                Rectangle row = new Rectangle(0, top, ClientSize.Width, height);
                if (selected)
                    g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, row);
                Brush fore = selected && Focused ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
                int indent = node.Level * 16;
                if (node.HasChildren)
                    g.DrawString(node.Expanded ? "-" : "+", Font, fore, indent + 3, top + 2);
                indent += 16;
                int left = 0;
                for (int c = 0; c < columns.Count; c++)
                {
                    int width = ColumnWidth(columns, c);
                    Rectangle cell = new Rectangle(left, top, width, height);
                    if (c == 0)
                    {
                        cell.X += indent;
                        cell.Width -= indent;
                        ImageList images = StateImageList as ImageList;
                        if (images != null && node.StateImageIndex >= 0 && node.StateImageIndex < images.Images.Count)
                        {
                            g.DrawImage(images.Images[node.StateImageIndex], cell.X, cell.Y + 1);
                            cell.X += images.ImageSize.Width + 2;
                            cell.Width -= images.ImageSize.Width + 2;
                        }
                    }
                    object value = node.GetValue(columns[c]);
                    if (value is Image)
                        g.DrawImage((Image)value, cell.X + 2, cell.Y + 2, Math.Min(((Image)value).Width, cell.Width), Math.Min(((Image)value).Height, cell.Height - 2));
                    else if (cell.Width > 0)
                        g.DrawString(node.GetDisplayText(columns[c]), columns[c].AppearanceCell.Font ?? Font, fore, cell);
                    left += width;
                }
                if (OptionsView.ShowHorzLines)
                    g.DrawLine(SystemPens.ControlLight, 0, row.Bottom - 1, row.Right, row.Bottom - 1);
                top += height;
            }
        }

        private int ColumnWidth(List<TreeListColumn> columns, int index)
        {
            if (index == 0)
                return Math.Max(columns[0].Width, ClientSize.Width - columns.Skip(1).Sum(c => c.Width));
            return columns[index].Width;
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool FixedWidth { get; set; }

        public bool AllowSort { get; set; } = true;
    }

    /// <summary>A column of a tree list: the field it shows, its caption, width and position.</summary>
    public class TreeListColumn
    {
        private readonly TreeListOptionsColumn _optionsColumn = new TreeListOptionsColumn();
        private readonly AppearanceObject _appearanceCell = new AppearanceObject();
        private readonly FormatInfo _format = new FormatInfo();
        private int _visibleIndex = -1;
        internal TreeList _treeList;

        public string Name { get; set; }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; } = 75;

        public RepositoryItem ColumnEdit { get; set; }

        public TreeListOptionsColumn OptionsColumn
        {
            get { return _optionsColumn; }
        }

        public AppearanceObject AppearanceCell
        {
            get { return _appearanceCell; }
        }

        public FormatInfo Format
        {
            get { return _format; }
        }

        public int AbsoluteIndex
        {
            get { return _treeList != null ? _treeList.Columns.IndexOf(this) : -1; }
        }

        public TreeList TreeList
        {
            get { return _treeList; }
        }

        /// <summary>The position among the visible columns, or -1 for a hidden column.</summary>
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                _visibleIndex = value < 0 ? -1 : value;
                if (_treeList != null)
                    _treeList.Invalidate();
            }
        }

        public bool Visible
        {
            get { return _visibleIndex >= 0; }
            set
            {
                if (value == Visible)
                    return;
                VisibleIndex = value ? (_treeList != null ? _treeList.Columns.Cast<TreeListColumn>().Count(c => c.Visible) : 0) : -1;
            }
        }

        public override string ToString()
        {
            return Caption ?? FieldName ?? string.Empty;
        }
    }

    public class TreeListColumnCollection : CollectionBase, IEnumerable<TreeListColumn>
    {
        private readonly TreeList _treeList;

        public TreeListColumnCollection(TreeList treeList)
        {
            _treeList = treeList;
        }

        public TreeListColumn this[int index]
        {
            get { return (TreeListColumn)List[index]; }
        }

        public TreeListColumn this[string fieldName]
        {
            get { return ColumnByFieldName(fieldName); }
        }

        /// <summary>Adds a visible column after the visible columns.</summary>
        public TreeListColumn Add()
        {
            TreeListColumn column = new TreeListColumn();
            column.VisibleIndex = InnerList.Cast<TreeListColumn>().Count(c => c.Visible);
            List.Add(column);
            return column;
        }

        public TreeListColumn AddField(string fieldName)
        {
            TreeListColumn column = Add();
            column.FieldName = fieldName;
            return column;
        }

        public TreeListColumn ColumnByFieldName(string fieldName)
        {
            return InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.FieldName == fieldName);
        }

        public TreeListColumn ColumnByName(string name)
        {
            return InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.Name == name);
        }

        public int IndexOf(TreeListColumn column)
        {
            return List.IndexOf(column);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((TreeListColumn)value)._treeList = _treeList;
            _treeList.Invalidate();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((TreeListColumn)value)._treeList = null;
            _treeList.Invalidate();
        }

        IEnumerator<TreeListColumn> IEnumerable<TreeListColumn>.GetEnumerator()
        {
            return InnerList.Cast<TreeListColumn>().ToList().GetEnumerator();
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node of a tree list: its cell values (or data row), children, images and state.</summary>
    public class TreeListNode
    {
        private readonly Dictionary<TreeListColumn, object> _values = new Dictionary<TreeListColumn, object>();
        private readonly TreeList _treeList;
        private readonly TreeListNodes _nodes;
        private bool _expanded;

        public TreeListNode(int id, TreeList treeList)
        {
            Id = id;
            _treeList = treeList;
            _nodes = new TreeListNodes(treeList, this);
            Visible = true;
        }

        public int Id { get; private set; }

        public TreeList TreeList
        {
            get { return _treeList; }
        }

        public TreeListNodes Nodes
        {
            get { return _nodes; }
        }

        public TreeListNode ParentNode { get; internal set; }

        public object Tag { get; set; }

        public int ImageIndex { get; set; } = -1;

        public int SelectImageIndex { get; set; } = -1;

        public int StateImageIndex { get; set; } = -1;

        public bool Visible { get; set; }

        internal object DataRecord { get; set; }

        public bool HasChildren
        {
            get { return _nodes.Count > 0; }
        }

        public int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                _expanded = value;
                if (_treeList != null)
                    _treeList.Invalidate();
            }
        }

        public bool Selected
        {
            get { return _treeList != null && _treeList.Selection.Contains(this); }
            set
            {
                if (_treeList == null)
                    return;
                if (value)
                    _treeList.Selection.Add(this);
                else
                    _treeList.Selection.Remove(this);
            }
        }

        public bool Focused
        {
            get { return _treeList != null && _treeList.FocusedNode == this; }
        }

        public TreeListNode FirstNode
        {
            get { return _nodes.Count > 0 ? _nodes[0] : null; }
        }

        public bool HasAsParent(TreeListNode node)
        {
            for (TreeListNode parent = ParentNode; parent != null; parent = parent.ParentNode)
            {
                if (parent == node)
                    return true;
            }
            return false;
        }

        internal void SetValueCore(TreeListColumn column, object value)
        {
            _values[column] = value;
        }

        public void SetValue(object columnId, object value)
        {
            TreeListColumn column = ResolveColumn(columnId);
            if (column == null)
                return;
            if (DataRecord != null)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(DataRecord).Find(column.FieldName, false);
                if (property != null && !property.IsReadOnly)
                    property.SetValue(DataRecord, value);
            }
            else
            {
                _values[column] = value;
            }
            if (_treeList != null)
                _treeList.Invalidate();
        }

        /// <summary>The value of the cell in the column (a column, its field name or its index).</summary>
        public object GetValue(object columnId)
        {
            TreeListColumn column = ResolveColumn(columnId);
            if (DataRecord != null)
            {
                string fieldName = column != null ? column.FieldName : columnId as string;
                PropertyDescriptor property = fieldName != null ? TypeDescriptor.GetProperties(DataRecord).Find(fieldName, false) : null;
                return property != null ? property.GetValue(DataRecord) : null;
            }
            object value;
            return column != null && _values.TryGetValue(column, out value) ? value : null;
        }

        public string GetDisplayText(object columnId)
        {
            object value = GetValue(columnId);
            if (value == null || value is Image)
                return string.Empty;
            TreeListColumn column = ResolveColumn(columnId);
            IFormattable formattable = value as IFormattable;
            if (column != null && formattable != null && !string.IsNullOrEmpty(column.Format.FormatString))
                return formattable.ToString(column.Format.FormatString, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private TreeListColumn ResolveColumn(object columnId)
        {
            if (columnId is TreeListColumn)
                return (TreeListColumn)columnId;
            if (_treeList == null)
                return null;
            if (columnId is int)
            {
                int index = (int)columnId;
                return index >= 0 && index < _treeList.Columns.Count ? _treeList.Columns[index] : null;
            }
            string name = columnId as string;
            return name != null ? (_treeList.Columns.ColumnByFieldName(name) ?? _treeList.Columns.ColumnByName(name)) : null;
        }

        public override string ToString()
        {
            return _treeList != null && _treeList.Columns.Count > 0 ? GetDisplayText(_treeList.Columns[0]) : base.ToString();
        }
    }

    /// <summary>The child nodes of a node, or the root nodes of a tree list.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _list = new List<TreeListNode>();
        private readonly TreeList _treeList;
        private readonly TreeListNode _owner;

        public TreeListNodes(TreeList treeList, TreeListNode owner)
        {
            _treeList = treeList;
            _owner = owner;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return _list[index]; }
        }

        public TreeListNode ParentNode
        {
            get { return _owner; }
        }

        internal void AddCore(TreeListNode node)
        {
            node.ParentNode = _owner;
            _list.Add(node);
        }

        internal void ClearCore()
        {
            _list.Clear();
        }

        public int IndexOf(TreeListNode node)
        {
            return _list.IndexOf(node);
        }

        /// <summary>Removes the node from wherever it is in the tree, with its children.</summary>
        public void Remove(TreeListNode node)
        {
            if (node == null)
                return;
            if (!_list.Remove(node))
            {
                TreeListNodes owner = node.ParentNode != null ? node.ParentNode.Nodes : (_treeList != null ? _treeList.Nodes : null);
                if (owner == null || owner == this || !owner._list.Remove(node))
                    return;
            }
            if (_treeList != null)
                _treeList.OnNodesChanged(node);
        }

        public void Clear()
        {
            List<TreeListNode> removed = new List<TreeListNode>(_list);
            _list.Clear();
            if (_treeList != null)
            {
                foreach (TreeListNode node in removed)
                    _treeList.OnNodesChanged(node);
            }
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The selected nodes of a tree list.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _list = new List<TreeListNode>();
        private readonly TreeList _treeList;

        public TreeListMultiSelection(TreeList treeList)
        {
            _treeList = treeList;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return _list[index]; }
        }

        public bool Contains(TreeListNode node)
        {
            return _list.Contains(node);
        }

        /// <summary>Adds the node; without multi-select it replaces the selection.</summary>
        public void Add(TreeListNode node)
        {
            if (node == null || _list.Contains(node))
                return;
            if (!_treeList.OptionsSelection.MultiSelect)
                _list.Clear();
            _list.Add(node);
            _treeList.OnSelectionChanged();
        }

        public void Remove(TreeListNode node)
        {
            if (_list.Remove(node))
                _treeList.OnSelectionChanged();
        }

        public void Clear()
        {
            if (_list.Count == 0)
                return;
            _list.Clear();
            _treeList.OnSelectionChanged();
        }

        internal void ClearCore()
        {
            _list.Clear();
        }

        internal void Set(TreeListNode node)
        {
            if (_list.Count == 1 && _list[0] == node)
                return;
            _list.Clear();
            _list.Add(node);
            _treeList.OnSelectionChanged();
        }

        internal void RemoveTree(TreeListNode node)
        {
            if (_list.RemoveAll(n => n == node || n.HasAsParent(node)) > 0)
                _treeList.OnSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
