/*
 * Keeps parse-time nodes in a list used as a stack, with the end of the list as the top. Pop
 * raises FormatException on an empty stack, so a malformed expression surfaces as a parse error.
 */
namespace PrineNex.Common.Internal.Expressions
{
    using System;
    using System.Collections.Generic;

    internal class ExpressionStack
    {
        private List<IEvaluationNode> l = new List<IEvaluationNode>();

        public bool Empty()
        {
            return (this.l.Count == 0);
        }

        public IEvaluationNode Pop()
        {
            // top returns null on an empty stack, so reading it before the emptiness check is
            // harmless.
            IEvaluationNode node = this.top();
            if (this.Empty())
            {
                throw new FormatException("parse error: empty stack");
            }
            this.l.RemoveAt(this.l.Count - 1);
            return node;
        }

        public void Push(IEvaluationNode n)
        {
            this.l.Add(n);
        }

        public OperatorNode TopOp()
        {
            // Scans from the top downward past operand nodes and returns the nearest OperatorNode
            // without removing it, or null if there is none.
            for (int i = this.l.Count - 1; i >= 0; i--)
            {
                IEvaluationNode node = this.l[i];
                if (node is OperatorNode)
                {
                    return (OperatorNode) node;
                }
            }
            return null;
        }

        public IEvaluationNode top()
        {
            if (!this.Empty())
            {
                return this.l[this.l.Count - 1];
            }
            return null;
        }
    }
}
