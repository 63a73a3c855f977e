/*
 * Node evaluated against an IEvaluationContext; Eval also hands back a result node.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
	internal interface IEvaluationNode
	{
		Type NodeType
		{
			get;
		}
		object Eval(IEvaluationContext context, out IEvaluationNode resultNode);
		bool IsConstant
		{
			get;
		}
	}
}
