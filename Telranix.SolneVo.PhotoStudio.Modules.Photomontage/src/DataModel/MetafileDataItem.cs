/*
 * Represents one vector graphic in the photomontage library. The item renders its SVG file into a
 * PNG thumbnail saved beside it, or reloads that PNG on later calls, and it reports a pixel size.
 * GetThumbnailAsync stores a size in _originalSize, and GetSize reads that field first. GetSize
 * runs only once, through the Lazy behind Size, so whichever size is available at the first read
 * of Size is the one the item keeps.
 */
using System;
using System.Windows.Controls;
using SharpVectors.Converters;
using Telranix.SolneVo.Core;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using System.IO;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public partial class MetafileDataItem
        : DataItem
    {
        static MetafileDataItem()
        {
            // The static paths are set once, before any instance exists. Only the module's bundled
            // Graphics folder is searched; UserClipartsPath is the folder
            // MetafileDataSource.AddItem hands to CreateLinkFile for graphics the user adds.
            UserClipartsPath = DirectoryHelper.GetUserDirectory(new [] { "Photomontage", "Graphics", "MyGraphics" });
            SearchPaths = new [] { Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets" , "Graphics") };
        }

        protected override string[] GetSearchPaths()
        {
            return SearchPaths;
        }

        // グラフィック格納場所
        public static string UserClipartsPath;
        public static string[] SearchPaths;

        /// <summary>
        /// A long edge of 80 pixels, used when loading a thumbnail PNG that was saved earlier; the
        /// render path builds its own equal value.
        /// </summary>
        public readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 80);

        // サイズ（ピクセル数）
        private Size _originalSize = Size.Empty;
        private readonly Lazy<Size> _size;

        /// <summary>
        /// The id also serves as the title; the size is read on first use.
        /// </summary>
        public MetafileDataItem(string uniqueId, string fileName)
            : base(uniqueId, fileName, uniqueId)
        {
            // GetSize is deferred until Size is first read, and its result then stays fixed for
            // the item's lifetime.
            _size = new Lazy<Size>(GetSize);
        }

        public override Size Size => _size.Value;
        protected override async Task<BitmapSource?> GetThumbnailAsync()
        {
            // ファイル名
            var svgPath = FullPath;
            // サムネイル名
            var thumbnailPath = svgPath + ThumbExtension;

            // サムネイルがない
            if (!File.Exists(thumbnailPath))
            {
                try
                {
                    // SVG
                    var svgViewbox = new SvgViewbox
                    {
                        UriSource = new Uri(svgPath)
                    };

                    // サムネイルの幅，高さを色々計算して決める
                    var width = System.Math.Max(1, (int) System.Math.Round(svgViewbox.DrawingCanvas.Bounds.Width));
                    // Both bounds are rounded and clamped to at least 1, so an empty or sub-pixel
                    // drawing, such as bounds 0.3 wide, still gives a width of 1 instead of 0.
                    var height = System.Math.Max(1, (int) System.Math.Round(svgViewbox.DrawingCanvas.Bounds.Height));

                    var finalThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 80);
                    
                    // The integer finalWidth and finalHeight come from the drawing bounds by the
                    // 80-pixel long-edge rule. They size the viewbox and, doubled, the render
                    // target.
                    finalThumbnailSize.ComputeSize(width, height, out var finalWidth, out var finalHeight);
                    
                    // サムネイル用に，SVGをレンダリングする
                    var canvas = new Canvas
                    {
                        Width = finalWidth * 2,
                        Height = finalHeight * 2,
                    };
                    canvas.Children.Add(svgViewbox);
                    svgViewbox.Width = finalWidth;
                    svgViewbox.Height = finalHeight;
                    // The canvas is twice the final size and the viewbox is offset by half of it,
                    // which centres the drawing with a margin on every side. For 80×40 the canvas
                    // is 160×80 and the viewbox sits at (40, 20). The halving is integer division,
                    // so an odd width of 81 gives an offset of 40.
                    Canvas.SetLeft(svgViewbox, (finalWidth / 2));
                    Canvas.SetTop(svgViewbox, (finalHeight / 2));
                    
                    var rtb = new RenderTargetBitmap(finalWidth * 2, finalHeight * 2, 96d, 96d, PixelFormats.Pbgra32);
                    // The canvas is never placed in a window, so it is measured and arranged by
                    // hand before it is rendered.
                    canvas.Measure(new Size(finalWidth * 2, finalHeight * 2));
                    canvas.Arrange(new Rect(0, 0, finalWidth * 2, finalHeight * 2));
                    rtb.Render(canvas);
                    
                    // 書き込む
                    using (var outStream = new FileStream(thumbnailPath, FileMode.Create, FileAccess.Write))
                    {
                        // The PNG is written to the path checked above, so the next call takes the
                        // cached branch instead of rendering again.
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(rtb));
                        encoder.Save(outStream);
                    }
                    
                    // The recorded size is that of the rendered bitmap, margins included, not the
                    // drawing bounds that are passed to ThumbnailBitmap below.
                    _originalSize = new Size(finalWidth*2, finalHeight*2);
                    
                    return new ThumbnailBitmap(
                        rtb,
                        // thumbnailは96dpiで生成される 一旦OKとしている
                        width,
                        height,
                        96d,
                        96d
                    );
                }
                // そもそもSVGじゃない？
                catch
                {
                    // Any failure while loading, rendering or writing yields a null thumbnail
                    // instead of an exception.
                    return null;
                }
            }
            else // 既存サムネが残っている場合
            {
                // A PNG left from an earlier render is loaded through ThumbnailService, and the
                // dereference below takes its result to be non-null.
                var thumbnail = await ThumbnailService.GetThumbnailAsync(
                    thumbnailPath,
                    ThumbnailSize,
                    ThumbnailOptions.ReserveFreeThreadPool | ThumbnailOptions.AutoDeleteCache);

                // サムネイルサイズは，元画像のもをコピペ
                _originalSize = new Size(thumbnail!.OriginalPixelWidth, thumbnail.OriginalPixelHeight);

                return thumbnail;
            }
        }

        #region Functions

        private Size GetSize()
        {
            // Sizes are tried in order: the value recorded by GetThumbnailAsync, then the original
            // pixel size of a ThumbnailBitmap already held in _thumbnail, then the image size read
            // from the file. Items with IsPlus set, and items where all three fail, get
            // Size.Empty.
            if (!IsPlus)
            {
                var originalSize = _originalSize;
                if (originalSize != Size.Empty)
                {
                    return originalSize;
                }

                if (_thumbnail is ThumbnailBitmap thumbnailBitmap)
                {
                    return new Size(thumbnailBitmap.OriginalPixelWidth, thumbnailBitmap.OriginalPixelHeight);
                }

                if (ThumbnailService.TryGetImageSize(FullPath, out var imageSize))
                {
                    return new Size(imageSize.Width, imageSize.Height);
                }
            }

            return Size.Empty;
        }

        #endregion
    }
}
