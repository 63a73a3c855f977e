// Stand-in for the DevExpress.XtraBars.Docking2010 library (namespace
// DevExpress.XtraBars.Docking2010 and its sub-namespaces), which no served package provides. Only
// the members this product calls: a document manager that shows its view's documents in the
// container control it is given.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>Holds a view of documents and the control the documents are shown in.</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private DevExpress.XtraBars.Docking2010.Views.BaseView _view;

        public DocumentManager() { }
        public DocumentManager(IContainer container) : this() { container.Add(this); }

        public Control ContainerControl { get; set; }
        public Form MdiParent { get; set; }
        public BarAndDockingController Controller { get; set; }
        public BarManager MenuManager { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);

        public DevExpress.XtraBars.Docking2010.Views.BaseView View
        {
            get { return _view; }
            set { _view = value; if (_view != null) _view.Manager = this; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum ViewType { Tabbed, NativeMdi, WindowsUI, Widget }

    /// <summary>The way a document manager arranges its documents.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        public DocumentManager Manager { get; internal set; }
        public virtual ViewType Type { get { return ViewType.Tabbed; } }
        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }
}
