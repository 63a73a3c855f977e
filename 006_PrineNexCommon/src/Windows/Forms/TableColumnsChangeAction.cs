namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Actions performed on the table column collection.
	/// </summary>
	public enum TableColumnsChangeAction
	{
		/// <summary>
		/// Table content changed (rows).
		/// </summary>
		ColumnsCleared,

		/// <summary>
		/// Columns have been added.
		/// </summary>
		ColumnsAdded,

		/// <summary>
		/// Columns have been removed.
		/// </summary>
		ColumnsRemoved,

		/// <summary>
		/// A column has been replaced.
		/// </summary>
		ColumnReplaced,

		/// <summary>
		/// A column has been moved.
		/// </summary>
		ColumnMoved
	}
}
