using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Base class of the reservations of a <see cref="BaseGanttModel"/>: the use of a resource
	/// by an activity. A reservation is created by its model
	/// (<see cref="IGanttModel.NewReservation"/>) and belongs to it once added to the model's
	/// reservations. Every property change is raised through the model as ReservationsChanging
	/// (which may cancel it) then ReservationsChanged.
	/// </summary>
	public abstract class BaseReservation : IReservation, ICustomTypeDescriptor
	{
		private BaseGanttModel _model;
		private bool _inModel;
		private readonly IActivity _activity;
		private IResource _resource;
		private string _info;
		private float _units = 1f;

		/// <summary>
		/// Creates a reservation of the given model, of a resource by an activity.
		/// </summary>
		protected BaseReservation(BaseGanttModel model, IActivity activity, IResource resource)
		{
			if (activity == null)
				throw new ArgumentNullException("activity");
			_model = model;
			_activity = activity;
			_resource = resource;
		}

		internal void SetModelInternal(BaseGanttModel model)
		{
			_model = model;
		}

		internal void SetInModel(bool inModel)
		{
			_inModel = inModel;
		}

		/// <summary>
		/// Gets the model of the reservation.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		/// <summary>
		/// Gets whether the reservation has been added to its model.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// Gets the activity using the resource.
		/// </summary>
		[Browsable(false)]
		public IActivity Activity
		{
			get { return _activity; }
		}

		/// <summary>
		/// Gets or sets the resource used.
		/// </summary>
		[Browsable(false)]
		public IResource Resource
		{
			get { return _resource; }
			set
			{
				if (_resource == value)
					return;
				ReservationsChangeEventArgs e = new ReservationsChangeEventArgs(this, "Resource", value, _resource);
				OnReservationChanging(e);
				if (e.Cancel)
					return;
				_resource = (IResource)e.Value;
				OnReservationChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the reservation.")]
		public string Info
		{
			get { return _info; }
			set
			{
				if (_info == value)
					return;
				ReservationsChangeEventArgs e = new ReservationsChangeEventArgs(this, "Info", value, _info);
				OnReservationChanging(e);
				if (e.Cancel)
					return;
				_info = (string)e.Value;
				OnReservationChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets the units of the resource used by the activity.
		/// </summary>
		[DefaultValue(1f)]
		[Description("The units of the resource used by the activity.")]
		public float Units
		{
			get { return _units; }
			set
			{
				if (value < 0f)
					throw new ArgumentOutOfRangeException("value", "Units must not be negative.");
				if (_units == value)
					return;
				ReservationsChangeEventArgs e = new ReservationsChangeEventArgs(this, "Units", value, _units);
				OnReservationChanging(e);
				if (e.Cancel)
					return;
				_units = (float)e.Value;
				OnReservationChanged(e);
			}
		}

		/// <summary>
		/// Raises ReservationsChanging through the model when the reservation is in the model.
		/// </summary>
		protected void OnReservationChanging(ReservationsChangeEventArgs e)
		{
			if (_inModel)
				_model.OnReservationsChanging(e);
		}

		/// <summary>
		/// Raises ReservationsChanged through the model when the reservation is in the model.
		/// </summary>
		protected void OnReservationChanged(ReservationsChangeEventArgs e)
		{
			if (_inModel)
				_model.OnReservationsChanged(e);
		}

		public override string ToString()
		{
			return _activity + " / " + _resource;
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
			return GanttDescriptor.GetProperties(this, typeof(IReservation), _model, null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return GanttDescriptor.GetProperties(this, typeof(IReservation), _model, attributes);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}
}
