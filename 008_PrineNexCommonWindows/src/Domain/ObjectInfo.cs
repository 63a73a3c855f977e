using System;
using System.Linq.Expressions;
using System.Reflection;

namespace PrineNex.Common.Reflection
{
    /// <summary>
    /// Reflection helpers for property expressions such as k => k.Name.
    /// </summary>
    public static class ObjectInfo
    {
        /// <summary>
        /// The property the expression reads; value-type properties come wrapped in a conversion to
        /// object, which is looked through. Null when the body is not a property access.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T>(Expression<Func<T, object>> propertyExpression)
        {
            Expression body = propertyExpression.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null && conversion.NodeType == ExpressionType.Convert)
            {
                body = conversion.Operand;
            }

            var member = body as MemberExpression;
            return member != null ? member.Member as PropertyInfo : null;
        }
    }
}
