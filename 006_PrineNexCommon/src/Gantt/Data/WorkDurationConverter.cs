/*
 * Converts between TimeSpan work durations and text for TypeDescriptor-based editing. Parsing
 * reads the unit from a localized suffix taken from IQResourceManager string resources. It scales
 * by the working minutes per day and per week and the days per month of the ProjectSchedulingModel
 * reached through the context instance, or by 8-hour days, 5-day weeks and 20-day months when
 * there is no model. Formatting always writes the value in days.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Data
{
    public class WorkDurationConverter : TypeConverter
    {

        public WorkDurationConverter()
        {
        }

        /// <summary>
        /// Only strings get special handling; every other source type is left to TypeConverter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// The context supplies the model whose working-time figures drive the conversion; without
        /// one, the defaults apply.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return ParsePrettyTimeSpan(GetModel(context), (string)value, culture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Finds the model from the instance being edited: either the model itself or the
        /// GanttModel of a scheduling activity, resource, constraint or reservation. No context, or
        /// any other instance, gives null.
        /// </summary>
        private ProjectSchedulingModel GetModel(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
            {
                return null;
            }
            object o = context.Instance;
            if (o is ProjectSchedulingModel)
            {
                return o as ProjectSchedulingModel;
            }
            if (o is SchedulingActivity)
            {
                return (o as SchedulingActivity).GanttModel;
            }
            if (o is SchedulingResource)
            {
                return (o as SchedulingResource).GanttModel;
            }
            if (o is SchedulingConstraint)
            {
                return (o as SchedulingConstraint).GanttModel;
            }
            if (o is SchedulingReservation)
            {
                return (o as SchedulingReservation).GanttModel;
            }
            return null;
        }

        /// <summary>
        /// Only TimeSpan to string is handled here; a null destinationType throws before anything
        /// else.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (destinationType == typeof(string) && value is TimeSpan)
            {
                return PrettyTimeSpan(GetModel(context), (TimeSpan)value, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Defaults: 8 × 60 = 480 minutes per day and 5 × 480 = 2400 minutes per week.
        /// </summary>
        static double _minutesperday = 8 * 60;
        static double _minutesperweek = 5 * _minutesperday;

        static double _dayspermonth = 20;

        /// <summary>
        /// Cuts the suffix off and parses the rest with the culture. Spaces around the number pass
        /// double.Parse's default style, so "2 " parses; an invalid number throws FormatException.
        /// </summary>
        private static double GetDoubleFromString(string s, string suffix, CultureInfo info)
        {
            s = s.Substring(0, s.Length - suffix.Length);
            return double.Parse(s, info);
        }

        public static TimeSpan ParsePrettyTimeSpan(ProjectSchedulingModel model, string s, CultureInfo info)
        {
            // Suffixes are tried in the order listed and the first match wins. A string with no
            // known suffix falls through to a plain number read as days.
            string suffix;
            suffix = IQResourceManager.StringResources.GetString("hour");
            if (s.EndsWith(suffix))
            {
                // Hours always mean 60 minutes, whatever the model's working day is.
                return TimeSpan.FromHours(GetDoubleFromString(s, suffix, info));
            }
            suffix = IQResourceManager.StringResources.GetString("hours");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromHours(GetDoubleFromString(s, suffix, info));
            }
            // Day suffixes are scaled by the working minutes per day. Example with no model: "2
            // days" gives 2 × 480 = 960 minutes.
            var minutesperday = model != null ? model.MinutesPerDay : _minutesperday;
            suffix = IQResourceManager.StringResources.GetString("day");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperday);
            }

            suffix = IQResourceManager.StringResources.GetString("days");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperday);
            }
            // Week suffixes are scaled by the working minutes per week. Example with no model:
            // "1.5 weeks" gives 1.5 × 2400 = 3600 minutes, which is 60 hours.
            var minutesperweek = model != null ? model.MinutesPerWeek : _minutesperweek; 
            suffix = IQResourceManager.StringResources.GetString("week");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperweek);
            }
            suffix = IQResourceManager.StringResources.GetString("weeks");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperweek);
            }
            // A month is the days per month times the minutes per day. Example with no model: "1
            // month" gives 20 × 480 = 9600 minutes.
            var dayspermonth = model != null ? model.DaysPerMonth : _dayspermonth; 
            suffix = IQResourceManager.StringResources.GetString("month");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * dayspermonth * minutesperday);
            }
            suffix = IQResourceManager.StringResources.GetString("months");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * dayspermonth * minutesperday);
            }
            suffix = IQResourceManager.StringResources.GetString("shortHours");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromHours(GetDoubleFromString(s, suffix, info));
            }
            suffix = IQResourceManager.StringResources.GetString("shortDays");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperday);
            }
            suffix = IQResourceManager.StringResources.GetString("shortWeeks");
            if (s.EndsWith(suffix))
            {
                return TimeSpan.FromMinutes(GetDoubleFromString(s, suffix, info) * minutesperweek);
            }
            // A bare number is read as working days.
            return TimeSpan.FromMinutes(double.Parse(s, info) * minutesperday);
        }

        /// <summary>
        /// Always formats in days, with at most two decimals; a null culture means the current
        /// culture. Zero gives "0 " plus the plural label. Example: 12 hours with 480 minutes per
        /// day gives 720 / 480 = 1.5, so "1.5" followed by the plural label. The singular label is
        /// used only when the value is exactly 1.
        /// </summary>
        public static string PrettyTimeSpan(ProjectSchedulingModel model, TimeSpan ts, CultureInfo info)
        {
            if (info == null)
            {
                info = CultureInfo.CurrentCulture;
            }
            double minutesperday = model != null ? model.MinutesPerDay : _minutesperday;
            string dayLabel = IQResourceManager.StringResources.GetString("day");
            string daysLabel = IQResourceManager.StringResources.GetString("days");
            double totalMinutes = ts.TotalMinutes;
            if (totalMinutes == 0)
            {
                return "0 " + daysLabel;
            }
            double totalDays = totalMinutes / minutesperday;
            return totalDays.ToString("0.##", info) + " " + (totalDays == 1 ? dayLabel : daysLabel);
        }
    }
}
