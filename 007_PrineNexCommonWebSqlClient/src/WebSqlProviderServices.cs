/*
 * Entity Framework provider services that reuse SQL Server's own. The manifest and the manifest
 * token come from SqlProviderServices.Instance. Each command tree is turned into a SQL Server
 * command by reflection, then wrapped in an IQDbCommand, so Entity Framework executes it through
 * the web connection.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Reflection;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.WebSqlClient
{
    public sealed class WebSqlProviderServices : DbProviderServices
    {
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            // Looks up the static CreateCommand(DbProviderManifest, DbCommandTree) on
            // SqlProviderServices with the BusinessObjectBindingFlags.StaticMethods flags and
            // invokes it. For a static method the this target is ignored.
            var cmd = typeof(System.Data.Entity.SqlServer.SqlProviderServices).GetMethod("CreateCommand",
               BusinessObjectBindingFlags.StaticMethods, null,
               new Type[] { typeof(DbProviderManifest), typeof(DbCommandTree) }, null).Invoke(this,
               new object[] { providerManifest, commandTree }) as DbCommand;

            // The IQDbCommand copy constructor strips the known prefixes from the generated text
            // and copies its parameters.
            return CreateCommandDefinition(new WebSqlClient.Sql.IQDbCommand(cmd));
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return System.Data.Entity.SqlServer.SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }


        protected override string GetDbProviderManifestToken(System.Data.Common.DbConnection connection)
        {
            // The token is computed by the SQL Server services from the connection passed in.
            return System.Data.Entity.SqlServer.SqlProviderServices.Instance.GetProviderManifestToken(connection);
        }
    }
}
