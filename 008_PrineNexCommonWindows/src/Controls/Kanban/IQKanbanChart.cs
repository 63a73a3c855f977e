/*
 * Shows business objects as a Kanban board on a DevExpress widget view. Each item of the bound
 * list becomes a column, or stack group, that fills itself with documents, and its caption goes
 * into a table above the board. DataBind either rebuilds every column or, when the same list comes
 * back in the same order, hands off to RefreshDataSource, which updates columns in place and keeps
 * the selection by primary key. Mouse clicks, activation and key presses all feed one selection
 * model on the documents, and each change is reported through SelectionChanged. A search box
 * debounces typing before it sets FilterText, which triggers a refresh. The board can also be
 * locked with an image on every document, or rendered as one picture onto a printed page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraCharts.Native;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Utils;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls.Kanban
{
    /// <summary>
    /// The widget view is fed by documentManager, whose container is pnlMain, so the host control
    /// it creates ends up as the first child of pnlMain. Many members below reach that host through
    /// the Host property.
    /// </summary>
    public class IQKanbanChart : DevExpress.XtraEditors.XtraUserControl, IIQControl
    {
        /// <summary>
        /// Sets up the widget view: no maximize through the view itself, its own popup menu is
        /// replaced, and removed documents are watched so the selection can be reported. The search
        /// box starts out showing the placeholder text, and the filter panel starts hidden.
        /// </summary>
        public IQKanbanChart()
        {
            InitializeComponent();
            WidgetView.DocumentProperties.AllowMaximize = false;
            WidgetView.PopupMenuShowing += WidgetView_PopupMenuShowing;
            WidgetView.DocumentRemoved += WidgetView_DocumentRemoved;
            WidgetView.UseLoadingIndicator = DefaultBoolean.True;
            WidgetView.UseSnappingEmulation = DefaultBoolean.True;
            WidgetView.AllowDocumentStateChangeAnimation = DefaultBoolean.True;
            WidgetView.AllowDragDropWobbleAnimation = DefaultBoolean.True;
            WidgetView.AllowHotkeyNavigation = DefaultBoolean.True;
            WidgetView.AllowResizeAnimation = DefaultBoolean.False;
            WidgetView.AllowStartupAnimation = DefaultBoolean.False;

            btnClearSearchPattern.Image = IQResourceManager.ImagesResources.GetImage("CLEAR_WORKPACKAGE_FILTER");
            txtSearchPattern.Text = InitialFilterText;
            FilterPanel.Visible = false;
        }

        #region Events

        /// <summary>
        /// Raised by OnSelectionChanged after any selection change that goes through it, unless
        /// SuppressSelectionChange is set.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised by OnHeaderDoubleClick, which the Enter key also calls, with this chart as the
        /// sender.
        /// </summary>
        public event EventHandler DocumentHeaderDoubleClick;

        /// <summary>
        /// Raised with the document itself as the sender, not this chart.
        /// </summary>
        public event EventHandler DocumentDoubleClick;


        #endregion

        #region Properties

        /// <summary>
        /// The first child of pnlMain cast to IQKanbanHost. It is null when pnlMain has no children
        /// yet or when its first child is of another type.
        /// </summary>
        IQKanbanHost Host
        {
            get
            {
                if (pnlMain.Controls.Count > 0)
                {
                    return pnlMain.Controls[0] as IQKanbanHost;
                }
                return null;
            }
        }


        #region Filter

        /// <summary>
        /// Current filter value. It changes through the FilterText setter or, with no refresh at
        /// all, through ResetFilterSilent.
        /// </summary>
        string _filter;

        /// <summary>
        /// Assigning the same value again does nothing. Any real change, including to or from null,
        /// rebuilds the board through RefreshDataSource.
        /// </summary>
        public string FilterText
        {
            get
            {
                return _filter;
            }
            set
            {
                string oldFilter = _filter;
                _filter = value;
                if (_filter != oldFilter)
                {
                    RefreshDataSource();
                }
            }
        }

        public IQFlowLayoutPanel FilterPanel
        {
            get
            {
                return filterPanel;
            }
        }

        /// <summary>
        /// Placeholder text for the search box. It is loaded once from the string resources and
        /// then cached.
        /// </summary>
        string _initialFilterText;

        /// <summary>
        /// The search handlers compare the box text with this value to tell the placeholder apart
        /// from a pattern the user typed.
        /// </summary>
        protected string InitialFilterText
        {
            get
            {
                if (_initialFilterText == null)
                {
                    _initialFilterText = IQResourceManager.StringResources.GetString("FILTER_WORKPACKAGES");
                }
                return _initialFilterText;
            }
        }

        #endregion

        #region Lock

        /// <summary>
        /// Kept so that DataBind can put the lock image back on documents it creates after Lock was
        /// called.
        /// </summary>
        bool _locked;

        public bool Locked
        {
            get
            {
                return _locked;
            }
        }

        #endregion

        IQTableLayoutPanel HeadlinePanel
        {
            get
            {
                return headlinePanel;
            }
        }

        /// <summary>
        /// The widget view's own stack group collection. Every group added by this control is an
        /// IQKanbanStackGroup, and the casts throughout the class rely on that.
        /// </summary>
        public StackGroupCollection StackGroups
        {
            get
            {
                return WidgetView.StackGroups;
            }
        }


        /// <summary>
        /// Resolved from the hosting form the first time it is read. It stays null, and the lookup
        /// is tried again on each read, while the form is not an IQView. Dispose resets it.
        /// </summary>
        IQView _currentView;
        [EditorBrowsable(EditorBrowsableState.Never), Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
                    if (view != null)
                        _currentView = view.CurrentView;
                }
                return _currentView;
            }
        }

        /// <summary>
        /// Created on first access. Its ViewTypeChanged event is wired so that Default collapses
        /// every document and Detailed expands every one. Any other view type leaves the documents
        /// as they are.
        /// </summary>
        IQKanbanDocumentLayout _documentLayout;
        public IQKanbanDocumentLayout DocumentLayout
        {
            get
            {
                if (_documentLayout == null)
                {
                    _documentLayout = new IQKanbanDocumentLayout();
                    _documentLayout.ViewTypeChanged += delegate (KanbanViewTypes viewType)
                    {
                        switch (viewType)
                        {
                            case KanbanViewTypes.Default:
                                {
                                    CollapseAll();
                                    break;
                                }
                            case KanbanViewTypes.Detailed:
                                {
                                    ExpandAll();
                                    break;
                                }
                        }
                    };
                }
                return _documentLayout;
            }
        }

        public BaseDocumentCollection Documents
        {
            get
            {
                return WidgetView.Documents;
            }
        }

        /// <summary>
        /// Name of a public property on each stack group object whose value is used as the column
        /// caption. It is read by reflection in GetStackGroupCaption.
        /// </summary>
        [DefaultValue(null)]
        public string StackGroupCaptionMember { get; set; }

        [DefaultValue(null)]
        public string StackGroupItemsMember { get; set; }

        /// <summary>
        /// The list last given to DataBind. RefreshDataSource reads it, so DataBind has to run
        /// before any refresh.
        /// </summary>
        IList _dataSource;

        public IList DataSource
        {
            get
            {
                return _dataSource;
            }
        }

        /// <summary>
        /// When true, OnSelectionChanged returns without raising SelectionChanged. Selection state
        /// on the documents still changes.
        /// </summary>
        [DefaultValue(false)]
        internal bool SuppressSelectionChange { get; set; }

        #endregion

        #region WidgetView events

        /// <summary>
        /// A document that was selected when it was removed changes the selection, so listeners are
        /// told about it. Removing an unselected document raises nothing.
        /// </summary>
        void WidgetView_DocumentRemoved(object sender, DocumentEventArgs e)
        {
            var document = e.Document as IQKanbanDocument;
            if (document != null && document.Control != null && document.GetSelected())
            {
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// The view's built-in popup menu is always cancelled. The control's own ContextMenuStrip,
        /// if one is set, opens at the cursor instead.
        /// </summary>
        void WidgetView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            e.Cancel = true;
            if (ContextMenuStrip != null)
                ContextMenuStrip.Show(Control.MousePosition);
        }

        #endregion

        #region Clear/Refresh

        /// <summary>
        /// Binds a list of stack group objects, one column for each item. If the list is the one
        /// already bound and its items still sit at the same indexes as the current groups, the
        /// columns are only refreshed. Otherwise everything is torn down and rebuilt inside a
        /// suspended block. In both cases the outer finally sets the minimum width from the list
        /// count.
        /// </summary>
        public void DataBind<T>(BusinessObjectList<T> stackGroups) where T : BusinessObject
        {
            try
            {
                // This early return still passes through the outer finally, so the minimum size is
                // updated on the refresh path too.
                if (RefreshRequired(stackGroups))
                {
                    RefreshDataSource();
                    return;
                }
                IQAppDomain.Invoke(delegate
                {
                    try
                    {
                        // Stored before the rebuild, so that RefreshRequired compares a later call
                        // against this list.
                        _dataSource = stackGroups;
                        // Drawing, layout, animation and the host are all suspended, so that
                        // clearing and adding many documents does not repaint or relayout after
                        // each single change. The finally below resumes every one of them, even if
                        // building fails partway.
                        this.SuspendDrawing();
                        SuspendLayout();
                        WidgetView.SuspendLayout();
                        WidgetView.SuspendAnimation();
                        Host.SuspendLayout();
                        Clear();
                        int stackGroupCout = stackGroups.Count;
                        // Each column gets an equal share of the headline width. With 4 groups,
                        // every column style is 25 percent.
                        float width = 100f / stackGroupCout;
                        HeadlinePanel.ColumnCount = stackGroupCout;
                        // Groups are collected first and added in one AddRange call after all of
                        // them have loaded their items.
                        var createdStackGroups = new List<StackGroup>();
                        foreach (var stackGroup in stackGroups)
                        {
                            var caption = GetStackGroupCaption(stackGroup, StackGroupCaptionMember);
                            var style = new ColumnStyle(SizeType.Percent, width);
                            HeadlinePanel.ColumnStyles.Add(style);
                            HeadlinePanel.Controls.Add(caption);
                            var internalStackGroup = new IQKanbanStackGroup(this, stackGroup);
                            // Each new group loads its documents using the shared DocumentLayout.
                            internalStackGroup.LoadItems(DocumentLayout);
                            createdStackGroups.Add(internalStackGroup);
                        }
                        StackGroups.AddRange(createdStackGroups);
                    }
                    finally
                    {
                        WidgetView.ResumeLayout();
                        WidgetView.ResumeAnimation(false);
                        Host.ResumeLayout();
                        this.ResumeDrawing();
                        ResumeLayout(true);
                        // The rebuilt documents carry no lock image, so a board that was locked
                        // before is locked again.
                        if (_locked)
                            Lock();
                    }
                });
            }
            finally
            {
                IQAppDomain.Invoke(delegate
                {
                    // Each column needs at least 320 pixels, scaled by the width scale factor.
                    // With 3 groups at a factor of 1.25 this gives 3 × 400 = 1200 pixels of
                    // minimum width, which also becomes the autoscroll minimum. The height
                    // component is -1.
                    var newsize = new Size(stackGroups.Count * (int)Math.Round(320 * ControlScaling.ScaleFactorWidth), -1);
                    pnlMain.MinimumSize = newsize;
                    AutoScrollMinSize = newsize;
                });
            }
        }

        /// <summary>
        /// Lets IQKanbanStackGroup or other classes in this assembly pause and resume view
        /// animation around their own bulk changes.
        /// </summary>
        internal void SuspendAnimation()
        {
            WidgetView.SuspendAnimation();
        }

        internal void ResumeAnimation()
        {
            WidgetView.ResumeAnimation(false);
        }

        /// <summary>
        /// Removes the captions and every document and stack group. Callers are expected to suspend
        /// layout and drawing around it, as DataBind and Dispose do.
        /// </summary>
        public void Clear()
        {
            HeadlinePanel.ColumnStyles.Clear();
            HeadlinePanel.Controls.Clear();
            WidgetView.ReleaseDeferredLoadControls();
            // All groups are flagged as loading before any document is disposed. Each loop runs
            // backwards, so removing an entry does not shift the indexes still to be visited.
            for (int i = StackGroups.Count - 1; i >= 0; i--)
            {
                (StackGroups[i] as IQKanbanStackGroup).IsLoading = true;
            }
            // Documents are disposed and removed before the groups that held them.
            for (int i = Documents.Count - 1; i >= 0; i--)
            {
                var document = Documents[i] as IQKanbanDocument;
                document.Dispose();
                Documents.Remove(document);
            }
            for (int i = StackGroups.Count - 1; i >= 0; i--)
            {
                var group = StackGroups[i] as IQKanbanStackGroup;
                group.Dispose();
                StackGroups.Remove(group);
            }
        }

        /// <summary>
        /// Returns true only when the same list instance is bound again and every current group's
        /// business object still sits at that group's index in the list. Example: groups A, B over
        /// a list [A, B] give true, while [B, A] gives false and leads to a full rebuild. A
        /// different list instance also gives false.
        /// </summary>
        bool RefreshRequired(IList stackGroups)
        {
            if (DataSource == stackGroups)
            {
                for (int i = 0; i < StackGroups.Count; i++)
                {
                    IQKanbanStackGroup group = StackGroups[i] as IQKanbanStackGroup;
                    if (stackGroups.IndexOf(group.InnerBusinessObject) != i)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the board in place from DataSource. It remembers the selection, rebuilds the
        /// captions, refreshes or creates a group for each list item, drops groups whose object has
        /// left the list, and finally selects again the documents whose primary keys were selected
        /// before.
        /// </summary>
        public void RefreshDataSource()
        {
            IQAppDomain.Invoke(delegate
            {
                try
                {
                    this.SuspendDrawing();
                    SuspendLayout();
                    WidgetView.SuspendAnimation();
                    // Taken before any group is touched. If a document is maximized, only that
                    // document's object is remembered, because of how GetSelectedBusinessObjects
                    // works.
                    var selectedBusinessObjects = GetSelectedBusinessObjects<BusinessObject>();
                    HeadlinePanel.ColumnStyles.Clear();
                    HeadlinePanel.Controls.Clear();
                    // The column count comes from the full list, null entries included, while
                    // captions and column styles are only added for items that are not null.
                    int stackGroupCout = DataSource.Count;
                    float width = 100f / stackGroupCout;
                    HeadlinePanel.ColumnCount = stackGroupCout;
                    for (int i = 0; i < DataSource.Count; i++)
                    {
                        object stackGroup = DataSource[i];
                        if (stackGroup != null)
                        {
                            var caption = GetStackGroupCaption(stackGroup, StackGroupCaptionMember);
                            var style = new ColumnStyle(SizeType.Percent, width);
                            HeadlinePanel.ColumnStyles.Add(style);
                            HeadlinePanel.Controls.Add(caption);
                            // Finds the existing group for this object by reference, or creates
                            // one, and then refreshes its items.
                            RefreshStackGroups(stackGroup);
                        }
                    }
                    // A group whose business object is no longer in DataSource has its documents
                    // disposed and removed from the view, and then the group itself goes. The loop
                    // runs backwards because it removes entries while walking the list.
                    for (int i = StackGroups.Count - 1; i >= 0; i--)
                    {
                        var internalStackGroup = StackGroups[i] as IQKanbanStackGroup;
                        if (!DataSource.Contains(internalStackGroup.InnerBusinessObject))
                        {
                            for (int j = internalStackGroup.Items.Count - 1; j >= 0; j--)
                            {
                                var document = internalStackGroup.Items[j] as IQKanbanDocument;
                                document.Dispose();
                                Documents.Remove(document);
                            }
                            internalStackGroup.Dispose();
                            StackGroups.Remove(internalStackGroup);
                        }
                    }
                    SortStackGroups(StackGroups);
                    // Documents are matched by their business object's primary key, so a document
                    // recreated for the same record during the refresh gets its selection back.
                    // Documents that are already selected are skipped. The second argument passed
                    // here is false, whereas the mouse and key paths use the single-argument call.
                    if (selectedBusinessObjects.Count() > 0)
                    {
                        foreach (IQKanbanDocument document in Documents.OfType<IQKanbanDocument>().Where(d =>
                                                                                                         !d.GetSelected() &&
                                                                                                         selectedBusinessObjects.Contains(
                                                                                                         d.BusinessObject.PrimaryKeyValue)))
                        {
                            document.SetSelected(true, false);
                        }
                    }
                }
                finally
                {
                    WidgetView.ResumeAnimation(false);
                    ResumeLayout(true);
                    this.ResumeDrawing();
                }
            });
        }


        void SortStackGroups(StackGroupCollection stackGroups)
        {
            for (int i = 0; i < stackGroups.Count; i++)
            {
                IQKanbanStackGroup group = stackGroups[i] as IQKanbanStackGroup;
                var index = DataSource.IndexOf(group.InnerBusinessObject);
            }
        }

        /// <summary>
        /// Matches a group by reference to the business object, so an equal but separate object
        /// gets a new group.
        /// </summary>
        void RefreshStackGroups(object stackGroup)
        {
            IQKanbanStackGroup internalStackGroup = StackGroups.Select(sg => sg as IQKanbanStackGroup).
                FirstOrDefault(sg => sg.InnerBusinessObject == stackGroup);
            if (internalStackGroup == null)
            {
                internalStackGroup = new IQKanbanStackGroup(this, stackGroup as BusinessObject);
                StackGroups.Add(internalStackGroup);
            }
            internalStackGroup.RefreshItems(DocumentLayout);
        }

        /// <summary>
        /// Builds a bold, top-centred, grey caption label for one column. Its text comes from the
        /// named property of the stack group object.
        /// </summary>
        IQLabel GetStackGroupCaption(object stackGroup, string captionMember)
        {
            var caption = new IQLabel();
            caption.TextAlign = ContentAlignment.TopCenter;
            caption.Font = new Font(caption.Font.FontFamily, 10f, FontStyle.Bold);
            caption.Dock = DockStyle.Top;
            caption.Text = GetMemberValue<string>(stackGroup, captionMember);
            caption.ForeColor = Color.FromArgb(180, 180, 180);
            caption.AutoSize = true;
            return caption;
        }

        /// <summary>
        /// Reads a public instance property by name through reflection. If no such property exists,
        /// GetProperty returns null and the call throws. The cast also throws when the value is not
        /// of type TResult.
        /// </summary>
        TResult GetMemberValue<TResult>(object member, string memberName)
        {
            return (TResult)member.GetType().GetProperty(memberName).GetValue(member, null);
        }

        #endregion

        #region Events

        /// <summary>
        /// The host exists only after the control is created, so its key events are hooked here
        /// rather than in the constructor. When Host is null at this point, no hook is made.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Host != null)
            {
                Host.PreviewKeyDown += Host_PreviewKeyDown;
            }
        }

        /// <summary>
        /// The host's arrow, space and enter keys go into the same handling as document key
        /// presses.
        /// </summary>
        void Host_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            var args = new KeyEventArgs(e.KeyData);
            OnDocumentKeyDown(args);
        }

        /// <summary>
        /// Activating a document decides the selection from the modifier keys. Shift alone selects
        /// a range within the document's own column. Ctrl alone adds to the selection. Any other
        /// combination selects only this document.
        /// </summary>
        void widgetView_DocumentActivated(object sender, DocumentEventArgs e)
        {
            var document = e.Document as IQKanbanDocument;
            if (Control.ModifierKeys == Keys.Shift)
            {
                // The anchor is the first selected document in the same column. If there is none,
                // Shift only adds this document.
                IQKanbanDocument firstSelectedDocument = document.StackGroup.Items.OfType<IQKanbanDocument>().FirstOrDefault(i => i.GetSelected());
                if (firstSelectedDocument == null)
                {
                    document.SetSelected(true);
                    OnSelectionChanged();
                }
                else
                {
                    int firstIndex = document.StackGroup.Items.IndexOf(firstSelectedDocument);
                    int secondIndex = document.StackGroup.Items.IndexOf(document);
                    // The range replaces the whole selection, including documents selected in
                    // other columns. Both ends are included. An anchor at index 2 with the
                    // activated document at 5 selects 2 through 5. An anchor at 4 with the
                    // activated document at 1 selects 1 through 4. The second argument is true
                    // only for the activated document.
                    ClearSelection();
                    if (firstIndex < secondIndex)
                    {
                        for (int i = firstIndex; i < secondIndex + 1; i++)
                        {
                            (document.StackGroup.Items[i] as IQKanbanDocument).SetSelected(true, i == secondIndex);
                        }
                    }
                    else
                    {
                        for (int i = secondIndex; i < firstIndex + 1; i++)
                        {
                            (document.StackGroup.Items[i] as IQKanbanDocument).SetSelected(true, i == secondIndex);
                        }
                    }
                    OnSelectionChanged();
                }
                return;
            }
            // The comparison is exact, so Ctrl combined with another modifier still clears the
            // selection.
            if (Control.ModifierKeys != Keys.Control)
                ClearSelection();
            document.SetSelected(true);
            OnSelectionChanged();
        }

        internal void OnDocumentDoubleClick(IQKanbanDocument document)
        {
            if (DocumentDoubleClick != null)
            {
                DocumentDoubleClick(document, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Every control added directly to this one, including pnlMain and the two panels added
        /// during initialization, has its KeyDown sent into OnDocumentKeyDown.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.KeyDown += (s, k) =>
            {
                OnDocumentKeyDown(k);
            };
        }

        /// <summary>
        /// Central key handling. Ctrl+A selects everything, arrow keys move the selection, Space
        /// switches the maximized state, and Enter raises DocumentHeaderDoubleClick. Any other key
        /// goes to the base OnKeyDown. Each handled key returns early, so it never reaches the base
        /// handler.
        /// </summary>
        internal void OnDocumentKeyDown(KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                SelectAll();
                return;
            }
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                KanbanSelectionAction action = KanbanSelectionAction.Down;
                switch (e.KeyCode)
                {
                    case Keys.Down:
                        action = KanbanSelectionAction.Down;
                        break;
                    case Keys.Up:
                        action = KanbanSelectionAction.Up;
                        break;
                    case Keys.Left:
                        action = KanbanSelectionAction.Left;
                        break;
                    case Keys.Right:
                        action = KanbanSelectionAction.Right;
                        break;
                }
                MoveSelection(action);
                return;
            }
            if (e.KeyCode == Keys.Space)
            {
                SwitchDocumentMaximizeState();
                return;
            }
            if (e.KeyCode == Keys.Enter)
            {
                OnHeaderDoubleClick();
                return;
            }
            OnKeyDown(e);
        }

        /// <summary>
        /// Walks the documents in collection order, and the first document that is either selected
        /// or maximized decides the result. A selected document becomes maximized. A maximized
        /// document is restored, selected and repainted.
        /// </summary>
        void SwitchDocumentMaximizeState()
        {
            foreach (IQKanbanDocument document in Documents)
            {
                if (document.GetSelected())
                {
                    document.SetMaximized(true);
                    return;
                }
                if (document.IsMaximized)
                {
                    document.SetMaximized(false);
                    document.SetSelected(true);
                    document.Update();
                    return;
                }
            }
        }

        public void ClearSelection()
        {
            try
            {
                // Drawing is paused so that deselecting many documents repaints only once. No
                // SelectionChanged is raised here, and callers raise it themselves when needed.
                this.SuspendDrawing();
                foreach (IQKanbanDocument document in Documents)
                {
                    document.SetSelected(false);
                }
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Selects every document without raising SelectionChanged.
        /// </summary>
        void SelectAll()
        {
            try
            {
                this.SuspendDrawing();
                foreach (IQKanbanDocument document in Documents)
                {
                    document.SetSelected(true, false);
                }
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Moves the selection one step in the given direction, starting from the first selected
        /// document in collection order. With nothing selected, the first document of the first
        /// column is selected and then moved from, so Down lands on the second item. With no
        /// documents in the first column, nothing happens.
        /// </summary>
        void MoveSelection(KanbanSelectionAction action)
        {
            try
            {
                this.SuspendDrawing();
                IQKanbanDocument selectedDocument = Documents.OfType<IQKanbanDocument>().FirstOrDefault(d => d.GetSelected());
                if (selectedDocument == null)
                {
                    if (StackGroups.Count > 0 && StackGroups[0].Items.Count > 0)
                    {
                        selectedDocument = StackGroups[0].Items[0] as IQKanbanDocument;
                        selectedDocument.SetSelected(true);
                    }
                    else
                    {
                        return;
                    }
                }
                int selectedDocumentIndex = selectedDocument.StackGroup.Items.IndexOf(selectedDocument);
                if (action == KanbanSelectionAction.Down || action == KanbanSelectionAction.Up)
                {
                    // Moves only while a neighbour exists within the same column. At the top or
                    // bottom edge, nothing changes and no event is raised.
                    if (action == KanbanSelectionAction.Down ? selectedDocumentIndex < (selectedDocument.StackGroup.Items.Count - 1) : selectedDocumentIndex > 0)
                    {
                        int newIndex = action == KanbanSelectionAction.Down ? selectedDocumentIndex + 1 : selectedDocumentIndex - 1;
                        IQKanbanDocument selectedNextDocument = selectedDocument.StackGroup.Items[newIndex] as IQKanbanDocument;
                        selectedNextDocument.SetSelected(true);
                        // With Shift held, the old document stays selected, so repeated presses
                        // grow the selection.
                        if (Control.ModifierKeys != Keys.Shift)
                            selectedDocument.SetSelected(false);
                        selectedNextDocument.Control.Focus();
                        ScrollToDocument(selectedNextDocument);
                        OnSelectionChanged();
                    }
                }
                else if (action == KanbanSelectionAction.Left || action == KanbanSelectionAction.Right)
                {
                    int selectedStackGroupIndex = StackGroups.IndexOf(selectedDocument.StackGroup);
                    StackGroup selectedStackGroup = null;
                    // Looks outward for the nearest column that has any documents, skipping empty
                    // ones, and stops at the board edge.
                    for (int i = 1; i < StackGroups.Count; i++)
                    {
                        int newStackGroupIndex = action == KanbanSelectionAction.Right ? selectedStackGroupIndex + i : selectedStackGroupIndex - i;
                        if ((action == KanbanSelectionAction.Right ? newStackGroupIndex >= StackGroups.Count : newStackGroupIndex < 0))
                            break;
                        selectedStackGroup = StackGroups[newStackGroupIndex].Items.Count > 0 ? StackGroups[newStackGroupIndex] : null;
                        if (selectedStackGroup != null)
                            break;
                    }
                    if (selectedStackGroup != null)
                    {
                        // Keeps the same row when the target column is long enough, and otherwise
                        // uses its last row. From row 4 into a column of 3 items, the new index is
                        // 2. Unlike Up and Down, this always deselects the old document, even with
                        // Shift held.
                        int newIndex = selectedStackGroup.Items.Count > selectedDocumentIndex ? selectedDocumentIndex : (selectedStackGroup.Items.Count - 1);
                        IQKanbanDocument newSelectedDocument = selectedStackGroup.Items[newIndex] as IQKanbanDocument;
                        selectedDocument.SetSelected(false);
                        newSelectedDocument.SetSelected(true);
                        newSelectedDocument.Control.Focus();
                        ScrollToDocument(newSelectedDocument);
                        OnSelectionChanged();
                    }
                }
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Without Ctrl or Shift, a click selects only this document. With either one, the click
        /// toggles this document and leaves the others as they are. SelectionChanged is raised only
        /// when this document's own state flipped. A plain click on a document that was already
        /// selected clears the others without raising it.
        /// </summary>
        internal void OnDocumentClick(IQKanbanDocument document)
        {
            bool isSelected = document.GetSelected();
            bool isShortcut = Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Shift;
            if (!isShortcut)
                ClearSelection();
            if (isShortcut && document.GetSelected())
                document.SetSelected(false);
            else
                document.SetSelected(true);
            if (isSelected != document.GetSelected())
                OnSelectionChanged();
        }

        internal void OnHeaderDoubleClick()
        {
            if (DocumentHeaderDoubleClick != null)
            {
                DocumentHeaderDoubleClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Always reports an Add action with index -1, whatever kind of change happened.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            if (SuppressSelectionChange)
                return;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(System.ComponentModel.CollectionChangeAction.Add, -1));
            }
        }

        public T GetSelectedBusinessObject<T>() where T : BusinessObject
        {
            return GetSelectedBusinessObjects<T>().FirstOrDefault();
        }

        /// <summary>
        /// Collects the business objects of the selected documents in collection order. A maximized
        /// document takes precedence: as soon as one is found, a list holding only its object is
        /// returned, and any selected documents are ignored. The cast throws if a document's object
        /// is not a T.
        /// </summary>
        public BusinessObjectList<T> GetSelectedBusinessObjects<T>() where T : BusinessObject
        {
            BusinessObjectList<T> selectedDocuments = new BusinessObjectList<T>();
            foreach (IQKanbanDocument document in Documents.ToList())
            {
                if (document.IsMaximized)
                {
                    BusinessObjectList<T> selectedMaximizedDocuments = new BusinessObjectList<T>();
                    selectedMaximizedDocuments.Add((T)document.BusinessObject);
                    return selectedMaximizedDocuments;
                }
                else if (document.GetSelected())
                {
                    selectedDocuments.Add((T)document.BusinessObject);
                }
            }
            return selectedDocuments;
        }

        public void SetSelectedBusinessObject<T>(BusinessObject businessObject) where T : BusinessObject
        {
            var businessObjects = new BusinessObjectList<T>();
            businessObjects.Add((T)businessObject);
            this.SetSelectedBusinessObjects(businessObjects);
        }

        /// <summary>
        /// Selects exactly those documents whose primary key the given list's Contains accepts. The
        /// query is lazy, so it is evaluated again for the count and the scroll target after the
        /// selection has changed. The finally raises SelectionChanged and restores layout even when
        /// nothing matched, then scrolls to the last document that matched.
        /// </summary>
        public void SetSelectedBusinessObjects<T>(BusinessObjectList<T> businessObjects) where T : BusinessObject
        {
            IEnumerable<IQKanbanDocument> documents = Documents.OfType<IQKanbanDocument>().Where((d) => businessObjects.Contains(d.BusinessObject.PrimaryKeyValue));
            try
            {
                SuspendLayout();
                ClearSelection();
                foreach (IQKanbanDocument document in documents)
                {
                    document.SetSelected(true);
                }
            }
            finally
            {
                OnSelectionChanged();
                ResumeLayout(true);
                if (documents.Count() > 0)
                    ScrollToDocument(documents.LastOrDefault());
            }
        }

        /// <summary>
        /// Scrolls only while layout is not suspended and the host shows a vertical scrollbar. Only
        /// the document's top Y is tested. With a scroll value of 200 and a host height of 400, a
        /// document at 700 is outside 200 to 600, so the view scrolls to 700. A document at 450
        /// causes no scrolling.
        /// </summary>
        void ScrollToDocument(IQKanbanDocument document)
        {
            if (this.GetLayoutSuspended() == false && Host != null && Host.VerticalScroll.Visible)
            {
                try
                {
                    Host.SuspendLayout();
                    int stackGroupTopY = document.StackGroup.CalculateYPosition(document);
                    if (stackGroupTopY < Host.VerticalScroll.Value || stackGroupTopY > (Host.VerticalScroll.Value + Host.Height))
                    {
                        Host.AutoScrollPosition = new Point(0, stackGroupTopY);
                    }
                }
                finally
                {
                    Host.ResumeLayout(true);
                }
            }
        }

        #endregion

        #region Coordinates -> Data

        /// <summary>
        /// Returns the business object of the column under a point in this control's client
        /// coordinates, or null when the hit test finds no stack group.
        /// </summary>
        public T GetStackGroupAt<T>(Point clientPoint) where T : BusinessObject
        {
            IQKanbanStackGroup sg = GetStackGroupAt(clientPoint);
            if (sg != null)
            {
                return (T)sg.InnerBusinessObject;
            }
            return null;
        }

        IQKanbanStackGroup GetStackGroupAt(Point clientPoint)
        {
            var info = WidgetView.Manager.CalcHitInfo(clientPoint).HitElement as IStackGroupInfo;
            if (info != null)
            {
                return info.Group as IQKanbanStackGroup;
            }
            return null;
        }

        public T GetBusinessObjectAt<T>(Point clientPoint) where T : BusinessObject
        {
            IQKanbanDocument doc = GetDocumentAt(clientPoint);
            if (doc != null)
            {
                return (T)doc.BusinessObject;
            }
            return null;
        }

        /// <summary>
        /// The point is converted from this control's client coordinates to the host's client
        /// coordinates through screen coordinates. The document is then found through the widget
        /// container under that point.
        /// </summary>
        IQKanbanDocument GetDocumentAt(Point clientPoint)
        {
            Point point = PointToScreen(clientPoint);
            clientPoint = Host.PointToClient(point);
            WidgetContainer info = Host != null ? Host.GetChildAtPoint(clientPoint) as WidgetContainer : null;
            if (info != null)
            {
                return info.Document as IQKanbanDocument;
            }
            return null;
        }

        #endregion

        #region Button handling

        public void SetLockedImage(bool access, bool modify)
        {
        }

        /// <summary>
        /// Escape clears the filter and then moves focus back to the host.
        /// </summary>
        private void txtSearchPattern_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            //Esc: Excel-like behaviour to delete the current filter
            if (e.KeyCode == Keys.Escape)
            {
                ClearFilter();
                SetFocus();
            }
        }

        public void SetFocus()
        {
            if (Host != null)
            {
                Host.Focus();
            }
        }

        private void txtSearchPattern_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27) //Esc: Excel-like behaviour to delete the current filter
            {
                ClearFilter();
            }
        }

        /// <summary>
        /// Every edit in the search box restarts the debounce in StartFilter with the new text.
        /// </summary>
        private void txtSearchPattern_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            StartFilter(e.NewValue as string);
        }

        void btnClearSearchPattern_Click(object sender, EventArgs e)
        {
            ClearFilter();
            SetFocus();
        }

        /// <summary>
        /// Leaving an empty search box puts the placeholder back and removes the filter.
        /// </summary>
        void txtSearchPattern_LostFocus(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtSearchPattern.Text))
            {
                ClearFilter();
            }
        }

        /// <summary>
        /// The change handler is detached while the placeholder is cleared, so that clearing it
        /// does not start a search for an empty pattern.
        /// </summary>
        void txtSearchPattern_GotFocus(object sender, EventArgs e)
        {
            try
            {
                txtSearchPattern.EditValueChanging -= txtSearchPattern_EditValueChanging;

                if (txtSearchPattern.Text == InitialFilterText)
                {
                    txtSearchPattern.ForeColor = Color.Black;
                    txtSearchPattern.Text = string.Empty;
                }
            }
            finally
            {
                txtSearchPattern.EditValueChanging += txtSearchPattern_EditValueChanging;
            }
        }

        /// <summary>
        /// Holds the newest pattern typed. StartFilter compares against it to drop calls that a
        /// later keystroke has made stale.
        /// </summary>
        string _currentFilterPattern = string.Empty;

        /// <summary>
        /// Debounces typing. Each call records its pattern, and its queued delegate waits 300 ms
        /// and then gives up unless its pattern is still the newest, so only the last keystroke of
        /// a burst sets FilterText. Setting FilterText refreshes the board, and the focus handlers
        /// are detached meanwhile so that focus changes during the refresh neither clear the filter
        /// nor wipe the text. Focus is then put back on the search box.
        /// </summary>
        void StartFilter(string searchPattern)
        {
            _currentFilterPattern = searchPattern;
            IQAppDomain.BeginInvoke(delegate
            {
                System.Threading.Thread.Sleep(300); // if the search pattern has changed, we do not want to start the search now
                if (_currentFilterPattern != searchPattern)
                {
                    return;
                }

                lock (this)
                {
                    IQAppDomain.Invoke(delegate
                    {
                        try
                        {
                            this.txtSearchPattern.LostFocus -= txtSearchPattern_LostFocus;
                            this.txtSearchPattern.GotFocus -= txtSearchPattern_GotFocus;
                            FilterText = searchPattern;
                        }
                        finally
                        {
                            this.txtSearchPattern.Focus();
                            this.txtSearchPattern.LostFocus += txtSearchPattern_LostFocus;
                            this.txtSearchPattern.GotFocus += txtSearchPattern_GotFocus;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Clearing sets FilterText to null, which refreshes the board. The pending pattern is
        /// nulled as well, so a StartFilter call still waiting will not apply.
        /// </summary>
        private void ClearFilter()
        {
            try
            {
                txtSearchPattern.EditValueChanging -= txtSearchPattern_EditValueChanging;
                _currentFilterPattern = null;
                FilterText = null;
                txtSearchPattern.Text = InitialFilterText;
                txtSearchPattern.ForeColor = Color.Gray;
            }
            finally
            {
                txtSearchPattern.EditValueChanging += txtSearchPattern_EditValueChanging;
            }
        }

        /// <summary>
        /// Writes the backing field directly, bypassing the FilterText setter, so the filter and
        /// placeholder are reset without refreshing the board.
        /// </summary>
        public void ResetFilterSilent()
        {
            try
            {
                txtSearchPattern.EditValueChanging -= txtSearchPattern_EditValueChanging;
                this._filter = null;
                txtSearchPattern.Text = InitialFilterText;
                txtSearchPattern.ForeColor = Color.Gray;
            }
            finally
            {
                txtSearchPattern.EditValueChanging += txtSearchPattern_EditValueChanging;
            }
        }

        /// <summary>
        /// Marks every current document with the lock image and records the state. DataBind reads
        /// that state to lock the documents it creates later.
        /// </summary>
        public void Lock()
        {
            foreach (IQKanbanDocument document in Documents)
            {
                document.Image = IQKanbanDocument.LOCKEDIMAGE;
            }
            _locked = true;
        }

        public void Unlock()
        {
            foreach (IQKanbanDocument document in Documents)
            {
                document.Image = null;
            }
            _locked = false;
        }

        /// <summary>
        /// Renders the board in document_PrintPage and passes the print document to IQPrintDialog
        /// along with the header, the project data and the owner's display name.
        /// </summary>
        public void ShowRibbonPrintPreview(IOutlookContact printOwner, string projectName, string projectNumber, string header)
        {
            PrintDocument document = new PrintDocument();
            document.PrintPage += new PrintPageEventHandler(document_PrintPage);
            IQPrintDialog printDialog = new IQPrintDialog("");
            printDialog.Print(document, header, projectName, projectNumber, printOwner.DisplayName);
        }

        /// <summary>
        /// Draws the whole board into one bitmap and scales it into the page margins. The headline
        /// panel goes on top. Each column is Width divided by the group count pixels wide, and its
        /// documents are stacked downwards, each one as a header strip DocumentLayout.HeaderHeight
        /// pixels tall followed by a picture of its content.
        /// </summary>
        void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            int width = this.Width;
            // The height is the tallest column from CalculateAutoHeight plus the headline panel.
            int height = CalculateAutoHeight();
            height += HeadlinePanel.Height;
            var printPreview = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(printPreview))
            {
                Bitmap headlines = new Bitmap(this.HeadlinePanel.Width, this.HeadlinePanel.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                HeadlinePanel.DrawToBitmap(headlines, HeadlinePanel.ClientRectangle);
                g.DrawImage(headlines, new Point(0, 0));

                int xPos = 0;
                int stackGroupWidth = this.Width / StackGroups.Count;
                int documentHeight = DocumentLayout.HeaderHeight;
                foreach (IQKanbanStackGroup stackGroup in StackGroups)
                {
                    int yPos = HeadlinePanel.Height;
                    foreach (IQKanbanDocument document in stackGroup.Items)
                    {
                        bool selected = document.GetSelected();
                        // Each document is drawn deselected, and the finally restores its
                        // selection even if drawing fails.
                        document.SetSelected(false);
                        try
                        {
                            var content = document.Control;
                            var isCollapsed = document.IsCollapsed;
                            Bitmap documentBitmap = new Bitmap(content.Width, documentHeight);
                            Graphics documentGraphics = Graphics.FromImage(documentBitmap);
                            Font captionFont = new Font(document.Control.Font.FontFamily, 16);
                            Size captionSize = TextRenderer.MeasureText(document.Caption, captionFont);
                            int captionX = 5;
                            int headerCaptionWidth = 10;

                            g.DrawRectangle(new Pen(Color.Gray), xPos, yPos, content.Width, documentHeight + content.Height);

                            // A document that is not collapsed gets only its caption, cut down to
                            // fit the width less 10 pixels. A collapsed one also gets its widget's
                            // header image on the left and its visible custom buttons on the
                            // right.
                            if (!isCollapsed)
                            {
                                var cutCaption = CutCaption(document.Caption, captionFont, content.Width - headerCaptionWidth);
                                documentGraphics.DrawString(cutCaption,
                                    captionFont,
                                    new SolidBrush(Color.Black),
                                    new PointF(captionX, (documentHeight - captionSize.Height) / 2));
                            }
                            else
                            {
                                Image headerImage = (content is IIQKanbanWidget) ? (content as IIQKanbanWidget).HeaderImage : null;
                                if (headerImage != null)
                                {
                                    documentGraphics.DrawImage(headerImage, new PointF(captionX, (documentHeight - headerImage.Height) / 2));
                                    captionX += headerImage.Width;
                                }
                                int buttonWidth = 0;
                                int buttonHeight = 0;
                                if (document.CustomHeaderButtons.Count > 0)
                                {
                                    foreach (CustomHeaderButton button in document.CustomHeaderButtons)
                                    {
                                        if (button.Visible)
                                        {
                                            // Each visible button adds its image width plus a 5
                                            // pixel gap. Two 16 pixel buttons give a strip 42
                                            // pixels wide. If none are visible the width stays 0,
                                            // and no strip bitmap is created below.
                                            buttonWidth += button.Image.Width + 5;
                                            buttonHeight = Math.Max(buttonHeight, button.Image.Height);
                                        }
                                    }
                                }
                                // The caption's width budget loses the button strip, the header
                                // image offset and 10 pixels of spacing.
                                var cutCaption = CutCaption(document.Caption,
                                                            captionFont,
                                                            content.Width - buttonWidth - captionX - headerCaptionWidth);
                                documentGraphics.DrawString(cutCaption,
                                                            captionFont,
                                                            new SolidBrush(Color.Black),
                                                            new PointF(captionX, (documentHeight - captionSize.Height) / 2));
                                if (buttonWidth > 0 && buttonHeight > 0)
                                {
                                    Bitmap buttonPanelBitmap = new Bitmap(buttonWidth, buttonHeight);
                                    Graphics buttonPanelGraphics = Graphics.FromImage(buttonPanelBitmap);
                                    int currentX = 0;
                                    // The buttons are drawn from the last to the first, left to
                                    // right, into a strip that is then aligned to the document's
                                    // right edge and centred vertically in the header.
                                    for (int i = document.CustomHeaderButtons.Count - 1; i >= 0; i--)
                                    {
                                        CustomHeaderButton button = document.CustomHeaderButtons[i] as CustomHeaderButton;
                                        if (button.Visible)
                                        {
                                            buttonPanelGraphics.DrawImage(button.Image, currentX, (buttonPanelBitmap.Height - button.Image.Height) / 2);
                                            currentX += button.Image.Width + 5;
                                        }
                                    }
                                    buttonPanelGraphics.Save();
                                    g.DrawImage(buttonPanelBitmap, xPos + content.Width - buttonPanelBitmap.Width, yPos + (documentHeight - buttonPanelBitmap.Height) / 2);
                                }
                            }
                            documentGraphics.Save();
                            g.DrawImage(documentBitmap, xPos, yPos);
                            // The clip bounds of the header bitmap equal its height, so yPos moves
                            // past the header strip.
                            yPos += (int)documentGraphics.VisibleClipBounds.Height;

                            if (content.Height > 0 && content.Width > 0)
                            {
                                // The content picture is 10 pixels narrower than the control and
                                // is placed 5 pixels in. Each document is followed by a 10 pixel
                                // gap.
                                Rectangle bmpSize = new Rectangle(0, 0, document.Control.ClientRectangle.Width - headerCaptionWidth, document.Control.ClientRectangle.Height);
                                Bitmap contentBitmap = new Bitmap(bmpSize.Width, bmpSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                                content.DrawToBitmap(contentBitmap, bmpSize);
                                Point point = new Point(xPos + 5, yPos);
                                g.DrawImage(contentBitmap, point);
                                yPos += contentBitmap.Height + 10;
                            }
                        }
                        finally
                        {
                            if (selected)
                                document.SetSelected(true);
                        }
                    }
                    xPos += stackGroupWidth;
                }
            }
            var previewImageResized = ImageUtils.ResizeImage(printPreview, e.MarginBounds.Size, true);
            e.Graphics.DrawImage(previewImageResized, e.MarginBounds.Location);
        }

        /// <summary>
        /// The tallest column, where each column is the sum of its documents' heights plus 40.
        /// Columns with heights 100 and 120 and a column with 300 give 260 and 340, so the result
        /// is 340.
        /// </summary>
        int CalculateAutoHeight()
        {
            return StackGroups.Select(sg => sg as IQKanbanStackGroup).Max(s => s.Items.Sum(d => d.Height) + 40);
        }

        /// <summary>
        /// Measures ever longer prefixes until one reaches maxWidth or the text runs out. If it
        /// stopped early, the last measured prefix loses three characters and gets "...". For
        /// "Hello World", if "Hello " is the first prefix to reach the width, i ends at 7, which is
        /// less than 11, and the result is "Hel...".
        /// </summary>
        static string CutCaption(string captionOrginal, Font titleFont, int maxWidth)
        {
            string caption = string.Empty;
            Size captionSize = new Size();
            int i = 1;
            do
            {
                caption = captionOrginal.Substring(0, i);
                captionSize = TextRenderer.MeasureText(caption, titleFont);
                i++;
            }
            while (captionSize.Width < maxWidth && i < captionOrginal.Length);
            if (i < captionOrginal.Length)
            {
                caption = caption.Substring(0, caption.Length - 3) + "...";
            }
            else
            {
                caption = captionOrginal;
            }
            return caption;
        }

        #endregion

        #region IIQKanbanView Members

        /// <summary>
        /// Expands every document in one suspended block. With no documents it returns before
        /// suspending anything.
        /// </summary>
        public void ExpandAll()
        {
            if (Documents.Count == 0)
                return;
            try
            {
                WidgetView.SuspendLayout();
                WidgetView.SuspendAnimation();
                this.SuspendDrawing();
                SuspendLayout();
                foreach (IQKanbanDocument document in Documents)
                {
                    document.Expand();
                }
            }
            finally
            {
                WidgetView.ResumeLayout();
                WidgetView.ResumeAnimation(false);
                ResumeLayout(true);
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Collapses every document with animation, drawing and layout suspended, and returns at
        /// once when there are no documents.
        /// </summary>
        public void CollapseAll()
        {
            if (Documents.Count == 0)
                return;
            try
            {
                WidgetView.SuspendAnimation();
                this.SuspendDrawing();
                SuspendLayout();
                foreach (IQKanbanDocument document in Documents)
                {
                    document.Collapse();
                }
            }
            finally
            {
                WidgetView.ResumeAnimation(false);
                ResumeLayout(true);
                this.ResumeDrawing();
            }
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private DevExpress.XtraEditors.XtraUserControl pnlMain;
        private IQKanbanDocumentManager documentManager;
        public IQKanbanWidgetView WidgetView;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController;
        private IQTextBox txtSearchPattern;
        private IQFlatButton btnClearSearchPattern;
        private IQFlowLayoutPanel flowLayoutPanel1;
        private IQFlowLayoutPanel filterPanel;
        private IQTableLayoutPanel headlinePanel;

        /// <summary>
        /// Layout and drawing are suspended before Clear, so that removing every document does not
        /// trigger repaints during disposal. Documents are cleared before the designer components
        /// are disposed. The context menus are disposed and released after the base class has been
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.SuspendDrawing();
            SuspendLayout();
            if (WidgetView != null)
            {
                WidgetView.SuspendLayout();
                WidgetView.SuspendAnimation();
            }
            if (Host != null)
            {
                Host.SuspendLayout();
            }
            Clear();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (ContextMenu != null)
            {
                ContextMenu.Dispose();
            }
            ContextMenu = null;
            if (ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
            {
                ContextMenuStrip.Dispose();
            }
            ContextMenuStrip = null;
            _currentView = null;
        }

        /// <summary>
        /// Builds the layout. The filter panel docks at the top, the headline panel sits below it,
        /// and pnlMain fills the rest while hosting the widget view through documentManager.
        /// Activation on the widget view goes to widgetView_DocumentActivated, and the search box
        /// events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.pnlMain = new DevExpress.XtraEditors.XtraUserControl();
            this.txtSearchPattern = new IQTextBox();
            this.btnClearSearchPattern = new IQFlatButton();
            this.flowLayoutPanel1 = new IQFlowLayoutPanel();
            this.filterPanel = new IQFlowLayoutPanel();
            this.headlinePanel = new IQTableLayoutPanel();
            this.documentManager = new IQKanbanDocumentManager(this.components);
            this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.WidgetView = new IQKanbanWidgetView(this.components);
            ((ISupportInitialize)(this.txtSearchPattern.Properties)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            ((ISupportInitialize)(this.documentManager)).BeginInit();
            ((ISupportInitialize)(this.barAndDockingController)).BeginInit();
            ((ISupportInitialize)(this.WidgetView)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.AutoSize = true;
            this.pnlMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(0, 59);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(3);
            this.pnlMain.Size = new Size(150, 91);
            this.pnlMain.TabIndex = 0;
            // 
            // txtSearchPattern
            // 
            this.txtSearchPattern.Location = new Point(0, 0);
            this.txtSearchPattern.Margin = new Padding(0);
            this.txtSearchPattern.MaxLength = 0;
            this.txtSearchPattern.Name = "txtSearchPattern";
            this.txtSearchPattern.Properties.Appearance.BackColor = SystemColors.Window;
            this.txtSearchPattern.Properties.Appearance.ForeColor = Color.Gray;
            this.txtSearchPattern.Properties.Appearance.Options.UseBackColor = true;
            this.txtSearchPattern.Properties.Appearance.Options.UseForeColor = true;
            this.txtSearchPattern.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtSearchPattern.ReadOnly = false;
            this.txtSearchPattern.Size = new Size(378, 18);
            this.txtSearchPattern.TabIndex = 10;
            this.txtSearchPattern.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.txtSearchPattern_EditValueChanging);
            this.txtSearchPattern.GotFocus += new EventHandler(this.txtSearchPattern_GotFocus);
            this.txtSearchPattern.LostFocus += new EventHandler(this.txtSearchPattern_LostFocus);
            this.txtSearchPattern.PreviewKeyDown += new PreviewKeyDownEventHandler(this.txtSearchPattern_PreviewKeyDown);
            // 
            // btnClearSearchPattern
            // 
            this.btnClearSearchPattern.AllowFocus = false;
            this.btnClearSearchPattern.Appearance.BackColor = Color.White;
            this.btnClearSearchPattern.Appearance.Options.UseBackColor = true;
            this.btnClearSearchPattern.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnClearSearchPattern.Location = new Point(0, 18);
            this.btnClearSearchPattern.Margin = new Padding(0, 0, 1, 0);
            this.btnClearSearchPattern.MaximumSize = new Size(20, 18);
            this.btnClearSearchPattern.MinimumSize = new Size(20, 18);
            this.btnClearSearchPattern.Name = "btnClearSearchPattern";
            this.btnClearSearchPattern.Size = new Size(20, 18);
            this.btnClearSearchPattern.TabIndex = 3;
            this.btnClearSearchPattern.Click += new EventHandler(this.btnClearSearchPattern_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.BorderStyle = BorderStyle.FixedSingle;
            this.flowLayoutPanel1.Controls.Add(this.txtSearchPattern);
            this.flowLayoutPanel1.Controls.Add(this.btnClearSearchPattern);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Location = new Point(-233, 5);
            this.flowLayoutPanel1.Margin = new Padding(3, 5, 3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(380, 38);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // filterPanel
            // 
            this.filterPanel.AutoSize = true;
            this.filterPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.filterPanel.BackColor = Color.FromArgb(243, 243, 243);
            this.filterPanel.Border = IQFlowLayoutPanel.BorderLayout.Bottom;
            this.filterPanel.Controls.Add(this.flowLayoutPanel1);
            this.filterPanel.Dock = DockStyle.Top;
            this.filterPanel.FlowDirection = FlowDirection.RightToLeft;
            this.filterPanel.Location = new Point(0, 0);
            this.filterPanel.Name = "filterPanel";
            this.filterPanel.Padding = new Padding(0, 0, 0, 3);
            this.filterPanel.Size = new Size(150, 49);
            this.filterPanel.TabIndex = 2;
            this.filterPanel.Visible = false;
            // 
            // headlinePanel
            // 
            this.headlinePanel.AutoSize = true;
            this.headlinePanel.ColumnStyles.Add(new ColumnStyle());
            this.headlinePanel.Dock = DockStyle.Top;
            this.headlinePanel.Location = new Point(0, 49);
            this.headlinePanel.Name = "headlinePanel";
            this.headlinePanel.Padding = new Padding(0, 10, 0, 0);
            this.headlinePanel.RowCount = 1;
            this.headlinePanel.RowStyles.Add(new RowStyle());
            this.headlinePanel.Size = new Size(150, 10);
            this.headlinePanel.TabIndex = 3;
            // 
            // documentManager
            // 
            this.documentManager.BarAndDockingController = this.barAndDockingController;
            this.documentManager.ContainerControl = this.pnlMain;
            this.documentManager.ShowThumbnailsInTaskBar = DefaultBoolean.False;
            this.documentManager.View = this.WidgetView;
            this.documentManager.ViewCollection.AddRange(new BaseView[] {
            this.WidgetView});
            // 
            // barAndDockingController
            // 
            this.barAndDockingController.LookAndFeel.SkinName = "Office 2013";
            this.barAndDockingController.LookAndFeel.UseDefaultLookAndFeel = false;
            this.barAndDockingController.PropertiesBar.AllowLinkLighting = false;
            this.barAndDockingController.PropertiesBar.DefaultGlyphSize = new Size(16, 16);
            this.barAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new Size(32, 32);
            // 
            // WidgetView
            // 
            this.WidgetView.DocumentActivated += new DocumentEventHandler(this.widgetView_DocumentActivated);
            // 
            // IQKanbanChart
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.headlinePanel);
            this.Controls.Add(this.filterPanel);
            this.Name = "IQKanbanChart";
            ((ISupportInitialize)(this.txtSearchPattern.Properties)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            ((ISupportInitialize)(this.documentManager)).EndInit();
            ((ISupportInitialize)(this.barAndDockingController)).EndInit();
            ((ISupportInitialize)(this.WidgetView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
