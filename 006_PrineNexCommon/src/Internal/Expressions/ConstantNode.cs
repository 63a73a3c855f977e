/*
 * Wraps a fixed value that Eval returns unchanged, with the node itself as the result node and
 * reported as constant.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// Evaluation node that represents a constant.
    /// </summary>
    internal class ConstantNode : IEvaluationNode
    {
        private object value;

        public ConstantNode(object v)
        {
           value = v;
        }

        public Type NodeType
        {
           get
           {
              // A null value has no runtime type, so NodeType is null in that case rather than
              // typeof(object).
              return value == null ? null : value.GetType();
           }
        }

        public object Eval(IEvaluationContext ctx , out IEvaluationNode resultNode)
        {
           resultNode = this;
           return value;
        }

        public override string ToString()
        {
           if (value == null)
               return "null";
           return value.ToString();
        }

        public bool IsConstant
        {
           get
           {
              return true;
           }
        }
    }
}
