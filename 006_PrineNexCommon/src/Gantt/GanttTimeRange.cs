using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// A GanttTimeRange is a TimeRange linked to a Gantt chart or a collection
	/// of Gantt activities.
	/// </summary>
	public abstract class GanttTimeRange : TimeRange
	{
		private IGanttModel _model;
		///<summary>
		/// Creates an instance of a GanttTimeRange.
		///</summary>
		protected GanttTimeRange() : this((IGanttModel)null)
		{}
		private Boolean _emptyInterval = true;
		private DateTimeInterval _ganttBounds = DateTimeInterval.Empty;
		private TimeSpan _margin = TimeSpan.Zero;
		/// <summary>
		/// Creates an instance of a GanttTimeRange linked to the specified Gantt model.
		/// </summary>
		/// <param name="model"></param>
		protected GanttTimeRange(IGanttModel model)
		{
			// The range starts with zero length until a model gives it bounds.
			base.EndTime = base.StartTime;
			GanttModel = model;
		}

		/// <summary>
		/// Gets or sets the Gantt Model linked to the current instance.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Gantt model to listen to.")]
		[DefaultValue(null)]
		public IGanttModel GanttModel
		{
			get {return _model;}
			set 
			{	
				if (_model != value)
				{
					OnGanttModelChanging();
					_model = value;
					OnGanttModelChanged();
				}
			}
		}
		/// <summary>
		/// Gets or sets the start time of the current range.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DateTime StartTime
		{
			get			{return base.StartTime;}
			set			{base.StartTime = value;}
		}
		/// <summary>
		/// Gets or sets the end time of the current range.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DateTime EndTime
		{
			get			{return base.EndTime;}
			set			{base.EndTime = value;}
		}
		/// <summary>
		/// Gets or sets the margin added before and after the Gantt-computed time interval.
		/// </summary>
		[Category("Time")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The margin that will be added to the bounds of the Gantt model.")]
		[DefaultValue(typeof(TimeSpan), "0")]
		public TimeSpan TimeMargin
		{
			get {return _margin;}
			set
			{
				// A negative margin is not applied; the current margin is kept.
				if (value.Ticks >= 0)
				{
					_margin = value;
					SetTimeInterval(_ganttBounds, true);
				}
			}
		}
		/// <summary>
		/// Gets the time interval used to compute the current time range.
		/// </summary>
		public DateTimeInterval RealBounds
		{
			get {return _ganttBounds;}
		}

		internal bool EmptyInterval
		{
			get {return _emptyInterval;}
		}
		/// <summary>
		/// Stores the activity bounds and shows them widened by the margin on both sides. For
		/// example, bounds of 10:00–12:00 with a 1-hour margin show 09:00–13:00. force makes it
		/// apply again when only the margin changed.
		/// </summary>
		internal void SetTimeInterval(DateTimeInterval interval, bool force)
		{
			if (interval != _ganttBounds || force)
			{ 
				_ganttBounds = interval;
				_emptyInterval = _ganttBounds.Duration <= TimeSpan.Zero;
				// If the widened interval would go past the DateTime range, the exception is
				// swallowed and the bounds are used without the margin.
				try
				{
					interval.SetInterval(interval.Start - _margin, interval.Duration + _margin + _margin);
				}
				catch (Exception)
				{}
				finally
				{
					// A zero-length interval keeps the current start instead of jumping to the
					// Empty start.
					base.TimeInterval = interval.Duration == TimeSpan.Zero? new DateTimeInterval(base.TimeInterval.Start, base.TimeInterval.Start): interval;
				}
			}
		}
		///<summary>
		/// This method is called after the model was set.
		///</summary>
		protected virtual void OnGanttModelChanged()
		{}

		///<summary>
		/// This method is called before the model is set.
		///</summary>
		protected virtual void OnGanttModelChanging()
		{}
	}
}
