/*
 * Shows the Gantt model's resources as a tree in a table and keeps that tree in step with the
 * model. A nested tree model adapts the model's top-level resource list and each resource's child
 * list to the tree interface the table reads. It also turns the model's resource and reservation
 * change events into tree change events. When the Gantt model is replaced, the old tree model is
 * unsubscribed before the base table asks CreateTreeModel for a new one. Moving, creating,
 * removing and clipboard actions go either to the model or to the table's view, depending on
 * whether that view needs mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Internal.Collections;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Also acts as the resource row controller, so the clipboard helpers below and ScheduleChart
    /// can query resources by row through this table.
    /// </summary>
    [Description("Displays a hierarchical table of resources.")]
    public class ResourceTable : GanttTable, IResourceRowController
    {
        #region Constructors

        public ResourceTable()
            : this(null)
        {
        }

        public ResourceTable(IGanttModel model)
            : base(model)
        {
            // Subscribing here and calling UpdateColumnFlags at once keeps the reservations-column
            // flag right both for columns already present and for columns added or removed later.
            Columns.CollectionChanged += new TableColumnsChangeEventHandler(ColumnCollectionChanged);
            UpdateColumnFlags();
        }

        #endregion

        /// <summary>
        /// Runs while the model is being replaced. The old tree model is detached from the old
        /// model's events first, so later changes in that model no longer reach this table. Only a
        /// ResourceTreeModel is detached; any other tree model type is left as it is.
        /// </summary>
        protected override void OnGanttModelChanging(EventArgs e)
        {
            // If ganttmodel changes do not use any longer any resourcesChanged event from old ganttmodel
            if (TreeModel is ResourceTreeModel)
                (TreeModel as ResourceTreeModel).Disconnect();

            base.OnGanttModelChanging(e);
        }

        /// <summary>
        /// The base table calls this to get the tree it displays. Each call makes a new adapter
        /// that subscribes itself to the given model's events at once.
        /// </summary>
        protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
        {
            return new ResourceTreeModel(ganttModel);
        }

        /// <summary>
        /// The default layout has two columns: an info column, then a tree column bound to the
        /// resource member Name with a localized header, width 150, word wrapping and tool tips.
        /// NewResource looks up the Name mapping to start editing.
        /// </summary>
        protected override TableColumn[] CreateDefaultColumns()
        {
            TableColumn infoColumn = new InfoColumn();
            TableColumn treeColumn = new TreeColumn(IQResourceManager.StringResources.GetString("resourceNameColumnHeader"), "Name");
            treeColumn.WordWrapping = true;
            treeColumn.ShowToolTip = true;
            treeColumn.Width = 150;

            return new TableColumn[] {  infoColumn, treeColumn };
        }

        #region internal class ResourceTreeModel

        /// <summary>
        /// A null node stands for the invisible root, whose children are the model's top-level
        /// Resources. Any other node must be an IResource, whose children are its ChildResources;
        /// any other object makes the casts throw InvalidCastException.
        /// </summary>
        internal class ResourceTreeModel : ITreeModel
        {
            #region Fields

            /// <summary>
            /// Set to null by Disconnect. After that, GetChildCount(null) returns 1 without
            /// touching a model.
            /// </summary>
            private IGanttModel _ganttModel;

            #endregion

            #region Events

            public event PrineNex.Common.Windows.Forms.TreeModelChangeEventHandler TreeModelChanged;

            #endregion

            #region Constructor

            /// <summary>
            /// Both subscriptions stay in place until Disconnect removes them, so this adapter
            /// keeps receiving the model's events until then.
            /// </summary>
            internal ResourceTreeModel(IGanttModel ganttModel)
            {
                _ganttModel = ganttModel;
                _ganttModel.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
                _ganttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
            }

            #endregion

            // called by ResourceTable if ganttmodel changes
            internal void Disconnect()
            {
                // The handlers are removed before the reference is cleared, because once the field
                // is null there is nothing left to unsubscribe from.
                _ganttModel.ResourcesChanged -= ResourcesChanged;
                _ganttModel.ReservationsChanged -= ReservationsChanged;

                _ganttModel = null;
            }

            #region ITreeModel Members

            /// <summary>
            /// The index is handed straight to the chosen collection's indexer. Root children come
            /// from the model's Resources and all others from ChildResources.
            /// </summary>
            public object GetChild(object node, int index)
            {
                IResource nodeAsResource = (IResource)node;
                return (nodeAsResource == null ? _ganttModel.Resources : nodeAsResource.ChildResources)[index];
            }

            public int GetChildCount(object node)
            {
                IResource nodeAsResource = (IResource)node;

                // work around problems with designer
                if (nodeAsResource == null && _ganttModel == null)
                    return 1;

                // Example: a root with three top-level resources returns 3. A resource with no
                // children returns 0, which IsLeaf reads as a leaf.
                return (nodeAsResource == null ? _ganttModel.Resources : nodeAsResource.ChildResources).Count;
            }

            public bool IsLeaf(object node)
            {
                return GetChildCount(node) == 0;
            }

            /// <summary>
            /// Returns the child's position in the parent's list through IndexOf. A child that is
            /// not an IResource is looked up as null.
            /// </summary>
            public int GetIndexOfChild(object node, object child)
            {
                IResource nodeAsResource = (IResource)node;

                return (nodeAsResource == null ? _ganttModel.Resources : nodeAsResource.ChildResources).IndexOf(child as IResource);
            }

            /// <summary>
            /// A null node makes this throw NullReferenceException, because the root has no Parent
            /// to read.
            /// </summary>
            public object GetParent(object node)
            {
                return ((IResource)node).Parent;
            }

            /// <summary>
            /// Null and non-resource nodes count as absent. Resources answer from their own
            /// IsInModel flag.
            /// </summary>
            public bool Contains(object node)
            {
                IResource nodeAsResource = node as IResource;
                if (nodeAsResource == null)
                    return false;

                return nodeAsResource.IsInModel;
            }

            #endregion

            #region Event handling

            /// <summary>
            /// Turns reservation changes into row refreshes tagged with the Reservations property,
            /// naming only the rows whose resources hold the affected reservations.
            /// </summary>
            private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
            {
                // If the GanttModel does not contain ganttModel's Resources return because Gantt Treemodel will not displays reservations
                if (GetChildCount(null) == 0)
                    return;
                
                // A reservation that changes resource affects two rows. The new resource is read
                // from the reservation and the previous one comes from OldValue.
                if (e.Action == ReservationsAction.PropertyChange
                    && e.Property == "Resource")
                {
                    object[] nodes = new object[] {e.Reservation.Resource, e.OldValue};
                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, "Reservations"));
                    return;
                }
                
                // A reset names no nodes, so the refresh covers every row's reservations.
                if (e.Action == ReservationsAction.Reset)
                {
                    OnTreeModelChanged(new TreeModelChangeEventArgs("Reservations"));
                    return;
                }

                // For all other actions, the owning resources are gathered in a set and then
                // copied into an array sized by the set's Count.
                HashSet set = new HashSet();
                foreach (IReservation reservation in e.Reservations)
                    set.Add(reservation.Resource);

                object[] changedNodes = new object[set.Count];
                set.CopyTo(changedNodes, 0);
                OnTreeModelChanged(new TreeModelChangeEventArgs(changedNodes, "Reservations"));
            }

            /// <summary>
            /// Maps each resource action to the matching tree event. Add and Delete pass
            /// e.Resource, the index and the affected children; Move passes both parents and both
            /// indexes. An action not listed leaves te null, so nothing is raised.
            /// </summary>
            private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
            {
                TreeModelChangeEventArgs te = null;

                switch (e.Action)
                {
                    case ResourcesAction.Reset:
                        te = new TreeModelChangeEventArgs(e.Resource);
                        break;

                    case ResourcesAction.PropertyChange:
                        te = new TreeModelChangeEventArgs(e.Resource, e.Property, e.Value);
                        break;

                    case ResourcesAction.Add:
                        te = new TreeModelChangeEventArgs(TreeModelAction.Add, e.Resource, e.Index, (object[])e.Children);
                        break;

                    case ResourcesAction.Delete:
                        te = new TreeModelChangeEventArgs(TreeModelAction.Delete, e.Resource, e.Index, (object[])e.Children);
                        break;

                    case ResourcesAction.Move:
                        te = new TreeModelChangeEventArgs(e.Resource, e.OldParent, e.OldIndex, e.NewParent, e.Index);
                        break;
                }

                if (te != null)
                    OnTreeModelChanged(te);
            }

            #endregion

            protected void OnTreeModelChanged(TreeModelChangeEventArgs e)
            {
                if (TreeModelChanged != null)
                    TreeModelChanged(this, e);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Moves a row under a new parent. In a mapped view, a row group forbids any change of
        /// parent and throws InvalidOperationException; the model move uses index 0 and the view
        /// then sets the visible position. Without mapping, the model move uses the caller's index
        /// directly.
        /// </summary>
        protected override void MoveNode(object node, object newParent, int index)
        {
            if (TreeModelView.NeedsMapping)
            {
                if (TreeModelView.RowGroup != null && TreeModelView.GetParent(node) != newParent)
                    throw new InvalidOperationException("Cannot change hierarchy of nodes when a row group is used !");

                // do not change the Project
                if (node is IResource)
                {
                    // Only a null or resource parent reaches the model. For any other parent
                    // object the model is left unchanged and only the view move below runs.
                    if (newParent == null || newParent is IResource)
                        GanttModel.MoveResource(node as IResource, newParent as IResource, 0);
                }

                // The index must match the visible index, therefore the index must be adjusted to the visible indicies
                int childCount = TreeModelView.GetChildCount(newParent);
                // The index is clamped to the last visible child. With 3 visible children and
                // index 5 the node goes to position 2; smaller indexes pass through unchanged.
                int maxIndex = childCount - 1;
                int adjustedIndex = Math.Min(maxIndex, index);

                TreeModelView.MoveNode(node, adjustedIndex);
            }
            else
                GanttModel.MoveResource(node as IResource, newParent as IResource, index);
        }

        protected override void NodesChanged(TreeModelChangeEventArgs e)
        {
            base.NodesChanged(e);
        }

        #endregion

        /// <summary>
        /// Returns null when that row's value is not a resource.
        /// </summary>
        public IResource GetResourceAt(int rowIndex)
        {
            return GetValueAt(rowIndex) as IResource;
        }

        /// <summary>
        /// Rows whose value is not a resource are skipped, so the array can be shorter than the
        /// selection. Its order follows GetSelection.
        /// </summary>
        public IResource[] GetSelectedResources()
        {
            int[] indexes = GetSelection();
            List<IResource> resources = new List<IResource>(indexes.Length);

            for (int i = 0; i < indexes.Length; i++)
            {
                IResource resource = GetResourceAt(indexes[i]);
                if (resource != null)
                    resources.Add(resource);
            }

            return resources.ToArray();
        }

        /// <summary>
        /// Returns null for an empty table. Otherwise it returns the resource at CurrentRow, or
        /// null if that row holds something else.
        /// </summary>
        public IResource GetCurrentResource()
        {
            if (RowCount == 0)
                return null;

            return GetResourceAt(CurrentRow);
        }

        #region Delete/Cut/Copy/Paste/NewResource selected resources to/from/using clipboard/NewResource

        /// <summary>
        /// The last argument is true only when the view does not need mapping.
        /// </summary>
        public override void RemoveSelectedRows()
        {
            GanttModelUtil.RemoveResources(GetSelectedResources(), true, !NeedsMapping);
        }

        public override void CutToClipboard()
        {
            GanttClipboard.CutToClipboard((IResourceRowController)this, !NeedsMapping);
        }

        public override void CopyToClipboard()
        {
            GanttClipboard.CopyToClipboard((IResourceRowController)this);
        }

        public override void PasteFromClipboard()
        {
            GanttClipboard.PasteResourcesFromClipboard(this);
        }

        /// <summary>
        /// Creates a model resource, sets ID and Name only when they are given, inserts it and
        /// returns its row index. In an empty table the resource is added to the top-level list.
        /// Otherwise it becomes the next sibling of the current row: a current row at index 2 under
        /// parent P puts the new resource at index 3 of P's list.
        /// </summary>
        public int NewResource(string id, string name)
        {
            IResource resource = GanttModel.NewResource();
            if (id != null)
                resource.ID = id;

            if (name != null)
                resource.Name = name;

            if (RowCount == 0)
                GanttModel.Resources.Add(resource);
            else
            {
                object currentNode = GetValueAt(CurrentRow);
                object parentNode = GetParent(currentNode);
                int index = GetIndexOfChild(parentNode, currentNode);

                // A parent that is null or not a resource means the top-level list.
                IResourceCollection list = (parentNode == null || !(parentNode is IResource))
                    ? GanttModel.Resources
                    : ((IResource)parentNode).ChildResources;

                if (TreeModelView.NeedsMapping)
                {
                    // The mapping of the treeModelView will handle the actual insert !
                    TreeModelView.MoveNode(resource, index + 1);

                    // The model list receives the resource at its head. Its visible place is the
                    // index + 1 handed to the view on the line above.
                    list.Insert(0, resource);
                }
                else
                    list.Insert(index + 1, resource);
            }

            // IndexOfRow gives -1 when no row shows the new resource. In that case nothing is
            // selected or edited, and -1 is returned.
            int rowIndex = IndexOfRow(resource);
            if (rowIndex != -1)
            {
                CurrentRow = rowIndex;
                SetSelectionInterval(rowIndex, rowIndex);

                // NB: Begin edit in cell only if name == null on user action, e.g. by using New menu
                if (name == null)
                {
                    TableColumn[] nameColumns = Columns.FindColumnsByMappingName("Name");   // there should be only one column of this type...
                    if (nameColumns.Length > 0)
                    {
                        // Editing starts in the first column mapped to Name. Without such a column
                        // the new row is only made current and selected.
                        int nameColumnIndex = Columns.IndexOf(nameColumns[0]);
                        CurrentColumn = nameColumnIndex;
                        EditCell(rowIndex, nameColumnIndex);
                    }
                }
            }

            return rowIndex;
        }

        #endregion

        #region Private Stuff

        /// <summary>
        /// The flag is recomputed after every column change, both size changes and others.
        /// </summary>
        protected internal override void ColumnChanged(TableColumn column, bool size)
        {
            base.ColumnChanged(column, size);
            UpdateColumnFlags();
        }

        /// <summary>
        /// True when at least one column maps to Reservations.
        /// </summary>
        private void UpdateColumnFlags()
        {
            TableColumn[] column = Columns.FindColumnsByMappingName("Reservations");
            _hasReservationsColumn = column.Length != 0;
        }

        private void ColumnCollectionChanged(object sender, TableColumnsChangeEventArgs e)
        {
            UpdateColumnFlags();
        }

        /// <summary>
        /// Kept current by the constructor and by both column callbacks.
        /// </summary>
        private bool _hasReservationsColumn;

        #endregion
    }
}
