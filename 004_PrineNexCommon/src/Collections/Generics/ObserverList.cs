using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Collections.Generics
{
    /// <summary>
    /// Non-generic view of an <see cref="ObserverList{T}"/>.
    /// </summary>
    public interface IObserverList : IList
    {
    }

    /// <summary>
    /// Event data for an item that is being or has been inserted. Setting Cancel in an Inserting
    /// handler keeps the item out of the list.
    /// </summary>
    public class ObserverListInsertEventArgs<T> : EventArgs
    {
        public ObserverListInsertEventArgs(int index, T item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; private set; }

        public T Item { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Event data for an item that is being or has been removed. Setting Cancel in a Removing
    /// handler keeps the item in the list.
    /// </summary>
    public class ObserverListRemoveEventArgs<T> : EventArgs
    {
        public ObserverListRemoveEventArgs(int index, T item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; private set; }

        public T Item { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A List that raises events when items are inserted, removed or cleared.
    /// </summary>
    [Serializable]
    public class ObserverList<T> : List<T>, IObserverList
    {
        #region Construction

        public ObserverList() : base()
        {
        }

        public ObserverList(IEnumerable<T> collection) : base(collection)
        {
        }

        #endregion

        #region Events

        [field: NonSerialized]
        public event EventHandler<ObserverListInsertEventArgs<T>> Inserting;

        [field: NonSerialized]
        public event EventHandler<ObserverListInsertEventArgs<T>> Inserted;

        [field: NonSerialized]
        public event EventHandler<ObserverListRemoveEventArgs<T>> Removing;

        [field: NonSerialized]
        public event EventHandler<ObserverListRemoveEventArgs<T>> Removed;

        [field: NonSerialized]
        public event EventHandler<EventArgs> Cleared;

        #endregion

        #region Methods

        public new void Add(T item)
        {
            Insert(Count, item);
        }

        public new void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in new List<T>(collection))
            {
                Add(item);
            }
        }

        public new void Insert(int index, T item)
        {
            ObserverListInsertEventArgs<T> e = new ObserverListInsertEventArgs<T>(index, item);
            if (Inserting != null)
                Inserting(this, e);
            if (e.Cancel)
                return;

            base.Insert(index, item);

            if (Inserted != null)
                Inserted(this, e);
        }

        public new bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            return RemoveItem(index, item);
        }

        public new void RemoveAt(int index)
        {
            RemoveItem(index, this[index]);
        }

        private bool RemoveItem(int index, T item)
        {
            ObserverListRemoveEventArgs<T> e = new ObserverListRemoveEventArgs<T>(index, item);
            if (Removing != null)
                Removing(this, e);
            if (e.Cancel)
                return false;

            base.RemoveAt(index);

            if (Removed != null)
                Removed(this, e);
            return true;
        }

        public virtual new void Clear()
        {
            base.Clear();
            if (Cleared != null)
                Cleared(this, EventArgs.Empty);
        }

        #endregion

        #region IList

        int IList.Add(object value)
        {
            Add((T)value);
            return Count - 1;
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

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IList.Clear()
        {
            Clear();
        }

        #endregion
    }
}
