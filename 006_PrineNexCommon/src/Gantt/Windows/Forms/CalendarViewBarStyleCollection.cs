using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// This class represents a collection of <see cref="CalendarViewBarStyle"/> objects.
	/// </summary>
	[DesignerSerializer("PrineNex.Common.Gantt.Windows.Forms.Design.CalendarStyleCollectionSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(CodeDomSerializer))]
	public class CalendarViewBarStyleCollection : System.Collections.CollectionBase, System.Collections.Generic.IList<CalendarViewBarStyle>
	{
		/// <summary>
		/// False by default, so style events are neither hooked nor unhooked until the owner turns
		/// this on.
		/// </summary>
		private bool _listenToStyleModif;

		/// <summary>
		/// Initializes a new instance of the CalendarViewBarStyleCollection class.
		/// </summary>
		public CalendarViewBarStyleCollection()
		{
		}

		/// <summary>
		/// Occurs when objects have been added or removed from the collection.
		/// </summary>
		public event EventHandler CollectionChanged;
		
		/// <summary>
		/// Occurs when objects of the collection changed styles.
		/// </summary>
		internal event EventHandler StyleChanged;
		
		/// <summary>
		/// Occurs when the collection has a reason to modify the calendar layout (e.g objects have been added).
		/// </summary>
		internal event EventHandler LayoutChanged;
		
		/// <summary>
		/// Gets or sets a value used to determine if the collection must listen to modifications of styles.
		/// </summary>
		internal bool ListenToStylesModifications
		{
			get
			{
				return this._listenToStyleModif;
			}
			// Turning this on or off does not touch styles already in the collection; those added
			// earlier stay unhooked, and those hooked stay hooked.
			set
			{
				this._listenToStyleModif = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="CalendarViewBarStyle"/> object stored at a specific index.
		/// </summary>
		/// <param name="index">The index from which to retrieve or modify the specified <see cref="CalendarViewBarStyle"/> object.</param>
		public CalendarViewBarStyle this[int index]
		{
			get
			{
				return (CalendarViewBarStyle)base.List[index];
			}
			set
			{
				base.List[index] = value;
			}
		}

		/// <summary>
		/// Forwards any style's appearance change as a change of the whole collection, dropping the
		/// original sender.
		/// </summary>
		private void StyleHasChanged(object sender, EventArgs e)
		{
			OnStyleChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Filter and rounding changes alter which bars exist or their extents, so they are
		/// reported as layout changes.
		/// </summary>
		private void LayoutHasChanged(object sender, EventArgs e)
		{
			OnLayoutChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Call this function to raise the <see cref="CollectionChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnCollectionChanged(EventArgs e)
		{
			if(this.CollectionChanged != null)
				CollectionChanged(this, e);
		}

		internal void OnStyleChanged(EventArgs e)
		{
			if(StyleChanged != null)
				StyleChanged(this, e);
		}
		
		internal void OnLayoutChanged(EventArgs e)
		{
			if(LayoutChanged != null)
				LayoutChanged(this, e);
		}
		
		/// <summary>
		/// Copies the specified array of <see cref="CalendarViewBarStyle"/> objects into the <see cref="CalendarViewBarStyleCollection"/>
		/// </summary>
		/// <param name="collection">An array of <see cref="CalendarViewBarStyle"/> objects.</param>
		public void Set(CalendarViewBarStyle[] collection)
		{
			// Clearing the inner list skips OnClear, so it is called first to unhook the styles
			// hooked earlier.
			this.OnClear();
			base.InnerList.Clear();
			this.AddRange(collection);
		}
		
		/// <summary>
		/// Copies the specified <see cref="CalendarViewBarStyleCollection"/> object into the calendar view style collection.
		/// </summary>
		/// <param name="collection">An <see cref="CalendarViewBarStyleCollection"/> object.</param>
		public void Set(CalendarViewBarStyleCollection collection)
		{
			this.OnClear();
			base.InnerList.Clear();
			this.AddRange(collection);
		}

		/// <summary>
		/// Adds a <see cref="CalendarViewBarStyle"/> to the end of the <see cref="CalendarViewBarStyleCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="CalendarViewBarStyle"/> to be added to the end of the <see cref="CalendarViewBarStyleCollection"/></param>
		public int Add(CalendarViewBarStyle value)
		{
			return List.Add(value);
		}
		
		/// <summary>
		/// Adds the elements of an array of <see cref="CalendarViewBarStyle"/> objects to the end of the collection.
		/// </summary>
		/// <param name="value">An array of <see cref="CalendarViewBarStyle"/> objects.</param>
		public void AddRange(CalendarViewBarStyle[] value)
		{
			// Appending through InsertRange raises one CollectionChanged for the whole array
			// instead of one per item.
			this.InsertRange(base.Count,value);
		}
		
		/// <summary>
		/// Adds the elements of the specified collection of <see cref="CalendarViewBarStyle"/>
		/// </summary>
		/// <param name="value">A <see cref="CalendarViewBarStyleCollection"/></param>
		public void AddRange(CalendarViewBarStyleCollection value)
		{
			// Copying to an array first lets a collection be appended to itself without changing
			// it while it is read.
			CalendarViewBarStyle[] t = new CalendarViewBarStyle[value.Count];
			value.CopyTo(t,0);
			this.InsertRange(base.Count,t);
		}

		/// <summary>
		/// Gets a value indicating whether the collection contains the given <see cref="CalendarViewBarStyle"/>.
		/// </summary>
		/// <param name="value">The <see cref="CalendarViewBarStyle"/> to seek in the collection.</param>
		public bool Contains(CalendarViewBarStyle value)
		{
			return List.Contains(value);
		}
		
		/// <summary>
		/// Copies the <see cref="CalendarViewBarStyleCollection"/> values to a one-dimensional array of <see cref="CalendarViewBarStyle"/> objects beginning at the specified index.
		/// </summary>
		/// <param name="array">The one-dimensionnal <see cref="CalendarViewBarStyle"/> array to copy to.</param>
		/// <param name="index">The index of the array.</param>
		public void CopyTo(CalendarViewBarStyle[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an index of the specified <see cref="CalendarViewBarStyle"/> if seeked in the collection.
		/// </summary>
		/// <param name="value">The <see cref="CalendarViewBarStyle"/> to seek in the collection.</param>
		public int IndexOf(CalendarViewBarStyle value)
		{
			return List.IndexOf(value);
		}
		
		/// <summary>
		/// Inserts a <see cref="CalendarViewBarStyle"/> into the <see cref="CalendarViewBarStyleCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the <see cref="CalendarViewBarStyle"/> is to be inserted.</param>
		/// <param name="value">The <see cref="CalendarViewBarStyle"/> to insert.</param>
		public void Insert(int index, CalendarViewBarStyle value)
		{
			List.Insert(index, value);
		}
		
		/// <summary>
		/// Removes the first occurrence of a specific <see cref="CalendarViewBarStyle"/> from this <see cref="CalendarViewBarStyleCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="CalendarViewBarStyle"/> to remove from the <see cref="CalendarViewBarStyleCollection"/>.</param>
		public void Remove(CalendarViewBarStyle value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Removes the elements at the specified range from the collection.
		/// </summary>
		/// <param name="index">The index of the first element to remove.</param>
		/// <param name="count">Number of elements to remove.</param>
		public void RemoveRange(int index, int count)
		{
			CalendarViewBarStyle[] t = new CalendarViewBarStyle[count];
			// Items are copied before removal so they can still be unhooked and passed to the
			// handlers afterwards.
			base.InnerList.CopyTo(index, t, 0, count);
			this.OnRemoveRange(index, t);
			base.InnerList.RemoveRange(index, count);
			this.OnRemoveRangeComplete(index, t);
		}

		/// <summary>
		/// Inserts the elements of an array of <see cref="CalendarViewBarStyle"/> into the collection at the specified range.
		/// </summary>
		/// <param name="index">The index of the insertion.</param>
		/// <param name="value">An array of <see cref="CalendarViewBarStyle"/> object to insert.</param>
		public void InsertRange(int index, CalendarViewBarStyle[] value)
		{
			OnInsertRange(index, value);
			// InnerList bypasses CollectionBase validation and per-item callbacks, so null or
			// duplicate entries are not rejected here.
			base.InnerList.InsertRange(index, value);
			this.OnInsertRangeComplete(index, value);
		}

		//
		// CollectionBase Overrides
		//

		/// <summary>
		/// Is called to perform additional custom processes when clearing the contents of the <see cref="CalendarViewBarStyleCollection"/> instance.
		/// </summary>
		protected override void OnClear()
		{
			// Unhooks every style before the list is emptied, while the items can still be
			// enumerated.
			if(this.ListenToStylesModifications)
			{
				foreach(CalendarViewBarStyle s in this)
					this.UnRegisterEvent(s);
			}
			base.OnClear();
		}

		/// <summary>
		/// Is called after the contents of the collection has been cleared by clearing.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			this.OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Is called right after a <see cref="CalendarViewBarStyle"/> has been inserted into the collection.
		/// </summary>
		/// <param name="index">The index where the object is inserted.</param>
		/// <param name="value">The object inserted.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			// CollectionChanged for a single insert is always raised, like remove, set and clear.
			if(this.ListenToStylesModifications)
			{
				CalendarViewBarStyle s = (CalendarViewBarStyle)value;
				this.RegisterEvent(s);
			}
			this.OnCollectionChanged(EventArgs.Empty);
			
		}

		/// <summary>
		/// Is called after a <see cref="CalendarViewBarStyle"/> is removed from the collection.
		/// </summary>
		/// <param name="index">The index at which the object is removed.</param>
		/// <param name="value">The object removed.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			if(this.ListenToStylesModifications)
			{
				CalendarViewBarStyle s = (CalendarViewBarStyle)value;
				this.UnRegisterEvent(s);
			}
			base.OnRemoveComplete (index, value);
			this.OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Is called after an element of the collection is modified.
		/// </summary>
		/// <param name="index">The index of the element to modify.</param>
		/// <param name="oldvalue">The value of the element to replace.</param>
		/// <param name="newvalue">The new value for the element.</param>
		protected override void OnSetComplete(int index, object oldvalue, object newvalue)
		{
			if(this.ListenToStylesModifications)
			{
				// Both values are cast, so a null old or new entry throws here while listening.
				CalendarViewBarStyle s = (CalendarViewBarStyle)oldvalue;
				this.UnRegisterEvent(s);
				s = (CalendarViewBarStyle)newvalue;
				this.RegisterEvent(s);
			}
			base.OnSetComplete (index, oldvalue, newvalue);
			this.OnCollectionChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// To be called after a range has been inserted in the collection.
		/// </summary>
		/// <param name="index">The index of the insertion.</param>
		/// <param name="objects">The inserted objects.</param>
		protected virtual void OnInsertRangeComplete(int index,CalendarViewBarStyle[] objects)
		{
			if(this.ListenToStylesModifications)
			{
				foreach(CalendarViewBarStyle s in objects)
					this.RegisterEvent(s);
			}
			this.OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// StyleHasChanged repaints only, whereas LayoutHasChanged reflects a change in which bars
		/// are shown or how far they reach.
		/// </summary>
		private void RegisterEvent(CalendarViewBarStyle s)
		{
			s.StyleChanged += new EventHandler(this.StyleHasChanged);
			s.StyleForChanged += new EventHandler(this.LayoutHasChanged);
			s.BarRoundingChanged += new EventHandler(this.LayoutHasChanged);
		}
		
		/// <summary>
		/// Removing new delegates works because delegates compare equal by target and method.
		/// </summary>
		private void UnRegisterEvent(CalendarViewBarStyle s)
		{
			s.StyleChanged -= new EventHandler(this.StyleHasChanged);
			s.StyleForChanged -= new EventHandler(this.LayoutHasChanged);
			s.BarRoundingChanged -= new EventHandler(this.LayoutHasChanged);
		}
		
		/// <summary>
		/// To be called after a range has been removed from the collection.
		/// </summary>
		/// <param name="index">The index of the removal.</param>
		/// <param name="objects">The removed objects.</param>
		protected virtual void OnRemoveRangeComplete(int index,CalendarViewBarStyle[] objects)
		{
			if(this.ListenToStylesModifications)
			{
				foreach(CalendarViewBarStyle c in objects)
					this.UnRegisterEvent(c);
			}
			this.OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called by <see cref="InsertRange"/> before a range is inserted in the collection.
		/// </summary>
		protected virtual void OnInsertRange(int index,ICollection objects)
		{
		}

		/// <summary>
		/// Called by <see cref="RemoveRange"/> before a range is removed from the collection.
		/// </summary>
		protected virtual void OnRemoveRange(int index,ICollection objects)
		{
		}
		
		//
		// ICollection<CalendarViewBarStyle> implementation
		//
		void System.Collections.Generic.ICollection<CalendarViewBarStyle>.Add(CalendarViewBarStyle item) {
			this.Add(item);
		}
		
		bool System.Collections.Generic.ICollection<CalendarViewBarStyle>.IsReadOnly {
			get {
				return false;
			}
		}
		
		bool System.Collections.Generic.ICollection<CalendarViewBarStyle>.Remove(CalendarViewBarStyle item) {
			// The result is read before removing so it reports whether the item was present;
			// removing a missing item changes nothing.
			bool res = this.Contains(item);
			if(res)
				this.Remove(item);
			return res;
		}
		
		//
		// IEnumerable<CalendarViewBarStyle> implementation
		//
		
	    System.Collections.Generic.IEnumerator<CalendarViewBarStyle> System.Collections.Generic.IEnumerable<CalendarViewBarStyle>.GetEnumerator() {
	    	// Iterates InnerList directly; changing the collection during enumeration makes the
	    	// list throw.
	    	foreach(CalendarViewBarStyle value in this.InnerList) {
	    		yield return value;
	    	}
	    }
	}
	}
