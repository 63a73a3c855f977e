/*
 * Supplies a DevExpress range control with a day-based timeline that draws a date ruler, stacked
 * planning activities and a line for the current moment. SetRange builds Data, with one entry per
 * calendar day. Every mapping goes from a date to a fractional day index (MapToIndex) and then
 * from that index to a pixel (MapIndexToPixel), scaled by the normalized ruler delta and the
 * activities box width. Each DrawContent call runs a fixed sequence: ruler, milestone measurement,
 * row assignment for activities, the AfterCalculation notification, then scrolled drawing of
 * activities and the unscrolled day line. HitTest reads the activity boxes laid out during
 * painting.
 */
using PrineNex.Common.Windows.Controls.GdiLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Data;
using System.Xml.Linq;

namespace PrineNex.Common.Windows.Controls.DateTimeRangeClient
{
    public class IQPlanningClient : IRangeControlClient, IDisposable
    {
        /// <summary>
        /// Key for RangeChanged subscribers in Events; it is static, so all instances share the key
        /// object while each instance keeps its own handler list.
        /// </summary>
        private static readonly object rangeChanged = new object();

        /// <summary>
        /// Number of stacked rows that CalculateActivities needs so no two activity boxes overlap;
        /// it is reset to 1 on each layout and only grows while activities are placed.
        /// </summary>
        private int GridLines;

        public delegate void AfterCalculationHandler(object sender);
        /// <summary>
        /// Raised in DrawContent after layout and before drawing, so a handler can read
        /// CalculatedLineHeight and CalculatedHeight and adjust ScrollPosition before the
        /// activities are drawn with it.
        /// </summary>
        public event AfterCalculationHandler AfterCalculation;

        public List<RangeActivity> Activities { get { return activities; } }
        public string NoPlanningsText { get; set; }

        /// <summary>
        /// Index of the initially selected start date
        /// </summary>
        public int InitialSelectionMin { get; set; }

        /// <summary>
        /// Index of the initially selected end date
        /// </summary>
        public int InitialSelectionMax { get; set; }

        public Pen DayLinePen { get; set; }

        /// <summary>
        /// Height of the content rectangle from the last DrawContent, set at the end of painting.
        /// </summary>
        public int VisibleRectHeight { get; set; }
        /// <summary>
        /// Ruler height plus one clamped line height per row; CalculateHeights computes it from the
        /// row count of the previous layout.
        /// </summary>
        public int CalculatedHeight { get; set; }
        /// <summary>
        /// Row height clamped into MinLineHeight..MaxLineHeight; RefreshActivity overwrites it with
        /// the content height divided by GridLines on every call.
        /// </summary>
        public int CalculatedLineHeight { get; private set; }
        /// <summary>
        /// Vertical pixel offset subtracted while drawing activities and added to HitTest points;
        /// the ruler and the day line are drawn without it.
        /// </summary>
        public int ScrollPosition { get; set; }

        public int LineHeight { get; private set; }
        public int MinLineHeight { get; set; }
        public int MaxLineHeight { get; set; }
        public Font TextFont { get; set; }

        /// <summary>
        /// Ruler step counted in days, that is, in Data indexes; NormalizedRulerDelta divides it by
        /// BarCount.
        /// </summary>
        int rulerDelta = 1;
        List<Func<DateTime, string>> stringFuncPriorityList = new List<Func<DateTime, string>>();

        /// <summary>
        /// Layout box that follows the content rectangle; DrawContent sets its margins, and its
        /// ContentBox is the area activity rows are laid out in.
        /// </summary>
        SimpleBox activitiesBox = new SimpleBox();
        List<RangeActivity> activities = new List<RangeActivity>();
        List<object> ruler = new List<object>();

        /// <summary>
        /// Builds the string format first, then the day table and selection indexes, and finally
        /// the orange 2-pixel pen for the current-time line.
        /// </summary>
        public IQPlanningClient(DateTime startDateSelection, DateTime endDateSelection, DateTime minDateValue, DateTime maxDateValue)
        {
            InitControl();
            SetRange(startDateSelection, endDateSelection, minDateValue, maxDateValue);
            DayLinePen = new Pen(Color.Orange, 2f);
        }

