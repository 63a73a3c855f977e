#region Using directives

using System;

#endregion

namespace PrineNex.Common.Exceptions
{
    #region InvalidTypeException
    /// <summary>
    /// Represents a exception thrown when a type is not of the expected type.
    /// </summary>
    public class InvalidTypeException : Exception
    {
        #region Construct
        /// <summary>
        /// Neither type may be null. The message uses full names, e.g. "Type 'System.String' is not
        /// of expected type 'System.Int32'".
        /// </summary>
        public InvalidTypeException(Type type, Type expectedType)
            : base("Type '" + type.ToString() + "' is not of expected type '" + expectedType.ToString() + "'")
        { }
        #endregion
    }
    #endregion
}
