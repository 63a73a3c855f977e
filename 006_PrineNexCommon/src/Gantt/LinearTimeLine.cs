using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Describes a TimeLine that make a linear relationship between time and position.
	/// </summary>
	/// <remarks>This is the default TimeLine.</remarks>
	public class LinearTimeLine : ITimeLine
	{
        private DateTime _time;
		private DateTime _beforeAdjustingTime;
		private bool _adjusting;
		private TimeSpan _unitDuration;
		private long _unitDurationTicks;
		private double _zoom;
        private double _minZoom;
        private double _maxZoom;


		/// <summary>
		/// Initializes a new instance of the <see cref="LinearTimeLine"/> class.
		/// </summary>
		public LinearTimeLine() : this(DateTime.Now)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearTimeLine"/> class.
		/// </summary>
		public LinearTimeLine(DateTime time)
		{
			_time = time;
			_adjusting = false;
			_unitDuration = DefaultUnit;
            _unitDurationTicks = _unitDuration.Ticks;
            _zoom = DefaultZoom;
            _minZoom = DefaultMinZoom;
            _maxZoom = DefaultMaxZoom;
        }

		#region Events

		/// <summary>
		/// Occurs when the position or the zoom or the TimeLine is going to change.
		/// </summary>
		public event TimeLineChangeEventHandler TimeLineChanging;


		/// <summary>
		/// Occurs when the position or the zoom or the TimeLine have changed.
		/// </summary>
		public event TimeLineChangeEventHandler TimeLineChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the minimum zoom value in the time line.
		/// </summary>
		[Category("Conversion"), Description("The minimum zoom factor.")]
         public double MinZoom
        {
            get { return _minZoom; }
            set
            {
                // The zoom limits are kept positive, because GetTime divides by zoom. The minimum
                // is also kept at or below the maximum.
                _minZoom = Math.Max(double.Epsilon, value);
                if (_minZoom > _maxZoom) _minZoom = _maxZoom;
                if (Zoom < _minZoom) Zoom = _minZoom;
            }
        }

		/// <summary>
		/// Gets the maximum zoom value in the time line.
		/// </summary>
		[Category("Conversion"), Description("The maximum zoom factor.")]
        public double MaxZoom
        {
            get { return _maxZoom; }
            set
            {
                _maxZoom = Math.Max(double.Epsilon, value);
                if (_maxZoom < _minZoom) _maxZoom = _minZoom;
                if (Zoom > _maxZoom) Zoom = _maxZoom;
            }
        }

		/// <summary>
		/// Sets the time zoom value in the time line.
		/// </summary>
		[Category("Conversion"), Description("Sets the zoom factor.")]
		public double Zoom
		{
            get { return _zoom; }

            set
			{
                // Out-of-range values are clamped, not rejected. Clamping can still fire events if
                // the clamped value differs from the current zoom.
                if (value < _minZoom) value = _minZoom;
                    else if (value > _maxZoom) value = _maxZoom;
						
                if (_zoom != value)
                {
					TimeLineChangeEventArgs args = new TimeLineChangeEventArgs();
                    OnTimeLineChanging(args);
                    if (args.Cancel) return;
					
					_zoom = value == 0 ? 1 : value;
					OnTimeLineChanged(args);
                }                
			}
		}

		/// <summary>
		/// Gets the unit duration of the time line (how many time is covered by one pixel by default at a zoom factor of 1).
		/// </summary>
		[Category("Conversion"), Description("The unit time for a pixel.")]
		public TimeSpan UnitDuration
		{
			get { return _unitDuration; }
			set
			{
				if (_unitDuration!= value)
				{
					TimeLineChangeEventArgs args = new TimeLineChangeEventArgs();

					OnTimeLineChanging(args);
					if (args.Cancel)
						return;
					
					_unitDuration = value;
                    _unitDurationTicks = _unitDuration.Ticks;
					OnTimeLineChanged(args);
				}
			}
		}

		/// <summary>
		/// Gets the first visible time of the time line.
		/// </summary>
		[Category("Time"), Description("The first visible time of the time line.")]
		public virtual DateTime FirstVisibleTime
		{
			get { return _time; }
			set
			{
                if (_time != value)
                {
					// Changing handlers may cancel, or replace args.FirstVisibleTime; the replaced
					// value is the one stored.
					TimeLineChangeEventArgs args = new TimeLineChangeEventArgs(value);

                    OnTimeLineChanging(args);
                    if (args.Cancel) return;
                	
					_time = args.FirstVisibleTime;
                    OnTimeLineChanged(args);
                }				
			}
		}

		/// <summary>
		/// Tells if the time line is been adjusting with someting else (from other time lines (or views)).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Adjusting
		{
			get { return _adjusting; }

			set
			{
				// Ending an adjustment raises one FirstVisibleTimeChanged if the time differs from
				// when adjusting began. Changes made during the adjustment still raise their own
				// events.
				if (_adjusting != value)
				{
					_adjusting = value;
					
					if (_adjusting)
					{
						_beforeAdjustingTime = _time;
					}
					else if (_beforeAdjustingTime != _time)
					{
						OnTimeLineChanged(new TimeLineChangeEventArgs(_time));
					}
				}
			}
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Calculates how many units a TimeSpan represents in the TimeLine.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <returns>The number of units.</returns>
		/// <seealso cref="ITimeLine.UnitDuration"/>
		public virtual double GetUnits(DateTime startTime, DateTime endTime)
		{
			// Example: unit 1 hour, zoom 2, span 3 hours gives 6 units.
			return ((endTime.Ticks - startTime.Ticks) * _zoom) / _unitDurationTicks;
		}

		/// <summary>
		/// Calculates how many time it represents a number of units in the TimeLine from a given date.
		/// </summary>
		/// <param name="reference">The reference date.</param>
		/// <param name="units">The number of units.</param>
		/// <returns>The calculated time.</returns>
		/// <seealso cref="ITimeLine.UnitDuration"/>
		public virtual DateTime GetTime(DateTime reference, double units)
		{
			// Inverse of GetUnits: 6 units at zoom 2 with a 1 hour unit gives 3 hours. The result
			// is clamped to MinValue or MaxValue instead of letting AddTicks throw.
			long val = (long) Math.Floor((_unitDurationTicks / _zoom) * units);
			
			if (val < 0)
			{
                if ((reference.Ticks + val) > 0) 
                {
                    reference = reference.AddTicks(val);
                }
                else 
                {
                    reference = DateTime.MinValue;
                }
			}
			else
			{
                if ((reference.Ticks + val) < DateTime.MaxValue.Ticks)
                {
                    reference = reference.AddTicks(val);
                }
                else
                {
                    reference = DateTime.MaxValue;
                }
			}

			return reference;
		}

		/// <summary>
		/// Sets the first and last visible time of a time line.
		/// </summary>
		/// <param name="startTime">The first visible time.</param>
		/// <param name="endTime">The last visible time.</param>
		/// <param name="width">The width by which the time is represented.</param>
		public virtual void SetTimeInterval(DateTime startTime, DateTime endTime, float width)
		{
			double span = GetUnits(startTime, endTime); 

			// A zero-length interval would divide by zero when computing the zoom.
			if (span == 0)
				return;

			// The zoom that makes the interval fill the width. Example: zoom 1, span 200 units,
			// width 400 gives zoom 2.
			double val = (_zoom * width)/span;
			bool outside = false;
			
			if (val < _minZoom)
			{
				val = _minZoom;
				outside = true;
			}
			else if (val > _maxZoom)
			{
				val = _maxZoom;
				outside = true;
			}
			
			// When the zoom had to be clamped, the view is centred on the interval's middle at the
			// clamped zoom. The zoom is swapped in only so GetTime uses it.
			if (outside && _time != startTime)
			{
				DateTime middle = startTime + TimeSpan.FromTicks((endTime - startTime).Ticks/2); 
				double tempZoom = _zoom;
				_zoom = val;
				startTime = GetTime(middle, -width/2);
				_zoom = tempZoom;
			}

			if(val == _zoom)
			{
				FirstVisibleTime = startTime;
				return;
			}

			// When both time and zoom change, one Changing/Changed pair covers them as a
			// conversion change.
			if (_time == startTime)
			{
				Zoom = val;
			}
			else
			{
				// The event arguments for the TimeLineChanging and TimeLineChanged events
				TimeLineChangeEventArgs args = new TimeLineChangeEventArgs();

				OnTimeLineChanging(args);
				if (args.Cancel) return;

				_zoom = val;
				_time = startTime;
				OnTimeLineChanged(args);
			}
		}

		/// <summary>
		/// Tells if time is linear in the TimeLine.
		/// </summary>
		public virtual bool IsLinear
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the size a time represents in this TimeLine.
		/// </summary>
		/// <param name="duration">The duration.</param>
		/// <returns>The size of the duration.</returns>
        public virtual double GetSizeOf(TimeSpan duration)
		{
            if (duration.Ticks < 0)
				throw new ArgumentOutOfRangeException("duration", "duration cannot be negavite.");

            return (duration.Ticks * _zoom) / _unitDurationTicks;
		}

		/// <summary>
		/// Gives the closest next DateTime that corresponds to a whole unit in the time line, starting from a given DateTime.
		/// </summary>
		/// <param name="time">The starting time.</param>
		/// <returns>The time of the next unit.</returns>
		/// <remarks>In this DefaultTimeLine, the time is like the time in Continuous, so it just returns time.</remarks>
		/// <seealso cref="ITimeLine.UnitDuration"/>
		public virtual DateTime GetNextTime(DateTime time)
		{
			return time;
		}

		/// <summary>
		/// Gives the closest previous DateTime that corresponds to a whole unit in the time line, starting from a given DateTime.
		/// </summary>
		/// <param name="time">The starting time.</param>
		/// <returns>The time of the previous unit.</returns>
		/// <remarks>In this DefaultTimeLine, the time is like the time in Continuous, so it just returns time.</remarks>
		/// <seealso cref="ITimeLine.UnitDuration"/>
		public virtual DateTime GetPreviousTime(DateTime time)
		{
			return time;
		}

		#endregion

		#region Methods Event
		/// <summary>
		/// Raises the <see cref="TimeLineChanging"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnTimeLineChanging(TimeLineChangeEventArgs e)
		{
			// Call to the event
			if (TimeLineChanging != null)
                TimeLineChanging(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TimeLineChanged"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnTimeLineChanged(TimeLineChangeEventArgs e)
		{
			// Call to the event
			if (TimeLineChanged != null)
                TimeLineChanged(this, e);
		}

		#endregion

	    /// <summary>
	    /// Defaults: one hour per unit at zoom 1, zoom limited to 0.005 through 500.
	    /// </summary>
	    private static double DefaultZoom = 1;
        private static double DefaultMinZoom = 0.005f;
        private static double DefaultMaxZoom = 500;
        private static TimeSpan DefaultUnit = new TimeSpan(1, 0, 0);
    }

}
