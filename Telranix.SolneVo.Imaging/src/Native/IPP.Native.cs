/*
 * Exposes the functions of a native image-processing library to managed code as static extern
 * methods bound by platform invoke. The runtime binds each method by symbol name from one DLL the
 * first time it is called. Callers pass raw unmanaged pixel pointers with row steps and a region,
 * and get results back as a status value, through out or ref parameters, or in the buffers they
 * supplied. A few managed overloads fill in default arguments and forward to the extern method of
 * the same name. The only shared state is a set of static readonly fields, which can be assigned
 * only while the type initializes and then stay fixed for the process. Nothing here checks buffer
 * sizes, pointer validity or call order, so those rules belong to each caller.
 */
namespace Telranix.SolneVo.Imaging
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using Telranix.SolneVo.Imaging.BitmapSources;
    using Telranix.SolneVo.Imaging.Lensfun;

    /// <summary>
    /// Declarations of the native image library Telranix.SolneVo.Imaging.IPP.dll, a wrapper over
    /// Intel IPP. Its functions take the region as an Int32Rect whose X and Y offset every image
    /// pointer passed with it. The library is not part of this repository.
    /// </summary>
    public static partial class IPP
    {
        /// <summary>
        /// The runtime loads the library under this name when any extern method here is first
        /// invoked. If the file cannot be found, a DllNotFoundException surfaces at that call. A
        /// symbol absent from the DLL raises EntryPointNotFoundException only for the method that
        /// names it, so the other entry points can still work.
        /// </summary>
        private const string DllName = "Telranix.SolneVo.Imaging.IPP.dll";

        /// <summary>
        /// Has the same type that Init returns. As a static readonly field it can be assigned only
        /// during type initialization, so it holds a single value for the lifetime of the process.
        /// </summary>
        private static readonly IppStatus s_InitStatus;
        /// <summary>
        /// Follows the same lifetime rule as the field above. Its type matches the status returned
        /// by GetCpuFeatures, whose feature mask comes back separately through that method's out
        /// parameter.
        /// </summary>
        private static readonly IppStatus s_GetCpuFeaturesStatus;
        /// <summary>
        /// Read-only once the type has initialized, like the two status fields beside it.
        /// </summary>
        private static readonly IppCPUID s_CPUID;
        /// <summary>
        /// Only the reference is readonly. The list can still be added to or cleared at any time,
        /// and List&lt;T&gt; makes no promise for concurrent writers, so code that changes it from
        /// several threads must do its own locking.
        /// </summary>
        private static readonly List<string> s_Entries;

        /// <summary>
        /// Every entry point in this class uses StdCall. On 32-bit Windows that makes the callee
        /// pop its own arguments; on 64-bit platforms the runtime ignores the setting because only
        /// one native convention exists. The trailing bool marshals by default as a 4-byte Win32
        /// BOOL. pHist and pLevels are bare pointers, so the caller sizes those buffers and keeps
        /// them alive and in place for the whole call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_8u_C1R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pHist, IntPtr pLevels, int nLevels, float lowerLevel, float upperLevel, bool uniform);

        /// <summary>
        /// A rectangular double array marshals as one contiguous block in row-major order, so
        /// bound[0,1] lies directly after bound[0,0]. Only a pointer crosses to the native side, so
        /// both arrays must already have the shape the native code reads; their dimensions are
        /// never sent.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GetPerspectiveBound(Int32Rect srcRoi, double[,] bound, double[,] coeffs);

        /// <summary>
        /// Has exactly the same signature as GetPerspectiveBound, so the compiler cannot catch a
        /// call to the wrong one; only the method name chooses the transform family.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GetAffineBound(Int32Rect srcRoi, double[,] bound, double[,] coeffs);

        /// <summary>
        /// Declared unsafe because srcRoi is a raw Int32Rect pointer. The caller must pass the
        /// address of a writable struct, usually a local taken with &amp; inside an unsafe block,
        /// because nothing here allocates it. The destination region arrives as a separate offset
        /// and size rather than as one rectangle.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern IppStatus GetAffineSrcRoi(Int32Size srcSize, double[,] coeffs, IppiWarpDirection direction, Int32Point dstRoiOffset, Int32Size dstRoiSize, Int32Rect* srcRoi);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place twin of the form above. The type summary says the same X and Y offset both
        /// pSrc and pDst. The destination buffer must therefore also reach X + Width columns and Y
        /// + Height rows; it cannot be a small buffer that holds only the region.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Offset example for single-channel floats, taking the step as a byte stride as IPP does.
        /// A pixel is 4 bytes. With a step of 4000 and roiRect X = 5, Y = 2, the first element
        /// touched is at pSrcDst + 2 * 4000 + 5 * 4, which is pSrcDst + 8020.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// pSrc and pDst each carry their own step, so the two buffers may have different row
        /// padding while they share the region's offset.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three interleaved floats make a 12-byte pixel, so X = 10 moves the start 120 bytes along
        /// the row.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place three-channel form; one roiRect still positions both buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// By IPP naming, C4 processes all four channels including the fourth, whereas AC4 leaves
        /// alpha alone. A pixel is 16 bytes, so with a step of 1024, X = 3 and Y = 1 start at byte
        /// 1024 + 48 = 1072.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place four-channel form with separate steps for source and destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Abs_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place add. pSrc is only read, while pSrcDst supplies the second operand and receives
        /// the sum, so the earlier contents of pSrcDst are lost. Copy them first if they are needed
        /// later.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer form with a separate step for each operand and for the result; the single
        /// roiRect offsets all three pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// The read-only operand comes first and the accumulating buffer second. Both are an IntPtr
        /// followed by an int, so swapping them compiles without complaint.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel add that writes to a third buffer and leaves both operands intact.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place add with the same operand order as the other in-place adds.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel add that writes to a third buffer; each pixel is 12 bytes in all three
        /// buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place add that includes the fourth channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel add that writes to a separate destination; this is the three-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// This is the only integer add. By IPP naming, Sfs scales each result by 2 to the power of
        /// minus n before saturating it. With n = 1, 200 + 100 gives 150 instead of clipping at
        /// 255; with n = 0 the sum of those inputs saturates to 255.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Add_8u_C1IRSfs(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int n);

        /// <summary>
        /// Adds one constant per channel, passed as a float[]. Only a pointer to the first element
        /// crosses to the native side, so no length is sent and an array shorter than the channels
        /// read is not detected. For an AC4 layout IPP reads three values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant add; the values array sits between the source and
        /// destination arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel forms take the constant as a plain float passed by value, not as an
        /// array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel constant add into a separate destination buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant add; values needs one entry per channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel constant add into a separate destination; three values are expected.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant add; the values array covers all four channels, including
        /// the fourth.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel constant add into a separate destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Forms a pair with the next declaration. Both take identical arguments and their names
        /// differ only by Inv, so only the symbol called decides which masking rule applies.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddInvMaskC_32f_C1IR(IntPtr pSrc, int srcStep, float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Matches the previous declaration argument for argument, with the mask read from pSrc and
        /// its own step.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddMaskC_32f_C1IR(IntPtr pSrc, int srcStep, float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Takes two read-only operands and a third buffer, each with its own step, and all three
        /// are offset by the one roiRect.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddProduct_32f_C1IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Has the same three-buffer shape as AddProduct; the channel variants below differ only in
        /// pixel width.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddScale_32f_AC4IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel version: 12 bytes per pixel in each of the three buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddScale_32f_C3IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel version: 16 bytes per pixel in each buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddScale_32f_C4IR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Applies ten tonal settings in one native call, each a float passed by value in a fixed
        /// order. Swapping two of them, such as shadows and highlights, is not caught by the
        /// compiler; named arguments at call sites guard against that.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Adjust_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float exposure, float brightness, float contrast, float proContrast, float shadows, float highlights, float darks, float whites, float saturation, float vibrance);

        /// <summary>
        /// Takes a size instead of a rectangle, so no X or Y reaches the native side and pSrc and
        /// pDst must already point at the region's first pixel. exposure and saturation are passed
        /// by reference, as pointers to the caller's MaskedValue structs, so they must be variables
        /// and not temporaries.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Adjust_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size roiSize, ref MaskedValue exposure, ref MaskedValue saturation);

        /// <summary>
        /// Arguments run source, step, region, then the in-place buffer, unlike the Add family
        /// where the region comes last. The same offset still applies to both pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AdjustBrightness_32f_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// Masked in-place variant. pMask has its own step, so a mask buffer can have a different
        /// row width from the four-channel image it accompanies. Two more floats follow the mask
        /// pointer and step.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AdjustExposureLin_32f_C4IMR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float exposure, IntPtr pMask, int maskStep, float value2, float value3);

        /// <summary>
        /// Unmasked form of the previous declaration; only the exposure value is passed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AdjustExposureLin_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float exposure);

        /// <summary>
        /// Uses the same source, region, destination order as AdjustBrightness, with no amount
        /// parameter.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AdjustSaturation_32f_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// Compositing for 16-bit four-channel pixels. IppiAlphaType picks the rule and crosses as
        /// its enum's underlying integer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AlphaComp_16u_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

        /// <summary>
        /// Float form of the compositing above, with the same argument order and alpha-type
        /// selector.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AlphaComp_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

        /// <summary>
        /// 8-bit form, where a pixel is four bytes.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AlphaComp_8u_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

        /// <summary>
        /// Runs in place on pSrcDst with a single step, so the colour values as they were before
        /// premultiplication are not available after the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AlphaPremul_16u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit version of the in-place premultiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AlphaPremul_8u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Reads a map buffer with its own step, offset by the shared region, and a lookup table
        /// given as pointer, size and step. The two trailing bools each marshal as 4-byte BOOL
        /// values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ApplyMapWhiteBalance_32f_AC4R(IntPtr pSrcDst, int srcDstStep, IntPtr pMap, int mapStep, Int32Rect roiRect, IntPtr pLut, Int32Size lutSize, int lutStep, bool flag1, bool flag2);

        /// <summary>
        /// The region is a size only, so both pointers must already be positioned. blendMode is a
        /// raw uint, so the meaning of each value is set by the native side and not by any enum in
        /// managed code.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Blend_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, uint blendMode, float opacity);

        /// <summary>
        /// In this masked form kernelRadius is an int, while the unmasked form below takes a float.
        /// A value such as 2.5 will not compile here, but an int passed to the other form widens to
        /// float without a warning.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus BlurTexture_32f_C4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IntPtr pMask, int maskStep, Int32Rect roiRect, float angle, int kernelRadius, int n2);

        /// <summary>
        /// Unmasked counterpart; its float radius allows fractional values, and the trailing int
        /// follows it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus BlurTexture_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float angle, float kernelRadius, int n);

        /// <summary>
        /// Reads two signed 16-bit inputs and writes an 8-bit result, as the 16s8u suffix reads.
        /// Each buffer has its own step and the two thresholds are floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Canny_16s8u_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float threshold1, float threshold2);

        /// <summary>
        /// Has the same shape as the form above, with 32-bit float inputs in place of 16-bit ones.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Canny_32f8u_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float threshold1, float threshold2);

        /// <summary>
        /// Argument order differs from the unmasked form below. Here a third source and the values
        /// array come before pDst; there pDst comes before values. Moving a call between the two
        /// forms means reordering the arguments, not just adding a pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof1C_32f_AC4MR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pSrc3, int src3Step, float[] values, IntPtr pDst, int dstStep, float value);

        /// <summary>
        /// Unmasked form: destination, then values, then the trailing float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof1C_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep, float[] values, float value);

        /// <summary>
        /// Same layout as the 1C masked form above, bound to a different symbol.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof2C_32f_AC4MR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pSrc3, int src3Step, float[] values, IntPtr pDst, int dstStep, float value);

        /// <summary>
        /// Same layout as the 1C unmasked form, bound to a different symbol.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof2C_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep, float[] values, float value);

        /// <summary>
        /// C4 version of the masked 2C form. Its argument list matches the AC4 one exactly, so only
        /// the name selects the channel handling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof2C_32f_C4MR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pSrc3, int src3Step, float[] values, IntPtr pDst, int dstStep, float value);

        /// <summary>
        /// C4 version of the unmasked 2C form; its signature also matches its AC4 sibling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CircularDof2C_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep, float[] values, float value);

        /// <summary>
        /// Takes four inputs and one output, each with its own step, but only an Int32Size. Every
        /// pointer must therefore already address the region's first pixel. opacity and flow are
        /// separate floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CloneStamp_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, Int32Size roiSize, IntPtr pSrc4, int src4Step, IntPtr pDst, int dstStep, float opacity, float flow);

        /// <summary>
        /// In-place tint with one hue and saturation pair; preserveLuminosity marshals as a 4-byte
        /// BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Colorize1_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float hue, float saturation, bool preserveLuminosity);

        /// <summary>
        /// Same as the form above but with two hue and saturation pairs, passed in
        /// hue-then-saturation order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Colorize2_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float hue1, float saturation1, float hue2, float saturation2, bool preserveLuminosity);

        /// <summary>
        /// Three pairs in the same order, then the luminosity flag.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Colorize3_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float hue1, float saturation1, float hue2, float saturation2, float hue3, float saturation3, bool preserveLuminosity);

        /// <summary>
        /// Reduces a four-channel 16-bit source to one channel using weights supplied in coeffs,
        /// which crosses as a bare pointer. A source pixel is 8 bytes and a destination pixel 2, so
        /// the two steps usually differ and both must be passed correctly.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_16u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// Three-channel 16-bit source, 6 bytes per pixel, reduced to a 2-byte single-channel
        /// destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_16u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// Float version: 16-byte source pixels reduced to 4-byte outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_32f_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// Float three-channel source, 12 bytes per pixel, with the same coefficient pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// 8-bit four-channel source reduced to one byte per pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// 8-bit three-channel source of 3 bytes per pixel, reduced to one byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorToGray_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] coeffs);

        /// <summary>
        /// In-place matrix transform with the matrix passed flat as a float[]. In IPP a twist
        /// matrix is 3 rows of 4, twelve floats, read in row order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorTwist_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] twist);

        /// <summary>
        /// Three-channel version of the in-place twist; the matrix is passed the same way.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ColorTwist_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] twist);

        /// <summary>
        /// Compares each 8-bit pixel with a single byte constant using the given IppCmpOp and
        /// writes one 8-bit result plane with its own step.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CompareC_8u_C1R(IntPtr pSrc, int srcStep, byte value, IntPtr pDst, int dstStep, Int32Rect roiRect, IppCmpOp ippCmpOp);

        /// <summary>
        /// Same order as AdjustBrightness, with the contrast amount placed just before the in-place
        /// destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Contrast_32f_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float contrast, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// C4 form of the contrast call, with an identical argument list.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Contrast_32f_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float contrast, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// Copy that changes channel count. By the naming, a four-channel 16-bit source (8 bytes
        /// per pixel) goes to a three-channel destination (6 bytes per pixel), so the two steps are
        /// given separately.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked copy. The mask pointer and its step come last, after the region, unlike
        /// AdjustExposureLin where other values follow the mask.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_AC4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Plain four-channel 16-bit copy between two buffers that share the region offset.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel 16-bit source (2 bytes) copied into a three-channel destination (6
        /// bytes).
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel source copied into a four-channel destination of 8 bytes per pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked single-channel 16-bit copy; the mask has its own step.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C1MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight single-channel 16-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel source into a four-channel destination; by the AC4 naming, the extra
        /// channel is not part of the copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 16-bit source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked three-channel 16-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C3MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight three-channel 16-bit copy, 6 bytes per pixel on both sides.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel 16-bit source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked four-channel 16-bit copy, with the mask pointer after the region.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight four-channel 16-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float counterpart of the 16-bit set above: 16-byte source pixels go to 12-byte
        /// destination pixels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked AC4 float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_AC4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// AC4 float copy between two buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single float channel into a three-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single float channel into a four-channel destination of 16 bytes per pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked single-channel float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C1MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight single-channel float copy, 4 bytes per pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel float source into an AC4 destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel float source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked three-channel float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C3MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight three-channel float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel float source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked four-channel float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight four-channel float copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit set, in the same order as the float and 16-bit sets: 4-byte source pixels go to
        /// 3-byte destination pixels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked AC4 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_AC4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// AC4 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single byte channel into a three-byte destination pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single byte channel into a four-byte destination pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked single-channel 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C1MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight single-channel 8-bit copy. X counts bytes directly here, since a pixel is one
        /// byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 8-bit source into an AC4 destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 8-bit source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked three-channel 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C3MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight three-channel 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel 8-bit source into a single-channel destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked four-channel 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Straight four-channel 8-bit copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Copy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Border copies take two sizes, one for each side of the copy, and no offset at all, so
        /// pointers must be positioned before the call. This in-place form has one pointer and
        /// step, and the single-channel fill value is one ushort.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, ushort value);

        /// <summary>
        /// Two-buffer form: source pointer, step and size, then destination pointer, step and size,
        /// then the two ints and the fill value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, ushort value);

        /// <summary>
        /// Three-channel in-place form. The fill is a ushort[] that crosses as a bare pointer, so
        /// it must hold a value for every channel read.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, ushort[] values);

        /// <summary>
        /// Three-channel two-buffer form with an array fill value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, ushort[] values);

        /// <summary>
        /// Four-channel in-place form with an array fill value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, ushort[] values);

        /// <summary>
        /// Four-channel two-buffer form with an array fill value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_16u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, ushort[] values);

        /// <summary>
        /// Float single-channel in-place form; the fill is one float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, float value);

        /// <summary>
        /// Float single-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, float value);

        /// <summary>
        /// Float three-channel in-place form; the fill is a float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, float[] values);

        /// <summary>
        /// Float three-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, float[] values);

        /// <summary>
        /// Float four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, float[] values);

        /// <summary>
        /// Float four-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_32f_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, float[] values);

        /// <summary>
        /// 8-bit single-channel in-place form; the fill is one byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, byte value);

        /// <summary>
        /// 8-bit single-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, byte value);

        /// <summary>
        /// 8-bit three-channel in-place form with a byte[] fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, byte[] values);

        /// <summary>
        /// 8-bit three-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, byte[] values);

        /// <summary>
        /// 8-bit four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2, byte[] values);

        /// <summary>
        /// 8-bit four-channel two-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyConstBorder_8u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2, byte[] values);

        /// <summary>
        /// Same layout as the constant-border set but with no fill value, because the new border is
        /// taken from the image itself. The sizes carry no offset.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border for 16-bit single-channel data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, three 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, three 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, four 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, four 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_16u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border for single-channel floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border for single-channel floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, three float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, three float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, four float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, four float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_32f_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border for 8-bit single-channel data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border for 8-bit single-channel data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, three 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, three 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place mirror border, four 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer mirror border, four 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyMirrorBorder_8u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Replicate-border set. Its signatures match the mirror set exactly, so a call moved
        /// between the two compiles either way, and the symbol alone chooses how the border is
        /// built.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, 16-bit single channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, three 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, three 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, four 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, four 16-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_16u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, single float channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, single float channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, three float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, three float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, four float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, four float channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_32f_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, 8-bit single channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, 8-bit single channel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, three 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, three 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C3R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// In-place replicate border, four 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Two-buffer replicate border, four 8-bit channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CopyReplicateBorder_8u_C4R(IntPtr pSrc, int srcStep, Int32Size roiSize, IntPtr pDst, int dstStep, Int32Size roiSize2, int n, int n2);

        /// <summary>
        /// Writes into a single-channel float output. The region is given as a separate offset and
        /// size rather than an Int32Rect. Two PointF values and a float are passed by value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapDualGradient_32f_C1R(IntPtr pDst, int dstStep, Int32Point roiOffset, Int32Size roiSize, PointF point, PointF point2, float value);

        /// <summary>
        /// Same output layout as the dual form above, with only the two points.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapLinearGradient_32f_C1R(IntPtr pDst, int dstStep, Int32Point roiOffset, Int32Size roiSize, PointF point, PointF point2);

        /// <summary>
        /// Writes two float maps with separate steps. It reports a source rectangle through out
        /// srcRoi, which the marshaller passes as a pointer, so the caller needs no preallocation.
        /// The model value comes from the Lensfun distortion enum and crosses as its underlying
        /// integer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapPerspectiveUndistort_32f_C1R(IntPtr pMapX, int mapXStep, IntPtr pMapY, int mapYStep, Int32Point roiOffset, Int32Size roiSize, float fx, float fy, float cx, float cy, float k1, float k2, float k3, float k4, float k5, LfDistortionModel model, float modelData, out Int32Rect srcRoi);

        /// <summary>
        /// Writes into the output described by offset and size. flag marshals as a 4-byte BOOL, and
        /// the seven floats after the point are positional.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapRadialGradient_32f_C1R(IntPtr pDst, int dstStep, Int32Point roiOffset, Int32Size roiSize, PointF point, float radiusX, float radiusY, float angle, float feather, bool flag, float value5, float value6);

        /// <summary>
        /// Three inputs and one output, each with its own step and all positioned by one roiRect.
        /// The amounts sit between the buffers in the argument list rather than grouped at the end.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapShadowsHighlights_32f_C1R(IntPtr pSrc1, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, float shadows, IntPtr pSrc3, int src3Step, float highlights, IntPtr pDst, int dstStep, float value3, float value4, float power);

        /// <summary>
        /// Two inputs and one output, with temperature and tint placed between the buffers in that
        /// order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus CreateMapWhiteBalance_32f_AC4R(IntPtr pSrc1, int src1Step, Int32Rect roiRect, float temperature, IntPtr pSrc2, int src2Step, float tint, IntPtr pDst, int dstStep);

        /// <summary>
        /// Two-buffer curve on four-channel 16-bit data, followed by two BOOL flags.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_16u_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep, bool flag, bool flag2);

        /// <summary>
        /// Takes a table pointer and an entry count. No element size is passed, so the table must
        /// match the element type the native side expects for 16-bit data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IntPtr pTable, int tableCount, bool flag1, bool flag2);

        /// <summary>
        /// C4 form of the 16-bit curve, with the same arguments as the AC4 form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_16u_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep, bool flag, bool flag2);

        /// <summary>
        /// Float AC4 curve, with the same argument order as its 16-bit counterpart.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_32f_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep, bool flag, bool flag2);

        /// <summary>
        /// Float single-channel curve; unlike the 16-bit single-channel form, it takes a second
        /// buffer instead of a table pointer and count.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_32f_C1IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep, bool flag, bool flag2);

        /// <summary>
        /// Float four-channel curve.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_32f_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pSrcDst, int srcDstStep, bool flag, bool flag2);

        /// <summary>
        /// 8-bit form with a table pointer and count; its last parameter is a float rather than a
        /// second bool.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Curve_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IntPtr pTable, int tableCount, bool flag1, float value);

        /// <summary>
        /// Masked form. airlight is a float[] passed as a bare pointer, and the third source comes
        /// before t0 and pDst.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Dehaze_32f_AC4MR(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, float[] airlight, IntPtr pSrc3, int src3Step, float t0, IntPtr pDst, int dstStep, float amount);

        /// <summary>
        /// Unmasked form, in which pDst precedes t0 and amount, so the argument order is not the
        /// masked form minus one buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Dehaze_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, float[] airlight, IntPtr pDst, int dstStep, float t0, float amount);

        /// <summary>
        /// Extern form taking an explicit border type and a final int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DilateBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Convenience overload without the last two arguments. Overload resolution picks it by
        /// argument count, and it always asks for replicated borders.
        /// </summary>
        public static IppStatus DilateBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize)
        {
            // Forwards with ippBorderRepl and 0. By IPP convention a border value matters only for
            // constant borders, so the 0 has no effect under replication.
            return DilateBorder_8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pMask, roiSize, IppiBorderType.ippBorderRepl, 0);
        }

        /// <summary>
        /// In-place division, where pSrc is read and pSrcDst both supplies an operand and receives
        /// the result. Operand order matters for division, and because both pointers have the same
        /// IntPtr type, a swap compiles.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer AC4 division with a separate step for each buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place division.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel division into a third buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place division.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel division into a third buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place division.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel division into a third buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Div_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Divides by one constant per channel, passed as a float[] that crosses as a bare pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant divide; the values go between the source and
        /// destination arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel constant divide, with the divisor passed by value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel constant divide into a separate destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant divide.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel constant divide into a separate destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant divide.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel constant divide into a separate destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DivC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// points is an Int32Point[] marshalled as a pointer to its first element. The int before
        /// it is passed separately, so the array's own length never reaches the native side. The
        /// destination has its own size and step, and its size comes before its step, unlike most
        /// calls here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus DrawStroke_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Point roiOffset, Int32Size roiSize, IntPtr pDst, Int32Size dstSize, int dstStep, int n, Int32Point[] points, float opacity, float flow, float value3);

        /// <summary>
        /// In-place single-channel exponential over the region.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Exp_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel exponential into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Exp_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place three-channel form of the exponential.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Exp_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Exp_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Returns a plain int instead of an IppStatus. roiRect is passed by ref, as a pointer to
        /// the caller's struct, so the native side may read and rewrite it, and callers must pass a
        /// variable.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int ExpandKnown_8u_C1R(IntPtr pSrc1, int src1Step, int n, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Size roiSize, int n2, int n3, ref Int32Rect roiRect);

        /// <summary>
        /// Six buffer pairs, each with its own step, all positioned by one roiRect. The two floats
        /// come before useOpenMP, which marshals as a 4-byte BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(IntPtr pImage, int imageStep, IntPtr pAlpha, int alphaStep, IntPtr pForeground, int foregroundStep, IntPtr pBackground, int backgroundStep, IntPtr pDstForeground, int dstForegroundStep, IntPtr pDstBackground, int dstBackgroundStep, Int32Rect roiRect, float omega, float regularization, bool useOpenMP);

        /// <summary>
        /// 8-bit three-channel counterpart with an identical argument list.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(IntPtr pImage, int imageStep, IntPtr pAlpha, int alphaStep, IntPtr pForeground, int foregroundStep, IntPtr pBackground, int backgroundStep, IntPtr pDstForeground, int dstForegroundStep, IntPtr pDstBackground, int dstBackgroundStep, Int32Rect roiRect, float omega, float regularization, bool useOpenMP);

        /// <summary>
        /// The border value is an int even though the image data is float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBilateralBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, float squareSigmaRange, float squareSigmaSpace, IppiBorderType borderType, int borderValue);

        /// <summary>
        /// Float single-channel box filter; the border value is one float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float borderValue);

        /// <summary>
        /// Four-channel float form. borderValue is a float[] read through a bare pointer, so it
        /// needs four entries.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float[] borderValue);

        /// <summary>
        /// 8-bit single-channel form, whose border value is typed int rather than byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, int borderValue);

        /// <summary>
        /// 8-bit three-channel form with a byte[] border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, byte[] borderValue);

        /// <summary>
        /// 8-bit four-channel form with a byte[] border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, byte[] borderValue);

        /// <summary>
        /// 16-bit single-channel form with a ushort border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, ushort borderValue);

        /// <summary>
        /// 16-bit three-channel form with a ushort[] border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, ushort[] borderValue);

        /// <summary>
        /// 16-bit four-channel form with a ushort[] border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterBoxBorder_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, ushort[] borderValue);

        /// <summary>
        /// The sigma and kernelSize parameters are independent, so any consistency between them is
        /// left to the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterGaussianBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float sigma, int kernelSize, IppiBorderType borderType, float borderValue);

        /// <summary>
        /// Reads a three-channel source and a second input and writes one channel; the int border
        /// value follows the border type.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterGuidedBorder_32f_C3C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, float eps, IppiBorderType borderType, int borderValue);

        /// <summary>
        /// IppiMaskSize picks the kernel and crosses as its enum's underlying integer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterLaplaceBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiMaskSize mask, IppiBorderType borderType, float borderValue);

        /// <summary>
        /// Single-input guided filter; its border value is a float, unlike the int in the
        /// three-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSelfGuidedBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, float eps, IppiBorderType borderType, float borderValue);

        /// <summary>
        /// Reads three inputs positioned by one roiRect and writes to pDst. No border value is
        /// passed, only the type.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSeparable_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, IppiBorderType borderType);

        /// <summary>
        /// Float horizontal Sobel filter with an int trailing argument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSobelHorizBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiMaskSize mask, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit source to 16-bit signed output, so the destination step covers 2 bytes per pixel.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSobelHorizBorder_8u16s_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiMaskSize mask, IppiBorderType borderType, int n);

        /// <summary>
        /// Float form of the negative-vertical Sobel, with the same layout as the horizontal one.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSobelNegVertBorder_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiMaskSize mask, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit to 16-bit signed form; the horizontal and vertical symbols share identical
        /// signatures.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FilterSobelNegVertBorder_8u16s_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiMaskSize mask, IppiBorderType borderType, int n);

        /// <summary>
        /// In-place four-channel call with an offset and size in place of a rectangle, followed by
        /// eight positional floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus FixVignette_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Point roiOffset, Int32Size roiSize, float fx, float fy, float cx, float cy, float k1, float k2, float k3, float value8);

        /// <summary>
        /// Returns void, so no status reaches the caller. The pointer passed should be one the
        /// native side can release.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void Free(IntPtr ptr);

        /// <summary>
        /// In-place forward gamma on 16-bit AC4 data; the integer forms take no range.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_16u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel in-place forward gamma.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float forms take vMin and vMax, the range the float values are treated as spanning.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax);

        /// <summary>
        /// The only out-of-place gamma call, with a separate destination and step.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float vMin, float vMax);

        /// <summary>
        /// Float three-channel in-place forward gamma with the same range arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax);

        /// <summary>
        /// 8-bit AC4 in-place forward gamma.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_8u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit three-channel in-place forward gamma.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaFwd_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Inverse gamma set, mirroring the forward set argument for argument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_16u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel inverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 inverse, which takes vMin and vMax.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax);

        /// <summary>
        /// Float three-channel inverse with a range.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax);

        /// <summary>
        /// 8-bit AC4 inverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_8u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit three-channel inverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GammaInv_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel blur into a separate buffer, controlled by one sigma.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianBlurEst_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float sigma);

        /// <summary>
        /// Level pointers and per-level values travel as arrays passed as bare pointers, so their
        /// lengths must agree with the level count passed alongside. The 16u form takes short[] for
        /// its second array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_16u_C1R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, short[] values2, int n2);

        /// <summary>
        /// 16-bit three-channel pyramid with the same array rules.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_16u_C3R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, short[] values2, int n2);

        /// <summary>
        /// The float forms take float[] instead of short[] for the second values array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_32f_C1R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, float[] values2, int n2);

        /// <summary>
        /// Float three-channel pyramid.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_32f_C3R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, float[] values2, int n2);

        /// <summary>
        /// The 8-bit forms also use short[] for the second values array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_8u_C1R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, short[] values2, int n2);

        /// <summary>
        /// 8-bit three-channel pyramid.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GaussianPyramid_8u_C3R(IntPtr[] pPtrs, int[] values, Int32Size roiSize, int n, short[] values2, int n2);

        /// <summary>
        /// The mask comes back through out as a 64-bit value, while the status is the return value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GetCpuFeatures(out ulong pFeaturesMask);

        /// <summary>
        /// quad and coeffs are rectangular double arrays marshalled row-major as one block; their
        /// dimensions are not passed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GetPerspectiveTransform(Int32Rect srcRoi, double[,] quad, double[,] coeffs);

        /// <summary>
        /// Returns a float directly with no status, so a failure can only show up in the value
        /// returned.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern float GetScaleDistorsionPoly3(int width, int height, float cx, float cy, float k1, float normScale, float normUnScale);

        /// <summary>
        /// In this signature k2 comes before k1, while the PtLens form below lists k1 first. A call
        /// moved between the two needs its arguments reordered.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern float GetScaleDistorsionPoly5(int width, int height, float cx, float cy, float k2, float k1, float normScale, float normUnScale);

        /// <summary>
        /// Three coefficients given in k1, k2, k3 order, plus the two normalisation floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern float GetScaleDistorsionPtLens(int width, int height, float cx, float cy, float k1, float k2, float k3, float normScale, float normUnScale);

        /// <summary>
        /// Writes through a raw Int32Point pointer and returns an int. No capacity is passed, so
        /// the caller's buffer must be large enough for whatever the native side writes.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int GetUnknownCoordinates_8u_C1R(IntPtr pSrc, int srcStep, Int32Point roiOffset, Int32Size roiSize, Int32Point* ptr);

        /// <summary>
        /// In-place four-channel call with one float amount.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Grain_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float value);

        /// <summary>
        /// Single float channel into a four-channel destination, with a trailing int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus GrayToRGB_32f_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int n);

        /// <summary>
        /// 16-bit single-channel histogram, with the same argument layout as the 8-bit one at the
        /// top of the class.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_16u_C1R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pHist, IntPtr pLevels, int nLevels, float lowerLevel, float upperLevel, bool uniform);

        /// <summary>
        /// Multi-channel forms take arrays with one entry per channel, holding pointers, level
        /// counts and bounds. Each is a bare pointer, so every array must be at least as long as
        /// the number of channels read.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_16u_C3R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// Four-channel 16-bit form with per-channel arrays.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_16u_C4R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// Float single-channel histogram with scalar level arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_32f_C1R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pHist, IntPtr pLevels, int nLevels, float lowerLevel, float upperLevel, bool uniform);

        /// <summary>
        /// Float three-channel histogram.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_32f_C3R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// Float four-channel histogram.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_32f_C4R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// 8-bit three-channel histogram.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_8u_C3R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// 8-bit four-channel histogram.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Histogram_8u_C4R(IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr[] pHist, IntPtr[] pLevels, int[] nLevels, float[] lowerLevel, float[] upperLevel, bool uniform);

        /// <summary>
        /// In-place conversion on AC4 float data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus HSVToRGB_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Takes no arguments and returns a status whose type matches s_InitStatus.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Init();

        /// <summary>
        /// Four inputs and one output positioned by a size only, with five positional ints after
        /// them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus InitDistanceNNF_8u_C3MR(IntPtr pSrc1, int src1Step, Int32Size roiSize, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pSrc4, int src4Step, IntPtr pDst, int dstStep, int n, int n2, int n3, int n4, int n5);

        /// <summary>
        /// Reports the source offset, size and border through out parameters, so callers need no
        /// preallocation. The two uint arguments cross as 32-bit unsigned values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ippiResizeGetSrcRoi_16s(Int32Size srcSize, Int32Size dstSize, Int32Point dstRoiOffset, Int32Size dstRoiSize, IppiInterpolationType interpolation, out Int32Point srcRoiOffset, out Int32Size srcRoiSize, out Int32Thickness borderSize, uint antialiasing, uint numLobes);

        /// <summary>
        /// 16-bit unsigned form with the same outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ippiResizeGetSrcRoi_16u(Int32Size srcSize, Int32Size dstSize, Int32Point dstRoiOffset, Int32Size dstRoiSize, IppiInterpolationType interpolation, out Int32Point srcRoiOffset, out Int32Size srcRoiSize, out Int32Thickness borderSize, uint antialiasing, uint numLobes);

        /// <summary>
        /// Float form with the same outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ippiResizeGetSrcRoi_32f(Int32Size srcSize, Int32Size dstSize, Int32Point dstRoiOffset, Int32Size dstRoiSize, IppiInterpolationType interpolation, out Int32Point srcRoiOffset, out Int32Size srcRoiSize, out Int32Thickness borderSize, uint antialiasing, uint numLobes);

        /// <summary>
        /// 8-bit form with the same outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ippiResizeGetSrcRoi_8u(Int32Size srcSize, Int32Size dstSize, Int32Point dstRoiOffset, Int32Size dstRoiSize, IppiInterpolationType interpolation, out Int32Point srcRoiOffset, out Int32Size srcRoiSize, out Int32Thickness borderSize, uint antialiasing, uint numLobes);

        /// <summary>
        /// Three-channel float conversion between two buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LabToRGB_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Takes separate planes as IntPtr[] with a parallel int[] of steps; both arrays cross as
        /// bare pointers and need one entry per plane.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LabToSRGB_32f_P3AC4R(IntPtr[] planes, int[] planeSteps, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked AC4 blur with the mask and its step before the region, followed by one int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LensBlur_32f_AC4MR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IntPtr pMask, int maskStep, Int32Rect roiRect, int n);

        /// <summary>
        /// Masked in-place blend. The mask step comes before roiRect, and no amount is passed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Lerp_32f_C4IMR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IntPtr pMask, int maskStep, Int32Rect roiRect);

        /// <summary>
        /// Blends toward pSrc by the float t and writes into pSrcDst.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Three-buffer form of the blend, with t last.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Single-channel in-place blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Single-channel three-buffer blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Three-channel in-place blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Three-channel three-buffer blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Four-channel in-place blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Four-channel three-buffer blend.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LerpC_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect, float t);

        /// <summary>
        /// Two per-channel float arrays lead the argument list, each crossing as a bare pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinearToLog10_32f_AC4IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel form taking two scalars by value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinearToLog10_32f_C1IR(float value, float value2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel form taking two float arrays.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinearToLog10_32f_C3IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel form taking two float arrays.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinearToLog10_32f_C4IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 conversion taking a midtones value and a range.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinToLog_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Single-channel form with the same two floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinToLog_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Three-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinToLog_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Four-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LinToLog_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// In-place single-channel natural log.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Ln_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel natural log into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Ln_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place natural log.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Ln_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel natural log into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Ln_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Reverse of the LinearToLog10 family with the same argument layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Log10ToLinear_32f_AC4IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel reverse with two scalars.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Log10ToLinear_32f_C1IR(float value, float value2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel reverse with two arrays.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Log10ToLinear_32f_C3IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel reverse with two arrays.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Log10ToLinear_32f_C4IR(float[] values, float[] values2, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Reverse of LinToLog, with midtones and range in the same positions.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LogToLin_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Single-channel reverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LogToLin_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Three-channel reverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LogToLin_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// Four-channel reverse.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LogToLin_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float midtones, float range);

        /// <summary>
        /// The second input has its own size and step, with the size listed before the step; two
        /// floats close the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUT2D_32f_AC4IR(IntPtr pSrc1, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pDst, Int32Size dstSize, int dstStep, float value, float value2);

        /// <summary>
        /// Single-channel form with the same layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUT2D_32f_C1IR(IntPtr pSrc1, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pDst, Int32Size dstSize, int dstStep, float value, float value2);

        /// <summary>
        /// Four-channel form with the same layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUT2D_32f_C4IR(IntPtr pSrc1, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pDst, Int32Size dstSize, int dstStep, float value, float value2);

        /// <summary>
        /// The table is a float[] passed as a bare pointer along with lutSize, so its length must
        /// agree with what that size implies. strength is a double and clamp marshals as a 4-byte
        /// BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUT3D_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float[] pLut, int lutSize, double strength, bool clamp);

        /// <summary>
        /// The byte[] table crosses as a bare pointer. If it is indexed by pixel value, every byte
        /// from 0 to 255 can occur, so 256 entries cover all inputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUT_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, byte[] lut);

        /// <summary>
        /// 16-bit input to float output. A second input buffer is positioned by the region and the
        /// destination comes last.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep);

        /// <summary>
        /// Three-channel form with an array of per-channel table pointers and an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// Four-channel form with per-channel table pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// 16-bit in and 16-bit out, with the same layout as the 16u32f single-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep);

        /// <summary>
        /// Three-channel 16-bit form with table pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// Four-channel 16-bit form with table pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// 8-bit in and 16-bit out; the destination step covers 2 bytes per element.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u16u_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep);

        /// <summary>
        /// Three-channel 8u16u form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// Four-channel 8u16u form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// 8-bit in and float out.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, Int32Rect roiRect, IntPtr pDst, int dstStep);

        /// <summary>
        /// Three-channel 8u32f form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// Four-channel 8u32f form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUTPalette_8u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// Conversion between two AC4 float buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus LUVToRGB_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three inputs positioned by one roiRect, then a weight, the destination, and two more
        /// floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mask_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, Int32Rect roiRect, float weight, IntPtr pDst, int dstStep, float value2, float value3);

        /// <summary>
        /// C4 form, identical in argument list to the AC4 one.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mask_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, Int32Rect roiRect, float weight, IntPtr pDst, int dstStep, float value2, float value3);

        /// <summary>
        /// In-place element-wise maximum into pSrcDst.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer AC4 maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel three-buffer maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel three-buffer maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel three-buffer maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Max_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Maximum against a per-channel constant array, passed as a bare pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place form with a scalar constant.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel out-of-place form with a scalar constant.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel out-of-place constant maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel out-of-place constant maximum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MaxC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Both statistics come back as doubles through out parameters, which the marshaller passes
        /// as pointers to the caller's locals.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mean_StdDev_8u_C1R(IntPtr pSrc, int srcStep, Int32Rect roiRect, out double mean, out double stdDev);

        /// <summary>
        /// Three-channel form that takes a channel index before its two outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mean_StdDev_8u_C3CR(IntPtr pSrc, int srcStep, Int32Rect roiRect, int channel, out double mean, out double stdDev);

        /// <summary>
        /// Returns a double directly with no status, so any error can only appear in the value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern double MeanSquaredError_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel error value, returned the same way.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern double MeanSquaredError_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Same source, region, amount, destination order as Contrast.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MidtoneContrast_32f_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float contrast, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// C4 form with the same arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MidtoneContrast_32f_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float contrast, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// In-place element-wise minimum, mirroring the Max family.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer AC4 minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel three-buffer minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel three-buffer minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel three-buffer minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Min_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Per-channel constant minimum taking a float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel scalar form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel out-of-place scalar form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel out-of-place constant minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel out-of-place constant minimum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Both arrays are filled by the native side. One-dimensional float arrays are pinned
        /// rather than copied for the call, so the caller sees the written values, which must fit
        /// three channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MinMax_32f_C3R(IntPtr pSrc, int srcStep, Int32Rect roiRect, float[] values, float[] values2);

        /// <summary>
        /// In-place flip; IppiAxis crosses as its underlying integer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Flip into a separate 16-bit buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel 16-bit in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel 16-bit flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel 16-bit in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel 16-bit flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Single-channel float in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Single-channel float flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel float in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel float flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel float in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel float flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Single-channel 8-bit in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Single-channel 8-bit flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel 8-bit in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Three-channel 8-bit flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel 8-bit in-place flip.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// Four-channel 8-bit flip into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mirror_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppiAxis flip);

        /// <summary>
        /// The structuring element is a byte[,] marshalled row-major as one block. Its dimensions
        /// are not passed, so the Int32Size after it carries the shape. The 16-bit form ends with
        /// an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Float single-channel form, ending with a float border value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float value);

        /// <summary>
        /// Float three-channel form with a float[] of border values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Float four-channel form with four border values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// 8-bit single-channel form ending in an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit three-channel form with a byte[] of border values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// 8-bit four-channel form with a byte[] of border values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphClose_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// Dilation family, laid out exactly like the closing family above.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Float single-channel dilation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float value);

        /// <summary>
        /// Float three-channel dilation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Float four-channel dilation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Extern 8-bit form with an explicit border type and a final int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Short overload chosen by argument count; it always uses replicated borders.
        /// </summary>
        public static IppStatus MorphDilate_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize)
        {
            // Forwards with ippBorderRepl and 0, the same defaults as the DilateBorder overload
            // near the top.
            return MorphDilate_8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pMask, roiSize, IppiBorderType.ippBorderRepl, 0);
        }

        /// <summary>
        /// 8-bit three-channel dilation with a byte[] of border values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// 8-bit four-channel dilation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphDilate_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// Erosion family with the same layout as dilation, bound to different symbols.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Float single-channel erosion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float value);

        /// <summary>
        /// Float three-channel erosion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Float four-channel erosion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// 8-bit single-channel erosion with a trailing int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit three-channel erosion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// 8-bit four-channel erosion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphErode_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// Gradient family, again with the shared morphology layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Float single-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float value);

        /// <summary>
        /// Float three-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Float four-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// 8-bit single-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit three-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// 8-bit four-channel gradient.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradient_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// Takes no structuring-element array, only a size, a border type and two ints.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphGradientIter_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size roiSize, IppiBorderType borderType, int n, int n2);

        /// <summary>
        /// Likewise has no element array; an int and two floats follow the border type.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphNSR_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, Int32Size roiSize, IppiBorderType borderType, int n, float value, float value2);

        /// <summary>
        /// Opening family with the shared morphology layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// Float single-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float value);

        /// <summary>
        /// Float three-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// Float four-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, float[] values);

        /// <summary>
        /// 8-bit single-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, int n);

        /// <summary>
        /// 8-bit three-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// 8-bit four-channel opening.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MorphOpen_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, byte[,] pMask, Int32Size roiSize, IppiBorderType borderType, byte[] values);

        /// <summary>
        /// In-place product into pSrcDst, whose earlier values are overwritten.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer AC4 product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel three-buffer product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel three-buffer product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel three-buffer product.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Mul_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Per-channel constant multiply taking a float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel scalar multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel out-of-place scalar multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel out-of-place constant multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel out-of-place constant multiply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit constant multiply with a byte[] of per-channel values read through a bare pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus MulCScale_8u_C4IR(byte[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 negation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 negation into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place negation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel negation into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place negation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel negation into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place negation.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel negation into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Negative_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit single-channel operation between two buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Not_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Per-channel exponent array, taking a float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel scalar power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel out-of-place scalar power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel out-of-place power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel out-of-place power.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PowEst_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// This and the next two declarations have identical signatures, so only the suffix in the
        /// symbol name separates them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Powx_32f_C1R_A11(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Same arguments as the A11 form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Powx_32f_C1R_A21(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Same arguments as the A11 form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Powx_32f_C1R_A24(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Each buffer is given as pointer, size and step, in that order, followed by an int and a
        /// float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PyramidLayerDown_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, int n, float[] values);

        /// <summary>
        /// Three-channel form with the same layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PyramidLayerDown_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, int n, float[] values);

        /// <summary>
        /// Opposite direction to the layer-down calls, with an identical argument list.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PyramidLayerUp_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, int n, float[] values);

        /// <summary>
        /// Three-channel form of the layer-up call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PyramidLayerUp_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, int n, float[] values);

        /// <summary>
        /// Region as a size only, then a float[] and an int. The Int32Thickness is passed by value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus PyrDown_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size roiSize, float[] values, int n, Int32Thickness border);

        /// <summary>
        /// Takes one buffer and two sizes, with no rectangle.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RandomizeNNF(IntPtr pSrc, int srcStep, Int32Size roiSize, Int32Size roiSize2);

        /// <summary>
        /// In-place AC4 reciprocal.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 reciprocal into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place reciprocal.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel reciprocal into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place reciprocal.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel reciprocal into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place reciprocal.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel reciprocal into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Reciprocal_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Estimate family whose signatures match the Reciprocal family one for one, so only the
        /// name selects it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 estimate into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place estimate.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel estimate into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place estimate.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel estimate into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place estimate.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel estimate into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReciprocalEst_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked form, which takes a mask buffer and no float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RedMask_32f_AC4IMR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IntPtr pMask, int maskStep);

        /// <summary>
        /// Unmasked form, which takes one float instead of a mask.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RedMask_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, float value);

        /// <summary>
        /// Float to 8-bit reduction. IppiDitherType crosses as its underlying integer, and the two
        /// ints surround it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ReduceBits_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int noise, IppiDitherType dtype, int levels);

        /// <summary>
        /// The source is given with its full size and step, and the rectangle inside it is
        /// separate. The two map buffers come next, then the destination with its own size. Inter
        /// is the interpolation enum here, not IppiInterpolationType.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_16u_C1R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// 16-bit three-channel remap with the same layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_16u_C3R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// 16-bit four-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_16u_C4R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// Float single-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_32f_C1R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// Float three-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_32f_C3R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// Float four-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_32f_C4R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// 8-bit single-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_8u_C1R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// 8-bit three-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_8u_C3R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// 8-bit four-channel remap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Remap_8u_C4R(IntPtr pSrc1, Int32Size src1Size, int src1Step, Int32Rect roiRect, IntPtr pSrc2, int src2Step, IntPtr pSrc3, int src3Step, IntPtr pDst, int dstStep, Int32Size roiSize, Inter interpolation);

        /// <summary>
        /// No channel suffix, so the int after the region travels with the call. Two floats,
        /// another int and a border type close it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Resize_16s(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, int n, IppiInterpolationType interpolation, float value, float value2, int n2, IppiBorderType borderType);

        /// <summary>
        /// 16-bit unsigned form with the same arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Resize_16u(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, int n, IppiInterpolationType interpolation, float value, float value2, int n2, IppiBorderType borderType);

        /// <summary>
        /// Float form with the same arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Resize_32f(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, int n, IppiInterpolationType interpolation, float value, float value2, int n2, IppiBorderType borderType);

        /// <summary>
        /// 8-bit form with the same arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Resize_8u(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, int n, IppiInterpolationType interpolation, float value, float value2, int n2, IppiBorderType borderType);

        /// <summary>
        /// The output pointer has no step of its own, unlike the other resize calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus ResizeLinear_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr ptr, Int32Point roiOffset, Int32Size roiSize, int n);

        /// <summary>
        /// Fixed-weight conversion to one channel; there is no coefficient array, unlike
        /// ColorToGray.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_16u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_16u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_32f_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit four-channel source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit three-channel source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToGray_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 float conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToHSV_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel float conversion between two buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToLab_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 float conversion between two buffers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToLUV_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 16-bit conversion; every channel and layout variant follows.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToSRGB_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Writes separate planes given as IntPtr[] with one int, and the region comes last.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus RGBToYUV_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pPtrs, int n, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 float call with no extra parameters.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturate_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Takes one float amount in the same source, region, amount, destination order as
        /// Contrast.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturation_32f_AC4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float value, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// C4 form with the same arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Saturation_32f_C4IR(IntPtr pSrc, int srcStep, Int32Rect roiRect, float value, IntPtr pSrcDst, int srcDstStep);

        /// <summary>
        /// 16-bit to float conversion; destination pixels are twice as wide, so the steps differ.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 16u32f conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel 16u32f conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit to 8-bit conversion; this single-channel form takes no hint.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// The three- and four-channel forms take an IppHintAlgorithm.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint);

        /// <summary>
        /// Four-channel 16u8u conversion with a hint.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_16u8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint);

        /// <summary>
        /// Float to 16-bit conversion, with no range arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 32f16u conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel 32f16u conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Extern form with two floats. In IPP these bound the float range that is mapped onto the
        /// 8-bit range.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// Overload chosen by argument count; it supplies 0 and 1 as the range.
        /// </summary>
        public static IppStatus Scale_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // With 0 and 1 as bounds, a source value of 0.5 lands near the middle of the byte
            // range, and values outside the bounds fall outside that mapping.
            return Scale_32f8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        }

        /// <summary>
        /// Three-channel extern form with explicit range floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// Three-channel overload that fixes the range to 0 and 1.
        /// </summary>
        public static IppStatus Scale_32f8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // Forwards to the extern form with the same 0 and 1 defaults as the single-channel
            // wrapper.
            return Scale_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        }

        /// <summary>
        /// The four-channel form has no default overload, so callers always pass both range values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// Float AC4 call that reads pSrc and writes pSrcDst in place.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel three-buffer form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit to 16-bit conversion; destination pixels are twice as wide.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel 8u16u conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel 8u16u conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit to float extern form with two range floats.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// Overload that fixes the range to 0 and 1, chosen by argument count.
        /// </summary>
        public static IppStatus Scale_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // Forwards with 0 and 1, the same defaults the float-to-8-bit wrappers use.
            return Scale_8u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        }

        /// <summary>
        /// The three-channel form has no default overload.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// The four-channel form has no default overload.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Scale_8u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float value, float value2);

        /// <summary>
        /// Fills the region with per-channel values; the value array comes first, before the
        /// destination.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_16u_AC4R(ushort[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit single-channel fill with a scalar.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_16u_C1R(ushort value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel fill with three values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_16u_C3R(ushort[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel fill with four values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_16u_C4R(ushort[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_32f_AC4R(float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel fill with a scalar.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_32f_C1R(float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_32f_C3R(float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_32f_C4R(float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit AC4 fill with a byte[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_8u_AC4R(byte[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Unlike the other fills, this one takes a second buffer before the region and puts the
        /// destination last.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_8u_C1MR(byte value, IntPtr pSrc, int srcStep, Int32Rect roiRect, IntPtr pDst, int dstStep);

        /// <summary>
        /// 8-bit single-channel fill with a scalar byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_8u_C1R(byte value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit three-channel fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_8u_C3R(byte[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit four-channel fill.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Set_8u_C4R(byte[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Same arguments as SetMaskC below; only the Inv in the symbol distinguishes them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SetInvMaskC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Masked float fill from pSrc into pDst, with the constant in between.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SetMaskC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Takes an int count and returns a status.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SetNumThreads(int numThr);

        /// <summary>
        /// In-place AC4 square.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 square into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place square.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel square into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place square.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel square into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place square.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel square into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqr_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 square root.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 square root into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place square root.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel square root into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place square root.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel square root into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place square root.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sqrt_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Writes planes given as IntPtr[] with a parallel int[] of steps, the reverse of
        /// LabToSRGB's layout.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToLab_32f_AC4P3R(IntPtr pSrc, int srcStep, IntPtr[] planes, int[] planeSteps, Int32Rect roiRect);

        /// <summary>
        /// Inverse of the RGBToSRGB family, variant for variant.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SRGBToRGB_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place subtraction. The operand order decides the sign of the result, and both
        /// pointers are IntPtr, so a swap compiles.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_AC4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-buffer AC4 subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_AC4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C1IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel three-buffer subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C1R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel three-buffer subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C3R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C4IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel three-buffer subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Sub_32f_C4R(IntPtr pSrc1, int src1Step, IntPtr pSrc2, int src2Step, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Per-channel constant subtraction taking a float[].
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_AC4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Out-of-place per-channel constant subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_AC4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel scalar subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C1IR(float value, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel out-of-place scalar subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C1R(IntPtr pSrc, int srcStep, float value, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place constant subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C3IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel out-of-place constant subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C3R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place constant subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C4IR(float[] values, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel out-of-place constant subtraction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SubC_32f_C4R(IntPtr pSrc, int srcStep, float[] values, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// The order array crosses as a bare pointer. In IPP's convention entry i names the source
        /// channel for destination channel i, so {2, 1, 0} exchanges the first and third channels.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_16u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// 16-bit four-channel form, which needs four entries.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_16u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// Float three-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// Float four-channel form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// Three-channel source into a four-channel destination, with an extra int after the order
        /// array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_8u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] values, int n);

        /// <summary>
        /// 8-bit three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_8u_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// 8-bit four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus SwapChannels_8u_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, int[] values);

        /// <summary>
        /// Takes per-channel pointers as IntPtr[] plus an int, and runs in place.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Table_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IntPtr[] pPtrs, int n);

        /// <summary>
        /// In-place 8-bit threshold with a byte and an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Threshold_GTVal_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, byte value, int n);

        /// <summary>
        /// Same arguments as the form above, under the other comparison's symbol.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Threshold_LTVal_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, byte value, int n);

        /// <summary>
        /// Makes a transposed copy, so the destination holds the region with rows and columns
        /// exchanged and its step must fit Height pixels per row.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit three-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 16-bit four-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float single-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float three-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Float four-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit single-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit three-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// 8-bit four-channel transpose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Transpose_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// In-place AC4 float call with no parameters beyond the region.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// AC4 form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Single-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C3IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Three-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel in-place form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// Four-channel form into a separate buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Uncharted2Tonemap_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect);

        /// <summary>
        /// Source and destination each get pointer, size and step, and the destination region is a
        /// separate offset and size. coeffs is a row-major double[,] and borderValue a double[],
        /// both bare pointers. cubicB and cubicC set the cubic kernel, and smoothEdge marshals as a
        /// 4-byte BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel cubic form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineCubic_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Linear forms drop cubicB and cubicC; otherwise the arguments line up with the cubic
        /// ones.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel linear form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineLinear_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Nearest forms share the linear signature exactly, so the symbol alone selects the
        /// sampling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel nearest form.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpAffineNearest_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Unlike the affine warps, the perspective forms also take an Int32Rect right after the
        /// source step, so the arguments of an affine call do not carry over by position.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel cubic perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveCubic_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, double cubicB, double cubicC, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Linear perspective forms, without the cubic parameters.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel linear perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveLinear_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Nearest perspective forms, with the same signature as the linear ones.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_16u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit three-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_16u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 16-bit four-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_16u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float single-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_32f_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float three-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_32f_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// Float four-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_32f_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit single-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_8u_C1R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit three-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// 8-bit four-channel nearest perspective warp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus WarpPerspectiveNearest_8u_C4R(IntPtr pSrc, Int32Size srcSize, int srcStep, Int32Rect roiRect, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Point roiOffset, Int32Size roiSize, double[,] coeffs, IppiWarpDirection direction, IppiBorderType borderType, double[] borderValue, bool smoothEdge);

        /// <summary>
        /// roiSize is passed by ref, as a pointer to the caller's struct, so the native side may
        /// change it and callers must pass a variable. The five large and two small buffers come as
        /// raw pointers with no sizes or steps, so the caller allocates them to whatever the native
        /// side expects.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus XMImageCalcBuffers_32f_C4R(IntPtr pSrc1, int src1Step, ref Int32Size roiSize, uint packedBorder, IntPtr bigBuffer1, IntPtr bigBuffer2, IntPtr bigBuffer3, IntPtr bigBuffer4, IntPtr bigBuffer5, IntPtr pSrc2, int src2Step, IntPtr smallBuffer1, IntPtr smallBuffer2, IntPtr pDst, int dstStep, float noiseThreshold);

        /// <summary>
        /// Reads separate planes from an IntPtr[] with one int and writes an interleaved
        /// three-channel result; the region comes last.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus YUVToRGB_8u_P3C3R(IntPtr[] pPtrs, int n, IntPtr pSrc, int srcStep, Int32Rect roiRect);
    }
}
