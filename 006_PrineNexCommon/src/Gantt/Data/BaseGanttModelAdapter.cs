/*
 * Keeps a Gantt model and a DataSet in step in both directions. Fill writes model activities,
 * resources, constraints and reservations into tables: rows are matched to model items by IDs read
 * from the rows, unmatched rows are deleted, and missing rows are created. Update reads each row's
 * RowState (Added, Deleted, Modified) and applies it to the model, then by default calls
 * AcceptChanges so the next Update sees only new edits. Subclasses supply the tables, the ID
 * extraction and the per-item copy methods; most of these throw NotImplementedException or return
 * null or -1 by default. Activities are handled before resources, constraints and reservations,
 * because the later two look up activities by ID.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections;

using PrineNex.Common.Internal.Collections;

namespace PrineNex.Common.Gantt.Data
{
    // The abstract base class for all Gannt data adapters.
    // This class provides the base loic to updtae data set and gantt moldel.
    // This class will be removed in the future. Do not use it !
    [DefaultProperty("GanttModel"), ToolboxItem(false), Obsolete("This class is obsolete. Please use the GenericGanttModelAdapter class instead.")]
    public abstract class BaseGanttModelAdapter : Component
    {
        #region model management

        // The current prinenex.Common.Gantt model.
        private IGanttModel _model;

        /// <summary>
        /// Setting the model moves the Disposed subscription from the old model to the new one, so
        /// only the current model can clear this property.
        /// </summary>
        [DefaultValue(null), Description("The Gantt data model connected to the adapter.")]
        public IGanttModel GanttModel
        {
            get { return _model; }
            set 
            {
                // Unhook from the previous model first, so that disposing a model that was
                // replaced no longer sets the new one to null.
                if (_model is IComponent) ((IComponent)_model).Disposed -= DetachModel;
                _model = value;
                // Models that are not components are stored without a dispose hook and are never
                // cleared automatically.
                if (_model is IComponent) ((IComponent)_model).Disposed += DetachModel;
            }
        }

        private void DetachModel(object sender, EventArgs e)
        {
            // Goes through the setter rather than the field, so the handler is also removed from
            // the disposed model.
            GanttModel = null;
        }

        #endregion

        #region update management

        // The current update accept changes.
        private bool _acceptChangesDuringUpdate = true;

        /// <summary>
        /// When true, Update ends with DataSet.AcceptChanges, which resets every row to Unchanged
        /// and drops deleted rows; when false, the same row states are seen again on the next
        /// Update.
        /// </summary>
        [DefaultValue(true), Description("Whether or not Update will call DataSet.AcceptChanges."), Category("Update")]
        public bool AcceptChangesDuringUpdate
        {
            get { return _acceptChangesDuringUpdate; }
            set { _acceptChangesDuringUpdate = value; }
        }

        #endregion

        #region methods that should be implemented
        /// <summary>
        /// Reads the activity ID from the given row version, then asks the model; Update passes
        /// Original for Deleted and Modified rows, since a deleted row has no Current values and a
        /// modified row may have changed its ID.
        /// </summary>
        protected virtual IActivity FindActivity(DataRow row, DataRowVersion version)
        {
            string id = this.GetActivityID(row, version);
            return this.FindActivity(id);
        }
        /// <summary>
        /// Same pattern as FindActivity, using the resource ID columns.
        /// </summary>
        protected virtual IResource FindResource(DataRow row, DataRowVersion version)
        {
            string id = this.GetResourceID(row, version);
            return this.FindResource(id);
        }
        /// <summary>
        /// A reservation has no ID of its own; it is identified by the pair of activity ID and
        /// resource ID. The activity is found first, then its reservations are scanned for the
        /// first whose resource ID matches; null if either step fails.
        /// </summary>
        protected virtual IReservation FindReservation(DataRow row, DataRowVersion version)
        {
            string aid = this.GetReservationActivityID(row, version);
            IActivity activity = this.FindActivity(aid);
            if (activity != null)
            {
                string rid = this.GetReservationResourceID(row, version);
                foreach (IReservation r in activity.Reservations)
                {
                    // String == compares values, so an ID read from a row matches the model's ID
                    // by content.
                    if (r.Resource.ID == rid)
                        return r;
                }
            }
            return null;
        }
        /// <summary>
        /// A constraint is identified by its from and to activity IDs: the from activity is found,
        /// then its outgoing constraints are scanned for the first one pointing at the to ID.
        /// </summary>
        protected virtual IConstraint FindConstraint(DataRow row, DataRowVersion version)
        {
            string fid = this.GetConstraintFromActivityID(row, version);
            IActivity activity = this.FindActivity(fid);
            if (activity != null)
            {
                string tid = this.GetConstraintToActivityID(row, version);
                foreach (IConstraint c in activity.FromConstraints)
                {
                    if (c.ToActivity.ID == tid)
                        return c;
                }
            }
            return null;
        }
        /// <summary>
        /// The next three helpers resolve one endpoint activity from a constraint or reservation
        /// row; an empty or null ID yields null without a model query.
        /// </summary>
        protected virtual IActivity FindFromActivity(DataRow row, DataRowVersion version)
        {
            string fid = this.GetConstraintFromActivityID(row, version);
            return this.FindActivity(fid);
        }
        protected virtual IActivity FindToActivity(DataRow row, DataRowVersion version)
        {
            string tid = this.GetConstraintToActivityID(row, version);
            return this.FindActivity(tid);
        }
        protected virtual IActivity FindReservationActivity(DataRow row, DataRowVersion version)
        {
            string aid = this.GetReservationActivityID(row, version);
            return this.FindActivity(aid);
        }

        /// <summary>
        /// Used by UpdateConstraints to decide whether a modified row can be applied in place or
        /// whether its constraint must be recreated because an endpoint changed.
        /// </summary>
        protected virtual bool HasSameFromAndToActivities(IConstraint constraint, DataRow row)
        {
            string fromid = this.GetConstraintFromActivityID(row, DataRowVersion.Current);
            string toid = this.GetConstraintToActivityID(row, DataRowVersion.Current);
            return constraint.FromActivity.ID == fromid && constraint.ToActivity.ID == toid;
        }
        /// <summary>
        /// Only the activity is compared; a changed resource ID is left to UpdateReservation to
        /// apply in place.
        /// </summary>
        protected virtual bool HasSameActivity(IReservation reservation, DataRow row)
        {
            string activityid = this.GetReservationActivityID(row, DataRowVersion.Current);
            return reservation.Activity.ID == activityid;
        }

        /// <summary>
        /// By default these return the index comparers built in the constructor, which order added
        /// and changed rows by their index in the parent; returning null skips sorting.
        /// </summary>
        protected virtual IComparer GetComparerForActivities()
        {
            return _activityComparer;
        }
        protected virtual IComparer GetComparerForResources()
        {
            return _resourceComparer;
        }

        /// <summary>
        /// The six ID getters have no default; any subclass that returns a table from a GetTableFor
        /// method must override the matching getters, or Fill and Update throw.
        /// </summary>
        protected virtual string GetActivityID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetActivityID method not implemented !"); }
        protected virtual string GetResourceID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetResourceID method not implemented !"); }
        protected virtual string GetReservationActivityID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetReservationActivityID method not implemented !"); }
        protected virtual string GetReservationResourceID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetReservationResourceID method not implemented !"); }
        protected virtual string GetConstraintFromActivityID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetConstraintFromActivityID method not implemented !"); }
        protected virtual string GetConstraintToActivityID(DataRow row, DataRowVersion version)
        { throw new NotImplementedException("BaseGanttModelAdapter.GetConstraintToActivityID method not implemented !"); }

        /// <summary>
        /// Fill methods copy one model item into a row; index is the item's position among its
        /// siblings, counted from zero within each child collection.
        /// </summary>
        protected virtual void FillActivity(DataRow row, IActivity activity, int index)
        { throw new NotImplementedException("BaseGanttModelAdapter.FillActivity method not implemented !"); }
        protected virtual void FillResource(DataRow row, IResource resource, int index)
        { throw new NotImplementedException("BaseGanttModelAdapter.FillResource method not implemented !"); }
        protected virtual void FillConstraint(DataRow row, IConstraint constraint)
        { throw new NotImplementedException("BaseGanttModelAdapter.FillConstraint method not implemented !"); }
        protected virtual void FillReservation(DataRow row, IReservation reservation)
        { throw new NotImplementedException("BaseGanttModelAdapter.FillReservation method not implemented !"); }

        /// <summary>
        /// Update methods copy a row's values into a model item; for new items they run before the
        /// item is inserted, so they can set the ID used for parent lookup.
        /// </summary>
        protected virtual void UpdateActivity(IActivity activity, DataRow row)
        { throw new NotImplementedException("BaseGanttModelAdapter.UpdateActivity method not implemented !"); }
        // Update the specified <see cref="IResource"/> with values of the specified <see cref="DataRow"/>.
        protected virtual void UpdateResource(IResource resource, DataRow row)
        { throw new NotImplementedException("BaseGanttModelAdapter.UpdateResource method not implemented !"); }
        protected virtual void UpdateConstraint(IConstraint constraint, DataRow row)
        { throw new NotImplementedException("BaseGanttModelAdapter.UpdateConstraint method not implemented !"); }
        protected virtual void UpdateReservation(IReservation reservation, DataRow row)
        { throw new NotImplementedException("BaseGanttModelAdapter.UpdateReservation method not implemented !"); }

        /// <summary>
        /// The default null parent ID places every activity and resource at the top level of the
        /// model.
        /// </summary>
        protected virtual string GetParentActivityID(DataRow row, DataRowVersion version)
        {
            return null;
        }
        protected virtual string GetParentResourceID(DataRow row, DataRowVersion version)
        {
            return null;
        }
        /// <summary>
        /// The default -1 means no index: Update appends such items at the end of their siblings,
        /// and the comparer sorts them last.
        /// </summary>
        protected virtual int GetActivityIndex(DataRow row, DataRowVersion version)
        {
            return -1;
        }
        protected virtual int GetResourceIndex(DataRow row, DataRowVersion version)
        {
            return -1;
        }

        /// <summary>
        /// A null table is skipped by Fill, Update and the Check methods, so a subclass can sync
        /// only some of the four kinds.
        /// </summary>
        protected virtual DataTable GetTableForActivities(DataSet dataset)
        {
            return null;
        }
        protected virtual DataTable GetTableForResources(DataSet dataset)
        {
            return null;
        }
        protected virtual DataTable GetTableForConstraints(DataSet dataset)
        {
            return null;
        }
        protected virtual DataTable GetTableForReservations(DataSet dataset)
        {
            return null;
        }

        #endregion

        #region methods to find active/activity/resource/constraint/reservation
        // Find the <see cref="IActivity"/> that matches the specified id.
        private IActivity FindActivity(string id)
        {
            // Null or empty IDs return null before the model is asked.
            if (id == null || id.Length == 0)
                return null;
            // GanttModel must not be null here; Fill and Update check this before any lookup.
            return GanttModel.FindActivity(id);
        }
        // Find the <see cref="IResource"/> that matches the specified id.
        private IResource FindResource(string id)
        {
            if (id == null || id.Length == 0)
                return null;
            return this.GanttModel.FindResource(id);
        }

        // Find the <see cref="IActivity"/> associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IActivity FindActivity(DataRow row)
        {
            // The wrappers in this region read the row's Current version; they are therefore only
            // valid for rows that are not Deleted.
            return this.FindActivity(row, DataRowVersion.Current);
        }
        // Find the <see cref="IResource"/> associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IResource FindResource(DataRow row)
        {
            return this.FindResource(row, DataRowVersion.Current);
        }

        // Find the <see cref="IConstraint"/> associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IConstraint FindConstraint(DataRow row)
        {
            return this.FindConstraint(row, DataRowVersion.Current);
        }
        // Find the <see cref="IReservation"/> associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IReservation FindReservation(DataRow row)
        {
            return this.FindReservation(row, DataRowVersion.Current);
        }

        // Find the destination activity of a constraint associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IActivity FindToActivity(DataRow row)
        {
            return this.FindToActivity(row, DataRowVersion.Current);
        }
        // Find the source activity of a constraint associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IActivity FindFromActivity(DataRow row)
        {
            return this.FindFromActivity(row, DataRowVersion.Current);
        }
        // Find the activity of a reservation associated with the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private IActivity FindReservationActivity(DataRow row)
        {
            return this.FindReservationActivity(row, DataRowVersion.Current);
        }

        // Get the ID of the parent activity from the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private string GetParentActivityID(DataRow row)
        {
            return this.GetParentActivityID(row, DataRowVersion.Current);
        }
        // Get the ID of the parent resource from the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private string GetParentResourceID(DataRow row)
        {
            return this.GetParentResourceID(row, DataRowVersion.Current);
        }

        // Get the index of activity from the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private int GetActivityIndex(DataRow row)
        {
            return this.GetActivityIndex(row, DataRowVersion.Current);
        }
        // Get the index of resource from the specified <see cref="DataRow"/>.
        // The current values are used to reprensent the <see cref="DataRow"/>.
        private int GetResourceIndex(DataRow row)
        {
            return this.GetResourceIndex(row, DataRowVersion.Current);
        }

        #endregion

        #region fill management

        /// <summary>
        /// Walks one sibling collection in order and recurses depth-first into children. The index
        /// restarts at zero per level: with A (children A1, A2) then B, the indexes are A=0, A1=0,
        /// A2=1, B=1.
        /// </summary>
        private void FillActivities(IActivityCollection activities, DataTable table, Hashtable htable)
        {
            int index = 0;
            foreach (IActivity activity in activities)
            {
                DataRow row;
                // A model item with a matched row reuses it; otherwise a new detached row is
                // created.
                if (htable.Contains(activity))
                    row = htable[activity] as DataRow;
                else
                    row = table.NewRow();
                // Values are written before the row is added, so a new row enters the table
                // already filled.
                this.FillActivity(row, activity, index++);
                // Only newly created rows are Detached; matched rows already belong to the table.
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                // Children are visited right after their parent, so new child rows are added after
                // their parent's row.
                if (activity.ChildActivities.Count > 0)
                    FillActivities(activity.ChildActivities, table, htable);
            }
        }

        /// <summary>
        /// Load mode is held for the whole pass. Each live row is matched to an activity by its
        /// current ID; if two rows match the same activity, the later one stays in the map and the
        /// earlier one is neither deleted nor refilled.
        /// </summary>
        private void FillActivities(DataTable table)
        {
            // Fill table
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList rows = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                // Deleted rows are skipped because their Current values cannot be read.
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity activity = this.FindActivity(row);
                if (activity != null)
                    htable[activity] = row;
                else
                    rows.Add(row);
            }
            // Unmatched rows are deleted after the loop, not inside it, because deleting an Added
            // row removes it from the Rows collection being enumerated.
            foreach (DataRow row in rows)
                row.Delete();
            FillActivities(_model.Activities, table, htable);
            table.EndLoadData();
        }

        private void FillResources(IResourceCollection resources, DataTable table, Hashtable htable)
        {
            int index = 0;
            foreach (IResource resource in resources)
            {
                DataRow row;
                if (htable.Contains(resource))
                    row = htable[resource] as DataRow;
                else
                    row = table.NewRow();
                this.FillResource(row, resource, index++);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                if (resource.ChildResources.Count > 0)
                    FillResources(resource.ChildResources, table, htable);
            }
        }

        /// <summary>
        /// Same match, delete and fill sequence as FillActivities, for the resource tree.
        /// </summary>
        private void FillResources(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList rows = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IResource resource = this.FindResource(row);
                if (resource != null)
                    htable[resource] = row;
                else
                    rows.Add(row);
            }
            foreach (DataRow row in rows)
                row.Delete();
            FillResources(GanttModel.Resources, table, htable);
            table.EndLoadData();
        }

        /// <summary>
        /// Constraints form a flat list, so there is no index and no recursion.
        /// </summary>
        private void FillConstraints(IConstraintCollection constraints, DataTable table, Hashtable htable)
        {
            foreach (IConstraint constraint in constraints)
            {
                DataRow row;
                if (htable.Contains(constraint))
                    row = htable[constraint] as DataRow;
                else
                    row = table.NewRow();
                this.FillConstraint(row, constraint);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Same sequence as FillActivities, matching rows to constraints by their from and to
        /// activity IDs.
        /// </summary>
        private void FillConstraints(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList rows = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IConstraint constraint = this.FindConstraint(row);
                if (constraint != null)
                    htable[constraint] = row;
                else
                    rows.Add(row);
            }
            foreach (DataRow row in rows)
                row.Delete();
            FillConstraints(_model.Constraints, table, htable);
            table.EndLoadData();
        }

        /// <summary>
        /// Flat list like constraints; rows are matched by activity ID and resource ID.
        /// </summary>
        private void FillReservations(IReservationCollection reservations, DataTable table, Hashtable htable)
        {
            foreach (IReservation reservation in reservations)
            {
                DataRow row;
                if (htable.Contains(reservation))
                    row = htable[reservation] as DataRow;
                else
                    row = table.NewRow();
                this.FillReservation(row, reservation);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Same sequence as FillActivities, for reservations.
        /// </summary>
        private void FillReservations(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList rows = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IReservation reservation = this.FindReservation(row);
                if (reservation != null)
                    htable[reservation] = row;
                else
                    rows.Add(row);
            }
            foreach (DataRow row in rows)
                row.Delete();
            FillReservations(_model.Reservations, table, htable);
            table.EndLoadData();
        }

        // Update the <see cref="DataSet"/> from the model.
        public void Fill(DataSet dataset)
        {
            // Without a model there is nothing to read from, so the call fails before any table is
            // touched.
            if (GanttModel == null)
                throw new NullReferenceException("GanttModelAdapter.Fill: GanttModel cannot be null !");

            // Each kind is filled only if the subclass supplies its table.
            DataTable table = this.GetTableForActivities(dataset);
            if (table != null) this.FillActivities(table);
            table = this.GetTableForResources(dataset);
            if (table != null) this.FillResources(table);
            table = this.GetTableForConstraints(dataset);
            if (table != null) this.FillConstraints(table);
            table = this.GetTableForReservations(dataset);
            if (table != null) this.FillReservations(table);
        }

        #endregion

        #region update management

        // Update the <see cref="IActivity"/> based on the current <see cref="DataRow"/> row state.
        private void UpdateActivities(DataTable table)
        {
            // Delete the model activities associated with the deleted DataRow, add them to a set.
            HashSet deleted = new HashSet();
            // Record the added/changed data rows.
            ArrayList added_changed = new ArrayList();
            // Record the added acitvity ids.
            Hashtable added_ids = new Hashtable();
            // First pass: classify rows by state without changing the model tree. Added rows get a
            // new, not yet inserted activity; Deleted rows are collected for removal; Modified
            // rows are updated in place. Unchanged and Detached rows are ignored.
            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        // The new activity is filled from the row before insertion; its ID is kept
                        // so a later added child can find it as parent even though the model does
                        // not contain it yet.
                        IActivity new_a = GanttModel.NewActivity();
                        this.UpdateActivity(new_a, row);
                        added_changed.Add(new DictionaryEntry(row, new_a));
                        // Activities without an ID cannot be found as parents through added_ids.
                        if (new_a.ID != null && new_a.ID.Length != 0)
                            added_ids[new_a.ID] = new_a;
                        break;

                    case DataRowState.Deleted:
                        IActivity del_a = this.FindActivity(row, DataRowVersion.Original);
                        // The set removes duplicates when several deleted rows resolve to the same
                        // activity.
                        if (del_a != null)
                            deleted.Add(del_a);
                        break;

                    case DataRowState.Modified:
                        // The original ID is used, so a row whose ID column was edited still finds
                        // its existing activity.
                        IActivity mod_a = this.FindActivity(row, DataRowVersion.Original);
                        if (mod_a != null)
                        {
                            this.UpdateActivity(mod_a, row);
                            added_changed.Add(new DictionaryEntry(row, mod_a));
                        }
                        break;
                }
            }
            // Remove items of the set.
            IActivity[] del_acts = new IActivity[deleted.Count];
            // The set is copied to an array because the removal call takes one.
            deleted.CopyTo(del_acts, 0);
            // Do not do reconstraint or cut the reservation.
            GanttModelUtil.RemoveActivities(del_acts, false, false);
            // Get the comparer and sort added/changed rows.
            IComparer comparer = this.GetComparerForActivities();
            // Sorting by index lets each insert land at its target position. Unsorted rows with
            // indexes 2, 1, 0 into an empty list give: 2 clamps to 0 [a2], 1 goes to 1 [a2,a1], 0
            // goes to 0 [a0,a2,a1]; sorted as 0, 1, 2 they give [a0,a1,a2].
            if (comparer != null) added_changed.Sort(comparer);
            // Add or modify the model acitvities based on the sequence of added_changed data rows.
            foreach (DictionaryEntry entry in added_changed)
            {
                DataRow row = entry.Key as DataRow;
                IActivity act = entry.Value as IActivity;
                IActivity parent = null;
                // The parent ID is read from the row's current values, so a parent change is
                // applied by the move below.
                string pid = this.GetParentActivityID(row);
                if (pid != null && pid.Length > 0)
                {
                    parent = GanttModel.FindActivity(pid);
                    // Only Added rows fall back to activities created in this pass, allowing a
                    // child to attach to a parent that was added in the same Update.
                    if (parent == null && row.RowState == DataRowState.Added)
                        parent = added_ids[pid] as IActivity;
                }
                // No parent, or a parent that cannot be found, puts the activity in the top-level
                // collection.
                IActivityCollection childs = parent != null ? parent.ChildActivities : GanttModel.Activities;
                int index = this.GetActivityIndex(row);
                // -1 appends; larger values are clamped: with 3 siblings, index 7 becomes 3 and -1
                // becomes 3.
                index = index == -1 ? childs.Count : Math.Min(index, childs.Count);
                // New activities are inserted directly; existing ones are moved by the model,
                // which also handles a change of parent.
                if (row.RowState == DataRowState.Added)
                    childs.Insert(index, act);
                else // DataRowState.Modified
                    GanttModel.MoveActivity(act, parent, index);
            }
        }

        // Update the <see cref="IResource"/> based on the current <see cref="DataRow"/> row state.
        private void UpdateResources(DataTable table)
        {
            // Delete the model resources associated with the deleted DataRow, add them to a set.
            HashSet deleted = new HashSet();
            // Record the added/changed data rows.
            ArrayList added_changed = new ArrayList();
            // Record the added resource ids.
            Hashtable added_ids = new Hashtable();
            // Same two-pass scheme as UpdateActivities, for resources: classify rows, remove
            // deleted ones, then sort and place added and changed resources.
            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IResource new_a = GanttModel.NewResource();
                        this.UpdateResource(new_a, row);
                        added_changed.Add(new DictionaryEntry(row, new_a));
                        if (new_a.ID != null && new_a.ID.Length != 0)
                            added_ids[new_a.ID] = new_a;
                        break;

                    case DataRowState.Deleted:
                        IResource del_r = this.FindResource(row, DataRowVersion.Original);
                        if (del_r != null)
                            deleted.Add(del_r);
                        break;

                    case DataRowState.Modified:
                        IResource mod_r = this.FindResource(row, DataRowVersion.Original);
                        if (mod_r != null)
                        {
                            this.UpdateResource(mod_r, row);
                            added_changed.Add(new DictionaryEntry(row, mod_r));
                        }
                        break;
                }
            }
            // Remove items of the set.
            IResource[] del_rs = new IResource[deleted.Count];
            deleted.CopyTo(del_rs, 0);
            // Deleted resources are removed in one call, with the same two false flags passed as
            // for activities.
            GanttModelUtil.RemoveResources(del_rs, false, false);
            // Get the comparer and sort added/changed rows.
            IComparer comparer = this.GetComparerForResources();
            if (comparer != null) added_changed.Sort(comparer);
            // Add or modify the model resources based on the sequence of added_changed data rows.
            foreach (DictionaryEntry entry in added_changed)
            {
                DataRow row = entry.Key as DataRow;
                IResource res = entry.Value as IResource;
                IResource parent = null;
                string pid = this.GetParentResourceID(row);
                if (pid != null && pid.Length > 0)
                {
                    parent = GanttModel.FindResource(pid);
                    if (parent == null && row.RowState == DataRowState.Added)
                        parent = added_ids[pid] as IResource;
                }
                IResourceCollection childs = parent != null ? parent.ChildResources : GanttModel.Resources;
                int index = this.GetResourceIndex(row);
                // Same clamping as for activities: -1 or an index past the end appends.
                index = index == -1 ? childs.Count : Math.Min(index, childs.Count);
                if (row.RowState == DataRowState.Added)
                    childs.Insert(index, res);
                else // DataRowState.Modified
                    GanttModel.MoveResource(res, parent, index);
            }
        }

        // Update the <see cref="IConstraint"/> based on the current <see cref="DataRow"/> row state.
        private void UpdateConstraints(DataTable table)
        {
            // Constraints have no order or parent, so rows are applied in table order. This runs
            // after UpdateActivities, so activities added in this Update can be endpoints.
            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IActivity fromact = this.FindFromActivity(row);
                        IActivity toact = this.FindToActivity(row);
                        // If either endpoint activity is missing, the added row is skipped with no
                        // model change.
                        if (fromact != null && toact != null)
                        {
                            // Created as end-to-start; UpdateConstraint may then set other
                            // properties from the row before it is added.
                            IConstraint new_c = GanttModel.NewConstraint(fromact, toact, ConstraintType.EndToStart);
                            this.UpdateConstraint(new_c, row);
                            GanttModel.Constraints.Add(new_c);
                        }
                        break;

                    case DataRowState.Deleted:
                        IConstraint del_c = this.FindConstraint(row, DataRowVersion.Original);
                        if (del_c != null)
                            GanttModel.Constraints.Remove(del_c);
                        break;

                    case DataRowState.Modified:
                        IConstraint mod_c = this.FindConstraint(row, DataRowVersion.Original);
                        if (mod_c != null)
                        {
                            // Endpoints identify a constraint, so changing them means removing the
                            // old constraint and creating a new one. If a new endpoint is missing,
                            // the old one is removed and nothing replaces it.
                            if (!HasSameFromAndToActivities(mod_c, row))
                            {
                                GanttModel.Constraints.Remove(mod_c);
                                fromact = this.FindFromActivity(row);
                                toact = this.FindToActivity(row);
                                if (fromact != null && toact != null)
                                {
                                    mod_c = GanttModel.NewConstraint(fromact, toact, ConstraintType.EndToStart);
                                    this.UpdateConstraint(mod_c, row);
                                    GanttModel.Constraints.Add(mod_c);
                                }
                            }
                            else
                                this.UpdateConstraint(mod_c, row);
                        }
                        break;
                }
            }
        }

        // Update the <see cref="IReservation"/> based on the current <see cref="DataRow"/> row state.
        private void UpdateReservations(DataTable table)
        {
            // One placeholder resource is created for the whole pass and is not added to the
            // model. Each new reservation starts with it, and UpdateReservation is expected to
            // assign the real resource.
            IResource new_r = GanttModel.NewResource();
            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IActivity act = this.FindReservationActivity(row);
                        if (act != null)
                        {
                            IReservation new_rsv = GanttModel.NewReservation(act, new_r);
                            this.UpdateReservation(new_rsv, row);
                            // A reservation still holding the placeholder after UpdateReservation
                            // is not added to the model.
                            if (new_rsv.Resource != new_r)
                                GanttModel.Reservations.Add(new_rsv);
                        }
                        break;

                    case DataRowState.Deleted:
                        IReservation del_rsv = this.FindReservation(row, DataRowVersion.Original);
                        if (del_rsv != null)
                            GanttModel.Reservations.Remove(del_rsv);
                        break;

                    case DataRowState.Modified:
                        IReservation mod_rsv = this.FindReservation(row, DataRowVersion.Original);
                        if (mod_rsv != null)
                        {
                            // A change of activity forces a rebuild, since the reservation belongs
                            // to its activity; a resource change alone is applied in place.
                            if (!HasSameActivity(mod_rsv, row))
                            {
                                GanttModel.Reservations.Remove(mod_rsv);
                                act = this.FindReservationActivity(row);
                                if (act != null)
                                {
                                    mod_rsv = GanttModel.NewReservation(act, new_r);
                                    this.UpdateReservation(mod_rsv, row);
                                    if (mod_rsv.Resource != new_r)
                                        GanttModel.Reservations.Add(mod_rsv);
                                }
                            }
                            else
                                this.UpdateReservation(mod_rsv, row);
                        }
                        break;
                }
            }
        }

        // Update the model fro the <see cref="DataSet"/>.
        public void Update(DataSet dataset)
        {
            // Fails before any table is read if no model is set.
            if (GanttModel == null)
                throw new NullReferenceException("GanttModelAdapter.Update : GanttModel cannot be null !");

            // Update tables sequentially.
            DataTable table = this.GetTableForActivities(dataset);
            // Order matters: activities and resources must exist before constraints and
            // reservations look them up by ID.
            if (table != null) this.UpdateActivities(table);
            table = this.GetTableForResources(dataset);
            if (table != null) this.UpdateResources(table);
            table = this.GetTableForConstraints(dataset);
            if (table != null) this.UpdateConstraints(table);
            table = this.GetTableForReservations(dataset);
            if (table != null) this.UpdateReservations(table);

            // Accept changes.
            if (this.AcceptChangesDuringUpdate) 
                dataset.AcceptChanges();
        }

        // Deletes the unchanged <see cref="DataRow"/> objects. 
        // Since the BaseGanttModelAdapter uses RowState to figure out what have been changed, 
        // it's better to clear the unchanged rows to keep rowstate sychronized with <see cref="DataSet"/>.
        public void CheckUnchangedRows(DataSet dataset)
        {
            // Applies the per-table version to each table the subclass supplies.
            DataTable table = this.GetTableForActivities(dataset);
            if (table != null) CheckUnchangedRows(table);
            table = this.GetTableForResources(dataset);
            if (table != null) CheckUnchangedRows(table);
            table = this.GetTableForConstraints(dataset);
            if (table != null) CheckUnchangedRows(table);
            table = this.GetTableForReservations(dataset);
            if (table != null) CheckUnchangedRows(table);
        }

        /// <summary>
        /// Selects rows whose state is Unchanged (empty filter and sort) and marks each one
        /// Deleted; Added and Modified rows are left alone.
        /// </summary>
        internal static void CheckUnchangedRows(DataTable table)
        {
            DataRow[] rows = table.Select("", "", DataViewRowState.Unchanged);
            if (rows == null || rows.Length == 0)
                return;
            foreach (DataRow row in rows)
                row.Delete();
        }

        // Callds DataRow.Accept for modified <see cref="DataRow"/> objects whose values are not changed (for Normal strategy).
        public void CheckModifiedRows(DataSet dataset)
        {
            // Applies the per-table version to each table the subclass supplies.
            DataTable table = this.GetTableForActivities(dataset);
            if (table != null) CheckModifiedRows(table);
            table = this.GetTableForResources(dataset);
            if (table != null) CheckModifiedRows(table);
            table = this.GetTableForConstraints(dataset);
            if (table != null) CheckModifiedRows(table);
            table = this.GetTableForReservations(dataset);
            if (table != null) CheckModifiedRows(table);
        }

        /// <summary>
        /// A row counts as Modified even if its values were edited back, e.g. 5 to 6 to 5. Such
        /// rows have every column's original value equal to the current one and are reset to
        /// Unchanged, so Update does not treat them as changed.
        /// </summary>
        internal static void CheckModifiedRows(DataTable table)
        {
            DataRow[] rows = table.Select("", "", DataViewRowState.ModifiedCurrent);
            if (rows == null || rows.Length == 0)
                return;
            foreach (DataRow row in rows)
            {
                bool differ = false;
                foreach (DataColumn column in row.Table.Columns)
                {
                    // A missing original version or a null original value counts as a difference;
                    // DBNull is an object, so two DBNull values compare equal.
                    object ori = row.HasVersion(DataRowVersion.Original) ? row[column, DataRowVersion.Original] : null;
                    if (ori == null || !ori.Equals(row[column]))
                    {
                        differ = true;
                        break;
                    }
                }
                // Accepting only this row resets its state without touching other rows.
                if (!differ) row.AcceptChanges();
            }
        }

        /// <summary>
        /// Compares added_changed entries by the row's index in its parent. The items must be
        /// DictionaryEntry values with a DataRow key, or the cast throws.
        /// </summary>
        private abstract class IndexInParentComparer : IComparer
        {
            protected BaseGanttModelAdapter _adapter;
            protected abstract int GetIndex(DataRow row);

            public IndexInParentComparer(BaseGanttModelAdapter adapter)
            {
                this._adapter = adapter;
            }
            public int Compare(object o1, object o2)
            {
                DataRow row1 = ((DictionaryEntry)o1).Key as DataRow;
                DataRow row2 = ((DictionaryEntry)o2).Key as DataRow;
                int index1 = this.GetIndex(row1);
                int index2 = this.GetIndex(row2);
                // Negative indexes become int.MaxValue so rows without an index sort after all
                // indexed rows: 3 versus -1 compares as 3 versus MaxValue.
                if (index1 < 0)
                    index1 = int.MaxValue;
                if (index2 < 0)
                    index2 = int.MaxValue;
                return index1.CompareTo(index2);
            }
        }
        /// <summary>
        /// Reads the activity index through the adapter, so overrides of GetActivityIndex decide
        /// the order.
        /// </summary>
        private class ActivityIndexComparer : IndexInParentComparer
        {
            public ActivityIndexComparer(BaseGanttModelAdapter adapter) :
                base(adapter)
            { }

            protected override int GetIndex(DataRow row)
            {
                return this._adapter.GetActivityIndex(row);
            }
        }
        /// <summary>
        /// Reads the resource index through the adapter, so overrides of GetResourceIndex decide
        /// the order.
        /// </summary>
        private class ResourceIndexComparer : IndexInParentComparer
        {
            public ResourceIndexComparer(BaseGanttModelAdapter adapter) :
                base(adapter)
            { }

            protected override int GetIndex(DataRow row)
            {
                return this._adapter.GetResourceIndex(row);
            }
        }

        /// <summary>
        /// Created once per adapter and returned by the default GetComparerFor methods.
        /// </summary>
        private ActivityIndexComparer _activityComparer;
        private ResourceIndexComparer _resourceComparer;

        /// <summary>
        /// The comparers keep a reference to this adapter, so their index calls reach the subclass
        /// overrides.
        /// </summary>
        protected BaseGanttModelAdapter()
        {
            this._activityComparer = new ActivityIndexComparer(this);
            this._resourceComparer = new ResourceIndexComparer(this);
        }

        #endregion
    }
}
