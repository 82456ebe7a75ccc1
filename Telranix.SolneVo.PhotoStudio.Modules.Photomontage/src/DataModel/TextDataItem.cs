/*
 * Describes one text asset file for the photomontage library. Its pixel size is worked out once,
 * on first read, and its thumbnail is loaded through ThumbnailService and tinted with the current
 * theme's primary text fill colour.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    using Telranix.SolneVo.Controls;
    using Telranix.SolneVo.Core;
    using Telranix.SolneVo.Core.DataModel;
    using Telranix.SolneVo.Imaging;
    using Telranix.SolneVo.Imaging.BitmapSources;
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public partial class TextDataItem : DataItem
    {

        public static readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 320, true);

        /// <summary>
        /// Public and shared: TextDataSource walks these same folders to find the items.
        /// </summary>
        public static string[] SearchPaths = new[] { Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets", "Texts") };

        private Size size;

        /// <summary>
        /// Fixed at first read. A size stored by GetThumbnailAsync counts only if it was stored
        /// before that read.
        /// </summary>
        public override Size Size => sizeLazy.Value;

        protected override string[] GetSearchPaths()
        {
            return SearchPaths;
        }

        /// <summary>
        /// IsPlus items have no size. Otherwise the size recorded by a thumbnail load is used if
        /// one was set, else the image size ThumbnailService reads from FullPath, or Size.Empty if
        /// that read fails.
        /// </summary>
        private Size GetSize() => IsPlus ? Size.Empty : size == Size.Empty ? ThumbnailService.TryGetImageSize(FullPath, out var imageSize) ? new Size(imageSize.Width, imageSize.Height) : Size.Empty : size;
        protected override async Task<BitmapSource> GetThumbnailAsync()
        {
            var bmp = await ThumbnailService.GetThumbnailAsync(FullPath + ThumbExtension, ThumbnailSize, ThumbnailOptions.CacheOnly, default);

            if (bmp != null)
            {
                // Records the source's original pixel size, not the thumbnail's, which is bounded
                // to 320 on its long edge.
                size = new Size(bmp.OriginalPixelWidth, bmp.OriginalPixelHeight);

                var color = Application.Current.TryFindResource("PSTextFillColorPrimary");
                if (color is System.Windows.Media.Color ppt)
                {

                    // Scales the thumbnail's four 8-bit channels in place by the colour bytes; a
                    // byte of 255 leaves its channel unchanged, and 128 roughly halves it.
                    IPP.MulCScale_8u_C4IR(new byte[] { ppt.R, ppt.G, ppt.B, ppt.A }, bmp.Buffer, bmp.Stride, bmp.Bounds());
                }
            }

            return bmp;
        }

        private readonly Lazy<Size> sizeLazy;

        /// <summary>
        /// The id also serves as the title; the size is read on first use.
        /// </summary>
        public TextDataItem(string uniqueId, string fileName)
            : base(uniqueId, fileName, uniqueId)
        {
            sizeLazy = new Lazy<Size>(GetSize);
        }
    }
}
