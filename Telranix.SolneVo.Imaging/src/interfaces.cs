using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Describes a disposable object that provides notification when the current process terminate.
/// </summary>
public interface IDisposableEx : IDisposable
{
    /// <summary>
    /// Occurs when current process terminate.
    /// </summary>
    event EventHandler? Disposed;

    /// <summary>
    /// Gets a value indicating whether current process terminate.
    /// </summary>
    /// <value>An Boolean value indicating whether the current process is terminating.</value>
    bool IsDisposing { get; }

    /// <summary>
    /// Gets a value indicating whether the object was been disposed.
    /// </summary>
    /// <value>An Boolean value indicating whether object was disposed.</value>
    bool IsDisposed { get; }
}

/// <summary>
/// Represents an object that provides informations relative to metadata properties.
/// </summary>
public interface IMetadataProperty
{
    /// <summary>
    /// Gets value of the metadata property as an <see cref="Object"/>.
    /// </summary>
    object? ValueAsObject { get; }

    /// <summary>
    /// Gets description of the metadata property.
    /// </summary>
    string? Description { get; }
}

public interface IMultiScaleImageSource
{
    /// <summary>
    /// The caller owns the buffer. bufferSize must cover stride times the height of sourceRect.
    /// </summary>
    void CopyLayerPixels(int level, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride);

    /// <param name="level"></param>
    /// <param name="tilePositionX"></param>
    /// <param name="tilePositionY"></param>
    /// <param name="tileWidth"></param>
    /// <param name="tileHeight"></param>
    /// <param name="tileOverlap"></param>
    /// <param name="buffer"></param>
    /// <param name="bufferSize"></param>
    /// <param name="stride"></param>
    /// <param name="dirtyRect">A rectangle of modified pixels.</param>
    /// <returns><b>True</b> if tile is updated; otherwise <b>False</b>.</returns>
    /// <remarks>
    /// <para>argument <paramref name="buffer"/> is the address of start buffer corresponding to current tile.</para>
    /// <para>Argument <paramref name="dirtyRect"/> is a rectangle of modified pixels in the current buffer 
    /// and starting coordinate point is <b>(0, 0)</b>. If there is not specified then current tile is never updates.</para>
    /// </remarks>
    bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, IntPtr buffer, int bufferSize, int stride, out Int32Rect dirtyRect);

    /// <remarks>This function is added to allow managed code to call it..</remarks>
    bool RenderTile(int level, int tilePositionX, int tilePositionY, int tileWidth, int tileHeight, int tileOverlap, out Array pixels, out int stride, out Int32Rect dirtyRect);

    PixelFormat Format { get; }
    int PixelWidth { get; }
    int PixelHeight { get; }
    int LevelCount { get; }

    Size GetImageSizeForLevel(int level);
}

public interface IMultiScaleTileSource
{
    /// <summary>
    /// Total size of the image.
    /// </summary>
    Size ImageSize { get; }

    int TotalTileCount { get; }

    int ZoomLimitLevel { get; }

    Size ImageSizeAtLevel(int level);

    double ScaleAtLevel(int level);

    int ColumnsAtLevel(int level);

    int RowsAtLevel(int level);

    int TilesAtLevel(int level);

    Point GetTilePosition(int column, int row);

    Tile TileFromIndex(int index);

    IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel);

    BitmapSource GetTileLayers(int level, int tilePositionX, int tilePositionY);

    int GetTileIndex(Tile tile);

    int GetLevel(double zoomFactor);

    /// <summary>
    /// With ignoreOverlap set, the rectangle excludes the overlap border shared with neighbouring
    /// tiles.
    /// </summary>
    Int32Rect GetTileRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap);

    Int32Rect GetTileSourceRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap);
}

public interface ITileSource2
{
    /// <summary>
    /// Width of the image
    /// </summary>
    int PixelWidth { get; }

    /// <summary>
    /// Height of the image
    /// </summary>
    int PixelHeight { get; }

    /// <summary>
    /// Number of columns of the tiled image.
    /// </summary>
    int Columns { get; }

    /// <summary>
    /// Number of rows of the tiled image.
    /// </summary>
    int Rows { get; }

    /// <summary>
    /// Gets an enumeration of visible tiles.
    /// </summary>
    /// <param name="rectangle">The rectangle to check</param>
    /// <returns>An enumeration of all the tiles that are either fully, or partially within the boundary</returns>
    IEnumerable<Tile2> VisibleTiles(Rect rectangle);

