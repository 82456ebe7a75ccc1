/*
 * Builds Little CMS pixel-format words and declares the native lcms2 entry points used to open ICC
 * profiles from memory, build transforms, run them over pixel buffers and release them. The static
 * constructor packs each format word by OR-ing small helpers, each of which moves a value to a
 * fixed bit offset. The results go into static readonly fields, which are fixed once the type is
 * initialized. A caller opens two profiles with OpenProfileFromMemory, passes them to
 * CreateTransform with an input and an output format word, then calls cmsDoTransform on raw pixel
 * buffers. cmsCloseProfile and cmsDeleteTransform take raw pointers rather than the handle types.
 */
using System;
using System.Runtime.InteropServices;

namespace ColorManagement
{
	/**
	 * This class provides static methods and constants based on the Little
	 * Color Management System (LittleCMS).
	 */
	internal static class LittleCms
    {
		/// <summary>
		/// Puts the value at bit 22, the highest offset used here. Every FLT, DBL and HALF_FLT
		/// field sets it to 1. For example, FloatShift(1) gives 0x400000.
		/// </summary>
		private static uint FloatShift(uint a)
		{
			return a << 22;
		}
		/// <summary>
		/// Puts the colorspace code at bit 16. The codes used below run from 3 to 30, so they fill
		/// at most bits 16 to 20 and stay clear of the float bit at 22. For example, a code of 4
		/// gives 0x40000.
		/// </summary>
		private static uint ColorspaceShift(uint a)
		{
			return a << 16;
		}
		/// <summary>
		/// Single-bit flag at bit 14, so FloatShift(1) style input 1 gives 0x4000. On its own it
		/// marks the ARGB, KCMY and ALab orders. Combined with DoSwapShift it marks the BGRA
		/// orders.
		/// </summary>
		private static uint SwapFirstShift(uint a)
		{
			return a << 14;
		}
		/// <summary>
		/// Single-bit flag at bit 13 (1 gives 0x2000). Only the _REV fields set it.
		/// </summary>
		private static uint FlavorShift(uint a)
		{
			return a << 13;
		}
		/// <summary>
		/// Single-bit flag at bit 12 (1 gives 0x1000). Only the _PLANAR fields set it.
		/// </summary>
		private static uint PlanarShift(uint a)
		{
			return a << 12;
		}
		/// <summary>
		/// Single-bit flag at bit 11 (1 gives 0x800). Only the _SE fields set it, and every one of
		/// them also has a byte count of 2.
		/// </summary>
		private static uint Endian16Shift(uint a)
		{
			return a << 11;
		}
		/// <summary>
		/// Single-bit flag at bit 10 (1 gives 0x400). It is set for the BGR, ABGR, BGRA and KYMC
		/// orders.
		/// </summary>
		private static uint DoSwapShift(uint a)
		{
			return a << 10;
		}
		/// <summary>
		/// Puts the count of extra channels at bit 7. The values used here are only 1, giving 0x80.
		/// Bits 7 to 9 are free before the flag at bit 10, so counts up to 7 would fit without
		/// clashing.
		/// </summary>
		private static uint ExtraShift(uint a)
		{
			return a << 7;
		}
		/// <summary>
		/// Puts the channel count at bit 3. Bits 3 to 6 are free before bit 7, so counts up to 15
		/// fit. The largest count used here is 12, which gives 96 (0x60).
		/// </summary>
		private static uint ChannelsShift(uint a)
		{
			return a << 3;
		}
		/// <summary>
		/// Leaves the byte count unshifted in bits 0 to 2. The values used below are 0, 1, 2 and 4,
		/// all of which fit below the channel field at bit 3.
		/// </summary>
		private static uint BytesShift(uint a)
		{
			return a;
		}
		/// <summary>
		/// Forwards its arguments unchanged to cmsCreateTransform: the input profile, input format,
		/// output profile, output format, rendering intent and flags, in that order. b and d should
		/// be format words from the fields below, matching the colorspaces of the profiles. The
		/// native result is returned as is, without any check here.
		/// </summary>
		internal static TransformHandle CreateTransform(ProfileHandle a, uint b, ProfileHandle c, uint d, uint e, uint f)
		{
			return LittleCms.cmsCreateTransform(a, b, c, d, e, f);
		}
		/// <summary>
		/// Opens a profile from an ICC byte image held in a managed array. The array length, an
		/// int, is passed to native code as a uint byte count.
		/// </summary>
		internal static ProfileHandle OpenProfileFromMemory(byte[] a)
		{
			// Pinning stops the garbage collector from moving the array while native code reads
			// through its raw address.
			System.Runtime.InteropServices.GCHandle b = System.Runtime.InteropServices.GCHandle.Alloc(a, System.Runtime.InteropServices.GCHandleType.Pinned);
			// The try/finally releases the pin even if the native call throws. Otherwise the array
			// would stay pinned for the life of the process.
			try
			{
				// The address from AddrOfPinnedObject is valid only while the handle is pinned.
				// The pin is dropped as soon as this call returns.
				return LittleCms.cmsOpenProfileFromMem(b.AddrOfPinnedObject(), (uint)a.Length);
			}
			finally
            {
				// Each pinned handle must be freed exactly once. Freeing an already freed handle
				// throws InvalidOperationException.
				b.Free();
			}
		}

