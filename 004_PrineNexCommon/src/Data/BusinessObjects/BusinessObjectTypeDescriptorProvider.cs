/*
 * Supplies component-model type descriptors for business object types and lists one read-only
 * property for each custom expand ahead of the ordinary properties. The provider keeps one
 * instance per concrete type, created with the parameterless constructor, marks it Added and wraps
 * it in BusinessObjectTypeDescriptor. Abstract types, types whose instance is not a BusinessObject
 * and any exception fall back to the descriptor from the provider registered for String. The
 * wrapper forwards every other query to that fallback descriptor for the cached object, so
 * property lists show the custom expands of that one shared instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectTypeDescriptorProvider : TypeDescriptionProvider
    {
        private Dictionary<Type, object> _cache;

        public BusinessObjectTypeDescriptorProvider()
        {
        }

        protected Dictionary<Type, object> Cache
        {
            get
            {
                if (_cache == null)
                    _cache = new Dictionary<Type, object>();

                return _cache;
            }
        }

        /// <summary>
        /// The caller's instance argument is overwritten with the cached object, so for a concrete
        /// type the descriptor describes the shared instance whatever instance was asked about.
        /// </summary>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            try
            {
                if (!objectType.IsAbstract)
                {
                    // The lock covers both the cache lookup and the state change, since all
                    // callers share the same cached objects.
                    lock (this)
                    {
                        if (!Cache.TryGetValue(objectType, out instance))
                        {
                            instance = Activator.CreateInstance(objectType);
                            Cache.Add(objectType, instance);
                        }

                        if (instance is BusinessObject)
                        {
                            BusinessObject businessObject = instance as BusinessObject;
                            // ObjectState is set to Added on the shared cached instance each time
                            // a descriptor is built.
                            businessObject.ObjectState = BusinessObjectState.Added;
                            return new BusinessObjectTypeDescriptor(businessObject);
                        }
                    }
                }
            }
            catch
            {
            }
            // Reached for abstract types, for instances that are not a BusinessObject and after
            // any exception, which the empty catch discards; for an abstract type the caller's own
            // instance is passed on.
            return TypeDescriptor.GetProvider(typeof(string)).GetTypeDescriptor(objectType, instance);
        }
    }

    #region BusinessObjectTypeDescriptor

    internal class BusinessObjectTypeDescriptor : ICustomTypeDescriptor
    {
        private readonly BusinessObject _businessObject;
        private ICustomTypeDescriptor _defaultTypeDescriptor;

        public BusinessObjectTypeDescriptor(BusinessObject businessObject)
        {
            _businessObject = businessObject;
        }

        public BusinessObject BusinessObject
        {
            get { return _businessObject; }
        }

        /// <summary>
        /// Created on first use and then kept, describing this wrapper's business object through
        /// the provider registered for String.
        /// </summary>
        private ICustomTypeDescriptor DefaultTypeDescriptor
        {
            get
            {
                if (_defaultTypeDescriptor == null)
                {
                    TypeDescriptionProvider defaultProvider = TypeDescriptor.GetProvider(typeof(String));
                    _defaultTypeDescriptor = defaultProvider.GetTypeDescriptor(this.BusinessObject);
                }
                return _defaultTypeDescriptor;
            }
        }

        public AttributeCollection GetAttributes()
        {
            return DefaultTypeDescriptor.GetAttributes();
        }

        public string GetClassName()
        {
            return DefaultTypeDescriptor.GetClassName();
        }

        public string GetComponentName()
        {
            return DefaultTypeDescriptor.GetComponentName();
        }

        public TypeConverter GetConverter()
        {
            return DefaultTypeDescriptor.GetConverter();
        }

        public EventDescriptor GetDefaultEvent()
        {
            return DefaultTypeDescriptor.GetDefaultEvent();
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return DefaultTypeDescriptor.GetDefaultProperty();
        }

        public object GetEditor(Type editorBaseType)
        {
            return DefaultTypeDescriptor.GetEditor(editorBaseType);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return DefaultTypeDescriptor.GetEvents(attributes);
        }

        public EventDescriptorCollection GetEvents()
        {
            return DefaultTypeDescriptor.GetEvents();
        }

        /// <summary>
        /// Custom expand descriptors come first, then the default properties filtered by
        /// attributes; the custom ones are not filtered but take attributes as their own attribute
        /// list.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();

            if(this.BusinessObject.CustomExpands != null)
                foreach (ICustomExpand customExpand in this.BusinessObject.CustomExpands)
                {
                    list.Add(new CustomExpandPropertyDescriptor(this.BusinessObject.GetType(), customExpand, attributes));
                }

            foreach (PropertyDescriptor propertyDescriptor in DefaultTypeDescriptor.GetProperties(attributes))
            {
                list.Add(propertyDescriptor);
            }

            return new PropertyDescriptorCollection(list.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
        }

        /// <summary>
        /// Every property, the custom expand ones included, reports the wrapped object as its
        /// owner.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this.BusinessObject;
        }
    }

    #endregion
}
