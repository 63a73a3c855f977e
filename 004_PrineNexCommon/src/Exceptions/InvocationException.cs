/*
 * Wraps an exception together with a separately captured stack trace, and reports the inner
 * exception's message and source as its own.
 */
using System;

namespace PrineNex.Common.Exceptions
{
    /// <summary>
    ///    Specifies a invocation exception.
    /// </summary>
    public class InvocationException : Exception
    {
        #region Construct

        /// <summary>
        /// The innerException argument must not be null, because its Message is read for the base
        /// constructor.
        /// </summary>
        public InvocationException(Exception innerException, string stackTrace)
            : base(innerException.Message, innerException)
        {
            _stackTrace = stackTrace;
        }

        #endregion

        #region Fields

        string _stackTrace;
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the supplied text instead of the trace of where this wrapper was thrown, or null
        /// if null was passed in.
        /// </summary>
        public override string StackTrace
        {
            get { return _stackTrace; }
        }


        public override string Message
        {
            get { return InnerException.Message; }
        }


        public override string Source
        {
            get { return InnerException.Source; }
        }

        #endregion
    }
}
