namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the ActivityBarStyleRequest event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawBarStyleEventArgs"/> that contains the event data.</param>
	/// <seealso cref="GanttChart.ActivityBarStyleRequest"/>
	public delegate void DrawBarStyleEventHandler(object sender, DrawBarStyleEventArgs e);
}
