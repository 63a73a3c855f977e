using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Event arguments passed to IReservationChanged events
	/// </summary>
	public class ReservationsChangeEventArgs : EventArgs
	{
		private IReservation[] _reservations;
		private ReservationsAction _action;
		private string _property;
		private object _value;
		private object _oldValue;
		private bool _cancel;
		/// <summary>
		/// Is this event the result of some internal process ?
		/// </summary>
		private bool _synthetic;

		/// <summary>
		/// Default arguments describe a Reset with no reservations, so Reservations stays null.
		/// </summary>
		public ReservationsChangeEventArgs()
		{
			_action = ReservationsAction.Reset;
		}

		/// <summary>
		/// A single reservation is wrapped in a one item array so Reservations and Reservation
		/// agree.
		/// </summary>
		public ReservationsChangeEventArgs(IReservation reservation, ReservationsAction action)
		{
			_reservations = new IReservation[] { reservation };
			_action = action;
			_property = null;
			_value = null;
		}

		public ReservationsChangeEventArgs(IReservation reservation, string propertyName, object value, object oldValue)
		{
			_reservations = new IReservation[] { reservation };
			_action = ReservationsAction.PropertyChange;
			_property = propertyName;
			_value = value;
			_oldValue = oldValue;
		}

		/// <summary>
		/// The array is kept as given, not copied, so later changes to it show through
		/// Reservations.
		/// </summary>
		public ReservationsChangeEventArgs(IReservation[] reservations, ReservationsAction action)
		{
			_reservations = reservations;
			_action = action;
			_property = null;
			_value = null;
		}

		/// <summary>
		/// Returns the first reservation in list (if any), otherwise null.
		/// </summary>
		public IReservation Reservation
		{
			get 
			{
				// Null as well as an empty array gives null, so callers need no length check.
				if(_reservations == null || _reservations.Length==0)
					return null;
				return _reservations[0];
			}
		}

		/// <summary>
		/// The full reservations array.
		/// </summary>
		public IReservation[] Reservations
		{
			get { return _reservations; }
		}

		/// <summary>
		/// The action that raised this event.
		/// </summary>
		public ReservationsAction Action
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
		/// cancels the action.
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
