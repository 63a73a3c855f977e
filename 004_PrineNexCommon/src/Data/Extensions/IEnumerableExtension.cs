/*
 * Turns plain or grouped sequences into business object lists inside
 * TransientController.ExecuteAction, keeping only the first item per PrimaryKeyValue and copying
 * same-named properties into a new T when a source item is not already a T. It also parses sort
 * strings such as "Name, Customer.City DESC" and builds the matching Queryable OrderBy/ThenBy
 * calls from expression trees and reflection. Each parsed sort key is applied in turn to the
 * result of the previous one, so the first key becomes the primary ordering.
 */
namespace PrineNex.Common.Data.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using PrineNex.Common.Collections.Comparer;
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Data.BusinessObjects.MetaData;
    using static PrineNex.Common.Data.SQL.SQLTransientFaultHandling;

    public static class IEnumerableExtension
    {
        public static BusinessObjectList<T> ToBusinessObjectList<T>(
            this IEnumerable<T> list,
            IDataModel model) where T : BusinessObject
        {
            // Casting to the non-generic IEnumerable routes this call to the overload below, so
            // both share one conversion path.
            return ToBusinessObjectList<T>((IEnumerable)list, model);
        }

        public static BusinessObjectList<T> ToBusinessObjectList<T>(
            this IEnumerable list,
            IDataModel model) where T : BusinessObject
        {
            return TransientController.ExecuteAction(
                () =>
                    {
                        var res = new BusinessObjectList<T>();

                        // EntityList is set before the fault check, so a model in fault state
                        // still gets the source sequence attached but no items added.
                        res.EntityList = list;

                        if (model != null && model.IsFaultState)
                        {
                            return res;
                        }

                        var duplicates = new Dictionary<Guid, T>();

                        // A null model is accepted, but then the lock is taken on a fresh object
                        // no other thread holds, so only non-null models serialize conversions.
                        lock (model ?? new object())
                        {
                            foreach (var source in list)
                            {
                                var item = source as T ?? ConvertTo<T>(source);

                                // Only the first item per primary key is kept: keys A, B, A give a
                                // list of A (first) and B.
                                if (!duplicates.ContainsKey(item.PrimaryKeyValue))
                                {
                                    duplicates.Add(item.PrimaryKeyValue, item);
                                    res.Add(item);
                                }
                            }
                        }

                        return res;
                    });
        }

        public static List<GroupedBusinessObjectList<Tkey, T>> ToBusinessObjectList<Tkey, T>(
            this IEnumerable<IGrouping<Tkey, T>> list,
            IDataModel model) where T : BusinessObject
        {
            return TransientController.ExecuteAction(
                () =>
                    {
                        var res = new List<GroupedBusinessObjectList<Tkey, T>>();

                        if (model != null && model.IsFaultState)
                        {
                            return res;
                        }

                        lock (model ?? new object())
                        {
                            foreach (var group in list)
                            {
                                // The duplicate set is created per group, so the same primary key
                                // may still appear once in each of several groups.
                                var duplicates = new Dictionary<Guid, T>();
                                var collection = new GroupedBusinessObjectList<Tkey, T> { Key = group.Key };

                                foreach (var item in group)
                                {
                                    if (!duplicates.ContainsKey(item.PrimaryKeyValue))
                                    {
                                        duplicates.Add(item.PrimaryKeyValue, item);
                                        collection.Add(item);
                                    }
                                }

                                res.Add(collection);
                            }
                        }

                        return res;
                    });
        }

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> list, Func<T, object> member)
            where T : BusinessObject
        {
            return list.Distinct(new IQEqualityComarer<T>(member));
        }

        #region Helper methods

        /// <summary>
        /// Builds a new T through its parameterless constructor and copies every column whose name
        /// matches a property on the source type; columns with no match keep the new instance's
        /// defaults.
        /// </summary>
        private static T ConvertTo<T>(object sourceItem) where T : BusinessObject
        {
            var metaData = new BusinessObjectMetaData(typeof(T));
            var sourceItemType = sourceItem.GetType();
            var item = Activator.CreateInstance<T>();

            foreach (var propMetaData in metaData.ColumnMetaData)
            {
                var prop = sourceItemType.GetProperty(propMetaData.ColumnName, BusinessObjectBindingFlags.InstanceProperties);

                if (prop != null)
                {
                    var propValue = prop.GetValue(sourceItem, null);
                    propMetaData.Property.SetValue(item, propValue, null);
                }
            }

            return item;
        }

        #endregion

        public static IEnumerable<T> OrderBy<T, U>(this IEnumerable<T> enumerable, string orderBy, IComparer<U> comparer = null)
        {
            // AsQueryable lets sequences in memory reuse the expression-based ordering below.
            return enumerable.AsQueryable().OrderBy(orderBy, comparer).AsEnumerable();
        }

        public static IQueryable<T> OrderBy<T, U>(this IQueryable<T> collection, string orderBy, IComparer<U> comparer = null)
        {
            // ParseOrderBy is lazy, so a malformed sort string throws here while the keys are
            // applied, and a null or empty string leaves the collection unchanged.
            foreach (var orderByInfo in ParseOrderBy(orderBy))
            {
                collection = ApplyOrderBy(collection, orderByInfo, comparer);
            }

            return collection;
        }

        private static IQueryable<T> ApplyOrderBy<T, U>(
            IQueryable<T> collection,
            OrderByInfo orderByInfo,
            IComparer<U> comparer = null)
        {
            // X.A.B.C
            var propertyNames = orderByInfo.PropertyName.Split('.');
            var type = typeof(T);
            var parameter = Expression.Parameter(type, "x");
            Expression body = parameter;

            // Walks a dotted path one segment at a time, e.g. "Customer.Name" becomes
            // x.Customer.Name with type ending as the Name property's type; an unknown segment
            // leaves property null and Expression.Property throws.
            foreach (var propertyName in propertyNames)
            {
                PropertyInfo property = type.GetProperty(propertyName);
                body = Expression.Property(body, property);
                type = property.PropertyType;
            }

            // The lambda is typed Func<T, key type> because the Queryable sort methods are generic
            // over the key type.
            var selector = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(T), type), body, parameter);

            var methodName = string.Empty;

            // Initial forces the first parsed key to start a fresh OrderBy even when the incoming
            // collection already is an IOrderedQueryable, so later keys extend this ordering
            // instead of an earlier one.
            if (!orderByInfo.Initial && collection is IOrderedQueryable<T>)
            {
                if (orderByInfo.Direction == SortDirection.Ascending)
                {
                    methodName = "ThenBy";
                }
                else
                {
                    methodName = "ThenByDescending";
                }
            }
            else
            {
                if (orderByInfo.Direction == SortDirection.Ascending)
                {
                    methodName = "OrderBy";
                }
                else
                {
                    methodName = "OrderByDescending";
                }
            }

            if (comparer != null)
            {
                // Picks the Queryable overload with two generic arguments and three parameters
                // (source, key selector, comparer); the same comparer is passed for every key, so
                // each sorted property's type must be U.
                return typeof(Queryable).GetMethods().Single(
                    method => method.Name == methodName
                            && method.IsGenericMethodDefinition
                            && method.GetGenericArguments().Length == 2
                            && method.GetParameters().Length == 3)
                    .MakeGenericMethod(typeof(T), type)
                    .Invoke(null, new object[] { collection, selector, comparer }) as IOrderedQueryable<T>;
            }

            // Without a comparer the two-parameter overload is used and the key type's default
            // ordering applies.
            return typeof(Queryable).GetMethods().Single(
                    method => method.Name == methodName
                            && method.IsGenericMethodDefinition
                            && method.GetGenericArguments().Length == 2
                            && method.GetParameters().Length == 2)
                .MakeGenericMethod(typeof(T), type)
                .Invoke(null, new object[] { collection, selector }) as IOrderedQueryable<T>;
        }

        private static IEnumerable<OrderByInfo> ParseOrderBy(string orderBy)
        {
            if (string.IsNullOrEmpty(orderBy))
            {
                yield break;
            }

            // Example: "Name, Age desc" yields Name ascending with Initial true, then Age
            // descending with Initial false.
            var items = orderBy.Split(',');
            var initial = true;

            foreach (var item in items)
            {
                var pair = item.Trim().Split(' ');

                // Items are split on single spaces, so "Age  desc" with two spaces gives three
                // parts and is rejected.
                if (pair.Length > 2)
                {
                    throw new ArgumentException(string.Format(
                        "Invalid OrderBy string '{0}'. Order By Format: Property, Property2 ASC, Property2 DESC",
                        item));
                }

                var prop = pair[0].Trim();

                if (string.IsNullOrEmpty(prop))
                {
                    // An empty segment, such as the one after a trailing comma in "Name,", ends up
                    // here.
                    throw new ArgumentException("Invalid Property. Order By Format: Property, Property2 ASC, Property2 DESC");
                }

                var dir = SortDirection.Ascending;

                if (pair.Length == 2)
                {
                    // Any second word other than "desc", in any letter case, sorts ascending, so
                    // "Age foo" is accepted as ascending.
                    dir = "desc".Equals(pair[1].Trim(), StringComparison.OrdinalIgnoreCase)
                        ? SortDirection.Descending
                        : SortDirection.Ascending;
                }

                yield return new OrderByInfo { PropertyName = prop, Direction = dir, Initial = initial };

                initial = false;
            }
        }

        private enum SortDirection
        {
            Ascending = 0,
            Descending = 1
        }

        /// <summary>
        /// One parsed sort key; Initial is true only for the first key in the string.
        /// </summary>
        private class OrderByInfo
        {
            public string PropertyName { get; set; }

            public SortDirection Direction { get; set; }

            public bool Initial { get; set; }
        }
    }
}
