using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Event arguments passed to ResourceChanged events.
	/// </summary>
	/// <remarks>No TimeEvents here, this is linked to the reservation model.</remarks>
	public class ResourcesChangeEventArgs : EventArgs
	{
		private ResourcesAction _action;
		private IResource _resource;
		private int _index;
		private int _oldIndex;
		private IResource[] _children;
		private string _property;
		private object _value;
		private object _oldValue;
		private bool _cancel;
		/// <summary>
		/// Is this event the result of some internal process ?
		/// </summary>
		private bool _synthetic;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ResourcesChangeEventArgs() : this((IResource)null)
		{
		}

		/// <summary>
		/// Construct a model change event arguments
		/// </summary>
		public ResourcesChangeEventArgs(IResource resource) : this(ResourcesAction.Reset, resource)
		{
		}

		/// <summary>
		/// Construct a model change event arguments
		/// </summary>
		public ResourcesChangeEventArgs(ResourcesAction action, IResource resource)
		{
			_action = action; 
			_resource = resource;
		}

		/// <summary>
		/// Construct property change argument event
		/// </summary>
		/// <param name="resource"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		/// <param name="oldValue"></param>
		public ResourcesChangeEventArgs(IResource resource, string propertyName, object value, object oldValue)
		{
			_action = ResourcesAction.PropertyChange;
			_resource = resource;
			_children = null;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;
		}

		/// <summary>
		/// Construct additon/removal event
		/// </summary>
		public ResourcesChangeEventArgs(ResourcesAction action, IResource resource, int index, IResource[] children)
		{
			_action = action;
			_resource = resource;
			_index = index;
			_children = children;
		}

		/// <summary>
		/// Construct move event
		/// </summary>
		public ResourcesChangeEventArgs(IResource resource, IResource oldParent, int oldIndex, IResource newParent, int index)
		{
			_action = ResourcesAction.Move;
			_resource = resource;
			_index = index;
			_oldIndex = oldIndex;
			// For a move, Children holds the old and new parent rather than children, which
			// OldParent and NewParent read back.
			_children = new IResource[] { oldParent, newParent };
		}

		/// <summary>
		/// The resource this event refers to
		/// </summary>
		public IResource Resource
		{
			get { return _resource; }
		}

		/// <summary>
		/// The parent of this resource BEFORE the move
		/// </summary>
		public IResource OldParent
		{
			// Only valid on move events; for other actions Children may be null or hold real
			// children.
			get { return _children[0]; }
		}
		
		/// <summary>
		/// The parent of this resource AFTER the move
		/// </summary>
		public IResource NewParent
		{
			get { return _children[1]; }
		}

		/// <summary>
		/// Children concerned by move/insert/remove events
		/// </summary>
		public IResource[] Children
		{
			get { return _children; }
		}

		/// <summary>
		/// The action that raised this event
		/// </summary>
		public ResourcesAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Name of the property that is going to change
		/// </summary>
		public string Property
		{
			get { return _property; }
		}

		/// <summary>
		/// New property value
		/// </summary>
		public object Value
		{
			// Writable so a handler can replace the value that is about to be applied.
			set { _value = value; }
			get { return _value; }
		}

		/// <summary>
		/// Old property value
		/// </summary>
		public object OldValue
		{
			get { return _oldValue; }
		}

		/// <summary>
		/// Insertion point
		/// </summary>
		public int Index
		{
			get { return _index; }
		}

		/// <summary>
		/// Old index, this is the point where the item has been removed.
		/// </summary>
		public int OldIndex
		{
			get { return _oldIndex; }
		}

		/// <summary>
		/// Cancels the resources change
		/// </summary>
		public bool Cancel
		{
			// Handlers set this to veto the change before it is applied.
			set { _cancel = value; }
			get { return _cancel; }
		}

		/// <summary>
		/// Is this event causing an internal adjustment ? 
		/// That is, the user didn't ask for this change explicitly... 
		/// e.g. moving a summary activity, the children have to be moved as well.
		/// </summary>
		/// <remarks>
		/// If this method return false, the event has been triggered implicitly, this may be due
		/// to the PropertyChange of a child activity or to some middle ware functionnality activation
		/// (autolinks + moving)
		/// </remarks>
		public bool Synthetic
		{
			get { return _synthetic; }
			set { _synthetic = value; }
		}
	}
}
