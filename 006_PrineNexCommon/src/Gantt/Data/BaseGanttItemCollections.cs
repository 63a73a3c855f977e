using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The list behind the collections of a model's items.
	/// </summary>
	public abstract class BaseGanttCollection<TItem> : IEnumerable<TItem>
	{
		private readonly List<TItem> _list = new List<TItem>();

		internal BaseGanttCollection()
		{
		}

		/// <summary>
		/// Gets the list behind the collection; changing it raises no event.
		/// </summary>
		internal List<TItem> InnerList
		{
			get { return _list; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool Contains(TItem item)
		{
			return _list.Contains(item);
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}

	/// <summary>
	/// The children of an item of a tree of the model (activities or resources), or its top-level
	/// items. Changes go through the model events (Changing then Changed), so the model
	/// validates, indexes and can cancel them; the children of an item that is not in a model
	/// change silently.
	/// </summary>
	public abstract class BaseGanttTreeCollection<TItem, TArgs> : BaseGanttCollection<TItem>
		where TItem : class
		where TArgs : EventArgs
	{
		private readonly BaseGanttModel _model;
		private readonly BaseGanttTreeItem<TItem, TArgs> _owner;
		private readonly GanttItemChanges<TItem, TArgs> _changes;

		internal BaseGanttTreeCollection(BaseGanttModel model, BaseGanttTreeItem<TItem, TArgs> owner, GanttItemChanges<TItem, TArgs> changes)
		{
			_model = model;
			_owner = owner;
			_changes = changes;
		}

		/// <summary>
		/// Gets the item owning this collection, or null for the top-level items.
		/// </summary>
		protected TItem Owner
		{
			get { return _owner as TItem; }
		}

		/// <summary>
		/// Gets the model of the collection.
		/// </summary>
		public IGanttModel GanttModel
		{
			get { return _owner != null ? _owner.GanttModel : _model; }
		}

		private BaseGanttModel Model
		{
			get { return _owner != null ? _owner.Model : _model; }
		}

		// The top-level collection always notifies; a child collection only when its owner is in the model.
		private bool Notifies
		{
			get { return _owner == null || _owner.IsInModel; }
		}

		public TItem this[int index]
		{
			get { return InnerList[index]; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(TItem item)
		{
			InsertRange(InnerList.Count, new TItem[] { item });
		}

		public void AddRange(TItem[] items)
		{
			InsertRange(InnerList.Count, items);
		}

		public void Insert(int index, TItem item)
		{
			InsertRange(index, new TItem[] { item });
		}

		public void InsertRange(int index, TItem[] items)
		{
			if (items == null)
				throw new ArgumentNullException(_changes.Plural);
			if (index < 0 || index > InnerList.Count)
				throw new ArgumentOutOfRangeException("index");
			if (items.Length == 0)
				return;
			foreach (TItem item in items)
			{
				BaseGanttTreeItem<TItem, TArgs> a = (BaseGanttTreeItem<TItem, TArgs>)_changes.CheckCreatedBy(item, Model);
				if (a.ParentItem != null || InnerList.Contains(item) || (a.IsInModel && Notifies))
					throw new InvalidOperationException("The " + _changes.Singular + " already belongs to a collection.");
			}
			Change(_changes.ItemsChange(true, Owner, index, items), true, delegate
			{
				InnerList.InsertRange(index, items);
				foreach (TItem item in items)
					((BaseGanttTreeItem<TItem, TArgs>)(object)item).SetParent(_owner);
			});
		}

		public bool Remove(TItem item)
		{
			int index = InnerList.IndexOf(item);
			if (index == -1)
				return false;
			int count = InnerList.Count;
			RemoveRange(index, 1);
			return InnerList.Count < count;
		}

		public void RemoveRange(int index, int count)
		{
			if (index < 0 || count < 0 || index + count > InnerList.Count)
				throw new ArgumentOutOfRangeException("index");
			if (count == 0)
				return;
			TItem[] removed = InnerList.GetRange(index, count).ToArray();
			Change(_changes.ItemsChange(false, Owner, index, removed), true, delegate
			{
				InnerList.RemoveRange(index, count);
				foreach (TItem item in removed)
					((BaseGanttTreeItem<TItem, TArgs>)(object)item).SetParent(null);
			});
		}

		// Raises Changing (when the collection notifies), applies the change unless cancelled,
		// raises Changed and, when items came or went, lets the owner follow its children.
		private void Change(TArgs e, bool childrenChanged, Action apply)
		{
			if (Notifies)
			{
				_changes.Changing(Model, e);
				if (_changes.IsCancelled(e))
					return;
			}
			apply();
			if (Notifies)
				_changes.Changed(Model, e);
			if (childrenChanged && _owner != null)
				_owner.OnChildrenChanged();
		}

		public void Clear()
		{
			RemoveRange(0, InnerList.Count);
		}

		/// <summary>
		/// Moves an item to another position within this collection.
		/// </summary>
		public void Move(int oldIndex, int newIndex)
		{
			if (oldIndex < 0 || oldIndex >= InnerList.Count)
				throw new ArgumentOutOfRangeException("oldIndex");
			if (newIndex < 0 || newIndex >= InnerList.Count)
				throw new ArgumentOutOfRangeException("newIndex");
			if (oldIndex == newIndex)
				return;
			TItem item = InnerList[oldIndex];
			Change(_changes.MoveChange(item, Owner, oldIndex, newIndex), false, delegate
			{
				InnerList.RemoveAt(oldIndex);
				InnerList.Insert(newIndex, item);
			});
		}

		public int IndexOf(TItem item)
		{
			return InnerList.IndexOf(item);
		}

		public void CopyTo(TItem[] array, int arrayIndex)
		{
			InnerList.CopyTo(array, arrayIndex);
		}
	}

	/// <summary>
	/// All the items of one kind of a model that are not in a tree (constraints or reservations).
	/// Changes go through the model events (Changing then Changed), so the model validates and
	/// can cancel them.
	/// </summary>
	public abstract class BaseGanttItemCollection<TItem, TArgs> : BaseGanttCollection<TItem>
		where TItem : class
		where TArgs : EventArgs
	{
		private readonly BaseGanttModel _model;
		private readonly GanttItemChanges<TItem, TArgs> _changes;

		internal BaseGanttItemCollection(BaseGanttModel model, GanttItemChanges<TItem, TArgs> changes)
		{
			_model = model;
			_changes = changes;
		}

		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(TItem item)
		{
			AddRange(new TItem[] { item });
		}

		public void AddRange(TItem[] items)
		{
			if (items == null)
				throw new ArgumentNullException(_changes.Plural);
			if (items.Length == 0)
				return;
			foreach (TItem item in items)
				_changes.CheckCreatedBy(item, _model);
			TArgs e = _changes.ItemsChange(true, null, -1, items);
			_changes.Changing(_model, e);
			if (_changes.IsCancelled(e))
				return;
			InnerList.AddRange(items);
			_changes.Changed(_model, e);
		}

		public bool Remove(TItem item)
		{
			if (!InnerList.Contains(item))
				return false;
			return RemoveItems(new TItem[] { item }, true);
		}

		public void RemoveRange(TItem[] items)
		{
			if (items == null)
				throw new ArgumentNullException(_changes.Plural);
			List<TItem> present = new List<TItem>();
			foreach (TItem item in items)
			{
				if (InnerList.Contains(item) && !present.Contains(item))
					present.Add(item);
			}
			if (present.Count != 0)
				RemoveItems(present.ToArray(), true);
		}

		/// <summary>
		/// Removes items of the collection. When <paramref name="cancelable"/> is false no
		/// Changing event is raised: the removal follows another change (such as the deletion of
		/// their activities) and cannot be refused.
		/// </summary>
		/// <returns>Whether the items were removed.</returns>
		internal bool RemoveItems(TItem[] items, bool cancelable)
		{
			TArgs e = _changes.ItemsChange(false, null, -1, items);
			if (cancelable)
			{
				_changes.Changing(_model, e);
				if (_changes.IsCancelled(e))
					return false;
			}
			foreach (TItem item in items)
				InnerList.Remove(item);
			_changes.Changed(_model, e);
			return true;
		}

		public void Clear()
		{
			if (InnerList.Count != 0)
				RemoveItems(InnerList.ToArray(), true);
		}

		public void CopyTo(TItem[] array, int arrayIndex)
		{
			InnerList.CopyTo(array, arrayIndex);
		}
	}

	/// <summary>
	/// Items related to one item (the constraints of an activity, the reservations of an
	/// activity or resource). Read-only for users: the model keeps it up to date as items are
	/// added to or removed from the model.
	/// </summary>
	public abstract class BaseReadOnlyItemCollection<TItem> : BaseGanttCollection<TItem>, ICollection
	{
		internal void AddItem(TItem item)
		{
			InnerList.Add(item);
		}

		internal void RemoveItem(TItem item)
		{
			InnerList.Remove(item);
		}

		/// <summary>
		/// Gets the item at the given index.
		/// </summary>
		public TItem this[int index]
		{
			get { return InnerList[index]; }
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)InnerList).CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}
	}
}
