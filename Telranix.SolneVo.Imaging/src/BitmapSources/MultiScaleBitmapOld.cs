using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	/// <summary>
	/// This class provides a way to browse a bitmap source as a series of small tiles with a specified maximum size.
	/// Each level in the pyramid represents a different scale.
	/// The original image size is at the base of the pyramid.
	/// This approach allows the rapid computing of scaled images for zooming.
	/// </summary>
	public class MultiScaleBitmapOld : ChainedBitmap, IMultiScaleTileSource
	{
		#region Fields

		private int _tileWidth;
		private int _tileHeight;
		private int _tileOverlapX;
		private int _tileOverlapY;

		List<int> _tileOffsets = new List<int>();
		List<int> _rowOffsets = new List<int>();
		List<int> _columnOffsets = new List<int>();
		List<double> _levelScales = new List<double>();

		int _totalTileCount;

		int _zoomLimitLevel;

		double _dpiX;
		double _dpiY;

		Dictionary<int, BitmapSource> _cachedTiles = new Dictionary<int, BitmapSource>();

		List<BitmapSource> _imageLayers = null;

		bool _currentLevelOnly;

		#endregion

		#region Constructors

		protected MultiScaleBitmapOld()
		{ }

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

		public MultiScaleBitmapOld(BitmapSource source, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY)
			: base(source)
		{
			// Initialization
			_tileWidth = tileWidth;
			_tileHeight = tileHeight;
			_tileOverlapX = tileOverlapX;
			_tileOverlapY = tileOverlapY;

			Initialise();
		}

		// Maximum zoom level needed to display the original image size, eg 1:1 pixels
		public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
		{
			// Levels needed so that halving the longest side reaches one pixel at level 0, e.g.
			// 3000x2000 gives ceil(log2 3000) = 12. A 1x1 image gives 0, and a zero size gives an
			// undefined log.
			return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2));
		}

		#endregion

		#region Methods

		public Size ImageSizeAtLevel(int level)
		{
			if (_imageLayers != null)
			{
				return new Size(_imageLayers[level].PixelWidth, _imageLayers[level].PixelHeight);
			}

			var levelScale = ScaleAtLevel(level);
			// Ceiling keeps a partial pixel, so a 3000 px width at scale 0.25 stays 750 and at
			// 0.125 becomes 375.
			return new Size(Math.Ceiling(PixelWidth * levelScale), Math.Ceiling(PixelHeight * levelScale));
		}

		public double ScaleAtLevel(int level)
		{
			if (_levelScales.Count > level)
			{
				return _levelScales[level];
			}

			// Each level below the top halves the scale, e.g. with ZoomLimitLevel 12, level 10 is
			// 0.25. This fallback is what fills _levelScales during PrecomputeDimensions.
			return Math.Pow(0.5, ZoomLimitLevel - level);
		}

		public int ColumnsAtLevel(int level)
		{
			if (_columnOffsets.Count > level)
			{
				return _columnOffsets[level];
			}

			// A partial tile at the right edge still counts as a column, e.g. 750 / 256 gives 3.
			return (int)Math.Ceiling(ImageSizeAtLevel(level).Width / TileWidth);
		}

		public int RowsAtLevel(int level)
		{
			if (_rowOffsets.Count > level)
			{
				return _rowOffsets[level];
			}

			return (int)Math.Ceiling(ImageSizeAtLevel(level).Height / TileHeight);

		}

		public int TilesAtLevel(int level)
		{
			// Get number of tiles per row at this level
			var tilesPerRow = ColumnsAtLevel(level);

			// Get number of rows of tiles at this level
			var tilesPerColumn = RowsAtLevel(level);

			// Get total number of tiles in this level
			var tileCount = tilesPerRow * tilesPerColumn;

			return tileCount;
		}

		public int GetLevel(double zoomFactor)
		{
			// The cast truncates toward zero, so zoom 0.3 (log2 about -1.74) drops one level, not
			// two. The result is clamped so any zoom, including values above 1, maps to an
			// existing level.
			return Math.Clamp(ZoomLimitLevel + (int)Math.Log(zoomFactor, 2), 0, ZoomLimitLevel);
		}

		public int LevelFromIndex(int index)
		{
			// _tileOffsets holds the first global index of each level in ascending order, so this
			// walks down from the top level until the offset is at or below the index.
			int level = _tileOffsets.Count - 1;

			// Determine which level the tile belongs to
			while ((level > 0) && (_tileOffsets[level] > index))
			{
				level--;
			}
			return level;
		}

		public Point GetTilePosition(int column, int row)
		{
			// This actually is wrong, but the algorithm that uses these values changes the
			// values of column and row from pixel positions to tile indices
			var overlapX = (column == 0) ? 0 : TileOverlapX;
			var overlapY = (row == 0) ? 0 : TileOverlapY;

			var x = column * TileWidth - overlapX;
			var y = row * TileHeight - overlapY;
			return new Point(x, y);
		}

		public Tile TileFromIndex(int index)
		{
			// Determine which level the tile belongs to
			int level = LevelFromIndex(index);

			// Offset into the set of images for that level
			int levelOffset = LevelOffset(level);

			// Get number of rows of tiles at this level
			int tilesPerColumn = RowsAtLevel(level);

			// Get number of tiles per row at this level
			int tilesPerRow = ColumnsAtLevel(level);

			// Tiles within a level are numbered row by row, so index = offset + row * columns +
			// column. GetTileIndex does the reverse.
			int levelIndex = index - levelOffset;

			int row = 0;
			int column = 0;

			// Deduce row and column
			row = (levelIndex / tilesPerRow);
			column = levelIndex - row * tilesPerRow;
			return new Tile(level, column, row);
		}
		public int LevelOffset(int level)
		{
			return _tileOffsets[level];
		}

		void Initialise()
		{
			// Determine how many levels in the pyramid
			_zoomLimitLevel = (_imageLayers != null) ? (_imageLayers.Count() - 1) : GetMaximumLevel(PixelWidth, PixelHeight);

			PrecomputeDimensions();
		}

		/// <summary>
		/// Each list is filled in level order while it is still shorter than the level. The getters
		/// therefore fall through to computation during this loop and read the cached value
		/// afterwards.
		/// </summary>
		void PrecomputeDimensions()
		{
			var totalTiles = 0;

			// Initialize tracking of base level
			for (var level = 0; level <= _zoomLimitLevel; level++)
			{
				// The offset is stored before this level's tiles are added, so level 0 starts at 0
				// and each level starts where the previous one ended.
				_tileOffsets.Add(totalTiles);
				_levelScales.Add(ScaleAtLevel(level));
				_rowOffsets.Add(RowsAtLevel(level));
				_columnOffsets.Add(ColumnsAtLevel(level));
				totalTiles += TilesAtLevel(level);
			}

			_totalTileCount = totalTiles;
		}

		#endregion

		#region Properties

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

		#region Clone

		/// <summary>
		/// Implementation of <see cref="Freezable.CreateInstanceCore">Freezable.CreateInstanceCore</see>.
		/// </summary>
		/// <returns>The new instance.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new MultiScaleBitmapOld();
		}


		/// <summary>
		/// Creates a modifiable clone of this <see cref="CustomBitmap"/> object, making deep copies of this object's current values.
		/// When copying dependency properties, this method copies resource references and data bindings (but they might no longer
		/// resolve) but not animations or their current values.
		/// </summary>
		/// <returns>A modifiable clone of the current object. The cloned object's <see cref="IsFrozen"/> property will be false
		/// even if the source's <see cref="IsFrozen"/> property was true.</returns>
		public new MultiScaleBitmapOld Clone()
		{
			return (MultiScaleBitmapOld)base.Clone();
		}


		/// <summary>
		/// Creates a modifiable clone of this <see cref="CustomBitmap"/> object, making deep copies of this object's current values.
		/// Resource references, data bindings, and animations are not copied, but their current values are.
		/// </summary>
		/// <returns>A modifiable clone of the current object. The cloned object's <see cref="Freezable.IsFrozen"/> property will be false
		/// even if the source's <see cref="Freezable.IsFrozen"/> property was true.</returns>
		public new MultiScaleBitmapOld CloneCurrentValue()
		{
			return (MultiScaleBitmapOld)base.CloneCurrentValue();
		}


		/// <summary>
		/// Makes the instance a clone (deep copy) of the specified <see cref="CustomBitmap"/> using base (non-animated) property values.
		/// </summary>
		/// <param name="sourceBitmap">The CustomBitmap to clone.</param>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			MultiScaleBitmapOld source = (MultiScaleBitmapOld)sourceBitmap;
			_tileWidth = source._tileWidth;
			_tileHeight = source._tileHeight;
			_tileOverlapX = source._tileOverlapX;
			_tileOverlapY = source._tileOverlapY;
			_tileOffsets = new List<int>(source._tileOffsets);
			_rowOffsets = new List<int>(source._rowOffsets);
			_columnOffsets = new List<int>(source._columnOffsets);
			_levelScales = new List<double>(source._levelScales);
			_totalTileCount = source._totalTileCount;
			_zoomLimitLevel = source._zoomLimitLevel;
			_dpiX = source._dpiX;
			_dpiY = source._dpiY;
			_imageLayers = (source._imageLayers != null) ? new List<BitmapSource>(source._imageLayers) : null;
			_currentLevelOnly = source._currentLevelOnly;
		}

		#endregion
		#region Methods

		public int GetTileIndex(Tile tile)
		{
			// Get number of tiles per row at this level
			int tilesPerRow = ColumnsAtLevel(tile.Level);

			// Get number of rows of tiles at this level
			int tilesPerColumn = RowsAtLevel(tile.Level);

			// Offset into the set of images for that level
			int levelOffset = LevelOffset(tile.Level);

			return levelOffset + tilesPerRow * tile.Row + tile.Column;
		}

		public Int32Rect GetTileRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
		{
			// Compute the size of that level of the image
			var levelSize = ImageSizeAtLevel(tileLevel);
			var levelScale = ScaleAtLevel(tileLevel);

			// Crop the tile at the right and/or bottom edge of the image
			// Avoids data access bugs when GetValue is called on boundary tiles
			var tileRect = new Int32Rect(tilePositionX * _tileWidth, tilePositionY * _tileHeight, _tileWidth, _tileHeight);
			if (!ignoreOverlap)
			{
				tileRect = tileRect.Inflate(_tileOverlapX, _tileOverlapY, _tileOverlapX, _tileOverlapY);
			}
			tileRect = tileRect.Intersect(new Int32Rect(0, 0, (int)levelSize.Width, (int)levelSize.Height));

			return tileRect;
		}

		public Int32Rect GetTileSourceRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
		{
			// Compute the size of that level of the image
			var levelSize = ImageSizeAtLevel(tileLevel);
			var levelScale = ScaleAtLevel(tileLevel);

			// Crop the tile at the right and/or bottom edge of the image
			// Avoids data access bugs when GetValue is called on boundary tiles
			var tileRect = new Int32Rect(tilePositionX * _tileWidth, tilePositionY * _tileHeight, _tileWidth, _tileHeight);
			if (!ignoreOverlap)
			{
				tileRect = tileRect.Inflate(_tileOverlapX, _tileOverlapY, _tileOverlapX, _tileOverlapY);
			}
			tileRect = tileRect.Intersect(new Int32Rect(0, 0, (int)levelSize.Width, (int)levelSize.Height));

			// This maps the level-space rectangle back to full-resolution pixels, e.g. at scale
			// 0.25 a 256 px tile spans about 1024 source pixels. Rounding can make the source size
			// differ from an exact multiple.
			var widthRatio = PixelWidth / levelSize.Width;
			var heightRatio = PixelHeight / levelSize.Height;

			var srcRect = new Rect(tileRect.X * widthRatio, tileRect.Y * heightRatio, tileRect.Width * widthRatio, tileRect.Height * heightRatio);
			return srcRect.AsInt32RectRound();
		}

		/// <summary>
		/// Return the window of tiles visible based on the current zoom rectangle passed in.
		/// </summary>
		public IEnumerable<Tile> VisibleTiles(Rect rect, int level)
		{
			var size = ImageSizeAtLevel(level);
			// Clipping first keeps tile ranges inside the level. A rect outside the image gives
			// zero width or height, which yields no tiles.
			rect.Intersect(new Rect(0, 0, size.Width, size.Height));

			// Calculate the range of indices that are visible in the zoom rectangle passed in
			var top = Math.Floor(rect.Top / TileHeight);
			var left = Math.Floor(rect.Left / TileWidth);

			var right = Math.Ceiling(rect.Right / TileWidth);
			var bottom = Math.Ceiling(rect.Bottom / TileHeight);

			right = Math.Min(right, ColumnsAtLevel(level));
			bottom = Math.Min(bottom, RowsAtLevel(level));

			var width = Math.Max(0, right - left);
			var height = Math.Max(0, bottom - top);

			// A single tile at the origin skips the recursive ordering.
			if (top == 0 && left == 0 && width == 1 && height == 1)
			{
				yield return new Tile(level, 0, 0);
			}
			else
			{
				// Get corner indices of this set of tiles
				foreach (var pos in GetPositionsFromRect(new Rect(left, top, width, height)))
				{
					yield return new Tile(level, (int)pos.X, (int)pos.Y);
				}
			}
		}

		public bool CurrentLevelOnly
		{
			get { return _currentLevelOnly; }
			set { _currentLevelOnly = value; }
		}

		public IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel)
		{
			if (CurrentLevelOnly)
			{
				var scale = ScaleAtLevel(startingLevel);
				// The rect comes in base-level pixels and is scaled into this level's pixel space.
				var rectCurrentLevel = new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale);
				return VisibleTiles(rectCurrentLevel, startingLevel);
			}

			// First add all the images that are visible
			var tiles = Enumerable.Empty<Tile>();
			// All coarser levels come first, so low-resolution tiles can cover the view before
			// finer ones arrive.
			for (var level = 0; level <= startingLevel; level++)
			{
				var scale = ScaleAtLevel(level);
				var rectCurrentLevel = new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale);
				tiles = tiles.Concat(VisibleTiles(rectCurrentLevel, level));
			}

			return tiles;
		}

		/// <summary>
		/// Yields every cell of the rect once, starting from the centre and then taking turns
		/// across the four quadrants round-robin, so tiles fill in from the middle outward.
		/// </summary>
		static IEnumerable<Point> GetPositionsFromRect(Rect a)
		{
			if (a.Width > 0 && a.Height > 0)
			{
				// First position is center
				Point center = new Point(a.X + a.Width * 0.5, a.Y + a.Height * 0.5);

				double x0 = Math.Floor(center.X);
				double y0 = Math.Floor(center.Y);

				// Always return central point first because we want it to be generated first
				// (we want to see blurred image and start rectangle, not white background)
				yield return new Point(x0, y0);

				// Then deep
				Rect a1 = new Rect(a.TopLeft, new Point(x0, y0 + 1));
				Rect a2 = new Rect(a.TopRight, new Point(x0, y0));
				Rect a3 = new Rect(a.BottomLeft, new Point(x0 + 1, y0 + 1));
				Rect a4 = new Rect(a.BottomRight, new Point(x0 + 1, y0));

				var queue = new Queue<IEnumerator<Point>>();
				queue.Enqueue(GetPositionsFromRect(a1).GetEnumerator());
				queue.Enqueue(GetPositionsFromRect(a2).GetEnumerator());
				queue.Enqueue(GetPositionsFromRect(a3).GetEnumerator());
				queue.Enqueue(GetPositionsFromRect(a4).GetEnumerator());
				IEnumerator<Point> current;
				while (queue.Count > 0)
				{
					current = queue.Dequeue();
					// An exhausted quadrant is dropped. One that is still active goes to the back
					// of the queue, which interleaves the quadrants.
					if (current.MoveNext())
					{
						yield return current.Current;
						queue.Enqueue(current);
					}
				}
				yield break;
			}
		}

		public BitmapSource GetTileLayers(int level, int tilePositionX, int tilePositionY)
		{
			BitmapSource bm = GetTileBitmap(new Tile(level, tilePositionX, tilePositionY));
			// Freezing makes the bitmap usable from threads other than the one that created it.
			if (bm != null)
				bm.Freeze();
			return bm;
		}

		public BitmapSource GetImageAtLevel(int level)
		{
			return _imageLayers[level];
		}

		public BitmapSource GetTileBitmap(Tile tile)
		{
			Int32Rect tileRect = GetTileRect(tile.Level, tile.Column, tile.Row);

			if (_imageLayers != null)
			{
				IDisposableEx image = _imageLayers[tile.Level] as IDisposableEx;
				// Returns null rather than reading from a disposed layer. Callers must handle a
				// null tile.
				if (image != null && image.IsDisposed)
					return null;

				return new IppMemoryBitmap(_imageLayers[tile.Level], tileRect, 0);
			}
			
			IDisposableEx source = (Source as IDisposableEx);
			if (source != null && source.IsDisposed)
				return null;

			Int32Rect srcRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);
			return CropResize(ref tileRect, ref srcRect, Source);
		}

		private BitmapSource CropResize(ref Int32Rect tileRect, ref Int32Rect srcRect, BitmapSource source)
		{
			bool resize = (tileRect.Width != srcRect.Width || tileRect.Height != srcRect.Height);
			// Crop and scale wrappers are only added when needed, so a tile that covers the whole
			// unscaled source is the source itself.
			bool crop = (srcRect.X != 0 || srcRect.Y != 0 || srcRect.Width != source.PixelWidth || srcRect.Height != source.PixelHeight);

			var bitmap = source;
			if (crop)
			{
				bitmap = new CroppedBitmap(bitmap, srcRect);
			}
			if (resize)
			{
				var scaleTransform = new ScaleTransform((double)tileRect.Width / srcRect.Width, (double)tileRect.Height / srcRect.Height);
				bitmap = new TransformedBitmap(bitmap, scaleTransform);
			}

			return bitmap;
		}

		#endregion

		#region Properties

		// Image size at base level, eg largest size
		public Size ImageSize
		{
			get { return new Size(PixelWidth, PixelHeight); }
		}

		#endregion

		#region Serialization

		public void Export(string folderPath)
		{
			// Create top level folder
			Directory.CreateDirectory(folderPath);

			foreach (Tile tile in VisibleTilesUntilFill(new Rect(0, 0, PixelWidth, PixelHeight), ZoomLimitLevel))
			{
				var index = GetTileIndex(tile);

				var levelFolderPath = Path.Combine(folderPath, tile.Level.ToString());
				Directory.CreateDirectory(levelFolderPath);
				var path = Path.Combine(levelFolderPath, string.Format("{0}_{1}.jpg", tile.Column, tile.Row));

				BitmapSource bitmap;
				// Tiles found in the cache are reused. Otherwise the tile is cut from the
				// full-resolution source, even when preset layers exist.
				if (!_cachedTiles.TryGetValue(index, out bitmap))
				{
					Int32Rect tileRect = GetTileRect(tile.Level, tile.Column, tile.Row);
					Int32Rect srcRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);
					bitmap = CropResize(ref tileRect, ref srcRect, Source);
				}

				using (FileStream stream = File.Open(path, FileMode.Create, FileAccess.Write))
				{
					JpegBitmapEncoder encoder = new JpegBitmapEncoder();
					encoder.Frames.Add(BitmapFrame.Create(bitmap));
					encoder.Save(stream);
				}

				// Each tile can hold a large decoded bitmap, so memory is reclaimed after every
				// file is written.
				GC.Collect();
				GC.Collect();
			}
		}

		#endregion
	}
}
