/*
 * Expression evaluation contexts for Gantt objects. A shared base supplies extended TimeSpan and
 * DateTime formatting and the globals "today" and "now". The activity context adds a computed
 * "Normal" flag. The reservation context keeps two inner contexts, one for its activity and one
 * for its resource, and re-points them whenever its Object changes. Property names with a dotted
 * prefix are routed to the matching context. Plain names are tried on the reservation first, then
 * on its activity.
 */
using System;
using PrineNex.Common.Internal.Expressions;
using PrineNex.Common.Util;

namespace PrineNex.Common.Gantt.Data
{
    class GanttEvaluationContext : ObjectEvaluationContext
    {
        public GanttEvaluationContext(object obj)
            : base(obj)
        {
        }

        /// <summary>
        /// The base provider is fetched first so the extended format info wraps it. Any value that
        /// is neither a TimeSpan nor a DateTime gets the base provider unchanged.
        /// </summary>
        public override IFormatProvider GetFormatProvider(object value)
        {
            IFormatProvider provider = base.GetFormatProvider(value);
            if (value is TimeSpan)
                return ExtendedTimeSpanFormatInfo.GetInstance(provider);
            else if (value is DateTime)
                return ExtendedDateTimeFormatInfo.GetInstance(provider);
            return provider;
        }

        public override bool GetGlobalVariableValue(string var, out object value)
        {
            // These names are matched case-sensitively, unlike the module prefixes in the
            // reservation context. "now" is read from the clock on each lookup.
            if (var == "today")
            {
                value = DateTime.Today;
                return true;
            }
            else if (var == "now")
            {
                value = DateTime.Now;
                return true;
            }
            return base.GetGlobalVariableValue(var, out value);
        }
    }

    class ActivityEvaluationContext : GanttEvaluationContext
    {
        public ActivityEvaluationContext(IActivity activity)
            : base(activity)
        {
        }

        public override bool GetPropertyValue(string property, out object value)
        {
            if (property == "Normal")
            {
                IActivity activity = (IActivity)Object;
                // True only for an ordinary bar: for example, a summary activity, or an activity
                // with Milestone set, yields false.
                value = !activity.IsSummary && !activity.Milestone;
                return true;
            }
            return base.GetPropertyValue(property, out value);
        }
    }

    class ResourceEvaluationContext : GanttEvaluationContext
    {
        public ResourceEvaluationContext(IResource resource)
            : base(resource)
        {
        }
    }

    class ReservationEvaluationContext : GanttEvaluationContext
    {
        /// <summary>
        /// Both inner contexts start empty and are pointed at the reservation's activity and
        /// resource by the constructor or the Object setter.
        /// </summary>
        ActivityEvaluationContext _activityContext = new ActivityEvaluationContext(null);
        ResourceEvaluationContext _resourceContext = new ResourceEvaluationContext(null);

        public ReservationEvaluationContext(IReservation reservation)
            : base(reservation)
        {
            if (reservation != null)
            {
                _activityContext.Object = reservation.Activity;
                _resourceContext.Object = reservation.Resource;
            }
        }

        public override object Object
        {
            get
            {
                return base.Object;
            }
            set
            {
                base.Object = value;
                // Any other value, including null, clears both inner contexts so they keep no
                // objects from an earlier reservation.
                if (value is IReservation)
                {
                    var reservation = (IReservation)value;
                    _activityContext.Object = reservation.Activity;
                    _resourceContext.Object = reservation.Resource;
                }
                else
                {
                    _activityContext.Object = null;
                    _resourceContext.Object = null;
                }
            }
        }

        public override string ConvertPropertyValueToString(string property, object value, IFormatProvider formatProvider)
        {
            GanttEvaluationContext context = null;

            // Only the first dot splits the name. "activity.Name" gives module "ACTIVITY" and
            // "Name" for the activity context. "Activity.A.B" passes "A.B" on. ".x" and
            // "Resource." both yield null.
            int dotIndex = property.IndexOf(".");
            if (dotIndex != -1)
            {
                string module = property.Substring(0, dotIndex).ToUpper();
                if (module.Length == 0) return null;
                property = property.Substring(dotIndex + 1);
                if (property.Length == 0) return null;
                switch (module)
                {
                    // With context left null, the remaining name after "Reservation." goes to this
                    // object's own base conversion below.
                    case "RESERVATION":
                        break;
                    case "ACTIVITY":
                        context = _activityContext;
                        break;
                    case "RESOURCE":
                        context = _resourceContext;
                        break;
                    default:
                        return null;
                }
            }
            else
            {
                // Without a prefix, the reservation's own conversion wins. A null result falls
                // back to the activity context.
                string res = base.ConvertPropertyValueToString(property, value, formatProvider);
                if (res != null) return res;
                context = _activityContext;
            }

            if (context != null)
                return context.ConvertPropertyValueToString(property, value, formatProvider);
            return base.ConvertPropertyValueToString(property, value, formatProvider);
        }

        public override bool GetPropertyValue(string property, out object value)
        {
            value = null;
            IReservation reservation = ((IReservation)Object);
            IActivity activity = reservation.Activity;

            GanttEvaluationContext context;
            // Routing mirrors ConvertPropertyValueToString, except that failure returns false. For
            // example, "Resource.Name" asks the resource context for "Name", while "Task.Name"
            // returns false.
            int dotIndex = property.IndexOf(".");
            if (dotIndex != -1)
            {
                string module = property.Substring(0, dotIndex).ToUpper();
                if (module.Length == 0) return false;
                property = property.Substring(dotIndex + 1);
                if (property.Length == 0) return false;
                switch (module)
                {
                    case "ACTIVITY":
                        context = _activityContext;
                        break;
                    case "RESOURCE":
                        context = _resourceContext;
                        break;
                    case "RESERVATION":
                        context = null;
                        break;
                    default:
                        return false;
                }
            }
            else
            {
                // A property the reservation itself resolves shadows an activity property of the
                // same name.
                if (base.GetPropertyValue(property, out value))
                    return true;
                context = _activityContext;
            }

            if (context != null)
                return context.GetPropertyValue(property, out value);
            return base.GetPropertyValue(property, out value);
        }
    }
}
