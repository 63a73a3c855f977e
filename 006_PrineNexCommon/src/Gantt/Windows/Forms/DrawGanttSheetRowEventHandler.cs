namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the 
	/// <see cref="!:GanttChart.DrawGanttSheetRow"/> event.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawGanttSheetRowEventArgs"/> that contains the event data.</param>
	public delegate void DrawGanttSheetRowEventHandler(object sender, DrawGanttSheetRowEventArgs e);
}
