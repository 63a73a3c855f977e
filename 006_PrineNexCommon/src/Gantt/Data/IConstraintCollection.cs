using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Collection of constraints.
	/// </summary>
	public interface IConstraintCollection : ICollection<IConstraint>
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Adds the given constraints.
		/// </summary>
		/// <param name="constraints">Constraints.</param>
		void AddRange(IConstraint[] constraints);

		/// <summary>
		/// Removes the given constraints.
		/// </summary>
		/// <param name="constraints">Constraints.</param>
		void RemoveRange(IConstraint[] constraints);
	}
}
