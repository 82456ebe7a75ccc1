/*
 * Applies blacks and whites tone adjustments to pixels that the base masked bitmap has already
 * copied into the caller's buffer. A static constructor loads two embedded TIFF tables as
 * single-channel float images. CopyPixelsCore then handles blacks and afterwards whites. Each is
 * applied either per pixel through a 2D table lookup steered by a mask, or uniformly through a 1D
 * curve built by LutExposureBitmap.InterpolateTable and kept in a static cache keyed by the
 * rounded offset. GetLocalAdjustments reports which of the two masks are not identity for a
 * region.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class BlacksWhitesBitmap : MaskedBitmapEx
{
    private static readonly string BlacksLutTifName  = "Telranix.SolneVo.Imaging.Luts.blacks-1+1.tif";
    private static readonly string WhitesLutTifName  = "Telranix.SolneVo.Imaging.Luts.whites-1+1.tif";
    /// <summary>
    /// Shared by all instances and filled once by the static constructor; CopyPixelsCore
    /// dereferences both tables with !, so they must be loaded before any pixel copy.
    /// </summary>
    private static          IppImage? blacksAdjustmentLut;
    private static          IppImage? whitesAdjustmentLut;
    private                 float     blacksOffset   = 0;
    private                 float     whitesOffset   = 0;
    /// <summary>
    /// Runs once, before the type is first used. GetManifestResourceStream returns null for an
    /// unknown name, so a missing resource makes BitmapDecoder.Create throw and the type
    /// initializer fail. Only the first frame of each TIFF is read, converted to one 32-bit float
    /// channel with no border.
    /// </summary>
    static BlacksWhitesBitmap()
    {
        if (blacksAdjustmentLut is null)
        {
            var assembly = typeof(BlacksWhitesBitmap).Assembly;
            using var blacksLutStream = assembly.GetManifestResourceStream(BlacksLutTifName)!;
            var blacksDecoder = BitmapDecoder.Create(blacksLutStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            blacksAdjustmentLut = IppImage.Create(
                blacksDecoder.Frames[0],
                blacksDecoder.Frames[0].Bounds(),
                0,
                IppFormat.ippFormat_32f_C1);

            using var whitesLutStream = assembly.GetManifestResourceStream(WhitesLutTifName)!;
            var whitesDecoder = BitmapDecoder.Create(whitesLutStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            whitesAdjustmentLut = IppImage.Create(
                whitesDecoder.Frames[0],
                whitesDecoder.Frames[0].Bounds(),
                0,
                IppFormat.ippFormat_32f_C1);
        }
    }

    /// <summary>
    /// Static field initializers run before the static constructor body whatever their textual
    /// order, so these caches exist by then. Both are shared by every instance and hold
    /// dng_1d_table objects keyed by the offset formatted with two decimals.
    /// </summary>
    private static readonly ImagingCache blacksCache = new();
    private static readonly ImagingCache whitesCache = new();

    /// <summary>
    /// The doubles are narrowed to float; they are the global amounts that mask offsets are added
    /// to.
    /// </summary>
    public BlacksWhitesBitmap(BitmapSource source, double blacks, double whites)
        : base(source)
    {
        blacksOffset = (float)blacks;
        whitesOffset = (float)whites;
    }

    protected override void CopyPixelsCore(
        Int32Rect sourceRect,
        nint      buffer,
        int       bufferSize,
        int       stride)
    {
        // The base copy fills buffer first; every adjustment below works in place on that data, so
        // this call must stay ahead of them.
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        var blacksMaskAvailable = this.TryGetMask(sourceRect, MaskSemantic.Blacks,   out var blacksMask, out var blacksMaskOffset);
        var whitesMaskAvailable = this.TryGetMask(sourceRect, MaskSemantic.Whites,   out var whitesMask, out var whitesMaskOffset);

        // Nothing to do when neither mask exists and both global offsets are zero; the base pixels
        // stand as copied.
        if (!(blacksMaskAvailable || whitesMaskAvailable) &&
            blacksOffset.IsZero() &&
            whitesOffset.IsZero())
        {
            return;
        }

        // Global offset plus the mask's offset, held to [-1, 1]; for example 0.8 + 0.5 clamps to
        // 1. Only the uniform-curve paths below use these sums.
        var blacksAdditiveOffset   = Math.Clamp(blacksOffset + blacksMaskOffset, -1f, 1f);
        var whitesAdditiveOffset   = Math.Clamp(whitesOffset + whitesMaskOffset, -1f, 1f);
        // The buffer holds only the requested rect, so processing starts at its origin rather than
        // at sourceRect's position in the source.
        var offsetedRect           = sourceRect.OffsetTo(0, 0);
        var targetPixelFormatAlpha = Format.HasAlpha();

        // With a mask, the 2D lookup varies the adjustment per pixel. It receives blacksOffset
        // rather than the clamped sum, and the table size less one in each axis. The pair
        // blacksOffset + 1 and 0.5 matches the (amount + 1) * 0.5 mapping that InterpolateTable
        // uses. The AC4 variant, by IPP's naming, leaves the alpha channel untouched when the
        // format has one.
        if (blacksMask is not null)
        {
            if (targetPixelFormatAlpha)
                IPP.LUT2D_32f_AC4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    blacksMask,
                    blacksMask.Stride,
                    blacksAdjustmentLut!,
                    new Int32Size(blacksAdjustmentLut!.Width  - 1,
                                  blacksAdjustmentLut.Height - 1),
                    blacksAdjustmentLut.Stride,
                    blacksOffset           + 1,
                    0.5f);
            else
                IPP.LUT2D_32f_C4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    blacksMask,
                    blacksMask.Stride,
                    blacksAdjustmentLut!,
                    new Int32Size(blacksAdjustmentLut!.Width  - 1,
                                  blacksAdjustmentLut.Height - 1),
                    blacksAdjustmentLut.Stride,
                    blacksOffset           + 1,
                    0.5f);
        }
        else if (!blacksAdditiveOffset.IsZero())
        {
            // Offsets that round to the same two decimals share a key, so 0.123 and 0.118 both map
            // to "0.12" and reuse whichever table was first built for that key.
            var key = blacksAdditiveOffset.ToString("F2");
            var table = (dng_1d_table?)blacksCache.Get(key);
            if (table == null)
            {
                table = LutExposureBitmap.InterpolateTable(blacksAdjustmentLut!, blacksAdditiveOffset);
                blacksCache.Set(key, table);
            }

            // The cached curve is applied to every pixel of the rect, with the AC4 variant used
            // here whether or not the pixel format has alpha.
            IPP.Curve_32f_AC4IR(
                buffer,
                stride,
                offsetedRect,
                table!.Table,
                table.Count,
                true,
                true);
        }

        // Whites repeat the blacks steps on the buffer the blacks step has already changed, so the
        // two adjustments compose in this order.
        if (whitesMask is not null)
        {
            if (targetPixelFormatAlpha)
                IPP.LUT2D_32f_AC4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    whitesMask,
                    whitesMask.Stride,
                    whitesAdjustmentLut!,
                    new Int32Size(whitesAdjustmentLut!.Width  - 1,
                                  whitesAdjustmentLut.Height - 1),
                    whitesAdjustmentLut.Stride,
                    whitesOffset           + 1,
                    0.5f);
            else
                IPP.LUT2D_32f_C4IR(
                    buffer,
                    stride,
                    offsetedRect,
                    whitesMask,
                    whitesMask.Stride,
                    whitesAdjustmentLut!,
                    new Int32Size(whitesAdjustmentLut!.Width  - 1,
                                  whitesAdjustmentLut.Height - 1),
                    whitesAdjustmentLut.Stride,
                    whitesOffset           + 1,
                    0.5f);
        }
        else if (!whitesAdditiveOffset.IsZero())
        {
            var key = whitesAdditiveOffset.ToString("F2");
            var table = (dng_1d_table?)whitesCache.Get(key);
            if (table == null)
            {
                table = LutExposureBitmap.InterpolateTable(whitesAdjustmentLut!, whitesAdditiveOffset);
                whitesCache.Set(key, table);
            }

            IPP.Curve_32f_AC4IR(
                buffer,
                stride,
                offsetedRect,
                table!.Table,
                table.Count,
                true,
                true);
        }
    }

    /// <summary>
    /// A semantic is listed only when MaskHelper exists and reports a non-identity mask for the
    /// rect; a null MaskHelper makes the comparison false and yields an empty list.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var result = new List<LocalAdjustment>();
        if (this.MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Blacks) == false)
            result.Add(new LocalAdjustment {Region = sourceRect, Semantics = MaskSemantic.Blacks, });

        if (this.MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Whites) == false)
            result.Add(new LocalAdjustment {Region = sourceRect, Semantics = MaskSemantic.Whites, });

        return result;
    }
}
