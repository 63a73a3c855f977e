namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the GanttChart.DrawConstraintLink event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawConstraintLinkEventArgs"/> that contains the event data.</param>
	/// <seealso cref="GanttChart.DrawConstraintLink"/>
	public delegate void DrawConstraintLinkEventHandler(object sender, DrawConstraintLinkEventArgs e);
}
