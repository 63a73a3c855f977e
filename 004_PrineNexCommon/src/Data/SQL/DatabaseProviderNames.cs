/*
 * Maps between DBMSType values and provider invariant names in both directions. The older names
 * are still recognised by GetDbType, but GetProviderName never returns them.
 */
using System;

namespace PrineNex.Common.Data.SQL
{
    public class DatabaseProviderNames
    {
        public const string ParamMSSQLProvider = "System.Data.SqlClient";
        [Obsolete]
        public const string ParamMSSQLCEProvider = "System.Data.SqlServerCe.4.0";
        [Obsolete]
        public const string ParamMSSQLCEProvider3_5 = "System.Data.SqlServerCe.3.5";
        // !!! CAUTION: marked as obsolete, but still used
        [Obsolete]
        public const string OldParamOracleProvider = "CoreLab.Oracle";
        public const string ParamOracleProvider = "Devart.Data.Oracle";
        public const string ParamMYSQLProviderDevart = "Devart.Data.MySql";
        // !!! CAUTION: obsolete, but still used
        [Obsolete]
        public const string OldParamMYSQLProvider = "MySql.Data.MySqlClient";
        public const string ParamWebSQLProvider = "GarraTo.Common.WebSqlClient";

        /// <summary>
        /// A type with no case returns an empty string. MSSQLCE always gets the 4.0 name, and both
        /// Oracle kinds share one name.
        /// </summary>
        public static string GetProviderName(DBMSType type)
        {
            switch (type)
            {
                case DBMSType.MSSQL:
                    return ParamMSSQLProvider;
                case DBMSType.MSSQLCE:
                    return ParamMSSQLCEProvider;
                case DBMSType.MYSQL:
                    return ParamMYSQLProviderDevart;
                case DBMSType.ORACLE_DIRECT:
                case DBMSType.ORACLE_CLIENT:
                    return ParamOracleProvider;
                case DBMSType.WEBSQL:
                    return ParamWebSQLProvider;
            }
            return "";
        }

        /// <summary>
        /// The mapping does not round-trip for every type. ORACLE_CLIENT gives the Oracle provider
        /// name, and that name maps back to ORACLE_DIRECT. Unknown names, and null, fall to the
        /// default and give MSSQL.
        /// </summary>
        public static DBMSType GetDbType(string providerName)
        {
            switch (providerName)
            {
                case ParamMYSQLProviderDevart:
                case OldParamMYSQLProvider:
                    return DBMSType.MYSQL;
                case OldParamOracleProvider:
                case ParamOracleProvider:
                    return DBMSType.ORACLE_DIRECT;
                case ParamWebSQLProvider:
                    return DBMSType.WEBSQL;
                case ParamMSSQLCEProvider:
                case ParamMSSQLCEProvider3_5:
                    return DBMSType.MSSQLCE;
                default:
                    // MSSQL for everything else
                    return DBMSType.MSSQL;
            }
        }

    }
}
