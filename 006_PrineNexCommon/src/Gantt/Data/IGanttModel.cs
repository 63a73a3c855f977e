using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Gantt data model holding activities, resources, constraints and reservations.
	/// </summary>
	public interface IGanttModel
	{
		/// <summary>
		/// Starts a batch of changes.
		/// </summary>
		void BeginUpdate();

		/// <summary>
		/// Ends a batch of changes.
		/// </summary>
		void EndUpdate();

		/// <summary>
		/// Event fired before the activities change.
		/// </summary>
		event ActivitiesChangeEventHandler ActivitiesChanging;

		/// <summary>
		/// Event fired after the activities changed.
		/// </summary>
		event ActivitiesChangeEventHandler ActivitiesChanged;

		/// <summary>
		/// Gets the root activities.
		/// </summary>
		IActivityCollection Activities
		{
			// Only the top-level activities; child activities are reached through each activity's
			// own collection.
			get;
		}

		/// <summary>
		/// Finds an activity by its identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <returns>Activity.</returns>
		IActivity FindActivity(string id);

		/// <summary>
		/// Creates a new activity.
		/// </summary>
		/// <returns>Activity.</returns>
		IActivity NewActivity();

		/// <summary>
		/// Moves an activity to another parent.
		/// </summary>
		/// <param name="activity">Activity.</param>
		/// <param name="parent">New parent.</param>
		/// <param name="index">Index in the parent.</param>
		void MoveActivity(IActivity activity, IActivity parent, int index);

		/// <summary>
		/// Event fired before the resources change.
		/// </summary>
		event ResourcesChangeEventHandler ResourcesChanging;

		/// <summary>
		/// Event fired after the resources changed.
		/// </summary>
		event ResourcesChangeEventHandler ResourcesChanged;

		/// <summary>
		/// Gets the root resources.
		/// </summary>
		IResourceCollection Resources
		{
			// Only the top-level resources; children are reached through IResource.ChildResources.
			get;
		}

		/// <summary>
		/// Finds a resource by its identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <returns>Resource.</returns>
		IResource FindResource(string id);

		/// <summary>
		/// Creates a new resource.
		/// </summary>
		/// <returns>Resource.</returns>
		IResource NewResource();

		/// <summary>
		/// Moves a resource to another parent.
		/// </summary>
		/// <param name="resource">Resource.</param>
		/// <param name="parent">New parent.</param>
		/// <param name="index">Index in the parent.</param>
		void MoveResource(IResource resource, IResource parent, int index);

		/// <summary>
		/// Event fired before the constraints change.
		/// </summary>
		event ConstraintsChangeEventHandler ConstraintsChanging;

		/// <summary>
		/// Event fired after the constraints changed.
		/// </summary>
		event ConstraintsChangeEventHandler ConstraintsChanged;

		/// <summary>
		/// Gets the constraints.
		/// </summary>
		IConstraintCollection Constraints
		{
			// A flat collection: constraints are not nested, unlike activities and resources.
			get;
		}

		/// <summary>
		/// Creates a new constraint.
		/// </summary>
		/// <param name="fromActivity">Source activity.</param>
		/// <param name="toActivity">Target activity.</param>
		/// <param name="type">Constraint type.</param>
		/// <returns>Constraint.</returns>
		IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type);

		/// <summary>
		/// Finds a constraint by the identifiers of its activities.
		/// </summary>
		/// <param name="fromActivityID">Source activity identifier.</param>
		/// <param name="toActivityID">Target activity identifier.</param>
		/// <returns>Constraint.</returns>
		IConstraint FindConstraint(string fromActivityID, string toActivityID);

		/// <summary>
		/// Event fired before the reservations change.
		/// </summary>
		event ReservationsChangeEventHandler ReservationsChanging;

		/// <summary>
		/// Event fired after the reservations changed.
		/// </summary>
		event ReservationsChangeEventHandler ReservationsChanged;

		/// <summary>
		/// Gets the reservations.
		/// </summary>
		IReservationCollection Reservations
		{
			// A flat collection linking activities to resources; each resource also exposes its
			// own reservations.
			get;
		}

		/// <summary>
		/// Creates a new reservation.
		/// </summary>
		/// <param name="activity">Activity.</param>
		/// <param name="resource">Resource.</param>
		/// <returns>Reservation.</returns>
		IReservation NewReservation(IActivity activity, IResource resource);

		/// <summary>
		/// Finds a reservation by the identifiers of its activity and resource.
		/// </summary>
		/// <param name="activityID">Activity identifier.</param>
		/// <param name="resourceID">Resource identifier.</param>
		/// <returns>Reservation.</returns>
		IReservation FindReservation(string activityID, string resourceID);
	}
}
