namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TableColumns.ColumnsChanged"/> event.
	/// </summary>
	/// <param name="sender">The column collection sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void TableColumnsChangeEventHandler(object sender, TableColumnsChangeEventArgs e);
}
