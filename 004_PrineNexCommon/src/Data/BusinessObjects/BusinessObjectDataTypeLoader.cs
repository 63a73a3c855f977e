/*
 * Loads business objects whose type is known only at run time. Each public method closes one of
 * the private generic methods over the given Type, finding it by name, then invokes it on this
 * instance. Those methods hand off to the model's typed loader or queryable. LoadAll can take its
 * list from the optional cache and sort it by a property name. The model and cache are fixed at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PrineNex.Common.Collections.Comparer;
using PrineNex.Common.Data.BusinessObjects.MetaData;
namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectDataTypeLoader
    {
        private IDataModel _model;
        private IDataCache _cache;

        protected IDataCache Cache
        {
            get { return _cache; }
        }

        protected IDataModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Without a cache, LoadAll always loads from the model.
        /// </summary>
        public BusinessObjectDataTypeLoader(IDataModel model) : this(model, null)
        {
        }

        public BusinessObjectDataTypeLoader(IDataModel model, IDataCache cache)
        {
            _model = model;
            _cache = cache;
        }

        /// <summary>
        /// Returns the objects whose LockedBySid is not null, as filtered by the model's typed
        /// loader.
        /// </summary>
        public IList LoadLocked(Type type)
        {
            MethodInfo method = GetGenericMethodInfo(type, "GetLockedBusinessObjects");
            return method.Invoke(this, null) as IList;
        }

        public IList LoadAll(Type type)
        {
            return this.LoadAll(type, null);
        }

        public IList LoadAll(Type type, string orderBy)
        {
            return this.LoadAll(type, orderBy, false);
        }

        public IList LoadAll(Type type, string orderBy, bool useCache)
        {
            IList result = null;
            // The cache is tried only when it is requested and present; a null from it falls back
            // to a full load from the model.
            if (useCache && Cache != null)
            {
                result = Cache.GetByType(type);
            }

            if (result == null)
            {
                MethodInfo method = GetGenericMethodInfo(type, "GetBussinessObjects");
                result = (method.Invoke(this, null)) as IList;
            }

            if (result != null && !string.IsNullOrEmpty(orderBy))
            {
                // ArrayList.Adapter sorts the given list in place; any exception from the comparer
                // is swallowed and the list is returned in whatever order it was left.
                try
                {
                    ArrayList.Adapter(result).Sort(new
                        IQReflectionComparer(orderBy));
                }
                catch
                {
                }
            }
            return result;
        }

        public BusinessObject LoadSingle(Guid primaryKey, Type type)
        {
            MethodInfo method = GetGenericMethodInfo(type, "GetByPrimaryKey");
            // Returns null when the loaded value is not a BusinessObject.
            return method.Invoke(this, new object[] { primaryKey }) as BusinessObject;
        }

        public List<Guid> LoadPrimaryKeys(Type boType)
        {
            return GetGenericMethodInfo(boType, "LoadPrimaryKeysList").Invoke(this, null) as List<Guid>;
        }

        /// <summary>
        /// The private generic methods are found by their string names, so renaming one makes
        /// GetMethod return null and MakeGenericMethod throw.
        /// </summary>
        private MethodInfo GetGenericMethodInfo(Type type, string methodName)
        {
            return typeof(BusinessObjectDataTypeLoader)
                            .GetMethod(methodName, BusinessObjectBindingFlags.InstanceMethods)
                            .MakeGenericMethod(new Type[] { type });
        }

        [DoNotObfuscate]
        private IList GetLockedBusinessObjects<T>() where T : BusinessObject
        {
            var loader = Model.GetLoader<T>();
            Expression<Func<T, bool>>  predicate = loader.GetNotEquals("LockedBySid", null);

            return loader.Where(predicate);
        }

        [DoNotObfuscate]
        private BusinessObjectList<T> GetBussinessObjects<T>() where T : BusinessObject
        {
            return Model.GetLoader<T>().LoadAll();
        }

        [DoNotObfuscate]
        private T GetByPrimaryKey<T>(Guid primaryKeyValue) where T : BusinessObject
        {
            return Model.GetLoader<T>().LoadSingle(primaryKeyValue);
        }

        /// <summary>
        /// Unlike the other generic methods, this one has no BusinessObject constraint; its key
        /// selector is built from column metadata rather than from a typed loader.
        /// </summary>
        [DoNotObfuscate]
        private List<Guid> LoadPrimaryKeysList<T>()
        {
            IQueryable<BusinessObject> leftDbSet = GetDbSet(typeof(T));
            // The cast yields null when the primary key is not a Guid. Because the selector is a
            // compiled delegate, Select binds to Enumerable.Select and reads each key from objects
            // in memory.
            Func<T, Guid> selectorLambda = SelectPrimaryKeyLambda(typeof(T)).Compile() as Func<T, Guid>;
            return (leftDbSet as IQueryable<T>).Select(selectorLambda).ToList<Guid>();
        }

        public IQueryable<BusinessObject> GetDbSet(Type type)
        {
            return Model.GetQueryable(type) as IQueryable<BusinessObject>;
        }

        private LambdaExpression SelectPrimaryKeyLambda(Type type)
        {
            BusinessObjectMetaData bomd = new BusinessObjectMetaData(type);
            // Takes the first column marked as primary key; with none, pkMD is null and the next
            // line throws.
            MemberMetaData pkMD = bomd.ColumnMetaData.FirstOrDefault(m => m.IsPrimaryKey);
            return GenerateLambdaMapping(type, pkMD.Property);
        }

        /// <summary>
        /// Builds k =&gt; k.Property as Func&lt;insertType, propertyType&gt;; for a type with a
        /// Guid Id this is Func&lt;T, Guid&gt; returning k.Id. Passing the delegate type explicitly
        /// makes the compiled result exactly that Func, which the cast in LoadPrimaryKeysList
        /// relies on.
        /// </summary>
        public static LambdaExpression GenerateLambdaMapping(Type insertType,
            PropertyInfo targetProperty)
        {
            ParameterExpression right = Expression.Parameter(insertType, "k");
            MemberExpression idPropertyMemberAccess = Expression.Property(right, targetProperty.Name);
            Type delegateType = typeof(Func<,>).MakeGenericType(insertType, targetProperty.PropertyType);
            return (
                typeof(Expression)
                .GetMethod("Lambda", new Type[] { typeof(Type), typeof(Expression), typeof(ParameterExpression[]) })
                .Invoke(null, new object[] { delegateType, idPropertyMemberAccess, new ParameterExpression[] { right } })
                as LambdaExpression);
        }
    }
}
