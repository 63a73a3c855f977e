using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using PrineNex.Common.Internal.Collections;

namespace PrineNex.Common.Gantt.Data {

	/// <summary>
	/// Abstract base class for <see cref="BaseActivity"/>, <see cref="BaseResource"/>, <see cref="BaseConstraint"/> 
	/// and <see cref="BaseReservation"/> classes.
	/// </summary>
	/// <remarks>
	/// <para>	  
	/// This class is provided as a convenient starting point for defining your own activity, resource, constraint and reservation classes.
	/// </para>
	/// </remarks>
	public abstract class BaseGanttModel : MarshalByValueComponent, IGanttModel, ISupportInitialize, IPropertyDescriptorProvider {

		/// <summary>
		/// Occurs when activities are changing in the Gantt model.
		/// </summary>
		[Category("Activities")]
		[Description("Occurs when activities are changing in the Gantt model.")]
		public event ActivitiesChangeEventHandler ActivitiesChanging;

		/// <summary>
		/// Occurs when activities have changed in the Gantt model.
		/// </summary>
		[Category("Activities")]
		[Description("Occurs when activities have changed in the Gantt model.")]
		public event ActivitiesChangeEventHandler ActivitiesChanged;

		/// <summary>
		/// Occurs when resources are changing in the Gantt model.
		/// </summary>
		[Category("Resources")]
		[Description("Occurs when resources are changing in the Gantt model.")]
		public event ResourcesChangeEventHandler ResourcesChanging;

		/// <summary>
		/// Occurs when resources have changed in the Gantt model.
		/// </summary>
		[Category("Resources")]
		[Description("Occurs when resources have changed in the Gantt model.")]
		public event ResourcesChangeEventHandler ResourcesChanged;

		/// <summary>
		/// Occurs when constraints are changing in the Gantt model.
		/// </summary>
		[Category("Constraints")]
		[Description("Occurs when constraints are changing in the Gantt model.")]
		public event ConstraintsChangeEventHandler ConstraintsChanging;

		/// <summary>
		/// Occurs when constraints have changed in the Gantt model.
		/// </summary> 
		[Category("Constraints")]
		[Description("Occurs when constraints have changed in the Gantt model.")]
		public event ConstraintsChangeEventHandler ConstraintsChanged;

		/// <summary>
		/// Occurs when reservations are changing in the Gantt model.
		/// </summary>
		[Category("Reservations")]
		[Description("Occurs when reservations are changing in the Gantt model.")]
		public event ReservationsChangeEventHandler ReservationsChanging;

		/// <summary>
		/// Occurs when reservations have changed in the Gantt model.
		/// </summary>
		[Category("Reservations")]
		[Description("Occurs when reservations have changed in the Gantt model.")]
		public event ReservationsChangeEventHandler ReservationsChanged;

		//----------------------
		// Activity custom properties
		//----------------------
		private CustomPropertyDescriptorCollection _activityProperties;
		// Activities
		private BaseActivityCollection _activities;
		// Prefix and next available ID for identification generation.
		private long _nextActivityID;
		// Managed IDs
		private Hashtable _activityIDs = new Hashtable();	
		// Prefix used for identification generation.
		private string _activityPrefix = "A";

		//----------------------
		// Resource custom properties
		//----------------------
		private CustomPropertyDescriptorCollection _resourceProperties;
		// Resources
		private BaseResourceCollection _resources;
		// Prefix and next available ID for identification generation.
		private long _nextResourceID;
		// Managed IDs
		private Hashtable _resourceIDs = new Hashtable();
		// Prefix used for identification generation.
		private string _resourcePrefix = "R";

		//----------------------
		// Constraint custom properties
		//----------------------
		private CustomPropertyDescriptorCollection _constraintProperties;
		// Constraints
		private BaseConstraintCollection _constraints;		
		// Ensure constraints
		private bool _ensureValidConstraints = true;

		//----------------------
		// Reservation custom properties
		//----------------------
		private CustomPropertyDescriptorCollection _reservationProperties;
		// Reservations
		private BaseReservationCollection _reservations;
		
		//----------------------
		// Update handling 
		//----------------------
		private int _updating;
		
		/// <summary>
		/// Constructs a new empty BaseGanttModel.
		/// </summary>
		protected BaseGanttModel() {			
			// Activities
			_activities = new BaseActivityCollection(this);
			// Each property collection is keyed to the concrete base type. Changes to it raise a
			// general Changed event so views refresh their columns.
			_activityProperties = new CustomPropertyDescriptorCollection(typeof(BaseActivity));
			_activityProperties.CollectionChanged += new EventHandler(ActivityPropertyChanged);			
			// Resources
			_resources = new BaseResourceCollection(this);
			_resourceProperties = new CustomPropertyDescriptorCollection(typeof(BaseResource));
			_resourceProperties.CollectionChanged += new EventHandler(ResourcePropertyChanged);			
			// Constraints
			_constraints = new BaseConstraintCollection(this);
			_constraintProperties = new CustomPropertyDescriptorCollection(typeof(BaseConstraint));
			_constraintProperties.CollectionChanged += new EventHandler(ConstraintPropertyChanged);		
			// Reservations
			_reservations = new BaseReservationCollection(this);
			_reservationProperties = new CustomPropertyDescriptorCollection(typeof(BaseReservation));
			_reservationProperties.CollectionChanged += new EventHandler(ReservationPropertyChanged);					
		}
		
		//=========================
		// Model Properties
		//=========================

		/// <summary>
		/// Indicates whether the model maintains valid constraints between activities.
		/// </summary>
		[GanttProperty(false)]
		[DefaultValue(true)]
		[Description("Indicates whether the model maintains valid constraints between activities.")]
		public bool EnsureValidConstraints {
			get { 
				return _ensureValidConstraints; 
			}
			set {
				// Turning validation back on rechecks the whole graph, since cycles may have been
				// added while it was off. If one is found, the exception is thrown but the flag
				// stays on.
				if (_ensureValidConstraints != value) {
					_ensureValidConstraints = value;
					if (value) {
						CheckCyclicConstraints();
					}
				}
			}
		}

		/// <summary>
		/// Gets/Sets the associated container (normally a design-time environment).
		/// </summary>
		[GanttProperty(false)]
		public override ISite Site {
			get {
				return base.Site;
			}
			set {
				base.Site = value;
			}
		}

		/// <summary>
		/// Gets/sets the prefix used to auto-generate activity IDs.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("A")]
		[GanttProperty(false)]
		public string ActivityPrefix {
			get { return _activityPrefix; }
			set {
				if (value == null)
                    value = "A";
				_activityPrefix = value;
			}
		}

		/// <summary>
		/// Gets/sets the prefix used to auto-generate resource IDs.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("R")]
		[GanttProperty(false)]
		public string ResourcePrefix {
			get { return _resourcePrefix; }
			set {
				if (value == null)
					value = "R";
				_resourcePrefix = value;
			}
		}		

		//=========================
		// Activities/Resources/Constraints Properties
		//=========================

