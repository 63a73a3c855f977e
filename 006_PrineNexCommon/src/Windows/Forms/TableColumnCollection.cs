#region Using Directives

using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;

#endregion

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Represents a collection of TableColumn that must be added to a TreeTable/>
	/// The column collection is not directly added to the TreeTable.Columns collection.
	/// To do so, simply get the TreeTable.Columns and call AddRange to copy all columns in 
	/// the TreeTable.Columns collection. 
	/// </summary>
	[Serializable()]
	[DesignerSerializer("PrineNex.Common.Windows.Forms.Design.TableColumnsSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", 
		typeof(CodeDomSerializer))]
	public class TableColumnCollection : 
   CollectionBase, 
   IList<TableColumn>
	{
		/// <summary>
		/// Optional owner; when it is set, the table is told about every change before the public
		/// events are raised.
		/// </summary>
		TreeTable _treeTable;
		
		/// <summary>
		/// Holds the cleared columns between OnClear and OnClearComplete so that both events report
		/// the same array.
		/// </summary>
		TableColumn[] _removedObjects;

		/// <summary>
		/// Occurs when the collection is about to change.
		/// </summary>
		public event TableColumnsChangeEventHandler CollectionChanging;

		/// <summary>
		/// Occurs when the collection has changed.
		/// </summary>
		public event TableColumnsChangeEventHandler CollectionChanged;

		/// <summary>
		/// Create an new Instance of TableColumnCollection.
		/// </summary>
		internal TableColumnCollection()
		{}

		internal TableColumnCollection(TreeTable treeTable)
		{
			_treeTable = treeTable;
		}

		/// <summary>
		/// Gets or Sets the item at the given index.
		/// </summary>
		public TableColumn this[int index]
		{
			get{ return (TableColumn) (List[index]); }
			set{List[index]=value;}
		}

		/// <summary>
		/// Moves a column to a new position.
		/// </summary>
		/// <param name="oldIndex">The column index to be moved</param>
		/// <param name="newIndex">The column index where to move</param>
		public void Move(int oldIndex, int newIndex)
		{
			// newIndex may equal Count to move a column to the end, while oldIndex must point at
			// an existing column.
			if(oldIndex < 0 || oldIndex >= Count || newIndex < 0 || newIndex > Count)
				throw new IndexOutOfRangeException("oldIndex or newIndex is out of range !");

			if(oldIndex != newIndex)
			{
				// Works on InnerList so the CollectionBase insert and remove hooks do not fire;
				// only a single ColumnMoved pair is raised.
				OnMove(oldIndex, newIndex);

				object val = InnerList[oldIndex];
				InnerList.RemoveAt(oldIndex);
				// After the removal the list is one shorter, so newIndex is clamped. With 3
				// columns, Move(0, 3) inserts at index 2, the last position.
				InnerList.Insert(Math.Min(newIndex, InnerList.Count), val);

				// The args constructor takes (index, oldIndex), so Index holds the target position
				// and OldIndex holds the source.
				OnMoveComplete(oldIndex, newIndex);
			}
		}

		/// <summary>
		/// Adds the specified TableColumn to the end of the collection.
		/// </summary>
		/// <param name="value">The TableColumn to add to the collection</param>
		/// <returns>The position at which the new element was inserted</returns>
		public int Add(TableColumn value)
		{
			return List.Add(value); // fires OnInsertComplete
		}

		/// <summary>
		/// Adds the specified array of TableColumn to the end of the collection.
		/// </summary>
		/// <param name="value">The array of TableColumn to add to the collection</param>
		public void AddRange(TableColumn[] value)
		{
			InsertRange(Count, value);
		}

		/// <summary>
		/// Adds the specified collection of TableColumn to the end of the collection.
		/// </summary>
		/// <param name="value">The collection of TableColumn to add to the collection</param>
		public void AddRange(TableColumnCollection value)
		{
			TableColumn[] tableCols = new TableColumn[value.Count];
			value.CopyTo(tableCols, 0);
			InsertRange(Count, tableCols);
		}

		/// <summary>
		/// Checks if the given TableColumn is contained in the collection.
		/// </summary>
		/// <param name="value">The TableColumn object to locate.</param>
		/// <returns>true if the TableColumn is found in the collection; otherwise, false.</returns>
		public bool Contains(TableColumn value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copy the collection to an array of TableColumn.
		/// </summary>
		/// <param name="array">The one-dimensional array of TableColumn that is the destination of the elements copied from the collection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(TableColumn[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the index of a TableColumn object in the collection.
		/// </summary>
		/// <param name="value">The TableColumn object to locate.</param>
		/// <returns>The zero-based index of the value parameter if found in the collection; otherwise, -1.</returns>
		public int IndexOf(TableColumn value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a TableColumn object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index to insert value.</param>
		/// <param name="value">The TableColumn object to insert.</param>
		public void Insert(int index, TableColumn value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a TableColumn object from the collection.
		/// </summary>
		/// <param name="value">The TableColumn object to remove from the collection.</param>
		public void Remove(TableColumn value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Removes a range of elements from the TableColumnCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
		{
			// The removed columns are copied before removal so the Changing and Changed events can
			// both report them.
			TableColumn[] objects = new TableColumn[count];
			InnerList.CopyTo(index, objects, 0, count);
			OnRemoveRange(index, objects);

			// Works on InnerList directly, so only one range event pair is raised instead of one
			// pair for each column.
			InnerList.RemoveRange(index, count);

			OnRemoveRangeComplete(index, objects);
		}

		/// <summary>
		/// Inserts a collection of TableColumn objects into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index to insert value.</param>
		/// <param name="value">The collection of TableColumn objects to insert.</param>
		public void InsertRange(int index, TableColumn[] value)
		{
			OnInsertRange(index, value);
			
			// Bypasses the per-item insert hooks, so a range insert raises one ColumnsAdded pair
			// that carries the whole array.
			InnerList.InsertRange(index, value);
			
			OnInsertRangeComplete(index, value);
		}

		/// <summary>
		/// Search and return all TableColumns containing a spcified MappingName
		/// </summary>
		/// <param name="name">The MappingName to search and return</param>
		public TableColumn[] FindColumnsByMappingName(string name)
		{
			List<TableColumn> items = new List<TableColumn>();

			foreach(TableColumn tableCol in this)
			{
				if(tableCol.MappingName == name)
					items.Add(tableCol);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Activates the notification attached to collection modification.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCollectionChanging(TableColumnsChangeEventArgs e)
		{
			// The owning table is notified before external subscribers, in both the Changing and
			// Changed paths.
			if(_treeTable != null)
				_treeTable.ColumnCollectionChanging(e);

			if(CollectionChanging != null)
				CollectionChanging(this, e);

		}

		/// <summary>
		/// Activates the notification attached to collection modification.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCollectionChanged(TableColumnsChangeEventArgs e)
		{
			if(_treeTable != null)
				_treeTable.ColumnCollectionChanged(e);

			if(CollectionChanged != null)
				CollectionChanged(this, e);
		}

		#region Methods overriden from CollectionBase

		///<summary>
		/// Performs additional custom processes before clearing the contents of the instance.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			// CollectionBase calls OnClear before it empties the list, so Count and the contents
			// are still intact at this point.
			_removedObjects = new TableColumn[Count];
			List.CopyTo(_removedObjects, 0);
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsCleared, 0, _removedObjects);
			OnCollectionChanging(args);
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents of the instance.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			TableColumnsChangeEventArgs args= 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsCleared, 0, _removedObjects);
			OnCollectionChanged(args);
			// Released after notification so the collection does not hold references to removed
			// columns.
			_removedObjects = null;
		}

		///<summary>
		/// Performs additional custom processes before inserting a new element into the instance.
		///</summary>
		///
		///<param name="index">
		/// The zero-based index at which value should be inserted. 
		///</param>
		///
		///<param name="value">
		/// The new value of the element at index. 
		///</param>
		///
		///<remarks>
		/// Use caution when performing actions in this method, as the action
		/// will be invalid if the list operation is canceled or an exception is thrown.
		///</remarks>
    protected override void OnInsert(int index, object value)
    {
      base.OnInsert(index, value);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded, index, new TableColumn[]{(TableColumn)value});
			OnCollectionChanging(args);
    }

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the instance.
		///</summary>
		///
		///<param name="index">
		/// The zero-based index at which value can be located. 
		///</param>
		///
		///<param name="value">
		/// The value of the element at index.
		///</param>
		///
		///<remarks>
		/// Use caution when performing actions in this method, as the action
		/// will be invalid if the list operation is canceled or an exception is thrown.
		///</remarks>
    protected override void OnInsertComplete(int index, object value)
    {
      base.OnInsertComplete(index, value);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded, index, new TableColumn[]{(TableColumn)value});
			OnCollectionChanged(args);
    }

		///<summary>
		/// Performs additional custom processes before removing an element from the instance.
		///</summary>
		///
		///<param name="index">
		/// The zero-based index at which value can be located. 
		///</param>
		///
		///<param name="value">
		/// The value of the element to remove from index. 
		///</param>
		///
		///<remarks>
		/// Use caution when performing actions in this method, as the action
		/// will be invalid if the list operation is canceled or an exception is thrown.
		///</remarks>
		///
    protected override void OnRemove(int index, object value)
    {
      base.OnRemove(index, value);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsRemoved, index, new TableColumn[]{(TableColumn)value});
			OnCollectionChanging(args);
    }

		/// <summary>
		/// Performs additional custom processes after removing an element from the instance.
		///</summary>
		///
		///<param name="index">
		/// The zero-based index at which value can be located. 
		///</param>
		///
		///<param name="value">
		/// The value of the element to remove from index.
		///</param>
		///
		///<remarks>
		/// Use caution when performing actions in this method, as the action
		/// will be invalid if the list operation is canceled or an exception is thrown.
		///</remarks>
    protected override void OnRemoveComplete(int index, object value)
    {
      base.OnRemoveComplete(index, value);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsRemoved, index, new TableColumn[]{(TableColumn)value});
			OnCollectionChanged(args);
    }

    ///<summary>
    /// Performs additional custom processes before setting a value in the instance.
    ///</summary>
    ///
    ///<param name="index">
    /// The zero-based index at which oldValue can be located.
    ///</param>
    ///
    ///<param name="oldvalue">
    /// The value to replace with newValue.
    ///</param>
    ///
    ///<param name="newvalue">
    /// The new value of the element at index.
    ///</param>
    ///
    ///<remarks>
    /// Use caution when performing actions in this method, as the action
    /// will be invalid if the list operation is canceled or an exception is thrown.
    ///</remarks>
    ///
    protected override void OnSet(int index, object oldvalue, object newvalue)
    {
      base.OnSet(index, oldvalue, newvalue);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnReplaced, index, new TableColumn[]{(TableColumn)oldvalue, (TableColumn)newvalue});
			OnCollectionChanging(args);
    }

    ///<summary>
    /// Performs additional custom processes after setting a value in the instance.
    ///</summary>
    ///
    ///<param name="index">
    /// The zero-based index at which oldValue can be located.
    ///</param>
    ///
    ///<param name="oldvalue">
    /// The value to replace with newValue.
    ///</param>
    ///
    ///<param name="newvalue">
    /// The new value of the element at index. 
    ///</param>
    ///
    ///<remarks>
    /// Use caution when performing actions in this method, as the action
    /// will be invalid if the list operation is canceled or an exception is thrown.
    ///</remarks>
    ///
    protected override void OnSetComplete(int index, object oldvalue, object newvalue)
    {
      base.OnSetComplete(index, oldvalue, newvalue);

			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnReplaced, index, new TableColumn[]{(TableColumn)oldvalue, (TableColumn)newvalue});
			OnCollectionChanged(args);
    }

		#endregion

		#region Event Firing Methods

		/// <summary>
		/// Performs additional custom processes before inserting a range of elements in the collection
		/// </summary>
		/// <param name="index">The index where to insert the range of elements</param>
		/// <param name="objects">The object collection containing the elements to be inserted</param>
		protected virtual void OnInsertRange(int index, ICollection objects)
		{
			TableColumn[] tb = new TableColumn[objects.Count];
			objects.CopyTo(tb, 0);
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded, index, tb);
			OnCollectionChanging(args);
		}
		
		/// <summary>
		/// Perform additional custom processes after inserting a range of elements in the collection
		/// </summary>
		/// <param name="index">The index where the range of elements was inserted</param>
		/// <param name="objects">The object collection containing the inserted elements</param>
		protected virtual void OnInsertRangeComplete(int index, TableColumn[] objects)
		{
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded, index, objects);
			OnCollectionChanged(args);
		}

		/// <summary>
		/// Perform additional custom processes before removing a range of elements in the collection
		/// </summary>
		/// <param name="index">The index where to remove the range of elements</param>
		/// <param name="objects">The object collection containing the elements to be removed</param>
		protected virtual void OnRemoveRange(int index, ICollection objects)
		{
			TableColumn[] tb = new TableColumn[objects.Count];
			objects.CopyTo(tb, 0);
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsRemoved, index, tb);
			OnCollectionChanging(args);
		}

		/// <summary>
		/// Perform additional custom processes after removing a range of elements in the collection
		/// </summary>
		/// <param name="index">The index where elements was removed</param>
		/// <param name="objects">The removed elements</param>
		protected virtual void OnRemoveRangeComplete(int index, TableColumn[] objects)
		{
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsRemoved, index, objects);
			OnCollectionChanged(args);
		}

		/// <summary>
		/// Perform additional custom processes before moving a column
		/// </summary>
		/// <param name="oldIndex">The column'index to be moved</param>
		/// <param name="newIndex">The column'index where to move the column</param>
		protected virtual void OnMove(int oldIndex, int newIndex)
		{
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(newIndex, oldIndex);
			OnCollectionChanging(args);
		}

		/// <summary>
		/// Perform additional custom processes after moving a column
		/// </summary>
		/// <param name="oldIndex">The column'index to be moved</param>
		/// <param name="newIndex">The column'index where to move the column</param>
		protected virtual void OnMoveComplete(int oldIndex, int newIndex)
		{
			TableColumnsChangeEventArgs args = 
				new TableColumnsChangeEventArgs(newIndex, oldIndex);
			OnCollectionChanged(args);
		}

		#endregion

    /// <summary>
    /// Returns all items in the collection as a TableColumn array.
    /// </summary>
    /// <returns>Array containing all the list elements</returns>
    public TableColumn[] ToArray()
    {
      TableColumn[] tableCols = new TableColumn[Count];
      CopyTo(tableCols, 0);
      return tableCols;
    }

    #region Explicit Interface Members

    void ICollection<TableColumn>.Add( TableColumn item )
    {
      Add( item );
    }

    bool ICollection<TableColumn>.IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Remove returns nothing, so membership is checked first to give the ICollection&lt;T&gt;
    /// result.
    /// </summary>
    bool ICollection<TableColumn>.Remove( TableColumn item )
    {
      bool wasContained = Contains( item );
      if( wasContained )
        Remove( item );
      return wasContained;
    }

    /// <summary>
    /// Iterates InnerList directly and casts each element, with no extra copy of the list.
    /// </summary>
    IEnumerator<TableColumn> IEnumerable<TableColumn>.GetEnumerator()
    {
      foreach( TableColumn tableCol in InnerList )
      {
        yield return tableCol;
      }
    }
    #endregion
  }
}
