/*
 * Keeps one tab page per business object and moves data between each page's user controls and its
 * business object when the selection changes. It can also let the user rename headers by
 * double-clicking and reorder pages by dragging. DataBind brings the pages in line with a list,
 * keeping a trailing "new item" page when NewTabImage is set. Selecting that page raises
 * NewItemAdded; selecting any other page raises ItemSelected with the page's Tag.
 * OnSelectedPageChanging stamps the time, validates the current view and calls
 * RefreshBusinessObjects. OnSelectedPageChanged then restores the cursor and reports the elapsed
 * time to ApplicationInsights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Views;
using Cursor = System.Windows.Forms.Cursor;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(XtraTabControl))]
    public class IQTab : XtraTabControl, IIQControl, IResource
    {
        /// <summary>
        /// Raised when a page about to be shown has no controls, so a handler can create its
        /// content on demand; see OnTabPageContainsNoControl.
        /// </summary>
        public delegate void TabPageContainsNoControlsDelegate(object sender, TabPageEventArgs e);

        /// <summary>
        /// Raised when an in-place header edit is committed, carrying the page with its old and new
        /// header text.
        /// </summary>
        public delegate void TabPageHeaderChangedDelegate(object sender, TabPageHeaderChangedEventArgs e);

        /// <summary>
        /// The business object is the selected page's Tag cast to BusinessObject, so it is null
        /// when the Tag is something else.
        /// </summary>
        public delegate void ItemSelectedHandler(object sender, BusinessObject businessObject);

        /// <summary>
        /// Holds the mouse point only while DoDragDrop runs in OnMouseMove and is reset to Empty
        /// right after.
        /// </summary>
        private Point _dragOffset = Point.Empty;

        private XtraTabPage _newItemTab;

        /// <summary>
        /// Drag threshold box centred on the last mouse-down point. It stays Empty until the first
        /// mouse-down, and OnMouseMove starts no drag while it is Empty.
        /// </summary>
        private Rectangle _rectDragBoxFromMouseDown;

        private IQView _currentView;

        public event IQTab.TabPageContainsNoControlsDelegate TabPageContainsNoControls;

        public event IQTab.TabPageHeaderChangedDelegate TabPageHeaderChanged;

        public event EventHandler TabPageIndexChanged;

        public event EventHandler NewItemAdded;

        public event IQTab.ItemSelectedHandler ItemSelected;

        /// <summary>
        /// refers to our current selected view
        /// </summary>
        [Bindable(false)]
        public IQView CurrentView
        {
            // Resolves lazily from the hosting form when that form is an IQView. Only a non-null
            // result is cached, so while no view is found every access tries again.
            get
            {
                if (_currentView == null)
                {
                    IQView currentView = FindForm() as IQView;

                    if (currentView != null)
                    {
                        _currentView = currentView.CurrentView;
                    }
                }
                return _currentView;
            }
        }
        
        [DefaultValue(false)]
        public bool AllowTabPageDragDrop
        {
            
            get { return _allowTabPageDragDrop; }
            set { _allowTabPageDragDrop = value; }
        }

        [DefaultValue(false)]
        public bool AllowTabPageHeaderEdit
        {
            get { return _allowTabPageHeaderEdit; }
            set { _allowTabPageHeaderEdit = value; }
        }

        public bool IsHeaderEditing
        {
            // Non-null from the double-click that opens a header editor until the editor's Leave
            // handler commits the text.
            get { return _editingTabPage != null; }
        }

        /// <summary>
        /// Name of a string property on the bound business objects, read by reflection in DataBind
        /// for the page text; null leaves the page text unchanged.
        /// </summary>
        [Category("Data")]
        public string TextMember { get; set; }

        [DefaultValue(null),
         Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private BusinessObject SelectedBusinessObject
        {
            // Null when nothing is selected or when the selected page's Tag is not a
            // BusinessObject.
            get
            {
                if (SelectedTabPage == null)
                {
                    return null;
                }
                return SelectedTabPage.Tag as BusinessObject;
            }
            set
            {
                // Tags are compared by reference; if no page holds the object, the current
                // selection is kept.
                XtraTabPage tabPage = TabPages.Where(tp => value == tp.Tag).FirstOrDefault();
                if (tabPage != null)
                {
                    SelectedTabPage = tabPage;
                }
            }
        }

        private bool _allowTabPageDragDrop;
        private bool _allowTabPageHeaderEdit;
        private DevExpress.XtraTab.XtraTabPage _editingTabPage;
        /// <summary>
        /// Set when a page change starts; OnSelectedPageChanged measures from it and skips
        /// telemetry while it still holds DateTime.MinValue.
        /// </summary>
        private DateTime _tabPageChangingTimeStamp;

        [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image NewTabImage { get; set; }

        /// <summary>
        /// Created on first access with the NewTabImage current at that moment; later changes to
        /// NewTabImage do not reach an already created page.
        /// </summary>
        private XtraTabPage NewItemTab
        {
            get
            {
                if (_newItemTab == null)
                {
                    _newItemTab = new XtraTabPage();
                    _newItemTab.Image = this.NewTabImage;
                }
                return _newItemTab;
            }
        }

        private System.ComponentModel.IContainer components;

        public IQTab()
        {
            InitializeComponent();
            // DataBind detaches and reattaches this handler around its rebuild, so adding or
            // removing pages there raises neither ItemSelected nor NewItemAdded.
            this.SelectedPageChanged += IQTab_SelectedPageChanged;
        }

        protected override void InitLayout()
        {
            base.InitLayout();
        }

        /// <summary>
        /// Saves edits from each IQBusinessObjectUserControl placed directly on the page, with no
        /// nested search. It acts only when the current view is an IIQBusinessObjectView, and a
        /// null page is ignored.
        /// </summary>
        private void TransferDataFromTabPageToBusinessObject(XtraTabPage tabPage)
        {
            if (CurrentView is IIQBusinessObjectView && tabPage != null)
            {
                foreach (Control c in tabPage.Controls)
                {
                    IQBusinessObjectUserControl control = c as IQBusinessObjectUserControl;

                    if (control != null)
                    {
                        control.TransferViewDataToBusinessObject();
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of the method above: loads business object data into the page's direct
        /// IQBusinessObjectUserControl children.
        /// </summary>
        private void TransferDataFromBusinessObjectToTabPage(XtraTabPage tabPage)
        {
            if (CurrentView is IIQBusinessObjectView)
            {
                foreach (Control c in tabPage.Controls)
                {
                    IQBusinessObjectUserControl control = c as IQBusinessObjectUserControl;

                    if (control != null)
                    {
                        control.TransferBusinessObjectDataOnView();
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: timestamp, wait cursor, suspended layout, base handler, then validation.
        /// The change is cancelled only when a view exists and reports itself invalid. Data is then
        /// saved from the old page and loaded into the new one.
        /// </summary>
        protected override void OnSelectedPageChanging(object sender, DevExpress.XtraTab.ViewInfo.ViewInfoTabPageChangingEventArgs e)
        {
            try
            {
                _tabPageChangingTimeStamp = DateTime.Now;

                Cursor.Current = Cursors.WaitCursor;

                this.SuspendLayout();

                base.OnSelectedPageChanging(sender, e);
                // Set again after the base call so the wait cursor holds during the business
                // object refresh.
                Cursor.Current = Cursors.WaitCursor;

                e.Cancel = CurrentView == null ? false : !CurrentView.IsValid();

                XtraTabPage tabPage = e.Page as XtraTabPage;
                XtraTabPage previousPage = e.PrevPage as XtraTabPage;

                RefreshBusinessObjects(tabPage, previousPage);
            }
            catch (Exception ex)
            {
                // Wraps any failure with the texts of both pages so the log shows which transition
                // failed.
                throw new Exception("Exception while changing from " + e.PrevPage.Text +  " to " + e.Page.Text, ex);
            }
            finally
            {
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Layout is suspended around the base handler. Afterwards the cursor is restored and the
        /// page Name is reported with the time since the change began; a change started at 0 ms and
        /// finished at 350 ms reports 350 ms.
        /// </summary>
        protected override void OnSelectedPageChanged(object sender, DevExpress.XtraTab.ViewInfo.ViewInfoTabPageChangedEventArgs e)
        {
            try
            {
                this.SuspendLayout();
                base.OnSelectedPageChanged(sender, e);
            }
            finally
            {
                this.ResumeLayout(true);
                Cursor.Current = Cursors.Default;

                if (_tabPageChangingTimeStamp != DateTime.MinValue)
                {
                    TimeSpan viewChangedTime = DateTime.Now - _tabPageChangingTimeStamp;

                    XtraTabPage tabPage = e.Page as XtraTabPage;
                    if (tabPage != null)
                    {
                        ApplicationInsights.TrackFormView(tabPage.Name, viewChangedTime);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the previous page, stops if the same page index was selected again, and raises
        /// TabPageContainsNoControls for an empty page so a handler can fill it. It then loads the
        /// new page. InvalidOperationException is swallowed; other exceptions reach the wrapper in
        /// OnSelectedPageChanging.
        /// </summary>
        public virtual void RefreshBusinessObjects(XtraTabPage page, XtraTabPage previousPage)
        {
            if (CurrentView == null)
            {
                return;
            }

            try
            {
                TransferDataFromTabPageToBusinessObject(previousPage);

                // Same index means re-selection: the data has just been saved and there is nothing
                // new to load.
                if (page != null && previousPage != null && TabPages.IndexOf(page) == TabPages.IndexOf(previousPage))
                {
                    return;                    
                }

                // The handler for an empty page runs before the load below, so controls it adds
                // receive business object data at once.
                if (page.Controls == null || page.Controls.Count == 0)
                {
                    OnTabPageContainsNoControl(page);
                }

                TransferDataFromBusinessObjectToTabPage(page);
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Does nothing without a subscriber. After the handler runs, a page holding exactly one
        /// IQBusinessObjectUserControl has it docked Fill; pages with several controls keep their
        /// layout.
        /// </summary>
        protected virtual void OnTabPageContainsNoControl(XtraTabPage page)
        {
            if (TabPageContainsNoControls != null)
            {
                TabPageContainsNoControls(this, new TabPageEventArgs(page));

                if (1 == page.Controls.Count && page.Controls[0] is IQBusinessObjectUserControl)
                {
                    page.Controls[0].Dock = DockStyle.Fill;
                }
            }
        }
        
        /// <summary>
        /// Part of IIQControl; both have no effect on this control.
        /// </summary>
        public void Lock() { }
        public void Unlock() { }

        /// <summary>
        /// Looks up keys of the form prefix_PageName_Text, e.g. prefix "Orders" and page
        /// "tpGeneral" give "Orders_tpGeneral_Text". Pages without a matching key keep their text.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            foreach (XtraTabPage tp in TabPages)
            {
                string tpTextKey = resourcePraefix + "_" + tp.Name + "_Text";
                if (resourceManager.Contains(tpTextKey))
                {
                    tp.Text = resourceManager.GetString(tpTextKey);
                }
            }
        }

        /// <summary>
        /// Adds the current header text under keys built as prefix + control Name + "_" + page Name
        /// + "_Text", e.g. "Orders", "tabMain", "tpGeneral" give "OrderstabMain_tpGeneral_Text".
        /// Keys already in the manager are not written again.
        /// </summary>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer,
                                               string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            foreach (XtraTabPage tp in TabPages)
            {
                string tpTextKey = resourcePraefix + Name + "_" + tp.Name + "_Text";
                if (!resourceManager.Contains(tpTextKey))
                {
                    writer.AddResource(tpTextKey, tp.Text);
                }
            }
        }

        /// <summary>
        /// With header editing on, shows a hand cursor over headers. With drag-drop on, a
        /// left-button move leaving the threshold box starts dragging the selected page; DoDragDrop
        /// returns only when the drag ends.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (AllowTabPageHeaderEdit)
            {
                var hitInfo = CalcHitInfo(new Point(e.X, e.Y));
                Cursor = hitInfo.HitTest == XtraTabHitTest.PageHeader ? Cursors.Hand : Cursors.Default;
            }

            if (AllowTabPageDragDrop)
            {
                if (e.Button == MouseButtons.Left && _rectDragBoxFromMouseDown != Rectangle.Empty && !_rectDragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    _dragOffset = new Point(e.X, e.Y);
                    Invalidate();

                    if (SelectedTabPage != null)
                    {
                        DoDragDrop(SelectedTabPage, DragDropEffects.Move);
                    }

                    // Re-centres the threshold box on the current point, so the next drag needs
                    // another move past the system drag distance.
                    CalcRectDragBox(e.X, e.Y);

                    _dragOffset = Point.Empty;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Hit-tests the current mouse position; on a header, overlays a borderless IQTextBox on it
        /// holding the header text, all selected. For header bounds (10,0,80,24), Inflate(-6,-2)
        /// gives (16,2,68,20), so the box sits at left 20, top 5 with width 68.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (AllowTabPageHeaderEdit)
            {
                XtraTabControl tabControl = this;
                XtraTabHitInfo hitInfo = tabControl.CalcHitInfo(tabControl.PointToClient(MousePosition));

                if (hitInfo.HitTest == XtraTabHitTest.PageHeader)
                {
                    XtraTabControl parentTabControl = tabControl;
                    Rectangle r = Rectangle.Empty;

                    IQTextBox textEdit = new IQTextBox();
                    textEdit.OverrideFormCancel = true;
                    textEdit.Leave += textEdit_Leave;
                    textEdit.KeyDown += textEdit_KeyDown;
                    
                    // Searches the header view infos for the hit page to get its bounds and to
                    // remember which page is being edited.
                    foreach (BaseTabPageViewInfo pageInfo in ((IXtraTab)parentTabControl).ViewInfo.HeaderInfo.AllPages)
                    {
                        if (pageInfo.Page == hitInfo.Page)
                        {
                            r = pageInfo.Bounds;
                            _editingTabPage = hitInfo.Page;
                            break;
                        }
                    }

                    r.Inflate(-6, -2);
                    textEdit.Left = r.X + 4;
                    textEdit.Top = r.Y + 3;
                    textEdit.Width = r.Width;
                    textEdit.BorderStyle = BorderStyles.NoBorder;
                    // Parenting the box to the tab control shows it over the header.
                    textEdit.Parent = tabControl;
                    textEdit.Text = hitInfo.Page.Text;
                    textEdit.Focus();
                    textEdit.SelectAll();
                }
            }
        }

        /// <summary>
        /// Commits the edit when focus leaves the box. It copies the text to the page and raises
        /// TabPageHeaderChanged even if the text is unchanged, then clears the editing state. The
        /// using block disposes the box.
        /// </summary>
        private void textEdit_Leave(object sender, EventArgs e)
        {
            using (IQTextBox textEdit = (IQTextBox)sender)
            {
                if (_editingTabPage != null)
                {
                    string oldText = _editingTabPage.Text;
                    _editingTabPage.Text = textEdit.Text;

                    if (TabPageHeaderChanged != null)
                    {
                        TabPageHeaderChanged(this, new TabPageHeaderChangedEventArgs(_editingTabPage, oldText, _editingTabPage.Text));
                    }
                    _editingTabPage = null;
                }
            }
        }
        
        
        
        /// <summary>
        /// Return disposes the box with its Leave handler still attached. Escape detaches Leave
        /// before disposing, so that handler cannot run for it and the typed text is not applied.
        /// </summary>
        private void textEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ((IQTextBox)sender).Dispose();
                return;
            }

            if (e.KeyCode == Keys.Escape)
            {
                // Marks Escape as handled so it goes no further.
                e.Handled = true;

                IQTextBox textEdit = (IQTextBox)sender;
                textEdit.Leave -= textEdit_Leave;

                textEdit.Dispose();
            }
        }

        /// <summary>
        /// Records the drag threshold box only when dragging is allowed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (!AllowTabPageDragDrop)
            {
                return;
            }

            CalcRectDragBox(e.X, e.Y);
        }

        /// <summary>
        /// While a page is dragged over another header, the two trade places at once and the
        /// dragged page is selected. For example, dragging A over C in A,B,C,D gives C,B,A,D. Over
        /// no header the drop is refused.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            if (!AllowTabPageDragDrop)
            {
                return;
            }

            var hitInfo = CalcHitInfo(PointToClient(new Point(drgevent.X, drgevent.Y)));

            if (hitInfo.Page != null)
            {
                XtraTabPage overTabPage = hitInfo.Page;
                if (drgevent.Data.GetDataPresent(typeof (XtraTabPage)))
                {
                    drgevent.Effect = DragDropEffects.Move;
                    XtraTabPage tabPage = (XtraTabPage) drgevent.Data.GetData(typeof (XtraTabPage));

                    int tabPageIndex = TabPages.IndexOf(tabPage);
                    int overTabIndex = TabPages.IndexOf(overTabPage);

                    if (tabPageIndex != overTabIndex)
                    {
                        XtraTabPage t2Move = TabPages[tabPageIndex];
                        XtraTabPage t2OverMove = TabPages[overTabIndex];

                        TabPages.Move(overTabIndex, t2Move);
                        TabPages.Move(tabPageIndex, t2OverMove);

                        SelectedTabPage = t2Move;

                        if (TabPageIndexChanged != null)
                        {
                            TabPageIndexChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Centres a box of the system drag size on the point; with a 4x4 drag size at (100,50) the
        /// box starts at (98,48).
        /// </summary>
        private void CalcRectDragBox(int x, int y)
        {
            var dragSize = SystemInformation.DragSize;
            _rectDragBoxFromMouseDown = new Rectangle(
                new Point(x - (dragSize.Width/2), y - (dragSize.Height/2)), dragSize);
        }

        /// <summary>
        /// Inside IQAppDomain.Invoke, rebuilds the pages from the list with the selection handler
        /// detached. Each object gets one page, matched by Tag reference and appended if missing,
        /// with its text taken from TextMember. Pages tagged with a T no longer in the list are
        /// removed; the new-item page is put back last.
        /// </summary>
        public void DataBind<T>(BusinessObjectList<T> businessObjects) where T : BusinessObject
        {
            IQAppDomain.Invoke(() =>
            {
                try
                {
                    SuspendLayout();

                    // added so on destruction the selectedpagechanged invokes no error
                    SelectedPageChanged -= IQTab_SelectedPageChanged;

                    if (NewTabImage != null && TabPages.Contains(NewItemTab))
                    {
                        TabPages.Remove(NewItemTab);
                    }

                    foreach (T bo in businessObjects)
                    {
                        T boLocal = bo;
                        // Reusing an existing page keeps its controls and position across rebinds.
                        XtraTabPage tp = TabPages.Where(tp2 => boLocal == tp2.Tag).FirstOrDefault();

                        if (tp == null)
                        {
                            tp = new XtraTabPage {Tag = bo};
                            TabPages.Add(tp);
                        }

                        if (TextMember != null)
                        {
                            PropertyInfo pi = bo.GetType().GetProperty(TextMember);
                            if (pi == null)
                            {
                                // An unknown TextMember throws, yet the finally block still
                                // restores the new-item page and the handler. A non-string
                                // property value gives a null page text.
                                throw new ArgumentException("TextMember does not exists");
                            }

                            tp.Text = pi.GetValue(bo, null) as string;
                        }
                    }

                    // Walks backwards so RemoveAt does not shift pages still to be visited; pages
                    // whose Tag is not a T are kept.
                    for (int i = TabPages.Count - 1; i >= 0; i--)
                    {
                        XtraTabPage xtraTabPage = TabPages[i];
                        T tabBO = xtraTabPage.Tag as T;
                        if (tabBO != null && !businessObjects.Contains(tabBO))
                        {
                            TabPages.RemoveAt(i);
                        }
                    }
                }
                finally
                {
                    // The new-item page is always re-added at the end. If it ends up selected
                    // while other pages exist, the page before it is chosen; three object pages
                    // plus it selects index 2.
                    if (NewTabImage != null)
                    {
                        TabPages.Add(NewItemTab);

                        // change selected page to last but one
                        if (SelectedTabPage == NewItemTab && TabPages.Count > 1)
                        {
                            SelectedTabPageIndex = TabPages.Count - 2;
                        }
                    }

                    SelectedPageChanged += IQTab_SelectedPageChanged;

                    this.ResumeLayout(true);
                }

                // Runs after the handler is back and layout is resumed, so an empty selected page
                // can be filled on demand.
                if (SelectedTabPage != null && SelectedTabPage.Controls.Count == 0)
                {
                    OnTabPageContainsNoControl(SelectedTabPage);
                }
            });
        }

        /// <summary>
        /// Ignores a null page. The new-item page raises NewItemAdded; any other page raises
        /// ItemSelected with its Tag as a BusinessObject.
        /// </summary>
        private void IQTab_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            if (e.Page == null)
            {
                return;
            }

            if (e.Page == NewItemTab)
            {
                OnNewItemAdded();
                return;
            }

            BusinessObject bo = e.Page.Tag as BusinessObject;
            OnItemSelected(bo);
        }

        protected virtual void OnItemSelected(BusinessObject e)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, e);
            }
        }

        protected virtual void OnNewItemAdded()
        {
            if (NewItemAdded != null)
            {
                NewItemAdded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the Tag is not a T.
        /// </summary>
        public T GetSelectedBusinessObject<T>() where T : BusinessObject
        {
            return SelectedBusinessObject as T;
        }

        /// <summary>
        /// Leaves the selection unchanged when no page carries the object.
        /// </summary>
        public void SetSelectedBusinessObject(BusinessObject bo)
        {
            SelectedBusinessObject = bo;
        }

        /// <summary>
        /// After the base dispose, drops the cached view and disposes any assigned context menus so
        /// they are not left behind with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            _currentView = null;

            if (ContextMenu != null)
            {
                ContextMenu.Dispose();
            }
            this.ContextMenu = null;

            if (this.ContextMenuStrip != null && !this.ContextMenuStrip.IsDisposed)
            {
                this.ContextMenuStrip.Dispose();
            }
            this.ContextMenuStrip = null;
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }

    public class TabPageEventArgs : EventArgs
    {
        public TabPageEventArgs(XtraTabPage tabPage)
        {
            TabPage = tabPage;
        }

        public XtraTabPage TabPage { get; private set; }
    }

    public class TabPageHeaderChangedEventArgs : EventArgs
    {
        public TabPageHeaderChangedEventArgs(XtraTabPage tabPage, string oldHeaderText, string newHeaderText)
        {
            TabPage = tabPage;
            OldHeaderText = oldHeaderText;
            NewHeaderText = newHeaderText;
        }

        public XtraTabPage TabPage { get; private set; }
        public string OldHeaderText { get; private set; }
        public string NewHeaderText { get; private set; }
    }
}
