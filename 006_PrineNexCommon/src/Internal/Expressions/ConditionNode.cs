/*
 * Evaluates a ternary choice: the condition subtree is evaluated first, its value is read as a
 * boolean, and only the matching branch is then evaluated and returned. All three subtrees are
 * supplied through the setters after construction, and they must be set before Eval or ToString is
 * used.
 */
namespace PrineNex.Common.Internal.Expressions
{
    using System;

    internal class ConditionNode : IEvaluationNode
    {
        private IEvaluationNode condition;
        private IEvaluationNode ifFalse;
        private IEvaluationNode ifTrue;

        public ConditionNode()
        {
        }

        public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            // The resultNode filled in here is overwritten by the chosen branch, so callers get
            // the branch's result node.
            object conditionValue = this.condition.Eval(context, out resultNode);
            bool isTrue;
            try
            {
                // Null counts as false, and a number is true when it is nonzero. A string that
                // Convert.ToBoolean cannot read, such as "yes", raises FormatException, which also
                // counts as false.
                isTrue = (conditionValue != null) && Convert.ToBoolean(conditionValue);
            }
            catch (FormatException)
            {
                isTrue = false;
            }
            if (isTrue)
            {
                return this.ifTrue.Eval(context, out resultNode);
            }
            return this.ifFalse.Eval(context, out resultNode);
        }

        public void SetCondition(IEvaluationNode n)
        {
            this.condition = n;
        }

        public void SetFalse(IEvaluationNode n)
        {
            this.ifFalse = n;
        }

        public void SetTrue(IEvaluationNode n)
        {
            this.ifTrue = n;
        }

        public override string ToString()
        {
            if (this.condition != null)
            {
                return this.condition.ToString() + "?" + this.ifTrue.ToString() + ":" + this.ifFalse.ToString();
            }
            return "null";
        }

        public bool IsConstant
        {
            get
            {
                return false;
            }
        }

        public Type NodeType
        {
            get
            {
                return this.ifTrue.GetType();
            }
        }
    }
}
