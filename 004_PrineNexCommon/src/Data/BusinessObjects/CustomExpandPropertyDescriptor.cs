/*
 * Exposes one custom expand as a read-only component-model property. Its name is its default's
 * primary key as text, and its type and display name come from that default. Reading it looks up,
 * on the given component, the custom expand whose default has the same key and returns its value,
 * unwrapping a currency to its Value and a list to its SelectedItem. Setting and resetting do
 * nothing, and the value is never marked for serialization.
 */
using PrineNex.Common.Utils;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class CustomExpandPropertyDescriptor : PropertyDescriptor
    {
        #region Consturction

        private readonly ICustomExpandDefault _customExpandDefault;
        private readonly Type _componentType;

        public ICustomExpandDefault CustomExpandDefault
        {
            get
            {
                return _customExpandDefault;
            }
        }

        public override Type ComponentType
        {
            get { return _componentType; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return CustomExpandDefault.CLRType; }
        }

        public override string DisplayName
        {
            get
            {
                return CustomExpandDefault.DisplayName;
            }
        }

        /// <summary>
        /// Only the expand's default is kept, so one descriptor can read the matching expand of any
        /// business object passed to GetValue.
        /// </summary>
        public CustomExpandPropertyDescriptor(Type componentType, ICustomExpand customExpand, Attribute[] attributes)
            : base(customExpand.CustomExpandDefault.PrimaryKeyValue.ToString(), attributes)
        {
            _customExpandDefault = customExpand.CustomExpandDefault;
            _componentType = componentType;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// ResetValue below is empty, so a reset leaves the value as it was.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override object GetValue(object component)
        {
            BusinessObject businessObject = component as BusinessObject;
            if (businessObject != null
                && businessObject.CustomExpands != null
                && this.CustomExpandDefault != null)
            {
                // Null entries and entries without a default are skipped; the first expand whose
                // default key matches is used, and no match gives null.
                ICustomExpand businessObjectExpand = businessObject.CustomExpands.Cast<ICustomExpand>()
                    .FirstOrDefault(c => c != null
                                    && c.CustomExpandDefault != null
                                    && c.CustomExpandDefault.PrimaryKeyValue == CustomExpandDefault.PrimaryKeyValue);

                if (businessObjectExpand != null)
                {
                    object value = businessObjectExpand.GetValue();
                    // Any value that is neither IQCurrency nor IQList is returned as GetValue gave
                    // it.
                    value = value is IQCurrency ? (value as IQCurrency).Value : value;
                    value = value is IQList ? (value as IQList).SelectedItem : value;
                    return value;
                }
            }

            return null;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        #endregion
    }
}
