/*
 * Two ints, horizontal and vertical; SpacingSet holds five of these.
 */
namespace App.Metadata;

internal struct OffsetPair
{
    public int Horizontal;
    
    public int Vertical;
}
