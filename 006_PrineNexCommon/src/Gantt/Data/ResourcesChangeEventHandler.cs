namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="GanttModel.ResourcesChanged"/> or 
	/// <see cref="GanttModel.ResourcesChanging"/> event.
	/// </summary>
	/// <param name="sender">The model source.</param>
	/// <param name="e">Information about the event</param>
	/// <seealso cref="GanttModel.ResourcesChanging"/>
	public delegate void ResourcesChangeEventHandler(object sender, ResourcesChangeEventArgs e);
}
