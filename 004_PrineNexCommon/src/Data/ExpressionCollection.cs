/*
 * Collects boolean predicates over a business object type and merges them into one lambda for a
 * LINQ where clause. Predicates come in either as ready lambdas or as a property, value and
 * operation, which BuildExpression turns into a comparison, a string method call or a date range
 * check. GenerateWhereExpression first folds the collection's own predicates left to right using
 * Operation. It then folds in each nested collection's generated predicate with the operator
 * stored beside it. Before each fold, the class acts as its own expression visitor and rewrites
 * the added predicate's parameter to the first predicate's parameter, using the _mapper field that
 * ReplaceParameters sets just before each visit.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;


namespace PrineNex.Common.Data
{
    /// <summary>
    /// ExpressionCollection adds all Lambda.Expressions methods into one place for easy use
    /// </summary>
    public class ExpressionCollection<T> : ExpressionVisitor where T : BusinessObject
    {
        #region Members
        /// <summary>
        /// Holds this collection's predicates in insertion order. The fold in
        /// GenerateWhereExpression keeps that order, so the first predicate supplies the parameter
        /// of the result.
        /// </summary>
        private List<Expression<Func<T, bool>>> _expressions;
        /// <summary>
        /// Parameter map read by VisitParameter. It only holds the mapping for the visit currently
        /// running, because ReplaceParameters overwrites it on each call.
        /// </summary>
        private Dictionary<ParameterExpression, ParameterExpression> _mapper;
        /// <summary>
        /// Nested collections, each paired with the operator that joins its result onto what was
        /// built before it. They are kept as references and generated only when
        /// GenerateWhereExpression runs.
        /// </summary>
        private List<KeyValuePair<ExpressionCollection<T>,ExpressionOperation>> _expressionCollections;
        /// <summary>
        /// Joins this collection's own predicates and defaults to Or. Any value other than And, Or
        /// or XOr makes GenerateWhereExpression keep the first predicate and drop every later one.
        /// </summary>
        private ExpressionOperation _operation = ExpressionOperation.Or;
        #endregion
        #region Properties

        public ExpressionOperation Operation { get { return _operation; } set { _operation = value; } }
        public List<KeyValuePair<ExpressionCollection<T>,ExpressionOperation>> ExpressionCollections
        {
            get
            {
                // Created on first access, so GenerateWhereExpression and callers never read a
                // null list here.
                if (_expressionCollections == null)
                {
                    _expressionCollections = new List<KeyValuePair<ExpressionCollection<T>, ExpressionOperation>>();
                }
                return _expressionCollections;
            }
        }

        /// <summary>
        /// Count of how many expressions is in here
        /// </summary>
        public int Count
        {
            // Counts only this collection's own predicates, not nested collections or their
            // contents.
            get{return Expressions.Count;}
        }

        /// <summary>
        /// List of all expression objects
        /// </summary>
        private List<Expression<Func<T, bool>>> Expressions
        {
            get
            {
                if(_expressions == null)
                {
                    _expressions = new List<Expression<Func<T, bool>>>();
                }
                return _expressions;
            }
        }

        #endregion
        #region Add

        /// <summary>
        ///  Addes an Expression object to the list for use later when generating the where clause
        /// </summary>
        /// <example>
        /// Expression<Func<User, bool>> usersVisibleExpression = x => !x.IsDeleted;
        /// </example>
        public void Add(Expression<Func<T, bool>> expression)
        {
            // Stored as given, without checking its parameter. GenerateWhereExpression later
            // renames that parameter to match the first predicate.
            Expressions.Add(expression);
        }

        /// <summary>
        /// Add a expression for matching the properties of the business object of T.
        /// NOTE: Property name not found or decorated with ColumnInfoAttribute will be ignored
        /// NOTE: ColumnInfoAttribute will allow you to specify the sql column name
        /// </summary>
        public void Add(string propertyName, object value, ExpressionOperation expressionOperation)
        {
            // Type.GetProperty with just a name finds public properties only and matches the name
            // case-sensitively. When nothing matches it returns null.
            PropertyInfo propertyInfo = typeof(T).GetProperty(propertyName);
            // Unknown names and properties without ColumnInfoAttribute return without adding
            // anything, and the caller gets no sign that the condition was skipped.
            if(propertyInfo == null || Attribute.GetCustomAttribute(propertyInfo, typeof(ColumnInfoAttribute)) == null)
            {
                return;
            }
            Add(propertyInfo, value, expressionOperation);
        }

        /// <summary>
        /// Builds a predicate from the property, value and operation, without the
        /// ColumnInfoAttribute check. Nothing is added when BuildExpression gives null, which
        /// happens when the value won't convert or the operation doesn't fit the property type.
        /// </summary>
        public void Add(PropertyInfo propertyInfo, object value, ExpressionOperation expressionOperation)
        {
            Expression<Func<T, bool>> expression = BuildExpression(propertyInfo, value, expressionOperation);
            if (expression != null)
            {
                Expressions.Add(expression);
            }
        }

        public void AddRange(ExpressionCollection<T> expressionCollection, ExpressionOperation expressionOperation)
        {
            // The nested collection is stored by reference and its operator is applied only when
            // results are combined, so predicates added to it later still count.
            ExpressionCollections.Add(new KeyValuePair<ExpressionCollection<T>, ExpressionOperation>(expressionCollection, expressionOperation));
        }

        #endregion
        #region Where Clause Functions

        /// <summary>
        /// This method generates a where clause for use on a linq command
        /// based of the all the Expression objects added to this class.
        /// <para>It also uses the ExpressionOperator type to determin to use And, Or or XOr between
        /// each linq statement</para>
        /// </summary>
        /// <returns>
        /// A working where clause for linq
        /// </returns>
        /// <example>
        /// 
        /// <para>Expression<Func<User, bool>> whereClause = expressionCollection.GenerateWhereExpression();</para> 
        /// <para>But w/o expressions will return null.</para>
        ///  
        /// </example>
        public Expression<Func<T, bool>> GenerateWhereExpression()
        {
            // With nothing to combine the result is null, not an always-true predicate, and
            // callers must handle that. Nested collections that themselves yield null can also
            // leave the result null.
            if(Expressions.Count == 0 && ExpressionCollections.Count == 0)
            {
                return null;
            }
            Expression<Func<T, bool>> whereClause = null;
            // Works as a left fold. For example, with Operation And and predicates a, b, c, the
            // result body is ((a And b) And c), all over a's parameter.
            foreach (Expression<Func<T, bool>> expression in Expressions)
            {
                if (whereClause == null)
                {
                    // The first predicate is taken as it is, and its parameter becomes the
                    // parameter of the combined lambda.
                    whereClause = expression;
                    continue;
                }
                Dictionary<ParameterExpression, ParameterExpression> parameterDictionary;
                Expression expressionBody;
                switch (Operation)
                {
                    case ExpressionOperation.And:
                        // Maps the new predicate's parameter onto the accumulated one so both
                        // bodies refer to a single parameter. Without this, the new body would use
                        // a parameter the lambda doesn't declare.
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        // Expression.And on bool operands is a logical and that evaluates both
                        // sides. Or and ExclusiveOr below behave the same way for or and xor.
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.And(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                    case ExpressionOperation.Or:
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.Or(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                    case ExpressionOperation.XOr:
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.ExclusiveOr(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                }
            }
            // Nested results are appended after this collection's own predicates, each joined with
            // its own stored operator rather than Operation. For example, own predicates a and b
            // with Or plus a nested n with And give ((a Or b) And n).
            foreach (KeyValuePair<ExpressionCollection<T>, ExpressionOperation> kvp in ExpressionCollections)
            {
                // This call is recursive: the nested collection builds its whole tree, including
                // its own nested collections, before it is joined here.
                Expression<Func<T, bool>> expression = kvp.Key.GenerateWhereExpression();
                if(expression == null)
                {
                    continue;
                }
                // If this collection has no predicates of its own, the first non-null nested
                // result becomes the start, and its stored operator is not used.
                if (whereClause == null)
                {
                    whereClause = expression;
                    continue;
                }
                Dictionary<ParameterExpression, ParameterExpression> parameterDictionary;
                Expression expressionBody;
                // A stored operator other than And, Or or XOr drops this nested result without any
                // error.
                switch (kvp.Value)
                {
                    case ExpressionOperation.And:
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.And(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                    case ExpressionOperation.Or:
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.Or(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                    case ExpressionOperation.XOr:
                        parameterDictionary = GetParameterDictionary(whereClause, expression);
                        expressionBody = ReplaceParameters(parameterDictionary, expression.Body);
                        whereClause = Expression.Lambda<Func<T, bool>>(Expression.ExclusiveOr(whereClause.Body, expressionBody), whereClause.Parameters);
                        continue;
                }
            }
            return whereClause;
        }

        #region Replace Expression Functions

        /// <summary>
        /// Pairs parameters by position and maps each parameter of the new predicate to the
        /// accumulated predicate's parameter. For Func&lt;T, bool&gt; both lambdas have exactly one
        /// parameter.
        /// </summary>
        Dictionary<ParameterExpression, ParameterExpression> GetParameterDictionary(Expression<Func<T, bool>> whereClause, Expression<Func<T, bool>> expression)
        {
            return whereClause.Parameters.Select((f, i) => new { f, s = expression.Parameters[i] }).ToDictionary(p => p.s, p => p.f);
        }


        Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> mapping, Expression expression)
        {
            // A null mapping is replaced by an empty one, so VisitParameter can look values up
            // without a null check. The field stays set after the call returns.
            _mapper = mapping ?? new Dictionary<ParameterExpression, ParameterExpression>();
            // The visitor walks the whole body and rebuilds only the nodes that contain a replaced
            // parameter.
            return Visit(expression);
        }

        protected override Expression VisitParameter(ParameterExpression p)
        {
            ParameterExpression replacement;
            // Parameters not in the map, such as those of inner lambdas in the body, are left
            // unchanged.
            if (_mapper.TryGetValue(p, out replacement))
            {
                p = replacement;
            }

            return base.VisitParameter(p);
        }

        #endregion
        #endregion
        #region Expression methods

        /// <summary>
        /// Converts the value to the property's type, using the underlying type for nullable
        /// properties. For example, the string "42" for an int? property becomes the int 42. A null
        /// value, a failed conversion or a null type all give null.
        /// </summary>
        private object TryConvertPropertyType(object propertyValue, Type propertyType)
        {
            try
            {
                if (propertyType != null)
                {
                    // Convert.ChangeType can't target Nullable<T> directly, so the type is
                    // unwrapped first. The result is a plain value that Expression.Constant below
                    // can type as nullable.
                    propertyValue = Convert.ChangeType(propertyValue, Nullable.GetUnderlyingType(propertyType) ?? propertyType);
                    return propertyValue;
                }
            }
            catch
            {
                //Ignoring because value can't be parsed as its intended type
            }
            return null;
        }

        private Expression<Func<T, bool>> BuildExpression(PropertyInfo propertyInfo, object propertyValue, 
                                                          ExpressionOperation expressionOperator)
        {
            // This runs for every operation. Even the date range operations, which ignore the
            // value, need a value that converts to the property type, or nothing is built.
            propertyValue = TryConvertPropertyType(propertyValue, propertyInfo.PropertyType);
            // If the value can't be casted to the property type, we will stop and abandon this expression.
            if (propertyValue == null) return null;

            // Each built predicate gets its own new parameter. GenerateWhereExpression later maps
            // them all onto a single one.
            ParameterExpression parameterExpression = Expression.Parameter(typeof(T),"obj");
            MemberExpression memberExpression = Expression.MakeMemberAccess(parameterExpression, propertyInfo);
            // Typing the constant as the property type keeps both operand types equal, which the
            // comparison factories require. For an int? property, the constant is int? too.
            ConstantExpression constantExpression = (propertyValue != null) 
                ? Expression.Constant(propertyValue, propertyInfo.PropertyType) : Expression.Constant(propertyValue);


            switch (expressionOperator)
            {
                case ExpressionOperation.Equal:
                        return Expression.Lambda<Func<T, bool>>(Expression.Equal(memberExpression, constantExpression), parameterExpression);
                case ExpressionOperation.NotEqual:
                        return Expression.Lambda<Func<T, bool>>(Expression.NotEqual(memberExpression, constantExpression), parameterExpression);
                // The ordering cases need a property type that defines those operators. Otherwise
                // the Expression factory throws instead of returning null.
                case ExpressionOperation.Greater:
                        return Expression.Lambda<Func<T, bool>>(Expression.GreaterThan(memberExpression, constantExpression), parameterExpression);
                case ExpressionOperation.Less:
                        return Expression.Lambda<Func<T, bool>>(Expression.LessThan(memberExpression, constantExpression), parameterExpression);
                case ExpressionOperation.LessOrEqual:
                        return Expression.Lambda<Func<T, bool>>(Expression.LessThanOrEqual(memberExpression, constantExpression), parameterExpression);
                case ExpressionOperation.GreaterOrEqual:
                        return Expression.Lambda<Func<T, bool>>(Expression.GreaterThanOrEqual(memberExpression, constantExpression), parameterExpression);
                case ExpressionOperation.Contains:
                case ExpressionOperation.StartsWith:
                case ExpressionOperation.EndsWith:
                    {

                        // The method is looked up by the enum member's name on the property type,
                        // taking one string parameter. These operations therefore only build for
                        // types that have such a method, such as string; for other types null is
                        // returned and nothing is added.
                        MethodInfo method = propertyInfo.PropertyType.GetMethod(expressionOperator.ToString(), new[] { typeof(string) });
                        return method == null ? null : Expression.Lambda<Func<T, bool>>(
                                    Expression.Call(memberExpression, method, constantExpression), parameterExpression);
                    }
                case ExpressionOperation.Today:
                case ExpressionOperation.IsThisYear:
                case ExpressionOperation.BeyondThisYear:
                case ExpressionOperation.PriorThisYear:
                case ExpressionOperation.Tomorrow:
                case ExpressionOperation.Yesterday:
                case ExpressionOperation.LaterThisYear:
                case ExpressionOperation.ThisWeek:
                case ExpressionOperation.NextWeek:
                case ExpressionOperation.LaterThisMonth:
                case ExpressionOperation.LastWeek:
                case ExpressionOperation.EarlierThisYear:
                case ExpressionOperation.EarlierThisWeek:
                case ExpressionOperation.EarlierThisMonth:
                case ExpressionOperation.LaterThisWeek:
                {
                    // Date range operations apply only to DateTime and DateTime? properties. Each
                    // case below sets a range that the final check tests as start <= property <
                    // end.
                    if (propertyInfo.PropertyType != typeof (DateTime) &&
                        propertyInfo.PropertyType != typeof (DateTime?)) return null;
                    var startDate = DateTime.Now;
                    var endDate = DateTime.Now;

                    switch (expressionOperator)
                    {
                        case ExpressionOperation.Today:
                            // For example, at any time today the range runs from today's midnight
                            // up to tomorrow's midnight.
                            startDate = DateTime.Now.Date;
                            endDate = DateTime.Now.AddDays(1).Date;
                            break;
                        case ExpressionOperation.IsThisYear:
                            startDate = new DateTime(DateTime.Now.Year, 1, 1);
                            endDate = startDate.AddYears(1);
                            break;
                        case ExpressionOperation.BeyondThisYear:
                            startDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
                            endDate = DateTime.MaxValue;
                            break;
                        case ExpressionOperation.PriorThisYear:
                            startDate = DateTime.MinValue;
                            endDate = new DateTime(DateTime.Now.Year, 1, 1);
                            break;
                        case ExpressionOperation.Tomorrow:
                            startDate = DateTime.Now.Date.AddDays(1).Date;
                            endDate = DateTime.Now.Date.AddDays(2).Date;
                            break;
                        case ExpressionOperation.Yesterday:
                            startDate = DateTime.Now.Date.AddDays(-1).Date;
                            endDate = DateTime.Now.Date;
                            break;
                        case ExpressionOperation.EarlierThisMonth:
                            startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            // DayOfWeek counts Sunday as 0, so going back (DayOfWeek + 6) % 7 days
                            // moves to Monday. On a
                            // Wednesday (3) that is -2 days. This end is the Monday one week
                            // before the current week's Monday.
                            endDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)).AddDays(-7);
                            break;
                        case ExpressionOperation.EarlierThisWeek:
                            startDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7));
                            endDate = DateTime.Now.Date.AddDays(-1);
                            break;
                        case ExpressionOperation.EarlierThisYear:
                            startDate = new DateTime(DateTime.Now.Year, 1, 1);
                            // Runs from January 1 up to the first day of the current month, so the
                            // current month itself is excluded.
                            endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            break;
                        case ExpressionOperation.LastWeek:
                            // Runs from the previous week's Monday up to this week's Monday. On a
                            // Wednesday, that is from nine days back to two days back.
                            startDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)).AddDays(-7);
                            endDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7));
                            break;
                        case ExpressionOperation.LaterThisMonth:
                            startDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)).AddDays(14);
                            endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);
                            break;
                        case ExpressionOperation.LaterThisWeek:
                            startDate = DateTime.Now.Date.AddDays(2);
                            endDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)).AddDays(7);
                            break;
                        case ExpressionOperation.LaterThisYear:
                            // Runs from the first day of next month to the next January 1. In
                            // December both ends fall on the same day, so the range is empty.
                            startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);
                            endDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
                            break;
                        case ExpressionOperation.NextWeek:
                            // Both cases anchor on this week's Monday. ThisWeek covers Monday up
                            // to the next Monday, and NextWeek covers the seven days after that.
                            startDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)).AddDays(7);
                            endDate = startDate.AddDays(7);
                            break;
                        case ExpressionOperation.ThisWeek:
                            startDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7));
                            endDate = startDate.AddDays(7);
                            break;
                        default:
                            return null;
                    }

                    // Typed as the property, DateTime or DateTime?, since the comparison
                    // operand types must match.
                    var startDateEx = Expression.Constant(startDate, propertyInfo.PropertyType);
                    var endDateEx = Expression.Constant(endDate, propertyInfo.PropertyType);

                    var largerExpression = Expression.GreaterThanOrEqual(memberExpression, startDateEx);
                    var lesserExpression = Expression.LessThan(memberExpression, endDateEx);


                    // For example, Today becomes obj => obj.Prop >= todayMidnight And obj.Prop <
                    // tomorrowMidnight. For a DateTime? property, a null value makes both
                    // comparisons false.
                    return Expression.Lambda<Func<T, bool>>(Expression.And(largerExpression, lesserExpression),
                            parameterExpression);

                }
                // Any operation not handled above, including And, Or and XOr, gives null, so Add
                // ignores it.
                default:
                        return null;
            }
        }
        #endregion
    }

    
}
