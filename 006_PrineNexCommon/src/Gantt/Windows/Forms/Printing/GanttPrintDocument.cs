/*
 * Prints a hierarchy chart as a grid of pages, with a table of column headers and rows, a time
 * scale strip beside the headers, and the chart sheet below the time scale. Each page is divided
 * into area rectangles in page coordinates. The content is also measured in chart coordinates
 * starting at 0,0. Each part is then drawn clipped to its area and translated by the page's
 * horizontal and vertical offset. The page count is PagesPerBand horizontal pages times the
 * vertical pages produced by splitting the rows. PageIndex maps to those two indices differently
 * depending on IsOverThenDownOrder.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using System;

namespace PrineNex.Common.Gantt.Windows.Forms.Printing
{   
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class GanttPrintDocument : PrineNex.Common.Windows.Forms.Printing.ExtendedPrintDocument
    {
        HierarchyChart _chart;
        RectangleF _ganttTableAreaBounds = RectangleF.Empty;
        private RectangleF _ganttTableGridAreaBounds = RectangleF.Empty;
        private RectangleF _ganttTableHeaderAreaBounds = RectangleF.Empty;
        RectangleF _timeScaleAreaBounds = RectangleF.Empty;
        RectangleF _ganttSheetAreaBounds = RectangleF.Empty;
        private RectangleF _ganttTableGridBounds = RectangleF.Empty;
        private RectangleF _ganttTableHeaderBounds = RectangleF.Empty;
        RectangleF _timeScaleBounds = RectangleF.Empty;
        RectangleF _ganttSheetBounds = RectangleF.Empty;
        /// <summary>
        /// Number of horizontal pages that one band of the timeline is spread over.
        /// </summary>
        int _pagesPerBand = 2;
        /// <summary>
        /// Table width captured when content bounds are computed. On later pages the table area
        /// width drops to zero when the table is not repeated, so the horizontal offset reads this
        /// instead.
        /// </summary>
        float _ganttTableAreaWidth;
        bool _repeatTable;
        int _columnNumber = 2;
        bool _printAllTimeRange = true;
        DateTime _firstDate;
        DateTime _lastDate;
        TimePrintContext _timeContext;
        /// <summary>
        /// Index of the first row on each vertical page. A row taller than the grid area repeats
        /// its index once for each extra page it spans.
        /// </summary>
        ArrayList _firstRowsIndices;
        int _vPages = 1;
        /// <summary>
        /// Grid height actually shown on the current page, recomputed on every page.
        /// </summary>
        float _actualClipHeight;
        /// <summary>
        /// Cleared at the start of each print job so the one-time bounds, page count and time
        /// context are rebuilt for that job.
        /// </summary>
        bool _initialized;
        /// <summary>
        /// Leaves the chart null; printing and page counting dereference it, so Chart must be
        /// assigned first.
        /// </summary>
        public GanttPrintDocument()
        {
            _chart = null;
            _firstDate = DateTime.Now;
            _lastDate = DateTime.Now;
            MustPrintFrame = true;
        }
        public GanttPrintDocument(HierarchyChart chart)
        {
            _chart = chart;
            _firstDate = chart.FirstVisibleTime;
            _lastDate = chart.LastVisibleTime;
            MustPrintFrame = true;
        }

        protected override void OnBeginPrint(PrintEventArgs ev)
        {
            base.OnBeginPrint(ev);
            _initialized = false;
        }
        /// <summary>
        /// Page count depends only on the grid area height, so only the table areas are measured
        /// before the rows are split into pages.
        /// </summary>
        public void ComputeNumberOfPages()
        {
            ComputeTableAreaBounds();
            UpdatePages();
        }
        /// <summary>
        /// Order matters: the time scale area is placed beside the table area, and the sheet area
        /// sits under the time scale and takes the grid area's height. Content bounds, the page
        /// split and the time context are built once the one-time block runs on a call where
        /// RepeatTable is set or PageIndex is zero; that page has the full table width, which the
        /// content widths are based on.
        /// </summary>
        void InitializeAreas()
        {
            ComputeTableAreaBounds();
            ComputeTimeScaleAreaBounds();
            ComputeGanttSheetAreaBounds();
            if (!_initialized) {
                _initialized = RepeatTable || PageIndex == 0;
                _ganttTableAreaWidth = _ganttTableAreaBounds.Width;
                ComputeGanttTableHeaderBounds();
                ComputeGanttTableGridBounds();
                ComputeTimeScaleBounds();
                ComputeGanttSheetBounds();
                UpdatePages();
                InitTimeContext();
            }
            _actualClipHeight = ComputeActualHeightClip();
        }
        /// <summary>
        /// The grid is drawn before the header because the grid clip also covers the header strip.
        /// The splitter is drawn after the state is restored so it uses untransformed page
        /// coordinates.
        /// </summary>
        protected override void OnPrintPageContent(PrintPageEventArgs ppea)
        {
            base.OnPrintPageContent(ppea);
            InitializeAreas();
            Graphics g = ppea.Graphics;
            GraphicsState state = g.Save();
            if (MustPrintGanttTable())
            {
                PrintGanttGridTable(ppea);
                PrintGanttHeaderTable(ppea);
            }
            PrintTimeScale(ppea);
            PrintGanttSheet(ppea);
            g.Restore(state);
            PrintSplitterLine(ppea);
        }
        void PrintSplitterLine(PrintPageEventArgs ppea)
        {
            if (MustPrintGanttTable())
            {
                Graphics g = ppea.Graphics;
                // With right-to-left layout the table sits at the right, so the line goes just
                // left of it instead of on its right edge.
                float x = !_chart.GanttSheet.IsRightToLeft() ? _ganttTableAreaBounds.Right : _ganttTableAreaBounds.X - 1;
                g.DrawLine(Pens.Black, x, _ganttTableAreaBounds.Top, 
                    x, FrameSize.Bottom);
            }
        }
        void PrintGanttHeaderTable(PrintPageEventArgs ppea)
        {
            Graphics g = ppea.Graphics;
            GraphicsState state = g.Save();
            try
            {
                g.IntersectClip(_ganttTableHeaderAreaBounds);
                ApplyGanttTableHeaderTransformer(g);
                _chart.GanttTable.PrintColumnsHeaders(ppea, _ganttTableHeaderBounds);
            }
            finally
            {
                g.Restore(state);
            }
        }
        void PrintGanttGridTable(PrintPageEventArgs ppea)
        {
            Graphics g = ppea.Graphics;
            GraphicsState state = g.Save();
            try
            {
                // The clip starts at the table's top and is one header height taller than the
                // visible grid. The header printed afterwards covers that top strip.
                RectangleF pageGridClipBounds = new RectangleF(_ganttTableAreaBounds.X, _ganttTableAreaBounds.Y,
                    _ganttTableAreaBounds.Width, ComputeGanttTableGridClipHeight());
                g.IntersectClip(pageGridClipBounds);
                ApplyGanttTableGridTransformer(g);
                _chart.GanttTable.PrintGrid(ppea, _ganttTableGridBounds);
            }
            finally
            {
                g.Restore(state);
            }
        }
        void PrintTimeScale(PrintPageEventArgs ppea)
        {
            Graphics g = ppea.Graphics;
            GraphicsState state = g.Save();
            try
            {
                g.IntersectClip(_timeScaleAreaBounds);
                ApplyTimeScaleTransformer(g);
                _chart.TimeScale.Print(ppea, TimePrintContext, _timeScaleBounds);
            }
            finally
            {
                g.Restore(state);
            }
        }
        void PrintGanttSheet(PrintPageEventArgs ppea)
        {
            Graphics g = ppea.Graphics;
            GraphicsState state = g.Save();
            try
            {
                RectangleF clipBounds = new RectangleF(_ganttSheetAreaBounds.X, _ganttSheetAreaBounds.Y,
                    _ganttSheetAreaBounds.Width, ComputeGanttSheetClipHeight());
                g.IntersectClip(clipBounds);
                ApplyGanttSheetTransformer(g);
                RectangleF printBounds = _ganttSheetBounds;
                // On the last vertical page the sheet is given twice the clip height instead of
                // the row-height sum.
                int verticalIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
                if (verticalIndex == _vPages - 1) printBounds.Height = clipBounds.Height * 2;
                _chart.GanttSheet.Print(ppea, TimePrintContext, printBounds);
            }
            finally
            {
                g.Restore(state);
            }
        }
        /// <summary>
        /// Read when computing the visible grid height of a page that ends inside a tall row.
        /// </summary>
        [Browsable(true), Category("Appearance"), Description("Indicates whether the truncated rows should be clipped.")]
        public bool ClipTruncatedRows { get; set; }
        [Browsable(true), Category("Appearance"), Description("The number of horizontal pages for the sheet.")]
        public int PagesPerBand
        {
            get { return _pagesPerBand; }
            set
            {
                // Zero or negative values are rejected, so the page count is never a multiple of
                // zero bands.
                if (value > 0) _pagesPerBand = value;
                else throw new ArgumentOutOfRangeException("PagesPerBand");
            }
        }
        [Browsable(true), DefaultValue(false), Category("Appearance"), Description("Indicates whether the table should be printed repeatedly on every page.")]
        public bool RepeatTable
        {
            get { return _repeatTable; }
            set { _repeatTable = value; }
        }
        [Browsable(true), DefaultValue(2), Category("Appearance"), Description("The number of columns to be printed.")]
		public int TableColumnCount
        {
            get { return _columnNumber; }
            set
            {
                // Zero is accepted and suppresses the table entirely, because MustPrintGanttTable
                // then returns false.
                if (value >= 0) _columnNumber = value;
                else throw new ArgumentOutOfRangeException("ColumnsNumber");
            }
        }
        [Browsable(false)]
        public DateTime FirstDate
        {
            get
            {
                // The stored date is returned only when PrintAllTimeRange is off; otherwise the
                // chart's full time bounds are used and the setter has no visible effect.
                if (!_printAllTimeRange)
                    return _firstDate;
                else return _chart.TimeBounds.StartTime;
            }
            set
            {
                _firstDate = value;
            }
        }
        [Browsable(false)]
        public DateTime LastDate
        {
            get
            {
                // As with FirstDate, the stored value applies only while PrintAllTimeRange is off.
                if (!_printAllTimeRange)
                    return _lastDate;
                else return _chart.GanttSheet.TimeBounds.EndTime;
            }
            set
            {
                _lastDate = value;
            }
        }
        [Browsable(true), DefaultValue(true), Category("Appearance"), Description("Indicates whether the whole range of dates must be printed.")]
        public bool PrintAllTimeRange
        {
            get { return _printAllTimeRange; }
            set { _printAllTimeRange = value; }
        }
        [Browsable(false)]
        internal RectangleF GanttTableAreaBounds { get { return _ganttTableAreaBounds; } }
        [Browsable(false)]
        internal RectangleF TimeScaleAreaBounds { get { return _timeScaleAreaBounds; } }
        [Browsable(false)]
        internal RectangleF GanttSheetAreaBounds { get { return _ganttSheetAreaBounds; } }
        [Browsable(true), Category("Data"), Description("The associated HierarchyChart.")]
        public HierarchyChart Chart
        {
            get { return _chart; }
            set
            {
                // Assigning a different chart resets the custom dates to its visible range.
                // Reassigning the same instance keeps any dates set since.
                if (!ReferenceEquals(_chart, value))
                {
                    _chart = value;
                    _firstDate = _chart.FirstVisibleTime;
                    _lastDate = _chart.LastVisibleTime;
                }
            }
        }
        [Browsable(false)]
        TimePrintContext TimePrintContext { get { return _timeContext; } }
        #region Printing processors
        #region Computing areas bounds
        void ComputeTableAreaBounds()
        {
            RectangleF clientPrintingArea = ClientPrintingArea;
            _ganttTableAreaBounds.Width = ComputeGanttTableAreaWidth();
            _ganttTableAreaBounds.Height = ClientPrintingArea.Height;
            // With right-to-left layout the table is aligned to the right edge of the printable
            // area.
            _ganttTableAreaBounds.X = _chart.GanttSheet.IsRightToLeft() ? clientPrintingArea.Right - _ganttTableAreaBounds.Width : clientPrintingArea.X;
            _ganttTableAreaBounds.Y = clientPrintingArea.Y;
            _ganttTableHeaderAreaBounds = _ganttTableAreaBounds;
            _ganttTableHeaderAreaBounds.Height = _chart.GanttTable.ColumnHeaderHeight;
            _ganttTableGridAreaBounds.X = _ganttTableHeaderAreaBounds.X;
            _ganttTableGridAreaBounds.Y = _ganttTableHeaderAreaBounds.Bottom;
            _ganttTableGridAreaBounds.Width = _ganttTableHeaderAreaBounds.Width;
            // The grid gets whatever height remains below the column headers, never below zero.
            _ganttTableGridAreaBounds.Height = Math.Max(0, _ganttTableAreaBounds.Height - _ganttTableHeaderAreaBounds.Height);
        }
        void ComputeTimeScaleAreaBounds()
        {
            // With left-to-right layout the time scale starts one unit right of the table, leaving
            // room for the splitter line. It starts at the table's own X when the table has no
            // width on this page.
            _timeScaleAreaBounds.X = _chart.GanttSheet.IsRightToLeft() ?
                ClientPrintingArea.X : _ganttTableAreaBounds.X + (_ganttTableAreaBounds.Width == 0 ? 0 : _ganttTableAreaBounds.Width + 1);
            _timeScaleAreaBounds.Y = _ganttTableAreaBounds.Y;
            _timeScaleAreaBounds.Width = ComputeTimeScaleAreaWidth();
            // Same height as the column headers, so the time scale lines up with them.
            _timeScaleAreaBounds.Height = _ganttTableHeaderAreaBounds.Height;
        }
        void ComputeGanttSheetAreaBounds()
        {
            _ganttSheetAreaBounds.X = _timeScaleAreaBounds.X;
            _ganttSheetAreaBounds.Y = _timeScaleAreaBounds.Bottom;
            _ganttSheetAreaBounds.Width = _timeScaleAreaBounds.Width;
            _ganttSheetAreaBounds.Height = _ganttTableGridAreaBounds.Height;
        }
        #endregion
        #region Computing bounds
        /// <summary>
        /// Content bounds start at 0,0. The transformers later move them into the page areas and
        /// shift them by the page offset.
        /// </summary>
        void ComputeGanttTableHeaderBounds()
        {
            _ganttTableHeaderBounds.X = 0;
            _ganttTableHeaderBounds.Y = 0;
            _ganttTableHeaderBounds.Width = _ganttTableAreaBounds.Width;
            _ganttTableHeaderBounds.Height = _chart.GanttTable.ColumnHeaderHeight;
        }
        void ComputeGanttTableGridBounds()
        {
            _ganttTableGridBounds.X = 0;
            _ganttTableGridBounds.Y = 0;
            _ganttTableGridBounds.Width = _ganttTableAreaBounds.Width;
            // Covers every row, not just one page; clipping limits what each page shows.
            _ganttTableGridBounds.Height = _chart.GanttTable.GetRowHeightSum();
        }
        void ComputeTimeScaleBounds()
        {
            _timeScaleBounds.X = 0;
            _timeScaleBounds.Y = 0;
            // Spans the whole band of horizontal pages, not one page.
            _timeScaleBounds.Width = ComputeTimeScaleWidth();
            _timeScaleBounds.Height = _timeScaleAreaBounds.Height;
        }
        void ComputeGanttSheetBounds()
        {
            _ganttSheetBounds.X = 0;
            _ganttSheetBounds.Y = 0;
            _ganttSheetBounds.Width = _timeScaleBounds.Width;
            _ganttSheetBounds.Height = _ganttTableGridBounds.Height;
        }
        #endregion
        #region Transforming
        void ApplyGanttTableGridTransformer(Graphics g)
        {
            // Besides the page's row offset, the grid is shifted up by the header height when
            // headers are visible, so it starts under the header strip at the top of the clip.
            g.TranslateTransform(_ganttTableGridAreaBounds.X, ComputeGanttTableGridPageOffsetY());
        }
        void ApplyGanttTableHeaderTransformer(Graphics g)
        {
            g.TranslateTransform(_ganttTableAreaBounds.X, _ganttTableAreaBounds.Y);
        }
        void ApplyTimeScaleTransformer(Graphics g)
        {
            g.TranslateTransform(ComputePageOffsetX(), _timeScaleAreaBounds.Y);
            
        }
        void ApplyGanttSheetTransformer(Graphics g)
        {
            g.TranslateTransform(ComputePageOffsetX(), ComputeGanttSheetPageOffsetY());
        }
        #endregion
        #region Should print GanttTable signs
        /// <summary>
        /// Over-then-down fills a band before moving down; down-then-over fills a column first.
        /// With PagesPerBand 2 and 3 vertical pages, page 4 is horizontal 0, vertical 2 in the
        /// first order and horizontal 1, vertical 1 in the second.
        /// </summary>
        bool IsFirstColumn()
        {
            // True for every page whose horizontal page index is zero.
            return (IsOverThenDownOrder ? PageIndex % PagesPerBand : PageIndex / _vPages) == 0;
        }
        bool MustPrintGanttTable()
        {
            // No table when no columns are requested or the chart has none.
            if (TableColumnCount == 0 || _chart.TableColumns.Count == 0)
                return false;
            return RepeatTable || IsFirstColumn();
        }
        #endregion
        #region Computing of vertical pages matrixes
        /// <summary>
        /// Packs rows greedily into pages of the grid area height. With grid height 100 and rows of
        /// 40, 50, 30, 250 and 20, the first rows are 0, 2, 3, 3, 3, 4. Rows 0 and 1 fit together.
        /// Row 2 is alone because adding 250 overflows. Row 3 fills three pages (100, 200, 300 ≥
        /// 250). Row 4 starts the sixth page.
        /// </summary>
        void ComputeVerticalPagesCount()
        {
            _firstRowsIndices = new ArrayList();
            _vPages = 1;
            GanttTable table = _chart.GanttTable;
            float gridHeight = _ganttTableGridAreaBounds.Height;
            // A zero-height grid cannot hold rows, so the split stops with an empty list and one
            // vertical page.
            if (gridHeight == 0) return;
            int rowCount = table.RowCount;
            int rowNumber = 0;
            float accumulatedHeight = 0;
            while (rowNumber < rowCount)
            {
                _firstRowsIndices.Add(rowNumber);
                float rowHeight = GetRowHeight(table, rowNumber);
                accumulatedHeight = rowHeight;
                if (rowHeight > gridHeight)
                {
                    float heightCounter = gridHeight;
                    while (heightCounter < rowHeight)
                    {
                        _firstRowsIndices.Add(rowNumber);
                        heightCounter += gridHeight;
                    }
                    ++rowNumber;
                    continue;
                }
                while (++rowNumber < rowCount)
                {
                    rowHeight = GetRowHeight(table, rowNumber);
                    if (accumulatedHeight + rowHeight > gridHeight)
                        break;
                    accumulatedHeight += rowHeight;
                }
            }
            _vPages = _firstRowsIndices.Count;
        }

        static float GetRowHeight(GanttTable table, int row)
        {
            // Height is the gap to the next row's position. The last row's end is taken as row 0's
            // position plus the sum of all row heights.
            return  (row < table.RowCount - 1 ? table.GetRowPosition(row + 1) : table.GetRowPosition(0) + table.GetRowHeightSum()) -
                    table.GetRowPosition(row);
        }
        void UpdatePages()
        {
            ComputeVerticalPagesCount();
            // For example, 2 pages per band and 6 vertical pages give 12 pages.
            SetPages(PagesPerBand * _vPages);
        }
        #endregion
        #region ComputingWidthAndBounds
        float ComputeGanttTableAreaWidth()
        {
            if (MustPrintGanttTable())
            {
                // Row header width plus the first TableColumnCount columns, capped at the
                // printable width. With a row header of 30 and columns of 100 and 80, the width is
                // 210.
                float width = _chart.RowHeadersVisible ? _chart.RowHeaderWidth : 0;
                int count = Math.Min(_columnNumber, _chart.TableColumns.Count);
                for (int i = 0; i < count; ++i) width += _chart.TableColumns[i].Width;
                return Math.Min(width, ClientPrintingArea.Width);
            }
            return 0;
        }
        float ComputeTimeScaleAreaWidth()
        {
            float width = ClientPrintingArea.Width;
            // The extra unit is the gap kept for the splitter line.
            if (MustPrintGanttTable()) width -= _ganttTableAreaBounds.Width + 1;
            return width;
        }
        float ComputeTimeScaleWidth()
        {
            // With the table repeated, each page in the band loses the table width; otherwise only
            // the first does. With width 800, table 200 and 2 pages, this gives 1200 and 1400
            // respectively.
            return ClientPrintingArea.Width * PagesPerBand - (RepeatTable ? _ganttTableAreaBounds.Width * PagesPerBand : _ganttTableAreaBounds.Width);
        }

        #endregion
        #region ComputingOffsetters
        /// <summary>
        /// Shifts the band so the current horizontal page shows its slice. Without a repeated
        /// table, with printable X 0, width 800 and table 200, page 0 draws content x 0 at paper x
        /// 201. Page 1 has no table, so content x 600 lands at paper x 0.
        /// </summary>
        float ComputePageOffsetX()
        {
            float offset = _timeScaleAreaBounds.X;
            int horizontalIndex = IsOverThenDownOrder ? PageIndex % PagesPerBand : PageIndex / _vPages;
            if (_chart.GanttSheet.IsRightToLeft())
            {
                float breadth = RepeatTable ? _timeScaleAreaBounds.Width : ClientPrintingArea.Width;
                // Right-to-left counts pages from the far end: the last horizontal page is
                // unshifted, and each earlier page moves one page width further.
                offset -= (PagesPerBand - 1 - horizontalIndex) * breadth;
            }
            else if (RepeatTable)
            {
                offset -= horizontalIndex * _timeScaleAreaBounds.Width;
            }
            else
            {
                offset -= horizontalIndex * ClientPrintingArea.Width;
                if (horizontalIndex > 0) offset += _ganttTableAreaWidth;
            }
            return offset;
        }        
        float GetFirstRowOffset()
        {
            GanttTable table = _chart.GanttTable;
            return table.ColumnHeadersVisible ? table.ColumnHeaderHeight : 0;
        }

        /// <summary>
        /// Distance from row 0 to the page's first row, plus one grid height for each earlier page
        /// that began with the same row. In the split example, vertical page 4 gets position(3)
        /// minus position(0) plus 200, so it shows the tall row's third slice.
        /// </summary>
        float ComputeDeltaPageOffsetY(int vIndex)
        {
            int f = (int)_firstRowsIndices[vIndex];
            float delta = _chart.GanttTable.GetRowPosition(f) - _chart.GanttTable.GetRowPosition(0);
            for (int i = vIndex - 1; i >= 0 && f == (int)_firstRowsIndices[i]; --i)
                delta += _ganttTableGridAreaBounds.Height;
            return delta;
        }
        float ComputeGanttSheetPageOffsetY()
        {
            float offset = _ganttSheetAreaBounds.Y;
            int vIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
            return offset - ComputeDeltaPageOffsetY(vIndex);
        }
        float ComputeGanttTableGridPageOffsetY()
        {
            int vIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
            return _ganttTableGridAreaBounds.Y - GetFirstRowOffset() - ComputeDeltaPageOffsetY(vIndex);
        }
        #endregion
        #region TimeContext
        void InitTimeContext()
        {
            DateTime start = FirstDate;
            DateTime end = LastDate;
            float w = _ganttSheetBounds.Width;
            // The time line spans the full sheet width of the band.
            _timeContext = new TimePrintContext(new DateTimeInterval(start, end), w);
            LinearTimeLine ltl = _timeContext.TimeLine as LinearTimeLine;
            // Zoom limits are widened so any interval can be mapped onto that width.
            if (ltl != null) {
                ltl.MinZoom = 0;
                ltl.MaxZoom = 3.4028234663852886E+38;
            }
            if (PrintAllTimeRange)
            {
                int margin = _chart.GanttSheet.TimeMargin;
                double end1 = end.Ticks, start1 = start.Ticks;
                // Widens the interval so the real start and end fall one margin inside each edge.
                // With width 1000, margin 100 and a range of days 0 to 8, this gives days -1 to 9.
                // That is 100 units per day, placing the start at 100 and the end at 900.
                double start2 = (margin * end1 + (margin - w) * start1) / (2 * margin - w);
                double end2 = end1 + start1 - start2;
                start = new DateTime((long)start2);
                end = new DateTime((long)end2);
                _timeContext.TimeLine.SetTimeInterval(start, end, w);
                // The context's interval is replaced as well, so StartTime and EndTime report the
                // widened range.
                _timeContext._interval = new DateTimeInterval(start, end);
            }
        }
        #endregion
        #region Clip calculation
        /// <summary>
        /// Grid height to show on this page, at most the grid area height. On the last vertical
        /// page the full table area height is returned.
        /// </summary>
        float ComputeActualHeightClip()
        {
            int vIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
            int r1 = (int)_firstRowsIndices[vIndex];
            if (vIndex + 1 < _firstRowsIndices.Count)
            {
                int r2 = (int)_firstRowsIndices[vIndex + 1];
                // The next page continues the same tall row, so this page is filled completely.
                if (r1 == r2) return _ganttTableGridAreaBounds.Height;
                float f;
                if (ClipTruncatedRows)
                {
                    // Shows only the part of the first row left over after full-page slices, plus
                    // the whole rows up to the next page's first row. For the 250 row's last page
                    // in the split example, this is 250 % 100 = 50.
                    f = _chart.GanttTable.GetRowHeight(r1) % _ganttTableGridAreaBounds.Height;
                    f += _chart.GanttTable.GetRowPosition(r2) -
                    _chart.GanttTable.GetRowPosition(r1 + 1);
                }
                else
                {
                    // Whole rows from the page's first row to the next page's first row, so a row
                    // that would be cut off moves to the next page. In the split example the first
                    // page gets 90.
                    f = _chart.GanttTable.GetRowPosition(r2) -
                    _chart.GanttTable.GetRowPosition(r1);
                }
                return Math.Min(f, _ganttTableGridAreaBounds.Height);
            }
            return _ganttTableAreaBounds.Height;
        }
        float ComputeGanttTableGridClipHeight()
        {
            // The grid clip starts at the table's top, so the header height is added.
            return _chart.GanttTable.ColumnHeaderHeight + _actualClipHeight;
        }
        float ComputeGanttSheetClipHeight()
        {
            int vIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
            // For the last of 3 vertical pages this returns three times the sheet area height.
            if (vIndex == _vPages - 1)
                return _ganttSheetAreaBounds.Height * (vIndex + 1);
            return _actualClipHeight;
        }
        #endregion
        #endregion
    }
}
