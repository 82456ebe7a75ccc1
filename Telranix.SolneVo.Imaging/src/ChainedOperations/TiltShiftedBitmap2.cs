/*
 * Tilt-shift blur built on MaskedBitmapEx. The constructor turns sigma into Gaussian kernel data
 * through GaussianHelper, turns brightness into a power-of-ten factor and precomputes a float
 * lookup image. The blur helpers combine directional IPP blurs at angles 120 degrees apart into
 * averaged results, either fixed or turned by mRotation and optionally limited by a mask. Separate
 * routines build box-filtered images from running sums along rows or down columns. Scratch
 * IppImages are allocated inside each helper and disposed before it returns; the caller owns the
 * images passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.LightSources;
using Telranix.SolneVo.Imaging.Extensions;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Memory;
using Telranix.SolneVo.Imaging.Shaders;
using Telranix.SolneVo.Imaging.Platform;
using Telranix.SolneVo.Controls.Model;


namespace Telranix.SolneVo.Imaging.ChainedOperations;

public partial class TiltShiftedBitmap2 : MaskedBitmapEx
{
    /// <summary>
    /// Kernel data from GaussianHelper: radius and size set the box-window width in the running-sum
    /// averages, and the radius sets the directional blur length.
    /// </summary>
    float mSigma;
    float[] mGaussianVector;
    float[] mGaussianMatrix;

    int mKernelRadius;
    int mKernelSize;

    /// <summary>
    /// Stored as 10^b with b clamped to [-1, 1], so the factor ranges from 0.1 to 10.
    /// </summary>
    float mBrightness;
    /// <summary>
    /// Degrees added to every blur angle in CreateRotatedBlurPyramid.
    /// </summary>
    float mRotation;

    IppImage mAVX1; // image buffer AVX1
    
    protected TiltShiftedBitmap2() : base()
    {
    }

    public TiltShiftedBitmap2(BitmapSource source, double sigma, double brightness = 0, double rotation = 0) : base(source)
    {
        mSigma = (float)sigma;

        mRotation = (float)rotation;

        mBrightness = (float)Math.Pow(10, brightness.Clamp(-1.0, 1.0));

        // A GaussianHelper for mSigma supplies the kernel radius, size and vectors that the
        // helpers below read.
        GaussianHelper gaussian = new GaussianHelper((double)mSigma, 1000);

        mKernelRadius = gaussian.KernelRadius;
        mKernelSize = gaussian.KernelSize;
        mGaussianVector = gaussian.GaussianKernel1D;
        mGaussianMatrix = gaussian.GaussianKernel2D;
        
        CreateAVXStamdardDeviationInversedBuffer();
    }

    /// <summary>
    /// Fills a 258 x 258 float image. Cell (x, y) holds sqrt((sigma * (1 - X))^2 + Y^2), where X =
    /// min(1, x/255) and Y = min(1, y/255).
    /// </summary>
    unsafe void CreateAVXStamdardDeviationInversedBuffer()
    {
        mAVX1 = new IppImage(258, 258, IppFormat.W32f_444, new Int32Thickness(), true, "1");

        for (int y = 0; y < mAVX1.Height; y++)
        {
            // Rows and columns 256 and 257 clamp to 1, so they repeat the values of index 255.
            double Y = Math.Min(1.0, (double)y / 255.0);

            float* p = (float*)mAVX1.GetBuffer(0, y);

            for (int x = 0; x < mAVX1.Width; x++)
            {
                double X = Math.Min(1.0, (double)x / 255.0);

                // Example with sigma 4: at x = 0 and y = 0 the cell is 4, and at x = 255 the sigma
                // term is zero, so the cell equals Y.
                double scaledSigma = mSigma * (1 - X);

                *p++ = (float)Math.Sqrt(scaledSigma * scaledSigma + Y * Y);
            }
        }
    }
    
    /// <summary>
    /// Averages eight samples of f taken along direction r. The first sample is half a step past p,
    /// and every weight is 1, so the result is their plain mean.
    /// </summary>
    float4 LinearBilinear(IppImage f, float2 p, float2 r)
    {
        var result = new float4();

        float divisor = 0.0f;

        p += r * 0.5f;
                
        float weight = 1.0f;

        for (int t = 0; t < 8; t++)
        {
            var c = f.SafeTex2D(p + r * (float)t);

            divisor += weight;

            result += c * weight;
        }

        return result / divisor;
    }


    /// <summary>
    /// Runs three stages in order on two scratch images shaped like src: the pyramid, then its
    /// integral, then interpolation into dst. Each stage reads the previous stage's output, and
    /// both scratch images are released at the end.
    /// </summary>
    void MipMapTiltShift(IppImage src, IppImage dst, nint dstBuffer, int dstStride, Int32Rect dstRoi)
    {
        IppImage pyramid = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        IppImage pyramidIntegral = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        CreatePyramid(src, pyramid, dstBuffer, dstStride, dstRoi);

        CreatePyramidIntegral(pyramid, pyramidIntegral, dstBuffer, dstStride, dstRoi);

        InterpolateOutput(pyramid, pyramidIntegral, dst, dstBuffer, dstStride, dstRoi);

        pyramidIntegral.Dispose();

        pyramid.Dispose();
    }

    /// <summary>
    /// Tests a point against a hexagon that fits inside the unit circle. Points with a squared
    /// radius above 1 are rejected and those below 0.75 are accepted without the slab tests.
    /// </summary>
    public bool InsideHexagon(float x, float y)
    {

        float x2y2 = x * x + y * y;

        if (x2y2 > 1.0f)
        {
            return false;
        }

        if (x2y2 < 0.75f)
        {
            return true;
        }

        // The remaining points must lie within [-1, 1] on three slab tests built from a scaled x.
        // For example, (0.9, 0.3) has squared radius 0.9 and a scaled x of about 1.039, so it is
        // rejected.
        float newx = x * 1.1547005f;

        if (newx > 1 || newx < -1)
        {
            return false;
        }

        float roty = 0.5f * newx + y;

        if (roty > 1 || roty < -1)
        {
            return false;
        }

        if (newx - roty > 1 || newx - roty < -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Running sums along each row. The angle is converted to radians but is used only to choose
    /// the branch: zero takes the first branch and any other value the second.
    /// </summary>
    unsafe void ComputePyramidNoStride(IppImage src, IppImage integral, double theta)
    {
        theta = theta * Math.PI / 180.0;

        // Each output pixel is the sum of its row's source pixels from column 0 up to and
        // including it.
        if (theta == 0)
        {
            for (int i = 0; i < integral.Height; i++)
            {
                float4* p1 = (float4*)src.GetBuffer(0, i);
                float4* p2 = (float4*)integral.GetBuffer(0, i);

                *p2++ = *p1++;

                for (int j = 1; j < integral.Width; ++j, ++p2)
                {
                    *p2 = *(p2 - 1) + *p1++;
                }
            }
        }
        else
        {
            // In this branch the first row is copied as is before the running sums of the later
            // rows.
            var p1 = (float4*)src.GetBuffer(0, 0);
            var p2 = (float4*)integral.GetBuffer(0, 0);

            for (int j = 0; j < integral.Width; ++j)
            {
                *p2++ = *p1++;
            }

            for (int i = 1; i < integral.Height; ++i)
            {
                p1 = (float4*)src.GetBuffer(0, i);
                p2 = (float4*)integral.GetBuffer(0, i);

                for (int j = 0; j < integral.Width; ++j, ++p2)
                {
                    *p2 = *(p2 - 1) + *p1++;
                }
            }
        }
    }

    /// <summary>
    /// Horizontal box mean. Prefix sums along each row go into a temporary image, and the
    /// difference of two sums taken 2 * kradius + 1 columns apart, divided by mKernelSize, becomes
    /// the output.
    /// </summary>
    unsafe void ComputePyramidIntegralNoStride(IppImage src, IppImage integral)
    {
        //temp storages
        IppImage temp = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        for (int r = 0; r < integral.Height; ++r)
        {
            var s = (float4*)src.GetBuffer(0, r);
            var d = (float4*)temp.GetBuffer(0, r);

            *d++ = *s++;

            for (int c = 1; c < integral.Width; ++c, ++d)
            {
                *d = *(d - 1) + *s++;
            }
        }

        // average to the integral image
        int w = mKernelSize;

        int kradius = mKernelRadius;

        for (int r = 0; r < integral.Height; ++r)
        {
            float4* s = (float4*)temp.GetBuffer(0, r);

            float4* d = (float4*)integral.GetBuffer(kradius, r);

            // Only columns kradius through Width - kradius - 2 are written, so both window ends
            // stay inside the row; edge columns keep what integral already held. With kradius 2
            // and width 10, columns 2 to 6 are written.
            for (int c = kradius; c < integral.Width - kradius - 1; ++c)
            {
                int left = c - kradius;

                int right = c + kradius + 1;

                *d++ = (*(s + right) - *(s + left)) / w;
            }
        }

        temp.Dispose();
    }

    /// <summary>
    /// Vertical counterpart of the routine above. The temporary image holds running sums down each
    /// column, starting from a copy of row 0.
    /// </summary>
    unsafe void ComputePyramidNoStrideScanline(IppImage src, IppImage integral)
    {
        //temp storages
        IppImage temp = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");
        // Only the first row is copied, since every later temp row is built from the row above it.
        MemoryUtil.CopyUnmanagedMemory(src.GetBuffer(0, 0), temp.GetBuffer(0, 0), src.BytesPerPixel * src.Width);

        for (int y = 1; y < integral.Height; y++)
        {
            var tempBuffer = (float4*)temp.GetBuffer(0, y - 1);

            float4* sourceBuffer = (float4*)src.GetBuffer(0, y);

            float4* dstBuffer = (float4*)temp.GetBuffer(0, y);

            for (int x = 0; x < integral.Width; x++)
            {
                *dstBuffer++ = *tempBuffer++ + *sourceBuffer++;
            }
        }

        // average to the integral image
        int w = mKernelSize;

        int kradius = mKernelRadius;

        // The window rows are y - kradius and y + kradius + 1, so only rows kradius through Height
        // - kradius - 2 of integral are written.
        for (int y = kradius; y < integral.Height - kradius - 1; y++)
        {
            float4* step1 = (float4*)temp.GetBuffer(0, (y - kradius));

            float4* step2 = (float4*)temp.GetBuffer(0, (y + kradius + 1));

            float4* stepx = (float4*)integral.GetBuffer(0, y);

            for (int x = 0; x < integral.Width; x++)
            {
                *stepx++ = (*step2++ - *step1++) / w;
            }
        }

        temp.Dispose();
    }

    /// <summary>
    /// Blurs at -90 and +30 degrees with the kernel radius and averages them into blur30. Two
    /// shorter second-pass blurs at +30 and +150 degrees are then averaged into pyramid. The angles
    /// stay fixed, ignoring mRotation.
    /// </summary>
    void CreateBlurPyramid(IppImage src, IppImage pyramid, nint dstBuffer, int dstStride, Int32Rect dstRoi)
    {
        IppImage blur0 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        IppImage blur30 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        IppImage blur60 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        IPP.BlurTexture_32f_C4R((nint)src, src.Stride, (nint)blur0, blur0.Stride, dstRoi, 0.0f - 90.0f, mKernelRadius, 16); // rotation of -90 degree

        IPP.BlurTexture_32f_C4R((nint)src, src.Stride, (nint)blur30, blur30.Stride, dstRoi, 0.0f + 30.0f, mKernelRadius, 16); // rotation of +30 degree

        // Add the two blurs
        IPP.Add_32f_C4IR((nint)blur0, blur0.Stride, (nint)blur30, blur30.Stride, dstRoi);

        // Halving the sum gives the mean of the two first-pass blurs.
        IPP.MulC_32f_C4IR(new float[4] { 0.5f, 0.5f, 0.5f, 0.5f }, (nint)blur30, blur30.Stride, dstRoi);

        // Reads blur0, which at this point holds only the -90 degree blur; the mean was written
        // into blur30.
        IPP.BlurTexture_32f_C4R((nint)blur0, blur0.Stride, (nint)blur60, blur60.Stride, dstRoi, 0.0f + 30.0f, 5f, 5);

        // Release
        blur0.Dispose();

        // Blur at 150°, already a bit blurred
        IppImage blur150 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        // blur30 must stay alive until this pass has read it, which is why it is disposed only
        // afterwards.
        IPP.BlurTexture_32f_C4R((nint)blur30, blur30.Stride, (nint)blur150, blur150.Stride, dstRoi, 0.0f + 150.0f, 5f, 5);
        
        // Release
        blur30.Dispose();
        
        // Add the blur of 30° and +150°
        IPP.Add_32f_C4IR((nint)blur60, blur60.Stride, (nint)blur150, blur150.Stride, dstRoi);

        // Release
        blur60.Dispose();

        // Divide by two
        IPP.MulC_32f_C4R((nint)blur150, blur150.Stride, new float[4] { 0.5f, 0.5f, 0.5f, 0.5f }, (nint)pyramid, pyramid.Stride, dstRoi);

        blur150.Dispose();
    }

    /// <summary>
    /// The same three-angle scheme as CreateBlurPyramid with mRotation added to each angle. Every
    /// pass uses the kernel radius, and the last pass writes straight into pyramid before the final
    /// halving.
    /// </summary>
    void CreateRotatedBlurPyramid(IppImage src, IppImage pyramid, nint maskBuffer, int maskStride, Int32Rect roi)
    {
        IppImage blur0 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        IppImage blur30 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

        // A positive mask stride selects the masked IPP blurs. Zero or a negative stride runs the
        // unmasked versions over the whole roi.
        if (maskStride > 0)
        {
            IPP.BlurTexture_32f_C4MR((nint)src, src.Stride, (nint)blur0, blur0.Stride, maskBuffer, maskStride, roi, mRotation + 0.0f - 90.0f, mKernelRadius, 16); // rotation of -90 degree

            IPP.BlurTexture_32f_C4MR((nint)src, src.Stride, (nint)blur30, blur30.Stride, maskBuffer, maskStride, roi, mRotation + 0.0f + 30.0f, mKernelRadius, 16); // rotation of +30 degree

            // Add the two blurs
            IPP.Add_32f_C4IR((nint)blur0, blur0.Stride, (nint)blur30, blur30.Stride, roi);

            IPP.MulC_32f_C4IR(new float[4] { 0.5f, 0.5f, 0.5f, 0.5f }, (nint)blur30, blur30.Stride, roi);

            IppImage blur60 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

            IPP.BlurTexture_32f_C4MR((nint)blur0, blur0.Stride, (nint)blur60, blur60.Stride, maskBuffer, maskStride, roi, mRotation + 0.0f + 30.0f, mKernelRadius, 16);

            // Release
            blur0.Dispose();

            // Blur at 150°, already a bit blurred
            IPP.BlurTexture_32f_C4MR((nint)blur30, blur30.Stride, (nint)pyramid, pyramid.Stride, maskBuffer, maskStride, roi, mRotation + 0.0f + 150.0f, mKernelRadius, 16);

            // Release
            blur30.Dispose();

            // Add the blur of 30° and +150°
            IPP.Add_32f_C4IR((nint)blur60, blur60.Stride, (nint)pyramid, pyramid.Stride, roi);

            // Release
            blur60.Dispose();
        }
        else
        {
            IPP.BlurTexture_32f_C4R((nint)src, src.Stride, (nint)blur0, blur0.Stride, roi, mRotation + 0.0f - 90.0f, mKernelRadius, 16); // rotation of -90 degree

            IPP.BlurTexture_32f_C4R((nint)src, src.Stride, (nint)blur30, blur30.Stride, roi, mRotation + 0.0f + 30.0f, mKernelRadius, 16); // rotation of +30 degree

            // Add the two blurs
            IPP.Add_32f_C4IR((nint)blur0, blur0.Stride, (nint)blur30, blur30.Stride, roi);

            IPP.MulC_32f_C4IR(new float[4] { 0.5f, 0.5f, 0.5f, 0.5f }, (nint)blur30, blur30.Stride, roi);

            IppImage blur60 = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

            IPP.BlurTexture_32f_C4R((nint)blur0, blur0.Stride, (nint)blur60, blur60.Stride, roi, mRotation + 0.0f + 30.0f, mKernelRadius, 16);

            // Release
            blur0.Dispose();

            // Blur at 150°, already a bit blurred
            IPP.BlurTexture_32f_C4R((nint)blur30, blur30.Stride, (nint)pyramid, pyramid.Stride, roi, mRotation + 0.0f + 150.0f, mKernelRadius, 16);

            // Release
            blur30.Dispose();

            // Add the blur of 30° and +150°
            IPP.Add_32f_C4IR((nint)blur60, blur60.Stride, (nint)pyramid, pyramid.Stride, roi);

            // Release
            blur60.Dispose();
        }

        // Divide by two
        IPP.MulC_32f_C4IR(new float[4] { 0.5f, 0.5f, 0.5f, 0.5f }, (nint)pyramid, pyramid.Stride, roi);
    }


    /// <summary>
    /// Reports one Blur adjustment covering all of sourceRect when a mask helper exists and is not
    /// the identity for blur there; otherwise the list is empty.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        List<LocalAdjustment> localAdjustments = new List<LocalAdjustment>();

        if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
        {
            localAdjustments.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Blur });
        }

        return localAdjustments;
    }

    /// <summary>
    /// Unit vector at -30 degrees, about (0.866, -0.5).
    /// </summary>
    public float DX = (float)Math.Cos(-Math.PI / 6.0);
    public float DY = (float)Math.Sin(-Math.PI / 6.0);
    
    /// <summary>
    /// Unit vector at -150 degrees, about (-0.866, -0.5).
    /// </summary>
    public float DX2 = (float)Math.Cos(-Math.PI + Math.PI / 6.0);
    public float DY2 = (float)Math.Sin(-Math.PI + Math.PI / 6.0);
}
