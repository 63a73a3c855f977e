namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the
	///  IRowController.RowControllerChanged event.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void RowControllerChangeEventHandler(object sender, RowControllerChangeEventArgs e);
}
