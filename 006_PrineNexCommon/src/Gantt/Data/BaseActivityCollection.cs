namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The child activities of an activity, or the top-level activities of a model. Changes go
	/// through the model events (ActivitiesChanging then ActivitiesChanged), so the model
	/// validates, indexes and can cancel them; the children of an activity that is not in a model
	/// change silently.
	/// </summary>
	public class BaseActivityCollection : BaseGanttTreeCollection<IActivity, ActivitiesChangeEventArgs>, IActivityCollection
	{
		/// <summary>
		/// Creates the top-level activity collection of a model.
		/// </summary>
		public BaseActivityCollection(BaseGanttModel model) : base(model, null, GanttItemKinds.Activities)
		{
		}

		/// <summary>
		/// Creates the child activity collection of an activity.
		/// </summary>
		public BaseActivityCollection(BaseActivity owner) : base(null, owner, GanttItemKinds.Activities)
		{
		}

		/// <summary>
		/// Gets the activity owning this collection, or null for the top-level activities.
		/// </summary>
		public IActivity Activity
		{
			get { return Owner; }
		}
	}
}
