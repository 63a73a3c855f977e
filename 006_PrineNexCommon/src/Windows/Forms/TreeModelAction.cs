using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Action performed on the tree model.
	/// </summary>
	public enum TreeModelAction
	{
		/// <summary>
		/// Nodes have been added.
		/// </summary>
		Add,

		/// <summary>
		/// Nodes have been deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// Nodes have been moved.
		/// </summary>
		Move,

		/// <summary>
		/// One or several properties of nodes have changed.
		/// </summary>
		PropertyChange,

		/// <summary>
		/// Model has been reset from the outside.
		/// </summary>
		Reset

	}
}
