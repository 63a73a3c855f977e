using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Collection of reservations.
	/// </summary>
	public interface IReservationCollection : ICollection<IReservation>
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Adds the given reservations.
		/// </summary>
		/// <param name="reservations">Reservations.</param>
		void AddRange(IReservation[] reservations);

		/// <summary>
		/// Removes the given reservations.
		/// </summary>
		/// <param name="reservations">Reservations.</param>
		void RemoveRange(IReservation[] reservations);
	}
}
