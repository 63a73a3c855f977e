using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PrineNex.Common;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.BusinessObjects;

namespace PrineNex.GarraTo.Data.Utils
{
    /// <summary>
    /// The tables of the GarraTo business objects, written from their metadata: one table per
    /// TableInfo type of this assembly, one column per ColumnInfo property, keyed by the primary
    /// key column.
    /// </summary>
    public static class DatabaseSchema
    {
        /// <summary>
        /// One CREATE TABLE statement per table, in table name order.
        /// </summary>
        public static List<string> GetCreateTableStatements(DBMSType dbType)
        {
            AppConfig.SetDbType(dbType);
            var statements = new List<string>();
            foreach (BusinessObjectMetaData table in ModelMetaData.GetMetaData(typeof(GarraToBusinessObject)).Tables)
            {
                IEnumerable<string> columns = table.ColumnMetaData.Select(c => "$" + c.ColumnName + "$ " + GetColumnType(c, dbType) + (c.IsNullable ? " NULL" : " NOT NULL"));
                string statement = "CREATE TABLE $" + table.TableName + "$ (" + String.Join(", ", columns) + ", PRIMARY KEY ($" + table.PrimaryKeyName + "$))";
                statements.Add(statement.ToSQLQuery());
            }

            return statements;
        }

        /// <summary>
        /// Creates every table in the database the open connection points at.
        /// </summary>
        public static void CreateTables(DbConnection connection, DBMSType dbType)
        {
            foreach (string statement in GetCreateTableStatements(dbType))
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = statement;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The column type of a property for SQL Server (and SQL Server CE) or MySQL. Strings with a
        /// size get a sized column, others unlimited text.
        /// </summary>
        private static string GetColumnType(MemberMetaData column, DBMSType dbType)
        {
            bool mySql = dbType == DBMSType.MYSQL;
            Type type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;

            if (type == typeof(Guid))
            {
                return SQLQueryGenerator.UNIQUEIDENTIFIER;
            }
            if (type == typeof(int))
            {
                return SQLQueryGenerator.INT;
            }
            if (type == typeof(string))
            {
                if (column.ColumnSize != Int32.MaxValue)
                {
                    return (mySql ? "varchar(" : "nvarchar(") + column.ColumnSize + ")";
                }
                return mySql ? "longtext" : "nvarchar(max)";
            }
            if (type == typeof(short))
            {
                return "smallint";
            }
            if (type == typeof(bool))
            {
                return mySql ? "tinyint(1)" : "bit";
            }
            if (type == typeof(double))
            {
                return mySql ? "double" : "float";
            }
            if (type == typeof(DateTime))
            {
                return "datetime";
            }
            if (type == typeof(byte[]))
            {
                return mySql ? "longblob" : "varbinary(max)";
            }

            throw new NotSupportedException("No column type for " + type.FullName);
        }
    }
}
