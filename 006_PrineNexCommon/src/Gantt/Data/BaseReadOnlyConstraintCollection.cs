namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The constraints starting from (or ending at) one activity. Read-only for users: the model
	/// keeps it up to date as constraints are added to or removed from the model.
	/// </summary>
	public class BaseReadOnlyConstraintCollection : BaseReadOnlyItemCollection<IConstraint>
	{
		internal void OnConstraintAdded(IConstraint constraint)
		{
			AddItem(constraint);
		}

		internal void OnConstraintRemoved(IConstraint constraint)
		{
			RemoveItem(constraint);
		}
	}
}
