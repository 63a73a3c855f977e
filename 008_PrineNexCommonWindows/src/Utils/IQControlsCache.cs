/*
 * Keeps a pool of pre-created controls that is refilled when the application goes idle, so
 * requests for a control type can be served without constructing it on demand. The first request
 * for a type records a target count for it, builds one instance through IQAppDomain.Invoke and
 * starts caching. Later idle events top the pool up to each type's target, and every removal from
 * the pool schedules another top-up. Instance gives a shared object, and EndControlCaching empties
 * the pool and stops refills until the next request starts them again.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Utils
{
    public class IQControlsCache
    {
        #region Private Fields

        private bool _started;

        private delegate void EndPreInitializeDelegate(IAsyncResult ar);

        private static IQControlsCache _instance;
        private ObserverList<Control> _cache;
        private Dictionary<Type, int> _supportedTypes;

        #endregion

        #region Public Properties

        public bool Started
        {
            get { return _started; }
        }

        /// <summary>
        /// When false, StartControlCaching does nothing and idle events build no controls.
        /// </summary>
        public bool Enabled { get; set; }

        public static IQControlsCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IQControlsCache();
                    _instance.Enabled = true;
                }
                return _instance;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The pool is created on first use with the Removed handler attached, so taking a control
        /// out of it triggers a refill on the next idle event.
        /// </summary>
        private ObserverList<Control> Cache
        {
            get
            {
                if (_cache == null)
                {
                    _cache = new ObserverList<Control>();
                    _cache.Removed +=_cache_Removed;
                }
                return _cache;
            }
        }

        /// <summary>
        /// Maps each control type requested so far to the number of instances to keep in the pool.
        /// </summary>
        private Dictionary<Type, int> SupportedTypes
        {
            get
            {
                if (_supportedTypes == null)
                {
                    _supportedTypes = new Dictionary<Type, int>();
                }
                return _supportedTypes;
            }
        }
        #endregion

        public T GetControlFromCache<T>() where T :  Control
        {
            return (T)GetControlFromCache(typeof(T));

        }

        /// <summary>
        /// Serves from the pool only after caching has started. It matches the exact runtime type,
        /// so subclasses do not match, and removes the control it returns. If caching has not
        /// started or no matching control is pooled, a new control is created through
        /// IQAppDomain.Invoke.
        /// </summary>
        public Control GetControlFromCache(Type controlType)
        {
            if (Started)
            {
                for (int i = 0; i < Cache.Count; i++)
                {
                    Control control = Cache[i];
                    if (control != null)
                    {
                        if (control.GetType() == controlType)
                        {
                            Cache.Remove(control);
                            return control;
                        }
                    }
                }
            }

            return IQAppDomain.Invoke<Control>(()=>
                                                   {
                                                       if (!SupportedTypes.ContainsKey(controlType))
                                                       {
                                                           int cacheInstancesCount = GetCacheInstancesCount(controlType);
                                                           SupportedTypes.Add(controlType, cacheInstancesCount);
                                                           // Registers the type with its target count and asks
                                                           // for a refill on the next idle event.
                                                           Application.Idle += Application_Idle;

                                                       }
                                                       try
                                                       {
                                                           return Activator.CreateInstance(controlType) as Control;
                                                       }
                                                       finally
                                                       {
                                                           // Caching is started in a finally block, so it
                                                           // happens even when constructing the control throws.
                                                           if (!Started)
                                                           {
                                                               StartControlCaching();
                                                           }
                                                       }});

        }

        /// <summary>
        /// Sets or overrides the target count for a type. It neither creates controls nor schedules
        /// a refill by itself.
        /// </summary>
        public void AddCacheInstancesCount(Type controlType, int count)
        {
            SupportedTypes[controlType] = count;
        }

        /// <summary>
        /// The target count comes from the ControlsCacheAttribute on the type when present, and is
        /// 1 otherwise.
        /// </summary>
        private int GetCacheInstancesCount(Type controlType)
        {

            ControlsCacheAttribute controlsCacheAttribute = Attribute.GetCustomAttribute(controlType, typeof(ControlsCacheAttribute)) as ControlsCacheAttribute;
            if (controlsCacheAttribute!=null)
            {
                return controlsCacheAttribute.Count;
            }
            return 1;
        }

        /// <summary>
        /// Requires Enabled; while it is false, Started stays false and the pool is never
        /// consulted.
        /// </summary>
        private void StartControlCaching()
        {
            if (!_started && Enabled)
            {
                Application.Idle += Application_Idle;
                _started = true;
            }
        }

        /// <summary>
        /// Drops the pool; the Cache property creates a fresh, empty one on next use.
        /// </summary>
        public void EndControlCaching()
        {
            _started = false;
            _cache = null;
            Application.Idle -= Application_Idle;
        }


        void _cache_Removed(object sender, PrineNex.Common.Collections.Generics.ObserverListRemoveEventArgs<Control> e)
        {
            Application.Idle += Application_Idle;

        }

        /// <summary>
        /// Unsubscribes before doing any work, so each subscription yields a single run rather than
        /// one on every idle event.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
            if (Enabled)
            {
                CreateControls();
            }
        }

        /// <summary>
        /// Returns early when the pool already holds as many controls as all the targets together;
        /// otherwise it tops up each type. With targets A:2 and B:1 and one A pooled, 1 is below 3,
        /// so one A and one B are created.
        /// </summary>
        private void CreateControls()
        {
            IQAppDomain.Invoke(()=>
            {
                int cacheItemsCount = SupportedTypes.Sum(c => c.Value);
                if (Cache.Count >= cacheItemsCount)
                {
                    return;
                }

                foreach (Type controlType in SupportedTypes.Keys)
                {
                    int controlCount = Cache.Where(c => c.GetType() == controlType).Count();
                    
                    int maxCount = SupportedTypes[controlType];
                    if (controlCount < maxCount)
                    {
                        int count = maxCount - controlCount;
                        for (int i = 0; i < count; i++)
                        {
                            Control control = Activator.CreateInstance(controlType) as Control;
                            Cache.Add(control);
                        }
                    }
                }
            });
        }
    }
}
