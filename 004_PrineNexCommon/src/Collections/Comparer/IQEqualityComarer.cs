using System;
using System.Collections.Generic;

namespace PrineNex.Common.Collections.Comparer
{
    /// <summary>
    /// Compares two items by the value the member selector returns for each.
    /// </summary>
    public class IQEqualityComarer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> _member;

        public IQEqualityComarer(Func<T, object> member)
        {
            _member = member;
        }

        public bool Equals(T x, T y)
        {
            return object.Equals(_member(x), _member(y));
        }

        public int GetHashCode(T obj)
        {
            object value = _member(obj);
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
