using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Shows a list of items as links in a flowing panel, one link per item, with a context menu to
    /// open, move and delete them. Empty, it shows a hint text. The events hand out the item the
    /// link stands for (its Tag); what happens to the item is up to the subscribers.
    /// </summary>
    public class IQLinkedListBox : IQUserControlBase, IIQControl
    {
        /// <summary>
        /// The entries of the context menu of a link.
        /// </summary>
        [Flags]
        public enum LinkedBoxContextMenuItems
        {
            None = 0,
            Details = 1,
            MoveUp = 2,
            MoveDown = 4,
            Delete = 8,
            DeleteAll = 16,
            All = Details | MoveUp | MoveDown | Delete | DeleteAll
        }

        public delegate void ItemClickedHandler(object sender, ItemClickedEventArgs args);

        public delegate void ItemModifiedHandler(object sender, ItemModifiedEventArgs args);

        public delegate void ContextMenuOpendHandler(object sender, ContextMenuOpendArgs args);

        private readonly FlowLayoutPanel _contentPanel;
        private readonly Label _hintLabel;
        private bool _isLocked;

        /// <summary>
        /// True while a drag and drop rearranges the links; the size is not recalculated then.
        /// </summary>
        protected bool _doingDragDropOperation;

        public IQLinkedListBox()
        {
            _contentPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, WrapContents = true, BackColor = Color.White, Name = "ContentPanel" };
            _hintLabel = new Label { AutoSize = true, ForeColor = Color.Gray, Margin = new Padding(0), Name = "HintLabel" };
            _contentPanel.AllowDrop = true;
            _contentPanel.DragEnter += (s, e) => OnDragEnter(e);
            _contentPanel.DragDrop += (s, e) => OnDragDrop(e);
            Controls.Add(_contentPanel);
            ContextMenuItems = LinkedBoxContextMenuItems.Details;
            DisplayMember = string.Empty;
        }

        public event ItemClickedHandler ItemClicked;

        public event ItemClickedHandler ItemDoubleClicked;

        public event ItemModifiedHandler ItemOpening;

        public event ItemModifiedHandler ItemDeleted;

        public event ItemModifiedHandler ItemMovedUp;

        public event ItemModifiedHandler ItemMovedDown;

        public event ItemModifiedHandler AllItemsDeleted;

        /// <summary>
        /// Raised with the context menu (as sender) just before it opens for a link.
        /// </summary>
        public event ContextMenuOpendHandler ContextMenuOpend;

        /// <summary>
        /// Gets or sets the property of the items whose value is shown.
        /// </summary>
        [Category("Data")]
        public string DisplayMember { get; set; }

        [Category("Behavior")]
        [DefaultValue(LinkedBoxContextMenuItems.Details)]
        public LinkedBoxContextMenuItems ContextMenuItems { get; set; }

        /// <summary>
        /// Gets or sets the text shown while there are no links.
        /// </summary>
        [Category("Appearance")]
        public string HintText
        {
            get { return _hintLabel.Text; }
            set { _hintLabel.Text = value; }
        }

        /// <summary>
        /// Gets or sets the item of the link clicked last.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public object SelectedValue { get; set; }

        [Browsable(false)]
        public bool IsLocked
        {
            get { return _isLocked; }
        }

        /// <summary>
        /// Gets the panel the links flow in.
        /// </summary>
        [Browsable(false)]
        public FlowLayoutPanel ContentPanel
        {
            get { return _contentPanel; }
        }

        /// <summary>
        /// Gets the links (and the hint) in their order.
        /// </summary>
        [Browsable(false)]
        public Control.ControlCollection Labels
        {
            get { return _contentPanel.Controls; }
        }

        /// <summary>
        /// Adds a link for the item, followed by ";" when a separator is asked for.
        /// </summary>
        protected virtual LinkLabel AddLinkLabel(string name, object item, bool addSeperator)
        {
            RemoveHintText();
            string text = name ?? string.Empty;
            LinkLabel linkLabel = new LinkLabel
            {
                AutoSize = true,
                Margin = new Padding(0, 0, 2, 0),
                Tag = item,
                Text = addSeperator ? text + ";" : text,
                LinkArea = new LinkArea(0, text.Length)
            };
            linkLabel.LinkClicked += (s, e) => OnItemClicked(item);
            linkLabel.DoubleClick += (s, e) => OnItemDoubleClicked(item);
            linkLabel.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    ShowContextMenu(linkLabel, e.Location);
                }
            };
            _contentPanel.Controls.Add(linkLabel);
            CalculateAutoSize();
            return linkLabel;
        }

        /// <summary>
        /// Shows the hint text when there is no link.
        /// </summary>
        protected void AddHintText()
        {
            if (_contentPanel.Controls.Count == 0 && !string.IsNullOrEmpty(_hintLabel.Text))
            {
                _contentPanel.Controls.Add(_hintLabel);
            }
        }

        protected void RemoveHintText()
        {
            if (_contentPanel.Controls.Contains(_hintLabel))
            {
                _contentPanel.Controls.Remove(_hintLabel);
            }
        }

        /// <summary>
        /// The size the links take at the proposed width (up to MaximumSize.Height when set); a
        /// parent that lays the box out reads its height here.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = _contentPanel.GetPreferredSize(proposedSize);
            return new Size(Math.Max(size.Width, MinimumSize.Width), MaximumSize.Height == 0 ? size.Height : Math.Min(size.Height, MaximumSize.Height));
        }

        /// <summary>
        /// With AutoSize set, the height follows the links (up to MaximumSize.Height when set).
        /// Docked to fill, the parent's layout gives the height, from the preferred size.
        /// </summary>
        protected virtual void CalculateAutoSize()
        {
            if (_doingDragDropOperation || !AutoSize)
            {
                return;
            }

            if (Dock == DockStyle.Fill)
            {
                if (Parent != null)
                {
                    Parent.PerformLayout(this, "Bounds");
                }
                return;
            }

            Height = GetPreferredSize(new Size(Width, 0)).Height;
        }

        /// <summary>
        /// Builds the context menu of the entries in ContextMenuItems for the link's item.
        /// </summary>
        protected virtual void ShowContextMenu(LinkLabel linkLabel, Point location)
        {
            if (ContextMenuItems == LinkedBoxContextMenuItems.None)
            {
                return;
            }

            object item = linkLabel.Tag;
            ContextMenuStrip menu = new ContextMenuStrip();
            AddMenuItem(menu, LinkedBoxContextMenuItems.Details, "Details", () => OnItemModified(ItemOpening, item));
            AddMenuItem(menu, LinkedBoxContextMenuItems.MoveUp, "MoveUp", () => OnItemModified(ItemMovedUp, item));
            AddMenuItem(menu, LinkedBoxContextMenuItems.MoveDown, "MoveDown", () => OnItemModified(ItemMovedDown, item));
            AddMenuItem(menu, LinkedBoxContextMenuItems.Delete, "Delete", () => OnItemModified(ItemDeleted, item));
            AddMenuItem(menu, LinkedBoxContextMenuItems.DeleteAll, "DeleteAll", () => OnItemModified(AllItemsDeleted, item));

            if (ContextMenuOpend != null)
            {
                ContextMenuOpend(menu, new ContextMenuOpendArgs(linkLabel, item));
            }

            menu.Show(linkLabel, location);
        }

        private void AddMenuItem(ContextMenuStrip menu, LinkedBoxContextMenuItems entry, string name, Action action)
        {
            if ((ContextMenuItems & entry) == 0)
            {
                return;
            }

            ToolStripMenuItem menuItem = new ToolStripMenuItem(ResourceManager.GetString("IQLinkedListBox_" + name)) { Name = name };
            menuItem.Enabled = entry == LinkedBoxContextMenuItems.Details || !_isLocked;
            menuItem.Click += (s, e) => action();
            menu.Items.Add(menuItem);
        }

        protected virtual void OnItemClicked(object item)
        {
            SelectedValue = item;
            if (ItemClicked != null)
            {
                ItemClicked(this, new ItemClickedEventArgs(item));
            }
        }

        protected virtual void OnItemDoubleClicked(object item)
        {
            if (ItemDoubleClicked != null)
            {
                ItemDoubleClicked(this, new ItemClickedEventArgs(item));
            }
        }

        private void OnItemModified(ItemModifiedHandler handler, object item)
        {
            if (handler != null)
            {
                handler(this, new ItemModifiedEventArgs(item));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            CalculateAutoSize();
        }

        public void Lock()
        {
            _isLocked = true;
        }

        public void Unlock()
        {
            _isLocked = false;
        }
    }
}
