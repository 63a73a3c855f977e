using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Action performed on the resource collection.
	/// </summary>
	public enum ResourcesAction
	{
		/// <summary>
		/// Resources have been added.
		/// </summary>
		Add,

		/// <summary>
		/// Resources have been deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// One or several properties of resources have changed.
		/// </summary>
		PropertyChange,

		/// <summary>
		/// A resource and its subtree has been linked to another parent.
		/// </summary>
		Move,

		/// <summary>
		/// Resources collection has been reset from the outside.
		/// </summary>
		Reset
	}
}
