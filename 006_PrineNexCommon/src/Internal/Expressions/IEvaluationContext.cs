/*
 * Host side of expression evaluation: supplies format providers, variable and function values, and
 * type conversion for nodes.
 */
using System;

namespace PrineNex.Common.Internal.Expressions
{
	internal interface IEvaluationContext
	{
		IFormatProvider GetFormatProvider(object value);
		bool GetVariableValue(string variable, out object value);
		object ConvertTo(object value, Type type, IEvaluationNode node);
		bool GetFunctionValue(string function, object[] args, out object value);
	}
}
