using System;

namespace PrineNex.Common.Windows.Forms
{
    /// <summary>
    /// Interface for row grouping added to the
    /// TreeModel view.
    /// </summary>
    public interface IRowGroup
    {
        /// <summary>
        /// Raised when grouping changes, so the view can regroup its rows.
        /// </summary>
        event EventHandler RowGroupChanged;

        /// <summary>
        /// Gets the group of the specified row.
        /// </summary>
        /// <param name="view">The tree model view.</param>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        object GetGroup(TreeModelView view, object row);
        /// <summary>
        /// The grouping this instance applies; NoGroup means rows stay ungrouped.
        /// </summary>
        SchedulePlanningGroups Type { get; }
    }
}
