namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TreeTable.QueryNodeIndex"/> event. 
	/// </summary>
	/// <param name="sender">The tree table sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void QueryNodeIndexEventHandler(object sender, QueryNodeIndexEventArgs e);
}
