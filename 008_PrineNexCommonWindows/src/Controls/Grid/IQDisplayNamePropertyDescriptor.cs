using System;
using System.ComponentModel;

namespace PrineNex.Common.Windows.Controls.Grid
{
    /// <summary>
    /// Wraps a property descriptor and shows the property under another display name; reading and
    /// writing go to the wrapped property.
    /// </summary>
    internal class IQDisplayNamePropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _property;
        private readonly string _displayName;

        public IQDisplayNamePropertyDescriptor(PropertyDescriptor property, string displayName)
            : base(property)
        {
            _property = property;
            _displayName = displayName;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public override Type ComponentType
        {
            get { return _property.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return _property.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return _property.PropertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return _property.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return _property.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _property.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _property.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _property.ShouldSerializeValue(component);
        }
    }
}
