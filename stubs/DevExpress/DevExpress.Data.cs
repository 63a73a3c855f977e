// Stand-in for the DevExpress.Data library (namespace DevExpress.Data and its sub-namespaces),
// which no served package provides. Only the members this product calls: sort orders, criteria
// text parsed into criteria operators, their conversion into LINQ expressions over IQueryable and
// their evaluation on objects; selection and summary events of the grids; and the property
// browsing used by the dashboard's field list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using DevExpress.Data.Filtering;

namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }

    public enum SummaryItemType
    {
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom,
        None
    }

    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>A change of the selected rows: a row added or removed, or Refresh for many.</summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs()
            : this(CollectionChangeAction.Refresh, int.MinValue)
        {
        }

        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow)
        {
            Action = action;
            ControllerRow = controllerRow;
        }

        public CollectionChangeAction Action { get; private set; }

        public int ControllerRow { get; private set; }
    }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    /// <summary>
    /// Raised for each step of a custom summary: Start, then Calculate for each row, then Finalize.
    /// </summary>
    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(CustomSummaryProcess summaryProcess, object item, int rowHandle, int groupLevel, object fieldValue)
        {
            SummaryProcess = summaryProcess;
            Item = item;
            RowHandle = rowHandle;
            GroupLevel = groupLevel;
            FieldValue = fieldValue;
        }

        public CustomSummaryProcess SummaryProcess { get; private set; }

        public object Item { get; private set; }

        public int RowHandle { get; private set; }

        public int GroupLevel { get; private set; }

        public object FieldValue { get; private set; }

        public object TotalValue { get; set; }
    }

    public delegate void CustomSummaryExistEventHandler(object sender, CustomSummaryExistEventArgs e);

    public class CustomSummaryExistEventArgs : EventArgs
    {
        public CustomSummaryExistEventArgs(int groupRowHandle, int groupLevel, object item)
        {
            GroupRowHandle = groupRowHandle;
            GroupLevel = groupLevel;
            Item = item;
            Exists = true;
        }

        public int GroupRowHandle { get; private set; }

        public int GroupLevel { get; private set; }

        public object Item { get; private set; }

        public bool Exists { get; set; }
    }
}

namespace DevExpress.Data.Helpers
{
    /// <summary>Reads a property path such as "Customer.Name" from an object.</summary>
    public static class ComplexPropertyReader
    {
        public static object GetValue(object source, string path)
        {
            object current = source;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                    return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                    return null;
                current = property.GetValue(current);
            }
            return current;
        }
    }
}

namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual,
        Like,
        Plus,
        Minus,
        Multiply,
        Divide,
        Modulo
    }

    public enum GroupOperatorType
    {
        And,
        Or
    }

    public enum UnaryOperatorType
    {
        Not,
        IsNull,
        Minus
    }

    public enum FunctionOperatorType
    {
        None,
        Custom,
        Iif,
        IsNull,
        IsNullOrEmpty,
        Trim,
        Len,
        Substring,
        Upper,
        Lower,
        Concat,
        Abs,
        Round,
        Contains,
        StartsWith,
        EndsWith,
        Today,
        Now,
        LocalDateTimeToday,
        IsOutlookIntervalBeyondThisYear,
        IsOutlookIntervalLaterThisYear,
        IsOutlookIntervalLaterThisMonth,
        IsOutlookIntervalNextWeek,
        IsOutlookIntervalLaterThisWeek,
        IsOutlookIntervalTomorrow,
        IsOutlookIntervalToday,
        IsOutlookIntervalYesterday,
        IsOutlookIntervalEarlierThisWeek,
        IsOutlookIntervalLastWeek,
        IsOutlookIntervalEarlierThisMonth,
        IsOutlookIntervalEarlierThisYear,
        IsOutlookIntervalPriorThisYear,
        IsThisWeek,
        IsThisMonth,
        IsThisYear,
        GetYear,
        GetMonth,
        GetDay
    }

    /// <summary>A list of criteria operators.</summary>
    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
    }

    /// <summary>
    /// A node of a filter criteria. Parse reads text such as
    /// "[Name] = 'Smith' And Not ([Age] &lt; 18 Or [Age] &gt;= ?)".
    /// </summary>
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(criteria))
                return null;
            CriteriaParser parser = new CriteriaParser(criteria, parameters);
            return parser.ParseAll();
        }

        /// <summary>The criteria as text that Parse reads back.</summary>
        public static string ToString(CriteriaOperator criteria)
        {
            return ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();
        }

        public static CriteriaOperator And(CriteriaOperator left, CriteriaOperator right)
        {
            if (ReferenceEquals(left, null))
                return right;
            if (ReferenceEquals(right, null))
                return left;
            return new GroupOperator(GroupOperatorType.And, left, right);
        }

        public static CriteriaOperator Or(CriteriaOperator left, CriteriaOperator right)
        {
            if (ReferenceEquals(left, null))
                return right;
            if (ReferenceEquals(right, null))
                return left;
            return new GroupOperator(GroupOperatorType.Or, left, right);
        }

        internal static string ValueText(object value)
        {
            if (value == null)
                return "null";
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is bool)
                return (bool)value ? "True" : "False";
            if (value is DateTime)
                return "#" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            if (value is Guid)
                return "{" + value + "}";
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override string ToString()
        {
            return "[" + PropertyName + "]";
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override string ToString()
        {
            return ValueText(Value);
        }
    }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
            OperatorType = type;
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }

        public override string ToString()
        {
            string[] tokens = { "=", "<>", ">", "<", "<=", ">=", "Like", "+", "-", "*", "/", "%" };
            return LeftOperand + " " + tokens[(int)OperatorType] + " " + RightOperand;
        }
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = new CriteriaOperatorCollection();
            Operands.AddRange(operands);
        }

        public GroupOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands { get; private set; }

        public override string ToString()
        {
            return "(" + string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands.Select(o => o.ToString())) + ")";
        }
    }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = new CriteriaOperatorCollection();
            Operands.AddRange(operands);
        }

        public FunctionOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands { get; private set; }

        public override string ToString()
        {
            return OperatorType + "(" + string.Join(", ", Operands.Select(o => o.ToString())) + ")";
        }
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand)
        {
            OperatorType = type;
            Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; set; }

        public CriteriaOperator Operand { get; set; }

        public override string ToString()
        {
            switch (OperatorType)
            {
                case UnaryOperatorType.IsNull:
                    return Operand + " Is Null";
                case UnaryOperatorType.Minus:
                    return "-" + Operand;
                default:
                    return "Not " + Operand;
            }
        }
    }

    /// <summary>
    /// Recursive descent parser: Or binds weaker than And, And weaker than Not, Not weaker than
    /// a comparison.
    /// </summary>
    internal class CriteriaParser
    {
        private readonly string _text;
        private readonly object[] _parameters;
        private int _position;
        private int _parameterIndex;

        public CriteriaParser(string text, object[] parameters)
        {
            _text = text;
            _parameters = parameters ?? new object[0];
        }

        public CriteriaOperator ParseAll()
        {
            CriteriaOperator result = ParseOr();
            SkipWhiteSpace();
            if (_position < _text.Length)
                throw new FormatException("Unexpected text at position " + _position + ": " + _text.Substring(_position));
            return result;
        }

        private CriteriaOperator ParseOr()
        {
            CriteriaOperator left = ParseAnd();
            while (TryKeyword("Or") || TryToken("||"))
            {
                left = new GroupOperator(GroupOperatorType.Or, left, ParseAnd());
            }
            return left;
        }

        private CriteriaOperator ParseAnd()
        {
            CriteriaOperator left = ParseNot();
            while (TryKeyword("And") || TryToken("&&"))
            {
                left = new GroupOperator(GroupOperatorType.And, left, ParseNot());
            }
            return left;
        }

        private CriteriaOperator ParseNot()
        {
            if (TryKeyword("Not") || TryToken("!"))
                return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            return ParseComparison();
        }

        private CriteriaOperator ParseComparison()
        {
            CriteriaOperator left = ParseAdditive();
            if (TryKeyword("Is"))
            {
                bool not = TryKeyword("Not");
                if (!TryKeyword("Null"))
                    throw new FormatException("Expected 'Null' after 'Is'.");
                CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return not ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
            }
            if (TryKeyword("Like"))
                return new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.Like);
            string[] tokens = { "==", "<>", "!=", ">=", "<=", "=", ">", "<" };
            BinaryOperatorType[] types =
            {
                BinaryOperatorType.Equal, BinaryOperatorType.NotEqual, BinaryOperatorType.NotEqual,
                BinaryOperatorType.GreaterOrEqual, BinaryOperatorType.LessOrEqual, BinaryOperatorType.Equal,
                BinaryOperatorType.Greater, BinaryOperatorType.Less
            };
            for (int i = 0; i < tokens.Length; i++)
            {
                if (TryToken(tokens[i]))
                    return new BinaryOperator(left, ParseAdditive(), types[i]);
            }
            return left;
        }

        private CriteriaOperator ParseAdditive()
        {
            CriteriaOperator left = ParseMultiplicative();
            while (true)
            {
                if (TryToken("+"))
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Plus);
                else if (TryMinus())
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Minus);
                else
                    return left;
            }
        }

        private CriteriaOperator ParseMultiplicative()
        {
            CriteriaOperator left = ParsePrimary();
            while (true)
            {
                if (TryToken("*"))
                    left = new BinaryOperator(left, ParsePrimary(), BinaryOperatorType.Multiply);
                else if (TryToken("/"))
                    left = new BinaryOperator(left, ParsePrimary(), BinaryOperatorType.Divide);
                else if (TryToken("%"))
                    left = new BinaryOperator(left, ParsePrimary(), BinaryOperatorType.Modulo);
                else
                    return left;
            }
        }

        // A minus between operands: not the start of a negative number right after an operator.
        private bool TryMinus()
        {
            SkipWhiteSpace();
            if (_position < _text.Length && _text[_position] == '-')
            {
                _position++;
                return true;
            }
            return false;
        }

        private CriteriaOperator ParsePrimary()
        {
            SkipWhiteSpace();
            if (_position >= _text.Length)
                throw new FormatException("Unexpected end of criteria.");

            char c = _text[_position];
            if (c == '(')
            {
                _position++;
                CriteriaOperator inner = ParseOr();
                if (!TryToken(")"))
                    throw new FormatException("Missing ')'.");
                return inner;
            }
            if (c == '[')
            {
                int end = _text.IndexOf(']', _position);
                if (end < 0)
                    throw new FormatException("Missing ']'.");
                string name = _text.Substring(_position + 1, end - _position - 1);
                _position = end + 1;
                return new OperandProperty(name);
            }
            if (c == '\'')
                return new OperandValue(ReadString());
            if (c == '#')
            {
                int end = _text.IndexOf('#', _position + 1);
                if (end < 0)
                    throw new FormatException("Missing '#'.");
                string date = _text.Substring(_position + 1, end - _position - 1);
                _position = end + 1;
                return new OperandValue(DateTime.Parse(date, CultureInfo.InvariantCulture));
            }
            if (c == '?')
            {
                _position++;
                return new OperandValue(_parameters[_parameterIndex++]);
            }
            if (char.IsDigit(c) || c == '-' || c == '.')
                return new OperandValue(ReadNumber());
            if (TryKeyword("True"))
                return new OperandValue(true);
            if (TryKeyword("False"))
                return new OperandValue(false);
            if (TryKeyword("Null"))
                return new OperandValue(null);
            if (char.IsLetter(c) || c == '_')
            {
                int start = _position;
                while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_' || _text[_position] == '.'))
                    _position++;
                string name = _text.Substring(start, _position - start);
                FunctionOperatorType function;
                if (Enum.TryParse(name, true, out function) && !char.IsDigit(name[0]) && TryToken("("))
                {
                    List<CriteriaOperator> operands = new List<CriteriaOperator>();
                    if (!TryToken(")"))
                    {
                        do
                        {
                            operands.Add(ParseOr());
                        }
                        while (TryToken(","));
                        if (!TryToken(")"))
                            throw new FormatException("Missing ')'.");
                    }
                    return new FunctionOperator(function, operands.ToArray());
                }
                return new OperandProperty(name);
            }
            throw new FormatException("Unexpected character '" + c + "' at position " + _position + ".");
        }

        private string ReadString()
        {
            StringBuilder builder = new StringBuilder();
            _position++;
            while (true)
            {
                if (_position >= _text.Length)
                    throw new FormatException("Missing closing quote.");
                char c = _text[_position++];
                if (c == '\'')
                {
                    if (_position < _text.Length && _text[_position] == '\'')
                    {
                        builder.Append('\'');
                        _position++;
                        continue;
                    }
                    return builder.ToString();
                }
                builder.Append(c);
            }
        }

        private object ReadNumber()
        {
            int start = _position;
            _position++;
            while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
                _position++;
            string number = _text.Substring(start, _position - start);
            if (number.Contains("."))
                return decimal.Parse(number, CultureInfo.InvariantCulture);
            long value = long.Parse(number, CultureInfo.InvariantCulture);
            if (value >= int.MinValue && value <= int.MaxValue)
                return (int)value;
            return value;
        }

        private void SkipWhiteSpace()
        {
            while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
                _position++;
        }

        private bool TryToken(string token)
        {
            SkipWhiteSpace();
            if (string.CompareOrdinal(_text, _position, token, 0, token.Length) == 0)
            {
                _position += token.Length;
                return true;
            }
            return false;
        }

        private bool TryKeyword(string keyword)
        {
            SkipWhiteSpace();
            int end = _position + keyword.Length;
            if (end <= _text.Length
                && string.Compare(_text, _position, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (end == _text.Length || !char.IsLetterOrDigit(_text[end])))
            {
                _position = end;
                return true;
            }
            return false;
        }
    }
}

