/*
 * Evaluates an inner node and formats its result with a composite format built from the text after
 * ':' in a {expr:format} block.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// A node which contains a value to be formatted
    /// </summary>
    internal class StringFormatNode : IEvaluationNode
    {
        private IEvaluationNode _node;
        private string _format;

        public StringFormatNode(IEvaluationNode node, string format)
        {
            this._node = node;
            // A format such as 0.00 becomes "{0:0.00}", and a missing format gives "{0}".
            this._format = String.IsNullOrEmpty(format) ? "{0}" : "{0:" + format + "}";
        }

        #region IEvaluationNode Members

        public Type NodeType
        {
            get
            {
                return typeof(string);
            }
        }

        public object Eval(IEvaluationContext ctx, out IEvaluationNode resultNode)
        {
            object res = _node.Eval(ctx, out resultNode);
            // The context picks the format provider from the value, so a context is required here.
            return String.Format(ctx.GetFormatProvider(res), _format, res);
        }

        /// <summary>
        /// Returns the format string
        /// </summary>
        public override string ToString()
        {
            try
            {
                // A malformed format yields an empty string here rather than an exception.
                return String.Format(_format, _node.ToString());
            }
            catch (System.FormatException)
            {
                return "";
            }
        }

        public bool IsConstant
        {
            get
            {
                return _node.IsConstant;
            }
        }

        #endregion
    }
}
