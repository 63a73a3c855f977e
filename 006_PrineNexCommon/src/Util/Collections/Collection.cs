using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Util.Collections
{
	/// <summary>
	/// A list whose changes go through overridable methods working on ranges: inserting several
	/// items, removing several items or clearing all of them each call a single method.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class Collection<T> : IList<T>, IList
	{
		private readonly List<T> _items = new List<T>();

		/// <summary>
		/// Gets the list holding the items; changing it directly calls no override.
		/// </summary>
		protected IList<T> Items
		{
			get { return _items; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public T this[int index]
		{
			get { return _items[index]; }
			set { SetItem(index, value); }
		}

		public void Add(T item)
		{
			InsertItems(_items.Count, new T[] { item });
		}

		public void AddRange(IEnumerable<T> collection)
		{
			InsertItems(_items.Count, collection);
		}

		public void Insert(int index, T item)
		{
			InsertItems(index, new T[] { item });
		}

		public void InsertRange(int index, IEnumerable<T> collection)
		{
			InsertItems(index, collection);
		}

		public bool Remove(T item)
		{
			int index = _items.IndexOf(item);
			if (index < 0)
				return false;
			RemoveItems(index, 1);
			return true;
		}

		public void RemoveAt(int index)
		{
			RemoveItems(index, 1);
		}

		public void RemoveRange(int index, int count)
		{
			RemoveItems(index, count);
		}

		public void Clear()
		{
			ClearItems();
		}

		public bool Contains(T item)
		{
			return _items.Contains(item);
		}

		public int IndexOf(T item)
		{
			return _items.IndexOf(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_items.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		/// <summary>
		/// Inserts items at the given index.
		/// </summary>
		protected virtual void InsertItems(int index, IEnumerable<T> collection)
		{
			_items.InsertRange(index, collection);
		}

		/// <summary>
		/// Removes <paramref name="count"/> items from the given index.
		/// </summary>
		protected virtual void RemoveItems(int index, int count)
		{
			_items.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all the items.
		/// </summary>
		protected virtual void ClearItems()
		{
			_items.Clear();
		}

		/// <summary>
		/// Replaces the item at the given index.
		/// </summary>
		protected virtual void SetItem(int index, T item)
		{
			_items[index] = item;
		}

		#region Non-generic interfaces

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		object IList.this[int index]
		{
			get { return _items[index]; }
			set { SetItem(index, (T)value); }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		int IList.Add(object value)
		{
			Add((T)value);
			return _items.Count - 1;
		}

		bool IList.Contains(object value)
		{
			return value is T && Contains((T)value);
		}

		int IList.IndexOf(object value)
		{
			return value is T ? IndexOf((T)value) : -1;
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (T)value);
		}

		void IList.Remove(object value)
		{
			if (value is T)
				Remove((T)value);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_items).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		#endregion
	}
}
