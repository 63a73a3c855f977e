using System;
using System.Collections;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Base class of the resources of a <see cref="BaseGanttModel"/>. A resource is created by
	/// its model (<see cref="IGanttModel.NewResource"/>) and belongs to it once added to the
	/// model's resources or to the children of a resource in the model. Every property change
	/// is raised through the model as ResourcesChanging (which may cancel it) then
	/// ResourcesChanged.
	/// </summary>
	public abstract class BaseResource : IResource, ICustomTypeDescriptor
	{
		private BaseGanttModel _model;
		private bool _inModel;
		private BaseResource _parent;
		private string _id;
		private string _name;
		private string _info;
		private float _maxUnits = 1f;
		private readonly BaseResourceCollection _children;
		private readonly BaseReadOnlyReservationCollection _reservations = new BaseReadOnlyReservationCollection(false);

		/// <summary>
		/// Creates a resource of the given model, with a capacity of one unit.
		/// </summary>
		protected BaseResource(BaseGanttModel model)
		{
			_model = model;
			_children = new BaseResourceCollection(this);
		}

		internal BaseGanttModel Model
		{
			get { return _model; }
		}

		internal void SetModelInternal(BaseGanttModel model)
		{
			_model = model;
		}

		internal void SetInModel(bool inModel)
		{
			_inModel = inModel;
		}

		internal void SetParent(BaseResource parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Gets the model of the resource.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		/// <summary>
		/// Gets whether the resource has been added to its model.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// Gets the parent resource, or null for a top-level resource.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IResource Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// Gets or sets the identifier, unique within the model. The model generates one when a
		/// resource without identifier is added.
		/// </summary>
		[Description("The identifier of the resource.")]
		public string ID
		{
			get { return _id; }
			set
			{
				if (_id == value)
					return;
				ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(this, "ID", value, _id);
				OnResourceChanging(e);
				if (e.Cancel)
					return;
				_id = (string)e.Value;
				OnResourceChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Description("The name of the resource.")]
		public virtual string Name
		{
			get { return _name; }
			set
			{
				if (_name == value)
					return;
				ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(this, "Name", value, _name);
				OnResourceChanging(e);
				if (e.Cancel)
					return;
				_name = (string)e.Value;
				OnResourceChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the resource.")]
		public string Info
		{
			get { return _info; }
			set
			{
				if (_info == value)
					return;
				ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(this, "Info", value, _info);
				OnResourceChanging(e);
				if (e.Cancel)
					return;
				_info = (string)e.Value;
				OnResourceChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets the capacity of the resource, compared with the units of its reservations.
		/// </summary>
		[DefaultValue(1f)]
		[Description("The capacity of the resource.")]
		public float MaxUnits
		{
			get { return _maxUnits; }
			set
			{
				if (value < 0f)
					throw new ArgumentOutOfRangeException("value", "MaxUnits must not be negative.");
				if (_maxUnits == value)
					return;
				ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(this, "MaxUnits", value, _maxUnits);
				OnResourceChanging(e);
				if (e.Cancel)
					return;
				_maxUnits = (float)e.Value;
				OnResourceChanged(e);
			}
		}

		/// <summary>
		/// Gets the child resources.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IResourceCollection ChildResources
		{
			get { return _children; }
		}

		/// <summary>
		/// Gets the reservations of the resource.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public ICollection Reservations
		{
			get { return _reservations; }
		}

		/// <summary>
		/// Returns the reservations of the resource whose activity overlaps the given interval.
		/// </summary>
		public ICollection GetReservations(DateTimeInterval interval)
		{
			ArrayList result = new ArrayList();
			foreach (IReservation reservation in _reservations)
			{
				if (reservation.Activity.TimeInterval.Overlaps(interval))
					result.Add(reservation);
			}
			return result;
		}

		/// <summary>
		/// Raises ResourcesChanging through the model when the resource is in the model.
		/// </summary>
		protected void OnResourceChanging(ResourcesChangeEventArgs e)
		{
			if (_inModel)
				_model.OnResourcesChanging(e);
		}

		/// <summary>
		/// Raises ResourcesChanged through the model when the resource is in the model.
		/// </summary>
		protected void OnResourceChanged(ResourcesChangeEventArgs e)
		{
			if (_inModel)
				_model.OnResourcesChanged(e);
		}

		public override string ToString()
		{
			return _name != null ? _name : (_id != null ? _id : base.ToString());
		}

		#region ICustomTypeDescriptor: the properties include the custom properties of the model

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return GanttDescriptor.GetProperties(this, typeof(IResource), _model, null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return GanttDescriptor.GetProperties(this, typeof(IResource), _model, attributes);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}
}
