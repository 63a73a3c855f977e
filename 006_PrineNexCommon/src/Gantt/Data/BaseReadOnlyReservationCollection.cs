using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The reservations of one activity (or of one resource). Read-only for users: the model
	/// keeps it up to date as reservations are added to or removed from the model.
	/// </summary>
	public class BaseReadOnlyReservationCollection : ICollection, IEnumerable<IReservation>
	{
		private readonly List<IReservation> _list = new List<IReservation>();
		private readonly bool _ofActivity;

		/// <summary>
		/// Creates the reservations of an activity (<paramref name="ofActivity"/> true) or of a
		/// resource.
		/// </summary>
		public BaseReadOnlyReservationCollection(bool ofActivity)
		{
			_ofActivity = ofActivity;
		}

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

		/// <summary>
		/// Returns the names of the reserved resources (for an activity) or of the reserving
		/// activities (for a resource), separated by commas, each followed by its units in
		/// percent when they are not 100%.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (IReservation reservation in _list)
			{
				object other = _ofActivity ? (object)reservation.Resource : reservation.Activity;
				if (other == null)
					continue;
				if (text.Length != 0)
					text.Append(", ");
				text.Append(other);
				if (reservation.Units != 1f)
					text.Append(" [").Append((reservation.Units * 100f).ToString("0.##", CultureInfo.CurrentCulture)).Append("%]");
			}
			return text.ToString();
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
