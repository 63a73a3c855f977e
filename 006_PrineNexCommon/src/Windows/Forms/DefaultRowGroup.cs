/*
 * Groups data rows by the values of one or more named properties and can walk each group up to its
 * parent level. GetGroup reads each mapped property of a row through TypeDescriptor and wraps the
 * values, in mapping order, in an InternalGroup. Passing that group back into GetGroup yields the
 * group one level up, which drops the last value, until a single-value group returns null. Setting
 * MappingNames clears the cached property descriptors and raises RowGroupChanged.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace PrineNex.Common.Windows.Forms
{
    /// <summary>
    /// Default row group that groups rows by the values of the mapped properties.
    /// </summary>
    public class DefaultRowGroup : IRowGroup
    {
        private string[] _mappingNames;
        /// <summary>
        /// Property descriptors taken from the first row GetGroup reads; they are reused for later
        /// rows until MappingNames is set again.
        /// </summary>
        private PropertyDescriptorCollection _pds;
        public DefaultRowGroup(string mappingName)
        {
            // A null or empty name leaves no mapping, so GetGroup returns null and no grouping
            // takes place.
            if (mappingName == null || mappingName.Length == 0)
            {
                MappingNames = null;
            }
            else
            {
                MappingNames = new string[] { mappingName };
            }
        }
        public DefaultRowGroup(string[] mappingNames)
        {
            MappingNames = mappingNames;
        }
        public SchedulePlanningGroups Type
        {
            get
            {
                return SchedulePlanningGroups.NoGroup;
            }
        }
        public string[] MappingNames
        {
            get
            {
                return _mappingNames;
            }
            set
            {
                _mappingNames = value;
                // Descriptors found for the old names must be dropped so that the next GetGroup
                // looks them up again.
                _pds = null;
                OnRowGroupChanged();
            }
        }
        protected virtual string ConvertToString(object value, string mappingName)
        {
            return mappingName + " : " + value.ToString();
        }
        public event EventHandler RowGroupChanged;
        protected virtual void OnRowGroupChanged()
        {
            if (RowGroupChanged != null)
                RowGroupChanged(this, EventArgs.Empty);
        }
        public object GetGroup(TreeModelView view, object row)
        {
            // With no mapping names every row is left ungrouped.
            if (_mappingNames == null || _mappingNames.Length == 0)
            {
                return null;
            }
            else
            {
                // An InternalGroup passed in here is treated as a node whose parent is wanted, not
                // as a data row to read.
                InternalGroup parent = row as InternalGroup;
                if (parent == null)
                {
                    object[] values = new object[_mappingNames.Length];
                    for (int i = 0; i < _mappingNames.Length; i++)
                    {
                        if (_pds == null)
                        {
                            _pds = TypeDescriptor.GetProperties(row);
                        }
                        PropertyDescriptor pd = _pds[_mappingNames[i]];
                        if (pd == null)
                        {
                            // A mapping name with no matching property on the row stops grouping
                            // with an exception rather than grouping under a missing value.
                            throw new MissingMemberException("The " + _mappingNames[i] + " property is not defined on " + row.GetType().ToString());
                        }
                        values[i] = pd.GetValue(row);
                    }
                    return new InternalGroup(this, values);
                }
                else
                {
                    return parent.CreateParentGroup();
                }
            }
        }
        /// <summary>
        /// Holds one value per grouping level, from the first mapping name down to this group's
        /// level. With names {"Region","City"} and a row where Region is "A" and City is "B", the
        /// group holds {A, B}, has ID "A _-&gt;_ B" and displays "City : B". Its parent holds {A}
        /// and displays "Region : A".
        /// </summary>
        private class InternalGroup : IComparable
        {
            private static readonly string _GroupIDSeparator = " _->_ ";
            private DefaultRowGroup _group;
            private object[] _values;
            /// <summary>
            /// The sum of the values' hash codes, so groups with equal values in the same order
            /// share a hash.
            /// </summary>
            private int _hashCode;
            private string _id;
            public InternalGroup(DefaultRowGroup group, object[] values)
            {
                if (values.Length == 0)
                {
                    throw new ArgumentException("InternalGroup : values.Length == 0 !");
                }
                _values = values;
                _group = group;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < _values.Length; i++)
                {
                    object value = _values[i];
                    _hashCode += value.GetHashCode();
                    sb.Append(value);
                    if (i != _values.Length - 1)
                    {
                        sb.Append(_GroupIDSeparator);
                    }
                }
                _id = sb.ToString();
            }
            public string ID
            {
                get
                {
                    return _id;
                }
            }
            public object[] Values
            {
                get
                {
                    return _values;
                }
            }
            public object Value
            {
                get
                {
                    return _values[_values.Length - 1];
                }
            }
            public override bool Equals(object obj)
            {
                if (!(obj is InternalGroup))
                {
                    return false;
                }
                else
                {
                    InternalGroup other = (InternalGroup)obj;
                    // A differing hash or a differing depth rules out equality before any value is
                    // compared.
                    if (other._hashCode != _hashCode || _values.Length != other._values.Length)
                    {
                        return false;
                    }
                    else
                    {
                        for (int i = _values.Length - 1; i >= 0; i--)
                        {
                            if (!object.Equals(_values[i], other._values[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            public override int GetHashCode()
            {
                return _hashCode;
            }
            public override string ToString()
            {
                // The number of values gives the level, so the mapping name at that position
                // labels this group's last value.
                return _group.ConvertToString(Value, _group.MappingNames[_values.Length - 1]);
            }
            public object CreateParentGroup()
            {
                // A one-level group is the top of the hierarchy and has no parent.
                if (_values.Length < 2)
                {
                    return null;
                }
                else
                {
                    object[] newValues = new object[_values.Length - 1];
                    Array.Copy(_values, 0, newValues, 0, _values.Length - 1);
                    return new InternalGroup(_group, newValues);
                }
            }
            public int CompareTo(object o)
            {
                InternalGroup og = (InternalGroup)o;
                // Only the last values are compared, so ordering is among groups at the same
                // level. Values that are not IComparable are ordered by their string text.
                IComparable c = Value as IComparable;
                if (c == null)
                {
                    return Value.ToString().CompareTo(og.Value.ToString());
                }
                else
                {
                    return c.CompareTo(og.Value);
                }
            }
        }
    }
}
