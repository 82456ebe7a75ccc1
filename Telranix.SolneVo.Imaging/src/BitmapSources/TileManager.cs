using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

/// <summary>
/// This class lets you manage (compute) the tiles from a source image.
/// It will compute a LOD pyramid (from very small low resolution to full resolution)
/// with all possible depths (level index) and tiles (x and y).
/// </summary>
public class TileManager
{
    /// <summary>
    /// Holds the pixel sizes of each level of the pyramid, from the smallest to the largest.
    /// </summary>
    private readonly List<Int32Size> _levelSizes;

    /// <summary>
    /// Holds the absolute index of the first tile of each level of the pyramid
    /// </summary>
    private readonly List<int> _levelTileOffset;

    /// <summary>
    /// Holds the Row count at each level
    /// </summary>
    private readonly List<int> _levelRowsCount;

    /// <summary>
    /// Holds the Column count of each level
    /// </summary>
    private readonly List<int> _levelColumnsCount;

    /// <summary>
    /// Holds the zoom factor for each level
    /// </summary>
    private readonly List<double> _levelScales;

    /// <summary>
    /// Holds the total count of all tiles in all levels
    /// </summary>
    private int _tileCount;

    /// <summary>
    /// Gets the horizontal overlap of tiles, expressed in pixels.
    /// </summary>
    public int TileOverlapX { get; private set; }

    /// <summary>
    /// Gets the vertical overlap of tiles, expressed in pixels.
    /// </summary>
    public int TileOverlapY { get; private set; }

    /// <summary>
    /// Gets the width of the source image, expressed in pixels.
    /// </summary>
    public int Width { get; private set; }

    /// <summary>
    /// Gets the height of the source image, expressed in pixels.
    /// </summary>
    public int Height { get; private set; }

    /// <summary>
    /// Gets the maximum width of a tile, expressed in pixels.
    /// </summary>
    public int TileWidth { get; private set; }

    /// <summary>
    /// Gets the maximum height of a tile, expressed in pixels.
    /// </summary>
    public int TileHeight { get; private set; }

    /// <summary>
    /// Gets the maximum level (log2 of max pixel dimension).
    /// </summary>
    public int MaxLevel { get; private set; }

    /// <summary>
    /// Gets the number of levels in this pyramid.<br />
    /// Note that this equals <see cref="MaxLevel" /> + 1.
    /// </summary>
    public int LevelCount => MaxLevel + 1;

    /// <summary>
    /// Gets the total number of generated tiles to cover the whole pyramid (all levels considered).<br />
    /// Technically, it is the cumulated number of tiles at all levels.
    /// </summary>
    public int TileCount => _tileCount;

    /// <summary>
    /// Constructs a new TileManager,
    /// given the dimensions of the source image and the maximum tile size.
    /// Note that all measures are expressed in pixels.
    /// </summary>
    /// <param name="width">Pixel width of the source image</param>
    /// <param name="height">Pixel height of the source image</param>
    /// <param name="tileWidth">Maximum pixel width of a tile</param>
    /// <param name="tileHeight">Maximum pixel height of a tile (optional, defaults to tileWidth if omitted)</param>
    /// <param name="tileOverlapX">Horizontal overlap between adjacent tiles, in pixels (optional)</param>
    /// <param name="tileOverlapY">Vertical overlap between adjacent tiles, in pixels (optional)</param>
    public TileManager(int width, int height, int tileWidth, int tileHeight = 0, int tileOverlapX = 0,
        int tileOverlapY = 0)
    {
        _levelTileOffset = new List<int>();
        _levelRowsCount = new List<int>();
        _levelColumnsCount = new List<int>();
        _levelScales = new List<double>();

        Width = width;
        Height = height;
        TileWidth = tileWidth;
        TileHeight = tileHeight > 0 ? tileHeight : tileWidth;

        TileOverlapX = tileOverlapX;
        TileOverlapY = tileOverlapY;

        // 1000 x 600 gives MaxLevel 10, so the pyramid has 11 levels.
        MaxLevel = GetMaximumLevel(width, height);

        // Compute all level sizes, in pixels
        var levelSizes = new List<Int32Size>(MaxLevel + 1);
        // _levelSizes is still null here, so ImageSizeAtLevel derives each size from the scale.
        // Assigning the field before this loop would make it index an unset list.
        for (var maxLevel = 0; maxLevel <= MaxLevel; maxLevel++)
        {
            levelSizes.Add(ImageSizeAtLevel(maxLevel));
        }

        _levelSizes = levelSizes;

        CommonCtor();
    }