		/// <summary>
		/// Gets a collection of activities in the model.
		/// </summary>
		/// <remarks>
		/// All activities within the model can be removed or rearranged.
		/// </remarks>
		[Browsable(false)]
		[ReadOnly(true)]
		public IActivityCollection Activities {
			get {
				return _activities;
			}
		}

		/// <summary>
		/// Gets a read only enumerable of all the activities in the model or its child activities.		
		/// </summary>		
		[Browsable(false)]
		[ReadOnly(true)]
		public IEnumerable<IActivity> AllActivities {
			get {
				return new InternalEnumerable<IActivity>(new GanttModelUtil.ActivitiesEnumerator(this));
			}
		}		
		
		/// <summary>
		/// Gets a collection of resources in the model.
		/// </summary>
		/// <remarks>
		/// All resources within the model can be removed or rearranged.
		/// </remarks>
		[Browsable(false)]
		[ReadOnly(true)]
		public IResourceCollection Resources {
			get {
				return _resources;
			}
		}

		/// <summary>
		/// Gets a read only enumerable of all the resources in the model or its child resources.	
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public IEnumerable<IResource> AllResources {
			get {
				return new InternalEnumerable<IResource>(new GanttModelUtil.ResourcesEnumerator(this));
			}
		}		
		
		/// <summary>
		/// Gets a collection of constraints in the model.
		/// </summary>
		/// <remarks>
		/// All constraints within the model can be removed or rearranged.
		/// </remarks>
		[Browsable(false)]
		[ReadOnly(true)]
		public IConstraintCollection Constraints {
			get {
				return _constraints;
			}
		}

		/// <summary>
		/// Gets a collection of all the reservations in the model.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public IReservationCollection Reservations {
			get {
				return _reservations;
			}
		}

