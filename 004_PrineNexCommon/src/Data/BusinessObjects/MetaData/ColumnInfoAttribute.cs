/*
 * Attribute describing a mapped column: whether it is the primary key, whether it accepts null,
 * and its size.
 */
using System;
using System.DirectoryServices;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class ColumnInfoAttribute : Attribute
	{
		private bool _isPrimaryKey;
		private bool _isNullable;
		private int _size;

		/// <summary>
		/// Without an explicit size, Size is Int32.MaxValue.
		/// </summary>
		public ColumnInfoAttribute(bool isPrimaryKey, bool isNullable)
			: this(isPrimaryKey, isNullable, Int32.MaxValue)
		{

		}

		public ColumnInfoAttribute(bool isPrimaryKey, bool isNullable, int size)
		{
			_isPrimaryKey = isPrimaryKey;
			_isNullable = isNullable;
			_size = size;
		}

		public int Size
		{
			get
			{
				return _size;
			}
		}

		public bool IsNullable
		{
			get
			{
				return _isNullable;
			}
		}

		public bool IsPrimaryKey
		{
			get
			{
				return _isPrimaryKey;
			}
		}
	}

	
}
