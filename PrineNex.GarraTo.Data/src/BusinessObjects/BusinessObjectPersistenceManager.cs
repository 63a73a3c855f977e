using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PrineNex.Common;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// Collects business objects and writes them to one database through ADO.NET. Each object is
    /// one row of the table its TableInfo names, with one column per ColumnInfo property. Nothing
    /// is written before UpdateData.
    /// </summary>
    public class BusinessObjectPersistenceManager : IDisposable
    {
        private readonly string _providerName;
        private readonly string _connectionString;
        private readonly List<BusinessObject> _pending = new List<BusinessObject>();

        public BusinessObjectPersistenceManager(string providerName, string connectionString)
        {
            if (String.IsNullOrEmpty(providerName))
            {
                throw new ArgumentNullException("providerName");
            }

            _providerName = providerName;
            _connectionString = connectionString;
            // The SQL text below is generated for this database type.
            AppConfig.SetDbType(providerName);
        }

        public string ProviderName
        {
            get { return _providerName; }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
        }

        /// <summary>
        /// Queues an object; an object already queued is not queued twice.
        /// </summary>
        public void Add(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            if (!_pending.Contains(businessObject))
            {
                _pending.Add(businessObject);
            }
        }

        /// <summary>
        /// Writes every queued object in one transaction: added objects are inserted, modified ones
        /// updated, deleted ones removed. On success the written objects are Unchanged (deleted ones
        /// Detached) and the queue is empty; on failure nothing is written and the queue is kept.
        /// </summary>
        public void UpdateData()
        {
            if (_pending.Count == 0)
            {
                return;
            }

            using (DbConnection connection = OpenConnection())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                foreach (BusinessObject businessObject in _pending)
                {
                    using (DbCommand command = CreateWriteCommand(connection, businessObject))
                    {
                        if (command == null)
                        {
                            continue;
                        }

                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }

            foreach (BusinessObject businessObject in _pending)
            {
                businessObject.SetObjectState(businessObject.IsDeleted ? BusinessObjectState.Detached : BusinessObjectState.Unchanged);
            }

            _pending.Clear();
        }

        /// <summary>
        /// Every row of T's table, as Unchanged objects.
        /// </summary>
        public BusinessObjectList<T> LoadAll<T>() where T : BusinessObject
        {
            var metaData = new BusinessObjectMetaData(typeof(T));
            List<MemberMetaData> columns = metaData.ColumnMetaData;
            var result = new BusinessObjectList<T>();

            using (DbConnection connection = OpenConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = ("SELECT " + String.Join(", ", columns.Select(c => Quote(c.ColumnName))) + " FROM " + Quote(metaData.TableName)).ToSQLQuery();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T businessObject = Activator.CreateInstance<T>();
                        for (int i = 0; i < columns.Count; i++)
                        {
                            object value = ToClrValue(reader.GetValue(i), columns[i].Property.PropertyType);
                            if (columns[i].IsPrimaryKey)
                            {
                                businessObject.SetPrimaryKeyValue((Guid)value);
                            }
                            else
                            {
                                columns[i].Property.SetValue(businessObject, value, null);
                            }
                        }

                        businessObject.SetObjectState(BusinessObjectState.Unchanged);
                        result.Add(businessObject);
                    }
                }
            }

            return result;
        }

        public void Dispose()
        {
            _pending.Clear();
        }

        private DbConnection OpenConnection()
        {
            DbConnection connection = DatabaseConnection.CreateConnection(_providerName, _connectionString);
            connection.Open();
            return connection;
        }

        private static DbCommand CreateWriteCommand(DbConnection connection, BusinessObject businessObject)
        {
            var metaData = new BusinessObjectMetaData(businessObject.GetType());
            List<MemberMetaData> columns = metaData.ColumnMetaData.Where(c => !c.IsPrimaryKey).ToList();
            MemberMetaData primaryKey = metaData.PrimaryKeyMetaData;
            string table = Quote(metaData.TableName);
            string where = " WHERE " + Quote(primaryKey.ColumnName) + " = @pk";

            DbCommand command = connection.CreateCommand();
            switch (businessObject.ObjectState)
            {
                case BusinessObjectState.Added:
                    command.CommandText = "INSERT INTO " + table + " (" + Quote(primaryKey.ColumnName) + String.Concat(columns.Select(c => ", " + Quote(c.ColumnName))) +
                                          ") VALUES (@pk" + String.Concat(columns.Select((c, i) => ", @p" + i)) + ")";
                    break;
                case BusinessObjectState.Modified:
                    command.CommandText = "UPDATE " + table + " SET " + String.Join(", ", columns.Select((c, i) => Quote(c.ColumnName) + " = @p" + i)) + where;
                    break;
                case BusinessObjectState.Deleted:
                    command.CommandText = "DELETE FROM " + table + where;
                    columns.Clear();
                    break;
                default:
                    command.Dispose();
                    return null;
            }

            command.CommandText = command.CommandText.ToSQLQuery();
            AddParameter(command, "@pk", businessObject.PrimaryKeyValue);
            for (int i = 0; i < columns.Count; i++)
            {
                AddParameter(command, "@p" + i, columns[i].Property.GetValue(businessObject, null));
            }

            return command;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// An identifier in the quotes of the current database type ("$" is turned into them by
        /// ToSQLQuery).
        /// </summary>
        internal static string Quote(string identifier)
        {
            return SQLQueryGenerator.E + identifier + SQLQueryGenerator.E;
        }

        /// <summary>
        /// A value read from the database in the property's type; DBNull becomes null.
        /// </summary>
        internal static object ToClrValue(object value, Type propertyType)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            if (type == typeof(Guid))
            {
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            }

            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
