namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// All the constraints of a model. Changes go through the model events (ConstraintsChanging
	/// then ConstraintsChanged), so the model validates and can cancel them.
	/// </summary>
	public class BaseConstraintCollection : BaseGanttItemCollection<IConstraint, ConstraintsChangeEventArgs>, IConstraintCollection
	{
		/// <summary>
		/// Creates the constraint collection of a model.
		/// </summary>
		public BaseConstraintCollection(BaseGanttModel model) : base(model, GanttItemKinds.Constraints)
		{
		}

		/// <summary>
		/// Removes constraints of the collection. When <paramref name="cancelable"/> is false no
		/// ConstraintsChanging event is raised: the removal follows another change (such as the
		/// deletion of their activities) and cannot be refused.
		/// </summary>
		/// <returns>Whether the constraints were removed.</returns>
		internal bool RemoveConstraints(IConstraint[] constraints, bool cancelable)
		{
			return RemoveItems(constraints, cancelable);
		}
	}
}
