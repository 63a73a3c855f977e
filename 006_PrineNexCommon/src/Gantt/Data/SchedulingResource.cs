/*
 * Gives a resource a type and an optional calendar of its own derived from one of the model's base
 * calendars. BaseCalendar reads through that calendar or falls back to the project calendar, and
 * setting it creates the resource's own calendar on first use. Calendar replaces that calendar
 * directly. Each change passes through the cancelable changing and changed events, and content
 * changes of the resource's own calendar are validated again and reschedule the model.
 */
using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	public class SchedulingResource : SimpleResource
	{
		private ResourceType _type;
		private WorkCalendar _calendar;
		
		protected internal SchedulingResource(ProjectSchedulingModel model) : base(model)
		{

		}

		[GanttProperty(false, false)]
		public ProjectSchedulingModel GanttModel
		{
          get
          {
            return (ProjectSchedulingModel)base.GanttModel;
          }
		}

		/// <summary>
		/// Keeps the name of the resource's own calendar equal to the resource name.
		/// </summary>
		public override string Name
		{ 
			get
			{
				return base.Name;
			}

			set
			{
				base.Name = value;
				if(_calendar != null)
					_calendar.CalendarName = value;
			}
		}

	
		[
		TypeConverter(typeof(BaseCalendarsTypeConverter)), 
		GanttProperty(true, false)]
		public WorkCalendar BaseCalendar
		{
			// Without its own calendar the resource follows the project calendar, so it changes
			// when the model's Calendar changes.
			get
			{
				if(_calendar != null)
					return _calendar.BaseCalendar;
				return this.GanttModel.Calendar;
			}
				
			set
			{
				if(value == null || !value.IsBaseCalendar)
					throw new ArgumentException("calendar must be a base calendar");
				if(!this.GanttModel.BaseCalendars.Contains(value))
					throw new ArgumentException("calendar must in the list of base calendars of the model");
				// The new value is compared with the effective base. Choosing the project calendar
				// for a resource without its own calendar therefore raises nothing.
				if((object)value != (object)BaseCalendar)
				{
					ResourcesChangeEventArgs evt = new ResourcesChangeEventArgs(this, "BaseCalendar", value, BaseCalendar);
					OnResourceChanging(evt);
					if(!evt.Cancel)
					{
						// The first base-calendar choice creates the resource's own derived
						// calendar named after it and listens to its Changed event.
						if(_calendar == null)
						{
							_calendar = new WorkCalendar(Name, value);
							_calendar.Changed += new EventHandler(this.CalendarChanged);
						}
						else
							_calendar.BaseCalendar = value;
						OnResourceChanged(evt);
					}
				}
			}
				
		}

		[GanttProperty(false, false)]
		public WorkCalendar Calendar
		{
			get
			{
				return _calendar;
			}
			
			// Null is allowed and makes the resource follow the project calendar again. A non-null
			// value must be a derived calendar, not a base one, and its base must be in the
			// model's list.
			set
			{
				if(value != null && value.IsBaseCalendar)
					throw new ArgumentException("calendar must not be a base calendar");
				if(value != null && !this.GanttModel.BaseCalendars.Contains(value.BaseCalendar))
					throw new ArgumentException("Calendar must inherit from a base calendar in the list of base calendars of the model");
				if((object)value != (object)_calendar)
				{
					ResourcesChangeEventArgs evt = new ResourcesChangeEventArgs(this, "Calendar", value, _calendar);
					OnResourceChanging(evt);
					if(!evt.Cancel)
					{
						if(_calendar != null)
							_calendar.Changed -= new EventHandler(this.CalendarChanged);
						_calendar = value;
						if(_calendar != null)
							_calendar.Changed += new EventHandler(this.CalendarChanged);
						OnResourceChanged(evt);
					}
				}
			}
		}

		/// <summary>
		/// A content change that breaks these rules throws; otherwise the model reschedules, but
		/// only while the resource is in the model.
		/// </summary>
		private void CalendarChanged(Object sender, EventArgs e)
		{
			if(_calendar != null && _calendar.IsBaseCalendar)
				throw new ArgumentException("calendar must not be a base calendar");
			if(_calendar != null && !GanttModel.BaseCalendars.Contains(_calendar.BaseCalendar))
				throw new ArgumentException("Calendar must inherit from a base calendar in the list of base calendars of the model");
			if(this.IsInModel)
				this.GanttModel.InvalidateSchedule();
		}

		[GanttProperty(true, false)]
		public ResourceType Type
		{ 
			get
			{
				return _type;
			}
		
			// Type is one of the property names the model's OnResourcesChanged reschedules on.
			set
			{
				if(value != _type)
				{
					ResourcesChangeEventArgs evt = new ResourcesChangeEventArgs(this, "Type", value, _type);
					OnResourceChanging(evt);
					if(!evt.Cancel)
					{
						_type = value;
						OnResourceChanged(evt);
					}
				}
			}
		}
	}
}