        public string ValueToString(double normalizedValue)
        {
            return normalizedValue.ToString();
        }

        public void OnRangeControlChanged(IRangeControl rangeControl)
        {
        }

        public void OnRangeChanged(object rangeMinimum, object rangeMaximum)
        {
        }

        private void InitControl()
        {
            // A copy of StringFormat.GenericTypographic, so changing alignment and trimming here
            // does not affect other users of it.
            this.defaultStringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
            // Text is centered both ways with ellipsis trimming; DrawContent uses this format as
            // the default for all text drawn through GraphicsWrapper.
            this.defaultStringFormat.Alignment = StringAlignment.Center;
            this.defaultStringFormat.LineAlignment = StringAlignment.Center;
            this.defaultStringFormat.Trimming = StringTrimming.EllipsisCharacter;
        }

        private void InitData(DateTime startDateSelection, DateTime endDateSelection, DateTime minDataValue, DateTime maxDataValue)
        {
            // Both bounds are cut to midnight, so Data holds one entry per calendar day,
            // inclusive: a minimum on day 1 and a maximum on day 10 give 10 entries, indexes 0 to
            // 9.
            MinValue = minDataValue.Date;
            MaxValue = maxDataValue.Date;

            TimeSpan ts = (MaxValue.Date - MinValue);
            // If the maximum falls more than one day before the minimum, the length is negative
            // and the allocation throws OverflowException.
            Data = new DateTime[ts.Days + 1];
            // Both selection indexes stay 0 when the chosen dates fall outside the table; because
            // of the else, a start and end on the same day set only InitialSelectionMin.
            InitialSelectionMin = InitialSelectionMax = 0;

            for (int i = 0; i < Data.Length; i++)
            {
                DateTime dt = MinValue.Date.AddDays(i);
                if (dt == startDateSelection.Date)
                    InitialSelectionMin = i;
                else
                    if (dt == endDateSelection.Date)
                        InitialSelectionMax = i;
                Data[i] = dt;
            }
        }

        /// <summary>
        /// Replaces Data, MinValue and MaxValue but keeps the activities; the next DrawContent lays
        /// them out against the new days.
        /// </summary>
        public void SetRange(DateTime startDateSelection, DateTime endDateSelection, DateTime minDateValue, DateTime maxDateValue)
        {
            InitData(startDateSelection, endDateSelection, minDateValue, maxDateValue);
        }

        /// <summary>
        /// Data to visualize
        /// </summary>
        public DateTime[] Data { get { return data; } private set { data = value; } }
        private DateTime[] data;

        /// <summary>
        /// Maximum datetime value of the range;
        /// </summary>
        public DateTime MaxValue { get { return maxValue; } private set { maxValue = value; } }
        private DateTime maxValue;

        /// <summary>
        /// Minimum datetime value of the range;
        /// </summary>
        public DateTime MinValue { get { return minValue; } private set { minValue = value; } }
        private DateTime minValue;

        protected EventHandlerList Events
        {
            get
            {
                if (events == null)
                {
                    events = new EventHandlerList();
                }
                return events;
            }
        }

        /// <summary>
        /// Maps Index to the corresponding DateTime contained in the Data collection.
        /// </summary>
        /// <param name="index">Index of a date</param>
        /// <returns></returns>
        public DateTime MapIndexToDate(int index)
        {
            // Indexes outside 0..Data.Length-1 throw IndexOutOfRangeException.
            return Data[index];
        }

        /// <summary>
        /// Maps DateTime to the corresponding index of the Data collection (float value).
        /// </summary>
        /// <param name="date">An exact datetime value, then the integer part of the result will be the index, except for when the time is not equal to 12:00 am </param>
        /// <returns></returns>
        public double MapToIndex(DateTime date)
        {
            // Scans the days linearly for the date's day and adds its time of day as a fraction:
            // three days after MinValue at 18:00 gives 3 + 18/24 = 3.75. A date outside the table
            // returns -1, which callers see as a negative pixel.
            int i1 = -1;
            double part = 0;
            for (int i = 0; i < Data.Length; i++)
            {
                DateTime dt = minValue.Date.AddDays(i);
                if (dt == date.Date)
                {
                    i1 = i;
                    part = (date - dt).TotalHours;
                    break;
                }
            }
            return i1 + part / 24;
        }

