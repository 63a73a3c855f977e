/*
 * Shows the Gantt model's reservations as a flat, one-level list inside a table. A nested tree
 * model keeps a cached list of the reservation collection, treats the null node as the root with
 * every reservation a leaf under it, and turns reservation, resource and activity change events
 * into tree-change events for the table. When the Gantt model is about to change, the old tree
 * model is disconnected so it stops listening to the outgoing model. Row indices are mapped back
 * to reservations for selection and removal, and the clipboard operations throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Displays a hierarchical table of reservations.
    /// </summary>
    [Description("Displays a hierarchical table of reservations.")]
    public class ReservationTable : GanttTable, IReservationRowController
    {
        public ReservationTable()
            : this(null)
        {
        }

        public ReservationTable(IGanttModel model)
            : base(model)
        {
        }

        protected override void OnGanttModelChanging(EventArgs e)
        {
            // The cast yields null when no tree model exists yet or it is of another type, so only
            // a reservation tree model is disconnected.
            ReservationTreeModel model = TreeModel as ReservationTreeModel;
            if (model != null)
            {
                // Unsubscribing before the model changes stops the outgoing model's events from
                // still driving this table.
                model.Disconnect();
            }
            base.OnGanttModelChanging(e);
        }

        protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
        {
            // Each new tree model subscribes at once to the three change events of ganttModel, so
            // ganttModel must not be null here.
            return new ReservationTreeModel(ganttModel);
        }

        protected override TableColumn[] CreateDefaultColumns()
        {
            // The second argument of each column is the member name the column shows, and the
            // header texts come from the string resources.
            IQResourceManager resourceManager = IQResourceManager.StringResources;

            TableColumn column1 = new TreeColumn(resourceManager.GetString("activityColumnHeader"), "Activity");
            TableColumn column2 = new TableColumn(resourceManager.GetString("resourceColumnHeader"), "Resource");
            TableColumn column3 = new TableColumn(resourceManager.GetString("unitsColumnHeader"), "Units");

            column1.Width = 150;
            column1.WordWrapping = true;
            column1.ShowToolTip = true;

            column2.Width = 150;
            column2.WordWrapping = true;
            column2.ShowToolTip = true;

            // The units column is narrow and uses StringAlignment.Far, so its values are
            // right-aligned in left-to-right layouts.
            column3.Width = 25;
            column3.HorizontalTextAlignment = StringAlignment.Far;

            return new TableColumn[] { column1, column2, column3 };
        }

        protected override void MoveNode(object node, object newParent, int index)
        {
            // Only a move under a non-null parent throws, and a move with a null (root) parent is
            // accepted but leaves the list as it is.
            if (newParent != null)
            {
                throw new NotSupportedException("Cannot change hierarchy of reservations nodes !");
            }
        }

        #region ITreeValueController Members

        public IReservation GetReservationAt(int rowIndex)
        {
            // Returns null when the row's value is not an IReservation.
            return GetValueAt(rowIndex) as IReservation;
        }

        #endregion

        #region ITreeRowController Members

        public IReservation[] GetSelectedReservations()
        {
            int[] indices = GetSelection();
            List<IReservation> selection = new List<IReservation>(indices.Length);

            for (int i = 0; i < indices.Length; i++)
            {
                // Rows whose value is not a reservation are skipped, so the array can be shorter
                // than the selection.
                IReservation item = GetReservationAt(indices[i]);
                if (item != null)
                {
                    selection.Add(item);
                }
            }

            return selection.ToArray();
        }

        public IReservation GetCurrentReservation()
        {
            // An empty table returns null at once, because CurrentRow would not point at any row.
            if (RowCount == 0)
            {
                return null;
            }

            return GetReservationAt(CurrentRow);
        }

        #endregion

        #region IReservationRowController Membe

        public override void RemoveSelectedRows()
        {
            IReservation[] reservations = GetSelectedReservations();
            if (reservations.Length > 0)
            {
                // All the reservations are removed in one call, and the tree model answers a
                // multi-item delete by rebuilding its list and raising a full reset.
                GanttModel.Reservations.RemoveRange(reservations);
            }

        }

        public override void CutToClipboard()
        {
            throw new NotSupportedException();
        }

        public override void CopyToClipboard()
        {
            throw new NotSupportedException();
        }

        public override void PasteFromClipboard()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region TreeModel

        /// <summary>
        /// Flat tree model in which null is the root, every reservation is a direct child of it and
        /// no reservation has children.
        /// </summary>
        internal class ReservationTreeModel : ITreeModel
        {
            private IGanttModel _ganttModel;
            /// <summary>
            /// Cached copy of the model's reservations in enumeration order, where null means stale
            /// and the list is rebuilt on the next InnerList access.
            /// </summary>
            private List<IReservation> _list;

            internal ReservationTreeModel(IGanttModel ganttModel)
            {
                _ganttModel = ganttModel;

                _ganttModel.ActivitiesChanged += ActivitiesChanged;
                _ganttModel.ReservationsChanged += ReservationsChanged;
                _ganttModel.ResourcesChanged += ResourcesChanged;
            }

            internal void Disconnect()
            {
                _ganttModel.ActivitiesChanged -= ActivitiesChanged;
                _ganttModel.ReservationsChanged -= ReservationsChanged;
                _ganttModel.ResourcesChanged -= ResourcesChanged;

                // After this, reading InnerList would dereference the null model, so a
                // disconnected instance must not be used again.
                _ganttModel = null;
                _list = null;
            }

            #region InnerList

            private void InvalidateInnerList()
            {
                _list = null;
            }


            /// <summary>
            /// Rebuilds the cache from _ganttModel.Reservations whenever it was invalidated, so
            /// handlers can drop it cheaply and defer the copy.
            /// </summary>
            private List<IReservation> InnerList
            {
                get
                {
                    if (_list == null)
                    {
                        _list = new List<IReservation>();
                        foreach (IReservation item in _ganttModel.Reservations)
                        {
                            _list.Add(item);
                        }
                    }
                    return _list;
                }
            }
            #endregion

            #region ITreeModel Members

            public event TreeModelChangeEventHandler TreeModelChanged;

            public object GetChild(object node, int index)
            {
                if (node != null)
                {
                    return null;
                }
                // Uses the List indexer, so an index outside 0 to Count - 1 throws
                // ArgumentOutOfRangeException.
                return InnerList[index];
            }

            public int GetChildCount(object node)
            {
                if (node != null)
                {
                    return 0;
                }
                return InnerList.Count;
            }

            public bool IsLeaf(object node)
            {
                if (node != null)
                {
                    return true;
                }
                // The root stays a non-leaf even when there are no reservations.
                return false;
            }

            public int GetIndexOfChild(object node, object child)
            {
                if (node != null)
                {
                    return -1;
                }
                // The IList cast accepts any object, and IndexOf returns -1 for a child that is
                // not an IReservation instead of throwing.
                return ((IList)InnerList).IndexOf(child);
            }

            public object GetParent(object node)
            {
                return null;
            }

            #endregion

            public bool Contains(object node)
            {
                IReservation reservation = node as IReservation;

                if (reservation == null)
                {
                    return false;
                }

                // Membership comes from the reservation's own IsInModel flag, not from the cached
                // list.
                return reservation.IsInModel;
            }

            #region EventHandlers

            private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
            {
                TreeModelChangeEventArgs tce = null;

                // Actions other than these four leave tce null, so no event is raised for them.
                switch (e.Action)
                {
                    case ReservationsAction.Reset:
                        InvalidateInnerList();
                        tce = new TreeModelChangeEventArgs();
                        break;
                    case ReservationsAction.PropertyChange:
                        tce = new TreeModelChangeEventArgs(e.Reservation, e.Property, e.Value);
                        break;
                    case ReservationsAction.Add:
                        if (_list != null)
                        {
                            _list.AddRange(e.Reservations);
                        }
                        // Only the cached list is extended here, since a null list will be rebuilt
                        // with the new items anyway. The insertion index is the model count before
                        // the add, so it points at the first new row.
                        tce = new TreeModelChangeEventArgs(TreeModelAction.Add, null, _ganttModel.Reservations.Count - e.Reservations.Length, e.Reservations);
                        break;
                    case ReservationsAction.Delete:
                        // A single delete is removed in place and reported with its index, while a
                        // multi-item delete rebuilds the list and raises a full reset rather than
                        // one event per index.
                        if (e.Reservations.Length == 1)
                        {
                            // If the cache was null, reading InnerList rebuilds it from the model,
                            // which may no longer hold the reservation; the index is then -1 and
                            // no event is raised.
                            int index = InnerList.IndexOf(e.Reservations[0]);
                            if (index != -1)
                            {
                                InnerList.RemoveAt(index);
                                tce = new TreeModelChangeEventArgs(TreeModelAction.Delete, null, index, new object[] { e.Reservations[0] });
                            }
                        }
                        else
                        {
                            InvalidateInnerList();
                            tce = new TreeModelChangeEventArgs();
                        }
                        break;
                }

                if (tce != null)
                {
                    OnTreeModelChanged(tce);
                }
            }

            private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
            {
                // A reset invalidates the list because the reservations may have changed along
                // with the resources.
                if (e.Action == ResourcesAction.Reset)
                {
                    InvalidateInnerList();
                    OnTreeModelChanged(new TreeModelChangeEventArgs());
                }
                else if (e.Resource != null)
                {
                    // Other resource changes keep the list and its order, and report only that
                    // resource's reservations as changed nodes so their rows can be refreshed.
                    object[] nodes = new object[e.Resource.Reservations.Count];
                    e.Resource.Reservations.CopyTo(nodes, 0);

                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, null));
                }
            }

            private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
            {
                // An activity reset is handled like a resource reset, with the list rebuilt and a
                // full reset raised.
                if (e.Action == ActivitiesAction.Reset)
                {
                    InvalidateInnerList();
                    OnTreeModelChanged(new TreeModelChangeEventArgs());
                }
                else if (e.Activity != null)
                {
                    // The activity's reservations are copied into an object array so they can be
                    // passed as the changed nodes.
                    object[] nodes = new object[e.Activity.Reservations.Count];
                    e.Activity.Reservations.CopyTo(nodes, 0);

                    OnTreeModelChanged(new TreeModelChangeEventArgs(nodes, null));
                }
            }

            #endregion

            protected void OnTreeModelChanged(TreeModelChangeEventArgs e)
            {
                // The null check lets the model raise changes when no table has subscribed.
                if (TreeModelChanged != null)
                {
                    TreeModelChanged(this, e);
                }
            }
        }
        #endregion
    }
}
