#region Using directives

using System;

#endregion

namespace PrineNex.Common.Exceptions
{
    #region DatabaseNotExistsException
    /// <summary>
    /// Represents a exception thrown when a database does not exist.
    /// </summary>
    public class DatabaseNotExistsException : Exception
    {
        #region Construct
        /// <summary>
        /// The message is passed through unchanged; no database name or inner exception is stored.
        /// </summary>
        public DatabaseNotExistsException(String message)
            : base(message)
        {
        }
        #endregion
    }
    #endregion
}
