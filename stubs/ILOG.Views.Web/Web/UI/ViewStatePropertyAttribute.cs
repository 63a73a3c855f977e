// Stand-in for the ILOG web framework's ViewStatePropertyAttribute (no served package provides it):
// marks a property of an ImageControl that the control keeps in its view state across postbacks.
using System;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// Marks a property that an <see cref="ImageControl"/> saves in its view state. Without a
    /// converter the value is kept as its invariant string; with one, the converter turns the value
    /// into the given state type and back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ViewStatePropertyAttribute : Attribute
    {
        private readonly Type _converterType;
        private readonly Type _stateType;

        /// <summary>
        /// Keeps the value as the invariant string of the property's own type converter.
        /// </summary>
        public ViewStatePropertyAttribute()
            : this(null, typeof(string))
        {
        }

        /// <summary>
        /// Keeps the value as <paramref name="stateType"/>, converted by an instance of
        /// <paramref name="converterType"/>.
        /// </summary>
        public ViewStatePropertyAttribute(Type converterType, Type stateType)
        {
            _converterType = converterType;
            _stateType = stateType;
        }

        /// <summary>
        /// Gets the type converter that turns the value into its state, or null for the property's own.
        /// </summary>
        public Type ConverterType
        {
            get { return _converterType; }
        }

        /// <summary>
        /// Gets the type the value is kept as in the view state.
        /// </summary>
        public Type StateType
        {
            get { return _stateType; }
        }
    }
}
