/*
 * Extension methods that hand a query string or a CLR type to the shared SQLQueryGenerator
 * instance.
 */
using System;

namespace PrineNex.Common.Data.SQL
{
	public static class SQLCommandExtensions
	{
		public static String ToSQLQuery(this String command)
		{
			return SQLQueryGenerator.Instance.GenerateQuery(command);
		}

		public static String GetSQLType(this Type clrType)
		{
			return SQLQueryGenerator.Instance.GetSQLType(clrType);
		}
	}
}