		/// <summary>
		/// Gets the collection of custom activity properties.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Data.Design.BaseActivityPropertyDescriptorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Custom Properties")]
		[Description("The list of custom activity properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomPropertyDescriptorCollection CustomActivityProperties {
			get { return _activityProperties; }
		}

		// Not public to avoid compilation problems with C#
		private bool ShouldSerializeCustomActivityProperties() {
			return (CustomActivityProperties.Count != 0);
		}
		
		// Not public to avoid compilation problems with C#
		private void ResetCustomActivityProperties() {
			CustomActivityProperties.Clear();
		}
		
		/// <summary>
		/// Gets the collection of custom resource properties.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Data.Design.BaseResourcePropertyDescriptorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Custom Properties")]
		[Description("The list of custom resource properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomPropertyDescriptorCollection CustomResourceProperties {
			get { return _resourceProperties; }
		}

		// Not public to avoid compilation problems with C#
		private bool ShouldSerializeCustomResourceProperties() {
			return (CustomResourceProperties.Count != 0);
		}
		
		// Not public to avoid compilation problems with C#
		private void ResetCustomResourceProperties() {
			CustomResourceProperties.Clear();
		}
		
		/// <summary>
		/// Gets the collection of custom constraint properties.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Data.Design.BaseConstraintPropertyDescriptorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Custom Properties")]
		[Description("The list of custom constraint properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomPropertyDescriptorCollection CustomConstraintProperties {
			get { return _constraintProperties; }
		}
		
		// Not public to avoid compilation problems with C#
		private bool ShouldSerializeCustomConstraintProperties() {
			return (CustomConstraintProperties.Count != 0);
		}
		
		// Not public to avoid compilation problems with C#
		private void ResetCustomConstraintProperties() {
			CustomConstraintProperties.Clear();
		}
		
		/// <summary>
		/// Gets the collection of custom reservation properties.
		/// </summary>
		[Editor("PrineNex.Common.Gantt.Data.Design.BaseReservationPropertyDescriptorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Custom Properties")]
		[Description("The list of custom reservation properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomPropertyDescriptorCollection CustomReservationProperties {
			get { return _reservationProperties; }
		}
		
		// Not public to avoid compilation problems with C#
		private bool ShouldSerializeCustomReservationProperties() {
			return (CustomReservationProperties.Count != 0);
		}
		
		// Not public to avoid compilation problems with C#
		private void ResetCustomReservationProperties() {
			CustomReservationProperties.Clear();
		}
		
		//=========================
		// Activity/Resource/Constraint/Reservation Creation
		//=========================

		/// <summary>
		/// Returns a new Activity for this model.
		/// </summary>
		public abstract IActivity NewActivity();

		/// <summary>
		/// Returns a new Resource for this model.
		/// </summary>
		public abstract IResource NewResource();

		/// <summary>
		/// Returns a new Constraint for this model.
		/// </summary>
		/// <remarks>
		/// The Constraint's source is the first argument and its destination is the second argument.
		/// </remarks>
		public abstract IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type);

		/// <summary>
		/// Returns a new Reservation for this model.
		/// </summary>
		/// <remarks>
		/// The Reservation's activity is the first argument and its resource is the second argument.
		/// </remarks>
		public abstract IReservation NewReservation(IActivity activity, IResource resource);
		
		//=========================
		// Activity/Resource ID Generation
		//=========================

		//  Generates a new, unique ID for an activity.
		private string NextActivityID() {
			// The counter is never reset or lowered, so generated IDs keep growing even after
			// deletions.
			long n = _nextActivityID++;
			return _activityPrefix + n.ToString();
		}

		//  Generates a new, unique ID for a resource.
		private string NextResourceID() {
			long n = _nextResourceID++;
			return _resourcePrefix + n.ToString();
		}

		/// <summary>
		/// The counter may hit IDs set by hand, so it advances until a free one is found. If the
		/// prefix is "A" and A0 and A1 are taken, the result is A2 and the counter ends at 3.
		/// </summary>
		private string GetNextAvailableActivityID() {
			string id;
			do {
				id = NextActivityID();
			} while (FindActivity(id) != null);
			return id;
		}

		private string GetNextAvailableResourceID() {
			string id;
			do {
				id = NextResourceID();
			} while (FindResource(id) != null);
			return id;
		}

		//=========================
		// Move Activities/Resources/Constraints Accross Model Instances
		//=========================

		/// <summary>
		/// Imports an orphan activity (and all its child activities) into the model.
		/// </summary>
		/// <param name="activity">The activity to import.</param>
		/// <exception cref="ArgumentException">If the activity is null or already in a model.</exception>
		public void ImportActivity(BaseActivity activity) {
			if (activity == null) {
				throw new ArgumentException("activity must not be null");
			}
			// Importing into the owning model does nothing, and an activity still in another model
			// is rejected. Children are imported recursively, so a whole tree moves together.
			if (activity.GanttModel == this) {
                // Already imported
				return; 
			}
			if (activity.IsInModel) {
				throw new ArgumentException("activity must first be removed from the model");
			}
			// The ID is cleared so that an ID from the old model cannot clash here. A new one is
			// generated when the activity is added.
			activity.ID = null;
			activity.SetModelInternal(this);
			foreach (BaseActivity childActivity in activity.ChildActivities) {
				ImportActivity(childActivity);
			}
		}

		/// <summary>
		/// Imports an orphan constraint into the model.
		/// </summary>
		/// <param name="constraint">The constraint to import.</param>
		/// <exception cref="ArgumentException">If the constraint is null or already in a model.</exception>
		public void ImportConstraint(BaseConstraint constraint) {
			if (constraint == null) {
				throw new ArgumentException("constraint must not be null");
			}
			if (constraint.GanttModel == this) {
                // Already imported
				return; 
			}
			if (constraint.IsInModel) {
				throw new ArgumentException("constraint must first be removed from the model");
			}
			// The endpoints are imported first so that the constraint never refers to activities
			// of another model. Endpoints already in this model are skipped.
			ImportActivity(constraint.FromActivity as BaseActivity);
			ImportActivity(constraint.ToActivity as BaseActivity);
			constraint.SetModelInternal(this);
		}

		/// <summary>
		/// Imports an orphan reservation into the model.
		/// </summary>
		/// <param name="reservation">The reservation to import.</param>
		/// <exception cref="ArgumentException">If the reservation is null or already in a model.</exception>
		public void ImportReservation(BaseReservation reservation) {
			if (reservation == null) {
				throw new ArgumentException("reservation must not be null");
			}
			if (reservation.GanttModel == this) {
                // Already imported
				return; 
			}
			if (reservation.IsInModel) {
				throw new ArgumentException("reservation must first be removed from the model");
			}

			ImportActivity(reservation.Activity as BaseActivity);
			ImportResource(reservation.Resource as BaseResource);

			reservation.SetModelInternal(this);
		}

		/// <summary>
		/// Imports an orphan resource (and all its child resources) into the model.
		/// </summary>
		/// <param name="resource">The resource to import.</param>
		/// <exception cref="ArgumentException">If the resource is null or already in a model.</exception>
		public void ImportResource(BaseResource resource) {
			if (resource == null) {
				throw new ArgumentException("resource must not be null");
			}
			if (resource.GanttModel == this) {
                // Already imported
				return;
			}
			if (resource.IsInModel) {
				throw new ArgumentException("resource must first be removed from the model");
			}
			resource.ID = null;
			resource.SetModelInternal(this);
			foreach (BaseResource childResource in resource.ChildResources) {
				ImportResource(childResource);
			}
		}

		//=========================
		// Find an Activity/Resource/Constraint/Reservation
		//=========================

		/// <summary>
		/// Finds the activity with the specified ID within the model, or null if not found.
		/// </summary>
		/// <param name="id">The activity ID to find.</param>
		/// <returns>The activity with the specified ID within the model, or null if not found.</returns>
		public IActivity FindActivity(string id) {
			return (IActivity) _activityIDs[id];
		}

		/// <summary>
		/// Finds the resource with the specified ID within the model, or null if not found.
		/// </summary>
		/// <param name="id">The resource ID to find.</param>
		/// <returns>The resource with the specified ID within the model, or null if not found.</returns>
		public IResource FindResource(string id) {
			return (IResource) _resourceIDs[id];
		}

		/// <summary>
		/// Finds the constraint with the specified from and to activity IDs within the model, or null if not found.
		/// </summary>
		/// <param name="fromActivityID">The fromActivity ID to find.</param>
		/// <param name="toActivityID">The toActivity ID to find.</param>
		/// <returns>The constraint with the specified from and to activity IDs within the model, or null if not found.</returns>
		public IConstraint FindConstraint(string fromActivityID, string toActivityID) {		
			IActivity fromActivity = FindActivity(fromActivityID);
			if (fromActivity == null) {
				return null;
			}
			IActivity toActivity = FindActivity(toActivityID);
			if (toActivity == null) {
				return null;
			}
			// The shorter of the two constraint lists is searched. Both hold the same constraint
			// if one exists.
			if (fromActivity.FromConstraints.Count <= toActivity.ToConstraints.Count) {
				foreach (IConstraint constraint in fromActivity.FromConstraints) {
					if (constraint.ToActivity == toActivity) {
						return constraint;
					}
				}
			}
			else { 
				foreach (IConstraint constraint in toActivity.ToConstraints) {
					if (constraint.FromActivity == fromActivity) {
						return constraint;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the reservation with the specified activity and resource IDs within the model, or null if not found.
		/// </summary>
		/// <param name="activityID">The activity ID to find.</param>
		/// <param name="resourceID">The resource ID to find.</param>
		/// <returns>The reservation with the specified activity and resource within the model, or null if not found.</returns>
		public IReservation FindReservation(string activityID, string resourceID) {
			IActivity activity = FindActivity(activityID);
			if (activity == null) {
				return null;
			}
			IResource resource = FindResource(resourceID);
			if (resource == null) {
				return null;
			}
			if (activity.Reservations.Count <= resource.Reservations.Count) {
				foreach (IReservation reservation in activity.Reservations) {
					if (reservation.Resource == resource) {
						return reservation;
					}
				}
			} 
			else {
				foreach (IReservation reservation in resource.Reservations) {
					if (reservation.Activity == activity) {
						return reservation;
					}
				}
			}
			return null;
		}		

		//=========================
		// Move an Activity/Resource
		//=========================

		/// <summary>
		/// Moves the specified activity from its parent to the specified parent and position.
		/// </summary>
		/// <param name="activity">The activity to move.</param>
		/// <param name="parent">The new parent of the moved activity.</param>
		/// <param name="index">The position in the new parent activities of the moved activity.</param>
		/// <exception cref="ArgumentException">If the activity doesn't currently belong to any model.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the index is not within the range of the parent's activities.</exception>
		/// <exception cref="BadConstraintPathException">If parent or index causes a cyclic constraint to occur.</exception> 
		public void MoveActivity(IActivity activity, IActivity parent, int index) {
			if (!((BaseActivity)activity).IsInModel) {
				throw new ArgumentException("The activity must be added to the model before being moved");
			}
			IActivity oldParent = activity.Parent;
			IActivityCollection childActivities = oldParent != null ? oldParent.ChildActivities : _activities;
			int oldIndex = childActivities.IndexOf(activity);
			// Reordering within the same parent goes through the collection's Move. Only a change
			// of parent raises the Move event here, which runs the cycle check.
			if (oldParent == parent) {
				if (oldIndex != index) {
					((BaseActivityCollection)childActivities).Move(oldIndex, index);
				}
			}
			else {
				ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(activity, oldParent, oldIndex, parent, index); 
				OnActivitiesChanging(e);
				if (e.Cancel) {
					return;
				}
				BaseActivityCollection oldCollection = oldParent == null ? _activities : oldParent.ChildActivities as BaseActivityCollection;
				BaseActivityCollection newCollection = parent == null ? _activities : parent.ChildActivities as BaseActivityCollection;
				if (oldCollection != null) {
					// The inner list is changed directly to avoid the collection's own add and
					// remove events, which would unindex and reindex the subtree.
					oldCollection.InnerList.Remove(activity);
					(activity as BaseActivity).SetParent(null);
				}
				if (newCollection != null) {
					// Insert throws ArgumentOutOfRangeException if index is outside 0..Count. By
					// then the activity has already been removed from its old parent.
					newCollection.InnerList.Insert(index, activity);
					(activity as BaseActivity).SetParent(parent as BaseActivity);
				}
				OnActivitiesChanged(e);
				if (oldParent != null) {
					(oldParent as BaseActivity).OnActivityCollectionChanged();
				}
				if (parent != null) {
					(parent as BaseActivity).OnActivityCollectionChanged();
				}
			}
		}

		/// <summary>
		/// Moves the specified resource from its parent to the specified parent and position.
		/// </summary>
		/// <param name="resource">The resource to move.</param>
		/// <param name="parent">The new parent of the moved resource.</param>
		/// <param name="index">The position in the new parent resources of the moved resource.</param>
		/// <exception cref="ArgumentException">If the resource doesn't currently belong to any model.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the index is not within the range of the parent's resources.</exception>		
		public void MoveResource(IResource resource, IResource parent, int index) {
			if (!((BaseResource)resource).IsInModel) {
				throw new ArgumentException("The resource must be added to the model before being moved");
			}
			IResource oldParent = resource.Parent;
			IResourceCollection childResources = oldParent != null ? oldParent.ChildResources : _resources;
			int oldIndex = childResources.IndexOf(resource);
			if (oldParent == parent) {
				if (oldIndex != index) {
					((BaseResourceCollection)childResources).Move(oldIndex, index);
				}
			}
			else {
				ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(resource, oldParent, oldIndex, parent, index); 
				OnResourcesChanging(e);
				if (e.Cancel) {
					return;
				}
				BaseResourceCollection oldCollection = oldParent == null ? _resources : oldParent.ChildResources as BaseResourceCollection;
				BaseResourceCollection newCollection = parent == null ? _resources : parent.ChildResources as BaseResourceCollection;
				if (oldCollection != null) {
					oldCollection.InnerList.Remove(resource);
					(resource as BaseResource).SetParent(null);
				}
				if (newCollection != null) {
					newCollection.InnerList.Insert(index, resource);
					(resource as BaseResource).SetParent(parent as BaseResource);
				}
				OnResourcesChanged(e);
			}
		}
		
		//=========================
		// Property Descriptors Handling
		//=========================

		private void ActivityPropertyChanged(object sender, EventArgs e) {			
			OnActivitiesChanged(new ActivitiesChangeEventArgs());
		}

		private void ResourcePropertyChanged(object sender, EventArgs e) {			
			OnResourcesChanged(new ResourcesChangeEventArgs());
		}
		
		private void ConstraintPropertyChanged(object sender, EventArgs e) {			
			OnConstraintsChanged(new ConstraintsChangeEventArgs());
		}
		
		private void ReservationPropertyChanged(object sender, EventArgs e) {			
			OnReservationsChanged(new ReservationsChangeEventArgs());
		}

		//=========================
		// IPropertyDescriptorProvider implementation
		//=========================

		private CustomPropertyDescriptorCollection GetCustomPropertyDescriptorCollection(Type baseType) {
			if (baseType == typeof(IActivity)) {
				return _activityProperties;
			}
			if (baseType == typeof(IResource)) {
				return _resourceProperties;
			}
			if (baseType == typeof(IConstraint)) {
				return _constraintProperties;
			}
			if (baseType == typeof(IReservation)) {
				return _reservationProperties;
			}			
			return null;
		}

		private ICollection<PropertyDescriptor> GetCustomProperties(Type baseType, Attribute[] attrs) {
			ICollection<PropertyDescriptor> properties = GetCustomPropertyDescriptorCollection(baseType);
			// Filter properties based on attributes
			if (properties != null && attrs != null) {
				List<PropertyDescriptor> props = new List<PropertyDescriptor>(properties);
				foreach (PropertyDescriptor property in properties) {
					foreach (Attribute attr in attrs) {
						Attribute propAttr = property.Attributes[attr.GetType()];
						if (propAttr == null) {
							// A property without the attribute is kept only if the requested
							// attribute equals that attribute's default value, following the usual
							// TypeDescriptor filter rules.
							if (! attr.IsDefaultAttribute()) {
								props.Remove(property);
							}
						}
						else if (! attr.Match(propAttr)) {
							props.Remove(property);
						}
					}
				}
				// The filtered list is used only when it removes some but not all properties. When
				// the filter removes every property, the unfiltered set is returned.
				if (props.Count > 0 && props.Count != properties.Count) {
					properties = props;
				}
			}
			return properties;
		}

		PropertyDescriptorCollection IPropertyDescriptorProvider.GetProperties(Type baseType, Type type, Attribute[] attrs) {
			PropertyDescriptorCollection col = TypeDescriptor.GetProperties (type, attrs);			
			ICollection<PropertyDescriptor> properties = GetCustomProperties(baseType, attrs);
			if (properties != null && properties.Count != 0) {
                // Custom properties are appended after the type's own ones. TypeDescriptor results
                // are read-only, so a new collection is built.
                PropertyDescriptor[] props = new PropertyDescriptor[col.Count + properties.Count];
                col.CopyTo (props, 0);
                properties.CopyTo (props, col.Count);
				col = new PropertyDescriptorCollection (props);
			}
			return col;
		}

		//=========================
		// Event Managers
		//=========================

		//   Called when activity ID is changing.
		private void OnActivityIDChanging(string oldId, string id) {
			// An empty ID is rejected here, though an empty ID on add means "generate one".
			if (id == null || id.Length == 0) {
				throw new InvalidOperationException("Cannot change activity ID : ID cannot be null !");
			}			
			// Check that no activity already exists with this ID
			if (_activityIDs.ContainsKey(id)) {
				throw new InvalidOperationException("Cannot change activity ID : An activity with the same ID has already been added to the model (ID = " + id + " )");
			}
		}

		//   Called when resource ID is changing.
		private void OnResourceIDChanging(string oldId, string id) {
			if (id == null || id.Length == 0) {
				throw new InvalidOperationException("Cannot change resource ID : ID cannot be null !");
			}			
			// Check that no resource already exists with this ID
			if (_resourceIDs.ContainsKey(id)) {
				throw new InvalidOperationException("Cannot change resource ID : A resource with the same ID has already been added to the model (ID = " + id + " )");
			}
		}

		//   Called when activity ID has changed.
		private void OnActivityIDChanged(IActivity activity, string oldId, string id) {
			// The index is moved from the old key to the new one. This must run after
			// OnActivityIDChanging has rejected empty or duplicate IDs.
			IActivity activityToModify = FindActivity(oldId);
			if (activityToModify == null) {
				throw new InvalidOperationException("No activity with this ID has been found in the model (ID = " + oldId + " )");
			}
			_activityIDs.Remove(oldId);
			_activityIDs[id] = activityToModify;
		}

		//   Called when resource ID has changed.
		private void OnResourceIDChanged(IResource resource, string oldId, string id) {
			IResource resourceToModify = FindResource(oldId);
			if (resourceToModify == null) {
				throw new InvalidOperationException("No resource with this ID has been found in the model (ID = " + oldId + " )");
			}
			_resourceIDs.Remove(oldId);
			_resourceIDs[id] = resourceToModify;
		}

		//   Called when some activities will be added to the model.
		private void OnAddingActivities(ICollection<IActivity> activities) {
			OnAddingActivities(activities, new Hashtable());
		}

		//   Called when some activities will be added to the model, tracking the IDs of the current batch.
		private void OnAddingActivities(ICollection<IActivity> activities, Hashtable batchIDs) {
			// Compute full activity message from list size.
			string fullMessage = activities.Count > 1 ? "Cannot add activities : " : "Cannot add activity : ";
			foreach (IActivity activity in activities) {
				// Check whether we can add the activity
				if (activity.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The activity already belongs to a model !");
				}
				// Auto-generate ID if none was set.
				if (activity.ID == null || activity.ID.Length == 0) {
					string newId;
					do {
						newId = GetNextAvailableActivityID();
					} while (batchIDs.ContainsKey(newId));
					activity.ID = newId;
				}
				else {
					// Check that no activity already exists with this ID
					if (_activityIDs.ContainsKey(activity.ID) || batchIDs.ContainsKey(activity.ID)) {
						throw new InvalidOperationException(fullMessage + "An activity with the same ID has already been added to the model (ID = " + activity.ID + " )");
					}
				}							
				// Children are validated and given IDs recursively. A failure deep in the tree
				// aborts the whole add, though IDs already generated for earlier items stay set.
				batchIDs[activity.ID] = activity;
				if (activity.ChildActivities.Count != 0) {
					OnAddingActivities(activity.ChildActivities, batchIDs);
				}
			}
		}

		//   Called back when some activities have effectively been added to the model.
		private void OnActivitiesAdded(ICollection<IActivity> activities) {
			foreach (BaseActivity activity in activities) {
				// Hashtable.Add throws on a duplicate key. Duplicates, including ones within the
				// same batch, are rejected earlier in OnAddingActivities.
				_activityIDs.Add(activity.ID, activity);
				activity.SetInModel(true);
				OnActivityAdded(activity);
				if (activity.ChildActivities.Count != 0) {
					OnActivitiesAdded(activity.ChildActivities);
				}
			}
		}

		//   Called back when some activities have effectively been removed from the model.
		private void OnActivitiesDeleted(ICollection<IActivity> activities) {
            // Constraints are collected in a set because a constraint between two deleted
            // activities would otherwise be found twice, once from each end. Reservations belong
            // to one activity only, so a list is enough.
            HashSet deletedConstraints = new HashSet(_constraints.Count);
			List<IReservation> deletedReservations = new List<IReservation>(_reservations.Count);
			OnActivitiesDeleted(activities, deletedConstraints, deletedReservations);
			if (deletedConstraints.Count != 0) {
				IConstraint[] constraints = new IConstraint[deletedConstraints.Count];
				deletedConstraints.CopyTo(constraints, 0);
				// The false argument is passed through to the collection removal. These items are
				// gathered during the cascade rather than chosen by the caller.
				_constraints.RemoveConstraints(constraints, false);
			}
			if (deletedReservations.Count != 0) {
				IReservation[] reservations = deletedReservations.ToArray();
				_reservations.RemoveReservations(reservations, false);
			}
		}

		//   Called back when some activities have effectively been removed from the model.
		private void OnActivitiesDeleted(ICollection<IActivity> activities, HashSet constraints, List<IReservation> reservations) {
			// Children are processed after their parent, so a whole subtree is unindexed and its
			// constraints and reservations collected in one pass.
			foreach (BaseActivity activity in activities) {
				_activityIDs.Remove(activity.ID);
				activity.SetInModel(false);
				OnActivityRemoved(activity);
				foreach (IConstraint constraint in activity.FromConstraints) {
					constraints.Add(constraint);
				}
				foreach (IConstraint constraint in activity.ToConstraints) {
					constraints.Add(constraint);
				}
				foreach (IReservation reservation in activity.Reservations) {
					reservations.Add(reservation);
				}
				if (activity.ChildActivities.Count != 0) {
					OnActivitiesDeleted(activity.ChildActivities, constraints, reservations);
				}
			}
		}

		//   Called when some resources will be added to the model.
		private void OnAddingResources(ICollection<IResource> resources) {
			OnAddingResources(resources, new Hashtable());
		}

		//   Called when some resources will be added to the model, tracking the IDs of the current batch.
		private void OnAddingResources(ICollection<IResource> resources, Hashtable batchIDs) {
			// Compute full resource message from list size.
			string fullMessage = resources.Count > 1 ? "Cannot add resources : " : "Cannot add resource : ";
			foreach (IResource resource in resources) {
				// Check whether we can add the resource
				if (resource.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The resource already belongs to a model !");
				}
				// Auto-generate ID if none was set.
				if (resource.ID == null || resource.ID.Length == 0) {
					string newId;
					do {
						newId = GetNextAvailableResourceID();
					} while (batchIDs.ContainsKey(newId));
					resource.ID = newId;
				}
				else {
					// Check that no resource already exists with this ID
					if (_resourceIDs.ContainsKey(resource.ID) || batchIDs.ContainsKey(resource.ID)) {
						throw new InvalidOperationException(fullMessage + "A resource with the same ID has already been added to the model (ID = " + resource.ID + " )");
					}
				}
				batchIDs[resource.ID] = resource;
				if (resource.ChildResources.Count != 0) {
					OnAddingResources(resource.ChildResources, batchIDs);
				}
			}
		}

		//   Called back when some resources have effectively been added to the model.
		private void OnResourcesAdded(ICollection<IResource> resources) {
			foreach (BaseResource resource in resources) {
				_resourceIDs.Add(resource.ID, resource);
				resource.SetInModel(true);
				OnResourceAdded(resource);
				if (resource.ChildResources.Count != 0) {
					OnResourcesAdded(resource.ChildResources);
				}
			}
		}

		//   Called back when some resources have effectively been removed from the model.
		private void OnResourcesDeleted(IResource[] resources) {
			List<IReservation> deletedReservations = new List<IReservation>(_reservations.Count);
			OnResourcesDeleted(resources, deletedReservations);
			if (deletedReservations.Count != 0) {
				IReservation[] reservations = deletedReservations.ToArray();
				_reservations.RemoveReservations(reservations, false);
			}
		}

		//   Called back when some resources have effectively been removed from the model.
		private void OnResourcesDeleted(ICollection<IResource> resources, List<IReservation> reservations) {
			foreach (BaseResource resource in resources) {
				_resourceIDs.Remove(resource.ID);
				resource.SetInModel(false);
				OnResourceRemoved(resource);
				foreach (IReservation reservation in resource.Reservations) {
					reservations.Add(reservation);
				}
				if (resource.ChildResources.Count != 0) {
					OnResourcesDeleted(resource.ChildResources, reservations);
				}
			}
		}

		//   Called back when some constraints have effectively been added to the model.
		private void OnConstraintsAdded(IConstraint[] constraints) {
			foreach (BaseConstraint constraint in constraints) {
				constraint.SetInModel(true);
				(constraint.FromActivity.FromConstraints as BaseReadOnlyConstraintCollection).OnConstraintAdded(constraint);
				(constraint.ToActivity.ToConstraints as BaseReadOnlyConstraintCollection).OnConstraintAdded(constraint);
				OnConstraintAdded(constraint);
			}
		}

		//   Called back when some reservations have effectively been added to the model.
		private void OnReservationsAdded(IReservation[] reservations) {
			foreach (BaseReservation reservation in reservations) {
				reservation.SetInModel(true);
				(reservation.Activity.Reservations as BaseReadOnlyReservationCollection).OnReservationAdded(reservation);
				if (reservation.Resource != null) {
					(reservation.Resource.Reservations as BaseReadOnlyReservationCollection).OnReservationAdded(reservation);
				}
				OnReservationAdded(reservation);
			}
		}

		//   Called back when some constraints have effectively been removed from the model.
		private void OnConstraintsDeleted(IConstraint[] constraints) {
			foreach (BaseConstraint constraint in constraints) {
				constraint.SetInModel(false);
				(constraint.FromActivity.FromConstraints as BaseReadOnlyConstraintCollection).OnConstraintRemoved(constraint);
				(constraint.ToActivity.ToConstraints as BaseReadOnlyConstraintCollection).OnConstraintRemoved(constraint);
				OnConstraintRemoved(constraint);
			}
		}

		//   Called back when some reservations have effectively been removed from the model.
		private void OnReservationsDeleted(IReservation[] reservations) {
			foreach (BaseReservation reservation in reservations) {
				reservation.SetInModel(false);
				(reservation.Activity.Reservations as BaseReadOnlyReservationCollection).OnReservationRemoved(reservation);
				if (reservation.Resource != null) {
					(reservation.Resource.Reservations as BaseReadOnlyReservationCollection).OnReservationRemoved(reservation);
				}
				OnReservationRemoved(reservation);
			}
		}

		//   Called back when the resource of a reservation will be changed in the model.
		private void OnReservationResourceChanging(IReservation reservation, IResource oldResource, IResource newResource) {
			if (newResource != null) {
				// A reservation may be moved to no resource (null), but any resource given must
				// already be indexed in this model.
				if (newResource.GanttModel != this || !newResource.IsInModel) {
					throw new InvalidOperationException("Cannot change resource : The new resource for the reservation is not part of the model !");
				}
			}
		}

		//   Called back when the resource of a reservation has effectively changed in the model.
		private void OnReservationResourceChanged(IReservation reservation, IResource oldResource, IResource newResource) {
			if (oldResource != null) {
				(oldResource.Reservations as BaseReadOnlyReservationCollection).OnReservationRemoved(reservation);
			}
			if (newResource != null) {
				(newResource.Reservations as BaseReadOnlyReservationCollection).OnReservationAdded(reservation);
			}
		}
		
		//   Checks for duplicate reservations in the model.
		private void CheckDuplicateReservations() {
			foreach (IReservation reservation in _reservations) {
				IActivity activity = reservation.Activity;
				IResource resource = reservation.Resource;
				foreach (IReservation other in activity.Reservations) {
					if (other.Resource.ID == resource.ID) {
						throw new InvalidOperationException("The same reservation is located twice in the model !");
					}
				}
			}
		}

		//   Called when some reservations will be added to the model.
		private void OnAddingReservations(IReservation[] reservations) {
			// Compute full reservation message from list size.
			string fullMessage = reservations.Length > 1 ? "Cannot add reservations : " : "Cannot add reservation : ";
			foreach (IReservation reservation in reservations) {
				// Check whether we can add the reservation
				if (reservation.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The reservation already belongs to a model !");
				}
				IActivity activity = reservation.Activity;
				if (!activity.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The activity for the reservation is not part of the model !");
				}
				IResource resource = reservation.Resource;
				if (resource != null && !resource.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The resource for the reservation is not part of the model !");
				}
				// An activity may hold only one reservation per resource, compared by resource ID.
				foreach (IReservation other in activity.Reservations) {
					if (resource != null && other.Resource != null && other.Resource.ID == resource.ID) {
						throw new InvalidOperationException(fullMessage + "The same reservation already exists in the model !");
					}
				}
			}
		}

		// Returns the parent activity of an activity, 
		// considering an optional map of already performed parent changes.
		private static IActivity GetParentActivity(IActivity activity, Hashtable newParents) {
			if (newParents != null && newParents.Contains(activity)) {
				return newParents[activity] as IActivity;
			}
			else {
				return activity.Parent;
			}
		}

		//  Returns the child activities of an activity,
		//  considering an eventual map of already performed 
		//  child activity collection changes.
		private static ICollection<IActivity> GetChildActivities(IActivity activity, Hashtable newChildren) {
			if (newChildren != null && newChildren.Contains(activity)) {
				return newChildren[activity] as ICollection<IActivity>;
			}
			else {
				ICollection<IActivity> c = activity.ChildActivities;
				return c;
			}
		}

		//  Checks constraints cycles in the model by iterating over constraints.
		private void CheckCyclicConstraints() {
            HashSet alreadyVisitedActivities = new HashSet();
            HashSet currentPath = new HashSet();
			// The search starts from every constraint source. Activities without outgoing
			// constraints cannot start a cycle.
			foreach (IConstraint c in _constraints) {
				CheckCyclicConstraints(c.FromActivity, null, null, null, currentPath, alreadyVisitedActivities);
			}
		}

		//  Checks constraints cycles in the model starting at a given activity,
		//  considering new constraints added to the given activities.
		private void CheckCyclicConstraints(IActivity activity, Hashtable newLinks) {
            CheckCyclicConstraints(activity, newLinks, null, null, new HashSet(), 
                      new HashSet());
		}

		//  Checks constraints cycles in the model starting at a given activity,
		//  considering new constraints added to the given activities,
		//  eventual parent changes and eventual child activity collection changes.
		internal static void CheckCyclicConstraints(IActivity activity, Hashtable newLinks, 
			Hashtable newParents, Hashtable newChildren) { 
			// Each top-level call starts with empty path and visited sets, so nothing carries over
			// between separate checks.
			CheckCyclicConstraints(activity, newLinks, newParents, newChildren, new HashSet(),
                      new HashSet());
		}

		//  Checks constraints cycles in the model starting at a given activity,
		//  considering new constraints added to the given activities,
		//  eventual parent changes and eventual child activity collection changes.
		private static void CheckCyclicConstraints(IActivity activity, Hashtable newLinks, 
			Hashtable newParents, Hashtable newChildren, HashSet currentPath, 
            HashSet alreadyVisited) { 
			// Check if this activity was already checked
			if (alreadyVisited.Contains(activity)) {
				return;
			}
			// Detect cycle path
			if (currentPath.Contains(activity)) {
				throw new BadConstraintPathException("Cyclic constraint detected !");
			}
			currentPath.Add(activity);
			ICollection<IActivity> children = GetChildActivities(activity, newChildren);
			// A container's successors are reached through its children, so only leaf activities
			// follow constraints directly. Its own constraints are picked up when each leaf walks
			// up its parents.
			if (children.Count != 0) {
				// This is a container : check child activities first.
				foreach (IActivity child in children) {
					CheckCyclicConstraints(child, newLinks, newParents, newChildren, currentPath, 
                      alreadyVisited);
				}
			}
			else {
				// Get all successors.
				HashSet ancestors = new HashSet();
				HashSet successors = new HashSet();
				IActivity currentActivity = activity;
				while (currentActivity != null) {
					foreach (IConstraint constraint in currentActivity.FromConstraints) {
						successors.Add(constraint.ToActivity);
					}
					if (newLinks != null) {
						ICollection currentNewLinks = newLinks[currentActivity] as ICollection;
						if (currentNewLinks != null) {
							foreach (IActivity succ in currentNewLinks) {
								successors.Add(succ);
							}
						}
					}
					// Parent changes in newParents are applied before the real parent, so a
					// proposed move is checked before it happens. Meeting the same ancestor twice
					// means the parent chain loops back on itself.
					currentActivity = GetParentActivity(currentActivity, newParents);
					if (ancestors.Contains(currentActivity)) {
						// shouldn't happen / already handled 
						// by the group managers ...
						throw new BadConstraintPathException("Cyclic constraint detected !");
					}
					ancestors.Add(currentActivity);
				}
				foreach (Object activityObject in successors) {
					CheckCyclicConstraints((IActivity)activityObject, newLinks, newParents, newChildren, 
                        currentPath, alreadyVisited);
				}
			}
			// Marking as visited only after all successors pass, and then leaving the path, lets
			// shared sub-graphs reached by other routes be skipped without missing a cycle.
			alreadyVisited.Add(activity);
			currentPath.Remove(activity);
		}

		//  Called when some constraints are about to be added to the model.
		private void OnAddingConstraints(IConstraint[] constraints) {	
			int nbOfConstraints = constraints.Length;
			string fullMessage = nbOfConstraints > 1 ? "Cannot add constraints : " : "Cannot add constraint : ";			
			// Fill temporary collection of additional 'to activities' per 'from activity'
			Hashtable associations = new Hashtable(nbOfConstraints);
			for (int cpt = 0; cpt < nbOfConstraints; cpt++) {
				IConstraint constraint = constraints[cpt];
				// Check whether we can add the constraint
				if (constraint.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The constraint already belongs to a model !");
				}
				IActivity fromActivity = constraint.FromActivity;
				IActivity toActivity = constraint.ToActivity;
				if (!fromActivity.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The source activity of the constraint is not part of the model !");
				}
				if (!toActivity.IsInModel) {
					throw new InvalidOperationException(fullMessage + "The destination activity of the constraint is not part of the model !");
				}
				// Check on group constraints.
				if (EnsureValidConstraints) {
					if (GanttModelUtil.IsAnAncestorActivity(fromActivity, toActivity)) {
						throw new BadConstraintPathException(fullMessage + "The source activity of the constraint cannot be an ancestor of the destination activity !");
					}
					if (GanttModelUtil.IsAnAncestorActivity(toActivity, fromActivity)) {
						throw new BadConstraintPathException(fullMessage + "The destination activity of the constraint cannot be an ancestor of the source activity !");
					}
					// check to see if this constraint already exists....
					foreach (object conObj in fromActivity.FromConstraints) {
						if (((IConstraint)conObj).ToActivity.ID == toActivity.ID) {
							throw new BadConstraintPathException(fullMessage + "Constraint already present !");
						}
					}
					// Fill temporary collection...
					ArrayList associatedActivities = associations[constraint.FromActivity] as ArrayList;
					if (associatedActivities == null) {
						associatedActivities = new ArrayList();
						associations[constraint.FromActivity] = associatedActivities;
					}
					associatedActivities.Add(constraint.ToActivity);
				}
			}
			if (EnsureValidConstraints) {
				// The path and visited sets are shared across all new sources, so activities
				// already cleared are not walked again. Any failure, including one not raised as a
				// cycle, is rethrown as BadConstraintPathException with the batch message added.
				try {
                    HashSet alreadyVisitedActivities = new HashSet();
                    HashSet currentPath = new HashSet();
					for (int i = constraints.Length, cpt = 0; cpt < i; cpt++) {
						CheckCyclicConstraints(constraints[cpt].FromActivity, associations, null, null, 
                            currentPath, alreadyVisitedActivities);
					}
				} catch (Exception e) {
					throw new BadConstraintPathException(fullMessage + e.Message);
				}
			}
		}

		//  Called when an activity is about to be moved.
		private void OnMovingActivities(IActivity activity, IActivity oldParent, IActivity newParent) {
			// The check runs only when the parent really changes. A reorder within the same parent
			// cannot add any constraint path.
			if (EnsureValidConstraints && oldParent != newParent) {
				try {
					Hashtable newParents = new Hashtable();
					newParents[activity] = newParent;
					Hashtable newChildren = new Hashtable();
					// Child lists are simulated as they would look after the move. For a top-level
					// parent (null) the list is built but not stored, because top-level activities
					// are not reached through a parent.
					List<IActivity> oldParentChildren = oldParent != null ? 
						new List<IActivity>(oldParent.ChildActivities):
                        new List<IActivity>(activity.GanttModel.Activities);
					oldParentChildren.Remove(activity);
					if (oldParent != null) {
						newChildren[oldParent] = oldParentChildren;
					}
					List<IActivity> newParentChildren = newParent != null ?
                        new List<IActivity>(newParent.ChildActivities):         
                        new List<IActivity>(activity.GanttModel.Activities);
					newParentChildren.Add(activity);
					if (newParent != null) {
						newChildren[newParent] = newParentChildren;
					}
					// Account for reordering.
					CheckCyclicConstraints(activity, null, newParents, newChildren);
				}
				catch (Exception e) {
					throw new BadConstraintPathException("Cannot move activity : " + e.Message);
				}
			}
		}
		
		//=========================
		// IGanttModel Event Notifications
		//=========================

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="activity">Not Used.</param>
		protected virtual void OnActivityAdded(IActivity activity) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="resource">Not Used.</param>
		protected virtual void OnResourceAdded(IResource resource) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="constraint">Not Used.</param>
		protected virtual void OnConstraintAdded(IConstraint constraint) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="reservation">Not Used.</param>
		protected virtual void OnReservationAdded(IReservation reservation) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="activity">Not Used.</param>
		protected virtual void OnActivityRemoved(IActivity activity) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="resource">Not Used.</param>
		protected virtual void OnResourceRemoved(IResource resource) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="constraint">Not Used.</param>
		protected virtual void OnConstraintRemoved(IConstraint constraint) {
		}

		/// <summary>
		/// Signals that the model has been changed.
		/// </summary>
		/// <param name="reservation">Not Used.</param>
		protected virtual void OnReservationRemoved(IReservation reservation) {
		}
		
		/// <summary>
		/// Called when activities are changing in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ActivitiesChanging"/> event.
		/// </summary>	
		protected internal virtual void OnActivitiesChanging(ActivitiesChangeEventArgs e) {			
			// While updating, handlers are not called, so they cannot cancel, but the model's own
			// validation below still runs.
			if (!IsUpdating && ActivitiesChanging != null) {
				ActivitiesChanging(this, e);
				if (e.Cancel) {
					// A cancelled change skips validation as well. The caller checks e.Cancel and
					// must not apply the change.
					return; // handled, do not fire
				}
			}
			// Validation runs after the handlers so that a cancel avoids work. It throws to reject
			// a change the handlers accepted.
			if (e.Action == ActivitiesAction.Move) {
				OnMovingActivities(e.Activity, e.OldParent, e.NewParent);
			}
			if (e.Action == ActivitiesAction.Add) {
				OnAddingActivities(e.Children);
			}
			else if (e.Action == ActivitiesAction.PropertyChange && e.Property == "ID") {
				OnActivityIDChanging(e.OldValue as string, e.Value as string);
			}
		}

		/// <summary>
		/// Called after activities have changed in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ActivitiesChanged"/> event.
		/// </summary>	
		protected internal virtual void OnActivitiesChanged(ActivitiesChangeEventArgs e) {			
			// The model's own bookkeeping (ID index, in-model flags, cascaded deletes) runs before
			// listeners are notified, and even while updating, so the indexes stay current during
			// a batch.
			if (e.Action == ActivitiesAction.Delete) {
				OnActivitiesDeleted(e.Children);
			}
			else if (e.Action == ActivitiesAction.Add) {
				OnActivitiesAdded(e.Children);
			}
			else if (e.Action == ActivitiesAction.PropertyChange && e.Property == "ID") {
				OnActivityIDChanged(e.Activity, e.OldValue as string, e.Value as string);
			}
			if (!IsUpdating && ActivitiesChanged != null) {	
				ActivitiesChanged(this, e);
			}
		}

		/// <summary>
		/// Called when resources are changing in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ResourcesChanging"/> event.
		/// </summary>	
		protected internal virtual void OnResourcesChanging(ResourcesChangeEventArgs e) {			
			if (!IsUpdating && ResourcesChanging != null) {
				ResourcesChanging(this, e);
				if (e.Cancel) {
					return; // handled, do not fire
				}
			}
			if (e.Action == ResourcesAction.Add) {
				OnAddingResources(e.Children);
			}
			else if (e.Action == ResourcesAction.PropertyChange && e.Property == "ID") {
				OnResourceIDChanging(e.OldValue as string, e.Value as string);
			}
		}

		/// <summary>
		/// Called after resources have changed in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ResourcesChanged"/> event.
		/// </summary>	
		protected internal virtual void OnResourcesChanged(ResourcesChangeEventArgs e) {			
			if (e.Action == ResourcesAction.Delete) {
				OnResourcesDeleted(e.Children);
			}
			else if (e.Action == ResourcesAction.Add) {
				OnResourcesAdded(e.Children);
			}
			else if (e.Action == ResourcesAction.PropertyChange && e.Property == "ID") {
				OnResourceIDChanged(e.Resource, e.OldValue as string, e.Value as string);
			}
			if (!IsUpdating && ResourcesChanged != null) {	
				ResourcesChanged(this, e);
			}
		}

		/// <summary>
		/// Called when constraints are changing in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ConstraintsChanging"/> event.
		/// </summary>	
		protected internal virtual void OnConstraintsChanging(ConstraintsChangeEventArgs e) {
			if (!IsUpdating && ConstraintsChanging != null) {
				ConstraintsChanging(this, e);
				if (e.Cancel) {
					return; // handled, do not fire
				}
			}
			if (e.Action == ConstraintsAction.Add) {
				OnAddingConstraints(e.Constraints);
			}			
		}

		/// <summary>
		/// Called after constraints have changed in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ConstraintsChanged"/> event.
		/// </summary>	
		protected internal virtual void OnConstraintsChanged(ConstraintsChangeEventArgs e) {
			if (e.Action == ConstraintsAction.Delete) {
				OnConstraintsDeleted(e.Constraints);
			}
			else if (e.Action == ConstraintsAction.Add) {
				OnConstraintsAdded(e.Constraints);
			}
			if (!IsUpdating && ConstraintsChanged != null) {	
				ConstraintsChanged(this, e);
			}
		}

		/// <summary>
		/// Called when reservations are changing in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ReservationsChanging"/> event.
		/// </summary>	
		protected internal virtual void OnReservationsChanging(ReservationsChangeEventArgs e) {
			if (!IsUpdating && ReservationsChanging != null) {
				ReservationsChanging(this, e);
				if (e.Cancel) {
					return; // handled, do not fire
				}
			}
			if (e.Action == ReservationsAction.Add) {
				OnAddingReservations(e.Reservations);
			}
			else if (e.Action == ReservationsAction.PropertyChange && e.Property == "Resource") {
				OnReservationResourceChanging(e.Reservation, e.OldValue as IResource, e.Value as IResource);
			}
		}
		
		/// <summary>
		/// Called after reservations have changed in the model.
        /// 
        /// Raises the <see cref="IGanttModel.ReservationsChanged"/> event.
		/// </summary>	
		protected internal virtual void OnReservationsChanged(ReservationsChangeEventArgs e) {
			if (e.Action == ReservationsAction.Delete) {
				OnReservationsDeleted(e.Reservations);
			}
			else if (e.Action == ReservationsAction.Add) {
				OnReservationsAdded(e.Reservations);
			}
			else if (e.Action == ReservationsAction.PropertyChange && e.Property == "Resource") {
				OnReservationResourceChanged(e.Reservation, e.OldValue as IResource, e.Value as IResource);
			}
			if (!IsUpdating && ReservationsChanged != null) {	
				ReservationsChanged(this, e);
			}
		}
		
		//=========================
		// Update handling
		//=========================

		/// <summary>
		/// Raises model events only at EndUpdate.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Always pairs calls to BeginUpdate and EndUpdate. 
		/// </para>
		/// </remarks>
		public virtual void BeginUpdate() {
			_updating++;
		}
		
		/// <summary>
		/// Activates events handling.
		/// </summary>
		/// <remarks>
		/// Pair calls with BeginUpdate.
		/// </remarks>
		public virtual void EndUpdate() {
			// Extra EndUpdate calls are ignored, so the counter never goes negative. Only the
			// outermost EndUpdate raises one general change event per kind, because events
			// suppressed during the batch are not queued.
			if (_updating > 0) {
				if (--_updating == 0) {
					OnActivitiesChanged(new ActivitiesChangeEventArgs());
					OnResourcesChanged(new ResourcesChangeEventArgs());
					OnConstraintsChanged(new ConstraintsChangeEventArgs());
					OnReservationsChanged(new ReservationsChangeEventArgs());
				}
			}			
		}

		/// <summary>
		/// Returns true when updating, false otherwise.
		/// </summary>
		[Browsable(false)]
		public bool IsUpdating {
			get { return _updating != 0; }
		}

		/// <summary>
		/// Signals the object that initialization is starting.
		/// </summary>
		public virtual void BeginInit() {
			// Loading from the designer is treated as one batch, so listeners get one event per
			// kind at EndInit.
			BeginUpdate();
		}

		/// <summary>
		/// Signals the object that initialization is complete.
		/// </summary>
		public virtual void EndInit() {
            EndUpdate();
		}
	}
}
