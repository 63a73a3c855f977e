/*
 * Attribute marking a class as mapped to a table or view. It carries the mapped type, whose simple
 * name serves as the table name, plus view and lockable flags.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class TableInfoAttribute : Attribute
	{
		protected readonly Type _type;
		protected readonly bool _isView;
		protected readonly bool _isLockable;

		public Type Type
		{
			get
			{
				return _type;
			}
		}

		public string Name
		{
			get
			{
				return Type.Name;
			}
		}

		public bool IsView
		{
			get
			{
				return _isView;
			}
		}

		public bool IsLockable
		{
			get
			{
				return _isLockable;
			}
		}



		/// <summary>
		/// The shorter constructors set both flags to false; the argument order is type, lockable,
		/// view.
		/// </summary>
		public TableInfoAttribute(Type type)
			: this(type, false)
		{
		}

		public TableInfoAttribute(Type type, bool isLockable)
			: this(type, isLockable, false)
		{
		}

		public TableInfoAttribute(Type type, bool isLockable, bool isView)
		{
			_isView = isView;
			_type = type;
			_isLockable = isLockable;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
