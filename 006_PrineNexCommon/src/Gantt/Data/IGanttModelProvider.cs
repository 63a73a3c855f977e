namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Provides a Gantt model.
	/// </summary>
	public interface IGanttModelProvider
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			// Lets components reach a model without holding it directly.
			get;
		}
	}
}
