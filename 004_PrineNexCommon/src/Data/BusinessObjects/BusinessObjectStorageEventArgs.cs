/*
 * Pairs a business object with the database transaction it is being stored under, so event
 * handlers receive both together. The internal constructor requires both values and throws
 * ArgumentNullException for either one. Neither can be changed afterwards.
 */
using System;
using System.Data.Common;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectStorageEventArgs : EventArgs
    {
        #region Construction

        private BusinessObject _businessObject;
        private System.Data.Common.DbTransaction _transaction;

        /// <summary>
        /// Gets the business object.
        /// </summary>
        /// <value>The business object.</value>
        public BusinessObject BusinessObject
        {
            get { return _businessObject; }
        }

        /// <summary>
        /// Gets the transaction.
        /// </summary>
        /// <value>The transaction.</value>
        public System.Data.Common.DbTransaction Transaction
        {
            get { return _transaction; }
        }

        /// <summary>
        /// Only code in the same assembly can create these arguments.
        /// </summary>
        internal BusinessObjectStorageEventArgs(BusinessObject businessObject, System.Data.Common.DbTransaction transaction)
        {
            if (businessObject == null)
                throw new ArgumentNullException("businessObject");

            if (transaction == null)
                throw new ArgumentNullException("transaction");

            _businessObject = businessObject;
            _transaction = transaction;
        }

        #endregion
    }
}
