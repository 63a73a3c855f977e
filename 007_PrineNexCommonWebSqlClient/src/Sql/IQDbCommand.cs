/*
 * Represents a database command that is not run locally but is sent through its connection's
 * ClientChannel to a remote service, which returns a reader or a result object. An error carried
 * inside that object is rethrown here. Communication, protocol and timeout failures are wrapped in
 * IQSqlException by GetException. While the command's Transaction is an IQDbTransaction,
 * ExecuteNonQuery and ExecuteScalar only queue the command on it, and the transaction's Commit
 * sends it later. GetDbCommand goes the other way, rebuilding a real provider command from this
 * one.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Data;
using System.Runtime.Serialization;
using System.ServiceModel;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable, DoNotObfuscateType, DoNotObfuscate]
    public class IQDbCommand : DbCommand, ISerializable, ICloneable
    {
        /// <summary>
        /// Public and marked NonSerialized. The connection is needed locally because every
        /// execution path reaches the service through its ClientChannel.
        /// </summary>
        [NonSerialized]
        public DbTransaction _dbTransaction;

        [NonSerialized]
        public DbConnection _dbConnection;
        
        /// <summary>
        /// Created on first access by the DbParameterCollection getter, so it is null until
        /// parameters are touched.
        /// </summary>
        private IQDbParameterCollection _parameterCollection;
        string _commandText;
        /// <summary>
        /// Initializes a new instance of the IQDbCommand class given the IQDbConnection instance.
        /// </summary>
        /// <param name="connection">The IQDbConnection instance.</param>
        public IQDbCommand(IQDbConnection connection)
            : this()
        {
            // The cast never fails for a non-null IQDbConnection. Storing through DbConnection
            // simply sets _dbConnection.
            this.DbConnection = connection as DbConnection;
        }

		/// <summary>
		/// Converts a ADO.NET Command Object ot IQDbCommand Object
		/// </summary>
		/// <param name="source">Command Object</param>
		public IQDbCommand(DbCommand source)
		{
			// CommandText goes through the overridden setter, so the two known prefixes are
			// stripped during conversion. Connection and Transaction are copied by reference,
			// whatever provider type they are.
			this.CommandText = source.CommandText;
			this.CommandTimeout = source.CommandTimeout;
			this.CommandType = source.CommandType;
			this.Connection = source.Connection;
			this.Transaction = source.Transaction;
			this.UpdatedRowSource = source.UpdatedRowSource;

			// Each source parameter is wrapped in a new IQDbParameter. Later changes to these
			// copies do not touch the source command's parameters.
			foreach (DbParameter parameter in source.Parameters)
			{
				this.Parameters.Add(new IQDbParameter(parameter));
			}
		}

        /// <summary>
        /// Leaves every field at its default. Used by the connection constructor chain.
        /// </summary>
        private IQDbCommand()
        {

        }

        /// <summary>
        /// Determines the execution method(NonQuery, Scalar, DataReader) of the command
        /// </summary>
        public CommandTypes ExecutionType { get; set; }

        #region IQDbCommand Member

        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                // A null value is stored unchanged. Otherwise every occurrence of the two
                // bracketed qualifiers, including the trailing dot, is removed: for example
                // "SELECT * FROM <prefix>.[Orders]" becomes "SELECT * FROM [Orders]".
                if (value != null)
                {
                    value = value.Replace("[PrineNexGarraToDataBusinessObjectsStoreContainer].", String.Empty);
                    value = value.Replace("[PrineNex.GarraTo.Data.BusinessObjects.Store].", String.Empty);
                }
                this._commandText = value;
            }
        }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>
        /// Filled from the CommandBehavior passed to ExecuteDbDataReader, so it travels with the
        /// command to the service.
        /// </summary>
        public CommandBehavior Behavior { get; set; }

        #endregion

        #region DbCommand Member

        protected override DbConnection DbConnection
        {
            get
            {
                return this._dbConnection;
            }
            set
            {
                this._dbConnection = value;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {

                return this._dbTransaction;
            }
            set
            {
                this._dbTransaction = value;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get {
                if (this._parameterCollection == null)
                    this._parameterCollection = new IQDbParameterCollection();
                return this._parameterCollection;
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new IQDbParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The command needs an IQDbConnection. With any other connection this is null, and the
            // ClientChannel access fails inside the try.
            IQDbConnection connection = this.DbConnection as IQDbConnection;

            try
            {
                // Both values are set before sending, so the transmitted command states which
                // execution to perform and with which behavior.
                this.ExecutionType = CommandTypes.DataReader;
                this.Behavior = behavior;
                IQDbDataReader iQDataReader = connection.ClientChannel.ExecuteDbDataReader(this);
                if (iQDataReader == null)
                {
                    throw new NullReferenceException("IQDbDataReader result is null");
                }

                // A remote error is thrown inside the try. GetException therefore sees it and
                // returns it unchanged, because it is not a communication, protocol or timeout
                // type.
                if (iQDataReader.Error != null)
                {
                    throw iQDataReader.Error;
                }

                if (iQDataReader.OutParameter != null)
                {
                    // Output values from the service are written back onto this command's
                    // parameters, matched by ParameterName.
                    foreach (var p in iQDataReader.OutParameter)
                    {
                        this.Parameters[p.Key].Value = p.Value;
                    }
                }

                // The implicit operator converts this to a DataTableReader over the returned
                // tables.
                return iQDataReader;
            }
            catch (Exception ex)
            {
                throw this.GetException(ex);
            }
        }

        public override int ExecuteNonQuery()
        {
            this.ExecutionType = CommandTypes.NonQuery;
            // Inside a transaction nothing is sent now: the command is queued and 1 is reported.
            // The real row count is never returned to the caller.
            if (this.BuildTransaction())
            {
                return 1;
            }
            
            IQDbConnection connection = this.DbConnection as IQDbConnection;
            try
            {
                IQDbResult result = connection.ClientChannel.ExecuteNonQuery(this);
                if (result.Error != null)
                {
                    throw result.Error;
                }

                // A boxed int result is returned as the affected-row count. Any other result type
                // yields -1.
                if(result.Result is Int32)
                {
                    return (int)result.Result;
                }
                return -1;

            }
            catch (Exception ex)
            {
                throw this.GetException(ex);
            }
        }

        public override object ExecuteScalar()
        {
            this.ExecutionType = CommandTypes.Scalar;
            // A queued command returns null instead of a scalar. Its value is not available until
            // the transaction's Commit runs it.
            if (this.BuildTransaction())
            {
                return null;
            }
           
            IQDbConnection connection = this.DbConnection as IQDbConnection;
            try
            {
                IQDbResult result = connection.ClientChannel.ExecuteScalar(this);
                if (result.Error != null)
                {
                    throw result.Error;
                }
                return result.Result;
            }
            catch (Exception ex)
            {
                throw this.GetException(ex);
            }
        }

        /// <summary>
        /// Appends this command to the transaction's Commands and returns true. No duplicate check
        /// is made, so executing the same command twice queues it twice.
        /// </summary>
        private bool BuildTransaction()
        {
            IQDbTransaction transaction = this.Transaction as IQDbTransaction;
            if (transaction != null)
            {
                transaction.Commands.Add(this);
                return true;
            }
            return false;
        }

        public override void Prepare()
        {
        }

        #endregion

        #region IQDbCommand Member

        public override void Cancel()
        {
            IQDbConnection connection = this.DbConnection as IQDbConnection;
            try
            {
                // Cancel is itself a request to the service carrying this command. It is not an
                // interruption of a local operation.
                connection.ClientChannel.Cancel(this);
            }
            catch (Exception ex)
            {
                throw this.GetException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Copies parameters by reflection. For each IQDbParameter property in the
        /// BusinessObjectBindingFlags.InstanceProperties set, it finds a writable property of the
        /// same name on the target parameter and copies non-null values. DataRowVersion-typed
        /// properties are skipped in the loop and handled separately. DbType is then forced from
        /// the value's runtime type: a Guid value gives DbType.Guid, whatever DbType was copied.
        /// </summary>
        public void CopyParametersTo(DbCommand targetCommand) {
		    PropertyInfo[] parameterProperties = typeof(IQDbParameter).GetProperties(BusinessObjectBindingFlags.InstanceProperties);

			foreach (IQDbParameter parameter in this.Parameters)
			{
				var targetParameter = targetCommand.CreateParameter();

				foreach (var sourcePropertyInfo in parameterProperties)
				{
					var targetPropertyInfo = targetParameter.GetType().GetProperty(sourcePropertyInfo.Name, BusinessObjectBindingFlags.InstanceProperties);

					if (targetPropertyInfo != null && targetPropertyInfo.CanWrite && targetPropertyInfo.PropertyType != typeof(DataRowVersion))
					{
						object value = sourcePropertyInfo.GetValue(parameter, null);
						if (value != null)
							targetPropertyInfo.SetValue(targetParameter, value, null);
					}
				}
				// An IQDbParameter whose SourceVersion was never set holds 0. DataRowVersion has
				// no member 0 (Original is 256, Current is 512), so the target keeps its own
				// default in that case.
				if (Enum.IsDefined(typeof(DataRowVersion), parameter.SourceVersion))
				{
					targetParameter.SourceVersion = parameter.SourceVersion;
				}

				// Guid, DateTime and byte[] values override the copied DbType. Other value types
				// keep it.
				if (targetParameter.Value is Guid)
				{
					targetParameter.DbType = DbType.Guid;
				}
				else if (targetParameter.Value is DateTime)
				{
					targetParameter.DbType = DbType.DateTime;
				}
				else if (targetParameter.Value is Byte[])
				{
					targetParameter.DbType = DbType.Binary;
				}

				// Each copied parameter is added to the target command only after all its
				// properties are set.
				targetCommand.Parameters.Add(targetParameter);
			}	
		}

        /// <summary>
        /// Clone goes through the copy constructor, so parameters are new copies while connection
        /// and transaction are shared.
        /// </summary>
        public object Clone() {
			return new IQDbCommand(this);
		}

		/// <summary>
		/// Builds a real command on the given connection. The transaction is not copied and must be
		/// set by the caller if needed.
		/// </summary>
		public DbCommand GetDbCommand(DbConnection connection)
		{
			var command = connection.CreateCommand();
			command.CommandText = this.CommandText;
			command.CommandTimeout = this.CommandTimeout;

			// CommandType is copied only if it is a defined member. An unset 0 is not a
			// CommandType member (Text is 1), so the provider's default is kept.
			if (Enum.IsDefined(typeof(CommandType), this.CommandType))
			{
				command.CommandType = this.CommandType;
			}

			this.CopyParametersTo(command);

			return command;
		}

        /// <summary>
        /// Only communication, protocol and timeout exceptions are converted into IQSqlException.
        /// Every other exception is returned as it is.
        /// </summary>
        private Exception GetException(Exception ex)
        {
            if (ex is CommunicationException || ex is ProtocolException || ex is TimeoutException)
            {
                return new IQSqlException(ex.Message, ex);
            }
            return ex;        
        }

        #region ISerializable Member
        /// <summary>
        /// Serialization is handed entirely to the AddObject and WriteObject helpers on
        /// SerializationInfo.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddObject(this);
        }

        public IQDbCommand(SerializationInfo info, StreamingContext context)
        {
            info.WriteObject(this);
        }

        #endregion
    }
}
