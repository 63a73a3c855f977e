/*
 * Names three ways to execute a command: without a result, for a single value, or through a data
 * reader.
 */
using System.Security.Permissions;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Utils;

namespace PrineNex.Common.WebSqlClient.Sql
{
    public enum CommandTypes
    {
        NonQuery,
        Scalar,
        DataReader
    }
}