    /// <summary>
    /// Fills the per-level caches in level order. Each helper is called while its own list holds
    /// exactly i entries, so it computes the value instead of reading the cache; the offset is
    /// recorded before this level's tiles are added.
    /// </summary>
    private void CommonCtor()
    {
        var nTileCount = 0;

        // Offsets are cumulative. For example, levels with 1, 1 and 4 tiles get offsets 0, 1 and
        // 2, and the tile count is 6.
        for (var i = 0; i <= MaxLevel; i++)
        {
            _levelTileOffset.Add(nTileCount);
            _levelScales.Add(ScaleAtLevel(i));
            _levelRowsCount.Add(RowsAtLevel(i));
            _levelColumnsCount.Add(ColumnsAtLevel(i));

            nTileCount += TilesAtLevel(i);
        }

        _tileCount = nTileCount;
    }

    /// <summary>
    /// Constructs a new TileManager,
    /// given the pixel sizes of all levels (from the smallest to the largest) and the maximum tile size.
    /// </summary>
    public TileManager(IList<Int32Size> sizes, int tileWidth, int tileHeight = 0,
        int tileOverlapX = 0, int tileOverlapY = 0)
    {
        _levelTileOffset = new List<int>();
        _levelRowsCount = new List<int>();
        _levelColumnsCount = new List<int>();
        _levelScales = new List<double>();

        // The sizes are copied, so later changes to the caller's list do not affect the pyramid.
        // The list must hold at least one entry, because the last one is read as full resolution.
        _levelSizes = new List<Int32Size>(sizes);

        MaxLevel = sizes.Count - 1;

        Width = sizes[MaxLevel].Width;
        Height = sizes[MaxLevel].Height;

        TileWidth = tileWidth;
        TileHeight = tileHeight > 0 ? tileHeight : tileWidth;

        TileOverlapX = tileOverlapX;
        TileOverlapY = tileOverlapY;

        CommonCtor();
    }

    /// <summary>
    /// Gets the pixel size of the specified pyramid level.
    /// </summary>
    public Int32Size ImageSizeAtLevel(int level)
    {
        if (_levelSizes != null)
        {
            return new Int32Size(_levelSizes[level].Width, _levelSizes[level].Height);
        }

        // The size is rounded up so the smallest levels never become 0 pixels wide. For example,
        // width 1000 at scale 0.25 gives 250, and at scale 1/1024 gives 1.
        var s = ScaleAtLevel(level);
        return new Int32Size((int)Math.Ceiling(Width * s), (int)Math.Ceiling(Height * s));
    }

    /// <summary>
    /// Gets the level scale factor, where the maximum level corresponds to full resolution.
    /// </summary>
    public double ScaleAtLevel(int level)
    {
        if (_levelScales.Count > level)
        {
            return _levelScales[level];
        }

        // Each level below MaxLevel halves the size. With MaxLevel 10, level 8 has scale 0.25.
        return Math.Pow(0.5, MaxLevel - level);
    }

    /// <summary>
    /// Gets the count of columns at the given level.
    /// </summary>
    public int ColumnsAtLevel(int level)
    {
        if (_levelColumnsCount.Count > level)
        {
            return _levelColumnsCount[level];
        }

        // A partial last column still counts as one tile. For example, width 300 with 256-pixel
        // tiles gives 2 columns.
        return (int)Math.Ceiling((double)ImageSizeAtLevel(level).Width / TileWidth);
    }

    /// <summary>
    /// Gets the count of rows at the given level.
    /// </summary>
    public int RowsAtLevel(int level)
    {
        if (_levelRowsCount.Count > level)
        {
            return _levelRowsCount[level];
        }

        return (int)Math.Ceiling((double)ImageSizeAtLevel(level).Height / TileHeight);
    }

    /// <summary>
    /// Gets the count of tiles at the given level.
    /// </summary>
    public int TilesAtLevel(int level)
    {
        return ColumnsAtLevel(level) * RowsAtLevel(level);
    }

    /// <summary>
    /// Gets the pyramid level that corresponds to a given zoom factor.
    /// </summary>
    public int GetLevel(double zoomFactor)
    {
        // The cast truncates toward zero. For example, zoom 0.25 gives log2 -2 and MaxLevel - 2,
        // zoom 0.3 gives -1.74 and MaxLevel - 1, and zoom 4 gives MaxLevel + 2 before clamping.
        var level = MaxLevel + (int)Math.Log(zoomFactor, 2.0);

        return level.Clamp(0, MaxLevel);
    }