		/// <summary>
		/// Winapi selects the platform's default calling convention. The bare file name is resolved
		/// by the usual native library search.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromMem", CallingConvention = CallingConvention.Winapi)]
		internal static extern ProfileHandle cmsOpenProfileFromMem(System.IntPtr p0, uint p1);

		/// <summary>
		/// Takes a raw pointer rather than a ProfileHandle. The bool return is marshaled by default
		/// as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsCloseProfile", CallingConvention = CallingConvention.Winapi)]
		internal static extern bool cmsCloseProfile(System.IntPtr p0);

		/// <summary>
		/// The uint arguments p1 and p3 are the packed format words built in the static
		/// constructor. p4 is the intent and p5 is the flags.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsCreateTransform", CallingConvention = CallingConvention.Winapi)]
		internal static extern TransformHandle cmsCreateTransform(ProfileHandle p0, uint p1, ProfileHandle p2, uint p3, uint p4, uint p5);

		/// <summary>
		/// Reads p3 pixels from p1 and writes p3 pixels to p2, in the formats fixed when the
		/// transform was created. Both pointers must stay valid for that many pixels during the
		/// call. Nothing here checks buffer sizes.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsDoTransform", CallingConvention = CallingConvention.Winapi)]
		internal static extern void cmsDoTransform(TransformHandle p0, [In] System.IntPtr p1, [Out] System.IntPtr p2, uint p3);

		/// <summary>
		/// Takes a raw pointer rather than a TransformHandle. Its bool return is marshaled the same
		/// way as cmsCloseProfile's.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsDeleteTransform", CallingConvention = CallingConvention.Winapi)]
		internal static extern bool cmsDeleteTransform(System.IntPtr p0);