        #region IQPlanningClient Implementation

        /// <summary>
        /// Exposes this instance as the interface so explicitly implemented members such as
        /// NormalizedRulerDelta can be reached.
        /// </summary>
        public IRangeControlClient IClient { get { return this; } }

        protected void RaiseRangeChanged()
        {
            RangeChangedEventHandler handler = Events[rangeChanged] as RangeChangedEventHandler;
            if (handler != null)
            {
                RangeControlRangeEventArgs e = new RangeControlRangeEventArgs();
                e.Range = new RangeControlRange();
                handler(this, e);
            }
        }

        #endregion

        #region IQPlanningClient Members

        bool IRangeControlClient.IsValidType(Type type)
        {
            return true;
        }

        void IRangeControlClient.UpdateHotInfo(RangeControlHitInfo hitInfo)
        {
        }

        void IRangeControlClient.UpdatePressedInfo(RangeControlHitInfo hitInfo)
        {
        }

        void IRangeControlClient.OnClick(RangeControlHitInfo hitInfo)
        {
        }

        bool IRangeControlClient.IsValid { get { return true; } }
        string IRangeControlClient.InvalidText { get { return "i n v a l i d"; } }
        object IRangeControlClient.GetOptions() { return this; }

        #region Event IQPlanningClient.RangeChanged

        event ClientRangeChangedEventHandler IRangeControlClient.RangeChanged
        {
            // Subscriptions are kept in the lazily created Events list under the rangeChanged key,
            // not in a field-backed event.
            add { this.Events.AddHandler(rangeChanged, value); }
            remove { this.Events.RemoveHandler(rangeChanged, value); }
        }

        #endregion

        void IRangeControlClient.OnRangeChanged(object rangeMinimum, object rangeMaximum)
        {
        }

        bool IRangeControlClient.SupportOrientation(Orientation orientation)
        {
            // Only horizontal orientation is accepted.
            return orientation != Orientation.Vertical;
        }

        bool IRangeControlClient.DrawRuler(RangeControlPaintEventArgs e)
        {
            return true;
        }

        bool IRangeControlClient.IsCustomRuler { get { return true; } }

        string IRangeControlClient.RulerToString(int index)
        {
            DateTime date = Data[index];
            return string.Empty;
        }

        List<object> IRangeControlClient.GetRuler(RulerInfoArgs e)
        {
            return null;
        }

