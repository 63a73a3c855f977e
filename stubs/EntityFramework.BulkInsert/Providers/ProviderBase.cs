// Stand-in for EntityFramework.BulkInsert (not served as a package): ProviderBase, with only the
// members the product's bulk insert provider overrides.
using System.Collections.Generic;
using System.Data.Common;
using EntityFramework.BulkInsert.Extensions;

namespace EntityFramework.BulkInsert.Providers
{
    /// <summary>
    /// Base of a bulk insert provider working over one kind of connection and transaction.
    /// </summary>
    public abstract class ProviderBase<TConnection, TTransaction>
        where TConnection : DbConnection
        where TTransaction : DbTransaction
    {
        /// <summary>
        /// Creates the connection the provider inserts through.
        /// </summary>
        protected abstract TConnection CreateConnection();

        /// <summary>
        /// Builds the provider's geography value from well-known text.
        /// </summary>
        public abstract object GetSqlGeography(string wkt, int srid);

        /// <summary>
        /// Inserts the entities inside the given transaction.
        /// </summary>
        public abstract void Run<T>(IEnumerable<T> entities, TTransaction transaction, BulkInsertOptions options);
    }
}
