#region Using directives

using System;

#endregion

#region Exceptions

namespace PrineNex.Common.Exceptions
{
    #region StringArgumentNullOrEmptyException
    
    /// <summary>
    /// Represents a exception thrown for a empty method argument.
    /// </summary>
    public class StringArgumentNullOrEmptyException : Exception
    {
        #region Construct
        /// <summary>
        /// Represents a exception thrown for a empty method argument.
        /// </summary>
        public StringArgumentNullOrEmptyException(string argument)
            : base(argument + " is NULL or EMPTY"){}
        #endregion
    }
    #endregion

    #region GuidEmptyArgumentException

    /// <summary>
    /// Represents a exception thrown for a empty method argument.
    /// </summary>
    public class GuidEmptyArgumentException : GuidEmptyException
    {
        #region Construct
        /// <summary>
        /// Represents a exception thrown for a empty method argument.
        /// </summary>
        public GuidEmptyArgumentException(string argument)
            : base(argument + " is Guid.Empty") { }
        #endregion
    }
    #endregion

    #region GuidEmptyException
    
    /// <summary>
    /// Represents a exception thrown for a empty method argument.
    /// </summary>
    public class GuidEmptyException : Exception
    {
        #region Construct
        /// <summary>
        /// Represents a exception thrown for a empty method argument.
        /// </summary>
        public GuidEmptyException(string argument)
            : base(argument + " is Guid.Empty") { }
        #endregion
    }
    #endregion
}

#endregion
