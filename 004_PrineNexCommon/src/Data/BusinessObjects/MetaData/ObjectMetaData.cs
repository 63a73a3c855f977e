/*
 * Collects reflected properties, fields and events for one type and its base classes, stopping
 * before BusinessObject. Each list property fills itself on first read through a parameterless
 * Detect method. That method checks a static per-type dictionary under a lock and, on a miss,
 * calls the recursive Detect overload that takes a Type. Each type's lists are therefore built
 * once and shared by every instance that describes that type. Members from the most derived class
 * come first.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using PrineNex.Common.Collections.Generics;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
    [Serializable()]
    public class ObjectMetaData
    {
        #region Private Fields
        /// <summary>
        /// Set only by the constructor and never null, so it can safely serve as the key for every
        /// cache lookup.
        /// </summary>
        protected Type _type;
        /// <summary>
        /// Shared by all instances and guarded by locking the dictionary itself. Each type's list
        /// is built once, and the same list object goes to every ObjectMetaData for that type, so
        /// changes made to a returned list are seen by all of them.
        /// </summary>
        private static Dictionary<Type, ObserverList<PropertyInfo>> _propertyCache = new Dictionary<Type, ObserverList<PropertyInfo>>();
        private static Dictionary<Type, ObserverList<FieldInfo>> _fieldCache = new Dictionary<Type, ObserverList<FieldInfo>>();
        private static Dictionary<Type, ObserverList<EventInfo>> _eventCache = new Dictionary<Type, ObserverList<EventInfo>>();

        /// <summary>
        /// Per-instance references to the lists held in the static caches; null until the matching
        /// property is first read.
        /// </summary>
        private ObserverList<FieldInfo> _fieldInfos;
        private ObserverList<PropertyInfo> _propertyInfos;
        private ObserverList<EventInfo> _eventInfos;
        #endregion

        #region Constructors

        public ObjectMetaData(Type type)
        {
            // Rejecting null here lets the lazy getters and the caches use Type without further
            // checks.
            if (null == type) { throw new ArgumentNullException("Type is null"); }

            _type = type;
        }

      #endregion

        #region properties

        //Returns all event informations for a type
        public ObserverList<EventInfo> EventInfos
        {
            get
            {
                // The first read goes through the locked static cache. Later reads return the
                // stored reference and take no lock.
                if (null == _eventInfos) { _eventInfos = DetectEventInfos(); }
                return _eventInfos;
            }
        }

        //Returns all field informations for a type
        public ObserverList<FieldInfo> FieldInfos
        {
            get
            {
                if (null == _fieldInfos) { _fieldInfos = DetectFieldInfos(); }
                return _fieldInfos;
            }
        }

        // returns all property informations for a type
        public ObserverList<PropertyInfo> PropertyInfos
        {
            get
            {
                if (null == _propertyInfos) { _propertyInfos = DetectPropertyInfos(); }
                return _propertyInfos;
            }
        }

        // returns the application type represented
        public Type Type
        {
            get
            {
                return _type;
            }
        }
        #endregion

        #region private methods

        // Retrieve and cache property informations.
        private ObserverList<PropertyInfo> DetectPropertyInfos()
        {
            ObserverList<PropertyInfo> retVal = new ObserverList<PropertyInfo>();

            lock (_propertyCache)
            {
                // On a miss the base-chain walk runs while the lock is held. A concurrent caller
                // for the same type waits, then finds the entry, so Dictionary.Add never sees a
                // duplicate key.
                if (!_propertyCache.TryGetValue(Type, out retVal))
                {
                    retVal = DetectPropertyInfos(Type);
                    _propertyCache.Add(Type, retVal);
                }
            }
            return retVal;
        }

        // Retrieve property informations for a specific type.
        private ObserverList<PropertyInfo> DetectPropertyInfos(Type type)
        {
            if (type == null) { throw new ArgumentException("type"); }

            ObserverList<PropertyInfo> retVal = new ObserverList<PropertyInfo>();

            PropertyInfo[] properties = type.GetProperties(BusinessObjectBindingFlags.InstanceProperties);
            if (properties != null && properties.Length > 0) { retVal.AddRange(properties); }
            
            // The recursion climbs the base chain and stops before BusinessObject, so members
            // declared there are left out. A type outside that hierarchy is walked up to and
            // including System.Object.
            if (type.BaseType != null && type.BaseType != typeof(BusinessObject))
            {
                ObserverList<PropertyInfo> inherit = DetectPropertyInfos(type.BaseType);
                if ((inherit != null) && (inherit.Count > 0))
                {
                    foreach (PropertyInfo inheritProperty in inherit)
                    {
                        // use enumerator to find property in base not in derived class (it was overridden)
                        if (!retVal.Any(p => p.Name == inheritProperty.Name)) { retVal.Add(inheritProperty); }
                    }
                }
            }
            
            return retVal;
        }

        // Retrieve and cache field informations.
        private ObserverList<FieldInfo> DetectFieldInfos()
        {
            ObserverList<FieldInfo> retVal = new ObserverList<FieldInfo>();

            lock (_fieldCache)
            {

                if (!_fieldCache.TryGetValue(Type, out retVal))
                {
                    retVal = DetectFieldInfos(Type);
                    _fieldCache.Add(Type, retVal);
                }
            }
            return retVal;
        }

        // Retrieve field informations for a Type.
        private ObserverList<FieldInfo> DetectFieldInfos(Type type)
        {
            if (type == null) { throw new ArgumentException("type"); }

            ObserverList<FieldInfo> retVal = new ObserverList<FieldInfo>();

            FieldInfo[] fields = type.GetFields(BusinessObjectBindingFlags.InstanceFields);
            if (fields != null && fields.Length > 0) { retVal.AddRange(fields); }
            
            // Fields follow the same base-chain rule as properties, so subclasses of
            // BusinessObject never list the fields it declares.
            if (type.BaseType != null && type.BaseType != typeof(BusinessObject))
            {
                ObserverList<FieldInfo> inherit = DetectFieldInfos(type.BaseType);
                if ((inherit != null) && (inherit.Count > 0))
                {
                    foreach (FieldInfo inheritField in inherit)
                    {
                        // use enumerator to find field in base not in derived class (it was overridden)
                        if (!retVal.Any(p => p.Name == inheritField.Name)) { retVal.Add(inheritField); }
                    }
                }
            }
            
            return retVal;
        }

        // Retrieve and cache event informations.
        private ObserverList<EventInfo> DetectEventInfos()
        {
            ObserverList<EventInfo> retVal = new ObserverList<EventInfo>();

            lock (_eventCache)
            {
                if (!_eventCache.TryGetValue(Type, out retVal))
                {
                    retVal = DetectEventInfos(Type);
                    _eventCache.Add(Type, retVal);
                }
            }
            return retVal;
        }

        // Retrieve event informations for a Type.
        private ObserverList<EventInfo> DetectEventInfos(Type type)
        {
            if (type == null) { throw new ArgumentException("type"); }

            ObserverList<EventInfo> retVal = new ObserverList<EventInfo>();

            EventInfo[] events = type.GetEvents(BusinessObjectBindingFlags.InstanceEvents);
            if (events != null && events.Length > 0) { retVal.AddRange(events); }
            
            if (type.BaseType != null && type.BaseType != typeof(BusinessObject))
            {
                ObserverList<EventInfo> inherit = DetectEventInfos(type.BaseType);
                if ((inherit != null) && (inherit.Count > 0))
                {
                    // Unlike properties and fields, base events are appended with no name check.
                    // An event name found at two levels of the chain is listed twice.
                    retVal.AddRange(inherit);
                }
            }
            
            return retVal;
        }
        #endregion
    }
}
