/*
 * Calls either a built-in function or one resolved by the evaluation context, passing the values
 * of its argument subtrees. A node built with a Function calls it directly. A node built with only
 * a name asks the context through GetFunctionValue on every evaluation, and fails with
 * FormatException if the context declines.
 */
namespace PrineNex.Common.Internal.Expressions
{
    using System;
    using System.Collections.Generic;

    internal class FunctionNode : IEvaluationNode
    {
        private ICollection<IEvaluationNode> _args;
        private Function _function;
        private string _name;

        public FunctionNode(Function function, ICollection<IEvaluationNode> args)
        {
            this._function = function;
            this._args = args;
        }

        public FunctionNode(string function, ICollection<IEvaluationNode> args)
        {
            this._name = function;
            this._args = args;
        }

        public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            resultNode = this;
            IEvaluationNode node;
            // Every argument is evaluated in the collection's order before the function runs, and
            // the arguments' own result nodes are discarded.
            object[] args = new object[this._args.Count];
            int index = 0;
            foreach (IEvaluationNode argNode in this._args)
            {
                args[index++] = argNode.Eval(context, out node);
            }
            if (this._function != null)
            {
                return this._function.Eval(args);
            }
            object result = null;
            // DefaultEvaluationContext.GetFunctionValue always returns false, so with that context
            // a name-only node always throws here.
            if (((this._name == null) || (this._name.Length == 0)) || ((context == null) || !context.GetFunctionValue(this._name, args, out result)))
            {
                throw new FormatException("The function '" + this._name + "' cannot be bound !");
            }
            return result;
        }

        public override string ToString()
        {
            // Name-only nodes print their unbound name.
            return (((this._function != null) ? this._function.GetName() : this._name) + "(" + string.Join(", ", this._args) + ")");
        }

        public bool IsConstant
        {
            get
            {
                // Names are registered in uppercase, so the comparison ignores case to match
                // the "RANDOM" function.
                if ((this._function != null) && string.Equals(this._function.GetName(), "random", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                // Apart from RANDOM, the node is constant only when every argument is. With no
                // arguments this yields true, and a name-only node is judged by its arguments
                // alone.
                foreach (IEvaluationNode node in this._args)
                {
                    if (!node.IsConstant)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Type NodeType
        {
            get
            {
                // Reads the bound Function's declared type, so this needs a node built with a
                // Function.
                return this._function.GetNodeType();
            }
        }
    }
}
