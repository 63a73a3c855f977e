namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="GanttModel.LevelingProgress"/> event.
	/// </summary>
	/// <param name="source">The model source.</param>
	/// <param name="e">Information about the event</param>
	/// <seealso cref="GanttModel.LevelingProgress"/>
	public delegate void LevelingProgressEventHandler(object source, LevelingProgressEventArgs e);
}
