/*
 * Wraps a sub-expression parsed between parentheses and passes evaluation, type and constancy
 * straight through to the inner node.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// Parenthesis support, just evaluates the sub-tree
    /// </summary>
    internal class Parenthesis : IEvaluationNode
    {
        internal IEvaluationNode node;

        public Parenthesis(IEvaluationNode n)
        {
            node = n;
        }

        #region IEvaluationNode Members

        public Type NodeType
        {
            get
            {
                return node.NodeType;
            }
        }

        public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            // Evaluation is delegated unchanged, so the producing node reported is the inner one.
            return node.Eval(context, out resultNode);
        }

        public override string ToString()
        {
            // Puts brackets around the inner node's own text.
            return "(" + node.ToString() + ")";
        }

        public bool IsConstant
        {
            get
            {
                return node.IsConstant;
            }
        }
        #endregion
    }
}
