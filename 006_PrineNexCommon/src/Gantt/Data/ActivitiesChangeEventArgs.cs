using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Event arguments passed to ActivityChanged events
	/// </summary>
	public class ActivitiesChangeEventArgs : EventArgs
	{
		private ActivitiesAction _action;
		private IActivity _activity;
		private int _index;
		private int _oldIndex;
		private IActivity[] _children;
		private string _property;
		private object _value;
		private object _oldValue;
		private bool _cancel;
		/// <summary>
		/// Is this event directly linked to a modification in StartTime, Duration, EndTime or TimeInterval ?
		/// </summary>
		private bool _timeEvent;
		/// <summary>
		/// Is this event the result of some internal process ?
		/// </summary>
		private bool _synthetic;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ActivitiesChangeEventArgs() : this((IActivity)null)
		{
		}

		/// <summary>
		/// Construct a model change event arguments
		/// </summary>
		public ActivitiesChangeEventArgs(IActivity activity) : this(ActivitiesAction.Reset, activity)
		{
		}

		/// <summary>
		/// Construct a model change event arguments
		/// </summary>
		public ActivitiesChangeEventArgs(ActivitiesAction action, IActivity activity)
		{
			_action = action; 
			_activity = activity;
		}

		/// <summary>
		/// Construct property change argument event
		/// </summary>
		/// <param name="activity"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		/// <param name="oldValue"></param>
		public ActivitiesChangeEventArgs(IActivity activity, string propertyName, object value, object oldValue)
		{
			_action = ActivitiesAction.PropertyChange;
			_activity = activity;
			_children = null;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;

			// Only these four property names set the time flag; any other property change leaves
			// it false.
			if (_property == "StartTime" || _property == "EndTime" || _property == "TimeInterval" || _property == "Duration")
				_timeEvent = true;
		}

		/// <summary>
		/// Construct additon/removal event
		/// </summary>
		public ActivitiesChangeEventArgs(ActivitiesAction action, IActivity activity, int index, IActivity[] children)
		{
			_action = action;
			_activity = activity;

			_index = index;
			_children = children;
		}

		/// <summary>
		/// Construct move event
		/// </summary>
		public ActivitiesChangeEventArgs(IActivity activity, IActivity oldParent, int oldIndex, IActivity newParent, int index)
		{
			_action = ActivitiesAction.Move;
			_activity = activity;

			_index = index;
			_oldIndex = oldIndex;
			// For a move, Children holds the old and new parent rather than children, which
			// OldParent and NewParent read back.
			_children = new IActivity[] { oldParent, newParent };
		}

		/// <summary>
		/// The activity this event refers to
		/// </summary>
		public IActivity Activity
		{
			get { return _activity; }
		}

		/// <summary>
		/// The parent of this activity BEFORE the move
		/// </summary>
		public IActivity OldParent
		{
			// Only valid on move events; for other actions Children may be null or hold real
			// children.
			get { return _children[0]; }
		}
		
		/// <summary>
		/// The parent of this activity AFTER the move
		/// </summary>
		public IActivity NewParent
		{
			get { return _children[1]; }
		}

		/// <summary>
		/// Children concerned by move/insert/remove events
		/// </summary>
		public IActivity[] Children
		{
			get { return _children; }
		}

		/// <summary>
		/// The action that raised this event
		/// </summary>
		public ActivitiesAction Action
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
		/// Cancels the activities change
		/// </summary>
		public bool Cancel
		{
			// Handlers set this to veto the change before it is applied.
			set { _cancel = value; }
			get { return _cancel; }
		}

		/// <summary>
		/// Is this event directly linked to a change in Start, Duration, End, or Time interval ?
		/// </summary>
		/// <remarks>
		/// Most of the time, this event result of an explicit modification of properties
		/// linked to Start, Duration, End, or Time interval ; if this is a composite property,
		/// the event could be fired several times, however only one instance of this flag should be
		/// set to true
		/// </remarks>
		public bool TimeEvent
		{
			get { return _timeEvent; } 
			set { _timeEvent = value; } 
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
