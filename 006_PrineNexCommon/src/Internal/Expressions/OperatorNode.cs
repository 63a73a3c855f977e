/*
 * Represents a binary or unary operator in the evaluation tree and holds the table of built-in
 * operator functions. Each OperatorFunction registers itself in a static list when constructed, so
 * the static fields below fill the table that Find searches by symbol whenever the parser meets an
 * operator token. The parser sets the left operand directly and fills the right side through
 * SetRight, which descends a chain of operators. At evaluation the node hands both operand nodes,
 * unevaluated, to its function, so && and || can skip the right side. Comparisons go through
 * InternalComparer, which first brings operands of mixed types to a common type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// A mathematical binary operator (not set/get)
    /// </summary>
    internal class OperatorNode: IEvaluationNode
    {
        /// <summary>
        /// The operator's behaviour, shared by every node for the same symbol.
        /// </summary>
        private OperatorFunction _function;
        /// <summary>
        /// Operand sub-trees; for a unary operator that has been set, _left is the shared zero
        /// node.
        /// </summary>
        private IEvaluationNode _left, _right;
        private static ResourceManager res = new ResourceManager(typeof(Expression));

        // Built-in operator functions are instances that can be found with a search
        // on name. Not very efficient but it will do for the moment.

        internal static OperatorFunction Find(string fun)
        {
            // Linear scan in registration order with ordinal string equality, so "==" matches but
            // "=" does not.
            for (int i = operatorFunctions.Count, x = 0; x < i; x++)
            {

                OperatorFunction f = operatorFunctions[x];
                if (f.name.Equals(fun))
                {
                    return f;
                }
            }
            return null;
        }

        #region Basic Comparer used when we don't have a context
        /// <summary>
        /// Comparer used by the comparison operators, which first makes operands of different types
        /// comparable. If either is a string, both become invariant-culture strings, so 10 and "9"
        /// compare as text and 10 sorts first. If either is float, decimal or double, both become
        /// double, so an int 1 equals a double 1.0. Any other mix becomes Int64, so true compares
        /// as 1.
        /// </summary>
        internal class InternalComparer:IComparer
        {
            public static readonly InternalComparer Instance = new InternalComparer();
            public InternalComparer() { }

            public int Compare(object a, object b)
            {
                if (a != null && b != null && a.GetType() != b.GetType())
                {
                    if (a is string || b is string)
                    {
                        a = Convert.ToString(a, CultureInfo.InvariantCulture);
                        b = Convert.ToString(b, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        bool isDouble = a is float || a is decimal || a is double;
                        if (!isDouble) isDouble = b is float || b is decimal || b is double;
                        if (isDouble)
                        {
                            a = Convert.ToDouble(a, CultureInfo.InvariantCulture);
                            b = Convert.ToDouble(b, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            a = Convert.ToInt64(a, CultureInfo.InvariantCulture);
                            b = Convert.ToInt64(b, CultureInfo.InvariantCulture);
                        }
                    }
                }
                // Operands of equal types, and nulls, go straight to Comparer.Default, which
                // orders null before any value.
                return Comparer.Default.Compare(a, b);
            }
        }
        #endregion


        /// <summary>
        /// Create an operator node with specified function
        /// </summary>
        internal OperatorNode(OperatorFunction f)
        {
            this._function = f;
        }

        /// <summary>
        /// Recursively adds right operand in the evaluation tree.
        /// This is required as operator match order is the reverse of the actual evaluation order
        /// </summary>
        public void SetRight(IEvaluationNode b)
        {
            // Fills the first free right slot down the chain of right-hand operators: when *
            // already holds '-' on its right, SetRight(3) lands on '-', giving *(2, -(0, 3)). A
            // filled slot that holds a non-operator cannot take another operand.
            if (this._right == null)
            {
                this._right = b;
            }
            else
            {
                if (this._right is OperatorNode)
                {
                    // Ensures the tree is recursively built
                    ((OperatorNode)this._right).SetRight(b);
                }
                else
                {
                    throw new FormatException("Error while parsing operator...");
                }
            }
        }

        /// <summary>
        /// Add left operand of the operator in the evaluation tree.
        /// </summary>
        public void SetLeft(IEvaluationNode b)
        {
            this._left = b;
        }

        /// <summary>
        /// Returns true if the operator has both right and left operands allocated
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return this._left != null && this._right != null;
            }
        }

        /// <summary>
        /// Operator evaluation priority
        /// </summary>
        public int Priority
        {
            get
            {
                // Lower numbers bind tighter. A unary operator that has been set gets 1, ahead of
                // every registered operator (the tightest, ^ and !, have 3), so -2^2 parses as
                // (-2)^2 = 4.
                return IsUnarySet ? 1 : _function.priority;
            }
        }

        /// <summary>
        /// Filled by the OperatorFunction constructor. Static initializers run in textual order, so
        /// this list must stay declared above the operator fields below, or their registration
        /// would hit a null list.
        /// </summary>
        private static readonly List<OperatorFunction> operatorFunctions = new List<OperatorFunction>();

        #region Internal operator function objects declaration

        /// <summary>
        /// Each instance registers itself under its symbol when created, and the number is its
        /// Priority. From tightest to loosest: ^ and ! (3), * / % (5), + - (6), &lt; &lt;= &gt;
        /// &gt;= (8), == != (9), &amp;&amp; (13), || (14).
        /// </summary>
        private static readonly OperatorFunction lowerOrEqual = new LowerOrEqualOperator(8);
        private static readonly OperatorFunction orOperator = new OrOperator("||", 14);
        private static readonly OperatorFunction andOperator = new AndOperator(13);
        private static readonly OperatorFunction equalOperator = new EqualOperator(9);
        private static readonly OperatorFunction unEqualOperator = new UnEqualOperator("!=", 9);
        private static readonly OperatorFunction greaterOrEqual = new GreaterOrEqualOperator(">=", 8);
        private static readonly OperatorFunction greater = new GreaterThanOperator(8);
        private static readonly OperatorFunction lowerThan = new LowerThanOperator("<", 8);
        private static readonly OperatorFunction of9 = new PlusOperator("+", 6);
        private static readonly OperatorFunction of10 = new MinusOperator("-", 6);
        private static readonly OperatorFunction multiply = new MultiplyOperator("*", 5);
        private static readonly OperatorFunction divide = new DivideOperator(5);
        private static readonly OperatorFunction modulus = new ModulusOperator(5);
        private static readonly OperatorFunction pow = new PowOperator("^", 3);
        private static readonly OperatorFunction not = new NotOperator("!", 3);
        #endregion


        #region Operator Function Base Class
        /// <summary>
        /// Base of the built-in operator behaviours. Subclasses receive the operand nodes
        /// unevaluated and call GetOperandValue for each one they need.
        /// </summary>
        public abstract class OperatorFunction
        {
            public string name = null;
            public int priority = 0;
            public int numparams = 2;

            public OperatorFunction(String n, int p)
            {
                priority = p;
                name = n;
                // Registration in the shared table happens as a side effect of construction, which
                // is how Find sees every operator.
                OperatorNode.operatorFunctions.Add(this);
            }

            public object GetOperandValue(IEvaluationNode node, IEvaluationContext context)
            {
                IEvaluationNode resultNode;
                return node.Eval(context, out resultNode);
            }

            public abstract object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context);
        }
        #endregion

        #region Operator Function Implementations  
        sealed class OrOperator : OperatorFunction
        {
            public OrOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                // Short-circuit: when the left side converts to true, the right side is not
                // evaluated and the result is true.
                if (Convert.ToBoolean(GetOperandValue(left, context), CultureInfo.InvariantCulture))
                    return true;
                return Convert.ToBoolean(GetOperandValue(right, context), CultureInfo.InvariantCulture);
            }
        }

        sealed class AndOperator : OperatorFunction
        {
            public AndOperator(int p)
                : base("&&", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                // Short-circuit: a false left side returns false without evaluating the right
                // side.
                if (!Convert.ToBoolean(GetOperandValue(left, context), CultureInfo.InvariantCulture))
                    return false;
                return Convert.ToBoolean(GetOperandValue(right, context), CultureInfo.InvariantCulture);
            }
        }

        sealed class EqualOperator : OperatorFunction
        {
            public EqualOperator(int p)
                : base("==", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);
                // Equality means a comparison result of zero, so mixed numeric types compare by
                // value after conversion.
                return InternalComparer.Instance.Compare(a, b) == 0;
            }
        }

        sealed class UnEqualOperator : OperatorFunction
        {
            public UnEqualOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);
                return InternalComparer.Instance.Compare(a, b) != 0;
            }
        }

        sealed class GreaterOrEqualOperator : OperatorFunction
        {
            public GreaterOrEqualOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                // >= is the negation of <, so both operands are evaluated through
                // LowerThanOperator.
                return !(bool)lowerThan.Eval(left, right, context);
            }
        }

        sealed class LowerOrEqualOperator : OperatorFunction
        {
            public LowerOrEqualOperator(int p)
                : base("<=", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                // <= is the negation of >.
                return !(bool)greater.Eval(left, right, context);
            }
        }

        sealed class GreaterThanOperator : OperatorFunction
        {
            public GreaterThanOperator(int p)
                : base(">", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);
                return (InternalComparer.Instance.Compare(a, b)>0);
            }
        }

        sealed class LowerThanOperator : OperatorFunction
        {
            public LowerThanOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);
                return (InternalComparer.Instance.Compare(a, b) < 0);
            }
        }

        sealed class PlusOperator : OperatorFunction
        {
            public PlusOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);

                // If either operand is a string, the result is a concatenation, and the other
                // operand is converted to string through the context, which this branch relies on.
                if (a is string)
                {
                    if (b is string)
                    {
                        return (string)a + (string)b;
                    }
                    else
                    {
                        return (string)a + (string)context.ConvertTo(b, a.GetType(), right);
                    }
                }
                if (b is string)
                {
                    if (a is string)
                    {
                        return (string)a + (string)b;
                    }
                    else
                    {
                        return (string)context.ConvertTo(a, b.GetType(), left) + (string)b;
                    }
                }
                // DateTime plus TimeSpan, in either order, gives a DateTime, and two TimeSpans
                // give their sum.
                if (a is DateTime && b is TimeSpan)
                {
                    DateTime aDateTime = (DateTime)a;
                    TimeSpan tsTimeSpan = (TimeSpan)b;
                    return aDateTime.Add(tsTimeSpan);
                }
                if (a is TimeSpan && b is DateTime)
                {
                    TimeSpan tsTimeSpan = (TimeSpan)a;
                    return ((DateTime)b).Add(tsTimeSpan);
                }
                if (a is TimeSpan && b is TimeSpan)
                {
                    TimeSpan tsTimeSpan = (TimeSpan)a;
                    TimeSpan tsTimeSpan2 = (TimeSpan)b;
                    return tsTimeSpan.Add(tsTimeSpan2);
                }
                // Everything else is added as doubles, so 2 + 3 gives the double 5 and true + 1
                // gives 2.
                return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
            }
        }

        sealed class MinusOperator : OperatorFunction
        {
            public MinusOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object a = GetOperandValue(left, context);
                object b = GetOperandValue(right, context);

                // DateTime minus DateTime gives a TimeSpan; TimeSpan minus TimeSpan and DateTime
                // minus TimeSpan are handled next, before the fallback to double subtraction.
                if (a is DateTime && b is DateTime)
                {
                    DateTime aDateTime = (DateTime)a;
                    DateTime bDateTime = (DateTime)b;
                    return aDateTime.Subtract(bDateTime);
                }
                if (a is TimeSpan && b is TimeSpan)
                {
                    TimeSpan tsTimeSpan = (TimeSpan)a;
                    TimeSpan tsTimeSpan2 = (TimeSpan)b;
                    return tsTimeSpan.Subtract(tsTimeSpan2);
                }
                if (a is DateTime && b is TimeSpan)
                {
                    DateTime aDateTime = (DateTime)a;
                    TimeSpan tsTimeSpan = (TimeSpan)b;
                    return aDateTime.Subtract(tsTimeSpan);
                }
                return Convert.ToDouble(a, CultureInfo.InvariantCulture) - Convert.ToDouble(b, CultureInfo.InvariantCulture);
            }
        }

        sealed class MultiplyOperator : OperatorFunction
        {
            public MultiplyOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object b = GetOperandValue(left, context);
                object a = GetOperandValue(right, context);
                return Convert.ToDouble(b, CultureInfo.InvariantCulture) * Convert.ToDouble(a, CultureInfo.InvariantCulture);
            }
        }

        sealed class DivideOperator : OperatorFunction
        {
            public DivideOperator(int p)
                : base("/", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object b = GetOperandValue(left, context);
                object a = GetOperandValue(right, context);
                // Double division does not throw on zero: 1/0 gives positive infinity.
                return Convert.ToDouble(b, CultureInfo.InvariantCulture) / Convert.ToDouble(a, CultureInfo.InvariantCulture);
            }
        }

        sealed class ModulusOperator : OperatorFunction
        {
            public ModulusOperator(int p)
                : base("%", p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object b = GetOperandValue(left, context);
                object a = GetOperandValue(right, context);
                // Both sides are rounded to Int64 first, so 7.9 % 2 becomes 8 % 2 = 0, and a right
                // side of 0 throws DivideByZeroException.
                return Convert.ToInt64(b, CultureInfo.InvariantCulture) % Convert.ToInt64(a, CultureInfo.InvariantCulture);
            }
        }

        sealed class PowOperator : OperatorFunction
        {
            public PowOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                object b = GetOperandValue(left, context);
                object a = GetOperandValue(right, context);
                // Computed with Math.Pow on doubles, so 2^10 gives 1024.
                return Math.Pow(Convert.ToDouble(b, CultureInfo.InvariantCulture), Convert.ToDouble(a, CultureInfo.InvariantCulture));
            }
        }

        sealed class NotOperator : OperatorFunction
        {
            public NotOperator(string n, int p)
                : base(n, p)
            {
            }

            public override object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
            {
                // Only the right operand is read, because the left one is the zero node the parser
                // attaches to unary operators. A boolean is negated, a string gives true when
                // empty, and anything else gives true when it converts to 0.
                object a = GetOperandValue(right, context);
                if (a is bool)
                    return !(bool)a;
                else if (a is string)
                    return ((string)a).Length == 0;
                return (Convert.ToDouble(a, CultureInfo.InvariantCulture) == 0);
            }
        }
        #endregion

        /// <summary>
        /// Shared zero operand for unary operators. IsUnarySet recognizes the unary case by
        /// reference to this exact instance, and MinusOperator then computes -a as 0 - a.
        /// </summary>
        private static readonly NumberNode leftNode = new NumberNode(0);

        /// <summary>
        /// Evaluates a sub-tree made up of operators and returns an object
        /// </summary>
        public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {

            // An operator that lacks an operand, as in "1 +", fails only when it is evaluated.
            if (_left == null || _right == null)
            {
                throw new FormatException("Cannot evaluate operator " + this._function.name + " : an operand has a null value");
            }

            // The node reported for conversions is the operator itself, not its operands.
            resultNode = this;
            return this._function.Eval(this._left, this._right, context);
        }

        /// <summary>
        /// Prints the operator symbol followed by its two operands in parentheses, with null for a
        /// missing operand.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(this._function.name);
            builder.Append("(");
            if (this._left != null)
            {
                builder.Append(this._left.ToString());
            }
            else
            {
                builder.Append("null");
            }
            builder.Append(", ");
            if (this._right != null)
            {
                builder.Append(this._right.ToString());
            }
            else
            {
                builder.Append("null");
            }
            builder.Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// Returns true if the operator is an unary operator. It will change behaviour as opposed to standard operator
        /// Unary minus operator also specifically sets the operand order so '-a' is evaluated as '0 - a'
        /// </summary>
        public bool IsUnary
        {
            get
            {
                return (_function.name == "-" || _function.name == "!");
            }
        }

        /// <summary>
        /// Returns true if the operator is an unary operator and the unary case has been identified while parsing
        /// Unary minus operator also specifically sets the operand order so '-a' is evaluated as '0 - a'
        /// </summary>
        public bool IsUnarySet
        {
            get
            {
                // Compares by reference with leftNode, so only SetUnaryLeft makes this true.
                return IsUnary && _left == leftNode;
            }
        }

        /// <summary>
        /// Sets the operand order so '-a' is evaluated as '0 - a'
        /// Unary minus operator also specifically sets the operand order so '-a' is evaluated as '0 - a'
        /// </summary>
        public void SetUnaryLeft()
        {
            this._left = leftNode;
        }

        #region IEvaluationNode Members

        public Type NodeType
        {
            get
            {
                return typeof(double);
            }
        }

        public bool IsConstant
        {
            get
            {
                // Constant when both sides are; a missing right side counts as constant.
                return _left.IsConstant && (_right == null || _right.IsConstant);
            }
        }

        #endregion
    }
}
