using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// A ready-to-use Gantt model creating <see cref="SimpleActivity"/>, <see cref="SimpleResource"/>,
	/// <see cref="SimpleConstraint"/> and <see cref="SimpleReservation"/> objects.
	/// </summary>
	[Description("Represents a Gantt data model.")]
	public class SimpleGanttModel : BaseGanttModel
	{
		/// <summary>
		/// Creates an empty model.
		/// </summary>
		public SimpleGanttModel()
		{
		}

		public override IActivity NewActivity()
		{
			return new SimpleActivity(this);
		}

		public override IResource NewResource()
		{
			return new SimpleResource(this);
		}

		public override IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type)
		{
			return new SimpleConstraint(this, fromActivity, toActivity, type);
		}

		public override IReservation NewReservation(IActivity activity, IResource resource)
		{
			return new SimpleReservation(this, activity, resource);
		}
	}
}
