/*
 * Adds a writable Cancel flag, initially false, to the property name and the old and new values,
 * so handlers can signal back to the code that raises the event.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    [Serializable()]
    public class BusinessObjectPropertyValueChangingEventArgs : BusinessObjectPropertyValueChangedEventArgs
    {
        private bool _cancel;
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
        public BusinessObjectPropertyValueChangingEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName, oldValue, newValue)
        {
            _cancel = false;
        }
    }
}
