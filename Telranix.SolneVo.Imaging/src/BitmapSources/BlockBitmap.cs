/*
 * Serves a large source bitmap as a grid of fixed-size tiles whose rectangles overlap their
 * neighbours, and keeps up to 100 built tiles in a first-in, first-out cache. Tiles are keyed by
 * row * Columns + column in EnsureTile, CopyPixelsCore and the cache alike. CopyPixelsCore splits
 * a pixel request along tile boundaries and fills each piece from a cached tile, from a tile built
 * on the spot when CacheOption is OnDemand, or else straight from Source. VisibleTiles lists the
 * tiles under a region, starting from its middle.
 */
using Telranix.SolneVo.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class BlockBitmap : ChainedBitmap, ITileSource2
	{
		/// <summary>
		/// Static, so one lock guards the caches of every BlockBitmap instance; CacheTile and
		/// GetTile both take it before touching _cache or _indices.
		/// </summary>
		private static readonly object cacheLock = new object();

		private Dictionary<int, BitmapSource> _cache;

		/// <summary>
		/// Tile keys in insertion order; once 100 are held the oldest is dequeued and dropped from
		/// _cache. Reads do not reorder it, so eviction goes by age, not by use.
		/// </summary>
		private Queue<int> _indices;

		private int _pixelWidth;

		private int _pixelHeight;

		private double _dpiX;

		private double _dpiY;

		private PixelFormat _format;

		private BitmapPalette _palette;

		private int _tileWidth;

		private int _tileHeight;

		private int _columns;

		private int _rows;

		private int _tileOverlapX;

		private int _tileOverlapY;

		private BitmapCacheOption _cacheOption;

		private bool _copyFromSourceIfMissing;

		private int _bytesPerPixel;

		public BitmapCacheOption CacheOption
		{
			get
			{
				return _cacheOption;
			}
			set
			{
				_cacheOption = value;
			}
		}

		protected BlockBitmap()
		{
			_cache = new Dictionary<int, BitmapSource>();
			_indices = new Queue<int>(100);
			_cacheOption = BitmapCacheOption.None;
		}

		public BlockBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY, BitmapCacheOption cacheOption)
		{
			_cache = new Dictionary<int, BitmapSource>();
			_indices = new Queue<int>(100);
			_cacheOption = BitmapCacheOption.None;
			CacheOption = cacheOption;
			InitBitmap(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, tileWidth, tileHeight, tileOverlapX, tileOverlapY);
		}

		private void InitBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY)
		{
			CopyFromSourceIfMissing = true;
			_dpiX = dpiX;
			_dpiY = dpiY;
			_format = pixelFormat;
			_palette = palette;
			_pixelWidth = pixelWidth;
			_pixelHeight = pixelHeight;
			_tileWidth = tileWidth;
			_tileHeight = tileHeight;
			_tileOverlapX = tileOverlapX;
			_tileOverlapY = tileOverlapY;
			// Ceiling division so a partial tile at the right or bottom edge still counts: 1000
			// pixels with 256-pixel tiles gives (1000 + 255) / 256 = 4 columns.
			_columns = (_pixelWidth + _tileWidth - 1) / _tileWidth;
			_rows = (_pixelHeight + _tileHeight - 1) / _tileHeight;
			// Rounds bits up to whole bytes: 24 bpp gives 3 and 1 bpp gives 1. Pixel copies step
			// through the destination buffer by bits instead, so sub-byte formats stay in place.
			_bytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
		}

		/// <summary>
		/// If the key is already cached, the stored tile is returned and the passed one is ignored,
		/// so the first tile cached for a key wins.
		/// </summary>
		public BitmapSource CacheTile(int tileId, BitmapSource source)
		{
			lock (cacheLock)
			{
				if (_cache.ContainsKey(tileId))
				{
					return _cache[tileId];
				}
				if (_indices.Count >= 100)
				{
					_cache.Remove(_indices.Dequeue());
				}
				_indices.Enqueue(tileId);
				_cache.Add(tileId, source);
			}
			return source;
		}

		private BitmapSource GetTile(int tileId)
		{
			lock (cacheLock)
			{
				if (_cache.ContainsKey(tileId))
				{
					return _cache[tileId];
				}
				return null;
			}
		}

		/// <summary>
		/// Builds and caches the tile unless it is cached already; with 4 columns, tile (1, 2) uses
		/// key 2 * 4 + 1 = 9.
		/// </summary>
		public void EnsureTile(int tileX, int tileY)
		{
			int tileIndex = tileY * Columns + tileX;
			BitmapSource tile = GetTile(tileIndex);
			if (tile == null)
			{
				tile = GetTileLayers(tileX, tileY);
				CacheTile(tileIndex, tile);
			}
		}

		/// <summary>
		/// Splits the key back into coordinates: with 4 columns, key 9 gives row 9 / 4 = 2 and
		/// column 9 % 4 = 1.
		/// </summary>
		public void EnsureTile(int tileIndex)
		{
			int tileY = tileIndex / Columns;
			int tileX = tileIndex % Columns;
			BitmapSource tile = GetTile(tileIndex);
			if (tile == null)
			{
				tile = GetTileLayers(tileX, tileY);
				CacheTile(tileIndex, tile);
			}
		}

		/// <summary>
		/// Crops Source to the tile's overlapped rectangle and freezes the result so other threads
		/// can read it. The new tile is not stored here; EnsureTile and CopyPixelsCore cache it
		/// afterwards.
		/// </summary>
		public BitmapSource GetTileLayers(int tileX, int tileY)
		{
			int key = tileX + tileY * Columns;
			BitmapSource source = GetTile(key);
			if (source != null)
			{
				return source;
			}
			Int32Rect tileSourceRect = GetTileSourceRect(tileX, tileY);
			source = new MemoryBitmap(new CroppedBitmap(Source, tileSourceRect), 64);
			source.Freeze();
			return source;
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			// Tile span of the request uses tile size without overlap: X 300 and width 300 with
			// 256-pixel tiles gives columns 1 through (600 - 1) / 256 = 2.
			int firstColumn = sourceRect.X / TileWidth;
			int lastColumn = (sourceRect.Right() - 1) / TileWidth;
			int row = sourceRect.Y / TileHeight;
			while (row <= (sourceRect.Bottom() - 1) / TileHeight)
			{
				for (int i = firstColumn; i <= lastColumn; i++)
				{
					int key = row * Columns + i;
					Int32Rect tileSourceRect = GetTileSourceRect(i, row);
					// Tile rectangles overlap, so neighbouring pieces can cover the same pixels;
					// later columns and rows write over earlier ones.
					Int32Rect pieceRect = sourceRect.Intersect(tileSourceRect);
					Int32Rect tileRect = pieceRect;
					// Offset of the piece inside the caller's buffer; tileRect is then shifted
					// into the tile's own coordinates for reading from the tile.
					int x = tileRect.X - sourceRect.X;
					int y = tileRect.Y - sourceRect.Y;
					tileRect.X -= tileSourceRect.X;
					tileRect.Y -= tileSourceRect.Y;
					IntPtr pieceBuffer = IntPtr.Add(buffer, x * _format.BitsPerPixel / 8 + y * stride);
					BitmapSource tile = GetTile(key);
					if (tile == null && CacheOption == BitmapCacheOption.OnDemand)
					{
						tile = GetTileLayers(i, row);
						CacheTile(key, tile);
					}
					// On a cache miss without OnDemand, the piece is read directly from Source in
					// image coordinates.
					if (tile == null)
					{
						Source.CopyPixels(pieceRect, pieceBuffer, bufferSize, stride);
					}
					else
					{
						tile.CopyPixels(tileRect, pieceBuffer, bufferSize, stride);
					}
				}
				row++;
			}
		}

		public bool CopyFromSourceIfMissing
		{
			get
			{
				return _copyFromSourceIfMissing;
			}
			set
			{
				_copyFromSourceIfMissing = value;
			}
		}

		public int GetTileIndex(Tile2 tile)
		{
			return Columns * tile.Row + tile.Column;
		}

		public Tile2 TileFromIndex(int index)
		{
			int row = index / Columns;
			return new Tile2(index - row * Columns, row);
		}

		/// <summary>
		/// Only tiles after the first column or row start early by the overlap: with 256-pixel
		/// tiles and overlap 2, column 1 starts at 254.
		/// </summary>
		public Point GetTilePosition(int column, int row)
		{
			int overlapX = ((column == 0) ? 0 : TileOverlapX);
			int overlapY = ((row == 0) ? 0 : TileOverlapY);
			return new Point(column * TileWidth - overlapX, row * TileHeight - overlapY);
		}

		public Rect GetTileRect(int column, int row)
		{
			int overlapX = ((column == 0) ? 0 : TileOverlapX);
			int overlapY = ((row == 0) ? 0 : TileOverlapY);
			int left = column * TileWidth - overlapX;
			int top = row * TileHeight - overlapY;
			int width = Math.Min(PixelWidth - left, TileWidth + TileOverlapX);
			int height = Math.Min(PixelHeight - top, TileHeight + TileOverlapY);
			return new Rect(left, top, width, height);
		}

		public int TileWidth => _tileWidth;

		public int TileHeight => _tileHeight;

		public int Columns => _columns;

		public int Rows => _rows;

		public int TileOverlapX => _tileOverlapX;

		public int TileOverlapY => _tileOverlapY;

		public int BytesPerPixel
		{
			get
			{
				return _bytesPerPixel;
			}
			private set
			{
				_bytesPerPixel = value;
			}
		}

		public override double DpiX => _dpiX;

		public override double DpiY => _dpiY;

		public override PixelFormat Format => _format;

		public override int PixelWidth => _pixelWidth;

		public override int PixelHeight => _pixelHeight;

		public override BitmapPalette Palette => _palette;

		protected override Freezable CreateInstanceCore()
		{
			return new BlockBitmap();
		}

		public new BlockBitmap Clone()
		{
			return (BlockBitmap)base.Clone();
		}

		public new BlockBitmap CloneCurrentValue()
		{
			return (BlockBitmap)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			// InitBitmap resets CopyFromSourceIfMissing to true, so the flag is restored from the
			// source afterwards. The tile cache is not copied; the instance from
			// CreateInstanceCore starts with an empty one.
			BlockBitmap blockBitmap = (BlockBitmap)sourceBitmap;
			InitBitmap(blockBitmap._pixelWidth, blockBitmap._pixelHeight, blockBitmap._dpiX, blockBitmap._dpiY, blockBitmap._format, blockBitmap._palette, blockBitmap._tileWidth, blockBitmap._tileHeight, blockBitmap._tileOverlapX, blockBitmap._tileOverlapY);
			CopyFromSourceIfMissing = blockBitmap.CopyFromSourceIfMissing;
			CacheOption = blockBitmap.CacheOption;
		}

		/// <summary>
		/// Width is TileWidth + TileOverlapX clipped at the image edge: with PixelWidth 1000,
		/// 256-pixel tiles and overlap 2, column 3 starts at 766 and is min(234, 258) = 234 wide.
		/// </summary>
		public Int32Rect GetTileSourceRect(int column, int row)
		{
			int overlapX = ((column == 0) ? 0 : TileOverlapX);
			int overlapY = ((row == 0) ? 0 : TileOverlapY);
			int left = column * TileWidth - overlapX;
			int top = row * TileHeight - overlapY;
			int width = Math.Min(PixelWidth - left, TileWidth + TileOverlapX);
			int height = Math.Min(PixelHeight - top, TileHeight + TileOverlapY);
			return new Int32Rect(left, top, width, height);
		}

		public IEnumerable<Tile2> VisibleTiles(Rect rectangle)
		{
			// Clips the region to the image, then turns it into a half-open range of tile columns
			// and rows capped at Columns and Rows; Max with zero keeps an empty range from going
			// negative.
			rectangle.Intersect(new Rect(0.0, 0.0, PixelWidth, PixelHeight));
			double firstRow = Math.Floor(rectangle.Top / (double)TileHeight);
			double firstColumn = Math.Floor(rectangle.Left / (double)TileWidth);
			double endColumn = Math.Ceiling(rectangle.Right / (double)TileWidth);
			double endRow = Math.Ceiling(rectangle.Bottom / (double)TileHeight);
			endColumn = Math.Min(endColumn, Columns);
			endRow = Math.Min(endRow, Rows);
			double columnCount = Math.Max(0.0, endColumn - firstColumn);
			double rowCount = Math.Max(0.0, endRow - firstRow);
			foreach (Point point in RunOnSubRegions(new Rect(firstColumn, firstRow, columnCount, rowCount)))
			{
				yield return new Tile2((int)point.X, (int)point.Y);
			}
		}

		/// <summary>
		/// Yields every integer cell of area, middle cell first, e.g. (1, 1) for a 3 by 3 area. The
		/// remaining cells are split into four quadrants whose recursive enumerators are advanced
		/// in turn, one item each, so the order spreads outward evenly.
		/// </summary>
		private static IEnumerable<Point> RunOnSubRegions(Rect area)
		{
			if (area.Width > 0.0 && area.Height > 0.0)
			{
				Point center = new Point(area.X + area.Width * 0.5, area.Y + area.Height * 0.5);
				double x = Math.Floor(center.X);
				double y = Math.Floor(center.Y);
				yield return new Point(x, y);
				// Rect normalizes its corners; the four quadrants cover every cell but (x, y)
				// exactly once: columns before x in rows up to y, columns from x in rows before y,
				// columns up to x in rows after y, and columns after x in rows from y.
				Rect upperLeft = new Rect(area.TopLeft, new Point(x, y + 1.0));
				Rect upperRight = new Rect(area.TopRight, new Point(x, y));
				Rect lowerLeft = new Rect(area.BottomLeft, new Point(x + 1.0, y + 1.0));
				Rect lowerRight = new Rect(area.BottomRight, new Point(x + 1.0, y));
				Queue<IEnumerator<Point>> queue = new Queue<IEnumerator<Point>>();
				queue.Enqueue(RunOnSubRegions(upperLeft).GetEnumerator());
				queue.Enqueue(RunOnSubRegions(upperRight).GetEnumerator());
				queue.Enqueue(RunOnSubRegions(lowerLeft).GetEnumerator());
				queue.Enqueue(RunOnSubRegions(lowerRight).GetEnumerator());
				while (queue.Count > 0)
				{
					IEnumerator<Point> enumerator = queue.Dequeue();
					if (enumerator.MoveNext())
					{
						yield return enumerator.Current;
						queue.Enqueue(enumerator);
						continue;
					}
					enumerator.Dispose();
					if (queue.Count == 0)
					{
						break;
					}
				}
			}
		}
	}
}
