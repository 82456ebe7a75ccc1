/*
 * Renders the final sky-replaced image in a single full-frame copy. It takes a sky mask, refines
 * it by global matting from the trimap when trimaps are enabled, and optionally smooths and
 * re-contrasts its edges. It then blends the source over a generated sky, or over white when no
 * sky is found. Progress from each stage is mapped onto one 0–100 scale under "SkyReplacement",
 * with ranges that depend on whether matting runs. Masks created during a render are disposed when
 * it ends, but the mask passed to the constructor is not.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using GlobalMattingProgress = SolneVo.Imaging.GlobalMattingProgress;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.CustomBitmaps;

public class FullSkyReplacementBitmap : ProgressChainedBitmap
{
    private readonly Settings _settings;
    private IppMemoryBitmap _invertedMask;
    private ExternalBufferedBitmap _trimap;
    private SkyDataItem _sky;


    public FullSkyReplacementBitmap(
        IppMemoryBitmap image, IppMemoryBitmap mask, ExternalBufferedBitmap trimap, Settings settings, CancellationToken token)
        : base(image, token)
    {
        // Caps worker threads at four. For example, 8 processors give 4 and 2 processors give 2.
        MaxDegreesOfParalellism = System.Math.Min(4, Environment.ProcessorCount);

        _settings      = settings;
        _invertedMask  = mask;
        _trimap        = trimap;
        // Null when no sky in the data source has the chosen SkyId; the sky area is then white.
        _sky           = DataSource<SkyDataSource, SkyDataItem>.Items.FirstOrDefault(e => e.UniqueId == _settings.Sky.SkyId);
    }


    private bool UseTrimap
    {
        // Decides both whether matting runs and which progress ranges the handlers report.
        get { return _settings.Trimap.ReallyUseTrimap(); }
    }

    private bool DoEdges
    {
        get
        {
            // A negative Contrast with zero Smoothing skips the edge pass entirely.
            return _settings.Edge.Contrast > 0 || _settings.Edge.Smoothing > 0;
        }
    }


    public int MaxDegreesOfParalellism { get; set; }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        var fullRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);

        // A default or empty rectangle is read as a request for the whole image.
        if (sourceRect == default || sourceRect.IsEmpty || !sourceRect.HasArea)
        {
            sourceRect = fullRect;
        }

        // Partial copies are rejected because the mask and sky layout are computed over the full
        // frame.
        if (sourceRect != fullRect)
        {
            throw new InvalidOperationException("FullSkyReplacementBitmap can only be copied in one piece.");
        }

        var options = new ParallelOptions { CancellationToken = Token, MaxDegreeOfParallelism = MaxDegreesOfParalellism };

        // Compute the mask
        IppMemoryBitmap mask;
        // Marks a mask created here, so the edge step frees the matting result but never the
        // constructor's mask.
        var disposeMask = false;
        if (UseTrimap)
        {
            // The trimap is read as 8-bit gray to serve as the matting alpha input.
            var alpha = new CastedBitmap(_trimap, PixelFormats.Gray8, null);
            alpha.Freeze();

            var matting = new MyGlobalMattingBitmap(Source, alpha, Token) { MaxDegreesOfParalellism = MaxDegreesOfParalellism };
            matting.Freeze();
            // The handler is attached only while the IppMemoryBitmap constructor pulls pixels from
            // the matting bitmap, and it reports into the 0–50 range.
            matting.Progress += OnMattingProgress;
            mask = new IppMemoryBitmap(matting);
            matting.Progress -= OnMattingProgress;
            mask.Freeze();
            disposeMask = true;
        }
        else
        {
            mask = _invertedMask;
        }

        // Apply edge smoothing
        if (DoEdges)
        {
            var filterInput = mask as BitmapSource;

            // Smoothing becomes an integer filter radius. For example, 0.03 gives 3, while 0.004
            // rounds to 0 and skips the filter.
            var smoothing = (int)System.Math.Round(_settings.Edge.Smoothing * 100);
            if (smoothing > 0)
            {
                // The edge-aware filter is guided by the source image, so mask edges follow image
                // edges.
                filterInput = new EdgeAwareFilteredBitmap(filterInput, Source, smoothing, 0.0001, 1, Token);
                filterInput.Freeze();
            }

            // Contrast is applied after smoothing, on the filtered mask.
            if (!_settings.Edge.Contrast.IsZero())
            {
                filterInput = new ContrastBitmap(filterInput, _settings.Edge.Contrast, Token);
                filterInput.Freeze();
            }

            var previousMask = mask;

            // The chained filters are evaluated only when written into this bitmap, in 768×768
            // tiles using the parallel options.
            mask = new IppMemoryBitmap(filterInput.PixelWidth, filterInput.PixelHeight, filterInput.Format);
            mask.WriteProgress += OnFilteringProgress;
            mask.WritePixelsProgress(filterInput, filterInput.Bounds(), 0, 0, 768, 768, options);
            mask.WriteProgress -= OnFilteringProgress;
            mask.Freeze();

            // Frees the unfiltered matting result, which is no longer referenced; the
            // constructor's mask is kept.
            if (disposeMask)
            {
                previousMask.Dispose();
            }
        }

        // Keep foreground
        if (_sky != null)
        {
            // We don't need a real foreground estimation if we don't decontaminate
            // This can result in severe foreground colour leaks at the edges
            var foregroundHeightRatio = GetForegroundHeightRatio(mask);

            IppImage foreground = null;
            IppImage alpha = null;
            if (_settings.Edge.Decontaminate)
            {
                // The estimator works in 512×512 tiles, and its alpha output is released right
                // away because only the foreground is used.
                var estimator = new FastMultiLevelForegroundEstimator((IppMemoryBitmap)Source, mask);
                estimator.Progress += OnForegroundEstimationProgress;
                estimator.EstimateTiled_8u_C3R(out foreground, out alpha, 512, 512, Token);
                estimator.Progress -= OnForegroundEstimationProgress;

                alpha.Dispose();
            }
            else
            {
                // Wraps the source over its full bounds as the foreground image.
                foreground = new IppImage(Source, Source.Bounds());
            }

            // Compose with sky
            var skySize = _sky.Size;
            // The sky is rendered at the source size in the source format. It is positioned using
            // the foreground height ratio together with the flip, scale, offsets, exposure and
            // temperature from the sky settings.
            var atmosphere = new SkyBitmap(new SkyModel(_sky.FullPath, (int)skySize.Width, (int)skySize.Height) { Exposure = _settings.Sky.Exposure, Temperature = _settings.Sky.Temperature }, Source.PixelWidth, Source.PixelHeight, Source.Format, foregroundHeightRatio, _settings.Sky.Flip, _settings.Sky.Scale, _settings.Sky.HorizontalOffset, _settings.Sky.VerticalOffset, IppiInterpolationType.IPPI_INTER_CUBIC);
            // The airlight is taken from the source and weighted by the mask, before the
            // foreground adaptation needs it.
            var airlight = EstimateAirlight((IppMemoryBitmap)Source, mask);
            var blender = new CompositionBitmap3(Source, mask, foreground, null, atmosphere, Token);
            if (_settings.Sky.ForegroundAdaptation > 0 && _sky.MeanColor != null)
            {
                // Each channel scale is the sky mean divided by the airlight, and the tiny addend
                // avoids division by zero on black channels.
                var scaleR = _sky.MeanColor.Value.R / (airlight.R + 0.00001f);
                var scaleG = _sky.MeanColor.Value.G / (airlight.G + 0.00001f);
                var scaleB = _sky.MeanColor.Value.B / (airlight.B + 0.00001f);
                
                // Normalising by the largest scale keeps every factor at or below 1. For example,
                // sky (200,150,100) over airlight (100,100,100) gives scales 2, 1.5 and 1, which
                // become 1, 0.75 and 0.5. ForegroundAdaptation then blends each factor with 1.
                var overallScale = System.Math.Max(scaleR, System.Math.Max(scaleG, scaleB));

                blender.FgdScaleR = MathHelper.Lerp(1, scaleR / overallScale, _settings.Sky.ForegroundAdaptation);
                blender.FgdScaleG = MathHelper.Lerp(1, scaleG / overallScale, _settings.Sky.ForegroundAdaptation);
                blender.FgdScaleB = MathHelper.Lerp(1, scaleB / overallScale, _settings.Sky.ForegroundAdaptation);
            }

            blender.Freeze();

            // The blend is computed straight into the caller's buffer.
            blender.CopyPixels(sourceRect, buffer, bufferSize, stride);

            OnProgress(new ProgressEventArgs("SkyReplacement", 100));
            
            foreground.Dispose();

            // Only masks created during this render are disposed.
            if (_invertedMask != mask)
            {
                mask.Dispose();
            }
        }
        else
        {
            // Without a sky the sky area is composed over white, as the live render does.
            var blender = new CompositionBitmap(Source, mask, Colors.White, Token) { Decontaminate = _settings.Edge.Decontaminate };
            blender.Freeze();
            blender.CopyPixels(sourceRect, buffer, bufferSize, stride);

            if (_invertedMask != mask)
            {
                mask.Dispose();
            }
        }
    }

    /// <summary>
    /// The returned ratio indicates how much of the image height lies above the bottom lines that are free of foreground.
    /// The function searches the mask to determine how much foreground appears in the image.
    /// </summary>
    private unsafe double GetForegroundHeightRatio(IppMemoryBitmap mask)
    {
        // Counts rows from the bottom whose pixels are all 0xff. For example, 1000 rows with the
        // bottom 200 all 0xff give 800/1000 = 0.8, and a fully 0xff mask gives 0.
        var emptyPixels = 0;
        for (var y = mask.PixelHeight - 1; y >= 0; y--)
        {
            var source = (byte*)mask.BufferAt(0, y);
            var hasForeground = false;
            for (var x = 0; x < mask.PixelWidth; x++)
            {
                // Any value other than 0xff counts as foreground.
                if (*(source + x) != 0xff)
                {
                    hasForeground = true;
                    break;
                }
            }

            // Found line with foreground
            if (hasForeground)
            {
                break;
            }

            // No foreground in this line
            // We found an empty line. Just go up until we find a foreground pixel
            emptyPixels++;
        }

        return (double)(mask.PixelHeight - emptyPixels) / mask.PixelHeight;
    }

    /// <summary>
    /// Computes a weighted mean colour, reading three bytes per image pixel. Each pixel's weight is
    /// 1 − mask/255, so mask 0 counts fully and mask 255 not at all.
    /// </summary>
    private static unsafe Color EstimateAirlight(IppMemoryBitmap image, IppMemoryBitmap mask)
    {
        double red = 0;
        double green = 0;
        double blue = 0;
        double weight = 0;
        for (var y = 0; y < mask.PixelHeight; y++)
        {
            var m = (byte*)image.BufferAt(0, y);
            var mk = (byte*)mask.BufferAt(0, y);
            for (var x = 0; x < mask.PixelWidth; x++)
            {
                // For example, a mask value of 51 gives a weight of 0.8.
                var w = 1.0 - *(mk++) / 255.0;
                red += w * *(m++);
                green += w * *(m++);
                blue += w * *(m++);

                weight += w;
            }
        }

        // When every mask value is 255 the total weight is zero, the sums stay zero, and the
        // result is black.
        if (weight > 0)
        {
            red /= weight;
            green /= weight;
            blue /= weight;
        }
        
        return Color.FromRgb((byte)System.Math.Round(red), (byte)System.Math.Round(green), (byte)System.Math.Round(blue));
    }
    #region Event Handlers

    /// <summary>
    /// Maps matting stages onto 0–50: Gaussian mixtures 0–5, GMM refinement 5–10, flow and
    /// background 10–15, composite-field refinement 15–50, and the 8-to-16-bit conversion reports
    /// 50.
    /// </summary>
    private void OnMattingProgress(object sender, GlobalMattingProgressEventArgs e)
    {
        var ratio = (double)e.Iterations / e.Expected;
        switch (e.Stage)
        {
            case GlobalMattingProgress.ComputeGaussianMixtures:
                ratio *= 5.0;
                break;
            case GlobalMattingProgress.RefinementByGmmIterations:
                ratio = 5.0 + ratio * 5.0;
                break;
            case GlobalMattingProgress.FlowAndBackgroundExtension:
                ratio   = 10.0 + ratio * 5.0;
                break;
            case GlobalMattingProgress.RefinementByCompositeField:
                ratio = 15.0 + ratio * 35.0;
                break;
            case GlobalMattingProgress.ConvertLinearAlpha8BitTo16Bit:
                ratio = 50.0;
                break;
        }

        OnProgress(new ProgressEventArgs("SkyReplacement", ratio));
    }

    private void OnFilteringProgress(object sender, WriteProgressEventArgs e)
    {
        // Filtering covers 50–60 after matting, or 0–20 without it.
        var ratio = UseTrimap
                        ? 50.0 + e.Progress * 10.0
                        : e.Progress * 20.0;   // No matting
        OnProgress(new ProgressEventArgs("SkyReplacement", ratio));
    }

    private void OnCompositionProgress(object sender, WriteProgressEventArgs e)
    {
        // Composition covers 90–100 after matting, or 80–100 without it.
        var ratio = UseTrimap
                        ? 90.0 + e.Progress * 10.0
                        : 80.0 + e.Progress * 20.0;   // No matting
        OnProgress(new ProgressEventArgs("SkyReplacement", ratio));
    }

    private void OnForegroundEstimationProgress(FastMultiLevelForegroundEstimator sender, ProgressEventArgs e)
    {
        // Foreground estimation covers 60–90 after matting, or 20–80 without it.
        var ratio = UseTrimap
                        ? 60.0 + e.Progress * 30.0
                        : 20.0 + e.Progress * 60.0;   // No matting
        OnProgress(new ProgressEventArgs("SkyReplacement", ratio));
    }
    #endregion
}
