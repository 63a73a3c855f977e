namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="!:GanttChart.LayoutReservations"/> event.
	/// </summary>
	/// <param name="sender">The chart control sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void LayoutReservationsEventHandler(object sender, LayoutReservationsEventArgs e);
}
