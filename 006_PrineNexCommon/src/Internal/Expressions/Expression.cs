/*
 * Turns an expression string into a tree of evaluation nodes and evaluates that tree against a
 * context. Parsing is lazy: the first call to Parse, IsConstant or one of the Eval methods runs
 * the tokenizer through NextNode. NextNode builds operand, operator, parenthesis, conditional,
 * format and function nodes, while Parse arranges them on a stack by operator priority and
 * PopStack folds what remains into one root. The root and the parse state stay cached until Value
 * is assigned again. The typed Eval methods call Eval and convert the result through the context,
 * falling back to System.Convert.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.IO;
using System.Globalization;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// Base expression class
    /// </summary>
    internal class Expression
    {
        /// <summary>
        /// Parse outcome: Constant when the root reports itself constant, Variable otherwise, Error
        /// after a parse threw, and NotParsed until Parse runs or after Value changes.
        /// </summary>
        public enum ParseState
        {
            NotParsed,
            Variable,
            Constant,
            Error
        }

        /// <summary>
        /// Together with _root this caches the parse, and both are cleared whenever Value is
        /// assigned.
        /// </summary>
        private ParseState _state = ParseState.NotParsed;
        /// <summary>
        /// Raw expression text; the Value setter turns null into an empty string.
        /// </summary>
        private string _value;

        /// <summary>
        /// Evaluation tree root node
        /// </summary>
        private IEvaluationNode _root;

        /// <summary>
        /// Supplies the parser error messages, looked up by the keys Error_operator,
        /// Error_unknown_token and Error_unclosed.
        /// </summary>
        private static ResourceManager res = new ResourceManager(typeof(Expression));

        /// <summary>
        /// Returns the expression value
        /// </summary>
        /// <returns>Expression value</returns>
        public override string ToString()
        {
            return this.Value;
        }


        #region Static helpers for quote/unquote escape/unescape
        private static bool NeedQuote(string s)
        {
            if (s.Length == 0)
                return true;
            //First char letter only
            char ch = s[0];
            if (ch < 'a' || ch > 'z')
                if (ch < 'A' || ch > 'Z')
                    if (ch != '$')
                        return true;
            //other chars letter or digit
            for (int i = 1; i < s.Length; i++)
            {
                ch = s[i];
                if (ch < 'a' || ch > 'z')
                    if (ch < 'A' || ch > 'Z')
                        if (ch < '0' || ch > '9')
                            return true;
            }
            return false;
        }
        private static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length + 4);
            sb.Append('\"');
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                switch (ch)
                {
                    case '\"':
                    case '\\':
                        sb.Append('\\');
                        break;
                    default:
                        if (ch < ' ')
                            sb.Append('\\');
                        break;
                }
                sb.Append(ch);
            }
            sb.Append('\"');
            return sb.ToString();
        }
        private static string QuoteTerm(string term)
        {
            if (NeedQuote(term))
                return Quote(term);
            return term;
        }
        #endregion

        /// <summary>
        /// Reset the parse to the state of a non-parsed string
        /// </summary>
        private void Reset()
        {
            // Dropping the tree forces the next Parse to rebuild it from the current text.
            this._root = null;
            this._state = ParseState.NotParsed;
        }

        /// <summary>
        /// Empty constructor, no parsing done. Value is empty
        /// </summary>
        public Expression()
            : this("")
        {

        }

        /// <summary>
        /// Creation with a value. Not parsed
        /// </summary>
        /// <param name="v">Value to set</param>
        public Expression(string v)
        {
            this._value = v;
        }

        /// <summary>
        /// Get/Sets the text value to evaluate
        /// </summary>
        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Null becomes an empty string, and Reset discards the cached tree so an old parse
                // is never evaluated against new text.
                this._value = value == null ? "" : value;
                this.Reset();
            }
        }

        /// <summary>
        /// Create the evaluation tree if it hasn't been done yet
        /// </summary>
        public void Parse()
        {
            // Only an unparsed expression is parsed; after an Error the state stays Error and this
            // call does nothing until Value is set again.
            if (_state == ParseState.NotParsed)
            {
                try
                {
                    _root = this.ParseRoot(this._value);

                    // The state is Variable when the root reports it is not constant, as any
                    // operator or parenthesis tree over a VariableNode does, since
                    // VariableNode.IsConstant is always false.
                    _state = _root == null || _root.IsConstant ? ParseState.Constant : ParseState.Variable;

                }
                catch (Exception)
                {
                    // The failed tree is discarded and the state recorded before the exception
                    // reaches the caller, so later Eval calls fail at once without parsing again.
                    _root = null;
                    _state = ParseState.Error;
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the parsing state
        /// </summary>
        public ParseState State
        {
            get
            {
                return this._state;
            }
        }

        /// <summary>
        /// Returns True if the expression is constant
        /// </summary>
        public bool IsConstant
        {
            get
            {
                // Reading this property can trigger parsing and so can throw the parser's
                // FormatException; in the Error state it returns false.
                Parse();
                return _state == ParseState.Constant;
            }
        }

        /// <summary>
        /// Two expressions are equal if they have the same value
        /// Does not address the identical syntax case such as :
        ///    Exp1 = "1+2"   and Exp2 = "3"
        /// </summary>
        public override bool Equals
            (object o)
        {
            // Compares the raw text only, case-sensitively, so "1+2" and "1 + 2" count as
            // different expressions.
            if (o == null || !(o is Expression)) return false;
            return ((Expression)o)._value == _value;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because both use only the text.
            return _value.GetHashCode();
        }

        #region Entry point for expression evaluation engines


        /// <summary>
        /// Evaluates the full expression and returns an object
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Evaluation Result</returns>
        public virtual object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            // An earlier parse failure is reported here without a retry, since Parse would not run
            // again in the Error state.
            if (_state == ParseState.Error)
            {
                throw new FormatException("Cannot evaluate : Parsing failed");
            }

            this.Parse();

            // Preset to the root in case the root is null; the root's Eval then replaces it with
            // the node that produced the value, which the typed Eval methods hand to the context's
            // conversion.
            resultNode = _root;
            return _root != null ? _root.Eval(context, out resultNode) : "";
        }

        /// <summary>
        /// Evaluates the expression as a double
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Evaluation Result as a double</returns>
        public double EvalDouble(IEvaluationContext context)
        {
            IEvaluationNode node;
            object result = this.Eval(context, out node);
            if (result is Double)
            {
                return (double)result;
            }
            else if (result == null)
            {
                // A null result, for instance from the null keyword, reads as 0.
                return 0;
            }
            else
            {
                object convertedResult = context != null ? context.ConvertTo(result, typeof(Double), node) : null;
                return convertedResult == null ? Convert.ToDouble(result) : (double)convertedResult;
            }
        }

        /// <summary>
        /// Evaluates the expression as an integer
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Evaluation Result as an int</returns>
        public int EvalInteger(IEvaluationContext context)
        {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            return (int)this.EvalDouble(context);
        }

        /// <summary>
        /// Evaluates the expression as a string
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Evaluation Result as a string</returns>
        public string EvalString(IEvaluationContext context)
        {
            IEvaluationNode node;
            object result = this.Eval(context, out node);
            if (result is String)
                return (string)result;
            else if (result == null)
                return string.Empty;
            else
            {
                object convertedResult = context != null ? context.ConvertTo(result, typeof(string), node) : null;
                // Without a usable conversion the value's own ToString is used, so the double
                // produced by "2+3" yields "5".
                return (convertedResult == null) ? result.ToString() : (string)convertedResult;
            }
        }

        /// <summary>
        /// Evaluates the expression as a bool
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Evaluation Result as a boolean</returns>
        public bool EvalBoolean(IEvaluationContext context)
        {
            IEvaluationNode node;
            object result = this.Eval(context, out node);
            if (result is bool)
            {
                return (bool)result;
            }
            else if (result == null)
            {
                // A null result is false.
                return false;
            }
            else
            {
                object convertedResult = context != null ? context.ConvertTo(result, typeof(bool), node) : null;
                // Convert.ToBoolean treats any nonzero number as true and accepts the text true or
                // false in any letter case.
                return convertedResult == null ? Convert.ToBoolean(result) : (bool)convertedResult;
            }
        }
        #endregion

        #region Parsing implementation
        /// <summary>
        /// Create the parsing tokenizer. If you need to change the parsing logics within the expression class, implement
        /// a specific Tokenizer.
        /// </summary>
        /// <param name="reader">Text String reader</param>
        /// <returns>A tokenizer</returns>
        protected virtual StreamTokenizer CreateTokenizer(TextReader reader)
        {
            // The tokenizer splits the text into words, numbers, quoted strings and
            // single-character tokens, and NextNode switches on their values.
            StreamTokenizer tokens = new StreamTokenizer(reader);

            // Text between double quotes becomes a string literal and text between # signs a date
            // or time literal; ParseTerm tells them apart by ttype.
            tokens.QuoteChar('\"');
            tokens.QuoteChar('#');

            // Characters to be recognized as words
            tokens.OrdinaryChar('$');
            tokens.OrdinaryChar('/');
            tokens.OrdinaryChar('_');
            // With these word characters, a name such as $total or row.Name reaches ParseTerm as a
            // single term.
            tokens.WordChars('.', '.');
            tokens.WordChars('_', '_');
            tokens.WordChars('$', '$');
            tokens.WordChars('[', '[');
            tokens.WordChars(']', ']');

            tokens.ParseNumbers();
            // '-' is made ordinary after ParseNumbers so that "5-3" yields the tokens 5, '-' and
            // 3, and Parse decides between subtraction and unary minus.
            tokens.OrdinaryChar('-');
            return tokens;
        }

        private IEvaluationNode ParseRoot(string value)
        {
            TextReader reader = new StringReader(value);
            StreamTokenizer tokens = CreateTokenizer(reader);

            try
            {
                IEvaluationNode result = Parse(tokens);
                reader.Close();
                return result;
            }
            catch (Exception)
            {
                reader.Close();
                throw;
            }
        }

        /// <summary>
        /// Folds what is left on the stack into one node: the top element becomes the right operand
        /// of the element below it, that result the right operand of the next one, and so on, and
        /// every element below the top must be an operator. For "1+2*3" the stack holds +, * and 3,
        /// because 1 and 2 already sit as left operands, and the fold gives +(1, *(2, 3)).
        /// </summary>
        private IEvaluationNode PopStack(ExpressionStack stack)
        {
            if (stack.Empty())
            {
                // An empty stack, as from an empty string or "()", gives an empty-string constant.
                return new ConstantNode("");
            }

            IEvaluationNode node = stack.Pop();
            while (stack.top() != null)
            {
                IEvaluationNode top = stack.top();
                if (!(top is OperatorNode))
                {
                    // Two operands with no operator between them, such as "1 2", end up adjacent
                    // here and are rejected.
                    throw new FormatException(res.GetString("Error_operator") + top.ToString());
                }
                ((OperatorNode)top).SetRight(node);
                node = stack.Pop();
            }
            if (node == null)
            {
                node = new ConstantNode("");
            }
            return node;
        }

        /// <summary>
        /// Reads nodes until NextNode returns null at a closing delimiter or at the end, so a
        /// nested call stops at ')', ',', ':' or '}' and leaves that delimiter in st.ttype for its
        /// caller. Operands and operators share one stack. A lower Priority number binds tighter,
        /// and each binary operator takes its left operand from the stack as soon as it is read.
        /// </summary>
        private IEvaluationNode Parse(StreamTokenizer st)
        {
            ExpressionStack operators = new ExpressionStack();

            IEvaluationNode node, prevNode = null;

            while ((node = NextNode(st)) != null)
            {
                // A ConditionNode arrives with both branches already parsed, so everything read
                // before the '?' is folded into its condition; in "a>1 ? 2 : 3" the condition
                // becomes >(a, 1).
                if (node is ConditionNode)
                {
                    ((ConditionNode)node).SetCondition(PopStack(operators));
                }
                else
                {
                    // An operator at the start, or right after another operator, can only be
                    // unary.
                    if (node is OperatorNode && (prevNode == null || prevNode is OperatorNode))
                    {
                        OperatorNode O = (OperatorNode)node;

                        // '-' and '!' receive the shared zero node as their left operand, which
                        // also drops their Priority to 1.
                        if (O.IsUnary)
                        {
                            // Set operator node in unary mode
                            O.SetUnaryLeft();
                            // In "2*-3" the '-' is hung under '*' as its right side and is not
                            // pushed, and prevNode stays '*'. When PopStack later hands 3 to '*',
                            // SetRight passes it down to '-', giving *(2, -(0, 3)).
                            if (prevNode != null)
                            {
                                ((OperatorNode)prevNode).SetRight(node);
                                continue;
                            }
                        }
                        else
                        {
                            // Other operators cannot start an expression or follow another
                            // operator, so "*2" and "1 * / 2" fail here.
                            throw new FormatException("error: consecutive operators " + O.ToString());
                        }
                    }
                    else if (node is OperatorNode)
                    {
                        OperatorNode cur = (OperatorNode)node;

                        // When the pending operator binds at least as tightly, such as '*' (5)
                        // before '+' (6) in "2*3+1", the operand on top of the stack completes
                        // that operator's right side, and the operator itself becomes the new
                        // operator's left, giving +(*(2, 3), 1).
                        OperatorNode nextOp = operators.TopOp();
                        if (nextOp != null && nextOp.Priority <= cur.Priority)
                        {
                            nextOp.SetRight(operators.Pop());
                        }
                        // Takes the element now on top as the left operand. That is the completed
                        // earlier operator, or the plain operand when the earlier operator binds
                        // more loosely, as '+' does before '*' in "1+2*3", and the earlier
                        // operator then waits on the stack for PopStack.
                        cur.SetLeft(operators.Pop());
                    }
                }

                operators.Push(node);
                prevNode = node;
            }
            return PopStack(operators);
        }

        /// <summary>
        /// Maps one token to a node. ')', ',', ':', '}' and the end of input return null so the
        /// calling Parse loop stops, while '(', '?' and '{' recurse into Parse for their contents.
        /// </summary>
        private IEvaluationNode NextNode(StreamTokenizer st)
        {
            int tkn = st.NextToken();
            switch (tkn)
            {
                case StreamTokenizer.TT_EOF:
                    return null;
                case StreamTokenizer.TT_WORD:
                case '"':
                case '#':
                case '\'':
                    return ParseTerm(st);
                case '(':
                    // The inner Parse runs until a closing delimiter, normally the ')', ends it.
                    return new Parenthesis(Parse(st));
                case ')':
                    return null;
                case ',':
                    return null;
                case ':':
                    return null;
                case StreamTokenizer.TT_NUMBER:
                    return new NumberNode(st.nval);
                case '?':
                    // The true branch must be stopped by the ':' itself; the false branch then
                    // runs to the next closing delimiter or to the end.
                    IEvaluationNode ifTrue = Parse(st);
                    if (st.ttype != ':') throw new FormatException("Error: operator ? expects a :");
                    IEvaluationNode ifFalse = Parse(st);
                    // The delimiter that ended the false branch also ends the enclosing scope.
                    if (st.ttype != StreamTokenizer.TT_EOF) st.PushBack();
                    ConditionNode condition = new ConditionNode();
                    condition.SetTrue(ifTrue);
                    condition.SetFalse(ifFalse);
                    return condition;
                case '{':
                    // {x} formats x with no format. In {x:0.00} the inner Parse stops at ':' and
                    // ReadUntil takes the raw text before '}' as the format, here 0.00.
                    IEvaluationNode node = Parse(st);
                    string format = null;
                    if (st.ttype == ':')
                    {
                        // formatting
                        st.ReadUntil('}');
                        format = st.sval;
                    }
                    return new StringFormatNode(node, format);
                case '}':
                    return null;
                default:

                    // Any other single character is treated as an operator symbol.
                    return ParseOperator(st, tkn);

            }
        }

        /// <summary>
        /// Two-character operators are recognized by peeking one token: '&lt;', '=', '&gt;' and '!'
        /// may take a following '=', and '&amp;' or '|' may be doubled; otherwise the peeked token
        /// is pushed back. A lone '=', '&amp;' or '|' has no registered function and fails, so
        /// equality must be written ==.
        /// </summary>
        private OperatorNode ParseOperator(StreamTokenizer st, int token)
        {
            string sOp = "" + (char)token;

            switch (token)
            {
                case '<':
                case '=':
                case '>':
                case '!':
                    if (st.NextToken() == '=')
                    {
                        sOp = ((char)token).ToString() + "=";
                    }
                    else
                    {
                        st.PushBack();
                    }
                    break;
                case '&':
                    if (st.NextToken() == '&')
                    {
                        sOp = ((char)token).ToString() + "&";
                    }
                    else
                    {
                        st.PushBack();
                    }
                    break;
                case '|':
                    if (st.NextToken() == '|')
                    {
                        sOp = "" + (char)token + "|";
                    }
                    else
                    {
                        st.PushBack();
                    }
                    break;
            }

            OperatorNode.OperatorFunction func = OperatorNode.Find(String.Intern(sOp));

            if (func == null)
            {
                throw new FormatException(res.GetString("Error_unknown_token") + "'" + (char)token + "' " + sOp);
            }
            return new OperatorNode(func);
        }

        /// <summary>
        /// Maps the reserved words pi, true, false and null, in any letter case, to constants.
        /// Returning null tells ParseTerm to create a VariableNode instead, and overrides can add
        /// more names.
        /// </summary>
        protected virtual IEvaluationNode ResolveNode(string str)
        {
            if (str.ToLower().Equals("pi"))
            {
                return new ConstantNode(Math.PI);
            }

            if (str.ToLower().Equals("true"))
            {
                return new ConstantNode(true);
            }

            if (str.ToLower().Equals("false"))
            {
                return new ConstantNode(false);
            }

            if (str.ToLower().Equals("null"))
            {
                return new ConstantNode(null);
            }

            return null;
        }

        /// <summary>
        /// Uses the registered function when Function.Find knows the name; otherwise it builds a
        /// FunctionNode that carries only the name.
        /// </summary>
        protected virtual FunctionNode ResolveFunction(string function, ICollection<IEvaluationNode> args)
        {
            // Find function: Functions & Aggregate functions, fail otherwise
            Function fun = Function.Find(function);
            if (fun == null)
            {
                return new FunctionNode(function, args);
            }
            else
            {
                return new FunctionNode(fun, args);
            }
        }

        /// <summary>
        /// Parses one function argument. Returns null when the argument is empty.
        /// </summary>
        private IEvaluationNode ParseArgument(StreamTokenizer st)
        {
            // An immediate ')' or ',' means an empty argument and is consumed. Otherwise the token
            // is pushed back, and Parse reads until the ',' or ')' that ends the argument, leaving
            // that delimiter in st.ttype.
            int t = st.NextToken();
            if (t == ')' || t == ',')
            {
                return null;
            }
            st.PushBack();
            return Parse(st);
        }

        /// <summary>
        /// Called with a word or quoted token as the current token. Quoted text becomes a string
        /// constant and #...# a date or time. A word followed by '(' becomes a function call, and
        /// any other word becomes a reserved constant or a variable.
        /// </summary>
        private IEvaluationNode ParseTerm(StreamTokenizer st)
        {
            string sValue = st.sval;
            sValue = String.Intern(sValue);

            // Case ',', '\"': just a string
            if (st.ttype == '\'' || st.ttype == '\"')
            {
                return new ConstantNode(sValue);
            }

            // #01/01/2003# is just a means of having date/time constants without
            // casting and have a culture-independent representation
            // We will treat date constants as datatime or timespan
            if (st.ttype == '#')
            {
                try
                {
                    // The invariant culture reads #01/02/2003# as January 2 whatever the machine's
                    // culture; TimeSpan.Parse is tried only when that fails.
                    return new ConstantNode(Convert.ToDateTime(sValue, CultureInfo.InvariantCulture));
                }
                catch (System.FormatException)
                {
                    try
                    {
                        return new ConstantNode(TimeSpan.Parse(sValue));
                    }
                    catch (System.FormatException)
                    {
                        throw new System.FormatException("Cannot convert #" + sValue + "# to a DateTime or TimeSpan");
                    }
                }
            }

            // Peeking the next token decides between a call and a plain name, and the peeked token
            // is pushed back below when it is not '('.
            if (st.NextToken() == '(')
            {
                // We are in the case of a function or an aggregate function
                List<IEvaluationNode> arguments = new List<IEvaluationNode>();

                // In "max(a, b)" the first argument a stops at ',', and the loop below reads b up
                // to ')'. "f()" yields an empty list because empty arguments are dropped.
                IEvaluationNode arg = ParseArgument(st);
                if (arg != null)
                {
                    arguments.Add(arg);
                }
                // An argument that ran to the end without ')' or ',', as in "f(1", is reported as
                // unclosed.
                if (st.ttype != ')' && st.ttype != ',')
                {
                    throw new FormatException(res.GetString("Error_unclosed") + sValue);
                }

                while (st.ttype == ',')
                {
                    arg = ParseArgument(st);
                    if (arg != null)
                    {
                        arguments.Add(arg);
                    }
                    if (st.ttype != ')' && st.ttype != ',')
                    {
                        throw new FormatException(res.GetString("Error_unclosed") + sValue);
                    }
                }
                return ResolveFunction(sValue, arguments);
            }
            st.PushBack();

            IEvaluationNode result = ResolveNode(sValue);
            if (result == null)
            {
                VariableNode var = new VariableNode(sValue);
                return var;
            }

            return result;

        }
        #endregion

    }
}
