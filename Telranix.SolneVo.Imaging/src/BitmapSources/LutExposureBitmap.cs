/*
 * Applies an exposure curve to pixels through an embedded 2D table whose rows correspond to
 * exposure steps and whose columns map input level to output level. InterpolateTable turns an
 * amount into a 1D dng_1d_table by blending the two rows nearest the amount and resampling along
 * the levels; BlacksWhitesBitmap reuses its table-parameterized overload. CopyPixelsCore lets the
 * base copy fill the buffer first. It then either runs a mask-driven 2D lookup or applies the 1D
 * curve with the IPP routine that matches the format's bytes per channel and channel count.
 * ApplyExposure and ApplyWhiteBalance do similar row blending on plain float arrays, in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class LutExposureBitmap : MaskedBitmapEx
{
    internal static readonly string exposureLutName = "Telranix.SolneVo.Imaging.Luts.exposure_lut.tif";

    /// <summary>
    /// Shared by all instances and loaded once by the static constructor as a single-channel float
    /// image without border; the exposure overload of InterpolateTable and CopyPixelsCore
    /// dereference it with !.
    /// </summary>
    internal static IppImage? exposureAdjustmentLut;

    /// <summary>
    /// GetManifestResourceStream returns null for an unknown name, so a missing resource makes
    /// BitmapDecoder.Create throw and the type initializer fail.
    /// </summary>
    static LutExposureBitmap()
    {
        if (exposureAdjustmentLut is null)
        {
            var assembly          = typeof(LutExposureBitmap).Assembly;
            using var lutStream   = assembly.GetManifestResourceStream(exposureLutName)!;
            var decoder           = BitmapDecoder.Create(lutStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            exposureAdjustmentLut = IppImage.Create(
                decoder.Frames[0],
                decoder.Frames[0].Bounds(),
                0,
                IppFormat.ippFormat_32f_C1);
        }
    }

    public override string ToString()
        => $"{GetType().Name} ({exposure:F2})";

    /// <summary>
    /// Blends rows of lut for an amount in [-1, 1] and samples the blend at samplesCount + 1 evenly
    /// spaced levels. Returns null for a zero amount, which callers treat as no adjustment.
    /// </summary>
    public static unsafe dng_1d_table? InterpolateTable(
        IppImage lut,
        double amount,
        int samplesCount = 256)
    {
        if (amount.IsZero())
            return null;

        // Maps [-1, 1] to [0, 1] and clamps; amount 0.5 becomes 0.75.
        amount = ((amount + 1) * 0.5).Saturate();
        dng_1d_table table = new(samplesCount);
        // The row position is scaled by Height - 2 so that p + 1 stays inside the table even at
        // amount 1. With 34 rows, 0.75 gives 24.0, so p is 24 and the fraction is 0, and the
        // single-row path runs.
        var value = (float)amount * (lut.Height - 2);
        var p = (int)value;
        value -= p; // p and value are the closest blackLUT entries of our alpha

        var argArray = (float*)table.Table;
        // Width - 2 as the top level keeps q + 1 at most Width - 1 when i reaches samplesCount,
        // because coord then equals maxPixelValue exactly.
        var maxPixelValue = lut.Width - 2;
        if (value.IsZero()) // if we are exactly on a lut entry
        {
            var blackLutArray = (float*)lut.FastGetBuffer(p);

            // The inclusive bound writes samplesCount + 1 entries, indices 0 through samplesCount.
            for (var i = 0; i <= samplesCount; i++)
            {
                var coord = (float)i / samplesCount * maxPixelValue;
                var q = (int)coord;
                coord -= q;

                var a = blackLutArray[q];
                var b = blackLutArray[q + 1];
                argArray[i] = MathHelper.Lerp(a, b, coord);
            }
        }
        else
        {
            // Between rows, each row is first sampled along the level axis, and then the two
            // samples are blended by the row fraction.
            var blackLutArrayA = (float*)lut.FastGetBuffer(p);
            var blackLutArrayB = (float*)lut.FastGetBuffer(p + 1);
            for (var i = 0; i <= samplesCount; i++)
            {
                var coord = (float)i / samplesCount * maxPixelValue;
                var q = (int)coord;
                coord -= q;

                var a = MathHelper.Lerp(blackLutArrayA[q], blackLutArrayA[q + 1], coord);
                var b = MathHelper.Lerp(blackLutArrayB[q], blackLutArrayB[q + 1], coord);
                argArray[i] = MathHelper.Lerp(a, b, value);
            }
        }

        // The entry past the last sample repeats it, so the table ends flat at index samplesCount
        // + 1.
        argArray[samplesCount + 1] = argArray[samplesCount];
        return table;
    }

    /// <summary>
    /// Same steps as the overload above, on the embedded exposure table, but amounts span [-5, 5].
    /// (exposure + 5) / 10 maps them to [0, 1], so exposure 1 becomes 0.6; with 34 rows that gives
    /// a row position of 19.2, so p is 19 with fraction 0.2 and the two-row path runs.
    /// </summary>
    public static unsafe dng_1d_table? InterpolateTable(double exposure, int samplesCount = 256)
    {
        if (exposure.IsZero())
            return null;

        exposure = ((exposure + 5) / 10).Saturate();
        dng_1d_table table = new(samplesCount);
        var value = (float)exposure * (exposureAdjustmentLut!.Height - 2);
        var p = (int)value;
        value -= p; // p and value are the closest blackLUT entries of our alpha

        var argArray = (float*)table.Table;
        var maxPixelValue = exposureAdjustmentLut.Width - 2;
        if (value.IsZero()) // if we are exactly on a lut entry
        {
            var blackLutArray = (float*)exposureAdjustmentLut.FastGetBuffer(p);

            for (var i = 0; i <= samplesCount; i++)
            {
                var coord = (float)i / samplesCount * maxPixelValue;
                var q = (int)coord;
                coord -= q;

                var a = blackLutArray[q];
                var b = blackLutArray[q + 1];
                argArray[i] = MathHelper.Lerp(a, b, coord);
            }
        }
        else
        {
            var blackLutArrayA = (float*)exposureAdjustmentLut.FastGetBuffer(p);
            var blackLutArrayB = (float*)exposureAdjustmentLut.FastGetBuffer(p + 1);
            for (var i = 0; i <= samplesCount; i++)
            {
                var coord = (float)i / samplesCount * maxPixelValue;
                var q = (int)coord;
                coord -= q;

                var a = MathHelper.Lerp(blackLutArrayA[q], blackLutArrayA[q + 1], coord);
                var b = MathHelper.Lerp(blackLutArrayB[q], blackLutArrayB[q + 1], coord);
                argArray[i] = MathHelper.Lerp(a, b, value);
            }
        }

        argArray[samplesCount + 1] = argArray[samplesCount];
        return table;
    }
    private float exposure = 0;

    /// <summary>
    /// Decides whether the curve also transforms alpha; CopyPixelsCore folds it into
    /// applyLutToPixelAlpha.
    /// </summary>
    public AlphaChannelUsage AlphaChannelUsage { get; set; }
    public LutExposureBitmap(BitmapSource source, double exposure)
        : base(source)
    {
        this.exposure = (float)exposure;
    }

    /// <summary>
    /// Blends rows p and p + 1 of the row-major lut2D into A, then maps each of the four components
    /// of every pixel through A with linear interpolation. It overwrites argbArray and returns it.
    /// Pixel values outside [0, 1] or exposure outside [-5, 5] can index past A or lut2D, and the
    /// array access then throws. For example, exposure 0 with lutHeight 34 gives a row position
    /// near 16, so row 16 is used almost as is.
    /// </summary>
    public static unsafe float[] ApplyExposure(
        int width,
        int height,
        float[] argbArray,
        float exposure,
        int lutWidth,
        int lutHeight,
        float[] lut2D)
    {
        float[] A = new float[lutWidth];

        float Value = (exposure + 5f) * 0.1f * (lutHeight - 2);
        int p = (int)Value;
        Value -= p; // p and value are the closes blackLUT entries of our alpha

        for (int i = 0; i < lutWidth; i++)
        {
            A[i] = lut2D[p * lutWidth + i] + (lut2D[(p + 1) * lutWidth + i] - lut2D[p * lutWidth + i]) * Value; // interpolation between luts
        }

        float maxPixelValue = lutWidth - 2;
        fixed (float* pThrough = argbArray)
        {
            for (int y = 0; y < height; ++y)
            {
                // Rows are packed with no padding, so each one is width * 4 floats.
                float* pArrayY = pThrough + y * width * 4; // 4 because there is 4 components

                for (int x = 0; x < width; ++x)
                {
                    float valueR = *pArrayY * maxPixelValue;
                    float valueG = *(pArrayY + 1) * maxPixelValue;
                    float valueB = *(pArrayY + 2) * maxPixelValue;
                    float valueA = *(pArrayY + 3) * maxPixelValue;
                    int pR = (int)valueR;
                    int pG = (int)valueG;
                    int pB = (int)valueB;
                    int pA = (int)valueA;
                    valueR -= pR;
                    valueG -= pG;
                    valueB -= pB;
                    valueA -= pA;

                    *pArrayY = (A[pR] + ((A[pR + 1] - A[pR]) * valueR));
                    *(pArrayY + 1) = (A[pG] + ((A[pG + 1] - A[pG]) * valueG));
                    *(pArrayY + 2) = (A[pB] + ((A[pB + 1] - A[pB]) * valueB));
                    *(pArrayY + 3) = (A[pA] + ((A[pA + 1] - A[pA]) * valueA));
                    pArrayY += 4;
                }
            }
        }

        return argbArray;
    }

    /// <summary>
    /// Derives an offset per color from temperature and tint: temperature 1 and tint 0 give 1, 0
    /// and -1, which (v + 5) * 0.1 turns into 0.6, 0.5 and 0.4. Each offset selects and blends two
    /// rows of lut2D into rA, gA and bA, as ApplyExposure does for its single offset. The first
    /// component of each pixel is left as it was. Components 1, 2 and 3 are replaced through rA, gA
    /// and bA, looked up at the levels of those same components.
    /// </summary>
    public static unsafe float[] ApplyWhiteBalance(
        int width,
        int height,
        float[] argbArray,
        float temperature,
        float tint,
        int lutWidth,
        int lutHeight,
        float[] lut2D)
    {
        float[] rA = new float[lutWidth],
                gA = new float[lutWidth],
                bA = new float[lutWidth];

        float valueR = temperature + 0.5f * tint;
        float valueG = -1 * tint;
        float valueB = -1 * temperature + 0.5f * tint;

        valueR = (valueR + 5) * 0.1f;
        valueG = (valueG + 5) * 0.1f;
        valueB = (valueB + 5) * 0.1f;

        valueR *= lutHeight - 2;
        valueG *= lutHeight - 2;
        valueB *= lutHeight - 2;

        int pR = (int)valueR;
        int pG = (int)valueG;
        int pB = (int)valueB;

        valueR -= pR;
        valueG -= pG;
        valueB -= pB;

        for (int i = 0; i < lutWidth; i++)
        {
            rA[i] = lut2D[pR * lutWidth + i] + (lut2D[(pR + 1) * lutWidth + i] - lut2D[pR * lutWidth + i]) * valueR; // interpolation between luts
            gA[i] = lut2D[pG * lutWidth + i] + (lut2D[(pG + 1) * lutWidth + i] - lut2D[pG * lutWidth + i]) * valueG;
            bA[i] = lut2D[pB * lutWidth + i] + (lut2D[(pB + 1) * lutWidth + i] - lut2D[pB * lutWidth + i]) * valueB;
        }

        float maxPixelValue = lutWidth - 2;
        fixed (float* pThrough = argbArray)
        {
            for (int y = 0; y < height; ++y)
            {
                float* pArrayY = pThrough + y * width * 4;

                for (int x = 0; x < width; ++x)
                {
                    float vR = *pArrayY * maxPixelValue;
                    float vG = *(pArrayY + 1) * maxPixelValue;
                    float vB = *(pArrayY + 2) * maxPixelValue;
                    float vA = *(pArrayY + 3) * maxPixelValue;

                    int qR = (int)vR;
                    int qG = (int)vG;
                    int qB = (int)vB;
                    int qA = (int)vA;

                    vR -= qR;
                    vG -= qG;
                    vB -= qB;
                    vA -= qA;

                    *(pArrayY+1) = (rA[qG] + ((rA[qG + 1] - rA[qG]) * vG));
                    *(pArrayY+2) = (gA[qB] + ((gA[qB + 1] - gA[qB]) * vB));
                    *(pArrayY+3) = (bA[qA] + ((bA[qA + 1] - bA[qA]) * vA));
                    pArrayY     += 4;
                }
            }
        }

        return argbArray;
    }

    protected override void CopyPixelsCore(
        Int32Rect   sourceRect,
        nint        buffer,
        int         bufferSize,
        int         stride)
    {
        // The base copy must fill the buffer first, because the lookup and the curve below change
        // it in place.
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // Returns with the base pixels when no exposure mask exists and the global exposure is
        // zero.
        if (!this.TryGetMask(sourceRect, MaskSemantic.Exposure, out var mask, out var maskOffset) &&
            exposure.IsZero())
        {
            return;
        }

        var offsetedRect = sourceRect.OffsetTo(0, 0);
        // True unless AlphaChannelUsage is IgnoreAlpha on a format that has alpha; when it is
        // false, the AC4 variants below leave alpha untouched.
        var applyLutToPixelAlpha = AlphaChannelUsage is not AlphaChannelUsage.IgnoreAlpha ||
                                    !Format.HasAlpha();
        // Mask path: a per-pixel lookup into the 2D table, where exposure + 5 and 0.1 mirror the
        // (exposure + 5) / 10 mapping in InterpolateTable. It passes exposure rather than the
        // clamped sum, and it returns without applying the 1D curve.
        if (mask is not null)
        {
            if (!applyLutToPixelAlpha)
                IPP.LUT2D_32f_AC4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    mask,
                    mask.Stride,
                    exposureAdjustmentLut!,
                    new Int32Size(exposureAdjustmentLut!.Width  - 1,
                                  exposureAdjustmentLut.Height - 1),
                    exposureAdjustmentLut.Stride,
                    exposure + 5,
                    0.1f);
            else
                IPP.LUT2D_32f_C4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    mask,
                    mask.Stride,
                    exposureAdjustmentLut!,
                    new Int32Size(exposureAdjustmentLut!.Width  - 1,
                                  exposureAdjustmentLut.Height - 1),
                    exposureAdjustmentLut.Stride,
                    exposure + 5,
                    0.1f);

            return;
        }

        // Global exposure plus mask offset, held to [-5, 5]; for example 4 + 2 becomes 5.
        var additiveOffset = Math.Clamp(exposure + maskOffset, -5f, 5f);

        if (!additiveOffset.IsZero())
        {
            var channelCount         = Format.ChannelCount();
            var bytesPerChannel      = Format.BytesPerChannel();
            // Not null here, because additiveOffset was just checked to be non-zero, and a zero
            // amount is the only case in which InterpolateTable returns null.
            dng_1d_table table       = InterpolateTable(additiveOffset)!;
            // 8-bit data is treated as one channel spanning width * channelCount values per row,
            // so the curve reaches every byte, alpha included, whatever applyLutToPixelAlpha says.
            if (bytesPerChannel == 1)
                IPP.Curve_8u_C1IR(
                    buffer,
                    stride,
                    new (0,
                         0,
                         sourceRect.Width * channelCount,
                         sourceRect.Height),
                    table.Table,
                    table.Count,
                    true,
                    1f);
            else if (bytesPerChannel == 2)
            {
                // Four 16-bit channels honour applyLutToPixelAlpha; any other channel count falls
                // to the single-channel form over width * channelCount values.
                if (channelCount == 4)
                {
                    if (!applyLutToPixelAlpha)
                        IPP.Curve_16u_AC4IR(
                            buffer,
                            stride,
                            offsetedRect,
                            table.Table,
                            table.Count,
                            true,
                            true);
                    else
                        IPP.Curve_16u_C4IR(
                            buffer,
                            stride,
                            offsetedRect,
                            table.Table,
                            table.Count,
                            true,
                            true);
                }
                else
                {
                    IPP.Curve_16u_C1IR(
                        buffer,
                        stride,
                        new (0,
                             0,
                             sourceRect.Width * channelCount,
                             sourceRect.Height),
                        table.Table,
                        table.Count,
                        true,
                        true);
                }
            }
            else
            {
                // Any other channel size takes the 32-bit float routines, with the same split
                // between four channels and a single channel.
                if (channelCount == 4)
                {
                    if (applyLutToPixelAlpha)
                        IPP.Curve_32f_C4IR(
                            buffer,
                            stride,
                            offsetedRect,
                            table.Table,
                            table.Count,
                            true,
                            true);
                    else
                        IPP.Curve_32f_AC4IR(
                            buffer,
                            stride,
                            offsetedRect,
                            table.Table,
                            table.Count,
                            true,
                            true);
                }
                else
                {
                    IPP.Curve_32f_C1IR(
                        buffer,
                        stride,
                        new (0,
                             0,
                             sourceRect.Width * channelCount,
                             sourceRect.Height),
                        table.Table,
                        table.Count,
                        true,
                        true);
                }
            }
        }
    }

    /// <summary>
    /// Lists Exposure only when MaskHelper exists and the exposure mask for the rect is not
    /// identity; otherwise the list is empty.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var result = new List<LocalAdjustment>();
        if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Exposure) == false)
            result.Add(new LocalAdjustment {Region = sourceRect, Semantics = MaskSemantic.Exposure, });

        return result;
    }
}
