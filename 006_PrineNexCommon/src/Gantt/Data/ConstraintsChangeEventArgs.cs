using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Event arguments passed to IConstraintChanged events
	/// </summary>
	public class ConstraintsChangeEventArgs : EventArgs
	{
		private IConstraint[] _constraints;
		private ConstraintsAction _action;
		private string _property;
		private object _value;
		private object _oldValue;
		private bool _cancel;
		/// <summary>
		/// Is this event the result of some internal process ?
		/// </summary>
		private bool _synthetic;

		/// <summary>
		/// Default arguments describe a Reset with no constraints, so Constraints stays null.
		/// </summary>
		public ConstraintsChangeEventArgs()
		{
			_action = ConstraintsAction.Reset;
		}

		/// <summary>
		/// A single constraint is wrapped in a one item array so Constraints and Constraint agree.
		/// </summary>
		public ConstraintsChangeEventArgs(IConstraint constraint, ConstraintsAction action)
		{
			_constraints = new IConstraint[] { constraint };
			_action = action;
			_property = null;
			_value = null;
		}

		public ConstraintsChangeEventArgs(IConstraint constraint, string propertyName, object value, object oldValue)
		{
			_constraints = new IConstraint[] { constraint };
			_action = ConstraintsAction.PropertyChange;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;
		}

		/// <summary>
		/// The array is kept as given, not copied, so later changes to it show through Constraints.
		/// </summary>
		public ConstraintsChangeEventArgs(IConstraint[] constraints, ConstraintsAction action)
		{
			_constraints = constraints;
			_action = action;
			_property = null;
			_value = null;
		}

		/// <summary>
		/// The first constraint if any exist.
		/// </summary>
		public IConstraint Constraint
		{
			get 
			{
				// Null as well as an empty array gives null, so callers need no length check.
				if(_constraints == null || _constraints.Length==0)
					return null;
				return _constraints[0];
			}
		}

		/// <summary>
		/// The array of constraints involved in this event.
		/// </summary>
		public IConstraint[] Constraints
		{
			get { return _constraints; }
		}

		/// <summary>
		/// The action that raised this event.
		/// </summary>
		public ConstraintsAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Name of the property that is going to change.
		/// </summary>
		public string Property
		{
			get { return _property; }
		}

		/// <summary>
		/// New property value.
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
		/// Cancels the change.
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