namespace DevExpress.Data.Linq
{
    public interface ICriteriaToExpressionConverter
    {
        Expression Convert(ParameterExpression thisParameter, CriteriaOperator op);
    }

    /// <summary>
    /// Turns a criteria into an expression over the given parameter. Values are converted to the
    /// type of the property they are compared with.
    /// </summary>
    public class CriteriaToExpressionConverter : ICriteriaToExpressionConverter
    {
        public Expression Convert(ParameterExpression thisParameter, CriteriaOperator op)
        {
            OperandProperty property = op as OperandProperty;
            if (property != null)
            {
                Expression result = thisParameter;
                foreach (string part in property.PropertyName.Split('.'))
                {
                    result = Expression.PropertyOrField(result, part);
                }
                return result;
            }

            OperandValue value = op as OperandValue;
            if (value != null)
                return Expression.Constant(value.Value);

            UnaryOperator unary = op as UnaryOperator;
            if (unary != null)
                return Expression.Not(Convert(thisParameter, unary.Operand));

            GroupOperator group = op as GroupOperator;
            if (group != null)
            {
                Expression result = null;
                foreach (CriteriaOperator operand in group.Operands)
                {
                    Expression next = Convert(thisParameter, operand);
                    result = result == null ? next
                        : group.OperatorType == GroupOperatorType.And ? Expression.AndAlso(result, next) : Expression.OrElse(result, next);
                }
                return result ?? Expression.Constant(true);
            }

            BinaryOperator binary = op as BinaryOperator;
            if (binary != null)
                return ConvertBinary(thisParameter, binary);

            FunctionOperator function = op as FunctionOperator;
            if (function != null && function.Operands.Count == 2
                && (function.OperatorType == FunctionOperatorType.Contains || function.OperatorType == FunctionOperatorType.StartsWith || function.OperatorType == FunctionOperatorType.EndsWith))
            {
                return Expression.Call(Convert(thisParameter, function.Operands[0]), function.OperatorType.ToString(), null,
                    Expression.Constant(System.Convert.ToString(((OperandValue)function.Operands[1]).Value, CultureInfo.InvariantCulture)));
            }

            throw new NotSupportedException(op == null ? "null criteria" : op.GetType().Name);
        }

