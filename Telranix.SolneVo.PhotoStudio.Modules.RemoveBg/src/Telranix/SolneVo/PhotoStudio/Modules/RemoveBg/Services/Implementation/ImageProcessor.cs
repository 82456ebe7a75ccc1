/*
 * Edits images for a background-removal workflow, mostly by wrapping a BitmapSource in chained
 * bitmap types (resize, blur, format conversion, compositing) and freezing each result so it can
 * no longer change and can be passed between threads. A mask built by GetMaskBySelection drives
 * the background operations. The colour-fill and blurred-background paths both end in
 * ChangeBackgroundAndResizeItBefore, which scales the new background to cover the mask, offsets
 * it, composites it with the source and stores the result through Copy. A few helpers convert to
 * and from System.Drawing through GDI bitmap handles.
 */
using AForge.Imaging.Filters;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using br = System.Drawing;
using BrImaging = System.Drawing.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class ImageProcessor : IImageProcessor
{
    /// <summary>
    /// Returns true only when each of the red, green and blue 256-bin histograms has exactly one
    /// non-empty bin, which means every pixel shares one RGB value. Alpha is ignored, and a null
    /// source gives false.
    /// </summary>
    public bool HasSingleColor(BitmapSource source)
    {
        if (source == null)
            return false;

        new IppMemoryBitmap(source).ComputeHistogram(256, out var hr, out var hg, out var hb, out var ha);
        int numUniqueR = hr.Count(n => n > 0);
        int numUniqueG = hg.Count(n => n > 0);
        int numUniqueB = hb.Count(n => n > 0);

        return numUniqueR == 1 && numUniqueG == 1 && numUniqueB == 1;
    }

    public BitmapSource ResizeProportionally(BitmapSource source, int width)
    {
        // The ratio only shrinks. For example, a 4000x3000 source with a width of 1000 gives a
        // ratio of 4 and a height of 750.
        double ratio = source.PixelWidth > width ? (double)source.PixelWidth / width : 1;
        return Resize(source, (int)Math.Round(source.PixelHeight / ratio), width);
    }

    public bool HasMaskedPixels(BitmapSource mask)
    {
        if (mask == null)
            return false;

        // The threshold is 1% of the pixel count; a 1000x1000 mask gives 10000.
        int theshold = (int)Math.Round(mask.PixelWidth * mask.PixelHeight * 0.01);
        new IppMemoryBitmap(mask).ComputeHistogram(256, out var hr, out var hg, out var hb, out var ha);
        // Only the red channel is read. Bins 0–127 count dark (background) pixels and bins 128–255
        // count bright ones, and both counts must exceed the threshold, so a mask that is almost
        // all one side gives false.
        return hr.Take(128).Sum() > theshold && hr.Skip(128).Sum() > theshold;
    }

    public BitmapSource ChangeBackgroundToColor(BitmapSource source, Color color, BitmapSource? mask = null)
    {
        if (mask == null)
            throw new ArgumentNullException(nameof(mask));

        // The solid canvas is made at the source's pixel size and then passes through the same
        // cover-and-composite path as any other background.
        var background = FillCanvasToColor(color, source.PixelWidth, source.PixelHeight);
        return ChangeBackgroundAndResizeItBefore(source, background, mask);
    }

    public BitmapSource FillCanvasToColor(Color color, int width, int height)
    {
        // AForge's CanvasFill paints the whole rectangle on a 32bpp ARGB GDI+ bitmap, which is
        // then turned into a frozen BitmapSource.
        var canvas = new br.Bitmap(width, height, BrImaging.PixelFormat.Format32bppArgb);
        var brColor = br.Color.FromArgb(color.A, color.R, color.G, color.B);
        var filter = new CanvasFill(new br.Rectangle(0, 0, width, height), brColor);
        filter.ApplyInPlace(canvas);
        var bitmapSource = ConvertBitmapToBitmapSource(canvas);
        bitmapSource.Freeze();

        return bitmapSource;
    }

    public BitmapSource BlurBackground(BitmapSource source, int blur, int grain, BitmapSource? mask = null)
    {
        if (mask == null)
            throw new ArgumentNullException(nameof(mask));

        // Grain is added after blurring, so the blur does not smooth the noise away.
        var blurSource = Blur(source, blur);
        var bluredGrainBackground = Grain(blurSource, grain);
        return ChangeBackgroundAndResizeItBefore(source, bluredGrainBackground, mask);
    }

    public BitmapSource Grain(BitmapSource source, int grain)
    {
        if (grain <= 0)
        {
            return source;
        }

        // The grain percent becomes a fraction (25 gives 0.25), and the pixels are converted to
        // 128-bit float RGBA before dithering.
        var graind = new DitheredBitmap(source.EnsureFormat(PixelFormats.Rgba128Float), (double)grain / 100);
        graind.Freeze();
        return graind;
    }

    public BitmapSource Blur(BitmapSource source, int blur)
    {
        if (blur <= 0)
        {
            return source;
        }

        var bluredBitmap = source;
        // The kernel is always odd. A short edge of 1000 with blur 50 gives round(10)*2+1 = 21,
        // while blur 2 gives round(0.4)*2+1 = 1, which skips blurring.
        int kernelSize = (int)Math.Round(source.ShortEdge() * 0.02 * (blur / 100d)) * 2 + 1;
        if (kernelSize > 1)
        {
            // Three box-blur passes in a row approximate a Gaussian blur.
            bluredBitmap = new BoxBluredBitmap(bluredBitmap, kernelSize);
            bluredBitmap = new BoxBluredBitmap(bluredBitmap, kernelSize);
            bluredBitmap = new BoxBluredBitmap(bluredBitmap, kernelSize);
        }
        // When the kernel is 1, the input itself is frozen and returned.
        bluredBitmap.Freeze();
        return bluredBitmap;
    }

    public BitmapSource GetMaskBySelection(BitmapSource source, BitmapSource selection)
    {
        var maskb = new MyGlobalMattingBitmap(source, selection, CancellationToken.None);
        maskb.ExpandKnownRegionsIterations = 9;
        var sourceInt32Rect = new System.Windows.Int32Rect(0, 0, source.PixelWidth, source.PixelHeight);
        // The matting output is cut to the source's bounds and converted to one-byte Gray8.
        // RemoveBackground depends on that format when it copies one byte per pixel into alpha.
        var mask = new IppFormatConvertedBitmap(new SubpartCachedBitmap(maskb, sourceInt32Rect), PixelFormats.Gray8);
        mask.Freeze();

        return mask;
    }

    public BitmapSource ChangeBackgroundAndResizeItBefore(BitmapSource source, BitmapSource background, BitmapSource? mask = null)
    {
        if (mask == null)
            throw new ArgumentNullException(nameof(mask));

        double ratioX = mask.PixelWidth / background.Width;
        double ratioY = mask.PixelHeight / background.Height;
        // Taking the larger ratio makes the background cover the mask in both directions. For a
        // 1200x800 mask and a 600x600 background, the ratios are 2 and 1.33, so the background
        // becomes 1200x1200.
        double ratio = Math.Max(ratioX, ratioY) * 1.0;
        int newWidth = (int)Math.Round(ratio * background.Width);
        int newHeight = (int)Math.Round(ratio * background.Height);
        var backgroundResized = Resize(background, newHeight, newWidth);
        // The resized background is converted to 24-bit RGB before compositing.
        background = new IppFormatConvertedBitmap(backgroundResized, PixelFormats.Rgb24);
        background.Freeze();
        // The offsets are negative shares of the size surplus: half of the horizontal surplus and
        // all of the vertical surplus. In the 1200x1200 example that gives an X of 0 and a Y of
        // -(1200-800) = -400.
        int skyOffsetX = -(int)Math.Round((backgroundResized.PixelWidth - mask.PixelWidth) * 0.5);
        int skyOffsetY = -(int)Math.Round((backgroundResized.PixelHeight - mask.PixelHeight) * 1.0);

        var resultBitmap = new CompositionBitmap(source, mask, background, CancellationToken.None)
        {
            SkyOffsetX = skyOffsetX,
            SkyOffsetY = skyOffsetY
        };
        resultBitmap.Freeze();

        // Copy turns the lazily evaluated composition into a bitmap held in memory.
        return Copy(resultBitmap);
    }

    public BitmapSource ApplyWatermark(BitmapSource source, BitmapSource watermark)
    {
        // The original format is kept so the result can be converted back after blending in
        // Bgra32. The last AlphaBlendBitmap argument is true when that format has no alpha.
        var pixelFormat = source.Format;
        source = new IppFormatConvertedBitmap(source, PixelFormats.Bgra32);
        source = new AlphaBlendBitmap(source, watermark, false, !pixelFormat.HasAlpha());
        source = new IppFormatConvertedBitmap(source, pixelFormat);
        source.Freeze();

        return source;
    }

    public BitmapSource RemoveBackground(BitmapSource source, BitmapSource? mask = null)
    {
        if (mask == null)
            throw new ArgumentNullException(nameof(mask));

        // Only the mask wrapper is disposed here; the result bitmap is returned to the caller.
        using (var maskIpp = new IppMemoryBitmap(mask))
        {
            var resultIpp = new IppMemoryBitmap(new IppFormatConvertedBitmap(source, PixelFormats.Bgra32));
            // Offset 3 targets the alpha byte of each Bgra32 pixel, so each one-byte mask value
            // becomes that pixel's alpha (0 transparent, 255 opaque). The mask must be
            // single-channel 8-bit, and the copied area is the mask's bounds.
            IPP.Copy_8u_C1C4R(maskIpp.Buffer, maskIpp.Stride, resultIpp.Buffer + 3, resultIpp.Stride, mask.Bounds());
            resultIpp.Freeze();
            return resultIpp;
        }
    }

    public WriteableBitmap AddAlphaChannel(WriteableBitmap source, BitmapSource alpha)
    {
        // The soft distance is 1.5% of the shorter side, clamped to 3–100. For example, 1000x800
        // gives 12, 100x100 gives 2 and is raised to 3, and 10000 pixels gives 150 and is capped
        // at 100.
        int softDist = Math.Max(3, Math.Min(100, (int)Math.Round(Math.Min(source.PixelWidth, source.PixelHeight) * 0.015)));
        alpha = new AlphaToTrimapBitmap(alpha, softDist);
        source.WritePixels(alpha.Bounds(), alpha, 0, 0);
        return source;
    }

    public WriteableBitmap AddAlphaChannel(WriteableBitmap source)
    {
        // The back buffer may only be written while the bitmap is locked. AddDirtyRect before
        // Unlock makes WPF redraw the changed area.
        source.Lock();
        // Sets every byte over the bitmap bounds to 255, using a single-channel routine on the back
        // buffer: each pixel of the one-byte palette bitmap becomes index 255 (foreground).
        IPP.Set_8u_C1R(255, source.BackBuffer, source.BackBufferStride, source.Bounds());
        source.AddDirtyRect(source.Bounds());
        source.Unlock();
        return source;
    }

    public WriteableBitmap CreateBitmapWithColorPalette(int width, int height)
    {
        // All 256 palette entries start transparent, so only indices 0 (red), 128 (yellow) and 255
        // (green) show when a byte map is displayed.
        var colors = new List<Color>(256);
        for (var i = 0; i < 256; i++)
        {
            colors.Add(Colors.Transparent);
        }

        colors[0] = Colors.Red;
        colors[128] = Colors.Yellow;
        colors[255] = Colors.Green;
        return new WriteableBitmap(width, height, 96, 96, PixelFormats.Indexed8, new BitmapPalette(colors));
    }

    public BitmapSource SmoothMask(BitmapSource mask, byte smoothingPixels, BitmapSource source)
    {
        var smoothedbitmap = new EdgeAwareFilteredBitmap(mask, source, smoothingPixels);
        smoothedbitmap.Freeze();

        return smoothedbitmap;
    }

    public BitmapSource ChangeMaskContrast(BitmapSource source, byte contrastPercent)
    {
        // The byte percent gives a factor from 0 to 2.55.
        var bmp = new ContrastBitmap(source, (double)contrastPercent / 100);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource ChangeTemperature(BitmapSource source, sbyte temperaturePercent)
    {
        // An sbyte percent gives a factor from -1.28 to 1.27. The image is white-balanced in
        // 128-bit float RGB and then converted back to its original format.
        var initialFormat = source.Format;
        if (initialFormat != PixelFormats.Rgb128Float)
        {
            source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb128Float);
        }

        source = new WhiteBalanceBitmap(source, (double)temperaturePercent / 100);
        var bmp = new IppFormatConvertedBitmap(source, initialFormat);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource ChangeExposure(BitmapSource source, double exposure)
    {
        var initialFormat = source.Format;
        if (source.Format != PixelFormats.Rgb128Float)
        {
            source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb128Float);
        }
        // Exposure uses the same float-and-back conversion as ChangeTemperature.
        source = new LutExposureBitmap(source, exposure);
        var bmp = new IppFormatConvertedBitmap(source, initialFormat);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource Scale(BitmapSource source, byte scalePercent)
    {
        var scale = (double)scalePercent / 100;
        // A scale of 0 is treated as 100%, so a zero-size transform is never built; the maximum is
        // 2.55.
        scale = scale == 0 ? 1.0 : scale;
        var matrix = new System.Windows.Media.Matrix();
        matrix.Scale(scale, scale);
        var bmp = new WarpAffineBitmap(source, matrix);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource Resize(BitmapSource source, int height, int width)
    {
        // Resize takes height before width, but ResizedBitmap takes width first.
        var bmp = new ResizedBitmap(source, width, height);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource Rotate(BitmapSource source, ImageRotate rotate)
    {
        // The enum's numeric value times 90 gives the angle in degrees.
        var bmp = new RotatedBitmap(source, (double)rotate * 90);
        bmp.Freeze();

        return bmp;
    }

    public BitmapSource Flip(BitmapSource source, ImageSymmetry symmetry)
    {
        var rotateType = br.RotateFlipType.RotateNoneFlipNone;
        // The combined case is tested first because the else-if chain would otherwise stop at
        // LeftRight. With no flags set, no flip is applied.
        if (symmetry.HasFlag(ImageSymmetry.LeftRight) && symmetry.HasFlag(ImageSymmetry.UpDown))
        {
            rotateType = br.RotateFlipType.RotateNoneFlipXY;
        }
        else if (symmetry.HasFlag(ImageSymmetry.LeftRight))
        {
            rotateType = br.RotateFlipType.RotateNoneFlipX;
        }
        else if (symmetry.HasFlag(ImageSymmetry.UpDown))
        {
            rotateType = br.RotateFlipType.RotateNoneFlipY;
        }

        var bmp = new RotateFlipBitmap(source, rotateType);
        bmp.Freeze();

        return bmp;
    }
    public BitmapSource ConvertLinearGradientToImage(Color startColor, Color endColor, double angle, int width, int height)
    {
        var rect = new Rect(0, 0, width, height);
        var dv = new DrawingVisual();

        using (var context = dv.RenderOpen())
        {
            // The RotateTransform turns the brush's default gradient axis by the given angle
            // around the centre of the brush area.
            var brushColor = new LinearGradientBrush()
            {
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(startColor, 0),
                    new GradientStop(endColor, 1)
                },
                RelativeTransform = new RotateTransform(angle, 0.5, 0.5)
            };
            context.DrawRectangle(brushColor, null, new Rect(rect.Size));
        }

        // Rendering at 96 DPI makes the pixel size equal width by height. This result is not
        // frozen.
        var bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(dv);
        return bmp;
    }

    public BitmapSource ConvertRadialGradientToImage(Color startColor, Color endColor, double scale, int width, int height)
    {
        var rect = new Rect(0, 0, width, height);
        var dv = new DrawingVisual();

        using (var context = dv.RenderOpen())
        {
            // The radius in relative units is 0.5 + scale/200: a scale of 0 gives 0.5, so the
            // circle just touches the edges, and a scale of 100 gives 1.0.
            var brushColor = new RadialGradientBrush(startColor, endColor)
            {
                RadiusX = 0.5 + (scale / 100 / 2),
				RadiusY = 0.5 + (scale / 100 / 2)
			};

            context.DrawRectangle(brushColor, null, new Rect(rect.Size));
        }

        var bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(dv);
        return bmp;
    }

    private br.Bitmap ConvertBitmapSourceToBitmap(BitmapSource source)
    {
        using (var outStream = new MemoryStream())
        {
            // The conversion goes through a BMP encoded into a memory stream, which GDI+ then
            // decodes.
            var enc = new BmpBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(source));
            enc.Save(outStream);
            return new br.Bitmap(outStream);
        }
    }

    private BitmapSource ConvertBitmapToBitmapSource(br.Bitmap source)
    {
        // The HBITMAP created here is released once the bitmap source has been made.
        var hBitmap = source.GetHbitmap();
        try
        {
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
        finally
        {
            // Running DeleteObject in finally releases the GDI handle even when creating the
            // BitmapSource throws.
            DeleteObject(hBitmap);
        }
    }

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    public BitmapSource Copy(BitmapSource source)
    {
        var bmp = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, source.Format);
        // ProgressChainedBitmap sources are written in one call. Other sources are copied in
        // strips of 512 rows using at most four threads.
        if (source is ProgressChainedBitmap)
        {
            bmp.WritePixels(source, source.Bounds());
        }
        else
        {
            bmp.WritePixelsTiled(source, source.Bounds(), 0, 0, source.PixelWidth, 512, new ParallelOptions { MaxDegreeOfParallelism = 4 });
        }

        // Bgr32 bitmaps, and Bgra32 ones that CutoutHelper says are not transparent, are re-stored
        // as Rgb24. The intermediate bitmap is disposed once it has been replaced.
        if (bmp.Format == PixelFormats.Bgr32 || (bmp.Format == PixelFormats.Bgra32 && !CutoutHelper.IsTransparent(bmp)))
        {
            // Disable alpha channel manually
            var rgb24Bitmap = new IppMemoryBitmap(new IppFormatConvertedBitmap(bmp, PixelFormats.Rgb24));
            bmp.Dispose();
            bmp = rgb24Bitmap;
        }

        bmp.Freeze();
        return bmp;
    }
}
