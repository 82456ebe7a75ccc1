/*
 * Supplies a static Initialize entry point, kept out of inlining, whose body does no work.
 */
using System.Runtime.CompilerServices;

namespace RuntimeSupport;

internal class RuntimeInitializer
{
    private static bool initialized;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    public RuntimeInitializer()
    {
    }
}
