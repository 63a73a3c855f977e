/*
 * Names a variable whose value is looked up in the evaluation context each time the node is
 * evaluated.
 */
using System;
using System.Security;

namespace PrineNex.Common.Internal.Expressions
{
    /// <summary>
    /// A Variable value, can be set/get
    /// </summary>
    internal class VariableNode : IEvaluationNode
    {
        private string _name;

        public VariableNode(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Returns the variable name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Evalutes the variable
        /// </summary>
        /// <param name="context">Binding context</param>
        /// <returns>Variable's value</returns>
        public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            resultNode = this;
            object value;
            // The lookup is repeated on every evaluation. A missing context or an unknown name
            // ends in a FormatException rather than a null value.
            if (context != null && context.GetVariableValue(Name, out value))
            {
                return value;
            }
            else
            {
                throw new FormatException("The variable '" + Name + "' cannot be bound !");
            }
        }

        #region IEvaluationNode Members

        public Type NodeType
        {
            get
            {
                return typeof(string);

            }
        }
        public override string ToString()
        {
            // Printed as v[name] so that variables stand out in tree dumps.
            return "v[" + this.Name + "]";
        }

        public bool IsConstant
        {
            get
            {
                // Always false, which makes any operator or parenthesis tree holding a variable
                // report itself as not constant.
                return false;
            }
        }
        #endregion
    }
}
