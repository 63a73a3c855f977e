/*
 * Computes and applies the table's scroll state, row selection, scrollbar layout and column-header
 * printing. Scrolling starts in UpdateScroll, which picks scrollbar visibility and then sets the
 * horizontal and vertical scrollbar ranges. It ends in ScrollTo, which clamps the offsets, rounds
 * the vertical offset to a row start, moves pixels or repaints, and raises row-controller
 * notifications. Scrollbar input handlers commit any edit first and then call ScrollTo, using
 * flags to ignore the change events that their own Value assignments cause. Selection keeps a set
 * of selected rows, cached min/max indices and pending changed ranges that become SelectionChanged
 * events, while BeginUpdate/EndUpdate nest a counter that suppresses invalidation.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PrineNex.Common.Internal;
using PieceDescriptor = System.UInt32;
using IndexType = System.Int32;
using DevExpress.XtraGrid.Columns;
using ComponentModel = System.ComponentModel;

namespace PrineNex.Common.Windows.Forms
{
	/// <include file='doc/PrineNex.Common.Windows.Forms.xml' path='doc/Class[@name="TreeTable"]/*' />
	public partial class TreeTable : Control, IRowController, ComponentModel.ISupportInitialize
	{
        /// <summary>
        /// Height left for rows after the column header and the horizontal scrollbar, clamped to 0
        /// so a control shorter than its headers never yields a negative height.
        /// </summary>
        private int GetVisibleHeight()
		{
			return Math.Max(0,ClientSize.Height - VisibleColumnHeaderHeight - HScrollBarHeight);
		}

		private bool IsVerticalScrollBarNeeded()
		{
			// No rows, or no room for any, means no vertical bar; otherwise a bar is needed when
			// the rows overflow, e.g. 30 rows of 20 px (600) in 400 px of space returns true.
			if (RowCount == 0)
				return false;
			int visibleHeight = GetVisibleHeight();
			if (visibleHeight <= 0)
				return false;
			return GetRowHeightSum() > visibleHeight;
		}

		private bool IsHorizontalScrollBarNeeded()
		{
			int colsWidth = GetColumnsWidth();
			// Uses <= so columns that exactly fill the space still count as overflowing, e.g.
			// width 500 minus header 40 minus bar 17 leaves 443, and 443 px of columns returns
			// true.
			return ClientSize.Width - VisibleRowHeaderWidth - VScrollBarWidth <= colsWidth;
		}

		private void UpdateScrollBarVisibility()
		{
			bool oldVScrollBarVisible = GetFlag(FlagVScrollBarVisible);
			bool oldHScrollBarVisible = GetFlag(FlagHScrollBarVisible);
			// With both bars AsNeeded, both flags are cleared before testing; once one bar is
			// turned on, the other is tested again, because each test subtracts the other bar's
			// size from the space it measures.
			if (_hScrollBarVisibility == ScrollBarVisibility.AsNeeded && _vScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				SetFlag(FlagVScrollBarVisible,false);
				SetFlag(FlagHScrollBarVisible,false); // Reset to false to make sure calculation is correct.
				bool isHScrollNeeded = IsHorizontalScrollBarNeeded();
				bool isVScrollNeeded = IsVerticalScrollBarNeeded();
				if (isHScrollNeeded || isVScrollNeeded)
				{
					if (isHScrollNeeded & isVScrollNeeded)
					{
						SetFlag(FlagVScrollBarVisible,true);
						SetFlag(FlagHScrollBarVisible,true);
					}
					else if (isHScrollNeeded)
					{
						SetFlag(FlagHScrollBarVisible,true);
						SetFlag(FlagVScrollBarVisible,IsVerticalScrollBarNeeded());
					}
					else if (isVScrollNeeded)
					{
						SetFlag(FlagVScrollBarVisible,true);
						SetFlag(FlagHScrollBarVisible,IsHorizontalScrollBarNeeded());
					}
				}
			}
			else if(_hScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				// The fixed vertical setting is applied first, so the horizontal test that follows
				// measures against the vertical bar's final state; the next branch mirrors this.
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility,FlagVScrollBarVisible);
				SetFlag(FlagHScrollBarVisible,IsHorizontalScrollBarNeeded());
			}
			else if(_vScrollBarVisibility == ScrollBarVisibility.AsNeeded)
			{
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility,FlagHScrollBarVisible);
				SetFlag(FlagVScrollBarVisible,IsVerticalScrollBarNeeded());
			}
			else
			{
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility,FlagVScrollBarVisible);
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility,FlagHScrollBarVisible);
			}
			// Bar sizes, layout and the visibility event are only touched when at least one flag
			// actually changed.
			if (oldVScrollBarVisible != GetFlag(FlagVScrollBarVisible) || oldHScrollBarVisible != GetFlag(FlagHScrollBarVisible))
			{
				// In the constructor there is a bug in the VScrollBar. Its width is not
				// set to its default width. This code fixes this problem.
				_vScrollBar.Width = VScrollBarWidth;
				_hScrollBar.Height = HScrollBarHeight;
				LayoutScrollBars();
				OnScrollBarVisibilityChanged();
			}
		}

		/// <summary>
		/// Occurs when the visibility of scrollbars is changed on the control.
		/// </summary>
		[ComponentModel.Category("Property Changed")]
		[ComponentModel.Description("Occurs when the visibility of scrollbars is changed on the control.")]
		public event EventHandler ScrollBarVisibilityChanged
		{
			// Handlers are stored in the component's Events list under
			// EventScrollbarVisibilityChanged and raised through FireEvent in
			// OnScrollBarVisibilityChanged.
			add
			{
				Events.AddHandler(EventScrollbarVisibilityChanged,value);
			}
			remove
			{
				Events.RemoveHandler(EventScrollbarVisibilityChanged,value);
			}
		}

		protected virtual void OnScrollBarVisibilityChanged()
		{
			FireEvent(EventScrollbarVisibilityChanged,EventArgs.Empty);
		}

		internal void UpdateScroll()
		{
			// Nothing can be scrolled before both scrollbars exist and the window handle is
			// created.
			if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated)
				return;
			// This flag bit blocks nested calls while an update is running; the finally block
			// clears it, so an exception does not leave scrolling updates disabled.
			if (GetFlag(4ul))
				return;
			SetFlag(4ul,true);
			try
			{
				// The edited cell is brought into view before the ranges are recomputed, and the
				// edit control is placed again afterwards because the offsets may have moved.
				if (IsEditing())
					EnsureVisible(EditingRow,EditingColumn);
				UpdateScrollBarVisibility();
				UpdateHorizontalScroll();
				UpdateVerticalScroll();
				if (IsEditing())
					PlaceEditControl();
			}
			finally
			{
				SetFlag(4ul,false);
			}
		}
		//
		// Setup horizontal scrollbar for cell contents
		//
		private void UpdateHorizontalScroll()
		{
			// Maximum is the total column width and LargeChange the visible width, so the largest
			// reachable offset is maximum - largeChange + 1, e.g. 1000 px of columns in a 400 px
			// view gives offsets 0..601.
			int minimum = 0;
			int maximum = GetColumnsWidth();
			int largeChange = Math.Max(0,ClientSize.Width - VisibleRowHeaderWidth - VScrollBarWidth);
			// Capping LargeChange at maximum + 1 collapses the range when everything fits, e.g.
			// 300 px of columns in a 400 px view gives largeChange 301, offset 0 and a disabled
			// bar.
			if (largeChange > maximum + 1)
				largeChange = maximum + 1;
			if (HorizontalOffset < minimum)
				_horizontalOffset = minimum;
			if (HorizontalOffset > maximum - largeChange + 1)
				_horizontalOffset = maximum - largeChange + 1;

			_hScrollBar.Minimum = minimum;
			_hScrollBar.Maximum = maximum;
			_hScrollBar.LargeChange = largeChange;
			_hScrollBar.Value = HorizontalOffset;
			_hScrollBar.SmallChange = 10;
			_hScrollBar.Enabled = largeChange != (maximum + 1);
			InternalInvalidate();
		}

		/// <summary>
		/// Sum of height of visible rows
		/// </summary>
		/// <returns>Scrolling height</returns>
		public int GetRowHeightSum()
		{
			// The total height is the bottom edge of the last row (its position plus its height),
			// and 0 when there are no rows.
			int res = 0;
			int count = RowCount;
			if (count != 0)
				res = PositionFromRowIndex(count - 1) + GetRowHeight(count - 1);

			return res;
		}

		/// <summary>
		/// Retrieves the bounding Rectangle for the data cells, exclusive of column and row headers.
		/// </summary>
		[ComponentModel.Browsable(false)]
		public Rectangle CellsRectangle
		{
			get
			{
				Rectangle res = ClientRectangle;
				int headerHeight = VisibleColumnHeaderHeight;
				res.Y += headerHeight;
				res.Height -= headerHeight;
				res.Height -= HScrollBarHeight;
				int headerWidth = VisibleRowHeaderWidth;
				int scrollWidth = VScrollBarWidth;
				// In right-to-left layout the vertical bar sits on the left (see
				// LayoutScrollBars), so the cells start after the bar instead of after the row
				// header; the width loses both in either case.
				if (!IsRightToLeft())
					res.X += headerWidth;
				else
					res.X += scrollWidth;
				res.Width -= headerWidth;
				res.Width -= scrollWidth;

				return res;
			}
		}
		//
		// Scroll the window
		//
		private void ScrollWindow(int x, int y)
		{
			// x and y are pixel deltas (old offset minus new offset), so a positive y moves
			// content down.
			if (IsEmbeddedInAWebControl)
					return; // cannot scroll window without having a direct control on windows handle and region.
			
			if (x == 0 && y == 0)
				return;
			// The native scroll moves one axis here, so a diagonal move, or a missing handle,
			// falls back to repainting everything.
			if (!IsHandleCreated || (x != 0 && y != 0))
			{
				InternalInvalidate();
				return;
			}
			// Calculate clientRect
			Rectangle clientRect = ClientRectangle;
			// A vertical move leaves the column header out of the scrolled area so it stays fixed;
			// the horizontal-bar strip is always left out.
			if (y != 0)
			{
				clientRect.Y += VisibleColumnHeaderHeight;
				clientRect.Height -= VisibleColumnHeaderHeight;
			}
			clientRect.Height -= HScrollBarHeight;
			if (x != 0)
			{
				clientRect.Width -= VisibleRowHeaderWidth;
				// In right-to-left layout the row header is on the right, so the area is not
				// shifted, and the content moves the opposite way on screen, hence the negated
				// delta.
				if(!IsRightToLeft())
					clientRect.X += VisibleRowHeaderWidth;
				else
					x = -x;
			}
			// Scroll clientRect
			if (clientRect.Height > 0 && clientRect.Width > 0)
			{
				// The same rectangle is passed as both the scroll area and the clip area, so
				// pixels outside it are left alone.
				RECT rect = new RECT(clientRect);
				UnsafeNativeMethods.ScrollWindow(Handle,x,y,ref rect,ref rect);
			}
			// Invalidate header (Tablerow)
			if (x != 0 && BackgroundImage != null && VisibleRowHeaderWidth != 0)
			{
				clientRect = ClientRectangle;
				if(IsRightToLeft())
					clientRect.X = clientRect.Right - VisibleRowHeaderWidth;
				clientRect.Width = VisibleRowHeaderWidth;
				clientRect.Y = VisibleColumnHeaderHeight;
				InternalInvalidate(clientRect);
			}
		}

		/// <summary>
		/// The current horizontal scroll position offset, in pixels.
		/// </summary>
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Browsable(false)]
		[ComponentModel.ReadOnly(true)]
		public int HorizontalOffset
		{
			get
			{
				return _horizontalOffset;
			}
			// Assignments go through ScrollTo, so the stored offset is always clamped to the
			// scrollbar range.
			set
			{
				HorizontalScrollTo(value);
			}
		}

		/// <summary>
		/// Set by ScrollTo, which rounds it to a row start and clamps it to the vertical scrollbar
		/// range.
		/// </summary>
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Browsable(false)]
		[ComponentModel.ReadOnly(true)]
		internal int VerticalOffset => _verticalOffset;
		//
		// Set Horizontal offset. Implement scrolling
		//
		private void HorizontalScrollTo(int value)
		{
			ScrollTo(value,VerticalOffset);
		}
		//
		// Set Vertical offset. Implement scrolling
		//
		private void VerticalScrollTo(int value)
		{
			ScrollTo(HorizontalOffset,value);
		}
		//
		// Scroll to position x and y. Calls ScollWindow
		//
		private void ScrollTo(int x, int y)
		{
			// Clamps x to the reachable range [Minimum, Maximum - LargeChange + 1].
			x = Math.Max(_hScrollBar.Minimum,x);
			x = Math.Min(_hScrollBar.Maximum - _hScrollBar.LargeChange + 1,x);
			// y is rounded down to the start of the row that contains it, with the row index kept
			// within 0..RowCount-1; e.g. if RowIndexFromPosition(45) gives row 2 starting at 40, y
			// becomes 40 before range clamping.
			int firstRowIndex = Math.Max(0,Math.Min(RowIndexFromPosition(y),RowCount-1));
			y = PositionFromRowIndex(firstRowIndex);
			y = Math.Max(_vScrollBar.Minimum,y);
			y = Math.Min(_vScrollBar.Maximum - _vScrollBar.LargeChange + 1,y);
			// While these flags are set, HandleHorizontalScroll and HandleVerticalScroll return
			// early, so the Value assignments below do not call back into ScrollTo.
			SetFlag(FlagScrollingHorizontally,true);
			SetFlag(FlagSettingVerticalScrollbarValues,true);
			
			if (x != _hScrollBar.Value)
				_hScrollBar.Value = x;
		
			if (y != _vScrollBar.Value)
				_vScrollBar.Value = y;

			SetFlag(FlagSettingVerticalScrollbarValues,false);
			SetFlag(FlagScrollingHorizontally,false);
			// All side effects run only on a real change: editing stops, tooltips are reset and
			// the content is moved.
			if (x != HorizontalOffset || y != VerticalOffset)
			{
				StopEditing();
				if (_tooltip != null)
				{
					_tooltip.SetToolTip(this,null);
					_tooltipObject.Width = -1; // to make sure the tooltips are recalculated.
					_tooltip.Active = false;
					// This fixes a bug where ToolTips of Buttoncolumn doesn't reappear correctly after the table is scrolled.
				}
				// Captured before the offsets are overwritten below, since the comparison needs
				// the old vertical offset.
				bool updateFirstRowIndex = y != VerticalOffset;
				// Pixels are moved natively only outside BeginUpdate and only while the vertical
				// bar is being dragged or when the move is horizontal-only; otherwise the control
				// repaints. E.g. scrolling down from 0 to 40 passes y = -40, moving content up.
				if (_updating == 0 && (FirstVisibleRowAdjusting || !updateFirstRowIndex))
					ScrollWindow(HorizontalOffset - x,VerticalOffset - y);
				else
					InternalInvalidate();
				_horizontalOffset = x;
				_verticalOffset = y;
				// While the bar is being dragged, the control paints at once so the content keeps
				// up with the thumb.
				if (FirstVisibleRowAdjusting)
					InternalUpdate();
				// Only vertical moves notify columns and listeners, passing the new first visible
				// row.
				if (updateFirstRowIndex)
					OnRowControllerChanged(new RowControllerChangeEventArgs(FirstVisibleRow));
			}
		}

		private void UpdateVerticalScroll()
		{
			int nrOfRows = RowCount;
			int value = _vScrollBar.Value;
			int visibleHeight = GetVisibleHeight();
			int totalRowsHeight = GetRowHeightSum();
			int minimum = 0;
			int maximum = totalRowsHeight;
			int largeChange = visibleHeight;
			// If the last row doesn't fit the client rectangle its scroll offset must be less than Vertical offset.
			if (totalRowsHeight > visibleHeight)
			{
				int obscuredHeight = totalRowsHeight - visibleHeight;
				int row = RowIndexFromPosition(obscuredHeight);
				if (nrOfRows != 0 && row < nrOfRows)
					maximum += Math.Max(0,GetRowHeight(row) - obscuredHeight + PositionFromRowIndex(row) - 1);
			}
			if (largeChange > maximum + 1)
				largeChange = maximum + 1;
			if (value > maximum - largeChange + 1)
				value = maximum - largeChange + 1;

			// Keeps the current value inside the new range after rows or size changed.
			value = Math.Max(minimum,Math.Min(maximum,value));

			// Suppresses HandleVerticalScroll while the bar's properties are rewritten.
			SetFlag(FlagSettingVerticalScrollbarValues,true);
			if (_vScrollBar.Minimum != minimum)
				_vScrollBar.Minimum = minimum;
			if (_vScrollBar.Maximum != maximum)
				_vScrollBar.Maximum = maximum;
			if (_vScrollBar.LargeChange != largeChange)
				_vScrollBar.LargeChange = largeChange;
			if (_vScrollBar.Value != value)
				_vScrollBar.Value = value;
			// Arrow steps come from row heights in HandleVerticalScrollBarScroll, not from a fixed
			// SmallChange.
			_vScrollBar.SmallChange = 0;
			_vScrollBar.Enabled = largeChange != (maximum + 1);
			SetFlag(FlagSettingVerticalScrollbarValues,false);
			// The value is rounded again to a row start and applied through ScrollTo, which also
			// updates the offset and notifications.
			int firstRowIndex = RowIndexFromPosition(value);
			VerticalScrollTo(PositionFromRowIndex(firstRowIndex));
		}

		/// <summary>
		/// Returns an offset that shows the column, not a delta: keep the current offset when the
		/// column already fits; align its left edge when it lies left of view; align its right edge
		/// when it sticks out right, or its left edge if it is wider than the view.
		/// </summary>
		private int GetEnsureColumnVisibleOffset(int columnIndex)
		{
			if (Columns.Count == 0)
				return 0;
			if (columnIndex < 0 || columnIndex >= Columns.Count)
				throw new IndexOutOfRangeException("Invalid column index");
			int x = HorizontalOffset;
			int offset = 0;
			for (int i = 0; i < columnIndex; i++)
				offset += _columns[i].Width;
			if (offset <= HorizontalOffset)
				x = offset;
			else
			{
				int visibleWidth = ClientSize.Width - VisibleRowHeaderWidth - VScrollBarWidth;
				// E.g. columns of 100 px, view 250, offset 0, column 3: left edge 300, right edge
				// 400 exceeds 250, so x = 400 - 250 = 150.
				if (offset + _columns[columnIndex].Width - HorizontalOffset > visibleWidth)
				{
					if (visibleWidth >= _columns[columnIndex].Width)
						x = offset + _columns[columnIndex].Width - visibleWidth;
					else
						x = offset;
				}
			}
			return x;
		}

		/// <summary>
		/// Mirrors the column version for rows: a row above or at the top is aligned to the top; a
		/// row below the bottom gets its bottom aligned, then the offset moves to the next row
		/// start so the top row is whole.
		/// </summary>
		private int GetEnsureRowVisibleOffset(int rowIndex)
		{
			if (RowCount == 0)
				return 0;
			if (rowIndex < 0 || rowIndex >= RowCount)
				throw new IndexOutOfRangeException("Invalid row index");
			int rowOffset = PositionFromRowIndex(rowIndex);
			int y = rowOffset - VerticalOffset;
			int res = 0;
			if (y <= 0)
				res = rowOffset;
			else
			{
				int rowHeight = GetRowHeight(rowIndex);
				int bottomOffset = y + rowHeight;
				int visibleHeight = GetVisibleHeight();
				// E.g. 20 px rows in a 110 px view, row 10 at 200: res = 200 - 110 + 20 = 110,
				// which falls 10 px into row 5, so 10 is added to reach 120. With no visible
				// height the current offset is kept.
				if (visibleHeight > 0 && bottomOffset > visibleHeight)
				{
					int totalRowsHeight = GetRowHeightSum();
					res = rowOffset - visibleHeight + rowHeight;
					int firstRowIndex = RowIndexFromPosition(res);
					if (firstRowIndex != rowIndex && firstRowIndex < RowCount)
						res += Math.Max(0,GetRowHeight(firstRowIndex) - (res - PositionFromRowIndex(firstRowIndex)));
				}
				else
					res = VerticalOffset;
			}
			return res;
		}
		//
		// Make columnIndex Column visible
		//
		public void EnsureColumnVisible(int columnIndex)
		{
			HorizontalScrollTo(GetEnsureColumnVisibleOffset(columnIndex));
		}
		//
		// Make rowIndex Row visible
		//
		public void EnsureRowVisible(int rowIndex)
		{
			VerticalScrollTo(GetEnsureRowVisibleOffset(rowIndex));
		}
		/// <summary>
		/// Scrolls only downward: the offset that shows endIndex is capped at startIndex's top so
		/// the start row stays visible; if the end row is already reachable without moving down,
		/// nothing happens.
		/// </summary>
		public void EnsureRowVisible(int startIndex, int endIndex)
		{
			int verticalOffset = VerticalOffset;
			int newOffset = GetEnsureRowVisibleOffset(endIndex);
			if (newOffset > verticalOffset)
			{
				int startOffset = PositionFromRowIndex(startIndex);
				if (newOffset > startOffset)
					newOffset = startOffset;
				VerticalScrollTo(newOffset);
			}
		}
		//
		// Make RowIndex and ColumnIndex visible
		//
		public void EnsureVisible(int rowIndex, int columnIndex)
		{
			// Both axes change in one ScrollTo call; if both move, ScrollWindow repaints the whole
			// control instead of scrolling pixels.
			ScrollTo(GetEnsureColumnVisibleOffset(columnIndex),GetEnsureRowVisibleOffset(rowIndex));
		}

		//
		// Horizontal scrollbar input event handler
		//
		private void HandleHorizontalScroll(object sender, EventArgs e)
		{
			// Ignores Value changes that ScrollTo itself makes.
			if (GetFlag(FlagScrollingHorizontally))
				return;
			int newValue = _hScrollBar.Value;
			// The pending edit is committed before moving; if that fails the error is reported,
			// and if the cell is still being edited the scroll is reverted.
			try
			{
				InternalValidateEditing();
			}
			catch (Exception e2)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(e2,false);
				OnInteractionException(args);
				if (IsEditing())
				{
					// The cell that is being edited has become invalid, hence we cancel the scroll
					newValue = _horizontalOffset;
				}
			}
			HorizontalScrollTo(newValue);
			// Paints at once so the content follows the bar during interaction.
			InternalUpdate();
		}

		/// <summary>
		/// Arrow up moves up by the height of the row above the first visible row, stopping at 0;
		/// arrow down moves by the first row's height, capped at the maximum reachable value, and
		/// returns -1 when already at the last row; any other type returns the current row start.
		/// </summary>
		private int GetNewScrollBarValue(ScrollEventType type)
		{
			if (type == ScrollEventType.SmallDecrement)
			{
				int rowIndex = RowIndexFromPosition(_vScrollBar.Value);
				if (rowIndex <= 0)
					return 0;
				else
					return Math.Max(0,_vScrollBar.Value - GetRowHeight(rowIndex - 1));
			}
			else if (type == ScrollEventType.SmallIncrement)
			{
				int firstRowIndex = RowIndexFromPosition(_vScrollBar.Value);
				if (firstRowIndex >= RowCount - 1)
					return -1;
				else
					return Math.Min(_vScrollBar.Value + GetRowHeight(firstRowIndex),_vScrollBar.Maximum - _vScrollBar.LargeChange + 1);
			}
			else
			{
				int firstRowIndex = Math.Max(0,Math.Min(RowIndexFromPosition(_vScrollBar.Value),RowCount-1));
				return PositionFromRowIndex(firstRowIndex);
			}
		}

		//
		// Vertical scrollbar input event handler
		//
		private void HandleVerticalScrollBarScroll(object sender, ScrollEventArgs e)
		{
			ScrollEventType type = e.Type;
			// For arrow and end-of-scroll events the new value is replaced by a row-aligned one; a
			// -1 result keeps the value proposed by the scrollbar.
			if (type == ScrollEventType.SmallDecrement || type == ScrollEventType.SmallIncrement || type == ScrollEventType.EndScroll)
			{
				int val = GetNewScrollBarValue(e.Type);
				if (val >= 0)
					e.NewValue = val;
				if (e.Type == ScrollEventType.EndScroll)
				{
					if (FirstVisibleRowAdjusting)
						FirstVisibleRowAdjusting = _oldAdjusting;
				}
			}
			else
			{
				// Other scroll types, such as thumb drags, turn on FirstVisibleRowAdjusting for
				// the duration of the gesture and remember the earlier setting, which EndScroll
				// restores.
				if (!FirstVisibleRowAdjusting)
				{
					_oldAdjusting = FirstVisibleRowAdjusting;
					FirstVisibleRowAdjusting = true;
				}
			}
		}
		//
		// Vertical scrollbar event handler
		//
		private void HandleVerticalScroll(object sender, EventArgs e)
		{
			// Same flow as HandleHorizontalScroll: skip self-made changes, commit the edit, revert
			// on failure, then scroll and paint.
			if (GetFlag(FlagSettingVerticalScrollbarValues))
				return;
			int value = _vScrollBar.Value;
			try
			{
				InternalValidateEditing();
			}
			catch (Exception e2)
			{
				UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(e2,false);
				OnInteractionException(args);
				if (IsEditing())
				{
					// The cell that is being edited has become invalid, hence we cancel the scroll
					value = _verticalOffset;
				}
			}
			VerticalScrollTo(value);
			InternalUpdate();
		}

		protected virtual void OnRowControllerChanged(RowControllerChangeEventArgs e)
		{
			// Columns are notified before external RowControllerChanged subscribers.
			foreach (TableColumn col in Columns)
				col.RowControllerChanged(e);
			if (RowControllerChanged != null)
				RowControllerChanged(this,e);
		}

		/// <summary>
		/// Occurs when the table draw cells in owner draw mode.
		/// </summary>
		[ComponentModel.Category("Behavior")]
		[ComponentModel.Description("Occurs when the table draw cells in owner draw mode.")]
		public event DrawTableCellEventHandler DrawTableCell;

		/// <summary>
		/// Occurs when the selection has changed on the control.
		/// </summary>
		[ComponentModel.Category("Behavior")]
		[ComponentModel.Description("Occurs when the selection has changed on the control.")]
		public event TableSelectionChangedEventHandler SelectionChanged;

		protected virtual void OnSelectionChanged(TableSelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this,e);
		}

		////
		//// Selection code
		////
		[ComponentModel.Browsable(false)]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool SelectionAdjusting
		{
			get
			{
				return _selectionAdjusting;
			}
			set
			{
				// Toggling the flag flushes the range accumulated during adjustment as one event
				// carrying the new value.
				if (_selectionAdjusting != value)
				{
					_selectionAdjusting = value;
					RaiseSelectionChanged(value);
				}
			}
		}

		private void RaiseSelectionChanged(bool isAdjusting)
		{
			// _lastChangedIndex of -1 means nothing was accumulated; the fields are reset to the
			// empty range (MAX, -1) before raising, so handlers start a fresh range.
			if (_lastChangedIndex == -1)
				return;
			int firstIndex = _firstChangedIndex;
			int lastIndex = _lastChangedIndex;
			_firstChangedIndex = MAX;
			_lastChangedIndex = -1;
			RaiseSelectionChanged(firstIndex,lastIndex,isAdjusting);
		}

		private void RaiseSelectionChanged(int firstIndex, int lastIndex, bool isAdjusting)
		{
			// Called from the event handler when the user has finished the selection.
			// Here we must make sure that no two cells in the same range ends up with different colors.
			if (isAdjusting)
				InternalUpdate();
			// Don't call InvalidateRange because this will de-select the editing cell.
			OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.SelectionChanged,firstIndex,lastIndex - firstIndex + 1));
			// The row-controller event takes a start and a count, e.g. rows 3..7 give count 7 - 3
			// + 1 = 5, while the table event takes both ends.
			TableSelectionChangedEventArgs tableSelectionChangedEventArgs = new TableSelectionChangedEventArgs(firstIndex,lastIndex,isAdjusting);
			OnSelectionChanged(tableSelectionChangedEventArgs);
		}

		private void RaiseSelectionChanged(int firstIndex, int lastIndex)
		{
			RaiseSelectionChanged(firstIndex,lastIndex,SelectionAdjusting);
		}

		private void RaiseSelectionChanged()
		{
			// Flushes the range touched by SetSelectedState since the last flush; while adjusting,
			// it is also merged into the changed range so the final flush covers every row touched
			// during the gesture.
			if (_lastAdjustedIndex == -1)
				return;
			if (SelectionAdjusting)
			{
				_firstChangedIndex = Math.Min(_firstChangedIndex,_firstAdjustedIndex);
				_lastChangedIndex = Math.Max(_lastChangedIndex,_lastAdjustedIndex);
			}
			int firstIndex = _firstAdjustedIndex;
			int lastIndex = _lastAdjustedIndex;
			_firstAdjustedIndex = MAX;
			_lastAdjustedIndex = -1;
			RaiseSelectionChanged(firstIndex,lastIndex);
		}

		public bool IsSelected(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= _rows.Count)
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			// Membership is by row object, so a row's selection follows the row rather than its
			// index.
			return _selectedRows.Count != 0 && _selectedRows.Contains(GetRow(rowIndex));
		}

		public void SetSelected(int rowIndex, bool value)
		{
			if (rowIndex < 0 || rowIndex >= RowCount)
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			if (value)
				AddSelectionInterval(rowIndex,rowIndex);
			else
				RemoveSelectionInterval(rowIndex,rowIndex);
		}

		public Int32[] GetSelection()
		{
			int[] result = new Int32[_selectedRows.Count];
			int i = 0;
			// Rows are mapped back to current indices and sorted ascending, since set order is not
			// index order.
			foreach (TableRow row in _selectedRows)
				result[i++] = IndexOfRow(row.value);

			Array.Sort(result);
			return result;
		}

		public object[] GetSelectedRows()
		{
			Int32[] temp = GetSelection();
			object[] result = new object[temp.Length];
			for (int i = 0; i < temp.Length; i++)
				result[i] = GetValueAt(temp[i]);
			return result;
		}

		public bool IsSelectionEmpty()
		{
			return _selectedRows.Count == 0;
		}

		public void ClearSelection()
		{
			if (IsSelectionEmpty())
				return;
			// The cached min/max bounds cover every selected row, so clearing that range empties
			// the selection.
			RemoveSelectionInterval(_minSelectedIndex,_maxSelectedIndex);
		}

		public void RemoveSelectionInterval(int index0, int index1)
		{
			RemoveSelectionInterval(index0,index1,true);
		}

		private void RemoveSelectionInterval(int index0, int index1, bool invalidate)
		{
			if (index0 < 0 || index0 >= RowCount)
				throw new IndexOutOfRangeException("index0 must be between 0 and RowCount-1");
			if (index1 < 0 || index1 >= RowCount)
				throw new IndexOutOfRangeException("index1 must be between 0 and RowCount-1");
			int min = Math.Min(index0,index1);
			int max = Math.Max(index0,index1);
			// An empty set range (MAX, -1) turns ChangeSelectionInterval into a pure clear;
			// AddSelectionInterval uses an empty clear range the same way.
			int setMin = MAX;
			int setMax = -1;
			ChangeSelectionInterval(min,max,setMin,setMax,invalidate);
		}

		public void AddSelectionInterval(int index0, int index1)
		{
			if (index0 < 0 || index0 >= RowCount)
				throw new IndexOutOfRangeException("index0 must be between 0 and RowCount-1");
			if (index1 < 0 || index1 >= RowCount)
				throw new IndexOutOfRangeException("index1 must be between 0 and RowCount-1");
			int clearMin = MAX;
			int clearMax = -1;
			int setMin = Math.Min(index0,index1);
			int setMax = Math.Max(index0,index1);
			ChangeSelectionInterval(clearMin,clearMax,setMin,setMax,true);
		}

		public void SetSelectionInterval(int index0, int index1)
		{
			if (index0 < 0 || index0 >= RowCount)
				throw new IndexOutOfRangeException("index0 must be between 0 and RowCount-1");
			if (index1 < 0 || index1 >= RowCount)
				throw new IndexOutOfRangeException("index1 must be between 0 and RowCount-1");
			// Replaces the selection: the old bounds are cleared and the new range set in one
			// pass.
			int clearMin = _minSelectedIndex;
			int clearMax = _maxSelectedIndex;
			int setMin = Math.Min(index0,index1);
			int setMax = Math.Max(index0,index1);

			ChangeSelectionInterval(clearMin,clearMax,setMin,setMax,true);
		}

		private void ChangeSelectionInterval(int clearMin, int clearMax, int setMin, int setMax, bool invalidate)
		{
			// The area to clear and the area to set can overlap -> make sure they don't
			int min = Math.Min(setMin,clearMin);
			// The loop spans both ranges, and an empty range (MAX, -1) drops out of the Min/Max;
			// e.g. clear 2..5 with set 4..8 loops 2..8, clearing 2 and 3 and setting 4..8.
			int max = Math.Max(setMax,clearMax);
			for (int i = min; i <= max; i++)
			{
				bool cleared = i >= clearMin && i <= clearMax;
				bool set = i >= setMin && i <= setMax;
				// The areas overlap, remove from set so that we don't repaint
				if (set && cleared)
					cleared = false;
				if (set)
					SetSelectedState(i,true);
				if (cleared)
					SetSelectedState(i,false);
			}
			// Repaints the whole span, including rows whose state did not change.
			if (invalidate)
				InternalInvalidate(GetRowBounds(min,max));
			RaiseSelectionChanged();
		}

		private void SetSelectedState(int rowIndex, bool value)
		{
			// Rows already in the requested state return early, so only real changes widen the
			// adjusted range at the end.
			if (!value)
			{
				if (_selectedRows.Count == 0)
					return;
				TableRow row = GetRow(rowIndex);
				if (!_selectedRows.Contains(row))
					return;
				_selectedRows.Remove(row);
				if (_selectedRows.Count == 0)
				{
					_minSelectedIndex = MAX;
					_maxSelectedIndex = -1;
				}
				else
				{
					// Removing a boundary row scans inward to the next selected row to keep the
					// bounds tight, e.g. selection {2, 5, 9} without 2 scans 3, 4, 5 and sets the
					// minimum to 5.
					if (rowIndex == _minSelectedIndex)
					{
						_minSelectedIndex++;
						while (_minSelectedIndex <= _maxSelectedIndex)
						{
							if (IsSelected(_minSelectedIndex))
								break;
							_minSelectedIndex++;
						}
					}
					if (rowIndex == _maxSelectedIndex)
					{
						_maxSelectedIndex--;
						while (_minSelectedIndex <= _maxSelectedIndex)
						{
							if (IsSelected(_maxSelectedIndex))
								break;
							_maxSelectedIndex--;
						}
					}
				}
			}
			else
			{
				TableRow row = GetRow(rowIndex);
				if (_selectedRows.Contains(row))
					return;
				_selectedRows.Add(row);
				// Can only become wider
				_minSelectedIndex = Math.Min(_minSelectedIndex,rowIndex);
				_maxSelectedIndex = Math.Max(_maxSelectedIndex,rowIndex);
			}
			// Can only become larger
			_firstAdjustedIndex = Math.Min(_firstAdjustedIndex,rowIndex);
			_lastAdjustedIndex = Math.Max(_lastAdjustedIndex,rowIndex);
		}

		protected override Size DefaultSize => new Size(260,160);

        /// <summary>
        /// The direction change swaps which side the vertical bar occupies.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
		{
			base.OnRightToLeftChanged(e);
			LayoutScrollBars();
		}

		private bool IsRightToLeft()
		{
			return RightToLeft == RightToLeft.Yes;
		}

		/// <summary>
		/// In left-to-right layout the vertical bar is on the right and the horizontal bar starts
		/// at x 0; in right-to-left layout the vertical bar is at x 0 and the horizontal bar starts
		/// after it; each is shortened by the other's size.
		/// </summary>
		private void LayoutScrollBars()
		{
			// m_hScrollBar is null if Control is being destoyed (but not yet disposed)
			if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated)
				return;
			Size size = ClientSize;
			// Layout is suspended so the location and size changes are applied together.
			_vScrollBar.SuspendLayout();
			_hScrollBar.SuspendLayout();

			if (!IsRightToLeft())
			{
				_hScrollBar.Location = new Point(0,size.Height - HScrollBarHeight);

				// Note that _vScrollBar alwasy starts at the top.

				_vScrollBar.Location = new Point(size.Width - VScrollBarWidth,0);
			}
			else
			{
				_hScrollBar.Location = new Point(VScrollBarWidth,size.Height - HScrollBarHeight);
				// Note that _vScrollBar alwasy starts at the top.
				_vScrollBar.Location = new Point(0,0);
			}

			// Note that VScrollBar always is located at the top.
			_hScrollBar.Width = Math.Max(0,size.Width - VScrollBarWidth);
			_vScrollBar.Height = Math.Max(0,size.Height - HScrollBarHeight);
			_vScrollBar.ResumeLayout();
			_hScrollBar.ResumeLayout();
		}

		/// <summary>
		/// After scaling or resizing, the scroll state is recomputed before the bars are placed for
		/// the new client size.
		/// </summary>
		protected override void ScaleCore(float dx, float dy)
		{
			base.ScaleCore(dx,dy);
			UpdateScroll();
			LayoutScrollBars();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x,y,width,height,specified);
			UpdateScroll();
			LayoutScrollBars();
		}

		/// <param name="pe">PrintPageEventArgs that is passed to the PrintPage event handler</param>
		/// <param name="bounds">Grid parent bounds in the graphic coordinate system.
		/// </param>
		/// <include file='doc/PrineNex.Common.Forms.xml' path='doc/Classes[@name="TreeTable"]/PrintGrid/*' />
		public virtual void PrintGrid(PrintPageEventArgs pe, RectangleF bounds)
		{
			// Printing runs with a temporary printing context in place of the screen state; the
			// finally block removes it so on-screen painting resumes.
			if (RowCount == 0 && Columns.Count == 0)
				return;
			try
			{
				InitPrintingContext(Rectangle.Round(bounds));
				PaintGrid(pe.Graphics);
			}
			finally
			{
				ResetPrintingContext();
			}
		}

		/// <include file='doc/PrineNex.Common.Forms.xml' path='doc/Classes[@name="TreeTable"]/PrintColumnHeaders/*' />
		/// <param name="pe">PrintPageEventArgs that is passed to the PrintPage event handler</param>
		/// <param name="bounds">Grid parent bounds in the graphic coordinate system.
		/// </param>
		public virtual void PrintColumnsHeaders(PrintPageEventArgs pe, RectangleF bounds)
		{

			if (Columns.Count == 0)
				return;
			try
			{
				// The context is created first, so the early return on a zero header height still
				// passes through the finally block that resets it.
				InitPrintingContext(Rectangle.Round(bounds));
				int headerHeight = VisibleColumnHeaderHeight;
				int headerWidth = VisibleRowHeaderWidth;

				if (headerHeight == 0) 
					return;
				
				Graphics g = pe.Graphics;
				Brush foreColor = new SolidBrush(Color.Black);
				Brush backColor = new SolidBrush(Color.White);
				Rectangle ClientRect = IsPrinting() ? _printingContext.ClientRect : ClientRectangle;
				try
				{
					bool isRightToLeft = IsRightToLeft();
					Size size = ClientRect.Size;
					Rectangle rect = ClientRect;
					Rectangle tablerow;
					// The header cells start at the row-header width minus the printing context's
					// offset; in right-to-left layout they start from the right edge and each cell
					// steps left by its width before being drawn.
					int horizontalOffset = _printingContext.HorizontalOffset;
					if (isRightToLeft)
						tablerow = new Rectangle(size.Width - (headerWidth - horizontalOffset),0,0,headerHeight);
					else
					{
						tablerow = new Rectangle(headerWidth - horizontalOffset,0,0,headerHeight);
						rect.X += headerWidth;
					}
					rect.Width -= headerWidth;
					rect.Height = headerHeight;
					// Column cells are clipped to the header strip beside the row header, so
					// scrolled-out cells do not draw over it.
					rect.Intersect(ClientRect);
					if (rect.Width > 0)
					{
						bool movingColumn = GetFlag(FlagMovingColumn);
						Region savedClip = g.Clip;
						g.IntersectClip(rect);
						int columnCount = Columns.Count;
						for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
						{
							TableColumn column = Columns[columnIndex];
							tablerow.Width = column.Width;
							if (isRightToLeft)
								tablerow.X -= tablerow.Width;
							PrintHeaderRect(g,tablerow,backColor);
							Rectangle r = tablerow;
							// Header content is drawn 2 px inside the cell border and clipped to
							// that inner rectangle, restoring the clip afterwards.
							r.Inflate(-2,-2);
							if (r.Width > 0 && r.Height > 0)
							{
								Region saved = g.Clip;
								try
								{
									g.IntersectClip(r);
									column.PrintHeader(g,r,foreColor,backColor,isRightToLeft);
								}
								finally
								{
									g.Clip = saved;
								}
							}
							if (!isRightToLeft)
								tablerow.X += column.Width;
						}
						g.Clip = savedClip;
					}
					// The corner box above the row headers is drawn separately on the side where
					// the row header sits.
					if (headerWidth != 0)
					{
						Rectangle rect2 = isRightToLeft ? new Rectangle (size.Width - headerWidth,0,headerWidth,headerHeight)	: new Rectangle(0,0,headerWidth,headerHeight);
						PrintHeaderRect(g,rect2,backColor);
					}
				}
				finally
				{
					foreColor.Dispose();
					backColor.Dispose();
				}
			}
			finally
			{
				ResetPrintingContext();
			}
		}

		/// <summary>
		/// Fills with the given brush, then outlines in black with the height reduced by 1 so the
		/// bottom border stays inside the rectangle.
		/// </summary>
		private void PrintHeaderRect(Graphics g, Rectangle r, Brush foreColor)
		{
			g.FillRectangle(foreColor,r);
			r.Height -= 1;
			using (Pen pen = new Pen(Color.Black))
				g.DrawRectangle(pen,r);
		}

		internal void InternalInvalidate(Rectangle rect)
		{
			// Invalidation and immediate updates are skipped inside a web control and between
			// BeginUpdate and EndUpdate.
			if (!IsEmbeddedInAWebControl && CanInvalidate)
				Invalidate(rect);
		}

		internal void InternalInvalidate()
		{
			if (!IsEmbeddedInAWebControl && CanInvalidate)
				Invalidate();
		}

		internal void InternalUpdate()
		{
			if (!IsEmbeddedInAWebControl && CanInvalidate)
				Update();
		}

        private bool CanInvalidate => _updating == 0;

        /// <summary>
        /// Calls nest; only the outermost EndUpdate repaints, and Invalidate(true) includes child
        /// controls.
        /// </summary>
        public void BeginUpdate()
		{
			_updating++;
		}

		public void EndUpdate()
		{
			// An EndUpdate without a matching BeginUpdate is ignored, so the counter never goes
			// negative.
			if (_updating > 0)
			{
				_updating--;

				if (_updating == 0)
					Invalidate(true);
			}
		}

		private void InitPrintingContext(Rectangle clientRect)
		{
			// IsPrinting reports true while this context exists; ResetPrintingContext removes it.
			_printingContext = new PrintingContext(clientRect);
		}

		private void ResetPrintingContext()
		{
			_printingContext = null;
		}

		internal bool IsPrinting()
		{
			return _printingContext != null;
		}
	}
}
