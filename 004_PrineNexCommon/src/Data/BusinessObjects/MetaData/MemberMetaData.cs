/*
 * Wraps one property and reads its ColumnInfo, PromptName and NavigationInfo attributes once, in
 * the constructor. The derived column facts come from ColumnInfo, with fixed fallbacks when it is
 * absent. The backing field named by FieldNameAttribute is looked up lazily on first use.
 */
using System;
using System.Reflection;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
    public class MemberMetaData
    {
        #region Properties

        public PropertyInfo Property
        {
            get;
            private set;
        }

        internal ColumnInfoAttribute ColumnInfo
        {
            get;
            private set;
        }

        public PromptNameAttribute PromptInfo
        {
            get;
            private set;
        }

        public NavigationInfoAttribute NavigationInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// False when the property has no ColumnInfo; IsPrimaryKey below follows the same rule.
        /// </summary>
        public bool IsNullable
        {
            get
            { return ColumnInfo != null && ColumnInfo.IsNullable; }
        }

        public bool IsPrimaryKey
        {
            get
            { return ColumnInfo != null && ColumnInfo.IsPrimaryKey; }
        }

        /// <summary>
        /// A property without ColumnInfo reports int.MaxValue rather than a size.
        /// </summary>
        public int ColumnSize
        {
            get
            {
                if (ColumnInfo != null)
                    return ColumnInfo.Size;

                return int.MaxValue;
            }
        }

        /// <summary>
        /// Always the property name; ColumnInfo does not change it.
        /// </summary>
        public String ColumnName
        {
            get
            { return Property.Name; }
        }

        #endregion Properties

        #region CTors

        #region MemberMetaData(PropertyInfo property)

        public MemberMetaData(PropertyInfo property)
        {
            Property = property;
            ColumnInfo = property.GetCustomAttribute<ColumnInfoAttribute>();
            PromptInfo = property.GetCustomAttribute<PromptNameAttribute>();
            NavigationInfo = property.GetCustomAttribute<NavigationInfoAttribute>();
        }

        #endregion MemberMetaData(PropertyInfo property)

        #endregion CTors
        private FieldInfo _field;

        /// <summary>
        /// Searches the declaring type, using the name from FieldNameAttribute. A failed lookup or
        /// a missing attribute leaves the cache null, so the lookup repeats on every get.
        /// </summary>
        public FieldInfo Field
        {
            get
            {
                if (_field == null)
                {
                    var fieldname = Property.GetCustomAttribute<FieldNameAttribute>();
                    if (fieldname != null)
                    {
                        _field = Property.DeclaringType.GetField(fieldname.Name, BusinessObjectBindingFlags.InstanceFields);
                    }
                }
                return _field;
            }
        }
    }
}
