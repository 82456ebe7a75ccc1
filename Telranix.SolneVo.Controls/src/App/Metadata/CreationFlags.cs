/*
 * Unsigned 32-bit flag set used as ProcessInfo's Creation field; None, zero, is its only member.
 */
using System;

namespace App.Metadata;

[Flags]
internal enum CreationFlags : uint
{
    None = 0u,
}
