namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the 
	/// GanttChart.QueryReservationZOrder event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="QueryReservationZOrderEventArgs"/> that contains the event data.</param>
	/// <seealso cref="GanttChart.QueryReservationZOrder"/>
	public delegate void QueryReservationZOrderEventHandler(object sender, QueryReservationZOrderEventArgs e);
}
