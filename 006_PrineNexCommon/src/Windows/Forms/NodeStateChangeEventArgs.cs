namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TreeTable.NodeStateChange"/> event. 
	/// </summary>
	/// <param name="sender">The tree table sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void NodeStateChangeEventHandler(object sender, NodeStateChangeEventArgs e);

	/// <summary>
	/// Provides data for the <see cref="TreeTable.NodeStateChanging"/> and
	/// <see cref="TreeTable.NodeStateChanged"/> events.
	/// </summary>
	public class NodeStateChangeEventArgs : System.ComponentModel.CancelEventArgs
	{
		private object _node;
		private bool _expanded;

		/// <summary>
		/// Initializes a new instance of the NodeStateChangeEventArgs class.
		/// </summary>
		/// <param name="node">The node being expanded or collapsed.</param>
		/// <param name="expanded">True when the node is expanded, false when it is collapsed.</param>
		public NodeStateChangeEventArgs(object node, bool expanded)
		{
			_node = node;
			_expanded = expanded;
		}

		/// <summary>
		/// Gets the node being expanded or collapsed.
		/// </summary>
		public object Node
		{
			get { return _node; }
		}

		/// <summary>
		/// Gets whether the node is expanded (true) or collapsed (false).
		/// </summary>
		public bool Expanded
		{
			get { return _expanded; }
		}
	}
}
