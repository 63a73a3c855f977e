// Stand-in helper for the ILOG web framework (no served package provides it): the type-descriptor
// context under which the view state and persistence converters see the component and its property.
using System;
using System.ComponentModel;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// A type-descriptor context for one property of one component.
    /// </summary>
    internal sealed class DescriptorContext : ITypeDescriptorContext
    {
        private readonly object _instance;
        private readonly PropertyDescriptor _property;

        public DescriptorContext(object instance, PropertyDescriptor property)
        {
            _instance = instance;
            _property = property;
        }

        public IContainer Container
        {
            get
            {
                IComponent component = _instance as IComponent;
                return (component != null && component.Site != null) ? component.Site.Container : null;
            }
        }

        public object Instance
        {
            get { return _instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return _property; }
        }

        public object GetService(Type serviceType)
        {
            IComponent component = _instance as IComponent;
            return (component != null && component.Site != null) ? component.Site.GetService(serviceType) : null;
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public void OnComponentChanged()
        {
        }
    }
}
