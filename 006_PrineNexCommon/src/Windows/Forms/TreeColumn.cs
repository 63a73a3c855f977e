using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using PrineNex.Common.Controls;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Internal.Expressions;
using PrineNex.Common.Resources;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Controls.Gantt;

namespace PrineNex.Common.Windows.Forms
{
	[ToolboxItem(false)]
	public class TreeColumn: TableColumn
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the TreeColumn class.
		/// </summary>
		/// <remarks>
		/// A default constructor is required for all subclasses of <see cref="TableColumn"/>
		/// used for a custom column type.
		/// </remarks>
		public TreeColumn()
		{
		}

		/// <summary>
		/// Initializes a new instance of the TreeColumn class with
		/// the specified header title and data member name.
		/// </summary>
		/// <param name="headerText">The text to display in the column's header portion</param>
		/// <param name="mappingName">The property or list of properties to bind to</param>
		public TreeColumn(string headerText, string mappingName) : base(headerText, mappingName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the TableColumn class with the
		/// specified header title and <see cref="PropertyDescriptor"/>.
		/// </summary>
		/// <param name="prop">The <see cref="PropertyDescriptor"/> for the <see cref="PropertyInfo"/> to bind to.</param>
		public TreeColumn(PropertyDescriptor prop) : base(prop)
		{
		}

		#endregion

        /// <summary>
        /// Gets or sets the node image member.
        /// </summary>
        /// <value>
        /// The node image member.
        /// </value>
        public string NodeImageMember { get; set; }


        #region Public Properties

        /// <summary>
        /// Gets or sets the indent.
        /// </summary>
        /// <exception cref="T:System.ArgumentOutOfRangeException">Value must be a positive integer. </exception>
        /// <value>
        /// The indent.
        /// </value>
		[Category("Appearance")]
		[DefaultValue(defaultIndentValue)]
		[Browsable(true)]
		[Description("The distance in pixels to indent each of the child tree levels.")]
		public int Indent
		{
			get
			{
				return _indent;
			}
			set
			{
				// Zero is accepted, which draws every depth at the same offset. Only negative
				// values are rejected.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value must be a positive integer");
				}
				// ColumnChanged and the change event fire only on a real change, so setting the
				// same value again causes no relayout.
				if (value != _indent)
				{
					_indent = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
					OnIndentChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the Indent property is changed on the control.
		/// </summary>
		[Category("Property Changed"), Description("Occurs when the Indent property is changed on the control.")]
		public event EventHandler IndentChanged
		{
			add
			{
				Events.AddHandler(EventIndent, value);
			}
			remove
			{
				Events.RemoveHandler(EventIndent, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:IndentChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnIndentChanged(EventArgs e)
		{
			FireEvent(EventIndent, e);
		}

        /// <summary>
        /// Gets or sets a value indicating whether [show plus minus].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show plus minus]; otherwise, <c>false</c>.
        /// </value>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Browsable(true)]
		[Description("Indicates whether plus-sign (+) and minus-sign (-) buttons are displayed.")]
		public bool ShowPlusMinus
		{
			get
			{
				return _showPlusMinus;
			}
			set
			{
				if (value != _showPlusMinus)
				{
					_showPlusMinus = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
					OnShowPlusMinusChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the ShowPlusMinus property is changed on the control.
		/// </summary>
		[Category("Property Changed"), Description("Occurs when the ShowPlusMinus property is changed on the control.")]
		public event EventHandler ShowPlusMinusChanged
		{
			add
			{
				Events.AddHandler(EventShowPlusMinus, value);
			}
			remove
			{
				Events.RemoveHandler(EventShowPlusMinus, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ShowPlusMinusChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnShowPlusMinusChanged(EventArgs e)
		{
			FireEvent(EventShowPlusMinus, e);
		}

        /// <summary>
        /// Gets or sets the line style.
        /// </summary>
        /// <value>
        /// The line style.
        /// </value>
		[Category("Appearance")]
		[DefaultValue(GridLineStyle.None)]
		[Localizable(true)]
		[Description("The style of lines linking parent and child nodes.")]
		public GridLineStyle LineStyle
		{
			get
			{
				return _lineStyle;
			}
			set
			{
				if (value != _lineStyle)
				{
					_lineStyle = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
					OnLineStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the LineStyle property is changed on the control.
		/// </summary>
		[Category("Property Changed"), Description("Occurs when the LineStyle property is changed on the control.")]
		public event EventHandler LineStyleChanged
		{
			add
			{
				Events.AddHandler(EventLineStyle, value);
			}
			remove
			{
				Events.RemoveHandler(EventLineStyle, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:LineStyleChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnLineStyleChanged(EventArgs e)
		{
			FireEvent(EventLineStyle, e);
		}

        /// <summary>
        /// Gets or sets a value indicating whether [use bold font for parent].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use bold font for parent]; otherwise, <c>false</c>.
        /// </value>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Browsable(true)]
		[Description("Indicates whether parent nodes are displayed using a bold font.")]
		public bool UseBoldFontForParent
		{
			get
			{
				return _useBoldFontForParent;
			}
			set
			{
				if (value != _useBoldFontForParent)
				{
					_useBoldFontForParent = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
					OnUseBoldFontForParentChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the UseBoldFontForParent property is changed on the control.
		/// </summary>
		[Category("Property Changed"), Description("Occurs when the UseBoldFontForParent property is changed on the control.")]
		public event EventHandler UseBoldFontForParentChanged
		{
			add
			{
				Events.AddHandler(EventUseBoldFontForParent, value);
			}
			remove
			{
				Events.RemoveHandler(EventUseBoldFontForParent, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:UseBoldFontForParentChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnUseBoldFontForParentChanged(EventArgs e)
		{
			FireEvent(EventUseBoldFontForParent, e);
		}

		/// <summary>
		/// Determines if the specified row can be edited by the user. By default, represents the <see cref="TableColumn.ReadOnly"/> property.
		/// </summary>
		/// <param name="rowIndex">The to check.</param>
		/// <returns>
		/// <c>true</c> if the row is editable; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsRowEditable(int rowIndex)
		{
			// Rows that are not activities, read-only rows, project summaries and publications are
			// never editable, whatever the column's own ReadOnly setting says.
			IGanttActivity activity = Table.GetValueAt(rowIndex) as IGanttActivity;

			if (activity == null || activity.ReadOnly || 
				activity.IsProjectSummary || activity.IsPublication)
			{
				return false;
			}
			
			return base.IsRowEditable(rowIndex);
		}

		#endregion

		#region Public Images

		/// <summary>
		/// Gets or sets the collapsed image.
		/// </summary>
		/// <value>
		/// The collapsed image.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image CollapsedImage
		{
			get
			{
				return _collapsedImage;
			}
			set
			{
				if (object.ReferenceEquals(_collapsedImage, value) == false)
				{
					_collapsedImage = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the expanded image.
		/// </summary>
		/// <value>
		/// The expanded image.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image ExpandedImage
		{
			get
			{
				return _expandedImage;
			}
			set
			{
				if (object.ReferenceEquals(_expandedImage, value) == false)
				{
					_expandedImage = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the collapsed button image.
		/// </summary>
		/// <value>
		/// The collapsed button image.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image CollapsedButtonImage
        {
            get
            {
                // The default button image is loaded lazily from the icon cache on first read.
                // Assigning null makes the next read load the default again.
                if (_collapsedButtonImage == null)
                {
					_collapsedButtonImage = GetIconFromCache("TREECOLUMN_COLLAPSED_ICON");
                }

                return _collapsedButtonImage;
            }
            set
            {
                if (object.ReferenceEquals(_collapsedButtonImage, value) == false)
                {
                    _collapsedButtonImage = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }

            }
        }

		/// <summary>
		/// Gets or sets the expanded button image.
		/// </summary>
		/// <value>
		/// The expanded button image.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image ExpandedButtonImage
        {
            get
            {
                if (_expandedButtonImage == null)
                {
					_expandedButtonImage = GetIconFromCache("TREECOLUMN_EXPANDED_ICON");
                }

                return _expandedButtonImage;
            }
            set
            {
                if (object.ReferenceEquals(_expandedButtonImage, value) == false)
                {
                    _expandedButtonImage = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }

            }

        }

		/// <summary>
		/// Gets or sets the leaf image.
		/// </summary>
		/// <value>
		/// The leaf image.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image LeafImage
		{
			get
			{
				return _leafImage;
			}
			set
			{
				if (object.ReferenceEquals(_leafImage, value) == false)
				{
					_leafImage = value;
					if (Table != null)
					{
						Table.ColumnChanged(this, false);
					}
				}
			}
		}
		#endregion

		#region Other Methods
		#region Length Calculations

		/// <summary>
		/// Calculates and returns the preferred height of the specified column header and row.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> object.</param>
		/// <param name="row">The row index.</param>
		/// <returns></returns>
		internal protected override int GetPreferredHeight(Graphics g, int row)
		{
			string s = GetTextValue(row);
			// Extra height is measured only for wrapped, non-empty text that is wider than the
			// column. Every other row keeps the table's default height.
			if (WordWrapping == false || string.IsNullOrEmpty(s) || Width >= GetPreferredWidth(g, row))
			{
                return Table.DefaultRowHeight;
			}

			object obj = Table.GetValueAt(row);
			bool parent = (TreeModelView.IsLeaf(obj) == false);
			
			int textWidth = Width;
			Image img = GetImage(row);
			Size textSize;

			if (img != null)
			{
				// The image width is scaled by the width factor, while the image is drawn at its
				// own size. At a factor of 1.25, a 16-pixel image reserves 20 + 2 pixels.
				int imageWidth = Convert.ToInt32(Math.Round(img.Width * ControlHelper.ScaleFactorWidth));
				textWidth -= imageWidth + 2;
			}

			// The button slot is reserved whenever buttons or lines are shown, even on leaf rows,
			// so text lines up across siblings. With a 9-pixel button the slot is 9 + 2 + 3 = 14.
			int expandButtonWidth = ShowPlusMinus || LineStyle != GridLineStyle.None ? _expandButtonSize + 2 + 3 : 0;
			int indentOffset = GetIndentOffset(row);
			// Example: depth 2 with indent 8, margin 4 and a 14-pixel slot removes 16 + 4 + 14 =
			// 34 pixels from the width available for wrapping.
			textWidth -= indentOffset + _leftmargin + expandButtonWidth;
			
			Font font = GetFont(parent && UseBoldFontForParent);
			if (Table.UseCompatibleTextRendering)
			{
				// The reason why this should be rounded to int Size is that then this value equals
				// the value returned by Graphics.MeasureString(). With this, and not doing other
				// assumptions, we can be sure that the paint method of the text has enough room.
				textSize = Size.Round(g.MeasureString(s, font, textWidth, StringFormat));
			}
			else
			{
				textSize = TextRenderer.MeasureText(g, s, font, new Size(textWidth, int.MaxValue), GetTextFormatFlags(Table.RightToLeft == RightToLeft.Yes));
			}

            // Adds the table's vertical margin on both sides plus 2 pixels.
            return textSize.Height + 2 * TreeTable.ymargin + 2;
		}

		/// <summary>
		/// Calculates and returns the preferred width of the specified column header and row.
		/// </summary>
		/// <param name="g">The graphics context used to measure strings.</param>
		/// <param name="row">The row index.</param>
		/// <returns></returns>
		internal protected override int GetPreferredWidth(Graphics g, int row)
		{
			object obj = Table.GetValueAt(row);
			bool parent = (TreeModelView.IsLeaf(obj) == false);
			Size sz;
			Font font = GetFont(parent && UseBoldFontForParent);
            if (Table.UseCompatibleTextRendering)
            {
                // Width is rounded up here, while height is rounded to nearest in
                // GetPreferredHeight. This keeps the width comparison there from forcing wrapping
                // by a fraction of a pixel.
                sz = Size.Ceiling(g.MeasureString(GetTextValue(row), font, Int32.MaxValue, StringFormat));
            }
            else
            {
                sz = TextRenderer.MeasureText(g, GetTextValue(row), font, new Size(int.MaxValue, int.MaxValue), GetTextFormatFlags(Table.RightToLeft == RightToLeft.Yes));
            }

			Image img = GetImage(row);
			if (img != null)
			{
                int imageWidth = Convert.ToInt32(Math.Round(img.Width * ControlHelper.ScaleFactorWidth));
				sz.Width += imageWidth + 2;
			}

			int expandButtonWidth = ShowPlusMinus || LineStyle != GridLineStyle.None ? _expandButtonSize + 2 + 3 : 0;
			int indentOffset = GetIndentOffset(row);
            // The same layout pieces as in GetPreferredHeight, but added instead of subtracted, so
            // both methods agree on where the text starts.
            sz.Width += indentOffset + _leftmargin + expandButtonWidth;

			return sz.Width + 2 * TreeTable.xmargin;
		}

        /// <summary>
        /// Returns a string that represents the value of the TreeColumn.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <returns></returns>
		internal protected override string GetTextValue(int rowIndex)
		{
			object obj = Table.GetValueAt(rowIndex);
			
			// Rows that are not in the tree model are shown through their own ToString rather than
			// the bound member.
			if (TreeModel.Contains(obj))
			{
				return base.GetTextValue(rowIndex);
			}
			
			return obj.ToString();
		}
		#endregion
		#region Painting
		internal virtual int GetIndentOffset(int rowIndex)
		{
			object obj = Table.GetValueAt(rowIndex);
			
			if (obj == null)
			{
				return 0;
			}

			// Example: depth 3 with an indent of 8 gives an offset of 24 pixels. A null row is
			// treated as the root level.
			return TreeModelUtil.GetDepth(TreeModelView, obj) * _indent;
		}

		internal protected override void Paint(Graphics g, Rectangle bounds, int rowNum, Brush background, Brush foreground, Font font, bool isRightToLeft)
		{
			if (background != null)
			{
				g.FillRectangle(background, bounds);
			}

			if (font == null)
			{
				return;
			}

			object obj = Table.GetValueAt(rowNum);
			
			if (obj == null)
			{
				return;
			}

			// Here the leaf test goes through Table, while the measuring code uses TreeModelView.
			bool parent = (Table.IsLeaf(obj) == false);
			font = GetFont(font, parent && UseBoldFontForParent);
			
			int indentOffset = GetIndentOffset(rowNum);
			string text = GetTextValue(rowNum);
            int textHeight = 0;

            // set the vertical text alignment for the current row with respect to the text height
            if (VerticalTextAlignment != StringAlignment.Near)
            {
                // For Near alignment the height is not needed, so the costly measurement is
                // skipped.
                textHeight = GetPreferredHeight(g, rowNum);
            }

            int y;
			switch (VerticalTextAlignment)
			{
				case StringAlignment.Near:
					y = bounds.Y;
					break;
				case StringAlignment.Center:
					y = bounds.Y + (bounds.Height - textHeight) / 2;
					break;
				case StringAlignment.Far:
                    y = bounds.Y + bounds.Height - textHeight;
					break;
				default:
					throw new Exception();
			}
			
			// Centres the button on the first text line. Example: a font height of 15 and a
			// 9-pixel button give 2 + 7 - 4 = 5 pixels below the alignment top.
			y += 2 + GetFontHeight(font) / 2 - _expandButtonSize / 2;

            // left margin
            int x = isRightToLeft ? bounds.Right - indentOffset - _leftmargin : bounds.X + indentOffset + _leftmargin;

            // Drawing is clipped to the cell. The old clip is restored in the finally block so
            // later cells are not clipped to this one.
            Region oldClip = g.Clip;
			g.IntersectClip(bounds);
			try
			{
				Pen pen = Table.CreateGridPen(LineStyle);
				
				// Here the slot depends on a pen actually being created, whereas measurement uses
				// LineStyle.
				int expandButtonWidth = ShowPlusMinus || pen != null ? _expandButtonSize + 2 + 3 : 0;

                // The distance from the cell's leading edge to where the image or text starts. It
                // is direction-neutral and is used for both layouts.
                int indentTotalOffset = isRightToLeft ? bounds.Right - (x - expandButtonWidth) : x + expandButtonWidth - bounds.X;

                // draw the lines
				if (pen != null)
				{
					try
					{
						// Draw lines between levels
						// Start at child level
						object parentNode = Table.GetParent(obj);

						// Only the very first root node starts its vertical line at the button
						// centre. Every other row starts it at the cell top, joining the row
						// above.
						bool top = (TreeModelUtil.GetFirstChild(TreeModelView, null) == obj);
						// The last child of its parent ends its vertical line at the button
						// centre, which produces the "└" shape.
						bool bottom = (TreeModelUtil.GetLastChild(TreeModelView, parentNode) == obj);
						int dashLength = DrawUtil.GetDashLength(pen);
						
						int expandButtonCenterDistance = y + _expandButtonSize / 2;
						int y1 = bounds.Top;
						// x1 is the horizontal centre of the expand button, mirrored for
						// right-to-left.
						int x1 = x + (isRightToLeft ? -(_expandButtonSize / 2) : _expandButtonSize / 2);
						
						if (dashLength != 0)
						{
							// Align to decrease flicker during scrolling
							int yOffset = Table.VerticalOffset;
							// Snaps the line start to the dash grid in scrolled coordinates, so
							// dashes join between rows and stay still while scrolling. Example:
							// top 20, offset 7, dash 4 gives (27 % 4) = 3, so the line starts at
							// 17.
							y1 -= (y1 + yOffset) % dashLength;
							
							// Forces the horizontal line onto an even scrolled row for the same
							// steady dash pattern.
							if ((expandButtonCenterDistance + yOffset) % 2 != 0)
							{
								expandButtonCenterDistance--;
							}
						}

						// vertical lines from child level
						g.DrawLine(pen, 
							x1, 
							top ? expandButtonCenterDistance : y1, 
							x1, 
							bottom ? expandButtonCenterDistance : bounds.Bottom);
                        // horizontal lines
						g.DrawLine(pen, 
							x1, 
							expandButtonCenterDistance,
							isRightToLeft ? bounds.Right - indentTotalOffset : bounds.X + indentTotalOffset,
							expandButtonCenterDistance);
                        

                        // vertical lines from parent level closer to root
						if (parentNode != null)
						{
							// Walks up the ancestors one indent level at a time. A pass-through
							// line is drawn only when that ancestor still has later siblings below
							// it.
							while (parentNode != null)
							{
								x1 -= isRightToLeft ? -_indent : _indent;
								object gp = Table.GetParent(parentNode);
								if (TreeModelUtil.GetLastChild(TreeModelView, gp) != parentNode)
								{
									g.DrawLine(pen, x1, y1, x1, bounds.Bottom);
								}
								
								parentNode = gp;
							}
						}
					}
					finally
					{
						// The pen comes from CreateGridPen for this paint call and is disposed
						// here on every path.
						pen.Dispose();
					}
				}

				// draw the expand button
				if (parent && ShowPlusMinus)
				{
					int buttonX = x;
					
					if (isRightToLeft)
					{
						buttonX -= _expandButtonSize;
					}
					
					// Without a foreground brush the button receives a null pen. The default
					// PaintButton draws images and does not use the pen.
					Pen buttonPen = foreground != null ? new Pen(foreground) : null;
					try
					{
						PaintButton(g, background, buttonPen, buttonX, y, _expandButtonSize, _expandButtonSize, Table.IsRowExpanded(obj));

					}
					finally
					{
						if (buttonPen != null)
						{
							buttonPen.Dispose();
						}
					}
				}

				// The image sits right after the button slot. The text start then moves past it by
				// the image width plus a scaled 2-pixel gap.
				Image img = GetImage(rowNum);
				if (img != null)
				{
					// draw the image
					int imgWidth = Convert.ToInt32(Math.Round(img.Width * ControlHelper.ScaleFactorWidth));
					int imgHeight = Convert.ToInt32(Math.Round(img.Height * ControlHelper.ScaleFactorWidth));
					int imgY;
					switch (VerticalTextAlignment)
					{
						case StringAlignment.Near:
							imgY = bounds.Y;
							break;
						case StringAlignment.Center:
							// Math.Max keeps a tall image from starting above the cell top. It is
							// clipped at the bottom instead.
							imgY = Math.Max(bounds.Y, bounds.Y + (bounds.Height - imgHeight) / 2);
							break;
						case StringAlignment.Far:
							imgY = bounds.Bottom - imgHeight;
							break;
						default:
							throw new Exception();
					}

					if (!isRightToLeft)
					{
						g.DrawImage(img, bounds.X + indentTotalOffset, imgY);
					}
					else
					{
						g.DrawImage(img, bounds.Right - indentTotalOffset - imgWidth, imgY);
					}

					indentTotalOffset += imgWidth + Convert.ToInt32(Math.Round(2 * ControlHelper.ScaleFactorWidth));
				}
				
				Rectangle r = bounds;

				// Text is drawn only when some width is left after the indent, button and image.
				// Without a foreground brush no text is drawn at all.
				if (foreground != null && r.Width > indentTotalOffset)
				{
					// In right-to-left layout, X stays put and only the width shrinks, because the
					// text is anchored to the right edge.
					if (!isRightToLeft)
					{
						r.X += indentTotalOffset;
					}

					r.Width -= indentTotalOffset;

					// Nudges Near text down, or Far text up, by a scaled 2 pixels, matching the
					// 2-pixel offset used when placing the button.
					if (VerticalTextAlignment == StringAlignment.Near)
					{
                        r.Y += Convert.ToInt32(Math.Round(2 * ControlHelper.ScaleFactorHeight));
					}
					else if (VerticalTextAlignment == StringAlignment.Far)
					{
                        r.Y -= Convert.ToInt32(Math.Round(2 * ControlHelper.ScaleFactorHeight));
					}

				    if (Table.UseCompatibleTextRendering)
				    {
				        // The shared StringFormat is cloned so that the per-call flags below do
				        // not stick to the column.
				        using (StringFormat stringFormat = (StringFormat) this.StringFormat.Clone())
				        {
				            // LineLimit, which shows only whole lines, is applied only when the
				            // row is at least the default height.
				            if (WordWrapping && r.Height >= Table.DefaultRowHeight)
				            {
				                stringFormat.FormatFlags |= StringFormatFlags.LineLimit;
				            }

				            if (isRightToLeft)
				            {
				                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				            }

				            // Make sure text fits in header bounds
				            g.DrawString(text, font, foreground, r, stringFormat);
				        }
				    }
				    else
				    {
				        // TextRenderer needs a single colour, so with any non-solid brush this
				        // path draws no text.
				        if (foreground is SolidBrush)
				        {
				            TextRenderer.DrawText(g, text, font, r, ((SolidBrush) foreground).Color, GetTextFormatFlags(isRightToLeft));
				        }
				    }
				}
			}
			finally
			{
				g.Clip = oldClip;
			}
		}

		/// <summary>
		/// Paints the button.
		/// </summary>
		/// <param name="g">The g.</param>
		/// <param name="background">The background.</param>
		/// <param name="foreground">The foreground.</param>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="w">The w.</param>
		/// <param name="h">The h.</param>
		/// <param name="expanded">if set to <c>true</c> [expanded].</param>
		protected virtual void PaintButton(Graphics g, Brush background, Pen foreground, int x, int y, int w, int h, bool expanded)
		{
		    Image img = expanded ? ExpandedButtonImage : CollapsedButtonImage;
			g.DrawImage(img, new Rectangle(x, y, w, h));
		}

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <returns></returns>
		protected virtual Image GetImage(int row)
		{
            // A non-empty NodeImageMember, read by reflection from the row object, takes priority
            // over the leaf, expanded and collapsed images. A missing property or a non-Image
            // value falls through to those.
            if (!string.IsNullOrEmpty(NodeImageMember))
            {
                object value = Table.GetValueAt(row);
                if (value != null)
                {
                    PropertyInfo node = value.GetType().GetProperty(NodeImageMember);
                    if (node != null)
                    {
                        Image img = node.GetValue(value, null) as Image;
                        if (img != null)
                            return img;
                    }
                }
            }

            if (ExpandedImage == null && CollapsedImage == null && LeafImage == null)
            {
                return null;
            }

            TreeTable table = Table;
            object obj = table.GetValueAt(row);
            
            if (TreeModelView.IsLeaf(obj))
            {
                return LeafImage;
            }
            
            // A parent with no visible children shows the collapsed image even if it is marked
            // expanded.
            if (TreeModelView.GetChildCount(obj) == 0 || !table.IsRowExpanded(obj))
            {
                return CollapsedImage;
            }

            return ExpandedImage;
        }

		private Font GetFont(bool bold)
		{
			return GetFont(Table.Font, bold);
		}

		private Font GetFont(Font font, bool bold)
		{
			// One bold variant is cached per base font. When the base font changes, the old bold
			// font is disposed and rebuilt. The base font itself belongs to the caller and is
			// never disposed here.
			if (_lastFont == null || _boldFont == null || !_lastFont.Equals(font))
			{
				if (_boldFont != null)
				{
					_boldFont.Dispose();
				}
				_boldFont = new Font(font, font.Style | FontStyle.Bold);
				_boldFontHeight = _boldFont.Height;
				_lastFont = font;
                _lastFontHeight = _lastFont.Height;
            }

			if (!bold)
			{
				return _lastFont;
			}
			
			return _boldFont;
		}

		private int GetFontHeight(Font font)
		{
			// Reference comparison: only the exact cached instances use the cached heights. Any
			// other font reads its Height property.
			if (font == _boldFont)
			{
				return _boldFontHeight;
			}
			
			if (font == _lastFont)
			{
				return _lastFontHeight;
			}
			
			return font.Height;
		}
		#endregion
		#endregion

		#region TreeTable

		/// <summary>
		/// Hits the expand button.
		/// </summary>
		/// <param name="p">The position.</param>
		/// <param name="rowIndex">Index of the row.</param>
		/// <param name="bounds">The bounds.</param>
		/// <param name="isRightToLeft">if set to <c>true</c> [is right to left].</param>
		/// <returns></returns>
		protected internal virtual bool HitTestExpandButton(Point p, int rowIndex, Rectangle bounds, bool isRightToLeft)
		{
			if (!ShowPlusMinus)
			{
				return false;
			}

			object obj = Table.GetValueAt(rowIndex);
			if (obj == null)
			{
				return false;
			}

			bool parent = (Table.IsLeaf(obj) == false);
			if (!parent)
			{
				return false;
			}

			// The button placement here must mirror Paint exactly, or clicks will miss the drawn
			// button.
			Font font = GetFont(parent && UseBoldFontForParent);
			int indentOffset = GetIndentOffset(rowIndex);
			int textSize = 0;
			if (VerticalTextAlignment != StringAlignment.Near)
			{
				// A temporary Graphics is created only for non-Near alignment, to reproduce
				// Paint's measured height, and it is disposed afterwards.
				using (Graphics g = Table.CreateGraphics())
				{
					textSize = GetPreferredHeight(g, rowIndex);
				}
			}

			int y;
			switch (VerticalTextAlignment)
			{
				case StringAlignment.Near:
					y = bounds.Y;
					break;
				case StringAlignment.Center:
					y = bounds.Y + (bounds.Height - textSize) / 2;
					break;
				case StringAlignment.Far:
					y = bounds.Y + bounds.Height - textSize;
					break;
				default:
					throw new Exception();
			}

			y += 2 + GetFontHeight(font) / 2 - _expandButtonSize / 2;
			// The literal 4 is the left margin from Paint. In right-to-left layout the button size
			// is subtracted to get its left edge.
			int x = isRightToLeft ? bounds.Right - indentOffset - 4 - _expandButtonSize : bounds.X + indentOffset + 4;

			// The right and bottom edges are exclusive, so a 9-pixel button accepts x through x +
			// 8.
			return p.X >= x && p.X < x + _expandButtonSize && p.Y >= y && p.Y < y + _expandButtonSize;
		}

		/// <summary>
		/// Called when [expand button clicked].
		/// </summary>
		/// <param name="row">The row.</param>
		protected internal virtual void OnExpandButtonClicked(int row)
		{
			Table.ToggleExpandRow(row);
		}

        /// <summary>
        /// Raises the <see cref="E:DoubleClick"/> event.
        /// </summary>
        /// <param name="row">The row.</param>
        protected internal virtual void OnDoubleClick(int row)
        {
        }
		#endregion

        #region DataMembers

        #region private

		/// <summary>
		/// Computed once when the type loads, from the scale factor at that moment, and shared by
		/// every instance. At a height scale of 1.5 this gives Math.Round(13.5) = 14 pixels.
		/// </summary>
		private static int _expandButtonSize = (int)Math.Round(9f * ControlHelper.ScaleFactorHeight);
		private const int defaultIndentValue = 8;
		/// <summary>
		/// The designer default is the unscaled 8, but the field starts scaled. At a scale of 1.25
		/// it starts at 10.
		/// </summary>
		private int _indent = (int) Math.Round(defaultIndentValue * ControlHelper.ScaleFactorHeight);
		/// <summary>
		/// These two spacings match the literal "+ 2 + 3" added to the button size wherever the
		/// expand-button slot width is computed.
		/// </summary>
		private const int _spacing = 2;
		private const int _spacing2 = 3;
		private const int _leftmargin = 4;
		private static object EventShowPlusMinus = new object();
		private static object EventLineStyle = new object();
		private static object EventUseBoldFontForParent = new object();
		private static object EventIndent = new object();

		private GridLineStyle _lineStyle;
		private bool _showPlusMinus = true;
		private bool _useBoldFontForParent;
		private Font _lastFont;
		private Font _boldFont;
        private int _lastFontHeight = 0;
		private int _boldFontHeight = 0;
		private Image _leafImage;
		private Image _expandedImage;
		private Image _collapsedImage;
		private Image _expandedButtonImage;
		private Image _collapsedButtonImage;
		#endregion

        #endregion
    }

	public class DefaultRowFilter : IRowFilter
	{
		/// <summary>
		/// The context
		/// </summary>
		IEvaluationContext _context = null;

		string _filter = string.Empty;
		Expression _expr = new Expression();

		/// <summary>
		/// Occurs when [row filter changed].
		/// </summary>
		public event EventHandler RowFilterChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultRowFilter"/> class.
		/// </summary>
		/// <param name="filter">The filter.</param>
		public DefaultRowFilter(string filter) : this(filter, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultRowFilter"/> class.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="context">The context.</param>
		public DefaultRowFilter(string filter, object context)
		{
			Filter = filter;
			Context = context;
		}

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>
		/// The context.
		/// </value>
		public object Context
		{
			get
			{
				return _context;
			}
			set
			{
				// Any value that is not an IEvaluationContext, including null, is replaced by an
				// ObjectEvaluationContext. FilterRow binds each row into that context.
				_context = (value is IEvaluationContext ? (IEvaluationContext)value : new ObjectEvaluationContext(null));
				OnRowFilterChanged();
			}
		}

		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>
		/// The filter.
		/// </value>
		[DefaultValue("")]
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
				// Parsing happens once, when the filter is set, not on every row.
				_expr.Value = _filter;
				_expr.Parse();
				OnRowFilterChanged();
			}
		}

		#region IRowFilter Members

		/// <summary>
		/// Filters the row.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="row">The row.</param>
		/// <returns></returns>
		public virtual bool FilterRow(TreeModelView view, object row)
		{
			// An empty filter passes every row without evaluating the expression.
			if (_filter == string.Empty)
			{
				return true;
			}

			// The row is bound only for the duration of the call. The finally block clears it so
			// the context does not keep the row alive.
			if (_context is ObjectEvaluationContext)
			{
				((ObjectEvaluationContext)_context).Object = row;
			}

			bool isMatch = false;

			try
			{
				// Evaluation errors are swallowed, and such a row counts as not matching.
				isMatch = _expr.EvalBoolean(_context);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (_context is ObjectEvaluationContext)
				{
					((ObjectEvaluationContext)_context).Object = null;
				}
			}

			return isMatch;
		}

		/// <summary>
		/// Raises the <see cref="E:RowFilterChanged"/> event.
		/// </summary>
		protected virtual void OnRowFilterChanged()
		{
			if (RowFilterChanged != null)
			{
				RowFilterChanged(this, EventArgs.Empty);
			}
		}

		#endregion
	}

	public class TreeViewGroup : IRowGroup
	{
		IQResourceManager _resourceManager;
		SchedulePlanningGroups _type;

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeViewGroup"/> class.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="resourceManager">The resource manager.</param>
		public TreeViewGroup(SchedulePlanningGroups type, IQResourceManager resourceManager)
		{
			this._type = type;
			this._resourceManager = resourceManager;
		}

		/// <summary>
		/// Gets the manger.
		/// </summary>
		/// <value>
		/// The manger.
		/// </value>
		public IQResourceManager ResourceManger
		{
			get
			{
				return _resourceManager;
			}
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public SchedulePlanningGroups Type
		{
			get
			{
				return _type;
			}
		}

		private class InternalGroup : IComparable
		{
			private TimeSpan _duration;
			private double _minutesPerDay;
			private IQResourceManager _resourceManager;

			/// <summary>
			/// Gets the manger.
			/// </summary>
			/// <value>
			/// The manger.
			/// </value>
			public IQResourceManager ResourceManger
			{
				get
				{
					return this._resourceManager;
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="TreeViewGroup.InternalGroup"/> class.
			/// </summary>
			/// <param name="duration">The duration.</param>
			/// <param name="minutesPerDay">The minutes per day.</param>
			/// <param name="resourceManager">The resource manager.</param>
			public InternalGroup(TimeSpan duration, double minutesPerDay, IQResourceManager resourceManager)
			{
				this._duration = duration;
				this._minutesPerDay = minutesPerDay;
				this._resourceManager = resourceManager;
			}

			/// <summary>
			/// Returns a <see cref="System.String"/> that represents this instance.
			/// </summary>
			/// <returns>
			/// A <see cref="System.String"/> that represents this instance.
			/// </returns>
			public override string ToString()
			{
				// Whole working days, truncated toward zero. Example: 1440 minutes at 480 minutes
				// per day gives 3, and 400 minutes gives 0.
				int duration = (int)(this._duration.TotalMinutes / this._minutesPerDay);
				
				// Format1 is used only for exactly one day. Zero and larger counts use Format2.
				if (duration != 1)
				{
					return string.Format(ResourceManger.GetString("DurationGroupFormat2"), duration.ToString(CultureInfo.CurrentCulture));
				}
				
				return string.Format(ResourceManger.GetString("DurationGroupFormat1"), duration.ToString(CultureInfo.CurrentCulture));
			}

			/// <summary>
			/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
			/// </summary>
			/// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
			/// <returns>
			///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
			/// </returns>
			public override bool Equals(object obj)
			{
				InternalGroup internalGroup = obj as InternalGroup;

				if (internalGroup == null)
				{
					return false;
				}

				// Grouping compares exact minutes, not the truncated day count. Durations of 500
				// and 600 minutes at 480 per day are separate groups, though both display as 1
				// day.
				return this._duration.TotalMinutes == internalGroup._duration.TotalMinutes;
			}

			/// <summary>
			/// Returns a hash code for this instance.
			/// </summary>
			/// <returns>
			/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
			/// </returns>
			public override int GetHashCode()
			{
				// Kept consistent with Equals by hashing the same TotalMinutes value.
				return this._duration.TotalMinutes.GetHashCode();
			}

			#region IComparable Members

			/// <summary>
			/// Compares the current instance with another object of the same type and returns an integer that indicates 
			/// whether the current instance precedes, follows, or occurs in the same position in the sort order as 
			/// the other object.
			/// </summary>
			/// <param name="value">An object to compare with this instance.</param>
			/// <returns>
			/// A value that indicates the relative order of the objects being compared. The return value has these meanings: 
			/// Value Meaning Less than zero This instance precedes obj in the sort order. Zero This instance occurs in the 
			/// same position in the sort order as obj. Greater than zero This instance follows obj in the sort order.
			/// </returns>
			public int CompareTo(object value)
			{
				// Throws an InvalidCastException for any other type, and a null argument throws a
				// NullReferenceException.
				InternalGroup group = (InternalGroup)value;
				return this._duration.CompareTo(group._duration);
			}

			#endregion
		}

		#region IRowGroup Members

		/// <summary>
		/// Handlers are neither stored nor raised, so subscribers never hear of group changes.
		/// </summary>
		event EventHandler IRowGroup.RowGroupChanged
		{
			add
			{
			}

			remove
			{
			}
		}

		/// <summary>
		/// Gets the group.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="row">The row.</param>
		/// <returns></returns>
		public object GetGroup(TreeModelView view, object row)
		{
			// Rows that are not IActivity get a null group.
			IActivity item = row as IActivity;

			if (item != null)
			{
				switch (this.Type)
				{
					case SchedulePlanningGroups.CompletedAndIncompletedTasks:
						// Exact comparison, so only a WorkComplete of exactly 1 counts as
						// completed.
						return item.WorkComplete != 1f ? ResourceManger.GetString("IncompleteTasksGroup") : ResourceManger.GetString("CompletedTasksGroup");
					case SchedulePlanningGroups.Milestone:
						return !item.Milestone ? ResourceManger.GetString("Milestone_False") : ResourceManger.GetString("Milestone_True");
					case SchedulePlanningGroups.Duration:
						// Grouping by duration requires a SchedulingActivity with a GanttModel.
						// Any other IActivity fails on the next line.
						SchedulingActivity schedulingItem = item as SchedulingActivity;
						return new TreeViewGroup.InternalGroup(schedulingItem.Duration, schedulingItem.GanttModel.MinutesPerDay, this.ResourceManger);
				}
			}
			return null;
		}

		#endregion
	}
}
