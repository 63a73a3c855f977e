using System;
namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// This class holds additionnal extensions methodes for the IActivity interface, 
	/// because C# does not allow inherited modification of already existing interface
	/// </summary>
	public static class IIQActivityExtensions
	{
		/// <summary>
		/// Check if this activity is overdue.
		/// </summary>
		/// <param name="activity"></param>
		/// <returns>True if and only if the activity has not been marked as
		/// fully complete and is ending after today's date.</returns>
		public static bool IsOverdue(this IActivity activity)
		{
			// A summary is overdue only through its children; its own dates and completion are not
			// checked.
			if (activity.IsSummary)
			{
				foreach (IActivity child in activity.ChildActivities) 
				{
					if (child.IsOverdue())
						return true;
				}
			}
			else if (activity.WorkComplete < 1f && activity.EndTime < DateTime.Now)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if the specified activity has one or more violated constraints.
		/// </summary>
		/// <param name="activity"></param>
		/// <returns>True if the specified activity has one or more violated constraints; false, otherwise.</returns>
		public static bool IsViolated(this IActivity activity)
		{
			// A constraint linked to the activity on both ends is counted twice, which does not
			// change the answer.
			return GanttModelUtil.GetViolatedConstraints(activity).Length > 0;
		}
	}
}
