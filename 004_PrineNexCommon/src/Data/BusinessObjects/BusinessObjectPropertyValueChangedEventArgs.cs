using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Provides data for the PropertyValueChanged event.
    /// </summary>
    [Serializable()]
    public class BusinessObjectPropertyValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor; there are no setters, so the values cannot change after the
        /// event is raised.
        /// </summary>
        private string _propertyName;
        private object _oldValue;
        private object _newValue;

        /// <summary>
        /// Gets the property that generated the event.
        /// </summary>
        /// <value>The property's name corresponding to the event.</value>
        public string PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// Gets the old value of the changed property.
        /// </summary>
        /// <value>The old value of the changed property.</value>
        public object OldValue
        {
            get { return _oldValue; }
        }

        /// <summary>
        /// Gets the new value of the changed property.
        /// </summary>
        /// <value>The new value of the changed property.</value>
        public object NewValue
        {
            get { return _newValue; }
        }

        /// <summary>
        /// Initializes a new instance of the BusinessObjectPropertyValueChangedEventArgs class.
        /// </summary>
        /// <param name="propertyName">The name of the property that generated the event.</param>
        /// <param name="oldValue">The old value of the changed property.</param>
        /// <param name="newValue">The new value of the changed property.</param>
        public BusinessObjectPropertyValueChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            _propertyName = propertyName;
            _oldValue = oldValue;
            _newValue = newValue;
        }
    }
}
