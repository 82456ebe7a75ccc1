/*
 * Input record holding a KeyState kind, three unsigned 16-bit values and a MouseData state.
 */
using System.Configuration.Internal;

namespace App.Metadata;

internal struct InputEventInfo
{
    internal KeyState Kind;

    internal ushort X;

    internal ushort Y;

    internal ushort Delta;

    internal MouseData State;
}
