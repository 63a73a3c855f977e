/*
 * Serializable named pipe reply that holds either an error or a result. ToByteArray produces the
 * bytes that Server.WaitForResponse turns back into a Response.
 */
using System;
using PrineNex.Common.Utils;

namespace PrineNex.Common.NamedPipes
{
    /// <summary>
    /// A named pipe response.
    /// </summary>
    [Serializable]
    public class Response : IPipeMessage
    {
        #region Constructors
        public Response(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// A null literal binds to the Exception overload as the more specific type, so new
        /// Response(null) sets Error, not Result.
        /// </summary>
        public Response(object result)
        {
            Result = result;
        }
        #endregion

        #region Properties
        public Exception Error { get; set; }

        public Object Result { get; private set; }

        #endregion

        #region Public Methods

        public byte[] ToByteArray()
        {
            return this.SerializeObject();
        }
        #endregion
    }
}