        private Expression ConvertBinary(ParameterExpression thisParameter, BinaryOperator binary)
        {
            Expression left = Convert(thisParameter, binary.LeftOperand);
            Expression right = Convert(thisParameter, binary.RightOperand);
            if (binary.RightOperand is OperandValue)
                right = ConvertConstant((OperandValue)binary.RightOperand, left.Type);
            else if (binary.LeftOperand is OperandValue)
                left = ConvertConstant((OperandValue)binary.LeftOperand, right.Type);

            if (left.Type == typeof(string) && binary.OperatorType != BinaryOperatorType.Equal && binary.OperatorType != BinaryOperatorType.NotEqual)
            {
                left = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) }), left, right);
                right = Expression.Constant(0);
            }

            switch (binary.OperatorType)
            {
                case BinaryOperatorType.Equal:
                    return Expression.Equal(left, right);
                case BinaryOperatorType.NotEqual:
                    return Expression.NotEqual(left, right);
                case BinaryOperatorType.Greater:
                    return Expression.GreaterThan(left, right);
                case BinaryOperatorType.Less:
                    return Expression.LessThan(left, right);
                case BinaryOperatorType.GreaterOrEqual:
                    return Expression.GreaterThanOrEqual(left, right);
                default:
                    return Expression.LessThanOrEqual(left, right);
            }
        }

        private static Expression ConvertConstant(OperandValue value, Type type)
        {
            if (value.Value == null)
                return Expression.Constant(null, type.IsValueType && Nullable.GetUnderlyingType(type) == null ? typeof(object) : type);
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            object converted = target.IsEnum ? Enum.ToObject(target, value.Value)
                : target == typeof(Guid) ? new Guid(value.Value.ToString())
                : System.Convert.ChangeType(value.Value, target, CultureInfo.InvariantCulture);
            return Expression.Constant(converted, type);
        }
    }
}

