using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// Applies FastGlobalSmoother Filter to any image source.
  /// </summary>
  /// <remarks>
  /// This bitmap is output only and can only be used as a chained source for another bitmap.
  /// </remarks>
  public class FGSFilteredBitmap : ChainedBitmap
  {
    #region Private members

    private double  m_Lambda;
    private double	m_SigmaColor;
    private double	m_SigmaSpace;
    private int	    m_Mode;
    private PixelFormat	m_DestinationFormat;
    private float[] m_Coeffs = null;

    #endregion

    #region Construtors

    protected FGSFilteredBitmap() : base()
    {
      m_Lambda = 20;
      m_SigmaColor = 7.65;
      m_SigmaSpace = 0.25;
      m_Mode = 3;
    }

    /// <summary>
    /// Create a new bitmap applying FastGlobalSmoother filter from parameters.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destinationFormat">
    /// Format of the output image.
    /// </param>
    /// <param name="lambda">Parameter Lambda</param>
    /// <param name="sigmaColor">Parameter SigmaColor</param>
    /// <returns>When this method returns, contains the new FGSFilteredBitmap object.</returns>
    /// <exception cref="ArgumentNullException">
    /// 	<paramref name="source" /> is null.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// 	<paramref name="destinationFormat" /> is not supported, please see remarks.
    /// </exception>
    /// <remarks>
    /// Input image is 24 bit per pixel color.
    /// destinationFormat can be chosen between:
    /// * PixelFormats.Bgra32
    /// * PixelFormats.Bgr32
    /// * PixelFormats.Rgba64
    /// * PixelFormats.Rgba128Float
    /// </remarks>
    public FGSFilteredBitmap(BitmapSource source, PixelFormat destinationFormat, double lambda = 30, double sigmaColor = 0.03) : base(source)
    {
      m_Lambda = 20;
      m_SigmaColor = 7.65;
      m_SigmaSpace = 0.25;
      m_Mode = 3;

      // Only these four output formats are accepted; any other one throws before any field depends
      // on it.
      if (destinationFormat != PixelFormats.Bgra32 && destinationFormat != PixelFormats.Bgr32 && destinationFormat != PixelFormats.Rgba64 && destinationFormat != PixelFormats.Rgba128Float)
      {
        throw new ArgumentException("Bad destinationFormat");
      }

      m_DestinationFormat = destinationFormat;
      m_Lambda = lambda;
      // sigmaColor is given on a 0..1 scale and stored on the 0..255 scale of 8 bit channels: the
      // default 0.03 becomes 7.65.
      m_SigmaColor = sigmaColor * 255;
    }

    /// <summary>
    /// Create a new bitmap applying FastGlobalSmoother filter from parameters.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destinationFormat">
    /// Format of the output image.
    /// </param>
    /// <param name="lambda">Parameter Lambda</param>
    /// <param name="sigmaColor">Parameter SigmaColor</param>
    /// <returns>When this method returns, contains the new FGSFilteredBitmap object.</returns>
    /// <exception cref="ArgumentNullException">
    /// 	<paramref name="source" /> is null.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// 	<paramref name="destinationFormat" /> is not supported, please see remarks.
    /// </exception>
    /// <remarks>
    /// Input image is 24 bit per pixel color.
    /// destinationFormat can be chosen between:
    /// * PixelFormats.Bgra32
    /// * PixelFormats.Bgr32
    /// * PixelFormats.Rgba64
    /// * PixelFormats.Rgba128Float
    /// </remarks>
    public FGSFilteredBitmap(BitmapSource source, PixelFormat destinationFormat, float[] coeffs, double lambda = 30, double sigmaColor = 0.03) : base(source)
    {
      m_Lambda = 20;
      m_SigmaColor = 7.65;
      m_SigmaSpace = 0.25;
      m_Mode = 3;

      // A null array keeps the standard gray conversion in CopyPixelsCore.
      m_Coeffs = coeffs;

      if (destinationFormat != PixelFormats.Bgra32 && destinationFormat != PixelFormats.Bgr32 && destinationFormat != PixelFormats.Rgba64 && destinationFormat != PixelFormats.Rgba128Float)
      {
        throw new ArgumentException("Bad destinationFormat");
      }

      m_DestinationFormat = destinationFormat;
      m_Lambda = lambda;
      // Same 0..1 to 0..255 scaling as the other constructor, e.g. 0.03 becomes 7.65.
      m_SigmaColor = sigmaColor * 255;
    }
    #endregion

    #region Overrides

    public override PixelFormat Format
    {
      get
      {
        return m_DestinationFormat;
      }
    }

    #endregion

    #region Overrides of InternalBitmap

    /// <summary>
    /// The source is read with a border of ceil(lambda) pixels on every side, so the smoother has
    /// real neighbours at the tile edges; lambda 20 gives a 20 pixel margin.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      // Retrieve image with border to be able to apply filter
      int fborder = (int)Math.Ceiling(m_Lambda);
      IppImage source = new IppImage(this.Source, sourceRect, fborder, IppFormat.ippFormat_8u_C3, true);
      IppImage destination = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, source.BorderInMem, true);
      Int32Rect rect = sourceRect.OffsetTo(0, 0);
      Int32Rect bufferRect = rect.Inflate(source.BorderInMem);
      // bufferRect spans the whole bordered buffer, while later steps use rect, which covers only
      // the requested tile at the origin.
      CV.FastGlobalSmootherFilter(source, source.Stride, CV.CV_8UC3, source, source.Stride, CV.CV_8UC3, destination, destination.Stride, CV.CV_8UC3, bufferRect, m_Lambda, m_SigmaColor, m_SigmaSpace, m_Mode);
      // No longer need source
      source.Dispose();

      // Convert to destination
      IppImage IppImageGray = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1);
      // Without coefficients the standard RGB to gray weights are used; with them, the caller's
      // weights decide each channel's share.
      if (m_Coeffs == null)
      {
        IPP.RGBToGray_8u_C3C1R(destination, destination.Stride, IppImageGray, IppImageGray.Stride, rect);
      }
      else
      {
        IPP.ColorToGray_8u_C3C1R(destination, destination.Stride, IppImageGray, IppImageGray.Stride, rect, m_Coeffs);
      }
      // Result is no longer needed
      destination.Dispose();

      // The source pixels are first written into the caller's buffer in the destination format, so
      // any channels not overwritten next keep their source values.
      Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(Format), Format.IsRGB());

      // The single gray plane is then spread over the colour channels of the buffer, which makes
      // the colour part of the output gray.
      IPP.ConvertSingle(IppImageGray, IppImageGray.Stride, IppImageGray.Format, 0, buffer, stride, IPP.GetIppFormat(Format), 3, rect);
      IppImageGray.Dispose();
    }

    #endregion

    #region Copy

    public new FGSFilteredBitmap Clone()
    {
      return (FGSFilteredBitmap)base.Clone();
    }

    public new FGSFilteredBitmap CloneCurrentValue()
    {
      return (FGSFilteredBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// The base state and the filter parameters of the source are copied.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
      FGSFilteredBitmap source = (FGSFilteredBitmap)sourceBitmap;
      m_Lambda = source.m_Lambda;
      m_SigmaColor = source.m_SigmaColor;
      m_SigmaSpace = source.m_SigmaSpace;
      m_Mode = source.m_Mode;
      m_DestinationFormat = source.m_DestinationFormat;
      m_Coeffs = source.m_Coeffs;
    }

    #endregion
  }
}
