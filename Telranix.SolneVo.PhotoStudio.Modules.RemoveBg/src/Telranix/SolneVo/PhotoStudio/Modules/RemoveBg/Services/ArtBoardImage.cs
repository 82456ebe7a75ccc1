/*
 * Mutable holder for one image being edited: source, mask, writable user-defined mask, thumbnail,
 * modified result, file name and metadata, all nullable and unset by default.
 */
using System.Windows.Media.Imaging;

using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class ArtBoardImage
{
    public BitmapSource? Mask { get; set; }

    public BitmapSource? Source { get; set; }

    public BitmapSource? Thumbnail { get; set; }

    public string? FileName { get; set; }

    public BitmapSource? ModifiedImage { get; set; }

    public WriteableBitmap? UserDefinedMask { get; set; }
    public CompatibleBitmapMetadata? Metadata { get; set; }
}
