using System;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Provides data for the TableColums.CollectionChanging and TableColums.CollectionChanged events.
  /// </summary>
  public class TableColumnsChangeEventArgs : EventArgs
  {
    private TableColumnsChangeAction _type;
		private int _index;
    private int _oldIndex;
    private TableColumn[] _objects;

		internal TableColumnsChangeEventArgs(TableColumnsChangeAction type, int index, TableColumn[] objects)
		{
	    _type = type;
	    _index = index;
	    _objects = objects;
		}

		/// <summary>
		/// Move events carry no column array, so Columns is null for ColumnMoved and callers must
		/// read Index and OldIndex.
		/// </summary>
		internal TableColumnsChangeEventArgs(int index, int oldIndex)
		{
			_type = TableColumnsChangeAction.ColumnMoved;
			_index = index;
			_oldIndex = oldIndex;
		}

		/// <summary>
		/// Gets the action that have been performed on the TableColumnCollection.
		/// </summary>
		public TableColumnsChangeAction Action
		{
			get{return _type;}
		}

		/// <summary>
		/// Gets the index in the TableColumnCollection concerned by the Action.
		/// </summary>
		public int Index
		{
			get{return _index;}
		}

		/// <summary>
		/// Gets the old index in the TableColumnCollection if the type is Moved.
		/// </summary>
		public int OldIndex
		{
			get{return _oldIndex;}
		}

		/// <summary>
		/// Gets the affected objects of the Action.
		/// In Moved action, it contains one entry that is the column that changed its index. 
		/// </summary>
		public TableColumn[] Columns
		{
			get{return _objects;}
		}

		/// <summary>
		/// Gets the replaced column when the Action is Replaced.
		/// </summary>
		public TableColumn OldColumn
		{
			// Replaced events store the old and new columns in that order, so index 0 is the
			// column being replaced.
			get
			{
				if(_type != TableColumnsChangeAction.ColumnReplaced)
					return null;
				return _objects[0] as TableColumn;
			}
		}

		/// <summary>
		/// Gets the new column when the Action is Replaced
		/// </summary>
		public TableColumn NewColumn
		{
			get
			{
				// Valid only because the ColumnReplaced arguments always hold two entries, old at
				// 0 and new at 1.
				if(_type != TableColumnsChangeAction.ColumnReplaced)
					return null;
				return _objects[1] as TableColumn;
			}
		} 
  }
}
