namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The activity class of a <see cref="SimpleGanttModel"/>.
	/// </summary>
	public class SimpleActivity : BaseActivity
	{
		/// <summary>
		/// Creates an activity of the given model; add it to the model to make it part of it.
		/// </summary>
		protected internal SimpleActivity(SimpleGanttModel model) : base(model)
		{
		}
	}
}
