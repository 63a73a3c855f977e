/*
 * Resolves a business object type's table mapping and member metadata by reflection, computing
 * each value on first read. Attribute lookups, the column and navigation lists and the primary key
 * live in static dictionaries keyed by type. Each is therefore built once per type and shared by
 * every instance, and each instance also copies it into its own field. The column and navigation
 * lists wrap the base class's PropertyInfos in MemberMetaData, and every primary key value derives
 * from the first key column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Collections.Generics;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	[Serializable]
	public class BusinessObjectMetaData : ObjectMetaData
	{
		#region Fields

		private MemberMetaData _primaryKeyMetaData;
		private FieldInfo _primaryKeyFieldInfo;
		private PropertyInfo _primaryKeyPropertyInfo;
		private string _primaryKeyName;
		private string _tableName;
		private bool? _isView;
		private bool? _isLockable;
		private string _expandTableName;
		private Type _expandTableType;
		private List<MemberMetaData> _columnMetaData;
		private List<MemberMetaData> _navigationMetaData;
		private TableInfoAttribute _tableInfo;
		private ExpandTableNameAttribute _expandTableInfo;
		private ViewMetaData _viewMetaData;
		private IEnumerable<IndexInfoAttribute> _customIndexes;

		#endregion

		#region Caches

		/// <summary>
		/// Each dictionary is read and filled only under a lock on itself, and a null value records
		/// that the type has no such attribute or key column.
		/// </summary>
		private static Dictionary<Type, TableInfoAttribute> _tableInfoCache = new Dictionary<Type, TableInfoAttribute>();
		private static Dictionary<Type, ExpandTableNameAttribute> _expandTableInfoCache = new Dictionary<Type, ExpandTableNameAttribute>();
		private static Dictionary<Type, MemberMetaData> _primaryKeyMetaDataCache = new Dictionary<Type, MemberMetaData>();
		private static Dictionary<Type, List<MemberMetaData>> _columnMetaDataCache = new Dictionary<Type, List<MemberMetaData>>();
		private static Dictionary<Type, List<MemberMetaData>> _navigationMetaDataCache = new Dictionary<Type, List<MemberMetaData>>();

		#endregion

		#region Properties

		private ExpandTableNameAttribute ExpandTableInfo
		{
			get
			{
				// When the type has no ExpandTableNameAttribute, the cache holds null and this
				// field stays null, so each later access takes the lock again and reads that null
				// entry.
				if (_expandTableInfo == null)
				{
					lock (ExpandTableInfoCache)
					{
						if (!ExpandTableInfoCache.TryGetValue(Type, out _expandTableInfo))
						{
							_expandTableInfo = Attribute.GetCustomAttribute(Type, typeof(ExpandTableNameAttribute)) as ExpandTableNameAttribute;
							ExpandTableInfoCache.Add(Type, _expandTableInfo);
						}
					}
				}

				return _expandTableInfo;
			}
		}

		private TableInfoAttribute TableInfo
		{
			get
			{
				if (_tableInfo == null)
				{
					lock (TableInfoCache)
					{
						if (!TableInfoCache.TryGetValue(Type, out _tableInfo))
						{
							_tableInfo = Attribute.GetCustomAttribute(Type, typeof(TableInfoAttribute)) as TableInfoAttribute;
							TableInfoCache.Add(Type, _tableInfo);
						}
					}
				}

				return _tableInfo;
			}
		}

		public string TableName
		{
			get
			{
				if (_tableName == null)
				{
					// An empty string, not null, stands for a missing TableInfoAttribute, so this
					// lookup runs once; otherwise the name is the simple name of the type the
					// attribute carries.
					_tableName = TableInfo != null ? TableInfo.Name : string.Empty;
				}

				return _tableName;
			}
		}

		public bool IsView
		{
			get
			{
				if (!_isView.HasValue)
				{
					_isView = TableInfo != null ? TableInfo.IsView : false;
				}

				return _isView.Value;
			}
		}

		public bool IsLockable
		{
			get
			{
				if (!_isLockable.HasValue)
				{
					_isLockable = TableInfo != null ? TableInfo.IsLockable : false;
				}

				return _isLockable.Value;
			}
		}

		public string ExpandTableName
		{
			get
			{
				if (_expandTableName == null)
				{
					_expandTableName = ExpandTableInfo != null ? ExpandTableInfo.ExpandTableName : string.Empty;
				}

				return _expandTableName;
			}
		}

		public Type ExpandTableType
		{
			get
			{
				if (null == _expandTableType)
				{
					_expandTableType = ExpandTableInfo != null ? ExpandTableInfo.ExpandType : null;
				}

				return _expandTableType;
			}
		}

		public List<MemberMetaData> NavigationMetaData
		{
			get
			{
				if (_navigationMetaData == null)
				{
					// Built at most once per type under the cache lock. The list returned is the
					// cached one shared by all instances for this type, so adding to or removing
					// from it changes what every instance sees.
					lock (_navigationMetaDataCache)
					{
						if (!_navigationMetaDataCache.TryGetValue(this.Type, out _navigationMetaData))
						{
							_navigationMetaData = new ObserverList<MemberMetaData>();

							foreach (PropertyInfo pi in this.PropertyInfos)
							{
								MemberMetaData mmd = new MemberMetaData(pi);
								// Each MemberMetaData is created fresh here, so these objects are
								// separate from those in ColumnMetaData even for the same
								// property.
								if (mmd.NavigationInfo != null)
								{
									_navigationMetaData.Add(mmd);
								}
							}

							_navigationMetaDataCache.Add(this.Type, _navigationMetaData);
						}
					}
				}

				return _navigationMetaData;
			}
		}

		public List<MemberMetaData> ColumnMetaData
		{
			get
			{
				if (_columnMetaData == null)
				{
					lock (_columnMetaDataCache)
					{
						if (!_columnMetaDataCache.TryGetValue(this.Type, out _columnMetaData))
						{
							_columnMetaData = new ObserverList<MemberMetaData>();

							foreach (PropertyInfo pi in this.PropertyInfos)
							{
								MemberMetaData mmd = new MemberMetaData(pi);
								// Columns keep the order of PropertyInfos, which decides the key
								// because PrimaryKeyMetaData takes the first key column.
								if (mmd.ColumnInfo != null)
								{
									_columnMetaData.Add(mmd);
								}
							}

							_columnMetaDataCache.Add(this.Type, _columnMetaData);
						}
					}
				}

				return _columnMetaData;
			}
		}

		public string PrimaryKeyName
		{
			get
			{
				if (_primaryKeyName == null)
				{
					_primaryKeyName = PrimaryKeyMetaData != null ? PrimaryKeyMetaData.ColumnName : null;
				}

				return _primaryKeyName;
			}
		}

		public FieldInfo PrimaryKeyFieldInfo
		{
			get
			{
				if (null == _primaryKeyFieldInfo)
				{
					_primaryKeyFieldInfo = PrimaryKeyMetaData != null ? PrimaryKeyMetaData.Field : null;
				}

				return _primaryKeyFieldInfo;
			}
		}

		public PropertyInfo PrimaryKeyPropertyInfo
		{
			get
			{
				if (null == _primaryKeyPropertyInfo)
				{
					_primaryKeyPropertyInfo = PrimaryKeyMetaData != null ? PrimaryKeyMetaData.Property : null;
				}

				return _primaryKeyPropertyInfo;
			}
		}

		public MemberMetaData PrimaryKeyMetaData
		{
			get
			{
				if (_primaryKeyMetaData == null)
				{
					lock (_primaryKeyMetaDataCache)
					{
						if (!_primaryKeyMetaDataCache.TryGetValue(Type, out _primaryKeyMetaData))
						{
							// With two key columns A then B, only A is returned; a type with no
							// key column caches null, and the name, field and property getters
							// then return null.
							_primaryKeyMetaData = ColumnMetaData.FirstOrDefault(cmd => cmd.IsPrimaryKey);
							_primaryKeyMetaDataCache.Add(Type, _primaryKeyMetaData);
						}
					}
				}

				return _primaryKeyMetaData;
			}
		}

		public ViewMetaData ViewMetaData
		{
			get
			{
				// For a view, the attribute is read from the type on every access; for any other
				// type the field is never set, so null is returned.
				if (this.IsView)
				{
					_viewMetaData = Attribute.GetCustomAttribute(this.Type, typeof(ViewMetaData)) as ViewMetaData;
				}

				return _viewMetaData;
			}
		}

		public IEnumerable<IndexInfoAttribute> CustomIndexes
		{
			get
			{
				if (_customIndexes == null)
				{
					// The inherit flag is true, so index attributes declared on base types are
					// included.
					_customIndexes = this.Type.GetCustomAttributes<IndexInfoAttribute>(true);
				}

				return _customIndexes;
			}
		}

		private Dictionary<Type, List<MemberMetaData>> ColumnMetaDataCache
		{
			get
			{
				if (_columnMetaDataCache == null)
				{
					_columnMetaDataCache = new Dictionary<Type, List<MemberMetaData>>();
				}

				return _columnMetaDataCache;
			}
		}

		private Dictionary<Type, TableInfoAttribute> TableInfoCache
		{
			get
			{
				if (_tableInfoCache == null)
				{
					_tableInfoCache = new Dictionary<Type, TableInfoAttribute>();
				}

				return _tableInfoCache;
			}
		}

		private Dictionary<Type, MemberMetaData> PrimaryKeyMetaDataCache
		{
			get
			{
				if (_primaryKeyMetaDataCache == null)
				{
					_primaryKeyMetaDataCache = new Dictionary<Type, MemberMetaData>();
				}

				return _primaryKeyMetaDataCache;
			}
		}

		private Dictionary<Type, ExpandTableNameAttribute> ExpandTableInfoCache
		{
			get
			{
				if (_expandTableInfoCache == null)
				{
					_expandTableInfoCache = new Dictionary<Type, ExpandTableNameAttribute>();
				}

				return _expandTableInfoCache;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// ModelMetaData's assembly scan calls this. The given attribute seeds the shared cache so
		/// TableInfo needs no reflection, but if the type already has an entry, the cache keeps it
		/// while this instance still uses the attribute passed in.
		/// </summary>
		public BusinessObjectMetaData(TableInfoAttribute tableInfo)
				: base(tableInfo.Type)
		{
			lock (TableInfoCache)
			{
				if (!_tableInfoCache.ContainsKey(tableInfo.Type))
				{
					_tableInfoCache.Add(tableInfo.Type, tableInfo);
				}
			}
			_tableInfo = tableInfo;
		}

		public BusinessObjectMetaData(Type businessObjectType)
				: base(businessObjectType)
		{

		}

		private bool IsPrimaryKey(FieldInfo fieldInfo)
		{
			ColumnInfoAttribute columnInfo = Attribute.GetCustomAttribute(fieldInfo, typeof(ColumnInfoAttribute)) as ColumnInfoAttribute;
			if (null == columnInfo)
			{
				return false;
			}
			return columnInfo.IsPrimaryKey;
		}

		#endregion

		/// <summary>
		/// Only the first generic argument is checked: a generic type over a class deriving from
		/// BusinessObject gives true, and a non-generic type has no arguments and gives false.
		/// </summary>
		public static bool IsGenericBusinessObjectType(Type type)
		{
			Type[] genericArgs = type.GetGenericArguments();
			return genericArgs != null && genericArgs.Length > 0 && IsBusinessObjectType(genericArgs[0]);
		}

		/// <summary>
		/// Walks up the base type chain. For example, Customer : Entity : BusinessObject matches
		/// after two steps, and an interface or any type whose chain never reaches BusinessObject
		/// gives false.
		/// </summary>
		public static bool IsBusinessObjectType(Type type)
		{
			if (type == typeof(BusinessObject))
			{
				return true;
			}

			if (type.BaseType != null)
			{
				return IsBusinessObjectType(type.BaseType);
			}

			return false;
		}
	}
}
