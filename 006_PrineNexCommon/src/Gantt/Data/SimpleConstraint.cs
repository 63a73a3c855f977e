namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The constraint class of a <see cref="SimpleGanttModel"/>.
	/// </summary>
	public class SimpleConstraint : BaseConstraint
	{
		/// <summary>
		/// Creates a constraint of the given model; add it to the model to make it part of it.
		/// </summary>
		protected internal SimpleConstraint(SimpleGanttModel model, IActivity fromActivity, IActivity toActivity, ConstraintType type)
			: base(model, fromActivity, toActivity, type)
		{
		}
	}
}
