/*
 * Declares the WCF service contract for running commands on a remote database. It covers executing
 * a command for a reader, a non-query or a scalar, cancelling a command, committing a transaction,
 * and reading the server version, database and data source.
 */
using System.ServiceModel;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.WebSqlClient.Sql;

namespace PrineNex.Common.WebSqlClient.Web
{
    [ServiceContract(Namespace = "urn:ps")]
    public interface IIQDbChannel
    {
        [OperationContract]
        IQDbDataReader ExecuteDbDataReader(IQDbCommand command);
        [OperationContract]
        IQDbResult ExecuteNonQuery(IQDbCommand command);
        [OperationContract]
        IQDbResult ExecuteScalar(IQDbCommand command);
        [OperationContract]
        void Cancel(IQDbCommand command);
        [OperationContract]
        IQDbResult Commit(IQDbTransaction transaction);
        [OperationContract]
        string GetServerVersion();
        [OperationContract]
        string GetDatabase();
        [OperationContract]
        string GetDataSource();
    }
}
