using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

/// <summary>
/// Tiled, multi-level cache of GrabCut masks.
/// </summary>
public class GrabCutCache
{
    #region Fields
    private object _cacheLock = new();
    private object[] _tileLocks;
    private int _level;
    private List<int> _levelOffset = new();
    private List<int> _rowsAtLevel = new();
    private List<int> _columnsAtLevel = new();
    private List<double> _scales = new();
    private IppMemoryBitmap _mask;
    private IppMemoryBitmap[] _sources;
    private IppImage[] _levelImages;
    private bool[] _tileUpdated;
    #endregion
    
    #region Grabcut information
    public const byte GC_BGD    = 0;  // an obvious background pixels
    public const byte GC_FGD    = 1;  // an obvious foreground (object) pixel
    public const byte GC_PR_BGD = 2;  // a possible background pixel
    public const byte GC_PR_FGD = 3;  // a possible foreground pixel
    #endregion
    
    #region Filters to convert mask from/to supertrimap.
    private static byte[] s_toAlpha;
    private static byte[] s_toGrabCut;
    private static byte[] s_toAlphaTemp;
    private static byte[] s_toGrabCutTemp;
    #endregion
    
    static unsafe GrabCutCache()
    {
        s_toAlpha = new byte[256];
        s_toGrabCut = new byte[256];
        s_toAlphaTemp = new byte[256];
        s_toGrabCutTemp = new byte[256];
        
        for (int i = 0; i < 256; i++)
        {
            // 1 bit for foreground state
            s_toAlpha[i] = (byte)((i & 1) != 0 ? 255 : 0);
            
            // 2 bits for state
            s_toGrabCut[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD) : (i == 0 ? GC_BGD : GC_PR_BGD);
            
            // Temporary filters for repaint drawings that don't require to save full super trimap, we can use less bits.
            s_toAlphaTemp[i] = (byte)(i < 4 ? i : 3);
            s_toGrabCutTemp[i] = (byte)(i < 4 ? i : 2);
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    /// <param name="sources">Bitmaps to incrementaly copy in cache</param>
    /// <param name="tileWidth">tile width in pixel</param>
    /// <param name="tileHeight">tile height in pixel</param>
    public unsafe GrabCutCache(int width, int height, IppMemoryBitmap[] sources, int tileWidth = 256, int tileHeight = 256)
    {
        Width = width;
        Height = height;
        TileWidth = tileWidth;
        TileHeight = tileHeight;
        ZoomLimitLevel = GetMaximumLevel(width, height);

        _levelImages = new IppImage[ZoomLimitLevel + 1];
        for (int level = 0; level <= ZoomLimitLevel; level++)
        {
            var levelSize = ImageSizeAtLevel(level);
            _levelImages[level] = new IppImage(levelSize.Width, levelSize.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness), true, "1");
        }
        
        // Must run before TotalTileCount is read for the tile locks.
        ComputeLevels();
        
        _sources = sources;
        _tileLocks = new object[TotalTileCount];
        for (int i = 0; i < TotalTileCount; i++)
        {
            _tileLocks[i] = new object();
        }
    }

    /// <summary>
    /// Clears all cache (for example, because of application scene vector mask change), so every tile will be refresh.
    /// </summary>
    public void ClearCache()
    {
        lock (_cacheLock)
        {
            // Allocated fresh so every tile counts as not yet updated; level -1 marks no active
            // level.
            _tileUpdated = new bool[TotalTileCount];
            _mask?.Dispose();
            _mask = null;
            _level = -1;
        }
    }
    
    /// <summary>
    /// Inits the cache with the specified mask.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="mask"></param>
    public void InitCache(int level, IppMemoryBitmap mask)
    {
        lock (_cacheLock)
        {
            // Reset cached tiles flag.
            _tileUpdated = new bool[TotalTileCount];
            _level = level;
            _mask = mask;
            
            // Refresh internal parameters for this zoom level.
            ImageSizeAtLevel(level);
            TilesAtLevel(level);
            LevelOffset(level);
        }
    }
    
    /// <summary>
    /// Has the cache been initialized ?
    /// </summary>
    public bool IsEmpty => _mask == null;
    
    #region Geometry
    public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
    {
        // Smallest power-of-two exponent covering the longer side, e.g. 3000x2000 gives ceil(log2
        // 3000) = 12, so level 12 is full size and level 0 is at most one pixel.
        return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2));
    }

    /// <summary>
    /// Scale level from (0, ZoomLimitLevel]
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public double ScaleAtLevel(int level)
    {
        if (_scales.Count > level)
        {
            // Scales cached by ComputeLevels win; before that, or past the last level, the scale
            // halves per level below ZoomLimitLevel, e.g. limit 10, level 8 gives 0.25.
            return _scales[level];
        }
        return Math.Pow(0.5, ZoomLimitLevel - level);
    }

    /// <summary>
    /// Image size at scale
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public Int32Size ImageSizeAtLevel(int level)
    {
        double levelScale = ScaleAtLevel(level);
        return new Int32Size((int)Math.Ceiling(Width * levelScale), (int)Math.Ceiling(Height * levelScale));
    }

    /// <summary>
    /// Cache column count at scale
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int ColumnsAtLevel(int level)
    {
        if (_columnsAtLevel.Count > level)
        {
            return _columnsAtLevel[level];
        }
        return (int)Math.Ceiling(ImageSizeAtLevel(level).Width / (double) TileWidth);
    }

    /// <summary>
    /// Cache row count at scale
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int RowsAtLevel(int level)
    {
        if (_rowsAtLevel.Count > level)
        {
            return _rowsAtLevel[level];
        }
        return (int)Math.Ceiling(ImageSizeAtLevel(level).Height / (double) TileHeight);
    }

    /// <summary>
    /// Number of tiles at scale
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int TilesAtLevel(int level)
    {
        return ColumnsAtLevel(level) * RowsAtLevel(level);
    }

    /// <summary>
    /// Current cache scale index
    /// </summary>
    /// <param name="zoomFactor"></param>
    /// <returns></returns>
    public int GetLevel(double zoomFactor)
    {
        // Each halving of zoom drops one level; (int) truncates toward zero, so a zoom of 0.3
        // (log2 about -1.74) gives limit-1, not limit-2, and zooms above 1 clamp to the full-size
        // level.
        return IntHelper.Clamp(ZoomLimitLevel + (int)Math.Log(zoomFactor, 2), 0, ZoomLimitLevel);
    }

    /// <summary>
    /// Retrieve the origin tile level from tile index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int LevelFromIndex(int index)
    {
        int level = _levelOffset.Count - 1;
        // Walks down from the last level until the start offset is not past the index, so offsets
        // must stay ascending as ComputeLevels builds them; indexes below zero resolve to level 0.
        while (level > 0 && _levelOffset[level] > index)
        {
            level--;
        }
        return level;
    }

    public Point GetTilePosition(int column, int row)
    {
        // Tiles after the first column or row start earlier by the overlap, so they share pixels
        // with their left and top neighbours.
        int overlapWidthLeft = (column == 0) ? 0 : TileOverlapX;
        int overlapHeightTop = (row == 0) ? 0 : TileOverlapY;
        return new Point(column * TileWidth - overlapWidthLeft, row * TileHeight - overlapHeightTop);
    }

    /// <summary>
    /// Retrieve the tile a index
    /// index = zero based, unique and globabl for a level, ie. there's no tile with the same id at level0 and at level2
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Tile TileFromIndex(int index)
    {
        int tileLevel = LevelFromIndex(index);
        int levelOffset = LevelOffset(tileLevel);
        int rowCount = RowsAtLevel(tileLevel);
        int columnCount = ColumnsAtLevel(tileLevel);
        // Index becomes local to its level before row and column are split out.
        index -= levelOffset;

        int row = 0;
        int column = 0;
        // Must match GetTileIndex: row-major when there are more columns than rows, column-major
        // otherwise, so index and tile round-trip.
        if (columnCount > rowCount)
        {
            // Thsi works on evenly spaced tileset only
            row = index / columnCount;
            column = index - (row * columnCount);
        }
        else
        {
            column = index / rowCount;
            row = index - (column * rowCount);
        }

        return new Tile(tileLevel, column, row);
    }

    /// <summary>
    /// Offset level
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int LevelOffset(int level)
    {
        return _levelOffset[level];
    }

    private unsafe void ComputeLevels()
    {
        // Offsets are running tile totals, so every tile of every level gets one global index;
        // e.g. levels with 1, 1 and 4 tiles start at 0, 1 and 2.
        int offset = 0;
        for (int level = 0; level <= ZoomLimitLevel; level++)
        {
            _levelOffset.Add(offset);
            // Lists are still short here, so each call takes its computed branch; appending in
            // order keeps later lookups on the cached lists.
            _scales.Add(ScaleAtLevel(level));
			
			_rowsAtLevel.Add(RowsAtLevel(level));
			_columnsAtLevel.Add(ColumnsAtLevel(level));

			offset += TilesAtLevel(level);
        }

        // Sizes the per-tile lock and updated-flag arrays, so it must be set before the
        // constructor allocates them.
        TotalTileCount = offset;
    }

    public int TotalTileCount { get; private set; }
    public int ZoomLimitLevel { get; private set; }

    /// <summary>
    /// Tile id
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public int GetTileIndex(Tile tile)
    {
        // Linear, unique id independent from view info (eg.: actual source image ratio or hires flag)
        int rows = RowsAtLevel(tile.Level);
        int columns = ColumnsAtLevel(tile.Level);
        int levelOffset = LevelOffset(tile.Level);
        if (columns > rows)
        {
            return levelOffset + ((columns * tile.Row) + tile.Column);
        }
        return levelOffset + ((rows * tile.Column) + tile.Row);
    }

    /// <summary>
    /// Tile size
    /// </summary>
    /// <param name="tileLevel"></param>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    /// <param name="ignoreOverlap"></param>
    /// <returns></returns>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, bool ignoreOverlap = false)
    {
        var levelSize = ImageSizeAtLevel(tileLevel);
        double zoom = 1 / ScaleAtLevel(tileLevel);

        // Tile on a zoom level, not on real image size
        var tileImageRect = new Int32Rect(
            tx * TileWidth,
            ty * TileHeight,
            TileWidth,
            TileHeight);

        if (!ignoreOverlap)
        {
            tileImageRect = tileImageRect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
        }

        // clamp to source size boundaries
        tileImageRect.Width = Math.Min(tileImageRect.Width, levelSize.Width - tileImageRect.X);
        tileImageRect.Height = Math.Min(tileImageRect.Height, levelSize.Height - tileImageRect.Y);

        return tileImageRect;
    }

    public int TileWidth { get; private set; }
    public int TileHeight { get; private set; }
    public int TileOverlapX => 0;
    public int TileOverlapY => 0;
    public int Width { get; private set; }
    public int Height { get; private set; }

    /// <summary>
    /// Enumerates all tiles from the specified region.
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public IEnumerable<Tile> VisibleTiles(Int32Rect rect, int level)
    {
        // Adjust rect
        var levelSize = ImageSizeAtLevel(level);
		
		int tileMinY = rect.Y / TileHeight;
		int tileMinX = rect.X / TileWidth;
        // Right and bottom edges round up so a partly covered tile is still listed, then are
        // capped to the grid below.
        double tileMaxX = Math.Ceiling(rect.Right() / (double)TileWidth);
        double tileMaxY = Math.Ceiling(rect.Bottom() / (double)TileHeight);

        // max value is no more than the actual cache count for this zoom level
        tileMaxX = Math.Min(tileMaxX, ColumnsAtLevel(level));
        tileMaxY = Math.Min(tileMaxY, RowsAtLevel(level));

        // Zero or negative spans give an empty area, and CenterOutPoints yields nothing.
        double xOffset = Math.Max(0, tileMaxX - tileMinX);
        double yOffset = Math.Max(0, tileMaxY - tileMinY);

        // A single top-left tile is returned directly instead of going through the recursive walk.
        if (tileMinY == 0 && tileMinX == 0 && xOffset == 1 && yOffset == 1)
        {
            // This zoom level does not handle enough tile to break displayed tile into subtiles
            // Useful for small images creating tiny top-left corner tiles
            yield return new Tile(level, 0, 0);
        }
        else
        {
            foreach (var point in CenterOutPoints(new Rect(tileMinX, tileMinY, xOffset, yOffset)))
            {
                yield return new Tile(level, (int)point.X, (int)point.Y);
            }
        }
    }

    private static IEnumerable<Point> CenterOutPoints(Rect area)
    {
        if (area.Width <= 0 || area.Height <= 0) yield break;
        
        // Starts from the middle tile, e.g. area 0..4 gives centre column 2.
        var center = new Point((area.X + area.Width * 0.5), (area.Y + area.Height * 0.5));
        var centerX = Math.Floor(center.X);
        var centerY = Math.Floor(center.Y);
        
        yield return new Point(centerX, centerY);

        // Rect from two corners normalises itself; the four quadrants exclude the centre cell and
        // split the rest without overlap.
        var topLeft = new Rect(area.TopLeft, new Point(centerX, centerY + 1));
        var topRight = new Rect(area.TopRight, new Point(centerX, centerY));
        var bottomLeft = new Rect(area.BottomLeft, new Point(centerX + 1, centerY + 1));
        var bottomRight = new Rect(area.BottomRight, new Point(centerX + 1, centerY));

        var queue = new Queue<IEnumerator<Point>>();
        queue.Enqueue(CenterOutPoints(topLeft).GetEnumerator());
        queue.Enqueue(CenterOutPoints(topRight).GetEnumerator());
        queue.Enqueue(CenterOutPoints(bottomLeft).GetEnumerator());
        queue.Enqueue(CenterOutPoints(bottomRight).GetEnumerator());
        
        // Round-robin over the quadrant enumerators interleaves them, so output spreads out from
        // the centre instead of finishing one quadrant first.
        while (queue.Count > 0)
        {
            var enumerator = queue.Dequeue();
            if (enumerator.MoveNext())
            {
                yield return enumerator.Current;
                queue.Enqueue(enumerator);
            }
        }
    }
    #endregion

    private unsafe void ApplyTable(IppImage image, byte[] table, Int32Rect rect = default)
    {
        // An empty rect means the whole image.
        if (rect == default(Int32Rect))
        {
            rect = image.Bounds;
        }
        for (int y = 0; y < rect.Height; y++)
        {
            byte* scanline = (byte*)image.GetBuffer(rect.X, rect.Y + y);
            for (int x = 0; x < rect.Width; x++)
            {
                *scanline = table[*scanline];
                scanline++;
            }
        }
    }

    private unsafe void CopyWithTable(IppImage source, IppImage destination, byte[] table, Int32Rect rect = default)
    {
        if (rect == default(Int32Rect))
        {
            rect = source.Bounds;
        }
        for (int y = 0; y < rect.Height; y++)
        {
            // Reads from source and writes through the table into destination at the same
            // position; both images must cover rect.
            byte* d = (byte*)source.GetBuffer(rect.X, rect.Y + y);
            byte* s = (byte*)destination.GetBuffer(rect.X, rect.Y + y);
            for (int x = 0; x < rect.Width; x++)
            {
                *(s++) = table[*(d++)];
            }
        }
    }
}
