/*
 * Turns integer metadata tokens into runtime type and field handles. Each token is resolved
 * against the first module of the assembly that declares TokenResolver, and that module handle is
 * cached in a static field.
 */
using System;

namespace RuntimeSupport;

internal class TokenResolver
{
    internal static RuntimeTypeHandle GetTypeHandle(int token)
    {
        return Module.GetRuntimeTypeHandleFromMetadataToken(token);
    }

    internal static RuntimeFieldHandle GetFieldHandle(int token)
    {
        return Module.GetRuntimeFieldHandleFromMetadataToken(token);
    }

    internal static ModuleHandle Module = typeof(TokenResolver).Assembly.GetModules()[0].ModuleHandle;

    public TokenResolver()
    {
    }
}
