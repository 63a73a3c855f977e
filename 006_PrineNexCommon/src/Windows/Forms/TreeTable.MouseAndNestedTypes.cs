/*
 * Turns mouse input on the TreeTable into selection, editing, row and column resizing, column
 * moving, tooltips and scrolling, and defines the small nested types those paths use. OnMouseDown
 * hit-tests the press point, records it in _lastMouseDown and enters a mode: selection dragging,
 * row resize, column resize, column move, or a pending edit armed through _allowEditOnButtonUp.
 * OnMouseMove and OnMouseUp read the same flags, so they continue or finish whatever the press
 * started. WndProc clears every mode when the cancel-mode message arrives and sets
 * _cancelInteraction, which OnMouseDown checks after taking focus. Exceptions raised in the mouse
 * handlers go to OnInteractionException instead of propagating.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using PrineNex.Common.Controls;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Windows;

namespace PrineNex.Common.Windows.Forms
{
	public partial class TreeTable : Control, IRowController, ISupportInitialize
	{
		/// <summary>
		/// Each event key is a distinct object instance, so keys are told apart by reference and
		/// never by value.
		/// </summary>
		private static object EventQueryNewRow = new object();
		private static object EventEditingNavigationChanged = new object();
		private static object EventEditingValidated = new object();
		private static object EventBeginEdit = new object();
		private static object EventEndEdit = new object();
		private static object EventTreeModelChanged = new object();
		private static object EventOwnerDrawChanged = new object();
		private static object EventAlternatingBackColorChanged = new object();
		private static object EventSelectionForeColorChanged = new object();
		private static object EventSelectionBackColorChanged = new object();
		private static object EventRowHeaderWidthChanged = new object();
		private static object EventPreferredRowHeightChanged = new object();
		private static object EventRowHeadersVisibleChanged = new object();
		private static object EventPreferredColumnWidthChanged = new object();
		private static object EventHeaderForeColorChanged = new object();
		private static object EventGroupBackColorChanged = new object();
		private static object EventBackgroundColorChanged = new object();
		private static object EventBorderStyleChanged = new object();
		private static object EventCanResizeColumnsChanged = new object();
		private static object EventReadOnlyChanged = new object();
		private static object EventAutoExpandChanged = new object();
		private static object EventMultiSelectChanged = new object();
		private static object EventCanMoveColumnsChanged = new object();
		private static object EventCanResizeRowsChanged = new object();
		private static object EventColumnHeaderHeightChanged = new object();
		private static object EventColumnHeaderVisibleChanged = new object();
		private static object EventFlatStyleChanged = new object();
		private static object EventGridLineColorChanged = new object();
		private static object EventGridLineStyleChanged = new object();
		private static object EventHeaderBackColorChanged = new object();
		private static object EventHeaderFontChanged = new object();
		private static object EventCurrentCellChanged = new object();
		private static object EventScrollbarVisibilityChanged = new object();
		private static object EventVerticalTextAlignChanged = new object();

		/// <summary>
		/// The margins are scaled and rounded once, when the type is initialized; with both scale
		/// factors at 1.5, xmargin is Math.Round(3.0) = 3 and ymargin is Math.Round(1.5) = 2.
		/// </summary>
		internal static int xmargin =
			(int)Math.Round(ControlHelper.ScaleFactorWidth * 2f);
		internal static int ymargin =
			(int)Math.Round(ControlHelper.ScaleFactorHeight * 1f);

		/// <summary>
		/// Represents the method that handles a change of the preferred header height.
		/// </summary>
		public delegate void PreferredHeaderHeightChangedEventHandler(object sender, EventArgs e);

		#region Printing
		/// <summary>
		/// Holds a fixed client rectangle and reports zero scroll offsets, so anything drawn
		/// through it starts at the top-left of the content, whatever the current scroll position
		/// is.
		/// </summary>
		private class PrintingContext
		{
			Rectangle _clientRect;
			public PrintingContext(Rectangle clientRect)
			{
				_clientRect = clientRect;
			}
			public Rectangle ClientRect { get { return _clientRect; } }
			public int HorizontalOffset { get { return 0; } }
			public int VerticalOffset { get { return 0; } }
		};
		#endregion

		#region Nested Classes
		public class TableRow : IComparable
		{
			public object value;
			public int height;
			public int index;
			public int position;
			public TableRow(TreeTable table, object value, int height)
			{
				this.value = value;
				this.height = height;
			}
			/// <summary>
			/// Rows are ordered by index alone, so value, height and position do not affect
			/// sorting; an argument that is not a TableRow makes the cast throw.
			/// </summary>
			public int CompareTo(object obj)
			{
				TableRow row = (TableRow) obj;
				if (index == row.index)
					return 0;
				if (index < row.index)
					return -1;
				return 1;
			}
		};

		/// <summary>
		/// HitTestType indicates the part of a <see cref="TreeTable"/> that a mouse is resting upon.
		/// </summary>
		/// <remarks>
		/// Use the HitTest function to retrieve information about the part of the
		/// <see cref="TreeTable"/> resting under a mouse. This information is provided
		/// in the form of a <see cref="HitTestType"/> value, which denotes what
		/// part of the <see cref="TreeTable"/>, if any, the mouse is over.
		/// </remarks>
		public enum HitTestType
		{
			/// <summary>
			/// Indicates that a column header is being clicked.
			/// </summary>
			ColumnHeader,
			/// <summary>
			/// Indicates that the mouse is over a column resize area.
			/// </summary>
			ColumnResize,
			/// <summary>
			/// Indicates that the mouse is over a row resize area.
			/// </summary>
			RowResize,
			/// <summary>
			/// Indicates that the mouse is over a cell.
			/// </summary>
			Cell,
			/// <summary>
			/// Indicates that a row header is being clicked.
			/// </summary>
			RowHeader,
			/// <summary>
			/// Indicates that a empty area of the Treetable is being clicked.
			/// </summary>
			None,
			/// <summary>
			/// Indicates that the mouse is over the text of an item: the <see cref="Cell"/> value.
			/// </summary>
			ItemText = Cell
		}

		/// <summary>
		/// Indicates what part of the <see cref="TreeTable"/>, if any,
		/// the mouse is resting upon, and the row and column under the mouse.
		/// </summary>
		public struct HitTestInfo
		{
			internal int column;
			internal int row;
			internal HitTestType type;
			/// <summary>
			/// Indicates what part of the <see cref="TreeTable"/>, if any, the mouse is resting upon.
			/// </summary>
			public HitTestType Type
			{
				get { return type; }
			}
			/// <summary>
			/// Gets the row.
			/// </summary>
			/// <value>The row.</value>
			public int Row
			{
				get { return row; }
			}
			/// <summary>
			/// Gets the column.
			/// </summary>
			/// <value>The column.</value>
			public int Column
			{
				get { return column; }
			}

			/// <summary>
			/// Returns a <see cref="string"/> that represents the current <see cref="HitTestInfo"/>.
			/// </summary>
			/// <returns>A <see cref="string"/> that represents the current <see cref="HitTestInfo"/>.</returns>
			public override string ToString()
			{
				// Formats as type, then row by column, for example "Cell(3x1)" for row 3, column
				// 1.
				return type.ToString() + "(" + row + "x" + column + ")";
			}
		}
		#endregion

		/// <summary>
		/// Carries the cell picked at mouse-up so the delayed edit runs only when the timer ticks.
		/// </summary>
		private sealed class EditTreeTimer : Timer
		{
			private TreeTable table;
			private int row;
			private int column;
			public EditTreeTimer(TreeTable table, int row, int col)
			{
				this.table = table;
				this.row = row;
				this.column = col;
			}
			protected override void OnTick(EventArgs e)
			{
				// The timer is stopped first so it fires at most once. Ticks are ignored unless
				// this instance is still the table's current _editTimer, so a timer that was
				// replaced cannot start an edit.
				Stop();
				if (table._editTimer == this)
				{
					table._editTimer.Dispose();
					table._editTimer = null;
					// Ends drag-selection mode, which also clears SelectionAdjusting, before the
					// cell enters edit mode.
					table.InMultipleSelection = false;
					table.EditCell(row, column);
				}
			}
		}

		private void ColumnResizeDrawLine()
		{
			InternalUpdate();
			// Draws a vertical line at _resizeColumnPos down to the top of the horizontal scroll
			// bar. Nothing is drawn when the position is outside the client area.
			if (!ClientRectangle.Contains(new Point(_resizeColumnPos, 0))) 
				return;
			Size size = ClientSize;
			int height = size.Height - HScrollBarHeight;
			// A reversible line vanishes when drawn a second time at the same place, so every draw
			// must be matched by another draw at the same position.
			ControlPaint.DrawReversibleLine(
				PointToScreen(new Point(_resizeColumnPos, 0)),
				PointToScreen(new Point(_resizeColumnPos, height)),Color.Black);
		}
		private void RowResizeDown(MouseEventArgs e, int row)
		{
			SetFlag(FlagResizingRow, true);
			_resizedRow = row;
			_resizeRowPos = e.Y;
			// This first draw shows the line; the matching draw in RowResizeUp erases it.
			RowResizeDrawLine();
		}
		private void RowResizeMove(MouseEventArgs e)
		{
			// Erases the line at the old position before the position changes, then the last call
			// draws it at the new one.
			RowResizeDrawLine();
			_resizeRowPos = e.Y;
			// Keeps the line at least two pixels below the column header.
			_resizeRowPos = Math.Max(_resizeRowPos, VisibleColumnHeaderHeight+2);
			// Also stops an upward drag from going past the row's top edge. With the press at
			// Y=100 and a 20-pixel row, dragging to Y=70 gives 100-70=30, which is more than 20,
			// so the position becomes 80 and the row height works out to zero.
			if (_lastMouseDown.Y - _resizeRowPos > GetRowHeight(_resizedRow))
				_resizeRowPos = _lastMouseDown.Y - GetRowHeight(_resizedRow);
			RowResizeDrawLine();
		}
		private void RowResizeUp(MouseEventArgs e)
		{
			// Erases the last line before resizing. The new height is the old height plus the drag
			// distance, and never less than 4: a 20-pixel row pressed at 100 and released at 80
			// gives max(4, 0) = 4.
			RowResizeDrawLine();
			SetFlag(FlagResizingRow, false);
			int height = Math.Max(4, GetRowHeight(_resizedRow) + _resizeRowPos - _lastMouseDown.Y);
			SetRowHeight(_resizedRow, height);
		}
		private void RowResizeDrawLine()
		{
			InternalUpdate();
			if (!ClientRectangle.Contains(new Point(0, _resizeRowPos))) 
				return;
			Size size = ClientSize;
			int width = size.Width - VScrollBarWidth;
			ControlPaint.DrawReversibleLine(
				PointToScreen(new Point(0, _resizeRowPos)),
				PointToScreen(new Point(width, _resizeRowPos)), Color.Black);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				if (InMultipleSelection)
				{
					int yDrag = SystemInformation.DragSize.Height;
					int row = ClosestRowFromPosition(e.Y);
					// The selection is updated only after the pointer moves more than the system
					// drag height since the last update, and only while the anchor is a valid row.
					// With a drag height of 4 and a last position of 100, Y=103 does nothing and
					// Y=105 updates.
					if (Math.Abs(_lastDragPosition - e.Y) > yDrag && ValidSelectionAnchor())
					{
						// A drag turns a pending edit-on-release back into a plain selection and
						// ends any edit in progress.
						_allowEditOnButtonUp = false;
						StopEditing();
						SetSelectionInterval(row, _selectionAnchor);
						bool adjusting = FirstVisibleRowAdjusting;
						// FirstVisibleRowAdjusting is kept true only while EnsureRowVisible
						// scrolls to the dragged row, then set back to its earlier value.
						FirstVisibleRowAdjusting = true;
						EnsureRowVisible(row);
						FirstVisibleRowAdjusting = adjusting;
						_lastDragPosition = e.Y;
					}
				}
				else if (GetFlag(FlagResizingRow))
					RowResizeMove(e);
				else if (GetFlag(FlagResizingColumn))
					ColumnResizeMove(e);
				else if (GetFlag(FlagMovingColumn))
					ColumnMovingMove(e);
				else
				{
					HitTestInfo info = HitTest(new Point(e.X, e.Y));
					if (CanResizeColumns && info.Type == HitTestType.ColumnResize)
					{
						// The original cursor is saved only when entering a resize zone, so moving
						// between resize zones does not overwrite it; leaving both zones puts it
						// back and clears the saved value.
						if (_restoreCursor == null)
							_restoreCursor = Cursor;
						Cursor = Cursors.SizeWE;
					}
					else if (CanResizeRows && info.Type == HitTestType.RowResize)
					{
						if (_restoreCursor == null)
							_restoreCursor = Cursor;
						Cursor = Cursors.SizeNS;
					}
					else 
					{
						Cursor = _restoreCursor;
						_restoreCursor = null;
					}
					if (info.Type == HitTestType.Cell && !IsEditing())
					{
						TableColumn tc = Columns[info.Column];
						if (_tooltip != null && tc.ShowToolTip)
						{
							Point p = new Point(e.X, e.Y);
							// _tooltipObject is the client-space area that the current tooltip was
							// built for, and a Width of -1 means there is none. The tooltip is
							// rebuilt only when the pointer leaves that area.
							if (_tooltipObject.Width == -1 || !_tooltipObject.Contains(p))
							{
								_tooltip.Active = false;
								Rectangle bounds = GetCellBounds(info.Row, info.Column);
								
								// The column works in cell-relative coordinates. With cell bounds
								// at (50,20) and the pointer at (60,25), it receives (10,5), and
								// the area it returns is moved back into client space and clipped
								// to the cell.
								Point ptRelative = new Point(p.X - bounds.X, p.Y - bounds.Y);
								Rectangle tooltipObject = tc.GetToolTipArea(info.Row, ptRelative);
								tooltipObject.Offset(bounds.Location);
								tooltipObject.Intersect(bounds); 
								// An empty area gives no tooltip, even when the column would
								// supply text.
								string tooltip = (tooltipObject.Width == 0 || tooltipObject.Height == 0)
									? null
									: tc.ShouldShowToolTip(info.Row, ptRelative)
									? tc.GetToolTipValue(info.Row, ptRelative)
									: null;
								_tooltip.SetToolTip(this, tooltip);
								// The tooltip is switched on only for non-empty text; it stays
								// inactive otherwise.
								if (tooltip != null && tooltip.Length != 0)
									_tooltip.Active = true;
								
								_tooltipObject = tooltipObject;
							}
						}
						else
						{
							if (_tooltip != null)
								_tooltip.SetToolTip(this, null);
							// Resets the cache so the next pointer move over a cell recomputes the
							// tooltip.
							_tooltipObject.Width = -1;
						}
					}
					else
					{
						if (_tooltip != null)
							_tooltip.SetToolTip(this, null);
						_tooltipObject.Width = -1;
					}
				}
				InternalUpdate(); 
				base.OnMouseMove(e);
			}
			catch (Exception exception)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(exception, false);
				OnInteractionException(args);
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				// The base event is raised before any drag mode is finished, so handlers still see
				// the resize or move state.
				base.OnMouseUp(e);
				if (GetFlag(FlagMovingColumn))
					ColumnMoveUp(e);
				else if (GetFlag(FlagResizingRow))
					RowResizeUp(e);
				else if (GetFlag(FlagResizingColumn))
					ColumnResizeUp(e);
				else if (e.Button == MouseButtons.Left)
				{
					if (InMultipleSelection)
						InMultipleSelection = false;
					// Uses the press point, not the release point, so a click counts for the cell
					// or header where it started.
					HitTestInfo oldInfo = HitTest(_lastMouseDown);
					// An edit armed at mouse-down starts through the delayed edit timer rather
					// than right away.
					if (_allowEditOnButtonUp)
						StartTreeEditTimer(oldInfo.Row, oldInfo.Column);
					else if (oldInfo.Type == HitTestType.ColumnHeader)
					{
						int oldCol = oldInfo.Column;
						HitTestInfo info = HitTest(new Point(e.X, e.Y));
						// A header click makes its column current only if the release lands on the
						// same header as the press.
						if (info.Type == HitTestType.ColumnHeader && info.column == oldCol)
							CurrentColumn = info.Column;
					}
				}
				InternalUpdate();
			}
			catch (Exception exception)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(exception, false);
				OnInteractionException(args);
			}
		}
		private bool ValidSelectionAnchor()
		{
			// The anchor must lie within 0 to RowCount-1. An anchor of -1, or one left behind by
			// rows that were removed, fails this check.
			return _selectionAnchor >= 0 && _selectionAnchor < this.RowCount;
		}
		private void RowMouseDown(MouseEventArgs e, HitTestInfo hti)
		{
			int row = hti.Row;
			// Only single clicks on a real row change the selection; a row of -1 or a repeated
			// click is ignored.
			if (e.Clicks != 1 || row == -1) return;
			if (e.Button == MouseButtons.Right)
			{
				CurrentRow = row;
				_selectionAnchor = row;
				// Right-clicking a row that is already selected keeps the existing selection, so
				// several rows can stay selected.
				if (!IsSelected(row)) SetSelectionInterval(row, row);
			}
			else if (e.Button == MouseButtons.Left)
			{
				// Shift counts only when MultiSelect is on; Ctrl is read whatever MultiSelect is.
				bool shift = MultiSelect && ((ModifierKeys & Keys.Shift) != 0);
				bool ctrl = (ModifierKeys & Keys.Control) != 0;
				if (hti.Type == HitTestType.Cell)
				{
					SetCurrentCell(row, hti.Column);
				}
				else
				{
					// A click on a row header makes column 0 of that row current.
					SetCurrentCell(row, 0);
				}
				// Shift with a valid anchor selects the range from the anchor to the clicked row,
				// and Ctrl adds that range to the existing selection instead of replacing it.
				if (shift && ValidSelectionAnchor())
				{
					if (ctrl)
						AddSelectionInterval(_selectionAnchor, row);
					else
						SetSelectionInterval(_selectionAnchor, row);
				}
				else
				{
					_selectionAnchor = row;
					if (ctrl)
					{
						// Ctrl alone toggles the clicked row. Without MultiSelect, toggling it on
						// replaces the selection.
						if (IsSelected(row))
							RemoveSelectionInterval(row, row);
						else
						{
							if (MultiSelect)
								AddSelectionInterval(row, row);
							else
								SetSelectionInterval(row, row);
						}
					}
					else
					{
						// At this point shift is true only when the anchor was invalid, so this is
						// the one case that starts drag selection.
						InMultipleSelection = shift;
						_lastDragPosition = e.Y;
						SetSelectionInterval(row, row);
					}
				}
			}
		}
		private bool InMultipleSelection
		{
			get { return GetFlag(FlagInMultipleSelection); }
			set 
			{ 
				// Changes are applied only on an actual transition, and SelectionAdjusting always
				// follows the flag.
				if (GetFlag(FlagInMultipleSelection) != value)
				{
					SetFlag(FlagInMultipleSelection, value); 
					SelectionAdjusting = value;
				}
			}
		}

		/// <summary>
		/// Simulates a click at the given point, on a scroll bar or on the table.
		/// </summary>
		/// <param name="pt">The point in client coordinates.</param>
		public void OnImageClick(Point pt)
		{
			if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible) && _hScrollBar.Bounds.Contains(pt))
			{
				using (ScrollBarWrapper sb = new ScrollBarWrapper(_hScrollBar))
				{
					// The point is moved into scroll-bar coordinates before it is handed on. The
					// using block disposes the wrapper after the click.
					pt.Offset(-_hScrollBar.Left, -_hScrollBar.Top);
					sb.OnClick(pt);
				}
			}
			else if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible) && _vScrollBar.Bounds.Contains(pt))
			{
				using (ScrollBarWrapper sb = new ScrollBarWrapper(_vScrollBar))
				{
					pt.Offset(-_vScrollBar.Left, -_vScrollBar.Top);
					ScrollEventType si = sb.HitTest(pt);
					// Arrow clicks on the vertical bar go through GetNewScrollBarValue, and a
					// negative result leaves the value unchanged. Other parts of the bar are
					// forwarded to the wrapper.
					if (si == ScrollEventType.SmallDecrement || si == ScrollEventType.SmallIncrement)
					{
						int newval = GetNewScrollBarValue(si);
						if (newval >= 0)
							_vScrollBar.Value = newval;
					}
					else
						sb.OnClick(pt);
				}
			}
			else
			{
				// Anywhere else, a full left single click is simulated at the point, press
				// followed by release, through the normal handlers.
				MouseEventArgs evt = new MouseEventArgs(MouseButtons.Left, 1 ,pt.X, pt.Y, 0);
				this.OnMouseDown(evt);
				this.OnMouseUp(evt);
			}
		}

		/// <summary>
		/// Overrides base implementation
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// Need to explicitly check for Application.RenderWithVisualStyles.
			if (m.Msg == 0x85 && Application.RenderWithVisualStyles && _borderStyle == BorderStyle.Fixed3D)
			{
				// The border is drawn here and base.WndProc is skipped for this message.
				DrawUtil.DrawFlatVisualStyleBorder(ref m);
				return;
			}
			else if (m.Msg == 0x1F)
			{
				// WM_CANCELMODE: 
				SetFlag(FlagMovingColumn, false);
				// Cancel mode ends every drag mode and any pending edit, hides the tooltip and
				// restores the cursor. _cancelInteraction tells a running OnMouseDown to stop.
				SetFlag(FlagResizingRow, false);
				SetFlag(FlagResizingColumn, false);
				InMultipleSelection = false;
				_allowEditOnButtonUp = false;
				_cancelInteraction = true;
				if (_tooltip != null)
				{
					_tooltip.SetToolTip(this, null);
					_tooltipObject.Width = -1;
					_tooltip.Active = false;
				}
				Cursor = _restoreCursor;
				_restoreCursor = null;
				InternalInvalidate();
			}
			else if (m.Msg == 0x7B)
			{
				// WM_CONTEXTMENU
				if (GetFlag(FlagMovingColumn) || GetFlag(FlagResizingRow) ||
					GetFlag(FlagResizingColumn) || InMultipleSelection || _allowEditOnButtonUp)
				{
					// The context menu is held back while a drag or a pending edit-on-release is
					// in progress.
					return;
				}
			}
			base.WndProc(ref m);
		}

		internal bool IsEmbeddedInAWebControl { get; set; }

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				if (!IsEmbeddedInAWebControl)
				{
					// The flag is cleared before validation and focus change, so a cancel-mode
					// message sent while those run is detected just after.
					_cancelInteraction = false;
					InternalValidateEditing();
					Focus();
					// The press is dropped when focus was not obtained or the interaction was
					// cancelled, for example when validating the current edit fails.
					if (!this.Focused || _cancelInteraction) return;
				}
						
				_lastMouseDown = new Point(e.X, e.Y);
				// _allowEditOnButtonUp is reset on every press; only the cell branch below may set
				// it again.
				_allowEditOnButtonUp = false;
			
				HitTestInfo hti = HitTest(_lastMouseDown);
				if (GetRectangleBetweenScrollBars().Contains(_lastMouseDown))
					hti.type = HitTestType.None; // pas plus qu'une table vide... : c'est de la zone de scroll, aucun comportement
				switch (hti.Type)
				{
					case HitTestType.RowHeader:
						RowMouseDown(e, hti);
						break;
					case HitTestType.Cell:
						Rectangle bounds = GetCellBounds (hti.Row, hti.Column);
					
						TableColumn tc = Columns[hti.Column];
						bool onTreeColumn = (tc is TreeColumn);
						bool onButton = false;
						StopTreeEditTimer();
						// An odd click count is treated as a single click and an even one as a
						// double click, so a third click (3 % 2 = 1) acts as a new single click.
						if (e.Clicks % 2 == 1)
						{
							bool wasSelected = IsSelected(hti.Row);
							bool shift = MultiSelect && ((ModifierKeys & Keys.Shift) != 0);
							bool ctrl = MultiSelect && ((ModifierKeys & Keys.Control) != 0);
							if (e.Button == MouseButtons.Left)
							{
								if (onTreeColumn && ((TreeColumn)tc).HitTestExpandButton(
									new Point(e.X, e.Y), hti.Row, bounds, IsRightToLeft()))
								{
									onButton = true;
									((TreeColumn)tc).OnExpandButtonClicked(hti.Row);
									// Expanding or collapsing can shrink the row count, so the
									// press stops there when its row no longer exists.
									if (hti.Row >= RowCount) return;
								}
							}
							RowMouseDown(e, hti);
							// Modifier-free left clicks on editable cells start an edit right away
							// in ordinary columns. In a tree column the edit is deferred to
							// mouse-up, and only when the row was already selected and the expand
							// button was not hit.
							if (e.Button == MouseButtons.Left && !shift && !ctrl && CanEditCell(hti.Row, hti.Column))
							{
								if (!onTreeColumn)
									EditCell(hti.Row, hti.Column, e);
								else if (wasSelected && !onButton)
									_allowEditOnButtonUp = true;
							}
						}
						else if (onTreeColumn)
							(tc as TreeColumn).OnDoubleClick(hti.Row);
						break;
					
					case HitTestType.ColumnResize:
						if (e.Button == MouseButtons.Left && CanResizeColumns)
						{
							// Double-clicking a column resize area auto-sizes the column and
							// returns without raising the base event.
							if (e.Clicks == 2)
							{
								AutoResizeColumn(hti.Column);
								InternalUpdate();
								return;
							}
							else 
								ColumnResizeDown(e, hti.Column);
						}
						break;
					case HitTestType.RowResize:
						if (e.Button == MouseButtons.Left && this.CanResizeRows)
						{
							if (e.Clicks == 2)
							{
								// Double-clicking a row resize area auto-sizes the row and
								// likewise skips the base event.
								AutoResizeRow(hti.Row);
								InternalUpdate();
								return;
							}
							else
								RowResizeDown(e, hti.Row);
						}
						break;
					case HitTestType.ColumnHeader:
						// Moving a column starts only on a single left press on its header while
						// CanMoveColumns is set.
						if (e.Button == MouseButtons.Left && CanMoveColumns && e.Clicks == 1)
							ColumnMoveDown(e, hti.Column);
						break;
				}
				InternalUpdate();
				base.OnMouseDown(e);
			}
			catch (Exception exception)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(exception, false);
				OnInteractionException(args);
			}
		}

		/// <summary>
		/// Scrolls the table up by one row.
		/// </summary>
		public void ScrollUp()
		{
			// The guard keeps the first visible row from dropping below zero.
			if (FirstVisibleRow > 0)
				FirstVisibleRow--;
		}
		/// <summary>
		/// Scrolls the table down by one row.
		/// </summary>
		public void ScrollDown()
		{
			FirstVisibleRow++;
		}
		/// <summary>
		/// Scrolls the table up by one page.
		/// </summary>
		public void PageUp()
		{
			// Page scrolling moves by the vertical scroll bar's LargeChange, in the units
			// VerticalOffset uses.
			VerticalScrollTo(VerticalOffset - _vScrollBar.LargeChange);
		}
		/// <summary>
		/// Scrolls the table down by one page.
		/// </summary>
		public void PageDown()
		{
			VerticalScrollTo(VerticalOffset + _vScrollBar.LargeChange);
		}

		/// <summary>
		/// Gets or sets a value indicating whether [use compatible text rendering].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [use compatible text rendering]; otherwise, <c>false</c>.
		/// </value>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
		public bool UseCompatibleTextRendering
		{
			get
			{
				// Printing always uses compatible rendering, whatever is stored.
				if (IsPrinting() ) return true;
				// _useCompatibleTextRendering is three-state: -1 follows the DrawUtil default, 1
				// means true and 0 means false.
				if (_useCompatibleTextRendering == -1)
					return DrawUtil.UseCompatibleTextRenderingDefault;
				return _useCompatibleTextRendering == 1;
			}
			set
			{
				bool oldValue = UseCompatibleTextRendering;
				bool newValue = value;
				// The setter compares effective values, so assigning the value that is already in
				// effect keeps -1 and goes on following the default. While printing, assigning
				// true changes nothing.
				if (oldValue != newValue)
				{
					_useCompatibleTextRendering = value ? 1 : 0;
					Invalidate();
				}
			}
		}
	}
}
