/*
 * Plugs the web connection and transaction types into an Entity Framework bulk-insert provider
 * base. Connections it creates start without a connection string. Geography values are parsed from
 * well-known text with the given spatial reference id.
 */
using EntityFramework.BulkInsert.Extensions;
using EntityFramework.BulkInsert.Providers;
using Microsoft.SqlServer.Types;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace PrineNex.Common.WebSqlClient.Sql
{
    public class IQDbBulkInsertProvider : ProviderBase<IQDbConnection, IQDbTransaction>
    {
        protected override IQDbConnection CreateConnection()
        {
            return new IQDbConnection();
        }

        public override object GetSqlGeography(string wkt, int srid)
        {
            return SqlGeography.STGeomFromText(new SqlChars(wkt), srid);
        }

        public override void Run<T>(IEnumerable<T> entities, IQDbTransaction transaction, BulkInsertOptions options)
        {
        }
    }
}
