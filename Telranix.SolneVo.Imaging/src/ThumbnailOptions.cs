using System;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// How ThumbnailService makes a thumbnail. The callers of the modules give the same options
    /// different names, so several names share a value.
    /// </summary>
    [Flags]
    public enum ThumbnailOptions
    {
        None = 0,

        /// <summary>Turns and flips the thumbnail as the EXIF orientation says.</summary>
        RotateAccordingToEXIF = 1 << 0,
        LoadRotation = RotateAccordingToEXIF,
        AdjustRotation = RotateAccordingToEXIF,
        Orient = RotateAccordingToEXIF,
        RotateFlip = RotateAccordingToEXIF,
        RespectOrientation = RotateAccordingToEXIF,
        Exif = RotateAccordingToEXIF,

        /// <summary>Starts from the thumbnail embedded in the file when it has one.</summary>
        UseEmbeddedThumbnail = 1 << 1,
        ThumbnailOnly = UseEmbeddedThumbnail,

        /// <summary>Never makes the thumbnail larger than the decoded image.</summary>
        ShrinkToFit = 1 << 2,
        ResizeIfBigger = ShrinkToFit,

        /// <summary>Scales to the requested length even where it asks not to enlarge.</summary>
        EnforceSize = 1 << 3,
        AllowSuperSample = EnforceSize,

        /// <summary>Mirrors the thumbnail top to bottom.</summary>
        VerticalMirror = 1 << 4,

        /// <summary>Sets ThumbnailBitmap.DateTaken from the metadata (else the file's write time).</summary>
        UseImplicitMetatagDate = 1 << 5,

        /// <summary>Runs an asynchronous request on its own thread rather than on the thread pool.</summary>
        ReserveFreeThreadPool = 1 << 6,

        /// <summary>Decodes the full image (the default; the embedded thumbnail is not used).</summary>
        Decoding = 1 << 7,

        /// <summary>Accepted for the callers; this service keeps no thumbnail cache.</summary>
        CacheOnly = 1 << 8,
        AutoDeleteCache = 1 << 9,
        UseChicot = 1 << 10
    }
}
