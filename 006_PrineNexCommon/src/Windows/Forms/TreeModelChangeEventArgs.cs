using System;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Provides data for tree model events.
  /// </summary>
  public class TreeModelChangeEventArgs : EventArgs
  {
    TreeModelAction _action;
    object _node;
    int _index;
    int _oldIndex;
    object[] _children;
    string _property;
    object _value;

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a reset of the entire tree.
    /// </summary>
    public TreeModelChangeEventArgs()
    {
      this._action = TreeModelAction.Reset;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a reset of the specified node.
    /// </summary>
    /// <param name="node">The node that was reset.</param>
    public TreeModelChangeEventArgs(object node)
    {
      this._action = TreeModelAction.Reset;
      this._node = node;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a structure change, an insertion or a deletion.
    /// </summary>
    /// <param name="action">The type of change being performed on the
    /// structure.</param>
    /// <param name="node">The parent node whose structure has changed.</param>
    /// <param name="index">The index of the node if the action is
    /// TreeModelAction.Insert or TreeModelAction.Delete.</param>
    /// <param name="children">The child nodes affected.</param>
    public TreeModelChangeEventArgs(TreeModelAction action, object node, int index, object[] children)
    {
      this._action = action;
      this._node = node;
      this._index = index;
      this._children = children;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a node value change.
    /// </summary>
    /// <param name="node">The node whose value has changed.</param>
    /// <param name="propertyName">The property that has changed, may be null if not known.</param>
    /// <param name="value">The new value, may be null if not known.</param>
    public TreeModelChangeEventArgs(object node, string propertyName, object value)
    {
      this._action = TreeModelAction.PropertyChange;
      // A single changed node is stored as a one-element Nodes array, and Node stays null for a
      // property change.
      this._children = new object[]{node};
      this._property = propertyName;
      this._value = value;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a node value change.
    /// </summary>
    /// <param name="nodes">The nodes whose value has changed.</param>
    /// <param name="propertyName">The property that has changed, may be null if not known.</param>
    public TreeModelChangeEventArgs(object[] nodes, string propertyName)
    {
      this._action = TreeModelAction.PropertyChange;
      this._children = nodes;
      this._property = propertyName;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing a node value change.
    /// </summary>
    /// <param name="propertyName">The property that has changed.</param>
    public TreeModelChangeEventArgs(string propertyName)
    {
      this._action = TreeModelAction.PropertyChange;
      // Nodes is null here, meaning the property changed without naming any particular node.
      this._property = propertyName;
    }

    /// <summary>
    /// Initializes a new instance of the TreeModelChangeEventArgs
    /// class, representing the move of a node to another parent or position.
    /// </summary>
    /// <param name="node">The node that was moved.</param>
    /// <param name="oldParent">The previous parent of the node.</param>
    /// <param name="oldIndex">The previous index of the node.</param>
    /// <param name="newParent">The new parent of the node.</param>
    /// <param name="index">The new index of the node.</param>
    public TreeModelChangeEventArgs(object node, object oldParent, int oldIndex, object newParent, int index)
    {
      _action = TreeModelAction.Move;
      _node = node;
      _index = index;
      _oldIndex = oldIndex;
      // For a move, Nodes holds the old parent and the new parent rather than the affected
      // children. OldParent and NewParent rely on this layout.
      _children = new object[]{oldParent, newParent};
    }

    /// <summary>
    /// Gets the node involved in the event.
    /// </summary>
    /// <value>The node involved in the event.</value>
    public object Node
    {
      get { return this._node; }
    }

    /// <summary>
    /// Gets the nodes involved in the event.
    /// </summary>
    /// <value>The nodes involved in the event.</value>
    public object[] Nodes
    {
      get { return this._children; }
    }

    /// <summary>
    /// Gets the node index for the node involved in the event.
    /// </summary>
    /// <value>The node index for the node involved in the event.</value>
    public int Index
    {
      get { return this._index; }
    }

    /// <summary>
    /// Gets the old node index.
    /// </summary>
    /// <value>The old node index, if the event type is TreeModelAction.Move,
    /// 0 otherwise.</value>
    public int OldIndex
    {
      get { return this._oldIndex; }
    }

    /// <summary>
    /// Gets the root of the subtree involved in the event.
    /// </summary>
    /// <value>The root of the subtree involved in the event.</value>
    public object[] Children
    {
      get { return this._children; }
    }

    /// <summary>
    /// Gets the action that caused the event.
    /// </summary>
    /// <value>One of the TreeModelAction values.</value>
    public TreeModelAction Action
    {
      get { return this._action; }
    }

    /// <summary>
    /// Gets the property name that changed, if known.
    /// </summary>
    /// <value>The property name or null.</value>
    public string Property
    {
      get { return this._property; }
    }

    /// <summary>
    /// Gets the property value that changed, if known.
    /// </summary>
    /// <value>The property value or null.</value>
    public object Value
    {
      get { return this._value; }
    }

    /// <summary>
    /// Gets the previous parent of a moved node.
    /// </summary>
    public object OldParent
    {
      // Valid only for Move events; for other actions the array is null or has a different
      // meaning, and reading it can throw or return an unrelated node.
      get { return this._children[0]; }
    }

    /// <summary>
    /// Gets the new parent of a moved node.
    /// </summary>
    public object NewParent
    {
      get { return this._children[1]; }
    }
  }
}
