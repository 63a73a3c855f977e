using System;
using System.Data;
using System.Reflection;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Wraps an item of an <see cref="IQDropDownList"/>: its text comes from the display member
    /// and its value from the value member (a property, or a column of a data row). Without a
    /// member the item itself is used.
    /// </summary>
    public class IQDropDownListItem
    {
        private readonly object _item;
        private readonly string _displayMember;
        private readonly string _valueMember;

        public IQDropDownListItem(object item, string displayMember, string valueMember)
        {
            _item = item;
            _displayMember = displayMember;
            _valueMember = valueMember;
        }

        /// <summary>
        /// Gets the wrapped item.
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// Gets the value of the value member, or the item itself.
        /// </summary>
        public object Value
        {
            get { return GetMemberValue(_valueMember); }
        }

        /// <summary>
        /// Gets the text of the display member, or the item's own text.
        /// </summary>
        public string Text
        {
            get
            {
                object value = GetMemberValue(_displayMember);
                return value == null ? string.Empty : value.ToString();
            }
        }

        private object GetMemberValue(string member)
        {
            if (_item == null || string.IsNullOrEmpty(member))
            {
                return _item;
            }

            DataRow row = _item as DataRow;
            if (row != null)
            {
                return row.Table.Columns.Contains(member) ? row[member] : null;
            }

            PropertyInfo property = _item.GetType().GetProperty(member);
            return property != null ? property.GetValue(_item, null) : null;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
