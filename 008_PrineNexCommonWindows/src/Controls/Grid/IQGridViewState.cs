using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace PrineNex.Common.Windows.Controls.Grid
{
    /// <summary>
    /// Holds a grid's selection, expansion, focus and scroll position as row numbers, so they can
    /// be captured and put back later; null arrays mean nothing was recorded.
    /// </summary>
    public class IQGridViewState
    {
        /// <summary>
        /// Gets or sets the selected rows.
        /// </summary>
        /// <value>
        /// The selected rows.
        /// </value>
        public int[] SelectedRows { get; set; }
        /// <summary>
        /// Gets or sets the expanded rows.
        /// </summary>
        /// <value>
        /// The expanded rows.
        /// </value>
        public int[] ExpandedRows { get; set; }
        /// <summary>
        /// Gets or sets the index of the focused row.
        /// </summary>
        /// <value>
        /// The index of the focused row.
        /// </value>
        public int FocusedRow { get; set; }
        /// <summary>
        /// Gets or sets the index of the top row.
        /// </summary>
        /// <value>
        /// The index of the top row.
        /// </value>
        public int TopRowIndex { get; set; }
    }
}
