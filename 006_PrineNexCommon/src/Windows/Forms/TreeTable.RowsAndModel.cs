using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using PrineNex.Common.Internal.Collections;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// TreeTable displays a hierarchical table of data.  This control
	/// uses an <see cref="ITreeModel"/> to query for the data to
	/// display.  The TreeTable displays the nodes of the tree as
	/// rows, and properties of the nodes as columns in the table.
	/// <para>
	/// The method or property used to return the value of the node for
	/// a given column is identified by a path, which is a string
	/// containing the name of the method or property.  TreeTable uses
	/// reflection at runtime to determine the class of the node
	/// in the tree will then use the class's
	/// property and default renderer to populate the column.
	/// </para>
	/// </summary>
	public partial class TreeTable : Control, IRowController, ISupportInitialize
	{
		/// <summary>
		/// Returns the height of a given node
		/// </summary>
		/// <param name="node">The node in the tree model</param>
		/// <returns>The height of the given node</returns>
		/// <exception cref="ArgumentException">if the node is not part of the table</exception>
		public int GetRowHeight(object node)
		{
			if (!_view.Contains(node))
				throw new ArgumentException("The node is not part of the tree table", "node");

			int index = IndexOfRow(node);
			if (index != -1)
				return GetRowHeight(index);

			// A node in the model but not displayed uses its cached height, or PreferredRowHeight
			// if it has none.
			TableRow row = _tableRowsCache[node] as TableRow;
			if (row == null)
				return PreferredRowHeight;

			return row.height;
		}
		
		/// <summary>
		/// Set the specified height for a given node
		/// </summary>
		/// <param name="node">The node in the tree model</param>
		/// <param name="height">The specified height</param>
		/// <exception cref="ArgumentException">if the node is not part of the table</exception>
		public void SetRowHeight(object node, int height)
		{
			if (!_view.Contains(node))
				throw new ArgumentException("The node is not part of the tree table", "node");

			int index = IndexOfRow(node);
			if (index != -1)
				SetRowHeight(index, height);
			else
			{
				// A height for a hidden node is stored in the cache and applied when its row is
				// created.
				TableRow row = _tableRowsCache[node] as TableRow;
				if (row == null)
					_tableRowsCache[node] = new TableRow(this, node, height);
				else
					row.height = height;
			}
		}
		
		/// <summary>
		/// Set the height (in pixels) of the specified row.
		/// </summary>
		/// <param name="rowIndex">The specified row index</param>
		/// <param name="newHeight">The height of the row to set</param>
		public void SetRowHeight(int rowIndex, int newHeight)
		{
			if (rowIndex < 0 || rowIndex >= _rows.Count)
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");

			if (newHeight < 0)
				throw new ArgumentOutOfRangeException("row height must be a positive integer");

			if (InternalSetRowHeight(rowIndex, newHeight))
			{
				// Only the rows below the changed row move. Nothing is done when
				// InternalSetRowHeight reports no change.
				RecomputeRowIndexesAndPositions(rowIndex + 1);
				OnRowControllerChanged(new RowControllerChangeEventArgs(rowIndex, newHeight));
				UpdateScroll();
				InternalInvalidate();
			}
		}
		
		/// <summary>
		/// Set the row height of all the rows in the viewport to the specified value.
		/// </summary>
		/// <param name="height">The height to set</param>
		public void SetRowHeights(int height)
		{
			if (height < 0)
				throw new ArgumentOutOfRangeException("row height must be a positive integer");

			foreach (TableRow row in _rows)
				row.height = height;

			// Cached rows are updated too, so rows that come back into view do not bring back
			// their old heights.
			foreach (TableRow row in _tableRowsCache.Values)
				row.height = height;

			// The new height also becomes the default for rows created later.
			if (PreferredRowHeight != height)
				_preferredRowHeight = height;

			RecomputeRowIndexesAndPositions(0);
			OnRowControllerChanged(new RowControllerChangeEventArgs());
			UpdateScroll();
			InternalInvalidate();
		}
		#region IRowController implementation

		/// <summary>
		/// Get the number of rows in the table.  This takes time
		/// proportional to the size of the tree being displayed.
		/// </summary>
		[Browsable(false)]
		public int RowCount
		{
			get
			{
				return _rows.Count;
			}
		}
		
		/// <summary>
		/// Get the value of the data row at the specified position in the list of rows.
		/// </summary>
		/// <param name="rowIndex">The row index</param>
		/// <returns>The value of the specified row</returns>
		/// <exception cref="IndexOutOfRangeException">if the row index is out of range</exception>
		public object GetValueAt(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= _rows.Count)
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");

			return _rows[rowIndex].value;
		}

		/// <summary>
		/// Returns the index of the row containing the specified node.
		/// </summary>
		/// <return> the index of the row containing node, or -1 if not found
		/// </return>
		public int IndexOfRow(object node)
		{
			TableRow row = (TableRow)_rowIndexes[node];
			return row == null ? -1 : row.index;
		}
		#endregion

		#region RowController functionalitites

		/// <summary>
		/// Removes all rows from this table.
		/// </summary>
		private void RemoveAllRows()
		{
			if (RowCount != 0)
			{
				StopEditing();
				ClearSelection();
				_currentRow = 0;
				_selectionAnchor = -1;
				_rows.Clear();
				_rowIndexes.Clear();
				_selectedRows.Clear();
				OnRowControllerChanged(new RowControllerChangeEventArgs());
				UpdateScroll();
				InternalInvalidate();
			}
		}

		/// <summary>
		/// Remove	delete <code>count</code> rows starting at position <code>index</code> from the table.
		/// </summary>
		protected void RemoveRows(int index, int count, bool cacheRows)
		{
			if (count == 0)
				return;

			RemoveSelectionInterval(index, index + count - 1, false);
			_selectionAnchor = -1;

			if (_cellEditor != null)
			{
				// The editing row is handled in three cases. Inside the removed block, editing
				// stops. After the block, its index moves up by count. Before the block, it stays
				// as it is.
				if (EditingRow >= index && EditingRow <= index + count - 1)
					StopEditing(); // if the editing row is deleted, stop editing
				else if (EditingRow > index + count - 1)
					_editingRow -= count; // the edited row will move on a different position, adjust editing row
			}

			for (int i = 0; i < count; i++)
			{
				TableRow row = _rows[index+i];
				_rowIndexes.Remove(row.value);
				// Rows that are cached keep their height, so a node that comes back later, for
				// example after a move or refresh, keeps its custom height.
				if (cacheRows)
					_tableRowsCache[row.value] = row;
			}
			_rows.RemoveRange(index, count);

			// A current row after the removed block moves up by count. A current row inside the
			// block is clamped to the last remaining row below. An empty table leaves it at 0.
			if (_currentRow > index + count - 1)
				_currentRow = Math.Max(0, _currentRow - count);

			int rowsCount = _rows.Count;
			if (_currentRow >= rowsCount)
				_currentRow = Math.Max(rowsCount-1, 0);

			if (_selectedRows.Count > 0)
			{
				// The selection bounds shift only when the removed block lies entirely before
				// them. The removed range itself was already deselected above.
				if (index + count - 1 < _minSelectedIndex)
				{
					_minSelectedIndex -= count;
					_maxSelectedIndex -= count;
				}
				else
					if (index + count - 1 < _maxSelectedIndex)
						_maxSelectedIndex -= count;
			}

			RecomputeRowIndexesAndPositions(index);

			// During a large expand or collapse, notification, scrolling and repaint are skipped
			// here, so the caller can do them once at the end.
			if (!GetFlag(FlagLargeExpandCollapse))
			{
				OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Delete, index, count));
				UpdateScroll();
				InternalInvalidate();
			}
		}

		/// <summary>
		/// Replace	the set of rows in the table with these new rows, and preserve selection.
		/// </summary>
		private void SetRows(IList rows, bool useCache)
		{
			// RemoveAllRows also stops editing, clears the selection and resets the current row
			// before the new rows are inserted.
			RemoveAllRows();

			// if we have something more than an by 3 factor or 1000 capacity, trim excess
			if ((_rows.Capacity > (3 * rows.Count)) && (_rows.Capacity > 1000))
				_rows.TrimExcess();

			InsertRows(0, rows, useCache);
		}


		/// <summary>
		/// Make sure that there is enough space to fit <c>count</c> extra rows in the table.
		/// Capacity will be expanded if necessary.
		/// </summary>
		private void EnsureRowCapacity(int count)
		{
			int minCapacity = _rows.Count + count;
			if (_rows.Capacity < minCapacity)
				_rows.Capacity = minCapacity;
		}

		/// <summary>
		/// Insert rows in the table.
		/// </summary>
		protected void InsertRows(int index, IList objects, bool useCache)
		{
			int addedCount = objects.Count;

			if (addedCount == 0)
				return;

			// adjust editing row
			if (IsEditing() && EditingRow >= index)
				_editingRow += addedCount;

			// adjust current row
			if (_currentRow >= index)
				_currentRow += addedCount;

			if (!IsSelectionEmpty())
			{
				if (_minSelectedIndex >= index)
				{
					_minSelectedIndex += addedCount;
					_maxSelectedIndex += addedCount;
				}
				else
					if (_maxSelectedIndex >= index)
						_maxSelectedIndex += addedCount;
			}
			// Shift-range selection restarts after any change to the row structure, because the
			// old anchor index may now point at a different node.
			_selectionAnchor = -1;

			// _currentRow could be out of bounds until rows are added to _rows
			if (_currentRow < 0)
				_currentRow = 0;
			else
				if (_currentRow > _rows.Count + addedCount - 1)
				_currentRow = _rows.Count + addedCount - 1;

			// The new rows are chained from the row just before the insertion point. Rows after
			// them are shifted later by RecomputeRowIndexesAndPositions.
			TableRow prevRow = (index == 0) ? null : _rows[index-1];
			TableRow[] rows = new TableRow[addedCount];
			for (int i = 0; i < addedCount; i++)
			{
				object value = objects[i];
				TableRow row = FindOrCreateRow(value, useCache);
				row.index = index + i;
				rows[i] = row;
				_rowIndexes[value] = row;
				if (prevRow == null)
					row.position = 0;
				else
					row.position = prevRow.position + prevRow.height;

				prevRow = row;
			}

			_rows.InsertRange(index, rows);
			// Only the rows after the inserted block need new indexes and positions, because the
			// loop above has already set them for the block itself.
			RecomputeRowIndexesAndPositions(index + addedCount); // We recompute from index+addedCount
			if (!GetFlag(FlagLargeExpandCollapse))
			{
				OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Add,
					index, addedCount));
				UpdateScroll();
				InternalInvalidate();
			}
		}

		/// <summary>
		/// Returns new or a cached <code>TableRow</code> instance for given
		/// <code>value</code>.
		/// </summary>
		/// <param name="value">Value of the row</param>
		private TableRow FindOrCreateRow(object value, bool useCache)
		{
			// A cached row is reused only once. It is taken out of the cache so that the same
			// TableRow is never both displayed and cached.
			TableRow row = useCache ? _tableRowsCache[value] as TableRow : null;
			if (row != null)
			{
				row.value = value;
				_tableRowsCache.Remove(value);
			}

			if (row == null)
				row = new TableRow(this, value, PreferredRowHeight);

			return row;
		}

		/// <summary>
		/// Recompute the row indexes and position starting at position index.
		/// </summary>
		private void RecomputeRowIndexesAndPositions(int index)
		{
			// Positions are chained: each row starts where the previous one ends. This needs the
			// row at index - 1 to already hold a correct position and height.
			TableRow rowBefore = (index == 0) ? null : _rows[index - 1];
			int rowCount = RowCount;
			for (int i = index; i < rowCount; i++)
			{
				TableRow row = _rows[i];
				row.index = i;
				row.position = rowBefore == null ? 0 :
					rowBefore.position + rowBefore.height;
				rowBefore = row;
			}
		}

		/// <summary>
		/// Returns the position of the row given by index.
		/// Returns rowCount if index == rowCount and returns
		/// 0 if the table is empty.
		/// </summary>
		private int PositionFromRowIndex(int rowIndex)
		{
			int rowCount = _rows.Count;
			if (rowCount == 0)
				return 0;

			// index past the last row
			if (rowIndex == rowCount)
			{
				TableRow row = GetRow(rowCount-1);
				return row.position + row.height;
			}

			return GetRow(rowIndex).position;
		}

		/// <summary>
		/// Returns the index of the row containing the position given in parameter.
		/// Returns rowCount if position >= rowCount
		///         and 0 if the table is empty
		/// </summary>
		internal int RowIndexFromPosition(int position)
		{
			int rowCount = _rows.Count;
			if (rowCount == 0)
				return 0;

			int min = 0;
			int max = rowCount;
			// The search range is [min, max). The loop ends when both meet at the answer.
			while (max > min)
			{
				// Binary search for the first row whose bottom edge lies past position. For
				// example, with three rows of height 20 at 0, 20 and 40, position 25 gives 1 and
				// position 60 or more gives 3, which is the row count.
				int midpos = (min + max) / 2;
				// The bottom of the last row has no following row to read, so it is taken from
				// that row's own position plus height.
				int maxpos = (midpos + 1 >= rowCount) ?
					GetRow(midpos).position + GetRow(midpos).height : GetRow(midpos + 1).position;
				if (position < maxpos)
					max = midpos;
				else
					min = midpos + 1;
			}

			return min;
		}

		/// <summary>
		/// Gets the row structure corresponding to the given index.
		/// No bounds checking is done.
		/// </summary>
		private TableRow GetRow(int rowIndex)
		{
			return _rows[rowIndex];
		}
		#endregion
		private ArrayList GetVisibleRows(object node)
		{
			ArrayList list = new ArrayList(2048);
			ComputeVisibleRows(node, list);
			return list;
		}

		private int ComputeVisibleRows(object node, ArrayList list)
		{
			int childCount = _view.GetChildCount(node);
			int rowsCount = 0;
			for (int i = 0; i < childCount; i++)
			{
				object child = _view.GetChild(node, i);
				// In normal mode, a parent is listed before its visible descendants. With
				// _hideExpandedParents, an expanded parent that is not a leaf is left out, and
				// only its descendants appear.
				if (!_hideExpandedParents)
				{
					// When list is null, only the count is computed, which lets GetVisibleRowCount
					// avoid building a list.
					if (list != null)
						list.Add(child);
					rowsCount++;
				}
				bool expanded = IsRowExpanded(child);
				if (expanded)
					rowsCount += ComputeVisibleRows(child, list);
				if (_hideExpandedParents && (_view.IsLeaf(child) || !expanded))
				{
					if (list != null)
						list.Add(child);
					rowsCount++;
				}
			}
			return rowsCount;
		}

		/// <summary>
		/// Returns the number of children and
		/// all its descendants in the tree.
		/// </summary>
		/// <returns>the number of children and all its descendants</returns>
		private int GetVisibleRowCount(object node)
		{
			return ComputeVisibleRows(node, null);
		}

		/// <summary>
		/// Inserts the rows of the added children nodes in the table
		/// </summary>
		private void AddNodesInternal(object node, int index, object[] children)
		{
            var list = new ArrayList(2048);
			for (int i = 0; i < children.Length; i++)
			{
				// New children follow the same rule as ComputeVisibleRows. With
				// _hideExpandedParents, a child is not listed itself. With AutoExpand, its whole
				// visible subtree follows it.
				if (!_hideExpandedParents)
					list.Add(children[i]);

				if (AutoExpand)
					list.AddRange(GetVisibleRows(children[i]));
			}
			InsertRows(index, list, false);
		}

		/// <summary>
		/// Removes the rows of the deleted children nodes from the table
		/// </summary>
		private void RemoveNodesInternal(object node, int index, object[] children)
		{
			// extra parenthesis are used to avoid warnings
			if ((children.Length == 0))
				return;

			int removedNodeIndex;
			// A null first child means the deleted node can no longer be looked up. In that case,
			// the first removed row is found as the row after the previous sibling's last
			// descendant, or after the parent itself when index is 0.
			if (children[0] != null)
				removedNodeIndex = IndexOfRow(children[0]);
			else
			{
				object previousNode;
				if (index == 0)
					previousNode = node;
				else
				{
					previousNode = GetChild(node, index - 1);
					object lastDescendant = GetLastDescendant(previousNode);
					if (lastDescendant != null)
						previousNode = lastDescendant;
				}
                removedNodeIndex = previousNode == null ? 0 : IndexOfRow(previousNode) + 1;
			}

			object nextVisibleNode;
			// The removed block ends just before the next visible node after the deleted children.
			// If no sibling follows, this is the node after the parent's subtree.
			if (index < GetChildCount(node))
				nextVisibleNode = GetChild(node, index);
			else
				if (node != null)
			{
				// The expanded state of the parent is flipped for a moment, so that GetNextVisible
				// skips its subtree rather than going into it. It is then set back. Which set
				// membership means expanded depends on AutoExpand, so both cases are handled.
				bool isNodeExpanded = IsRowExpanded(node);
				if (isNodeExpanded)
				{
					if (AutoExpand)
						_expandedCollapsedRows.Add(node);
					else
						_expandedCollapsedRows.Remove(node);
				}
				nextVisibleNode = GetNextVisible(node);
				if (isNodeExpanded)
				{
					if (AutoExpand)
						_expandedCollapsedRows.Remove(node);
					else
						_expandedCollapsedRows.Add(node);
				}
			}
			else
				nextVisibleNode = null;

			// With no following visible node, everything through the last row is removed.
			int nextRemovedNodeIndex = (nextVisibleNode == null) ? RowCount - 1 : IndexOfRow(nextVisibleNode) - 1;
			RemoveRows(removedNodeIndex, nextRemovedNodeIndex - removedNodeIndex + 1, false);
		}

		/// <summary>
		/// Get/Set the current column.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentColumn
		{
			get
			{
				return _currentCol;
			}

			set
			{
				if (_currentCol != value)
					SetCurrentCell(_currentRow, value);
			}
		}

		#region Set current cell

		[Category("Property Changed")]
		[Description("Occurs when the current cell is changed on the control.")]
		public event EventHandler CurrentCellChanged
		{
		    add { Events.AddHandler(EventCurrentCellChanged, value); }
		    remove { Events.RemoveHandler(EventCurrentCellChanged, value); }
		}

		/// <summary>
		/// Set current cell position to row,column.
		/// </summary>
		/// <param name="row">Row to set the current cell at</param>
		/// <param name="column">Column to set the current cell at</param>
		public void SetCurrentCell(int row, int column)
		{
			int rowCount = RowCount;
			int colCount = Columns.Count;

			// Empty tree must start with current at 0
			if (rowCount == 0 && row != 0 || colCount == 0 && column != 0)
				throw new IndexOutOfRangeException("row or column is out of range");

			if ((rowCount > 0 && (row < 0 || row >= rowCount)) ||
				(colCount > 0 && (column < 0 || column >= colCount)))
				throw new IndexOutOfRangeException("row or column is out of range");

			bool rowValid = _currentRow != row;
			bool columnValid = _currentCol != column;

			if (rowValid || columnValid)
			{
				// Pending edits are validated before the current cell moves. The old cell and the
				// new cell are both repainted.
				InternalValidateEditing();

				// Repaint current cell
				if (rowCount > 0)
					InvalidateRow(_currentRow);

				_currentRow = row;
				_currentCol = column;

				if (rowCount > 0)
				{
					InvalidateRow(_currentRow);
					// A row change event is raised only when the row changes. A column change only
					// raises CurrentCellChanged.
					if (rowValid)
						OnRowControllerChanged(new RowControllerChangeEventArgs(
							RowControllerAction.CurrentRow, _currentRow));
				}

				OnCurrentCellChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnCurrentCellChanged(EventArgs e)
		{
			FireEvent(TreeTable.EventCurrentCellChanged, e);
		}

		#endregion

		/// <summary>
		/// Get the TreeModelView that this uses to display the data, which will
		/// be queried at runtime for the information to display.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public TreeModelView TreeModelView
		{
			get
			{
				return _view;
			}
		}

		/// <summary>
		/// Get/set the data model for this table.
		/// </summary>
		[Category("Data"),
		Description("The Tree Model object that contains the data to display in the table.")]
		public ITreeModel TreeModel
		{
			get
			{
				return _view.TreeModel;
			}

			set
			{
				if (_view.TreeModel != value)
				{
					_view.TreeModel = value;
					RefreshFromModel();
					OnTreeModelChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Property Changed")]
		[Description("Occurs when the TreeModel property is changed on the control.")]
		public event EventHandler TreeModelChanged
		{
		    add { Events.AddHandler(EventTreeModelChanged, value); }
            remove { Events.RemoveHandler(EventTreeModelChanged, value); }
		}

		/// <summary>
		/// Updates the table when the model changes.
		/// </summary>
		private void TreeChanged(object sender, TreeModelChangeEventArgs e)
		{
			switch (e.Action)
			{
				case TreeModelAction.Reset:
					NodesReset(e);
					break;
				case TreeModelAction.PropertyChange:
					NodesChanged(e);
					break;
				case TreeModelAction.Add:
					NodesAdded(e);
					break;
				case TreeModelAction.Delete:
					NodesDeleted(e);
					break;
				case TreeModelAction.Move:
					NodesMoved(e);
					break;
				default:
					break;
			}
		}

		protected virtual void OnTreeModelChanged(EventArgs e)
		{
			FireEvent(TreeTable.EventTreeModelChanged, e);
		}

		/// <summary>
		/// updates the visible rows and the cache
		/// </summary>
		protected virtual void NodesMoved(TreeModelChangeEventArgs e)
		{
			// Nothing is done when the node does not change place, or when neither the old parent
			// nor the new parent is displayed. A null parent stands for the root, which is always
			// treated as displayed at row 0.
			if (e.Node == null || (e.NewParent == e.OldParent && e.Index == e.OldIndex))
				return;
			int oldParentRowIndex = (e.OldParent != null) ? IndexOfRow(e.OldParent) : 0;
			int newParentRowIndex = (e.NewParent != null) ? IndexOfRow(e.NewParent) : 0;
			if (oldParentRowIndex == -1 && newParentRowIndex == -1)
				return;
			ArrayList movedRows = new ArrayList();
			movedRows.Add(e.Node);
			// A node that is expanded carries its visible subtree with it. All these rows are
			// removed and inserted as one block, and they are cached in between so that they keep
			// their heights.
			if (IsRowExpanded(e.Node))
				movedRows.AddRange(GetVisibleRows(e.Node));
			// Save current row and column
			object currentValue = (RowCount > 0) ? GetValueAt(CurrentRow) : null;
			int curCol = CurrentColumn;
			// Save selected rows
			HashSet selectedRowsBackup = (HashSet)_selectedRows.Clone();
			object firstRowValue = (RowCount > 0) ? GetValueAt(FirstVisibleRow) : null;

			if (oldParentRowIndex != -1)
			{
				if (IsRowExpanded(e.OldParent))
				{
					int removedRowIndex = IndexOfRow(e.Node);
					RemoveRows(removedRowIndex, movedRows.Count, true);
				}
				else
				{
					// When the parent is collapsed, only its row is repainted, for example so that
					// its expand glyph shows the change.
					if (CanInvalidate)
						InvalidateRow(oldParentRowIndex);
					OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, oldParentRowIndex));
				}
			}

			if (newParentRowIndex != -1)
			{
				if (IsRowExpanded(e.NewParent))
				{
					// The insertion point is found after the model has moved the node, so the
					// previous visible node is the one in its new place.
					object previousNode = GetPreviousVisible(e.Node);
					int addInRowIndex = (previousNode == null) ? 0 : IndexOfRow(previousNode) + 1;
					InsertRows(addInRowIndex, movedRows, true);
				}
				else
				{
					if (CanInvalidate)
						InvalidateRow(newParentRowIndex);
					OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, newParentRowIndex));
				}
			}

			// Restore current row and column
			if (currentValue != null)
			{
				int currentRow = IndexOfRow(currentValue);
				if (currentRow != -1)
					SetCurrentCell(currentRow, curCol);
			}

			// Restore selected rows
			foreach (TableRow rowBackup in selectedRowsBackup)
			{
				int newIndex = IndexOfRow(rowBackup.value);
				if (newIndex != -1)
					SetSelected(newIndex, true);
			}

			if (firstRowValue != null)
			{
				int newFirstRow = IndexOfRow(firstRowValue);
				if (newFirstRow != -1)
					this.FirstVisibleRow = newFirstRow;
			}
		}

		/// <summary>
		/// This method resets the table column descriptors so that they don't keep
		/// a reference to the old model
		/// </summary>
		private void ResetTableColumnDescriptors()
		{
			foreach (TableColumn column in Columns)
			{
				if (column.MappingName != null && column.MappingName.Length > 0 &&
					column.PropertyDescriptor != null)
				{
					column.ResetPropertyDescriptor();
				}
			}
		}

		protected virtual void NodesReset(TreeModelChangeEventArgs e)
		{
			if (e.Node == null)
			{
				// This means that the tree model needs updating, so reset the column mappings
				ResetTableColumnDescriptors();
				RefreshNode(null);
				return;
			}

			if (e.Children == null)
				RefreshNode(e.Node);
			else
			{
				foreach (object node in e.Children)
					RefreshNode(node);
			}
		}

		protected virtual void NodesDeleted(TreeModelChangeEventArgs e)
		{
			if (IsRowVisible(e.Node))
			{
				if (IsRowExpanded(e.Node))
					RemoveNodesInternal(e.Node, e.Index, e.Children);
				else
				{
					if (CanInvalidate)
						InvalidateRow(IndexOfRow(e.Node));
				}
			}
			UpdateExpandedCollapsedRows();
			UpdateTableRowsCache();
		}

		protected virtual void NodesAdded(TreeModelChangeEventArgs e)
		{
			if (IsRowVisible(e.Node))
			{
				// If the node is expanded, we update the table model
				if (IsRowExpanded(e.Node))
				{
					object insertedRow = e.Children[0];
					object previousRow = GetPreviousVisible(insertedRow);
					int addInRowIndex = (previousRow == null) ? 0 : IndexOfRow(previousRow) + 1;
					AddNodesInternal(e.Node, addInRowIndex, e.Children);
				}
				else // otherwise just invalidate the collapsed row so that it shows the +
				{
					if (CanInvalidate)
						InvalidateRow(IndexOfRow(e.Node));
				}
			}
		}

		/// <summary>
		/// Gets whether the rows should be invalidated when the values
		/// of the specified property name for a cell change.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed</param>
		protected virtual bool ShouldInvalidateRow(string propertyName)
		{
			if (propertyName == null || RowCount == 0)
				return true;

			object row = null;
			// The first non-null row stands for every row when its type is inspected, so all rows
			// are assumed to share one property set. A null property name, an empty table, or
			// all-null rows force a full row repaint.
			int i = 0;
			row = GetValueAt(i++);
			while (row == null && i < RowCount)
				row = GetValueAt(i++);

			if (row == null)
				return true;

			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(row);
			if (props != null)
			{
				PropertyDescriptor prop = props.Find(propertyName, false);
				if (prop != null)
				{
					RefreshPropertiesAttribute attr = (RefreshPropertiesAttribute)
						prop.Attributes[typeof(RefreshPropertiesAttribute)];

					// A full row repaint is needed only when the property asks for a refresh of
					// the other properties through RefreshPropertiesAttribute.
					return attr != null && attr.RefreshProperties != RefreshProperties.None;
				}
			}

			return false;
		}

		/// <summary>
		/// ModelChanged signal received
		/// </summary>
		/// <param name="e">Change event args</param>
		protected virtual void NodesChanged(TreeModelChangeEventArgs e)
		{
			if (RowCount == 0)
				return;

			int[] rowIndices = (e.Nodes != null) ? new int[e.Nodes.Length] : null;
			if (rowIndices != null)
			{
				int i = 0;
				foreach (object node in e.Nodes)
					rowIndices[i++] = IndexOfRow(node);
			}
			bool invalidateRow = this.ShouldInvalidateRow(e.Property);

			for (int k = 0; k < Columns.Count; k++)
			{
				TableColumn column = (TableColumn)Columns[k];
				// When the whole row is repainted anyway, columns get a null property name, which
				// means all their values may have changed.
				column.RowsChanged(e.Nodes, rowIndices,
					(e.Property != null && invalidateRow) ? null : e.Property);
			}

			if (e.Nodes == null)
			{
				if (CanInvalidate)
				{
					if (invalidateRow)
					{
						StopEditing();
						InternalInvalidate();
					}
					else
					{
						for (int i = 0; i < Columns.Count; i++)
						{
							TableColumn column = (TableColumn)Columns[i];
							if (column.ShouldInvalidateColumn(e.Property))
							{
								// Editing is not stopped while the editor itself is writing the
								// value, because that change comes from the cell being edited.
								if (_editingColumn == i && !_settingValueWithEditor)
									StopEditing();
								InvalidateColumn(column);
							}
						}
					}
				}
				OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
			}
			else
			{
				List<int> indexes = new List<int>(e.Nodes.Length);
				foreach (int index in rowIndices)
				{
					// Changed nodes that are not displayed have index -1 and are skipped.
					if (index != -1)
						indexes.Add(index);
				}
				int[] visibleIndices = indexes.ToArray();
				if (invalidateRow)
				{
					// With 50 or more changed rows, a single full repaint replaces the per-row
					// repaints and per-row change events.
					if (visibleIndices.Length < 50)
					{
						foreach (int index in visibleIndices)
						{
							if (_editingRow == index && !_settingValueWithEditor)
								StopEditing();
							InvalidateRow(index);
							OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, index));
						}
					}
					else
					{
						StopEditing();
						InternalInvalidate();
						OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
					}
				}
				else
				{
					for (int k = 0; k < Columns.Count; k++)
					{
						if (Columns[k].ShouldInvalidateColumn(e.Property))
						{
							if (visibleIndices.Length < 50)
							{
								foreach (int index in visibleIndices)
								{
									if (IsEditing() && _editingRow == index && _editingColumn == k && !_settingValueWithEditor)
										StopEditing();   // row has changed, cell cannot be edited anymore
									InvalidateCell(index, k);
									OnRowControllerChanged(new RowControllerChangeEventArgs(
										RowControllerAction.Change, index));
								}
							}
							else
							{
								if (_editingColumn == k && !_settingValueWithEditor)
									StopEditing();
								InvalidateColumn(k);
								OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
							}
						}
					}
				}
			}
		}

		private void UpdateTableRowsCache()
		{
			Hashtable clone = (Hashtable)_tableRowsCache.Clone();
			foreach (object value in clone.Keys)
			{
				// A cached row is kept only for a node that is still in the model but is not
				// currently shown.
				if (!_view.Contains(value) || IndexOfRow(value) != -1)
					_tableRowsCache.Remove(value);
			}
		}

		private void UpdateExpandedCollapsedRows()
		{
			HashSet clone = (HashSet)_expandedCollapsedRows.Clone();
			foreach (object value in clone)
			{
				if (!_view.Contains(value))
					_expandedCollapsedRows.Remove(value);
			}
		}

		private void RefreshNode(object node)
		{
			// Save current row and column
			object currentValue = RowCount > 0 ? GetValueAt(CurrentRow) : null;
			int curCol = CurrentColumn;
			// Save selected rows
			HashSet selectedRowsBackup = (HashSet)_selectedRows.Clone();
			object firstRowValue = RowCount > 0 ? GetValueAt(FirstVisibleRow) : null;

			if (node == null)
			{
				IList rows = GetVisibleRows(null);
				// Every displayed row is cached before SetRows, so that a full refresh keeps the
				// heights of nodes that stay visible.
				for (int i = 0; i < this.RowCount; i++)
					_tableRowsCache[GetValueAt(i)] = GetRow(i);
				SetRows(rows, true);
			}
			else if (IsRowVisible(node))
			{
				bool isRowExpanded = IsRowExpanded(node);
				int rowIndex = IndexOfRow(node);
				if (isRowExpanded)
				{
					// The expanded node's old child rows are removed and cached, so that their
					// heights survive, and are then rebuilt from the model.
					int rowToRemove = rowIndex + 1;
					// As in RemoveNodesInternal, the node is marked collapsed for a moment, so
					// that GetNextVisible returns the row after its whole subtree.
					if (AutoExpand)
						_expandedCollapsedRows.Add(node);
					else
						_expandedCollapsedRows.Remove(node);
					object nextRow = GetNextVisible(node);
					int endRowToRemove = (nextRow == null) ? RowCount - 1 : IndexOfRow(nextRow) - 1;
					RemoveRows(rowToRemove, endRowToRemove - rowToRemove + 1, true);
					// The node is marked expanded again only if it still has children. A node left
					// with no children stays collapsed.
					if (GetChildCount(node) > 0)
					{
						if (AutoExpand)
							_expandedCollapsedRows.Remove(node);
						else
							_expandedCollapsedRows.Add(node);
						IList rows = GetVisibleRows(node);
						InsertRows(rowToRemove, rows, true);
					}
				}
				else
					InvalidateRow(rowIndex);
			}


			// Restore current row and column
			if (currentValue != null)
			{
				int currentRow = IndexOfRow(currentValue);
				if (currentRow != -1)
					SetCurrentCell(currentRow, curCol);
			}

			// Restore selected rows
			foreach (TableRow rowBackup in selectedRowsBackup)
			{
				int newIndex = IndexOfRow(rowBackup.value);
				if (newIndex != -1)
					SetSelected(newIndex, true);
			}

			if (firstRowValue != null)
			{
				int newFirstRow = IndexOfRow(firstRowValue);
				if (newFirstRow != -1)
					this.FirstVisibleRow = newFirstRow;
			}

			// Cache entries for nodes that are displayed again, or that have left the model, are
			// discarded. Expanded states are kept only for nodes still in the model.
			UpdateTableRowsCache();
			UpdateExpandedCollapsedRows();
		}

		private void RefreshFromModel()
		{
			// A new model shares no nodes with the old one, so cached heights and expanded states
			// are cleared, and the rows are not taken from the cache.
			_expandedCollapsedRows.Clear();
			_tableRowsCache.Clear();
			IList rows = GetVisibleRows(null);
			SetRows(rows, false);
			_currentRow = 0;
			_currentCol = 0;
		}

		private void SetFlag(ulong flag, bool value)
		{
			if (value)
				_flags |= flag;
			else
				_flags &= ~flag;
		}

		private bool GetFlag(ulong flag)
		{
			return (_flags & flag) != 0;
		}

		private bool InternalDesignMode
		{
			get
			{
				{
					if (this.DesignMode)
						return true;

					if (_designHost != null &&
						_designHost.Site != null &&
						_designHost.Site.DesignMode)
						return true;
				}

				return false;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetDesignHost(IComponent host)
		{
			_designHost = host;
		}
		#region Table columns

		[Editor("PrineNex.Common.Windows.Forms.Design.TableColumnCollectionEditor, " +
            "ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
            typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The collection of columns.")]
		[Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		MergableProperty(false)]
		public TableColumnCollection Columns
		{
			get
			{
				return _columns;
			}
		}

		protected virtual TableColumn[] CreateDefaultColumns()
		{
			return new TableColumn[0];
		}

		internal bool ShouldSerializeColumns()
		{
			return _columnsModified;
		}

		internal void ResetColumns()
		{
			ResetColumns(this, "Columns");
		}
		internal void ResetColumns(IComponent component, string propertyName)
		{
			IDesignerHost host = (component != null && component.Site != null) ?
				component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost : null;

			// Without a designer host, the columns are just replaced. In both cases
			// _columnsModified is reset, so the columns are not serialized.
			if (host == null)
			{
				Columns.Clear();
				Columns.AddRange(CreateDefaultColumns());
				_columnsModified = false;
			}
			else
			{
				PropertyDescriptor propertyDescriptor =
					TypeDescriptor.GetProperties(component)[propertyName];
				using (DesignerTransaction transaction =
					host.CreateTransaction("Reset Columns"))
				{
					IComponentChangeService componentChange =
						host.GetService(typeof(IComponentChangeService))
							as IComponentChangeService;
					if (componentChange != null)
						componentChange.OnComponentChanging(component, propertyDescriptor);

					// Capture the old columns and clear the columns
					TableColumn[] oldColumns = Columns.ToArray();
					// The columns are removed from the collection before DestroyComponent is
					// called on them. The change notifications around the clear let the designer
					// record it in the transaction, so it can be undone.
					Columns.Clear();  // delete columns before destroy to avoid lock

					if (componentChange != null)
						componentChange.OnComponentChanged(component, propertyDescriptor, null, null);

					foreach (TableColumn column in oldColumns)
					{
						if (column.Site != null)
							host.DestroyComponent(column);
					}

					transaction.Commit();
				}

				Columns.AddRange(CreateDefaultColumns());
				_columnsModified = false;
			}
		}

		protected internal virtual void ColumnChanged(TableColumn column, bool size)
		{
			if (!IsInitializing())
			{
				if (size)
				{
					UpdateScroll();
					InternalInvalidate();
				}
				else
					InvalidateColumn(column);
			}
		}

		/// <summary>
		/// The column indices may change, so any edit is stopped and the current column goes back
		/// to 0.
		/// </summary>
		internal void ColumnCollectionChanging(TableColumnsChangeEventArgs e)
		{
			StopEditing();
			_currentCol = 0;
		}

		internal void ColumnCollectionChanged(TableColumnsChangeEventArgs e)
		{
			switch (e.Action)
			{
				case TableColumnsChangeAction.ColumnsAdded:
					foreach (TableColumn column in e.Columns)
						column.SetTable(this);
					break;

				case TableColumnsChangeAction.ColumnsCleared:
				case TableColumnsChangeAction.ColumnsRemoved:
					foreach (TableColumn column in e.Columns)
						column.SetTable(null);
					break;

				case TableColumnsChangeAction.ColumnReplaced:
					e.OldColumn.SetTable(null);
					e.NewColumn.SetTable(this);
					break;
			}
			_columnsModified = true;

			// While a column is being moved, scroll and repaint updates are left to the move
			// operation.
			if (!GetFlag(FlagMovingColumn))
			{
				UpdateScroll();
				InternalInvalidate();
			}
		}
		#endregion
		/// <summary>
		/// Calculate the total width in pixels of the columns
		/// </summary>
		private int GetColumnsWidth()
		{
			var columnsWidth = 0;
			foreach (TableColumn column in Columns)
				columnsWidth += column.Width;
			return columnsWidth;
		}

		private void InitColors()
		{
			_backgroundColor		= SystemColors.AppWorkspace;
			_alternatingBackColor	= Color.Empty;
			_groupBackColor			= Color.Empty;
			_gridLineColor			= SystemColors.Control;
			_selectionBackColor		= SystemColors.Highlight;
			_selectionForeColor		= SystemColors.HighlightText;
			this.BackColor			= SystemColors.Window;
			this.ForeColor			= SystemColors.WindowText;
		}

		[Description("The background color.")]
		[Category("Colors"), Localizable(true),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(Color), "Window")]
		public override System.Drawing.Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}
		public override void ResetBackColor()
		{
			this.BackColor = SystemColors.Window;
		}
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			// Empty alternating and group colors follow BackColor, so their changed events are
			// raised too.
			if (_alternatingBackColor == Color.Empty)
			{
				InternalInvalidate();
				OnAlternatingBackColorChanged(EventArgs.Empty);
			}
			if (_groupBackColor == Color.Empty)
			{
				InternalInvalidate();
				OnGroupBackColorChanged(EventArgs.Empty);
			}
		}

		private void FireEvent(object key, EventArgs e)
		{
			var eventHandler = (EventHandler) Events[key];
			if (eventHandler != null)
				eventHandler(this, e);
		}
	}
}
