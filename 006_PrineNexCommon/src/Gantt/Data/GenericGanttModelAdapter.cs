using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace PrineNex.Common.Gantt.Data {
	/// <summary>
	/// Enables to connect a DataSet and a Gantt data model.
	/// </summary>
	[Designer("PrineNex.Common.Gantt.Data.Design.GenericGanttModelAdapterDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
	[DefaultProperty("GanttModel")]
	[Description("Enables to connect a DataSet and a Gantt data model.")]
	public class GenericGanttModelAdapter : Component {

#region public custom type

		[TypeConverter(typeof(ColumnMappingConverter))]
		public class ColumnMapping {
			private string _columnName;
			private string _propertyName;
			/// <summary>
			/// The placeholder names give a newly added mapping visible text in the designer's
			/// collection editor.
			/// </summary>
			internal ColumnMapping() {
				this._columnName  = "ColumnName";
				this._propertyName = "PropertyName";
			}
			public ColumnMapping(string columnName, string propertyName) {
				_columnName  = columnName;
				_propertyName = propertyName;
			}
			public string ColumnName {
				get { return _columnName; }
				set { _columnName = value; }
			}
			public string PropertyName {
				get { return _propertyName; }
				set { _propertyName = value; }
			}
			public override string ToString() {
				return "(" + _columnName + " <-> " + _propertyName + ")";
			}
		}

		internal class ColumnMappingConverter : TypeConverter {
			public ColumnMappingConverter() : base() {}
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				// An InstanceDescriptor lets the designer serialize a mapping as a call to the
				// two-string constructor.
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
					return true;
				}
				return base.CanConvertTo (context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				if(value is ColumnMapping) {
					ColumnMapping cm = (ColumnMapping)value;
					if (destinationType == typeof(string)) {
						return cm.ToString ();
					}
					else if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
						// Get constructor for ColumnMapping.
						Type[] argTypes = new Type[] { typeof(string), typeof(string) };
						// This looks up the public two-string constructor. The internal
						// parameterless one is not used for serialization.
						ConstructorInfo cInfo = typeof(ColumnMapping).GetConstructor(argTypes);
						if (cInfo != null) {
							object[] argValues = new object[] { cm.ColumnName, cm.PropertyName };
							return new System.ComponentModel.Design.Serialization.InstanceDescriptor(cInfo, argValues);
						}
					}
				}
				return base.ConvertTo (context, culture, value, destinationType);
			}
		}
#endregion

#region events
		/// <summary>
		/// Occurs when a data row is being filled.
		/// </summary>
		[Category("Fill")]
		[Description("Occurs when a data row is being filled.")]
		public event GanttModelAdapterEventHandler RowFilled;
		/// <summary>
		/// Occurs when the Gantt model has been updated using a table row.
		/// </summary>
		[Category("Update")]
		[Description("Occurs when the Gantt model has been updated using a table row.")]
		public event GanttModelAdapterEventHandler RowUpdated;
		/// <summary>
		/// Raises the RowFilled event.
		/// </summary>
		protected virtual void OnRowFilled (GanttModelAdapterEventArgs e) {
			if (RowFilled != null) {
				RowFilled (this,e);
			}
		}
		/// <summary>
		/// Raises the RowUpdated event.
		/// </summary>
		protected virtual void OnRowUpdated (GanttModelAdapterEventArgs e) {
			if (RowUpdated != null) {
				RowUpdated (this,e);
			}
		}
#endregion

#region members


		#region activities
		private string _activitiesTableName = "";
		private string _activityIDColumnName = "";
		private string _activityParentIDColumnName = "";
		private string _activityIndexColumnName = "";
		#endregion

		#region resources
		private string _resourcesTableName = "";
		private string _resourceIDColumnName = "";
		private string _resourceParentIDColumnName = "";
		private string _resourceIndexColumnName = "";
		#endregion

		#region constraints
		private string _constraintsTableName = "";
		private string _constraintFromActivityIDColumnName = "";
		private string _constraintToActivityIDColumnName = "";
		#endregion

		#region reservations
		private string _reservationsTableName = "";
		private string _reservationActivityIDColumnName = "";
		private string _reservationResourceIDColumnName = "";
		#endregion

		private List<ColumnMapping> _activityProperties = new List<ColumnMapping>();
		private List<ColumnMapping> _resourceProperties = new List<ColumnMapping>();
		private List<ColumnMapping> _constraintProperties = new List<ColumnMapping>();
		private List<ColumnMapping> _reservationProperties = new List<ColumnMapping>();
		private IGanttModel _model;
		private ActivityIndexComparer _activityComparer;
		private ResourceIndexComparer _resourceComparer;
		private bool _autoMilestone;

#endregion

#region construction

		public GenericGanttModelAdapter() : base() {
			_activityComparer = new ActivityIndexComparer(this);
			_resourceComparer = new ResourceIndexComparer(this);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose (disposing);
			// Clearing the model also unhooks the Disposed handler from the model component.
			this.GanttModel = null;
		}
#endregion

#region properties

		/// <summary>
		/// The name for the activities table.
		/// </summary>
		[Category("Activities Mapping")]
		[Description("The name for the activities table.")]
		[DefaultValue("")]
		public string ActivitiesTableName {
			get { return _activitiesTableName; }
			set { _activitiesTableName = value; }
		}
		/// <summary>
		/// The name for the activity ID column.
		/// </summary>
		[Category("Activities Mapping")]
		[Description("The name for the activity ID column.")]
		[DefaultValue("")]
		public string ActivityIDColumnName {
			get { return _activityIDColumnName; }
			set { _activityIDColumnName = value; }
		}
		/// <summary>
		/// The name for the activity parent ID column.
		/// </summary>
		[Category("Activities Mapping")]
		[Description("The name for the activity parent ID column.")]
		[DefaultValue("")]
		public string ActivityParentIDColumnName {
			get { return _activityParentIDColumnName; }
			set { _activityParentIDColumnName = value; }
		}
		/// <summary>
		/// The name for the activity index column.
		/// </summary>
		[Category("Activities Mapping")]
		[Description("The name for the activity index column.")]
		[DefaultValue("")]
		public string ActivityIndexColumnName {
			get { return _activityIndexColumnName; }
			set { _activityIndexColumnName = value; }
		}
		/// <summary>
		/// The mapping between activity properties and table columns.
		/// </summary>
		[Category("Activities Mapping")]
		[Description("The mapping between activity properties and table columns.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<ColumnMapping> ActivityProperties {
			get { return _activityProperties; }
		}
		/// <summary>
		/// The designer writes the list only when it has entries, keeping generated code free of
		/// empty collections.
		/// </summary>
		private bool ShouldSerializeActivityProperties() {
			return _activityProperties.Count != 0;
		}
		/// <summary>
		/// The name for the resources table.
		/// </summary>
		[Category("Resources Mapping")]
		[Description("The name for the resources table.")]
		[DefaultValue("")]
		public string ResourcesTableName {
			get { return _resourcesTableName; }
			set { _resourcesTableName = value; }
		}
		/// <summary>
		/// The name for the resource ID column.
		/// </summary>
		[Category("Resources Mapping")]
		[Description("The name for the resource ID column.")]
		[DefaultValue("")]
		public string ResourceIDColumnName {
			get { return _resourceIDColumnName; }
			set { _resourceIDColumnName = value; }
		}
		/// <summary>
		/// The name for the resource parent ID column.
		/// </summary>
		[Category("Resources Mapping")]
		[Description("The name for the resource parent ID column.")]
		[DefaultValue("")]
		public string ResourceParentIDColumnName {
			get { return _resourceParentIDColumnName; }
			set { _resourceParentIDColumnName = value; }
		}
		/// <summary>
		/// The name for the resource index column.
		/// </summary>
		[Category("Resources Mapping")]
		[Description("The name for the resource index column.")]
		[DefaultValue("")]
		public string ResourceIndexColumnName {
			get { return _resourceIndexColumnName; }
			set { _resourceIndexColumnName = value; }
		}
		/// <summary>
		/// The mapping between resource properties and table columns.
		/// </summary>
		[Category("Resources Mapping")]
		[Description("The mapping between resource properties and table columns.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<ColumnMapping> ResourceProperties {
			get { return _resourceProperties; }
		}
		private bool ShouldSerializeResourceProperties() {
			return _resourceProperties.Count != 0;
		}
		/// <summary>
		/// The name for the constraints table.
		/// </summary>
		[Category("Constraints Mapping")]
		[Description("The name for the constraints table.")]
		[DefaultValue("")]
		public string ConstraintsTableName {
			get { return _constraintsTableName; }
			set { _constraintsTableName = value; }
		}
		/// <summary>
		/// The name for the constraint from activity ID column.
		/// </summary>
		[Category("Constraints Mapping")]
		[Description("The name for the constraint from activity ID column.")]
		[DefaultValue("")]
		public string ConstraintFromActivityIDColumnName {
			get { return _constraintFromActivityIDColumnName; }
			set { _constraintFromActivityIDColumnName = value; }
		}
		/// <summary>
		/// The name for the constraint to activity ID column.
		/// </summary>
		[Category("Constraints Mapping")]
		[Description("The name for the constraint to activity ID column.")]
		[DefaultValue("")]
		public string ConstraintToActivityIDColumnName {
			get { return _constraintToActivityIDColumnName; }
			set { _constraintToActivityIDColumnName = value; }
		}
		/// <summary>
		/// The mapping between constraint properties and table columns.
		/// </summary>
		[Category("Constraints Mapping")]
		[Description("The mapping between constraint properties and table columns.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<ColumnMapping> ConstraintProperties {
			get { return _constraintProperties; }
		}
		private bool ShouldSerializeConstraintProperties() {
			return _constraintProperties.Count != 0;
		}
		/// <summary>
		/// The name for the reservations table.
		/// </summary>
		[Category("Reservations Mapping")]
		[Description("The name for the reservations table.")]
		[DefaultValue("")]
		public string ReservationsTableName {
			get { return _reservationsTableName; }
			set { _reservationsTableName = value; }
		}
		/// <summary>
		/// The name for the reservation activity ID column.
		/// </summary>
		[Category("Reservations Mapping")]
		[Description("The name for the reservation activity ID column.")]
		[DefaultValue("")]
		public string ReservationActivityIDColumnName {
			get { return _reservationActivityIDColumnName; }
			set { _reservationActivityIDColumnName = value; }
		}
		/// <summary>
		/// The name for the reservation resource ID column.
		/// </summary>
		[Category("Reservations Mapping")]
		[Description("The name for the reservation resource ID column.")]
		[DefaultValue("")]
		public string ReservationResourceIDColumnName {
			get { return _reservationResourceIDColumnName; }
			set { _reservationResourceIDColumnName = value; }
		}
		/// <summary>
		/// The mapping between reservation properties and table columns.
		/// </summary>
		[Category("Reservations Mapping")]
		[Description("The mapping between reservation properties and table columns.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<ColumnMapping> ReservationProperties {
			get { return _reservationProperties; }
		}
		private bool ShouldSerializeReservationProperties() {
			return _reservationProperties.Count != 0;
		}


		/// <summary>
		/// The Gantt data model connected to the adapter.
		/// </summary>
		[Category("Data")]
		[Description("The Gantt data model connected to the adapter.")]
		[DefaultValue((string)null)]
		public IGanttModel GanttModel {
			get { return _model; }
			set { 
				// The handler is removed from the old model before switching, so a disposed former
				// model cannot clear the new one.
				if (_model is IComponent) {
					((IComponent)_model).Disposed -= new EventHandler(this.DetachModel);
				}
				_model = value;
				if (_model is IComponent) {
					((IComponent)_model).Disposed += new EventHandler(this.DetachModel);
				}
			}
		}

		/// <summary>
		/// When a component model is disposed, the adapter drops its reference so Fill and Update
		/// will throw rather than use a disposed model.
		/// </summary>
		private void DetachModel(object sender, EventArgs e) {
			GanttModel = null;
		}
		/// <summary>
		/// Indicates whether activities with a zero duration should be interpreted as milestones.
		/// </summary>
		[Category("Data")]
		[Description("Indicates whether activities with a zero duration should be interpreted as milestones.")]
		[DefaultValue(false)]
		public bool AutoMilestone {
			get { return _autoMilestone; }
			set { _autoMilestone = value; }
		}
#endregion

#region public find methods

		private IActivity FindActivity(string id) {
			// An empty or null ID never reaches the model and always yields null.
			if (id == null || id.Length == 0) {
				return null;
			}
			return _model.FindActivity(id);
		}
		
		private IResource FindResource(string id) {
			if (id == null || id.Length == 0) {
				return null;
			}
			return _model.FindResource(id);
		}

		private IConstraint FindConstraint(string fromId, string toId) {
			if (fromId == null || fromId.Length == 0 || 
				toId == null || toId.Length == 0) {
				return null;
			}
			return _model.FindConstraint(fromId, toId);
		}
		
		private IReservation FindReservation(string activityID, string resourceID) {
			if (activityID == null || activityID.Length == 0 || 
				resourceID == null || resourceID.Length == 0) {
				return null;
			}
			return _model.FindReservation(activityID, resourceID);
		}

		private IActivity FindActivity(DataRow row) {
			return FindActivity (row, DataRowVersion.Current);
		}
		
		private IResource FindResource(DataRow row) {
			return FindResource(row, DataRowVersion.Current);
		}

		private IConstraint FindConstraint(DataRow row) {
			return FindConstraint(row, DataRowVersion.Current);
		}
		
		private IReservation FindReservation(DataRow row) {
			return FindReservation(row, DataRowVersion.Current);
		}
		
		private IActivity FindToActivity(DataRow row) {
			return FindToActivity(row, DataRowVersion.Current);
		}

		private IActivity FindFromActivity(DataRow row) {
			return FindFromActivity(row, DataRowVersion.Current);
		}

		private IActivity FindReservationActivity(DataRow row) {
			return FindReservationActivity(row, DataRowVersion.Current);
		}
		
		private IResource FindReservationResource(DataRow row) {
			return FindReservationResource(row, DataRowVersion.Current);
		}

		private string GetParentActivityID(DataRow row) {
			return GetParentActivityID (row, DataRowVersion.Current);
		}
		
		private string GetParentResourceID(DataRow row) {
			return GetParentResourceID(row, DataRowVersion.Current);
		}
		
		private int GetActivityIndex(DataRow row) {
			return GetActivityIndex(row, DataRowVersion.Current);
		}

		private int GetResourceIndex(DataRow row) {
			return GetResourceIndex(row, DataRowVersion.Current);
		}

		protected virtual void SetValueFromColumn(object obj, PropertyDescriptor pd, object value, DataColumn column) {
			// DBNull from the table becomes null on the object.
			if (value == DBNull.Value) {
				pd.SetValue (obj, null);
				return;
			}
			// The converter is only consulted when the column type cannot be assigned directly to
			// the property type.
			if (!pd.PropertyType.IsAssignableFrom(column.DataType)) {
				if (pd != null) {
					if (pd.Converter != null) {
						if (pd.Converter.CanConvertFrom (column.DataType)) {
							value = pd.Converter.ConvertFrom (value);
						}
					}
				}
			}
			// If conversion did not produce a compatible type, the property is left untouched and
			// no exception is thrown.
			if (value == null || (pd.PropertyType.IsAssignableFrom (value.GetType ()))) {
				pd.SetValue (obj, value);
			}
		}

		/// <summary>
		/// A null value becomes DBNull. A value that is still incompatible after conversion raises
		/// an InvalidCastException.
		/// </summary>
		protected virtual object ConvertValueToColumn (DataColumn column, object value, PropertyDescriptor pd) {
			if (value == null) {
				return DBNull.Value;
			}
			if (!column.DataType.IsAssignableFrom(value.GetType())) {
				if (pd != null) {
					if (pd.Converter != null) {
						if (pd.Converter.CanConvertTo (column.DataType)) {
							value = pd.Converter.ConvertTo (value, column.DataType);
						}
					}
				}
			}
			if (!column.DataType.IsAssignableFrom(value.GetType())) {
				throw new InvalidCastException("DataColumn and Property types differs for column.");
			}
			return value;
		}

		
		/// <summary>
		/// See <see cref="FindActivity(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>An activity for the given row.</returns>
		protected virtual IActivity FindActivity(DataRow row, DataRowVersion version) {
			string activityID = GetActivityID(row,version);
			return FindActivity (activityID);
		}
		/// <summary>
		/// See <see cref="FindResource(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>A resource for the given row.</returns>
		protected virtual IResource FindResource(DataRow row, DataRowVersion version) {
			string resourceID = GetResourceID(row,version);
			return FindResource(resourceID);
		}
		/// <summary>
		/// See <see cref="FindReservation(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>A reservation for the given row.</returns>
		protected virtual IReservation FindReservation(DataRow row, DataRowVersion version) {
			string activityID = GetReservationActivityID(row,version);
			string resourceID = GetReservationResourceID(row,version);
			return FindReservation(activityID,resourceID);
		}
		/// <summary>
		/// See <see cref="FindConstraint(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>A constraint for the given row.</returns>
		protected virtual IConstraint FindConstraint(DataRow row, DataRowVersion version) {
			string fromID = GetConstraintFromActivityID(row,version);
			string toID = GetConstraintToActivityID(row,version);
			return FindConstraint(fromID,toID);
		}
		/// <summary>
		/// See <see cref="FindFromActivity(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>The "from" activity for the given row.</returns>
		protected virtual IActivity FindFromActivity(DataRow row, DataRowVersion version) {
			string fromID = GetConstraintFromActivityID(row, version);
			return FindActivity(fromID);
		}

		/// <summary>
		/// See <see cref="FindToActivity(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>The "to" activity for the given row.</returns>
		protected virtual IActivity FindToActivity(DataRow row, DataRowVersion version) {
			string toID = GetConstraintToActivityID(row, version);
			return FindActivity(toID);
		}
		
		/// <summary>
		/// See <see cref="FindReservationActivity(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>The reserved activity for the given row.</returns>
		protected virtual IActivity FindReservationActivity(DataRow row, DataRowVersion version) {
			string id = GetReservationActivityID(row, version);
			return FindActivity(id);
		}
		/// <summary>
		/// See <see cref="FindReservationResource(DataRow)"/>.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <param name="version">A version for accessing row's data.</param>
		/// <returns>The reserved resource for the given row.</returns>
		protected virtual IResource FindReservationResource(DataRow row, DataRowVersion version) {
			string id = GetReservationResourceID(row, version);
			return FindResource(id);
		}

		/// <summary>
		/// Returns the comparer used to sort activities when updating the Gantt model.
		/// </summary>
		/// <returns>A comparer.</returns>
		protected virtual IComparer GetComparerForActivities() {
			return _activityComparer;
		}
		/// <summary>
		/// Returns the comparer used to sort resources when updating the Gantt model.
		/// </summary>
		/// <returns>A comparer.</returns>
		protected virtual IComparer GetComparerForResources() {
			return _resourceComparer;
		}

#endregion

#region table filling

		private void FillActivities(DataTable table) {
			table.BeginLoadData();
			Dictionary<IActivity,DataRow> htable = new Dictionary<IActivity,DataRow>();
			List<DataRow> toDelete = new List<DataRow>();
			// Rows are only collected during enumeration and deleted afterwards, because deleting
			// an Added row removes it from the Rows collection being enumerated.
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				// A row whose ID matches no activity in the model, including an empty or null ID,
				// is marked for deletion.
				IActivity activity = FindActivity(row);
				if (activity != null) {
					htable[activity] = row;
				} else {
					// No corresponding activity has been found: the row will be deleted
					toDelete.Add (row);
				}
			}
			foreach (DataRow row in toDelete) {
				row.Delete();
			}
			// Fill mirrors the model into the table: rows for vanished items are deleted, matching
			// rows are updated in place, and new items get new rows.
			FillActivities(_model.Activities, table, htable);
			table.EndLoadData();
		}
		private void FillActivities(IActivityCollection activities, DataTable table, Dictionary<IActivity,DataRow> htable) {
			int i=0;
			foreach (IActivity activity in activities) {
				DataRow row;
				if (!htable.TryGetValue (activity, out row)) {
					row = table.NewRow();
				}
				// The index is the position within the item's own sibling collection. The counter
				// restarts at 0 for each child list, so it pairs with the parent ID column rather
				// than being a global order.
				FillActivity (row, activity, i++);
				// A Detached row was just created by NewRow and still has to be attached to the
				// table.
				if (row.RowState == DataRowState.Detached) {
					table.Rows.Add (row);
				} else if (row.RowState == DataRowState.Modified) {
					// Writing identical values still marks a row as Modified, so the row is
					// checked to avoid reporting changes that did not happen.
					CheckModifiedRow(row);
				}
				// Recursion emits each parent before its children, which is depth-first pre-order.
				if (activity.ChildActivities.Count != 0) {
					FillActivities (activity.ChildActivities, table, htable);
				}
			}
		}

		private void FillResources(DataTable table) {
			table.BeginLoadData();
			Dictionary<IResource,DataRow> htable = new Dictionary<IResource,DataRow>();
			List<DataRow> toDelete = new List<DataRow>();
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IResource resource = FindResource (row);
				if (resource != null) {
					htable[resource] = row;
				} else {
					// No corresponding resource has been found: the row will be deleted
					toDelete.Add (row);
				}
			}
			foreach (DataRow row in toDelete) {
				row.Delete();
			}
			FillResources(_model.Resources, table, htable);
			table.EndLoadData();
		}
		private void FillResources(IResourceCollection resources, DataTable table, Dictionary<IResource,DataRow> htable) {
			int i=0;
			foreach (IResource resource in resources) {
				DataRow row;
				if (!htable.TryGetValue (resource, out row)) {
					row = table.NewRow();
				}
				FillResource (row, resource, i++);
				if (row.RowState == DataRowState.Detached) {
					table.Rows.Add (row);
				} else if (row.RowState == DataRowState.Modified) {
					CheckModifiedRow(row);
				}
				if (resource.ChildResources.Count != 0) {
					FillResources (resource.ChildResources, table, htable);
				}
			}
		}

		private void FillConstraints(DataTable table) {
			table.BeginLoadData();
			Dictionary<IConstraint,DataRow> htable = new Dictionary<IConstraint,DataRow>();
			List<DataRow> toDelete = new List<DataRow>();
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IConstraint constraint = FindConstraint (row);
				if (constraint != null) {
					htable[constraint] = row;
				} else {
					// No corresponding constraint has been found: the row will be deleted
					toDelete.Add (row);
				}
			}
			foreach (DataRow row in toDelete) {
				row.Delete();
			}
			FillConstraints(_model.Constraints, table, htable);
			table.EndLoadData();
		}
		private void FillConstraints(IConstraintCollection constraints, DataTable table, Dictionary<IConstraint,DataRow> htable) {
			foreach (IConstraint constraint in constraints) {
				DataRow row;
				if (!htable.TryGetValue (constraint, out row)) {
					row = table.NewRow();
				}
				FillConstraint (row, constraint);
				if (row.RowState == DataRowState.Detached) {
					table.Rows.Add (row);
				} else if (row.RowState == DataRowState.Modified) {
					CheckModifiedRow(row);
				}
			}
		}

		private void FillReservations(DataTable table) {
			table.BeginLoadData();
			Dictionary<IReservation,DataRow> htable = new Dictionary<IReservation,DataRow>();
			List<DataRow> toDelete = new List<DataRow>();
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IReservation reservation = FindReservation (row);
				if (reservation != null) {
					htable[reservation] = row;
				} else {
					// No corresponding reservation has been found: the row will be deleted
					toDelete.Add (row);
				}
			}
			foreach (DataRow row in toDelete) {
				row.Delete();
			}
			FillReservations(_model.Reservations, table, htable);
			table.EndLoadData();
		}

		private void FillReservations(IReservationCollection reservations, DataTable table, Dictionary<IReservation,DataRow> htable) {
			foreach (IReservation reservation in reservations) {
				DataRow row;
				if (!htable.TryGetValue (reservation, out row)) {
					row = table.NewRow();
				}
				FillReservation (row, reservation);
				if (row.RowState == DataRowState.Detached) {
					table.Rows.Add (row);
				} else if (row.RowState == DataRowState.Modified) {
					CheckModifiedRow(row);
				}
			}
		}

		/// <summary>
		/// Fills the given dataset.
		/// Basically, it fills a dataset with the activities and the assignments of the Gantt model.
		/// </summary>
		public void Fill(DataSet dataset) {
			// Fill and Update both require a model. Each table whose name is not found in the
			// dataset is skipped.
			if (_model == null) {
				throw new NullReferenceException("GanttModelAdapter.Fill: GanttModel cannot be null !");
			}
			DataTable table = GetTableForActivities(dataset);
			if (table != null) { 
				FillActivities(table);
			}
			table = GetTableForResources(dataset);
			if (table != null) { 
				FillResources(table);
			}
			table = GetTableForConstraints(dataset);
			if (table != null) { 
				FillConstraints(table);
			}
			table = GetTableForReservations(dataset);
			if (table != null) {
				FillReservations (table);
			}
		}

#endregion

#region dataset update

		private void UpdateActivities(DataTable table) {
			// The model's activity list is rebuilt entirely from the table. Activities that have
			// no row are lost, and every row that is not deleted produces a new activity.
			_model.Activities.Clear ();
			ArrayList rows = new ArrayList();
			Dictionary<string,IActivity> htable = new Dictionary<string,IActivity>();
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IActivity activity = _model.NewActivity ();
				UpdateActivity (activity, row);
				rows.Add (new DictionaryEntry(row, activity));
				// Activities without an ID get no entry here, so nothing can name them as a
				// parent. When IDs repeat, the last row wins.
				if (activity.ID != null && activity.ID.Length != 0) {
					htable[activity.ID] = activity;
				}
			}
			IComparer comparer = GetComparerForActivities ();
			if (comparer != null) {
				// Rows are inserted in ascending index order so that each Insert lands at the
				// intended position. Rows without an index sort to the end. ArrayList.Sort is not
				// stable, so rows with equal indices may come out in any order.
				rows.Sort (comparer);
			}
			
			// This second pass runs only after every activity has been created and registered by
			// ID, so a child row can find its parent even when it appears before the parent in the
			// table.
			foreach (DictionaryEntry entry in rows) {
				DataRow row = (DataRow)entry.Key;
				IActivity activity = (IActivity)entry.Value;
				IActivity parent = null;
				string parentID = GetParentActivityID(row);
				if (parentID != null && parentID.Length != 0) {
					// If the parent ID matches no row, parent stays null and the activity goes to
					// the top level instead of being dropped.
					htable.TryGetValue (parentID, out parent);
				}				
				IActivityCollection activities = parent != null ? parent.ChildActivities : _model.Activities;
				int index = GetActivityIndex (row);
				// A stored index of -1 means the row has no usable index, so the item is appended.
				// Otherwise the index is capped at the current count, so a gap never causes an
				// out-of-range insert. For example, index 5 into a collection holding 3 items
				// inserts at position 3.
				index = index == -1 ? activities.Count : Math.Min (index, activities.Count);
				activities.Insert (index, activity);
			}
		}

		private void UpdateResources(DataTable table) {
			_model.Resources.Clear ();
			ArrayList rows = new ArrayList();
			Dictionary<string,IResource> htable = new Dictionary<string,IResource>();
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IResource resource = _model.NewResource ();
				UpdateResource (resource, row);
				rows.Add (new DictionaryEntry(row, resource));
				if (resource.ID != null && resource.ID.Length != 0) {
					htable[resource.ID] = resource;
				}
			}
			IComparer comparer = GetComparerForResources ();
			if (comparer != null) {
				rows.Sort (comparer);
			}
			foreach (DictionaryEntry entry in rows) {
				DataRow row = (DataRow)entry.Key;
				IResource resource = (IResource)entry.Value;
				IResource parent = null;
				string parentID = GetParentResourceID(row);
				if (parentID != null && parentID.Length != 0) {
					htable.TryGetValue (parentID, out parent);
				}				
				IResourceCollection resources = parent != null ? parent.ChildResources : _model.Resources;
				int index = GetResourceIndex (row);
				index = index == -1 ? resources.Count : Math.Min (index, resources.Count);
				resources.Insert (index, resource);
			}
		}
		
		private void UpdateConstraints(DataTable table) {
			_model.Constraints.Clear ();
			List<IConstraint> constraints = new List<IConstraint>();
			foreach(DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IActivity from = FindFromActivity(row);
				IActivity to = FindToActivity(row);
				// Rows whose from or to activity cannot be resolved are skipped silently. New
				// links start as EndToStart, and mapped columns may then overwrite properties.
				if (from != null && to != null) {
					IConstraint constraint = _model.NewConstraint (from, to, ConstraintType.EndToStart);
					UpdateConstraint (constraint, row);
					constraints.Add (constraint);
				}
			}
			// Constraints are gathered first and added in one AddRange call, after Clear.
			_model.Constraints.AddRange (constraints.ToArray());
		}

		private void UpdateReservations(DataTable table) {
			_model.Reservations.Clear ();
			List<IReservation> reservations = new List<IReservation>();
			foreach(DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted) {
					continue;
				}
				IActivity activity = FindReservationActivity(row);
				IResource resource = FindReservationResource(row);
				// Rows that reference an unknown activity or resource are skipped silently.
				if (activity != null && resource != null) {
					IReservation reservation = _model.NewReservation (activity, resource);
					UpdateReservation (reservation, row);
					reservations.Add (reservation);
				}
			}
			_model.Reservations.AddRange (reservations.ToArray());
		}
		
		public void Update(DataSet dataset) {
			if (_model == null) {
				throw new NullReferenceException("GanttModelAdapter.Update : GanttModel cannot be null !");
			}
			// EndUpdate sits in finally so the model always leaves update mode, even when a
			// mandatory column or property throws midway.
			_model.BeginUpdate();
			try {
				// Activities and resources are rebuilt before constraints and reservations,
				// because those later steps resolve their endpoints by ID against the freshly
				// rebuilt model.
				DataTable table = GetTableForActivities(dataset);
				if (table != null) { 
					UpdateActivities(table);
				}
				table = GetTableForResources(dataset);
				if (table != null) {
					UpdateResources(table);
				}
				table = GetTableForConstraints(dataset);
				if (table != null) {
					UpdateConstraints(table);
				}
				table = GetTableForReservations(dataset);
				if (table != null) {
					UpdateReservations (table);
				}
			} finally {
				_model.EndUpdate();
			}
		}

