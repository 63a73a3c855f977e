/*
 * Gathers metadata for a whole data model from the assembly that holds a given type. GetMetaData
 * hands out one shared instance per type. That instance lazily lists every type carrying
 * TableInfoAttribute, splits the list into tables and views, and collects the given type's methods
 * that carry StoredProcedureInfoAttribute. Each list is computed on first access and kept for the
 * life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
	public class ModelMetaData
	{
		#region Fields

		private List<BusinessObjectMetaData> _tableAndViews;
		private List<BusinessObjectMetaData> _tables;
		private List<BusinessObjectMetaData> _views;
		private List<StoredProcedureMetaData> _storedProcedures;

		#endregion

		#region Cache

		private static Dictionary<Type, ModelMetaData> _cache = new Dictionary<Type, ModelMetaData>();

		#endregion

		#region Properties

		protected Type Type
		{
			get;
			private set;
		}

		public string NameSpace
		{
			get
			{
				// Joins the type's namespace with its base class name; for example, namespace
				// Shop.Data and base class ModelBase give "Shop.Data.ModelBase". The type must
				// have a base type.
				return Type.Namespace + "." + Type.BaseType.Name;
			}
		}

		public List<BusinessObjectMetaData> Tables
		{
			get
			{
				if (_tables == null)
				{
					_tables = TableMetaData.Where(t => !t.IsView).ToList();
				}

				return _tables;
			}
		}

		public List<StoredProcedureMetaData> StoredProcedures
		{
			get
			{
				if (_storedProcedures == null)
				{
					List<StoredProcedureMetaData> storedProcedures = new List<StoredProcedureMetaData>();
					// GetMethods returns only public methods, inherited and static ones included.
					// The attribute's CreateStatement is read here, so the database dialect in
					// effect at this first access is the one kept.
					MethodInfo[] methodInfos = Type.GetMethods();

					foreach (MethodInfo mi in methodInfos)
					{
						object attr = Attribute.GetCustomAttribute(mi, typeof(StoredProcedureInfoAttribute));
						if (attr != null)
						{
							storedProcedures.Add(new StoredProcedureMetaData(mi, ((StoredProcedureInfoAttribute)attr).CreateStatement));
						}
					}
					_storedProcedures = storedProcedures;
				}

				return _storedProcedures;
			}
		}

		public List<BusinessObjectMetaData> Views
		{
			get
			{
				if (_views == null)
				{
					_views = TableMetaData.Where(t => t.IsView).ToList();
				}

				return _views;
			}
		}

		public List<BusinessObjectMetaData> TableMetaData
		{
			get
			{
				if (_tableAndViews == null)
				{
					// Types are sorted by name so the list order is stable. Only attributes
					// declared on the type itself count, since inherit is false, and a type whose
					// ExcludeTableNameAttribute says to exclude is skipped even if it has
					// TableInfoAttribute.
					List<Type> types = new List<Type>(Type.Assembly.GetTypes().OrderBy(t => t.Name));
					List<BusinessObjectMetaData> tableAndViews = new List<BusinessObjectMetaData>();

					foreach (Type datalayerType in types)
					{
						if (!tableAndViews.Any(t => t.Type == datalayerType))
						{
							object attr = Attribute.GetCustomAttribute(datalayerType, typeof(ExcludeTableNameAttribute), false);

							if (attr != null && ((ExcludeTableNameAttribute)attr).Exclude)
							{
								continue;
							}

							attr = Attribute.GetCustomAttribute(datalayerType, typeof(TableInfoAttribute), false);
							if (attr != null)
							{
								BusinessObjectMetaData bomd = new BusinessObjectMetaData((TableInfoAttribute)attr);
								tableAndViews.Add(bomd);
							}
						}
					}
					_tableAndViews = tableAndViews;
				}
				return _tableAndViews;
			}
		}

		#endregion

		public static ModelMetaData GetMetaData(Type type)
		{
			ModelMetaData modelMetaData = null;
			// Lookup and add both run under the lock, which stops two threads from both adding
			// the same type, which Add would reject with an exception.
			lock (_cache)
			{
				if (!_cache.TryGetValue(type, out modelMetaData))
				{
					modelMetaData = new ModelMetaData(type);
					_cache.Add(type, modelMetaData);
				}
			}

			return modelMetaData;
		}

		public ModelMetaData(Type type)
		{
			Type = type;
		}
	}
}
