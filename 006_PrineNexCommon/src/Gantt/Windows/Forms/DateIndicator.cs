using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Represents an indicator at a certain date on the Gantt timeline.
    /// </summary>
    /// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.TimeControl.DateIndicators"/>
    /// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.CurrentDateIndicator"/>
    [TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.DateIndicatorConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
    public class DateIndicator
    {
        private TimeControl _timeControl;
        private Color _color = SystemColors.WindowText;
        private DateTime _time = new DateTime();
        private DashStyle _dashStyle = DashStyle.Dot;
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DateIndicator"/> class.
        /// </summary>
        public DateIndicator()
        {
        }
        #endregion
        #region public methods
        /// <summary>
        /// The color that is used to paint the date indicator.
        /// </summary>
        /// <value>The color.</value>
        [DefaultValue(typeof(Color), "WindowText")]
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (!value.Equals(_color))
                {
                    _color = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// The time where the indicator should be drawn.
        /// </summary>
        /// <value>The time.</value>
        public virtual DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (!value.Equals(_time))
                {
                    // Repaint the old position before the field changes, because Invalidate reads
                    // Time to find the strip. After the assignment, the second call repaints the
                    // new position, so moving an indicator leaves no stale line behind.
                    Invalidate();
                    _time = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Determines the dash style that is used to paint the indicator.
        /// </summary>
        /// <value>The dash style.</value>
        [DefaultValue(DashStyle.Dot)]
        public DashStyle DashStyle
        {
            get
            {
                return _dashStyle;
            }
            set
            {
                if (!value.Equals(_dashStyle))
                {
                    _dashStyle = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// The <see cref="TimeControl"/> where this indicator is visualized.
        /// </summary>
        /// <value>The time control.</value>
        [Browsable(false)]
        public TimeControl TimeControl
        {
            get
            {
                return _timeControl;
            }
        }
        /// <summary>
        /// Invalidates the indicator, i.e. asks the <see cref="TimeControl"/> to
        /// repaint the indicator.
        /// </summary>
        public void Invalidate()
        {
            // An indicator that belongs to no control has nothing to repaint. This makes every
            // property setter safe to call before the indicator is added to a collection.
            if (TimeControl == null) return;
            Rectangle r = TimeControl.TimeRectangle;
            int left = (int)System.Math.Floor(TimeControl.GetLocation(Time));
            // The strip is 3 pixels wide, centred on the floored x location. For example, x =
            // 120.7 floors to 120 and invalidates columns 119 to 121, which covers the one-pixel
            // line that Paint draws. The height is the full time rectangle.
            Rectangle rect = new Rectangle(left - 1, r.Y, 3, r.Height);
            TimeControl.InternalInvalidate(rect);
        }
        #endregion
        #region protected methods
        /// <summary>
        /// Sets a back reference to the time control where this indicator will be painted on.
        /// </summary>
        /// <param name="tc">The time control.</param>
        protected internal virtual void SetTimeControl(TimeControl tc)
        {
            _timeControl = tc;
        }
        /// <summary>
        /// Paints the indicator.
        /// </summary>
        /// <param name="g">The graphics object.</param>
        /// <param name="rect">The area to paint in.</param>
        public virtual void Paint(Graphics g, RectangleF rect)
        {
            if (TimeControl == null) return;
            // Uses the same floor rounding as Invalidate, so the painted column always lies inside
            // the invalidated strip.
            int left = (int)System.Math.Floor(TimeControl.GetLocation(Time));
            // only paint if the indicator is inside the visible area
            if (!(left < rect.X || left > rect.Right))
            {
                // The pen is disposed after each paint. Only the colour and dash style are kept
                // between calls.
                using (Pen p = new Pen(_color))
                {
                    p.DashStyle = DashStyle;
                    g.DrawLine(p, left, rect.Y, left, rect.Bottom);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a collection of <see cref="DateIndicator"/> objects.
    /// </summary>
    /// <seealso cref="TimeControl.DateIndicators"/>
    public class DateIndicatorCollection : CollectionBase, IList<DateIndicator>
    {
        private TimeControl _control;
        #region protected constructors
        internal DateIndicatorCollection()
        {
            _control = null;
        }
        internal DateIndicatorCollection(TimeControl timeControl)
        {
            _control = timeControl;
        }
        #endregion
        /// <summary>
        /// Re-points every element already in the collection. This is used when the collection was
        /// built before its control existed.
        /// </summary>
        internal void SetTimeControl(TimeControl control)
        {
            _control = control;
            foreach (DateIndicator ind in this)
            {
                ind.SetTimeControl(control);
            }
        }
        #region public methods
        /// <summary>
        /// Access to the <see cref="DateIndicator"/> objects of this collection.
        /// </summary>
        public DateIndicator this[int index]
        {
            get
            {
                return (DateIndicator)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Adds a new <see cref="DateIndicator"/> to the collection.
        /// </summary>
        /// <param name="value">The indicator to add.</param>
        public int Add(DateIndicator value)
        {
            return List.Add(value);
        }
        /// <summary>
        /// Determines if this collection contains the specified <see cref="DateIndicator"/>.
        /// </summary>
        /// <param name="value">The indicator.</param>
        /// <returns>true if this collection contains the indicator; which otherwise false.</returns>
        public bool Contains(DateIndicator value)
        {
            return List.Contains(value);
        }
        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional <see cref="DateIndicator"/> array,
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(DateIndicator[] array, int index)
        {
            List.CopyTo(array, index);
        }
        /// <summary>
        /// Determines the index of a specific <see cref="DateIndicator"/> in the collection.
        /// </summary>
        /// <param name="value">The <see cref="DateIndicator"/> to seek.</param>
        /// <returns>The index of the <see cref="DateIndicator"/> in the collection or -1 if this date
        /// indicator was not found.</returns>
        public int IndexOf(DateIndicator value)
        {
            return List.IndexOf(value);
        }
        /// <summary>
        /// Inserts a <see cref="DateIndicator"/> into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which indicator should be inserted.</param> 
        /// <param name="value">The <see cref="DateIndicator"/> to insert.</param>
        public void Insert(int index, DateIndicator value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Removes the first occurrence of a specific <see cref="DateIndicator"/> 
        /// from the collection.
        /// </summary>
        /// <param name="value">Removes the first occurrence of a specific <see cref="DateIndicator"/>
        /// from the collection.</param>
        public void Remove(DateIndicator value)
        {
            List.Remove(value);
        }
        #endregion
        #region protected methods
        /// <summary>
        /// Overrides the <see cref="CollectionBase.OnClear"/> method to clear back references from
        /// the elements.
        /// </summary>
        protected override void OnClear()
        {
            // Clear does not call OnRemove for each element, so the back references are dropped
            // here. Otherwise cleared indicators would keep invalidating the control. For a
            // CurrentDateIndicator, dropping the reference also stops its timer.
            foreach (DateIndicator ind in this)
            {
                ind.SetTimeControl(null);
            }
            base.OnClear();
        }
        /// <summary>
        /// Overrides the <see cref="CollectionBase.OnInsert(int,object)"/> method to set the back reference
        /// of the time control for the specified element.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            ((DateIndicator)value).SetTimeControl(_control);
            // The back reference is set before the element is stored. Inserting a
            // CurrentDateIndicator therefore starts its timer even when the collection has no
            // control, because _control may still be null here.
            base.OnInsert(index, value);
        }
        /// <summary>
        /// Overrides the <see cref="CollectionBase.OnRemove(int,object)"/> method to clear the back reference
        /// of the time control for the specified element.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            ((DateIndicator)value).SetTimeControl(null);
            base.OnRemove(index, value);
        }
        /// <summary>
        /// Overrides the <see cref="OnSet(int,object,object)"/> method to keep the time control
        /// back references intact.
        /// </summary>
        protected override void OnSet(int index, object oldvalue, object newvalue)
        {
            // The base call comes first, so the back references are swapped only after the base
            // class accepts the replacement. The old element is detached before the new one is
            // attached, so an element that replaces itself at the same index keeps _control.
            base.OnSet(index, oldvalue, newvalue);
            ((DateIndicator)oldvalue).SetTimeControl(null);
            ((DateIndicator)newvalue).SetTimeControl(_control);
        }
        #endregion
        #region IList<DateIndicator> Members

        void ICollection<DateIndicator>.Add(DateIndicator item)
        {
            Add(item);
        }

        bool ICollection<DateIndicator>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<DateIndicator>.Remove(DateIndicator item)
        {
            // Contains is checked first because the non-generic Remove returns nothing. The result
            // tells the ICollection caller whether anything was removed.
            bool contained = Contains(item);
            if (contained)
                Remove(item);
            return contained;
        }

        #endregion

        #region IEnumerable<DateIndicator> Members
        IEnumerator<DateIndicator> IEnumerable<DateIndicator>.GetEnumerator()
        {
            // Enumerates InnerList directly, so reading does not go through the OnValidate or
            // OnGet hooks.
            foreach (DateIndicator inner in InnerList)
            {
                yield return inner;
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a <see cref="DateIndicator"/> that publishes the current date (i.e. Now).
    /// Using this indicator imediates its visualization on the respective <see cref="TimeControl"/>.
    /// </summary>
    /// <seealso cref="TimeControl.DateIndicators"/>
    public class CurrentDateIndicator : DateIndicator
    {
        /// <summary>
        /// This is a Windows Forms timer, so OnTick runs on the UI thread and can invalidate the
        /// control directly.
        /// </summary>
        private class CurrentDateTimer : System.Windows.Forms.Timer
        {
            private CurrentDateIndicator _indicator;
            public CurrentDateTimer(CurrentDateIndicator indicator)
            {
                _indicator = indicator;
            }
            protected override void OnTick(System.EventArgs e)
            {
                // Assigning Now goes through the Time setter. That setter invalidates the old and
                // new strips only when the value actually differs.
                _indicator.Time = System.DateTime.Now;
            }
        }
        private CurrentDateTimer _timer;
        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentDateIndicator"/> class.
        /// </summary>
        public CurrentDateIndicator()
            : base()
        {
            // The timer has to exist before Time and UpdateInterval are set, because
            // UpdateInterval reads and writes the timer's Interval.
            _timer = new CurrentDateTimer(this);
            // No control is attached yet, so this only stores the value and does not invalidate
            // anything.
            Time = System.DateTime.Now;
            // The interval is in milliseconds. 1000 * 60 = 60000, which is one minute between
            // refreshes.
            UpdateInterval = 1000 * 60; // default every minute
        }

        /// <summary>
        /// Gets or sets the time where the indicator should be drawn.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override DateTime Time
        {
            get
            {
                return base.Time;
            }
            set
            {
                base.Time = value;
            }
        }
        /// <summary>
        /// Sets a back reference to the time control where this indicator will be painted on.
        /// </summary>
        /// <param name="tc">The time control.</param>
        protected internal override void SetTimeControl(TimeControl tc)
        {
            base.SetTimeControl(tc);
            // Refreshes the time on every attach or detach, so a newly attached indicator shows
            // the current moment instead of its construction time.
            Time = System.DateTime.Now;
            // The timer runs only while the indicator belongs to a control. Detaching it through
            // Remove, Clear or a replacing set stops the periodic updates.
            if (tc == null)
                _timer.Stop();
            else
                _timer.Start();
        }
        /// <summary>
        /// The interval after which the indicator automatically repaints itself.
        /// </summary>
        [DefaultValue(1000 * 60)] // each minute
        public int UpdateInterval
        {
            get
            {
                return _timer.Interval;
            }
            set
            {
                // The value goes straight to Timer.Interval, which rejects values below 1.
                _timer.Interval = value;
            }
        }
    }

    /// <summary>
    /// Contains the arguments for the
    /// <see cref="ScrollGanttView.DrawTimeScaleRow"/> event.
    /// </summary>
    public class DrawTimeScaleRowEventArgs : System.EventArgs
    {
        private System.Drawing.Graphics _graphics;
        private TimeScaleRow _row;
        private RectangleF _bounds;
        #region protected constructors
        internal DrawTimeScaleRowEventArgs()
        {
        }
        #endregion
        /// <summary>
        /// One instance is reused for each row. Initialize fills it for the current row, and Clean
        /// releases the Graphics and row afterwards.
        /// </summary>
        internal void Initialize(System.Drawing.Graphics g, TimeScaleRow row, RectangleF bounds)
        {
            // Both checks run before any field is assigned, so a rejected call leaves the previous
            // state unchanged.
            if (g == null)
                throw new System.ArgumentNullException("g");
            if (row == null)
                throw new System.ArgumentNullException("row");
            _graphics = g;
            _row = row;
            _bounds = bounds;
        }
        /// <summary>
        /// _bounds is a value type and is left as it is. Only the references are cleared.
        /// </summary>
        internal void Clean()
        {
            _graphics = null;
            _row = null;
        }
        #region public properties
        /// <summary>
        /// Gets the <see cref="T:System.Drawing.Graphics"/> used to paint
        /// the row.
        /// </summary>
        /// <value>The graphics used.</value>
        public System.Drawing.Graphics Graphics
        {
            get
            {
                return _graphics;
            }
        }
        /// <summary>
        /// Gets the <see cref="TimeScaleRow"/> that is being painted.
        /// </summary>
        /// <value>The row being painted.</value>
        public TimeScaleRow Row
        {
            get
            {
                return _row;
            }
        }
        /// <summary>
        /// Gets the bounds of the current row to paint.
        /// </summary>
        /// <value>The bounds to draw.</value>
        public RectangleF Bounds
        {
            get
            {
                return _bounds;
            }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Paints the content of this row using the TimeControl's TimeColor, TimeFormat, TimeFont,
        /// and TimeTicks properties. You may pass custom values for these properties using the
        /// second DrawRow method.
        /// </summary>
        public void DrawRow()
        {
            // Valid only between Initialize and Clean. After Clean, _row is null.
            _row.Paint(_graphics, _bounds);
        }
        /// <summary>
        /// Paints the content of this row using the specified settings.
        /// </summary>
        public void DrawRow(Brush backBrush, Brush foreBrush, Font font, Pen tickPen)
        {
            // Paints with the caller's brushes, font and pen instead of the control's own
            // settings. The caller keeps ownership of these objects.
            _row.InternalPaintRow(_graphics, backBrush, foreBrush, font, tickPen, _bounds);
        }
        #endregion
    }
}