        /// <summary>
        /// Typed as object for the interface; the setter casts, so anything other than a boxed int
        /// throws InvalidCastException.
        /// </summary>
        public object RulerDelta { get { return rulerDelta; } set { rulerDelta = (int)value; } }
        double IRangeControlClient.NormalizedRulerDelta
        {
            get
            {
                // Fraction of the whole range that one ruler step covers: with 11 days BarCount is
                // 10, and a delta of 1 gives 0.1. A single-day range has BarCount 0 and falls back
                // to 1.
                if (BarCount > 0)
                    return (double)rulerDelta / (double)BarCount;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Converts between the control's 0..1 values and day indexes: with BarCount 10, 0.37
        /// becomes index 3 (truncated), and index 3 becomes 0.3.
        /// </summary>
        object IRangeControlClient.GetValue(double normalizedValue) { return (int)(normalizedValue * BarCount); }
        double IRangeControlClient.GetNormalizedValue(object value) { return (double)(int)value / (double)BarCount; }

        private StringFormat defaultStringFormat;
        void IRangeControlClient.DrawContent(RangeControlPaintEventArgs e)
        {
            Rectangle r = e.ContentBounds;

            GraphicsWrapper gw = new GraphicsWrapper(e.Graphics, true);
            gw.SetDefaultStringFormat(this.defaultStringFormat);
            gw.Font = this.TextFont;

            // The whole surface is cleared on each paint because everything below is redrawn.
            gw.g.Clear(Color.White);

            // The ruler rectangle below takes the height that ContentBox leaves of r, so these
            // margins decide how tall the ruler strip is.
            activitiesBox.Location = r.Location;
            activitiesBox.Size = r.Size;
            activitiesBox.Margin.Top = 15;
            activitiesBox.Margin.Bottom = 3;

            gw.g.ResetTransform();

            // The ruler and heights are computed only when there are activities; with none,
            // DrawActivities draws the empty-state text instead.
            if (Activities.Count > 0)
            {
                DateTimeRuler ruler = this.FindRulerUnit(gw, r);
                Rectangle rulerRect = new Rectangle(r.X, r.Y, activitiesBox.ContentBox.Width, r.Size.Height - activitiesBox.ContentBox.Height);
                DrawRuler(gw, ruler, rulerRect);
                // Runs before CalculateActivities, so GridLines still holds the row count of the
                // previous layout (0 before the first paint).
                CalculateHeights(rulerRect);

            }


            gw.g.ResetTransform();
            // Milestones are measured before layout because RefreshActivity sizes milestone boxes
            // from these widths.
            RefreshMilestones(gw, r);
            CalculateActivities(r);

            if (AfterCalculation != null)
            {
                AfterCalculation(this);
            }

            // Only activities scroll: the transform is undone right after drawing them, so the day
            // line stays fixed.
            gw.g.TranslateTransform(0, -ScrollPosition);
            DrawActivities(gw, r);
            gw.g.TranslateTransform(0, ScrollPosition);

            DrawDayLine(gw, r);

            VisibleRectHeight = r.Height;
        }

        private void CalculateHeights(Rectangle rulerRect)
        {
            CalculatedLineHeight = TurncatToRange(LineHeight, MinLineHeight, MaxLineHeight);
            CalculatedHeight = CalculatedLineHeight * GridLines + rulerRect.Height;
        }

        private void DrawDayLine(GraphicsWrapper gw, Rectangle r)
        {
            if (DayLinePen == null)
                return;

            // Current time as a fractional index, including the time of day; it is -1 when today
            // is outside Data, and then no line is drawn.
            double index = MapToIndex(DateTime.Now);
            if (index >= 0)
            {
                int x = MapIndexToPixel(index);
                Point p1 = new Point(r.X + x, r.Y);
                Point p2 = new Point(r.X + x, r.Y + r.Height);
                gw.g.DrawLine(DayLinePen, p1, p2);
            }
        }

        private void RefreshMilestones(GraphicsWrapper gw, Rectangle r)
        {
            foreach (var pi in activities.Where(a => a.IsMilestone))
            {
                // Stores the label width and the symbol width that DrawMSSymbol returns when
                // called with true.
                pi.MileStoneTextWidth = (int)gw.MeasureText(pi.Name, r, gw.DefaultStringFormat).Width;
                pi.MileStoneSymbolWidth = pi.DrawMSSymbol(gw, r, true);
            }
        }

        private void CalculateActivities(Rectangle r)
        {
            // Assigns rows greedily in list order. Each activity starts on the current last row
            // and moves down one row for each overlap with an already placed box, until a full
            // pass finds none. When it passes the last row, GridLines grows and all placed
            // activities are re-laid, since row height is content height divided by GridLines.
            // Example: A goes on row 1; B overlaps A, so it moves to row 2, GridLines becomes 2
            // and A shrinks to half height; C, which misses B, starts and stays on row 2.
            GridLines = 1;
            List<RangeActivity> list = new List<RangeActivity>();
            RefreshActivities(activities);
            foreach (var pi in activities)
            {
                bool intersect = false;

                pi.GridLine = GridLines;

                do
                {
                    intersect = false;
                    foreach (RangeActivity pi2 in list)
                    {
                        // Recomputed inside the loop because GridLine or the row height may have
                        // changed since the previous comparison.
                        RefreshActivity(pi);

                        Rectangle piRect = pi.Box.GetBoundingBox();
                        Rectangle pi2Rect = pi2.Box.GetBoundingBox();

                        if (pi2Rect.IntersectsWith(piRect))
                        {
                            intersect = true;
                            pi.GridLine++;
                            if (pi.GridLine > GridLines)
                            {
                                GridLines = pi.GridLine;
                                RefreshActivities(list);
                            }
                        }
                    }
                }
                while (intersect);

                list.Add(pi);
            }
        }

        /// <summary>
        /// Clamps into [min, max]; if min exceeds max, min wins: (5, 10, 8) gives 10.
        /// </summary>
        private int TurncatToRange(int num, int min, int max)
        {
            return Math.Max(Math.Min(num, max), min); ;
        }

        private void RefreshActivities(List<RangeActivity> list)
        {
            list.ForEach(a => RefreshActivity(a));
        }

        private void RefreshActivity(RangeActivity ra)
        {
            Rectangle bounds = activitiesBox.ContentBox;
            // Content height divided by the row count, then clamped: 90 pixels over 3 rows gives
            // 30 before clamping.
            CalculatedLineHeight = bounds.Height / GridLines;
            CalculatedLineHeight = TurncatToRange(CalculatedLineHeight, MinLineHeight, MaxLineHeight);

            // Rows are numbered from 1, so row 1 sits at Y 0 relative to the content box.
            ra.Box.Y = CalculatedLineHeight * (ra.GridLine - 1);
            ra.Box.Height = CalculatedLineHeight;

            double a = MapToIndex(ra.StartDate);
            ra.Box.X = MapIndexToPixel(a);

            // A milestone is centered on its date by shifting left half the symbol width, and its
            // box spans the symbol plus the label.
            if (ra.IsMilestone)
            {
                ra.Box.X -= ra.MileStoneSymbolWidth / 2;
                ra.Box.Width = ra.MileStoneTextWidth + ra.MileStoneSymbolWidth;
                ra.Box.BackgroundColor = ra.PlanningColor;
            }

            // A bar spans from its start date's pixel to its end date's pixel, and its gradient is
            // sized to that box.
            if (!ra.IsMilestone)
            {
                double b = MapToIndex(ra.EndDate);
                ra.Box.Width = MapIndexToPixel(b) - MapIndexToPixel(a);
                ra.Box.BackgroundBrush = GetGradientBrush(ra.PlanningColor, ra.Box.ContentBox);
            }
        }

        private Brush GetGradientBrush(Color color, Rectangle rect)
        {
            // A zero-width or zero-height rectangle cannot define a LinearGradientBrush, so a
            // solid black brush is returned instead.
            if (rect.Width == 0 || rect.Height == 0)
                return new SolidBrush(Color.Black);

            Color brighter = color;
            // Each channel is raised by 23 and capped at 255: (240, 100, 20) becomes (255, 123,
            // 43).
            Color lighter = Color.FromArgb(Math.Min(color.R + 23, 255), Math.Min(color.G + 23, 255), Math.Min(color.B + 23, 255));

            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(rect);
            Blend blend = new Blend();
            blend.Positions = new float[] { 0.0F, 0.5F, 1F };
            // Factor 0 means the start color and 1 means the end color, so the bar is lighter at
            // top and bottom and shows the base color in the middle.
            blend.Factors = new float[] { 0.0F, 1.0F, 0.0F };

            return new LinearGradientBrush(rect, lighter, brighter, LinearGradientMode.Vertical) { Blend = blend };
        }

        private int MapIndexToPixel(double index)
        {
            // Index times the fraction of the range per ruler step times the box width: with
            // BarCount 10, delta 1 and width 500, index 3.75 maps to 187.
            return (int)(index * ((IClient.NormalizedRulerDelta) * activitiesBox.Size.Width));
        }

        private DateTime GetDrawDateTime(DateTimeRuler ruler, DateTime currentDateTime)
        {
            // Moves a tick back to the start of its period: Monday for the week units, the month
            // start for the month and quarter units, January 1 for years; other units keep the
            // date.
            DateTime drawFromDate = currentDateTime;
            switch (ruler.CurrentRulerUnit)
            {
                case DateTimeRuler.RulerUnit.ShortWeekDay:
                    drawFromDate = currentDateTime.StartOfWeek(DayOfWeek.Monday);
                    break;
                case DateTimeRuler.RulerUnit.WeekDay:
                    drawFromDate = currentDateTime.StartOfWeek(DayOfWeek.Monday);
                    break;
                case DateTimeRuler.RulerUnit.WeekOfYear:
                    drawFromDate = currentDateTime.StartOfWeek(DayOfWeek.Monday);
                    break;
                case DateTimeRuler.RulerUnit.MonthShort:
                    drawFromDate = currentDateTime.StartOfMonth();
                    break;
                case DateTimeRuler.RulerUnit.Month:
                    drawFromDate = currentDateTime.StartOfMonth();
                    break;
                case DateTimeRuler.RulerUnit.Quarter:
                    drawFromDate = currentDateTime.StartOfMonth();
                    break;
                case DateTimeRuler.RulerUnit.Year:
                    drawFromDate = currentDateTime.StartOfYear();
                    break;
            }
            return drawFromDate;
        }

        private DateTime GetComparisonDateTime(DateTimeRuler ruler, DateTime currentDate)
        {
            // Adds one period: seven days for the week units, one month for the month, quarter and
            // year units; other units return the date unchanged. DrawRuler uses this to let its
            // walk pass MaxValue by one such step.
            DateTime drawToDate = currentDate;
            switch (ruler.CurrentRulerUnit)
            {
                case DateTimeRuler.RulerUnit.ShortWeekDay:
                    drawToDate = currentDate.AddDays(7);
                    break;
                case DateTimeRuler.RulerUnit.WeekDay:
                    drawToDate = currentDate.AddDays(7);
                    break;
                case DateTimeRuler.RulerUnit.WeekOfYear:
                    drawToDate = currentDate.AddDays(7);
                    break;
                case DateTimeRuler.RulerUnit.MonthShort:
                    drawToDate = currentDate.AddMonths(1);
                    break;
                case DateTimeRuler.RulerUnit.Month:
                    drawToDate = currentDate.AddMonths(1);
                    break;
                case DateTimeRuler.RulerUnit.Quarter:
                    drawToDate = currentDate.AddMonths(1);
                    break;
                case DateTimeRuler.RulerUnit.Year:
                    drawToDate = currentDate.AddMonths(1);
                    break;
            }
            return drawToDate;
        }

        private void DrawRuler(GraphicsWrapper gw, DateTimeRuler ruler, Rectangle rulerArea)
        {
            int x = 0;
            DateTime currentDate = MinValue;
            // Walks ticks from MinValue until past the right edge or past MaxValue plus one
            // period.
            while (x < rulerArea.Width && currentDate <= GetComparisonDateTime(ruler, this.MaxValue))
            {
                DateTime drawFromDate = GetDrawDateTime(ruler, currentDate);
                // A period that starts before the range is drawn from the walk date instead, so
                // the first label sits at index 0 rather than off to the left.
                if (drawFromDate < this.MinValue)
                    drawFromDate = currentDate;

                double dx = MapToIndex(drawFromDate);
                x = MapIndexToPixel(dx);

                // MapToIndex gives -1 for dates outside Data, which maps to a negative pixel and
                // ends the walk.
                if (x < 0)
                    break;

                double dx2 = MapToIndex(ruler.NextDateFunc(currentDate));
                int x2 = MapIndexToPixel(dx2);

                // A next tick beyond the table has no pixel, so the last cell runs to the ruler's
                // right edge.
                if (x2 < 0)
                    x2 = rulerArea.Width;

                Point lp = rulerArea.Location;
                lp.X += x;
                Rectangle b = new Rectangle(lp, new Size(x2 - x, rulerArea.Height));
                Point tp = lp;
                tp.X += 5;
                // Each cell gets a vertical tick at its left edge, and its label starts 5 pixels
                // to the right of that tick.
                gw.g.DrawLine(new Pen(gw.ForegroundColor),
                    b.Location,
                    new Point(b.Location.X, b.Location.Y + b.Height));
                b = new Rectangle(tp, new Size(x2 - x, rulerArea.Height));
                gw.DrawText(ruler.ToStringFunc(drawFromDate), b, ContentAlignment.TopLeft);
                currentDate = ruler.NextDateFunc(currentDate);
            }
        }

        private DateTimeRuler FindRulerUnit(GraphicsWrapper gw, Rectangle r)
        {
            // Asks DateTimeRulerManager for a unit over the content width, passing 5 as the
            // minimal tick count and a 3-pixel text margin.
            int minimalTickCount = 5;
            int margin = 3;

            DateTimeRulerManager rm = new DateTimeRulerManager() { RulerTextMargin = margin };
            return rm.FindBestRulerUnit(gw, MinValue, MaxValue, minimalTickCount, r.Width);
        }

        private void DrawActivities(GraphicsWrapper gw, Rectangle r)
        {
            Rectangle bounds = activitiesBox.ContentBox;
            // Activity boxes are relative to the content box, so drawing is shifted to its corner
            // here and shifted back at the end.
            gw.g.TranslateTransform(bounds.X, bounds.Y);

            foreach (RangeActivity ra in Activities)
            {
                var gradientBrush = ra.Box.BackgroundBrush as LinearGradientBrush;
                if (gradientBrush != null && gradientBrush.LinearColors.Count() >= 1)
                {
                    // Label color follows the bar's base color: a channel average of 130 or less,
                    // such as (40, 60, 80) averaging 60, gets white text; brighter bars and bars
                    // without a gradient get black.
                    Color color = gradientBrush.LinearColors[1];
                    if ((color.R + color.G + color.B) / 3 <= 130)
                        gw.ForegroundBrush = new SolidBrush(Color.White);
                    else
                        gw.ForegroundBrush = new SolidBrush(Color.Black);
                }
                else
                    gw.ForegroundBrush = new SolidBrush(Color.Black);

                ra.Draw(gw, new Rectangle(0, 0, bounds.Width, bounds.Height));
            }

            using (gw.GetManualResourceHandle())
            {
                Font f = gw.Font;
                // The 16-point bold font is swapped in only for the empty-state text and restored
                // afterwards.
                gw.Font = new Font(gw.Font.Name, 16, FontStyle.Bold);
                if (Activities.Count == 0)
                    gw.DrawText(NoPlanningsText, r, null);
                gw.Font = f;
            }
            gw.g.TranslateTransform(-bounds.X, -bounds.Y);
        }

        private int BarCount
        {
            // Number of day steps between the first and last day: 11 days give 10, and a single
            // day gives 0.
            get { return Data.Length - 1; }
        }

        int IRangeControlClient.RangeBoxTopIndent { get { return 0; } }

        /// <summary>
        /// See DevExpress.XtraEditors.IRangeControlClient.RangeBoxBottomIndent
        /// </summary>
        int IRangeControlClient.RangeBoxBottomIndent
        {
            get { return 0; }
        }

        void IRangeControlClient.ValidateRange(NormalizedRangeInfo info)
        {
            // Snaps the selection to whole days and widens a collapsed one to two days: with
            // BarCount 10, 0.42 and 0.45 both give 4, so the range becomes 4..6 (0.4..0.6); at the
            // end, 10 and 10 become 8..10.
            int min = (int)(info.Range.Minimum * BarCount);
            int max = (int)(info.Range.Maximum * BarCount);
            if (max == min)
            {
                max = Math.Min(min + 2, BarCount);
                min = Math.Max(max - 2, 0);
            }
            info.Range.Minimum = (double)min / BarCount;
            info.Range.Maximum = (double)max / BarCount;
        }

        void IRangeControlClient.OnResize()
        {
        }

        void IRangeControlClient.Calculate(Rectangle contentRect)
        {
        }

        double IRangeControlClient.ValidateScale(double newScale)
        {
            // Zoom is capped at 10; smaller values pass unchanged.
            return Math.Min(10, newScale);
        }
        #endregion

        private EventHandlerList events;

        #region IDisposable Members

        public void Dispose()
        {
            // Only DayLinePen is released; setting it to null makes DrawDayLine skip the line and
            // makes a second Dispose do nothing.
            if (DayLinePen != null)
            {
                DayLinePen.Dispose();
                DayLinePen = null;
            }
        }

        #endregion

        public RangeActivity HitTest(Point point)
        {
            // Moves the point into scrolled content coordinates, matching the ScrollPosition
            // translation used while drawing.
            point = new Point(point.X, point.Y + this.ScrollPosition);

            foreach (var ra in Activities)
            {
                // Each box is shifted by the activities box margins; the first activity in list
                // order whose adjusted box contains the point is returned, and null if none does.
                Rectangle rect = ra.Box.ContentBox;
                rect.Y += this.activitiesBox.Margin.Top;
                rect.X += this.activitiesBox.Margin.Left;
                rect.Width -= this.activitiesBox.Margin.Right;
                rect.Height -= this.activitiesBox.Margin.Bottom;

                if (rect.Contains(point))
                    return ra;
            }

            return null;
        }
    }
}
