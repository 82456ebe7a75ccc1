/*
 * Represents one 3D LUT file and renders its thumbnail by plugging that LUT into the item's cached
 * thumbnail bitmap. The LUT is loaded lazily from FullPath. Thumbnail work runs on one static
 * scheduler under a static cancellation source, which CancelGenerateThumbnail swaps out.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging.BitmapSources;

public partial class LutDataItem : DataItem
{
    /// <summary>
    /// Set by the static constructor to the Luts and Filters asset folders, and returned by
    /// GetSearchPaths.
    /// </summary>
    public static string[] SearchPaths;
    private LutUsage _usage;

    private Lut3D _lut3D;
    private bool _error;

    private static readonly TaskScheduler s_taskScheduler;

    /// <summary>
    /// Cancellation to task when scrolling.
    /// </summary>
    public static CancellationTokenSource ThumbnailCancellation;

    public readonly ImageLength ThumbnailSize = new ImageLength(ImageLengthType.Scale, 0.03);

    protected override string[] GetSearchPaths()
    {
        return SearchPaths;
    }

    /// <summary>
    /// The title is the unique id until the data source sets the localized one.
    /// </summary>
    public LutDataItem(string uniqueId, string fileName) : base(uniqueId, fileName, uniqueId)
    {
    }

    public LutUsage Usage
    {
        get => _usage;
        set => _usage = value;
    }

    // Cancel all remaining tasks to create filter item thumbnail
    public static void CancelGenerateThumbnail()
    {
        // Cancelling first stops queued tasks that hold the old token, and the new source keeps
        // thumbnails requested afterwards from being cancelled too.
        ThumbnailCancellation.Cancel();
        ThumbnailCancellation = new CancellationTokenSource();
    }

    public Lut3D Lut3D
    {
        get
        {
            // A failed load sets _error for good: _lut3D stays null, so later reads retry the
            // constructor, yet the getter keeps returning null even if a retry succeeds.
            if (_lut3D == null)
            {
                try
                {
                    _lut3D = new Lut3D(FullPath);
                }
                catch (Exception)
                {
                    _error = true;
                }
            }

            return _error ? null : _lut3D;
        }
    }

    /// <inheritdoc />
    protected override async Task<BitmapSource> GetThumbnailAsync()
    {
        var thumbnail = _thumbnail;
        var token = ThumbnailCancellation.Token;
        if (_thumbnail != null)
        {
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only the LutBitmap whose Tag equals this item's Usage receives this item's
                    // LUT.
                    var lutBitmap = thumbnail.GetHierarchy(true).OfType<LutBitmap>().FirstOrDefault(b => (LutUsage)b.Tag == Usage);
                    if (lutBitmap != null)
                    {
                        lutBitmap.Lut = Lut3D;
                    }

                    // The rendered copy is frozen so the bitmap can be used from the UI thread
                    // after being built on the scheduler.
                    var result = new IppMemoryBitmap(thumbnail);
                    result.Freeze();
                    return result;
                }
                finally
                {
                    // This runs even after success, so a cancellation that arrives mid-render
                    // throws and discards the finished bitmap.
                    token.ThrowIfCancellationRequested();
                }

            }, token, TaskCreationOptions.None, s_taskScheduler);
        }

        return await base.GetThumbnailAsync();
    }

    static LutDataItem()
    {
        SearchPaths = new[]
        {
            Path.Combine(DirectoryHelper.ModulesDirectory, "Edit", "Assets", "Luts"),
            Path.Combine(DirectoryHelper.ModulesDirectory, "Edit", "Assets", "Filters"),
        };

        s_taskScheduler = new OrderedTaskScheduler();

        ThumbnailCancellation = new CancellationTokenSource();
    }
}
