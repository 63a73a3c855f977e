/*
 * Three event-argument types carry an object, and for an opened context menu also a LinkLabel,
 * each set once in the constructor and exposed only through read-only getters.
 */
using System;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    public class ItemClickedEventArgs : EventArgs
    {
        private object _clickedItem;

        public object ClickedItem
        {
            get { return _clickedItem; }
        }

        /// <summary>
        /// The item is kept as passed, so null is accepted and handlers must allow for it.
        /// </summary>
        public ItemClickedEventArgs(object clickedItem)
        {
            _clickedItem = clickedItem;
        }
    }

    public class ItemModifiedEventArgs : EventArgs
    {
        private object _clickedItem;

        public object ClickedItem
        {
            get { return _clickedItem; }
        }

        /// <summary>
        /// Same contract as ItemClickedEventArgs: nothing is checked, and the value cannot change
        /// after construction.
        /// </summary>
        public ItemModifiedEventArgs(object clickedItem)
        {
            _clickedItem = clickedItem;
        }
    }


    public class ContextMenuOpendArgs : EventArgs
    {
        private object _item;

        private LinkLabel _linkLabel;

        /// <summary>
        /// Link Label to which the contextmenu will be assigned.
        /// </summary>
        public LinkLabel LinkLabel
        {
            get { return _linkLabel; }
        }
        
        /// <summary>
        /// Item what was clicked/selected.
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// The label comes first and the item second; neither argument is checked for null.
        /// </summary>
        public ContextMenuOpendArgs(LinkLabel linkLabel, object item)
        {
            _item = item;
            _linkLabel = linkLabel;
        }
    }
}
