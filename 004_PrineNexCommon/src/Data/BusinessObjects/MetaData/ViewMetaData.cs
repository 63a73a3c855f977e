/*
 * Attribute carrying a view's defining statement, an ordering number and the database types it
 * applies to; CreateStatement normalizes the statement once and caches it.
 */
using System;
using System.Linq;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class ViewMetaData : Attribute
	{
		public readonly int _ordinalPosition;
		private readonly string _createStatementPattern;
		private string _createStatement;
		private DBMSType[] _supportedDbTypes;

		/// <summary>
		/// Calls the full constructor with order 0 and no database list, so the view counts for
		/// every database.
		/// </summary>
		public ViewMetaData(string createStatement) 
			: this(createStatement, 0, null)
		{

		}
		public ViewMetaData(string createStatement, params DBMSType[] supportedDbTypes) 
			: this(createStatement, 0, supportedDbTypes)
		{
		}

		public ViewMetaData(string createStatement, int order)
			: this(createStatement, order, null)
		{
		}

		public ViewMetaData(string createStatement, int order, params DBMSType[] supportedDbTypes)
		{
			_createStatementPattern = createStatement;
			_ordinalPosition = order;
			_supportedDbTypes = supportedDbTypes;
		}

		public int OrdinalPosition
		{
			get
			{
				return _ordinalPosition;
			}
		}

		public string CreateStatement
		{
			get
			{
				// Line breaks become spaces and runs of spaces collapse to one, leaving the text
				// on a single line.
				if (_createStatement == null)
				{
					_createStatement = _createStatementPattern;
					_createStatement = _createStatement.ToSQLQuery();
					_createStatement = _createStatement.Replace("\r\n", " ");

					while (_createStatement.Contains("  "))
					{
						_createStatement = _createStatement.Replace("  ", " ");
					}
				}

				return _createStatement;
			}
		}

		public bool IsSupportedDbType(DBMSType type)
		{
			// A null or empty list means every database type is supported.
			if (_supportedDbTypes == null || _supportedDbTypes.Length == 0)
			{
				return true;
			}


			return _supportedDbTypes.Contains(type);
		}
	}
}
