using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// The IRowController interface is the row controller
	/// used for all TreeTable rows.
	/// </summary>
	public interface IRowController
	{
		/// <summary>
		/// Event fired when anything that change the
		/// rows or the selection has changed.
		/// </summary>
		event RowControllerChangeEventHandler RowControllerChanged;

		/// <summary>
		/// Returns the number of visible rows.
		/// </summary>
		int RowCount { get; }

		/// <summary>
		/// Returns the value at the given row index that must be visible.
		/// </summary>
		/// <param name="row">The index of one visible row in controller.</param>
		/// <returns>Value assiociated to that row</returns>
		object GetValueAt(int row);

		/// <summary>
		/// Returns the row index of a value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>
		/// Row index if value is found and is visible, otherwise -1.
		/// </returns>
		int IndexOfRow(object value);

		/// <summary>
		/// Gets or sets the index of the first visible row.
		/// </summary>
		int FirstVisibleRow
		{
			// Changing this scrolls the view; listeners get a Scroll action.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a boolean indicating if the first 
		/// visible row is currently adjusting. 
		/// It causes the value change event to be fired if true.
		/// </summary>
		bool FirstVisibleRowAdjusting
		{
			// While true, intermediate scroll positions raise change events.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the current row.
		/// </summary>
		int CurrentRow
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a boolean indicating if the selection is 
		/// adjusting. It causes the value change event to be fired
		/// if true.
		/// </summary>
		bool SelectionAdjusting
		{
			// While true, each intermediate selection step raises change events.
			get;
			set;
		}

		/// <summary>
		/// Set the selection between both indices.
		/// </summary>
		/// <param name="index0">First row.</param>
		/// <param name="index1">Last row.</param>
		void SetSelectionInterval(int index0, int index1);


		/// <summary>
		/// Adds the given rows to the selection.
		/// </summary>
		/// <param name="index0">First row.</param>
		/// <param name="index1">Last row.</param>
		void AddSelectionInterval(int index0, int index1);


		/// <summary>
		/// Removes the given rows from the selection.
		/// </summary>
		/// <param name="index0">First row.</param>
		/// <param name="index1">Last row.</param>
		void RemoveSelectionInterval(int index0, int index1);


		/// <summary>
		/// Selects or not the given row.
		/// </summary>
		/// <param name="row">Row.</param>
		/// <param name="value">Value, boolean (true is selected).</param>
		void SetSelected(int row, bool value);


		/// <summary>
		/// Gives a boolean indicating if the given row is selected.
		/// </summary>
		/// <param name="row">Row.</param>
		/// <returns>
		/// Boolean value, true if the row is selected
		/// </returns>
		bool IsSelected(int row);


		/// <summary>
		/// Returns information about the current selection.
		/// </summary>
		/// <returns>Selected rows.</returns>
		int[] GetSelection();


		/// <summary>
		/// Clears the selection.
		/// </summary>
		void ClearSelection();


		/// <summary>
		/// Gives the layout top Y position of the given visible row.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <returns>
		/// Y position in layout coordinates.
		/// </returns>
		int GetRowPosition(int row);


		/// <summary>
		/// Gives the row height of the given visible row.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <returns>Row height in pixels.</returns>
		int GetRowHeight(int row);


		/// <summary>
		/// Sets the height of the given visible row.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <param name="height">Row height in pixels.</param>
		void SetRowHeight(int row, int height);

		/// <summary>
		/// Sets all row heights
		/// </summary>
		void SetRowHeights(int height);

	}
}
