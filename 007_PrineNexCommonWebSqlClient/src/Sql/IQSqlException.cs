/*
 * A DbException subclass that only passes a message and an optional inner exception to its base,
 * adding no members.
 */
using System;
using System.Data.Common;

namespace PrineNex.Common.WebSqlClient.Sql
{
    public class IQSqlException : DbException
    {
        public IQSqlException(string message) : base(message)
        {

        }
        public IQSqlException(string message, Exception innerException) : base(message,innerException)
        {
        }
    }
}
