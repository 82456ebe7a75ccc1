/*
 * Pairs an unsigned tag with a signed int extent.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct SizeInfo
{
    public uint Tag;

    public int Extent;
}
