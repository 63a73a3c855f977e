namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// GanttChart.BeforeConstraintInteraction event.
	/// </summary>
	/// <param name="sender">The chart control sender</param>
	/// <param name="e">Information about the mouse event</param>
	public delegate void BeforeCreateConstraintEventHandler(object sender, BeforeCreateConstraintEventArgs e);
}
