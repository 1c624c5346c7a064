/*
 * Finds the first parameter of the action method that carries TAttribute and returns its bound
 * argument converted to T. Missing or null arguments raise ArgumentException, and failed
 * conversions raise InvalidCastException. A method without the attribute raises
 * InvalidOperationException.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

public static class ParametersHelper
{
    public static T FetchParameter<T, TAttribute>(ActionExecutingContext context,
        MethodInfo methodInfo) where TAttribute : Attribute
    {
        foreach (var parameterInfo in methodInfo.GetParameters())
        {
            if (parameterInfo.GetCustomAttribute(typeof(TAttribute)) is not null && parameterInfo.Name is not null)
            {
                // A parameter absent from ActionArguments and one bound to null are both treated
                // as not provided.
                if (!context.ActionArguments.TryGetValue(parameterInfo.Name, out var value) || value == null)
                {
                    throw new ArgumentException(
                        $"Parameter '{parameterInfo.Name}' is required but not provided in method '{methodInfo.Name}'.",
                        parameterInfo.Name);
                }

                if (value is T typedValue)
                {
                    return typedValue;
                }

                try
                {
                    var targetType = typeof(T);
                    var underlyingType = Nullable.GetUnderlyingType(targetType);

                    // For a nullable T, the value is converted to the underlying type and then
                    // wrapped, because Convert.ChangeType rejects Nullable target types. For
                    // example, a long 5 requested as int? becomes 5.
                    if (underlyingType != null)
                    {
                        var convertedValue = Convert.ChangeType(value, underlyingType);
                        return (T)Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(underlyingType), convertedValue);
                    }

                    // For example, the string "12" requested as int yields 12, while "abc" ends in
                    // the InvalidCastException below.
                    return (T)Convert.ChangeType(value, targetType);
                }
                catch (Exception)
                {
                    throw new InvalidCastException(
                        $"Cannot convert parameter '{parameterInfo.Name}' value to type '{typeof(T).Name}' in method '{methodInfo.Name}'.");
                }
            }
        }
        throw new InvalidOperationException($"Expected attribute '{typeof(TAttribute).Name}' not found in method '{methodInfo.Name}'.");
    }
}
