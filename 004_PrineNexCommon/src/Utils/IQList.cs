/*
 * A List<T> that also keeps one selected item, can move an item one place up or down, and compares
 * two such lists only by their selected items.
 */
using System;
using System.Collections.Generic;

namespace PrineNex.Common.Utils
{
    [Serializable]
    public class IQList<T> : List<T>
    {
        private bool _allowAddNewItem;
        private T _selectedItem;
        private bool _allowEmptySelection;

        public bool AllowAddNewItem
        {
            get { return _allowAddNewItem; }
            set { _allowAddNewItem = value; }
        }

        public T SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; }
        }

        public bool AllowEmtpySelection
        {
            get { return _allowEmptySelection; }
            set { _allowEmptySelection = value; }
        }

        /// <summary>
        /// Returns the new index or -1. For [a,b,c] and b, IndexOf gives 1, so i is 0; b is removed
        /// and reinserted at 0, giving [b,a,c]. The first item, or one not in the list, makes i
        /// negative and nothing changes.
        /// </summary>
        public int MoveUpItem(T item)
        {
            if (item == null)
                return -1;
            var i = IndexOf(item) - 1;
            if (i < 0)
                return -1;
            if(Contains(item))
                Remove(item);
            Insert(i, item);
            return i;
        }

        /// <summary>
        /// For [a,b,c] and b, i is 2, which is below Count 3, so b is removed and inserted at 2,
        /// giving [a,c,b]. The last item makes i equal Count and returns -1.
        /// </summary>
        public int MoveDownItem(T item)
        {
            if (item == null)
                return -1;
            var i = IndexOf(item) + 1;
            if (i < Count)
            {
                if(Contains(item))
                    Remove(item);
                Insert(i, item);
                return i;
            }
            return -1;
        }

        public void Add(T item, bool standardItem)
        {
            Add(item);
            if (standardItem)
                SelectedItem = item;
        }

        /// <summary>
        /// The lists' contents are ignored. A null selection makes this false, even against another
        /// list whose selection is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as IQList<T>;
            if (o != null)
            {
                return (SelectedItem == null) ? false : SelectedItem.Equals(o.SelectedItem);
            }
            else
            {
                return false;
            }
        }
    }
}