#endregion

#region data accessors

		/// <summary>
		/// DBNull converts to an empty string here, which the Find methods then treat as "no ID".
		/// </summary>
		private string GetDataRowString (DataRow row, DataColumn column, DataRowVersion version) {
			object id = row[column,version];
			if (id == null) {
				return null;
			}
			return id.ToString ();
		}
		
		/// <summary>
		/// Detects any modified row that in fact has the same value as the original one.
		/// </summary>
		/// <param name="row">A DataRow.</param>
		/// <remarks>If the DataRow instance represents a row with a modified state but with
		/// the same value as the original one, then the row's state is set to unchanged.
		/// </remarks>
		internal static void CheckModifiedRow (DataRow row) {
			bool modified = false;
			foreach (DataColumn column in row.Table.Columns) {
				// A row without an Original version, such as a newly added row, counts as
				// modified. The loop stops at the first column that differs.
				object orignalValue = row.HasVersion(DataRowVersion.Original) ? row[column,DataRowVersion.Original] : null;
				if (orignalValue == null || !orignalValue.Equals (row[column])) {
					modified = true;
					break;
				}
			}
			if (!modified) {
				// AcceptChanges resets the row to Unchanged, so a later DataAdapter update does
				// not send it.
				row.AcceptChanges ();
			}
		}

		/// <summary>
		/// Set a property value from a column value.
		/// </summary>
		/// <param name="obj">The object to set a value.</param>
		/// <param name="propertyName">The property name of the object.</param>
		/// <param name="row">The row to get the value from.</param>
		/// <param name="columnName">The column in the row to get the value from.</param>
		private void SetPropertyValue(object obj, string propertyName, DataRow row, string columnName) {
			SetPropertyValue (obj, propertyName, row, columnName, false);
		}
		
		
		/// <summary>
		/// With mandatory false, a missing column, a missing property or a failing conversion is
		/// silently ignored. With mandatory true, each of these throws.
		/// </summary>
		private void SetPropertyValue(object obj, string propertyName, DataRow row, string columnName, bool mandatory) {
			DataColumn  column = row.Table.Columns[columnName];
			if (column == null) {
				if (mandatory) {
					throw new ArgumentException ("Column " + columnName + " not found !");
				} else {
					return;
				}
			}
			PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[propertyName];
			if (pd == null) {
				if (mandatory) {
					throw new MissingMemberException ("Property " + propertyName + " not found !");
				} else {
					return;
				}
			}
			object value = row[column];
			try {
				SetValueFromColumn (obj,pd,value,column);
			} catch (Exception) {
				if (mandatory) {
					throw;
				}
			}
		}

		/// <summary>
		/// This overload passes no PropertyDescriptor, so no TypeConverter is available. A value
		/// whose type does not already fit the column throws, and the exception is rethrown only
		/// when mandatory is true.
		/// </summary>
		private void SetColumnValue(DataRow row, string columnName, object value, bool mandatory) {
			DataColumn column = row.Table.Columns[columnName];
			if (column != null) {
				try {
					row[column] = ConvertValueToColumn (column, value, null);
				} catch (Exception) {
					if (mandatory) {
						throw;
					}
				}
			} else if (mandatory) {
				throw new ArgumentException ("Column " + columnName + " not found !");
			}
		}

		private void SetColumnValue(DataRow row, string columnName, object value) {
			SetColumnValue (row,columnName,value,false);
		}
		
		/// <summary>
		/// A missing column or property throws even though conversion failures below are swallowed.
		/// A misnamed mapping therefore fails loudly, while a type mismatch leaves the cell
		/// unchanged.
		/// </summary>
		private void SetColumnValue(DataRow row, string columnName, object obj, string property) {
			DataColumn column = row.Table.Columns[columnName];
			if (column == null) {
				throw new ArgumentException ("Column " + columnName + " not found !");
			}
			PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[property];
			if (pd == null) {
				throw new MissingMemberException ("Property " + property + " not found !");
			}
			object value = pd.GetValue (obj);
			try {
				row[column] = ConvertValueToColumn (column, value, pd);
			} catch (Exception) {}
		}


		/// <summary>
		/// Returns the activity ID for the given row.
		/// </summary>
		protected virtual string GetActivityID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ActivityIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ActivityIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the resource ID for the given row.
		/// </summary>
		protected virtual string GetResourceID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ResourceIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ResourceIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the activity ID for the given row.
		/// </summary>
		protected virtual string GetReservationActivityID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ReservationActivityIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ReservationActivityIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the resource ID for the given row.
		/// </summary>
		protected virtual string GetReservationResourceID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ReservationResourceIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ReservationResourceIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the "from" activity ID for the given row.
		/// </summary>
		protected virtual string GetConstraintFromActivityID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ConstraintFromActivityIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ConstraintFromActivityIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the "to" activity ID for the given row.
		/// </summary>
		protected virtual string GetConstraintToActivityID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ConstraintToActivityIDColumnName];
			if (column == null) {
				throw new ArgumentException("Column " + ConstraintToActivityIDColumnName + " not found !");
			}
			return GetDataRowString (row, column, version);
		}
		
		/// <summary>
		/// Returns the parent activity ID for the given row.
		/// </summary>
		protected virtual string GetParentActivityID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ActivityParentIDColumnName];
			if (column == null) {
				// Without a parent column every row reads as top-level, because an empty ID means
				// no parent.
				return String.Empty;
			}
			return GetDataRowString (row, column, version);
		}

		/// <summary>
		/// Returns the parent resource ID for the given row.
		/// </summary>
		protected virtual string GetParentResourceID(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ResourceParentIDColumnName];
			if (column == null) {
				return String.Empty;
			}
			return GetDataRowString (row, column, version);
		}

		protected virtual int GetActivityIndex(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ActivityIndexColumnName];
			if (column == null) {
				// -1 is the "no index" marker used by UpdateActivities and the comparer.
				return -1;
			}
			if (row.IsNull (column, version)) {
				return -1;
			}
			// The cast requires the index column to hold Int32 values. Any other column type
			// throws here.
			return (int)row[column, version];
		}

		protected virtual int GetResourceIndex(DataRow row, DataRowVersion version) {
			DataColumn column = row.Table.Columns[ResourceIndexColumnName];
			if (column == null) {
				return -1;
			}
			if (row.IsNull (column, version)) {
				return -1;
			}
			return (int)row[column, version];
		}
		
		/// <summary>
		/// Returns the data table for activities in the given data set.
		/// By default it returns the table whose name equals <see cref="ActivitiesTableName"/>.
		/// </summary>
		/// <param name="dataset">A data set.</param>
		/// <returns>The table to be used to store Gantt model activities.</returns>
		protected virtual DataTable GetTableForActivities(DataSet dataset) {
			// DataSet.Tables returns null for an unknown name, which callers treat as "not
			// mapped".
			return dataset.Tables[ActivitiesTableName];
		}
		/// <summary>
		/// Returns the data table for resources in the given data set.
		/// By default it returns the table whose name equals <see cref="ResourcesTableName"/>.
		/// </summary>
		/// <param name="dataset">A data set.</param>
		/// <returns>The table to be used to store Gantt model resources.</returns>
		protected virtual DataTable GetTableForResources(DataSet dataset) {
			return dataset.Tables[ResourcesTableName];
		}
		/// <summary>
		/// Returns the data table for constraints in the given data set.
		/// By default it returns the table whose name equals <see cref="ConstraintsTableName"/>.
		/// </summary>
		/// <param name="dataset">A data set.</param>
		/// <returns>The table to be used to store Gantt model constraints.</returns>
		protected virtual DataTable GetTableForConstraints(DataSet dataset) {
			return dataset.Tables[ConstraintsTableName];
		}
		/// <summary>
		/// Returns the data table for reservations in the given data set.
		/// By default it returns the table whose name equals <see cref="ReservationsTableName"/>.
		/// </summary>
		/// <param name="dataset">A data set.</param>
		/// <returns>The table to be used to store Gantt model reservations.</returns>
		protected virtual DataTable GetTableForReservations(DataSet dataset) {
			return dataset.Tables[ReservationsTableName];
		}
		/// <summary>
		/// Copies properties from an activity to a row.
		/// </summary>
		/// <param name="row">The data row in which to store the activity data.</param>
		/// <param name="activity">An activity.</param>
		/// <param name="index">The index of the activity.</param>
		protected virtual void FillActivity(DataRow row, IActivity activity, int index) {
			// Only the ID is mandatory. The index and parent columns are written only when they
			// exist in the table.
			SetColumnValue(row,ActivityIDColumnName, activity.ID, true);
			SetColumnValue(row,ActivityIndexColumnName, index);
			// Top-level activities store an empty parent ID, which the update path reads back as
			// "no parent".
			string parentID = activity.Parent != null ? activity.Parent.ID : "";
			SetColumnValue(row,ActivityParentIDColumnName, parentID);
			// Each mapping copies one property into one column, converted by the property's
			// TypeConverter when the types differ.
			foreach (ColumnMapping cm in _activityProperties) {
				SetColumnValue (row, cm.ColumnName, activity, cm.PropertyName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, activity);
			// RowFilled fires after all mapped columns are written, so handlers see and can adjust
			// the final row content.
			OnRowFilled (args);
		}

		/// <summary>
		/// Copies properties from a resource to a row.
		/// </summary>
		/// <param name="row">The data row in which to store the resource data.</param>
		/// <param name="resource">A resource.</param>
		protected virtual void FillResource(DataRow row, IResource resource, int index) {
			SetColumnValue(row,ResourceIDColumnName, resource.ID, true);
			SetColumnValue(row,ResourceIndexColumnName, index);
			string parentID = resource.Parent != null ? resource.Parent.ID : "";
			SetColumnValue(row,ResourceParentIDColumnName, parentID);
			foreach (ColumnMapping cm in _resourceProperties) {
				SetColumnValue (row, cm.ColumnName, resource, cm.PropertyName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, resource);
			OnRowFilled (args);
		}

		/// <summary>
		/// Copies properties from a constraint to a row.
		/// </summary>
		/// <param name="row">The data row in which to store the constraint data.</param>
		/// <param name="constraint">A constraint.</param>
		protected virtual void FillConstraint(DataRow row, IConstraint constraint) {
			// Both endpoint IDs are mandatory because the update path recreates the link from
			// them.
			SetColumnValue(row,ConstraintFromActivityIDColumnName, constraint.FromActivity.ID, true);
			SetColumnValue(row,ConstraintToActivityIDColumnName, constraint.ToActivity.ID, true);
			foreach (ColumnMapping cm in _constraintProperties) {
				SetColumnValue (row, cm.ColumnName, constraint, cm.PropertyName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, constraint);
			OnRowFilled (args);
		}

		/// <summary>
		/// Copies properties from a reservation to a row.
		/// </summary>
		/// <param name="row">The data row in which to store the reservation data.</param>
		/// <param name="reservation">A reservation.</param>
		protected virtual void FillReservation(DataRow row, IReservation reservation) {
			SetColumnValue(row,ReservationActivityIDColumnName, reservation.Activity.ID, true);
			SetColumnValue(row,ReservationResourceIDColumnName, reservation.Resource.ID, true);
			foreach (ColumnMapping cm in _reservationProperties) {
				SetColumnValue(row, cm.ColumnName, reservation, cm.PropertyName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, reservation);
			OnRowFilled (args);
		}



		/// <summary>
		/// Copies properties from a row to an activity.
		/// </summary>
		/// <param name="activity">An activity.</param>
		/// <param name="row">The data row in which activity data are stored.</param>
		protected virtual void UpdateActivity(IActivity activity, DataRow row) {
			// The ID is mandatory because hierarchy, constraints and reservations all resolve
			// activities by it.
			SetPropertyValue(activity,"ID", row, ActivityIDColumnName, true);
			foreach (ColumnMapping cm in _activityProperties) {
				SetPropertyValue(activity,cm.PropertyName, row, cm.ColumnName);
			}
			// This runs after the mapped properties are copied, so Duration reflects the row's
			// values. When AutoMilestone is false, the Milestone property is left as mapped.
			if (AutoMilestone) {
				activity.Milestone = activity.Duration.Ticks == 0;
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, activity);
			// RowUpdated fires before the activity is inserted into the model, so the activity has
			// no parent yet at this point.
			OnRowUpdated (args);
		}

		/// <summary>
		/// Copies properties from a row to a resource.
		/// </summary>
		/// <param name="resource">A resource.</param>
		/// <param name="row">The data row in which resource data are stored.</param>
		protected virtual void UpdateResource(IResource resource, DataRow row) {
			SetPropertyValue(resource,"ID",row, ResourceIDColumnName, true);
			foreach (ColumnMapping cm in _resourceProperties) {
				SetPropertyValue(resource,cm.PropertyName,row, cm.ColumnName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, resource);
			OnRowUpdated (args);
		}

		/// <summary>
		/// Copies properties from a row to a constraint.
		/// </summary>
		/// <param name="constraint">A constraint.</param>
		/// <param name="row">The data row in which constraint data are stored.</param>
		protected virtual void UpdateConstraint(IConstraint constraint, DataRow row) {
			foreach (ColumnMapping cm in _constraintProperties) {
				SetPropertyValue(constraint,cm.PropertyName,row, cm.ColumnName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, constraint);
			OnRowUpdated (args);
		}

		/// <summary>
		/// Copies properties from a row to a reservation.
		/// </summary>
		/// <param name="reservation">A reservation.</param>
		/// <param name="row">The data row in which reservation data are stored.</param>
		protected virtual void UpdateReservation(IReservation reservation, DataRow row) {
			foreach (ColumnMapping cm in _reservationProperties) {
				SetPropertyValue(reservation,cm.PropertyName,row, cm.ColumnName);
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs (row, reservation);
			OnRowUpdated (args);
		}
#endregion

#region index comparers
		/// <summary>
		/// Abstract class for comparing activities and resources with the 
		/// index stored in their table.
		/// </summary>
		private abstract class IndexInParentComparer : IComparer {
			protected GenericGanttModelAdapter _adapter;
			/// <summary>
			/// Subclasses choose the index column. Rows read through the adapter's virtual index
			/// getters, so overrides affect sorting too.
			/// </summary>
			protected abstract int GetIndex (DataRow row);
			public IndexInParentComparer(GenericGanttModelAdapter adapter) {
				_adapter = adapter;
			}
			public int Compare(object o1, object o2) {
				// Items being sorted are DictionaryEntry pairs whose key is the DataRow, as built
				// by UpdateActivities and UpdateResources.
				DataRow r1 = ((DictionaryEntry)o1).Key as DataRow;
				DataRow r2 = ((DictionaryEntry)o2).Key as DataRow;
				int i1 = GetIndex (r1);
				int i2 = GetIndex (r2);
				// If row is not indexed, put it last.
				if (i1 < 0) {
					// A negative index means "not indexed". Mapping it to int.MaxValue orders such
					// rows after every indexed row. For example, indices 2, -1, 0 sort as 0, 2,
					// -1.
					i1 = int.MaxValue;
				}
				if (i2 < 0) {
					i2 = int.MaxValue;
				}
				return i1.CompareTo (i2);
			}
		}

		private class ActivityIndexComparer : IndexInParentComparer {
			public ActivityIndexComparer(GenericGanttModelAdapter adapter) : base (adapter) {}
			protected override int GetIndex(DataRow row) {
				return _adapter.GetActivityIndex (row);
			}
		}

		private class ResourceIndexComparer : IndexInParentComparer {
			public ResourceIndexComparer(GenericGanttModelAdapter adapter) : base (adapter) {}
			protected override int GetIndex(DataRow row) {
				return _adapter.GetResourceIndex (row);
			}
		}
#endregion
	}

}
