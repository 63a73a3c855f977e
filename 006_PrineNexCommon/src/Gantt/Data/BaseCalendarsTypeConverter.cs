using System;
using System.ComponentModel;
using System.Globalization;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Converts a calendar to and from its name, offering the base calendars of the model of the
	/// edited object (a <see cref="ProjectSchedulingModel"/>, or one of its activities or
	/// resources) as standard values.
	/// </summary>
	public class BaseCalendarsTypeConverter : TypeConverter
	{
		private static ProjectSchedulingModel GetModel(ITypeDescriptorContext context)
		{
			if (context == null)
				return null;
			object instance = context.Instance;
			if (instance is object[] && ((object[])instance).Length != 0)
				instance = ((object[])instance)[0];
			if (instance is ProjectSchedulingModel)
				return (ProjectSchedulingModel)instance;
			if (instance is SchedulingActivity)
				return ((SchedulingActivity)instance).GanttModel;
			if (instance is SchedulingResource)
				return ((SchedulingResource)instance).GanttModel;
			return null;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name != null)
			{
				name = name.Trim();
				if (name.Length == 0)
					return null;
				ProjectSchedulingModel model = GetModel(context);
				if (model != null)
				{
					foreach (WorkCalendar calendar in model.BaseCalendars)
					{
						if (calendar.CalendarName == name)
							return calendar;
					}
				}
				throw new ArgumentException("Unknown calendar: " + name);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				WorkCalendar calendar = value as WorkCalendar;
				return calendar != null ? calendar.CalendarName : string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return GetModel(context) != null;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ProjectSchedulingModel model = GetModel(context);
			if (model == null)
				return new StandardValuesCollection(new object[0]);
			object[] calendars = new object[model.BaseCalendars.Count];
			model.BaseCalendars.CopyTo(calendars, 0);
			return new StandardValuesCollection(calendars);
		}
	}
}
