using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GarraTo.Common.Gantt.Windows.Forms;
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Windows.Forms
{
    public partial class TreeTable : Control, IRowController, ISupportInitialize
    {
        /// <summary>
        /// Gets or sets the alternating background color of rows.
        /// </summary>
        [Description("The alternating background color.")]
        [Category("Colors")]
        [Localizable(true)]
        [AmbientValue(typeof(Color), "")]
        public Color AlternatingBackColor
        {
            get
            {
                // Color.Empty means "follow BackColor". The getter never returns Empty, and an
                // Empty value is not serialized.
                return _alternatingBackColor == Color.Empty ? BackColor : _alternatingBackColor;
            }
            set
            {
                if (_alternatingBackColor != value)
                {
                    _alternatingBackColor = value;
                    InternalInvalidate();
                    OnAlternatingBackColorChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Is fired when the AlternatingBackColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the AlternatingBackColor property is changed on the control.")]
        public event EventHandler AlternatingBackColorChanged
        {
            add { Events.AddHandler(EventAlternatingBackColorChanged,value);}
            remove { Events.RemoveHandler(EventAlternatingBackColorChanged,value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnAlternatingBackColorChanged(EventArgs e)
        {
            FireEvent(EventAlternatingBackColorChanged, e);
        }
        private bool ShouldSerializeAlternatingBackColor()
        {
            return _alternatingBackColor != Color.Empty;
        }
        /// <summary>
        /// Gets or sets the background color of rows in a group.
        /// </summary>
        [Description("The background color for rows groups.")]
        [Category("Colors")]
        [Localizable(true)]
        [AmbientValue(typeof(Color), "")]
        public Color GroupBackColor
        {
          // Color.Empty means "follow BackColor", as for AlternatingBackColor.
          get { return _groupBackColor == Color.Empty ? BackColor : _groupBackColor; }
          set
          {
            if(_groupBackColor == value) return;
            _groupBackColor = value;
            InternalInvalidate();
            OnGroupBackColorChanged(EventArgs.Empty);
          }
        }
        /// <summary>
        /// Is fired when the GroupBackColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GroupBackColor property is changed on the control.")]
        public event EventHandler GroupBackColorChanged
        {
            add { this.Events.AddHandler(EventGroupBackColorChanged,value);}
            remove { this.Events.RemoveHandler(EventGroupBackColorChanged,value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGroupBackColorChanged(EventArgs e)
        {
            FireEvent(EventGroupBackColorChanged, e);
        }

        private bool ShouldSerializeGroupBackColor()
        {
            return _groupBackColor != Color.Empty;
        }

        /// <summary>
        /// Gets or sets the foreground color. This is consistent with the default foreground color of controls.
        /// </summary>
        [Description("The foreground color.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color),"WindowText")]
        public override Color ForeColor
        {
          get { return base.ForeColor; }
          set { base.ForeColor = value; }
        }
        public override void ResetForeColor()
        {
            ForeColor = SystemColors.WindowText;
        }
        /// <summary>
        /// Gets or sets the colors of the nonrow area of the grid.
        /// </summary>
        [Description("The color of the non-row area of the grid.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color),"AppWorkspace")]
        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor == value)
                    return;
                _backgroundColor = value;
                InternalInvalidate();
                OnBackgroundColorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the sorting is changed.
        /// </summary>
        public event EventHandler<ColumnSortEventArgs> Sorting;

        /// <summary>
        /// Occurs before the celledit is started.
        /// </summary>
        public event EventHandler<BeforeEditCellEventArgs> BeforeEditCell;

        /// <summary>
        /// Is fired when the BackgroundColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BackgroundColor property is changed on the control.")]
        public event EventHandler BackgroundColorChanged
        {
            add { this.Events.AddHandler(EventBackgroundColorChanged, value);}
            remove { this.Events.RemoveHandler(EventBackgroundColorChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBackgroundColorChanged(EventArgs e)
        {
            FireEvent(EventBackgroundColorChanged, e);
        }

        /// <summary>
        /// Gets or sets the color used to draw the lines of the grid.
        /// </summary>
        [Description("The color of grid lines.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color),"Control")]
        public Color GridLineColor
        {
            get
            {
                return _gridLineColor;
            }
            set
            {
                if (_gridLineColor == value)
                    return;
                _gridLineColor = value;
                InternalInvalidate();
                OnGridLineColorChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Is fired when the GridLineColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GridLineColor property is changed on the control.")]
        public event EventHandler GridLineColorChanged
        {
            add { this.Events.AddHandler(EventGridLineColorChanged, value);}
            remove { this.Events.RemoveHandler(EventGridLineColorChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGridLineColorChanged(EventArgs e)
        {
            FireEvent(EventGridLineColorChanged, e);
        }

        /// <summary>
        /// Gets or sets the background color of a selected row.
        /// Default is SystemColors.Highlight.
        /// </summary>
        [Description("The background color of selected rows.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color),"Highlight")]
        public Color SelectionBackColor
        {
            get
            {
                return _selectionBackColor;
            }
            set
            {
                if (_selectionBackColor == value)
                    return;
                _selectionBackColor = value;
                InternalInvalidate();
                OnSelectionBackColorChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Is fired when the SelectionBackColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SelectionBackColor property is changed on the control.")]
        public event EventHandler SelectionBackColorChanged
        {
            add { this.Events.AddHandler(EventSelectionBackColorChanged, value);}
            remove { this.Events.RemoveHandler(EventSelectionBackColorChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectionBackColorChanged(EventArgs e)
        {
            FireEvent(EventSelectionBackColorChanged, e);
        }

        /// <summary>
        /// Gets or sets the foreground color of a selected row.
        /// Default is SystemColors.HighlightText.
        /// </summary>
        [Description("The foreground color of selected rows.")]
        [Category("Colors")]
        [Localizable(true)]
        [DefaultValue(typeof (Color),"HighlightText")]
        public Color SelectionForeColor
        {
            get
            {
                return _selectionForeColor;
            }
            set
            {
                if (_selectionForeColor == value)
                    return;
                _selectionForeColor = value;
                InternalInvalidate();
                OnSelectionForeColorChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Is fired when the SelectionForeColor changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the SelectionForeColor property is changed on the control.")]
        public event EventHandler SelectionForeColorChanged
        {
            add { this.Events.AddHandler(EventSelectionForeColorChanged, value);}
            remove { this.Events.RemoveHandler(EventSelectionForeColorChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectionForeColorChanged(EventArgs e)
        {
            FireEvent(EventSelectionForeColorChanged, e);
        }
        /// <summary>
        /// Obtains or sets a value indicating if cell drawing is handled by the end user.
        /// </summary>
        /// <remarks><para>When OwnerDraw is set to true,
        /// the user takes full control of the drawing of cells,
        /// and of calculating their size. Event handlers must be provided:
        /// <list type="">
        /// <item> <term>MeasureCell</term> </item>
        /// <item><term> DrawCell</term></item>
        /// </list>
        /// </para>
        /// <para>If OwnerDraw is false, a default rendering is used based on
        /// TreeTable's drawing properties.</para>
        /// </remarks>
        [Category("Behavior")]
        [Description("Indicates if the user will handle the painting of cells.")]
        [DefaultValue(false)]
        [Localizable(true)]
        public bool OwnerDraw
        {
            get
            {
                return _ownerDraw;
            }
            set
            {
                if (_ownerDraw != value)
                {
                    _ownerDraw = value;
                    InternalInvalidate();
                    OnOwnerDrawChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Is fired when the OwnerDraw changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the OwnerDraw property is changed on the control.")]
        public event EventHandler OwnerDrawChanged
        {
            add { this.Events.AddHandler(EventOwnerDrawChanged, value);}
            remove { this.Events.RemoveHandler(EventOwnerDrawChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnOwnerDrawChanged(EventArgs e)
        {
            FireEvent(EventOwnerDrawChanged, e);
        }
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        /// <summary>
        /// Obtains or sets the border style of the control.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property is an enum BorderStyle, and the valid values are
        /// None, FixedSingle and Fixed3D.
        /// </para>
        /// </remarks>
        [Category("Appearance")]
        [Description("The border style of the control.")]
        [DefaultValue(BorderStyle.Fixed3D)]
        [Localizable(true)]
        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    // Border bits live in CreateParams, so the styles must be reapplied before the
                    // scroll range and scroll bar layout are recomputed for the new client area.
                    UpdateStyles();
                    UpdateScroll();
                    LayoutScrollBars();
                    InternalInvalidate();
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fired when the BorderStyle changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BorderStyle property is changed on the control.")]
        public event EventHandler BorderStyleChanged
        {
            add { this.Events.AddHandler(EventBorderStyleChanged, value);}
            remove { this.Events.RemoveHandler(EventBorderStyleChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            FireEvent(EventBorderStyleChanged, e);
        }
        /// <summary>
        /// <para>
        /// Retrieves the construction parameters that are used to create the class.
        /// </para>
        /// </summary>
        /// <value>
        /// <para>
        /// A <see cref="CreateParams"/> that represents the information needed to create the handle.
        /// </para>
        /// </value>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp;
                cp = base.CreateParams;
                // With visual styles, Fixed3D gets a plain WS_BORDER and not the client edge, so
                // the themed border is drawn in place of the classic sunken one.
                if (Application.RenderWithVisualStyles && _borderStyle == BorderStyle.Fixed3D)
                {
                    cp.Style |= UnsafeNativeMethods.WS_BORDER;
                }
                else
                {
                    // BorderStyle.None adds no style bits.
                    switch (_borderStyle)
                    {
                        case BorderStyle.FixedSingle:
                            cp.Style |= UnsafeNativeMethods.WS_BORDER;

                            break;

                        case BorderStyle.Fixed3D:
                            cp.ExStyle |= UnsafeNativeMethods.WS_EX_CLIENTEDGE;
                            break;
                    }
                }
                return cp;
            }
        }

        /// <summary>
        /// <para>
        /// Raises the SystemColorsChanged event.
        /// </para>
        /// </summary>
        /// <param name="e"> An <see cref="EventArgs"/> that contains the event data.</param>
        /// <remarks>
        /// <para>
        /// The <c>Control</c> class does not provide any default behavior for the event.
        /// This method should be overridden in a derived class.
        /// </para>
        /// </remarks>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            // The scroll bars exist only after CreateScrollBars, so this skips the work when they
            // are absent.
            if (_hScrollBar != null && _vScrollBar != null)
            {
                // Zero means the bar is hidden (see HScrollBarHeight), and a hidden bar keeps its
                // size. Visible bars take the current system metrics.
                if (HScrollBarHeight != 0)
                    _hScrollBar.Height = HScrollBarHeight;
                if (VScrollBarWidth != 0)
                    _vScrollBar.Width = VScrollBarWidth;
                UpdateScroll();
                LayoutScrollBars();
            }
        }
        /// <summary>
        /// <para>
        /// Raises the VisibleChanged event. 
        /// </para>
        /// </summary>
        /// <param name="e"> An <see cref="EventArgs"/> that contains the event data.</param>
        /// <remarks>
        /// <para>
        /// The <c>Control</c> class does not provide any default behavior for the event.
        /// This method should be overridden in a derived class.
        /// </para>
        /// </remarks>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                AdjustRowHeights();
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Sizes come from system metrics at creation. Rows are adjusted before the scroll
            // range so the range reflects the final heights.
            _vScrollBar.Width = VScrollBarWidth;
            _hScrollBar.Height = HScrollBarHeight;
            AdjustRowHeights();
            UpdateScroll();
            LayoutScrollBars();
        }
        /// <summary>
        /// Gets or sets the style of lines that appear between rows and cells.
        /// Default is Solid.
        /// </summary>
        [Description("The style of grid lines.")]
        [Category("Appearance")]
        [DefaultValue(GridLineStyle.Solid)]
        [Localizable(true)]
        public GridLineStyle GridLineStyle
        {
            get
            {
                return _gridLineStyle;
            }
            set
            {
                if (_gridLineStyle != value)
                {
                    _gridLineStyle = value;
                    InternalInvalidate();
                    OnGridLineStyleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the GridLineStyle changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GridLineStyle property is changed on the control.")]
        public event EventHandler GridLineStyleChanged
        {
            add { this.Events.AddHandler(EventGridLineStyleChanged, value);}
            remove { this.Events.RemoveHandler(EventGridLineStyleChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGridLineStyleChanged(EventArgs e)
        {
            FireEvent(EventGridLineStyleChanged, e);
        }

        /// <summary>
        /// clash with the RefreshProperties attribute present in Control
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        /// <summary>
        /// Gets or sets the alignment of text in a cell of this grid.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(StringAlignment.Near)]
        [Localizable(true)]
        [Description("The vertical alignment of text in a cell of this table.")]
        public StringAlignment VerticalTextAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    InternalInvalidate();
                    // reset the columns where the align has not been set explicitly.
                    foreach (TableColumn col in Columns)
                    {
                        // Columns with an explicit alignment keep it. The others are reset so they
                        // pick up the new table-wide value.
                        if (!col.ShouldSerializeVerticalTextAlign())
                            col.ResetVerticalTextAlign();
                    }
                    OnVerticalTextAlignmentChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the VerticalAlignment changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the VerticalTextAlignment property is changed on the control.")]
        public event EventHandler VerticalTextAlignmentChanged
        {
            add { this.Events.AddHandler(EventVerticalTextAlignChanged, value);}
            remove { this.Events.RemoveHandler(EventVerticalTextAlignChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnVerticalTextAlignmentChanged(EventArgs e)
        {
            FireEvent(EventVerticalTextAlignChanged, e);
        }
        /// <summary>
        /// Gets or sets the font to drawn column headers with.
        /// </summary>
        [Description("The font used for column headers.")]
        [Category("Appearance")]
        [Localizable(true)]
        [AmbientValue(null)]
        public Font HeaderFont
        {
            get
            {
                // A null header font means "use Font", so HeaderFont never returns null.
                return _headerFont == null ? Font : _headerFont;
            }
            set
            {
                if (_headerFont != value)
                {
                    _headerFont = value;
                    InternalInvalidate();
                    OnHeaderFontChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the HeaderFont changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the HeaderFont property is changed on the control.")]
        public event System.EventHandler HeaderFontChanged
        {
            add { this.Events.AddHandler(EventHeaderFontChanged, value);}
            remove { this.Events.RemoveHandler(EventHeaderFontChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnHeaderFontChanged(EventArgs e)
        {
            FireEvent(EventHeaderFontChanged, e);
            // A negative _columnHeaderHeight means the header height follows HeaderFont (font
            // height + 4), so a font change also changes the header height and its dependents.
            if (_columnHeaderHeight < 0)
            {
                UpdateScroll();
                InternalInvalidate();
                OnColumnHeaderHeightChanged(EventArgs.Empty);
            }
        }
        private bool ShouldSerializeHeaderFont()
        {
            return _headerFont != null;
        }

        private int ComputePreferredFontHeight()
        {
            return Font.Height;
        }
        // will change the row height according to font change.

        private void AdjustRowHeights()
        {
            // Runs on visibility, creation and font changes, so it must stay idempotent. An
            // unchanged font height does nothing.
            int newFontHeight = ComputePreferredFontHeight();
            if (_fontHeight != newFontHeight)
            {
                int oldFontHeight = _fontHeight;
                // Only an automatic preferred height (negative field) causes rescaling. An
                // explicit PreferredRowHeight keeps existing rows as they are.
                if (_preferredRowHeight < 0)
                {
                    // The ratio uses the old height, so this must run before _fontHeight is
                    // overwritten below.
                    float H = (float) newFontHeight/(float) oldFontHeight;
                    ScaleRowHeights(H);
                }
                // Updated after scaling. PreferredRowHeight (via DefaultRowHeight) then reports
                // the new font-based value, which is why the change event is raised only here.
                _fontHeight = newFontHeight;
                if (_preferredRowHeight < 0)
                {
                    OnPreferredRowHeightChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Rescale rows height according to the specified ratio.
        /// The rows with a height equal to the preferred row height are resized
        /// according to the preferred row height.
        /// All others row heights are resized proportionally to their height.
        /// </summary>
        /// <param name="coef">The ration used for resizing rows heigths.</param>
        private void ScaleRowHeights(float coef)
        {
            int nRows = RowCount;
            // An empty table or an unchanged font leaves heights, positions and scroll state
            // untouched; no events are raised.
            if (nRows == 0 || coef == 1) return; // nothing to do
            // Read before any row is changed. PreferredRowHeight may derive from _fontHeight,
            // which the caller updates only after this method returns.
            int preferredHeight = PreferredRowHeight;
            // Every row height is the text height plus a fixed padding of 2*ymargin + 2, and only
            // the text part is scaled. With ymargin 2 (padding 6), a preferred height of 19 and a
            // font going from 13 to 16 pixels, the new preferred height is round(16/13 * 13) + 6 =
            // 22.
            int newPreferedHeight = (int) Math.Round(coef*(PreferredRowHeight - (2*ymargin + 2)));
            for (int i = 0; i < nRows; i++)
            {
                int height = GetRowHeight(i);
                // Rows still at the preferred height are moved to the new preferred height, so
                // they stay equal to each other instead of drifting apart through rounding.
                if (height == preferredHeight)
                {
                    InternalSetRowHeight(i, newPreferedHeight + 2*ymargin + 2);
                }
                else
                {
                    // Other rows keep their padding and truncate the scaled text part. With
                    // padding 6, a row of 30 and coef 16/13, the result is 6 + (int)(24 * 1.23) =
                    // 6 + 29 = 35.
                    int newHeight = 2*ymargin + 2 + (int) ((height - (2*ymargin + 2))*coef);
                    // row height cannot be negative !
                    newHeight = Math.Max(0, newHeight);
                    InternalSetRowHeight(i, newHeight);
                }
            }
            // Cached row objects carry their own height copy. They get the same rule as the
            // indexed rows so both agree after scaling.
            foreach (TableRow row in _tableRowsCache.Values)
            {
                int height = row.height;
                if (height == preferredHeight)
                {
                    row.height = newPreferedHeight + 2*ymargin + 2;
                }
                else
                {
                    int newHeight = 2*ymargin + 2 + (int) ((height - (2*ymargin + 2))*coef);
                    // row height cannot be negative !
                    newHeight = Math.Max(0, newHeight);
                    row.height = newHeight;
                }
            }
            // Heights changed from the first row on, so every row's index and vertical position
            // must be recomputed before listeners are told and the scroll range is updated.
            RecomputeRowIndexesAndPositions(0);
            OnRowControllerChanged(new RowControllerChangeEventArgs());
            UpdateScroll();
            InternalInvalidate();
        }

        /// <summary>
        /// <para>
        /// Raises the FontChanged event.
        /// </para>
        /// </summary>
        /// <param name="e"> An <see cref="EventArgs"/> that contains the event data.</param>
        /// <remarks>
        /// <para>
        /// The <c>Control</c> class does not provide any default behavior for the event.
        /// This method should be overridden in a derived class.
        /// </para>
        /// </remarks>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Row heights are rescaled first, so header handlers see rows already sized for the
            // new font.
            AdjustRowHeights();
            // Without an explicit header font, HeaderFont follows Font, so header listeners and
            // the automatic header height must react as well.
            if (_headerFont == null)
            {
                // tell anyone who depends on these properties
                InternalInvalidate();
                OnHeaderFontChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Gets or sets the drawing style for headers.
        /// </summary>
        [Description("The drawing mode for headers.")]
        [Category("Appearance")]
        [DefaultValue(FlatStyle.Standard)]
        [Localizable(true)]
        public FlatStyle FlatStyle
        {
            get
            {
                return _flatStyle;
            }
            set
            {
                if (_flatStyle != value)
                {
                    _flatStyle = value;
                    InternalInvalidate();
                    OnFlatStyleChanged(EventArgs.Empty);
                }
            }
        }

        private bool FlatMode
        {
            get
            {
                // Popup is treated the same as Flat. Standard and System count as non-flat.
                return _flatStyle == FlatStyle.Flat || _flatStyle == FlatStyle.Popup;
            }
        }

        /// <summary>
        /// Is fired when the FlatStyle changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the FlatStyle property is changed on the control.")]
        public event EventHandler FlatStyleChanged
        {
            add { this.Events.AddHandler(EventFlatStyleChanged, value);}
            remove { this.Events.RemoveHandler(EventFlatStyleChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFlatStyleChanged(EventArgs e)
        {
            FireEvent(EventFlatStyleChanged, e);
        }

        /// <summary>
        /// Gets or sets the value representing if column headers are displayed.
        /// Pertains only to the accessible, visible area of the TreeTable.
        /// </summary>
        [Description("The visibility of column headers.")]
        [Category("Layout")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool ColumnHeadersVisible
        {
            get
            {
                return _columnHeaderVisible;
            }
            set
            {
                if (_columnHeaderVisible != value)
                {
                    _columnHeaderVisible = value;
                    InternalInvalidate();
                    OnColumnHeadersVisibleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the ColumnHeadersVisible changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ColumnHeadersVisible property is changed on the control.")]
        public event EventHandler ColumnHeadersVisibleChanged
        {
            add { this.Events.AddHandler(EventColumnHeaderVisibleChanged, value);}
            remove { this.Events.RemoveHandler(EventColumnHeaderVisibleChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnColumnHeadersVisibleChanged(EventArgs e)
        {
            FireEvent(EventColumnHeaderVisibleChanged, e);
        }
        /// <summary>
        /// Gets or sets the value representing if row headers are displayed.
        /// </summary>
        [Description("The visibility of row headers.")]
        [Category("Layout")]
        [DefaultValue(true)]
        [Localizable(true)]
        public bool RowHeadersVisible
        {
            get
            {
                return _rowHeaderVisible;
            }
            set
            {
                if (_rowHeaderVisible != value)
                {
                    _rowHeaderVisible = value;
                    InternalInvalidate();
                    OnRowHeadersVisibleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the RowHeadersVisible changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the RowHeadersVisible property is changed on the control.")]
        public event EventHandler RowHeadersVisibleChanged
        {
            add { this.Events.AddHandler(EventRowHeadersVisibleChanged, value);}
            remove { this.Events.RemoveHandler(EventRowHeadersVisibleChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnRowHeadersVisibleChanged(EventArgs e)
        {
            FireEvent(EventRowHeadersVisibleChanged, e);
        }
        /// <summary>
        /// Please use the property ColumnHeaderHeight instead.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Please see ColumnHeaderHeight")]
        public bool AutoColumnHeaderSize
        {
            get
            {
                return _columnHeaderHeight < 0;
            }
            set
            {
                if (AutoColumnHeaderSize != value)
                {
                    // Turning the automatic size off stores the currently computed height, which
                    // then becomes an explicit value. Turning it on stores -1.
                    _columnHeaderHeight = value ? -1 : ColumnHeaderHeight;
                }
            }
        }

        private int DefaultColumnHeaderHeight
        {
            get
            {
                // The header height is the header font height plus 4; a 13-pixel font gives 17.
                return HeaderFont.Height + 4;
            }
        }
        /// <summary>
        /// Gets or sets the height of column headers.
        /// Pertains only to the accessible, visible area of the TreeTable.
        /// </summary>
        [Description("The height of column header.")]
        [Category("Layout")]
        [Localizable(true)]
        [AmbientValue(-1)]
        public int ColumnHeaderHeight
        {
            get
            {
                // A negative stored value means automatic. The setter accepts negatives, and
                // assigning -1 returns the header to automatic sizing.
                return _columnHeaderHeight >= 0 ? _columnHeaderHeight : DefaultColumnHeaderHeight;
            }
            set
            {
                if (value != _columnHeaderHeight)
                {
                    _columnHeaderHeight = value;
                    UpdateScroll();
                    InternalInvalidate();
                    OnColumnHeaderHeightChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only an explicit, non-negative height is serialized; the automatic state is recreated
        /// from the font.
        /// </summary>
        internal bool ShouldSerializeColumnHeaderHeight()
        {
            return _columnHeaderHeight >= 0;
        }

        /// <summary>
        /// Is fired when the ColumnHeaderHeight changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ColumnHeaderHeight property is changed on the control.")]
        public event EventHandler ColumnHeaderHeightChanged
        {
            add { this.Events.AddHandler(EventColumnHeaderHeightChanged, value);}
            remove { this.Events.RemoveHandler(EventColumnHeaderHeightChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnColumnHeaderHeightChanged(EventArgs e)
        {
            FireEvent(EventColumnHeaderHeightChanged, e);
        }

        private int VisibleColumnHeaderHeight
        {
            // A hidden header takes no height, so layout can use this value directly.
            get { return ColumnHeadersVisible ? ColumnHeaderHeight : 0; }
        }
        /// <summary>
        /// Gets or sets the width of row headers.
        /// Pertains only to the accessible, visible area of the TreeTable.
        /// </summary>
        [Description("The width of row headers.")]
        [Category("Layout")]
        [DefaultValue(35)]
        [Localizable(true)]
        public int RowHeaderWidth
        {
            get
            {
                return _rowHeaderWidth;
            }
            set
            {
                // Zero is allowed. Negatives throw before any state changes.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "value must be positive");
                if (_rowHeaderWidth != value)
                {
                    _rowHeaderWidth = value;
                    UpdateScroll();
                    InternalInvalidate();
                    OnRowHeaderWidthChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the RowHeaderWidth changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the RowHeaderWidth property is changed on the control.")]
        public event EventHandler RowHeaderWidthChanged
        {
            add { this.Events.AddHandler(EventRowHeaderWidthChanged, value);}
            remove { this.Events.RemoveHandler(EventRowHeaderWidthChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnRowHeaderWidthChanged(EventArgs e)
        {
            FireEvent(EventRowHeaderWidthChanged, e);
        }

        private int VisibleRowHeaderWidth
        {
            // A hidden row header takes no width, so layout can use this value directly.
            get { return RowHeadersVisible ? RowHeaderWidth : 0; }
        }
        internal int DefaultRowHeight
        {
            get
            {
                // The default row height is the font height plus the same padding ScaleRowHeights
                // keeps fixed; font 13 and ymargin 2 give 19.
                return _fontHeight + 2 * ymargin + 2;
            }
        }
        /// <summary>
        /// Gets or sets the height of rows.
        /// </summary>
        [Browsable(true)]
        [Description("The preferred height of rows.")]
        [Category("Layout")]
        [Localizable(true)]
        [AmbientValue(-1)]
        public int PreferredRowHeight
        {
            get
            {
                // A negative stored value means the row height follows the font through
                // DefaultRowHeight.
                return _preferredRowHeight >= 0 ? _preferredRowHeight : DefaultRowHeight;
            }
            set
            {
                if (_preferredRowHeight != value)
                {
                    _preferredRowHeight = value;
                    ApplyRowHeightIfNeeded();
                    OnPreferredRowHeightChanged(EventArgs.Empty);
                }
            }
        }

        internal void ApplyRowHeightIfNeeded()
        {
            // Row heights are rewritten from the preferred height only at design time or during
            // initialization. Otherwise existing row heights are left as they are.
            if (InternalDesignMode || IsInitializing())
            {
                SetRowHeights(PreferredRowHeight);
            }
        }
        /// <summary>
        /// Only an explicit preferred height is serialized; the automatic state is recreated from
        /// the font.
        /// </summary>
        private bool ShouldSerializePreferredRowHeight()
        {
            return _preferredRowHeight >= 0;
        }

        /// <summary>
        /// Is fired when the PreferredRowHeight changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the PreferredRowHeight property is changed on the control.")]
        public event EventHandler PreferredRowHeightChanged
        {
            add { this.Events.AddHandler(EventPreferredRowHeightChanged, value);}
            remove { this.Events.RemoveHandler(EventPreferredRowHeightChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPreferredRowHeightChanged(EventArgs e)
        {
            FireEvent(EventPreferredRowHeightChanged, e);
        }

        /// <summary>
        /// Gets or sets the preferred width of columns.
        /// 
        /// 
        /// </summary>
        [Description("The preferred column width.")]
        [Category("Layout")]
        [DefaultValue(75)]
        [Localizable(true)]
        public int PreferredColumnWidth
        {
            get
            {
                return _preferredColumnWidth;
            }
            set
            {
                // Zero is allowed. Negatives throw before any state changes, and unlike the other
                // layout setters no repaint or scroll update follows.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "value must be a positive integer");
                if (value != _preferredColumnWidth)
                {
                    _preferredColumnWidth = value;
                    OnPreferredColumnWidthChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is fired when the PreferredColumnWidth changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the PreferredColumnWidth property is changed on the control.")]
        public event EventHandler PreferredColumnWidthChanged
        {
            add { this.Events.AddHandler(EventPreferredColumnWidthChanged, value);}
            remove { this.Events.RemoveHandler(EventPreferredColumnWidthChanged, value);}
        }
        /// <summary>
        /// Provides subclassers with a way to throw an event.
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPreferredColumnWidthChanged(EventArgs e)
        {
            FireEvent(EventPreferredColumnWidthChanged, e);
        }


        private int VScrollBarWidth
        {
            get
            {
                // A hidden bar takes no space, so layout code can subtract this width
                // unconditionally.
                if (!GetFlag(FlagVScrollBarVisible))
                    return 0;
                return SystemInformation.VerticalScrollBarWidth;
            }
        }

        private int HScrollBarHeight
        {
            get
            {
                // A hidden bar takes no space, so layout code can subtract this height
                // unconditionally.
                if (!GetFlag(FlagHScrollBarVisible))
                    return 0;
                return SystemInformation.HorizontalScrollBarHeight;
            }
        }
        private void CreateScrollBars()
        {
            // Both bars start hidden with AsNeeded visibility. UpdateScroll decides later whether
            // they are shown.
            SetFlag(FlagVScrollBarVisible, false);
            _vScrollBarVisibility = ScrollBarVisibility.AsNeeded;
            _vScrollBar = new InternalVScrollBar();
            _vScrollBar.Cursor = Cursors.Default;
            _vScrollBar.ValueChanged += HandleVerticalScroll;
            _vScrollBar.Scroll += HandleVerticalScrollBarScroll;
            SetFlag(FlagHScrollBarVisible, false);
            _hScrollBarVisibility = ScrollBarVisibility.AsNeeded;
            _hScrollBar = new InternalHScrollBar();
            _hScrollBar.Cursor = Cursors.Default;
            _hScrollBar.ValueChanged += HandleHorizontalScroll;
            // The bars are child controls, so they are laid out and painted inside this control's
            // client area.
            Controls.AddRange(new Control[] {_vScrollBar, _hScrollBar});
        }
        /// <summary>
        /// Gets or sets the visibility of vertical scroll bar.
        /// This property can be set to force the visibility of the v scroll bar.
        /// If set to Auto (default), the visibility of v scroll bar
        /// is dynamically managed by the table.
        /// </summary>
        [Browsable(true)]
        [Description("The visibility of the vertical scrollbar.")]
        [Category("Layout")]
        [Localizable(true)]
        [DefaultValue(ScrollBarVisibility.AsNeeded)]
        public ScrollBarVisibility VScrollBar
        {
            get
            {
                return _vScrollBarVisibility;
            }
            set
            {
                // No equality check and no change event: every assignment recomputes the scroll
                // state.
                _vScrollBarVisibility = value;
                UpdateScroll();
            }
        }

        internal VScrollBar VScrollBarControl
        {
            get
            {
                return _vScrollBar;
            }
        }

        /// <summary>
        /// Gets or sets the visibility of horizontal scroll bar.
        /// This property can be set to force the visibility of the h scroll bar.
        /// If set to Auto (default), the visibility of h scroll bar
        /// is dynamically managed by the table.
        /// </summary>
        [Browsable(true)]
        [Description("The visibility of the horizontal scrollbar.")]
        [Category("Layout")]
        [Localizable(true)]
        [DefaultValue(ScrollBarVisibility.AsNeeded)]
        public ScrollBarVisibility HScrollBar
        {
            get
            {
                return _hScrollBarVisibility;
            }
            set
            {
                // No equality check and no change event: every assignment recomputes the scroll
                // state.
                _hScrollBarVisibility = value;
                UpdateScroll();
            }
        }

        internal HScrollBar HScrollBarControl
        {
            get
            {
                return _hScrollBar;
            }
        }

        private bool IsHScrollBarVisible
        {
            get
            {
                return GetFlag(FlagHScrollBarVisible);
            }
        }

        private bool IsVScrollBarVisible
        {
            get
            {
                return GetFlag(FlagVScrollBarVisible);
            }
        }
        private void UpdateScrollBarForcedVisibility(ScrollBarVisibility visibility, ulong flag)
        {
            // Only Visible and Hidden force the flag. AsNeeded leaves it for the automatic logic
            // to set.
            switch (visibility)
            {
                case ScrollBarVisibility.Visible:
                    SetFlag(flag, true);
                    break;

                case ScrollBarVisibility.Hidden:
                    SetFlag(flag, false);
                    break;
            }
        }
    }
}