    /// <summary>
    /// Gets the level in the pyramid from an absolute tile index.
    /// </summary>
    public int LevelFromIndex(int index)
    {
        // Scans down from the top level to the first whose offset is not above the index. Indexes
        // past the end map to the top level, and negative indexes map to level 0.
        var level = _levelTileOffset.Count - 1;

        while (level > 0 && _levelTileOffset[level] > index)
        {
            level--;
        }

        return level;
    }

    /// <summary>
    /// Gets the maximum pyramid level necessary to fit an image of the given size.
    /// </summary>
    public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
    {
        // Rounds up so that 2^MaxLevel covers the larger side. For example, 1000 gives 10, 1024
        // gives 10, and a 1-pixel image gives 0.
        return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2.0));
    }

    /// <summary>
    /// Gets the rectangle (in the image space) that corresponds to the tile at level and specified coordinates.
    /// This method can also generate overlapped tiles.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, bool withOverlap, bool clipToBounds = true)
    {
        var current = ImageSizeAtLevel(tileLevel);
        var rect = new Int32Rect(tx * TileWidth, ty * TileHeight, TileWidth, TileHeight);
        // Trims the last column and row to the level size. For example, level width 300 with tile
        // width 256 at tx 1 gives X 256 and Width 44.
        rect.Width = Math.Min(rect.Width, current.Width - rect.X);
        rect.Height = Math.Min(rect.Height, current.Height - rect.Y);
        if (withOverlap)
        {
            // The overlap is added on every side, then clipped so it does not extend past the
            // level's edges.
            rect = rect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
            if (clipToBounds)
            {
                // X and Y are clamped before Width and Height are recomputed, so the recomputed
                // extents use the clamped origin.
                rect.Width += Math.Min(rect.X, 0);
                rect.Height += Math.Min(rect.Y, 0);
                rect.X = Math.Max(rect.X, 0);
                rect.Y = Math.Max(rect.Y, 0);
                rect.Width = Math.Min(rect.Width, current.Width - rect.X);
                rect.Height = Math.Min(rect.Height, current.Height - rect.Y);
            }
        }

        return rect;
    }

    /// <summary>
    /// Gets the rectangle (in the image space) that corresponds to the tile at level and specified coordinates.
    /// This method can also generate overlapped tiles.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, Int32Thickness desiredBorderSize,
        out Int32Thickness actualBorderSize, bool clipToBounds = true)
    {
        var current = ImageSizeAtLevel(tileLevel);
        var rect = new Int32Rect(tx * TileWidth, ty * TileHeight, TileWidth, TileHeight);
        rect.Width = Math.Min(rect.Width, current.Width - rect.X);
        rect.Height = Math.Min(rect.Height, current.Height - rect.Y);

        if (clipToBounds)
        {
            // Borders that would leave the level bounds are reduced, and the reduced amounts are
            // reported through actualBorderSize.
            rect = rect.SafeInflate(desiredBorderSize, current.AsRect(), out actualBorderSize);
        }
        else
        {
            rect = rect.Inflate(desiredBorderSize);
            actualBorderSize = desiredBorderSize;
        }

        return rect;
    }

    /// <summary>
    /// Gets the Tile from an absolute tile index.
    /// </summary>
    public Tile TileFromIndex(int index)
    {
        var realIndex = index;
        var level = LevelFromIndex(index);
        var offset = LevelOffset(level);
        var yRowLen = RowsAtLevel(level);
        var xColLen = ColumnsAtLevel(level);
        index = index - offset;
        int y;
        int x;
        // This must match IndexFromTile. Levels with more columns than rows are numbered row by
        // row, and the others column by column. For example, with 3 columns and 2 rows, local
        // index 4 gives x 1 and y 1.
        if (xColLen > yRowLen)
        {
            y = index / xColLen;
            x = index - (y * xColLen);
        }
        else
        {
            x = index / yRowLen;
            y = index - (x * yRowLen);
        }

        return new Tile(level, x, y, realIndex);
    }

    /// <summary>
    /// Gets the offset within the pyramid for tiles at the given level.
    /// </summary>
    public int LevelOffset(int level)
    {
        return _levelTileOffset[level];
    }

    /// <summary>
    /// Gets the absolute index within the pyramid for the tile at the given coordinates.
    /// </summary>
    public int IndexFromTile(int level, int column, int row)
    {
        var rowLength = RowsAtLevel(level);
        var colLength = ColumnsAtLevel(level);
        // The ordering choice here must stay identical to the one in TileFromIndex, or the two
        // methods will not round-trip.
        if (colLength > rowLength)
        {
            return LevelOffset(level) + (row * colLength) + column;
        }
        else
        {
            return LevelOffset(level) + (column * rowLength) + row;
        }
    }

    /// <summary>
    /// Gets the set of all tiles that intersect a given viewport
    /// </summary>
    public IEnumerable<Tile> VisibleTiles(int level, Int32Rect area)
    {
        var currentSize = ImageSizeAtLevel(level);
        // tileXIndex holds the row and tileYIndex holds the column, and they are used that way
        // below.
        var tileXIndex = area.Y / TileHeight;
        var tileYIndex = area.X / TileWidth;
        var right = Math.Ceiling((double)area.Right() / TileWidth);
        var bottom = Math.Ceiling((double)area.Bottom() / TileHeight);
        // The range is clamped to the level's grid, and the widths are floored at 0, so an area
        // outside the image yields no tiles.
        right = Math.Min(right, ColumnsAtLevel(level));
        bottom = Math.Min(bottom, RowsAtLevel(level));
        var width = Math.Max(0.0, right - tileYIndex);
        var height = Math.Max(0.0, bottom - tileXIndex);
        // Shortcut for a level that fits a single tile. It avoids the walk and uses the level
        // offset directly as the index.
        if (tileXIndex == 0 && tileYIndex == 0 && width == 1 && height == 1)
        {
            yield return new Tile(level, 0, 0, LevelOffset(level));
            yield break;
        }

        // Tiles are produced from the centre of the visible area outward.
        foreach (var p in Walk(new Rect(tileYIndex, tileXIndex, width, height)))
        {
            yield return new Tile(level, (int)p.X, (int)p.Y, IndexFromTile(level, (int)p.X, (int)p.Y));
        }
    }

    /// <summary>
    /// Returns the points of a rect, starting from its center and spreading out to the borders
    /// by recursively walking its four quarters in turn.
    /// </summary>
    private static IEnumerable<Point> Walk(Rect area)
    {
        // Empty or inverted quarters end the recursion.
        if (area.Width <= 0.0 || area.Height <= 0.0)
        {
            yield break;
        }

        var center = new Point(area.X + (area.Width * 0.5), area.Y + (area.Height * 0.5));
        var floorX = Math.Floor(center.X);
        var floorY = Math.Floor(center.Y);
        // The floored centre cell is yielded first. The four quarters then split the rest like a
        // pinwheel, so each cell is produced exactly once. For a 3x3 area, the centre is (1,1) and
        // each quarter covers 2 cells.
        yield return new Point(floorX, floorY);
        var queue = new Queue<IEnumerator<Point>>();
        // Rect built from two points normalises their order, so each quarter is anchored at one
        // corner of the area, whichever way the points lie.
        var topLeft = new Rect(area.TopLeft, new Point(floorX, floorY + 1.0));
        var topRight = new Rect(area.TopRight, new Point(floorX, floorY));
        var bottomLeft = new Rect(area.BottomLeft, new Point(floorX + 1.0, floorY + 1.0));
        var bottomRight = new Rect(area.BottomRight, new Point(floorX + 1.0, floorY));
        queue.Enqueue(Walk(topLeft).GetEnumerator());
        queue.Enqueue(Walk(topRight).GetEnumerator());
        queue.Enqueue(Walk(bottomLeft).GetEnumerator());
        queue.Enqueue(Walk(bottomRight).GetEnumerator());

        // Quarters are advanced round-robin, one point each per turn. Cells near the centre
        // therefore come out before distant ones, instead of exhausting one quarter first.
        while (queue.Count > 0)
        {
            var e = queue.Dequeue();
            if (!e.MoveNext())
            {
                continue;
            }

            yield return e.Current;
            // Requeued only after yielding a point. An exhausted enumerator drops out, which ends
            // the loop.
            queue.Enqueue(e);
        }
    }

    public class Tile
    {
        /// <summary>
        /// An index of -1 marks a tile created without a pyramid index.
        /// </summary>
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
            // The key order is level, row, then column, which differs from the constructor's
            // column, row order.
            return Level + "_" + Row + "_" + Column;
        }
    }
}
