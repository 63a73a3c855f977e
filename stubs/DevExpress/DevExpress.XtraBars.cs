// Stand-in for the DevExpress.XtraBars library (namespace DevExpress.XtraBars and its
// sub-namespaces), which no served package provides. Only the members this product calls: bar
// items and their links, popup menus shown as WinForms context menus, a ribbon control that draws
// its pages, groups and items and raises ItemClick for a clicked item, galleries of items, the
// ribbon form and the bar localizer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public enum BarItemPaintStyle { Standard, Caption, CaptionGlyph, CaptionInMenu }

    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public delegate void ItemCancelEventHandler(object sender, ItemCancelEventArgs e);

    public class ItemCancelEventArgs : CancelEventArgs
    {
        public ItemCancelEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    /// <summary>A command of a bar, menu or ribbon: a caption, images, a super tip and ItemClick.</summary>
    public class BarItem : Component
    {
        private string _caption = string.Empty;
        private bool _enabled = true;

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public string Caption { get { return _caption; } set { _caption = value ?? string.Empty; OnChanged(); } }
        public string Hint { get; set; }
        public string Description { get; set; }
        public Image Glyph { get; set; }
        public Image LargeGlyph { get; set; }
        public int ImageIndex { get; set; } = -1;
        public SuperToolTip SuperTip { get; set; }
        public bool Enabled { get { return _enabled; } set { _enabled = value; OnChanged(); } }
        public BarItemVisibility Visibility { get; set; }
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public Shortcut ItemShortcut { get; set; }
        public BarManager Manager { get; set; }
        public RibbonControl Ribbon { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();
        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;
        public event EventHandler ItemChanged;

        public void PerformClick() { PerformClick(Links.FirstOrDefault()); }

        /// <summary>Runs the click of the item, when it is enabled.</summary>
        public virtual void PerformClick(BarItemLink link)
        {
            if (!Enabled)
                return;
            ItemClickEventArgs e = new ItemClickEventArgs(this, link);
            if (ItemPress != null)
                ItemPress(this, e);
            OnClick(link);
            if (ItemClick != null)
                ItemClick(this, e);
            if (Ribbon != null)
                Ribbon.RaiseItemClick(e);
            if (Manager != null)
                Manager.RaiseItemClick(e);
        }

        protected virtual void OnClick(BarItemLink link) { }

        protected void OnChanged()
        {
            if (ItemChanged != null)
                ItemChanged(this, EventArgs.Empty);
            if (Ribbon != null)
                Ribbon.Invalidate();
        }

        public override string ToString() { return Caption; }
    }

    public class BarStaticItem : BarItem { }

    public class BarHeaderItem : BarItem { }

    /// <summary>A button item; a check button toggles Down when clicked.</summary>
    public class BarButtonItem : BarItem
    {
        private bool _down;

        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; if (manager != null) manager.Items.Add(this); }

        public BarButtonStyle ButtonStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        public bool AllowAllUp { get; set; }
        public int GroupIndex { get; set; }
        public virtual PopupControl DropDownControl { get; set; }
        public bool DropDownEnabled { get; set; } = true;
        public event ItemClickEventHandler DownChanged;

        public bool Down
        {
            get { return _down; }
            set
            {
                if (_down == value)
                    return;
                _down = value;
                OnChanged();
                if (DownChanged != null)
                    DownChanged(this, new ItemClickEventArgs(this, Links.FirstOrDefault()));
            }
        }

        protected override void OnClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown)
                Down = AllowAllUp || !Down || GroupIndex == 0 ? !Down : Down;
        }
    }

    public class BarCheckItem : BarItem
    {
        public bool Checked { get; set; }
        protected override void OnClick(BarItemLink link) { Checked = !Checked; }
    }

    /// <summary>An item holding an editor of its repository item; its value is EditValue.</summary>
    public class BarEditItem : BarItem
    {
        private object _editValue;

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; } = 100;
        public event ItemCancelEventHandler ShowingEditor;
        public event ItemClickEventHandler ShownEditor;
        public int Width { get { return EditWidth; } set { EditWidth = value; } }
        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value))
                    return;
                _editValue = value;
                if (EditValueChanged != null)
                    EditValueChanged(this, EventArgs.Empty);
                OnChanged();
            }
        }
    }

    /// <summary>A sub-menu item: its links are shown when it is opened.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(this); }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
        public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }
        public event EventHandler Popup;
        internal void RaisePopup() { if (Popup != null) Popup(this, EventArgs.Empty); }
    }

    /// <summary>A place where an item is shown: in a menu, a ribbon group or a toolbar.</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item, object owner) { Item = item; Owner = owner; }
        public BarItem Item { get; private set; }
        public object Owner { get; private set; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public string Caption { get { return Item.Caption; } }
        public bool Enabled { get { return Item.Enabled; } }
        public virtual Rectangle Bounds { get; internal set; }
        public Rectangle ScreenBounds { get; internal set; }
        public void Focus() { }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> _links = new List<BarItemLink>();

        public BarItemLinkCollection(object owner) { Owner = owner; }

        public object Owner { get; private set; }
        public int Count { get { return _links.Count; } }
        public BarItemLink this[int index] { get { return _links[index]; } }
        public event CollectionChangeEventHandler CollectionChanged;

        public BarItemLink Add(BarItem item) { return Insert(_links.Count, item); }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = Add(item);
            link.BeginGroup = beginGroup;
            return link;
        }

        public BarItemLink Insert(int index, BarItem item)
        {
            BarItemLink link = new BarItemLink(item, Owner);
            _links.Insert(index, link);
            item.Links.Add(link);
            Changed(CollectionChangeAction.Add, link);
            return link;
        }

        public void AddRange(BarItem[] items) { foreach (BarItem item in items) Add(item); }

        public void Remove(BarItemLink link)
        {
            if (_links.Remove(link))
            {
                link.Item.Links.Remove(link);
                Changed(CollectionChangeAction.Remove, link);
            }
        }

        public void Remove(BarItem item) { foreach (BarItemLink link in _links.Where(l => l.Item == item).ToList()) Remove(link); }
        public void RemoveAt(int index) { Remove(_links[index]); }
        public bool Contains(BarItem item) { return _links.Any(l => l.Item == item); }
        public int IndexOf(BarItemLink link) { return _links.IndexOf(link); }

        public void Clear()
        {
            foreach (BarItemLink link in _links)
                link.Item.Links.Remove(link);
            _links.Clear();
            Changed(CollectionChangeAction.Refresh, null);
        }

        private void Changed(CollectionChangeAction action, object element) { if (CollectionChanged != null) CollectionChanged(this, new CollectionChangeEventArgs(action, element)); }
        public IEnumerator<BarItemLink> GetEnumerator() { return _links.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _links.GetEnumerator(); }
    }

    /// <summary>The items of a bar manager or a ribbon.</summary>
    public class BarItems : IEnumerable<BarItem>
    {
        private readonly List<BarItem> _items = new List<BarItem>();

        internal BarItems(BarManager manager, RibbonControl ribbon) { Manager = manager; RibbonOwner = ribbon; }

        internal BarManager Manager { get; private set; }
        internal RibbonControl RibbonOwner { get; private set; }
        public int Count { get { return _items.Count; } }
        public BarItem this[int index] { get { return _items[index]; } }
        public BarItem this[string name] { get { return _items.FirstOrDefault(i => i.Name == name); } }

        public void Add(BarItem item)
        {
            if (_items.Contains(item))
                return;
            _items.Add(item);
            if (Manager != null && item.Manager == null)
                item.Manager = Manager;
            if (RibbonOwner != null)
                item.Ribbon = RibbonOwner;
        }

        public void AddRange(BarItem[] items) { foreach (BarItem item in items) Add(item); }
        public bool Contains(BarItem item) { return _items.Contains(item); }

        /// <summary>Removes the item and every link to it.</summary>
        public void Remove(BarItem item)
        {
            _items.Remove(item);
            foreach (BarItemLink link in item.Links.ToList())
            {
                BarItemLinkCollection links = GetLinks(link.Owner);
                if (links != null)
                    links.Remove(link);
            }
        }

        public void Clear() { foreach (BarItem item in _items.ToList()) Remove(item); }

        private static BarItemLinkCollection GetLinks(object owner)
        {
            if (owner is BarSubItem) return ((BarSubItem)owner).ItemLinks;
            if (owner is PopupMenu) return ((PopupMenu)owner).ItemLinks;
            if (owner is RibbonPageGroup) return ((RibbonPageGroup)owner).ItemLinks;
            if (owner is RibbonQuickAccessToolbar) return ((RibbonQuickAccessToolbar)owner).ItemLinks;
            return null;
        }

        public IEnumerator<BarItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
    }

    /// <summary>Holds the items of the bars and menus of a form.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { Items = new BarItems(this, null); }
        public BarManager(IContainer container) : this() { container.Add(this); }

        public BarItems Items { get; private set; }
        public Control Form { get; set; }
        public int MaxItemId { get; set; }
        public BarAndDockingController Controller { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public bool AllowCustomization { get; set; }
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { LookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel(this); }
        public BarAndDockingController(IContainer container) : this() { container.Add(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; private set; }
        public BarManagerProperties PropertiesBar { get; } = new BarManagerProperties();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Something shown in a popup below a control or item.</summary>
    public class PopupControl : Component, IDXDropDownControl
    {
        public BarManager Manager { get; set; }
        public RibbonControl Ribbon { get; set; }
        public virtual bool Visible { get { return false; } }
        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;

        public virtual void ShowPopup(Point screenPoint) { }
        public virtual void HidePopup() { }
        public void Show(Control control, Point location) { ShowPopup(control.PointToScreen(location)); }
        public void Hide() { HidePopup(); }

        /// <summary>Asks BeforePopup; false when a handler cancels.</summary>
        protected bool RaiseBeforePopup()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (BeforePopup != null)
                BeforePopup(this, e);
            if (!e.Cancel && Popup != null)
                Popup(this, EventArgs.Empty);
            return !e.Cancel;
        }

        protected void RaiseCloseUp() { if (CloseUp != null) CloseUp(this, EventArgs.Empty); }
    }

    /// <summary>A popup menu of item links, shown as a context menu; a clicked entry runs its item's click.</summary>
    public class PopupMenu : PopupControl
    {
        private ContextMenuStrip _menu;

        public PopupMenu() { ItemLinks = new BarItemLinkCollection(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }
        public PopupMenu(IContainer container) : this() { container.Add(this); }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public override bool Visible { get { return _menu != null && _menu.Visible; } }
        public bool ShowCaption { get; set; }
        public string MenuCaption { get; set; }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ClearLinks() { ItemLinks.Clear(); }
        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
        public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }

        public override void ShowPopup(Point screenPoint)
        {
            if (!RaiseBeforePopup())
                return;
            HidePopup();
            _menu = new ContextMenuStrip();
            FillMenuItems(_menu.Items, ItemLinks);
            _menu.Closed += (s, e) => RaiseCloseUp();
            _menu.Show(screenPoint);
        }

        public override void HidePopup()
        {
            if (_menu != null && _menu.Visible)
                _menu.Close();
        }

        /// <summary>The menu entries for the visible links: separators before BeginGroup links, sub-menus for sub items.</summary>
        internal static void FillMenuItems(ToolStripItemCollection target, BarItemLinkCollection links)
        {
            foreach (BarItemLink link in links)
            {
                if (!link.Visible || link.Item.Visibility == BarItemVisibility.Never)
                    continue;
                if (link.BeginGroup && target.Count > 0)
                    target.Add(new ToolStripSeparator());
                target.Add(CreateMenuItem(link));
            }
        }

        private static ToolStripItem CreateMenuItem(BarItemLink link)
        {
            BarItem item = link.Item;
            BarEditItem editItem = item as BarEditItem;
            if (editItem != null)
            {
                ToolStripTextBox box = new ToolStripTextBox { Text = Convert.ToString(editItem.EditValue), ToolTipText = item.Caption };
                box.TextChanged += (s, e) => editItem.EditValue = box.Text;
                return box;
            }
            ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption, item.Glyph) { Enabled = item.Enabled, ToolTipText = item.Hint };
            BarButtonItem button = item as BarButtonItem;
            if (button != null)
                menuItem.Checked = button.Down;
            BarSubItem subItem = item as BarSubItem;
            if (subItem != null)
            {
                menuItem.DropDownOpening += (s, e) => subItem.RaisePopup();
                FillMenuItems(menuItem.DropDownItems, subItem.ItemLinks);
            }
            else
                menuItem.Click += (s, e) => item.PerformClick(link);
            return menuItem;
        }
    }
}

