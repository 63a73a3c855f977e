// Stand-in for the DevExpress.XtraTab library (namespace DevExpress.XtraTab and its
// sub-namespaces), which no served package provides. Only the members this product calls: a tab
// control that draws its page headers on any side, shows the selected page, asks before a page
// change (which a handler may cancel), tells after it, and finds the header under a point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top, Bottom, Left, Right }

    public enum TabOrientation { Default, Horizontal, Vertical }

    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InTabControlHeader, InActiveTabPageHeaderAndOnMouseHover, InAllTabPagesAndTabControlHeader }

    public interface IXtraTabPage
    {
        string Text { get; }
        Image Image { get; }
        bool PageVisible { get; }
        bool PageEnabled { get; }
    }

    public interface IXtraTab
    {
        BaseTabControlViewInfo ViewInfo { get; }
        int PageCount { get; }
        IXtraTabPage GetTabPage(int index);
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    public delegate void TabPageCancelEventHandler(object sender, TabPageCancelEventArgs e);

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; private set; }
        public XtraTabPage Page { get; private set; }
    }

    public class TabPageChangingEventArgs : TabPageChangedEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
        public bool Cancel { get; set; }
    }

    public class TabPageCancelEventArgs : CancelEventArgs
    {
        public TabPageCancelEventArgs(XtraTabPage page) { Page = page; }
        public XtraTabPage Page { get; private set; }
    }

    /// <summary>A page of a tab control: a panel with a header text and image.</summary>
    public class XtraTabPage : Panel, IXtraTabPage
    {
        private bool _pageVisible = true;
        private bool _pageEnabled = true;
        private Image _image;

        public XtraTabPage() { Visible = false; }
        public XtraTabPage(string text) : this() { Text = text; }

        public XtraTabControl TabControl { get { return Parent as XtraTabControl; } }
        public Image Image { get { return _image; } set { _image = value; OwnerChanged(); } }
        public string Tooltip { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool PageVisible { get { return _pageVisible; } set { _pageVisible = value; OwnerChanged(); } }
        public bool PageEnabled { get { return _pageEnabled; } set { _pageEnabled = value; OwnerChanged(); } }
        public ClosePageButtonShowMode ShowCloseButton { get; set; }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); OwnerChanged(); }

        private void OwnerChanged()
        {
            if (TabControl != null)
                TabControl.PagesChanged();
        }
    }

    /// <summary>The pages of a tab control, in header order.</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        private readonly List<XtraTabPage> _pages = new List<XtraTabPage>();
        private readonly XtraTabControl _owner;

        internal XtraTabPageCollection(XtraTabControl owner) { _owner = owner; }

        public int Count { get { return _pages.Count; } }
        public XtraTabPage this[int index] { get { return _pages[index]; } }
        public XtraTabPage Add() { return Add(string.Empty); }
        public XtraTabPage Add(string text) { XtraTabPage page = new XtraTabPage(text); Add(page); return page; }
        public void Add(XtraTabPage page) { Insert(_pages.Count, page); }
        public void AddRange(XtraTabPage[] pages) { foreach (XtraTabPage page in pages) Add(page); }
        public bool Contains(XtraTabPage page) { return _pages.Contains(page); }
        public int IndexOf(XtraTabPage page) { return _pages.IndexOf(page); }

        public void Insert(int index, XtraTabPage page)
        {
            if (_pages.Contains(page))
                return;
            _pages.Insert(Math.Max(0, Math.Min(index, _pages.Count)), page);
            _owner.OnPageAdded(page);
        }

        public void Remove(XtraTabPage page)
        {
            if (_pages.Remove(page))
                _owner.OnPageRemoved(page);
        }

        public void RemoveAt(int index) { Remove(_pages[index]); }

        public void Clear() { foreach (XtraTabPage page in _pages.ToList()) Remove(page); }

        /// <summary>Moves the page to the position.</summary>
        public void Move(int newPosition, XtraTabPage page)
        {
            if (!_pages.Remove(page))
                return;
            _pages.Insert(Math.Max(0, Math.Min(newPosition, _pages.Count)), page);
            _owner.PagesChanged();
        }

        public IEnumerator<XtraTabPage> GetEnumerator() { return _pages.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _pages.GetEnumerator(); }
    }

    /// <summary>A tab control: page headers drawn along one side, the selected page filling the rest.</summary>
    public class XtraTabControl : Control, IXtraTab, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { PagesChanged(); }

        private const int HeaderSize = 24;
        private readonly BaseTabControlViewInfo _viewInfo;
        private XtraTabPage _selectedPage;
        private TabHeaderLocation _headerLocation;
        private DefaultBoolean _showTabHeader = DefaultBoolean.Default;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            _viewInfo = new BaseTabControlViewInfo();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Size = new Size(300, 200);
        }

        public XtraTabPageCollection TabPages { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
        public TabOrientation HeaderOrientation { get; set; }
        public bool MultiLine { get; set; }
        public object Images { get; set; }
        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;
        public event EventHandler CloseButtonClick;

        public TabHeaderLocation HeaderLocation { get { return _headerLocation; } set { _headerLocation = value; PagesChanged(); } }
        public DefaultBoolean ShowTabHeader { get { return _showTabHeader; } set { _showTabHeader = value; PagesChanged(); } }

        public XtraTabPage SelectedTabPage
        {
            get { return _selectedPage; }
            set
            {
                if (value == _selectedPage || (value != null && !TabPages.Contains(value)))
                    return;
                ViewInfoTabPageChangingEventArgs changing = new ViewInfoTabPageChangingEventArgs(_selectedPage, value);
                OnSelectedPageChanging(this, changing);
                if (changing.Cancel)
                    return;
                XtraTabPage previous = _selectedPage;
                _selectedPage = value;
                PagesChanged();
                OnSelectedPageChanged(this, new ViewInfoTabPageChangedEventArgs(previous, value));
            }
        }

        public int SelectedTabPageIndex
        {
            get { return _selectedPage == null ? -1 : TabPages.IndexOf(_selectedPage); }
            set { SelectedTabPage = value >= 0 && value < TabPages.Count ? TabPages[value] : null; }
        }

        BaseTabControlViewInfo IXtraTab.ViewInfo { get { CalcHeaders(); return _viewInfo; } }
        int IXtraTab.PageCount { get { return TabPages.Count; } }
        IXtraTabPage IXtraTab.GetTabPage(int index) { return TabPages[index]; }

        protected virtual void OnSelectedPageChanging(object sender, ViewInfoTabPageChangingEventArgs e)
        {
            if (SelectedPageChanging != null)
                SelectedPageChanging(this, e);
        }

        protected virtual void OnSelectedPageChanged(object sender, ViewInfoTabPageChangedEventArgs e)
        {
            if (SelectedPageChanged != null)
                SelectedPageChanged(this, e);
        }

        internal void OnPageAdded(XtraTabPage page)
        {
            Controls.Add(page);
            if (_selectedPage == null && page.PageVisible)
                SelectedTabPage = page;
            PagesChanged();
        }

        internal void OnPageRemoved(XtraTabPage page)
        {
            Controls.Remove(page);
            if (page == _selectedPage)
                SelectedTabPage = TabPages.FirstOrDefault(p => p.PageVisible);
            PagesChanged();
        }

        internal void PagesChanged()
        {
            PerformLayout();
            Invalidate();
        }

        private bool HeadersShown { get { return _showTabHeader != DefaultBoolean.False; } }
        private bool Vertical { get { return _headerLocation == TabHeaderLocation.Left || _headerLocation == TabHeaderLocation.Right; } }

        /// <summary>The area the selected page takes.</summary>
        public Rectangle DisplayRectangleOfPages
        {
            get
            {
                Rectangle r = ClientRectangle;
                if (!HeadersShown)
                    return r;
                switch (_headerLocation)
                {
                    case TabHeaderLocation.Bottom: return new Rectangle(r.X, r.Y, r.Width, Math.Max(0, r.Height - HeaderSize));
                    case TabHeaderLocation.Left: return new Rectangle(r.X + HeaderSize, r.Y, Math.Max(0, r.Width - HeaderSize), r.Height);
                    case TabHeaderLocation.Right: return new Rectangle(r.X, r.Y, Math.Max(0, r.Width - HeaderSize), r.Height);
                    default: return new Rectangle(r.X, r.Y + HeaderSize, r.Width, Math.Max(0, r.Height - HeaderSize));
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (TabPages == null)
                return;
            Rectangle pageBounds = DisplayRectangleOfPages;
            foreach (XtraTabPage page in TabPages)
            {
                page.Bounds = pageBounds;
                page.Visible = page == _selectedPage;
            }
        }

        /// <summary>Lays the visible page headers one after another along the header side.</summary>
        private void CalcHeaders()
        {
            _viewInfo.HeaderInfo.AllPages.Clear();
            if (!HeadersShown)
                return;
            Rectangle r = ClientRectangle;
            int offset = 2;
            using (Graphics g = CreateGraphics())
            {
                foreach (XtraTabPage page in TabPages)
                {
                    if (!page.PageVisible)
                        continue;
                    int length = (int)g.MeasureString(page.Text ?? string.Empty, Font).Width + 16 + (page.Image != null ? page.Image.Width + 2 : 0);
                    Rectangle bounds;
                    switch (_headerLocation)
                    {
                        case TabHeaderLocation.Bottom: bounds = new Rectangle(offset, r.Bottom - HeaderSize, length, HeaderSize); break;
                        case TabHeaderLocation.Left: bounds = new Rectangle(0, offset, HeaderSize, length); break;
                        case TabHeaderLocation.Right: bounds = new Rectangle(r.Right - HeaderSize, offset, HeaderSize, length); break;
                        default: bounds = new Rectangle(offset, 0, length, HeaderSize); break;
                    }
                    _viewInfo.HeaderInfo.AllPages.Add(new BaseTabPageViewInfo(page, bounds));
                    offset += length + 2;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            CalcHeaders();
            Graphics g = e.Graphics;
            foreach (BaseTabPageViewInfo info in _viewInfo.HeaderInfo.AllPages)
            {
                XtraTabPage page = (XtraTabPage)info.Page;
                g.FillRectangle(page == _selectedPage ? SystemBrushes.Window : SystemBrushes.Control, info.Bounds);
                g.DrawRectangle(SystemPens.ControlDark, info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1);
                Rectangle text = info.Bounds;
                if (page.Image != null)
                {
                    g.DrawImage(page.Image, text.X + 3, text.Y + 3, Math.Min(16, page.Image.Width), Math.Min(16, page.Image.Height));
                    if (!Vertical)
                        text = new Rectangle(text.X + 20, text.Y, Math.Max(0, text.Width - 20), text.Height);
                }
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    if (Vertical)
                        format.FormatFlags = StringFormatFlags.DirectionVertical;
                    g.DrawString(page.Text ?? string.Empty, Font, page.PageEnabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, text, format);
                }
            }
        }

        /// <summary>What is under the point: a page header, the page area or nothing.</summary>
        public XtraTabHitInfo CalcHitInfo(Point point)
        {
            CalcHeaders();
            foreach (BaseTabPageViewInfo info in _viewInfo.HeaderInfo.AllPages)
            {
                if (info.Bounds.Contains(point))
                    return new XtraTabHitInfo(point, XtraTabHitTest.PageHeader, (XtraTabPage)info.Page);
            }
            if (_selectedPage != null && DisplayRectangleOfPages.Contains(point))
                return new XtraTabHitInfo(point, XtraTabHitTest.PageClient, _selectedPage);
            return new XtraTabHitInfo(point, XtraTabHitTest.None, null);
        }

        /// <summary>A click on an enabled page header selects that page.</summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            XtraTabHitInfo hit = CalcHitInfo(e.Location);
            if (hit.HitTest == XtraTabHitTest.PageHeader && hit.Page.PageEnabled)
                SelectedTabPage = hit.Page;
        }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public enum XtraTabHitTest { None, PageHeader, PageClient, PageHeaderButtons }

    public class XtraTabHitInfo
    {
        public XtraTabHitInfo(Point hitPoint, XtraTabHitTest hitTest, XtraTabPage page) { HitPoint = hitPoint; HitTest = hitTest; Page = page; }
        public Point HitPoint { get; private set; }
        public XtraTabHitTest HitTest { get; private set; }
        public XtraTabPage Page { get; private set; }
    }

    public class BaseTabPageViewInfo
    {
        public BaseTabPageViewInfo(IXtraTabPage page, Rectangle bounds) { Page = page; Bounds = bounds; }
        public IXtraTabPage Page { get; private set; }
        public Rectangle Bounds { get; private set; }
    }

    public class BaseTabHeaderViewInfo
    {
        public List<BaseTabPageViewInfo> AllPages { get; } = new List<BaseTabPageViewInfo>();
    }

    public class BaseTabControlViewInfo
    {
        public BaseTabHeaderViewInfo HeaderInfo { get; } = new BaseTabHeaderViewInfo();
    }

    public class ViewInfoTabPageChangedEventArgs : TabPageChangedEventArgs
    {
        public ViewInfoTabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
    }

    public class ViewInfoTabPageChangingEventArgs : TabPageChangingEventArgs
    {
        public ViewInfoTabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
    }
}
