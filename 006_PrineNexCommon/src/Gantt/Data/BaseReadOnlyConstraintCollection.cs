using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The constraints starting from (or ending at) one activity. Read-only for users: the model
	/// keeps it up to date as constraints are added to or removed from the model.
	/// </summary>
	public class BaseReadOnlyConstraintCollection : ICollection, IEnumerable<IConstraint>
	{
		private readonly List<IConstraint> _list = new List<IConstraint>();

		internal void OnConstraintAdded(IConstraint constraint)
		{
			_list.Add(constraint);
		}

		internal void OnConstraintRemoved(IConstraint constraint)
		{
			_list.Remove(constraint);
		}

		/// <summary>
		/// Gets the constraint at the given index.
		/// </summary>
		public IConstraint this[int index]
		{
			get { return _list[index]; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool Contains(IConstraint constraint)
		{
			return _list.Contains(constraint);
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

		public IEnumerator<IConstraint> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