namespace DevExpress.XtraBars.Localization
{
    public enum BarString { None, AddOrRemove, ResetBar, ResetBarCaption, CustomizeButton, CustomizeWindowCaption, MenuAnimationSystem, MenuAnimationNone, MenuAnimationSlide, MenuAnimationFade, MenuAnimationUnfold, MenuAnimationRandom, RibbonToolbarAbove, RibbonToolbarBelow, RibbonToolbarAddItem, RibbonToolbarRemoveItem, RibbonToolbarMinimizeRibbon, RibbonGalleryFilter, RibbonGalleryFilterNone, BarUnassignedItems, BarAllItems, PopupMenuEditor }

    /// <summary>The texts of bars, menus and ribbons; the active localizer is shared.</summary>
    public class BarLocalizer : DevExpress.Utils.Localization.XtraLocalizer<BarString>
    {
        private static BarLocalizer _active = new BarLocalizer();
        public static BarLocalizer Active { get { return _active; } set { _active = value ?? new BarLocalizer(); } }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonFormStyle { Standard, Ribbon }

    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2019, TabletOffice, OfficeUniversal, MacOffice }

    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    public enum RibbonVisibility { Auto, Visible, Hidden }

    public enum GalleryItemGroupCaptionAlignment { Left, Center, Right, Stretch }

