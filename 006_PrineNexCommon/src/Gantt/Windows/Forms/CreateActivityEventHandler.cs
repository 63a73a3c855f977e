namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="!:GanttChart.CreateActivity"/> event.
	/// </summary>
	/// <param name="sender">The chart control sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void CreateActivityEventHandler(object sender, CreateActivityEventArgs e);
}
