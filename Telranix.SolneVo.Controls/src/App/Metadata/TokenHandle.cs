/*
 * Unsigned id plus a native-sized handle; it has the same shape as ThreadHandleInfo.
 */
namespace App.Metadata;

internal struct TokenHandle
{
    public uint Id;

    public nint Handle;
}