    public enum GallerySizeMode { None, Vertical, Both, Default }

    public delegate void GalleryItemCustomDrawEventHandler(object sender, GalleryItemCustomDrawEventArgs e);

    public class GalleryItemCustomDrawEventArgs : EventArgs
    {
        public GalleryItemCustomDrawEventArgs(GraphicsCache cache, GalleryItem item, object itemInfo, Rectangle bounds) { Cache = cache; Item = item; ItemInfo = itemInfo; Bounds = bounds; }
        public GraphicsCache Cache { get; private set; }
        public GalleryItem Item { get; private set; }
        public object ItemInfo { get; private set; }
        public Rectangle Bounds { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(BaseGallery gallery, GalleryItem item) { Gallery = gallery; Item = item; }
        public BaseGallery Gallery { get; private set; }
        public GalleryItem Item { get; private set; }
    }

    /// <summary>An entry of a gallery: caption, images and a checked state.</summary>
    public class GalleryItem
    {
        public GalleryItem() { }
        public GalleryItem(Image image, string caption, string description) { Image = image; Caption = caption; Description = description; }

        public string Caption { get; set; }
        public string Description { get; set; }
        public string Hint { get; set; }
        public object Tag { get; set; }
        public object Value { get; set; }
        public Image Image { get; set; }
        public Image HoverImage { get; set; }
        public bool Checked { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public GalleryItemGroup GalleryGroup { get; internal set; }
        public BaseGallery Gallery { get { return GalleryGroup != null ? GalleryGroup.Gallery : null; } }
        public override string ToString() { return Caption; }
    }

