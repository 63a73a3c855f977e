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
	public abstract class BaseResource : BaseGanttTreeItem<IResource, ResourcesChangeEventArgs>, IResource
	{
		private string _id;
		private string _name;
		private string _info;
		private float _maxUnits = 1f;
		private readonly BaseResourceCollection _children;
		private readonly BaseReadOnlyReservationCollection _reservations = new BaseReadOnlyReservationCollection(false);

		/// <summary>
		/// Creates a resource of the given model, with a capacity of one unit.
		/// </summary>
		protected BaseResource(BaseGanttModel model) : base(model, GanttItemKinds.Resources)
		{
			_children = new BaseResourceCollection(this);
		}

		/// <summary>
		/// Gets the parent resource, or null for a top-level resource.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IResource Parent
		{
			get { return ParentItem as IResource; }
		}

		/// <summary>
		/// Gets or sets the identifier, unique within the model. The model generates one when a
		/// resource without identifier is added.
		/// </summary>
		[Description("The identifier of the resource.")]
		public string ID
		{
			get { return _id; }
			set { SetProperty(ref _id, value, "ID"); }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Description("The name of the resource.")]
		public virtual string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value, "Name"); }
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the resource.")]
		public string Info
		{
			get { return _info; }
			set { SetProperty(ref _info, value, "Info"); }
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
				SetProperty(ref _maxUnits, value, "MaxUnits");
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
			RaiseChanging(e);
		}

		/// <summary>
		/// Raises ResourcesChanged through the model when the resource is in the model.
		/// </summary>
		protected void OnResourceChanged(ResourcesChangeEventArgs e)
		{
			RaiseChanged(e);
		}

		public override string ToString()
		{
			return _name != null ? _name : (_id != null ? _id : base.ToString());
		}
	}
}
