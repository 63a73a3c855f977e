using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Displays a hierarchical table of data.
	/// </summary>
	public partial class TreeTable : Control, IRowController, ISupportInitialize
	{
		/// <summary>
		/// Detaches the editor and leaves edit mode. Handlers are removed first so that removing
		/// the control, which can move focus, cannot call back into OnLeaveEditing or
		/// OnEditingValidated while the editor is half torn down.
		/// </summary>
		private void RemoveEditor ()
		{
			ITreeTableCellEditor editor = CellEditor;

			if (editor != null) 
			{
				editor.EditingStopped -= new EventHandler(OnEditingStopped);
				editor.EditingValidated -= new EventHandler(OnEditingValidated);

				if (_editorComp != null) 
				{
					_editorComp.Leave -= new EventHandler(OnLeaveEditing);
					this.Controls.Remove(_editorComp);
				}

				this.CellEditor = null;
				_editorComp = null;

				// The old editing cell is repainted before SetEditingCell(-1, -1) clears
				// EditingRow and EditingColumn; after that the cell to repaint is no longer known.
				InvalidateCell(EditingRow, EditingColumn);

				SetEditingCell(-1, -1);

				// Removing the editor control can leave focus nowhere, so the table takes focus
				// back to keep keyboard navigation working.
				if (!Focused && CanFocus) 
				{
					Focus();
				}

				OnEndEdit(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the value contained inside the cell at row number <paramref name="row"/>
		/// and column number <paramref name="column"/>.
		/// </summary>
		/// <param name="row">The row index (starting at zero) of the cell to check.</param>
		/// <param name="column">The column index (starting at zero) of the cell to check.</param>
		/// <returns>The cell value.</returns>
		public Object GetValueAt(int row, int column)
		{
			return Columns[column].GetColumnValueAtRow(row);
		}

		/// <summary>
		/// Sets the value of the cell located at row number <paramref name="row"/>
		/// and column number <paramref name="column"/>.
		/// </summary>
		/// <param name="value">The value to put in the cell.</param>
		/// <param name="row">The row index (starting at zero) of the cell.</param>
		/// <param name="column">The column index (starting at zero) of the cell.</param>
		public void SetValueAt(Object value, int row, int column)
		{
			Columns[column].SetColumnValueAtRow(row, value);
		}
		
		private System.Windows.Forms.Control PrepareEditor(ITreeTableCellEditor editor, int row, int column)
		{
			Object obj = GetValueAt(row, column);
			return editor.GetEditorControl(this, obj, IsSelected(row), row, column);
		}

		private void OnEditingStopped(Object sender, EventArgs e)
		{
			RemoveEditor();
		}

		/// <summary>
		/// Leave is raised by the framework, so exceptions from validation are sent to
		/// InteractionException instead of being thrown out of the event.
		/// </summary>
		private void OnLeaveEditing(Object sender, EventArgs e)
		{
			try 
			{
				InternalValidateEditing();
			}
			catch (Exception exc)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(exc, false);
				OnInteractionException(args);
			}
		}

		/// <summary>
		/// Occurs when an exception is being thrown during an interaction in the table.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when an exception is being thrown during an interaction in the table.")]
		public event UnhandledExceptionEventHandler InteractionException;

		/// <summary>
		/// The _settingValueWithEditor guard blocks re-entry: SetValueAt can cause the editor to
		/// validate again, and without the guard the value would be written recursively.
		/// </summary>
		private void OnEditingValidated(Object sender, EventArgs e)
		{
			if (_settingValueWithEditor)
				return;

			ITreeTableCellEditor editor = CellEditor;
			
			if (editor != null) 
			{
				Object val = editor.Value;
	            		
				// The flag is reset in finally so a throwing SetValueAt cannot leave later
				// validations ignored forever.
				_settingValueWithEditor = true;
	            		
				try 
				{
					SetValueAt (val, EditingRow, EditingColumn);
				} 
				finally 
				{
					_settingValueWithEditor = false;
				}

				// The table's own EditingValidated event is raised only after the value has been
				// written to the column.
				OnEditingValidated(EventArgs.Empty);
			}
		} 

		/// <summary>
		/// Occurs when the table validates the editing of a cell.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the table validates the editing of a cell.")]
		public event EventHandler EditingValidated
		{
			add {this.Events.AddHandler(EventEditingValidated, value);}
			remove {this.Events.RemoveHandler(EventEditingValidated, value);}
		}

		/// <summary>
		/// Raises the <see cref="EditingValidated"/> event when the user validates
		/// the editing of a cell.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnEditingValidated(EventArgs e)
		{
			FireEvent(EventEditingValidated, e);
		}

        protected virtual void OnInteractionException(UnhandledExceptionEventArgs args)
        {
            if (InteractionException != null) {
                InteractionException(this, args);
            }
        }

		
		/// <summary>
		/// One default editor is created lazily and shared by every cell that has no more specific
		/// editor.
		/// </summary>
		private ITreeTableCellEditor GetDefaultEditor()
		{
			if (_defaultEditor == null) {
				_defaultEditor = new DefaultTreeTableCellEditor();
			}

			return _defaultEditor;
		}

		private ITreeTableCellEditor GetDefaultTimeSpanEditor()
		{
			if (_defaultTimeSpanEditor == null) {
				GenericValueEditor valEditor = new TimeSpanUpDown();
				// The TimeSpanUpDown edits TimeSpan values directly, so no converter is set on it.
				valEditor.Converter = null;

				_defaultTimeSpanEditor = new DefaultTreeTableCellEditor(valEditor);
			}
			return _defaultTimeSpanEditor;
		}

		/// <summary>
		/// Returns the editor that should be used for the specified cell, taking into
		/// account the specified row and column.
		/// </summary>
		/// <param name="row">The row the cell being edited is in</param>
		/// <param name="column">The column the cell being edited is in</param>
		/// <returns>An object that implements the <see cref="ITreeTableCellEditor"/> interface.</returns>
		protected virtual ITreeTableCellEditor GetCellEditor(int row, int column)
		{
			if (!OnBeforeCellEdit(row))
				return null;

			TableColumn col = Columns[column];
			ITreeTableCellEditor editor = col.CellEditor;

			if (editor == null) {
				PropertyDescriptor propDesc = col.PropertyDescriptor;
				if (propDesc != null) {
					TreeTableEditorAttribute editorAttribute = (TreeTableEditorAttribute)propDesc.Attributes[typeof(TreeTableEditorAttribute)];
					if (editorAttribute == null) {
						editorAttribute = (TreeTableEditorAttribute)TypeDescriptor.GetAttributes(propDesc.PropertyType)[typeof(TreeTableEditorAttribute)];
					}
					if (editorAttribute != null) {
						editor = editorAttribute.CreateEditor();
					}
					if ((editor == null) &&
					    (propDesc.PropertyType == typeof(TimeSpan))) {
						editor = GetDefaultTimeSpanEditor();
					}
				}
			}

			if (editor == null) {
				editor = GetDefaultEditor();
			}

			return editor;
		}

		/// <summary>
		/// Called when the table is about to edit the cell at the specified <paramref name="row"/>.
		/// This method raises the <see cref="BeforeEditCell "/> event.
		/// You can override this method to create custom behaviors.
		/// </summary>
		/// <param name="row">The row index of the cell being checked.</param>
		/// <returns>True if the cell can be edited, else false.</returns>
		protected virtual bool OnBeforeCellEdit(int row)
		{
			if (BeforeEditCell != null){
				BeforeEditCellEventArgs args = new BeforeEditCellEventArgs(GetValueAt(row) as PrineNex.Common.Gantt.Data.IActivity);
				BeforeEditCell(this, args);
				if (args.Cancel)
					return false;
			}
			return true;
		}

		private bool CanEditCell(int row, int column)
		{
			return !this.ReadOnly && IsCellEditable(row, column);
		}

		/// <summary>
		/// Returns true if the cell located at the row number <paramref name="row"/> and column number <paramref name="column"/> is editable.
		/// You can override this method for supporting new behaviors.
		/// </summary>
		/// <param name="row">The row index (starting at zero) of the cell to check.</param>
		/// <param name="column">The column of the cell to check.</param>
		/// <returns>True if the cell is editable; false otherwise.</returns>
		public virtual bool IsCellEditable(int row, int column)
		{
			if (row < 0 || row >= RowCount || column < 0 || column >= Columns.Count) {
				throw new IndexOutOfRangeException("bad row or column index");
			}

			return Columns[column].IsRowEditable(row);
		}

		/// <summary>
		/// Validation errors are wrapped in TreeTableValidationException so callers can tell them
		/// from other failures. When validation throws, StopEditing is skipped and the editor stays
		/// open.
		/// </summary>
		private void InternalValidateEditing()
		{
			if (this.IsEditing()) {
				try 
				{
					this.CellEditor.ValidateEditing();
				} 
				catch (Exception e) 
				{
					throw new TreeTableValidationException("Cannot validate editing", e);
				}
				// CellEditor is checked again because validation handlers may already have removed
				// the editor.
				if (this.CellEditor != null) {
					this.CellEditor.StopEditing();
				}
			}
		}

		/// <summary>
		/// Validate an editing in progress and stop editing mode.
		/// </summary>
		public void ValidateAndStopEditing()
		{
			try
			{
				InternalValidateEditing();
			}
			catch (Exception )
			{
			}
		}

		/// <summary>
		/// With force set, the editor is stopped even when validation throws. The exception still
		/// reaches the caller.
		/// </summary>
		private void ValidateAndStopEditing(bool force)
		{
			try
			{
				InternalValidateEditing();
			}
			finally 
			{
				if (force) {
					if (this.CellEditor != null) {
						this.CellEditor.StopEditing();
					}
				}
			}
		}

		/// <summary>
		/// Stops editing without taking into account new edits.
		/// </summary>
		public void StopEditing()
		{
			if (this.IsEditing()) 
			{
				this.CellEditor.StopEditing();
			}
		}
		
		private void PlaceEditControl()
		{
			if (_editorComp != null) 
			{
				_editorComp.Bounds = GetCellBounds(EditingRow, EditingColumn);
			}
		}

		/// <summary>
		/// Only one timer runs at a time; starting a new one stops and disposes the previous one.
		/// The delay is one system double-click interval.
		/// </summary>
		private void StartTreeEditTimer(int row, int column)
		{
			StopTreeEditTimer();
			_editTimer = new EditTreeTimer(this, row, column);
			_editTimer.Interval = SystemInformation.DoubleClickTime;
			_editTimer.Start();
		}

		private void StopTreeEditTimer()
		{
			if (_editTimer != null) 
			{
				_editTimer.Stop();
				_editTimer.Dispose();
				_editTimer = null;
			}
		}

		/// <summary>
		/// Gets the <see cref="ToolTip"/> of the table.
		/// You can put text in this tip by setting the column tooltip value
		/// and connecting it to a <see cref="TableColumn.BeforeShowToolTip"/> event.
		/// </summary>
		/// <remarks>
		/// This property is used by the table to display column header tooltips.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolTip ToolTip
		{
			get {return _tooltip;}
		}

		
		private bool TableHasCells()
		{
			return (RowCount > 0) && (Columns.Count > 0);
		}

		/// <summary>
		/// A printable key on a non-editing cell opens the editor and then sends the same character
		/// again with SendKeys so it lands in the new editor control. '*' is left out because it
		/// triggers expand-all in ProcessGridKey, and 27 (Escape) is left out because it cancels
		/// editing. Control combinations are ignored.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
			if (e.Handled || ModifierKeys == Keys.Control)
				return;

			try
			{
				// TableHasCells is checked before CanEditCell because IsCellEditable throws on an
				// empty table.
				if ( e.KeyChar != '*' && e.KeyChar != 27 && TableHasCells() && !IsEditing() && CanEditCell(CurrentRow, CurrentColumn)) 
				{
					EditCell(CurrentRow, CurrentColumn, e);
					
					SendKeys.Send("+^%~(){}[]".IndexOf(e.KeyChar) >= 0 ? "{" + e.KeyChar + "}" : e.KeyChar.ToString());
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
			}

			return;
		}

		/// <summary>
		/// Arrow keys without Alt are taken as input so they reach OnKeyDown and ProcessGridKey
		/// instead of moving focus to another control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			Keys key = (keyData & Keys.KeyCode);
			if ((key == Keys.Left || key == Keys.Up || key == Keys.Right ||
			    key == Keys.Down) && ((keyData & Keys.Alt) == 0))
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// While editing, command keys are not handled here so shortcuts reach the editor control.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (IsEditing())
				return false;

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Tab, Return and Escape are dialog keys and never reach OnKeyDown, so they are sent to
		/// ProcessGridKey here.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = (keyData & Keys.KeyCode);

			if (key == Keys.Tab && ProcessGridKey(new KeyEventArgs(keyData))) 
				return true;
			
			if (key == Keys.Return && ProcessGridKey(new KeyEventArgs(keyData))) 
				return true;
			
			if (key == Keys.Escape && ProcessGridKey(new KeyEventArgs(keyData))) 
				return true;

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Moves the current cell one step and selects only that row. Horizontal moves wrap to the
		/// next or previous row, and past the last cell to the first: at the last column of the
		/// last row, "next" goes to (0, 0). Vertical moves wrap to the next column only when loop
		/// is true; otherwise they stop at the edge.
		/// </summary>
		private void SelectNextCell(bool vertical, bool next, bool loop)
		{
			int row = CurrentRow;
			int column = CurrentColumn;

			if (vertical) {
				if (next) {
					if (row < RowCount - 1) {
						row = row + 1;
					} else if (loop) {
						row = 0;
						if (column < Columns.Count - 1) {
							column++;
						} else {
							column = 0;
						}
					}
				} else {
					if (row > 0) {
						row--;
					} else if (loop) {
						row = RowCount - 1;
						if (column > 0) {
							column = column - 1;
						} else {
							column = Columns.Count - 1;
						}
					}
				}
			} else {
				if (next) {
					if (column < Columns.Count - 1) {
						column++;
					} else {
						column = 0;
						if (row < RowCount - 1) {
							row++;
						} else {
							row = 0;
						}
					}
				} else {
					if (column > 0) {
						column = column - 1;
					} else {
						column = Columns.Count - 1;
						if (row > 0) {
							row--;
						} else {
							row = RowCount - 1;
						}
					}
				}
			}
			SetCurrentCell(row, column);
			EnsureVisible(CurrentRow, CurrentColumn);
			// Resetting the anchor makes a later Shift selection extend from the new cell.
			_selectionAnchor = CurrentRow;
			SetSelectionInterval(CurrentRow, CurrentRow);
		}

		/// <summary>
		/// Returns true when the key was used. F2 and the arrow keys count as used even when
		/// nothing changes, so they never fall through to other handling.
		/// </summary>
		private bool ProcessGridKey(KeyEventArgs e)
		{
			if (!TableHasCells())
				return false;

			Keys key = (e.KeyData & Keys.KeyCode);

			bool shift = (e.KeyData & Keys.Shift) != 0;
			bool control = (e.KeyData & Keys.Control) != 0;

			bool isMultipleSelection = this.MultiSelect && shift;
			bool isToggleSelection = this.MultiSelect && control;
			bool isEditing = IsEditing();

			try 
			{
				switch (key) 
				{
					case Keys.Tab:
						if (EditingNavigation) 
						{
							InternalValidateEditing();
							// Wrapping across rows and columns happens only when navigation
							// started outside an edit.
							SelectNextCell(false, !shift, !isEditing);
							return true;
						} 
						else 
						{
							return false;
						}
					case Keys.Enter:
						if (EditingNavigation) 
						{
							InternalValidateEditing();
							// Enter on the last row asks for a new row through OnQueryNewRow
							// instead of moving.
							if (CurrentRow == RowCount - 1) // last row
							{
								OnQueryNewRow(EventArgs.Empty);
							} 
							else 
							{
								SelectNextCell(true, !shift, !isEditing);
							}
							return true;
						} 
						else if (IsEditing()) 
						{
							InternalValidateEditing();
							return true;
						} 
						else 
						{
							return false;
						}
					case Keys.Escape :
						if (IsEditing()) 
						{
							StopEditing();
							return true;
						} 
						else 
						{
							return false;
						}

					case Keys.F2:
						if (!IsEditing() && CanEditCell(CurrentRow, CurrentColumn))
							EditCell(CurrentRow, CurrentColumn, e);
						return true;
					// Keypad '*' expands every branch under the current row.
					case Keys.Multiply:
						ExpandAll(GetValueAt(CurrentRow));
						return true;
					case Keys.Right:
					case Keys.Left:
						// In right-to-left layout the meanings of Left and Right are swapped.
						if ( (key == Keys.Right && !IsRightToLeft()) ||
						     (key == Keys.Left && IsRightToLeft()) ) 
						{
							// Case of a TreeColumn : test if the tree can expand
							if (Columns[CurrentColumn] is TreeColumn && !IsLeaf(CurrentRow) && !IsRowExpanded(CurrentRow)) 
							{
								((TreeColumn)Columns[CurrentColumn]).OnExpandButtonClicked(CurrentRow);
							} 
							else if (CurrentColumn < Columns.Count - 1) 
							{
								SetCurrentCell(CurrentRow, CurrentColumn + 1);
								EnsureVisible(CurrentRow, CurrentColumn);
								ChangeSelection(CurrentRow, isMultipleSelection, isToggleSelection);
							}
						} 
						else 
						{
							// Case of a TreeColumn : test if the tree can collapse
							if (Columns[CurrentColumn] is TreeColumn && !IsLeaf(CurrentRow) && IsRowExpanded(CurrentRow)) 
							{
								((TreeColumn)Columns[CurrentColumn]).OnExpandButtonClicked(CurrentRow);
							} 
							else if (CurrentColumn > 0) 
							{
								SetCurrentCell(CurrentRow, CurrentColumn - 1);
								EnsureVisible(CurrentRow, CurrentColumn);
								ChangeSelection(CurrentRow, isMultipleSelection, isToggleSelection);
							}
						}
						return true;
					case Keys.Up:
						if (CurrentRow > 0) 
						{
							ChangeSelection(CurrentRow - 1, isMultipleSelection, isToggleSelection);
						}
						return true;
					case Keys.Down:
						if (CurrentRow < RowCount - 1) 
						{
							ChangeSelection(CurrentRow + 1, isMultipleSelection, isToggleSelection);
						}
						return true;
					case Keys.Home:
 						ChangeSelection(0, isMultipleSelection, isToggleSelection);
						return true;
					case Keys.End:
						ChangeSelection(RowCount - 1, isMultipleSelection, isToggleSelection);
						return true;
					case Keys.PageUp:
						// Goes back about one visible height, measured from the bottom of the
						// current row. Example: the row starts at 500 and is 20 high, and the view
						// is 200 high, so prevY = 320. The result is clamped to 0 at the top.
						int visibleHeight = GetVisibleHeight();
						int prevY = PositionFromRowIndex(CurrentRow) + GetRowHeight(CurrentRow) - visibleHeight;
						if (prevY < 0)
							prevY = 0;
						int row = RowIndexFromPosition(prevY);
						// Gets will visible row index
						if ((row < RowCount - 1) && (row != 0) && (PositionFromRowIndex(row) - this.VerticalOffset) < 0)
						{
							row++;
						}
						
						// At least one row is always moved, so PageUp never stays on the same row
						// unless it is already row 0.
						if (row == CurrentRow && row > 0) 
						{
							row--;
						}
						
						ChangeSelection(row, isMultipleSelection, isToggleSelection);
						return true;
					case Keys.PageDown:
						int visible = GetVisibleHeight();
						// Goes forward one visible height from the top of the current row; the
						// result is capped at the last row.
						int nextY = PositionFromRowIndex(CurrentRow) + visible;
						int nRow = Math.Min(RowCount - 1, RowIndexFromPosition(nextY));
						// A row that would end below the view is swapped for the previous one, so
						// the new row is fully visible.
						if ((nRow < RowCount - 1) && (nRow != 0) && ((PositionFromRowIndex(nRow) + GetRowHeight(nRow)) - VerticalOffset) > visible)
						{
							nRow--;
						}

						if (nRow == CurrentRow && nRow < RowCount - 1) 
						{
							nRow++;
						}
						ChangeSelection(nRow, isMultipleSelection, isToggleSelection);
						return true;
				}
			}
			catch (Exception ex)
			{
				// Returning true marks the key as handled even when it failed, after the failure
				// has been reported.
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(args);
				return true;
			}

			return false;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			if (!e.Handled) 
			{
				e.Handled = ProcessGridKey(e);
			}
		}

		/// <summary>
		/// With Shift, the selection runs from the anchor to the row; with Ctrl and Shift, that
		/// range is added to the selection. With Ctrl alone, the current cell moves but the
		/// selection and anchor stay as they are. Otherwise the row becomes the only selected row
		/// and the new anchor.
		/// </summary>
		private void ChangeSelection(int row, bool isMultipleSelection, bool isToggleSelection)
		{
			SetCurrentCell(row, CurrentColumn);
			EnsureVisible(row, CurrentColumn);
			if (isMultipleSelection && ValidSelectionAnchor()) 
			{
				if (isToggleSelection) 
				{
					AddSelectionInterval(row, _selectionAnchor);
				} 
				else 
				{
					SetSelectionInterval(row, _selectionAnchor);
				}
			} 
			else if (!isToggleSelection) 
			{
				_selectionAnchor = row;
				SetSelectionInterval(row, row);
			}
		}

		/// <summary>
		/// The height becomes the largest preferred cell height, with PreferredRowHeight as the
		/// floor for each cell. With no columns the height is 0. SetRowHeight is called only when
		/// the height changes.
		/// </summary>
		public void AutoResizeRow(int row)
		{
			if (row < 0 || row >= RowCount)
				throw new IndexOutOfRangeException("row");

			using (Graphics graphics = CreateGraphics())
			{
				// Computes the optimized height
				int colCount = Columns.Count;
				int height = 0;
				for (int i = 0; i < colCount; i++) 
				{
					TableColumn col = Columns[i];
					int prefHeight = Math.Max(PreferredRowHeight, col.GetPreferredHeight(graphics, row));
						
					if (prefHeight > height) 
					{
						height = prefHeight;
					}
				}

				// Sets the new row height
				if (GetRowHeight(row) != height) 
				{
					SetRowHeight(row, height);	
				}
			}
		}

		/// <summary>
		/// The header's preferred width is the starting value, so a table with no rows sizes the
		/// column to its header. Each cell's width is at least PreferredColumnWidth.
		/// </summary>
		public void AutoResizeColumn(int column)
		{
			if (column < 0 || column >= this.Columns.Count)
				throw new IndexOutOfRangeException("column");

			TableColumn col = Columns[column];
			int nbRows = this.RowCount;

			using (Graphics graphics = CreateGraphics())
			{
				// Computes the optimized width
				int width = col.GetPreferredHeaderWidth(graphics);
				for (int i = 0; i < nbRows; i++) 
				{
					int prefWidth = Math.Max(PreferredColumnWidth, col.GetPreferredWidth(graphics, i));
						
					if (prefWidth > width) 
					{
						width = prefWidth;
					}
				}

				// Sets the new column width
				if (col.Width != width) 
				{
					col.Width = width;	
				}
			}
		}

		///<summary>
		///Indicates whether the table cells can be edited.
		///</summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Localizable(true)]
		[Description("Indicates whether the table cells can be edited.")]
		[Category("Behavior")]
		public bool ReadOnly 
		{
			// Bit 0x0002 of the flag set holds ReadOnly, and bit 0x0001 holds MultiSelect.
			get {return GetFlag(0x0002);}
			set 
			{
				if (ReadOnly != value) 
				{
					SetFlag(0x0002, value);
					OnReadOnlyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the ReadOnly property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the ReadOnly property is changed on the control.")]
		public event EventHandler ReadOnlyChanged
		{
			add {this.Events.AddHandler(EventReadOnlyChanged, value);}
			remove {this.Events.RemoveHandler(EventReadOnlyChanged, value);}
		}

		/// <summary>
		/// Raises the <see cref="ReadOnlyChanged"/> event when the <see cref="ReadOnly"/> is changed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnReadOnlyChanged(EventArgs e)
		{
			FireEvent(EventReadOnlyChanged, e);
		}

		/// <summary>
		/// Allows multiple rows to be selected.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Localizable(true)]
		[Description("Allows multiple rows to be selected.")]
		[Category("Behavior")]
		public bool MultiSelect 
		{
			get {return GetFlag(0x0001);}
			set 
			{
				if (MultiSelect !=  value) 
				{
					SetFlag(0x0001,  value);
					OnMultiSelectChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the MultiSelect property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the MultiSelect property is changed on the control.")]
		public event EventHandler MultiSelectChanged
		{
			add {this.Events.AddHandler(EventMultiSelectChanged, value);}
			remove {this.Events.RemoveHandler(EventMultiSelectChanged, value);}
		}

		/// <summary>
		/// Raises the <see cref="MultiSelectChanged"/> event when the <see cref="MultiSelect"/> property is changed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnMultiSelectChanged(EventArgs e)
		{
			FireEvent(EventMultiSelectChanged, e);
		}

		/// <summary>
		/// Indicates whether the rows can be resized using the mouse.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Localizable(true)]
		[Description("Indicates whether the rows can be resized using the mouse.")]
		[Category("Behavior")]
		public bool CanResizeRows 
		{
			get {return GetFlag(FlagCanResizeRow);}
			set 
			{
				if (CanResizeRows != value) 
				{
					SetFlag(FlagCanResizeRow, value);
					OnCanResizeRowsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the CanResizeRows property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the CanResizeRows property is changed on the control.")]
		public event EventHandler CanResizeRowsChanged
		{
			add {this.Events.AddHandler(EventCanResizeRowsChanged, value);}
			remove {this.Events.RemoveHandler(EventCanResizeRowsChanged, value);}
		}

		/// <summary>
		/// Raises the <see cref="CanResizeRowsChanged"/> event when the <see cref="CanResizeRows"/> property is changed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnCanResizeRowsChanged(EventArgs e)
		{
			FireEvent(EventCanResizeRowsChanged, e);
		}

		/// <summary>
		/// Indicates whether the columns can be resized using the mouse.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Localizable(true)]
		[Description("Indicates whether the columns can be resized using the mouse.")]
		[Category("Behavior")]
		public bool CanResizeColumns 
		{
			get {return GetFlag(FlagCanResizeColumn);}
			set 
			{
				if (CanResizeColumns != value) 
				{
					SetFlag(FlagCanResizeColumn, value);
					OnCanResizeColumnsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the CanResizeColumns property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the CanResizeColumns property is changed on the control.")]
		public event EventHandler CanResizeColumnsChanged
		{
			add {this.Events.AddHandler(EventCanResizeColumnsChanged, value);}
			remove {this.Events.RemoveHandler(EventCanResizeColumnsChanged, value);}
		}

		/// <summary>
		/// Raises the <see cref="CanResizeColumnsChanged"/> event when the <see cref="CanResizeColumns"/> property is changed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnCanResizeColumnsChanged(EventArgs e)
		{
			FireEvent(EventCanResizeColumnsChanged, e);
		}

		/// <summary>
		/// Indicates whether the columns can be moved using the mouse.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Localizable(true)]
		[Description("Indicates whether the columns can be moved using the mouse.")]
		[Category("Behavior")]
		public bool CanMoveColumns 
		{
			get {return GetFlag(FlagCanMoveColumn);}
			set 
			{
				if (CanMoveColumns != value) 
				{
					SetFlag(FlagCanMoveColumn, value);
					OnCanMoveColumnsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the CanMoveColumns property is changed on the control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the CanMoveColumns property is changed on the control.")]
		public event EventHandler CanMoveColumnsChanged
		{
			add {this.Events.AddHandler(EventCanMoveColumnsChanged, value);}
			remove {this.Events.RemoveHandler(EventCanMoveColumnsChanged, value);}
		}

		/// <summary>
		/// Raises the <see cref="CanMoveColumnsChanged"/> event when the <see cref="CanMoveColumns"/> property is changed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing the data for this event.</param>
		protected virtual void OnCanMoveColumnsChanged(EventArgs e)
		{
			FireEvent(EventCanMoveColumnsChanged, e);
		}

		/// <summary>
		/// The current cell is repainted because its look depends on focus. A pending delayed edit
		/// is cancelled.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			if (TableHasCells()) 
			{
				InvalidateCell(CurrentRow, CurrentColumn);
			}
			StopTreeEditTimer();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			if (TableHasCells()) 
			{
				InvalidateCell(CurrentRow, CurrentColumn);
			}
			// If an edit is in progress, focus is passed on to the editor control.
			if (IsEditing() && _editorComp != null && _editorComp.CanFocus) 
			{
				_editorComp.Focus();
			}
		}

		/// <summary>
		/// Any wheel action with modifier keys held is ignored. The open edit is validated first,
		/// so the editor is not left at a stale position.
		/// </summary>
		internal void ProcessMouseWheel(MouseEventArgs e)
		{
			if(ModifierKeys != Keys.None)
				return;

			InternalValidateEditing();

			if (RowCount == 0)
				return;

			int y = VerticalOffset;
			// One wheel notch is 120. Example: Delta 120 with 3 scroll lines gives 3, which
			// scrolls up 3 rows; -240 gives -6, which scrolls down 6. A Delta below 120 gives 0
			// and does not scroll.
			int delta = SystemInformation.MouseWheelScrollLines*(e.Delta / 120);
			int row = RowIndexFromPosition(y);
			// The scroll is counted in whole rows of their real heights and stops at the first or
			// last row.
			for (int i = 0; i < Math.Abs(delta); i++)
			{
				if (delta < 0)
				{
					if (row >= RowCount - 1)
						break;
					y += GetRowHeight(row ++);
				}
				else
				{
					if (row == 0)
						break;
					y -= GetRowHeight(--row);
				}
			}
			FirstVisibleRowAdjusting = true;
			VerticalScrollTo(y);
			FirstVisibleRowAdjusting = false;

		}
		
		/// <summary>
		/// The wheel scrolls only while the table has focus. Failures are reported through
		/// InteractionException instead of being thrown.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			try 
			{
				base.OnMouseWheel (e);
				if(this.Focused)
				{
					ProcessMouseWheel(e);
				}
			}
			catch (Exception exc) 
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(exc, false);
				OnInteractionException(args);
			}
		}

		private void ColumnResizeDown(MouseEventArgs e, int column)
		{
			SetFlag(FlagResizingColumn, true);
			_resizedColumn = column;
			_resizeColumnPos = e.X;
			ColumnResizeDrawLine();
		}

		private void ColumnMoveDown(MouseEventArgs e, int column)
		{
			SetFlag(FlagMovingColumn, true);
			_movedColumn = column;
			_movedColumnPos = e.Location;
			_initialMoveColumnPos = _movedColumnPos;
			_destinationColumnIndex = Math.Max(0, column);
			InvalidateColumnHeaders();
		}

		/// <summary>
		/// _destinationColumnIndex is the gap the column is dropped into. The gap just before or
		/// just after the column itself means no move.
		/// </summary>
		private void ColumnMoveUp(MouseEventArgs e)
		{
			if (_movedColumn != _destinationColumnIndex && _movedColumn != _destinationColumnIndex - 1) 
			{
				TableColumn movedColumn = Columns[_movedColumn];
				// When a column moves right, taking it out shifts later indices down by one.
				// Example: moving column 1 into gap 4 ends at index 3.
				if (_movedColumn < _destinationColumnIndex) 
				{
					_destinationColumnIndex--;
				}
				Columns.Move(_movedColumn, _destinationColumnIndex);
				CurrentColumn = Columns.IndexOf(movedColumn);
				EnsureColumnVisible(CurrentColumn);
				InternalInvalidate();
			} 
			else 
			{
				CurrentColumn = _movedColumn;
			}
			SetFlag(FlagMovingColumn, false);
			InvalidateColumnHeaders();
		}

		/// <summary>
		/// The destination is the first gap whose next column has its midpoint at or right of the
		/// cursor. In right-to-left layout, x is mirrored so the same test works.
		/// </summary>
		private void ColumnMovingMove(MouseEventArgs e)
		{
			_movedColumnPos = e.Location;
			_destinationColumnIndex = 0;
			int prevX = this.VisibleRowHeaderWidth - HorizontalOffset;
			int columnCount = Columns.Count;
			int x = IsRightToLeft() ? (ClientSize.Width - _movedColumnPos.X) : _movedColumnPos.X;
			int firstVisibleColIndex = -1;
			for (int i = 0; i < columnCount; i++)
			{ 
				if (firstVisibleColIndex == -1 && (prevX - VisibleRowHeaderWidth) >= 0)
				{
					firstVisibleColIndex = i;
				}
				if (x <= prevX + Columns[i].Width / 2) 
				{
					break;
				}
				_destinationColumnIndex = i + 1;
				prevX += Columns[i].Width;
			}
			int colIndex = _destinationColumnIndex;
			
			// When the gap is past the first fully visible column, the column before the gap is
			// kept visible instead.
			if (firstVisibleColIndex != -1 && colIndex != 0 && (_destinationColumnIndex > firstVisibleColIndex))
			{
				colIndex--;
			}
			int oldOffset = HorizontalOffset;
			EnsureColumnVisible(colIndex);
			// If EnsureColumnVisible scrolled the view, the drag start point is shifted by the
			// same amount so it stays on the same column.
			if (IsRightToLeft()) 
			{
				_initialMoveColumnPos.X += (HorizontalOffset - oldOffset);
			} 
			else 
			{
				_initialMoveColumnPos.X -= (HorizontalOffset - oldOffset);
			}
			InvalidateColumnHeaders();
		} 

		private void ColumnResizeMove(MouseEventArgs e)
		{
			// The guide line is drawn before and after the position update, so the line follows
			// the mouse.
			ColumnResizeDrawLine();
			_resizeColumnPos = e.X;

			int columnWidth = _columns[_resizedColumn].Width;
			if (IsRightToLeft()) 
			{
				// The guide cannot cross into the row header. In right-to-left layout the header
				// is on the right.
				_resizeColumnPos = Math.Min(_resizeColumnPos, ClientSize.Width - this.VisibleRowHeaderWidth + 2);

				// The guide cannot be dragged back past the column's left edge, so the new width
				// is never below zero before the minimum is applied.
				if ((_resizeColumnPos - _lastMouseDown.X) > columnWidth) 
				_resizeColumnPos = _lastMouseDown.X + columnWidth;

			} else {
				_resizeColumnPos = Math.Max(_resizeColumnPos, this.VisibleRowHeaderWidth + 2);

				if ((_lastMouseDown.X - _resizeColumnPos) > columnWidth) 
				_resizeColumnPos = _lastMouseDown.X - columnWidth;
			}
			
			ColumnResizeDrawLine();
		}
		/// <summary>
		/// The width changes by how far the mouse moved since the press, with a minimum of 4.
		/// Example: width 100, pressed at x = 300, released at 250 gives 50; in right-to-left
		/// layout the same move gives 150.
		/// </summary>
		private void ColumnResizeUp(MouseEventArgs e)
		{
			ColumnResizeDrawLine();
			SetFlag(FlagResizingColumn, false);
			
			int columnWidth;
			if(IsRightToLeft())
			{
				columnWidth = Math.Max(4,
					_columns[_resizedColumn].Width - _resizeColumnPos + _lastMouseDown.X);
			}
			else
			{
				columnWidth = Math.Max(4, 
					_columns[_resizedColumn].Width + _resizeColumnPos - _lastMouseDown.X);
			}
			_columns[_resizedColumn].Width = columnWidth;
		}
    }
}
