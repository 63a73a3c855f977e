namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// ITreeModel.TreeModelChanged event.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void TreeModelChangeEventHandler(object sender, TreeModelChangeEventArgs e);
}
