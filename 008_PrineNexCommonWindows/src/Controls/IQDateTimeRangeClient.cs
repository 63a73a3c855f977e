using System;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.ComponentModel;
using DevExpress.XtraCharts;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Range control client for day resolution DateTimes.
    /// </summary>
    public class IQDateTimeRangeClient : IRangeControlClient
    {
        private const int rulerDeltaConst = 1;

        private DateTime[] data;
        private DateTime minValue;
        private DateTime maxValue;

        /// <summary>
        /// The initial minimum selected value
        /// </summary>
        public int initialSelectionMin;

        /// <summary>
        /// The initial maximum selected value
        /// </summary>
        public int initialSelectionMax;

        private EventHandlerList events;
        private List<object> ruler;

        public void OnRangeControlChanged(IRangeControl rangeControl)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startDateSelection"></param>
        /// <param name="endDateSelection"></param>
        /// <param name="minDateValue"></param>
        /// <param name="maxDateValue"></param>
        public IQDateTimeRangeClient(DateTime startDateSelection, DateTime endDateSelection, DateTime minDateValue, DateTime maxDateValue)
        {
            InitData(startDateSelection, endDateSelection, minDateValue, maxDateValue);

            // Both the ruler and Data hold one entry per whole day after minDateValue, so a span
            // of 3 days yields labels for min+1, min+2 and min+3; minDateValue itself is never
            // listed.
            TimeSpan daysTotal = maxDateValue.Subtract(minDateValue);
            ruler = new List<object>(daysTotal.Days);

            for(int i = 0; i < daysTotal.Days; i++)
            {
                // Ruler labels use the current culture's short date format, the same format
                // RulerToString returns.
                ruler.Add(minDateValue.AddDays(i + 1).ToShortDateString());
            }
        }

        /// <summary>
        /// Initialize data
        /// </summary>
        /// <param name="startDateSelection"></param>
        /// <param name="endDateSelection"></param>
        /// <param name="minDataValue"></param>
        /// <param name="maxDataValue"></param>
        private void InitData(DateTime startDateSelection, DateTime endDateSelection, DateTime minDataValue, DateTime maxDataValue)
        {
            // Only whole days count: a span of 2 days 23 hours gives Days = 2, so any time-of-day
            // part of maxDataValue can drop the last day.
            TimeSpan daysTotal = maxDataValue.Subtract(minDataValue);

            this.Data = new DateTime[daysTotal.Days];
            this.MinValue = minDataValue;
            this.MaxValue = maxDataValue;

            // Index i holds minDataValue + (i + 1) days, so Data[0] is the day after minDataValue
            // and the last entry is minDataValue plus the day count.
            for (int i = 0; i < this.Data.Length; i++)
            {
                DateTime tempDate = minDataValue.AddDays(i + 1);
                // If the start and end selection fall on the same day only initialSelectionMin is
                // set, because of the else; a selection date outside the range leaves its field at
                // 0.
                if (tempDate.Date == startDateSelection.Date)
                {
                    this.initialSelectionMin = i;
                }
                else if(tempDate.Date == endDateSelection.Date)
                {
                    this.initialSelectionMax = i;
                }
                this.Data[i] = tempDate;
            }
        }

        public DateTime[] Data
        {
            get { return this.data; }
            private set { this.data = value; }
        }

        public DateTime MaxValue
        {
            get { return maxValue; }
            private set { maxValue = value; }
        }

        /// <summary>
        /// Converts value to string
        /// </summary>
        /// <param name="normalizedValue"></param>
        /// <returns></returns>
        public string ValueToString(double normalizedValue)
        {
            return normalizedValue.ToString();
        }

        public DateTime MinValue
        {
            get { return minValue; }
            private set { minValue = value; }
        }

        protected EventHandlerList Events
        {
            get
            {
                if (events == null) events = new EventHandlerList();
                return events;
            }
        }

        public int MapToIndex(DateTime date)
        {
            // This matches the date's day against the day of each Data entry, so the index lines
            // up with Data and any time part is ignored.
            for (int i = 0; i < this.Data.Length; i++)
            {
                if (this.Data[i].Date == date.Date)
                    return i;
            }
            // -1 means the date's day is not found in the scanned days.
            return -1;
        }

        /// <summary>
        /// Raises range changed
        /// </summary>
        protected void RaiseRangeChanged()
        {
            // The handler is stored under the rangeChanged key by the explicit RangeChanged
            // accessors; the cast yields null if the stored delegate is of another type.
            RangeChangedEventHandler handler = Events[rangeChanged] as RangeChangedEventHandler;
            if (handler != null)
            {
                RangeControlRangeEventArgs e = new RangeControlRangeEventArgs();
                e.Range = new RangeControlRange();
                handler(this, e);
            }
        }

        /// <summary>
        /// Key object for the EventHandlerList; one static instance shared by every client so add,
        /// remove and raise all use the same key.
        /// </summary>
        static readonly object rangeChanged = new object();

        #region IRangeControlClient Members

        /// <summary>
        /// Inidicates whether the specified type is valid for the current client
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        bool IRangeControlClient.IsValidType(Type type)
        {
            return true;
        }

        /// <summary>
        /// Updates the hot info
        /// </summary>
        /// <param name="hitInfo"></param>
        void IRangeControlClient.UpdateHotInfo(RangeControlHitInfo hitInfo)
        {
        }

        /// <summary>
        /// Updates the tracking info
        /// </summary>
        /// <param name="hitInfo"></param>
        void IRangeControlClient.UpdatePressedInfo(RangeControlHitInfo hitInfo)
        {
        }

        /// <summary>
        /// Performs an hit info-associated action when clicked
        /// </summary>
        /// <param name="hitInfo"></param>
        void IRangeControlClient.OnClick(RangeControlHitInfo hitInfo)
        {
        }

        /// <summary>
        /// Returns a boolean value that indicates whether the control's parameters are valid
        /// </summary>
        bool IRangeControlClient.IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the text to be displayed when the IsValid property value is false
        /// </summary>
        string IRangeControlClient.InvalidText
        {
            get { return "i n v a l i d"; }
        }

        /// <summary>
        /// Returns an object which is used as a base for applying RangeControl options
        /// </summary>
        /// <returns></returns>
        object IRangeControlClient.GetOptions()
          {
          return this;
          }

        /// <summary>
        /// Occurs when the minimum/maximum value is changed within the slave range control
        /// </summary>
        event ClientRangeChangedEventHandler IRangeControlClient.RangeChanged
        {
            add { Events.AddHandler(rangeChanged, value); }
            remove { Events.RemoveHandler(rangeChanged, value); }
        }

        /// <summary>
        /// When implemented in a derived class, raises the RangeChanged event
        /// </summary>
        /// <param name="rangeMinimum"></param>
        /// <param name="rangeMaximum"></param>
        void IRangeControlClient.OnRangeChanged(object rangeMinimum, object rangeMaximum)
        {
        }
      
        /// <summary>
        /// Checks whether the current client supports the specified orientation
        /// </summary>
        /// <param name="orientation"></param>
        /// <returns></returns>
        bool IRangeControlClient.SupportOrientation(System.Windows.Forms.Orientation orientation)
        {
            // Only horizontal layout is supported; vertical is refused.
            return orientation != System.Windows.Forms.Orientation.Vertical;
        }

        /// <summary>
        /// Draws the content range ruler
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        bool IRangeControlClient.DrawRuler(RangeControlPaintEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Specifies whether the current client requires a custom ruler drawn 
        /// above the content range area and a custom text from tick mark tag labels
        /// </summary>
        bool IRangeControlClient.IsCustomRuler
        {
            get { return false; }
        }

        /// <summary>
        /// Converts a tick tag label to a string
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        string IRangeControlClient.RulerToString(int index)
        {
            // A negative index is not guarded and would throw; an index past the end returns an
            // empty label.
            if (index < this.Data.Length)
                return this.Data[index].ToShortDateString();
            return "";
        }

        /// <summary>
        /// Gets a ruler's labels and their positions in the normalized [0..1] range
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        List<object> IRangeControlClient.GetRuler(RulerInfoArgs e)
        {
            return null;
        }

        /// <summary>
        /// Returns a normalized ruler delta value
        /// </summary>
        object IRangeControlClient.RulerDelta
        {
            get { return rulerDeltaConst; }
        }

        /// <summary>
        /// Returns a normalized ruler delta value
        /// </summary>
        double IRangeControlClient.NormalizedRulerDelta
        {
            // One day as a fraction of the whole track; with 11 days BarCount is 10, so each tick
            // is 0.1.
            get { return 1.0 / (double)BarCount; }
        }

        /// <summary>
        /// Converts a normalized [0..1] value to the value coordinate system
        /// </summary>
        /// <param name="normalizedValue"></param>
        /// <returns></returns>
        object IRangeControlClient.GetValue(double normalizedValue)
        {
            // Truncates to a day index: with BarCount 10, 0.37 maps to index 3.
            return (int)(normalizedValue * (double)BarCount);
        }

        /// <summary>
        /// Converts a value to a normalized [0..1] range
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        double IRangeControlClient.GetNormalizedValue(object value)
        {
            // Expects a boxed int; any other boxed type throws on the cast.
            return (int)value / (double)BarCount;
        }

        /// <summary>
        /// Draw content
        /// </summary>
        /// <param name="e"></param>
        void IRangeControlClient.DrawContent(RangeControlPaintEventArgs e)
        {
        }

        /// <summary>
        /// Draw zero line
        /// </summary>
        /// <param name="e"></param>
        /// <param name="contentBounds"></param>
        protected virtual void DrawZeroLine(RangeControlPaintEventArgs e, Rectangle contentBounds)
        { }

        /// <summary>
        /// Draw graphed data
        /// </summary>
        /// <param name="e"></param>
        /// <param name="contentBounds"></param>
        protected virtual void DrawGraph(RangeControlPaintEventArgs e, Rectangle contentBounds)
        { }

        /// <summary>
        /// Returns the bar count
        /// </summary>
        private int BarCount
        {
            // Intervals between days, not days: with 11 entries there are 10 steps. Fewer than 2
            // days gives 0 or -1, and the divisions by BarCount then give infinity or NaN.
            get { return this.Data.Length - 1; }
        }

        /// <summary>
        /// Returns the top indent height for the optional Range Box
        /// </summary>
        int IRangeControlClient.RangeBoxTopIndent
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns the bottom indent height for the optional Range Box
        /// </summary>
        int IRangeControlClient.RangeBoxBottomIndent
        {
            get { return 0; }
        }

        /// <summary>
        /// Validates a new range
        /// </summary>
        /// <param name="info"></param>
        void IRangeControlClient.ValidateRange(NormalizedRangeInfo info)
        {
            // Both ends snap down to whole day steps, so the selection always lands on day
            // boundaries.
            int minValue = (int)(info.Range.Minimum * BarCount);
            int maxValue = (int)(info.Range.Maximum * BarCount);
            // A zero-width selection is widened to two days, kept within the bars.
            if (maxValue == minValue)
            {
                maxValue = Math.Min(minValue + 2, BarCount);
                minValue = Math.Max(maxValue - 2, 0);
            }
            info.Range.Minimum = (double)minValue / BarCount;
            info.Range.Maximum = (double)maxValue / BarCount;
        }

        /// <summary>
        /// Notifies the control client that it was resized
        /// </summary>
        void IRangeControlClient.OnResize()
        {
        }

        /// <summary>
        /// Performs all necessary calculations
        /// </summary>
        void IRangeControlClient.Calculate(Rectangle contentRect)
        {
        }

        /// <summary>
        /// Returns the scale value to be applied
        /// </summary>
        /// <param name="newScale"></param>
        /// <returns></returns>
        double IRangeControlClient.ValidateScale(double newScale)
        {
            // Caps zoom at 10x; smaller scales pass unchanged.
            return Math.Min(10, newScale);
        }

        #endregion
    }
}