    public class GalleryItemCollection : CollectionBase
    {
        private readonly GalleryItemGroup _group;
        internal GalleryItemCollection(GalleryItemGroup group) { _group = group; }
        public GalleryItem this[int index] { get { return (GalleryItem)List[index]; } }
        public int Add(GalleryItem item) { return List.Add(item); }
        public void AddRange(GalleryItem[] items) { foreach (GalleryItem item in items) List.Add(item); }
        public void Remove(GalleryItem item) { List.Remove(item); }
        public bool Contains(GalleryItem item) { return List.Contains(item); }
        protected override void OnInsertComplete(int index, object value) { ((GalleryItem)value).GalleryGroup = _group; }
    }

    /// <summary>A captioned group of gallery items.</summary>
    public class GalleryItemGroup
    {
        public GalleryItemGroup() { Items = new GalleryItemCollection(this); }
        public string Caption { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public GalleryItemGroupCaptionAlignment CaptionAlignment { get; set; }
        public GalleryItemCollection Items { get; private set; }
        public BaseGallery Gallery { get; internal set; }
    }

    public class GalleryItemGroupCollection : CollectionBase
    {
        private readonly BaseGallery _gallery;
        internal GalleryItemGroupCollection(BaseGallery gallery) { _gallery = gallery; }
        public GalleryItemGroup this[int index] { get { return (GalleryItemGroup)List[index]; } }
        public int Add(GalleryItemGroup group) { return List.Add(group); }
        public void AddRange(GalleryItemGroup[] groups) { foreach (GalleryItemGroup group in groups) List.Add(group); }
        public void Remove(GalleryItemGroup group) { List.Remove(group); }
        protected override void OnInsertComplete(int index, object value) { if (((GalleryItemGroup)value).Gallery == null) ((GalleryItemGroup)value).Gallery = _gallery; }
    }

    public class GalleryAppearances
    {
        public AppearanceObject ItemCaption { get { return ItemCaptionAppearance.Normal; } }
        public AppearanceObject ItemDescription { get { return ItemDescriptionAppearance.Normal; } }
        public StateAppearances ItemCaptionAppearance { get; } = new StateAppearances();
        public StateAppearances ItemDescriptionAppearance { get; } = new StateAppearances();
        public StateAppearances ItemAppearance { get; } = new StateAppearances();
        public AppearanceObject GroupCaption { get; } = new AppearanceObject();
    }

    /// <summary>Groups of items with their layout settings.</summary>
    public class BaseGallery
    {
        public BaseGallery() { Groups = new GalleryItemGroupCollection(this); }

        public GalleryItemGroupCollection Groups { get; private set; }
        public GalleryAppearances Appearance { get; } = new GalleryAppearances();
        public int ColumnCount { get; set; } = 4;
        public int RowCount { get; set; } = 3;
        public int MinimumColumnCount { get; set; }
        public bool ShowItemText { get; set; }
        public bool ShowGroupCaption { get; set; } = true;
        public Size ImageSize { get; set; } = new Size(32, 32);
        public bool FixedImageSize { get; set; } = true;
        public Locations ItemImageLocation { get; set; }
        public GallerySizeMode SizeMode { get; set; }
        public string FilterCaption { get; set; }
        public bool AllowFilter { get; set; } = true;
        public GalleryItem FirstVisibleItem { get; private set; }
        public event GalleryItemClickEventHandler ItemClick;
        public event GalleryItemCustomDrawEventHandler CustomDrawItemImage;
        public event GalleryItemCustomDrawEventHandler CustomDrawItemText;

        public List<GalleryItem> GetAllItems() { return Groups.Cast<GalleryItemGroup>().SelectMany(g => g.Items.Cast<GalleryItem>()).ToList(); }
        public List<GalleryItem> GetCheckedItems() { return GetAllItems().Where(i => i.Checked).ToList(); }
        public void MakeVisible(GalleryItem item) { FirstVisibleItem = item; }
        public void SetItemCheck(GalleryItem item, bool isChecked) { item.Checked = isChecked; }

        /// <summary>Clicks an item: tells ItemClick.</summary>
        public void PerformItemClick(GalleryItem item) { if (ItemClick != null) ItemClick(this, new GalleryItemClickEventArgs(this, item)); }

