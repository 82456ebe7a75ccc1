/*
 * Applies a white-balance shift and a linear exposure change to the pixels produced by a masked
 * source bitmap. The constructor turns temperature and tint into one 3x3 color matrix and prepares
 * 4096-entry tables for black point, white point and negative exposure; the matrix stays identity
 * when temperature and tint are both zero. CopyPixelsCore lets the base class fill the buffer and
 * then edits it in place: it decodes sRGB to linear, applies the matrix, applies exposure globally
 * or through an exposure mask, then re-encodes. GetLocalAdjustments reports whether that exposure
 * mask changes anything for a region.
 */
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ExposureAndWhiteBalanceBitmap : MaskedBitmapEx
{
    private float _exposure;
    private float _temperature;
    private float _tint;
    private float _blackPoint;
    private float _whitePoint;
    private float _minBlackPoint;
    private bool _isLinearRGB;
    private dng_1d_table _blackWhiteTable;
    private dng_1d_table _exposureTable;
    private ColorMatrix _colorMatrix;

    protected ExposureAndWhiteBalanceBitmap()
    {
        _colorMatrix = ColorMatrix.Identity;
    }

    public ExposureAndWhiteBalanceBitmap(BitmapSource source, ColorSpace cs, double exposure, double temperature, double tint, double blackPoint, double whitePoint, double minBlackPoint, bool isLinearRGB)
        : base(source)
    {
        _colorMatrix = ColorMatrix.Identity;
        _temperature = (float)temperature;
        _tint = (float)tint;
        _exposure = (float)exposure;
        _minBlackPoint = (float)minBlackPoint;
        _blackPoint = (float)blackPoint;
        _whitePoint = (float)whitePoint;
        // The black point goes through the sRGB-to-scRGB conversion and the result overwrites
        // _blackPoint, so the table tests below see the converted value.
        Helpers.ColorHelper.sRgbToScRgb((float)blackPoint, ref _blackPoint);
        _isLinearRGB = isLinearRGB;

        if (!_temperature.IsZero() || !_tint.IsZero())
        {
            XYZ refWhite = ColorUtility.GetRefWhite(cs.Illuminant);
            XYZ whitePointOrigin = refWhite;

            // Convert the origin white point to LAB, so we can adjust the a and b separately to affect temp and tint
            Lab lab = new Lab();
            ColorUtility.XYZ2Lab(whitePointOrigin, ref lab, refWhite);

            // Calculate the perceptual range we should allow these at (50 is a/b for regular adjustments)
            lab.b -= _temperature * 50f;
            lab.a -= _tint * 50f;

            ColorUtility.Lab2XYZ(lab, ref whitePointOrigin, refWhite);
            // The matrix goes RGB to XYZ, then Bradford adaptation from the shifted white back to
            // the reference white, then XYZ to RGB, so it maps the color space onto itself.
            _colorMatrix = cs.RGB2XYZ;
            _colorMatrix.Adaptation(whitePointOrigin, refWhite, AdaptationMethod.Bradford);
            _colorMatrix.Append(cs.XYZ2RGB);
        }

        if (_blackPoint > 0f || _minBlackPoint > 0f || _whitePoint < 1.0f)
        {
            dng_function_exposure_ramp func = new dng_function_exposure_ramp(_whitePoint, _blackPoint, _minBlackPoint);
            _blackWhiteTable = new dng_1d_table(4096);
            _blackWhiteTable.Initialize(func);
        }

        // Only negative exposure builds this table. When black or white points are also set, the
        // ramp is concatenated with the tone curve so that one lookup applies both.
        if (_exposure < 0f)
        {
            // Combine linearly with a black/white only if it exists
            dng_function_exposure_ramp ramp = new dng_function_exposure_ramp(_whitePoint, _blackPoint, _minBlackPoint);
            dng_function_exposure_tone tone = new dng_function_exposure_tone(_exposure);
            _exposureTable = new dng_1d_table(4096);

            if (_blackPoint > 0f || _minBlackPoint > 0f || _whitePoint < 1.0f)
            {
                _exposureTable.Initialize(new dng_1d_concatenate(ramp, tone), false);
            }
            else
            {
                _exposureTable.Initialize(tone);
            }
        }
    }

    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();

        _exposureTable?.Dispose();
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        Int32Rect roi = sourceRect.OffsetTo(0, 0);

        nint data = buffer;
        int dataStride = stride;

        if (!_isLinearRGB)
        {
            SSE.SRGBToRGB_Rgb128F_Lut(data, dataStride, roi);
        }

        if (!_colorMatrix.IsIdentity)
        {
            SSE.ColorTwist_32f_C4IR(data, dataStride, roi, new XMMatrix3x3F(_colorMatrix));
        }

        AdjustParameter parameter = default;
        parameter.BaseValue = _exposure;
        // When MaskHelper is null the call is skipped and parameter keeps its default, so
        // MaskStride is 0 and the unmasked path runs.
        MaskHelper?.GetMaskRoi(sourceRect, MaskSemantic.Exposure, out parameter.MaskBuffer, out parameter.MaskStride);

        if (parameter.MaskStride != 0)
        {
            // The masked call applies exposure per pixel through the mask, with -5 and 5 passed as
            // the range bounds.
            IPP.AdjustExposureLin_32f_C4IMR(data, dataStride, roi, _exposure, parameter.MaskBuffer, parameter.MaskStride, -5f, 5f);
        }
        else
        {
            IPP.AdjustExposureLin_32f_C4IR(data, dataStride, roi, _exposure);
        }

        if (!_isLinearRGB)
        {
            SSE.RGBToSRGB_Rgb128F_Lut(data, dataStride, roi);
        }
    }

    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        List<LocalAdjustment> result = new List<LocalAdjustment>();

        if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Exposure))
        {
            result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Exposure });
        }

        return result;
    }
}
