using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Constraint between two activities.
	/// </summary>
	public interface IConstraint
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Gets whether the constraint belongs to a model.
		/// </summary>
		bool IsInModel
		{
			get;
		}

		/// <summary>
		/// Gets the source activity.
		/// </summary>
		IActivity FromActivity
		{
			get;
		}

		/// <summary>
		/// Gets the target activity.
		/// </summary>
		IActivity ToActivity
		{
			get;
		}

		/// <summary>
		/// Gets or sets the constraint type.
		/// </summary>
		ConstraintType Type
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets additional information.
		/// </summary>
		string Info
		{
			get;
			set;
		}
	}
}
