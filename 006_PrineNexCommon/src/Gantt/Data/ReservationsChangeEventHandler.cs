namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="GanttModel.ReservationsChanged"/> or 
	/// <see cref="GanttModel.ReservationsChanging"/> event.
	/// </summary>
	/// <param name="sender">The model source.</param>
	/// <param name="e">Information about the event</param>
	/// <seealso cref="GanttModel.ReservationsChanging"/>
	public delegate void ReservationsChangeEventHandler(object sender, ReservationsChangeEventArgs e);
}
