using System;
using System.Collections;

using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Windows.Forms{
	/// <summary>
	/// Serializable collection of <see cref="TimeScaleRow">TimeScaleRow.</see>
	/// </summary>
	[Serializable]
	public class TimeScaleRowCollection : CollectionBase, IList<TimeScaleRow>{
		/// <summary>
		/// Owning time scale; it is null only for instances built by the parameterless constructor,
		/// and then change notifications are not sent.
		/// </summary>
		private TimeScale _owner;

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		internal TimeScaleRowCollection(){
			_owner = null;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="TimeScaleRowCollection"/> class.
		/// </summary>
		/// <param name="scale"><see cref="TimeScale">TimeScale</see> that own this collection.</param>
		internal TimeScaleRowCollection(TimeScale scale){
			if(scale == null)
				throw new System.ArgumentNullException("scale");
			_owner = scale;
		}
		/// <summary>
		/// Gets the owner <seealso cref="TimeScale">TimeScale</seealso>
		/// </summary>
		internal TimeScale TimeScale{
			get {return _owner;}
		}
		/// <summary>
		/// Invalidates the date text cache for all rows in the collection
		/// </summary>
		internal void InvalidateDateTextCaches(){
			foreach(TimeScaleRow item in this){
				item.InvalidateDateTextCache();
			}
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public TimeScaleRow this[int index]{
			get{return (TimeScaleRow)(List[index]);}
			set{List[index] = value;}
		}

		/// <summary>
		/// Sets the content of this collection to the specified <see cref="TimeScaleRow">TimeScaleRows</see>.
		/// </summary>
		/// <param name="collection">Array of <see cref="TimeScaleRow">TimeScaleRows</see> to be inserted in this collection.</param>
		public void Set(TimeScaleRow[] collection){
			// Detaches the current rows and clears InnerList directly so that OnClearComplete does
			// not run: the only change notification is the one from AddRange.
			OnClear();
			InnerList.Clear();
			AddRange(collection);
		}
		/// <summary>
		/// Adds the specified value to the collection.
		/// </summary>
		/// <param name="value">
		/// The item to add.
		/// </param>
		/// <returns>
		/// The index at which the <paramref name="value">item</paramref> was inserted.
		/// </returns>
		public int Add(TimeScaleRow value){
			return List.Add(value);
		}
		/// <summary>
		/// adds the specified <paramref name="value">items</paramref> to the collection.
		/// </summary>
		/// <param name="value">
		/// Array of items .
		/// </param>
		public void AddRange(TimeScaleRow[] value){
			// An empty array changes nothing and raises no notification; a null array throws when
			// Length is read.
			if(value.Length > 0){
				int index = 0;
				try{
					foreach(TimeScaleRow item in value){
						// Every row is validated and attached to the owner before any of them is
						// added, so one that is already in a time scale throws first, the rows
						// attached so far are detached again and nothing is added to the list.
						OnValidate(item);
						// The index passed here counts from zero within the array and is not the
						// position in the list; OnInsert does not use it.
						OnInsert(index,item);
						index++;
					}
				}catch{
					for(int i = 0; i < index; i++)
						value[i].SetTimeScale(null);
					throw;
				}
				// The rows are added as one batch so that the owner receives a single change
				// notification rather than one per row.
				InnerList.AddRange(value);
				OnCollectionChanged();
			}
		}
		/// <summary>
		/// Gets a value indicating whether the specified item is in the collection.
		/// </summary>
		/// <param name="value">
		/// The item to find.
		/// </param>
		/// <returns>
		/// <b>true</b> if the item was found in the collection; otherwise, <b>false</b>.
		/// </returns>
		public bool Contains(TimeScaleRow value){
			return List.Contains(value);
		}
		/// <summary>
		/// Copies the items to an array, starting at a particular index.
		/// </summary>
		/// <param name="array">
		/// The array to copy the collection to.
		/// </param>
		/// <param name="index">
		/// The zero-based relative index at which copying begins.
		/// </param>
		public void CopyTo(TimeScaleRow[] array, int index){
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Searches for the specified item and returns the zero-based index of the first occurrence, if found; otherwise -1.
		/// </summary>
		/// <param name="value">
		/// The item to find.
		/// </param>
		/// <returns>
		/// The zero-based index of the item in the collection, if found; otherwise -1.
		/// </returns>
		/// <remarks>
		/// The method IndexOf searches for the specified item and returns the zero-based index of the first occurrence, if found; otherwise -1.
		/// </remarks>
		public int IndexOf(TimeScaleRow value){
			return List.IndexOf(value);
		}
		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which to insert the item.
		/// </param>
		/// <param name="value">
		/// The item to insert.
		/// </param>
		public void Insert(int index, TimeScaleRow value){
			List.Insert(index, value);
		}
		/// <summary>
		/// Removes the specified item from the collection.
		/// </summary>
		/// <param name="value">
		/// The item to remove.
		/// </param>
		public void Remove(TimeScaleRow value){
			List.Remove(value);
		}

		/// <summary>
		/// Any code to run when you set a specific item value within the collection is entered here.
		/// </summary>
		/// <param name="index"> Index where is the value to set. </param>
		/// <param name="oldValue"> Value to set. </param>
		/// <param name="newValue"> New value. </param>
		protected override void OnSet(int index, object oldValue, object newValue) {
			// The new row must not already belong to a time scale; because this check runs before
			// the old row is detached, no change is made when it throws.
			TimeScaleRow s = (TimeScaleRow)newValue;
			if(s.TimeScale != null)
				throw new System.ArgumentException("The TimeScaleRow being added is already in a TimeScale !");
			((TimeScaleRow)oldValue).SetTimeScale(null);
			s.SetTimeScale(_owner);
		}

		/// <summary>
		/// Any code to run after item has been set.
		/// </summary>
		/// <param name="index"> Index where is inserted the new value. </param>
		/// <param name="oldValue"> Old value. </param>
		/// <param name="newValue"> Value which has been set .</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue) {
			OnCollectionChanged();
		}
		/// <summary>
		/// Handles the Insert event for this collection. Validate the values before being inserted in this collection .
		/// </summary>
		/// <param name="index">The index at which to insert the value.</param>
		/// <param name="value">The value to insert.</param>
		protected override void OnInsert(int index, object value){
			TimeScaleRow s = (TimeScaleRow)value;
			if(s.TimeScale != null)
				throw new System.ArgumentException("The TimeScaleRow being added is already in a TimeScale !");
			s.SetTimeScale(_owner);
		}
		/// <summary>
		/// Handles the InsertComplete event for this collection. Awakes the collection changed event .
		/// </summary>
		/// <param name="index">The index which value is inserted.</param>
		/// <param name="value">The value which is inserted.</param>
		protected override void OnInsertComplete(int index, object value){
			OnCollectionChanged();
		}
		/// <summary>
		/// Handles the Clear event for this collection. clear all the value
		/// </summary>
		protected override void OnClear(){
			// Detaches every row before the list is emptied so that none keeps a reference to the
			// old owner.
			foreach(TimeScaleRow value in this.InnerList){
				value.SetTimeScale(null);
			}
		}
		/// <summary>
		/// Handles the ClearComplete event for this collection.
		/// </summary>
		protected override void OnClearComplete(){
			OnCollectionChanged();
		}
		/// <summary>
		/// Any code to run when you remove a specific item from the collection is entered here.
		/// </summary>
		/// <param name="index">Index at which you want to remove.</param>
		/// <param name="value">Value you want to remove from the collection.</param>
		protected override void OnRemove(int index, object value) {
			((TimeScaleRow)value).SetTimeScale(null);
		}

		/// <summary>
		/// Performs additional custom processes after removing an item from the collection.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value) {
			OnCollectionChanged();
		}
		/// <summary>
		/// Check if the value is null or if it's a <see cref="TimeScaleRow"/>.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		/// <exception cref="System.InvalidCastException"><paramref name="value"/> is not a instance of TimeScaleRow.</exception>
		protected override void OnValidate(object value){
			// The base check rejects null, so null rows never reach the casts in the other
			// handlers.
			base.OnValidate (value);
			if(!(value is TimeScaleRow))
				throw new System.InvalidCastException("Object is not a TimeScaleRow instance !");
		}
		/// <summary>
		/// Notifies the "owner" time scale that this collection changed.
		/// </summary>
		protected virtual void OnCollectionChanged() {
			if (_owner != null) {
				_owner.TimeScaleRowCollectionChanged();
			}
		}
		#region IList<TimeScaleRow> Members

		void ICollection<TimeScaleRow>.Add(TimeScaleRow item)
		{
			Add(item);
		}

		bool ICollection<TimeScaleRow>.IsReadOnly
		{
			get { return false; }
		}

		bool ICollection<TimeScaleRow>.Remove(TimeScaleRow item)
		{
			// Contains is checked first because the untyped Remove gives no result; removing a row
			// that is not in the list throws.
			bool contains = Contains(item);
			if(!contains)
				return false;
			Remove(item);
			return contains;
		}

		System.Collections.Generic.IEnumerator<TimeScaleRow> System.Collections.Generic.IEnumerable<TimeScaleRow>.GetEnumerator()
		{
			// Enumerates InnerList directly, so changing the collection while this enumeration is
			// in progress makes ArrayList throw.
			foreach (TimeScaleRow row in base.InnerList){
				yield return row;
			}
		}
		#endregion
	}
}
