using System;

// ReSharper disable once CheckNamespace
namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Thrown if the Key of an BusinessObject is Guid.Empty
    /// </summary>
    [Serializable]
    public class BusinessObjectKeyEmptyException : Exception
    {
        /// <summary>
        /// BusinessObjectKeyEmptyException
        /// </summary>
        public BusinessObjectKeyEmptyException()
        {
            
        }

        /// <summary>
        /// BusinessObjectKeyEmptyException
        /// </summary>
        /// <param name="message">message</param>
        public BusinessObjectKeyEmptyException(string message) : base(message)
        {
        }

        /// <summary>
        /// BusinessObjectKeyEmptyException
        /// </summary>
        /// <param name="key">throw exception with the key data</param>
        public BusinessObjectKeyEmptyException(Guid key) : base("The Key "+key.GetType().Name+" is Guid.Empty")
        {
        }

        /// <summary>
        /// BusinessObjectKeyEmptyException
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="innerException">inner exception</param>
        public BusinessObjectKeyEmptyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
