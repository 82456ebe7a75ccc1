namespace Telranix.SolneVo.Imaging;

/// <summary>
/// A tile of a multi-scale image: its pyramid level, column and row, and its absolute index in
/// the pyramid (-1 when it was created without one).
/// </summary>
public class Tile
{
    public Tile(int level, int column, int row, int index = -1)
    {
        Level = level;
        Row = row;
        Column = column;
        Index = index;
    }

    public int Level { get; private set; }

    public int Column { get; private set; }

    public int Row { get; private set; }

    public int Index { get; private set; }

    public override string ToString()
    {
        return Level + "_" + Row + "_" + Column;
    }
}
