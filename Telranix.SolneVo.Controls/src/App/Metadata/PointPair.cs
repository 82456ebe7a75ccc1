/*
 * Pair of int X and Y coordinates stored as a value.
 */
namespace App.Metadata;

internal struct PointPair
{
    public int X;

    public int Y;
}
