/*
 * Represents one raster image in the photomontage library, either bundled or from the user's
 * folders, and can cut it out into a new PNG kept in the user's own folder. Cutout moves the item
 * from Cutting back to Idle, and that state gates CanDrag. When the cutout completes, it replaces
 * the thumbnail, the recorded size and FileName. Delete cancels the shared _cts before deleting.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Core.Enums;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
    public partial class PropDataItem
        : DataItem
    {
        static PropDataItem()
        {
            // The parent of UserPropsPath is a search path, so the user's own image folder is one
            // of its subfolders. LinkPath resolves file names against that same parent.
            UserPropsPath = DirectoryHelper.GetUserDirectory(new [] { "Photomontage", "Images", "MyImages" });
            SearchPaths = new[]
            {
                Path.Combine(DirectoryHelper.ModulesDirectory, "Photomontage", "Assets", "Images"),
                Directory.GetParent(UserPropsPath).FullName,
            };
        }

        protected override string[] GetSearchPaths()
        {
            return SearchPaths;
        }

        public readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 80);

        public static string UserPropsPath;
        public static string[] SearchPaths;

        /// <summary>
        /// The field is passed by reference to CutoutHelper, so Delete cancels whichever source the
        /// field holds at that moment.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private Size _originalSize = Size.Empty;
        private readonly Lazy<Size> _size;

        /// <summary>
        /// The id also serves as the title; the size is read on first use.
        /// </summary>
        public PropDataItem(string uniqueId, string fileName)
            : base(uniqueId, fileName, uniqueId)
        {
            _size = new Lazy<Size>(GetSize);
        }

        public override bool Delete()
        {
            _cts.Cancel();
            return base.Delete();
        }

        public override Size Size => _size.Value;

        public string LinkPath => Path.Combine(Directory.GetParent(UserPropsPath).FullName, FileName);

        public string ThumbPath => LinkPath + ThumbExtension;

        protected override async Task<BitmapSource?> GetThumbnailAsync()
        {
            if (IsPlus)
            {
                // Plus entries return the shared placeholder without touching the file system.
                return s_placeholder;
            }

            var thumbnail = await ThumbnailService.GetThumbnailAsync(
                FullPath, 
                ThumbnailSize,
                ThumbnailOptions.ReserveFreeThreadPool | ThumbnailOptions.AutoDeleteCache);

            return thumbnail;
        }

        public override bool CanDrag => base.CanDrag && State == DataItemState.Idle; // 読み込み中は呼び出し元のデータを削除できないのでOFFにする。

        public void Cutout()
        {
            // Cutting makes CanDrag false until the callback sets Idle again.
            State = DataItemState.Cutting;

            CutoutHelper.CutoutImageAsync(FullPath, ref _cts, img =>
            {
                // ユニークIDは変更しない
                var id = UniqueId;
                
                // The result is saved under UserPropsPath with the unchanged id as its file name;
                // FileMode.Create overwrites any earlier cutout of the same item.
                var path = Path.Combine(UserPropsPath, id);
                
                // The new FileName is relative: the last folder name of UserPropsPath joined with
                // the id, such as MyImages\id. LinkPath then combines that name with the same
                // parent folder.
                var customFile = Path.Combine(Path.GetFileName(UserPropsPath), id);

                #region Save

                using (var outStream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {

                    // The thumbnail is scaled down from the cutout by the 80-pixel long-edge rule
                    // of ThumbnailSize.
                    ThumbnailSize.ComputeSize(img.PixelWidth, img.PixelHeight, out var width, out var height);

                    BitmapSource thumbnail = new ResizedBitmap(img, width, height, IppiInterpolationType.Super);

                    // 切り抜きウインドウを開いたまま終了する場合は，切り抜き後の元画像を参照しているのでロックがかかってしまう
                    // なので、メモリロックする
                    thumbnail = new IppMemoryBitmap(thumbnail);
                    thumbnail.Freeze();

                    var encoder = new PngBitmapEncoder();
                    // The PNG frame carries the full cutout, with the small bitmap as its embedded
                    // thumbnail.
                    encoder.Frames.Add(BitmapFrame.Create(img, thumbnail));
                    encoder.Save(outStream);

                    // The thumbnail field is replaced directly, so the change is raised by hand.
                    _thumbnail = thumbnail;
                    RaisePropertyChanged(nameof(Thumbnail));

                    // LinkPath is still computed from the old FileName here, so this deletion must
                    // come before FileName is reassigned. Any error, such as the file not
                    // existing, is ignored.
                    try
                    {
                        // 元の画像ファイルがリンクだったら消す
                        File.Delete(LinkPath);
                    }
                    catch (Exception)
                    {
                    }

                    // リンクではない
                    FileName = customFile;
                }

                #endregion

                State = DataItemState.Idle;

                // GetSize takes this stored pixel size first when it runs.
                _originalSize = new Size(img.PixelWidth, img.PixelHeight);
                RaisePropertyChanged("CanDrag");
                RaisePropertyChanged("Size");

            });
        }

        private Size GetSize()
        {
            // Same fallback order as in MetafileDataItem: the recorded size, then the original
            // size of a held ThumbnailBitmap, then the size read from the file. Plus items give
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
    }
}
