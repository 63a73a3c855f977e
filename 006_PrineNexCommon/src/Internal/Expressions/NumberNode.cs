/*
 * Holds a numeric literal as a double; Eval returns it boxed, with the node itself as the result
 * node.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// Eval node that represents a numeric constant.
    /// </summary>
    internal class NumberNode : IEvaluationNode
    {
        private double value;

        public NumberNode(double v)
        {
           value = v;
        }

        public Type NodeType
        {
           get
           {
              return typeof( double );
           }
        }
		
        public object Eval(IEvaluationContext ctx , out IEvaluationNode resultNode)
        {
           resultNode = this;
           return value;
        }

        public override string ToString()
        {
           // Formats with the current culture, so 2.5 prints as "2,5" under a culture that uses a
           // comma as the decimal separator.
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
