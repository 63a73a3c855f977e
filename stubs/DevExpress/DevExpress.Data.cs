// Stand-in for the DevExpress.Data library (namespace DevExpress.Data and its sub-namespaces),
// which no served package provides. Only the members this product calls: sort orders, criteria
// text parsed into criteria operators, and their conversion into LINQ expressions over IQueryable.
using System;
using System.Collections.Generic;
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

namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual
    }

    public enum GroupOperatorType
    {
        And,
        Or
    }

    public enum UnaryOperatorType
    {
        Not
    }

    public enum FunctionOperatorType
    {
        Custom,
        Contains,
        StartsWith,
        EndsWith,
        Today,
        IsThisWeek,
        IsThisYear,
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
        IsOutlookIntervalPriorThisYear
    }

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
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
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
            CriteriaOperator left = ParsePrimary();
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
                    return new BinaryOperator(left, ParsePrimary(), types[i]);
            }
            return left;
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
                return new OperandProperty(_text.Substring(start, _position - start));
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
