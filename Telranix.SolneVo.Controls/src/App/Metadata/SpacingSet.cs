/*
 * Five OffsetPair values: one for each side plus a gap.
 */
namespace App.Metadata;

internal struct SpacingSet
{
    public OffsetPair Top;

    public OffsetPair Right;

    public OffsetPair Bottom;

    public OffsetPair Left;

    public OffsetPair Gap;
}