    /// <summary>
    /// Gets the tile for the specified column and row specified by indexing.
    /// </summary>
    /// <param name="tilePositionX">The position of the tile along the x-axis, not relative to the coordinate system.</param>
    /// <param name="tilePositionY">The position of the tile along the y-axis, not relative to the coordinate system.</param>
    /// <returns></returns>
    BitmapSource GetTileLayers(int tilePositionX, int tilePositionY);

    /// <summary>
    /// Given the specified tile, this returns the index in the source of the tile.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns>The index of the tile in the source.</returns>
    int GetTileIndex(Tile2 tile);

    /// <summary>
    /// Given the specified index, this returns the tile in the source.
    /// </summary>
    /// <param name="index"></param>
    /// <returns>The tile in the source.</returns>
    Tile2 TileFromIndex(int index);

    /// <summary>
    /// Given the specified column and row, this returns the position of the tile in the source.
    /// </summary>
    /// <param name="column">The column of the tile.</param>
    /// <param name="row">The row of the tile.</param>
    /// <returns>The position of the tile in the source</returns>
    Point GetTilePosition(int column, int row);

    /// <summary>
    /// Returns a rect that will include the specified column and row.
    /// </summary>
    /// <param name="column">The column at the index.</param><param name="row">The row at the index.</param>
    /// <returns>A Rect that will include the boundaries of the Tile</returns>
    Rect GetTileRect(int column, int row);
}

/// <summary>
/// Buffer remains owned by the implementing object. Rows are Stride bytes apart, and Stride may be
/// larger than the width times the bytes per pixel.
/// </summary>
public interface IBufferedBitmap
{
    /// <summary>
    /// Gets width, in pixels, of the pixel buffer.
    /// </summary>
    int PixelWidth { get; }

    /// <summary>
    /// Gets height, in pixels, of the pixel buffer.
    /// </summary>
    int PixelHeight { get; }

    /// <summary>
    /// Gets format of the pixel buffer.
    /// </summary>
    PixelFormat Format { get; }

    /// <summary>
    /// Gets address of internal buffer.
    /// </summary>
    IntPtr Buffer { get; }

    /// <summary>
    /// Gets number of bytes in each row of pixels of the internal buffer.
    /// </summary>
    int Stride { get; }
}

public interface IPlanarBitmap
{
    bool IsPlanar { get; }
}

public interface IMask
{
    /// <summary>
    /// Invert visibility of the pixels in current instance. 
    /// </summary>
    /// <returns></returns>
    bool Invert();
}

/// <summary>
/// Min and max sizes limit the detection window. ScaleFactor is the step between scan scales, and
/// the neighbor counts set how many overlapping hits a result needs.
/// </summary>
public interface IFaceDetector
{
    int Flags { get; set; }

    Int32Size MaxDetectableEyeSize { get; set; }

    Int32Size MaxDetectableFaceSize { get; set; }

    Int32Size MinDetectableEyeSize { get; set; }

    Int32Size MinDetectableFaceSize { get; set; }

    int MinEyeNeighbors { get; set; }

    int MinFaceNeighbors { get; set; }

    double ScaleFactor { get; set; }

    /// <param name="image">Image to process.</param>
    /// <returns><see cref="Task"/> of <see cref="DetectedFace"/>.</returns>
    Task<DetectedFace[]> DetectFacesAsync(BitmapSource image);

    /// <param name="image">Image to process.</param>
    /// <param name="searchArea">A rectangle whitin image that will contain search area.</param>
    /// <returns><see cref="Task"/> of <see cref="DetectedFace"/>.</returns>
    /// <remarks>Note, if <paramref name="searchArea"/> parameter takes <see cref="Int32Rect.Empty"/> when faces will be detected over the entire image.</remarks>
    Task<DetectedFace[]> DetectFacesAsync(BitmapSource image, Int32Rect searchArea);

    /// <param name="image">Image to process.</param>
    /// <returns><see cref="Task"/> of <see cref="DetectedEye"/>.</returns>
    Task<DetectedEye[]> DetectEyesAsync(BitmapSource image);

    /// <param name="image">Image to process.</param>
    /// <param name="searchArea">A rectangle whitin image that will contain eye search area.</param>
    /// <returns><see cref="Task"/> of <see cref="DetectedEye"/>.</returns>
    /// <remarks>Note, if <paramref name="searchArea"/> parameter takes <see cref="Int32Rect.Empty"/> when eyes will be detected over the entire image.</remarks>
    Task<DetectedEye[]> DetectEyesAsync(BitmapSource image, Int32Rect searchArea);
}
