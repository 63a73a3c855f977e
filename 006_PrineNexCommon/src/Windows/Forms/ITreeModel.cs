using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Interface describing a tree model.
	/// </summary>
	public interface ITreeModel
	{
		/// <summary>
		/// Event fired when the content of the tree changes.
		/// </summary>
		event TreeModelChangeEventHandler TreeModelChanged;

		/// <summary>
		/// Returns child of node at index location.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <param name="index">Index.</param>
		/// <returns>Returns child of node at index location.</returns>
		object GetChild(object node, int index);

		/// <summary>
		/// Returns the number of children of node.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <returns>Returns the number of children of node.</returns>
		int GetChildCount(object node);

		/// <summary>
		/// Returns true if node is a leaf.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <returns>Returns true if node is a leaf.</returns>
		bool IsLeaf(object node);

		/// <summary>
		/// Gets the parent of node.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <returns>The parent of node.</returns>
		object GetParent(object node);

		/// <summary>
		/// Gets the index of child in parent data recursive.
		/// </summary>
		/// <param name="parent">Parent data.</param>
		/// <param name="child">Child data.</param>
		/// <returns>Index of child in parent data recursive.</returns>
		int GetIndexOfChild(object parent, object child);

		/// <summary>
		/// Determines if parent data node contains child
		/// data node recursivly.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <returns>Returns true of node is contained in model.</returns>
		bool Contains(object node);
	}
}
