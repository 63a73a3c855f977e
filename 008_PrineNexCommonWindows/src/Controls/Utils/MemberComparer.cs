using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace PrineNex.Common.Windows.Controls.Utils
{
    /// <summary>
    /// Orders items by the value of one of their members: a property, or a column of a data row.
    /// Items without the member, and null values, come first.
    /// </summary>
    public class MemberComparer : IComparer
    {
        private readonly string _memberName;

        public MemberComparer(string memberName)
        {
            if (string.IsNullOrEmpty(memberName))
            {
                throw new ArgumentException("memberName is null or Empty");
            }

            _memberName = memberName;
        }

        public int Compare(object x, object y)
        {
            object valueX = GetValue(x);
            object valueY = GetValue(y);
            if (valueX == null || valueY == null)
            {
                return valueX == null ? (valueY == null ? 0 : -1) : 1;
            }

            IComparable comparable = valueX as IComparable;
            if (comparable != null && valueX.GetType() == valueY.GetType())
            {
                return comparable.CompareTo(valueY);
            }

            return string.Compare(valueX.ToString(), valueY.ToString(), StringComparison.CurrentCulture);
        }

        private object GetValue(object item)
        {
            if (item == null)
            {
                return null;
            }

            DataRow row = item as DataRow;
            if (row != null)
            {
                return row.Table.Columns.Contains(_memberName) && !row.IsNull(_memberName) ? row[_memberName] : null;
            }

            PropertyInfo property = item.GetType().GetProperty(_memberName);
            return property != null ? property.GetValue(item, null) : null;
        }
    }
}
