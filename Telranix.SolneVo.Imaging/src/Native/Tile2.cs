namespace Telranix.SolneVo.Imaging;

/// <summary>
/// A tile of a single-level tiled image, by column and row.
/// </summary>
public class Tile2
{
    public Tile2(int column, int row)
    {
        Column = column;
        Row = row;
    }

    public int Column { get; private set; }

    public int Row { get; private set; }

    public override string ToString()
    {
        return Row + "_" + Column;
    }
}
