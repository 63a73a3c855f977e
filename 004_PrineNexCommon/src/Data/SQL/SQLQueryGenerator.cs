/*
 * Translates SQL text written with portable placeholder markers into the dialect of one database
 * type, and builds dialect-specific metadata queries. GenerateQuery is the central pass. It
 * substitutes type names, identifier quoting, parameter prefixes and the AS keyword, and rewrites
 * DATEDIFF and VARCHAR2-cast markers with regular expressions. It then expands BOOLEANCASE and
 * CASE markers into CASE expressions. The metadata and CASE builders write their text with the
 * same markers and feed it back through GenerateQuery, so GenerateQuery and the builders call each
 * other. Every dialect choice is read from the database type fixed when the instance is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrineNex.Common.Data.SQL
{
    public class SQLQueryGenerator
    {
        public const string BOOLEAN = "#BOOLEAN#";
        public const string REFCURSOR = "#REFCURSOR#";
        public const string SIGNED = "#SIGNED#";
        /// <summary>
        /// In text these markers appear as #DATEDIFF(a,b)# and #ORACLECASTVARCHAR2(x)#; the regular
        /// expressions in ConvertDateDiff and ConvertToVarchar2 match that full form, not these
        /// constants.
        /// </summary>
        public const string DATEDIFF = "#DATEDIFF";
        public const string ORACLECASTVARCHAR2 = "#ORACLECASTVARCHAR2";
        public const string INT = "#INT#";
        public const string UNIQUEIDENTIFIER = "#UNIQUEIDENTIFIER#";
        public const string VARCHAR = "#VARCHAR#";
        /// <summary>
        /// Wraps identifiers, as in $name$; GenerateQuery replaces every dollar sign with the
        /// dialect's quote character, so no literal dollar sign survives in a command passed
        /// through it.
        /// </summary>
        public const string E = "$";
        public const string P = "#@#";
        public const string AS = "#AS#";
        public const string BOOLEANCASE_STATEMENT = "#BOOLEANCASE#";
        public const string CASE_STATEMENT = "#CASE#";

        static SQLQueryGenerator _instance;
        readonly DBMSType _dbType;

        /// <summary>
        /// Shared instance for the configured database type. When AppConfig.DbType has changed
        /// since the last call, a new generator replaces the cached one, so a caller holding the
        /// old object keeps the old dialect.
        /// </summary>
        public static SQLQueryGenerator Instance
        {
            get
            {
                if (_instance == null || _instance._dbType != AppConfig.DbType)
                {
                    _instance = new SQLQueryGenerator(AppConfig.DbType);
                }
                return _instance;
            }
        }

        internal SQLQueryGenerator(DBMSType dbType)
        {
            this._dbType = dbType;
        }

        /// <summary>
        /// Returns null for null input. Simple marker replacements run first. Boolean CASE and CASE
        /// markers are expanded last, and the builders for those markers run their own output back
        /// through this method.
        /// </summary>
        internal string GenerateQuery(string command)
        {
            if (command == null)
            {
                return command;
            }
            // REFCURSOR markers are removed for every dialect.
            command = command.Replace(REFCURSOR, string.Empty);
            command = command.Replace(SIGNED, GetSQLSigned());
            command = ConvertDateDiff(command);
            command = ConvertToVarchar2(command);
            command = command.Replace(INT, GetSQLInteger());
            command = command.Replace(UNIQUEIDENTIFIER, GetSQLUniqueidentifier());
            command = command.Replace(VARCHAR, GetSQLVarchar());
            command = command.Replace(BOOLEAN, GetBoolean());
            command = command.Replace(AS, GetAsParameter());
            command = command.Replace(E, GetSQLEscape());
            command = command.Replace(P, GetSQLParameter());
            // Each #BOOLEANCASE#first;second;output, segment is replaced by ConvertBooleanCase.
            // The text up to the next comma must hold three semicolon-separated parts, and the
            // loop repeats while any marker is left.
            while (command.Contains(BOOLEANCASE_STATEMENT))
            {
                MatchEvaluator m = new MatchEvaluator(this.ConvertBooleanCase);
                var regex = new Regex(BOOLEANCASE_STATEMENT + "([^,]+),");
                command = regex.Replace(command, m);
            }
            // Expects #CASE#first;second;output, with the output name ended by a comma. For
            // #CASE#a.X;b.Y;Z, the parts are a.X, b.Y and Z.
            while (command.Contains(CASE_STATEMENT))
            {
                int startIndex = command.IndexOf(CASE_STATEMENT) + CASE_STATEMENT.Length;
                int length = command.IndexOf(";", startIndex) - startIndex;
                string firstTableAndColumnName = command.Substring(startIndex, length);
                startIndex = startIndex + length + 1;
                int firstTableAndColumnNameLength = command.IndexOf(";", startIndex);
                string secondTableAndColumnName = command.Substring(startIndex, command.IndexOf(";", startIndex) - startIndex);
                // Moves to the character after the second semicolon, where the output name begins.
                startIndex = firstTableAndColumnNameLength + 1;
                string outputName = command.Substring(startIndex, command.IndexOf(",", startIndex) - startIndex);
                // Deletes the parts and their two semicolons. For a.X;b.Y;Z that is 3+3+1+1+1 = 9
                // characters, which leaves #CASE#, so the trailing comma stays after the
                // expression that replaces the marker.
                command = command.Remove(command.IndexOf(CASE_STATEMENT) + CASE_STATEMENT.Length, firstTableAndColumnName.Length + secondTableAndColumnName.Length + 1 + outputName.Length + 1);
                command = command.ReplaceFirst(CASE_STATEMENT, GetCaseStatement(firstTableAndColumnName, secondTableAndColumnName, outputName));
            }
            return command;
        }

        /// <summary>
        /// Oracle wraps the captured expression in a cast to VARCHAR2(4000), while other dialects
        /// keep only the expression, so #ORACLECASTVARCHAR2(t.Code)# becomes t.Code. The lazy .*?
        /// stops at the first )#.
        /// </summary>
        string ConvertToVarchar2(string command)
        {
            Regex regex = new Regex(@"#ORACLECASTVARCHAR2\((.*?)\)#", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
            if (_dbType == DBMSType.ORACLE_CLIENT || _dbType == DBMSType.ORACLE_DIRECT)
            {
                return regex.Replace(command, "Cast($1 as VARCHAR2(4000))");
            }
            else
            {
                return regex.Replace(command, "$1");
            }
        }

        /// <summary>
        /// Rewrites each #DATEDIFF(a,b)# as a minute difference. For example,
        /// #DATEDIFF(s.Start,s.End)# becomes TIMESTAMPDIFF(Minute,s.Start,s.End) on MySQL and
        /// DATEDIFF(Minute,s.Start,s.End) by default.
        /// </summary>
        string ConvertDateDiff(string command)
        {
            Regex regex = new Regex(@"#DATEDIFF\((.*?)\)#", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
            foreach (Match match in regex.Matches(command))
            {
                string splittedValue = match.Value.Replace("#DATEDIFF(", string.Empty);
                splittedValue = splittedValue.Replace(")#", string.Empty);
                // Operands are taken as the text before the first comma and after the last comma.
                string firstValue = splittedValue.Split(',').FirstOrDefault();
                string secondValue = splittedValue.Split(',').LastOrDefault();
                switch (_dbType)
                {
                    case DBMSType.ORACLE_DIRECT:
                    case DBMSType.ORACLE_CLIENT:
                        // Oracle subtracts the first DATE from the second, giving days, and
                        // multiplies by 24*60 to get minutes, rounded; the result is the second
                        // operand minus the first, as in the other dialects.
                        command = command.Replace(match.Value, "ROUND((CAST(" + secondValue + " AS DATE)-CAST(" + firstValue + " AS DATE))*24*60)");
                        break;
                    case DBMSType.MYSQL:
                        command = command.Replace(match.Value, "TIMESTAMPDIFF(Minute," + firstValue + "," + secondValue + ")");
                        break;
                    default:
                        command = command.Replace(match.Value, "DATEDIFF(Minute," + firstValue + "," + secondValue + ")");
                        break;
                }
            }
            return command;
        }

        /// <summary>
        /// Maps a CLR type to a column type for Guid, int and string, looking through
        /// Nullable&lt;T&gt; and by-ref types, so int? and a ref int both give the integer type;
        /// any other type returns null.
        /// </summary>
        internal string GetSQLType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                type = type.GetGenericArguments().FirstOrDefault();
            }
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (type == typeof(Guid))
            {
                return GetSQLUniqueidentifier();
            }
            if (type == typeof(int))
            {
                return GetSQLInteger();
            }          
            if (type == typeof(string))
            {
                return GetSQLVarchar();
            }
            return null;
        }
        internal string GetSQLSigned()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL: return "signed";
                default: return "int";
            }
        }
        internal string GetSQLInteger()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL: return "int(11)";
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT: return "NUMBER";
                default: return "int";
            }
        }
        /// <summary>
        /// Identifier quote used for the $ marker: a backtick on MySQL and a double quote
        /// elsewhere.
        /// </summary>
        internal string GetSQLEscape()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL: return "`";
                default: return "\"";
            }
        }
        internal string GetSQLUniqueidentifier()
        {
            switch (_dbType)
            {
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT: return "RAW";
                case DBMSType.MYSQL: return "char(36)";
                default: return "uniqueidentifier";
            }
        }
        internal string GetSQLVarchar()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL: return "longtext";
                default: return "varchar(max)";
            }
        }
        string GetSQLParameter()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL:
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT: return string.Empty;
                default: return "@";
            }
        }        
        string GetAsParameter()
        {
            switch (_dbType)
            {
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT: return string.Empty;
                default: return "AS";
            }
        }     

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted literal, so O'Neil becomes
        /// O''Neil. On MySQL backslashes are doubled too, because MySQL treats a backslash as an
        /// escape in string literals. Null passes through unchanged.
        /// </summary>
        string EscapeLiteral(string value)
        {
            if (value == null)
            {
                return value;
            }
            if (_dbType == DBMSType.MYSQL)
            {
                value = value.Replace("\\", "\\\\");
            }
            return value.Replace("'", "''");
        }

        #region Metadata

        /// <summary>
        /// Builds the query that lists a table's index names, the primary ones when primaryIndices
        /// is true. Each dialect encodes the flag its own way: CE compares PRIMARY_KEY with 'True'
        /// or 'False'. MySQL tests INDEX_NAME against 'PRIMARY' and NON_UNIQUE against 0 or 1.
        /// Oracle filters uniqueness on UNIQUE or NONUNIQUE, and the default uses is_primary_key 1
        /// or 0.
        /// </summary>
        public string GetIndexNames(string tableName, bool primaryIndices)
        {
            string result = null;
            tableName = EscapeLiteral(tableName);
            switch (_dbType)
            {
                case DBMSType.MSSQLCE:
                    string primaryKey = primaryIndices ? "True" : "False";
                    result = "SELECT INDEX_NAME FROM INFORMATION_SCHEMA.INDEXES WHERE PRIMARY_KEY='" + primaryKey + "' and TABLE_NAME='" + tableName + "'";
                    break;
                case DBMSType.MYSQL:
                    primaryKey = primaryIndices ? "=" : "!=";
                    int nonUnique = primaryIndices ? 0 : 1;
                    // MySQL compares a lower-cased table name within the current database.
                    result = "SELECT DISTINCT $INDEX_NAME$ FROM $INFORMATION_SCHEMA$.$STATISTICS$ WHERE $TABLE_SCHEMA$ = Database() AND $INDEX_NAME$ " + primaryKey + " 'PRIMARY' AND $NON_UNIQUE$ = " + nonUnique + " AND $TABLE_NAME$ = '" + tableName.ToLower() + "'";
                    break;
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT:
                    primaryKey = primaryIndices ? "UNIQUE" : "NONUNIQUE";
                    result = @"SELECT $INDEX_NAME$ from user_indexes where $TABLE_NAME$ = '" + tableName + "' and uniqueness='" + primaryKey + "'" +
                        " and $TABLE_OWNER$ = SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')";
                    break;
                // WEBSQL leaves result null, and GenerateQuery then returns null.
                case DBMSType.WEBSQL:
                    break;
                default:
                    primaryKey = primaryIndices ? "1" : "0";
                    result = "SELECT $name$ FROM $sys$.$indexes$ WHERE $is_primary_key$ = " + primaryKey + " and $object_id$ = Object_ID('" + tableName + "')";
                    break;
            }
            result = GenerateQuery(result);
            return result;
        }
        /// <summary>
        /// Lists stored procedures of the current database or schema; the $ markers become dialect
        /// quotes in GenerateQuery.
        /// </summary>
        public string GetProcedureNames()
        {
            string result = null;
            switch (_dbType)
            {
                case DBMSType.MYSQL:
                    result = "SELECT $ROUTINE_NAME$ FROM $information_schema$.$ROUTINES$ where $ROUTINE_SCHEMA$ = Database()";
                    break;
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT:
                    result = "SELECT $OBJECT_NAME$ FROM $USER_PROCEDURES$ WHERE $OBJECT_TYPE$ = 'PROCEDURE'";
                    break;
                default:
                    result = "SELECT $name$ FROM $sys$.$procedures$";
                    break;
            }
            result = GenerateQuery(result);
            return result;
        }
        public string GetViewNames()
        {
            string result = null;
            switch (_dbType)
            {
                case DBMSType.MYSQL:
                    result = "SELECT $TABLE_NAME$ FROM $information_schema$.$VIEWS$ where $TABLE_SCHEMA$ = Database()";
                    break;
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT:
                    result = "SELECT $VIEW_NAME$ FROM $USER_VIEWS$";
                    break;
                default:
                    result = "SELECT $name$ FROM $sys$.$views$";
                    break;
            }
            result = GenerateQuery(result);
            return result;
        }
        /// <summary>
        /// Type substituted for #BOOLEAN#, including the cast written by GetBooleanCaseStatement.
        /// </summary>
        public string GetBoolean()
        {
            switch (_dbType)
            {
                case DBMSType.MYSQL: return "SIGNED INTEGER";
                case DBMSType.ORACLE_CLIENT:
                case DBMSType.ORACLE_DIRECT: return "NUMBER(1)";
                default: return "bit";
            }
        }
        /// <summary>
        /// Produces a flag that is 0 only when both columns are null and 1 otherwise, cast to the
        /// dialect's boolean type and aliased as outputName. The #BOOLEAN# left in the text is
        /// resolved by the GenerateQuery call at the end. ORACLE_CLIENT takes the default branch.
        /// </summary>
        public string GetBooleanCaseStatement(string firstTableAndColumnName, string secondTableAndColumnName, string outputName)
        {
            string result = null;
            switch (_dbType)
            {
                case DBMSType.MYSQL:
                    result = "Cast((CASE WHEN ISNULL(" + firstTableAndColumnName + ") AND ISNULL(" + secondTableAndColumnName + ") THEN 0 ELSE 1 END) AS "+ BOOLEAN +") AS " + outputName;
                    break;
                case DBMSType.ORACLE_DIRECT:
                    result = "Cast(CASE WHEN " + firstTableAndColumnName + " IS NULL THEN (CASE WHEN " + secondTableAndColumnName + " IS NULL THEN 0 ELSE 1 END) ELSE 1 END as " + BOOLEAN + ") as " + outputName;
                    break;
                default:
                    result = "CAST(CASE WHEN " + firstTableAndColumnName + " IS NULL AND " + secondTableAndColumnName + " IS NULL THEN 0 ELSE 1 END AS "+ BOOLEAN +") AS " + outputName;
                    break;
            }
            result = GenerateQuery(result);
            return result;
        }

        /// <summary>
        /// Yields the first column, or the second when the first is null, under the output alias.
        /// </summary>
        public string GetCaseStatement(string firstTableAndColumnName, string secondTableAndColumnName, string outputName)
        {
            string result = null;
            switch (_dbType)
            {
                case DBMSType.MYSQL:
                    result = "(CASE WHEN ISNULL(" + firstTableAndColumnName + ") THEN " + secondTableAndColumnName + " ELSE " + firstTableAndColumnName + " END) AS " + outputName;
                    break;
                case DBMSType.ORACLE_DIRECT:
                    result = "CASE WHEN " + firstTableAndColumnName + " IS NULL THEN " + secondTableAndColumnName + " ELSE " + firstTableAndColumnName + " END as " + outputName;
                    break;
                default:
                    result = "CASE WHEN " + firstTableAndColumnName + " IS NULL THEN " + secondTableAndColumnName + " ELSE " + firstTableAndColumnName + " END AS " + outputName;
                    break;
            }
            result = GenerateQuery(result);
            return result;
        }

        #endregion
        /// <summary>
        /// Regex callback for BOOLEANCASE markers: group 1 holds first;second;output, and the comma
        /// consumed by the match is appended back so the surrounding select list stays intact.
        /// </summary>
        private string ConvertBooleanCase(Match m)
        {
            string[] strArr = m.Groups[1].Value.Split(';');
            return GetBooleanCaseStatement(strArr[0], strArr[1], strArr[2]) + ",";
        }
    }
}
