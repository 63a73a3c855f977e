namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the 
	/// GanttChart.HitTestConstraintLink event
	/// </summary>
	/// <seealso cref="GanttChart.HitTestConstraintLink"/>
	public delegate void HitTestConstraintLinkEventHandler(object sender, HitTestConstraintLinkEventArgs e);
}
