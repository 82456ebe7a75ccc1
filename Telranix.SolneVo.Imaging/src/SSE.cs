/*
 * Exposes a large set of native imaging routines from one library to managed code, together with a
 * small feature check that runs once. Each extern method binds to the export of the same name in
 * SolneVo.Imaging.SSE.dll using the stdcall convention. Most routines take raw buffer pointers
 * with row strides and a region size or rectangle. The static constructor runs before any member
 * is first used. It calls the three CPU-feature exports and caches each answer in a private flag,
 * and it keeps the first load or lookup exception in Error so the type still initializes if the
 * library is absent. The flags and the alignment helpers let a caller test support and 16-byte
 * alignment before calling a native routine; one managed wrapper gives the masked exposure routine
 * an in-place form.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Static class with no instance state. Its only mutable state is the three support flags and the
/// stored exception. The static constructor writes all four, and the public Error setter can also
/// write the exception. Because an explicit static constructor is declared, the first call to any
/// member, extern methods included, triggers the feature probe before that call proceeds.
/// </summary>
public static class SSE
{
	/// <summary>
	/// The source is given by its base pointer, stride and full size, while the destination is
	/// given by an ROI pointer, stride and rectangle. The two buffers can therefore have different
	/// extents. Because srcSize, dstRect and transform are passed by ref, the native side receives
	/// the address of the caller's value, and any write it makes comes back to the caller.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageAlphaBlend(IntPtr pSrc, int srcStride, ref Int32Size srcSize, IntPtr pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform);

	/// <summary>
	/// Same parameter list as XMImageAlphaBlend, followed by three extra floats r, g and b passed
	/// by value. Arguments are matched by position only, so the float order here has to match the
	/// native export exactly.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageColorAlphaBlend(IntPtr pSrc, int srcStride, ref Int32Size srcSize, IntPtr pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform, float r, float g, float b);

	/// <summary>
	/// blendMode crosses as an unsigned 32-bit value and opacity as a float. By default the bool
	/// linear is marshalled as a 4-byte Win32 BOOL, where any nonzero value means true, so the
	/// native parameter must be 4 bytes wide.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageBlend(IntPtr pSrc, int srcStride, ref Int32Size srcSize, IntPtr pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform, uint blendMode, float opacity, bool linear);

	/// <summary>
	/// data is an out parameter, so the compiler treats the caller's AnalizeData as assigned once
	/// the call returns, whatever the native code did. The caller relies on the native routine to
	/// fill every field it reads.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAnalyze_Rgba64_SSE2(IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize, out AnalizeData data);

	/// <summary>
	/// Takes separate source and destination ROIs that share one roiSize. thickness is passed by
	/// reference. sigma and k are floats, while patchRadius and searchRadius are integer radii. The
	/// two radii are both ints, so swapping them still compiles, which makes the argument order
	/// worth checking on any edit.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageDenoise_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, ref Int32Size roiSize, ref XMThickness thickness, float sigma, int patchRadius, int searchRadius, float k);

	/// <summary>
	/// Works in place on a single destination ROI. Only the two floats min and max set the mapping,
	/// and no source buffer is passed.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageLevels_Rgba128F_SSE2(IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize, float min, float max);

	/// <summary>
	/// Raw pointers carry no length. The hue table has an explicit hueToSaturationCount, but
	/// pColorMatrix does not, so its size is fixed by the native side. The caller has to keep both
	/// blocks pinned, for example with fixed, or in unmanaged memory until the call returns.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void XMImageSelectiveColor(IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize, float* pHueToSaturation, int hueToSaturationCount, float* pColorMatrix);

	/// <summary>
	/// Reads from one ROI and writes to another. Both share dstRoiSize, so the source must be at
	/// least as large as the destination region.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LuminanceToAlpha_Rgba128F(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	/// <summary>
	/// Receives a pointer to an array of IP_SPOT_DESC values with a count named nStops. That count
	/// is the only bound the native code gets, so it must not exceed the number of descriptors
	/// behind pSpots.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SpotRemoval_Rgba128F_SSE2(IP_SPOT_DESC* pSpots, int nStops);

	/// <summary>
	/// All three arguments are passed by reference: the source and destination descriptors and the
	/// parameter block. The native routine sees the caller's structures in place for the duration
	/// of the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LinearTiltShift_Rgba128F_SSE2(ref IP_IMAGE_DESC image, ref IP_IMAGE_DESC dest, ref IP_LINEAR_TILT_SHIFT_PARAMETERS parameters);

	/// <summary>
	/// Three filter lists travel as separate pointer and count pairs, so their lengths are
	/// independent. The caller must pin each list for the call. maxSigma is a single float that
	/// applies to the whole call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void LocalGaussianBlur_Rgba128F_SSE2(ref IP_IMAGE_DESC image, ref IP_IMAGE_DESC dest, float maxSigma, IPFI_GRADUATED_FILTER_DESC* pGraduatedFilters, int nGraduatedFilters, IPFI_RADIAL_FILTER_DESC* pRadialFilters, int nRadialFilters, IPFI_PAINT_FILTER_DESC* pPaintFilters, int nPaintFilters);

	/// <summary>
	/// Unlike most neighbours, width and height arrive as two plain ints after maxSigma rather than
	/// as a size struct. The mask has its own stride, so it can be laid out differently from the
	/// colour buffers.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void MaskedGaussianBlur_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, float maxSigma, int width, int height, IntPtr pMaskRoit, int maskStride);

	/// <summary>
	/// sigma is an int here, while several other blur entry points take a float sigma. Passing a
	/// float value from a caller requires an explicit conversion, and the conversion truncates any
	/// fraction.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void FastGaussianBlur_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize, int sigma);

	/// <summary>
	/// Source, destination and mask each have their own stride and share dstRoiSize. padding is
	/// passed by reference as an XMThickness.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void HexaBlur_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, IntPtr pMaskRoi, int maskStride, ref Int32Size dstRoiSize, int sigma, ref XMThickness padding);

	/// <summary>
	/// Same buffer layout as HexaBlur_Rgba128F_SSE2 but with no padding argument. The mask pointer
	/// and stride come before the size.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void VariableGaussianBlur_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, IntPtr pMaskRoi, int maskStride, ref Int32Size dstRoiSize, int sigma);

	/// <summary>
	/// The image and adjustment descriptors are passed by reference. The graduated and radial
	/// filter lists are raw pointers with independent counts and must be pinned by the caller.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SSE2_LocalAdjust_Rgba128F(ref IPFI_IMAGE_DESC image, ref IPFI_ADJUSTMENTS_DESC adjustments, IPFI_GRADUATED_FILTER_DESC* pGraduatedFilters, int nGraduatedFilters, IPFI_RADIAL_FILTER_DESC* pRadialFilters, int nRadialFilters);

	/// <summary>
	/// The image descriptor goes by reference and the seven floats by value, in the order scaleX,
	/// scaleY, centerX, centerY, k1, k2, k3. All of them are floats, so a positional mix-up
	/// compiles silently.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void DeVignetting_Rgba128F_SSE2(ref IPFI_IMAGE_DESC image, float normScaleX, float normScaleY, float centerX, float centerY, float k1, float k2, float k3);

	/// <summary>
	/// The distortion and vignetting descriptors are passed by reference alongside the source and
	/// destination descriptors. The two scale values and the centre coordinates are passed by
	/// value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LensCorrection_Rgba128F_SSE2(ref IPFI_IMAGE_DESC source, ref IPFI_IMAGE_DESC destination, float normScale, float normScale2, float centerX, float centerY, ref IP_DISTORTION_DESC distortion, ref IP_VIGNETTING_DESC vignetting);

	/// <summary>
	/// Called once by the static constructor, which caches the result. A direct call goes back to
	/// native code each time. The return value crosses as a 4-byte BOOL. The first call that needs
	/// the library loads it, so a missing or mismatched DLL shows up here as an exception rather
	/// than as false.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern bool VerifySSESupport();

	/// <summary>
	/// Same shape as VerifySSESupport. Its cached result feeds IsSSE2Supported and
	/// CheckSupportAndAlignments.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern bool VerifySSE2Support();

	/// <summary>
	/// Same shape as VerifySSESupport. Its cached result feeds IsSSE4Supported only;
	/// CheckSupportAndAlignments does not consult it.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern bool VerifySSE4Support();

	/// <summary>
	/// Takes a byte pointer to the pixel buffer with width, height and stride, plus a float pointer
	/// to the matrix, whose length is not passed. saturate crosses as a 4-byte BOOL, and the bool
	/// result is read the same way.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern bool MatrixMult(byte* buffer, int w, int h, int stride, float* mat, bool saturate);

	/// <summary>
	/// Identical signature to MatrixMult but bound to a separate export. Both take the same
	/// arguments in the same order.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern bool MatrixMult_2(byte* buffer, int w, int h, int stride, float* mat, bool saturate);

	/// <summary>
	/// Returns a 4-byte BOOL read as bool. exposure is the only adjustment parameter.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern bool Adjust_Rgba64_SSE(byte* buffer, int w, int h, int stride, float exposure);

	/// <summary>
	/// Returns nothing. The six adjustment floats follow the buffer description in the order
	/// exposure, brightness, contrast, saturation, vibrancy, highlights. Because they are
	/// positional and all floats, a reorder compiles without error.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void Adjust_Rgba128F_SSE(byte* buffer, int w, int h, int stride, float exposure, float brightness, float contrast, float saturation, float vibrancy, float highlights);

	/// <summary>
	/// lut is a raw pointer to float4 entries with no count, so the table length is defined only by
	/// the native contract. The caller must keep the table pinned during the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void Adjust_HSL_Rgba128F_SSE(byte* buffer, int w, int h, int stride, float4* lut);

	/// <summary>
	/// Same signature as Adjust_HSL_Rgba128F_SSE but bound to the V2 export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void Adjust_HSL_V2_Rgba128F_SSE(byte* buffer, int w, int h, int stride, float4* lut);

	/// <summary>
	/// Here padding is a raw int pointer rather than a ref XMThickness, so the caller supplies the
	/// address of an int block, for example via fixed. kernelSize is the only bound on pKernel.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void GaussianBlur_Rgba128F_SSE(byte* pSource, int sourceStride, byte* pDest, int destStride, int width, int height, float* pKernel, int kernelSize, int* padding);

	/// <summary>
	/// Mixes raw byte and float pointers with a ref XMThickness. The two trailing bools,
	/// morePrecise and luminosityOnly, are each marshalled as 4-byte BOOLs.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SSE2_UnsharpMask_Rgba128F(byte* pSource, int sourceStride, byte* pDest, int destStride, int width, int height, float amount, float mask, float* pKernel, int kernelSize, ref XMThickness padding, bool morePrecise, bool luminosityOnly);

	/// <summary>
	/// Source and destination are both described by a rectangle, not a size, so each can sit at an
	/// offset within its buffer. The transform matrix is passed by reference.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void Transform_Rgba128F_SSE(IntPtr pSource, int sourceStride, ref Int32Rect sourceRect, IntPtr pDest, int destStride, ref Int32Rect destRect, ref XMMatrixF transform);

	/// <summary>
	/// Works in place on one buffer. r, g and b are passed by value, followed by the
	/// preserveLuminosity BOOL.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_Colorize_Rgba128F(IntPtr buffer, int stride, int width, int height, float r, float g, float b, bool preserveLuminosity);

	/// <summary>
	/// Same parameter list as SSE_Colorize_Rgba128F but bound to the sRGB-suffixed export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_Colorize_Rgba128F_sRGB(IntPtr buffer, int stride, int width, int height, float r, float g, float b, bool preserveLuminosity);

	/// <summary>
	/// Takes two colour triples in the order r, g, b and then r2, g2, b2. All six are floats, so
	/// their order can only be checked against the native export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_DoubleColorize_Rgba128F_sRGB(IntPtr buffer, int stride, int width, int height, float r, float g, float b, float r2, float g2, float b2, bool preserveLuminosity);

	/// <summary>
	/// Extends the double form with a third triple, r3, g3, b3, before preserveLuminosity.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_TripleColorize_Rgba128F_sRGB(IntPtr buffer, int stride, int width, int height, float r, float g, float b, float r2, float g2, float b2, float r3, float g3, float b3, bool preserveLuminosity);

	/// <summary>
	/// Same parameters as SSE_DoubleColorize_Rgba128F_sRGB, bound to the export without the sRGB
	/// suffix.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_DoubleColorize_Rgba128F(IntPtr buffer, int stride, int width, int height, float r, float g, float b, float r2, float g2, float b2, bool preserveLuminosity);

	/// <summary>
	/// Same parameters as SSE_TripleColorize_Rgba128F_sRGB, bound to the export without the sRGB
	/// suffix.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_TripleColorize_Rgba128F(IntPtr buffer, int stride, int width, int height, float r, float g, float b, float r2, float g2, float b2, float r3, float g3, float b3, bool preserveLuminosity);

	/// <summary>
	/// No scale factor is passed. The only size information is the two sets of width and height,
	/// each paired with its own stride.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SSE_DownScale_Rgba64(IntPtr pSource, int sourceStride, int sourceWidth, int sourceHeight, IntPtr pDest, int destStride, int destWidth, int destHeight);

	/// <summary>
	/// Same argument layout as SSE_DownScale_Rgba64, applied to the Bgr32 export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageDownScale_Bgr32(IntPtr pSource, int sourceStride, int sourceWidth, int sourceHeight, IntPtr pDest, int destStride, int destWidth, int destHeight);

	/// <summary>
	/// Same argument layout as SSE_DownScale_Rgba64, applied to the Bgra32 export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageDownScale_Bgra32(IntPtr pSource, int sourceStride, int sourceWidth, int sourceHeight, IntPtr pDest, int destStride, int destWidth, int destHeight);

	/// <summary>
	/// Same argument layout as SSE_DownScale_Rgba64, applied to the Gray8 export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageDownScale_Gray8(IntPtr pSource, int sourceStride, int sourceWidth, int sourceHeight, IntPtr pDest, int destStride, int destWidth, int destHeight);

	/// <summary>
	/// Works in place on the source buffer. trc is a ushort pointer with no length, and
	/// colorTransform is a 3x3 matrix passed by reference.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SSE_Linearize_Rgba64(IntPtr pSource, int sourceStride, int sourceWidth, int sourceHeight, ushort* trc, ref XMMatrix3x3F colorTransform);

	/// <summary>
	/// Source and destination have separate strides. trc and colorTransform are raw pointers
	/// without lengths, so both must point to pinned or unmanaged blocks of the size the native
	/// side expects.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageConvert_Bgr24_Rgba128F(IntPtr pSource, int sourceStride, IntPtr pDest, int destStride, int sourceWidth, int sourceHeight, byte* trc, float* colorTransform);

	/// <summary>
	/// One count covers all three curve pointers. Each of pRed, pGreen and pBlue therefore needs at
	/// least count floats.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SSE2_ToneCurveRGB_Rgba128F(IntPtr buffer, int stride, int width, int height, float* pRed, float* pGreen, float* pBlue, int count);

	/// <summary>
	/// Single-curve form of SSE2_ToneCurveRGB_Rgba128F. count bounds pMaster.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void SSE2_ToneCurveMaster_Rgba128F(IntPtr buffer, int stride, int width, int height, float* pMaster, int count);

	/// <summary>
	/// Works in place on a one-channel float buffer. alpha is the only tuning value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LocalLaplacian_Gray32F(IntPtr buffer, int stride, ref Int32Size roiSize, float alpha);

	/// <summary>
	/// Adds integer pyrLevels and intensityLevels to the in-place call. Both are ints and sit next
	/// to each other, so they are easy to swap by mistake.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LocalLaplacian_Rgba128F(IntPtr buffer, int stride, ref Int32Size roiSize, float alpha, int pyrLevels, int intensityLevels);

	/// <summary>
	/// In-place call with six trailing floats: sigmaS, sigmaR, contrast, clarity, shadows,
	/// highlights.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void BilateralFilter_Rgba128F(IntPtr buffer, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR, float contrast, float clarity, float shadows, float highlights);

	/// <summary>
	/// Writes a one-channel destination from a four-channel source. The two buffers share roiSize
	/// but keep separate strides.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void Rgba128F_To_Gray32F_Gamma2_Vec4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	/// <summary>
	/// Same signature as LinearTiltShift_Rgba128F_SSE2 but bound to the export without that suffix.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void LinearTiltShift_Rgba128F(ref IP_IMAGE_DESC image, ref IP_IMAGE_DESC dest, ref IP_LINEAR_TILT_SHIFT_PARAMETERS parameters);

	/// <summary>
	/// The mask is given by its own pointer and stride next to the buffer. sat and vib are passed
	/// by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustSaturation_Rgba128F_SSE2(IntPtr buffer, int stride, int width, int height, float sat, float vib, IntPtr mask, int maskStride);

	/// <summary>
	/// exposure and brightness are passed as AdjustParameter by reference, while blacks and whites
	/// are plain floats.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustExposureEtc_Rgba128F_SSE2(IntPtr buffer, int stride, int width, int height, ref AdjustParameter exposure, ref AdjustParameter brightness, float blacks, float whites);

	/// <summary>
	/// Fills a region of a one-channel float buffer. The region is an Int32Rect passed by
	/// reference, and the two XMPointF endpoints are passed by reference as well.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageLinearGradient_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

	/// <summary>
	/// Same arguments as the linear gradient, bound to the reflected export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageReflectedGradient_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

	/// <summary>
	/// Same arguments as the linear gradient, bound to the dual export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageDualGradient_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

	/// <summary>
	/// Takes a centre point by reference, two radii, an angle and a feather value. shape is a plain
	/// int whose values are set by the native side.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageRadialGradient_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, ref XMPointF center, float radiusX, float radiusY, float angle, float feather, bool invert, int shape);

	/// <summary>
	/// points is a raw pointer with pointCount as its only bound, so the caller must pin the point
	/// array for the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageStroke_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, XMPointF* points, int pointCount, float radius, float feather, float density);

	/// <summary>
	/// Same arguments as ImageStroke_Gray32F_SSE2_X4Y1, bound to the second export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageStroke2_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, XMPointF* points, int pointCount, float radius, float feather, float density);

	/// <summary>
	/// size is passed by value, so the struct is copied onto the native stack and its layout must
	/// match the native by-value parameter. The default linear = true is compiled into each caller,
	/// and native code always receives an explicit value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void CreateBrush_32f_C1R(IntPtr pDst, int dstStep, Int32Size size, float brushSize, float feather, bool linear = true);

	/// <summary>
	/// The brush and destination each have their own pointer and step, and size is passed by value.
	/// value and flow are plain floats.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void PaintBrush_32f_C1IR(IntPtr pBrush, int brushStep, IntPtr pDst, int dstStep, Int32Size size, float value, float flow);

	/// <summary>
	/// Adds a separate source pointer and step, so output is written to pDst rather than into the
	/// brush target. opacity takes the place of flow.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void PaintBrush_32f_C1R(IntPtr pBrush, int brushStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size, float value, float opacity);

	/// <summary>
	/// Carries four buffers, each with its own step: brush, flow, source and destination. opacity
	/// and flow both travel as trailing floats.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void PaintBrushOpacFlow_32f_C1R(IntPtr pBrush, int brushStep, IntPtr pFlow, int flowStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size, float value, float opacity, float flow);

	/// <summary>
	/// Combines a stroke target rectangle with a second source ROI and its stride. startLuminance
	/// is the last of four floats after the point list.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageStrokeMasked_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, IntPtr srcRoiBuffer, int srcStride, XMPointF* points, int pointCount, float radius, float feather, float density, float startLuminance);

	/// <summary>
	/// Writes into the rectangle of buffer from a separate source ROI. start, end and midPoint are
	/// floats, and invert is a 4-byte BOOL.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageLuminosityMask_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, ref Int32Rect rect, IntPtr srcRoiBuffer, int srcStride, float start, float end, float midPoint, bool invert);

	/// <summary>
	/// Works on two one-channel buffers with independent strides sharing one size. value is the
	/// only scalar.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAddMasked_Gray32F_SSE2_X4Y1(IntPtr buffer, int stride, IntPtr buffer2, int stride2, ref Int32Size size, float value);

	/// <summary>
	/// Identical signature to ImageAddMasked_Gray32F_SSE2_X4Y1 but bound to the export with the
	/// _Test suffix.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAddMasked_Gray32F_SSE2_X4Y1_Test(IntPtr buffer, int stride, IntPtr buffer2, int stride2, ref Int32Size size, float value);

	/// <summary>
	/// sharpness is an AdjustParameter by reference, and padding is passed by reference. The two
	/// trailing bools are each marshalled as 4-byte BOOLs.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustSharpness_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, ref XMThickness padding, ref AdjustParameter sharpness, float sigma, float mask, bool morePrecise, bool luminosityOnly);

	/// <summary>
	/// Returns an int status from native code. exposure is passed by reference, followed by five
	/// tonal floats from blacks to whites.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageAdjustExposureSelective_Rgba128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize, ref AdjustParameter exposure, float blacks, float shadows, float midTones, float highlights, float whites);

	/// <summary>
	/// Source and destination share roiSize and take separate strides. padding is passed by
	/// reference.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImagePyramidDown_Gauss5x5_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, ref XMThickness padding);

	/// <summary>
	/// One-channel counterpart of ImagePyramidDown_Gauss5x5_Rgba128F_SSE2 with the same argument
	/// layout.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImagePyramidDown_Gauss5x5_Gray32F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, ref XMThickness padding);

	/// <summary>
	/// Works in place on one buffer. sigmaS and sigmaR are floats passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageBilateralGridToAlpha_Rgba64_ProPhotoRGB(IntPtr pSource, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);

	/// <summary>
	/// Same parameters as the ProPhotoRGB variant, bound to the export without that suffix.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageBilateralGridToAlpha_Rgba64(IntPtr pSource, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);

	/// <summary>
	/// In-place call. alpha is the only tuning value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageLocalLaplacianToAlpha_Rgba64_ProPhotoRGB(IntPtr pSource, int stride, ref Int32Size roiSize, float alpha);

	/// <summary>
	/// In-place call that takes only the buffer, its stride and the region size.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAlphaToColor_Rgba128F(IntPtr pSource, int stride, ref Int32Size roiSize);

	/// <summary>
	/// The conversions from here on take source and destination ROIs with separate strides that
	/// share one roiSize. The destination must hold roiSize pixels in its own format.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Rgba64_Rgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Rgba128F_Rgba64(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Rgba32_Rgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Rgba128F_Rgba32(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Bgra32_Rgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Bgra32_Prgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageConvert_Rgba128F_Bgra32(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	/// <summary>
	/// These Gray8 and Bgr24 conversions return an int from native code instead of void. The value
	/// is handed back to the caller unchanged.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Gray8_Bgra32_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Gray8_Bgr32_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Gray8_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Gray8_Rgb128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Bgr24_Bgr32_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageConvert_Rgb128F_Bgr24_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize);

	/// <summary>
	/// Seven AdjustParameter values are passed by reference, followed by floats and then the ints
	/// power and showMask. isLocal is a 4-byte BOOL. The long positional list means any insertion
	/// must be mirrored exactly on the native side.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjust_RgbL128F_ProPhotoRGB_SSE2(IntPtr srcRoi, int srcStride, ref Int32Size roiSize, ref AdjustParameter exposure, ref AdjustParameter brightness, ref AdjustParameter shadows, ref AdjustParameter highlights, ref AdjustParameter contrast, ref AdjustParameter clarity, ref AdjustParameter saturation, float vibrancy, float blacks, float whites, float blackPoint, int power, int showMask, bool isLocal);

	/// <summary>
	/// Source and destination are separate ROIs sharing roiSize. exposure is the only scalar.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustExposure_Rgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float exposure);

	/// <summary>
	/// Same signature as ImageAdjustExposure_Rgba128F, bound to the SSE2-suffixed export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustExposure_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float exposure);

	/// <summary>
	/// Same layout as the exposure pair, with brightness as the scalar.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustBrightness_Rgba128F(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float brightness);

	/// <summary>
	/// Same signature as ImageAdjustBrightness_Rgba128F, bound to the SSE2-suffixed export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageAdjustBrightness_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float brightness);

	/// <summary>
	/// Fills a one-channel ROI with the single float color.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageClear_Gray32F_SSE2(IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float color);

	/// <summary>
	/// Same signature as ImageClear_Gray32F_SSE2, bound to the V2 export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageClear_Gray32F_SSE2_V2(IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float color);

	/// <summary>
	/// The linear-RGB conversions take a float table pointer with its length in trcLength and a 3x3
	/// matrix by reference. The caller must pin the table for the call. trcLength is the only bound
	/// the native side gets.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageToLinearRGB_Rgba64_SSE2_X2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void ImageToLinearRGB_Rgba64_Rgba128F_SSE2_X2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	/// <summary>
	/// From here the linear-RGB conversions return an int from native code. That value is passed
	/// back to the caller as is.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Rgb48_Rgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Bgr24_Rgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Bgr32_Rgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Bgra32_Rgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Bgra32_Prgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Pbgra32_Prgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Rgb24_Rgba128F_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Gray8_Rgba128F_SSE2_X16(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Rgb48_Rgba64_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Bgr24_Rgba64_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int ImageToLinearRGB_Rgb24_Rgba64_SSE2_X4(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

	/// <summary>
	/// Takes the ROI as a rectangle plus the full image size. amount, midPoint and feather are
	/// floats passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageVignetting_Rgba128F_SSE2(IntPtr srcRoi, int srcStride, ref Int32Rect roiRect, ref Int32Size imageSize, float amount, float midPoint, float feather);

	/// <summary>
	/// Source, destination and mask each carry their own stride and share roiSize. patchRadius is
	/// an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageInpaint_Bgra32_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, IntPtr pMaskRoi, int maskStride, ref Int32Size roiSize, int patchRadius);

	/// <summary>
	/// Takes four buffers, source, source mask, destination and destination mask, each with a
	/// stride, plus patchRadius.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageNNFRandomize_Bgra32_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pSrcMaskRoi, int srcMaskStride, IntPtr pDstRoi, int dstStride, IntPtr pDstMaskRoi, int dstMaskStride, ref Int32Size roiSize, int patchRadius);

	/// <summary>
	/// Writes value into a band border wide around the ROI. value is passed as a uint packing one
	/// pixel.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageSetBorder_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size roiSize, int border, uint value);

	/// <summary>
	/// Gray8 form of ImageSetBorder_Bgra32 that takes a single byte value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageSetBorder_Gray8(IntPtr pSrcRoi, int srcStride, ref Int32Size roiSize, int border, byte value);

	/// <summary>
	/// Source and destination sizes are passed separately by reference. No scale factor is given
	/// beyond the two sizes.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageUpscale_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageDownscale_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageResize_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	/// <summary>
	/// Works in place on the source ROI with no destination argument.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageGaussian5x5_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageDownscaleMasked4x4_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImagePyrDown_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImagePyrUp_Bgra32(IntPtr pSrcRoi, int srcStride, ref Int32Size srcRoiSize, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize);

	/// <summary>
	/// Takes an extra patch buffer and stride alongside source and destination. radius is an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ImageMinimize_Bgra32(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, IntPtr pPatchRoi, int patchStride, ref Int32Size roiSize, int radius);

	/// <summary>
	/// In-place blur of a Gray8 ROI with an integer sigma.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void ImageFastGaussianBlur_Gray8(IntPtr pSrcRoi, int srcStride, ref Int32Size roiSize, int sigma);

	/// <summary>
	/// data and alphaData are opaque pointers whose layout depends on size. amount is a float
	/// passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImage3DLut_Rgba128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize, int size, IntPtr data, IntPtr alphaData, float amount);

	/// <summary>
	/// In-place call. hue and saturation are floats passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageHueSaturation_Rgba128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize, float hue, float saturation);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageLoopLab_Rgba128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize);

	/// <summary>
	/// In-place call with six adjustment floats in positional order.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageAdjust_Lab128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize, float brightness, float contrast, float saturation, float shadows, float highlights, float clarity);

	/// <summary>
	/// In-place conversion between buffer formats. The inverse call at the following declaration
	/// takes the same arguments.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageConvertToLab_ProPhotoRgb128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageConvertToProPhotoRGB_Lab128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize);

	/// <summary>
	/// In-place call. sigmaS and sigmaR are passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageBilateralGridToAlpha2_Rgba128F_SSE2(IntPtr buffer, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);

	/// <summary>
	/// r is an int radius and eps a float. Source and destination share roiSize.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageGuidedFilter_Gray32Float_SSE2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, ref Int32Size roiSize, int r, float eps);

	/// <summary>
	/// In-place form that takes r and eps as in the Gray32Float version.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageGuidedFilter_ToAlpha_Rgba64_SSE2(IntPtr pSource, int stride, ref Int32Size roiSize, int r, float eps);

	/// <summary>
	/// The four RGBToSRGB exports and the two SRGBToRGB exports each take the same in-place
	/// arguments: pointer, stride and size by reference.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageRGBToSRGB_Rgb128F_SSE2(IntPtr pSource, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_2(IntPtr pSource, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_Curve(IntPtr pSource, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_Curve_2(IntPtr pSource, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageSRGBToRGB_Rgb128F_SSE2(IntPtr pSource, int stride, ref Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageSRGBToRGB_Rgb128F_SSE2_Curve(IntPtr pSource, int stride, ref Int32Size roiSize);

	/// <summary>
	/// Here roiRect is an Int32Rect passed by value, so the four ints are copied rather than
	/// referenced. Native code cannot change the caller's rectangle.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void SRGBToRGB_Rgb128F_Lut(IntPtr pSrcDst, int srcDstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void RGBToSRGB_Rgb128F_Lut(IntPtr pSrcDst, int srcDstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void RGBToYUV_Rgb128F(IntPtr pSrcDst, int srcDstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void YUVToRGB_Rgb128F(IntPtr pSrcDst, int srcDstStride, Int32Rect roiRect);

	/// <summary>
	/// Unlike the in-place YUVToRGB_Rgb128F, this takes separate source and destination pointers
	/// with their own strides.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void YUVToRGB_32f_C4R(IntPtr pSrc, int srcStride, IntPtr pDst, int dstStride, Int32Rect roiRect);

	/// <summary>
	/// fadeAmount is the only scalar. The source and destination rectangles are the same.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void MidTones_32f_C1R(IntPtr pSrc, int srcStride, IntPtr pDst, int dstStride, Int32Rect roiRect, float fadeAmount);

	/// <summary>
	/// Five unnamed float amounts are passed positionally to the debug export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageDebug_Rgb128F_SSE2(IntPtr pSource, int stride, ref Int32Size roiSize, float amount1, float amount2, float amount3, float amount4, float amount5);

	/// <summary>
	/// xcoords, ycoords, kerX and keyY are opaque pointers to tables the caller prepares.
	/// borderInMem is a uint, and radius is a float.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageResizeConvFilter_Rgb128F_SSE2(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, ref Int32Rect srcRoi, ref Int32Rect dstRoi, uint borderInMem, float radius, IntPtr xcoords, IntPtr ycoords, IntPtr kerX, IntPtr keyY);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageResizeConvFilter_Gray32F_SSE2(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, ref Int32Rect srcRoi, ref Int32Rect dstRoi, uint borderInMem, float radius, IntPtr xcoords, IntPtr ycoords, IntPtr kerX, IntPtr keyY);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageGrain_Rgb128F_SSE2(IntPtr pSrc, int srcStep, ref Int32Size dstRoi, float dither);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageWorkMaskToAlpha_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem);

	/// <summary>
	/// The six derivative buffers share bigBufferStride. The intensity, weight and work-mask
	/// buffers share smallBufferStride. Mixing up the two strides compiles fine because both are
	/// ints.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageCalcBuffers_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem, IntPtr pDX, IntPtr pDY, IntPtr pD2X, IntPtr pD2Y, IntPtr pDXY, IntPtr pD2L, int bigBufferStride, IntPtr pBaseIntensity, IntPtr pBaseWeights, IntPtr pWorkMask, int smallBufferStride, float sharpExp);

	/// <summary>
	/// Same argument list as XMImageCalcBuffers_Rgb128F_SSE2, bound to the 32f_C4R export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageCalcBuffers_32f_C4R(IntPtr pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem, IntPtr pDX, IntPtr pDY, IntPtr pD2X, IntPtr pD2Y, IntPtr pDXY, IntPtr pD2L, int bigBufferStride, IntPtr pBaseIntensity, IntPtr pBaseWeights, IntPtr pWorkMask, int smallBufferStride, float sharpExp);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageSepConv_Gray32F_SSE2(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size roiSize, IntPtr pKerX, int nx, IntPtr pKerY, int ny, uint borderInMem);

	/// <summary>
	/// CharSet.Ansi affects only string and char parameters, and this signature has none. The call
	/// returns an int from native code. derivF is the one trailing float after the d2LStride.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int XMImageMaximizerFineTune(IntPtr pSrcRoi, int srcStride, ref Int32Rect srcRoiRect, IntPtr pDstRoi, int dstStride, ref Int32Rect dstRoiRect, uint borderInMem, IntPtr pMaskRoi, int maskStride, IntPtr pIntensityRoi, IntPtr pWeightRoi, int intensityStride, IntPtr remapX, IntPtr remapY, float scaleX, float scaleY, IntPtr selectKernelX, IntPtr selectKernelY, int radius, IntPtr selectDiffTab, IntPtr centerWeightTab, int diffTabLen, IntPtr pDX, IntPtr pDY, IntPtr pD2X, IntPtr pD2Y, IntPtr pDXY, IntPtr pD2L, int d2LStride, float derivF);

	/// <summary>
	/// Same tables and derivative buffers as XMImageMaximizerFineTune, but without the mask pointer
	/// and stride and without derivF.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int MaximizerFineTune_32f_C4R(IntPtr pSrcRoi, int srcStride, ref Int32Rect srcRoiRect, IntPtr pDstRoi, int dstStride, ref Int32Rect dstRoiRect, uint borderInMem, IntPtr pIntensityRoi, IntPtr pWeightRoi, int intensityStride, IntPtr remapX, IntPtr remapY, float scaleX, float scaleY, IntPtr selectKernelX, IntPtr selectKernelY, int radius, IntPtr selectDiffTab, IntPtr centerWeightTab, int diffTabLen, IntPtr pDX, IntPtr pDY, IntPtr pD2X, IntPtr pD2Y, IntPtr pDXY, IntPtr pD2L, int d2LStride);

	/// <summary>
	/// The width and height ints come first, before the buffer pointer. This order differs from
	/// most neighbouring declarations.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageReduceNoise_Rgba128F_SSE2(int srcW, int srcH, IntPtr pSrcRoi, int srcStride, float reduceF, uint borderInMem);

	/// <summary>
	/// amount and borderInMem follow the shared destination size.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageEdgeEnhancement_Rgba128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, ref Int32Size dstRoiSize, float amount, uint borderInMem);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void XMImageWorkMaskToAlpha_Bgr32_SSE2(IntPtr pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem);

	/// <summary>
	/// Both strings are marshalled as ANSI in the system code page, so characters that code page
	/// cannot represent do not survive the conversion. The result comes back as an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int SetDefaultAppsAssociation(string lpszAppRegistryName, string pszExt);

	/// <summary>
	/// Takes only the registry name string and returns an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int SetAllDefaultAppsAssociation(string lpszAppRegistryName);

	/// <summary>
	/// Same string marshalling as SetDefaultAppsAssociation and returns an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int CheckDefaultAppsAssociation(string lpszAppRegistryName, string pszExt);

	/// <summary>
	/// Single-string form that returns an int.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern int CheckAllDefaultAppsAssociation(string lpszAppRegistryName);

	/// <summary>
	/// Three one-channel ROIs with independent strides share roiSize, which is passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLogRatioAdd_Gray32F_SSE2(IntPtr pSrc1Roi, int src1Stride, IntPtr pSrc2Roi, int src2Stride, IntPtr pDstRoi, int dstStride, Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLogRatioSubtract_Gray32F_SSE2(IntPtr pSrc1Roi, int src1Stride, IntPtr pSrc2Roi, int src2Stride, IntPtr pDstRoi, int dstStride, Int32Size roiSize);

	/// <summary>
	/// scalar sits between the source and destination arguments rather than at the end.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLogRatioScalarMultiply_Gray32F_SSE2(IntPtr pSrcRoi, int srcStride, float scalar, IntPtr pDstRoi, int dstStride, Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageSRGBToLab_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLabToSRGB_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize);

	/// <summary>
	/// The three reference-white components are passed as floats after the by-value size.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageRGBToLab_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLabToRGB_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

	/// <summary>
	/// Writes four separate planes that share one dstStride. isNormalized is a 4-byte BOOL.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageSRGBToLAB_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstLRoi, IntPtr pDstARoi, IntPtr pDstBRoi, IntPtr pDstWRoi, int dstStride, Int32Size roiSize, bool isNormalized);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageRGBToLAB_Rgb128F_SSE2(IntPtr pSrcRoi, int srcStride, IntPtr pDstLRoi, IntPtr pDstARoi, IntPtr pDstBRoi, IntPtr pDstWRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

	/// <summary>
	/// Inverse layout of the planar conversion: four source planes sharing srcStride, then the
	/// destination.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLABToSRGB_Rgb128F_SSE2(IntPtr pSrcLRoi, IntPtr pSrcARoi, IntPtr pSrcBRoi, IntPtr pSrcWRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize, bool isNormalized);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern void XMImageLABToRGB_Rgb128F_SSE2(IntPtr pSrcLRoi, IntPtr pSrcARoi, IntPtr pSrcBRoi, IntPtr pSrcWRoi, int srcStride, IntPtr pDstRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

	/// <summary>
	/// The return value is read as IppStatus rather than as the plain int used by neighbouring
	/// declarations. roiRect and rect are both passed by value.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	public static extern IppStatus Supersampling_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Rect rect, float scaleX, float scaleY);

	/// <summary>
	/// pTable is an opaque pointer bounded by tableCount. The forms that take a single srcDstRoi
	/// read and write through that one pointer and stride.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C1IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve4_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C1IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_AC4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Curve_16u_AC4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pTable, int tableCount);

	/// <summary>
	/// twist is an XMMatrix3x3F passed by value, so the whole matrix is copied into the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_32f_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_32f_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_32f_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_16u_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_16u_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_16u_AC4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTwist_16u_AC4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

	/// <summary>
	/// twist is a float array. The marshaller pins it and passes a pointer to its first element,
	/// and its length is not sent, unlike the gamma tables, which each have a count.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTransform_16u_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, IntPtr pGammaEncodeTable, int gammaEncodeTableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTransform_16u_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, IntPtr pGammaEncodeTable, int gammaEncodeTableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTransform_32f_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, IntPtr pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, IntPtr pGammaEncodeTable, int gammaEncodeTableCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int ColorTransform_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, IntPtr pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, IntPtr pGammaEncodeTable, int gammaEncodeTableCount);

	/// <summary>
	/// dstOrder is an int array pinned and passed as a pointer with no length. It needs as many
	/// entries as the native side reads for the channel count in the export.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

	/// <summary>
	/// Three-to-four channel forms take the same arguments as the other swizzles.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C3C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C3C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C3C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

	/// <summary>
	/// val defaults to 255, and the two following forms default to 65535 and 1f. These defaults are
	/// compiled into the calling code, so changing them affects only callers that are rebuilt.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_8u_C4C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, byte val = 255);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_16u_C4C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, ushort val = 65535);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Swizzle_32f_C4C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, float val = 1f);

	/// <summary>
	/// srcRoi is an array of plane pointers marshalled as a native pointer array. All planes share
	/// the single srcStride.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int YCbCrToRGB32f_P3C3R(IntPtr[] srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int YCbCrToRGB_32f_P3C3R_Full(IntPtr[] srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	/// <summary>
	/// Interleaved form with separate source and destination pointers.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int YCbCrToRGB_32f_C3R_Full(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int YCbCrToRGB_32f_C3IR_Full(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect);

	/// <summary>
	/// Output goes to a destination with its own stride. The IR form after the next one reads and
	/// writes the same buffer.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RGBToCMYK_32f_C3C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RGBToCMYK_32f_C4R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RGBToCMYK_32f_C4IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RGBToCMY_32f_C3R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RGBToCMY_32f_C3IR(IntPtr srcDstRoi, int srcDstStride, Int32Rect roiRect);

	/// <summary>
	/// radius is an int neighbourhood size, and the source and destination share roiRect.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Mean_32f_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int radius);

	/// <summary>
	/// Adds a float factor after the radius.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Variance_32f_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int radius, float factor);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int SigmaFilter_32f_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int radius, float sigma);

	/// <summary>
	/// sigma and blend are float arrays passed as pointers without lengths. The second buffer is
	/// both read and written.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int SigmaFilter_32f_C3R(IntPtr srcRoi, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] sigma, float[] blend);

	/// <summary>
	/// mse is an out double that the native code must write. The compiler treats it as assigned
	/// after the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int MeanSquareError_32f_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, out double mse);

	/// <summary>
	/// centers, colors and lambda are three arrays sharing one pointCount. Each must hold at least
	/// pointCount elements.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int CreateMask_32f8u_C3C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, float2[] centers, float3[] colors, float[] lambda, int pointCount);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int DarkChannel_32f_AC4C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int radius);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int DarkChannel_8u_C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, int radius);

	/// <summary>
	/// histo is an opaque pointer to a caller-provided block that the native code fills. Its size
	/// is not passed.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Histogram_8u_C1R(IntPtr srcRoi, int srcStride, Int32Rect roiRect, IntPtr histo);

	/// <summary>
	/// airlight is marked Out and sized for three bytes. The caller supplies a three-byte array,
	/// and the native results are visible in it after the call.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int EstimateAtmosphericLight_8u_C3C1R(IntPtr srcRoi, int srcStride, IntPtr dcRoi, int dcStride, Int32Rect roiRect, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3), Out] byte[] airlight);

	/// <summary>
	/// airlight is a byte array passed as a pointer without a length.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RoughtTransmissionMap_8u32f_C1R(IntPtr dcRoi, int dcStride, IntPtr tmRoi, int tmStride, Int32Rect roiRect, byte[] airlight);

	/// <summary>
	/// w defaults to 0.9f at the call site. airlight is a float array here.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RoughtTransmissionMap_32f_C1R(IntPtr dcRoi, int dcStride, IntPtr tmRoi, int tmStride, Int32Rect roiRect, float[] airlight, float w = 0.9f);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RoughtTransmissionMap_8u_C1R(IntPtr dcRoi, int dcStride, IntPtr tmRoi, int tmStride, Int32Rect roiRect, float airlight, float w = 0.9f);

	/// <summary>
	/// Masked form with a mask pointer and step, and with no default for w.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int RoughtTransmissionMap_8u_C1MR(IntPtr dcRoi, int dcStride, IntPtr tmRoi, int tmStride, Int32Rect roiRect, IntPtr pMask, int maskStep, float airlight, float w);

	/// <summary>
	/// The defaults t0 = 0.1f and v2 = false are compiled into callers. v2 is marshalled as a
	/// 4-byte BOOL.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int Dehaze_32f_AC4R(IntPtr srcRoi, int srcStride, IntPtr tmRoi, int tmStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, float[] airlight, float t0 = 0.1f, bool v2 = false);

	/// <summary>
	/// a, b, c and d are positional floats. easingFunction is an int selector.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int LuminosityMask_32f_AC4C1R(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, Int32Rect roiRect, float a, float b, float c, float d, int easingFunction);

	/// <summary>
	/// exposureMin and exposureMax default to -5 and 5 at the call site. The native routine always
	/// receives explicit values.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int MaskedExposure_32f_C4R(IntPtr pSrc, int srcStride, IntPtr pDst, int dstStride, IntPtr pExpMask, int expMaskStride, Int32Rect roiRect, float exposure, float exposureMin = -5f, float exposureMax = 5f);

	/// <summary>
	/// In-place call that takes a rectangle by value and three colour floats.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void Colorize_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float r, float g, float b, bool preserveLuminosity);

	/// <summary>
	/// rgb1 and rgb2 are float arrays passed as pointers with no length.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void DoubleColorize_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] rgb1, float[] rgb2, bool preserveLuminosity);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern void TripleColorize_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] rgb1, float[] rgb2, float[] rgb3, bool preserveLuminosity);

	/// <summary>
	/// The mask carries its own stride, and threshold is the only scalar.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int PurpleFringing_32f_AC4MR(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, IntPtr pMask, int maskStride, Int32Rect roiRect, float threshold);

	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int PurpleFringing_32f_C3MR(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, IntPtr pMask, int maskStride, Int32Rect roiRect, float threshold);

	/// <summary>
	/// The noise buffer has its own stride. flag defaults to 0 at the call site, after seven float
	/// tuning values.
	/// </summary>
	[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
	public static extern int PurpleFringing_32f_AC4MR_V2(IntPtr srcRoi, int srcStride, IntPtr dstRoi, int dstStride, IntPtr pMask, int maskStride, IntPtr pNsr, int nsrStride, Int32Rect roiRect, float intensity, float purplemin, float purplemax, float greenmin, float greenmax, float nsr, float grad, int flag = 0);

	/// <summary>
	/// Managed wrapper, not a native import. It gets its result by forwarding to the two-buffer
	/// export with the same pointer and stride as both source and destination.
	/// </summary>
	public static int MaskedExposure_32f_C4IR(IntPtr pSrcDst, int srcDstStep, IntPtr pExpMask, int expMaskStride, Int32Rect roiRect, float exposure, float exposureMin = -5f, float exposureMax = 5f)
	{
		// Passing pSrcDst twice makes the native routine read and write the same memory. The ROI,
		// exposure and range arguments go through unchanged, including any defaults the caller's
		// compiler filled in.
		return SSE.MaskedExposure_32f_C4R(pSrcDst, srcDstStep, pSrcDst, srcDstStep, pExpMask, expMaskStride, roiRect, exposure, exposureMin, exposureMax);
	}

	/// <summary>
	/// Runs once, before the first use of any member. Each probe sits in its own try block, so one
	/// failing export does not skip the others. If the DLL cannot be loaded, all three calls throw,
	/// Error holds the first exception and every flag ends false. If only the SSE4 export is
	/// missing, SSE and SSE2 read true while SSE4 is false.
	/// </summary>
	static SSE()
	{
		// Without these catches, an exception here would leave the type uninitialized, and every
		// later use of SSE would throw a TypeInitializationException.
		try
		{
			bVerifySSESupport = VerifySSESupport();
		}
		catch (Exception ex)
		{
			// The null check keeps the first failure. Later exceptions from the remaining probes
			// do not replace it.
			if (Error == null)
			{
				Error = ex;
			}
			// A failed probe counts as no support, so callers that test the flag do not go on to
			// call native routines.
			bVerifySSESupport = false;
		}
		// The SSE2 probe runs whether or not the SSE probe succeeded.
		try
		{
			bVerifySSE2Support = VerifySSE2Support();
		}
		catch (Exception ex)
		{
			if (Error == null)
			{
				Error = ex;
			}
			bVerifySSE2Support = false;
		}
		// The SSE4 probe is independent of the two before it.
		try
		{
			bVerifySSE4Support = VerifySSE4Support();
		}
		catch (Exception ex)
		{
			if (Error == null)
			{
				Error = ex;
			}
			bVerifySSE4Support = false;
		}
	}

	/// <summary>
	/// Holds the first exception from the static constructor, or null if every probe succeeded. The
	/// public setter lets any caller overwrite or clear it.
	/// </summary>
	public static Exception Error
	{
		get
		{
			return error;
		}
		set
		{
			error = value;
		}
	}

	/// <summary>
	/// Returns the cached result of the first probe. It does not call native code again.
	/// </summary>
	public static bool IsSSESupported
	{
		get
		{
			return bVerifySSESupport;
		}
	}

	/// <summary>
	/// Cached SSE2 result, also required by CheckSupportAndAlignments.
	/// </summary>
	public static bool IsSSE2Supported
	{
		get
		{
			return bVerifySSE2Support;
		}
	}

	/// <summary>
	/// Cached SSE4 result. None of the shown helpers consult it.
	/// </summary>
	public static bool IsSSE4Supported
	{
		get
		{
			return bVerifySSE4Support;
		}
	}

	/// <summary>
	/// A value passes when its low four bits are zero, meaning it is a multiple of 16. For example,
	/// 48 &amp; 15 = 0 gives true, while 50 &amp; 15 = 2 gives false.
	/// </summary>
	public static bool CheckAlignment(long x)
	{
		return (x & 15L) == 0L;
	}

	/// <summary>
	/// True only when the SSE and SSE2 flags are both set and both values are multiples of 16. For
	/// example, with x = 4096 and y = 4104, y &amp; 15 = 8, so the result is false even with
	/// support.
	/// </summary>
	public static bool CheckSupportAndAlignments(long x, long y)
	{
		return bVerifySSESupport && bVerifySSE2Support && (x & 15L) == 0L && (y & 15L) == 0L;
	}

	/// <summary>
	/// Written only by the static constructor. It stays at the default false if the probe throws.
	/// </summary>
	private static bool bVerifySSESupport;

	private static bool bVerifySSE2Support;

	private static bool bVerifySSE4Support;

	/// <summary>
	/// Backing field for Error. It starts null and keeps the first probe exception unless a caller
	/// resets it.
	/// </summary>
	private static Exception error;
}
