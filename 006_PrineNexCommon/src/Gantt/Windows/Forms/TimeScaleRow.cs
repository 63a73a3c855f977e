using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PrineNex.Common.Util;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Represents a row in the time scale control.
    /// </summary>
    /// <remarks>
    /// TimeScaleRows specify how part of the timeline is drawn. A TimeScaleRow is defined
    /// by two parameters: The unit duration and the display format.
    /// The unit duration specifies how much time equals one unit (= the distance between
    /// two ticks). The display format specifies in which format the labels are displayed.
    /// </remarks>
    [ToolboxItem(false), DesignTimeVisible(false), DefaultProperty("TimeUnit")]
    public class TimeScaleRow : Component, ICloneable
    {
        private TimeScale _timescale;
        private Color _textColor = Color.Empty;
        private Color _backColor = Color.Empty;
        private Color _tickColor = Color.Empty;
        private Font _font;
        private StringAlignment _alignment;
        private string _leftopen = "";
        private bool _truncateLabels;
        /// <summary>
        /// Tri-state storage: -1 inherits PaintTicks from the TimeScale, or true when detached; 0
        /// and 1 are explicit false and true.
        /// </summary>
        private int _paintTicks = -1;

        private IFormatProvider _formatInfo;
        private string _displayFormat = "";
        private TimeUnit _timeUnit;
        private TimeSpan _unitDuration;
        private int _steps = 1;
        private Hashtable _textCache = new Hashtable();

        /// <summary>
        /// Occurs when the row has changed.
        /// </summary>
        [Category("Property Changed"),
        Description("Occurs when the row has changed.")]
        public event EventHandler RowChanged;

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class with the default settings.
        /// </summary>
        public TimeScaleRow() : this(TimeUnit.Day)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="timeUnit">The unit duration of the row as one of the TimeUnit enumeration values.</param>
        public TimeScaleRow(TimeUnit timeUnit) : this(timeUnit, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="timeUnit">The unit duration of the row as one of the TimeUnit enumeration values.</param>
        /// <param name="displayFormat">The format of the labels.</param>
        public TimeScaleRow(TimeUnit timeUnit, string displayFormat) : this(timeUnit, 1, displayFormat)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="timeUnit">The unit duration of the row as one of the TimeUnit enumeration values.</param>
        /// <param name="steps">The unit steps.</param>
        public TimeScaleRow(TimeUnit timeUnit, int steps) : this(timeUnit, steps, GetDefaultDisplayFormat(timeUnit))
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="timeUnit">The unit duration of the row as one of the TimeUnit enumeration values.</param>
        /// <param name="steps">The unit steps.</param>
        /// <param name="displayFormat">The format of the labels.</param>
        public TimeScaleRow(TimeUnit timeUnit, int steps, string displayFormat)
        {
            _unitDuration = TimeSpan.FromDays(1);
            _timeUnit = timeUnit;
            _steps = steps;
            _displayFormat = displayFormat;
            TruncateLabels = GetDefaultTruncateLabels(_timeUnit);
            TextAlign = GetDefaultTextAlign(_timeUnit);
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="duration">The duration of one time unit.</param>
        public TimeScaleRow(TimeSpan duration) : this(duration, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="duration">The duration of one time unit.</param>
        /// <param name="displayFormat">The format of the labels.</param>
        public TimeScaleRow(TimeSpan duration, string displayFormat) : this(duration, 1, displayFormat)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="duration">The duration of one time unit.</param>
        /// <param name="steps">The unit steps.</param>
        public TimeScaleRow(TimeSpan duration, int steps) : this(duration, steps, GetDefaultDisplayFormat(duration))
        {
        }

        /// <summary>
        /// Initializes a new instance of the TimeScaleRow class.
        /// </summary>
        /// <param name="duration">The duration of one time unit.</param>
        /// <param name="steps">The unit steps.</param>
        /// <param name="displayFormat">The format of the labels.</param>
        public TimeScaleRow(TimeSpan duration, int steps, string displayFormat)
        {
            _unitDuration = duration;
            _timeUnit = TimeUnit.None;
            _steps = steps;
            _displayFormat = displayFormat;
            TruncateLabels = GetDefaultTruncateLabels(duration);
            TextAlign = GetDefaultTextAlign(duration);
        }
	
        /// <summary>
        /// Initializes a new instance of the TimeScaleRow as a copy of another row.
        /// </summary>
        /// <param name="source">TimeScaleRow to take the settings from.</param>
        public TimeScaleRow(TimeScaleRow source)
        {
            this._textColor = source._textColor;
            this._backColor = source._backColor;
            this._tickColor = source._tickColor;
            this._paintTicks = source._paintTicks;
            this._subTicksFrequency = source._subTicksFrequency;
            this._textOnTicks = source._textOnTicks;
            this._font = source._font;
            this._alignment = source._alignment;
            this._leftopen = source._leftopen;
            this._truncateLabels = source._truncateLabels;
            this._formatInfo = source._formatInfo;
            this._displayFormat = source._displayFormat;
            this._timeUnit = source._timeUnit;
            this._unitDuration = source._unitDuration;
            this._steps = source._steps;
        }

        /// <summary>
        /// Returns a copy of the current TimeScaleRow.
        /// </summary>
        public object Clone()
        {
            return new TimeScaleRow(this);
        }

        #region Appearance

        /// <summary>
        /// The steps of the most detailed unit between the vertical ticks drawn.
        /// By default, this property equals 1.
        /// </summary>
        [Category("Appearance"),
        Description("The frequency of minor ticks."),
       DefaultValue(1)]
        public int SubTicksFrequency
        {
            get
            {
                return _subTicksFrequency;
            }
            set
            {
                // The guard rejects a zero or negative value; PaintMinorTicks divides by this
                // field.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("SubTicksFrequency", "Cannot be negative of null !");

                if (_subTicksFrequency != value)
                {
                    _subTicksFrequency = value;
                    OnTimeScaleRowChanged();
                }
            }
        }

        private int _subTicksFrequency = 1;

        /// <summary>
        /// True if labels should be placed on the ticks (= at the row separators), false if
        /// labels should be placed between the ticks. Defaults to false.
        /// </summary>
        [Category("Appearance"),
        Description("Indicates whether labels should be placed on the ticks, not between."),
        DefaultValue(false)]
        public bool TextOnTicks
        {
            get
            {
                return _textOnTicks;
            }
            set
            {
                if (_textOnTicks != value)
                {
                    _textOnTicks = value;
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool _textOnTicks;

        /// <summary>
        /// The duration of a single time unit within the row.
        /// </summary>
        [Category("Appearance"),
        Description("The unit duration of this row.")]
        [RefreshProperties(RefreshProperties.All)]
        public TimeSpan UnitDuration
        {
            get
            {
                return _unitDuration;
            }
            set
            {
                if (_unitDuration != value)
                {
                    // In the designer a typed duration switches the row to duration mode, because
                    // a non-None TimeUnit would otherwise keep overriding the duration.
                    if (DesignMode)
                        TimeUnit = TimeUnit.None;
                    // A zero or negative duration falls back to one day; ComputeDisplayFormat and
                    // the sampler divide by or step with this value, so it must stay positive.
                    _unitDuration = (value.Ticks <= 0) ? TimeSpan.FromDays(1): value;
                    // Applying defaults replaces DisplayFormat, TextAlign and TruncateLabels
                    // without raising a change per property; the single event below covers them
                    // all.
                    if (_timescale != null && !_timescale.IsInitializing)
                        UpdateParameters();
                    InvalidateDateTextCache();
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool ShouldSerializeUnitDuration()
        {
            return (_unitDuration != TimeSpan.FromDays(1));
        }

        private void ResetUnitDuration()
        {
            UnitDuration = TimeSpan.FromDays(1);
        }

        /// <summary>
        /// The unit of this row.
        /// </summary>
        /// <remarks>
        /// Setting the TimeUnit property changes the UnitDuration property.
        /// </remarks>
        [Category("Appearance"),
        Description("The time unit of this row.")]
        [RefreshProperties(RefreshProperties.All)]
        public TimeUnit TimeUnit
        {
            get
            {
                return _timeUnit;
            }
            set
            {
                if (_timeUnit != value)
                {
                    _timeUnit = value;
                    // While the owning TimeScale is still initializing, the defaults are left
                    // alone so that deserialized DisplayFormat, alignment and truncation values
                    // are not overwritten by ones derived from the unit.
                    if (_timescale != null && !_timescale.IsInitializing)
                        UpdateParameters();
                    InvalidateDateTextCache();
                    OnTimeScaleRowChanged();
                }
            }
        }

        /// <summary>
        /// The steps of the time unit within the row.
        /// By default, this value equals 1; smaller values are set to 1.
        /// </summary>
        [Category("Appearance"),
        Description("The unit steps of the row."),
        DefaultValue(1)]
        public int Steps
        {
            get
            {
                return _steps;
            }
            set
            {
                if (_steps != value)
                {
                    // Values below 1 are stored as 1, so the sampler never gets a zero or negative
                    // step count.
                    _steps = Math.Max(1, value);
                    OnTimeScaleRowChanged();
                }
            }
        }

        /// <summary>
        /// The TimeScale this row belongs to, or null if it is not added to a TimeScale.
        /// </summary>
        [Browsable(false)]
        public TimeScale TimeScale
        {
            get
            {
                return _timescale;
            }
        }

        internal void SetTimeScale(TimeScale value)
        {
            _timescale = value;
            InvalidateDateTextCache();
        }

        /// <summary>
        /// The format of the row.
        /// </summary>
        /// <remarks>
        /// DisplayFormat is a string which indicates how the labels of the rows are built. This string can consist in any valid .NET
        /// date/time format combined with the possibility to number the intervals (mainly useful in gantt charts).
        /// <para>
        /// Valid examples of DisplayFormat values:
        /// <list type="bullet">
        /// <item>"yyyy"</item>
        /// <item>"MMM"</item>
        /// <item>"ww"</item>
        /// <item>"_##_"</item>
        /// </list>
        /// </para>
        /// <para>
        /// When using special characters such as _ or # , consider using escape sequences such as \_ or \#.
        /// </para>
        /// </remarks>
        [Category("Appearance"),
        Description("The display format of the row.")]        
        public string DisplayFormat
        {
            get
            {
                return _displayFormat;    
            }
            set
            {
                // Null is rejected here, but the constructors and UpdateParameters can still store
                // null, because GetDefaultDisplayFormat returns null for units it does not list.
                if (value == null) 
                    throw new ArgumentNullException("DisplayFormat");
                if (_displayFormat != value)
                {
                    _displayFormat = value;
                    InvalidateDateTextCache();
                    OnTimeScaleRowChanged();
                }
                
            }
        }

        /// <summary>
        /// The color of the labels.
        /// </summary>
        [Category("Colors"),
        Description("The color of the labels."),        
        AmbientValue(typeof(Color), "")]
        public Color TextColor
        {
            get
            {
                if (!_textColor.IsEmpty)
                    return _textColor;
                else if (this.TimeScale == null)
                    return Control.DefaultForeColor;
                else
                    return this.TimeScale.ForeColor;
            }
            set
            {
                // An empty stored colour always passes this test, so assigning Color.Empty while
                // inheriting still raises RowChanged.
                if (_textColor != value || _textColor.IsEmpty)
                {
                    _textColor = value;                    
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool ShouldSerializeTextColor()
        {
            return !_textColor.IsEmpty;
        }

        /// <summary>
        /// The background color of the row.
        /// </summary>
        [Category("Colors"),
        Description("The background color of the row."),        
        AmbientValue(typeof(Color), "")]
        public Color BackColor
        {
            get
            {
                if (!_backColor.IsEmpty)
                    return _backColor;
                else if (this.TimeScale == null)
                    return Control.DefaultBackColor;
                else
                    return this.TimeScale.BackColor;
            }
            set
            {
                if (_backColor != value || _backColor.IsEmpty)
                {
                    _backColor = value;                    
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool ShouldSerializeBackColor()
        {
            return !_backColor.IsEmpty;
        }

        /// <summary>
        /// The color of the ticks.
        /// </summary>
        [Category("Colors"),
        Description("The color of the ticks."),        
        AmbientValue(typeof(Color), "")]
        public Color TickColor
        {
            get
            {
                if (!_tickColor.IsEmpty)
                    return _tickColor;
                else if (this.TimeScale == null)
                    return Control.DefaultForeColor;
                else
                    return this.TimeScale.TickColor;
            }
            set
            {
                if (_tickColor != value || _tickColor.IsEmpty)
                {
                    _tickColor = value;
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool ShouldSerializeTickColor()
        {
            return !_tickColor.IsEmpty;
        }

        /// <summary>
        /// True if the ticks should be printed.
        /// </summary>
        [Category("Appearance"),
        Description("Indicates whether the ticks should be drawn."),
        Localizable(true)]
        public bool PaintTicks
        {
            get
            {
                if (_paintTicks != -1)
                    return (_paintTicks != 0);
                else if (this.TimeScale == null)
                    return true;
                else
                    return this.TimeScale.PaintTicks;
            }
            set
            {
                // The -1 check makes an explicit assignment stick even when it equals the
                // inherited value, so it is then serialized and no longer follows the TimeScale.
                if (PaintTicks != value || _paintTicks == -1)
                {
                    _paintTicks = value ? 1 : 0;
                    OnTimeScaleRowChanged();
                }
            }
        }

        private bool ShouldSerializePaintTicks()
        {
            return (_paintTicks != -1);
        }

        private void ResetPaintTicks()
        {
            if (_paintTicks != -1)
            {
                _paintTicks = -1;
                OnTimeScaleRowChanged();
            }
        }

        /// <summary>
        /// The font of the labels. The TimeScale font is used if this property is set to null (default).
        /// </summary>
        [Category("Appearance"),
        Description("The font of the labels."),
        AmbientValue(null)]
        public Font TextFont
        {
            get
            {
                if (_font != null)
                    return _font;
                else if (this.TimeScale == null)
                    return Control.DefaultFont;
                else
                    return this.TimeScale.Font;
            }
            set
            {
                // The change event is skipped when the same instance or an equal font is assigned;
                // null means inherit from the TimeScale.
                if ((this._font == value) ||
                    (value != null && _font != null && this._font.Equals(value)))
                    return;
                _font = value;
                OnTimeScaleRowChanged();
            }
        }

        private bool ShouldSerializeTextFont()
        {
            return (_font != null);
        }

        /// <summary>
        /// The alignment of the labels. Defaults to Near.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Obsolete("Please use TextAlign instead")]
        public StringAlignment TextAlignment
        {
            get
            {
                return TextAlign;
            }
            set
            {
                TextAlign = value;
            }
        }

        /// <summary>
        /// The alignment of the labels. Defaults to Near.
        /// </summary>
        [Category("Appearance"),
        Description("The alignment of the labels.")]
        public StringAlignment TextAlign
        {
            get
            {
                return _alignment;
            }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    OnTimeScaleRowChanged();
                }
            }
        }

        /// <summary>
        /// The string displayed at the beginning of the row if the first label is cut.
        /// This string is empty by default.
        /// </summary>
        [DefaultValue(""),
        Category("Appearance"),
        Description("The string displayed before a truncated label.")]
        public string AdditionalString
        {
            get
            {
                return _leftopen;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("AdditionalString");
                if (_leftopen != value)
                {
                    _leftopen = value;
                    OnTimeScaleRowChanged();
                }
            }
        }

        /// <summary>
        /// True if labels should be truncated (with ellipsis) if they don't fit into a tick.
        /// </summary>
        [Category("Appearance"),
        Description("Indicates whether the labels should be truncated.")]
        public bool TruncateLabels
        {
            get
            {
                return _truncateLabels;
            }
            set
            {
                if (_truncateLabels != value)
                {
                    _truncateLabels = value;
                    OnTimeScaleRowChanged();
                }
            }
        }
        /// <summary>
        /// The format provider wich supplies the DateTimeFormatInfo used for the row.
        /// </summary>
        [Browsable(false),
        AmbientValue(null),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IFormatProvider FormatInfo
        {
            get
            {
                if (_formatInfo != null)
                    return _formatInfo;
                else if (_timescale == null)
                {
                    // A detached row has no TimeScale to inherit from, so it uses the provider
                    // that GetInstance returns for null.
                    IFormatProvider formatInfo = ExtendedDateTimeFormatInfo.GetInstance(null);
                    return formatInfo;
                }
                else
                    return _timescale.FormatInfo;
            }
            set
            {
                // When no provider is stored, any assignment, including null, clears the cache and
                // raises the event.
                if (_formatInfo == null || !_formatInfo.Equals(value))
                {
                    _formatInfo = value;
                    InvalidateDateTextCache();
                    OnTimeScaleRowChanged();
                }
            }
        }

        #endregion

        #region Drawing

        private double GetLocation(DateTime time)
        {
            if (_timescale == null)
                throw new InvalidOperationException("TimeScaleRow not connected to a TimeScale!");
            return _timescale.GetLocation(time);
        }
        
        private bool IsRightToLeft
        {
            get
            {
                return (_timescale == null) ? false : (_timescale.RightToLeft == RightToLeft.Yes);
            }
        }

        /// <summary>
        /// Invalidate the text cache. Should only be called by TimeScale
        /// and TimeScaleRow.
        /// </summary>
        protected internal void InvalidateDateTextCache()
        {
            // A new table is allocated rather than cleared, so any code still holding the old
            // table keeps reading its own entries.
            _textCache = new Hashtable();
        }

        /// <summary>
        /// timeSampler is not used; the text depends only on the time and the row's settings.
        /// </summary>
        private string GetDateText(ITimeSampler timeSampler, DateTime time)
        {
            // The cache is keyed by the DateTime alone; every change that affects text, such as
            // format, unit, duration, provider or owner, must call InvalidateDateTextCache.
            object text = _textCache[time];
            if (text == null)
            {
                DateTime actualTime = time;
                text = this.ComputeDateText(actualTime);
                _textCache[time] = text;
            }
            return text.ToString();
        }

        private string ComputeDisplayFormat(DateTime time)
        {
            if (_timeUnit == TimeUnit.None)
            {
                long num;
                // Duration mode numbers each interval from the TimeScale reference date; with a
                // one-day unit, a time three and a half days after the reference gives 3 and "Day
                // ##" becomes "Day 3". The integer division truncates toward zero, so times before
                // the reference date round toward it.
                num = ((long)((time.Ticks - _timescale.ReferenceDate.Ticks)) / _unitDuration.Ticks);
                string result = _displayFormat.Replace("##", num.ToString());
                // A one-character .NET date format is read as a standard format specifier, such as
                // "d" for the short date; the backslash makes it a literal, so a lone digit such
                // as "5" prints as "5" instead of throwing.
                if (result.Length == 1)
                    return @"\" + result;
                return result;
            }
            else
            {
                return _displayFormat;
            }
        }

        /// <summary>
        /// Computes the text corresponding to the specified time.
        /// </summary>
        /// <remarks>
        /// Overriding this method can be used to build labels which are more complex than simple
        /// DateTime formats. For example, the end of a fiscal year can be shown by a special
        /// string.
        /// </remarks>
        /// <param name="time">The time.</param>
        /// <returns>The labels to be displayed.</returns>
        protected virtual string ComputeDateText(DateTime time)
        {
            // An empty format gives empty labels and skips string.Format, where "{0:}" would
            // format with the default pattern.
            if (string.IsNullOrEmpty(_displayFormat))
                return string.Empty;

            string format = ComputeDisplayFormat(time);

            try
            {
                string fmt = "{0:" + format + "}";
                return string.Format(FormatInfo, fmt, time);
            }
            catch (FormatException)
            {
                // A bad format shows a visible marker in the label rather than throwing while
                // painting.
                return "X"; // in order to show something wicked
            }            
        }

        /// <summary>
        /// Returns a TimeSampler for the TimeScale.
        /// </summary>
        /// <remarks>
        /// This method is used internally by TimeScale and TimeScaleRow.
        /// </remarks>
        /// <returns>An TimeSampler.</returns>
        public ITimeSampler GetTimeSampler()
        {
            if (_timescale == null)
                throw new InvalidOperationException("TimeScaleRow not connected to a TimeScale!");
            return GetTimeSampler(_timescale.FirstVisibleTime, _timescale.LastVisibleTime);
        }

        /// <summary>
        /// Returns a TimeSampler for the specified times.
        /// </summary>
        /// <remarks>
        /// Overriding this method can be used to modify where the tick marks appear. The default
        /// implementation draws tick marks based on our nondependent knowledge of calendar
        /// dates and times.
        /// </remarks>
        /// <param name="startTime">Start time of the interval.</param>
        /// <param name="endTime">End time of the interval.</param>
        /// <returns>An ITimeSampler.</returns>
        protected virtual ITimeSampler GetTimeSampler(DateTime startTime, DateTime endTime)
        {
            
            DefaultTimeSampler tc;
            if(_timeUnit == TimeUnit.None)
            {
                tc = new DefaultTimeSampler(startTime, endTime, _unitDuration, _steps);
            }
            else
            {
                tc = new DefaultTimeSampler(startTime, endTime, _timeUnit, _steps); 
            }
            // Reference date and TimeLine come from the owning TimeScale, so this overload also
            // requires the row to be attached.
            tc.ReferenceDate = _timescale.ReferenceDate;
            tc.TimeLine = this.TimeScale;
            return tc;
        }

        #endregion

        #region Properties

        private void UpdateParameters()
        {
            // For duration mode the nearest calendar unit is derived from the duration, so
            // defaults follow it, for example one day gives "dd" and Near.
            TimeUnit time = InternalTimeUnit;
            _displayFormat = GetDefaultDisplayFormat(time);
            _alignment = GetDefaultTextAlign(time);
            _truncateLabels = GetDefaultTruncateLabels(time);
        }

        private TimeUnit InternalTimeUnit
        {
            get
            {
                // Duration rows map to a calendar unit only for choosing defaults; sampling still
                // uses the exact duration.
                return (_timeUnit != TimeUnit.None) ? _timeUnit : TimeUtil.GetTimeUnit(_unitDuration);
            }
        }

        private StringAlignment GetDefaultTextAlign()
        {
            return GetDefaultTextAlign(InternalTimeUnit);
        }

        private static StringAlignment GetDefaultTextAlign(TimeSpan duration)
        {
            return GetDefaultTextAlign(TimeUtil.GetTimeUnit(duration));
        }

        private static StringAlignment GetDefaultTextAlign(TimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case TimeUnit.HalfDay:
                case TimeUnit.Hour:
                case TimeUnit.HalfHour:
                case TimeUnit.QuarterHour:
                case TimeUnit.Minute:
                case TimeUnit.Second:
                case TimeUnit.Millisecond:
                    return StringAlignment.Center;
                default:
                    return StringAlignment.Near;
            }
        }
        
        private bool GetDefaultTruncateLabels()
        {
            return GetDefaultTruncateLabels(InternalTimeUnit);
        }

        private static bool GetDefaultTruncateLabels(TimeSpan duration)
        {
            return GetDefaultTruncateLabels(TimeUtil.GetTimeUnit(duration));
        }

        private static bool GetDefaultTruncateLabels(TimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case TimeUnit.Day:
                case TimeUnit.HalfDay:
                case TimeUnit.Hour:
                case TimeUnit.HalfHour:
                case TimeUnit.QuarterHour:
                case TimeUnit.Minute:
                case TimeUnit.Second:
                case TimeUnit.Millisecond:
                    return false;
                default:
                    return true;
            }
        }

        private string GetDefaultDisplayFormat()
        {
            return GetDefaultDisplayFormat(InternalTimeUnit);
        }

        private static string GetDefaultDisplayFormat(TimeSpan duration)
        {
            return GetDefaultDisplayFormat(TimeUtil.GetTimeUnit(duration));
        }

        private static string GetDefaultDisplayFormat(TimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case TimeUnit.Millennium:
                case TimeUnit.Century:
                case TimeUnit.Decade:
                case TimeUnit.Year:
                    return "yyyy";
                case TimeUnit.HalfYear:
                    return "YY";
                case TimeUnit.Quarter:
                    return "QQ";
                case TimeUnit.Month:
                    return "MMM";
                case TimeUnit.Week:
                    return "WW";
                case TimeUnit.HalfMonth:
                case TimeUnit.Day:
                    return "dd";
                case TimeUnit.HalfDay:
                    return "TTT";
                case TimeUnit.Hour:
                    return "HHH";
                case TimeUnit.HalfHour:
                case TimeUnit.QuarterHour:
                case TimeUnit.Minute:
                    return "mm";
                case TimeUnit.Second:
                    return "ss";
                case TimeUnit.Millisecond:
                    return "l";
                default:
                    return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises the RowChanged event.
        /// </summary>
        protected virtual void OnTimeScaleRowChanged()
        {
            if (_timescale != null)
                _timescale.TimeScaleRowChanged(this);
            if (RowChanged != null)
                RowChanged(this, EventArgs.Empty);
        }

        internal void InternalPaintRow(Graphics g, Brush backBrush,
            Brush textBrush, Font font, Pen tickPen,
            RectangleF rect)
        {
            // fill the background
            if (backBrush != null)
                g.FillRectangle(backBrush, rect);
            // Text is drawn only when the row is taller than one line of the font; shorter rows
            // draw ticks only.
            bool paintText = (textBrush != null && font != null &&
                rect.Height > font.GetHeight(g));
            bool paintMajorTicks = PaintTicks && tickPen != null && !TextOnTicks;
            bool paintMinorTicks = PaintTicks && tickPen != null && (_subTicksFrequency > 1);
            // This returns before a sampler is created, so nothing needs disposing on this path.
            if (!paintMajorTicks && !paintText && !paintMinorTicks)
                // nothing to do
                return;

            ITimeSampler tc = GetTimeSampler();
            try
            {
                DateTime firstVisibleTime = _timescale.FirstVisibleTime;
                // The end is snapped back to a unit boundary and then one unit forward, so the
                // last partly visible interval is still iterated and labelled.
                DateTime endTime = tc.GetPreviousTime(tc.EndTime);
                tc.EndTime = tc.GetNextTime(endTime);
                // If one unit spans four pixels or less, the row is left empty rather than drawing
                // ticks that would merge.
                if (TimeScale.TimeLine.GetSizeOf(tc.EndTime - endTime) <= 4)
                    return; // no space to draw any ticks

                string dateText = string.Empty;
                bool isLeftOpen = true;

                RectangleF labelRect = rect;
                bool isRightToLeft = this.IsRightToLeft;
                bool useCompatibleTextRendering = (this.TimeScale.UseCompatibleTextRendering);

                // The boundary at or before the first visible time may lie off screen; it is the
                // start of the first, possibly cut, interval.
                DateTime leftTime = tc.GetPreviousTime(firstVisibleTime);
                float leftBorder = (float)GetLocation(leftTime);

                // With labels on ticks, iteration starts one boundary earlier and ends one
                // boundary later, and each label is centred on its tick, so the text of leftTime
                // is carried in as the first label.
                if (TextOnTicks)
                {
                    isLeftOpen = false;
                    tc.StartTime = leftTime;
                    tc.EndTime = tc.GetNextTime(tc.EndTime);
                    float rightBorder = (float)GetLocation(tc.GetNextTime(tc.StartTime));
                    if (isRightToLeft)
                        labelRect = new RectangleF(rightBorder, rect.Y,
                            leftBorder - rightBorder, rect.Height);
                    else
                        labelRect = new RectangleF(leftBorder, rect.Y,
                            rightBorder - leftBorder, rect.Height);
                    dateText = GetDateText(tc, leftTime);
                }

                foreach (DateTime date in tc)
                {
                    if (isLeftOpen)
                    {
                        // This is the first boundary when labels go between ticks; the interval
                        // from the row edge to it is cut and gets AdditionalString placed on the
                        // reading side.
                        isLeftOpen = false;
                        // the leftmost day is cut
                        float rightBorder = (float)GetLocation(date);
                        if (isRightToLeft)
                            labelRect = new RectangleF(rightBorder, rect.Y,
                                rect.Width - rightBorder, rect.Height);
                        else
                            labelRect = new RectangleF(rect.X, rect.Y,
                                rightBorder - rect.X, rect.Height);

                        // When the first boundary falls exactly on the first visible time, nothing
                        // is cut, so no partial label is drawn.
                        if (paintText && date != firstVisibleTime)
                        {
                            // draw the label of the leftmost day
                            string leftLabel = GetDateText(tc, leftTime);
                            if (isRightToLeft)
                                leftLabel += _leftopen;
                            else
                                leftLabel = _leftopen + leftLabel;
                            SizeF leftTextSize;
                            if (useCompatibleTextRendering)
                            {
                                leftTextSize = g.MeasureString(leftLabel, font);
                            }
                            else
                            {
                                leftTextSize = (SizeF)TextRenderer.MeasureText(g, leftLabel, font);
                            }
                            // The cut label is drawn only when it fits with a four-pixel margin,
                            // so it is never drawn truncated.
                            if (leftTextSize.Width + 4 < labelRect.Width)
                            {
                                RectangleF leftLabelRect = labelRect;
                                // The label area is clipped to the row so that right-to-left
                                // widths cannot reach outside it.
                                leftLabelRect.Intersect(rect);
                                PaintText(g, textBrush, leftLabelRect, TextAlign, leftLabel);
                            }

                            if (paintMinorTicks)
                            {
                                PaintMinorTicks(g, tickPen, rect, leftTime, date);
                            }
                        }
                    }
                    else
                    {
                        // normal day
                        PointF tickPosition = new PointF(isRightToLeft ? labelRect.X : labelRect.Right, rect.Y);

                        if (paintMinorTicks)
                        {
                            PaintMinorTicks(g, tickPen, rect, leftTime, date);
                        }

                        if (paintMajorTicks)
                        {
                            PaintTick(g, tickPen, tickPosition, rect.Height);
                        }
                        // set the new border to the current location, and set the rectangle
                        // for the label which is to draw next
                        if (isRightToLeft)
                        {
                            leftBorder = labelRect.Right;
                            float rightBorder = labelRect.X;
                            labelRect.X = (float)GetLocation(date);
                            labelRect.Width = rightBorder - labelRect.X;
                        }
                        else
                        {
                            leftBorder = labelRect.X;
                            labelRect.X = labelRect.Right;
                            labelRect.Width = (float)GetLocation(date) - labelRect.X;
                        }

                        // Widths of one pixel or less are skipped, which avoids drawing into empty
                        // or inverted areas.
                        if (paintText && labelRect.Width > 1.0f)
                        {
                            RectangleF _labelRect = labelRect;
                            if (TextOnTicks)
                            {
                                // move the label to half the width
                                if (isRightToLeft)
                                    _labelRect.X += _labelRect.Width / 2;
                                else
                                    _labelRect.X -= _labelRect.Width / 2;
                            }

                            PaintText(g, textBrush, _labelRect, TextAlign, dateText);
                        }
                    }

                    //setup for next date
                    dateText = GetDateText(tc, date);
                    leftTime = date;
                }
            }
            finally
            {
                if (tc is IDisposable)
                    ((IDisposable)tc).Dispose();
            }
        }

        private void PaintMinorTicks(Graphics g, Pen tickPen, RectangleF rect, DateTime startDate, DateTime endDate)
        {
            // On a non-linear timeline the end is recomputed from a whole unit, so minor ticks
            // follow the unit and not the screen spacing between the two dates.
            if (TimeScale.TimeLine.IsLinear == false)
            {
                if (_timeUnit == TimeUnit.None)
                {
                    endDate = TimeUtil.AddTimeUnit(startDate, _unitDuration, _steps);
                }
                else
                {
                    endDate = TimeUtil.AddTimeUnit(startDate, _timeUnit, _steps);
                }

            }
            // The interval is split into equal parts; a one-day span with frequency 4 gives steps
            // of six hours and ticks at 6, 12 and 18 hours, while the end itself gets the major
            // tick.
            TimeSpan delta_ticks = new TimeSpan(endDate.Subtract(startDate).Ticks / _subTicksFrequency);            
            // A step of zero ticks, possible for very short spans, would never advance, so no
            // minor ticks are drawn.
            if (delta_ticks.Ticks > 0L)
            {
                DateTime current_tick_time = startDate.Add(delta_ticks);
                while (current_tick_time < endDate)
                {
                    // Minor ticks fill only the lower half of the row so they stand apart from the
                    // major ticks.
                    PointF tickLocation = new PointF((float)GetLocation(current_tick_time), rect.Y + (rect.Height / 2));
                    PaintTick(g, tickPen, tickLocation, rect.Height / 2);
                    current_tick_time = current_tick_time.Add(delta_ticks);
                }
            }
        }

        /// <summary>
        /// Paints the row on the specified Graphics surface.
        /// </summary>
        /// <param name="g">The Graphics surface.</param>
        /// <param name="rect">The bounding rectangle of the row.</param>
        public virtual void Paint(Graphics g, RectangleF rect)
        {
            Color backColor = this.BackColor;

            Brush backBrush = null;
            // A background is filled unless the TimeScale uses FlatStyle.System with visual styles
            // on screen, where the themed surface shows through; when printing, a background is
            // always filled.
            if (this._timescale.FlatStyle != FlatStyle.System || this._timescale.IsPrinting() || !Application.RenderWithVisualStyles)
            {
                // so FlatStyle.System or printing without visual styles means no gray background
                if (backColor.IsEmpty == false || _timescale.IsPrinting())
                {
                    // doesn't solve all cases - should also be transparent, if there is no custom background image or color
                    backBrush = backColor.IsSystemColor ? SystemBrushes.FromSystemColor(backColor) : new SolidBrush(backColor);
                }
            }

            Color textColor = this.TextColor;
            // System brushes and pens are shared and must not be disposed, so only newly made ones
            // are freed in finally.
            Brush textBrush = textColor.IsSystemColor ? SystemBrushes.FromSystemColor(textColor) : new SolidBrush(textColor);
            
            Color tickColor =  this.TickColor;
            Pen tickPen = tickColor.IsSystemColor ? SystemPens.FromSystemColor(tickColor) : new Pen(tickColor);
            
            Font font = this.TextFont;

            try
            {
                InternalPaintRow(g, backBrush, textBrush, font, tickPen, rect);
            }
            finally
            {
                if (backBrush != null)
                {// != null only in cases where it must always be disposed
                    // BackColor is read again here, so the test relies on the getter returning the
                    // same colour used to make the brush.
                    if (!this.BackColor.IsSystemColor)
                    {
                        backBrush.Dispose();
                    }
                }

                if (tickColor.IsSystemColor == false)
                    tickPen.Dispose();

                if (textColor.IsSystemColor == false)
                    textBrush.Dispose();
            }
        }

        /// <summary>
        /// Paints a tick (only the tick, without background) on the specified
        /// Graphics surface.
        /// </summary>
        /// <remarks>
        /// Override this method to give your TimeScaleRow a completely new
        /// drawing design.
        /// </remarks>
        /// <param name="g">The Graphics surface.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="pos">The position of the tick.</param>
        /// <param name="height">The height of the tick.</param>
        protected virtual void PaintTick(Graphics g, Pen pen, PointF pos, float height)
        {
            FlatStyle fs = TimeScale.FlatStyle;
            if (fs == FlatStyle.Flat || fs == FlatStyle.Popup)
            {
                g.DrawLine(pen, pos.X, pos.Y, pos.X, pos.Y + height);
            }
            else
            {
                VisualStyleElement element = VisualStyleElement.ToolBar.SeparatorHorizontal.Normal;
                // The themed separator is used only on screen with visual styles and a defined
                // element; printing always takes the two-line etched path.
                if (!TimeScale.IsPrinting() && fs == System.Windows.Forms.FlatStyle.System && Application.RenderWithVisualStyles
                    && VisualStyleRenderer.IsElementDefined(element))
                {
                    VisualStyleRenderer vsr = new VisualStyleRenderer(element);
                    vsr.DrawBackground(g, new Rectangle((int)pos.X - 2, (int)pos.Y, 10, (int)height));
                }
                else
                {
                    // The etched tick is drawn one pixel lower and three shorter, clamped at zero,
                    // so it stays inside the row edges.
                    pos.Y += 1;
                    height -= 3;
                    if (height < 0)
                        height = 0;
                    using (Pen darkPen = new Pen(ControlPaint.ContrastControlDark))
                    {
                        g.DrawLine(darkPen, pos.X, pos.Y, pos.X, pos.Y + height);
                    }
                    Pen lightPen;
                    lightPen = SystemPens.ControlLightLight;
                    g.DrawLine(lightPen, pos.X + 1, pos.Y, pos.X + 1, pos.Y + height);
                }
            }
        }

        /// <summary>
        /// Paints the text on the specified graphics surface.
        /// </summary>
        /// <remarks>
        /// If not enough space is available, the label is always truncated in the specified
        /// alignment direction.
        /// </remarks>                        
        protected void PaintText(Graphics g, Brush brush, RectangleF rect, StringAlignment alignment, string text)
        {
            // Areas four pixels wide or less get no text, since the padding below would leave no
            // room.
            if (rect.Width > 4)
            {
                // One pixel is taken off each side and the area is moved two pixels toward the
                // reading direction, which puts a small gap after the tick.
                rect.Inflate(-1, 0);
                if (IsRightToLeft)
                    rect.X -= 2;
                else
                    rect.X += 2;

                if (this.TimeScale.UseCompatibleTextRendering)
                {
                    using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                    {
                        if (_truncateLabels)
                        {
                            format.Trimming = StringTrimming.EllipsisCharacter;
                        }
                        else
                        {
                            // Without truncation a label that does not fit is left out entirely,
                            // never clipped.
                            SizeF TextWidth = g.MeasureString(text, this.TextFont);
                            if (TextWidth.Width > rect.Width)
                                return;
                        }
                        if (IsRightToLeft)
                            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        format.Alignment = alignment;
                        format.LineAlignment = StringAlignment.Center;
                        // Text is measured and drawn with TextFont, not the font passed to
                        // InternalPaintRow.
                        g.DrawString(text, TextFont, brush, rect, format);
                    }
                }
                else
                {
                    TextFormatFlags tff = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
                        | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping
                        | TextFormatFlags.PreserveGraphicsTranslateTransform;

                    if (_truncateLabels)
                    {
                        tff |= TextFormatFlags.EndEllipsis;
                    }
                    else
                    {
                        Size textSize = TextRenderer.MeasureText(g, text, this.TextFont);
                        if (textSize.Width > rect.Width)
                        {
                            return;
                        }
                    }


                    if (IsRightToLeft)
                        tff |= TextFormatFlags.RightToLeft;

                    switch (alignment)
                    {
                        case StringAlignment.Center:
                            tff |= TextFormatFlags.HorizontalCenter;
                            break;
                        // TextRenderer alignment is not mirrored by its RightToLeft flag here, so
                        // Near and Far are swapped by hand; Default means left.
                        case StringAlignment.Near:
                            if (IsRightToLeft)
                            {
                                tff |= TextFormatFlags.Right;
                            }
                            else
                            {
                                tff |= TextFormatFlags.Default;
                            }
                            break;
                        case StringAlignment.Far:
                            if (IsRightToLeft)
                            {
                                tff |= TextFormatFlags.Default;
                            }
                            else
                            {
                                tff |= TextFormatFlags.Right;
                            }
                            break;
                    }

                    tff |= TextFormatFlags.VerticalCenter;
                    // TextRenderer takes a colour, so only a SolidBrush can be drawn this way;
                    // other brushes draw no text.
                    if (brush is SolidBrush)
                    {
                        TextRenderer.DrawText(g, text, this.TextFont, Rectangle.Ceiling(rect), ((SolidBrush)brush).Color, tff);
                    }

                }

            }
        }
        #endregion
    }
}
