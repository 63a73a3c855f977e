using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Interface for row filter added to the
	/// TreeModel view.
	/// </summary>
	public interface IRowFilter
	{
		/// <summary>
		/// Query if a given row can pass the filter.
		/// </summary>
	    /// <param name="view">The view to whoch the filter is added</param>
		/// <param name="row">The row.</param>
		/// <returns>True if the row supports filter.</returns>
        bool FilterRow(TreeModelView view, object row);
        


		/// <summary>
		/// Raised when the filter's criteria change, so the view can refilter its rows.
		/// </summary>
		event EventHandler RowFilterChanged;

	}
}