        /// <summary>Draws an item's image and text into bounds, through the custom draw events first.</summary>
        public void DrawItem(Graphics graphics, GalleryItem item, Rectangle bounds)
        {
            using (GraphicsCache cache = new GraphicsCache(graphics))
            {
                Rectangle imageBounds = new Rectangle(bounds.Location, ImageSize);
                GalleryItemCustomDrawEventArgs e = new GalleryItemCustomDrawEventArgs(cache, item, null, imageBounds);
                if (CustomDrawItemImage != null)
                    CustomDrawItemImage(this, e);
                if (!e.Handled && item.Image != null)
                    graphics.DrawImage(item.Image, imageBounds);
                Rectangle textBounds = new Rectangle(bounds.X + ImageSize.Width + 2, bounds.Y, Math.Max(0, bounds.Width - ImageSize.Width - 2), bounds.Height);
                var info = new DevExpress.XtraBars.Ribbon.ViewInfo.GalleryItemViewInfo(Appearance, textBounds);
                e = new GalleryItemCustomDrawEventArgs(cache, item, info, textBounds);
                if (CustomDrawItemText != null)
                    CustomDrawItemText(this, e);
                if (!e.Handled && ShowItemText)
                    Appearance.ItemCaption.DrawString(cache, item.Caption, textBounds);
            }
        }
    }

    public class RibbonGallery : BaseGallery { }

    /// <summary>A drop-down showing a gallery as a menu of its items.</summary>
    public class GalleryDropDown : PopupMenu
    {
        private int _updateCount;

        public GalleryDropDown() { Gallery = new InDropDownGallery(); Gallery.CustomDrawItemImage += (s, e) => { if (GalleryCustomDrawItemImage != null) GalleryCustomDrawItemImage(this, e); }; Gallery.CustomDrawItemText += (s, e) => { if (GalleryCustomDrawItemText != null) GalleryCustomDrawItemText(this, e); }; }
        public GalleryDropDown(IContainer container) : this() { container.Add(this); }

        public InDropDownGallery Gallery { get; private set; }
        public string Name { get; set; }
        public bool IsUpdating { get { return _updateCount > 0; } }
        public event GalleryItemCustomDrawEventHandler GalleryCustomDrawItemImage;
        public event GalleryItemCustomDrawEventHandler GalleryCustomDrawItemText;
        public event GalleryItemClickEventHandler GalleryItemClick;
        public new void BeginUpdate() { _updateCount++; }
        public new void EndUpdate() { if (_updateCount > 0) _updateCount--; }

        /// <summary>Shows the gallery's items (checked ones ticked) and then the item links.</summary>
        public override void ShowPopup(Point screenPoint)
        {
            if (!RaiseBeforePopup())
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (GalleryItemGroup group in Gallery.Groups)
            {
                if (Gallery.ShowGroupCaption && !string.IsNullOrEmpty(group.Caption))
                    menu.Items.Add(new ToolStripLabel(group.Caption));
                foreach (GalleryItem item in group.Items)
                {
                    GalleryItem current = item;
                    ToolStripMenuItem entry = new ToolStripMenuItem(item.Caption, item.Image) { Checked = item.Checked, ToolTipText = item.Hint, Enabled = item.Enabled };
                    entry.Click += (s, e) => OnGalleryItemClick(current);
                    menu.Items.Add(entry);
                }
            }
            if (ItemLinks.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
                FillMenuItems(menu.Items, ItemLinks);
            }
            menu.Closed += (s, e) => RaiseCloseUp();
            menu.Show(screenPoint);
        }

        protected virtual void OnGalleryItemClick(GalleryItem item)
        {
            GalleryItemClickEventArgs e = new GalleryItemClickEventArgs(Gallery, item);
            if (GalleryItemClick != null)
                GalleryItemClick(this, e);
            Gallery.PerformItemClick(item);
        }
    }

    /// <summary>A ribbon item showing a gallery; its drop-down shows the gallery in full.</summary>
    public class RibbonGalleryBarItem : BarItem
    {
        public RibbonGallery Gallery { get; } = new RibbonGallery();
        public GalleryDropDown GalleryDropDown { get; set; }
        public event GalleryItemClickEventHandler GalleryItemClick;

        public void PerformGalleryItemClick(GalleryItem item)
        {
            if (GalleryItemClick != null)
                GalleryItemClick(this, new GalleryItemClickEventArgs(Gallery, item));
            Gallery.PerformItemClick(item);
        }
    }

    /// <summary>A group of item links on a ribbon page.</summary>
    public class RibbonPageGroup : Component
    {
        private string _text = string.Empty;

        public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(this); }
        public RibbonPageGroup(string text) : this() { Text = text; }

        public string Name { get; set; }
        public string Text { get { return _text; } set { _text = value ?? string.Empty; } }
        public Image Glyph { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool ShowCaptionButton { get; set; }
        public object Tag { get; set; }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public RibbonPage Page { get; internal set; }
    }

