namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TreeTable.NodeStateChange"/> event. 
	/// </summary>
	/// <param name="sender">The tree table sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void NodeStateChangeEventHandler(object sender, NodeStateChangeEventArgs e);
}
