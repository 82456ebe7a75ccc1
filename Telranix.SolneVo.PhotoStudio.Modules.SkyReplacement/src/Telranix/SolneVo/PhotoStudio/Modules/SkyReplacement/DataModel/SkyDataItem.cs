/*
 * Describes one sky image: its pixel size, its average colour and a 16-pixel thumbnail, each
 * worked out on first use. Size and MeanColor each come from a Lazy, so they are computed once per
 * instance. Reading the thumbnail (async, or during the mean colour) also records the image's
 * original pixel size in _originalSize. GetSize uses that recorded size when it is already set,
 * and only otherwise asks ThumbnailService for the image size. The static constructor fixes the
 * folders that SkyDataSource scans: the built-in assets folder, then the parent of the user's
 * MySkies folder.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel
{
  public class SkyDataItem : DataItem
  {
    /// <summary>
    /// Folder where link files for user-added skies are created; SkyDataSource.AddItem passes it to
    /// CreateLinkFile.
    /// </summary>
    public static string UserSkiesPath;

    public static string[] SearchPaths;

    protected override string[] GetSearchPaths() => SearchPaths;


    static SkyDataItem()
    {
      UserSkiesPath = DirectoryHelper.GetUserDirectory("SkyReplacement", "Skies", "MySkies");
      // The second entry is the parent of UserSkiesPath, so when a source lists top-level
      // subfolders, MySkies itself shows up as one group folder.
      SearchPaths = new[]
      {
        // Builtin images
        Path.Combine(DirectoryHelper.ModulesDirectory, "SkyReplacement", "Assets", "Skies"),
        Directory.GetParent(UserSkiesPath).FullName
      };
    }

    public SkyDataItem(string uniqueId, string fileName)
      : base(uniqueId, fileName, uniqueId)
    {
      // Both Lazies run at most once, so a Size read before any thumbnail has loaded keeps the
      // probed value even if _originalSize is set later.
      _size = new Lazy<System.Windows.Size>(GetSize);
      _meanColor = new Lazy<Color?>(GetMeanColor);
    }

    private readonly Lazy<System.Windows.Size> _size;

    private Size GetSize()
    {
      if (!IsPlus)
      {
        // Set as a by-product of GetMeanColor or GetThumbnailAsync, which saves probing the file
        // again.
        if (_originalSize != Size.Empty)
          return _originalSize;

        var imageSize = default(Int32Size);
        if (ThumbnailService.TryGetImageSize(FullPath, ref imageSize))
          return new Size(imageSize.Width, imageSize.Height);
      }

      return Size.Empty;
    }

    public override System.Windows.Size Size => _size.Value;

    private readonly Lazy<Color?> _meanColor;
    /// <summary>
    /// A 16-pixel long edge keeps the mean-colour pass small; the same size is used for the
    /// displayed thumbnail.
    /// </summary>
    public readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 16);

    private Size _originalSize = Size.Empty;

    private Color? GetMeanColor()
    {
      if (!IsPlus)
      {
        // Reuses a thumbnail already held by the base class. A freshly loaded one is frozen before
        // it is cached, which makes the WPF bitmap read-only and usable from other threads.
        var thumb = _thumbnail;
        if (thumb == null)
        {
          thumb = ThumbnailService.GetThumbnail(FullPath, ThumbnailSize, ThumbnailOptions.EnforceSize);
          if (thumb != null)
          {
            thumb.Freeze();
            _thumbnail = thumb;
          }
        }

        if (thumb is ThumbnailBitmap thumbnail)
        {
          _originalSize = new Size(thumbnail.OriginalPixelWidth, thumbnail.OriginalPixelHeight);

          // Only 1, 3 and 4 channel formats give a colour; any other count falls through to null.
          var channels = thumbnail.Format.ChannelCount();
          if (channels == 3)
          {
            // IPP's channel-of-interest argument counts from 1, hence the 1 +; for example, with
            // red at index 2 in a BGR layout, channel 3 is averaged.
            IPP.Mean_StdDev_8u_C3CR(thumbnail.Buffer, thumbnail.Stride, thumbnail.Bounds(), 1 + thumbnail.Format.GetChannelIndex(Channel.Red), out var rMean, out _);
            IPP.Mean_StdDev_8u_C3CR(thumbnail.Buffer, thumbnail.Stride, thumbnail.Bounds(), 1 + thumbnail.Format.GetChannelIndex(Channel.Green), out var gMean, out _);
            IPP.Mean_StdDev_8u_C3CR(thumbnail.Buffer, thumbnail.Stride, thumbnail.Bounds(), 1 + thumbnail.Format.GetChannelIndex(Channel.Blue), out var bMean, out _);
            return Color.FromRgb((byte)Math.Round(rMean), (byte)Math.Round(gMean), (byte)Math.Round(bMean));
          }
          if (channels == 4)
          {
            // Four-channel pixels are averaged in managed code by MeanOfChannel rather than by
            // IPP, and any alpha channel is ignored.
            var rMean = MeanOfChannel(thumbnail, thumbnail.Format.GetChannelIndex(Channel.Red), 4);
            var gMean = MeanOfChannel(thumbnail, thumbnail.Format.GetChannelIndex(Channel.Green), 4);
            var bMean = MeanOfChannel(thumbnail, thumbnail.Format.GetChannelIndex(Channel.Blue), 4);
            return Color.FromRgb((byte)Math.Round(rMean), (byte)Math.Round(gMean), (byte)Math.Round(bMean));
          }

          if (channels == 1)
          {
            IPP.Mean_StdDev_8u_C1R(thumbnail.Buffer, thumbnail.Stride, thumbnail.Bounds(), out var mean, out _);
            return Color.FromRgb((byte)Math.Round(mean), (byte)Math.Round(mean), (byte)Math.Round(mean));
          }
        }
      }
      return null;
    }

    public Color? MeanColor => _meanColor.Value;

    /// <summary>
    /// Copies the pixels with a tight stride of PixelWidth * channels, which assumes one byte per
    /// channel. It then sums every channels-th byte, starting at the channel's offset. Example: for
    /// a 2x1 BGRA image with red at index 2, bytes 2 and 6 are added and the total is divided by 2.
    /// </summary>
    private static double MeanOfChannel(BitmapSource bitmap, int channel, int channels)
    {
      var stride = bitmap.PixelWidth * channels;
      var pixels = new byte[stride * bitmap.PixelHeight];
      bitmap.CopyPixels(pixels, stride, 0);
      double sum = 0;
      for (var i = channel; i < pixels.Length; i += channels)
        sum += pixels[i];
      return sum / ((double)bitmap.PixelWidth * bitmap.PixelHeight);
    }

    /// <summary>
    /// An item with IsPlus set gets the shared placeholder and no file is read; for any other item,
    /// a successful load also records the original size for GetSize.
    /// </summary>
    protected override async Task<BitmapSource> GetThumbnailAsync()
    {
      if (IsPlus)
        return s_placeholder;

      var bitmap = await ThumbnailService.GetThumbnailAsync(FullPath, ThumbnailSize, ThumbnailOptions.EnforceSize);
      if (bitmap != null)
        _originalSize = new Size(bitmap.OriginalPixelWidth, bitmap.OriginalPixelHeight);
      return bitmap;
    }
  }
}
