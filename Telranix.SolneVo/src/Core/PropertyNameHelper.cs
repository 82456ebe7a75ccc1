using System;
using System.Linq.Expressions;

namespace Telranix.SolneVo.Core;

/// <summary>
/// Name of the property a lambda reads, e.g. GetPropertyName((View v) => v.Title) gives "Title",
/// so listeners can be attached without string literals.
/// </summary>
public static class PropertyNameHelper
{
    public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> expression)
    {
        Expression body = expression.Body;
        // A value-type property read as object comes wrapped in a conversion.
        if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            body = unary.Operand;
        if (body is MemberExpression member)
            return member.Member.Name;
        throw new ArgumentException("The expression does not read a property.", nameof(expression));
    }
}
