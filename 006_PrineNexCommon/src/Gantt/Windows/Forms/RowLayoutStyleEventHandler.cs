namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="GanttChart.RowLayoutStyleChanged"/> event.
	/// </summary>
	/// <param name="sender">The chart control sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void RowLayoutStyleEventHandler(object sender, RowLayoutStyleEventArgs e);
}
