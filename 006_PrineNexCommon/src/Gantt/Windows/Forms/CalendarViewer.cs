/*
 * Draws a one-month calendar grid of six weeks by seven days for a WorkCalendar, shading each day
 * by whether the calendar reports it as a working day with standard or other working times, and
 * lets the user select either one weekday column or a range of days by dragging. FirstVisibleDate
 * is the state every drawing, hit-test and selection method reads: it is always the first of a
 * month, and the grid starts on the culture's first day of the week on or before it. Selections
 * are stored as row and column cells of that grid, so GetDate, IsSelected, IsSelectionAnchor and
 * NarrowSelection convert between cells and dates through ToFirstDayOfWeek. The vertical scroll
 * bar, the mouse wheel and the FirstVisibleDate setter keep the shown month and the bar's position
 * in step, and selection changes are reported through SelectionChanged.
 */
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>Summary description for CalendarViewer.</summary>
    [ToolboxItem(false)]
    internal class CalendarViewer : Control
    {
        /// <summary>
        /// Never null after construction: the setter rejects null and the constructor assigns one
        /// immediately; its Changed event stays subscribed while it is held.
        /// </summary>
        private WorkCalendar calendar;

        #region .ctor, Calendar

        public CalendarViewer()
        {
            // Assigned first so the drawing code has a calendar; the setter also subscribes to its
            // Changed event and raises SelectionChanged.
            this.Calendar = new WorkCalendar("", null);

            // UserPaint with double buffering and AllPaintingInWmPaint lets OnPaint draw the whole
            // grid without a separate background pass; ResizeRedraw repaints on every resize
            // because cell sizes depend on the client size.
            SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.Selectable
                | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);

            // The scroll bar must exist before FirstVisibleDate is set below, because that setter
            // calls UpdateVerticalScroll, which writes the bar's Maximum and Value.
            this._vScrollBar = new InternalVScrollBar();
            this._vScrollBar.Cursor = Cursors.Default;
            this._vScrollBar.LargeChange = 0;
            // Scroll positions count days from _minScrollValue, so 36500 days span roughly a
            // hundred years; UpdateVerticalScroll raises Maximum when a date lies farther out.
            this._vScrollBar.Maximum = 36500;
            this._selectionType = SelectionType.None;
            this._vScrollBar.Scroll += new ScrollEventHandler(this.HandleVerticalScrollBarScroll);
            // The backing field starts at DateTime's default, so this assignment always counts as
            // a change: it is rounded to the first of the current month and positions the scroll
            // bar.
            this.FirstVisibleDate = DateTime.Now;

            this.Controls.Add(_vScrollBar);
        }

        public WorkCalendar Calendar
        {
            get { return this.calendar; }
            // Swapping calendars moves the Changed subscription from the old instance to the new
            // one, clears any selection, repaints and notifies listeners. Assigning the instance
            // already held does nothing.
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("calendar cannot be null");
                }

                if (this.calendar != value)
                {
                    if (this.calendar != null)
                    {
                        this.calendar.Changed -= new EventHandler(OnCalendarChanged);
                    }

                    this.calendar = value;

                    if (this.calendar != null)
                    {
                        this.calendar.Changed += new EventHandler(OnCalendarChanged);
                    }

                    this._selectionType = SelectionType.None;

                    this.Invalidate();

                    OnSelectionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A change in the calendar can alter the colours and fonts of visible days, so the whole
        /// control is repainted.
        /// </summary>
        private void OnCalendarChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        #endregion

        #region Border

        #region Event "BorderStyleChanged"

        /// <summary>Occurs when the <see cref="BorderStyle" /> property is changed on the control.</summary>
        [Category("Property Changed"), Description("Occurs when the BorderStyle property is changed on the control.")]
        public event EventHandler BorderStyleChanged
        {
            add { this.Events.AddHandler(EventBorderStyleChanged, value); }
            remove { this.Events.RemoveHandler(EventBorderStyleChanged, value); }
        }

        #endregion

        /// <summary>
        /// Handlers live in the component's Events list under the static keys below; a key with no
        /// subscribers yields null and nothing is raised.
        /// </summary>
        private void FireEvent(object key, EventArgs e)
        {
            EventHandler eventHandler = (EventHandler)this.Events[key];
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        static readonly object EventBorderStyleChanged = new object();
        static readonly object EventSelectionChanged = new object();

        /// <summary>
        /// With visual styles and Fixed3D, a plain WS_BORDER reserves the non-client border, which
        /// WndProc then paints through DrawUtil. Otherwise FixedSingle maps to WS_BORDER, Fixed3D
        /// to the sunken WS_EX_CLIENTEDGE, and None adds no border style.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;

                if (Application.RenderWithVisualStyles && this._borderStyle == BorderStyle.Fixed3D)
                {
                    cp.Style |= (int)UnsafeNativeMethods.WS_BORDER;
                }
                else
                {
                    switch (this._borderStyle)
                    {
                        case BorderStyle.FixedSingle:
                            cp.Style |= (int)UnsafeNativeMethods.WS_BORDER;
                            break;
                        case BorderStyle.Fixed3D:
                            cp.ExStyle |= (int)UnsafeNativeMethods.WS_EX_CLIENTEDGE;
                            break;
                    }
                }

                return cp;
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // Only this combination is intercepted: the non-client paint message is consumed and
            // DrawUtil.DrawFlatVisualStyleBorder paints the border; every other message goes to
            // the base class.
            if (m.Msg == (int)UnsafeNativeMethods.WM_NCPAINT
                && Application.RenderWithVisualStyles && this._borderStyle == BorderStyle.Fixed3D)
            {
                DrawUtil.DrawFlatVisualStyleBorder(ref m);
                return;
            }
            base.WndProc(ref m);
        }

        BorderStyle _borderStyle = BorderStyle.Fixed3D;

        [Category("Appearance"),
         Description("The border style of the control."),
         DefaultValue(BorderStyle.Fixed3D),
         Localizable(true)]
        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                // UpdateStyles reapplies CreateParams so the new border takes effect, and the
                // scroll bar is laid out again because the border changes the client size.
                if (this._borderStyle != value)
                {
                    this._borderStyle = value;
                    this.UpdateStyles();
                    LayoutScrollBars();
                    this.Invalidate();
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            FireEvent(EventBorderStyleChanged, e);
        }

        #endregion

        /// <summary>
        /// The scroll bar sits on the right, or on the left for right-to-left layout, so it is laid
        /// out again whenever this changes.
        /// </summary>
        public override RightToLeft RightToLeft
        {
            set
            {
                base.RightToLeft = value;
                this.LayoutScrollBars();
            }
        }

        private bool IsRightToLeft()
        {
            return this.RightToLeft == RightToLeft.Yes;
        }

        #region Vertical scroll

        /// <summary>
        /// The scroll value is the day count from _minScrollValue to FirstVisibleDate. Example:
        /// minimum on 1 January, FirstVisibleDate on 1 March of the same non-leap year gives 59. A
        /// date before the minimum moves the minimum back to it, giving value 0.
        /// </summary>
        private void UpdateVerticalScroll()
        {
            if (_minScrollValue > this.FirstVisibleDate)
            {
                _minScrollValue = this.FirstVisibleDate;
            }
            int value = (this.FirstVisibleDate - this._minScrollValue).Days;
            // The bar's range is raised first so the Value assignment below stays within Maximum.
            if (value > this._vScrollBar.Maximum)
            {
                this._vScrollBar.Maximum = value + 1;
            }
            this._vScrollBar.Value = value;
        }

        private DateTime _minScrollValue = new DateTime(DateTime.Now.Year - 50, 1, 1);

        /// <summary>
        /// The new position is applied first so DoVerticalScroll can read it; setting
        /// FirstVisibleDate may then snap the bar to the first of a month, and that snapped value
        /// is handed back through e.NewValue so the bar shows it instead of the dragged position.
        /// </summary>
        private void HandleVerticalScrollBarScroll(object sender, ScrollEventArgs e)
        {
            this._vScrollBar.Value = e.NewValue;
            DoVerticalScroll(e.Type);
            e.NewValue = this._vScrollBar.Value;
        }

        /// <summary>
        /// Arrow and page clicks both step one month; thumb dragging turns the bar's day count back
        /// into a date, which the FirstVisibleDate setter rounds down to the first of its month.
        /// Other scroll types such as ThumbPosition or EndScroll leave the date unchanged.
        /// </summary>
        private void DoVerticalScroll(ScrollEventType type)
        {
            switch (type)
            {
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.LargeIncrement:
                    this.FirstVisibleDate = this.FirstVisibleDate.AddMonths(1);
                    break;
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeDecrement:
                    this.FirstVisibleDate = this.FirstVisibleDate.AddMonths(-1);
                    break;
                case ScrollEventType.ThumbTrack:
                    this.FirstVisibleDate = this._minScrollValue.AddDays(this._vScrollBar.Value);
                    break;
            }
        }

        #endregion

        #region Scroll bars

        private VScrollBar _vScrollBar;

        /// <summary>
        /// Does nothing until a window handle exists; OnCreateControl calls it again once it does.
        /// The bar spans the full client height and is placed at the right edge, or at the left for
        /// right-to-left layout.
        /// </summary>
        private void LayoutScrollBars()
        {
            if (this._vScrollBar == null || !IsHandleCreated)
            {
                return;
            }

            Size innerSize = this.ClientSize;

            this._vScrollBar.SuspendLayout();

            if (!this.IsRightToLeft())
            {
                this._vScrollBar.Location = new Point(innerSize.Width - SystemInformation.VerticalScrollBarWidth, 0);
            }
            else
            {
                this._vScrollBar.Location = new Point(0, 0);
            }
            this._vScrollBar.Height = Math.Max(0, innerSize.Height);

            this._vScrollBar.ResumeLayout();
        }

        /// <summary>
        /// Every change of size or position lays the scroll bar out again for the new client area.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            LayoutScrollBars();
        }

        /// <summary>Width of the vertical scroll bar in pixels.</summary>
        private int VScrollBarWidth
        {
            get
            {
                return SystemInformation.VerticalScrollBarWidth;
            }
        }

        /// <summary>
        /// The bar's width is taken from system metrics once the control is created, before the
        /// first layout.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this._vScrollBar.Width = this.VScrollBarWidth;
            this.LayoutScrollBars();
        }

        #endregion

        #region Events

        /// <summary>
        /// Rolling toward the user (negative delta) shows the next month, away from the user the
        /// previous one; the size of the delta is ignored, so each event moves exactly one month.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            if (e.Delta < 0)
            {
                this.FirstVisibleDate = this.FirstVisibleDate.AddMonths(1);
            }
            else
            {
                this.FirstVisibleDate = this.FirstVisibleDate.AddMonths(-1);
            }
        }

        /// <summary>
        /// Ends a drag started in OnMouseDown, and only then is the finished period reported.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (this._dragSelection)
            {
                EndSelection();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // If focus could not be taken, the click is ignored.
            this.Focus();

            if (!this.Focused)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                Rectangle header = GetHeaderRegion();
                if (header.Contains(e.X, e.Y))
                {
                    // The header column index is added to the culture's first day of week modulo
                    // 7. Example: Monday first (1), header 140 pixels wide so w is 20; a click 130
                    // pixels in gives column 6 and (1 + 6) % 7 = 0, Sunday.
                    int w = header.Width / 7;

                    DayOfWeek d = (DayOfWeek)((((int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                            + (e.X - header.X) / w) % 7);
                    SelectDayOfWeek(d);
                }

                // The grid has 6 rows of 7 columns; only days of the shown month can start a
                // selection, while leading and trailing days of adjacent months are ignored.
                Rectangle region = GetCalendarRegion();
                if (region.Contains(e.X, e.Y))
                {
                    int w = region.Width / 7;
                    int h = region.Height / 6;
                    int col = (e.X - region.X) / w;
                    int row = (e.Y - region.Y) / h;
                    if (GetDate(row, col).Month == FirstVisibleDate.Month)
                    {
                        StartSelection(row, col);
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While dragging, the selection follows the pointer only over days of the shown month;
            // moves outside the grid or over other months leave it unchanged.
            if (this._dragSelection)
            {
                Rectangle region = GetCalendarRegion();
                if (region.Contains(e.X, e.Y))
                {
                    int w = region.Width / 7;
                    int h = region.Height / 6;
                    int col = (e.X - region.X) / w;
                    int row = (e.Y - region.Y) / h;
                    if (GetDate(row, col).Month == FirstVisibleDate.Month)
                    {
                        ExtendSelection(row, col);
                    }
                }
            }
        }

        /// <summary>
        /// The anchor cell is drawn differently when the control has focus, so each focus change
        /// repaints.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        #endregion

        #region Paint

        /// <summary>
        /// The month caption is drawn at the top, then the grid, which GetDrawingRegion places one
        /// font height below it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintMonth(e.Graphics);
            PaintDays(e.Graphics);
        }

        /// <summary>
        /// Draws one weekday heading in r: the uppercased first letter of the culture's abbreviated
        /// day name, centred horizontally.
        /// </summary>
        private void DrawHead(Graphics g, DayOfWeek dow, Rectangle r)
        {
            Font f = this.Font;

            // display only the first one. Otherwise we would get an ellipse
            string s = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[(int)dow].Substring(0, 1).ToUpper();

            // Weekdays the calendar does not treat as default working days get the bold underlined
            // font.
            if (this.calendar != null && !this.calendar.IsDefaultWorkingDay(dow))
            {
                f = this.BoldFont;
            }

            TextRenderer.DrawText(g, s, f, r, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
        }

        /// <summary>
        /// The cell's look depends on whether the day belongs to the shown month, whether it is
        /// selected, and, for the anchor cell, whether the control has focus.
        /// </summary>
        private void DrawCell(Graphics g, DateTime time, Rectangle r)
        {
            if (this.calendar == null)
            {
                return;
            }

            time = time.Date;

            bool selected = IsSelected(time);
            // Days of neighbouring months show no number; they are window colour unless a whole
            // weekday column is selected, in which case they are highlighted too.
            if (time.Month != this.FirstVisibleDate.Month)
            {
                if (this.SelectionType == SelectionType.DayOfWeek && time.DayOfWeek == this.SelectedDayOfWeek)
                {
                    g.FillRectangle(SystemBrushes.Highlight, r);
                }
                else
                {
                    g.FillRectangle(SystemBrushes.Window, r);
                }
                return;
            }

            if (selected)
            {
                // The anchor cell of a period keeps its normal working-day shading with a
                // highlight frame while the control is focused; without focus it is highlighted
                // like the rest of the selection.
                if (IsSelectionAnchor(time) && this.Focused)
                {
                    if (this.calendar.IsWorkingDay(time))
                    {
                        if (this.calendar.HasStandardWorkingTimes(time))
                        {
                            g.FillRectangle(SystemBrushes.Window, r);
                        }
                        else
                        {
                            Brush b = new HatchBrush(HatchStyle.DarkDownwardDiagonal, SystemColors.ControlDark, SystemColors.Window);
                            g.FillRectangle(b, r);
                            b.Dispose();
                        }
                    }
                    else
                    {
                        g.FillRectangle(SystemBrushes.ControlDark, r);
                    }

                    // Width and height shrink by one because DrawRectangle paints one pixel past
                    // them; the second, inset rectangle makes the frame two pixels thick.
                    Rectangle rect = r;
                    rect.Width -= 1;
                    rect.Height -= 1;
                    g.DrawRectangle(SystemPens.Highlight, rect);

                    rect.Inflate(-1, -1);
                    g.DrawRectangle(SystemPens.Highlight, rect);

                    Font f = this.Font;
                    if (!this.calendar.IsModifiedPeriod(time))
                    {
                        f = this.BoldFont;
                    }
                    TextRenderer.DrawText(g, time.Day.ToString(), f, r, SystemColors.WindowText,
                       TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
                }
                else
                {
                    g.FillRectangle(SystemBrushes.Highlight, r);
                    TextRenderer.DrawText(g, time.Day.ToString(), this.Font, r, SystemColors.HighlightText,
                       TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
                }
            }
            else
            {
                // Working days with standard times use window colour, working days with other
                // times a diagonal hatch, and non-working days the dark control colour; the hatch
                // brush is created per cell and disposed right after filling.
                if (this.calendar.IsWorkingDay(time))
                {
                    if (this.calendar.HasStandardWorkingTimes(time))
                    {
                        g.FillRectangle(SystemBrushes.Window, r);
                    }
                    else
                    {
                        Brush b = new HatchBrush(HatchStyle.DarkDownwardDiagonal, SystemColors.ControlDark, SystemColors.Window);
                        g.FillRectangle(b, r);
                        b.Dispose();
                    }
                }
                else
                {
                    g.FillRectangle(SystemBrushes.ControlDark, r);
                }

                // The bold underlined font marks days for which IsModifiedPeriod returns false.
                Font f = this.Font;
                if (!this.calendar.IsModifiedPeriod(time))
                {
                    f = this.BoldFont;
                }
                TextRenderer.DrawText(g, time.Day.ToString(), f, r, SystemColors.WindowText,
                   TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
            }
        }

        /// <summary>
        /// Centres the month and year caption: x is the free width, halved and clamped at 0 so a
        /// caption wider than the control starts at the left edge.
        /// </summary>
        private void PaintMonth(Graphics g)
        {
            string s = FirstVisibleDate.ToString("MMMM yyyy");
            int x = this.ClientRectangle.Width - TextRenderer.MeasureText(s, this.Font).Width;
            TextRenderer.DrawText(g, s, this.Font, new Point(Math.Max(0, x / 2), 0), SystemColors.ControlText);
        }

        /// <summary>
        /// Grid rectangle below the caption and beside the scroll bar, with one pixel spare for the
        /// outer frame. Width is cut to a multiple of 7, and height so the part below the header
        /// divides by 6. Example: client 200 by 200, bar 17, font height 13 gives width 181 cut to
        /// 175 and height 186; with header 16, (186 - 16) % 6 = 2 is cut, giving 184, so each row
        /// is 28 pixels.
        /// </summary>
        private Rectangle GetDrawingRegion()
        {
            Rectangle r = this.ClientRectangle;
            r.Width -= 2 + this.VScrollBarWidth;
            r.X += 1;
            r.Height -= 1;

            r.Height -= this.FontHeight;
            r.Y += this.FontHeight;

            int h = HeaderHeight;

            r.Width -= r.Width % 7;
            r.Height -= (r.Height - h) % 6;

            return r;
        }

        /// <summary>
        /// One font height plus 3 pixels of padding.
        /// </summary>
        private int HeaderHeight
        {
            get { return this.FontHeight + 3; }
        }

        /// <summary>
        /// The drawing region minus the weekday header; the rounding in GetDrawingRegion makes its
        /// width divide by 7 and its height by 6, so every cell has the same size.
        /// </summary>
        private Rectangle GetCalendarRegion()
        {
            Rectangle r = GetDrawingRegion();
            int h = HeaderHeight;

            r.Height -= h;
            r.Y += h;

            return r;
        }

        private Rectangle GetHeaderRegion()
        {
            Rectangle r = GetDrawingRegion();
            int h = HeaderHeight;

            r.Height = h;

            return r;
        }

        /// <summary>
        /// Paints the frame, headers and 42 cells, then the interior grid lines on top; cells are
        /// inset by one pixel so they fill the space between those lines.
        /// </summary>
        private void PaintDays(Graphics g)
        {
            Rectangle r = GetDrawingRegion();
            Rectangle c = GetCalendarRegion();

            int header = HeaderHeight;
            g.DrawRectangle(SystemPens.ControlText, r);
            g.DrawLine(SystemPens.ControlText, r.X, r.Y + header, r.Right, r.Y + header);

            int w = c.Width / 7;
            int h = c.Height / 6;

            int curX = c.X;

            DayOfWeek dow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            for (int i = 0; i < 7; i++)
            {
                DrawHead(g, dow, new Rectangle(curX + 1, r.Y + 1, w - 1, header - 1));

                dow = (DayOfWeek)(((int)dow + 1) % 7);

                curX += w;
            }

            int curY = c.Y;
            // Six weeks always suffice: the first of a month sits at most six cells into the first
            // row, and 6 + 31 days fit in 42 cells.
            DateTime curDate = ToFirstDayOfWeek(this.FirstVisibleDate);
            for (int row = 0; row < 6; row++)
            {
                curX = c.X;

                for (int col = 0; col < 7; col++)
                {
                    DrawCell(g, curDate, new Rectangle(curX + 1, curY + 1, w - 1, h - 1));

                    curDate = curDate.AddDays(1);

                    curX += w;
                }

                curY += h;
            }

            // Six vertical lines separate the seven columns and also run through the header; five
            // horizontal lines separate the six rows below it.
            curX = c.X + w;
            for (int col = 0; col < 6; col++)
            {
                g.DrawLine(SystemPens.ControlText, curX, r.Y, curX, r.Bottom);

                curX += w;
            }

            curY = c.Y + h;
            for (int row = 0; row < 5; row++)
            {
                g.DrawLine(SystemPens.ControlText, c.X, curY, c.Right, curY);

                curY += h;
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// None, DayOfWeek for a whole weekday column, or Period for a range of cells; the Calendar
        /// setter and NarrowSelection can reset it to None.
        /// </summary>
        private SelectionType _selectionType;

        public SelectionType SelectionType
        {
            get { return this._selectionType; }
        }

        /// <summary>
        /// True between a left press on a day of the shown month and the mouse release.
        /// </summary>
        private bool _dragSelection;

        /// <summary>
        /// Start and end are grid cells in reading order with start never after end; the anchor is
        /// the cell where the press happened and is always equal to start or end.
        /// </summary>
        private int _startSelectionRow;
        private int _startSelectionCol;
        private int _endSelectionRow;
        private int _endSelectionCol;

        private int _selectionAnchorRow;
        private int _selectionAnchorCol;

        private DayOfWeek _selectedDay;

        public DayOfWeek SelectedDayOfWeek
        {
            get { return this._selectedDay; }
        }

        #region Event "SelectionChanged"

        /// <summary>Occurs when the selection changed.</summary>
        [Category("Property Changed")]
        public event EventHandler SelectionChanged
        {
            add { this.Events.AddHandler(EventSelectionChanged, value); }
            remove { this.Events.RemoveHandler(EventSelectionChanged, value); }
        }

        #endregion

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            FireEvent(EventSelectionChanged, e);
        }

        /// <summary>
        /// Choosing a weekday replaces any period selection and is reported at once, since no drag
        /// follows.
        /// </summary>
        private void SelectDayOfWeek(DayOfWeek day)
        {
            _selectedDay = day;
            this._selectionType = SelectionType.DayOfWeek;
            this.Invalidate();
            OnSelectionChanged(EventArgs.Empty);
        }

        private void EndSelection()
        {
            this._dragSelection = false;
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A press sets start, end and anchor to the same cell; SelectionChanged is raised later by
        /// EndSelection on release.
        /// </summary>
        private void StartSelection(int row, int col)
        {
            this._dragSelection = true;
            this._selectionType = SelectionType.Period;
            this._selectionAnchorRow = this._startSelectionRow = this._endSelectionRow = row;
            this._selectionAnchorCol = this._startSelectionCol = this._endSelectionCol = col;
            this.Invalidate();
        }

        /// <summary>
        /// Orders the anchor and the pointer cell by row, then column, so start is the earlier one.
        /// Example: anchor at row 2 column 3 and pointer at row 1 column 5 give start (1, 5) and
        /// end (2, 3).
        /// </summary>
        private void ExtendSelection(int row, int col)
        {
            this._selectionType = SelectionType.Period;
            bool startRight = false;
            if (row == this._selectionAnchorRow)
            {
                startRight = col >= this._selectionAnchorCol;
            }
            else if (row > this._selectionAnchorRow)
            {
                startRight = true;
            }
            else
            {
                startRight = false;
            }

            if (startRight)
            {
                this._startSelectionCol = this._selectionAnchorCol;
                this._startSelectionRow = this._selectionAnchorRow;
                this._endSelectionCol = col;
                this._endSelectionRow = row;
            }
            else
            {
                this._startSelectionCol = col;
                this._startSelectionRow = row;
                this._endSelectionCol = this._selectionAnchorCol;
                this._endSelectionRow = this._selectionAnchorRow;
            }
            this.Invalidate();
        }

        /// <summary>Return the time where the user pressed the mouse.</summary>
        public DateTime GetSelectionAnchor()
        {
            if (this.SelectionType != SelectionType.Period)
            {
                throw new InvalidOperationException("no period selected");
            }
            return GetDate(this._selectionAnchorRow, this._selectionAnchorCol);
        }

        /// <summary>
        /// Both dates come from the current grid, end inclusive; without a period selection
        /// InvalidOperationException is thrown.
        /// </summary>
        public void GetSelectedPeriod(out DateTime from, out DateTime to)
        {
            if (this.SelectionType != SelectionType.Period)
            {
                throw new InvalidOperationException("no period selected");
            }
            from = GetDate(this._startSelectionRow, this._startSelectionCol);
            to = GetDate(this._endSelectionRow, this._endSelectionCol);
        }

        /// <summary>
        /// Turns the date back into a cell: days since the grid start divided by 7 give the row,
        /// the remainder the column. Example: 9 days after the grid start is row 1, column 2.
        /// </summary>
        public bool IsSelectionAnchor(DateTime time)
        {
            if (this.SelectionType != SelectionType.Period)
            {
                return false;
            }

            DateTime startDate = ToFirstDayOfWeek(this.FirstVisibleDate);
            TimeSpan diff = time - startDate;
            int row = diff.Days / 7;
            int col = diff.Days % 7;
            return (row == this._selectionAnchorRow) && (col == this._selectionAnchorCol);
        }

        /// <summary>
        /// On a single row, columns from start to end count; across rows, the start row from its
        /// column onward, every full middle row, and the end row up to its column.
        /// </summary>
        public bool IsSelected(DateTime time)
        {
            if (this.SelectionType == SelectionType.DayOfWeek)
            {
                return (time.Date.DayOfWeek == this.SelectedDayOfWeek);
            }
            if (this.SelectionType == SelectionType.Period)
            {
                DateTime startDate = ToFirstDayOfWeek(this.FirstVisibleDate);
                TimeSpan diff = time - startDate;
                int row = diff.Days / 7;
                int col = diff.Days % 7;
                if (this._startSelectionRow == this._endSelectionRow)
                {
                    return (row == this._startSelectionRow)
                        && (col >= this._startSelectionCol)
                        && (col <= this._endSelectionCol);
                }

                if (((col >= this._startSelectionCol) && (row == this._startSelectionRow))
                    || ((row > this._startSelectionRow) && (row < this._endSelectionRow))
                    || ((col <= this._endSelectionCol) && (row == this._endSelectionRow)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        #endregion

        /// <summary>the font bold and underline on weekends</summary>
        private Font _boldFont;

        /// <summary>
        /// The cached bold font was built from the old font, so it is dropped and rebuilt on next
        /// use.
        /// </summary>
        protected override void OnParentFontChanged(EventArgs e)
        {
            base.OnParentFontChanged(e);
            this._boldFont = null;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this._boldFont = null;
        }

        /// <summary>
        /// Built lazily from the current Font with bold and underline styles and kept until a font
        /// change clears it.
        /// </summary>
        private Font BoldFont
        {
            get
            {
                if (this._boldFont == null)
                {
                    this._boldFont = new Font(this.Font, FontStyle.Bold | FontStyle.Underline);
                }
                return this._boldFont;
            }
        }

        /// <summary>
        /// Steps back to the culture's first day of week and drops the time. Example: first day
        /// Monday (1) and d a Sunday (0) give diff -1, wrapped to 6, so d moves back six days to
        /// the preceding Monday.
        /// </summary>
        private DateTime ToFirstDayOfWeek(DateTime d)
        {
            DayOfWeek dow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            if (d.DayOfWeek != dow)
            {
                int diff = -(int)dow + (int)d.DayOfWeek;
                if (diff < 0)
                {
                    diff = 7 + diff;
                }
                d = d.AddDays(-diff);
            }

            return d.Date;
        }

        /// <summary>
        /// Row-major index added to the grid start, so row 0 column 0 is the grid's first day.
        /// </summary>
        private DateTime GetDate(int row, int col)
        {
            DateTime startDate = ToFirstDayOfWeek(this.FirstVisibleDate);
            int numDays = row * 7 + col;
            return startDate.AddDays(numDays);
        }

        #region Fields and properties

        private DateTime _firstVisibleTime;

        [Category("Appearance"),
         Localizable(true),
         Description("The first visible date.")]
        public DateTime FirstVisibleDate
        {
            get { return this._firstVisibleTime; }
            // Any value is rounded down to the first of its month; scroll bar, selection and
            // display are updated only when the month actually changes.
            set
            {
                DateTime oldFirstVisibleDate = this.FirstVisibleDate;
                this._firstVisibleTime = new DateTime(value.Year, value.Month, 1);

                if (this.FirstVisibleDate != oldFirstVisibleDate)
                {
                    this.UpdateVerticalScroll();
                    this.NarrowSelection();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Runs after the month has changed, so the stored cells are evaluated against the new
        /// month's grid. A range lying wholly outside the month is set to None; the start is
        /// clamped to the 1st, the end to the month's last day, and the anchor stays at whichever
        /// end it was on.
        /// </summary>
        private void NarrowSelection()
        {
            if (this.SelectionType != SelectionType.Period)
            {
                return;
            }
            DateTime from = GetDate(this._startSelectionRow, this._startSelectionCol);
            DateTime to = GetDate(this._endSelectionRow, this._endSelectionCol);
            DateTime achor = GetDate(this._selectionAnchorRow, this._selectionAnchorCol);
            // Records which end the anchor is on before the clamping below moves the ends.
            bool anchorAtStart = (achor == from);
            bool changed = false;
            if ((from >= this.FirstVisibleDate.AddMonths(1)) || (to < this.FirstVisibleDate))
            {
                this._selectionType = SelectionType.None;
                OnSelectionChanged(EventArgs.Empty);
            }
            if (from < this.FirstVisibleDate)
            {
                this._startSelectionRow = 0;
                // The 1st always lies in row 0, at its day offset from the grid start.
                this._startSelectionCol = (this.FirstVisibleDate - ToFirstDayOfWeek(this.FirstVisibleDate)).Days;
                changed = true;
            }
            if (to >= this.FirstVisibleDate.AddMonths(1))
            {
                // Grid index of the month's last day. Example: a grid starting two days before the
                // 1st of a 30-day month gives 2 + 30 - 1 = 31, which is row 4, column 3.
                int lastday = (this.FirstVisibleDate.AddMonths(1) - ToFirstDayOfWeek(this.FirstVisibleDate)).Days - 1;
                this._endSelectionRow = lastday / 7;
                this._endSelectionCol = lastday % 7;
                changed = true;
            }
            if (changed)
            {
                if (anchorAtStart)
                {
                    this._selectionAnchorRow = this._startSelectionRow;
                    this._selectionAnchorCol = this._startSelectionCol;
                }
                else
                {
                    this._selectionAnchorRow = this._endSelectionRow;
                    this._selectionAnchorCol = this._endSelectionCol;
                }
            }
            OnSelectionChanged(EventArgs.Empty);
        }

        #endregion
    }
}
