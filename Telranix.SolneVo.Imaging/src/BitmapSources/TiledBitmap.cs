/*
 * Splits a bitmap of fixed size into a row-major grid of tiles, made once by the factory, each
 * covering its own rectangle of the image clipped at the right and bottom edges. EnsureTiles,
 * CopyPixelsCore, WritePixels and GetClippedTileRects turn a request rectangle into the range of
 * tile columns and rows it touches. They then intersect the request with each tile and move
 * between bitmap, tile-local and caller-buffer coordinates. Tiles load lazily: writes load a tile
 * before writing into it, EnsureTiles loads and fills tiles from Source, and reads of unloaded
 * tiles fall back to Source or to zero bytes. Initialize sets the grid geometry once, and it needs
 * the factory to be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Extensions;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.ChainedOperations;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

/// <summary>
/// Every tile is created through TileFactory.Create in Initialize; after that the tile array keeps
/// the same size and the same tile rectangles.
/// </summary>
public class TiledBitmap<Tile, TileFactory> : ChainedBitmap
    where Tile : IBitmapTile where TileFactory : IBitmapTileFactory<Tile>
{
    /// <summary>
    /// Row-major grid of length TilesX * TilesY; tile (x, y) is at index x + y * mTilesX, as in
    /// GetTile and Initialize.
    /// </summary>
    Tile[] mTiles;
    
    int mPixelWidth, mPixelHeight;

    double mDpiX, mDpiY;
    int mTileWidth, mTileHeight;
    int mTilesX, mTilesY;

    TileFactory mFactory;
    
    PixelFormat mFormat;
    BitmapPalette mPalette;

    public int BytesPerPixel { get; set; }
    public int Stride { get; set; }

    /// <summary>
    /// Controls only what CopyPixelsCore does for unloaded tiles. When false, that part of the
    /// caller's buffer is not written at all.
    /// </summary>
    bool mCopyFromSourceIfMissing = true;

    public bool CopyFromSourceIfMissing
    {
        get { return mCopyFromSourceIfMissing; }
        set { mCopyFromSourceIfMissing = value; }
    }

    protected TiledBitmap()
    {
    }

    /// <summary>
    /// A tileHeight of 0 gives square tiles. mFactory has to be set before Initialize, because
    /// Initialize calls mFactory.Create for every tile.
    /// </summary>
    public TiledBitmap(TileFactory factory, int pixelWidth, int pixelHeight, double dpiX, double dpiY,
                        PixelFormat pixelFormat, BitmapPalette palette,
                        int tileWidth = 256, int tileHeight = 0)
    {
        mFactory = factory;
        Initialize(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, tileWidth, tileHeight == 0 ? tileWidth : tileHeight);
    }

    /// <summary>
    /// Loads every still-unloaded tile that overlaps sourceRect and, when a Source exists, fills it
    /// from Source; tiles that are already loaded are skipped, so calling this again is cheap.
    /// </summary>
    public void EnsureTiles(Int32Rect sourceRect)
    {
        // Tile range with the rect's end column taken as X + Width, minus one so that a rect
        // ending exactly on a tile border does not reach the next tile: X = 300, Width = 300,
        // TileWidth = 256 gives columns 300/256 = 1 through 599/256 = 2.
        int ix0 = sourceRect.X / TileWidth;
        int ix1 = (sourceRect.Right() - 1) / TileWidth;

        int iy0 = sourceRect.Y / TileHeight;
        int iy1 = (sourceRect.Bottom() - 1) / TileHeight;

        for (int y = iy0; y <= iy1; ++y)
        {
            for (int x = ix0; x <= ix1; ++x)
            {
                Tile tile = GetTile(x, y);

                if (!tile.IsLoaded)
                {
                    // Load gets true only when there is no Source to fill the tile from.
                    // WritePixels also passes true before it overwrites a tile.
                    tile.Load(Source == null);

                    if (Source != null)
                    {
                        // The tile's own SourceRect selects its part of Source, so tile and Source
                        // share one pixel coordinate space.
                        tile.WritePixels(tile.SourceRect, Source, 0, 0);
                    }
                }
            }
        }
    }


    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        int ix0 = sourceRect.X / TileWidth;
        int ix1 = (sourceRect.Right() - 1) / TileWidth;

        int iy0 = sourceRect.Y / TileHeight;
        int iy1 = (sourceRect.Bottom() - 1) / TileHeight;

        for (int y = iy0; y <= iy1; ++y)
        {
            for (int x = ix0; x <= ix1; ++x)
            {
                Tile tile = GetTile(x, y);

                // Part of the request inside this tile, in bitmap coordinates. rect is then moved
                // into tile-local coordinates for the tile's own copy.
                Int32Rect intersectRect = sourceRect.Intersect(tile.SourceRect);

                Int32Rect rect = intersectRect;

                // Where this piece starts inside the caller's buffer. The request has its origin
                // at the buffer's first byte.
                int offsetX = rect.X - sourceRect.X;
                int offsetY = rect.Y - sourceRect.Y;

                rect.X -= tile.SourceRect.X;
                rect.Y -= tile.SourceRect.Y;

                // Example: sourceRect.X = 200, tile 1 starting at 256, 4 bytes per pixel: offsetX
                // = 56, so the piece starts 224 bytes into the row, and the tile copy starts at
                // its local column 0.
                var data0 = nint.Add(buffer, (offsetX * BytesPerPixel) + (offsetY * stride));

                if (tile.IsLoaded)
                {
                    tile.CopyPixels(rect, data0, bufferSize, stride);
                }
                else if (CopyFromSourceIfMissing) // invalid tile, copy it (maybe) from the source
                {
                    // The fallback reads Source at intersectRect, in bitmap coordinates, because
                    // the bitmap and Source share one pixel space.
                    if (Source != null)
                    {
                        Source.CopyPixels(intersectRect, data0, bufferSize, stride);
                    }
                    else
                    {
                        // The width is given in bytes (pixel width times BytesPerPixel), so one
                        // single-channel byte fill with 0 clears every channel of the piece, row
                        // by row through the caller's stride.
                        IPP.Set_8u_C1R(0, data0, stride, new Int32Rect(0, 0, intersectRect.Width * BytesPerPixel, intersectRect.Height));
                    }
                }
            }
        }
    }

    /// <summary>
    /// sourceRect is in the coordinates of the caller's buffer. (destinationX, destinationY) is
    /// where its top-left corner lands in the bitmap, and the covered tiles are found from that
    /// destination rectangle.
    /// </summary>
    public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
        Int32Rect destRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);

        int ix0 = destRect.X / TileWidth;
        int ix1 = (destRect.Right() - 1) / TileWidth;

        int iy0 = destRect.Y / TileHeight;
        int iy1 = (destRect.Bottom() - 1) / TileHeight;

        for (int y = iy0; y <= iy1; ++y)
        {
            for (int x = ix0; x <= ix1; ++x)
            {
                Tile tile = GetTile(x, y);

                Int32Rect intersectRect = destRect.Intersect(tile.SourceRect);

                Int32Rect rect = intersectRect;

                // Example: sourceRect.X = 10, destinationX = 250, width 20. Tile 0 gets bitmap
                // columns 250 to 255 from buffer column 10. Tile 1 gets 256 to 269 from buffer
                // column 10 + 256 - 250 = 16, written at its local column 0.
                int offsetX = sourceRect.X + rect.X - destRect.X;
                int offsetY = sourceRect.Y + rect.Y - destRect.Y;

                rect.X -= tile.SourceRect.X;
                rect.Y -= tile.SourceRect.Y;

                if (!tile.IsLoaded)
                {
                    // The tile is loaded before it is written so it has storage for the incoming
                    // pixels.
                    tile.Load(true);
                }

                tile.WritePixels(new Int32Rect(offsetX, offsetY, intersectRect.Width, intersectRect.Height),
                                sourceBuffer, sourceBufferSize, sourceBufferStride, rect.X, rect.Y);
            }
        }
    }

    /// <summary>
    /// No bounds check: x must be in 0..TilesX-1 and y in 0..TilesY-1, so request rectangles have
    /// to lie inside the bitmap.
    /// </summary>
    public Tile GetTile(int x, int y)
    {
        return mTiles[x + (y * mTilesX)];
    }

    public int TileWidth
    {
        get { return mTileWidth; }
    }

    public int TileHeight
    {
        get { return mTileHeight; }
    }

    public int TilesX
    {
        get { return mTilesX; }
    }

    public int TilesY
    {
        get { return mTilesY; }
    }

    #region Freezable implementation

    public override double DpiX
    {
        get { return mDpiX; }
    }

    public override double DpiY
    {
        get { return mDpiY; }
    }

    public override PixelFormat Format
    {
        get { return mFormat; }
    }

    public override int PixelWidth
    {
        get { return mPixelWidth; }
    }

    public override int PixelHeight
    {
        get { return mPixelHeight; }
    }

    public override BitmapPalette Palette
    {
        get { return mPalette; }
    }

    /// <summary>
    /// Freezable cloning starts from an empty instance made by the protected constructor.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new TiledBitmap<Tile, TileFactory>();
    }

    /// <summary>
    /// Hides the base Clone so callers get the typed bitmap back without a cast.
    /// </summary>
    public new TiledBitmap<Tile, TileFactory> Clone()
    {
        return (TiledBitmap<Tile, TileFactory>)base.Clone();
    }

    public new TiledBitmap<Tile, TileFactory> CloneCurrentValue()
    {
        return (TiledBitmap<Tile, TileFactory>)base.CloneCurrentValue();
    }

    #endregion

    protected override void CopyCore(CustomBitmap original, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(original, useCurrentValue, willBeFrozen);
    }

    private void Initialize(int pixelWidth, int pixelHeight, double dpiX, double dpiY,
                        PixelFormat pixelFormat, BitmapPalette palette, int tileWidth, int tileHeight)
    {
        // Resets the fallback flag, so every newly built grid reads Source for unloaded tiles by
        // default.
        CopyFromSourceIfMissing = true;

        mDpiX = dpiX;
        mDpiY = dpiY;

        mFormat = pixelFormat;
        mPalette = palette;

        mPixelWidth = pixelWidth;
        mPixelHeight = pixelHeight;

        mTileWidth = tileWidth;
        mTileHeight = tileHeight;

        // Ceiling division: a width of 1000 with 256-pixel tiles gives (1000 + 255) / 256 = 4
        // columns.
        mTilesX = (mPixelWidth + mTileWidth - 1) / mTileWidth;
        mTilesY = (mPixelHeight + mTileHeight - 1) / mTileHeight;

        mTiles = new Tile[mTilesX * mTilesY];

        // Bits rounded up to whole bytes: 24 bpp gives 3 and 1 bpp gives 1. The copy offsets above
        // rely on this value.
        BytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;

        for (int y = 0; y < mTilesY; ++y)
        {
            for (int x = 0; x < mTilesX; ++x)
            {
                Int32Rect sourceRect = new Int32Rect(x * TileWidth, y * TileHeight, TileWidth, TileHeight);

                // Clips edge tiles to the image: with width 1000, the fourth column starts at 768
                // and is 232 pixels wide.
                sourceRect.Width = Math.Min(sourceRect.Width, pixelWidth - sourceRect.X);
                sourceRect.Height = Math.Min(sourceRect.Height, pixelHeight - sourceRect.Y);

                mTiles[x + (y * mTilesX)] = mFactory.Create(sourceRect, mFormat, mPalette);
            }
        }
    }

    /// <summary>
    /// Returns the parts of sourceRect that fall inside loaded tiles, in bitmap coordinates, one
    /// rectangle per loaded tile; parts covered by unloaded tiles are left out.
    /// </summary>
    public List<Int32Rect> GetClippedTileRects(Int32Rect sourceRect)
    {
        List<Int32Rect> tileClippedRects = new List<Int32Rect>();

        int ix0 = sourceRect.X / TileWidth;
        int ix1 = (sourceRect.Right() - 1) / TileWidth;

        int iy0 = sourceRect.Y / TileHeight;
        int iy1 = (sourceRect.Bottom() - 1) / TileHeight;

        for (int y = iy0; y <= iy1; ++y)
        {
            for (int x = ix0; x <= ix1; ++x)
            {
                Tile tile = GetTile(x, y);

                if (tile.IsLoaded)
                {
                    tileClippedRects.Add(sourceRect.Intersect(tile.SourceRect));
                }
            }
        }

        return tileClippedRects;
    }
}
