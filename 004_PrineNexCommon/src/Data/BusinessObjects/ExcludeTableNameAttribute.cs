/*
 * Attribute holding one Exclude flag, set only through its constructor and read through Exclude.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class ExcludeTableNameAttribute : Attribute
    {
        private bool _exclude;

        public ExcludeTableNameAttribute(bool exclude)
        {
            _exclude = exclude;
        }

        public bool Exclude
        {
            get { return _exclude; }
        }
    }
}
