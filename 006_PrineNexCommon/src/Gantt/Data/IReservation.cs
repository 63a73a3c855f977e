namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Reservation of a resource for an activity.
	/// </summary>
	public interface IReservation
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			// Paired with IsInModel; a reservation can exist before it is added to the model.
			get;
		}

		/// <summary>
		/// Gets whether the reservation belongs to a model.
		/// </summary>
		bool IsInModel
		{
			get;
		}

		/// <summary>
		/// Gets the activity.
		/// </summary>
		IActivity Activity
		{
			// Read-only: the activity is fixed when the reservation is created through
			// NewReservation, while the resource can be reassigned.
			get;
		}

		/// <summary>
		/// Gets or sets the resource.
		/// </summary>
		IResource Resource
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets additional information.
		/// </summary>
		string Info
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the reserved units.
		/// </summary>
		float Units
		{
			// The amount of the resource used, to compare against IResource.MaxUnits.
			get;
			set;
		}
	}
}
