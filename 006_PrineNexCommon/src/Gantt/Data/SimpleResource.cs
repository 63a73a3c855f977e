namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The resource class of a <see cref="SimpleGanttModel"/>.
	/// </summary>
	public class SimpleResource : BaseResource
	{
		/// <summary>
		/// Creates a resource of the given model; add it to the model to make it part of it.
		/// </summary>
		protected internal SimpleResource(SimpleGanttModel model) : base(model)
		{
		}
	}
}