    public class RibbonPageGroupCollection : CollectionBase
    {
        private readonly RibbonPage _page;
        internal RibbonPageGroupCollection(RibbonPage page) { _page = page; }
        public RibbonPageGroup this[int index] { get { return (RibbonPageGroup)List[index]; } }
        public RibbonPageGroup this[string name] { get { return List.Cast<RibbonPageGroup>().FirstOrDefault(g => g.Name == name); } }
        public int Add(RibbonPageGroup group) { return List.Add(group); }
        public void AddRange(RibbonPageGroup[] groups) { foreach (RibbonPageGroup group in groups) List.Add(group); }
        public void Remove(RibbonPageGroup group) { List.Remove(group); }
        public bool Contains(RibbonPageGroup group) { return List.Contains(group); }
        protected override void OnInsertComplete(int index, object value) { ((RibbonPageGroup)value).Page = _page; }
    }

    /// <summary>A tab of a ribbon, holding groups.</summary>
    public class RibbonPage : Component
    {
        private string _text = string.Empty;

        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }
        public RibbonPage(string text) : this() { Text = text; }

        public string Name { get; set; }
        public string Text { get { return _text; } set { _text = value ?? string.Empty; } }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public Image Image { get; set; }
        public RibbonPageGroupCollection Groups { get; private set; }
        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageCategory Category { get; internal set; }
    }

    public class RibbonPageCollection : CollectionBase
    {
        private readonly RibbonControl _ribbon;
        private readonly RibbonPageCategory _category;
        internal RibbonPageCollection(RibbonControl ribbon, RibbonPageCategory category) { _ribbon = ribbon; _category = category; }
        public RibbonPage this[int index] { get { return (RibbonPage)List[index]; } }
        public RibbonPage this[string text] { get { return List.Cast<RibbonPage>().FirstOrDefault(p => p.Text == text); } }
        public int Add(RibbonPage page) { return List.Add(page); }
        public void AddRange(RibbonPage[] pages) { foreach (RibbonPage page in pages) List.Add(page); }
        public void Insert(int index, RibbonPage page) { List.Insert(index, page); }
        public void Remove(RibbonPage page) { List.Remove(page); }
        public bool Contains(RibbonPage page) { return List.Contains(page); }
        public int IndexOf(RibbonPage page) { return List.IndexOf(page); }

        protected override void OnInsertComplete(int index, object value)
        {
            RibbonPage page = (RibbonPage)value;
            page.Ribbon = _ribbon ?? (_category != null ? _category.Ribbon : null);
            page.Category = _category;
            if (_ribbon != null)
                _ribbon.Invalidate();
        }
    }

    /// <summary>A coloured set of context pages.</summary>
    public class RibbonPageCategory : Component
    {
        public RibbonPageCategory() { Pages = new RibbonPageCollection(null, this); }
        public RibbonPageCategory(string text, Color color) : this() { Text = text; Color = color; }
        public string Name { get; set; }
        public string Text { get; set; }
        public Color Color { get; set; }
        public bool Visible { get; set; } = true;
        public RibbonPageCollection Pages { get; private set; }
        public RibbonControl Ribbon { get; internal set; }
    }

    public class RibbonPageCategoryCollection : CollectionBase
    {
        private readonly RibbonControl _ribbon;
        internal RibbonPageCategoryCollection(RibbonControl ribbon) { _ribbon = ribbon; }
        public RibbonPageCategory this[int index] { get { return (RibbonPageCategory)List[index]; } }
        public int Add(RibbonPageCategory category) { return List.Add(category); }
        public void AddRange(RibbonPageCategory[] categories) { foreach (RibbonPageCategory c in categories) List.Add(c); }
        public void Remove(RibbonPageCategory category) { List.Remove(category); }
        protected override void OnInsertComplete(int index, object value) { ((RibbonPageCategory)value).Ribbon = _ribbon; }
    }

    public class RibbonBarItems : BarItems
    {
        internal RibbonBarItems(RibbonControl ribbon) : base(null, ribbon) { }
    }

    /// <summary>The quick access toolbar; its layout is the list of its items' names.</summary>
    public class RibbonQuickAccessToolbar
    {
        private readonly RibbonControl _ribbon;

        internal RibbonQuickAccessToolbar(RibbonControl ribbon) { _ribbon = ribbon; ItemLinks = new BarItemLinkCollection(this); }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public bool ShowCustomizeItem { get; set; } = true;

        /// <summary>Writes the names of the items on the toolbar, one a line.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Join("\n", ItemLinks.Select(l => l.Item.Name ?? string.Empty)));
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Puts the named items of the ribbon back on the toolbar, in the saved order.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            string[] names;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                names = reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ItemLinks.Clear();
            foreach (string name in names)
            {
                BarItem item = _ribbon.Items[name];
                if (item != null)
                    ItemLinks.Add(item);
            }
        }
    }

    /// <summary>
    /// A ribbon drawn plainly: the quick access toolbar and page captions in a top row, the
    /// selected page's groups and item captions below (hidden when minimized). A click on a page
    /// caption selects it; a click on an item runs its click.
    /// </summary>
    public class RibbonControl : Control
    {
        private const int RowHeight = 24;
        private readonly List<KeyValuePair<Rectangle, object>> _hitAreas = new List<KeyValuePair<Rectangle, object>>();
        private RibbonPage _selectedPage;
        private bool _minimized;
        private RibbonQuickAccessToolbarLocation _toolbarLocation;

