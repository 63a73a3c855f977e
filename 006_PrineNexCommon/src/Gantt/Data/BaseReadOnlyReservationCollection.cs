using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The reservations of one activity (or of one resource). Read-only for users: the model
	/// keeps it up to date as reservations are added to or removed from the model.
	/// </summary>
	public class BaseReadOnlyReservationCollection : ICollection, IEnumerable<IReservation>
	{
		private readonly List<IReservation> _list = new List<IReservation>();

		internal void OnReservationAdded(IReservation reservation)
		{
			_list.Add(reservation);
		}

		internal void OnReservationRemoved(IReservation reservation)
		{
			_list.Remove(reservation);
		}

		/// <summary>
		/// Gets the reservation at the given index.
		/// </summary>
		public IReservation this[int index]
		{
			get { return _list[index]; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool Contains(IReservation reservation)
		{
			return _list.Contains(reservation);
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)_list).CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public IEnumerator<IReservation> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
