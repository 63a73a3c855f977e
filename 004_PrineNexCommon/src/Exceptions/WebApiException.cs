/*
 * Exception with a numeric error code, built either from a message or by wrapping another
 * exception.
 */
using System;

namespace PrineNex.Common.Exceptions
{
    public class WebApiException : Exception
    {
        public int ErrorCode { get; set; }

        public Exception WrappedException { get; private set; }

        public WebApiException(string message, int errorCode = 1)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// ErrorCode stays 0 here, and the wrapped exception is held in WrappedException rather
        /// than InnerException.
        /// </summary>
        public WebApiException(Exception e)
            : base(e.Message)
        {
            WrappedException = e;
        }
    }
}
