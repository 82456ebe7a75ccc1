/*
 * A CustomBitmap whose pixels live in an IppImage that it owns. The image is either allocated
 * blank from a size and format or copied from a clipped region of another BitmapSource, optionally
 * with a border. Size, format and DPI are cached in fields and reported through the BitmapSource
 * overrides. Pixel reads copy bytes out of the image. WritePixels copies a compatible source
 * straight into the image buffer at a destination point. DisposeUnmanagedResources releases the
 * image, after which InternalImage2 is expected to throw.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class IppMemoryBitmap : CustomBitmap
{
    /// <summary>
    /// Owned by this object; it is disposed and set to null in DisposeUnmanagedResources.
    /// </summary>
    protected IppImage _image;

    protected int _pixelWidth;
    protected int _pixelHeight;
    protected double _dpiX;
    protected double _dpiY;
    protected PixelFormat _pixelFormat;
    protected ImageMetadata _metadata;
    protected bool _isDownloading;
    /// <summary>
    /// Set only by the source constructor, and reused when a download completes so the rebuilt
    /// image gets the same border.
    /// </summary>
    private int m_border;

    public IppImage InternalImage2
    {
        get
        {
            ThrowIfDisposed();
            return _image;
        }
    }

    protected IppMemoryBitmap()
    {
        _dpiX = 96;
        _dpiY = 96;
    }

    public IppMemoryBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, int border = 0)
    {
        _dpiX = 96;
        _dpiY = 96;

        // Packed Bgr formats are rejected before any memory is allocated.
        if (pixelFormat == PixelFormats.Bgr101010 || pixelFormat == PixelFormats.Bgr555 || pixelFormat == PixelFormats.Bgr565)
        {
            throw new NotSupportedException($"PixelFormat '{pixelFormat}' is not supported!");
        }


        // The border is applied equally to all four sides.
        _image = new IppImage(pixelWidth, pixelHeight, IPP.GetIppFormat(pixelFormat), new Int32Thickness(border), pixelFormat.IsRGB(), "1");

        _pixelWidth = pixelWidth;
        _pixelHeight = pixelHeight;
        _pixelFormat = pixelFormat;
    }

    public IppMemoryBitmap(BitmapSource source, Int32Rect sourceRect, int border = 0)
    {
        _dpiX = 96;
        _dpiY = 96;

        m_border = border;

        if (source.Format == PixelFormats.Bgr101010 || source.Format == PixelFormats.Bgr555 || source.Format == PixelFormats.Bgr565)
        {
            throw new NotSupportedException($"PixelFormat '{source.Format}' is not supported!");
        }

        if (!sourceRect.HasArea)
        {
            throw new EmptyRectException(sourceRect, nameof(sourceRect));
        }


        // The IsDownloading getter is read inside a try block, so a getter that throws is treated
        // as not downloading.
        var downloading = false;
        try
        {
            downloading = source.IsDownloading;
        }
        catch (Exception)
        {
        }
        if (downloading)
        {
            throw new ArgumentException(
                "Cannot process a downloading BitmapSource. Object must be fully downloaded prior to method call.",
                "sourceImage");
        }

        {
            // The rect is clipped to the source bounds. For example, a 100x100 source with rect
            // (90,90,20,20) becomes (90,90,10,10). A rect lying fully outside the source clips to
            // zero size and throws below.
            sourceRect = sourceRect.Intersect(source.Bounds());

            if (sourceRect.Width == 0 || sourceRect.Height == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceRect));
            }

            _pixelWidth = sourceRect.Width;
            _pixelHeight = sourceRect.Height;
            _pixelFormat = source.Format;
            _dpiX = source.DpiX;
            _dpiY = source.DpiY;
        }

        if (downloading)
        {
            RegisterDownloadEventSource(source);
        }
        else
        {
            _image = new IppImage(source, sourceRect, m_border);

            // The cached dimensions follow the size the IppImage actually produced, so PixelWidth
            // and PixelHeight match the memory.
            if (_image.Width != _pixelWidth || _image.Height != _pixelHeight)
            {
                _pixelWidth = _image.Width;
                _pixelHeight = _image.Height;
            }
        }
    }

    public Int32Thickness BorderInMem => _image.BorderInMem;

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // The null check skips the copy when no image exists, as after the protected constructor.
        if (InternalImage2 != null)
        {
            Int32Rect rect = sourceRect.OffsetTo(0, 0);

            // The width is converted to bytes so the single-channel 8-bit copy moves whole pixels.
            // For example, 10 pixels of Bgra32 become 40 bytes per row.
            rect.Width *= Format.BytesPerPixel();

            IPP.Copy_8u_C1R(InternalImage2[sourceRect.X, sourceRect.Y], InternalImage2.Stride, buffer, stride, rect);
        }
    }

    protected override void OnSourceDownloadCompleted(object sender, EventArgs e)
    {
        var source = (BitmapSource)sender;

        // The full source bounds are used here. The download flag is cleared before the base
        // handler runs, so listeners already see the bitmap as complete.
        _image = new IppImage(source, source.Bounds(), m_border);
        _isDownloading = false;

        base.OnSourceDownloadCompleted(sender, e);
    }

    public event EventHandler<WriteProgressEventArgs> WriteProgress;

    public async Task WritePixelsAsync(BitmapSource bitmapSource, Int32Rect sourceRect, int destinationX, int destinationY, int tileWidth, int tileHeight, ParallelOptions options = null)
    {
        // Runs the write on a thread-pool thread; awaiting the task rethrows any exception from
        // the write.
        await Task.Run(() => WritePixelsProgress(bitmapSource, sourceRect, destinationX, destinationY, tileWidth, tileHeight, options));
    }

    public bool WritePixels(BitmapSource bitmapSource, Int32Rect sourceRect, int destinationX, int destinationY)
    {

        // default(Int32Rect) is the empty rect, so any empty rect means the whole source.
        if (sourceRect == default(Int32Rect) || sourceRect.IsEmpty || sourceRect == Int32Rect.Empty)
        {
            sourceRect = bitmapSource.Bounds();
        }

        // Bytes per pixel are rounded up, for example 24 bits gives 3 and 1 bit gives 1. Only
        // these byte sizes are compared, so two different formats with equal sizes are accepted.
        int sourceBytesPerPixels = (bitmapSource.Format.BitsPerPixel + 7) / 8;
        int bytesPerPixels = (Format.BitsPerPixel + 7) / 8;

        if (sourceBytesPerPixels != bytesPerPixels)
        {
            throw new InvalidOperationException("Formats mismatch");
        }

        // Pixels land at the destination point inside the buffer, with the buffer size remaining
        // from that point and this image's stride passed as limits.
        IntPtr buffer = BufferAt(destinationX, destinationY);
        int stride = Stride;
        // For example, with a destination address 400 bytes past Buffer and BufferSizeAtOrigin of
        // 10000, the limit becomes 9600 bytes.
        int bufferSize = InternalImage2.BufferSizeAtOrigin - (int)(buffer.ToInt64() - Buffer.ToInt64());
        bitmapSource.CopyPixels(sourceRect, buffer, bufferSize, stride);

        return true;
    }
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
    }

    /// <summary>
    /// The image is released and nulled before the base class disposes its own resources.
    /// </summary>
    protected override void DisposeUnmanagedResources()
    {
        _image?.Dispose();
        _image = null;

        base.DisposeUnmanagedResources();
    }

    protected override bool FreezeCore(bool isChecking)
    {
        // Freezing is always reported as possible.
        return true;
    }


    /// <summary>
    /// IMPORTANT: do NOT free this buffer IT IS OWNED BY THIS OBJECT
    /// You must first copy it
    /// </summary>
    public IntPtr Buffer => InternalImage2.Buffer;

    public int BufferSize => InternalImage2.BufferSize;

    /// <summary>
    /// Size of one line in memory
    /// </summary>
    public int Stride => InternalImage2.Stride;

    // BitmapSource implementation
    public override bool IsDownloading => _isDownloading;

    /// <summary>
    /// The width of pixels, read from the source or its cropped subset.
    /// </summary>
    public override int PixelWidth => _pixelWidth;

    /// <summary>
    /// The height of pixels, read from the source or its cropped subset.
    /// </summary>
    public override int PixelHeight => _pixelHeight;

    public override double DpiX => _dpiX;

    public override double DpiY => _dpiY;

    public void SetDpi(double dpi)
    {
        // Sets both axes to the same value.
        _dpiX = _dpiY = dpi;
    }

    /// <summary>
    /// The format given from the source or its cropped subset.
    /// </summary>
    public override PixelFormat Format => _pixelFormat;

    public override BitmapPalette Palette => null;

    public void ComputeHistogram(int bins, out int[] histR, out int[] histG, out int[] histB, out int[] histA)
    {
        // Fills one array per channel, each with the given number of bins, computed by the
        // IppImage.
        InternalImage2.Histogram(bins, out histR, out histG, out histB, out histA);
    }

    #region Unsupported chainable methods
    public new IppMemoryBitmap Clone()
    {
        // Returns the base clone cast to this type, so chained calls keep the derived type.
        return (IppMemoryBitmap)base.Clone();
    }

    public new IppMemoryBitmap CloneCurrentValue()
    {
        return (IppMemoryBitmap)base.CloneCurrentValue();
    }

    #endregion
}

/// <summary>
/// Carries a progress value that is fixed at construction. The constructor is internal, so only
/// this assembly creates these arguments.
/// </summary>
public class WriteProgressEventArgs : EventArgs
{
    private double m_progress;
    public double Progress => m_progress;

    internal WriteProgressEventArgs(double percentComplete)
    {
        m_progress = percentComplete;
    }
}
