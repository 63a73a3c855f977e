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
	public abstract class BaseReservation : BaseGanttItem<IReservation, ReservationsChangeEventArgs>, IReservation
	{
		private readonly IActivity _activity;
		private IResource _resource;
		private string _info;
		private float _units = 1f;

		/// <summary>
		/// Creates a reservation of the given model, of a resource by an activity.
		/// </summary>
		protected BaseReservation(BaseGanttModel model, IActivity activity, IResource resource)
			: base(model, GanttItemKinds.Reservations)
		{
			if (activity == null)
				throw new ArgumentNullException("activity");
			_activity = activity;
			_resource = resource;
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
			set { SetProperty(ref _resource, value, "Resource"); }
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the reservation.")]
		public string Info
		{
			get { return _info; }
			set { SetProperty(ref _info, value, "Info"); }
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
				SetProperty(ref _units, value, "Units");
			}
		}

		/// <summary>
		/// Raises ReservationsChanging through the model when the reservation is in the model.
		/// </summary>
		protected void OnReservationChanging(ReservationsChangeEventArgs e)
		{
			RaiseChanging(e);
		}

		/// <summary>
		/// Raises ReservationsChanged through the model when the reservation is in the model.
		/// </summary>
		protected void OnReservationChanged(ReservationsChangeEventArgs e)
		{
			RaiseChanged(e);
		}

		public override string ToString()
		{
			return _activity + " / " + _resource;
		}
	}
}
