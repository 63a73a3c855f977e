namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Defines possible behaviors of the mouse when we drag reservations within
	/// the chart sheet.
	/// </summary>
	/// <seealso cref="GanttChart.MoveReservationMode"/>
	public enum MoveReservationMode
	{

		/// <summary>
		/// Default behavior. The reservation moves according to position.
		/// </summary>
		Free,

		/// <summary>
		/// The reservation moving is automatic: 
		/// if it is moved one row up the first resource is set to be the one before it 
		/// in the Resources cell, and the others are left removed. If it is moved one row
		/// down, the other resource is set to be the one after it in the Resources cell.
		/// If no such resource exists, a new reservation is created with the next resource
		/// from the list.
		/// If there is no next/previous resource in the list, nothing changes.
		/// </summary>
		Automatic,


		/// <summary>
		/// Means that mouse down or mouse up actions do not affect the reservation.
		/// Moving up or down into the sheet must be done using the Up/Down keys.
		/// </summary>
		WithKeyboardOnly
	}
}
