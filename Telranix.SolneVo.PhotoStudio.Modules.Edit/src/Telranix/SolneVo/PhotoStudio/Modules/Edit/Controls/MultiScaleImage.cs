/*
 * Shows an image pyramid as a grid of tiles, one container per tile, on a canvas taken from the
 * control's template. UpdateAsync takes the levels with level 0 as the reference size and rebuilds
 * the tile list whenever the size, format or level count changes. It then hands every tile the
 * bitmap for its level. SetViewRect picks a level from the zoom factor and passes the indices of
 * the tiles that meet the viewport to the canvas, holding them until OnApplyTemplate if the canvas
 * is not yet known. UpdatePreview paints a stretched low-resolution background behind the tiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls;

public class MultiScaleImage : ItemsControl
{
    #region Properties

    /// <summary>
    /// Pixel format of level 0, set by UpdateAsync and used for every tile bitmap created in
    /// PrepareContainerForItemOverride.
    /// </summary>
    public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(nameof(Format), typeof(PixelFormat),
                                                                                           typeof(MultiScaleImage), new PropertyMetadata(PixelFormats.Default));
    public PixelFormat Format
    {
        get => (PixelFormat)GetValue(FormatProperty);
        set => SetValue(FormatProperty, value);
    }

    /// <summary>
    /// The change handlers only call empty virtual hooks, so a new tile size takes effect only when
    /// UpdateAsync next rebuilds the tiles.
    /// </summary>
    public static readonly DependencyProperty TileWidthProperty = DependencyProperty.Register(nameof(TileWidth), typeof(int),
                                                                                              typeof(MultiScaleImage), new PropertyMetadata(515, OnTileWidthChanged));
    public int TileWidth
    {
        get => (int)GetValue(TileWidthProperty);
        set => SetValue(TileWidthProperty, value);
    }
    private static void OnTileWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((MultiScaleImage)d).OnTileWidthChanged((int)e.OldValue, (int)e.NewValue);
    protected virtual void OnTileWidthChanged(int oldValue, int newValue) { }

    public static readonly DependencyProperty TileHeightProperty = DependencyProperty.Register(nameof(TileHeight), typeof(int),
                                                                                               typeof(MultiScaleImage), new PropertyMetadata(512, OnTileHeightChanged));
    public int TileHeight
    {
        get => (int)GetValue(TileHeightProperty);
        set => SetValue(TileHeightProperty, value);
    }
    private static void OnTileHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((MultiScaleImage)d).OnTileHeightChanged((int)e.OldValue, (int)e.NewValue);
    protected virtual void OnTileHeightChanged(int oldValue, int newValue) { }

    /// <summary>
    /// Level-0 pixel width recorded by UpdateAsync and compared on each call to detect a new image.
    /// </summary>
    public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(nameof(ImageWidth), typeof(int),
                                                                                               typeof(MultiScaleImage), new PropertyMetadata(0));
    public int ImageWidth
    {
        get => (int)GetValue(ImageWidthProperty);
        set => SetValue(ImageWidthProperty, value);
    }

    public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(nameof(ImageHeight), typeof(int),
                                                                                                typeof(MultiScaleImage), new PropertyMetadata(0));
    public int ImageHeight
    {
        get => (int)GetValue(ImageHeightProperty);
        set => SetValue(ImageHeightProperty, value);
    }

    /// <summary>
    /// A plain field rather than a dependency property, so it raises no change notification and
    /// cannot be bound.
    /// </summary>
    private int _levelCount;
    public int LevelCount
    {
        get => _levelCount;
        set => _levelCount = value;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Stays null until OnApplyTemplate; until then SetViewRect parks its result in the two fields
    /// below.
    /// </summary>
    private MultiScaleImageCanvas? _canvas;
    private List<int>? _visibleItems;
    private bool _forceInvalidate;

    #endregion

    #region Constructors

    static MultiScaleImage()
    {
        // Points the control at its theme style, which must supply the PART_Canvas element.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiScaleImage), new FrameworkPropertyMetadata(typeof(MultiScaleImage)));
    }

    #endregion

    #region ItemsControl

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is MultiScaleImageSubImage;
    }
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new MultiScaleImageSubImage();
    }
    /// <summary>
    /// Places the container on the canvas at the tile's destination rectangle in level-0 pixels. It
    /// then gives the container a fresh full-tile bitmap, even for edge tiles, before the tile
    /// fills it.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is MultiScaleImageSubImage target && item is MultiScaleImageTile tile)
        {
            MultiScaleImageCanvas.SetLeft(target, tile.DestinationRect.X);
            MultiScaleImageCanvas.SetTop(target, tile.DestinationRect.Y);
            target.Width = tile.DestinationRect.Width;
            target.Height = tile.DestinationRect.Height;
            // Uses Format, which UpdateAsync assigns before it replaces ItemsSource.
            target.Source = new WriteableBitmap(TileWidth, TileHeight, 96.0, 96.0, Format, null);
            target.Prepare(tile);
        }
    }
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
        base.ClearContainerForItemOverride(element, item);
        if (element is MultiScaleImageSubImage target && item is MultiScaleImageTile tile)
        {
            target.Clear(tile);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sizes the control to width by height and stretches the preview over it. For example, a
    /// 256×171 preview can fill a 6000×4000 area. The background bitmap is reused while its size
    /// and format match the preview.
    /// </summary>
    public void UpdatePreview(BitmapSource preview, int width, int height)
    {
        Width = width;
        Height = height;
        if (preview == null)
        {
            Background = null;
        }
        else
        {
            if (Background is not ImageBrush brush)
            {
                brush = new ImageBrush { Stretch = Stretch.Fill };
                Background = brush;
            }

            if (brush.ImageSource is not WriteableBitmap wb || wb.PixelWidth != preview.PixelWidth || wb.PixelHeight != preview.PixelHeight || wb.Format != preview.Format)
            {
                wb = new WriteableBitmap(preview.PixelWidth, preview.PixelHeight, 96.0, 96.0, preview.Format, null);
                brush.ImageSource = wb;
            }

            // An IppMemoryBitmap is written straight from its buffer. Any other source is copied
            // into the back buffer under Lock, with the back buffer's capacity given as stride
            // times height.
            if (preview is IppMemoryBitmap memory)
            {
                wb.WritePixels(memory.Bounds(), memory.Buffer, memory.BufferSize, memory.Stride);
            }
            else if (preview != null)
            {
                Int32Rect rect = preview.Bounds();
                wb.Lock();
                preview.CopyPixels(rect, wb.BackBuffer, wb.BackBufferStride * wb.PixelHeight, wb.BackBufferStride);
                wb.AddDirtyRect(rect);
                wb.Unlock();
            }
        }
    }
    /// <summary>
    /// Passes the original pixel size so the control keeps full-image dimensions while showing the
    /// thumbnail.
    /// </summary>
    public void UpdatePreview(ThumbnailBitmap preview)
    {
        UpdatePreview(preview, preview.OriginalPixelWidth, preview.OriginalPixelHeight);
    }
    /// <summary>
    /// An empty list resets size, format and level count and clears the tiles, but only if
    /// something was set before. Otherwise, tiles are rebuilt on a change, and every tile is then
    /// updated.
    /// </summary>
    public void UpdateAsync(IList<BitmapSource> source, int timestamp, ParallelOptions options, bool isAsync = true)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        var changed = false;

        if (source.Count == 0)
        {
            if (ImageWidth != 0 || ImageHeight != 0 || LevelCount != 0 || Format != PixelFormats.Default)
            {
                ImageWidth = 0;
                ImageHeight = 0;
                Format = PixelFormats.Default;
                LevelCount = source.Count;
                changed = true;
            }

            if (changed)
            {
                ItemsSource = new List<MultiScaleImageTile>();
            }
        }
        else
        {
            // Only level 0's size and format are compared; the other levels are checked only
            // through the level count.
            if (source[0].PixelWidth != ImageWidth || source[0].PixelHeight != ImageHeight || source[0].Format != Format || source.Count != LevelCount)
            {
                ImageWidth = source[0].PixelWidth;
                ImageHeight = source[0].PixelHeight;
                Format = source[0].Format;
                LevelCount = source.Count;
                changed = true;
            }

            if (changed)
            {
                var tiles = new List<MultiScaleImageTile>();

                var idx = 0;
                // Tile indices run on across levels. For a 2000×1500 level 0 with 515×512 tiles,
                // there are (2000+514)/515 = 4 columns and (1500+511)/512 = 3 rows, so indices 0
                // to 11. A 1000×750 level 1 has factor 2, 2×2 tiles and indices 12 to 15.
                for (var l = 0; l < source.Count; l++)
                {
                    var map = source[l];
                    var factorX = (double)source[0].PixelWidth / map.PixelWidth;
                    var factorY = (double)source[0].PixelHeight / map.PixelHeight;

                    var tilex = (map.PixelWidth + TileWidth - 1) / TileWidth;
                    var tiley = (map.PixelHeight + TileHeight - 1) / TileHeight;

                    for (var y = 0; y < tiley; y++)
                    {
                        for (var x = 0; x < tilex; x++)
                        {
                            // Always a full tile, so at the right and bottom edges it can reach
                            // past the bitmap. Its destination is scaled into level-0 pixels, so
                            // level 1 tile (1,1) maps to (1030,1024,1030,1024).
                            var sourceRect = new Int32Rect(x * TileWidth, y * TileHeight, TileWidth, TileHeight);
                            tiles.Add(new MultiScaleImageTile
                            {
                                Index = idx,
                                Level = l,
                                SourceRect = sourceRect,
                                DestinationRect = new Rect(sourceRect.X * factorX, sourceRect.Y * factorY, sourceRect.Width * factorX, sourceRect.Height * factorY)
                            });
                            ++idx;
                        }
                    }
                }

                ItemsSource = tiles;
            }

            // Runs even when nothing changed, passing each tile its own level's bitmap along with
            // the timestamp and options.
            foreach (MultiScaleImageTile i in Items)
            {
                i.UpdateAsync(source[i.Level], timestamp, options, isAsync);
            }
        }
    }
    /// <summary>
    /// The viewport is in level-0 pixels, like the destination rectangles. When the chosen level is
    /// at or beyond LevelCount, the list is empty and no tile is shown. For example, zoom 0.25 with
    /// two levels selects level 2.
    /// </summary>
    public void SetViewRect(Rect viewport, double zoomFactor, bool forceInvalidate = false)
    {
        var level = GetLevelForZoomFactor(zoomFactor);

        var idxs = new List<int>();

        if (level >= 0 && level < LevelCount)
        {
            idxs = (from c in Items.Cast<MultiScaleImageTile>()
                    where c.DestinationRect.IntersectsWith(viewport) && c.Level == level
                    select c.Index).ToList();
        }

        // Pending state is cleared here so that a later OnApplyTemplate does not replay an older
        // viewport.
        if (_canvas != null)
        {
            _visibleItems = null;
            _forceInvalidate = false;
            _canvas.SetVisibleItems(idxs, forceInvalidate);
        }
        else
        {
            _visibleItems = idxs;
            _forceInvalidate = forceInvalidate;
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _canvas = GetTemplateChild("PART_Canvas") as MultiScaleImageCanvas;

        // Replays the last viewport requested before the template was applied.
        if (_visibleItems != null)
        {
            _canvas.SetVisibleItems(_visibleItems, _forceInvalidate);
            _visibleItems = null;
            _forceInvalidate = false;
        }
    }
    /// <summary>
    /// Takes the floor of the negative base-2 log, clamped at 0. Zoom 1 gives 0, 0.5 gives 1, 0.3
    /// gives 1 and 0.25 gives 2, while any zoom above 1 stays at 0.
    /// </summary>
    public int GetLevelForZoomFactor(double zoomFactor)
    {
        return (int)Math.Max(0, Math.Floor(-Math.Log(zoomFactor, 2.0)));
    }

    #endregion
}
