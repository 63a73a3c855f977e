using System;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
    /// <summary>
    /// Interface for cell editor used in TreeTable.
    /// </summary>
    public interface ITreeTableCellEditor
    {
        /// <summary>
        /// Event fired when the editing stop
        /// </summary>
        event EventHandler EditingStopped;

        /// <summary>
        /// Event fired when the editing has been modified
        /// and should be validated.
        /// </summary>
        event EventHandler EditingValidated;

        /// <summary>
        /// Returns the edited cell value.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Validates the specified editing.
        /// </summary>
        void ValidateEditing();

        /// <summary>
        /// Stops the editing.
        /// </summary>
        void StopEditing();

        /// <summary>
        /// Returns the editor component that will be used to
        /// edit the cell.
        /// </summary>
        /// <param name="table">Table</param>
        /// <param name="value">Value to edit.</param>
        /// <param name="isSelected">If the cell is selected.</param>
        /// <param name="row">Row index.</param>
        /// <param name="column">Table column index</param>
        /// <returns>Editor component.</returns>
        Control GetEditorControl(TreeTable table,
            object value, bool isSelected, int row, int column);

    }
}
