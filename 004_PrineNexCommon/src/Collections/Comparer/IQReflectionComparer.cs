using System;
using System.Collections;
using System.Reflection;

namespace PrineNex.Common.Collections.Comparer
{
    /// <summary>
    /// Compares two objects by the value of a property read through reflection. A null value sorts
    /// first.
    /// </summary>
    public class IQReflectionComparer : IComparer
    {
        private readonly string _propertyName;

        public IQReflectionComparer(string propertyName)
        {
            _propertyName = propertyName;
        }

        public int Compare(object x, object y)
        {
            object valueX = GetValue(x);
            object valueY = GetValue(y);
            if (valueX == null)
                return valueY == null ? 0 : -1;
            if (valueY == null)
                return 1;
            return System.Collections.Comparer.Default.Compare(valueX, valueY);
        }

        private object GetValue(object obj)
        {
            if (obj == null)
                return null;
            PropertyInfo property = obj.GetType().GetProperty(_propertyName);
            return property.GetValue(obj, null);
        }
    }
}
