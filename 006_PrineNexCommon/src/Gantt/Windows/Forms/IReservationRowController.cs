using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Interface for reservation row controller.
	/// </summary>
	public interface IReservationRowController : IGanttRowController, IRowController
	{
		/// <summary>
		/// Returns reservation at the given visible row index.
		/// </summary>
		/// <param name="rowIndex">Row index.</param>
		/// <returns>Reservation</returns>
		IReservation GetReservationAt(int rowIndex);

		/// <summary>
		/// Returns selected reservations.
		/// </summary>
		/// <returns>Selected reservations.</returns>
		IReservation[] GetSelectedReservations();

		/// <summary>
		/// Returns the current reservation.
		/// </summary>
		IReservation GetCurrentReservation();
	}
}
