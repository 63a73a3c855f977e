using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Action performed on the row controller.
	/// </summary>
	public enum RowControllerAction
	{
		/// <summary>
		/// Scrolling action.
		/// </summary>
		Scroll,

		/// <summary>
		/// Rows have been added.
		/// </summary>
		Add,

		/// <summary>
		/// Rows have been deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// A row's height changed.
		/// </summary>
		Resize,

		/// <summary>
		/// Current row changed.
		/// </summary>
		CurrentRow,

		/// <summary>
		/// Selection changed.
		/// </summary>
		SelectionChanged,

		/// <summary>
		/// Row content changed.
		/// </summary>
		Change,

		/// <summary>
		/// Rows have been reset.
		/// </summary>
		Reset
	}
}
