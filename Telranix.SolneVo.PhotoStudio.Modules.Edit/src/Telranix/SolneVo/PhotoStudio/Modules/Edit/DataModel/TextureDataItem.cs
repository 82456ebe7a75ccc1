/*
 * Represents one texture image file found under the module's texture folders and renders its
 * preview thumbnail. The pixel size is read through ThumbnailService only when first needed, and
 * GetReducedSize uses it to choose a working resolution. When the base class already holds a
 * thumbnail, GetThumbnailAsync updates that thumbnail's TexturedBitmap layer with this texture's
 * file and blend mode. The update runs as a task on one scheduler shared by all items, and the
 * static CancellationSource lets callers abandon renders that are still queued.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel
{
    public class TextureDataItem : DataItem
    {
        public readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 300);
        /// <summary>
        /// Roots that GetSearchPaths returns and TextureDataSource scans; each subfolder of a root
        /// becomes one group of textures.
        /// </summary>
        public static string[] SearchPaths = new[]
            {
                Path.Combine(DirectoryHelper.ModulesDirectory, "Edit", "Assets", "Textures")
            };

        public TextureBlendMode BlendMode { get; set; }

        private static readonly TaskScheduler s_taskScheduler =
            new Telranix.SolneVo.Controls.Threading.OrderedTaskScheduler();
        /// <summary>
        /// A render captures the current token when it is queued, so replacing this source does not
        /// affect renders already queued with the old token.
        /// </summary>
        public static CancellationTokenSource CancellationSource = new CancellationTokenSource();

        private readonly Lazy<Size> _size;

        /// <summary>
        /// The blend mode is the one the data source read from the texture's folder name; the
        /// image size is read on first use.
        /// </summary>
        public TextureDataItem(string uniqueId, string fileName, TextureBlendMode blendMode) : base(uniqueId, fileName, uniqueId)
        {
            BlendMode = blendMode;
            _size = new Lazy<Size>(ComputeSize);
        }
        /// <summary>
        /// Items with IsPlus set, or whose size cannot be read, report Size.Empty; the Lazy wrapper
        /// runs this at most once per item.
        /// </summary>
        private Size ComputeSize()
        {
            Int32Size imageSize;
            return !IsPlus && ThumbnailService.TryGetImageSize(FullPath, out imageSize) 
                ? new Size(imageSize.Width, imageSize.Height) 
                : Size.Empty;
        }

        /// <summary>
        /// Cancels the token of every render queued so far, then installs a fresh source so later
        /// renders start uncancelled.
        /// </summary>
        public static void CancelGenerateThumbnail()
        {
            CancellationSource.Cancel();
            CancellationSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Gets the size of the image without requesting the whole image
        /// </summary>
        public override Size Size => _size.Value;

        /// <summary>
        /// Halves the item's own pixel size, rounding up, until it is less than twice the requested
        /// size, and returns the ratio from the request to the result. For a 4000x3000 image and a
        /// 300x225 request both ratios are 0.075, so it halves three times to 500x375 with factor
        /// 0.6.
        /// </summary>
        internal Int32Size GetReducedSize(Int32Size size, out double factor)
        {
            var result = new Int32Size((int)Size.Width, (int)Size.Height);

            // Long edges and short edges are compared separately, and the larger ratio decides
            // when halving stops.
            var sourceHFactor = (double)Math.Max(size.Width, size.Height) / Math.Max(result.Width, result.Height);
            var sourceVFactor = (double)Math.Min(size.Width, size.Height) / Math.Min(result.Width, result.Height);
            factor = Math.Max(sourceHFactor, sourceVFactor);

            // An empty or unreadable item gives a factor that is not positive or divides by zero
            // here, and the size of the result is checked before rendering.
            while (factor > 0 && factor <= 0.5)
            {
                result.Width = (result.Width + 1) >> 1;
                result.Height = (result.Height + 1) >> 1;
                factor *= 2;
            }

            return result;
        }

        protected override string[] GetSearchPaths()
        {
            return SearchPaths;
        }

        protected override async Task<BitmapSource> GetThumbnailAsync()
        {
            var thumbnail = _thumbnail;

            // Generate texture thumbnail
            if (thumbnail != null)
            {
                var token = CancellationSource.Token;
                thumbnail = await Task.Factory.StartNew<BitmapSource>(() =>
                {
                    // Only the first TexturedBitmap in the hierarchy is updated; a thumbnail
                    // without one is copied unchanged.
                    var backgroundImage = thumbnail.GetHierarchy(true).OfType<TexturedBitmap>().FirstOrDefault();
                    if (backgroundImage != null)
                    {
                        var previewSize = GetReducedSize(thumbnail.Size(), out double factor);
                        // A zero or negative size, as an item with an empty Size gives, skips the
                        // texture update.
                        if (previewSize.Width > 0 && previewSize.Height > 0)
                        {
                            var interpolationType = WarpInterpolationType.NearestNeighboor;
                            backgroundImage.Update(FullPath, previewSize, BlendMode, interpolationType, 1, false, 0.5, 0.5);
                        }
                    }

                    var result = new IppMemoryBitmap(_thumbnail);
                    // Freezing lets the copy be used on other threads than the scheduler thread
                    // that created it.
                    result.Freeze();
                    return result;
                }, token, TaskCreationOptions.None, s_taskScheduler);

                return thumbnail;
            }
            else
            {
                return await base.GetThumbnailAsync();
            }
        }
    }
}
