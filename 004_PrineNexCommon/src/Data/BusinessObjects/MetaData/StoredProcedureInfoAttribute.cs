/*
 * Attribute holding a stored procedure body with optional Oracle and MySQL variants;
 * CreateStatement picks the one matching the configured database.
 */
using System;
using System.Data;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class StoredProcedureInfoAttribute : Attribute
	{
		private string _createStatement;
		private string _oracleCreateStatement;
		private string _mySqlCreateStatement;

		public StoredProcedureInfoAttribute(string createStatement) : this(createStatement, null)
		{

		}

		public StoredProcedureInfoAttribute(string createStatement, string oracleCreateStatement)
			: this(createStatement, oracleCreateStatement, null)
		{

		}

		public StoredProcedureInfoAttribute(string createStatement, string oracleCreateStatement, string mySqlCreateStatement)
		{
			_createStatement = createStatement;
			_oracleCreateStatement = oracleCreateStatement;
			_mySqlCreateStatement = mySqlCreateStatement;
		}

		public string CreateStatement
		{
			get
			{
				// Evaluated on every read, and a missing variant falls back to the general text;
				// for example, on MySQL with only the first constructor argument given, the
				// general text is returned.
				switch (AppConfig.DbType)
				{
					case DBMSType.MYSQL:
						return _mySqlCreateStatement ?? _createStatement;

					case DBMSType.ORACLE_DIRECT:
					case DBMSType.ORACLE_CLIENT:
						return _oracleCreateStatement ?? _createStatement;

					default:
						return _createStatement;
				}
			}
		}
	}
}
