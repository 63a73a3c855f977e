using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Action performed on the reservations collection.
	/// </summary>
	public enum ReservationsAction
	{
		/// <summary>
		/// Reservations have been added.
		/// </summary>
		Add,

		/// <summary>
		/// Reservations have been deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// One or several properties of reservations have changed.
		/// </summary>
		PropertyChange,

		/// <summary>
		/// Reservations collection has been reset from the outside.
		/// </summary>
		Reset
	}
}
