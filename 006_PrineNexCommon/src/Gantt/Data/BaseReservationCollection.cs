using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// All the reservations of a model. Changes go through the model events (ReservationsChanging
	/// then ReservationsChanged), so the model validates and can cancel them.
	/// </summary>
	public class BaseReservationCollection : IReservationCollection
	{
		private readonly BaseGanttModel _model;
		private readonly List<IReservation> _list = new List<IReservation>();

		/// <summary>
		/// Creates the reservation collection of a model.
		/// </summary>
		public BaseReservationCollection(BaseGanttModel model)
		{
			_model = model;
		}

		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(IReservation reservation)
		{
			AddRange(new IReservation[] { reservation });
		}

		public void AddRange(IReservation[] reservations)
		{
			if (reservations == null)
				throw new ArgumentNullException("reservations");
			if (reservations.Length == 0)
				return;
			foreach (IReservation reservation in reservations)
			{
				BaseReservation c = reservation as BaseReservation;
				if (c == null)
					throw new ArgumentException("Only reservations created by the model can be added.");
				if (c.GanttModel != _model)
					throw new ArgumentException("The reservation belongs to another model: import it first.");
			}
			ReservationsChangeEventArgs e = new ReservationsChangeEventArgs(reservations, ReservationsAction.Add);
			_model.OnReservationsChanging(e);
			if (e.Cancel)
				return;
			_list.AddRange(reservations);
			_model.OnReservationsChanged(e);
		}

		public bool Remove(IReservation reservation)
		{
			if (!_list.Contains(reservation))
				return false;
			return RemoveReservations(new IReservation[] { reservation }, true);
		}

		public void RemoveRange(IReservation[] reservations)
		{
			if (reservations == null)
				throw new ArgumentNullException("reservations");
			List<IReservation> present = new List<IReservation>();
			foreach (IReservation reservation in reservations)
			{
				if (_list.Contains(reservation) && !present.Contains(reservation))
					present.Add(reservation);
			}
			if (present.Count != 0)
				RemoveReservations(present.ToArray(), true);
		}

		/// <summary>
		/// Removes reservations of the collection. When <paramref name="cancelable"/> is false no
		/// ReservationsChanging event is raised: the removal follows another change (such as the
		/// deletion of their activity or resource) and cannot be refused.
		/// </summary>
		/// <returns>Whether the reservations were removed.</returns>
		internal bool RemoveReservations(IReservation[] reservations, bool cancelable)
		{
			ReservationsChangeEventArgs e = new ReservationsChangeEventArgs(reservations, ReservationsAction.Delete);
			if (cancelable)
			{
				_model.OnReservationsChanging(e);
				if (e.Cancel)
					return false;
			}
			foreach (IReservation reservation in reservations)
				_list.Remove(reservation);
			_model.OnReservationsChanged(e);
			return true;
		}

		public void Clear()
		{
			if (_list.Count != 0)
				RemoveReservations(_list.ToArray(), true);
		}

		public bool Contains(IReservation reservation)
		{
			return _list.Contains(reservation);
		}

		public void CopyTo(IReservation[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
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
