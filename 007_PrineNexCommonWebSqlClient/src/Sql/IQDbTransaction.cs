/*
 * A client-side transaction that only collects commands. While it is their Transaction,
 * IQDbCommand.ExecuteNonQuery and ExecuteScalar append themselves to Commands. Commit then sends
 * the transaction with its queued commands to the service in one request. Each instance gets a new
 * Guid Id when constructed.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.ServiceModel;
using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.WebSqlClient.Sql;
 
namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable, DoNotObfuscateType, DoNotObfuscate]
    public class IQDbTransaction : DbTransaction, ISerializable
    {
        /// <summary>
        /// Not serialized. The connection is needed only locally, to reach ClientChannel in Commit.
        /// </summary>
        [NonSerialized]
        DbConnection _dbConnection;
        IsolationLevel _isolationLevel;
        Guid _id;
        List<IQDbCommand> _commands;

        /// <summary>
        /// Initializes a new instance of the IQDbTransaction class.
        /// </summary>
        /// <param name="connection">The IQDbConnection instance.</param>
        /// <param name="isolationLevel">The specified transaction IsolationLevel</param>
        public IQDbTransaction(DbConnection connection, IsolationLevel isolationLevel)
        {
            this._dbConnection = connection;
            this._isolationLevel = isolationLevel;
            // A new Guid per instance distinguishes this transaction from any other.
            this._id = Guid.NewGuid();
        }

        
        public Guid Id
        {
            get { return this._id; }
        }

        #region DbTransaction Member

        protected override DbConnection DbConnection
        {
            get { return this._dbConnection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return this._isolationLevel; }
        }

        /// <summary>
        /// Created on first access. Commit does not clear the list.
        /// </summary>
        public List<IQDbCommand> Commands
        {
            get 
            {
                if (this._commands == null)
                    this._commands = new List<IQDbCommand>();
                return this._commands; 
            }
            
        }

        public override void Commit()
        {
            IQDbConnection connection = this.DbConnection as IQDbConnection;
            try
            {
                IQDbResult result = connection.ClientChannel.Commit(this);
                // A null result is treated as success. An error returned by the service is thrown
                // as is.
                if (result != null && result.Error != null)
                    throw result.Error;
            }
            catch (Exception ex)
            {
                // Communication, protocol and timeout failures are wrapped in IQSqlException.
                // Everything else, including the rethrown remote error, propagates through throw
                // with its stack trace kept.
                if (ex is CommunicationException || ex is ProtocolException || ex is TimeoutException)
                {
                    throw new IQSqlException(ex.Message, ex);
                }
                throw;
            }
        }
        
        public override void Rollback()
        {
          
        }

        #endregion

        #region ISerializable Member

        public IQDbTransaction(SerializationInfo info, StreamingContext context)
        {
            info.WriteObject(this);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddObject(this);
        }

        #endregion
    }
}
