/*
 * Produces clarity and texture local-contrast effects by splitting the source into detail layers
 * and scaling them. Clarity uses a fast global smoother driven by Lambda and SigmaColor, and
 * texture uses a guided filter driven by Radius and Epsilon. Each effect subtracts a smoothed copy
 * from the input to get its detail. CopyPixelsCore reads Source itself into a bordered float image
 * and picks a path for clarity only, texture only or both. It then writes the result into the
 * buffer and saturates it. DesiredBorder and the border computed in CopyPixelsCore use the same
 * formulas, so both filters get enough surrounding pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ClarityBitmap : MaskedBitmapEx
{
    private float mClarity;
    private float mTexture;
    /// <summary>
    /// Leaves both amounts at zero, so unless a mask supplies an offset, CopyPixelsCore falls
    /// through to the base copy.
    /// </summary>
    protected ClarityBitmap()
    {
    }

    public ClarityBitmap(BitmapSource source, double clarity, double texture)
        : base(source)
    {
        mClarity = (float)clarity;
        mTexture = (float)texture;
    }

    /// <summary>
    /// Filter parameters read on every CopyPixelsCore call; the properties below change them with
    /// no range check, and later copies see the new values.
    /// </summary>
    private int    mRadius     = 30;
    private double mEpsilon    = 0.01;
    private double mLambda     = 30;
    private double mSigmaColor = 0.03;

    public int Radius
    {
        get => mRadius;
        set => mRadius = value;
    }

    public double Epsilon
    {
        get => mEpsilon;
        set => mEpsilon = value;
    }

    public double Lambda
    {
        get => mLambda;
        set => mLambda = value;
    }

    public double SigmaColor
    {
        get => mSigmaColor;
        set => mSigmaColor = value;
    }

    /// <summary>
    /// Border for the worst case, with both effects on. With the defaults, Lambda 30 gives 30 and
    /// Radius 30 &lt;&lt; 2 gives 120, so the border is 120 pixels; each term is at least 1.
    /// </summary>
    public override int DesiredBorder
    {
        get
        {
            var borderFastSmoother    = (int)Math.Max(1, Math.Ceiling(mLambda));
            var borderGuidedSmoother  = Math.Max(1, mRadius << 2);

            return Math.Max(borderFastSmoother, borderGuidedSmoother);
        }
    }

    protected override void CopyPixelsCore(
        Int32Rect sourceRect,
        nint      buffer,
        int       bufferSize,
        int       stride)
    {
        var clarityMaskAvailable   = TryGetMask(sourceRect, MaskSemantic.Clarity, out var clarityMask, out var clarityMaskOffset);
        var textureMaskAvailable   = TryGetMask(sourceRect, MaskSemantic.Texture, out var textureMask, out var textureMaskOffset);

        // With no mask and both amounts zero, the base copy is the result and the final Saturate
        // call is not reached.
        if (!(clarityMaskAvailable || textureMaskAvailable) &&
            mClarity.IsZero() &&
            mTexture.IsZero())
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }

        // Amounts plus mask offsets, held to [-1, 1]; for example -0.4 + -0.9 gives -1.
        var additiveClarity        = Math.Clamp(mClarity + clarityMaskOffset, -1f, 1f);
        var additiveTexture        = Math.Clamp(mTexture + textureMaskOffset, -1f, 1f);
        var offsetedRect           = sourceRect.OffsetTo(0, 0);
        // An effect runs if it has a mask, even when its amount sums to zero, or if its clamped
        // amount is non-zero.
        var effectClarity          = clarityMask is not null || !additiveClarity.IsZero();
        var effectTexture          = textureMask is not null || !additiveTexture.IsZero();
        // Only effects that run contribute to the border. A texture-only pass with Radius 30 reads
        // 120 pixels around the rect; a clarity-only pass with Lambda 30 reads 30.
        var borderFastSmoother     = effectClarity ? (int)Math.Max(1, Math.Ceiling(mLambda)) : 0;
        var borderGuidedSmoother   = effectTexture ? Math.Max(1, mRadius << 2) : 0;
        var border                 = Math.Max(borderFastSmoother, borderGuidedSmoother);

        // Reads the source pixels directly, with the border around sourceRect, instead of going
        // through the base copy; buffer receives the result only through the copies below.
        using var inputImage       = IppImage.Create(
            Source,
            sourceRect,
            border);

        if (effectClarity &&
            effectTexture)
        {
            // Both effects: each detail layer is the input minus its smoothed copy, and both are
            // computed from the same unaltered input before either is added back.
            var hazeMask    = IppImage.FastGlobalSmootherFilter(inputImage, mLambda, mSigmaColor, 3);
            var first       = IppImage.Subtract(inputImage, hazeMask);
            // Released as soon as the detail is taken, before the guided filter allocates its own
            // output.
            hazeMask.Dispose();
            // Each layer is weighted as in the single-effect path: the clamped offset, or per pixel
            // the global amount plus the mask, held to [-1, 1].
            if (clarityMask is null)
                first.Multiply(new[] { additiveClarity });
            else
            {
                using var clarityWeight = IppImage.Add(clarityMask, additiveClarity);
                clarityWeight.Max(-1f);
                clarityWeight.Min(1f);
                first.Multiply(clarityWeight);
            }

            // Output image for the guided filter, the same size as the input but with its border
            // cut to borderGuidedSmoother.
            var texturedMask = new IppImage(
                inputImage.Width,
                inputImage.Height,
                inputImage.Format,
                inputImage.BorderInMem.Min(borderGuidedSmoother),
                inputImage.IsRGB,
                "1");

            // The input serves as both guide and source, with Radius as the window and Epsilon
            // squared as the regularization (0.01 gives 0.0001), over the bounds including the
            // border.
            CV.GuidedFilter(
                inputImage,
                inputImage.Stride,
                CV.CV_32FC4,
                inputImage,
                inputImage.Stride,
                CV.CV_32FC4,
                texturedMask,
                texturedMask.Stride,
                CV.CV_32FC4,
                texturedMask.BoundsWithBorder,
                mRadius,
                mEpsilon * mEpsilon,
                -1);

            var second = IppImage.Subtract(inputImage, texturedMask);
            texturedMask.Dispose();
            if (textureMask is null)
                second.Multiply(new[] { additiveTexture });
            else
            {
                using var textureWeight = IppImage.Add(textureMask, additiveTexture);
                textureWeight.Max(-1f);
                textureWeight.Min(1f);
                second.Multiply(textureWeight);
            }
            // The result is input plus clarity layer plus texture layer. For example, a pixel of
            // 0.5 with weighted layers 0.1 and -0.05 becomes 0.55 before saturation.
            inputImage.Add(first);
            first.Dispose();
            inputImage.Add(second);
            second.Dispose();
            // Only the rect without its border is copied from the working image into buffer at its
            // origin.
            IPP.Copy_32f_C4R(
                inputImage,
                inputImage.Stride,
                buffer,
                stride,
                offsetedRect);
        }
        else if (effectClarity)
        {
            // Clarity only: the smoothed image and the input are combined through the mask with
            // amount 1 + additiveClarity, which maps [-1, 1] to [0, 2]; the 0 and 2 passed last
            // match that range. Without a mask, clarityMask is null and its stride is given as 0.
            // The AC4 variant is chosen when the pixel format has alpha.
            using var smoothedImage = IppImage.FastGlobalSmootherFilter(inputImage, mLambda, mSigmaColor, 3);
            if (Format.HasAlpha())
                IPP.Mask_32f_AC4R(
                    smoothedImage,
                    smoothedImage.Stride,
                    inputImage,
                    inputImage.Stride,
                    buffer,
                    stride,
                    offsetedRect,
                    1f + additiveClarity,
                    clarityMask,
                    clarityMask?.Stride ?? 0,
                    0f,
                    2f);
            else
                IPP.Mask_32f_C4R(
                    smoothedImage,
                    smoothedImage.Stride,
                    inputImage,
                    inputImage.Stride,
                    buffer,
                    stride,
                    offsetedRect,
                    1f + additiveClarity,
                    clarityMask,
                    clarityMask?.Stride ?? 0,
                    0f,
                    2f);
        }
        else
        {
            // Texture only: the same guided-filter step as in the combined path, then the same
            // mask blend using the texture amount.
            using var smoothedImage = new IppImage(
                inputImage.Width,
                inputImage.Height,
                inputImage.Format,
                inputImage.BorderInMem.Min(borderGuidedSmoother),
                inputImage.IsRGB,
                "1");

            CV.GuidedFilter(
                inputImage,
                inputImage.Stride,
                CV.CV_32FC4,
                inputImage,
                inputImage.Stride,
                CV.CV_32FC4,
                smoothedImage,
                smoothedImage.Stride,
                CV.CV_32FC4,
                smoothedImage.BoundsWithBorder,
                mRadius,
                mEpsilon * mEpsilon,
                -1);

            if (Format.HasAlpha())
                IPP.Mask_32f_AC4R(
                    smoothedImage,
                    smoothedImage.Stride,
                    inputImage,
                    inputImage.Stride,
                    buffer,
                    stride,
                    offsetedRect,
                    1f + additiveTexture,
                    textureMask,
                    textureMask?.Stride ?? 0,
                    0f,
                    2f);
            else
                IPP.Mask_32f_C4R(
                    smoothedImage,
                    smoothedImage.Stride,
                    inputImage,
                    inputImage.Stride,
                    buffer,
                    stride,
                    offsetedRect,
                    1f + additiveTexture,
                    textureMask,
                    textureMask?.Stride ?? 0,
                    0f,
                    2f);
        }

        // Runs after whichever of the three branches was taken, over the written rect of buffer.
        IPP.Saturate_32f_C4IR(buffer, stride, offsetedRect);
    }

    /// <summary>
    /// Reports Clarity and Texture separately, each only when MaskHelper exists and its mask for
    /// the rect is not identity.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var result = new List<LocalAdjustment>();
        if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Clarity) == false)
            result.Add(new LocalAdjustment {Region = sourceRect, Semantics = MaskSemantic.Clarity, });

        if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Texture) == false)
            result.Add(new LocalAdjustment {Region = sourceRect, Semantics = MaskSemantic.Texture, });

        return result;
    }
}
