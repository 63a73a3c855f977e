// Stand-in for the DevExpress.XtraBars.Docking2010 library (namespace
// DevExpress.XtraBars.Docking2010 and its sub-namespaces), which no served package provides. Only
// the members this product calls: a document manager that shows its view's documents in the
// container control it is given, and the widget view the kanban board builds on (stack groups as
// columns of documents, each shown in a container with a caption bar and header buttons, moved
// between columns by dragging the caption). It does not animate: layout changes apply at once.
// The header buttons of DevExpress.XtraBars.Docking and DevExpress.XtraEditors.ButtonPanel are at
// the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>What owns a documents host: the manager whose view the host shows.</summary>
    public interface IDocumentsHostOwner
    {
        DocumentManager Manager { get; }
    }

    /// <summary>Holds a view of documents and the control the documents are shown in.</summary>
    public class DocumentManager : Component, ISupportInitialize, IDocumentsHostOwner
    {
        private DevExpress.XtraBars.Docking2010.Views.BaseView _view;
        private readonly Dictionary<ViewType, BaseRegistrator.Create> _registrators = new Dictionary<ViewType, BaseRegistrator.Create>();
        private bool _viewsRegistered;
        private int _initCount;
        private Control _host;

        public DocumentManager() { ViewCollection = new BaseViewCollection(); }
        public DocumentManager(IContainer container) : this() { container.Add(this); }

        public Control ContainerControl { get; set; }
        public Form MdiParent { get; set; }
        public BarAndDockingController Controller { get; set; }
        public BarAndDockingController BarAndDockingController { get; set; }
        public BarManager MenuManager { get; set; }
        public DefaultBoolean ShowThumbnailsInTaskBar { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public BaseViewCollection ViewCollection { get; private set; }

        DocumentManager IDocumentsHostOwner.Manager { get { return this; } }

        public DevExpress.XtraBars.Docking2010.Views.BaseView View
        {
            get { return _view; }
            set { _view = value; if (_view != null) _view.Manager = this; EnsureHost(); }
        }

        public void BeginInit() { _initCount++; }
        public void EndInit() { if (_initCount > 0) _initCount--; EnsureHost(); }

        /// <summary>Registers the registrator of each view type; the widget view has one by default.</summary>
        protected virtual void RegisterViews()
        {
            _registrators[ViewType.Widget] = view => new WidgetRegistrator(view as WidgetView);
        }

        protected void RegisterView<T>(ViewType type) where T : BaseRegistrator, new()
        {
            _registrators[type] = new T().GetCreate();
        }

        internal BaseRegistrator CreateRegistrator(DevExpress.XtraBars.Docking2010.Views.BaseView view)
        {
            if (!_viewsRegistered)
            {
                _viewsRegistered = true;
                RegisterViews();
            }
            BaseRegistrator.Create create;
            return _registrators.TryGetValue(view.Type, out create) ? create(view) : null;
        }

        /// <summary>The control the view's documents are shown in, once the manager has a container.</summary>
        public Control GetOwnerControl() { return _host; }

        /// <summary>What is at the point, given in the container control's client coordinates.</summary>
        public BaseViewHitInfo CalcHitInfo(Point point)
        {
            BaseRegistrator registrator = _view != null ? _view.Registrator : null;
            BaseViewHitInfo hitInfo = registrator != null ? registrator.CreateHitInfo() : new BaseViewHitInfo(_view);
            if (_host != null)
                point = new Point(point.X - _host.Left, point.Y - _host.Top);
            hitInfo.Calc(point);
            return hitInfo;
        }

        private void EnsureHost()
        {
            if (_initCount > 0 || _view == null || ContainerControl == null || _host != null)
                return;
            BaseRegistrator registrator = _view.Registrator;
            if (registrator == null)
                return;
            _host = registrator.CreateDocumentsHost(this);
            if (_host == null)
                return;
            _host.Dock = DockStyle.Fill;
            ContainerControl.Controls.Add(_host);
            _view.OnHostCreated(_host);
        }
    }

    public class BaseViewCollection : IEnumerable<DevExpress.XtraBars.Docking2010.Views.BaseView>
    {
        private readonly List<DevExpress.XtraBars.Docking2010.Views.BaseView> _items = new List<DevExpress.XtraBars.Docking2010.Views.BaseView>();
        public int Count { get { return _items.Count; } }
        public DevExpress.XtraBars.Docking2010.Views.BaseView this[int index] { get { return _items[index]; } }
        public void Add(DevExpress.XtraBars.Docking2010.Views.BaseView view) { if (!_items.Contains(view)) _items.Add(view); }
        public void AddRange(DevExpress.XtraBars.Docking2010.Views.BaseView[] views) { foreach (var view in views) Add(view); }
        public IEnumerator<DevExpress.XtraBars.Docking2010.Views.BaseView> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(BaseButton button) { Button = button; }
        public BaseButton Button { get; private set; }
    }

    public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

    /// <summary>What the caption bar of a document container shows, and where.</summary>
    public class FloatDocumentFormInfo
    {
        public Rectangle bounds;
        public string Caption { get; set; }
        public Image Image { get; set; }
        public Font Font { get; set; }
    }

    /// <summary>Draws the caption bar of a document container: background, image and caption.</summary>
    public class FloatDocumentFormPainter
    {
        protected virtual Color CaptionBackColor { get { return SystemColors.ControlLight; } }

        public virtual void Draw(GraphicsCache cache, FloatDocumentFormInfo info)
        {
            DrawCaptionBackground(cache, info);
            int x = info.bounds.X + 4;
            if (info.Image != null)
            {
                int size = Math.Min(16, info.bounds.Height);
                cache.DrawImage(info.Image, new Rectangle(x, info.bounds.Y + (info.bounds.Height - size) / 2, size, size));
                x += size + 4;
            }
            if (!string.IsNullOrEmpty(info.Caption))
            {
                using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                    cache.DrawString(info.Caption, info.Font ?? Control.DefaultFont, cache.GetSolidBrush(Color.Black), new Rectangle(x, info.bounds.Y, Math.Max(0, info.bounds.Right - x), info.bounds.Height), format);
            }
        }

        protected virtual void DrawCaptionBackground(GraphicsCache cache, FloatDocumentFormInfo info)
        {
            cache.FillRectangle(CaptionBackColor, info.bounds);
        }
    }

    /// <summary>Caption painter of a skin: the caption bar takes the skin's colour (a light one for the Office skins).</summary>
    public class FloatDocumentFormSkinPainter : FloatDocumentFormPainter
    {
        public FloatDocumentFormSkinPainter(ISkinProvider provider) { Provider = provider; }

        public ISkinProvider Provider { get; private set; }

        protected override Color CaptionBackColor
        {
            get
            {
                string skin = Provider != null ? Provider.SkinName : null;
                return skin != null && skin.StartsWith("Office", StringComparison.OrdinalIgnoreCase) ? Color.White : base.CaptionBackColor;
            }
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Base
{
    public enum CollectionChangedType { ElementAdded, ElementRemoved }

    public class CollectionChangedEventArgs<T> : EventArgs
    {
        public CollectionChangedEventArgs(T element, CollectionChangedType changedType) { Element = element; ChangedType = changedType; }
        public T Element { get; private set; }
        public CollectionChangedType ChangedType { get; private set; }
    }

    public delegate void CollectionChangedHandler<T>(CollectionChangedEventArgs<T> ea);
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum ViewType { Tabbed, NativeMdi, WindowsUI, Widget }

    /// <summary>The defaults a view gives its documents.</summary>
    public interface IBaseDocumentDefaultProperties { }

    /// <summary>The way a document manager arranges its documents.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        private readonly BaseDocumentCollection _documents;
        private BaseRegistrator _registrator;
        private BaseViewInfo _viewInfo;
        private int _layoutLock;
        private int _updateLock;

        public BaseView() { _documents = new BaseDocumentCollection(this); }
        public BaseView(IContainer container) : this() { if (container != null) container.Add(this); }

        public DocumentManager Manager { get; internal set; }
        public virtual ViewType Type { get { return ViewType.Tabbed; } }
        public BaseDocumentCollection Documents { get { return _documents; } }
        public BaseDocument ActiveDocument { get; private set; }
        public IBaseDocumentDefaultProperties DocumentProperties { get { return DocumentPropertiesCore; } }
        protected virtual IBaseDocumentDefaultProperties DocumentPropertiesCore { get { return null; } }

        public event DocumentEventHandler DocumentActivated;
        public event DocumentEventHandler DocumentAdded;
        public event DocumentEventHandler DocumentRemoved;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() { _updateLock++; }
        public void EndUpdate() { if (_updateLock > 0 && --_updateLock == 0) RequestLayout(); }
        public void SuspendLayout() { _layoutLock++; }
        public void ResumeLayout() { if (_layoutLock > 0 && --_layoutLock == 0) RequestLayout(); }

        internal bool IsLayoutLocked { get { return _layoutLock > 0 || _updateLock > 0; } }

        internal BaseRegistrator Registrator
        {
            get
            {
                if (_registrator == null && Manager != null)
                    _registrator = Manager.CreateRegistrator(this);
                return _registrator;
            }
        }

        internal BaseViewInfo ViewInfo
        {
            get
            {
                if (_viewInfo == null && Registrator != null)
                    _viewInfo = Registrator.CreateViewInfo();
                return _viewInfo;
            }
        }

        protected internal Control Host { get { return Manager != null ? Manager.GetOwnerControl() : null; } }

        /// <summary>Lays the documents out again in the host.</summary>
        protected virtual void OnLayoutChanged()
        {
            WidgetsHost host = Host as WidgetsHost;
            if (host != null)
                host.LayoutChanged();
        }

        internal void RequestLayout()
        {
            if (!IsLayoutLocked)
                OnLayoutChanged();
        }

        /// <summary>Makes a document of the control through the view's registrator, with its container in the host.</summary>
        public BaseDocument AddDocument(Control control)
        {
            BaseRegistrator registrator = Registrator;
            BaseDocument document = registrator != null ? registrator.CreateDocument(control) : new BaseDocument();
            document.Attach(this, control);
            _documents.AddCore(document);
            if (Host != null)
                CreateContainer(document);
            if (DocumentAdded != null)
                DocumentAdded(this, new DocumentEventArgs(document));
            return document;
        }

        internal void OnHostCreated(Control host)
        {
            foreach (BaseDocument document in _documents)
                if (document.Container == null)
                    CreateContainer(document);
        }

        private void CreateContainer(BaseDocument document)
        {
            DocumentContainer container = Registrator.CreateDocumentContainer(document);
            if (container == null)
                return;
            container.Visible = false;
            Host.Controls.Add(container);
            document.OnContainerCreated();
        }

        /// <summary>Makes the document of the control the active one; activating the active document again raises nothing.</summary>
        public void ActivateDocument(Control control)
        {
            BaseDocument document = _documents.FirstOrDefault(d => d.Control == control);
            if (document == null || document == ActiveDocument)
                return;
            ActiveDocument = document;
            if (DocumentActivated != null)
                DocumentActivated(this, new DocumentEventArgs(document));
        }

        internal virtual void OnDocumentRemoved(BaseDocument document)
        {
            if (ActiveDocument == document)
                ActiveDocument = null;
            if (DocumentRemoved != null)
                DocumentRemoved(this, new DocumentEventArgs(document));
            DocumentContainer container = document.Container;
            if (container != null && !container.IsDisposed)
            {
                if (container.Parent != null)
                    container.Parent.Controls.Remove(container);
                container.Dispose();
            }
            RequestLayout();
        }

        /// <summary>Raises PopupMenuShowing; true when no handler cancelled the menu.</summary>
        public bool RaisePopupMenuShowing(Point point)
        {
            var e = new PopupMenuShowingEventArgs(point);
            if (PopupMenuShowing != null)
                PopupMenuShowing(this, e);
            return !e.Cancel;
        }
    }

    /// <summary>The documents of a view, in the order they were added.</summary>
    public class BaseDocumentCollection : IEnumerable<BaseDocument>
    {
        private readonly List<BaseDocument> _items = new List<BaseDocument>();
        private readonly BaseView _view;

        internal BaseDocumentCollection(BaseView view) { _view = view; }

        public int Count { get { return _items.Count; } }
        public BaseDocument this[int index] { get { return _items[index]; } }
        public bool Contains(BaseDocument document) { return _items.Contains(document); }
        public int IndexOf(BaseDocument document) { return _items.IndexOf(document); }

        internal void AddCore(BaseDocument document) { _items.Add(document); }

        /// <summary>Takes the document out of the view (and out of its stack group); its container is disposed.</summary>
        public bool Remove(BaseDocument document)
        {
            if (!_items.Remove(document))
                return false;
            document.OnRemoved();
            _view.OnDocumentRemoved(document);
            return true;
        }

        public IEnumerator<BaseDocument> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A control shown by a view.</summary>
    public class BaseDocument : Component
    {
        private string _caption;
        private Image _image;
        private int _updateLock;

        public BaseView View { get; private set; }
        public DocumentManager Manager { get { return View != null ? View.Manager : null; } }
        public Control Control { get; private set; }
        public DocumentContainer Container { get; internal set; }
        public bool IsVisible { get { return CalcIsVisible(); } }
        protected internal bool IsDisposing { get; private set; }

        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; OnCaptionChanged(); } }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; RefreshContainer(); }
        }

        internal void Attach(BaseView view, Control control)
        {
            View = view;
            Control = control;
            OnCreate();
        }

        internal void OnContainerCreated() { OnControlShown(); }

        internal virtual void OnRemoved() { }

        protected virtual void OnCreate() { }
        protected virtual void OnControlShown() { }
        protected virtual bool CalcIsVisible() { return !IsDisposing; }
        protected virtual void OnCaptionChanged() { RefreshContainer(); }

        public void BeginUpdate() { _updateLock++; }

        public void EndUpdate()
        {
            if (_updateLock > 0 && --_updateLock == 0)
                RefreshContainer();
        }

        protected void RefreshContainer()
        {
            if (_updateLock == 0 && Container != null && !Container.IsDisposed)
                Container.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposing)
            {
                IsDisposing = true;
                if (Container != null && !Container.IsDisposed)
                    Container.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; private set; }
    }

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public class PopupMenuShowingEventArgs : CancelEventArgs
    {
        public PopupMenuShowingEventArgs(Point point) { Point = point; }
        public Point Point { get; private set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>Makes the parts of a view: painter, view info, hit info, documents, their containers and the host.</summary>
    public abstract class BaseRegistrator
    {
        public delegate BaseRegistrator Create(BaseView view);

        protected BaseRegistrator(BaseView view) { View = view; }

        public BaseView View { get; private set; }

        public virtual BaseViewPainter CreatePainter() { return new BaseViewPainter(View); }
        public virtual BaseViewInfo CreateViewInfo() { return new BaseViewInfo(View); }
        public virtual BaseViewHitInfo CreateHitInfo() { return new BaseViewHitInfo(View); }
        public virtual BaseDocument CreateDocument(Control control) { return new BaseDocument(); }
        public virtual DocumentContainer CreateDocumentContainer(BaseDocument document) { return null; }
        public virtual Control CreateDocumentsHost(IDocumentsHostOwner owner) { return null; }

        /// <summary>The factory that makes this kind of registrator for a view.</summary>
        protected abstract Create Register();

        internal Create GetCreate() { return Register(); }
    }

    public class BaseViewPainter
    {
        public BaseViewPainter(BaseView view) { View = view; }
        public BaseView View { get; private set; }
        public virtual void Draw(GraphicsCache cache, Rectangle bounds) { }
    }

    public class BaseViewInfo
    {
        public BaseViewInfo(BaseView view) { View = view; }
        public BaseView View { get; private set; }
    }

    /// <summary>What is at a point of the host: HitElement is null on empty space.</summary>
    public class BaseViewHitInfo
    {
        public BaseViewHitInfo(BaseView view) { View = view; }
        public BaseView View { get; private set; }
        public Point HitPoint { get; private set; }
        public object HitElement { get; protected set; }

        public virtual void Calc(Point point) { HitPoint = point; }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Widget
{
    /// <summary>What a widget document may do; Default takes the view's setting.</summary>
    public interface IDocumentProperties
    {
        DefaultBoolean AllowClose { get; set; }
        DefaultBoolean AllowCollapse { get; set; }
        DefaultBoolean AllowMaximize { get; set; }
        DefaultBoolean AllowResize { get; set; }
        DefaultBoolean UseFormIconAsDocumentImage { get; set; }
    }

    public interface IDocumentDefaultProperties : IBaseDocumentDefaultProperties
    {
        bool AllowClose { get; set; }
        bool AllowCollapse { get; set; }
        bool AllowMaximize { get; set; }
        bool AllowResize { get; set; }
    }

    /// <summary>A widget view's document defaults; seen as IDocumentProperties they read True or False.</summary>
    public class DocumentDefaultProperties : IDocumentDefaultProperties, IDocumentProperties
    {
        public bool AllowClose { get; set; } = true;
        public bool AllowCollapse { get; set; }
        public bool AllowMaximize { get; set; } = true;
        public bool AllowResize { get; set; }

        private static DefaultBoolean Of(bool value) { return value ? DefaultBoolean.True : DefaultBoolean.False; }

        DefaultBoolean IDocumentProperties.AllowClose { get { return Of(AllowClose); } set { AllowClose = value == DefaultBoolean.True; } }
        DefaultBoolean IDocumentProperties.AllowCollapse { get { return Of(AllowCollapse); } set { AllowCollapse = value == DefaultBoolean.True; } }
        DefaultBoolean IDocumentProperties.AllowMaximize { get { return Of(AllowMaximize); } set { AllowMaximize = value == DefaultBoolean.True; } }
        DefaultBoolean IDocumentProperties.AllowResize { get { return Of(AllowResize); } set { AllowResize = value == DefaultBoolean.True; } }
        DefaultBoolean IDocumentProperties.UseFormIconAsDocumentImage { get { return DefaultBoolean.False; } set { } }
    }

    /// <summary>A document's own settings, falling back to the defaults it was made with.</summary>
    public class DocumentProperties : IDocumentProperties
    {
        private readonly IDocumentProperties _defaults;

        public DocumentProperties(IDocumentProperties defaults) { _defaults = defaults; }

        public DefaultBoolean AllowClose { get; set; }
        public DefaultBoolean AllowCollapse { get; set; }
        public DefaultBoolean AllowMaximize { get; set; }
        public DefaultBoolean AllowResize { get; set; }
        public DefaultBoolean UseFormIconAsDocumentImage { get; set; }

        public bool CanMaximize { get { return Resolve(AllowMaximize, _defaults != null ? _defaults.AllowMaximize : DefaultBoolean.True); } }

        private static bool Resolve(DefaultBoolean value, DefaultBoolean fallback)
        {
            return (value == DefaultBoolean.Default ? fallback : value) != DefaultBoolean.False;
        }
    }

    /// <summary>A document of the widget view: it sits in a stack group with a height, a caption bar and header buttons.</summary>
    public class Document : BaseDocument
    {
        private int _height;

        public Document() : this(null) { }

        public Document(IDocumentProperties defaultProperties)
        {
            Properties = new DocumentProperties(defaultProperties);
            CustomHeaderButtons = new CustomHeaderButtonCollection(this);
        }

        public IDocumentProperties Properties { get; private set; }
        public StackGroup Parent { get; internal set; }
        public CustomHeaderButtonCollection CustomHeaderButtons { get; private set; }
        public bool IsMaximized { get; private set; }
        public Control MaximizedControl { get; set; }

        public int Height
        {
            get { return _height; }
            set { if (_height != value) { _height = value; OnLayoutChanged(); } }
        }

        public event ButtonEventHandler CustomButtonClick;
        public event EventHandler Maximized;
        public event EventHandler Restored;

        /// <summary>Asks the view for a new layout after the document's size or state changed.</summary>
        protected virtual void OnLayoutChanged()
        {
            if (View != null)
                View.RequestLayout();
        }

        /// <summary>Places the document's control in its container again.</summary>
        protected virtual void UpdateLayout()
        {
            WidgetContainer container = Container as WidgetContainer;
            if (container != null)
                container.PerformLayout();
        }

        /// <summary>Shows the control in the container in place of the one shown now.</summary>
        protected internal void SwapControls(Control control)
        {
            WidgetContainer container = Container as WidgetContainer;
            if (container != null)
                container.ShowContent(control);
            UpdateLayout();
        }

        internal void SetMaximizedCore(bool maximized)
        {
            if (IsMaximized == maximized)
                return;
            IsMaximized = maximized;
            if (maximized)
            {
                if (MaximizedControl != null)
                    SwapControls(MaximizedControl);
                if (Maximized != null)
                    Maximized(this, EventArgs.Empty);
            }
            else
            {
                SwapControls(Control);
                if (Restored != null)
                    Restored(this, EventArgs.Empty);
            }
        }

        internal void RaiseCustomButtonClick(BaseButton button)
        {
            if (CustomButtonClick != null)
                CustomButtonClick(this, new ButtonEventArgs(button));
        }

        internal override void OnRemoved()
        {
            if (Parent != null)
                Parent.Items.Remove(this);
        }
    }

    /// <summary>A place holder document.</summary>
    public class EmptyDocument : Document { }

    /// <summary>The buttons in a document's caption bar.</summary>
    public class CustomHeaderButtonCollection : IEnumerable<BaseButton>
    {
        private readonly List<BaseButton> _items = new List<BaseButton>();
        private readonly Document _owner;
        private int _updateLock;

        internal CustomHeaderButtonCollection(Document owner) { _owner = owner; }

        public int Count { get { return _items.Count; } }
        public BaseButton this[int index] { get { return _items[index]; } }

        public void Add(BaseButton button) { _items.Add(button); Changed(); }
        public void Clear() { _items.Clear(); Changed(); }

        /// <summary>Detaches the buttons from the caption bar they were laid out in.</summary>
        public void CleanUp() { foreach (BaseButton button in _items) button.Owner = null; }

        public void BeginUpdate() { _updateLock++; }
        public void EndUpdate() { if (_updateLock > 0 && --_updateLock == 0) Changed(); }

        private void Changed()
        {
            if (_updateLock == 0 && _owner.Container != null && !_owner.Container.IsDisposed)
                _owner.Container.Invalidate();
        }

        public IEnumerator<BaseButton> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The documents of a stack group, top to bottom. Adding a document of another group moves it here.</summary>
    public class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> _items = new List<Document>();
        private readonly StackGroup _owner;

        internal DocumentCollection(StackGroup owner) { _owner = owner; }

        public event CollectionChangedHandler<Document> CollectionChanged;

        public int Count { get { return _items.Count; } }
        public Document this[int index] { get { return _items[index]; } }
        public int IndexOf(Document document) { return _items.IndexOf(document); }
        public bool Contains(Document document) { return _items.Contains(document); }

        public void Add(Document document) { Insert(_items.Count, document); }

        public void AddRange(IEnumerable<Document> documents)
        {
            foreach (Document document in documents.ToList())
                Add(document);
        }

        public void Insert(int index, Document document)
        {
            if (document.Parent == _owner)
            {
                Move(index, document);
                return;
            }
            if (document.Parent != null)
                document.Parent.Items.Remove(document);
            _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), document);
            document.Parent = _owner;
            Raise(document, CollectionChangedType.ElementAdded);
        }

        public bool Remove(Document document)
        {
            if (!_items.Remove(document))
                return false;
            document.Parent = null;
            Raise(document, CollectionChangedType.ElementRemoved);
            return true;
        }

        /// <summary>Puts the document of this group at the index; nothing is added or removed.</summary>
        public void Move(int index, Document document)
        {
            if (!_items.Remove(document))
                return;
            _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), document);
            _owner.LayoutChanged();
        }

        private void Raise(Document document, CollectionChangedType type)
        {
            if (CollectionChanged != null)
                CollectionChanged(new CollectionChangedEventArgs<Document>(document, type));
            _owner.LayoutChanged();
        }

        public IEnumerator<Document> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A column of the widget view.</summary>
    public class StackGroup : IDisposable
    {
        public StackGroup() { Items = new DocumentCollection(this); }

        public DocumentCollection Items { get; private set; }
        public WidgetView View { get; internal set; }
        protected bool IsDisposing { get; private set; }

        /// <summary>While true, changes of the group do not lay the view out.</summary>
        protected virtual bool IsLayoutChangeRestricted { get { return IsDisposing; } }

        public void LayoutChanged()
        {
            if (!IsLayoutChangeRestricted)
                OnLayoutChanged();
        }

        protected virtual void OnLayoutChanged()
        {
            if (View != null)
                View.RequestLayout();
        }

        public void Dispose()
        {
            IsDisposing = true;
        }
    }

    public class StackGroupCollection : IEnumerable<StackGroup>
    {
        private readonly List<StackGroup> _items = new List<StackGroup>();
        private readonly WidgetView _view;

        internal StackGroupCollection(WidgetView view) { _view = view; }

        public int Count { get { return _items.Count; } }
        public StackGroup this[int index] { get { return _items[index]; } }
        public int IndexOf(StackGroup group) { return _items.IndexOf(group); }
        public bool Contains(StackGroup group) { return _items.Contains(group); }

        public void Add(StackGroup group)
        {
            if (_items.Contains(group))
                return;
            group.View = _view;
            _items.Add(group);
            _view.RequestLayout();
        }

        public void AddRange(IEnumerable<StackGroup> groups)
        {
            foreach (StackGroup group in groups.ToList())
                Add(group);
        }

        public bool Remove(StackGroup group)
        {
            if (!_items.Remove(group))
                return false;
            group.View = null;
            _view.RequestLayout();
            return true;
        }

        public IEnumerator<StackGroup> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The stack group a hit falls in.</summary>
    public interface IStackGroupInfo
    {
        StackGroup Group { get; }
        Rectangle Bounds { get; }
    }

    internal class StackGroupInfo : IStackGroupInfo
    {
        public StackGroupInfo(StackGroup group, Rectangle bounds) { Group = group; Bounds = bounds; }
        public StackGroup Group { get; private set; }
        public Rectangle Bounds { get; private set; }
    }

    /// <summary>Shows documents in columns, one per stack group.</summary>
    public class WidgetView : BaseView
    {
        private readonly DocumentDefaultProperties _documentProperties = new DocumentDefaultProperties();
        private int _animationLock;

        public WidgetView() { StackGroups = new StackGroupCollection(this); }
        public WidgetView(IContainer container) : base(container) { StackGroups = new StackGroupCollection(this); }

        public override ViewType Type { get { return ViewType.Widget; } }
        public StackGroupCollection StackGroups { get; private set; }
        public new IDocumentDefaultProperties DocumentProperties { get { return _documentProperties; } }
        protected override IBaseDocumentDefaultProperties DocumentPropertiesCore { get { return _documentProperties; } }

        public DefaultBoolean UseLoadingIndicator { get; set; }
        public DefaultBoolean UseSnappingEmulation { get; set; }
        public DefaultBoolean AllowDocumentStateChangeAnimation { get; set; }
        public DefaultBoolean AllowDragDropWobbleAnimation { get; set; }
        public DefaultBoolean AllowHotkeyNavigation { get; set; }
        public DefaultBoolean AllowResizeAnimation { get; set; }
        public DefaultBoolean AllowStartupAnimation { get; set; }

        public bool IsAnimationLocked { get { return _animationLock > 0; } }
        public void BeginUpdateAnimation() { _animationLock++; }
        public void EndUpdateAnimation() { if (_animationLock > 0) _animationLock--; }

        /// <summary>Releases the controls of documents loaded on demand; here every document has its control from the start.</summary>
        public void ReleaseDeferredLoadControls() { }

        /// <summary>The column at the x of a point in host coordinates.</summary>
        public IStackGroupInfo GetStackGroupInfo(Point point)
        {
            WidgetViewInfo info = ViewInfo as WidgetViewInfo;
            return info != null ? info.Groups.FirstOrDefault(g => g.Bounds.Left <= point.X && point.X < g.Bounds.Right) : null;
        }
    }

    internal class WidgetRegistrator : BaseRegistrator
    {
        public WidgetRegistrator(WidgetView view) : base(view) { }
        public override BaseViewPainter CreatePainter() { return new WidgetViewPainter(View as WidgetView); }
        public override BaseViewInfo CreateViewInfo() { return new WidgetViewInfo(View as WidgetView); }
        public override BaseViewHitInfo CreateHitInfo() { return new WidgetViewHitInfo(View as WidgetView); }
        public override BaseDocument CreateDocument(Control control) { return new Document(((WidgetView)View).DocumentProperties as IDocumentProperties); }
        public override DocumentContainer CreateDocumentContainer(BaseDocument document) { return new WidgetContainer(document); }
        public override Control CreateDocumentsHost(IDocumentsHostOwner owner) { return new WidgetsHost(owner); }
        protected override Create Register() { return view => new WidgetRegistrator(view as WidgetView); }
    }

    /// <summary>Draws the lines between the columns.</summary>
    public class WidgetViewPainter : BaseViewPainter
    {
        public WidgetViewPainter(WidgetView view) : base(view) { }

        public override void Draw(GraphicsCache cache, Rectangle bounds)
        {
            WidgetViewInfo info = View != null ? View.ViewInfo as WidgetViewInfo : null;
            if (info == null)
                return;
            foreach (StackGroupInfo group in info.Groups.Skip(1))
                cache.Graphics.DrawLine(cache.GetPen(Color.Gainsboro), group.Bounds.Left, bounds.Top, group.Bounds.Left, bounds.Bottom);
        }
    }

    /// <summary>The columns as last laid out, in host coordinates.</summary>
    public class WidgetViewInfo : BaseViewInfo
    {
        private readonly List<StackGroupInfo> _groups = new List<StackGroupInfo>();

        public WidgetViewInfo(WidgetView view) : base(view) { }

        internal IList<StackGroupInfo> Groups { get { return _groups; } }

        internal void SetGroups(IEnumerable<StackGroupInfo> groups)
        {
            _groups.Clear();
            _groups.AddRange(groups);
        }
    }

    public class WidgetViewHitInfo : BaseViewHitInfo
    {
        public WidgetViewHitInfo(WidgetView view) : base(view) { }

        public override void Calc(Point point)
        {
            base.Calc(point);
            WidgetView view = View as WidgetView;
            HitElement = view != null ? view.GetStackGroupInfo(point) : null;
        }
    }

    /// <summary>The control a document is shown in.</summary>
    public class DocumentContainer : Control
    {
        public DocumentContainer(BaseDocument document)
        {
            Document = document;
            document.Container = this;
        }

        public BaseDocument Document { get; private set; }
        public DocumentManager Manager { get { return Document.Manager; } }
    }

    /// <summary>
    /// Shows a widget document under a caption bar with its header buttons. Dragging the caption
    /// moves the document to the column and place it is dropped on; double-clicking it maximizes
    /// or restores the document. Both go through WM_SYSCOMMAND, as they do for a window caption.
    /// </summary>
    public class WidgetContainer : DocumentContainer, IButtonsPanel, IButtonsPanelViewInfo
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_RESTORE = 0xF120;
        internal const int CaptionHeight = 24;

        private readonly List<BaseButtonInfo> _buttons = new List<BaseButtonInfo>();
        private FloatDocumentFormPainter _painter;
        private Control _content;
        private bool _dragging;

        public WidgetContainer(BaseDocument document) : base(document)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            if (document.Control != null)
                ShowContent(document.Control);
        }

        public WidgetsHost Host { get { return Parent as WidgetsHost; } }
        protected new Document Document { get { return (Document)base.Document; } }
        internal Rectangle CaptionBounds { get { return new Rectangle(0, 0, Width, Math.Min(CaptionHeight, Height)); } }

        IButtonsPanelViewInfo IButtonsPanel.ViewInfo { get { return this; } }
        IList<BaseButtonInfo> IButtonsPanelViewInfo.Buttons { get { return _buttons; } }

        protected virtual FloatDocumentFormPainter CreatePainter() { return new FloatDocumentFormPainter(); }

        private FloatDocumentFormPainter Painter { get { return _painter ?? (_painter = CreatePainter()); } }

        internal void ShowContent(Control control)
        {
            if (_content == control)
                return;
            if (_content != null)
                Controls.Remove(_content);
            _content = control;
            if (control != null)
            {
                control.Dock = DockStyle.None;
                Controls.Add(control);
            }
            PerformLayout();
        }

        protected void SetMaximized(bool maximize) { Document.SetMaximizedCore(maximize); }

        /// <summary>Draws the caption bar again.</summary>
        protected void InvalidateNC() { Invalidate(CaptionBounds); }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_content != null)
                _content.Bounds = new Rectangle(0, CaptionBounds.Height, Width, Math.Max(0, Height - CaptionBounds.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var cache = new GraphicsCache(e.Graphics))
            {
                LayoutButtons();
                var info = new FloatDocumentFormInfo { bounds = CaptionBounds, Caption = Document.Caption, Image = Document.Image, Font = Font };
                info.bounds.Width -= _buttons.Count * 20;
                Painter.Draw(cache, info);
                foreach (BaseButtonInfo button in _buttons)
                    if (button.Button.Image != null)
                        cache.DrawImage(button.Button.Image, button.Bounds);
            }
        }

        /// <summary>The visible header buttons, right-aligned in the caption bar, 16 by 16 each.</summary>
        internal void LayoutButtons()
        {
            _buttons.Clear();
            int x = Width - 20;
            foreach (BaseButton button in Document.CustomHeaderButtons.Where(b => b.Visible))
            {
                button.Owner = this;
                _buttons.Add(new BaseButtonInfo(button, this, new Rectangle(x, (CaptionBounds.Height - 16) / 2, 16, 16)));
                x -= 20;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && CaptionBounds.Contains(e.Location) && HitButton(e.Location) == null)
                SendSysCommand(SC_MOVE + 2);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_dragging)
            {
                _dragging = false;
                Capture = false;
                if (Host != null && !CaptionBounds.Contains(e.Location))
                    Host.Drop(this, new Point(Left + e.X, Top + e.Y));
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                DevExpress.XtraBars.Docking2010.Customization.DocumentMenu.Show(Document.View, e.Location);
                return;
            }
            BaseButtonInfo button = HitButton(e.Location);
            if (button != null && button.Button.Enabled)
                Document.RaiseCustomButtonClick(button.Button);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (CaptionBounds.Contains(e.Location) && HitButton(e.Location) == null)
                SendSysCommand(Document.IsMaximized ? SC_RESTORE : SC_MAXIMIZE);
        }

        private BaseButtonInfo HitButton(Point point)
        {
            LayoutButtons();
            return _buttons.FirstOrDefault(b => b.Bounds.Contains(point));
        }

        private void SendSysCommand(int command)
        {
            Message m = Message.Create(IsHandleCreated ? Handle : IntPtr.Zero, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
            WndProc(ref m);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_SYSCOMMAND)
            {
                base.WndProc(ref m);
                return;
            }
            switch ((int)(m.WParam.ToInt64() & 0xFFF0))
            {
                case SC_MOVE:
                    _dragging = true;
                    Capture = true;
                    break;
                case SC_MAXIMIZE:
                    if (((DocumentProperties)Document.Properties).CanMaximize)
                        SetMaximized(true);
                    break;
                case SC_RESTORE:
                    SetMaximized(false);
                    break;
            }
        }
    }

    /// <summary>What the host does on user actions; a maximized container fills the host.</summary>
    public class WidgetsHostHandler
    {
        public WidgetsHostHandler(WidgetsHost host) { Host = host; }
        public WidgetsHost Host { get; private set; }
        public WidgetContainer MaximizedContainer { get; private set; }
        public void UpdateMaximizedContainer(WidgetContainer container) { MaximizedContainer = container; }
    }

    /// <summary>
    /// Lays the documents of a widget view out: the columns share the width, each document is as
    /// tall as its Height (at least the caption), one under the other, and the host scrolls when a
    /// column is taller than it.
    /// </summary>
    public class WidgetsHost : ScrollableControl, ISupportXtraAnimation
    {
        private const int Spacing = 6;

        public WidgetsHost(IDocumentsHostOwner owner)
        {
            Owner = owner;
            Handler = new WidgetsHostHandler(this);
            AutoScroll = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public IDocumentsHostOwner Owner { get; private set; }
        public WidgetsHostHandler Handler { get; private set; }
        public WidgetView View { get { return Owner != null && Owner.Manager != null ? Owner.Manager.View as WidgetView : null; } }

        bool ISupportXtraAnimation.CanAnimate { get { return false; } }
        Control ISupportXtraAnimation.OwnerControl { get { return this; } }

        public void LayoutChanged()
        {
            PerformLayout();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutDocuments();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            WidgetView view = View;
            if (view != null && view.Registrator != null)
                using (var cache = new GraphicsCache(e.Graphics))
                    view.Registrator.CreatePainter().Draw(cache, ClientRectangle);
        }

        private void LayoutDocuments()
        {
            WidgetView view = View;
            WidgetViewInfo info = view != null ? view.ViewInfo as WidgetViewInfo : null;
            if (info == null)
                return;
            WidgetContainer maximized = Handler.MaximizedContainer;
            if (maximized != null && !maximized.IsDisposed && maximized.Parent == this)
            {
                foreach (Control control in Controls)
                    control.Visible = control == maximized;
                maximized.Bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
                return;
            }
            var placed = new HashSet<Control>();
            var groups = new List<StackGroupInfo>();
            int count = view.StackGroups.Count;
            int columnWidth = count > 0 ? Math.Max(1, ClientSize.Width / count) : 0;
            Point scroll = AutoScrollPosition;
            int tallest = 0;
            for (int i = 0; i < count; i++)
            {
                StackGroup group = view.StackGroups[i];
                int x = i * columnWidth + scroll.X;
                int y = Spacing;
                foreach (Document document in group.Items)
                {
                    Control container = document.Container;
                    if (container == null || container.IsDisposed || !document.IsVisible)
                        continue;
                    int height = Math.Max(document.Height, WidgetContainer.CaptionHeight);
                    container.Bounds = new Rectangle(x + Spacing, y + scroll.Y, Math.Max(1, columnWidth - 2 * Spacing), height);
                    container.Visible = true;
                    placed.Add(container);
                    y += height + Spacing;
                }
                tallest = Math.Max(tallest, y);
                groups.Add(new StackGroupInfo(group, new Rectangle(x, scroll.Y, columnWidth, Math.Max(y, ClientSize.Height))));
            }
            foreach (Control control in Controls)
                if (!placed.Contains(control))
                    control.Visible = false;
            info.SetGroups(groups);
            Size minSize = new Size(0, tallest);
            if (AutoScrollMinSize != minSize)
                AutoScrollMinSize = minSize;
        }

        /// <summary>Moves the container's document to where it is dropped (see DropTarget).</summary>
        internal void Drop(WidgetContainer container, Point point)
        {
            var target = DevExpress.XtraBars.Docking2010.Dragging.DropTarget.Calc(View, container.Document as Document, point);
            if (target == null)
                return;
            target.Group.Items.Insert(target.Index, (Document)container.Document);
            LayoutChanged();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Dragging
{
    /// <summary>Where a dragged widget document lands: the column at the point, before the first other shown document whose middle is below it.</summary>
    public class DropTarget
    {
        public StackGroup Group { get; private set; }
        public int Index { get; private set; }

        public static DropTarget Calc(WidgetView view, Document document, Point point)
        {
            IStackGroupInfo info = view != null ? view.GetStackGroupInfo(point) : null;
            if (info == null || document == null)
                return null;
            int index = 0;
            foreach (Document other in info.Group.Items)
            {
                if (other == document)
                    continue;
                if (other.Container != null && other.Container.Visible && other.Container.Top + other.Container.Height / 2 > point.Y)
                    break;
                index++;
            }
            return new DropTarget { Group = info.Group, Index = index };
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Customization
{
    /// <summary>The context menu of a document's caption bar: the view's PopupMenuShowing handlers decide whether and what is shown.</summary>
    public static class DocumentMenu
    {
        public static bool Show(BaseView view, Point point)
        {
            return view != null && view.RaisePopupMenuShowing(point);
        }
    }
}

namespace DevExpress.XtraEditors.ButtonPanel
{
    /// <summary>A button of a button panel (a caption bar's header buttons).</summary>
    public class BaseButton
    {
        public string Caption { get; set; }
        public Image Image { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        internal IButtonsPanel Owner { get; set; }

        /// <summary>The panel the button was last laid out in; null before that.</summary>
        public IButtonsPanel GetOwner() { return Owner; }
    }

    public interface IButtonsPanel
    {
        IButtonsPanelViewInfo ViewInfo { get; }
    }

    public interface IButtonsPanelViewInfo
    {
        IList<BaseButtonInfo> Buttons { get; }
    }

    /// <summary>Where a button was laid out, in the client coordinates of the panel's owner.</summary>
    public class BaseButtonInfo
    {
        public BaseButtonInfo(BaseButton button, object buttonPanelOwner, Rectangle bounds) { Button = button; ButtonPanelOwner = buttonPanelOwner; Bounds = bounds; }
        public BaseButton Button { get; private set; }
        public object ButtonPanelOwner { get; private set; }
        public Rectangle Bounds { get; private set; }
    }
}

namespace DevExpress.XtraBars.Docking
{
    /// <summary>A button in the caption bar of a panel or document.</summary>
    public class CustomHeaderButton : DevExpress.XtraEditors.ButtonPanel.BaseButton
    {
        public CustomHeaderButton() { }
        public CustomHeaderButton(string caption, Image image) { Caption = caption; Image = image; }
    }
}
