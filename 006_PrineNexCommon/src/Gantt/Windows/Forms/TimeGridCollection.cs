namespace PrineNex.Common.Gantt.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;

	using PrineNex.Common.Windows.Forms;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// A collection of <see cref="TimeGrid"/> instances.
	/// </summary>
	[Serializable]
	[DesignerSerializerAttribute("PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridCollectionSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(CodeDomSerializer))]
	public class TimeGridCollection : CollectionBase, IList<TimeGrid>
	{

		private TimeControl _control;
		internal TimeGridCollection()
		{
			_control = null;
		}

		internal TimeGridCollection(TimeControl timeControl)
		{
			_control = timeControl;
		}

		/// <summary>
		/// Synchronizes grids to the specified row collection.
		/// </summary>
		/// <param name="grids">Grids to synchronize.</param>
		public void Synchronize(TimeGridCollection grids)
		{
			// Pairs only DefaultTimeGrid entries in both lists, in order; other grid types are
			// skipped. Returns without change if either list has none.
			int li = 0;
			while (li < Count && !(this[li] is DefaultTimeGrid))
				++li;
			if (li == Count)
				return;

			int ri = 0;
			while (ri < grids.Count && !(grids[ri] is DefaultTimeGrid))
				++ri;
			if (ri == grids.Count)
				return;

			DefaultTimeGrid grid = (DefaultTimeGrid)this[li];
			DefaultTimeGrid row = (DefaultTimeGrid)grids[ri];

			// A row with TimeUnit.None is driven by its UnitDuration, so the duration is copied;
			// otherwise the calendar unit is copied. Steps below 1 become 1 in the setters.
			if (row.TimeUnit == TimeUnit.None)
				grid.SetUnitDuration(row.UnitDuration, row.Steps);
			else
				grid.SetTimeUnit(row.TimeUnit, row.Steps);

			++li;
			++ri;
			// Stops when either side runs out of DefaultTimeGrid entries; leftover grids keep
			// their current unit.
			while (li < Count && ri < grids.Count)
			{
				while (li < Count && !(this[li] is DefaultTimeGrid))
					++li;
				if (li == Count)
					break;

				while (ri < grids.Count && !(grids[ri] is DefaultTimeGrid))
					++ri;
				if (ri == grids.Count)
					break;

				grid = (DefaultTimeGrid)this[li];
				row = (DefaultTimeGrid)grids[ri];

				if (row.TimeUnit == TimeUnit.None)
					grid.SetUnitDuration(row.UnitDuration, row.Steps);
				else
					grid.SetTimeUnit(row.TimeUnit, row.Steps);

				++li;
				++ri;
			}
		}

		/// <summary>
		/// Synchronizes grids to the specified rows.
		/// </summary>
		/// <param name="rows">Rows to synchronize with.</param>
		public void Synchronize(TimeScaleRowCollection rows)
		{
			int li = 0;
			// Scale rows are walked from the last to the first, so the first DefaultTimeGrid in
			// this list takes the last row, the second takes the one before it, and so on.
			int ri = rows.Count - 1;
			// An empty row collection leaves every grid unchanged.
			if (ri < 0)
				return;
			while (li < Count && !(this[li] is DefaultTimeGrid))
				++li;
			if (li == Count)
				return;

			if (rows[ri].TimeUnit == TimeUnit.None)
				((DefaultTimeGrid)this[li]).SetUnitDuration(rows[ri].UnitDuration, rows[ri].Steps);
			else
				((DefaultTimeGrid)this[li]).SetTimeUnit(rows[ri].TimeUnit, rows[ri].Steps);

			++li;
			--ri;
			// Ends when the rows or the DefaultTimeGrid entries are used up, whichever comes
			// first.
			while (li < Count && ri >= 0)
			{
				while (li < Count && !(this[li] is DefaultTimeGrid))
					++li;
				if (li == Count)
					break;

				if (rows[ri].TimeUnit == TimeUnit.None)
					((DefaultTimeGrid)this[li]).SetUnitDuration(rows[ri].UnitDuration, rows[ri].Steps);
				else
					((DefaultTimeGrid)this[li]).SetTimeUnit(rows[ri].TimeUnit, rows[ri].Steps);

				++li;
				--ri;
			}
		}

		/// <summary>
		/// Returns or sets the time grid at the specified <paramref name="index"/>.
		/// </summary>
		/// <param name="index">Index of the time grid.</param>
		public TimeGrid this[int index]
		{
			get
			{
				return (TimeGrid)base.List[index];
			}
			set
			{
				base.List[index] = value;
			}
		}

		/// <summary>
		/// Adds the specified time grid to this collection.
		/// </summary>
		/// <returns>The index of the inserted time grid.</returns>
		/// <param name="value">The time grid to add.</param>
		public int Add(TimeGrid value)
		{
			return base.List.Add(value);
		}

		/// <summary>
		/// Adds a range of time grids to this collection.
		/// </summary>
		/// <param name="value">The array of time grids to add.</param>
		public void AddRange(TimeGrid[] value)
		{
			foreach (TimeGrid tg in value )
			{
				Add(tg);
			}
		}


		/// <summary>
		/// Adds a range of time grids to this collection.
		/// </summary>
		/// <param name="value">The collection of time grids to add.</param>
		public void AddRange(TimeGridCollection value)
		{
			foreach (TimeGrid tg in value)
			{
				Add(tg);
			}
		}

		/// <summary>
		/// Specifies whether this collection contains the specified time grid.
		/// </summary>
		/// <param name="value">The time grid to find in this collection.</param>
		/// <returns>true if the time grid is in the collection; otherwise, false.</returns>
		public bool Contains(TimeGrid value)
		{
			return base.List.Contains(value);
		}

		/// <summary>
		/// Copies this collection to the specified array.
		/// </summary>
		/// <param name="array">The array to receive the collection's elements.</param>
		/// <param name="index">The starting index in the array where copying begins.</param>
		public void CopyTo(TimeGrid[] array, int index)
		{
			base.List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of the specified time grid.
		/// </summary>
		/// <param name="value">The time grid to find in this collection.</param>
		/// <returns>The zero-based index of the time grid in the collection, or -1 if it cannot be found.</returns>
		public int IndexOf(TimeGrid value)
		{
			return base.List.IndexOf(value);
		}



		/// <summary>
		/// Inserts a time grid at the specified index.
		/// </summary>
		/// <param name="index">The index of the insertion.</param>
		/// <param name="value">The time grid to insert.</param>
		public void Insert(int index, TimeGrid value)
		{
			base.List.Insert(index, value);
		}

		/// <summary>
		/// Removes a time grid from this collection.
		/// </summary>
		/// <param name="value">The time grid to remove from this collection.</param>
		public void Remove(TimeGrid value)
		{
			base.List.Remove(value);
		}




		/// <summary>
		/// Called when the collection is cleared.
		/// </summary>
		protected override void OnClear()
		{
			// Detaches every grid before the list is emptied, so a cleared grid keeps no link to
			// the control.
			foreach(object o in this)
			{
				((TimeGrid)o).SetTimeControl(null);
			}
			base.OnClear ();
		}

		/// <summary>
		/// Called when an element is inserted.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="value">The inserted object.</param>
		protected override void OnInsert(int index, object value)
		{
            ((TimeGrid)value).SetTimeControl(_control);
			base.OnInsert (index, value);
		}

		/// <summary>
		/// Called when an element is removed.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="value">The removed object.</param>
		protected override void OnRemove(int index, object value)
		{
			((TimeGrid)value).SetTimeControl(null);
			base.OnRemove (index, value);
		}

		/// <summary>
		/// Called when a new element is set.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="oldvalue">The overwritten object.</param>
		/// <param name="newvalue">The set object.</param>
		protected override void OnSet(int index, object oldvalue, object newvalue)
		{
			// OnSetComplete is called here before the swap, and CollectionBase calls it again
			// after the set, so a replacement notifies the control twice.
			base.OnSetComplete (index, oldvalue, newvalue);
			((TimeGrid)oldvalue).SetTimeControl(null);
			((TimeGrid)newvalue).SetTimeControl(_control);
		}
		
		/// <summary>
		/// Called after an element is set.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="oldValue">The overwritten object.</param>
		/// <param name="newValue">The set object.</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Every add, set, removal or clear ends in one TimeGridChanged call on the owning
			// control, if there is one.
			OnCollectionChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Called after an element is inserted.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="value">The inserted object.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			OnCollectionChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Called after the collection is cleared.
		/// </summary>
		protected override void OnClearComplete()
		{
			OnCollectionChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Called after an element is removed.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <param name="value">The removed object.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			OnCollectionChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Called when an element validation is performed.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate (value);

			// Rejects anything that is not a TimeGrid, including null, so the casts in the other
			// handlers cannot fail.
			if (!(value is TimeGrid))
				throw new InvalidCastException("Object is not a TimeGrid instance !");
		}

		/// <summary>
		/// Notifies the owning time control that the collection changed.
		/// </summary>
		/// <param name="e">Associated event arguments.</param>
		protected virtual void OnCollectionChanged(System.EventArgs e)
		{
			if (_control != null)
				_control.TimeGridChanged(null);
		}

		internal void Paint(Graphics g, RectangleF rect, bool showOnTop, bool useDataContext, object context)
		{
			// A zero-width or zero-height area draws nothing and leaves the clip untouched.
			if (rect.Height == 0 || rect.Width == 0)
				return;

			// determines the clip region for clipping
			Region clip = g.Clip;
			// Grids draw only inside rect; the saved clip is put back in the finally block even if
			// a grid throws.
			g.IntersectClip(rect);

			try
			{
				foreach (TimeGrid grid in this)
				{
					// Each call paints one layer: either the grids drawn on top or those drawn
					// beneath.
					if (grid.Visible == false || grid.ShowOnTop != showOnTop)
						continue;

					// When a data context is in use, only grids whose UseDataContext matches
					// whether a context was passed are drawn, e.g. a null context draws only grids
					// with UseDataContext false.
					if (useDataContext && grid.UseDataContext != (context != null))
						continue;

					try
					{
						grid.SetDataContext(context);
						grid.Paint(g, rect);
					}
					finally
					{
						// The context is cleared after each grid so a grid never keeps a context
						// from an earlier paint.
						grid.SetDataContext(null);
					}
				}
			}
			finally
			{
				// sets the clip region to the initial one
				g.Clip = clip;
			}
		}

		/// <summary>
		/// Copies the elements of this collection to a new array.
		/// </summary>
		/// <returns>An array containing copies of the elements of the collection.</returns>
		public TimeGrid[] ToArray()
		{
			TimeGrid[] result = new TimeGrid[this.Count];
			CopyTo(result, 0);
			return result;
		}

		void ICollection<TimeGrid>.Add(TimeGrid item)
		{
			Add(item);
		}
		bool ICollection<TimeGrid>.IsReadOnly
		{
			get
			{
				return false;
			}
		}
		bool ICollection<TimeGrid>.Remove(TimeGrid item)
		{
			// Contains is checked first because the base Remove returns nothing; removing an
			// absent grid returns false.
			bool contained = Contains(item);
			if (contained)
				Remove(item);
			return contained;
		}
		IEnumerator<TimeGrid> IEnumerable<TimeGrid>.GetEnumerator()
		{
			// Walks InnerList directly, so the enumeration does not go through the List wrapper.
			foreach (TimeGrid tg in InnerList)
			{
				yield return tg;
			}
		}
	}
}