        public RibbonControl()
        {
            Items = new RibbonBarItems(this);
            Pages = new RibbonPageCollection(this, null);
            PageCategories = new RibbonPageCategoryCollection(this);
            Toolbar = new RibbonQuickAccessToolbar(this);
            Dock = DockStyle.Top;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            UpdateHeight();
        }

        public RibbonBarItems Items { get; private set; }
        public RibbonPageCollection Pages { get; private set; }
        public RibbonPageCategoryCollection PageCategories { get; private set; }
        public RibbonQuickAccessToolbar Toolbar { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ToolTipController ToolTipController { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public Image ApplicationIcon { get; set; }
        public string ApplicationButtonText { get; set; }
        public string ApplicationCaption { get; set; }
        public int MaxItemId { get; set; }
        public bool ShowPageHeadersMode { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        public bool ShowExpandCollapseButton { get; set; } = true;
        public bool AllowMinimizeRibbon { get; set; } = true;
        public RibbonVisibility RibbonVisibility { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public event EventHandler MinimizedChanged;
        public event EventHandler ToolbarLocationChanged;
        public event EventHandler SelectedPageChanged;
        public event ItemClickEventHandler ItemClick;

        public bool Minimized
        {
            get { return _minimized; }
            set
            {
                if (_minimized == value)
                    return;
                _minimized = value;
                UpdateHeight();
                if (MinimizedChanged != null)
                    MinimizedChanged(this, EventArgs.Empty);
            }
        }

        public RibbonQuickAccessToolbarLocation ToolbarLocation
        {
            get { return _toolbarLocation; }
            set
            {
                if (_toolbarLocation == value)
                    return;
                _toolbarLocation = value;
                Invalidate();
                if (ToolbarLocationChanged != null)
                    ToolbarLocationChanged(this, EventArgs.Empty);
            }
        }

        public RibbonPage SelectedPage
        {
            get { return _selectedPage ?? VisiblePages.FirstOrDefault(); }
            set
            {
                if (_selectedPage == value)
                    return;
                _selectedPage = value;
                Invalidate();
                if (SelectedPageChanged != null)
                    SelectedPageChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The pages shown: the ribbon's own and those of visible categories.</summary>
        public IEnumerable<RibbonPage> VisiblePages
        {
            get
            {
                foreach (RibbonPage page in Pages)
                {
                    if (page.Visible)
                        yield return page;
                }
                foreach (RibbonPageCategory category in PageCategories)
                {
                    if (!category.Visible)
                        continue;
                    foreach (RibbonPage page in category.Pages)
                    {
                        if (page.Visible)
                            yield return page;
                    }
                }
            }
        }

        internal void RaiseItemClick(ItemClickEventArgs e) { if (ItemClick != null) ItemClick(this, e); }

        /// <summary>Puts an item's link on the quick access toolbar.</summary>
        protected virtual void OnAddToToolbar(BarItemLink link)
        {
            if (!Toolbar.ItemLinks.Contains(link.Item))
                Toolbar.ItemLinks.Add(link.Item);
            Invalidate();
        }

        /// <summary>Takes an item's link off the quick access toolbar.</summary>
        protected virtual void OnRemoveFromToolbar(BarItemLink link)
        {
            Toolbar.ItemLinks.Remove(link.Item);
            Invalidate();
        }

        public void AddToToolbar(BarItemLink link) { OnAddToToolbar(link); }
        public void RemoveFromToolbar(BarItemLink link) { OnRemoveFromToolbar(link); }

        private void UpdateHeight() { Height = _minimized ? RowHeight : RowHeight + 72; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _hitAreas.Clear();
            Graphics g = e.Graphics;
            g.Clear(SystemColors.Control);
            int x = 4;
            foreach (BarItemLink link in Toolbar.ItemLinks)
                x = DrawEntry(g, link.Item.Caption, link, x, 2, false);
            x += 8;
            foreach (RibbonPage page in VisiblePages)
                x = DrawEntry(g, page.Text, page, x, 2, page == SelectedPage);
            if (_minimized || SelectedPage == null)
                return;
            g.DrawLine(SystemPens.ControlDark, 0, RowHeight, Width, RowHeight);
            x = 4;
            foreach (RibbonPageGroup group in SelectedPage.Groups)
            {
                if (!group.Visible)
                    continue;
                int groupStart = x, y = RowHeight + 4, column = x;
                foreach (BarItemLink link in group.ItemLinks)
                {
                    if (!link.Visible || link.Item.Visibility == BarItemVisibility.Never)
                        continue;
                    BarButtonItem button = link.Item as BarButtonItem;
                    int right = DrawEntry(g, link.Item.Caption, link, column, y, button != null && button.Down, link.Item.Enabled);
                    x = Math.Max(x, right);
                    y += RowHeight - 4;
                    if (y > Height - 2 * RowHeight)
                    {
                        y = RowHeight + 4;
                        column = x + 4;
                    }
                }
                x = Math.Max(x, groupStart + TextRenderer.MeasureText(group.Text, Font).Width) + 6;
                TextRenderer.DrawText(g, group.Text, Font, new Rectangle(groupStart, Height - RowHeight + 4, x - groupStart, RowHeight - 6), SystemColors.GrayText, TextFormatFlags.HorizontalCenter);
                g.DrawLine(SystemPens.ControlDark, x, RowHeight + 4, x, Height - 4);
                x += 6;
            }
        }

        private int DrawEntry(Graphics g, string text, object target, int x, int y, bool selected, bool enabled = true)
        {
            Size size = TextRenderer.MeasureText(text ?? string.Empty, Font);
            Rectangle bounds = new Rectangle(x, y, size.Width + 10, RowHeight - 4);
            if (selected)
                g.FillRectangle(SystemBrushes.ControlLightLight, bounds);
            TextRenderer.DrawText(g, text, Font, bounds, enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            _hitAreas.Add(new KeyValuePair<Rectangle, object>(bounds, target));
            BarItemLink link = target as BarItemLink;
            if (link != null)
            {
                link.Bounds = bounds;
                link.ScreenBounds = RectangleToScreen(bounds);
            }
            return bounds.Right + 2;
        }

        /// <summary>A click on a page caption selects the page; a click on an item runs it.</summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (KeyValuePair<Rectangle, object> area in _hitAreas)
            {
                if (!area.Key.Contains(e.Location))
                    continue;
                RibbonPage page = area.Value as RibbonPage;
                if (page != null)
                {
                    SelectedPage = page;
                    return;
                }
                BarItemLink link = area.Value as BarItemLink;
                if (link != null)
                {
                    BarButtonItem button = link.Item as BarButtonItem;
                    if (button != null && button.DropDownControl != null && (button.ButtonStyle == BarButtonStyle.DropDown || button.ActAsDropDown))
                        button.DropDownControl.ShowPopup(PointToScreen(new Point(area.Key.Left, area.Key.Bottom)));
                    else if (link.Item is BarSubItem)
                    {
                        PopupMenu menu = new PopupMenu();
                        foreach (BarItemLink subLink in ((BarSubItem)link.Item).ItemLinks)
                            menu.ItemLinks.Add(subLink.Item, subLink.BeginGroup);
                        menu.ShowPopup(PointToScreen(new Point(area.Key.Left, area.Key.Bottom)));
                    }
                    else
                        link.Item.PerformClick(link);
                }
                return;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (AllowMinimizeRibbon && e.Y < RowHeight)
                Minimized = !Minimized;
        }
    }

    /// <summary>A form that can hold a ribbon; its RibbonFormStyle says whether the ribbon draws the caption.</summary>
    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public DefaultBoolean AllowDraggingByPageCategory { get; set; }
        public RibbonVisibility RibbonVisibility { get { return Ribbon != null ? Ribbon.RibbonVisibility : RibbonVisibility.Auto; } set { if (Ribbon != null) Ribbon.RibbonVisibility = value; } }
        protected virtual RibbonFormStyle RibbonFormStyle { get { return Ribbon != null ? RibbonFormStyle.Ribbon : RibbonFormStyle.Standard; } }
        public RibbonFormStyle FormStyle { get { return RibbonFormStyle; } }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public class InDropDownGallery : BaseGallery { }
}

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
    public class GalleryItemPaintAppearance
    {
        internal GalleryItemPaintAppearance(GalleryAppearances appearance) { ItemCaption = appearance.ItemCaption; ItemDescription = appearance.ItemDescription; }
        public AppearanceObject ItemCaption { get; private set; }
        public AppearanceObject ItemDescription { get; private set; }
    }

    /// <summary>Where a gallery item's caption and description are drawn.</summary>
    public class GalleryItemViewInfo
    {
        internal GalleryItemViewInfo(GalleryAppearances appearance, Rectangle textBounds)
        {
            PaintAppearance = new GalleryItemPaintAppearance(appearance);
            Bounds = textBounds;
            CaptionBounds = new Rectangle(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height / 2);
            DescriptionBounds = new Rectangle(textBounds.X, textBounds.Y + textBounds.Height / 2, textBounds.Width, textBounds.Height - textBounds.Height / 2);
        }

        public GalleryItemPaintAppearance PaintAppearance { get; private set; }
        public Rectangle Bounds { get; private set; }
        public Rectangle CaptionBounds { get; private set; }
        public Rectangle DescriptionBounds { get; private set; }
    }
}

namespace DevExpress.XtraBars
{
    /// <summary>Bar settings of a bar and docking controller.</summary>
    public class BarManagerProperties
    {
        public bool AllowLinkLighting { get; set; } = true;
        public System.Drawing.Size DefaultGlyphSize { get; set; }
        public System.Drawing.Size DefaultLargeGlyphSize { get; set; }
    }
}
