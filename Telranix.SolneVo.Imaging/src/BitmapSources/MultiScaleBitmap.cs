/*
 * Serves an image as a pyramid of levels, each level half the size of the one before, cut into
 * fixed-size tiles with an overlap border. MultiScaleBitmap takes each level from the prebuilt
 * bitmaps in _sources or, while that list is null, by cropping and scaling the full-resolution
 * Source. Tiles are addressed either as (level, column, row) or as one global index, and per-level
 * offsets built by InitializeOffsets convert between the two. Visible-tile queries walk from the
 * coarsest level down to the requested one and yield each level's tiles centre-first, and Export
 * writes those tiles as JPEG files. MultiScaleBitmapSource2 answers level count, size and pixel
 * queries from its own per-level list but draws no tiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Resources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Level count, level sizes and pixel copies come straight from the bitmaps in _layers, one per
    /// level and indexed from 0.
    /// </summary>
    public class MultiScaleBitmapSource2 : ChainedBitmap, IMultiScaleImageSource
    {
        private List<BitmapSource> _layers;              

        public int LevelCount
        {
            get { return _layers.Count; }
        }

        public Size GetImageSizeForLevel(int level)
        {
            return new Size(_layers[level].PixelWidth, _layers[level].PixelHeight);    
        }

        public void CopyLayerPixels(int level, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _layers[level].CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Fills nothing and reports an empty dirty rectangle with a false result, so a caller gets
        /// no pixels for any tile.
        /// </summary>
        public bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, IntPtr buffer, int bufferSize, int stride, out Int32Rect dirtyRect)
        {
            dirtyRect = Int32Rect.Empty;            
            return false;           
        }

        /// <summary>
        /// Like the buffer overload, this one renders nothing.
        /// </summary>
        public bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, out Array pixels, out int stride, out Int32Rect dirtyRect)
        {
            pixels = null;
            stride = 0;
            dirtyRect = Int32Rect.Empty;
            return false;
        }
    }
    
    /// <summary>
    /// Level 0 is full size and level n is scaled by 0.5^n. The same level index selects the entry
    /// in _sources and in each per-level list below.
    /// </summary>
    public class MultiScaleBitmap : ChainedBitmap, IMultiScaleTileSource, IMultiScaleImageSource
    {
        /// <summary>
        /// Tile size in level pixels, the same for every level. The overlap fields below widen a
        /// tile on each side.
        /// </summary>
        private int _tileWidth;
        private int _tileHeight;
        private int _tileOverlapX;
        private int _tileOverlapY;

        private double _dpiX;
        private double _dpiY;

        /// <summary>
        /// Highest level index used to build the per-level lists. It is the last index of _sources,
        /// or GetMaximumLevel of the full size when there are no prebuilt levels.
        /// </summary>
        private int _zoomLimitLevel;
        /// <summary>
        /// Global index of the first tile of each level. Entry 0 is 0, and each later entry adds
        /// the previous level's tile count.
        /// </summary>
        private List<int> _offsets;
        /// <summary>
        /// Rows, columns and scale per level, filled by InitializeOffsets. ColumnsAtLevel and
        /// RowsAtLevel compute the value instead when a level has no entry yet.
        /// </summary>
        private List<int> _rowsPerLevel;
        private List<int> _columnsPerLevel;
        private List<double> _scalesPerLevel;

        private int _totalTileCount;

        /// <summary>
        /// Tiles keyed by global index, as produced by GetTileIndex. Export encodes a tile found
        /// here as it is instead of building it.
        /// </summary>
        private Dictionary<int, BitmapSource> _tilesCache;

        /// <summary>
        /// One prebuilt bitmap per level. While this is null, level sizes and tiles come from
        /// scaling Source.
        /// </summary>
        private List<BitmapSource> _sources;

        /// <summary>
        /// When set, VisibleTilesUntilFill yields only the starting level instead of every level
        /// from the coarsest down.
        /// </summary>
        private bool _currentLevelOnly;

        /// <summary>
        /// Same tile as the array overload, written into the caller's tile buffer at the dirty
        /// rectangle's position.
        /// </summary>
        public bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, IntPtr buffer, int bufferSize, int stride, out Int32Rect dirtyRect)
        {
            // The tile buffer holds the tile plus the overlap on every side, so 256 with overlap 1
            // gives 258 by 258.
            dirtyRect = new Int32Rect(0, 0, tileWidth + 2 * tileOverlap, tileHeight + 2 * tileOverlap);
            // Source area in level pixels, moved back by the overlap. For tile (0,0) it starts at
            // (-1,-1) and is clipped next.
            Int32Rect tileRect = new Int32Rect(tilePositionX * tileWidth - tileOverlap, tilePositionY * tileHeight - tileOverlap, dirtyRect.Width, dirtyRect.Height);
            Int32Thickness clipping = default;
            // Clipping the area to the level bounds, then shrinking the dirty rectangle by the
            // same margins, keeps both the same size. It also records where the clipped pixels sit
            // in the tile: for tile (0,0) with overlap 1, one pixel is lost on the left and one on
            // the top.
            tileRect = tileRect.IntersectDetail(new Int32Rect(0, 0, _sources[level].PixelWidth, _sources[level].PixelHeight), out clipping);
            dirtyRect = dirtyRect.Inflate(-clipping.Left, -clipping.Top, -clipping.Right, -clipping.Bottom);
            if (!dirtyRect.IsEmpty)
            {
                // Bytes per pixel, rounded up, as (BitsPerPixel + 7) >> 3 because + binds tighter
                // than >>. 32 bits gives 4, 24 gives 3 and 1 gives 1.
                int pixelStride = Format.BitsPerPixel + 7 >> 3;
                // Byte position of the dirty rectangle's top-left pixel in the caller's buffer, so
                // clipped margins are left untouched. With one pixel clipped at the top and left,
                // this is one row plus one pixel in. The remaining size bounds the copy by the end
                // of the buffer.
                int offset = dirtyRect.Y * stride + dirtyRect.X * pixelStride;
                _sources[level].CopyPixels(tileRect, buffer + offset, bufferSize - offset, stride);
                return true;
            }
            // The tile lies wholly outside the level image, so nothing is copied.
            return false;
        }

        /// <summary>
        /// Builds the same clipped area as the buffer overload, but returns a new byte array sized
        /// to the dirty rectangle only, with a tight stride. The caller uses dirtyRect to place it
        /// inside the full tile.
        /// </summary>
        public bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, out Array pixels, out int stride,
            out Int32Rect dirtyRect)
        {
            dirtyRect = new Int32Rect(0, 0, tileWidth + 2 * tileOverlap, tileHeight + 2 * tileOverlap);
            Int32Rect tileRect = new Int32Rect(tilePositionX * tileWidth - tileOverlap, tilePositionY * tileHeight - tileOverlap, dirtyRect.Width, dirtyRect.Height);            
            Int32Thickness clipping = default;
            tileRect = tileRect.IntersectDetail(new Int32Rect(0, 0, _sources[level].PixelWidth, _sources[level].PixelHeight), out clipping);            
            dirtyRect = dirtyRect.Inflate(-clipping.Left, -clipping.Top, -clipping.Right, -clipping.Bottom);
            if(!dirtyRect.IsEmpty)
            {
                int pixelStride = Format.BitsPerPixel + 7 >> 3;
                stride = dirtyRect.Width * pixelStride;
                pixels = new byte[stride * dirtyRect.Height];
            
                // copy tile pixels from source to new tile
                _sources[level].CopyPixels(tileRect, pixels, stride, 0);
                return true;
            }
            // Outside the image there is no array and the stride is zero, matching the false
            // result.
            pixels = null;
            stride = 0;
            return false;
        }

        public List<BitmapSource> Sources
        {
            get { return _sources; }
        }

        #region Initialization methods

        /// <summary>
        /// Creates the per-level lists and the tile cache empty. _sources is left null, so sizes
        /// come from scaling the full image until it is set.
        /// </summary>
        protected MultiScaleBitmap()
        {
            _columnsPerLevel = new List<int>();
            _offsets = new List<int>();
            _rowsPerLevel = new List<int>();
            _scalesPerLevel = new List<double>();
            _tilesCache = new Dictionary<int, BitmapSource>();
        }

        /// <summary>
        /// Reads _sources directly, so unlike ImageSizeAtLevel this needs prebuilt levels.
        /// </summary>
        public Size GetImageSizeForLevel(int level)
        {
            return new Size(_sources[level].PixelWidth, _sources[level].PixelHeight);
        }

        public void CopyLayerPixels(int level, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _sources[level].CopyPixels(sourceRect, buffer, bufferSize, stride);            
        }

        public int LevelCount
        {
            get { return _sources.Count; }
        }

        public double DpiX
        {
            get { return _dpiX; }
            set { _dpiX = value; }
        }

        public double DpiY
        {
            get { return _dpiY; }
            set { _dpiY = value; }
        }

        /// <summary>
        /// Computes how many times a new bitmap should be scaled down to fit
        /// </summary>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <returns></returns>
        public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
        {
            // Counts the halvings until the larger side reaches 1 pixel, rounded up. A 1000 x 600
            // image gives log2(1000) ≈ 9.97, so 10; a 1024-pixel side gives exactly 10.
            return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2));
        }

        #endregion

        #region Info methods

        public Size ImageSizeAtLevel(int level)
        {
            // Prebuilt levels give their exact pixel size.
            if (_sources != null)
            {
                BitmapSource source = _sources[level];
                return new Size(source.PixelWidth, source.PixelHeight);
            }

            // Otherwise the full size is scaled and rounded up, so a partial pixel still counts. A
            // 1000-wide image gives 250 at level 2, and a 1001-wide image gives 500.5, so 501, at
            // level 1.
            double scale = ScaleAtLevel(level);
            return new Size(Math.Ceiling(PixelWidth * scale), Math.Ceiling(PixelHeight * scale));
        }

        public double ScaleAtLevel(int level)
        {
            return Math.Pow(0.5, level);
        }

        public int ColumnsAtLevel(int level)
        {
            // The value cached by InitializeOffsets is used first. Otherwise the level width is
            // divided by the tile width and rounded up, so 1000 / 256 = 3.9 gives 4 columns.
            if (_columnsPerLevel.Count > level)
                return _columnsPerLevel[level];
            return (int)Math.Ceiling(ImageSizeAtLevel(level).Width / TileWidth);
        }

        public int RowsAtLevel(int level)
        {
            // Same rule as ColumnsAtLevel, using heights.
            if (_rowsPerLevel.Count > level)
                return _rowsPerLevel[level];
            return (int)Math.Ceiling(ImageSizeAtLevel(level).Height / TileHeight);
        }

        public int TilesAtLevel(int level)
        {
            return ColumnsAtLevel(level) * RowsAtLevel(level);
        }

        #endregion

        #region Actual zoom related methods

        /// <summary>
        /// Get the tiled image zoom level for the specified zoomFactor.
        /// </summary>
        /// <param name="zoomFactor">A zoomFactor between 0 and 1</param>
        /// <returns>The zoom level</returns>
        public int GetLevel(double zoomFactor)
        {
            // Each halving of the zoom factor moves one level coarser. For 0.2, the factor becomes
            // 0.4 at level 1 and 0.8 at level 2, where the loop stops; exactly 0.5 gives level 1.
            int level = 0;
            while (zoomFactor <= 0.5)
            {
                level++;
                zoomFactor *= 2;
            }
            // The result is clamped to the coarsest level that exists.
            return Math.Min(level, LevelCount - 1);
        }

        #endregion

        #region Conversion methods

        #region Index methods

        public int LevelFromIndex(int index)
        {
            // Steps back from the last level to the first whose offset is not above the index.
            // With offsets 0, 12, 16 and 17, index 13 passes 17 and 16 and stops at level 1.
            int level = _offsets.Count - 1;
            // The optimum would be a dichotomic search, however not significant at all (less than 10 accesses)
            while (level > 0 && _offsets[level] > index)
            {
                level--;
            }
            return level;
        }

        public Point GetTilePosition(int column, int row)
        {
            // The first column and row start at 0, and each later tile is moved back by the
            // overlap. With tile width 256 and overlap 1, column 2 gives x = 511.
            int horizontal = column == 0 ? 0 : TileOverlapX;
            int vertical = row == 0 ? 0 : TileOverlapY;
            return new Point(column * TileWidth - horizontal, row * TileHeight - vertical);
        }

        public Tile TileFromIndex(int index)
        {
            // Inverse of GetTileIndex: the level is found first, then its offset is removed.
            int level = LevelFromIndex(index);
            int nbTiles = LevelOffset(level);
            int rows = RowsAtLevel(level);
            int columns = ColumnsAtLevel(level);
            index -= nbTiles; // we want to be left only with the position of the tile within its zoomlevel


            int row = 0;
            int column = 0;
            // Tiles are numbered row by row within a level. With offset 12 and 4 columns at level
            // 1, index 13 leaves 1, which is row 0, column 1.
            row = index / columns;
            column = index - row * columns;

            return new Tile(level, column, row);
        }

        public int LevelOffset(int level)
        {
            return _offsets[level];
        }

        #endregion

        #endregion

        #region Visit methods

        /// <summary>
        /// Initializes everything needed to visit individual tiles.
        /// </summary>
        private void InitializeVisit()
        {
            // Pixel size and tile size must already be set, because the offsets are computed from
            // them.
            _zoomLimitLevel = _sources != null ? _sources.Count - 1 : GetMaximumLevel(PixelWidth, PixelHeight);
            InitializeOffsets();
        }

        /// <summary>
        /// Computes the index offset of each level using the simple formula index = row * columnCount + column + rowCount * columnCount * level
        /// Eg for a 12 tiles at level 0, starting at 0, it will give you an offset of 12 for level 1, because there are 12 tiles until then.
        /// This makes it possible to get the level to which a tile indexed '45' belongs.
        /// </summary>
        private void InitializeOffsets()
        {
            // Each level's offset is recorded before its own tiles are added. With a 1000 x 600
            // image, 256-pixel tiles and no prebuilt levels, level 0 has 4 x 3 = 12 tiles, level 1
            // (500 x 300) has 4 and level 2 (250 x 150) has 1. That gives offsets 0, 12 and 16.
            int offset = 0;
            for (int level = 0; level <= _zoomLimitLevel; level++)
            {
                _offsets.Add(offset);
                _scalesPerLevel.Add(ScaleAtLevel(level));
                // At this point each list holds exactly `level` entries, so RowsAtLevel and
                // ColumnsAtLevel compute the value, which is then cached. The lists are appended
                // to, so they must start empty.
                _rowsPerLevel.Add(RowsAtLevel(level));
                _columnsPerLevel.Add(ColumnsAtLevel(level));
                // TilesAtLevel now reads the rows and columns just cached.
                offset += TilesAtLevel(level);
            }

            // Sum of all levels' tiles, one past the last valid global index.
            _totalTileCount = offset;
        }

        public int TotalTileCount
        {
            get { return _totalTileCount; }
        }

        public int ZoomLimitLevel
        {
            get { return _zoomLimitLevel; }
        }

        public int TileWidth
        {
            get { return _tileWidth; }
        }

        public int TileHeight
        {
            get { return _tileHeight; }
        }

        public int TileOverlapX
        {
            get { return _tileOverlapX; }
        }

        public int TileOverlapY
        {
            get { return _tileOverlapY; }
        }

        #endregion

        #region Freezable methods

        
        /// <summary>
        /// Creates a new instance of <see cref="MultiScaleBitmap" />.
        /// </summary>
        /// <returns>
        /// A new <see cref="MultiScaleBitmap" /> object.
        /// </returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a blank instance of the same type, which
            // CopyCore then fills.
            return new MultiScaleBitmap();
        }

        /// <summary>
        /// Creates a modifiable clone of this <see cref="MultiScaleBitmap" /> object, making deep copies of the objects that 
        /// are referenced.
        /// </summary>
        /// <returns>
        /// A<see cref="MultiScaleBitmap" /> object that is a deep copy of the current instance.
        /// </returns>
        public new MultiScaleBitmap Clone()
        {
            // Hides the base Clone to return the derived type.
            return (MultiScaleBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of the current value of this <see cref="MultiScaleBitmap" />, making deep copies of the
        ///  objects that are referenced.
        /// </summary>
        /// <returns>
        /// A<see cref="MultiScaleBitmap" /> object that is a deep copy of the current instance.
        /// </returns>
        public new MultiScaleBitmap CloneCurrentValue()
        {
            return (MultiScaleBitmap)base.CloneCurrentValue();
        }

        
        /// <summary>
        /// Makes this instance a clone of the specified <see cref="MultiScaleBitmap" />.
        /// </summary>
        /// <param name="sourceBitmap">
        /// The MultiScaleBitmap to copy.
        /// </param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            MultiScaleBitmap multiScaleBitmap = (MultiScaleBitmap)sourceBitmap;
        }
        #endregion


        /// <summary>
        /// Gets the global index of a specific tile.
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        public int GetTileIndex(Tile tile)
        {
            // Level offset plus the row-by-row position within the level. Level offset 12 with 4
            // columns, row 1 and column 2 gives 12 + 4 + 2 = 18.
            int index = LevelOffset(tile.Level);
            int levelMaxColumn = ColumnsAtLevel(tile.Level);
            index += levelMaxColumn * tile.Row + tile.Column;
            return index;
        }

        #region IMultiScaleTileSource Members

        public Int32Rect GetTileRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
        {
            Size imageSizeAtLevel = ImageSizeAtLevel(tileLevel);

            // Rectangle in level pixels, grown by the overlap on all four sides and then trimmed
            // to the level bounds. Tile (1,0) of 256 with overlap 1 becomes (255,-1,258,258), then
            // (255,0,258,257).
            Int32Rect tileRect = new Int32Rect(tilePositionX * TileWidth, tilePositionY * TileHeight, TileWidth, TileHeight);
            if (!ignoreOverlap)
            {
                // Apply overlap
                tileRect = tileRect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
            }
            tileRect = tileRect.Intersect(new Int32Rect(0, 0, (int)(imageSizeAtLevel.Width), (int)(imageSizeAtLevel.Height)));

            return tileRect;
        }

        public Int32Rect GetTileSourceRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
        {            
            Size imageSizeAtLevel = ImageSizeAtLevel(tileLevel);

            Int32Rect tileRect = new Int32Rect(tilePositionX * TileWidth, tilePositionY * TileHeight, TileWidth, TileHeight);
            if (!ignoreOverlap)
            {
                // Apply overlap
                tileRect = tileRect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
            }
            tileRect = tileRect.Intersect(new Int32Rect(0, 0, (int)(imageSizeAtLevel.Width), (int)(imageSizeAtLevel.Height)));

            // The level rectangle is mapped back to full-resolution pixels of Source and rounded
            // to whole pixels. A 1000-pixel image at level 2 (250 wide) gives ratio 4, so x 0 and
            // width 250 become 0 and 1000.
            double ratioX = PixelWidth / (double)imageSizeAtLevel.Width;
            double ratioY = PixelHeight / (double)imageSizeAtLevel.Height;
            return new Rect(tileRect.X * ratioX, tileRect.Y * ratioY, tileRect.Width * ratioX, tileRect.Height * ratioY).
                    AsInt32RectRound();
        }

        /// <summary>
        /// From : http://msdn.microsoft.com/en-us/library/aa970909.aspx
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public IEnumerable<Tile> VisibleTiles(Rect rect, int level)
        {
            // Make sure we have some intersection with the image bounds
            var imageSize = ImageSizeAtLevel(level);
            // With no overlap, Rect.Intersect leaves rect empty; its infinite edges then give zero
            // columns below, so nothing is yielded.
            rect.Intersect(new Rect(0, 0, imageSize.Width, imageSize.Height));

            // The tile range is half-open, ending one past the tile holding the far edge. Rect
            // (300,100,400,200) with 256-pixel tiles gives columns 1 to 3 and rows 0 to 2, a 2 x 2
            // block.
            double minRow = Math.Floor(rect.Top / TileHeight);

            double minColumn = Math.Floor(rect.Left / TileWidth);

            double maxColumn = Math.Ceiling(rect.Right / TileWidth);
            double maxRow = Math.Ceiling(rect.Bottom / TileHeight);

            // Clamped so that a rect reaching the far image edge asks for no tile beyond the grid.
            maxColumn = Math.Min(maxColumn, ColumnsAtLevel(level));
            maxRow = Math.Min(maxRow, RowsAtLevel(level));

            double columns = Math.Max(0, maxColumn - minColumn);
            double rows = Math.Max(0, maxRow - minRow);

            // A lone tile at the origin is returned directly, without Enmerate.
            if (minRow == 0 && minColumn == 0 && columns == 1 && rows == 1)
            {
                yield return new Tile(level, 0, 0);
                yield break;
            }          

            // Tiles come out centre-first, in the order Enmerate gives.
            foreach (var point in Enmerate(new Rect(minColumn, minRow, columns, rows)))
            {
                yield return new Tile(level, (int)point.X, (int)point.Y);
            }            
        }

        public bool CurrentLevelOnly
        {
            get { return _currentLevelOnly; }
            set { _currentLevelOnly = value; }
        }


        /// <summary>
        /// Gets the visible tiles from the coarsest level down to the starting level.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel)
        {
            // With prebuilt levels, the coarsest level is the last one in _sources; otherwise it
            // is the computed zoom limit.
            int lastLevel = _sources != null ? _sources.Count - 1 : ZoomLimitLevel;
            // Levels beyond the last level are clamped to the coarsest one.
            if (startingLevel > lastLevel)
                startingLevel = lastLevel;
            
            if(CurrentLevelOnly)
            {
                // rect is in full-resolution pixels, so it is scaled by 0.5^level into that
                // level's pixels; 1024 wide becomes 256 at level 2.
                double scale = ScaleAtLevel(startingLevel);
                Rect switchedRect = new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale);
                return VisibleTiles(switchedRect, startingLevel);                
            }

            IEnumerable<Tile> allTiles = Enumerable.Empty<Tile>();
            // Levels run from coarsest to finest, so coarse tiles are yielded before finer ones.
            // The Concat chain is lazy, and no tile is computed until the result is enumerated.
            for (int level = lastLevel; level >= startingLevel; level--)
            {
                double scale = ScaleAtLevel(level);
                Rect switchedRect = new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale);
                var tilesForLevel = VisibleTiles(switchedRect, level);
                allTiles = allTiles.Concat(tilesForLevel);
            }

            return allTiles;
        }

        #region Extensions

        /// <summary>
        /// Enumerate areas
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static IEnumerable<Point> Enmerate(Rect a)
        {
            // An empty or zero-size area ends this branch of the recursion.
            if (a.Width <= 0 || a.Height <= 0)
                yield break;

            // The cell holding the centre of the area is yielded first. Columns 1 to 3 with rows 0
            // to 2 give centre (2,1).
            var center = new Point(a.X + 0.5 * a.Width, a.Y + 0.5 * a.Height);
            var x = Math.Floor(center.X);
            var y = Math.Floor(center.Y);
            yield return new Point(x, y);

            // The rest is split into four rectangles that wind around the centre cell like a
            // pinwheel, so every other cell falls in exactly one of them. They are: left of it and
            // up to its row, above it and from its column, below it and up to its column, and
            // right of it and from its row. Rect(Point, Point) orders the two corners itself.
            var q1 = new Rect(a.TopLeft, new Point(x, y + 1));
            var q2 = new Rect(a.TopRight, new Point(x, y));
            var q3 = new Rect(a.BottomLeft, new Point(x + 1, y + 1));
            var q4 = new Rect(a.BottomRight, new Point(x + 1, y));

            var queue = new Queue<IEnumerator<Point>>();
            queue.Enqueue(Enmerate(q1).GetEnumerator());
            queue.Enqueue(Enmerate(q2).GetEnumerator());
            queue.Enqueue(Enmerate(q3).GetEnumerator());
            queue.Enqueue(Enmerate(q4).GetEnumerator());

            // The quadrants take turns, one cell each, so cells spread outward from the centre in
            // every direction. A quadrant with no cells left is dropped.
            while (queue.Count > 0)
            {
                var area = queue.Dequeue();
                if (area.MoveNext())
                {
                    yield return area.Current;
                    queue.Enqueue(area);
                }
            }
        }

        #endregion

        #endregion

        private BitmapSource PostProcessImage(ref Int32Rect dirtyRect, ref Int32Rect tileRect, BitmapSource input)
        {
            // dirtyRect is the tile's size at its level, and tileRect is the matching area in
            // input. A size mismatch means scaling, and an area smaller than the whole input means
            // cropping.
            bool resize = dirtyRect.Width != tileRect.Width || dirtyRect.Height != tileRect.Height;
            bool clip = tileRect.X != 0 || tileRect.Y != 0 || tileRect.Width != input.PixelWidth || tileRect.Height != input.PixelHeight;

            BitmapSource source = input;

            if(clip)
                source = new CroppedBitmap(source, tileRect);
            if (resize)
            {
                // Scale from source area to tile size; a 1024-pixel area for a 256-pixel tile
                // gives 0.25.
                ScaleTransform transform = new ScaleTransform(dirtyRect.Width / (double)tileRect.Width, dirtyRect.Height / (double)tileRect.Height);
                source = new TransformedBitmap(source, transform);
            }

            return source;   
        }

        public BitmapSource GetTileLayers(int level, int tilePositionX, int tilePositionY)
        {
            // cache image
            BitmapSource source = GetTileBitmap(new Tile(level, tilePositionX, tilePositionY));
            // A frozen bitmap can be read from other threads and can no longer be changed.
            if (source != null)
                source.Freeze();
            return source;
        }

        public BitmapSource GetImageAtLevel(int level)
        {            
            return _sources[level];
        }

        public BitmapSource GetTileBitmap(Tile tile)
        {
            Int32Rect rect = GetTileRect(tile.Level, tile.Column, tile.Row);

            // With prebuilt levels, null is returned if that level's bitmap reports itself
            // disposed; otherwise the tile area of that bitmap is wrapped.
            if (_sources != null)
            {
                var disposableSource = _sources[tile.Level] as IDisposableEx;
                if (disposableSource != null && disposableSource.IsDisposed)
                    return null;

                return new IppMemoryBitmap(_sources[tile.Level], rect, 0);
            }            

            // Disposed ?
            var componentSource = Source as IDisposableEx;
            if (componentSource != null && componentSource.IsDisposed)
                return null;

            Int32Rect sourceRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);
            return PostProcessImage(ref rect, ref sourceRect, Source);
        }

        public Size ImageSize
        {
            get { return new Size(PixelWidth, PixelHeight); }
        }




        /// <summary>
        /// Writes each tile from the coarsest level down to level 0 as
        /// folderPath/level/column_row.jpg, in the order VisibleTilesUntilFill yields them. With
        /// CurrentLevelOnly set, only level 0 is written.
        /// </summary>
        public void Export(string folderPath)
        {
            Directory.CreateDirectory(folderPath);

            // Convert the base image into tiled pyramid representation.
            IEnumerable<Tile> visibleTiles = VisibleTilesUntilFill(new Rect(0, 0, PixelWidth, PixelHeight), 0);

            foreach (var tile in visibleTiles)
            {
                int tileIndex = GetTileIndex(tile);

                string tileLevelPath = Path.Combine(folderPath, tile.Level.ToString());

                Directory.CreateDirectory(tileLevelPath);

                string tilePath = Path.Combine(tileLevelPath, string.Format("{0}_{1}.jpg", tile.Column, tile.Row));

                BitmapSource source;
                if (!_tilesCache.TryGetValue(tileIndex, out source))
                {
                    Int32Rect rect = GetTileRect(tile.Level, tile.Column, tile.Row);
                    Int32Rect sourceRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);
                    source = PostProcessImage(ref rect, ref sourceRect, Source);
                }

                // FileMode.Create overwrites a tile file that already exists.
                using (var s = File.Open(tilePath, FileMode.Create, FileAccess.Write))
                {
                    var encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(source));
                    encoder.Save(s);
                }

                GC.Collect();
                GC.Collect();
            }            
        }
    }
}
