using System;

namespace Telranix.SolneVo.Core;

/// <summary>
/// Argument checks.
/// </summary>
public static class Guard
{
    public static void CheckForNull(object value, string parameterName)
    {
        // Only null is rejected; empty strings and default values pass.
        if (value == null)
            throw new ArgumentNullException(parameterName);
    }
}
