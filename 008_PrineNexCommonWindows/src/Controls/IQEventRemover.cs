using System;
using System.ComponentModel;
using System.Reflection;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Detaches every event handler from an object, so a control that is thrown away no longer
    /// keeps its subscribers (or is kept by them) alive.
    /// </summary>
    public class IQEventRemover
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly object _target;

        public IQEventRemover(object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            _target = target;
        }

        /// <summary>
        /// Removes the handlers of the component event list and of every field-backed event.
        /// </summary>
        public void RemoveEvents()
        {
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                foreach (EventInfo eventInfo in type.GetEvents(InstanceFields | BindingFlags.DeclaredOnly))
                {
                    FieldInfo field = type.GetField(eventInfo.Name, InstanceFields | BindingFlags.DeclaredOnly);
                    Delegate handlers = field != null ? field.GetValue(_target) as Delegate : null;
                    if (handlers != null)
                    {
                        field.SetValue(_target, null);
                    }
                }
            }

            PropertyInfo eventsProperty = typeof(Component).GetProperty("Events", InstanceFields);
            if (_target is Component && eventsProperty != null)
            {
                EventHandlerList events = eventsProperty.GetValue(_target, null) as EventHandlerList;
                if (events != null)
                {
                    events.Dispose();
                }
            }
        }
    }
}
