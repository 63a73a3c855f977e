using System;
using System.Collections;

namespace PrineNex.Common.Internal.Collections
{
	/// <summary>
	/// An unordered set of objects, compared by their Equals and GetHashCode. It may hold null.
	/// </summary>
	[Serializable]
	public class HashSet : ICollection, ICloneable
	{
		private Hashtable _table;
		private bool _hasNull;

		public HashSet()
		{
			_table = new Hashtable();
		}

		public HashSet(int capacity)
		{
			_table = new Hashtable(capacity);
		}

		public HashSet(int capacity, float loadFactor)
		{
			_table = new Hashtable(capacity, loadFactor);
		}

		/// <summary>
		/// Adds an item; returns false when the set already holds it.
		/// </summary>
		public bool Add(object item)
		{
			if (item == null)
			{
				bool added = !_hasNull;
				_hasNull = true;
				return added;
			}
			if (_table.ContainsKey(item))
				return false;
			_table.Add(item, item);
			return true;
		}

		public bool Contains(object item)
		{
			return item == null ? _hasNull : _table.ContainsKey(item);
		}

		public void Remove(object item)
		{
			if (item == null)
				_hasNull = false;
			else
				_table.Remove(item);
		}

		public void Clear()
		{
			_table.Clear();
			_hasNull = false;
		}

		public int Count
		{
			get { return _table.Count + (_hasNull ? 1 : 0); }
		}

		public void CopyTo(Array array, int index)
		{
			_table.Keys.CopyTo(array, index);
			if (_hasNull)
				array.SetValue(null, index + _table.Count);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public IEnumerator GetEnumerator()
		{
			foreach (object item in _table.Keys)
				yield return item;
			if (_hasNull)
				yield return null;
		}

		public object Clone()
		{
			HashSet clone = (HashSet)MemberwiseClone();
			clone._table = (Hashtable)_table.Clone();
			return clone;
		}
	}
}
