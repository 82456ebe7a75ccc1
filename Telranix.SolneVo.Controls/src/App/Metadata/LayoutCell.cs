/*
 * Couples a uint flag word with a BoundsData position, size and handle.
 */
using System;

namespace App.Metadata;

internal struct LayoutCell
{
    public uint Flags;

    public BoundsData Bounds;
}
