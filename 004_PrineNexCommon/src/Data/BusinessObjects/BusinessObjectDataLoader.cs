using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.Extensions;
using static PrineNex.Common.Data.SQL.SQLTransientFaultHandling;

// ReSharper disable once CheckNamespace
namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Typed loader for one business object type. It owns the data model it is given: Dispose
    /// disposes that model, so share a model with other code only if it outlives this loader.
    /// </summary>
    public class BusinessObjectDataLoader<T> : IDisposable where T : BusinessObject
    {
        private IDataModel _dataModel;

        public BusinessObjectDataLoader(IDataModel model)
        {
            _dataModel = model;
        }

        private IDataModel DataModel
        {
            get { return _dataModel; }
        }

        /// <summary>
        ///     Load a Single Object with StoredProcedures
        /// </summary>
        /// <param name="parameter">parameter collection</param>
        /// <returns>loaded Object</returns>
        public T LoadSingleByStoredProcedure(params object[] parameter)
        {
            // Everything runs inside the transient controller, so a retry creates a fresh instance
            // and invokes the procedure again rather than reusing partial state.
            return TransientController.ExecuteAction(() =>
            {
                // T is expected to implement IStoredProcedure. The instance supplies the procedure
                // call through ExecuteFunc and is kept as a fallback result.
                var instance = Activator.CreateInstance<T>() as IStoredProcedure;
                var result = instance.ExecuteFunc().Invoke(DataModel, parameter);

                // The first T in the result set wins. Any further rows are only seen through
                // LoadFromResultSet below.
                T value = result.OfType<T>().FirstOrDefault();
                // When the result set holds no T, the freshly created instance is returned
                // instead, so callers get an object rather than null.
                if (value == null)
                {
                    value = instance as T;
                }

                // The object is given the data model and the whole result set so it can fill
                // itself. This covers both the row taken from the result and the fallback
                // instance.
                if (value is IStoredProcedure)
                {
                    var procedure = value as IStoredProcedure;
                    procedure.SetDataModel(DataModel);
                    procedure.LoadFromResultSet(result);
                }

                return value;
            });
        }

        /// <summary>
        /// Load a Single Object
        /// </summary>
        /// <param name="primaryKey">Primary Key</param>
        /// <returns>value of the database</returns>
        public T LoadSingle(Guid primaryKey)
        {
            return TransientController.ExecuteAction(() =>
            {
                // A faulted model yields null, the same as a missing key, so callers cannot tell
                // the two apart from the result.
                if (DataModel.IsFaultState)
                {
                    return null;
                }

                // Find looks in the context's already-tracked entities before querying, so an
                // object loaded earlier by this model comes back without a round trip.
                return DataModel.GetQueryable(typeof(T)).Find(primaryKey) as T;
            });
        }

        /// <summary>
        /// Load all Objects
        /// </summary>
        /// <returns>database values</returns>
        public BusinessObjectList<T> LoadAll()
        {
            // T is only a placeholder key type here. With a null orderBy, no sorting is applied.
            return LoadAll<T>(null);
        }

        /// <summary>
        /// Load all with Sorting
        /// </summary>
        /// <typeparam name="TKey">Type of Key</typeparam>
        /// <param name="orderBy">OrderBy Expression</param>
        /// <returns>Database Values sorted</returns>
        public BusinessObjectList<T> LoadAll<TKey>(Expression<Func<T,TKey>> orderBy)
        {
            // This path is not wrapped in the transient controller, so transient faults reach the
            // caller.
            if (DataModel.IsFaultState)
            {
                return new BusinessObjectList<T>();
            }

            IQueryable<T> query = DataModel.GetQueryable<T>();
            // Without orderBy, the list comes back in whatever order the store returns.
            if(orderBy!=null)
            {
                query = query.OrderBy(orderBy);
            }

            return query.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Count all Objects
        /// </summary>
        /// <returns>int</returns>
        public int Count()
        {
            return Count(null);
        }

        /// <summary>
        /// Count all Objects matches the conditions
        /// </summary>
        /// <param name="expression">counting conditions</param>
        /// <returns>Count</returns>
        public int Count(Expression<Func<T, bool>> expression)
        {
            // The fault check runs once before the retry loop, not on each attempt.
            if (DataModel.IsFaultState)
            {
                return 0;
            }

            return TransientController.ExecuteAction(() =>
            {
                // The query is built inside the lambda so every retry starts from a new queryable.
                IQueryable<T> query = DataModel.GetQueryable<T>();

                // A null condition counts every row of T.
                if (expression == null)
                {
                    return query.Count();
                }

                return query.Count(expression);
            });
        }

        /// <summary>
        /// In the fault state this returns 0, not null, so a faulted model looks like an empty or
        /// all-zero sum.
        /// </summary>
        public double? Sum(Expression<Func<T, double?>> expression)
        {
            if (DataModel.IsFaultState)
            {
                return 0;
            }
            return Sum(expression, null);
        }
        /// <summary>
        /// A nullable Sum over no matching rows gives null when there is no fault, but 0 when the
        /// model is faulted, so null and 0 mean different things here.
        /// </summary>
        public double? Sum(Expression<Func<T, double?>> expression, Expression<Func<T, bool>> condition)
        {
            if (DataModel.IsFaultState)
            {
                return 0;
            }

            return TransientController.ExecuteAction(() =>
            {
                IQueryable<T> query = DataModel.GetQueryable<T>();
                if (condition != null)
                {
                    query = query.Where(condition);
                }
                return query.Sum(expression);
            });
        }

        /// <summary>
        /// Min Function
        /// </summary>
        /// <typeparam name="TResult">return Type</typeparam>
        /// <param name="expression">Execucte Method with Conditions</param>
        /// <returns>Result</returns>
        public TResult Min<TResult>(Expression<Func<T, TResult>> expression)
        {
            return Min(expression, null);
        }


        /// <summary>
        /// Min Function
        /// </summary>
        /// <typeparam name="TResult">return Type</typeparam>
        /// <param name="expression">Execucte Method with Conditions</param>
        /// <param name="condition">Conditions</param>
        /// <returns>Result</returns>
        public TResult Min<TResult>(Expression<Func<T, TResult>> expression, Expression<Func<T, bool>> condition)
        {
            // For a faulted model, default(TResult) is returned: null for reference and nullable
            // types, 0 for numbers.
            if (DataModel.IsFaultState)
            {
                return default(TResult);
            }
            return TransientController.ExecuteAction(() =>
            {
                IQueryable<T> query = DataModel.GetQueryable<T>();
                if (condition != null)
                {
                    query = query.Where(condition);
                }
                // For a non-nullable TResult, Min over no matching rows throws rather than
                // returning a default.
                return query.Min(expression);
            });
        }

        /// <summary>
        /// Max Function
        /// </summary>
        /// <typeparam name="TResult">return Type</typeparam>
        /// <param name="expression">Execucte Method with Conditions</param>
        /// <returns>Result</returns>
        public TResult Max<TResult>(Expression<Func<T, TResult>> expression)
        {
            return Max(expression, null);
        }


        /// <summary>
        /// Max Function
        /// </summary>
        /// <typeparam name="TResult">return Type</typeparam>
        /// <param name="expression">Execucte Method with Conditions</param>
        /// <param name="condition">Conditions</param>
        /// <returns>Result</returns>
        public TResult Max<TResult>(Expression<Func<T, TResult>> expression, Expression<Func<T, bool>> condition)
        {
            // Same fault behaviour as Min: default(TResult) without querying.
            if (DataModel.IsFaultState)
            {
                return default(TResult);
            }
            return TransientController.ExecuteAction(() =>
            {
                IQueryable<T> query = DataModel.GetQueryable<T>();
                if (condition != null)
                {
                    query = query.Where(condition);
                }
                // For a non-nullable TResult, Max over no matching rows throws.
                return query.Max(expression);
            });
        }


        /// <summary>
        /// Group Objects
        /// </summary>
        /// <typeparam name="Tkey">Type of the Key</typeparam>
        /// <param name="expression">Expression (Group By Value)</param>
        /// <returns>Grouped Objects</returns>
        public List<GroupedBusinessObjectList<Tkey, T>> GroupBy<Tkey>(Expression<Func<T, Tkey>> expression)
        {
            // The cast picks the single-expression overload, because a bare null would be
            // ambiguous with the ExpressionCollection overload.
            return GroupBy(expression, (Expression<Func<T, bool>>)null);
        }

        /// <summary>
        /// Group Objects
        /// </summary>
        /// <typeparam name="Tkey">Type of the Key</typeparam>
        /// <param name="expression">Expression (Group By Value)</param>
        /// <param name="conditions">Conditions</param>
        /// <returns>Grouped Objects</returns>
        public List<GroupedBusinessObjectList<Tkey, T>> GroupBy<Tkey>(Expression<Func<T, Tkey>> expression,
            ExpressionCollection<T> conditions)
        {
            // A null collection means no filter. GenerateWhereExpression may itself return null,
            // which also means no filter.
            var cond = conditions != null ? conditions.GenerateWhereExpression() : null;
            return GroupBy(expression, cond);
        }

        /// <summary>
        /// Group Objects
        /// </summary>
        /// <typeparam name="Tkey">Type of the Key</typeparam>
        /// <param name="expression">Expression (Group By Value)</param>
        /// <param name="condition">Condition</param>
        /// <returns>Grouped Object</returns>
        public List<GroupedBusinessObjectList<Tkey, T>> GroupBy<Tkey>(Expression<Func<T, Tkey>> expression,
     Expression<Func<T, bool>> condition)
        {
            // The filter is applied before grouping, so groups only contain matching rows and
            // empty groups never appear.
            if (DataModel.IsFaultState)
            {
                return new List<GroupedBusinessObjectList<Tkey, T>>();
            }
            IQueryable<T> query = DataModel.GetQueryable<T>();
            if (condition != null)
            {
                query = query.Where(condition);
            }
            return query.GroupBy(expression).ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Select Objects from Database
        /// </summary>
        /// <param name="conditions">Expression Collection</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Where(ExpressionCollection<T> conditions)
        {
            // A null collection turns into a null condition, and the overload below returns an
            // empty list for that, not every row.
            var condition = conditions != null ? conditions.GenerateWhereExpression() : null;
            return Where(condition);
        }


        /// <summary>
        /// Select Objects from Database
        /// </summary>
        /// <param name="condition">Expression</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Where(Expression<Func<T, bool>> condition)
        {
            // A null condition returns an empty list rather than loading every row. Use LoadAll to
            // get everything.
            if (DataModel.IsFaultState || condition == null)
            {
                return new BusinessObjectList<T>();
            }
            IQueryable<T> query = DataModel.GetQueryable<T>();
            if (condition != null)
            {
                query = query.Where(condition);
            }
            return query.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Select Objects from Remote Source
        /// </summary>
        /// <typeparam name="TKey">Column Name</typeparam>
        /// <param name="selector">Selection</param>
        /// <returns>Value</returns>
        public IEnumerable<TKey> Select<TKey>(Func<T, TKey> selector)
        {
            return Select(selector, null);
        }


        /// <summary>
        /// Select Objects from Remote Source
        /// </summary>
        /// <typeparam name="TKey">Column Name</typeparam>
        /// <param name="selector">Selection</param>
        /// <param name="condition">Condition</param>
        /// <returns>Value</returns>
        public IEnumerable<TKey> Select<TKey>(Func<T, TKey> selector, Expression<Func<T, bool>> condition)
        {
            // The selector is a compiled delegate, not an expression, so the projection runs in
            // memory after the filtered rows of T are fetched.
            return TransientController.ExecuteAction(() =>
            {
                // Here the fault check sits inside the retried action, so it is re-evaluated on
                // each attempt.
                if (DataModel.IsFaultState)
                {
                    return new List<TKey>();
                }

                IQueryable<T> query = DataModel.GetQueryable<T>();

                if (condition != null)
                {
                    query = query.Where(condition);
                }

                // ToList materialises inside the retry scope, so a transient fault during
                // enumeration is retried too.
                return query.Select(selector).ToList();
            });
        }

        /// <summary>
        /// Select Object with statement
        /// </summary>
        /// <returns>Value</returns>
        public T FirstOrDefault()
        {
            // Guid is only a placeholder order type, because both arguments are null.
            return FirstOrDefault<Guid>(null, null);
        }

        /// <summary>
        /// Select Object with statement
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <returns>Value</returns>
        public T FirstOrDefault(Expression<Func<T, bool>> condition)
        {
            return FirstOrDefault<Guid>(condition, null);
        }

        /// <summary>
        /// Select Object with statement, ordered
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <param name="orderBy">Order</param>
        /// <returns>Value</returns>
        public T FirstOrDefault<TOrder>(Expression<Func<T, bool>> condition, Expression<Func<T, TOrder>> orderBy)
        {
            return TransientController.ExecuteAction(() =>
            {
                if (DataModel.IsFaultState)
                {
                    return null;
                }

                // The sort is applied before the filter, so the result is the first matching row
                // in the requested order. Without orderBy, which row is first is up to the store.
                IQueryable<T> source = DataModel.GetQueryable<T>();
                if (orderBy != null)
                {
                    source = source.OrderBy(orderBy);
                }
                if (condition != null)
                {
                    source = source.Where(condition);
                }

                return source.FirstOrDefault();
            });
        }


        /// <summary>
        /// Skip And Take
        /// </summary>
        /// <param name="skip">elements to skip</param>
        /// <param name="take">elements to take</param>
        /// <param name="condition">condition</param>
        /// <returns>BusinessObjectList{T} containing the values</returns>
        public BusinessObjectList<T> SkipAndTake(int skip, int take, ExpressionCollection<T> condition)
        {
            return SkipAndTake(skip, take, condition, null);
        }

        /// <summary>
        /// Skip And Take
        /// </summary>
        /// <param name="skip">elements to skip</param>
        /// <param name="take">elements to take</param>
        /// <param name="condition">condition</param>
        /// <param name="orderBy">order the selection</param>
        /// <returns>BusinessObjectList{T} containing the values</returns>
        public BusinessObjectList<T> SkipAndTake(int skip, int take, ExpressionCollection<T> condition, Expression<Func<T, DateTime>> orderBy)
        {
            // Not retried. Transient faults reach the caller.
            if (DataModel.IsFaultState)
            {
                return new BusinessObjectList<T>();
            }

            IQueryable<T> query = DataModel.GetQueryable<T>();
            var cond = condition != null
                ? condition.GenerateWhereExpression()
                : null;

            if (cond != null)
            {
                query = query.Where(cond);
            }

            // Entity Framework requires an order before Skip, so without orderBy a skip orders by
            // the primary key.
            if (orderBy != null)
            {
                // Sorting is always descending by the DateTime, so skip 0, take 10 gives the ten
                // newest rows.
                query = query.OrderByDescending(orderBy);
            }
            else if (skip > 0)
            {
                query = query.OrderBy<T, Guid>(new BusinessObjectMetaData(typeof(T)).PrimaryKeyPropertyInfo.Name);
            }

            // A skip or take of zero or less is ignored rather than passed on. For example, take 0
            // returns every row after the skip, not an empty page.
            if (skip > 0)
            {
                query = query.Skip(skip);
            }

            if (take > 0)
            {
                query = query.Take(take);
            }

            return query.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Take the first Elements
        /// </summary>
        /// <param name="count">elements count</param>
        /// <returns>BusinessObjectList{T}</returns>
        public BusinessObjectList<T> Take(int count)
        {
            // DateTime? is only a placeholder order type, because orderBy is null.
            return Take<DateTime?>(count, null, null);
        }

        /// <summary>
        /// Take the first Elements sorted Descending
        /// </summary>
        /// <param name="count">elements count</param>
        /// <param name="orderBy">orderby expression</param>
        /// <returns>BusinessObjectList{T}</returns>
        public BusinessObjectList<T> Take<Torder>(int count, Expression<Func<T, Torder>> orderBy)
        {
            return Take(count, null, orderBy);
        }

        /// <summary>
        /// Take the first Elements
        /// </summary>
        /// <param name="count">elements count</param>
        /// <param name="condition">parameter condition</param>
        /// <returns>BusinessObjectList{T}</returns>
        public BusinessObjectList<T> Take(int count, Expression<Func<T, bool>> condition)
        {
            return Take<DateTime?>(count, condition, null);
        }

        /// <summary>
        /// Take the first Elements sorted Descending
        /// </summary>
        /// <param name="count">elements count</param>
        /// <param name="condition">parameter condition</param>
        /// <param name="orderBy">orderby expression</param>
        /// <returns>BusinessObjectList{T}</returns>
        public BusinessObjectList<T> Take<Torder>(int count, Expression<Func<T, bool>> condition, Expression<Func<T, Torder>> orderBy)
        {
            if (DataModel.IsFaultState)
            {
                return new BusinessObjectList<T>();
            }
            IQueryable<T> query = DataModel.GetQueryable<T>();

            if (condition != null)
            {
                query = query.Where(condition);
            }

            if (orderBy != null)
            {
                // As in SkipAndTake, ordering is descending, so Take returns the highest values of
                // orderBy.
                query = query.OrderByDescending(orderBy);
            }

            // Unlike SkipAndTake, Take is always applied, so a count of 0 gives an empty list.
            query = query.Take(count);
            return query.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Linq Left Outer Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="condition">search condition of the initial type</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> LeftOuterJoin<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<T, bool>> condition) where Ttarget : BusinessObject
        {
            return LeftOuterJoin(primaryKey, foreignKey, condition, null);
        }

        /// <summary>
        /// Linq Left Outer Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="targetCondition">search condition of the target type</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> LeftOuterJoin<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<Ttarget, bool>> targetCondition) where Ttarget : BusinessObject
        {
            return LeftOuterJoin(primaryKey, foreignKey, null, targetCondition);
        }

        /// <summary>
        /// Linq Left Outer Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="condition">search condition of the initial type</param>
        /// <param name="targetCondition">search condition of the target type</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> LeftOuterJoin<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<T, bool>> condition, Expression<Func<Ttarget, bool>> targetCondition) where Ttarget : BusinessObject
        {
            // The join methods neither check the fault state nor retry.
            DbSet<T> query = DataModel.GetQueryable<T>();
            IQueryable<Ttarget> interrelation = DataModel.GetQueryable<Ttarget>();

            if (targetCondition != null)
            {
                // The target filter is applied before the join, so it narrows which target rows
                // can match without dropping any T rows.
                interrelation = interrelation.Where(targetCondition);
            }

            // Only the T side is projected. A T with several matching targets appears once per
            // match, and a T with none appears once.
            IQueryable<T> result = query.LeftOuterJoin(interrelation, foreignKey, primaryKey,
                (target, interrel) => target);

            if (condition != null)
            {
                // The condition on T is applied after the join.
                result = result.Where(condition);
            }
            return result.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey) where Ttarget : BusinessObject
        {
            // The casts pick the overloads. Bare nulls would be ambiguous between the expression
            // and ExpressionCollection forms.
            return Join(primaryKey, foreignKey, (Expression<Func<T, bool>>)null);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="condition">Condition</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<T, bool>> condition) where Ttarget : BusinessObject
        {
            return Join(primaryKey, foreignKey, condition, (Expression<Func<Ttarget, bool>>)null);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="condition">search condition of the initial type</param>
        /// <param name="targetCondition">search condition of the target type</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<T, bool>> condition, Expression<Func<Ttarget, bool>> targetCondition) where Ttarget : BusinessObject
        {
            // Single expressions are wrapped in collections so that every inner join goes through
            // the collection-based overload.
            ExpressionCollection<T> cond = null;

            if (condition != null)
            {
                cond = new ExpressionCollection<T>();
                cond.Add(condition);
            }

            ExpressionCollection<Ttarget> targetCond = null;
            if (targetCondition != null)
            {
                targetCond = new ExpressionCollection<Ttarget>();
                targetCond.Add(targetCondition);
            }
            return Join(primaryKey, foreignKey, cond, targetCond);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="conditions">expression collection</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, ExpressionCollection<T> conditions) where Ttarget : BusinessObject
        {
            return Join(primaryKey, foreignKey, conditions, (ExpressionCollection<Ttarget>)null);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="targetConditions">target conditions expection collection</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, ExpressionCollection<Ttarget> targetConditions) where Ttarget : BusinessObject
        {
            return Join(primaryKey, foreignKey, (ExpressionCollection<T>)null, targetConditions);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="conditions">expression collection</param>
        /// <param name="targetConditions">target conditions expection collection</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, ExpressionCollection<T> conditions, ExpressionCollection<Ttarget> targetConditions) where Ttarget : BusinessObject
        {
            DbSet<T> query = DataModel.GetQueryable<T>();
            IQueryable<Ttarget> interrelation = DataModel.GetQueryable<Ttarget>();

            if (targetConditions != null)
            {
                // An empty collection may produce a null expression, which is treated as no
                // filter.
                var cond = targetConditions.GenerateWhereExpression();
                if (cond != null)
                {
                    interrelation = interrelation.Where(cond);
                }
            }

            // As an inner join, T rows without a matching target are dropped. T rows with several
            // matches appear several times.
            var result = query.Join(interrelation, foreignKey, primaryKey,
                (target, interrel) => target);

            if (conditions != null)
            {
                var cond = conditions.GenerateWhereExpression();
                if (cond != null)
                {
                    result = result.Where(cond);
                }
            }
            return result.ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Linq Inner Join
        /// </summary>
        /// <typeparam name="Ttarget">Target Type</typeparam>
        /// <typeparam name="Tkey">Type of the Keys</typeparam>
        /// <param name="primaryKey">Primary Key (Target Type)</param>
        /// <param name="foreignKey">Foreign Key (Initial Type)</param>
        /// <param name="where">search condition of the interrelation type</param>
        /// <returns>BusinessObjectList</returns>
        public BusinessObjectList<T> Join<Ttarget, Tkey>(Expression<Func<Ttarget, Tkey>> primaryKey,
            Expression<Func<T, Tkey>> foreignKey, Expression<Func<Ttarget, bool>> where) where Ttarget : BusinessObject
        {
            DbSet<T> query = DataModel.GetQueryable<T>();
            IQueryable<Ttarget> interrelation = DataModel.GetQueryable<Ttarget>();

            if (where != null)
            {
                interrelation = interrelation.Where(where);
            }

            // An inner join that filters only on the target side. Duplicate T rows appear as in
            // the other joins.
            return query.Join(interrelation, foreignKey, primaryKey,
                (target, interrel) => target).ToBusinessObjectList(DataModel);
        }

        /// <summary>
        /// Empty Method for StoredProcedure support
        /// </summary>
        /// <param name="statement">statement</param>
        /// <returns>BusinessObjectList</returns>
        [Obsolete("DO NOT USE ANYMORE")]
        public BusinessObjectList<T> LoadByCustomStatement(string statement)
        {
            return DataModel.GetQueryable(typeof (T)).SqlQuery(statement).ToBusinessObjectList<T>(DataModel);
        }

        /// <summary>
        /// Builds obj =&gt; obj.Property != value for use in the query methods above. Only public
        /// instance properties of T are found.
        /// </summary>
        public Expression<Func<T, bool>> GetNotEquals(string propertyName, object propertyValue)
        {
            var property = typeof(T).GetProperty(propertyName);

            // An unknown property name throws ArgumentNullException, with the text passed as the
            // parameter name.
            if (property == null)
            {
                throw new ArgumentNullException("foreign key not found");
            }

            var param = Expression.Parameter(typeof(T), "obj");
            var member = Expression.MakeMemberAccess(param, property);
            // A non-null value is typed as the property type, so it must already be of that type,
            // for example an int for an int property. A null value becomes a null constant of the
            // property type.
            var constant = Expression.Constant(propertyValue, property.PropertyType);

            return Expression.Lambda<Func<T, bool>>(
                Expression.NotEqual(member, constant), param);
        }

        /// <summary>
        /// Builds obj =&gt; obj.Property == value, with the same lookup and typing rules as
        /// GetNotEquals.
        /// </summary>
        public Expression<Func<T, bool>> GetEquals(string propertyName, object propertyValue)
        {
            var property = typeof(T).GetProperty(propertyName);

            if (property == null)
            {
                throw new ArgumentNullException("foreign key not found");
            }

            var param = Expression.Parameter(typeof(T), "obj");
            var member = Expression.MakeMemberAccess(param, property);

            var constant = Expression.Constant(propertyValue, property.PropertyType);

            return Expression.Lambda<Func<T, bool>>(
                Expression.Equal(member, constant), param);
        }

        /// <summary>
        /// Builds obj =&gt; obj.Property with the result typed as object.
        /// </summary>
        private Expression<Func<T, object>> GetExpression(string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName);

            if (property == null)
            {
                throw new ArgumentNullException("foreign key not found");
            }

            var param = Expression.Parameter(typeof(T), "obj");            

            return Expression.Lambda<Func<T, object>>(
                Expression.MakeMemberAccess(param, property), param);
        }


        public void Dispose()
        {
            // After Dispose the field is null, so any further call on this loader fails on the
            // null model.
            DataModel.Dispose();
            _dataModel = null;
        }

        /// <summary>
        /// Get IQuerable Source
        /// </summary>
        /// <returns>IQuerable Source</returns>
        public IQueryable<T> GetQueryable()
        {
            // Exposes the raw queryable with no fault check and no retry.
            return DataModel.GetQueryable<T>();
        }

    }
}
