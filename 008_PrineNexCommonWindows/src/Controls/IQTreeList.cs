/*
 * Provides a tree list control that builds business-object trees in two ways: as unbound nodes
 * from tree items, or as a data-bound list whose columns come from property metadata. In the
 * unbound path, DataBind first calls LoadLayout to create the columns. It then appends root and
 * child nodes whose cell values line up with those columns by position, and stores each business
 * object in the node's Tag. Resource keys for captions and images are built from FQN, which is
 * cached on first successful use. Dragging out of the tree packs the selected objects' primary
 * keys into a DragDropList. Dropping onto it is accepted only for types registered in
 * AllowDropTypes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Controls;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Controls.Utils;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;


namespace PrineNex.Common.Windows.Controls
{
    public class IQTreeList : TreeList, IIQControl
    {
        /// <summary>
        /// Created lazily by AllowDropTypes; DragEnter accepts a DragDropList only if its
        /// ObjectType is in this list.
        /// </summary>
        private List<Type> _allowedDropTypes;
        /// <summary>
        /// Created lazily by AllowedDragTypes; the mouse-move handler shows the hand cursor only
        /// over nodes whose Tag type is listed here.
        /// </summary>
        private List<Type> _allowedDragTypes;
        /// <summary>
        /// Cached by FQN once it is non-empty; it stays null, and is rebuilt on a later read, while
        /// the control has neither a view nor a form.
        /// </summary>
        private string _fqn;
        private IQView _currentView;
        private bool _allowAddItems;
        private Image _addImage;
        private Image _addMemberImage;
        private Image _stateImage;
        private Image _editImage;
        private Image _deleteImage;
        private ImageList _selectimageList;
        private ImageList _stateimageList;
        private bool _showFav;
        private IQResourceManager _resourceManager;
        private IQEmbeddedResourceManager _resourceManagerEmbedded;
        /// <summary>
        /// Culture name in force when the data-bound columns were last built; DataBind&lt;T&gt;
        /// rebuilds them when the current culture differs.
        /// </summary>
        private string _resourceCulture;
        private IContainer components = null;
        /// <summary>
        /// Raised from OnMouseMove just before DoDragDrop; a handler may change args.Effect, which
        /// is the effect then passed to the drag.
        /// </summary>
        public event StartDragItemsHandler StartDragItems;
        /// <summary>
        /// Raised at the end of every DragEnter, after the control has set e.Effect, so a handler
        /// can override the control's decision.
        /// </summary>
        public event StartDragEnterHandler StartDragEnter;
        /// <summary>
        /// When true, OnGiveFeedback keeps the cursor set in DragEnter while the effect is Copy.
        /// </summary>
        public bool UseCustomDragCursor { get; set; }
        /// <summary>
        /// Raised only for left-button double clicks whose hit test lands on a cell.
        /// </summary>
        public event RowDoubleClickHandler RowDoubleClick;

        protected override bool ShowFocusCues => false;

        [Description("ControlAllowDropDescr")]
        [DefaultValue(false)]
        public bool AllowDrag { get; set; }
        /// <summary>
        /// Lazily created on first read, so callers can add types without a null check.
        /// </summary>
        public List<Type> AllowDropTypes => _allowedDropTypes ?? (_allowedDropTypes = new List<Type>());
        public List<Type> AllowedDragTypes => _allowedDragTypes ?? (_allowedDragTypes = new List<Type>());

        /// <summary>
        /// Builds a dotted key prefix from the namespace of the owning view (or of the form when
        /// there is no view), that owner's Name and this control's Name. For example, view type in
        /// A.B named MainView plus control tree1 gives "A.B.MainView.tree1". The resource lookups
        /// below append suffixes such as "_Name_Caption" to this value.
        /// </summary>
        public string FQN
        {
            get
            {
                if (string.IsNullOrEmpty(_fqn))
                {
                    if (CurrentView != null)
                        _fqn = CurrentView.GetType().Namespace + 
                            "." + CurrentView.Name + "." + Name;
                    else
                    {
                        var form = FindForm();
                        if (form != null)
                            _fqn = form.GetType().Namespace + "." + form.Name + "." + Name;
                    }
                }

                return _fqn;
            }
        }

        /// <summary>
        /// Falls back to the shared string resources the first time it is read, so resource lookups
        /// never see a null manager.
        /// </summary>
        public IQResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = IQResourceManager.StringResources;

                return _resourceManager;
            }
        }

        /// <summary>
        /// Falls back to the shared image resources the first time it is read.
        /// CustomSelectImageList and FindMissingResources depend on it.
        /// </summary>
        public IQEmbeddedResourceManager ResourceManagerEmbedded
        {
            get
            {
                if (_resourceManagerEmbedded == null)
                    _resourceManagerEmbedded = IQResourceManager.ImagesResources;

                return _resourceManagerEmbedded;
            }
        }

        public bool ShowFavorite
        {
            get { return _showFav; }
            set { _showFav = value; }
        }

        public bool AllowAddItems
        {
            get { return _allowAddItems; }
            set { _allowAddItems = value; }
        }

        /// <summary>
        /// Returns a new 1x1 bitmap on every read. It is the placeholder value for image cells that
        /// should show nothing.
        /// </summary>
        public Image EmptyImage
        {
            get
            {
                var size = new Size(1, 1);
                return new Bitmap(size.Width, size.Height);
            }
        }

        /// <summary>
        /// Built once on first read, sized from 16 pixels times the width scale factor; for
        /// example, a scale of 1.5 gives 24x24. The five entries are added in a fixed order, so
        /// their indices are fixed: 0 add, 1 state, 2 state child, 3 selected, 4 selected child.
        /// DataBind relies on these as ImageIndex 0, 1 and 3. Each entry prefers a control-specific
        /// key built from FQN and falls back to a shared image.
        /// </summary>
        public ImageList CustomSelectImageList
        {
            get
            {
                if (_selectimageList == null)
                {
                    var size = (int)Math.Round(16*ControlHelper.ScaleFactorWidth);

                    _selectimageList = new ImageList();
                    _selectimageList.ImageSize = new Size(size, size);

                    var imageNames = new List<string>();
                    imageNames.Add("Add_Image");
                    imageNames.Add("State_Image");
                    imageNames.Add("State_Image_Child");
                    imageNames.Add("Selected_Image");
                    imageNames.Add("Selected_Image_Child");

                    foreach (var imageName in imageNames)
                    {
                        var key = FQN + "_" + imageName + "_image";
                        if (ResourceManagerEmbedded.Contains(key))
                        {
                            var img = ResourceManagerEmbedded.GetScaledImage(key);
                            _selectimageList.Images.Add(img);
                        }
                        else
                        {
                            if (imageName == "Add_Image")
                            {
                                var img = ResourceManagerEmbedded.GetScaledImage("ADD");
                                _selectimageList.Images.Add(new Bitmap(img));
                            }
                            else
                            {
                                var img = ResourceManagerEmbedded.GetScaledImage("treeListStandardIconSelected");
                                _selectimageList.Images.Add(new Bitmap(img));
                            }
                        }
                    }
                }

                return _selectimageList;
            }
        }

        /// <summary>
        /// Starts empty, with an image size of 24 pixels times the width scale factor (for example,
        /// 30x30 at 1.25). AppendCustomImageNode appends item images to it, and nodes refer to them
        /// by index.
        /// </summary>
        public ImageList CustomStateImageList
        {
            get
            {
                if (_stateimageList == null)
                {
                    var size = (int) Math.Round(24*ControlHelper.ScaleFactorWidth);
                    _stateimageList = new ImageList();
                    _stateimageList.ImageSize = new Size(size,size);
                }

                return _stateimageList;
            }
        }

        /// <summary>
        /// These image properties each cache a Bitmap built from a scaled resource image on first
        /// read. Later reads return the same instance.
        /// </summary>
        public Image AddImage
        {
            get
            {
                if (_addImage == null)
                    _addImage = new Bitmap(IQResourceManager.ImagesResources.GetScaledImage("ADD"));
                return _addImage;
            }
        }

        public Image AddMemberImage
        {
            get
            {
                if (_addMemberImage == null)
                    _addMemberImage = new Bitmap(IQResourceManager.ImagesResources.GetScaledImage("AddMember"));
                return _addMemberImage;
            }
        }

        public Image StandardStateImage
        {
            get
            {
                if (_stateImage == null)
                    _stateImage =
                        new Bitmap(IQResourceManager.ImagesResources.GetScaledImage("treeListStandardIcon"));
                return _stateImage;
            }
        }

        public Image DeleteImage
        {
            get
            {
                if (_deleteImage == null)
                    _deleteImage =
                        new Bitmap(IQResourceManager.ImagesResources.GetScaledImage(
                            "PrineNex.GarraToAddIn.Views.OutlookUserControls.OutlookProjectTimeLineUserControl.tsMain.btnBack_Image"));
                return _deleteImage;
            }
        }

        public Image EditImage
        {
            get
            {
                if (_editImage == null)
                    _editImage =
                        new Bitmap(IQResourceManager.ImagesResources.GetScaledImage(
                            "PrineNex.GarraToAddIn.Views.ProjectForm.rmMain.rbEditImage_Glyph"));
                return _editImage;
            }
        }

        /// <summary>
        /// Besides the base setup, subscribes the drop check and turns off focused-cell
        /// highlighting. Focused-row highlighting stays on, so focus appears as a whole row with no
        /// grid lines.
        /// </summary>
        public IQTreeList()
            : base()
        {
            InitializeComponent();

            DragEnter += IQTreeList_DragEnter;

            // hide focused cell
            this.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.OptionsSelection.EnableAppearanceFocusedRow = true;
            this.OptionsView.ShowHorzLines = false;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowVertLines = false;
        }

        /// <summary>
        /// The Conditional attribute makes the compiler drop calls to this method from non-DEBUG
        /// builds. It writes an XML resource file listing every column caption key missing from
        /// ResourceManager, using the field name as placeholder text. If nothing was missing, the
        /// file is deleted again.
        /// </summary>
        [Conditional("DEBUG")]
        protected void FindMissingResources()
        {
            bool missing = false;
            // The file name starts with an underscore followed by FQN, inside the resource
            // directory. FileMode.Create overwrites a file left over from an earlier run.
            var filename = ResourceManager.ResourceDirectory + "\\_" + FQN + ".xml";
            using (var fs = new System.IO.FileStream(filename, System.IO.FileMode.Create))
            {
                using (System.Resources.IResourceWriter writer = new XmlResourceWriter(fs))
                {
                    foreach (TreeListColumn col in Columns)
                    {
                        var resName = FQN + '_' + col.FieldName + "_Caption";

                        if (!ResourceManager.Contains(resName))
                        {
                            writer.AddResource(resName, col.FieldName);
                            missing = true;
                        }
                    }

                    writer.Generate();
                    writer.Close();
                }
                fs.Close();
            }

            if (!missing)
                System.IO.File.Delete(filename);
        }

        /// <summary>
        /// Resolved lazily: if the hosting form implements IQView, that form's CurrentView is
        /// cached. The cache is cleared only in Dispose.
        /// </summary>
        [Bindable(false)]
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

        public void Lock()
        {
            Enabled = false;
        }

        public void Unlock()
        {
            Enabled = true;
        }

        /// <summary>
        /// Moves focus to the find panel and then into its edit box, so typing goes straight into
        /// the search text. It does nothing when no find panel exists.
        /// </summary>
        public void FocusFindPanel()
        {
            if (FindPanel != null)
            {
                FindPanel.Focus();
                FindPanel.FindEdit.Focus();
            }
        }

        #region Events

        /// <summary>
        /// Wired in InitializeComponent. It shows the hand cursor only over the "Name" column of a
        /// node whose Tag type is in AllowedDragTypes. The node is taken from the current screen
        /// mouse position and the column from the event location.
        /// </summary>
        private void IQTreeList_MouseMove(object sender, MouseEventArgs e)
        {
            var node = CalcHitInfo(PointToClient(MousePosition)).Node;
            var hitInfo = CalcHitInfo(new Point(e.X, e.Y));
            var currCol = hitInfo.Column;

            if (node != null && node.Tag != null && currCol != null && currCol.FieldName == "Name")
                Cursor = AllowedDragTypes.Contains(node.Tag.GetType()) ? Cursors.Hand : Cursors.Default;
            else
                Cursor = Cursors.Default;
        }

        /// <summary>
        /// Resets the cursor so the hand cursor set while hovering does not stick after the mouse
        /// leaves.
        /// </summary>
        private void IQTreeList_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Starts from None, so any drop that fails the checks below is refused.
        /// </summary>
        private void IQTreeList_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(DragDropList)))
            {
                // Get type of dragged object
                DragDropList items = e.Data.GetData(typeof(DragDropList)) as DragDropList;
                // All three conditions must hold for Copy: the data is a DragDropList, its type is
                // registered, and it contains at least one key.
                if (items != null && AllowDropTypes.Contains(items.ObjectType) && items.Count > 0)
                {
                    e.Effect = DragDropEffects.Copy;
                    // Replaces the current cursor with one made for the dragged object type.
                    // OnGiveFeedback keeps it when UseCustomDragCursor is set.
                    Cursor.Current = CursorUtils.CreateCursor(items.ObjectType, null, new Size(32,32));
                }
            }

            if (StartDragEnter != null)
                StartDragEnter(sender, e);
        }

        /// <summary>
        /// With UseCustomDragCursor set, system cursors are used for every effect except Copy.
        /// During a Copy the custom cursor from DragEnter stays visible.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
        {
            base.OnGiveFeedback(gfbevent);

            if (UseCustomDragCursor)
                gfbevent.UseDefaultCursors = gfbevent.Effect != DragDropEffects.Copy;
        }

        /// <summary>
        /// The hit test uses the current mouse position instead of e.Location. Clicks on headers,
        /// empty space or row indicators raise no event.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (e.Button != MouseButtons.Left)
                return;

            if (RowDoubleClick != null)
            {
                RowDoubleClickedEventArgs args = new RowDoubleClickedEventArgs();
                args.HitInfo = this.HitTest();

                if (args.HitInfo.HitInfoType == HitInfoType.Cell)
                    RowDoubleClick(this, args);
            }
        }

        /// <summary>
        /// Converts the screen mouse position into client coordinates before the hit calculation,
        /// so callers need no event arguments.
        /// </summary>
        public TreeListHitInfo HitTest()
        {
            var mouse = this.PointToClient(MousePosition);
            return CalcHitInfo(mouse);
        }

        /// <summary>
        /// Starts a drag on a left-button move over a cell, but only when AllowDrag is true. Only
        /// nodes whose Tag is a BusinessObject go into the drag. The parent key and the object type
        /// are packed with their primary keys.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs ev)
        {
            base.OnMouseMove(ev);

            if (!AllowDrag)
                return;

            if (MouseButtons != MouseButtons.Left)
                return;

            var hit = CalcHitInfo(ev.Location);
            if(hit.HitInfoType == HitInfoType.Cell)
            {
                var allSelectedObjects = new BusinessObjectList<BusinessObject>();
                foreach (TreeListNode node in Selection)
                {
                    var obj = node.Tag as BusinessObject;
                    if (obj != null)
                        allSelectedObjects.Add(obj);
                }

              var dragDropList = new DragDropList();
                
                BusinessObject parent = null;
                // The parent is taken from the first selected node only; the result is null for
                // root nodes or when nothing is selected.
                if (Selection.Count > 0 && Selection[0].ParentNode!=null)
                {
                    parent = Selection[0].ParentNode.Tag as BusinessObject;
                }

              // Tag carries the parent's primary key, or null when there is no business-object
              // parent, so a drop target can tell where the items came from.
              dragDropList.Tag=(parent == null ? null : (Guid?) parent.PrimaryKeyValue);
              foreach (var bo in allSelectedObjects)
              {
                  dragDropList.Add(bo.PrimaryKeyValue);
                  // Overwritten on every pass, so ObjectType ends up as the type of the last
                  // selected object. It stays unset when the list is empty.
                  dragDropList.ObjectType = bo.GetType();
              }
                  

                    // An empty list gives None; otherwise Copy. A StartDragItems handler may still
                    // change the effect before DoDragDrop runs.
                    DragDropEffects effect = dragDropList.Count > 0 ? DragDropEffects.Copy : DragDropEffects.None;
                    if (StartDragItems != null)
                    {
                        IQDataGridViewDragEventArgs args = new IQDataGridViewDragEventArgs(dragDropList, effect);
                        StartDragItems(dragDropList, args);
                        effect = args.Effect;
                    }
                    DoDragDrop(dragDropList, effect);
                }
            }

        #endregion

        #region DataBinding

        /// <summary>
        /// Unbound build: set the image lists, create the columns once, then rebuild every node
        /// between BeginUnboundLoad and EndUnboundLoad. The finally block ends the unbound load
        /// even if binding throws.
        /// </summary>
        [Obsolete("Use DataBind<T> instead")]
        public void DataBind(IEnumerable<IQTreeListItem> items)
        {
            SelectImageList = CustomSelectImageList;
            StateImageList = CustomStateImageList;

            LoadLayout();

            // Both captions are looked up under FQN-based keys, for example
            // "A.B.MainView.tree1_Add_new_parental_item_Caption".
            string addRootText = ResourceManager.GetString(FQN + "_Add_new_parental_item_Caption");
            string addText = ResourceManager.GetString(FQN + "_Add_new_child_item_Caption");

            try
            {
                Nodes.Clear();
                // Nodes are cleared before BeginUnboundLoad, so every call starts from an empty
                // tree.
                BeginUnboundLoad();

                // Add new entries
                if(AllowAddItems)
                AppendNode(new object[] { addRootText, EmptyImage, 
                    EmptyImage, EmptyImage, EmptyImage },
                    parentNode: null).ImageIndex = 0;

                // Items without a ParentId become roots. Parental items get state image 1 and
                // selected image 3 from the fixed list order. Other items get -1, which shows no
                // image.
                foreach(var item in items.Where(i=>!i.ParentId.HasValue))
                {
                        var node = AppendRootNode(item);
                        node.Tag = item.InnerObject;

                        if (item.IsParentalObject)
                        {
                            node.ImageIndex = 1;
                            node.SelectImageIndex = 3;
                        }
                        else
                        {
                            node.ImageIndex = -1;
                            node.SelectImageIndex = -1;
                        }

                        // Children are searched in the full list minus the current item, so an
                        // item cannot be attached under itself.
                        DataBindChildren(item.InnerObjectId, node, items.Where(i => i != item));
                }
            }
            finally
            {
                EndUnboundLoad();
            }
        }

        /// <summary>
        /// Recursive, depth first: every item whose ParentId equals parentId is appended under
        /// parentNode. Its own children are then bound with the item removed from the candidate
        /// list. Parental items use the edit/delete row layout; other items use the custom-image
        /// layout.
        /// </summary>
        private void DataBindChildren(Guid parentId, TreeListNode parentNode, IEnumerable<IQTreeListItem> items)
        {
            foreach (var item in items)
            {
                if (item.ParentId == parentId)
                {
                    var node = (item.IsParentalObject)
                        ? AppendChildNode(item, parentNode)
                        : AppendCustomImageNode(parentNode, item);

                    node.Tag = item.InnerObject;

                    if (item.IsParentalObject)
                    {
                        node.ImageIndex = 1;
                        node.SelectImageIndex = 3;
                    }
                    else
                    {
                        node.ImageIndex = -1;
                        node.SelectImageIndex = -1;
                    }

                    // An item whose ParentId equals its own id is not recursed into. This stops an
                    // endless descent on a self-parented item.
                    if (item.ParentId != item.InnerObjectId)
                        DataBindChildren(item.InnerObjectId, node, items.Where(i => i != item));
                }
            }
        }

        private TreeListNode AppendRootNode(IQTreeListItem item)
        {
            return AppendChildNode(item, null);
        }

        /// <summary>
        /// When the item has a custom image, that image is appended to CustomStateImageList and the
        /// node's StateImageIndex is set to its index. For example, with two images already
        /// present, the new one gets index 2. The array has five values when ShowFavorite is set
        /// (name, favorite, add, edit, delete) and four otherwise.
        /// </summary>
        private TreeListNode AppendCustomImageNode(TreeListNode parentNode, IQTreeListItem item)
        {
            if (item.CustomImage != null)
            {
                RowHeight = -1;
                CustomStateImageList.Images.Add(item.CustomImage);

                var subNode = ShowFavorite
                    ? AppendNode(new object[] { item.DisplayName, EmptyImage, EmptyImage, EmptyImage, DeleteImage },
                        parentNode)
                    : AppendNode(new object[] { item.DisplayName, EmptyImage, EmptyImage, DeleteImage }, parentNode);
                subNode.StateImageIndex = CustomStateImageList.Images.Count - 1;

                return subNode;
            }

            return ShowFavorite
                ? AppendNode(new object[] {item.DisplayName, EmptyImage, EmptyImage, EmptyImage, DeleteImage},
                    parentNode)
                : AppendNode(new object[] {item.DisplayName, EmptyImage, EmptyImage, DeleteImage}, parentNode);
        }

        /// <summary>
        /// Cell values line up by position with the columns made in LoadLayout: name, then favorite
        /// if shown, then add, edit and delete images. When add items are off and favorites are
        /// hidden, an empty image takes the add slot.
        /// </summary>
        private TreeListNode AppendChildNode(IQTreeListItem item, TreeListNode parentNode)
        {
            if (ShowFavorite)
            {
                return AllowAddItems
                    ? AppendNode(new object[] { item.DisplayName, item.FavoriteImage, AddMemberImage, EditImage, DeleteImage }, parentNode)
                    : AppendNode(new object[] { item.DisplayName, item.FavoriteImage, EditImage, DeleteImage }, parentNode);
            }

            return AllowAddItems
                ? AppendNode(new object[] {item.DisplayName, AddMemberImage, EditImage, DeleteImage}, parentNode)
                : AppendNode(new object[] { item.DisplayName, EmptyImage, EditImage, DeleteImage }, parentNode);
        }

        /// <summary>
        /// Searches the whole tree with GetNodeById. Focus is left unchanged when no node holds
        /// that key.
        /// </summary>
        public void SelectNodeByBusinessObjectId(Guid primaryId)
        {
            var node = GetNodeById(primaryId);
            if (node != null)
                FocusedNode = node;
        }

        #endregion

        #region Layouting

        /// <summary>
        /// Runs only while the tree has no columns, so the layout is created once per control. The
        /// columns are Name, then optional Favorite, then Add, Edit and Delete when AllowAddItems
        /// is true. Each gets VisibleIndex Count - 1, so visible order matches creation order.
        /// </summary>
        private void LoadLayout()
        {
            if (Columns.Count == 0)
            {
                try
                {
                    // A single PictureEdit repository item is shared as the editor for every image
                    // column.
                    var favImage = this.RepositoryItems.Add("PictureEdit");
                    this.BeginUpdate();
                    Columns.Clear();

                    var nameCol = Columns.Add();
                    nameCol.AppearanceCell.Font = new Font("Segoe UI", 12F);
                    nameCol.FieldName = "Name";
                    nameCol.Name = "Name";
                    nameCol.Caption = ResourceManager.GetString(FQN + "_Name_Caption");
                    nameCol.VisibleIndex = Columns.Count - 1;
                    nameCol.OptionsColumn.AllowEdit = false;
                    // Fixed image-column width: 20 pixels times the width scale factor, for
                    // example 30 at a scale of 1.5.
                    var size = (int)Math.Round(20*ControlHelper.ScaleFactorWidth);
                
                    if (ShowFavorite)
                    {
                        var favCol = Columns.Add();
                        favCol.Name = "Favorite";
                        favCol.FieldName = "Favorite";
                        favCol.Caption = ResourceManager.GetString(FQN + "_Favorite_Caption");
                        favCol.VisibleIndex = Columns.Count - 1;
                        favCol.ColumnEdit = favImage;
                        favCol.Width = size;
                        favCol.OptionsColumn.FixedWidth = true;
                        favCol.OptionsColumn.AllowEdit = false;
                    }

                    if (AllowAddItems)
                    {
                        var addCol = Columns.Add();
                        addCol.Name = "Add";
                        addCol.FieldName = "Add";
                        addCol.Caption = ResourceManager.GetString(FQN + "_Add_Caption");
                        addCol.VisibleIndex = Columns.Count - 1;
                        addCol.ColumnEdit = favImage;
                        addCol.Width = size;
                        addCol.OptionsColumn.FixedWidth = true;
                        addCol.OptionsColumn.AllowEdit = false;
                    }

                    if (AllowAddItems)
                    {
                        var editCol = Columns.Add();
                        editCol.Name = "Edit";
                        editCol.FieldName = "Edit";
                        editCol.Caption = ResourceManager.GetString(FQN + "_Edit_Caption");
                        editCol.VisibleIndex = Columns.Count - 1;
                        editCol.ColumnEdit = favImage;
                        editCol.Width = size;
                        editCol.OptionsColumn.FixedWidth = true;
                        editCol.OptionsColumn.AllowEdit = false;

                        var delCol = Columns.Add();
                        delCol.Caption = ResourceManager.GetString(FQN + "_Delete_Caption");
                        delCol.Name = "Delete";
                        delCol.FieldName = "Delete";
                        delCol.VisibleIndex = Columns.Count - 1;
                        delCol.ColumnEdit = favImage;
                        delCol.Width = size;
                        delCol.OptionsColumn.FixedWidth = true;
                        delCol.OptionsColumn.AllowEdit = false;
                    }

                }
                finally
                {
                    this.EndUpdate();
                }
            }
        }



        #endregion

        #region Tree Nodes

        /// <summary>
        /// Depth-first, pre-order search from the roots; the first node whose business object has
        /// this primary key is returned, or null if none matches.
        /// </summary>
        public TreeListNode GetNodeById(Guid nodeId)
        {
            return GetNodeByGuid(nodeId, Nodes);
        }

        private TreeListNode GetNodeByGuid(Guid nodeId, TreeListNodes childes)
        {
            TreeListNode returnValue = null;
            foreach (TreeListNode node in childes)
            {
                // Unbound nodes carry the object in Tag. Bound nodes fall back to the data record
                // behind the node, so the search works in both modes.
                var bo = (node.Tag is BusinessObject)
                    ? node.Tag as BusinessObject 
                    : GetDataRecordByNode(node) as BusinessObject;

                if (bo != null && bo.PrimaryKeyValue == nodeId)
                    return node;

                returnValue = GetNodeByGuid(nodeId, node.Nodes);
                if (returnValue != null)
                    return returnValue;
            }
            return null;
        }

        /// <summary>
        /// Flattens the whole tree in pre-order: each node comes before its descendants, and
        /// siblings keep their order.
        /// </summary>
        public List<TreeListNode> GetAllNodes()
        {
            return GetAllNodes(Nodes);
        }

        private List<TreeListNode> GetAllNodes(TreeListNodes nodes)
        {
            List<TreeListNode> allNodes = new List<TreeListNode>();

            foreach (TreeListNode node in nodes)
            {
                allNodes.Add(node);
                if (node.Nodes.Count > 0)
                    allNodes.AddRange(GetAllNodes(node.Nodes));
            }
            return allNodes;
        }
        
        /// <summary>
        /// Expects at least one selected node and removes only the first one.
        /// </summary>
        public void DeleteTreeNode()
        {
            DeleteTreeNode(Selection[0]);
        }

        /// <summary>
        /// Removes the node from its parent's collection, or from the root collection when it has
        /// no parent. Its child nodes go with it.
        /// </summary>
        public void DeleteTreeNode(TreeListNode node)
        {
            (node.ParentNode != null ? node.ParentNode.Nodes : Nodes).Remove(node);
        }


        #endregion
        #region Edit Nodes

        public void EditTreeView(TreeNode node)
        {
        }

        /// <summary>
        /// A null Label means no new text was given, so nothing is validated and the edit is left
        /// alone.
        /// </summary>
        public void EditNode(NodeLabelEditEventArgs e)
        {
            // If left empty or all spaces, then changes are not accepted.
            if (e.Label != null)
            {
                if (e.Label.Length > 0)
                {
                    // Node labels should not contain apostrophes ('), quotes ("), or back slashes (\).
                    // These are reserved characters.
                    if (e.Label.IndexOfAny(new[] {'\'', '"', '\\'}) == -1)
                    {
                        // Valid label: accept and then end the editing.
                        e.Node.EndEdit(false);
                    }
                    else
                    {
                        // Cancel the change and restart the label edit operation.
                        e.CancelEdit = true;
                        // The message and title come from fixed resource keys, not FQN-based ones,
                        // so every tree shares the same texts.
                        string message0 = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_InvalidNodeLabelEdit");
                        string title = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_LabelEdit");

                        System.Windows.Forms.MessageBox.Show(message0, title);

                        e.Node.BeginEdit();
                    }
                }
                else
                {
                    // Cancel the change and restart the label edit operation.
                    e.CancelEdit = true;

                    string message0 = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_InvalidNodeLabel");
                    string title = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_LabelEdit");

                    System.Windows.Forms.MessageBox.Show(message0, title);

                    e.Node.BeginEdit();
                }
            }

        }

        #endregion

        /// <summary>
        /// Convenience overload that binds without a formatter, so no columns are made editable.
        /// </summary>
        public void DataBind<T>(BusinessObjectList<T> businessObjects, IQDataGridViewDefaultLayout defaultLayout) where T : BusinessObject
        {
            DataBind(businessObjects, defaultLayout, null);
        }

        /// <summary>
        /// Columns are rebuilt on the first bind or after the UI culture changes, so captions are
        /// read again in the new language. A null defaultLayout leaves the existing columns
        /// untouched.
        /// </summary>
        public void DataBind<T>(BusinessObjectList<T> businessObjects, IQDataGridViewDefaultLayout defaultLayout, IQDataGridViewFormat formatter) where T : BusinessObject
        {
            if (Columns.Count == 0 || _resourceCulture != IQResourceManager.CurrentCulture.Name)
            {
                _resourceCulture = IQResourceManager.CurrentCulture.Name;
                if (defaultLayout != null)
                    AssignTreeListColumns<T>(defaultLayout);
            }

            if (formatter != null)
                AssignTreeListColumnFormat<T>(formatter);

            // set datasource
            if (DataSource != businessObjects)
                DataSource = businessObjects;
            else
                RefreshDataSource();

            ForceInitialize();
        }

        /// <summary>
        /// Makes one column for each property of T that has a PromptNameAttribute, using the prompt
        /// name as field name and name. Columns the layout ignores are skipped. Names ending in
        /// "id" are skipped regardless of case: "ProjectId" is skipped, and so is "Paid". Repeated
        /// names are added only once. Every column starts read-only.
        /// </summary>
        internal void AssignTreeListColumns<T>(IQDataGridViewDefaultLayout defaultLayout) where T : BusinessObject
        {
            var metaData = new BusinessObjectMetaData(typeof(T));

            try
            {
                BeginUpdate();
                Columns.Clear();

                foreach (var pi in metaData.PropertyInfos)
                {
                    var promptAttribute = Attribute.GetCustomAttribute(pi, typeof(PromptNameAttribute)) as PromptNameAttribute;
                    if (promptAttribute != null)
                    {
                        string columnTitle = promptAttribute.Name;

                        if (!defaultLayout.IsIgnoreColumn(columnTitle))
                        {
                            if (!columnTitle.ToLower().EndsWith("id"))
                            {
                                if (Columns.ColumnByFieldName(columnTitle) == null)
                                {
                                    var col = Columns.Add();
                                    col.FieldName = columnTitle;
                                    col.Name = columnTitle;
                                    col.Visible = defaultLayout.IsDefaultColumn(columnTitle);
                                    col.OptionsColumn.AllowEdit = false;

                                    // Captions use the key FQN + "_" + field name + "_Caption",
                                    // the same pattern FindMissingResources reports.
                                    string defCaption = FQN + '_' + columnTitle + "_Caption";
                                    col.Caption = ResourceManager.GetString(defCaption);

                                    // When OutlookAppConfig reports the Outlook2013 version,
                                    // captions are shown in upper case.
                                    if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013)
                                        col.Caption = col.Caption.ToUpper();

                                    // The layout returns -1 for "no default", and in that case the
                                    // control's own index and width are kept.
                                    var defIndex = defaultLayout.GetDefaultIndex(columnTitle);
                                    if (defIndex != -1)
                                        col.VisibleIndex = defIndex;

                                    var defWidth = defaultLayout.GetDefaultWidth(columnTitle);
                                    if (defWidth != -1)
                                        col.Width = defWidth;

                                    // Boolean and nullable Boolean properties get a check box, and
                                    // a null value is drawn as unchecked instead of indeterminate.
                                    if (pi.PropertyType == typeof(bool?) || (pi.PropertyType == typeof(bool)))
                                    {
                                        var ci = new RepositoryItemCheckEdit();
                                        ci.NullStyle = StyleIndeterminate.Unchecked;
                                        col.ColumnEdit = ci;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Only turns editing on for the columns the formatter allows; it never turns it off.
        /// Columns keep the read-only state they were created with otherwise.
        /// </summary>
        private void AssignTreeListColumnFormat<T>(IQDataGridViewFormat formatter) where T : BusinessObject
        {
            if (formatter != null)
            {
                foreach (TreeListColumn col in Columns)
                {
                    if (formatter.AllowEditColumn(col.FieldName))
                    {
                        col.OptionsColumn.AllowEdit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first object from GetSelectedBusinessObjects, or null when none is selected
        /// or none matches T.
        /// </summary>
        public T GetSelectedBusinessObject<T>() where T : BusinessObject
        {
            return this.GetSelectedBusinessObjects<T>().FirstOrDefault();
        }

        /// <summary>
        /// In multi-select mode with a selection, each selected node's data record is used;
        /// otherwise only the focused node's record is used. Records that are not of type T are
        /// skipped, so the list can be empty.
        /// </summary>
        public BusinessObjectList<T> GetSelectedBusinessObjects<T>() where T : BusinessObject
        {
            var list = new BusinessObjectList<T>();

            if (OptionsSelection.MultiSelect && Selection.Count > 0)
            {
                foreach (TreeListNode node in this.Selection)
                {
                    var bo = GetDataRecordByNode(node) as T;
                    if (bo != null)
                        list.Add(bo);
                }
            }
            else
            {
                var bo = GetDataRecordByNode(this.FocusedNode) as T;
                if (bo != null)
                    list.Add(bo);
            }
            
            return list;
        }

        public void SetSelectedBusinessObject(BusinessObject businessObject)
        {
            if (businessObject != null)
                SetSelectedBusinessObject(businessObject.PrimaryKeyValue);
        }

        /// <summary>
        /// Selection and focus are cleared first, so a key that matches no node leaves nothing
        /// selected or focused.
        /// </summary>
        public void SetSelectedBusinessObject(Guid primaryKey)
        {
            Selection.Clear();
            FocusedNode = null;

            var node = this.GetNodeById(primaryKey);

            if (node != null)
            {
                node.Selected = true;
                FocusedNode = node;
            }
        }

        internal FindPanel GetFindPanel()
        {
            return FindPanel;
        }

        /// <summary>
        /// Besides the designer components, the attached ContextMenuStrip is disposed when
        /// disposing, unless it is already disposed. The cached view reference is dropped so the
        /// view is not kept alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            _currentView = null;

            if(disposing)
                if (ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
                    ContextMenuStrip.Dispose();
        }

        #region Component Designer generated code

        /// <summary>
        /// Wires the cursor handlers for hover and leave. The OnMouseMove override handles drag
        /// start separately, so both run on each mouse move.
        /// </summary>
        private void InitializeComponent()
        {        
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // IQTreeList
            // 
            this.MouseLeave += new System.EventHandler(this.IQTreeList_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.IQTreeList_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Handler types for the three public events; the args carry the cell hit, the drag-enter
        /// state, or the outgoing drag list and effect.
        /// </summary>
        public delegate void RowDoubleClickHandler(object sender, RowDoubleClickedEventArgs args);
        public delegate void StartDragEnterHandler(object sender, DragEventArgs e);
        public delegate void StartDragItemsHandler(object sender, IQDataGridViewDragEventArgs args);
    }
}
