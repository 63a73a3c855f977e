using System;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Collection of activities.
	/// </summary>
	public interface IActivityCollection : ICollection<IActivity>
	{
		/// <summary>
		/// Gets the activity owning this collection.
		/// </summary>
		IActivity Activity
		{
			// The owning activity; the root collection returned by IGanttModel.Activities has no
			// owning activity to report.
			get;
		}

		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Gets the activity at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		IActivity this[int index]
		{
			// The index is a position among direct children only, not in the whole activity tree.
			get;
		}

		/// <summary>
		/// Adds the given activities.
		/// </summary>
		/// <param name="activities">Activities.</param>
		void AddRange(IActivity[] activities);

		/// <summary>
		/// Returns the index of the given activity.
		/// </summary>
		/// <param name="activity">Activity.</param>
		/// <returns>Index.</returns>
		int IndexOf(IActivity activity);

		/// <summary>
		/// Inserts an activity at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="activity">Activity.</param>
		void Insert(int index, IActivity activity);

		/// <summary>
		/// Inserts activities at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="activities">Activities.</param>
		void InsertRange(int index, IActivity[] activities);

		/// <summary>
		/// Removes a range of activities.
		/// </summary>
		/// <param name="index">First index.</param>
		/// <param name="count">Number of activities.</param>
		void RemoveRange(int index, int count);
	}
}