		/// <summary>
		/// Runs once, before any member of the class is first used. The fields get their values
		/// here rather than as const because the values come from method calls. A field that is
		/// never assigned here would stay 0.
		/// </summary>
		static LittleCms()
		{
			// Worked example: (3<<16) | (1<<3) | 1 = 0x30000 + 0x8 + 0x1 = 0x30009. Every GRAY
			// field uses colorspace code 3 with one channel.
			TYPE_GRAY_8 = ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(1u);
			// Adds the flag at bit 13 to the GRAY_8 value, giving 0x32009.
			TYPE_GRAY_8_REV = ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(1u) | FlavorShift(1u);
			// A byte count of 2 gives 0x3000A.
			TYPE_GRAY_16 = ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(2u);
			TYPE_GRAY_16_REV = ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(2u) | FlavorShift(1u);
			// Adds the flag at bit 11 to the GRAY_16 value, giving 0x3080A.
			TYPE_GRAY_16_SE = ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(2u) | Endian16Shift(1u);
			// The extra channel is counted apart from the single gray channel, so the channel
			// field stays 1. The result is 0x30089.
			TYPE_GRAYA_8 = ColorspaceShift(3u) | ExtraShift(1u) | ChannelsShift(1u) | BytesShift(1u);
			TYPE_GRAYA_16 = ColorspaceShift(3u) | ExtraShift(1u) | ChannelsShift(1u) | BytesShift(2u);
			TYPE_GRAYA_16_SE = ColorspaceShift(3u) | ExtraShift(1u) | ChannelsShift(1u) | BytesShift(2u) | Endian16Shift(1u);
			// Adds the planar bit to the GRAYA_8 value, giving 0x31089.
			TYPE_GRAYA_8_PLANAR = ColorspaceShift(3u) | ExtraShift(1u) | ChannelsShift(1u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_GRAYA_16_PLANAR = ColorspaceShift(3u) | ExtraShift(1u) | ChannelsShift(1u) | BytesShift(2u) | PlanarShift(1u);
			// Worked example: (4<<16) | (3<<3) | 1 = 0x40000 + 0x18 + 0x1 = 0x40019. Every
			// RGB-family field uses code 4 with three channels.
			TYPE_RGB_8 = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_RGB_8_PLANAR = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			// Adds the flag at bit 10 to RGB_8, giving 0x40419. The channel count stays 3.
			TYPE_BGR_8 = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_BGR_8_PLANAR = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u) | PlanarShift(1u);
			// With a byte count of 2 the value is 0x4001A, and the 16-bit variants below follow
			// the same pattern.
			TYPE_RGB_16 = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_RGB_16_PLANAR = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_RGB_16_SE = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_BGR_16 = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_BGR_16_PLANAR = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | PlanarShift(1u);
			TYPE_BGR_16_SE = ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			// Adds one extra channel at bit 7 to RGB_8, giving 0x40099.
			TYPE_RGBA_8 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_RGBA_8_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_RGBA_16 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_RGBA_16_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_RGBA_16_SE = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			// Adds the flag at bit 14 to RGBA_8, giving 0x44099.
			TYPE_ARGB_8 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | SwapFirstShift(1u);
			TYPE_ARGB_8_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | SwapFirstShift(1u) | PlanarShift(1u);
			TYPE_ARGB_16 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | SwapFirstShift(1u);
			// Sets only the flag at bit 10 on RGBA_8, giving 0x40499.
			TYPE_ABGR_8 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_ABGR_8_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u) | PlanarShift(1u);
			TYPE_ABGR_16 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_ABGR_16_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | PlanarShift(1u);
			TYPE_ABGR_16_SE = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			// Sets both flags (bits 14 and 10) on RGBA_8, giving 0x44499. The ARGB, ABGR and BGRA
			// fields differ from one another only in these two bits.
			TYPE_BGRA_8 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u) | SwapFirstShift(1u);
			TYPE_BGRA_8_PLANAR = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(1u) | DoSwapShift(1u) | SwapFirstShift(1u) | PlanarShift(1u);
			TYPE_BGRA_16 = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | SwapFirstShift(1u);
			TYPE_BGRA_16_SE = ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u) | DoSwapShift(1u) | SwapFirstShift(1u);
			// CMY uses code 5 with three channels, giving 0x50019 for 8 bits.
			TYPE_CMY_8 = ColorspaceShift(5u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_CMY_8_PLANAR = ColorspaceShift(5u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_CMY_16 = ColorspaceShift(5u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_CMY_16_PLANAR = ColorspaceShift(5u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_CMY_16_SE = ColorspaceShift(5u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			// CMYK uses code 6 with four channels: (6<<16) | (4<<3) | 1 = 0x60021.
			TYPE_CMYK_8 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u);
			// Adds one extra channel to CMYK_8, giving 0x600A1.
			TYPE_CMYKA_8 = ColorspaceShift(6u) | ExtraShift(1u) | ChannelsShift(4u) | BytesShift(1u);
			TYPE_CMYK_8_REV = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u) | FlavorShift(1u);
			// Copies a field assigned two lines above, so the two fields hold the same value. If
			// this line were moved above that assignment, it would copy 0.
			TYPE_YUVK_8 = TYPE_CMYK_8_REV;
			TYPE_CMYK_8_PLANAR = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_CMYK_16 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u);
			TYPE_CMYK_16_REV = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | FlavorShift(1u);
			// Like the 8-bit alias, this depends on CMYK_16_REV already being assigned earlier in
			// this constructor.
			TYPE_YUVK_16 = TYPE_CMYK_16_REV;
			TYPE_CMYK_16_PLANAR = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_CMYK_16_SE = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | Endian16Shift(1u);
			// Sets the flag at bit 10 on CMYK_8, giving 0x60421.
			TYPE_KYMC_8 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC_16 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC_16_SE = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			// Sets the flag at bit 14 on CMYK_8, giving 0x64021.
			TYPE_KCMY_8 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u) | SwapFirstShift(1u);
			TYPE_KCMY_8_REV = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(1u) | FlavorShift(1u) | SwapFirstShift(1u);
			TYPE_KCMY_16 = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | SwapFirstShift(1u);
			TYPE_KCMY_16_REV = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | FlavorShift(1u) | SwapFirstShift(1u);
			TYPE_KCMY_16_SE = ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u) | Endian16Shift(1u) | SwapFirstShift(1u);
			// In the run from CMYK5 to CMYK12, the colorspace code is always the channel count
			// plus 14, running from 19 for 5 channels to 26 for 12 channels.
			TYPE_CMYK5_8 = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(1u);
			TYPE_CMYK5_16 = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(2u);
			TYPE_CMYK5_16_SE = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(2u) | Endian16Shift(1u);
			// Each KYMCn field equals its CMYKn counterpart plus the flag at bit 10.
			TYPE_KYMC5_8 = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC5_16 = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC5_16_SE = ColorspaceShift(19u) | ChannelsShift(5u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			TYPE_CMYK6_8 = ColorspaceShift(20u) | ChannelsShift(6u) | BytesShift(1u);
			TYPE_CMYK6_8_PLANAR = ColorspaceShift(20u) | ChannelsShift(6u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_CMYK6_16 = ColorspaceShift(20u) | ChannelsShift(6u) | BytesShift(2u);
			TYPE_CMYK6_16_PLANAR = ColorspaceShift(20u) | ChannelsShift(6u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_CMYK6_16_SE = ColorspaceShift(20u) | ChannelsShift(6u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_CMYK7_8 = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(1u);
			TYPE_CMYK7_16 = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(2u);
			TYPE_CMYK7_16_SE = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC7_8 = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC7_16 = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC7_16_SE = ColorspaceShift(21u) | ChannelsShift(7u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			TYPE_CMYK8_8 = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(1u);
			TYPE_CMYK8_16 = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(2u);
			TYPE_CMYK8_16_SE = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC8_8 = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC8_16 = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC8_16_SE = ColorspaceShift(22u) | ChannelsShift(8u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			TYPE_CMYK9_8 = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(1u);
			TYPE_CMYK9_16 = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(2u);
			TYPE_CMYK9_16_SE = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC9_8 = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC9_16 = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC9_16_SE = ColorspaceShift(23u) | ChannelsShift(9u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			TYPE_CMYK10_8 = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(1u);
			TYPE_CMYK10_16 = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(2u);
			TYPE_CMYK10_16_SE = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC10_8 = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC10_16 = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC10_16_SE = ColorspaceShift(24u) | ChannelsShift(10u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			TYPE_CMYK11_8 = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(1u);
			TYPE_CMYK11_16 = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(2u);
			TYPE_CMYK11_16_SE = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC11_8 = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC11_16 = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC11_16_SE = ColorspaceShift(25u) | ChannelsShift(11u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			// Worked example: (26<<16) | (12<<3) | 1 = 0x1A0000 + 0x60 + 0x1 = 0x1A0061. This is
			// the largest channel count in the class.
			TYPE_CMYK12_8 = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(1u);
			TYPE_CMYK12_16 = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(2u);
			TYPE_CMYK12_16_SE = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_KYMC12_8 = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(1u) | DoSwapShift(1u);
			TYPE_KYMC12_16 = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(2u) | DoSwapShift(1u);
			TYPE_KYMC12_16_SE = ColorspaceShift(26u) | ChannelsShift(12u) | BytesShift(2u) | DoSwapShift(1u) | Endian16Shift(1u);
			// XYZ uses code 9, with three 16-bit channels, giving 0x9001A.
			TYPE_XYZ_16 = ColorspaceShift(9u) | ChannelsShift(3u) | BytesShift(2u);
			// Lab uses code 10 and the LabV2 fields use code 30. The value 30 is the largest
			// colorspace code here: (30<<16) | 0x18 | 1 = 0x1E0019.
			TYPE_Lab_8 = ColorspaceShift(10u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_LabV2_8 = ColorspaceShift(30u) | ChannelsShift(3u) | BytesShift(1u);
			// The extra channel and the flag at bit 14 are combined as in ARGB_8, giving 0xA4099.
			TYPE_ALab_8 = ColorspaceShift(10u) | ChannelsShift(3u) | BytesShift(1u) | ExtraShift(1u) | SwapFirstShift(1u);
			TYPE_ALabV2_8 = ColorspaceShift(30u) | ChannelsShift(3u) | BytesShift(1u) | ExtraShift(1u) | SwapFirstShift(1u);
			TYPE_Lab_16 = ColorspaceShift(10u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_LabV2_16 = ColorspaceShift(30u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_Yxy_16 = ColorspaceShift(14u) | ChannelsShift(3u) | BytesShift(2u);
			// YCbCr uses code 7 and YUV uses code 8. Each has three channels and the same 8-bit,
			// planar, 16-bit and SE variants as RGB.
			TYPE_YCbCr_8 = ColorspaceShift(7u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_YCbCr_8_PLANAR = ColorspaceShift(7u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_YCbCr_16 = ColorspaceShift(7u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_YCbCr_16_PLANAR = ColorspaceShift(7u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_YCbCr_16_SE = ColorspaceShift(7u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_YUV_8 = ColorspaceShift(8u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_YUV_8_PLANAR = ColorspaceShift(8u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_YUV_16 = ColorspaceShift(8u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_YUV_16_PLANAR = ColorspaceShift(8u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_YUV_16_SE = ColorspaceShift(8u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			// HLS uses code 13 and HSV uses code 12. Otherwise they share the three-channel layout
			// of the YCbCr group.
			TYPE_HLS_8 = ColorspaceShift(13u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_HLS_8_PLANAR = ColorspaceShift(13u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_HLS_16 = ColorspaceShift(13u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_HLS_16_PLANAR = ColorspaceShift(13u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_HLS_16_SE = ColorspaceShift(13u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			TYPE_HSV_8 = ColorspaceShift(12u) | ChannelsShift(3u) | BytesShift(1u);
			TYPE_HSV_8_PLANAR = ColorspaceShift(12u) | ChannelsShift(3u) | BytesShift(1u) | PlanarShift(1u);
			TYPE_HSV_16 = ColorspaceShift(12u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_HSV_16_PLANAR = ColorspaceShift(12u) | ChannelsShift(3u) | BytesShift(2u) | PlanarShift(1u);
			TYPE_HSV_16_SE = ColorspaceShift(12u) | ChannelsShift(3u) | BytesShift(2u) | Endian16Shift(1u);
			// Has no colorspace bits at all: one channel of 2 bytes gives just 0x0A.
			TYPE_NAMED_COLOR_INDEX = ChannelsShift(1u) | BytesShift(2u);
			// Float words set bit 22 and a byte count of 4: 0x400000 | 0x90000 | 0x18 | 4 =
			// 0x49001C.
			TYPE_XYZ_FLT = FloatShift(1u) | ColorspaceShift(9u) | ChannelsShift(3u) | BytesShift(4u);
			TYPE_Lab_FLT = FloatShift(1u) | ColorspaceShift(10u) | ChannelsShift(3u) | BytesShift(4u);
			// The extra channel makes this 0x4A009C, compared with 0x4A001C for Lab_FLT.
			TYPE_LabA_FLT = FloatShift(1u) | ColorspaceShift(10u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(4u);
			TYPE_GRAY_FLT = FloatShift(1u) | ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(4u);
			TYPE_RGB_FLT = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(4u);
			TYPE_RGBA_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(4u);
			TYPE_ARGB_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(4u) | SwapFirstShift(1u);
			TYPE_BGR_FLT = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(4u) | DoSwapShift(1u);
			TYPE_BGRA_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(4u) | DoSwapShift(1u) | SwapFirstShift(1u);
			TYPE_ABGR_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(4u) | DoSwapShift(1u);
			TYPE_CMYK_FLT = FloatShift(1u) | ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(4u);
			// The DBL words set the float bit with a byte count of 0, which is what distinguishes
			// them from FLT (4) and HALF_FLT (2). In Little CMS's encoding, zero bytes with the
			// float bit set means an 8-byte double. This one is 0x490018.
			TYPE_XYZ_DBL = FloatShift(1u) | ColorspaceShift(9u) | ChannelsShift(3u) | BytesShift(0u);
			TYPE_Lab_DBL = FloatShift(1u) | ColorspaceShift(10u) | ChannelsShift(3u) | BytesShift(0u);
			TYPE_GRAY_DBL = FloatShift(1u) | ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(0u);
			TYPE_RGB_DBL = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(0u);
			TYPE_BGR_DBL = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(0u) | DoSwapShift(1u);
			TYPE_CMYK_DBL = FloatShift(1u) | ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(0u);
			// A byte count of 2 also appears in the 16-bit integer words. Only bit 22 separates
			// GRAY_HALF_FLT (0x43000A) from GRAY_16 (0x3000A).
			TYPE_GRAY_HALF_FLT = FloatShift(1u) | ColorspaceShift(3u) | ChannelsShift(1u) | BytesShift(2u);
			TYPE_RGB_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_RGBA_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u);
			TYPE_CMYK_HALF_FLT = FloatShift(1u) | ColorspaceShift(6u) | ChannelsShift(4u) | BytesShift(2u);
			// Same flags as ARGB_FLT with 2 bytes per channel, giving 0x44409A.
			TYPE_ARGB_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | SwapFirstShift(1u);
			TYPE_BGR_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u);
			// Sets both order flags and one extra channel, giving 0x44449A.
			TYPE_BGRA_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ExtraShift(1u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u) | SwapFirstShift(1u);
			TYPE_ABGR_HALF_FLT = FloatShift(1u) | ColorspaceShift(4u) | ChannelsShift(3u) | BytesShift(2u) | DoSwapShift(1u);
		}
		/// <summary>
		/// Each field holds a complete packed format word, assigned once in the static constructor
		/// and read-only after that. These words are the values to pass as the format arguments of
		/// CreateTransform.
		/// </summary>
		internal static readonly uint TYPE_GRAY_8;
		internal static readonly uint TYPE_GRAY_8_REV;
		internal static readonly uint TYPE_GRAY_16;
		internal static readonly uint TYPE_GRAY_16_REV;
		internal static readonly uint TYPE_GRAY_16_SE;
		internal static readonly uint TYPE_GRAYA_8;
		internal static readonly uint TYPE_GRAYA_16;
		internal static readonly uint TYPE_GRAYA_16_SE;
		internal static readonly uint TYPE_GRAYA_8_PLANAR;
		internal static readonly uint TYPE_GRAYA_16_PLANAR;
		internal static readonly uint TYPE_RGB_8;
		internal static readonly uint TYPE_RGB_8_PLANAR;
		internal static readonly uint TYPE_BGR_8;
		internal static readonly uint TYPE_BGR_8_PLANAR;
		internal static readonly uint TYPE_RGB_16;
		internal static readonly uint TYPE_RGB_16_PLANAR;
		internal static readonly uint TYPE_RGB_16_SE;
		internal static readonly uint TYPE_BGR_16;
		internal static readonly uint TYPE_BGR_16_PLANAR;
		internal static readonly uint TYPE_BGR_16_SE;
		internal static readonly uint TYPE_RGBA_8;
		internal static readonly uint TYPE_RGBA_8_PLANAR;
		internal static readonly uint TYPE_RGBA_16;
		internal static readonly uint TYPE_RGBA_16_PLANAR;
		internal static readonly uint TYPE_RGBA_16_SE;
		internal static readonly uint TYPE_ARGB_8;
		internal static readonly uint TYPE_ARGB_8_PLANAR;
		internal static readonly uint TYPE_ARGB_16;
		internal static readonly uint TYPE_ABGR_8;
		internal static readonly uint TYPE_ABGR_8_PLANAR;
		internal static readonly uint TYPE_ABGR_16;
		internal static readonly uint TYPE_ABGR_16_PLANAR;
		internal static readonly uint TYPE_ABGR_16_SE;
		internal static readonly uint TYPE_BGRA_8;
		internal static readonly uint TYPE_BGRA_8_PLANAR;
		internal static readonly uint TYPE_BGRA_16;
		internal static readonly uint TYPE_BGRA_16_SE;
		internal static readonly uint TYPE_CMY_8;
		internal static readonly uint TYPE_CMY_8_PLANAR;
		internal static readonly uint TYPE_CMY_16;
		internal static readonly uint TYPE_CMY_16_PLANAR;
		internal static readonly uint TYPE_CMY_16_SE;
		internal static readonly uint TYPE_CMYK_8;
		internal static readonly uint TYPE_CMYKA_8;
		internal static readonly uint TYPE_CMYK_8_REV;
		/// <summary>
		/// Holds the same value as TYPE_CMYK_8_REV, because it is copied from that field.
		/// </summary>
		internal static readonly uint TYPE_YUVK_8;
		internal static readonly uint TYPE_CMYK_8_PLANAR;
		internal static readonly uint TYPE_CMYK_16;
		internal static readonly uint TYPE_CMYK_16_REV;
		/// <summary>
		/// Holds the same value as TYPE_CMYK_16_REV, because it is copied from that field.
		/// </summary>
		internal static readonly uint TYPE_YUVK_16;
		internal static readonly uint TYPE_CMYK_16_PLANAR;
		internal static readonly uint TYPE_CMYK_16_SE;
		internal static readonly uint TYPE_KYMC_8;
		internal static readonly uint TYPE_KYMC_16;
		internal static readonly uint TYPE_KYMC_16_SE;
		internal static readonly uint TYPE_KCMY_8;
		internal static readonly uint TYPE_KCMY_8_REV;
		internal static readonly uint TYPE_KCMY_16;
		internal static readonly uint TYPE_KCMY_16_REV;
		internal static readonly uint TYPE_KCMY_16_SE;
		internal static readonly uint TYPE_CMYK5_8;
		internal static readonly uint TYPE_CMYK5_16;
		internal static readonly uint TYPE_CMYK5_16_SE;
		internal static readonly uint TYPE_KYMC5_8;
		internal static readonly uint TYPE_KYMC5_16;
		internal static readonly uint TYPE_KYMC5_16_SE;
		internal static readonly uint TYPE_CMYK6_8;
		internal static readonly uint TYPE_CMYK6_8_PLANAR;
		internal static readonly uint TYPE_CMYK6_16;
		internal static readonly uint TYPE_CMYK6_16_PLANAR;
		internal static readonly uint TYPE_CMYK6_16_SE;
		internal static readonly uint TYPE_CMYK7_8;
		internal static readonly uint TYPE_CMYK7_16;
		internal static readonly uint TYPE_CMYK7_16_SE;
		internal static readonly uint TYPE_KYMC7_8;
		internal static readonly uint TYPE_KYMC7_16;
		internal static readonly uint TYPE_KYMC7_16_SE;
		internal static readonly uint TYPE_CMYK8_8;
		internal static readonly uint TYPE_CMYK8_16;
		internal static readonly uint TYPE_CMYK8_16_SE;
		internal static readonly uint TYPE_KYMC8_8;
		internal static readonly uint TYPE_KYMC8_16;
		internal static readonly uint TYPE_KYMC8_16_SE;
		internal static readonly uint TYPE_CMYK9_8;
		internal static readonly uint TYPE_CMYK9_16;
		internal static readonly uint TYPE_CMYK9_16_SE;
		internal static readonly uint TYPE_KYMC9_8;
		internal static readonly uint TYPE_KYMC9_16;
		internal static readonly uint TYPE_KYMC9_16_SE;
		internal static readonly uint TYPE_CMYK10_8;
		internal static readonly uint TYPE_CMYK10_16;
		internal static readonly uint TYPE_CMYK10_16_SE;
		internal static readonly uint TYPE_KYMC10_8;
		internal static readonly uint TYPE_KYMC10_16;
		internal static readonly uint TYPE_KYMC10_16_SE;
		internal static readonly uint TYPE_CMYK11_8;
		internal static readonly uint TYPE_CMYK11_16;
		internal static readonly uint TYPE_CMYK11_16_SE;
		internal static readonly uint TYPE_KYMC11_8;
		internal static readonly uint TYPE_KYMC11_16;
		internal static readonly uint TYPE_KYMC11_16_SE;
		internal static readonly uint TYPE_CMYK12_8;
		internal static readonly uint TYPE_CMYK12_16;
		internal static readonly uint TYPE_CMYK12_16_SE;
		internal static readonly uint TYPE_KYMC12_8;
		internal static readonly uint TYPE_KYMC12_16;
		internal static readonly uint TYPE_KYMC12_16_SE;
		internal static readonly uint TYPE_XYZ_16;
		internal static readonly uint TYPE_Lab_8;
		internal static readonly uint TYPE_LabV2_8;
		internal static readonly uint TYPE_ALab_8;
		internal static readonly uint TYPE_ALabV2_8;
		internal static readonly uint TYPE_Lab_16;
		internal static readonly uint TYPE_LabV2_16;
		internal static readonly uint TYPE_Yxy_16;
		internal static readonly uint TYPE_YCbCr_8;
		internal static readonly uint TYPE_YCbCr_8_PLANAR;
		internal static readonly uint TYPE_YCbCr_16;
		internal static readonly uint TYPE_YCbCr_16_PLANAR;
		internal static readonly uint TYPE_YCbCr_16_SE;
		internal static readonly uint TYPE_YUV_8;
		internal static readonly uint TYPE_YUV_8_PLANAR;
		internal static readonly uint TYPE_YUV_16;
		internal static readonly uint TYPE_YUV_16_PLANAR;
		internal static readonly uint TYPE_YUV_16_SE;
		internal static readonly uint TYPE_HLS_8;
		internal static readonly uint TYPE_HLS_8_PLANAR;
		internal static readonly uint TYPE_HLS_16;
		internal static readonly uint TYPE_HLS_16_PLANAR;
		internal static readonly uint TYPE_HLS_16_SE;
		internal static readonly uint TYPE_HSV_8;
		internal static readonly uint TYPE_HSV_8_PLANAR;
		internal static readonly uint TYPE_HSV_16;
		internal static readonly uint TYPE_HSV_16_PLANAR;
		internal static readonly uint TYPE_HSV_16_SE;
		/// <summary>
		/// Holds 0x0A, the only word here with no colorspace bits set.
		/// </summary>
		internal static readonly uint TYPE_NAMED_COLOR_INDEX;
		/// <summary>
		/// FLT words combine bit 22 with a byte count of 4.
		/// </summary>
		internal static readonly uint TYPE_XYZ_FLT;
		internal static readonly uint TYPE_Lab_FLT;
		internal static readonly uint TYPE_LabA_FLT;
		internal static readonly uint TYPE_GRAY_FLT;
		internal static readonly uint TYPE_RGB_FLT;
		internal static readonly uint TYPE_RGBA_FLT;
		internal static readonly uint TYPE_ARGB_FLT;
		internal static readonly uint TYPE_BGR_FLT;
		internal static readonly uint TYPE_BGRA_FLT;
		internal static readonly uint TYPE_ABGR_FLT;
		internal static readonly uint TYPE_CMYK_FLT;
		/// <summary>
		/// DBL words combine bit 22 with a byte count of 0.
		/// </summary>
		internal static readonly uint TYPE_XYZ_DBL;
		internal static readonly uint TYPE_Lab_DBL;
		internal static readonly uint TYPE_GRAY_DBL;
		internal static readonly uint TYPE_RGB_DBL;
		internal static readonly uint TYPE_BGR_DBL;
		internal static readonly uint TYPE_CMYK_DBL;
		/// <summary>
		/// HALF_FLT words combine bit 22 with a byte count of 2.
		/// </summary>
		internal static readonly uint TYPE_GRAY_HALF_FLT;
		internal static readonly uint TYPE_RGB_HALF_FLT;
		internal static readonly uint TYPE_RGBA_HALF_FLT;
		internal static readonly uint TYPE_CMYK_HALF_FLT;
		internal static readonly uint TYPE_ARGB_HALF_FLT;
		internal static readonly uint TYPE_BGR_HALF_FLT;
		internal static readonly uint TYPE_BGRA_HALF_FLT;
		internal static readonly uint TYPE_ABGR_HALF_FLT;
	}
} // ColorManagement@LittleCms
