/*
 * Presents the activities of a Gantt model as a tree-shaped table and lets the user add, move,
 * remove, copy and paste them. A nested adapter exposes the model's activity hierarchy through
 * ITreeModel and turns the model's activity, reservation and constraint events into tree change
 * events. The table creates one adapter per model and disconnects it before the model is replaced.
 * Edits always go to the Gantt model; when the view needs a mapping between model order and row
 * order, the view's own node order is also set. Three flags record whether constraint and
 * reservation columns exist and are recomputed whenever the column set or a column changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Displays a hierarchical table of activities.
    /// </summary>
    [Description("Displays a hierarchical table of activities.")]
    public class ActivityTable : GanttTable, IActivityRowController
    {
        #region Construction
        public ActivityTable()
            : this(null)
        {
        }

        public ActivityTable(IGanttModel model)
            : base(model)
        {
            // Subscribing here keeps the flags current when columns are later added or removed,
            // and the following call sets them for the columns present now.
            Columns.CollectionChanged += new TableColumnsChangeEventHandler(ColumnCollectionChanged);
            UpdateColumnFlags();
        }

        protected override void OnGanttModelChanging(EventArgs e)
        {
            // The as-cast skips tree models of other types; only our adapter holds event
            // subscriptions on the old model, and they must be dropped before the base switches
            // models.
            ActivityTreeModel atm = TreeModel as ActivityTreeModel;
            if (atm != null) atm.Disconnect();
            base.OnGanttModelChanging(e);
        }
        #endregion

        protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
        {
            // Each Gantt model gets a fresh adapter, which subscribes to that model's events in
            // its constructor.
            return new ActivityTreeModel(ganttModel);
        }

        protected override TableColumn[] CreateDefaultColumns()
        {
            // Header text comes from string resources; the second argument is the mapping name,
            // which later lookups such as UpdateColumnFlags and NewActivity search for.
            IQResourceManager drm = IQResourceManager.StringResources;
            TableColumn columnInfo = new InfoColumn();
            TableColumn columnName = new TreeColumn(drm.GetString("activityNameColumnHeader"), "Name");
            TableColumn columnDuration = new TableColumn(drm.GetString("durationColumnHeader"), "Duration");
            TableColumn columnStartTime = new TableColumn(drm.GetString("startTimeColumnHeader"), "StartTime");
            TableColumn columnEndTime = new TableColumn(drm.GetString("endTimeColumnHeader"), "EndTime");
            TableColumn columnResources = new TableColumn(drm.GetString("resourcesColumnHeader"), "Reservations");

            columnName.Width = 150;
            columnName.WordWrapping = true;
            columnName.ShowToolTip = true;

            columnDuration.HorizontalTextAlignment = StringAlignment.Far;
            columnDuration.Width = 75;

            columnStartTime.Width = 75;
            columnStartTime.HorizontalTextAlignment = StringAlignment.Far;

            columnEndTime.Width = 75;
            columnEndTime.HorizontalTextAlignment = StringAlignment.Far;

            columnResources.Width = 150;

            // Array order is display order: the info column first, then the tree column that draws
            // the hierarchy.
            return new TableColumn[] { columnInfo, columnName, columnDuration, columnStartTime, columnEndTime, columnResources };
        }

        protected override void MoveNode(object node, object newParent, int index)
        {
            // Without a mapping, row order follows the model, so a single model move is enough;
            // with one, the view order must be set as well.
            if (TreeModelView.NeedsMapping)
            {
                // Changing a node's parent is refused under a row group, while reordering within
                // the same parent is still allowed.
                if (TreeModelView.RowGroup != null && TreeModelView.GetParent(node) != newParent)
                    throw new InvalidOperationException("Cannot change hierarchy of nodes when a row group is used !");

                if (node is IActivity)
                {
                    // Only moves to the root (null) or to another activity reach the model; the
                    // index is clamped to the target's child count, e.g. index 9 with 4 children
                    // inserts at 4.
                    if (newParent == null || newParent is IActivity)
                        GanttModel.MoveActivity(node as IActivity, newParent as IActivity,
                                                Math.Min(TreeModelView.GetChildCount(newParent), index));
                }

                // The count is read after the model move, and the view position is clamped to the
                // last slot, childCount - 1, e.g. index 9 with 5 children gives 4.
                int childCount = TreeModelView.GetChildCount(newParent);
                TreeModelView.MoveNode(node, Math.Min(childCount - 1, index));
            }
            else GanttModel.MoveActivity(node as IActivity, newParent as IActivity, index);
        }

        protected override void NodesChanged(TreeModelChangeEventArgs e)
        {
            base.NodesChanged(e);
        }

        public IActivity GetActivityAt(int rowIndex)
        {
            // Rows whose value is not an activity yield null.
            return GetValueAt(rowIndex) as IActivity;
        }

        public IActivity[] GetSelectedActivities()
        {
            // Rows that are not activities are skipped, so the result can be shorter than the
            // selection.
            int[] selection = GetSelection();
            List<IActivity> selActivities = new List<IActivity>(selection.Length);
            foreach (int index in selection)
            {
                IActivity act = GetActivityAt(index);
                if (act != null) selActivities.Add(act);
            }
            return selActivities.ToArray();
        }

        public IActivity GetCurrentActivity()
        {
            // An empty table has no current row to read.
            if (RowCount == 0)
                return null;
            return GetActivityAt(CurrentRow);
        }

        public override void RemoveSelectedRows()
        {
            GanttModelUtil.RemoveActivities(GetSelectedActivities(), true, !NeedsMapping);
        }

        public override void CutToClipboard()
        {
            GanttClipboard.CutToClipboard(this, !NeedsMapping);
        }

        public override void CopyToClipboard()
        {
            GanttClipboard.CopyToClipboard(this);
        }

        public override void PasteFromClipboard()
        {
            GanttClipboard.PasteActivitiesFromClipboard(this);
        }
        
        /// <summary>
        /// Inserts the new activity as the next sibling of the current row, or at the top level of
        /// an empty table, then selects it; returns its row index, or -1 when it has no row.
        /// </summary>
        public int NewActivity(string id, string name, DateTimeInterval interval)
        {
            IActivity activity = GanttModel.NewActivity();
            if (id != null)
                activity.ID = id;
            if (name != null)
                activity.Name = name;
            activity.TimeInterval = interval;

            if (RowCount == 0)
            {
                GanttModel.Activities.Add(activity);
            }
            else
            {
                object row = GetValueAt(CurrentRow);
                object parent = GetParent(row);
                int index = GetIndexOfChild(parent, row);
                // Rows at the root or under a non-activity parent insert into the model's
                // top-level list.
                IActivityCollection activities = parent == null || !(parent is IActivity) ?
                                                 GanttModel.Activities :
                                                 ((IActivity)parent).ChildActivities;
                // In a mapped view the view position is set first, just below the current row
                // (child index 2 gives 3), so the model position doesn't decide placement and 0 is
                // used; otherwise the model list order is the row order and index + 1 places it
                // right below.
                if (TreeModelView.NeedsMapping)
                {
                    TreeModelView.MoveNode(activity, index + 1);
                    activities.Insert(0, activity);
                }
                else activities.Insert(index + 1, activity);
            }
            // The new activity may have no row in the view, so selection and editing are skipped
            // on -1.
            int rowIndex = IndexOfRow(activity);
            if (rowIndex != -1)
            {
                CurrentRow = rowIndex;
                SetSelectionInterval(rowIndex, rowIndex);

                // With no name given, the user is put straight into editing the first column
                // mapped to Name.
                if (name == null)
                {
                    TableColumn[] columns = Columns.FindColumnsByMappingName("Name");
                    if (columns.Length > 0)
                    {
                        int column = Columns.IndexOf(columns[0]);
                        CurrentColumn = column;
                        EditCell(rowIndex, column);
                    }
                }
            }
            return rowIndex;
        }

        #region ColumnFlags stuff
        private bool _hasReservationsColumn;
        private bool _hasFromConstraintsColumn;
        private bool _hasToConstraintsColumn;

        /// <summary>
        /// A change to one column can add or remove one of the tracked mapping names, so the flags
        /// are recomputed after the base handles it.
        /// </summary>
        protected internal override void ColumnChanged(TableColumn column, bool size)
        {
            base.ColumnChanged(column, size);
            UpdateColumnFlags();
        }

        private void UpdateColumnFlags()
        {
            // Each flag is true when at least one column has that mapping name.
            _hasFromConstraintsColumn = Columns.FindColumnsByMappingName("FromConstraints").Length > 0;
            _hasToConstraintsColumn = Columns.FindColumnsByMappingName("ToConstraints").Length > 0;
            _hasReservationsColumn = Columns.FindColumnsByMappingName("Reservations").Length > 0;
        }

        void ColumnCollectionChanged(object sender, TableColumnsChangeEventArgs e)
        {
            UpdateColumnFlags();
        }
        #endregion

        #region Nested class : ActivityTreeModel
        /// <summary>
        /// Adapts the model's activity tree to ITreeModel: a null node stands for the root, whose
        /// children are the model's top-level activities, and every other node is an IActivity.
        /// Model events become TreeModelChanged notifications until Disconnect is called.
        /// </summary>
        internal class ActivityTreeModel : ITreeModel
        {
            private IGanttModel _ganttModel;

            internal ActivityTreeModel(IGanttModel ganttModel)
            {
                _ganttModel = ganttModel;

                _ganttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
                _ganttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
                _ganttModel.ConstraintsChanged += new ConstraintsChangeEventHandler(ConstraintsChanged);
            }

            internal void Disconnect()
            {
                _ganttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
                _ganttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
                _ganttModel.ConstraintsChanged -= new ConstraintsChangeEventHandler(ConstraintsChanged);
                // After this the adapter no longer tracks any model, and its tree methods can't be
                // used.
                _ganttModel = null;
            }

            #region ITreeModel Members
            public object GetChild(object node, int index)
            {
                // A direct cast, so a node that is not an activity throws; null selects the
                // top-level list.
                IActivity activity = (IActivity)node;
                return (activity != null ? activity.ChildActivities : _ganttModel.Activities)[index];
            }

            public int GetChildCount(object node)
            {
                IActivity activity = (IActivity)node;
                return (activity != null ? activity.ChildActivities : _ganttModel.Activities).Count;
            }

            public bool IsLeaf(object node)
            {
                return GetChildCount(node) == 0;
            }

            public int GetIndexOfChild(object node, object child)
            {
                IActivity activity = (IActivity)node;
                return (activity != null ? activity.ChildActivities : _ganttModel.Activities).IndexOf(child as IActivity);
            }

            public object GetParent(object node)
            {
                return ((IActivity)node).Parent;
            }

            public bool Contains(object node)
            {
                // Membership is decided by the activity itself, so non-activities and activities
                // outside the model are not contained.
                IActivity act = node as IActivity;
                if (act == null) return false;
                return act.IsInModel;
            }
            #endregion

            #region ITreeModel Events and Handlers
            public event TreeModelChangeEventHandler TreeModelChanged;

            private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
            {
                // With no top-level activities there are no rows to refresh, so the event is
                // ignored.
                if (GetChildCount(null) == 0) return;

                // A reset refreshes the Reservations column of all rows; otherwise only the owning
                // activities of the changed reservations, each listed once even when several of
                // its reservations changed.
                if (e.Action == ReservationsAction.Reset)
                    OnTreeModelChanged(new TreeModelChangeEventArgs("Reservations"));
                else
                {
                    Common.Internal.Collections.HashSet modifiedActivities = new Common.Internal.Collections.HashSet();
                    foreach (IReservation res in e.Reservations)
                        modifiedActivities.Add(res.Activity);

                    object[] nodes = new object[modifiedActivities.Count];
                    modifiedActivities.CopyTo(nodes, 0);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, "Reservations"));
                }

            }

            private void ConstraintsChanged(object sender, ConstraintsChangeEventArgs e)
            {
                if (GetChildCount(null) == 0) return;

                // Constraints show in two columns, so a reset raises one event per column.
                if (e.Action == ConstraintsAction.Reset)
                {
                    OnTreeModelChanged(new TreeModelChangeEventArgs("FromConstraints"));
                    OnTreeModelChanged(new TreeModelChangeEventArgs("ToConstraints"));
                }
                else
                {
                    ICollection<IConstraint> constraints = e.Action == ConstraintsAction.Reset ?
                                                           _ganttModel.Constraints :
                                                           e.Constraints;
                    Common.Internal.Collections.HashSet fromActivities = new Common.Internal.Collections.HashSet();
                    Common.Internal.Collections.HashSet toActivities = new Common.Internal.Collections.HashSet();

                    // The source of a changed constraint needs its FromConstraints cell refreshed
                    // and the target its ToConstraints cell; constraints A→B and A→C yield
                    // from-nodes {A} and to-nodes {B, C}.
                    foreach (IConstraint c in constraints)
                    {
                        fromActivities.Add(c.FromActivity);
                        toActivities.Add(c.ToActivity);
                    }

                    object[] nodes = new object[fromActivities.Count];
                    fromActivities.CopyTo(nodes, 0);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, "FromConstraints"));

                    nodes = new object[toActivities.Count];
                    toActivities.CopyTo(nodes, 0);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, "ToConstraints"));
                }

            }

            private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
            {
                // Actions not handled below leave tmce null, and nothing is raised.
                TreeModelChangeEventArgs tmce = null;

                switch (e.Action)
                {
                    case ActivitiesAction.Reset:
                        // Each model action maps to the matching tree change, passing along the
                        // same activity, property, indices and children.
                        tmce = new TreeModelChangeEventArgs(e.Activity);
                        break;
                    case ActivitiesAction.PropertyChange:
                        tmce = new TreeModelChangeEventArgs(
                            e.Activity,
                            e.Property,
                            e.Value);
                        break;
                    case ActivitiesAction.Add:
                        tmce = new TreeModelChangeEventArgs(
                            TreeModelAction.Add,
                            e.Activity,
                            e.Index,
                            e.Children);
                        break;
                    case ActivitiesAction.Delete:
                        tmce = new TreeModelChangeEventArgs(
                            TreeModelAction.Delete,
                            e.Activity,
                            e.Index,
                            e.Children);
                        break;
                    case ActivitiesAction.Move:
                        // Both old and new parent and index go along so listeners can find the
                        // node at each position.
                        tmce = new TreeModelChangeEventArgs(
                            e.Activity,
                            e.OldParent,
                            e.OldIndex,
                            e.NewParent,
                            e.Index);
                        break;
                }

                if (tmce != null)
                    OnTreeModelChanged(tmce);
            }

            protected void OnTreeModelChanged(TreeModelChangeEventArgs e)
            {
                if (TreeModelChanged != null)
                    TreeModelChanged(this, e);
            }
            #endregion
        }
        #endregion
    }
}
