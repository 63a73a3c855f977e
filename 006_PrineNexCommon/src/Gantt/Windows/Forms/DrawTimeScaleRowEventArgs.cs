namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the 
	/// <see cref="!:GanttChart.DrawTimeScaleRow"/> event.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawTimeScaleRowEventArgs"/> that contains the event data.</param>
	public delegate void DrawTimeScaleRowEventHandler(object sender, DrawTimeScaleRowEventArgs e);
}
