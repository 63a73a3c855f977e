namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the 
	/// GanttChart.QueryActivityEditable event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="QueryActivityEditableEventArgs"/> that contains the event data.</param>
	/// <seealso cref="GanttChart.QueryActivityEditable"/>
	public delegate void QueryActivityEditableEventHandler(object sender, QueryActivityEditableEventArgs e);
}
