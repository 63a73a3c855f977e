/*
 * Queues repaints for cells, rows, columns and the column header strip, and paints the table: the
 * background (a tiled image that scrolls with the content, or a solid color), then the grid of
 * cells, grid lines, row headers, focus rectangle and scroll bar corner. PaintGrid walks rows from
 * the first one at the vertical offset, and columns left to right or right to left. It stops a
 * loop once it passes the clip bounds, and passes each cell to the DrawTableCell event in
 * owner-draw mode or to its column otherwise. Hit testing turns a client point into content
 * coordinates by removing the header sizes and adding the scroll offsets, and sorts the point into
 * a header, resize edge, row header or cell. EditCell ends any current edit before it installs a
 * new editor control, hooks its events and raises BeginEdit.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;

using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Windows.Forms
{
	public partial class TreeTable : Control, IRowController, ISupportInitialize
	{
		//-------------------------------------------------------------------------------
		#region Invalidate related methods

		public void InvalidateCell(int rowIndex, int columnIndex)
		{
			// Each invalidate method returns at once while CanInvalidate is false, so no repaint
			// region is queued then.
			if (!CanInvalidate)
				return;
			Rectangle cell = GetCellBounds (rowIndex, columnIndex);
			// GetCellBounds trims one pixel from width and height when grid lines are drawn;
			// adding it back also repaints the right and bottom grid lines, e.g. bounds of 79x19
			// become 80x20.
			if (GridLineStyle != GridLineStyle.None) {
				cell.Width  += 1;
				cell.Height += 1;
			}
			Invalidate (cell);
		}

		public void InvalidateColumnHeaders()
		{
			if (!CanInvalidate)
				return;
			// A zero header height means the headers are hidden, so there is nothing to repaint.
			if (VisibleColumnHeaderHeight != 0) {
				Rectangle rect = ClientRectangle;
				// The strip spans the full client width from the top edge down to the header
				// height.
				rect.Height = VisibleColumnHeaderHeight;
				Invalidate (rect);
			}
		}

		public void InvalidateRow(int rowIndex)
		{
			if (!CanInvalidate)
				return;
			Rectangle rowBounds = GetRowBounds (rowIndex);
			// Row bounds span the whole client width at the row's position; clipping to the client
			// area gives an empty rectangle when the row is scrolled out of view, and that case is
			// skipped.
			rowBounds.Intersect (ClientRectangle);
			if (rowBounds.Width != 0 && rowBounds.Height != 0)
				Invalidate (rowBounds);
		}

		public void InvalidateColumn(TableColumn column)
		{
			if (!CanInvalidate)
				return;
			int columnIndex = Columns.IndexOf (column);
			// A column that is not in the collection gives -1 and is ignored.
			if (columnIndex != -1)
				InvalidateColumn (columnIndex);
		}

		public void InvalidateColumn(int columnIndex)
		{
			if (!CanInvalidate)
				return;
			// Column bounds span the full client height, header included, so the header cell is
			// repainted too.
			Rectangle rect = GetColumnBounds (columnIndex);
			rect.Intersect (ClientRectangle);
			if (rect.Width != 0 && rect.Height != 0)
				Invalidate (rect);
		}
		#endregion
		//-------------------------------------------------------------------------------
		#region Drawing

		public System.Drawing.Image ToImage()
		{
			return ToImage(PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// Creates an image of the TreeTable.
		/// </summary>
		/// <returns>A new image.</returns>
		public virtual System.Drawing.Image ToImage(PixelFormat format)
		{
			// Creates the control when it has no handle yet, before the client size is read.
			if (!IsHandleCreated)
				CreateControl();
			Size clientSize = ClientSize;
			// A Bitmap cannot have a zero dimension, so a zero-area client gives null, and callers
			// must handle that.
			if (clientSize.Width == 0 || clientSize.Height == 0)
				return null;

			// The caller owns the returned bitmap and must dispose it.
			Bitmap bitmap = new Bitmap(clientSize.Width, clientSize.Height, format);

			using (Graphics g = Graphics.FromImage(bitmap)) {
				using (PaintEventArgs e = new PaintEventArgs(g, ClientRectangle)) {
					// A Graphics made from an image has no clip of its own, so the clip is set to
					// the client area; PaintGrid reads g.ClipBounds to decide when its row and
					// column loops can stop.
					g.Clip = new Region (e.ClipRectangle);
					// Same order as a normal paint: background first, then content.
					OnPaintBackground (e);
					OnPaint (e);

					// The scroll bars are child controls that OnPaint does not draw, so each
					// visible one is painted into the image at its own location through the
					// wrapper.
					if (_hScrollBar != null) {
						if (GetFlag (FlagHScrollBarVisible)) {
							using (ScrollBarWrapper sb = new ScrollBarWrapper (_hScrollBar))
								sb.Paint (g, _hScrollBar.Location);
						}
					}
					if (_vScrollBar != null) {
						if (GetFlag (FlagVScrollBarVisible)) {
							using (ScrollBarWrapper sb = new ScrollBarWrapper (_vScrollBar))
								sb.Paint (g, _vScrollBar.Location);
						}
					}
				}
			}
			return bitmap;
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			Image backgroundImage = this.BackgroundImage;

			// In high-contrast mode the background image is ignored and the plain background color
			// is used.
			if ((backgroundImage != null) && !SystemInformation.HighContrast) {
				TextureBrush backBrush = new TextureBrush(backgroundImage, WrapMode.Tile);
				try {
					Matrix transformMatrix = backBrush.Transform;
					Rectangle rect = this.DisplayRectangle;

					transformMatrix.Translate(rect.X, rect.Y);
					// The tile origin moves with the scroll offsets modulo the image size, so the
					// wallpaper scrolls with the content; e.g. width 100 and horizontal offset 250
					// shift the tiles by -50 (by +50 in right-to-left).
					transformMatrix.Translate((IsRightToLeft() ? _horizontalOffset % backgroundImage.Width : -_horizontalOffset % backgroundImage.Width),
						-_verticalOffset % backgroundImage.Height);
					backBrush.Transform = transformMatrix;
					pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
				}
				finally {
					backBrush.Dispose();
				}
			}
			else {
				Color backColor = this.BackgroundColor;

				// System colors use shared system brushes that must not be disposed; only a brush
				// created here is disposed in the finally block.
				Brush brush = backColor.IsSystemColor ? SystemBrushes.FromSystemColor (backColor) : (Brush)new SolidBrush(backColor);
				try {
					pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
				}
				finally {
					if (!backColor.IsSystemColor)
						brush.Dispose();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;

			// The grid is painted first, then the corner between the scroll bars; base.OnPaint
			// comes last so Paint handlers draw on top.
			PaintGrid (g);
			PaintRectangleBetweenScrollBars(g);
			// Allows the user to draw the control.
			base.OnPaint (pe);
		}

		Rectangle GetRectangleBetweenScrollBars()
		{
			int w = VScrollBarWidth;
			int h = HScrollBarHeight;
			// The corner exists only when both scroll bars take space; in right-to-left the
			// vertical bar is on the left, so the corner starts at x 0. E.g. a 300x200 client with
			// 17-pixel bars gives (283,183,17,17).
			if (w != 0 && h != 0) {
				Size clientSize = ClientSize;
				if (!IsRightToLeft())
					return new Rectangle (clientSize.Width - w, clientSize.Height - h, w, h);
				else
					return new Rectangle (0, clientSize.Height - h, w, h);
			}
			else
				return Rectangle.Empty;
		}

		/// <summary>
		/// Fills the corner between the vertical and horizontal scroll bars.
		/// </summary>
		/// <param name="g">The target Graphics.</param>
		void PaintRectangleBetweenScrollBars(Graphics g)
		{
			Rectangle r = GetRectangleBetweenScrollBars();
			if (!r.IsEmpty)
				g.FillRectangle(SystemBrushes.Control, r);
		}

		internal static void DrawFocusRectangle(Graphics g, Rectangle focus, Color foreColor, Color backColor)
		{
			// The dot phase follows the parity of X+Y, so dotted borders of neighboring cells stay
			// on one checkerboard.
			bool startPattern = (focus.X + focus.Y) % 2 == 1;
			// DrawRectangle and DrawLine include the right and bottom pixels, so the size is
			// reduced by one to keep the border inside the rectangle.
			focus.Width  -= 1;
			focus.Height -= 1;

			Color altForeColor = Color.Transparent;
			Color altBackColor = Color.Black;
			// On a dark background, a solid black rectangle is drawn first and the dots use the
			// inverse of the background, e.g. (0,0,128) gives dots of (255,255,127); on a light
			// one only black dots are drawn.
			if (backColor.GetBrightness() <= 0.5) {
				altForeColor = altBackColor;
				altBackColor = Color.FromArgb(backColor.A, 255 - backColor.R, 255 - backColor.G, 255 - backColor.B);
			}

			// altForeColor stays Transparent, alpha 0, on light backgrounds, so the solid
			// rectangle is skipped.
			if (altForeColor.A != 0)
				using (Pen pen = new Pen(altForeColor))
					g.DrawRectangle(pen, focus);
			using (Pen pen = new Pen(altBackColor)) {
				pen.DashStyle = DashStyle.Dot;
				if (startPattern)
					pen.DashOffset = 1;
				g.DrawLine(pen, focus.X, focus.Y,      focus.Right, focus.Y);
				g.DrawLine(pen, focus.X, focus.Bottom, focus.Right, focus.Bottom);
				g.DrawLine(pen, focus.X, focus.Y, focus.X, focus.Bottom);
				g.DrawLine(pen, focus.Right, focus.Y, focus.Right, focus.Bottom);
			}
		}

		internal bool IsTableFocused
		{
			get {
				return Focused;
			}
		}
		#endregion
		//-------------------------------------------------------------------------------
		#region Grid related

		internal Pen CreateGridPen(GridLineStyle style)
		{
			// Returns null for None. Solid, and any style without a case, keeps the pen's default
			// solid line. The caller owns the pen and must dispose it.
			if (style != GridLineStyle.None) {
				Pen pen = new Pen(_gridLineColor);
				switch (style) {
					case GridLineStyle.Dash:
						pen.DashStyle = DashStyle.Dash;
						break;
					case GridLineStyle.Dot:
						pen.DashStyle = DashStyle.Dot;
						break;
					case GridLineStyle.DashDot:
						pen.DashStyle = DashStyle.DashDot;
						break;
					case GridLineStyle.DashDotDot:
						pen.DashStyle = DashStyle.DashDotDot;
						break;
				}
				return pen;
			}
			return null;
		}

		protected virtual void OnDrawTableCell(DrawTableCellEventArgs e)
		{
			// The event is raised only when handlers are attached.
			if (DrawTableCell != null)
				DrawTableCell(this, e);
		}

		/// <summary>
		/// Paints the TreeTable.
		/// </summary>
		protected virtual void PaintGrid(Graphics g)
		{
			// With no rows nothing is drawn beyond the background already filled.
			if (RowCount == 0)
				return;
			
			// When printing, the area and both scroll offsets come from the printing context
			// rather than from the control.
			Rectangle rect = IsPrinting() ? _printingContext.ClientRect : ClientRectangle;
			Color   backColor = BackColor;
			Color altBackColor = AlternatingBackColor;
			Color grpBackColor = GroupBackColor;
			Color  foreColor = ForeColor;
			Color  selBackColor = SelectionBackColor;
			Color  selForeColor = SelectionForeColor;
			Color   focusBackColor = SystemColors.Control;
			Color  focusForeColor = SystemColors.ControlText;

			// BackgroundImage is displayed in transparent color so that it gives the appearance that
			// it is part of the TreeTable, not wallpaper
			if (BackgroundImage != null) {
				// A transparent back color lets the background image show through the cells.
				backColor = Color.Transparent;
				altBackColor = backColor;
			}

			// Each brush is disposed in the finally block only when its color is not a system
			// color, matching how it was created here.
			Brush backBrush      = backColor.IsSystemColor      ? SystemBrushes.FromSystemColor(backColor)      : (Brush)new SolidBrush(backColor);
			Brush altBackBrush   = altBackColor.IsSystemColor   ? SystemBrushes.FromSystemColor(altBackColor)   : (Brush)new SolidBrush(altBackColor);
			Brush grpBackBrush   = grpBackColor.IsSystemColor   ? SystemBrushes.FromSystemColor(grpBackColor)   : (Brush)new SolidBrush(grpBackColor);
			Brush foreBrush      = foreColor.IsSystemColor      ? SystemBrushes.FromSystemColor(foreColor)      : (Brush)new SolidBrush(foreColor);
			Brush selBackBrush   = selBackColor.IsSystemColor   ? SystemBrushes.FromSystemColor(selBackColor)   : (Brush)new SolidBrush(selBackColor);
			Brush selForeBrush   = selForeColor.IsSystemColor   ? SystemBrushes.FromSystemColor(selForeColor)   : (Brush)new SolidBrush(selForeColor);
			Brush focusBackBrush = focusBackColor.IsSystemColor ? SystemBrushes.FromSystemColor(focusBackColor) : (Brush)new SolidBrush(focusBackColor);
			Brush focusForeBrush = focusForeColor.IsSystemColor ? SystemBrushes.FromSystemColor(focusForeColor) : (Brush)new SolidBrush(focusForeColor);
			Pen   borderPen = new Pen (ControlPaint.ContrastControlDark);

			Font font = Font;
			Pen   gridPen   = CreateGridPen(GridLineStyle);
			// The dash length is used to phase dashed grid lines with the scroll offset, so dashes
			// move with the content instead of restarting at the viewport edge.
			int dashLength = (gridPen != null ? DrawUtil.GetDashLength(gridPen) : 0);

			try {
				Size rectSize = rect.Size;
				bool rightToLeft = IsRightToLeft();
				bool focused = this.Focused;
				int rowHeaderWidth = VisibleRowHeaderWidth;
				int hOffset = IsPrinting() ? _printingContext.HorizontalOffset : this.HorizontalOffset;
				// xStart is the edge where the first column begins. Left-to-right, that is after
				// the row header minus the offset, e.g. header 20 and offset 50 give -30.
				// Right-to-left, it is the client width minus the header plus the offset, and
				// columns run leftwards from there.
				int xStart = (rightToLeft ? (IsPrinting() ? _printingContext.ClientRect.Width : ClientSize.Width) - rowHeaderWidth + hOffset : rowHeaderWidth - hOffset);
				int yStart = VisibleColumnHeaderHeight;
				int x = xStart;
				int columnsWidth = GetColumnsWidth();
				Rectangle clipBounds = Rectangle.Round(g.ClipBounds);
				int rowCount = RowCount;
				int columnCount = _columns.Count;

				// Horizontal grid lines start at the row header edge and are pulled back by the
				// offset modulo the dash length, e.g. offset 13 and dash 6 start them at 20 - 1 =
				// 19.
				int xStartGridLine = rightToLeft ? Math.Max(0, xStart - columnsWidth) : rowHeaderWidth;
				if (dashLength != 0) {
					if (rightToLeft) {
						if (xStart - columnsWidth < 0)
							xStartGridLine = - ((columnsWidth - xStart) % dashLength);
					}
					else
						xStartGridLine -= hOffset % dashLength;
				}

				// Draw table cells
				Rectangle cellRect;
				cellRect = new Rectangle();
				int voffset = IsPrinting() ? _printingContext.VerticalOffset : this.VerticalOffset;
				// Starts at the row found at the vertical offset; yStart starts below the column
				// headers and grows by each row's height.
				for (int row = RowIndexFromPosition(voffset); row < rowCount; row++) {
					int rowHeight = GetRowHeight(row);
					cellRect.Height = rowHeight;
					cellRect.Y = yStart;

					// Rows that end above the clip top draw nothing but still advance yStart.
					if (yStart + rowHeight >= clipBounds.Top) {
						// Only paint if the cell is contained by the ClipRectangle
						bool isSelected = IsSelected(row) && !IsPrinting();
						// Any row that is not a leaf is painted as a group row.
						bool isGroupRow = !IsLeaf(row);

						for (int col = 0; col < columnCount; col++) {
							TableColumn column = _columns[col];
							int columnWidth = column.Width;
							cellRect.Width = columnWidth;
							cellRect.X = rightToLeft ? x - columnWidth : x;

							// Cells outside the visible clip are skipped, but x still advances
							// past them.
							if (g.IsVisible(cellRect)) {
								Brush cellBackBrush;
								Brush cellForeBrush;
								// The cell being edited in a selected row keeps the normal colors,
								// so only the other cells show the selection.
								if (isSelected && (!this.IsEditing() || EditingRow != row || EditingColumn != col)) {
									cellBackBrush = selBackBrush;
									cellForeBrush = selForeBrush;
								}
								else {
									// The group color is used only when _groupBackColor is set;
									// otherwise odd rows use the alternate color, e.g. row 3 gets
									// altBackBrush.
									if (isGroupRow && !_groupBackColor.IsEmpty)
										cellBackBrush = grpBackBrush;
									else
										cellBackBrush = row % 2 != 0 ? altBackBrush : backBrush;
									cellForeBrush = foreBrush;
								}

								// If OwnerDraw is active, call the events
								if (this._ownerDraw) {
									// A single reused args object is filled for each cell and
									// cleaned after the handler, even when the handler throws; in
									// owner-draw mode the table draws no focus rectangle.
									_ownerDrawArgs.Initialize(g, this, row, col, cellRect, cellBackBrush, cellForeBrush, font, rightToLeft);
									try {
										OnDrawTableCell(_ownerDrawArgs);
									}
									finally {
										_ownerDrawArgs.Clean();
									}
								}
								else {
									// Paint the cell
									column.Paint(g, cellRect, row, cellBackBrush, cellForeBrush, font, rightToLeft);

									// Paint focus rectangle
									if (focused && row == _currentRow && col == _currentCol) {
										// If there's a gridline border, adjust cell rect
										Rectangle focusRect = cellRect;
										// With grid lines, the rectangle shrinks so it stays
										// inside the line; in right-to-left it also shifts one
										// pixel right.
										if (GridLineStyle != GridLineStyle.None) {
											focusRect.Width  -= 1;
											focusRect.Height -= 1;
											if (rightToLeft)
												focusRect.X += 1;
										}

										// The last argument is the color that DrawFocusRectangle
										// tests for brightness and inverts.
										if (isSelected)
											DrawFocusRectangle (g, focusRect, SelectionForeColor, SelectionBackColor);
										else
											DrawFocusRectangle(g, focusRect, BackColor, ForeColor);
									}
								}
							}

							// Once x passes the clip edge, the remaining columns of this row
							// cannot be visible, so the column loop ends.
							if (rightToLeft) {
								x -= columnWidth;
								if (x < clipBounds.X)
									break;
							}
							else {
								x += columnWidth;
								if (x > clipBounds.Right)
									break;
							}
						}

						// Whether vertical gridlines exist or not, draw horizontal gridlines 
						if (gridPen != null) {
							// The horizontal line sits on the last pixel row of each row; in
							// right-to-left it runs from the grid start to the row header's left
							// edge.
							if (rightToLeft)
								g.DrawLine(gridPen, xStartGridLine, yStart + rowHeight - 1, rectSize.Width - rowHeaderWidth, yStart + rowHeight - 1);
							else
								g.DrawLine(gridPen, xStartGridLine, yStart + rowHeight - 1, xStart + columnsWidth - 1, yStart + rowHeight - 1);
						}

						// Paint row header
						if (rowHeaderWidth != 0) {
							Rectangle headerRect;
							if (rightToLeft)
								headerRect = new Rectangle(rectSize.Width - rowHeaderWidth, yStart, rowHeaderWidth, rowHeight);
							else
								headerRect = new Rectangle(0, yStart, rowHeaderWidth, rowHeight);

							g.FillRectangle(focusBackBrush, headerRect);

							if (!FlatMode) {
								VisualStyleElement element = VisualStyleElement.ToolBar.SeparatorVertical.Normal;
								// The themed separator is used only on screen, with System flat
								// style and visual styles available; it is drawn as a 3-pixel
								// strip at the header's bottom.
								if (!IsPrinting() && _flatStyle == FlatStyle.System && Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(element)) {
									VisualStyleRenderer renderer = new VisualStyleRenderer(element);
									renderer.DrawBackground(g, new Rectangle(headerRect.X, headerRect.Bottom - 2, headerRect.Width, 3));
								}
								else {
									// Printing draws a plain rectangle; on screen a raised 3D
									// border is drawn, then two-pixel touch-ups at the top-right
									// and bottom-left corners.
									if (IsPrinting()) {
										g.DrawRectangle(borderPen, headerRect);
									}
									else
										ControlPaint.DrawBorder3D(g, headerRect, Border3DStyle.RaisedInner);
									g.DrawLine(borderPen, new Point(headerRect.Right - 1, headerRect.Top), new Point(headerRect.Right - 1, headerRect.Top - 1));
									g.DrawLine(borderPen, new Point(headerRect.Left, headerRect.Bottom - 1), new Point(headerRect.Left + 1, headerRect.Bottom - 1));
								}
							}

							// The arrow marks the current row and is not printed.
							if (row == CurrentRow && !IsPrinting())
								PaintCurrentRowArrow(g, headerRect, rightToLeft, focusForeBrush);
						}
					}

					yStart += rowHeight;
					x = xStart;

					// Once yStart passes the clip bottom, no later row can be visible.
					if (yStart > clipBounds.Bottom)
						break;
				}

				// Draw vertical gridline.
				if (gridPen != null) {
					x = xStart;
					// Vertical lines run from below the header, pulled back by the dash phase, to
					// where the last painted row ended; e.g. offset 14 and dash 6 start them 2
					// pixels higher.
					cellRect.Y = VisibleColumnHeaderHeight;
					if (dashLength != 0)
						cellRect.Y -= voffset % dashLength;
					cellRect.Height = yStart - cellRect.Y;

					for (int col = 0; col < columnCount; col++) {
						int columnWidth = _columns[col].Width;
						cellRect.Width = columnWidth;

						if (rightToLeft) {
							cellRect.X = x - columnWidth;
							x -= columnWidth;
							if (x < clipBounds.X)
								break;
							// Lines that would fall inside the right-to-left row header area are
							// not drawn.
							if (x <= rectSize.Width - rowHeaderWidth)
								g.DrawLine(gridPen, cellRect.X, cellRect.Top, cellRect.X, cellRect.Bottom - 1);
						}
						else {
							cellRect.X = x;
							x += columnWidth;
							if (x > clipBounds.Right)
								break;
							// Lines for columns scrolled under the left row header are not drawn.
							if (x >= rowHeaderWidth)
								g.DrawLine(gridPen, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom - 1);
						}
					}
				}
			}
			finally {
				// Pens are created here and always disposed; brushes follow the same system-color
				// rule used when they were made.
				if (gridPen != null)
					gridPen.Dispose();
				borderPen.Dispose();

				// Clean brushes
				if (!focusForeColor.IsSystemColor)   focusForeBrush.Dispose();
				if (!focusBackColor.IsSystemColor)   focusBackBrush.Dispose();
				if (!backColor.IsSystemColor)      backBrush.Dispose();
				if (!foreColor.IsSystemColor)      foreBrush.Dispose();
				if (!selBackColor.IsSystemColor)   selBackBrush.Dispose();
				if (!selForeColor.IsSystemColor)   selForeBrush.Dispose();
				if (!altBackColor.IsSystemColor)   altBackBrush.Dispose();
				if (!grpBackColor.IsSystemColor)   grpBackBrush.Dispose();
			}
		}

		private void PaintCurrentRowArrow(Graphics g, Rectangle rowHeaderRect, bool rightToLeft, Brush brush)
		{
			// Headers 2 pixels wide or less get no arrow; outside flat mode, 2 pixels are kept
			// clear for the border.
			if (rowHeaderRect.Width > 2) {
				Region saveClipRegion = g.Clip;
				if (!FlatMode)
					rowHeaderRect.Width -= 2;

				// Clipping to the header keeps the triangle inside it; the previous clip is
				// restored in finally.
				g.IntersectClip(rowHeaderRect);
				try {
					if (rightToLeft) {
						// The triangle is 10 pixels tall, centered on the row, with its tip 5
						// pixels in from the base, pointing away from the header's outer edge.
						g.FillPolygon(brush, new Point[] { 
													new Point(rowHeaderRect.Right - 5, rowHeaderRect.Y + rowHeaderRect.Height / 2 - 5),
													new Point(rowHeaderRect.Right - 10, rowHeaderRect.Y + rowHeaderRect.Height / 2),
													new Point(rowHeaderRect.Right - 5, rowHeaderRect.Y + rowHeaderRect.Height / 2 + 5)
									});
					}
					else {
						g.FillPolygon(brush, new Point[] { 
													new Point(rowHeaderRect.X + 5, rowHeaderRect.Y + rowHeaderRect.Height / 2 - 5),
													new Point(rowHeaderRect.X + 10, rowHeaderRect.Y + rowHeaderRect.Height / 2),
													new Point(rowHeaderRect.X + 5, rowHeaderRect.Y + rowHeaderRect.Height / 2 + 5)
									});
					}
				}
				finally {
					g.Clip = saveClipRegion;
				}
			}
		}
		/// <summary>
		/// Clamps to the nearest row, so a point above the first row gives 0 and a point below the
		/// last row gives RowCount - 1.
		/// </summary>
		internal int ClosestRowFromPosition(int y)
		{
			y -= VisibleColumnHeaderHeight;
			int row = RowIndexFromPosition(y + VerticalOffset);
			if (row < 0)
				return 0;
			if (row >= RowCount)
				return RowCount - 1;
			return row;
		}

		/// <summary>
		/// Unlike ClosestRowFromPosition, returns -1 for a point outside the rows instead of
		/// clamping.
		/// </summary>
		protected int RowFromPosition(int position)
		{
			position -= VisibleColumnHeaderHeight;
			int row = RowIndexFromPosition(position + VerticalOffset);
			if (row < 0)
				return -1;
			if (row >= RowCount)
				return -1;
			return row;
		}

		public Rectangle GetRowBounds(int row)
		{
			// The row spans the full client width at the row's position, whatever the columns'
			// extent.
			return new Rectangle(0, GetRowPosition (row), ClientSize.Width, GetRowHeight(row));
		}

		public Rectangle GetColumnBounds(int column)
		{
			// x sums the widths of the preceding columns; left-to-right, widths 50 and 60, column
			// 1, header 20 and offset 10 give x = 50 + 20 - 10 = 60.
			int x = 0;
			for (int i = 0; i < column; i++)
				x += _columns[i].Width;
			return new Rectangle (IsRightToLeft() ? ClientSize.Width - x + 1 - _columns[column].Width - (VisibleRowHeaderWidth - HorizontalOffset) : x + VisibleRowHeaderWidth - HorizontalOffset, 0, _columns[column].Width, ClientSize.Height);
		}

		public Rectangle GetRowBounds (int fromIndex, int toIndex)
		{
			Rectangle fromRect = GetRowBounds (fromIndex);
			// When toIndex is not after fromIndex, only the first row's bounds come back.
			if (toIndex <= fromIndex)
				return fromRect;
			Rectangle toRect = GetRowBounds (toIndex);
			return Rectangle.Union (fromRect, toRect);
		}

		public Rectangle GetCellBounds(int rowIndex, int columnIndex)
		{
			int x = 0;
			for (int col = 0; col < columnIndex; col++)
				x += _columns[col].Width;

			// Same column arithmetic as GetColumnBounds, mirrored from the client's right edge in
			// right-to-left.
			int xx = IsRightToLeft() ? ClientRectangle.Right - (VisibleRowHeaderWidth - HorizontalOffset) - x - _columns[columnIndex].Width : x + VisibleRowHeaderWidth - HorizontalOffset;
			int yy = GetRowPosition (rowIndex);
			Rectangle r = new Rectangle (xx, yy, _columns[columnIndex].Width, GetRowHeight(rowIndex));
			// The one-pixel trim leaves the grid line outside the cell; InvalidateCell adds it
			// back.
			if (GridLineStyle != GridLineStyle.None) {
				r.Height --;
				r.Width --;
			}
			return r;
		}
		#endregion
		//-------------------------------------------------------------------------------
		#region HitTest

		private Rectangle HeaderBounds
		{
			get {
				// The header strip covers only the columns' scrolled width, starting after the row
				// header, or ending before it in right-to-left.
				if (!IsRightToLeft())
					return new Rectangle (VisibleRowHeaderWidth, 0, GetColumnsWidth() - HorizontalOffset, VisibleColumnHeaderHeight);
				else
					return new Rectangle (ClientSize.Width - VisibleRowHeaderWidth - GetColumnsWidth() + HorizontalOffset, 0, GetColumnsWidth() - HorizontalOffset, VisibleColumnHeaderHeight);
			}
		}

		private bool HitTestResizeRow(Point p, out int rowIndex)
		{
			rowIndex = -1;

			int mouseY = p.Y;

			// The point is moved into content coordinates by removing the header height and adding
			// the vertical offset.
			int row = RowIndexFromPosition(mouseY + VerticalOffset - VisibleColumnHeaderHeight);
			if (row < 0)
				return false;
			if (row >= RowCount)
				return false;

			int yRow = GetRowPosition(row);
			// Within 2 pixels below a row's top edge, the previous row is resized, e.g. a row at y
			// 40 with height 20 and mouse at 41 gives the row above; row 0's top edge never
			// counts.
			if (row > 0 && mouseY - yRow <= 2) {
				rowIndex = row - 1;
				return true;
			}
			// Within 2 pixels above the bottom edge, this row is resized, e.g. mouse at 58 for the
			// same row.
			if (yRow + GetRowHeight(row) - mouseY <= 2) {
				rowIndex = row;
				return true;
			}
			return false;
		}

		public int ColumnFromPoint(int x)
		{
			bool rightToLeft = IsRightToLeft();
			int cx;
			TableColumnCollection columns;
			int colCount;

			// Right-to-left, columns are measured from the client's right edge minus the row
			// header; left-to-right, points over the row header give -1.
			if (rightToLeft) {
				Size clientSize = ClientSize;
				if (x > clientSize.Width)
					return -1;
				x -= HorizontalOffset;
				cx = clientSize.Width - VisibleRowHeaderWidth;
			}
			else {
				x -= VisibleRowHeaderWidth;
				if (x < 0)
					return -1;
				x += HorizontalOffset;
				cx = 0;
			}
			columns = Columns;

			colCount = Columns.Count;
			// Returns the first column whose trailing edge lies beyond x, e.g. widths 50 and 60,
			// header 20, offset 0, x 90 give content x 70 and column 1; past the last column gives
			// -1.
			for (int i = 0; i < colCount; ++i) {
				if (rightToLeft)
					cx -= columns[i].Width;
				else
					cx += columns[i].Width;
				if (rightToLeft) {
					if (x > cx)
						return i;
				}
				else {
					if (x < cx)
						return i;
				}
			}
			return -1;
		}

		private bool HitTestResizeColumn(Point p, out int col)
		{
			col = -1;
			// Without visible column headers there is nothing to grab for a resize.
			if (VisibleColumnHeaderHeight == 0)
				return false;

			bool rightToLeft = IsRightToLeft();
			int cx;
			int mouseX = p.X;

			// Translate x coordinate of the point
			TableColumnCollection columns;
			int colCount;

			if (rightToLeft) {
				Size clientSize = ClientSize;
				if (mouseX > clientSize.Width)
					return false;
				mouseX -= HorizontalOffset;
				cx = clientSize.Width - VisibleRowHeaderWidth;
			}
			else {
				mouseX -= VisibleRowHeaderWidth;
				if (mouseX < 0)
					return false;
				mouseX += HorizontalOffset;
				cx = 0;
			}
			columns = Columns;

			colCount = Columns.Count;
			for (int i = 0; i < colCount; ++i) {
				if (rightToLeft)
					cx -= columns[i].Width;
				else
					cx += columns[i].Width;
				col = i;

				// A hit means within 2 pixels of a column's trailing edge; col then names the
				// column to its left or right in reading order.
				if (Math.Abs(mouseX - cx) <= 2)
					return true;
			}
			return false;
		}

		private bool HitTestRowHeaders(Point p)
		{
			if (VisibleRowHeaderWidth == 0)
				return false;

			if (!ClientRectangle.Contains(p))
				return false;

			// The row header strip starts below the column headers.
			if (p.Y <= VisibleColumnHeaderHeight)
				return false;
			if (IsRightToLeft()) {
				if (p.X <= ClientSize.Width - VisibleRowHeaderWidth)
					return false;
			}
			else {
				if (p.X >= VisibleRowHeaderWidth)
					return false;
			}

			return true;
		}

		public HitTestInfo HitTest(Point point)
		{
			// default gives a struct, so row and column keep default values unless set; callers
			// should check type first.
			HitTestInfo info = default(HitTestInfo);
			info.type = HitTestType.None;

			// The column header area is tested first and takes precedence over row headers and
			// cells.
			if (ColumnHeadersVisible) {
				if (HeaderBounds.Contains (point)) {
					int col;
					if (HitTestResizeColumn (point, out col))
						info.type = HitTestType.ColumnResize;
					else {
						info.type = HitTestType.ColumnHeader;
						// ColumnFromPoint can give -1 when the point is past the last column.
						col = ColumnFromPoint (point.X);
					}
					info.column = col;
					return info;
				}
			}
			if (HitTestRowHeaders(point)) {
				int row = -1;
				// A resize edge in the row header wins over a plain row header hit.
				if (HitTestResizeRow(point, out row))
					info.type = HitTestType.RowResize;
				else {
					row = RowFromPosition(point.Y);
					// The type stays None when the point is below the last row, but row still
					// holds -1.
					if (row != -1)
						info.type = HitTestType.RowHeader;
				}
				info.row = row;
			}
			else {
				// A Cell hit needs both a column and a row; otherwise the type stays None.
				int col = ColumnFromPoint(point.X);
				if (col != -1) {
					int row = RowFromPosition(point.Y);
					if (row != -1) {
						info.type = HitTestType.Cell;
						info.row = row;
						info.column = col;
					}
				}
			}
			return info;
		}
		#endregion
		//-------------------------------------------------------------------------------
		#region Events

        [Category("Behavior"), Description("Event fired to create a new row.")]
        public event EventHandler QueryNewRow
        {
            add
            {
                Events.AddHandler(EventQueryNewRow, value);
            }
            remove
            {
                Events.RemoveHandler(EventQueryNewRow, value); 
            }
        }

        protected virtual void OnQueryNewRow(EventArgs args)
        {
            FireEvent(EventQueryNewRow, args);
        }
		#endregion
		//-------------------------------------------------------------------------------
		#region Editing

		/// <summary>
		/// Indicates whether the current cell and selection should be moved after validating a cell being edited.
		/// </summary>
		[Description("Indicates whether the current cell and selection should be moved after validating a cell being edited.")]
		[DefaultValue(true), Localizable(true), Category("Behavior")]
		public bool EditingNavigation
		{
			get { return _editingNavigation;}
			set
			{
				// The change event is raised only when the value actually changes.
				if (_editingNavigation != value) {
					_editingNavigation = value;
					OnEditingNavigationChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Property Changed"), Description("Occurs when the EditingNavigation property is changed on the control.")]
		public event EventHandler EditingNavigationChanged
		{
			add { this.Events.AddHandler(EventEditingNavigationChanged, value); }
			remove { this.Events.RemoveHandler(EventEditingNavigationChanged, value); }
		}

		protected virtual void OnEditingNavigationChanged(EventArgs args)
		{
			FireEvent(EventEditingNavigationChanged, args);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int EditingColumn
		{
			get { return _editingColumn; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int EditingRow
		{
			get { return _editingRow; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object EditingValue
		{
			get {
				// No editor means no edit in progress, so the value is null.
				if (_cellEditor == null)
					return null;
				return _cellEditor.Value;
			}
		}

		private void SetEditingCell (int row, int col)
		{
			_editingRow = row;
			_editingColumn = col;
		}

		ITreeTableCellEditor CellEditor
		{
			get { return _cellEditor; }
			set { _cellEditor = value; }
		}

		public bool IsEditing()
		{
			// The presence of a cell editor alone defines whether a cell is being edited.
			return _cellEditor != null;
		}

		public bool EditCell(int row, int col)
		{
			return EditCell(row, col, (EventArgs)null);
		}

		[Category("Behavior"), Description("Occurs when the table starts editing a cell.")]
		public event EventHandler BeginEdit
		{
			add {
				Events.AddHandler(EventBeginEdit, value);
			}
			remove {
				Events.RemoveHandler(EventBeginEdit, value);
			}
		}

		protected virtual void OnBeginEdit(EventArgs args)
		{
			FireEvent(EventBeginEdit, args);
		}

		[Category("Behavior"), Description("Occurs when the table stops editing a cell.")]
		public event EventHandler EndEdit
		{
			add {
				Events.AddHandler(EventEndEdit, value);
			}
			remove {
				Events.RemoveHandler(EventEndEdit, value);
			}
		}

		protected virtual void OnEndEdit(EventArgs args)
		{
			FireEvent(EventEndEdit, args);
		}


		private bool EditCell(int row, int column, EventArgs e)
		{
			// Any current edit is stopped before the indices are checked, so a failed call still
			// ends the previous edit.
			StopTreeEditTimer();

			StopEditing();
			
			if (row < 0 || row >= RowCount || column < 0 || column >= Columns.Count)
				return false;

			ITreeTableCellEditor editor = GetCellEditor(row, column);
			if (editor == null)
				return false;

			// _editorComp is overwritten even when null, and a null result aborts before anything
			// is added.
			_editorComp = PrepareEditor(editor, row, column);
			if (_editorComp == null)
				return false;
			
			// The cell is scrolled into view and the editing cell is recorded before the editor is
			// placed and the cell repainted.
			EnsureVisible (row, column);
			Controls.Add (_editorComp);
			SetEditingCell (row, column);
			PlaceEditControl();
			InvalidateCell(row, column);
			CellEditor = editor;
			// Handlers are hooked only after CellEditor is set, so IsEditing is already true when
			// they run.
			editor.EditingStopped += new EventHandler(this.OnEditingStopped);
			editor.EditingValidated += new EventHandler (this.OnEditingValidated);
			_editorComp.Leave += new EventHandler(this.OnLeaveEditing);
			// Focus is given only when the control can take it; BeginEdit is raised last, once the
			// editor is fully in place.
			if (_editorComp.CanFocus)
				_editorComp.Focus();
		
			OnBeginEdit (EventArgs.Empty);
			return true;
		}
		#endregion
	}
}
