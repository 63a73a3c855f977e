/*
 * Exception that carries an account Guid, which ExceptionFormatter.GetAccountId reads back so
 * ApplicationException can record the account an error concerns.
 */
using System;

namespace PrineNex.Common.Exceptions
{
    public class AzureAccountException : Exception
    {
        public AzureAccountException(string message, Exception innerException, Guid accountId)
            : base(message, innerException)
        {
            this.AccountId = accountId;
        }

        public AzureAccountException(string message, Guid accountId)
            : base(message)
        {
            this.AccountId = accountId;
        }


        public Guid AccountId { get; private set; }
    }
}
