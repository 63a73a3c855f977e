/*
 * Extension methods that run field-name-based operations on untyped IQueryable sources, plus a
 * typed left outer join. Select, ApplySorting and ApplyFilter turn a field name or a filter string
 * into DevExpress criteria. A CriteriaToExpressionConverter then appends the matching projection,
 * ordering or condition to the query's expression tree. Sum and UniqueValuesForField build
 * Queryable.Sum and Queryable.Distinct calls by hand because the element type is only known at run
 * time, and UniqueValuesForField calls Select to project first. LeftOuterJoin finds GroupJoin,
 * DefaultIfEmpty, SelectMany, Select and Where on Queryable by reflection and composes them into
 * one expression for the query provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;

namespace PrineNex.Common.Data.Extensions
{
    public static class IQueryableExtension
    {
        /// <summary>
        /// Projects each element to the single property named by fieldName, so the element type of
        /// the result follows that field.
        /// </summary>
        public static IQueryable Select(this IQueryable query, string fieldName)
        {
            ICriteriaToExpressionConverter converter = new CriteriaToExpressionConverter();
            IQueryable res = query.MakeSelect(converter, new OperandProperty(fieldName));
            return res;
        }

        public static IQueryable ApplySorting(this IQueryable query, string fieldName, ColumnSortOrder order)
        {
            // Any order other than Descending sorts ascending, including ColumnSortOrder.None.
            bool desc = order == ColumnSortOrder.Descending;
            ServerModeOrderDescriptor orderDescriptor = new ServerModeOrderDescriptor(new OperandProperty(fieldName), desc);

            ICriteriaToExpressionConverter converter = new CriteriaToExpressionConverter();
            IQueryable res = query.MakeOrderBy(converter, orderDescriptor);
            return res;
        }

        public static IQueryable ApplyFilter(this IQueryable query, string filterExpression)
        {
            // The text uses DevExpress criteria syntax, for example "[Price] > 10", and malformed
            // text fails here before the query is touched.
            CriteriaOperator filter = CriteriaOperator.Parse(filterExpression);

            ICriteriaToExpressionConverter converter = new CriteriaToExpressionConverter();
            IQueryable result = query.AppendWhere(converter, filter);
            return result;
        }

        public static object Sum(this IQueryable query, string fieldName)
        {
            // An empty source returns a boxed int 0 whatever the field's type, and the Count()
            // call runs as its own query against the provider.
            if (query.Count() == 0)
            {
                return 0;
            }

            // Builds the selector x => x.fieldName for the run-time element type.
            var parameter = Expression.Parameter(query.ElementType, String.Empty);
            var property = query.ElementType.GetProperty(fieldName);
            var lambda = Expression.Lambda(Expression.MakeMemberAccess(parameter, property), parameter);

            // Queryable.Sum has one overload per numeric result type, and Expression.Call picks
            // the one whose selector matches the property's type, so a decimal property resolves
            // to the Expression<Func<T, decimal>> overload. Quote wraps the lambda because
            // Queryable methods take expression arguments.
            var call = Expression.Call(typeof(Queryable), "Sum",
                new[] { query.ElementType },
                query.Expression, Expression.Quote(lambda));

            // Execute runs the aggregate at once and returns the boxed scalar.
            return query.Provider.Execute(call);
        }

        public static IQueryable UniqueValuesForField(this IQueryable query, string fieldName)
        {
            // After the projection the element type is the field's type, so a string column yields
            // Distinct<string>.
            query = query.Select(fieldName);
            var call = Expression.Call(typeof(Queryable), "Distinct", new[] { query.ElementType }, query.Expression);
            // CreateQuery keeps the result deferred, and nothing runs until it is enumerated.
            return query.Provider.CreateQuery(call);
        }

        /// <summary>
        /// Left outer join: every outer element appears at least once, paired with each matching
        /// inner element, or with default(TInner) when none matches. For example, outer A(key 1)
        /// and B(key 2) with inner X(1) and Y(1) give resultSelector(A, X), (A, Y) and (B,
        /// default).
        /// </summary>
        public static IQueryable<TResult> LeftOuterJoin<TOuter, TInner, TKey, TResult>(
            this IQueryable<TOuter> outer,
            IQueryable<TInner> inner,
            Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            // Queryable has two three-parameter SelectMany overloads, and ordering by signature
            // length picks the one whose collection selector takes no index.
            MethodInfo selectMany = (from x in typeof(Queryable).GetMethods()
                                     where x.Name == "SelectMany" && x.GetParameters().Length == 3
                                     orderby x.ToString().Length
                                     select x).ToList().First();
            MethodInfo selectCall = (from x in typeof(Queryable).GetMethods()

                                     where x.Name == "Select" && x.GetParameters().Length == 2
                                     select x).First();
            MethodInfo whereCall = (from x in typeof(Queryable).GetMethods()
                                    where x.Name == "Where" && x.GetParameters().Length == 2
                                    select x).First();
            MethodInfo groupJoin = (from x in typeof(Queryable).GetMethods()
                                    where x.Name == "GroupJoin" && x.GetParameters().Length == 5
                                    select x).First();
            MethodInfo defaultIfEmpty = (from x in typeof(Queryable).GetMethods()
                                         where x.Name == "DefaultIfEmpty" && x.GetParameters().Length == 1
                                         select x).First();

            // Tuple<TOuter, IQueryable<TInner>> holds one outer element together with its group of
            // matches.
            var tempResultType = typeof(Tuple<,>).MakeGenericType(typeof(TOuter), typeof(IQueryable<>).MakeGenericType(typeof(TInner)));
            ParameterExpression outerParam = Expression.Parameter(typeof(TOuter));
            ParameterExpression innerParam = Expression.Parameter(typeof(IEnumerable<TInner>));
            // GroupJoin with result (o, g) => new Tuple(o,
            // ((IQueryable<TInner>)g).DefaultIfEmpty()). DefaultIfEmpty turns an empty group into
            // one default element, which keeps outer rows that have no match. The property list
            // passed to Expression.New maps the constructor arguments to Item1 and Item2.
            var groupJoinInvokation = Expression.Call(null,
                  groupJoin.MakeGenericMethod(typeof(TOuter), typeof(TInner), typeof(TKey), tempResultType),

                  Expression.Constant(outer), Expression.Constant(inner), outerKeySelector, innerKeySelector,
                  Expression.Lambda(Expression.New(tempResultType.GetConstructor(tempResultType.GetGenericArguments()),
                      new Expression[] { outerParam, 
                           Expression.Call(null, 
                               defaultIfEmpty.MakeGenericMethod(typeof(TInner)), 
                               Expression.Convert(innerParam, typeof(IQueryable<TInner>)))},
                      tempResultType.GetProperties()),
                      new ParameterExpression[] { outerParam, innerParam }));

            // The flattened pair type holds one outer element and one inner element.
            Type tempTupleType = typeof(Tuple<,>).MakeGenericType(typeof(TOuter), typeof(TInner));

            ParameterExpression tempTupleParamX = Expression.Parameter(tempResultType);

            ParameterExpression itemsParam = Expression.Parameter(typeof(TInner));
            ParameterExpression pselect = Expression.Parameter(tempResultType);
            // SelectMany with t => t.Item2 and (t, i) => new Tuple(t.Item1, i) flattens the
            // groups, so (A, [X, Y]) becomes (A, X) and (A, Y).
            var selectInvokation = Expression.Call(null,
                selectMany.MakeGenericMethod(tempResultType, typeof(TInner), tempTupleType),

                groupJoinInvokation,
                Expression.Lambda(Expression.Convert(Expression.MakeMemberAccess(pselect, tempResultType.GetProperty("Item2")), typeof(IEnumerable<TInner>)), pselect),

                Expression.Lambda(Expression.New(tempTupleType.GetConstructor(tempTupleType.GetGenericArguments()),
                     new Expression[] { Expression.MakeMemberAccess(tempTupleParamX, tempTupleParamX.Type.GetProperty("Item1")), itemsParam },
                     tempTupleType.GetProperties()),
                     tempTupleParamX, itemsParam));

            ParameterExpression tempTupleParam = Expression.Parameter(tempTupleType);
            ParameterExpression tempTupleParam2 = Expression.Parameter(tempTupleType);
            ParameterExpression outerParam2 = Expression.Parameter(typeof(TOuter));
            // Keeps only the pairs whose Item1 equals outerParam2, the element supplied by the
            // outer SelectMany below. Expression.Equal uses TOuter's == operator, which means
            // reference equality for classes that do not define one.
            var whereInvokation = Expression.Call(null,
                whereCall.MakeGenericMethod(tempTupleType),
                selectInvokation,
                Expression.Lambda(Expression.Equal(outerParam2, Expression.MakeMemberAccess(tempTupleParam2, tempTupleParam2.Type.GetProperty("Item1"))), tempTupleParam2));

            // Unlike the pieces above, this SelectMany is invoked right away through reflection.
            // For each outer element o, its collection is the filtered pairs projected to Item2,
            // and resultSelector combines o with each of them. The cast is needed because Invoke
            // returns object.
            return (IQueryable<TResult>)selectMany.MakeGenericMethod(typeof(TOuter), typeof(TInner), typeof(TResult))

                .Invoke(null, new object[] {
                    outer,
                    Expression.Lambda(Expression.Convert(
                        Expression.Call(null,
                            selectCall.MakeGenericMethod(tempTupleType, typeof(TInner)),
                            whereInvokation,
                            Expression.Lambda(
                                Expression.MakeMemberAccess(tempTupleParam, tempTupleParam.Type.GetProperty("Item2")),
                                tempTupleParam)),
                        typeof(IEnumerable<TInner>)),
                        outerParam2),
                    resultSelector
                });

        }

    }
}