namespace DevExpress.Data.Linq.Helpers
{
    public class ServerModeOrderDescriptor
    {
        public ServerModeOrderDescriptor(CriteriaOperator sortExpression, bool isDesc)
        {
            SortExpression = sortExpression;
            IsDesc = isDesc;
        }

        public CriteriaOperator SortExpression { get; private set; }

        public bool IsDesc { get; private set; }
    }

    /// <summary>
    /// Appends Select, OrderBy and Where steps built from criteria to an untyped query.
    /// </summary>
    public static class LinqExpressionHelper
    {
        public static IQueryable MakeSelect(this IQueryable query, ICriteriaToExpressionConverter converter, CriteriaOperator select)
        {
            ParameterExpression parameter = Expression.Parameter(query.ElementType, "x");
            LambdaExpression lambda = Expression.Lambda(converter.Convert(parameter, select), parameter);
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Select",
                new[] { query.ElementType, lambda.Body.Type }, query.Expression, Expression.Quote(lambda)));
        }

        public static IQueryable MakeOrderBy(this IQueryable query, ICriteriaToExpressionConverter converter, params ServerModeOrderDescriptor[] orders)
        {
            bool first = true;
            foreach (ServerModeOrderDescriptor order in orders)
            {
                ParameterExpression parameter = Expression.Parameter(query.ElementType, "x");
                LambdaExpression lambda = Expression.Lambda(converter.Convert(parameter, order.SortExpression), parameter);
                string method = (first ? "OrderBy" : "ThenBy") + (order.IsDesc ? "Descending" : string.Empty);
                query = query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method,
                    new[] { query.ElementType, lambda.Body.Type }, query.Expression, Expression.Quote(lambda)));
                first = false;
            }
            return query;
        }

        public static int Count(this IQueryable query)
        {
            return query.Provider.Execute<int>(Expression.Call(typeof(Queryable), "Count", new[] { query.ElementType }, query.Expression));
        }

        /// <summary>
        /// A null criteria leaves the query as it is.
        /// </summary>
        public static IQueryable AppendWhere(this IQueryable query, ICriteriaToExpressionConverter converter, CriteriaOperator filter)
        {
            if (ReferenceEquals(filter, null))
                return query;
            ParameterExpression parameter = Expression.Parameter(query.ElementType, "x");
            LambdaExpression lambda = Expression.Lambda(converter.Convert(parameter, filter), parameter);
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Where",
                new[] { query.ElementType }, query.Expression, Expression.Quote(lambda)));
        }
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Evaluates a criteria on objects, reading the properties it names through the given
    /// property descriptors (or the object's own). Fit tells whether an object matches.
    /// </summary>
    public class ExpressionEvaluator
    {
        private readonly PropertyDescriptorCollection _properties;
        private readonly CriteriaOperator _criteria;

        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
        {
            _properties = properties;
            _criteria = criteria;
        }

        public ExpressionEvaluator(PropertyDescriptorCollection properties, string criteria)
            : this(properties, CriteriaOperator.Parse(criteria))
        {
        }

        public bool Fit(object item)
        {
            if (ReferenceEquals(_criteria, null))
                return true;
            object result = Evaluate(item);
            return result is bool && (bool)result;
        }

        public object Evaluate(object item)
        {
            return Eval(_criteria, item);
        }

        private object Eval(CriteriaOperator op, object item)
        {
            OperandProperty property = op as OperandProperty;
            if (property != null)
                return ReadProperty(item, property.PropertyName);
            OperandValue value = op as OperandValue;
            if (value != null)
                return value.Value;
            GroupOperator group = op as GroupOperator;
            if (group != null)
            {
                if (group.OperatorType == GroupOperatorType.And)
                    return group.Operands.All(o => IsTrue(Eval(o, item)));
                return group.Operands.Any(o => IsTrue(Eval(o, item)));
            }
            UnaryOperator unary = op as UnaryOperator;
            if (unary != null)
            {
                object operand = Eval(unary.Operand, item);
                switch (unary.OperatorType)
                {
                    case UnaryOperatorType.IsNull:
                        return operand == null;
                    case UnaryOperatorType.Minus:
                        return operand == null ? null : (object)(-Convert.ToDecimal(operand, CultureInfo.InvariantCulture));
                    default:
                        return !IsTrue(operand);
                }
            }
            BinaryOperator binary = op as BinaryOperator;
            if (binary != null)
                return EvalBinary(binary.OperatorType, Eval(binary.LeftOperand, item), Eval(binary.RightOperand, item));
            FunctionOperator function = op as FunctionOperator;
            if (function != null)
                return EvalFunction(function, function.Operands.Select(o => Eval(o, item)).ToArray());
            return null;
        }

        private object ReadProperty(object item, string name)
        {
            if (item == null)
                return null;
            if (name == "This")
                return item;
            PropertyDescriptor property = _properties != null ? _properties.Find(name, false) : null;
            object value = property != null ? property.GetValue(item) : DevExpress.Data.Helpers.ComplexPropertyReader.GetValue(item, name);
            return value == DBNull.Value ? null : value;
        }

        private static bool IsTrue(object value)
        {
            return value is bool && (bool)value;
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal || value is uint || value is ulong;
        }

        internal static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (a is bool || b is bool)
            {
                if (IsNumber(a))
                    a = Convert.ToDecimal(a, CultureInfo.InvariantCulture) != 0;
                if (IsNumber(b))
                    b = Convert.ToDecimal(b, CultureInfo.InvariantCulture) != 0;
            }
            if (a is Enum)
                a = Convert.ToInt64(a, CultureInfo.InvariantCulture);
            if (b is Enum)
                b = Convert.ToInt64(b, CultureInfo.InvariantCulture);
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            if (a is string || b is string)
                return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.CurrentCulture);
            if (a.GetType() != b.GetType())
                b = Convert.ChangeType(b, a.GetType(), CultureInfo.InvariantCulture);
            return ((IComparable)a).CompareTo(b);
        }

        private static object EvalBinary(BinaryOperatorType type, object left, object right)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal:
                    return Compare(left, right) == 0;
                case BinaryOperatorType.NotEqual:
                    return Compare(left, right) != 0;
                case BinaryOperatorType.Greater:
                    return left != null && right != null && Compare(left, right) > 0;
                case BinaryOperatorType.Less:
                    return left != null && right != null && Compare(left, right) < 0;
                case BinaryOperatorType.GreaterOrEqual:
                    return left != null && right != null && Compare(left, right) >= 0;
                case BinaryOperatorType.LessOrEqual:
                    return left != null && right != null && Compare(left, right) <= 0;
                case BinaryOperatorType.Like:
                    if (left == null || right == null)
                        return false;
                    string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(right.ToString()).Replace("%", ".*").Replace("_", ".") + "$";
                    return System.Text.RegularExpressions.Regex.IsMatch(left.ToString(), pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (left == null || right == null)
                return null;
            if (type == BinaryOperatorType.Plus && (left is string || right is string))
                return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
            if (type == BinaryOperatorType.Minus && left is DateTime && right is DateTime)
                return (DateTime)left - (DateTime)right;
            decimal a = Convert.ToDecimal(left, CultureInfo.InvariantCulture);
            decimal b = Convert.ToDecimal(right, CultureInfo.InvariantCulture);
            switch (type)
            {
                case BinaryOperatorType.Plus:
                    return a + b;
                case BinaryOperatorType.Minus:
                    return a - b;
                case BinaryOperatorType.Multiply:
                    return a * b;
                case BinaryOperatorType.Divide:
                    return b == 0 ? (object)null : a / b;
                default:
                    return b == 0 ? (object)null : a % b;
            }
        }

        private static object EvalFunction(FunctionOperator function, object[] args)
        {
            DateTime today = DateTime.Today;
            DateTime? date = args.Length > 0 && args[0] is DateTime ? (DateTime?)((DateTime)args[0]).Date : null;
            int offset = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            DateTime weekStart = today.AddDays(-offset);
            switch (function.OperatorType)
            {
                case FunctionOperatorType.Iif:
                    for (int i = 0; i + 1 < args.Length; i += 2)
                    {
                        if (IsTrue(args[i]))
                            return args[i + 1];
                    }
                    return args.Length % 2 == 1 ? args[args.Length - 1] : null;
                case FunctionOperatorType.IsNull:
                    return args.Length > 1 ? (args[0] ?? args[1]) : (object)(args[0] == null);
                case FunctionOperatorType.IsNullOrEmpty:
                    return args[0] == null || args[0].ToString().Length == 0;
                case FunctionOperatorType.Trim:
                    return args[0] == null ? null : args[0].ToString().Trim();
                case FunctionOperatorType.Len:
                    return args[0] == null ? (object)null : args[0].ToString().Length;
                case FunctionOperatorType.Upper:
                    return args[0] == null ? null : args[0].ToString().ToUpper(CultureInfo.CurrentCulture);
                case FunctionOperatorType.Lower:
                    return args[0] == null ? null : args[0].ToString().ToLower(CultureInfo.CurrentCulture);
                case FunctionOperatorType.Concat:
                    return string.Concat(args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
                case FunctionOperatorType.Substring:
                    string text = Convert.ToString(args[0], CultureInfo.InvariantCulture) ?? string.Empty;
                    int start = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
                    return args.Length > 2 ? text.Substring(start, Convert.ToInt32(args[2], CultureInfo.InvariantCulture)) : text.Substring(start);
                case FunctionOperatorType.Abs:
                    return args[0] == null ? (object)null : Math.Abs(Convert.ToDecimal(args[0], CultureInfo.InvariantCulture));
                case FunctionOperatorType.Round:
                    return args[0] == null ? (object)null : Math.Round(Convert.ToDecimal(args[0], CultureInfo.InvariantCulture), args.Length > 1 ? Convert.ToInt32(args[1], CultureInfo.InvariantCulture) : 0);
                case FunctionOperatorType.Contains:
                    return args[0] != null && args[1] != null && args[0].ToString().IndexOf(args[1].ToString(), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FunctionOperatorType.StartsWith:
                    return args[0] != null && args[1] != null && args[0].ToString().StartsWith(args[1].ToString(), StringComparison.CurrentCultureIgnoreCase);
                case FunctionOperatorType.EndsWith:
                    return args[0] != null && args[1] != null && args[0].ToString().EndsWith(args[1].ToString(), StringComparison.CurrentCultureIgnoreCase);
                case FunctionOperatorType.Today:
                case FunctionOperatorType.LocalDateTimeToday:
                    return today;
                case FunctionOperatorType.Now:
                    return DateTime.Now;
                case FunctionOperatorType.GetYear:
                    return date.HasValue ? (object)date.Value.Year : null;
                case FunctionOperatorType.GetMonth:
                    return date.HasValue ? (object)date.Value.Month : null;
                case FunctionOperatorType.GetDay:
                    return date.HasValue ? (object)date.Value.Day : null;
            }
            if (!date.HasValue)
                return false;
            DateTime d = date.Value;
            switch (function.OperatorType)
            {
                case FunctionOperatorType.IsOutlookIntervalToday:
                    return d == today;
                case FunctionOperatorType.IsOutlookIntervalTomorrow:
                    return d == today.AddDays(1);
                case FunctionOperatorType.IsOutlookIntervalYesterday:
                    return d == today.AddDays(-1);
                case FunctionOperatorType.IsOutlookIntervalLaterThisWeek:
                    return d > today.AddDays(1) && d < weekStart.AddDays(7);
                case FunctionOperatorType.IsOutlookIntervalEarlierThisWeek:
                    return d >= weekStart && d < today.AddDays(-1);
                case FunctionOperatorType.IsOutlookIntervalNextWeek:
                    return d >= weekStart.AddDays(7) && d < weekStart.AddDays(14);
                case FunctionOperatorType.IsOutlookIntervalLastWeek:
                    return d >= weekStart.AddDays(-7) && d < weekStart;
                case FunctionOperatorType.IsOutlookIntervalLaterThisMonth:
                    return d >= weekStart.AddDays(14) && d.Month == today.Month && d.Year == today.Year;
                case FunctionOperatorType.IsOutlookIntervalEarlierThisMonth:
                    return d < weekStart.AddDays(-7) && d.Month == today.Month && d.Year == today.Year;
                case FunctionOperatorType.IsOutlookIntervalLaterThisYear:
                    return d.Year == today.Year && d.Month > today.Month;
                case FunctionOperatorType.IsOutlookIntervalEarlierThisYear:
                    return d.Year == today.Year && d.Month < today.Month;
                case FunctionOperatorType.IsOutlookIntervalBeyondThisYear:
                    return d.Year > today.Year;
                case FunctionOperatorType.IsOutlookIntervalPriorThisYear:
                    return d.Year < today.Year;
                case FunctionOperatorType.IsThisWeek:
                    return d >= weekStart && d < weekStart.AddDays(7);
                case FunctionOperatorType.IsThisMonth:
                    return d.Month == today.Month && d.Year == today.Year;
                case FunctionOperatorType.IsThisYear:
                    return d.Year == today.Year;
            }
            throw new NotSupportedException("The function " + function.OperatorType + " is not supported.");
        }
    }
}
