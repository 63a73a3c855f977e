using System.ComponentModel;
using System.Collections;
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// the default evaluation context implementation.
    /// </summary>
    internal class DefaultEvaluationContext : IEvaluationContext, ITypeDescriptorContext, IServiceProvider
    {
        private IFormatProvider _formatInfo;
        /// <summary>
        /// Variables added here are kept in this table; GetGlobalVariableValue reads it before the
        /// string resources.
        /// </summary>
        private Hashtable _variables = new Hashtable();

        #region public methods

        public DefaultEvaluationContext()
        {
        }

        public void AddGlobalVariable( string variable , object value )
        {
            _variables[variable] = value;
        }

        public void RemoveGlobalVariable( string variable )
        {
            _variables.Remove( variable );
        }

        public string[] GetGlobalVariables()
        {
            string[] result = new string[_variables.Count];
            _variables.Keys.CopyTo( result , 0 );
            return result;
        }

        #endregion		

        public IFormatProvider FormatInfo
        {
            get
            {
                return _formatInfo;
            }

            set
            {
                _formatInfo = value;
            }
        }
	

        #region IEvaluationContext methods

        /// <summary>
        /// Return a <see cref="System.IFormatProvider"/> for the given type of value.
        /// </summary>
        public virtual IFormatProvider GetFormatProvider( object value )
        {
            return _formatInfo;
        }

        /// <summary>
        /// Looks the name up, without the leading '$', in the added variables, then in the string
        /// resources. Returns false, with a null value, when neither has it.
        /// </summary>
        public virtual bool GetGlobalVariableValue( string variable , out object value )
        {
            if (_variables.ContainsKey(variable))
            {
                value = _variables[variable];
                return true;
            }
            if (!PrineNex.Common.Resources.IQResourceManager.StringResources.Contains(variable))
            {
                value = null;
                return false;
            }
            else
            {
                value = PrineNex.Common.Resources.IQResourceManager.StringResources.GetString(variable);
                return true;
            }
        }

        public virtual bool GetVariableValue( string var , out object value )
        {
            // An empty name or one without a leading '$' is a property name. For example, "$Title"
            // looks up the resource key "Title".
            if( var.Length == 0 || var[0] != '$' )
                return GetPropertyValue( var , out value );
            else
                return GetGlobalVariableValue( var.Substring( 1 ) , out value );
        }

        /// <summary>
        /// Gets a value by its name (i.e. property name).
        /// </summary>
        /// <param name="property">name of the property.</param>
        /// <param name="value">the property value.</param>
        /// <returns>True if the value has been extracted, or false if the property doesn't exist in the context.</returns>
        [System.Security.Permissions.ReflectionPermission(System.Security.Permissions.SecurityAction.Assert) ]
        public virtual bool GetPropertyValue( string property , out object value )
        {
            object inst = Instance;
            // "this", in any letter case, returns the context instance itself instead of one of
            // its properties.
            if( property.ToUpper() == "THIS" )
            {
                value = inst;
                return true;
            }

            // Uses TypeDescriptor, so properties supplied by custom type descriptors are found as
            // well as reflected ones.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties( inst )[property];
            if( descriptor == null )
            {
                value = null;
                return false;
            }

            value = descriptor.GetValue( inst );
            return true;
        }

        /// <summary>
        /// Gets a function value by its name.
        /// </summary>
        /// <param name="function">name of the function.</param>
        /// <param name="args">the arguments to pass to the function.</param>
        /// <param name="value">returns the value of the function.</param>
        /// <returns>True if the value has been extracted, or false if the function is not handled by the context and should be let to default.</returns>
        public virtual bool GetFunctionValue(string function, object[] args, out object value)
        {
            // by default, function are handled globaly.
            value = null;
            return false;
        }

        /// <summary>
        /// Converts a <see cref="string"/> value to its equivalent evaluation type.
        /// </summary>
        public virtual string ConvertPropertyValueToString( string property , object value , IFormatProvider formatProvider )
        {
            // Returns null unless the property has its own converter that differs from the default
            // converter for its type; null tells the caller to use plain formatting.
            PropertyDescriptor propDesc = TypeDescriptor.GetProperties( Instance )[property];
            if (propDesc != null)
            {
                // convert value to its string representation
                CultureInfo cultureInfo = formatProvider as CultureInfo;
                TypeConverter converter = propDesc.Converter;

                // if the property uses another type converter than the default one, use it,
                // else let the default conversion to string.
                if (converter != null && converter!=TypeDescriptor.GetConverter(propDesc.PropertyType) && converter.CanConvertTo(this, typeof(string)))
                {
                    // A provider that is not a CultureInfo falls back to the converter's
                    // culture-less overload.
                    if (cultureInfo==null)
                        return converter.ConvertToString(this, value);
                    else
                        return converter.ConvertToString(this, cultureInfo, value);
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a value to its evaluation type.
        /// </summary>
        public virtual object ConvertTo( object value , Type type , IEvaluationNode node )
        {
            try
            {
                // The same provider is used for the property converter, string.Format and
                // ChangeType.
                IFormatProvider provider = GetFormatProvider( value );
                if (type== typeof(string))
                {
                    // this is specilized for properties, which can have a customized converter.
                    if (!(value is string) && node is VariableNode)
                    {
                        VariableNode varNode = (VariableNode)node;
                        string convertedValue = ConvertPropertyValueToString( varNode.Name , value , provider );
                        if (convertedValue!=null)
                            return convertedValue;
                    }
                    // fall back to default conversion
                    return string.Format(provider,"{0}",value);
                }

                // Conversion failures of the format or cast kind return null rather than throwing;
                // other exceptions still propagate.
                return Convert.ChangeType( value , type , provider );
            }
            catch( FormatException ) {}
            catch( InvalidCastException ) {}
            return null;
        }
        #endregion
	

        #region ITypeDescriptorContext Members

        public void OnComponentChanged()
        {
            // do nothing
        }

        public IContainer Container
        {
            get
            {
                return null;
            }
        }

        public bool OnComponentChanging()
        {
            return false;
        }

        /// <summary>
        /// Default instance is the context itself, so properties are read from the context unless a
        /// subclass overrides this.
        /// </summary>
        public virtual object Instance
        {
            get
            {
                return this;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            return null;
        }
        #endregion
    }
}
