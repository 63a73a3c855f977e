namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// All the reservations of a model. Changes go through the model events (ReservationsChanging
	/// then ReservationsChanged), so the model validates and can cancel them.
	/// </summary>
	public class BaseReservationCollection : BaseGanttItemCollection<IReservation, ReservationsChangeEventArgs>, IReservationCollection
	{
		/// <summary>
		/// Creates the reservation collection of a model.
		/// </summary>
		public BaseReservationCollection(BaseGanttModel model) : base(model, GanttItemKinds.Reservations)
		{
		}

		/// <summary>
		/// Removes reservations of the collection. When <paramref name="cancelable"/> is false no
		/// ReservationsChanging event is raised: the removal follows another change (such as the
		/// deletion of their activity or resource) and cannot be refused.
		/// </summary>
		/// <returns>Whether the reservations were removed.</returns>
		internal bool RemoveReservations(IReservation[] reservations, bool cancelable)
		{
			return RemoveItems(reservations, cancelable);
		}
	}
}
