/*
 * Builds the procedure definition text for a method marked as a stored procedure. GetParameters
 * turns the method's parameters into typed declarations, and CreateStatement wraps them and the
 * body pattern in the syntax of the configured database, then collapses the result onto one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class StoredProcedureMetaData : Attribute
	{
		private readonly MethodInfo _info;
		private readonly string _createStatementPattern;
		private string _createStatement;

		public StoredProcedureMetaData(MethodInfo storedProcedureInfo, string createStatement)
		{
			_info = storedProcedureInfo;
			_createStatementPattern = createStatement;
		}

		protected MethodInfo Info
		{
			get
			{
				return _info;
			}
		}

		public string Name
		{
			get
			{
				return _info.Name;
			}
		}

		public string CreateStatement
		{
			get
			{
				// Built once and cached, so the database type read at first access fixes the
				// dialect of the result.
				if (_createStatement == null)
				{
					List<string> parameters = GetParameters(Info);

					DBMSType dbType = AppConfig.DbType;
					switch (dbType)
					{
						case DBMSType.MYSQL:
							_createStatement = string.Format("PROCEDURE ${0}$({1}) BEGIN {2} END", Name, string.Join(", ", parameters), _createStatementPattern);
							break;

						case DBMSType.ORACLE_DIRECT:
						case DBMSType.ORACLE_CLIENT:
							// The pattern "SELECT a #REFCURSOR# SELECT b" splits into two parts:
							// part 0 stays as is, and part 1 becomes "OPEN refparameter_1 FOR
							// SELECT b" with the parameter refparameter_1 OUT SYS_REFCURSOR. When
							// the pattern starts with the marker, the empty leading part is
							// dropped and part 0 is wrapped too.
							string[] pattern = _createStatementPattern.Split(new string[] { "#REFCURSOR#" }, StringSplitOptions.RemoveEmptyEntries);
							List<string> newParameters = new List<string>();
							for (int i = 0; i < pattern.Count(); i++)
							{
								if (i == 0 && !_createStatementPattern.StartsWith("#REFCURSOR#"))
								{
									continue;
								}
								string param = "refparameter_" + i;
								pattern[i] = "OPEN " + param + " FOR " + pattern[i];
								newParameters.Add(param + " OUT SYS_REFCURSOR");
							}
							// Cursor parameters come before the method's own parameters.
							newParameters.AddRange(parameters);
							_createStatement = string.Format("PROCEDURE ${0}$({1}) AS BEGIN {2} END ${0}$;", Name, string.Join(", ", newParameters), string.Join("", pattern));
							break;

						default:
							_createStatement = string.Format("PROCEDURE ${0}$ {1} AS BEGIN {2} END", Name, string.Join(", ", parameters), _createStatementPattern);
							break;
					}
						
					_createStatement = _createStatement.ToSQLQuery();
					_createStatement = _createStatement.Replace("\r\n", " ");

					// Repeats until no double space is left; for example, four spaces shrink to
					// two and then to one.
					while (_createStatement.Contains("  "))
					{
						_createStatement = _createStatement.Replace("  ", " ");
					}
				}

				return _createStatement;
			}
		}

		private List<string> GetParameters(MethodInfo methodInfo)
		{
			List<string> resultList = new List<string>();

			foreach (ParameterInfo parameter in methodInfo.GetParameters())
			{
				string parameterString = parameter.ParameterType.GetSQLType();

				if (AppConfig.DbType == DBMSType.ORACLE_DIRECT || AppConfig.DbType == DBMSType.ORACLE_CLIENT)
				{
					if (parameterString.StartsWith("varchar")) { parameterString = "varchar"; }
				}

				string format = "#@#" + parameter.Name + " " + parameterString;

				// Both ref and out parameters get the dialect's output keyword, placed before the
				// name, before the type or after the type.
				if (parameter.ParameterType.IsByRef || parameter.IsOut)
				{
					switch (AppConfig.DbType)
					{
						case DBMSType.MYSQL:
							format = "OUT #@#" + parameter.Name + " " + parameterString;
							break;

						case DBMSType.ORACLE_DIRECT:
						case DBMSType.ORACLE_CLIENT:
							format = "#@#" + parameter.Name + " OUT " + parameterString;
							break;

						default:
							format = "#@#" + parameter.Name + " " + parameterString + " OUTPUT";
							break;
					}
				}
			

				resultList.Add(format);
			}

			return resultList;
		}
	}
}
