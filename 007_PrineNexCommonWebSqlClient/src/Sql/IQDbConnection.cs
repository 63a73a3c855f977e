/*
 * A connection that never opens a link of its own. Open and Close only change State and raise
 * StateChange. All real work goes through ClientChannel, an IQDbCommandClient built lazily from
 * the connection string. Commands and transactions it creates are IQDbCommand and IQDbTransaction
 * bound to it. Database and ServerVersion each make a request to the remote service.
 */
using System;
using System.Data.Common;
using System.Data;
using System.ServiceModel;
using PrineNex.Common.WebSqlClient.Web;
using System.Data.SqlClient;

namespace PrineNex.Common.WebSqlClient.Sql
{
    public class IQDbConnection : DbConnection
    {
        string _connectionString;
        System.Data.ConnectionState _sate;
        /// <summary>
        /// Cached client. It is rebuilt on first access after the connection string changes.
        /// </summary>
        IIQDbChannel _clientChannel;

        /// <summary>
        /// Initializes a new instance of the IQDbConnection class.
        /// </summary>
        public IQDbConnection()
        {
        }

        #region IIQDbConnection Member

        public override event StateChangeEventHandler StateChange;

        public IIQDbChannel ClientChannel
        {
            get
            {
                if (_clientChannel == null)
                    _clientChannel = new IQDbCommandClient(this.ConnectionString);
                return _clientChannel;
            }
        }

        public override string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                // Clearing the cached channel makes the next ClientChannel access build a client
                // for the new string.
                _clientChannel = null;
                _connectionString = value;
            }
        }

        public override System.Data.ConnectionState State
        {
            get { return _sate; }
        }

        public override string DataSource
        {
            get { return string.Empty; }
        }

		public override string Database
        {
            // Every read of Database is a remote request through ClientChannel.
            get { return ClientChannel.GetDatabase(); }
        }

        public override string ServerVersion
        {
            get { return ClientChannel.GetServerVersion(); }
        }

        #endregion

        #region DbConnection Member

        protected override DbProviderFactory DbProviderFactory
        {
            get { return WebSqlProviderFactory.Instance; }
        }

        protected virtual IQDbCommand CreateCommand()
        {
            return new IQDbCommand(this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return this.CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Starting a transaction sends nothing. The transaction only collects commands until
            // Commit.
            return new IQDbTransaction(this, isolationLevel);
        }

        public override void Close()
        {
            ConnectionState lastState = this._sate;
            this._sate = ConnectionState.Closed;
            // The state starts as Closed, the enum's 0 value. The event fires only on a real
            // change, so closing an already closed connection raises nothing.
            if (StateChange != null && lastState != _sate)
            {
                StateChange(this, new StateChangeEventArgs(lastState, _sate));
            }
        }

        public override void Open()
        {
            ConnectionState lastState = this._sate;
            // Opening performs no network call. Failures to reach the service appear only when a
            // command or property request is sent.
            this._sate = ConnectionState.Open;
            if (StateChange != null && lastState != _sate)
            {
                StateChange(this, new StateChangeEventArgs(lastState, _sate));
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }


        #endregion


        /// <summary>
        /// Produces a new, unopened SqlConnection with the same string. SqlConnection parses that
        /// string in its constructor, so keywords it does not accept make the conversion throw.
        /// </summary>
        public static implicit operator SqlConnection(IQDbConnection connection)
        {
            return new SqlConnection(connection.ConnectionString);
        }
    }
}
