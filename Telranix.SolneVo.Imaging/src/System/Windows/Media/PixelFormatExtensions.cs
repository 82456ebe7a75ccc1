/*
 * Extension methods on WPF's PixelFormat, ColorContext and BitmapPalette that describe a pixel
 * layout: its WIC GUID, a numeric format enum, flag bits, channel list and order, byte sizes and
 * strides, and conversions between channel-value arrays and Color. Most answers come from one of
 * two sources. The first is the GUID or flags read from PixelFormat's non-public members through
 * cached reflection. The second is the lookup tables and switch statements keyed on WIC GUIDs and
 * PixelFormatEnum. Format() turns a PixelFormat into a PixelFormatEnum through its GUID, the size,
 * channel and format helpers then switch on that value, and channel indexes come from the
 * reflected flags through ChannelOrder().
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace System.Windows.Media
{
	using ColorHelper = Telranix.SolneVo.Imaging.Helpers.ColorHelper;
	/// <summary>
	/// Declared inside the System.Windows.Media namespace, so its extension methods appear on
	/// PixelFormat wherever that namespace is already imported, with no extra using directive. All
	/// state is static. The reflection handles are filled lazily on first use, and the dictionaries
	/// are built once by the type initializer. A failure while building a dictionary, such as a
	/// duplicate key, therefore surfaces as TypeInitializationException on the first use of any
	/// member.
	/// </summary>
	public static class PixelFormatExtensions
	{
		#region Internal Classes

		/// <summary>
		///   List of well-known pixel formats used by Wic.
		/// </summary>
		/// <remarks>http://msdn2.microsoft.com/en-us/library/aa920546.aspx</remarks>
		public enum PixelFormatEnumOld
		{
			/// <summary>
			/// Each member carries the same number as the matching PixelFormatEnum member. For
			/// example, Bgr24 = 12 like WICPixelFormat24bppBGR, Pbgra32 = 16 like
			/// WICPixelFormat32bppPBGRA, and Rgba64 = 22 like WICPixelFormat64bppRGBA. A value of
			/// one enum can therefore be cast to the other for these formats. Default and Extended
			/// both equal 0 and cannot be told apart at run time.
			/// </summary>
			Bgr101010 = 20,
			Bgr24 = 12,
			Bgr32 = 14,
			Bgr555 = 9,
			Bgr565 = 10,
			Bgra32 = 15,
			BlackWhite = 5,
			Cmyk32 = 28,
			Default = 0,
			Extended = 0,
			Gray16 = 11,
			Gray2 = 6,
			Gray32Float = 17,
			Gray4 = 7,
			Gray8 = 8,
			Indexed1 = 1,
			Indexed2 = 2,
			Indexed4 = 3,
			Indexed8 = 4,
			Pbgra32 = 16,
			Prgba128Float = 26,
			Prgba64 = 23,
			Rgb128Float = 27,
			Rgb24 = 13,
			Rgb48 = 21,
			Rgba128Float = 25,
			Rgba64 = 22
		}

		/// <summary>
		///   List of well known pixel formats. Superset of WIC pixel formats.
		/// </summary>
		/// <remarks>http://msdn2.microsoft.com/en-us/library/aa920546.aspx</remarks>
		public enum PixelFormatEnum
		{
			/// <summary>
			/// Default, WICPixelFormatUndefined and WICPixelFormatDontCare all equal 0, so they are
			/// a single value at run time. The switch statements below can list only one of them as
			/// a case label, and ToString on 0 may print any of the three names. The numbering
			/// skips 18, 19, 24, 29 and 30, so the values cannot be used as a dense array index.
			/// </summary>
			Default = 0,
			WICPixelFormatUndefined = 0,
			WICPixelFormatDontCare = 0,
			WICPixelFormat1bppIndexed = 1,
			WICPixelFormat2bppIndexed = 2,
			WICPixelFormat4bppIndexed = 3,
			WICPixelFormat8bppIndexed = 4,
			WICPixelFormatBlackWhite = 5,
			WICPixelFormat2bppGray = 6,
			WICPixelFormat4bppGray = 7,
			WICPixelFormat8bppGray = 8,
			WICPixelFormat16bppBGR555 = 9,
			WICPixelFormat16bppBGR565 = 10,
			WICPixelFormat16bppGray = 11,
			WICPixelFormat24bppBGR = 12,
			WICPixelFormat24bppRGB = 13,
			WICPixelFormat32bppBGR = 14,
			WICPixelFormat32bppBGRA = 15,
			WICPixelFormat32bppPBGRA = 16,
			WICPixelFormat32bppGrayFloat = 17,
			WICPixelFormat32bppBGR101010 = 20,
			WICPixelFormat48bppRGB = 21,
			WICPixelFormat64bppRGBA = 22,
			WICPixelFormat64bppPRGBA = 23,
			WICPixelFormat128bppRGBAFloat = 25,
			WICPixelFormat128bppPRGBAFloat = 26,
			WICPixelFormat128bppRGBFloat = 27,
			WICPixelFormat32bppCMYK = 28,
			WICPixelFormat64bppCMYK = 31,
			WICPixelFormat24bpp3Channels = 32,
			WICPixelFormat32bpp4Channels = 33,
			WICPixelFormat40bpp5Channels = 34,
			WICPixelFormat48bpp6Channels = 35,
			WICPixelFormat56bpp7Channels = 36,
			WICPixelFormat64bpp8Channels = 37,
			WICPixelFormat48bpp3Channels = 38,
			WICPixelFormat64bpp4Channels = 39,
			WICPixelFormat80bpp5Channels = 40,
			WICPixelFormat96bpp6Channels = 41,
			WICPixelFormat112bpp7Channels = 42,
			WICPixelFormat128bpp8Channels = 43,
			WICPixelFormat40bppCMYKAlpha = 44,
			WICPixelFormat80bppCMYKAlpha = 45,
			WICPixelFormat32bpp3ChannelsAlpha = 46,
			WICPixelFormat40bpp4ChannelsAlpha = 47,
			WICPixelFormat48bpp5ChannelsAlpha = 48,
			WICPixelFormat56bpp6ChannelsAlpha = 49,
			WICPixelFormat64bpp7ChannelsAlpha = 50,
			WICPixelFormat72bpp8ChannelsAlpha = 51,
			WICPixelFormat64bpp3ChannelsAlpha = 52,
			WICPixelFormat80bpp4ChannelsAlpha = 53,
			WICPixelFormat96bpp5ChannelsAlpha = 54,
			WICPixelFormat112bpp6ChannelsAlpha = 55,
			WICPixelFormat128bpp7ChannelsAlpha = 56,
			WICPixelFormat144bpp8ChannelsAlpha = 57,
			WICPixelFormat8bppAlpha = 58,
			WICPixelFormat16bppBGRA5551 = 59,
			WICPixelFormat32bppRGB = 60,
			WICPixelFormat32bppRGBA = 61,
			WICPixelFormat32bppPRGBA = 62,
			WICPixelFormat48bppBGR = 63,
			WICPixelFormat64bppRGB = 64,
			WICPixelFormat64bppBGRA = 65,
			WICPixelFormat64bppPBGRA = 66,
			WICPixelFormat16bppGrayFixedPoint = 67,
			WICPixelFormat48bppRGBFixedPoint = 68,
			WICPixelFormat48bppBGRFixedPoint = 69,
			WICPixelFormat96bppRGBFixedPoint = 70,
			WICPixelFormat96bppRGBFloat = 71,
			WICPixelFormat64bppRGBAFixedPoint = 72,
			WICPixelFormat64bppBGRAFixedPoint = 73,
			WICPixelFormat64bppRGBFixedPoint = 74,
			WICPixelFormat128bppRGBAFixedPoint = 75,
			WICPixelFormat128bppRGBFixedPoint = 76,
			WICPixelFormat64bppRGBAHalf = 77,
			WICPixelFormat64bppPRGBAHalf = 78,
			WICPixelFormat64bppRGBHalf = 79,
			WICPixelFormat48bppRGBHalf = 80,
			WICPixelFormat32bppRGBE = 81,
			WICPixelFormat16bppGrayHalf = 82,
			WICPixelFormat32bppGrayFixedPoint = 83,
			WICPixelFormat32bppRGBA1010102 = 84,
			WICPixelFormat32bppRGBA1010102XR = 85,
			WICPixelFormat32bppR10G10B10A2 = 86,
			WICPixelFormat32bppR10G10B10A2HDR10 = 87,
			WICPixelFormat8bppY = 88,
			WICPixelFormat8bppCb = 89,
			WICPixelFormat8bppCr = 90,
			WICPixelFormat16bppCbCr = 91,
			WICPixelFormat16bppYQuantizedDctCoefficients = 92,
			WICPixelFormat16bppCbQuantizedDctCoefficients = 93,
			WICPixelFormat16bppCrQuantizedDctCoefficients = 94
		}

		/// <summary>
		/// Members after Unknown are numbered implicitly and in sequence, in declaration order.
		/// Inserting or reordering a member therefore renumbers every later member and changes the
		/// meaning of any stored value. The twelve channel-alpha names further down are set
		/// explicitly equal to earlier members: the four Half formats, RGBE, 16bppGrayHalf,
		/// 32bppGrayFixedPoint, the two 1010102 formats, the two R10G10B10A2 formats and 64bppCMYK.
		/// Each of those pairs shares one value.
		/// </summary>
		public enum PixelFormatGuidEnum
		{
			/// <summary>
			/// Unknown is 0. GuidEnum() returns it when a GUID is missing from
			/// _pixelFormatGuidEnum, and no entry in that table maps to it.
			/// </summary>
			Unknown,
			WICPixelFormat128bppPRGBAFloat,
			WICPixelFormat128bppRGBAFloat,
			WICPixelFormat128bppRGBFloat,
			WICPixelFormat16bppBGR555,
			WICPixelFormat16bppBGR565,
			WICPixelFormat16bppGray,
			WICPixelFormat1bppIndexed,
			WICPixelFormat24bppBGR,
			WICPixelFormat24bppRGB,
			WICPixelFormat2bppGray,
			WICPixelFormat2bppIndexed,
			WICPixelFormat32bppBGR,
			WICPixelFormat32bppBGR101010,
			WICPixelFormat32bppBGRA,
			WICPixelFormat32bppCMYK,
			WICPixelFormat32bppGrayFloat,
			WICPixelFormat32bppPBGRA,
			WICPixelFormat48bppRGB,
			WICPixelFormat4bppGray,
			WICPixelFormat4bppIndexed,
			WICPixelFormat64bppPRGBA,
			WICPixelFormat64bppRGBA,
			WICPixelFormat8bppGray,
			WICPixelFormat8bppIndexed,
			WICPixelFormatBlackWhite,
			WICPixelFormatDontCare,
			WICPixelFormat8bppAlpha,
			WICPixelFormat16bppBGRA5551,
			WICPixelFormat32bppRGB,
			WICPixelFormat32bppRGBA,
			WICPixelFormat32bppPRGBA,
			WICPixelFormat48bppBGR,
			WICPixelFormat64bppRGB,
			WICPixelFormat64bppBGRA,
			WICPixelFormat64bppPBGRA,
			WICPixelFormat16bppGrayFixedPoint,
			WICPixelFormat48bppRGBFixedPoint,
			WICPixelFormat48bppBGRFixedPoint,
			WICPixelFormat96bppRGBFixedPoint,
			WICPixelFormat96bppRGBFloat,
			WICPixelFormat64bppRGBAFixedPoint,
			WICPixelFormat64bppBGRAFixedPoint,
			WICPixelFormat64bppRGBFixedPoint,
			WICPixelFormat128bppRGBAFixedPoint,
			WICPixelFormat128bppRGBFixedPoint,
			WICPixelFormat64bppRGBAHalf,
			WICPixelFormat64bppPRGBAHalf,
			WICPixelFormat64bppRGBHalf,
			WICPixelFormat48bppRGBHalf,
			WICPixelFormat32bppRGBE,
			WICPixelFormat16bppGrayHalf,
			WICPixelFormat32bppGrayFixedPoint,
			WICPixelFormat32bppRGBA1010102,
			WICPixelFormat32bppRGBA1010102XR,
			WICPixelFormat32bppR10G10B10A2,
			WICPixelFormat32bppR10G10B10A2HDR10,
			WICPixelFormat64bppCMYK,
			WICPixelFormat24bpp3Channels,
			WICPixelFormat32bpp4Channels,
			WICPixelFormat40bpp5Channels,
			WICPixelFormat48bpp6Channels,
			WICPixelFormat56bpp7Channels,
			WICPixelFormat64bpp8Channels,
			WICPixelFormat48bpp3Channels,
			WICPixelFormat64bpp4Channels,
			WICPixelFormat80bpp5Channels,
			WICPixelFormat96bpp6Channels,
			WICPixelFormat112bpp7Channels,
			WICPixelFormat128bpp8Channels,
			WICPixelFormat40bppCMYKAlpha,
			WICPixelFormat80bppCMYKAlpha,
			WICPixelFormat32bpp3ChannelsAlpha = WICPixelFormat64bppRGBAHalf,
			WICPixelFormat40bpp4ChannelsAlpha = WICPixelFormat64bppPRGBAHalf,
			WICPixelFormat48bpp5ChannelsAlpha = WICPixelFormat64bppRGBHalf,
			WICPixelFormat56bpp6ChannelsAlpha = WICPixelFormat48bppRGBHalf,
			WICPixelFormat64bpp7ChannelsAlpha = WICPixelFormat32bppRGBE,
			WICPixelFormat72bpp8ChannelsAlpha = WICPixelFormat16bppGrayHalf,
			WICPixelFormat64bpp3ChannelsAlpha = WICPixelFormat32bppGrayFixedPoint,
			WICPixelFormat80bpp4ChannelsAlpha = WICPixelFormat32bppRGBA1010102,
			WICPixelFormat96bpp5ChannelsAlpha = WICPixelFormat32bppRGBA1010102XR,
			WICPixelFormat112bpp6ChannelsAlpha = WICPixelFormat32bppR10G10B10A2,
			WICPixelFormat128bpp7ChannelsAlpha = WICPixelFormat32bppR10G10B10A2HDR10,
			WICPixelFormat144bpp8ChannelsAlpha = WICPixelFormat64bppCMYK,
			/// <summary>
			/// Implicit numbering resumes from the previous member, which equals
			/// WICPixelFormat64bppCMYK. WICPixelFormat8bppY therefore takes the value of
			/// WICPixelFormat24bpp3Channels. The six members after it likewise share values with
			/// the next six n-channel members, in order from WICPixelFormat32bpp4Channels through
			/// WICPixelFormat48bpp3Channels.
			/// </summary>
			WICPixelFormat8bppY,
			WICPixelFormat8bppCb,
			WICPixelFormat8bppCr,
			WICPixelFormat16bppCbCr,
			WICPixelFormat16bppYQuantizedDctCoefficients,
			WICPixelFormat16bppCbQuantizedDctCoefficients,
			WICPixelFormat16bppCrQuantizedDctCoefficients
		}

		/// <summary>
		///   WIC pixel format GUIDs.
		/// </summary>
		/// <remarks>https://docs.microsoft.com/en-us/windows/win32/wic/-wic-guids-clsids-wic-pixel-formats</remarks>
		public static class WICPixelFormatGUIDs
		{
			public static readonly Guid WICPixelFormatUndefined = WICPixelFormatDontCare;
			/// <summary>
			/// Each field is built from the numeric parts of one WIC pixel format GUID. The three
			/// dictionaries later in the class use these fields as keys. Editing a value here
			/// changes which PixelFormat GUIDs Format(), CreatePixelFormat() and GuidEnum()
			/// recognize. Two fields with the same value would make those dictionary initializers
			/// throw on the duplicate key.
			/// </summary>
			public static readonly Guid WICPixelFormatDontCare = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x00);

			public static readonly Guid WICPixelFormat1bppIndexed = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x01);

			public static readonly Guid WICPixelFormat2bppIndexed = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x02);

			public static readonly Guid WICPixelFormat4bppIndexed = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x03);

			public static readonly Guid WICPixelFormat8bppIndexed = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x04);

			public static readonly Guid WICPixelFormatBlackWhite = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x05);

			public static readonly Guid WICPixelFormat2bppGray = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x06);

			public static readonly Guid WICPixelFormat4bppGray = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x07);

			public static readonly Guid WICPixelFormat8bppGray = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x08);

			public static readonly Guid WICPixelFormat8bppAlpha = new Guid(0xe6cd0116, 0xeeba, 0x4161, 0xaa, 0x85, 0x27, 0xdd, 0x9f, 0xb3, 0xa8,
				0x95);

			public static readonly Guid WICPixelFormat16bppBGR555 = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x09);

			public static readonly Guid WICPixelFormat16bppBGR565 = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x0A);

			public static readonly Guid WICPixelFormat16bppBGRA5551 = new Guid(0x05ec7c2b, 0xf1e6, 0x4961, 0xad, 0x46, 0xe1, 0xcc, 0x81, 0x0a, 0x87,
				0xd2);

			public static readonly Guid WICPixelFormat16bppGray = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x0B);

			public static readonly Guid WICPixelFormat24bppBGR = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x0C);

			public static readonly Guid WICPixelFormat24bppRGB = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x0D);

			public static readonly Guid WICPixelFormat32bppBGR = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x0E);

			public static readonly Guid WICPixelFormat32bppBGRA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0F);

			public static readonly Guid WICPixelFormat32bppPBGRA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x10);

			public static readonly Guid WICPixelFormat32bppGrayFloat = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x11);

			public static readonly Guid WICPixelFormat32bppRGB = new Guid(0xd98c6b95, 0x3efe, 0x47d6, 0xbb, 0x25, 0xeb, 0x17, 0x48, 0xab, 0x0c,
				0xf1);

			public static readonly Guid WICPixelFormat32bppRGBA = new Guid(0xf5c7ad2d, 0x6a8d, 0x43dd, 0xa7, 0xa8, 0xa2, 0x99, 0x35, 0x26, 0x1a,
				0xe9);

			public static readonly Guid WICPixelFormat32bppPRGBA = new Guid(0x3cc4a650, 0xa527, 0x4d37, 0xa9, 0x16, 0x31, 0x42, 0xc7, 0xeb, 0xed,
				0xba);

			public static readonly Guid WICPixelFormat48bppRGB = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x15);

			public static readonly Guid WICPixelFormat48bppBGR = new Guid(0xe605a384, 0xb468, 0x46ce, 0xbb, 0x2e, 0x36, 0xf1, 0x80, 0xe6, 0x43, 0x13);

			public static readonly Guid WICPixelFormat64bppRGB = new Guid(0xa1182111, 0x186d, 0x4d42, 0xbc, 0x6a, 0x9c, 0x83, 0x03, 0xa8, 0xdf,
				0xf9);

			public static readonly Guid WICPixelFormat64bppRGBA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x16);

			public static readonly Guid WICPixelFormat64bppBGRA = new Guid(0x1562ff7c, 0xd352, 0x46f9, 0x97, 0x9e, 0x42, 0x97, 0x6b, 0x79, 0x22, 0x46);

			public static readonly Guid WICPixelFormat64bppPRGBA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x17);

			public static readonly Guid WICPixelFormat64bppPBGRA = new Guid(0x8c518e8e, 0xa4ec, 0x468b, 0xae, 0x70, 0xc9, 0xa3, 0x5a, 0x9c, 0x55, 0x30);

			public static readonly Guid WICPixelFormat16bppGrayFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x13);

			public static readonly Guid WICPixelFormat32bppBGR101010 = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x14);

			public static readonly Guid WICPixelFormat48bppRGBFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x12);

			public static readonly Guid WICPixelFormat48bppBGRFixedPoint = new Guid(0x49ca140e, 0xcab6, 0x493b, 0x9d, 0xdf, 0x60, 0x18, 0x7c, 0x37, 0x53,
				0x2a);

			public static readonly Guid WICPixelFormat96bppRGBFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x18);

			public static readonly Guid WICPixelFormat96bppRGBFloat = new Guid(0xe3fed78f, 0xe8db, 0x4acf, 0x84, 0xc1, 0xe9, 0x7f, 0x61, 0x36, 0xb3,
				0x27);

			public static readonly Guid WICPixelFormat128bppRGBAFloat = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x19);

			public static readonly Guid WICPixelFormat128bppPRGBAFloat = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x1A);

			public static readonly Guid WICPixelFormat128bppRGBFloat = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x1B);

			public static readonly Guid WICPixelFormat32bppCMYK = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x1c);

			public static readonly Guid WICPixelFormat64bppRGBAFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x1D);

			public static readonly Guid WICPixelFormat64bppBGRAFixedPoint = new Guid(0x356de33c, 0x54d2, 0x4a23, 0xbb, 0x04, 0x9b, 0x7b, 0xf9, 0xb1,
				0xd4, 0x2d);

			public static readonly Guid WICPixelFormat64bppRGBFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x40);

			public static readonly Guid WICPixelFormat128bppRGBAFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x1e);

			public static readonly Guid WICPixelFormat128bppRGBFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x41);

			public static readonly Guid WICPixelFormat64bppRGBAHalf = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x3a);

			public static readonly Guid WICPixelFormat64bppPRGBAHalf = new Guid(0x58ad26c2, 0xc623, 0x4d9d, 0xb3, 0x20, 0x38, 0x7e, 0x49, 0xf8, 0xc4,
				0x42);

			public static readonly Guid WICPixelFormat64bppRGBHalf = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x42);

			public static readonly Guid WICPixelFormat48bppRGBHalf = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x3b);

			public static readonly Guid WICPixelFormat32bppRGBE = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x3d);

			public static readonly Guid WICPixelFormat16bppGrayHalf = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x3e);

			public static readonly Guid WICPixelFormat32bppGrayFixedPoint = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9,
				0x3f);

			public static readonly Guid WICPixelFormat32bppRGBA1010102 = new Guid(0x25238D72, 0xFCF9, 0x4522, 0xB5, 0x14, 0x55, 0x78, 0xE5, 0xAD, 0x55, 0xE0);
			public static readonly Guid WICPixelFormat32bppRGBA1010102XR = new Guid(0x00DE6B9A, 0xC101, 0x434B, 0xB5, 0x02, 0xD0, 0x16, 0x5E, 0xE1, 0x12, 0x2C);

			public static readonly Guid WICPixelFormat32bppR10G10B10A2 = new Guid(0x604E1BB5, 0x8A3C, 0x4B65, 0xB1, 0x1C, 0xBC, 0x0B, 0x8D, 0xD7, 0x5B,
				0x7F);

			public static readonly Guid WICPixelFormat32bppR10G10B10A2HDR10 = new Guid(0x9C215C5D, 0x1acc, 0x4f0e, 0xa4, 0xbc, 0x70, 0xfb, 0x3a, 0xe8,
				0xfd, 0x28);

			public static readonly Guid WICPixelFormat64bppCMYK = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x1F);

			public static readonly Guid WICPixelFormat24bpp3Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x20);

			public static readonly Guid WICPixelFormat32bpp4Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x21);

			public static readonly Guid WICPixelFormat40bpp5Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x22);

			public static readonly Guid WICPixelFormat48bpp6Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x23);

			public static readonly Guid WICPixelFormat56bpp7Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x24);

			public static readonly Guid WICPixelFormat64bpp8Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x25);

			public static readonly Guid WICPixelFormat48bpp3Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x26);

			public static readonly Guid WICPixelFormat64bpp4Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x27);

			public static readonly Guid WICPixelFormat80bpp5Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x28);

			public static readonly Guid WICPixelFormat96bpp6Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x29);

			public static readonly Guid WICPixelFormat112bpp7Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2A);

			public static readonly Guid WICPixelFormat128bpp8Channels = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2B);

			public static readonly Guid WICPixelFormat40bppCMYKAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2C);

			public static readonly Guid WICPixelFormat80bppCMYKAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2D);

			public static readonly Guid WICPixelFormat32bpp3ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2E);

			public static readonly Guid WICPixelFormat40bpp4ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x2F);

			public static readonly Guid WICPixelFormat48bpp5ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x30);

			public static readonly Guid WICPixelFormat56bpp6ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x31);

			public static readonly Guid WICPixelFormat64bpp7ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x32);

			public static readonly Guid WICPixelFormat72bpp8ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x33);

			public static readonly Guid WICPixelFormat64bpp3ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x34);

			public static readonly Guid WICPixelFormat80bpp4ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x35);

			public static readonly Guid WICPixelFormat96bpp5ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x36);

			public static readonly Guid WICPixelFormat112bpp6ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x37);

			public static readonly Guid WICPixelFormat128bpp7ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x38);

			public static readonly Guid WICPixelFormat144bpp8ChannelsAlpha = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d,
				0xc9, 0x39);

			/// <summary>
			/// These last fields use target-typed new, which needs C# 9 or later. The fields above
			/// spell out new Guid, and both forms produce the same Guid.
			/// </summary>
			public static readonly Guid WICPixelFormat8bppY = new(0x91B4DB54, 0x2DF9, 0x42F0, 0xB4, 0x49, 0x29, 0x09, 0xBB, 0x3D, 0xF8, 0x8E);

			public static readonly Guid WICPixelFormat8bppCb = new(0x1339F224, 0x6BFE, 0x4C3E, 0x93, 0x02, 0xE4, 0xF3, 0xA6, 0xD0, 0xCA, 0x2A);

			public static readonly Guid WICPixelFormat8bppCr = new(0xB8145053, 0x2116, 0x49F0, 0x88, 0x35, 0xED, 0x84, 0x4B, 0x20, 0x5C, 0x51);

			public static readonly Guid WICPixelFormat16bppCbCr = new(0xFF95BA6E, 0x11E0, 0x4263, 0xBB, 0x45, 0x01, 0x72, 0x1F, 0x34, 0x60, 0xA4);

			public static readonly Guid WICPixelFormat16bppYQuantizedDctCoefficients = new(0xA355F433, 0x48E8, 0x4A42, 0x84, 0xD8, 0xE2, 0xAA, 0x26,
				0xCA, 0x80, 0xA4);

			public static readonly Guid WICPixelFormat16bppCbQuantizedDctCoefficients = new(0xD2C4FF61, 0x56A5, 0x49C2, 0x8B, 0x5C, 0x4C, 0x19, 0x25,
				0x96, 0x48, 0x37);

			public static readonly Guid WICPixelFormat16bppCrQuantizedDctCoefficients = new(0x2FE354F0, 0x1680, 0x42D8, 0x92, 0x31, 0xE7, 0x3C, 0x05,
				0x65, 0xBF, 0xC1);
		}

		/// <summary>
		/// FormatFlags() casts the value of PixelFormat's non-public FormatFlags property straight
		/// to this type. The cast keeps the number unchanged, so every flag test in the class
		/// relies on these members having the same numbers as that property. Renumbering a member
		/// silently changes the answers of IsGray, IsSRGB, ChannelOrder and the other flag tests.
		/// </summary>
		[Flags]
		public enum PixelFormatFlags
		{
			/// <summary>
			/// The low byte holds the bit count as a number, not as independent bits.
			/// BitsPerPixel24 is 0x18, which is BitsPerPixel16 | BitsPerPixel8, and BitsPerPixel128
			/// (0x80) uses the top bit of the mask. Read the count as (flags &amp;
			/// BitsPerPixelMask) and compare it with ==. HasFlag(BitsPerPixel8) is also true for
			/// 24, 96 and other counts that share that bit.
			/// </summary>
			BitsPerPixelMask = 0x000FF,
			/// <summary>
			/// This member is 0, so HasFlag(BitsPerPixelUndefined) returns true for every value.
			/// Test for it by masking with BitsPerPixelMask and comparing the result with zero.
			/// </summary>
			BitsPerPixelUndefined = 0x00000,
			BitsPerPixel1 = 0x00001,
			BitsPerPixel2 = 0x00002,
			BitsPerPixel4 = 0x00004,
			BitsPerPixel8 = 0x00008,
			BitsPerPixel16 = 0x00010,
			BitsPerPixel24 = 0x00018,
			BitsPerPixel32 = 0x00020,
			BitsPerPixel48 = 0x00030,
			BitsPerPixel64 = 0x00040,
			BitsPerPixel96 = 0x00060,
			BitsPerPixel128 = 0x00080,
			IsGray = 0x00100,
			IsCMYK = 0x00200,
			IsSRGB = 0x00400,
			IsScRGB = 0x00800,
			Premultiplied = 0x01000,
			/// <summary>
			/// This mask is the union of the four order bits: 0x02000 + 0x04000 + 0x08000 + 0x10000
			/// = 0x1E000. So (flags &amp; ChannelOrderMask) != 0 means at least one of RGB, BGR,
			/// ARGB or ABGR is set.
			/// </summary>
			ChannelOrderMask = 0x1E000,
			ChannelOrderRGB = 0x02000,
			ChannelOrderBGR = 0x04000,
			ChannelOrderARGB = 0x08000,
			ChannelOrderABGR = 0x10000,
			Palettized = 0x20000,
			NChannelAlpha = 0x40000,
			IsNChannel = 0x80000
		}

		#endregion

		#region Chached Reflexion

		/// <summary>
		/// Cached handle to PixelFormat's non-public static GetPixelFormat(Guid) method. It and the
		/// other handle fields below are filled on first use without a lock. Threads that race on
		/// the first call each perform the lookup and each store their result.
		/// </summary>
		private static MethodInfo _getPixelFormatInfo;

		/// <summary>
		/// Builds a PixelFormat from a WIC GUID by invoking the framework's internal factory
		/// through reflection. CreatePixelFormat works differently: it consults _pixelFormat and
		/// knows only the GUIDs listed there. If the internal method is not found, GetMethod
		/// returns null and the call fails with NullReferenceException. Exceptions thrown inside
		/// the factory arrive wrapped in TargetInvocationException.
		/// </summary>
		public static PixelFormat GetPixelFormat(this Guid pixelFormatGuid)
		{
			if (_getPixelFormatInfo == null)
			{
				_getPixelFormatInfo = typeof(PixelFormat).GetMethod("GetPixelFormat", BindingFlags.Static | BindingFlags.NonPublic);
			}

			return (PixelFormat)_getPixelFormatInfo.Invoke(null, new object[] { pixelFormatGuid });
		}

		/// <summary>
		/// Cached handle to PixelFormat's non-public instance Guid property, read by Guid(). Every
		/// dictionary lookup in the class reaches the format through this property.
		/// </summary>
		private static PropertyInfo _getGuidPixelFormatInfo;

		/// <summary>
		/// Cached handle to the non-public FormatFlags property, read by FormatFlags(). Every flag
		/// test and every channel-order method depends on it.
		/// </summary>
		private static PropertyInfo _getFormatFlagsInfo;

		/// <summary>
		/// Cached handle to the non-public HasAlpha property. The ColorFromValues and ColorToValues
		/// methods use it, not the flag bits, to decide whether to read or write an alpha slot.
		/// </summary>
		private static PropertyInfo _getHasAlphaInfo;

		/// <summary>
		/// Cached handle to the non-public Palettized property, read by Palettized().
		/// IsPalettized() answers from the Palettized flag bit instead.
		/// </summary>
		private static PropertyInfo _getHasPalettizedInfo;

		/// <summary>
		/// Returns true when the reflected flags carry the BGR order bit or the ABGR order bit.
		/// ChannelOrder() maps those bits to ChannelOrderBGR and ChannelOrderBGRA, so this agrees
		/// with !IsRGB() except when more than one order bit is set. With ARGB and BGR both set,
		/// for example, both methods return true.
		/// </summary>
		public static bool IsBgr(this PixelFormat format)
		{
			PixelFormatFlags flags = format.FormatFlags();
			return flags.HasFlag(PixelFormatFlags.ChannelOrderABGR) || flags.HasFlag(PixelFormatFlags.ChannelOrderBGR);
		}

		/// <summary>
		/// Cached handle to ColorContext's non-public IsValid property, read by IsValid().
		/// </summary>
		private static PropertyInfo _getIsValidInfo;

		/// <summary>
		/// Compares two colour contexts by profile content rather than by reference. Two nulls
		/// count as equal. A null on one side matches only when the other context passes IsSRGB().
		/// Otherwise the two profiles' bytes are compared, so separate ColorContext objects holding
		/// identical profile bytes are equal.
		/// </summary>
		public static bool IsEqual(this ColorContext cc, ColorContext cc2)
		{
			if (cc == null && cc2 == null)
			{
				return true;
			}

			//Check if we have the right color context
			if (cc == null)
			{
				return cc2.IsSRGB();
			}

			if (cc2 == null)
			{
				return cc.IsSRGB();
			}

			// Both byte arrays are fetched in full before any comparison, so the cost grows with
			// profile size even when the first bytes already differ.
			byte[] profileBytes = cc.GetProfileBytes();
			byte[] profileBytes2 = cc2.GetProfileBytes();
			// A length mismatch settles the answer without reading the content. For equal lengths,
			// the loop returns false at the first differing byte and true only when every byte
			// matches, which includes two empty profiles.
			if (profileBytes.Length != profileBytes2.Length)
			{
				return false;
			}

			for (int i = 0; i < profileBytes.Length; i++)
			{
				if (profileBytes[i] != profileBytes2[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the framework's internal validity state of the context through reflection. A null
		/// cc makes GetValue throw TargetException, because an instance property needs a target
		/// object.
		/// </summary>
		public static bool IsValid(this ColorContext cc)
		{
			if (_getIsValidInfo == null)
			{
				_getIsValidInfo = typeof(ColorContext).GetProperty("IsValid", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			return (bool)_getIsValidInfo.GetValue(cc);
		}

		/// <summary>
		/// Returns the bit count named by each WIC format from a local table rather than from
		/// PixelFormat.BitsPerPixel. It therefore also answers for formats that have no WPF
		/// PixelFormat. Default gives 0, and so does any integer cast to the enum that matches no
		/// declared member, because every declared value has a case.
		/// </summary>
		public static uint GetBitsPerPixelFromEnum(this PixelFormatEnum pixelFormatEnum)
		{
			switch (pixelFormatEnum)
			{
				// This case also covers WICPixelFormatUndefined and WICPixelFormatDontCare, which
				// share the value 0.
				case PixelFormatEnum.Default:
					return 0;
				case PixelFormatEnum.WICPixelFormat1bppIndexed:
					return 1;
				case PixelFormatEnum.WICPixelFormat2bppIndexed:
					return 2;
				case PixelFormatEnum.WICPixelFormat4bppIndexed:
					return 4;
				case PixelFormatEnum.WICPixelFormat8bppIndexed:
					return 8;
				case PixelFormatEnum.WICPixelFormatBlackWhite:
					return 1;
				case PixelFormatEnum.WICPixelFormat2bppGray:
					return 2;
				case PixelFormatEnum.WICPixelFormat4bppGray:
					return 4;
				case PixelFormatEnum.WICPixelFormat8bppGray:
					return 8;
				case PixelFormatEnum.WICPixelFormat16bppBGR555:
				case PixelFormatEnum.WICPixelFormat16bppBGR565:
				case PixelFormatEnum.WICPixelFormat16bppGray:
					return 16;
				case PixelFormatEnum.WICPixelFormat24bppBGR:
				case PixelFormatEnum.WICPixelFormat24bppRGB:
					return 24;
				case PixelFormatEnum.WICPixelFormat32bppBGR:
				case PixelFormatEnum.WICPixelFormat32bppBGRA:
				case PixelFormatEnum.WICPixelFormat32bppPBGRA:
				case PixelFormatEnum.WICPixelFormat32bppGrayFloat:
				case PixelFormatEnum.WICPixelFormat32bppBGR101010:
					return 32;
				case PixelFormatEnum.WICPixelFormat48bppRGB:
					return 48;
				case PixelFormatEnum.WICPixelFormat64bppRGBA:
				case PixelFormatEnum.WICPixelFormat64bppPRGBA:
					return 64;
				case PixelFormatEnum.WICPixelFormat128bppRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppPRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppRGBFloat:
					return 128;
				case PixelFormatEnum.WICPixelFormat32bppCMYK:
					return 32;
				case PixelFormatEnum.WICPixelFormat8bppAlpha:
					return 8;
				case PixelFormatEnum.WICPixelFormat16bppBGRA5551:
					return 16;
				case PixelFormatEnum.WICPixelFormat32bppRGB:
				case PixelFormatEnum.WICPixelFormat32bppRGBA:
				case PixelFormatEnum.WICPixelFormat32bppPRGBA:
					return 32;
				case PixelFormatEnum.WICPixelFormat48bppBGR:
					return 48;
				case PixelFormatEnum.WICPixelFormat64bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppBGRA:
				case PixelFormatEnum.WICPixelFormat64bppPBGRA:
					return 64;
				case PixelFormatEnum.WICPixelFormat16bppGrayFixedPoint:
					return 16;
				case PixelFormatEnum.WICPixelFormat48bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat48bppBGRFixedPoint:
					return 48;
				case PixelFormatEnum.WICPixelFormat96bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat96bppRGBFloat:
					return 96;
				case PixelFormatEnum.WICPixelFormat64bppRGBAFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppBGRAFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBFixedPoint:
					return 64;
				case PixelFormatEnum.WICPixelFormat128bppRGBAFixedPoint:
				case PixelFormatEnum.WICPixelFormat128bppRGBFixedPoint:
					return 128;
				case PixelFormatEnum.WICPixelFormat64bppRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppPRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppRGBHalf:
					return 64;
				case PixelFormatEnum.WICPixelFormat48bppRGBHalf:
					return 48;
				case PixelFormatEnum.WICPixelFormat32bppRGBE:
					return 32;
				case PixelFormatEnum.WICPixelFormat16bppGrayHalf:
					return 16;
				case PixelFormatEnum.WICPixelFormat32bppGrayFixedPoint:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102XR:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2HDR10:
					return 32;
				case PixelFormatEnum.WICPixelFormat64bppCMYK:
					return 64;
				case PixelFormatEnum.WICPixelFormat24bpp3Channels:
					return 24;
				case PixelFormatEnum.WICPixelFormat32bpp4Channels:
					return 32;
				case PixelFormatEnum.WICPixelFormat40bpp5Channels:
					return 40;
				case PixelFormatEnum.WICPixelFormat48bpp6Channels:
					return 48;
				case PixelFormatEnum.WICPixelFormat56bpp7Channels:
					return 56;
				case PixelFormatEnum.WICPixelFormat64bpp8Channels:
					return 64;
				case PixelFormatEnum.WICPixelFormat48bpp3Channels:
					return 48;
				case PixelFormatEnum.WICPixelFormat64bpp4Channels:
					return 64;
				case PixelFormatEnum.WICPixelFormat80bpp5Channels:
					return 80;
				case PixelFormatEnum.WICPixelFormat96bpp6Channels:
					return 96;
				case PixelFormatEnum.WICPixelFormat112bpp7Channels:
					return 112;
				case PixelFormatEnum.WICPixelFormat128bpp8Channels:
					return 128;
				case PixelFormatEnum.WICPixelFormat40bppCMYKAlpha:
					return 40;
				case PixelFormatEnum.WICPixelFormat80bppCMYKAlpha:
					return 80;
				// The channel-alpha names have their own values (46 to 57) in PixelFormatEnum,
				// unlike in PixelFormatGuidEnum, so each one gets its own case here.
				case PixelFormatEnum.WICPixelFormat32bpp3ChannelsAlpha:
					return 32;
				case PixelFormatEnum.WICPixelFormat40bpp4ChannelsAlpha:
					return 40;
				case PixelFormatEnum.WICPixelFormat48bpp5ChannelsAlpha:
					return 48;
				case PixelFormatEnum.WICPixelFormat56bpp6ChannelsAlpha:
					return 56;
				case PixelFormatEnum.WICPixelFormat64bpp7ChannelsAlpha:
					return 64;
				case PixelFormatEnum.WICPixelFormat72bpp8ChannelsAlpha:
					return 72;
				case PixelFormatEnum.WICPixelFormat64bpp3ChannelsAlpha:
					return 64;
				case PixelFormatEnum.WICPixelFormat80bpp4ChannelsAlpha:
					return 80;
				case PixelFormatEnum.WICPixelFormat96bpp5ChannelsAlpha:
					return 96;
				case PixelFormatEnum.WICPixelFormat112bpp6ChannelsAlpha:
					return 112;
				case PixelFormatEnum.WICPixelFormat128bpp7ChannelsAlpha:
					return 128;
				case PixelFormatEnum.WICPixelFormat144bpp8ChannelsAlpha:
					return 144;
				case PixelFormatEnum.WICPixelFormat8bppY:
				case PixelFormatEnum.WICPixelFormat8bppCb:
				case PixelFormatEnum.WICPixelFormat8bppCr:
					return 8;
				case PixelFormatEnum.WICPixelFormat16bppCbCr:
				case PixelFormatEnum.WICPixelFormat16bppYQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCbQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCrQuantizedDctCoefficients:
					return 16;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Builds a PixelFormatFlags value from a local table keyed on PixelFormatEnum,
		/// independently of the reflected FormatFlags(). It is a plain static method, not an
		/// extension method. The layout formats set a bit count, a colour-space bit and a
		/// channel-order bit. The fixed-point, 64-bit CMYK and n-channel entries set no bit count,
		/// so (result &amp; BitsPerPixelMask) is 0 for them.
		/// </summary>
		public static PixelFormatFlags GetPixelFormatFlagsFromEnum(PixelFormatEnum pixelFormatEnum)
		{
			switch (pixelFormatEnum)
			{
				case PixelFormatEnum.Default:
					return PixelFormatFlags.BitsPerPixelUndefined;
				case PixelFormatEnum.WICPixelFormat1bppIndexed:
					return PixelFormatFlags.BitsPerPixel1 | PixelFormatFlags.Palettized;
				case PixelFormatEnum.WICPixelFormat2bppIndexed:
					return PixelFormatFlags.BitsPerPixel2 | PixelFormatFlags.Palettized;
				case PixelFormatEnum.WICPixelFormat4bppIndexed:
					return PixelFormatFlags.BitsPerPixel4 | PixelFormatFlags.Palettized;
				case PixelFormatEnum.WICPixelFormat8bppIndexed:
					return PixelFormatFlags.BitsPerPixel8 | PixelFormatFlags.Palettized;
				case PixelFormatEnum.WICPixelFormatBlackWhite:
					return PixelFormatFlags.BitsPerPixel1 | PixelFormatFlags.IsGray;
				case PixelFormatEnum.WICPixelFormat2bppGray:
					return PixelFormatFlags.BitsPerPixel2 | PixelFormatFlags.IsGray;
				case PixelFormatEnum.WICPixelFormat4bppGray:
					return PixelFormatFlags.BitsPerPixel4 | PixelFormatFlags.IsGray;
				case PixelFormatEnum.WICPixelFormat8bppGray:
					return PixelFormatFlags.BitsPerPixel8 | PixelFormatFlags.IsGray;
				case PixelFormatEnum.WICPixelFormat16bppBGR555:
				case PixelFormatEnum.WICPixelFormat16bppBGR565:
					return PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat16bppGray:
					// The 16-bit gray entry carries IsSRGB as well as IsGray, so an sRGB test on
					// this table's output includes it.
					return PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.IsGray | PixelFormatFlags.IsSRGB;
				case PixelFormatEnum.WICPixelFormat24bppBGR:
					// Here 24 bits is written as BitsPerPixel8 | BitsPerPixel16, which is 0x08 |
					// 0x10 = 0x18, the same value as BitsPerPixel24.
					return PixelFormatFlags.BitsPerPixel8 | PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat24bppRGB:
					return PixelFormatFlags.BitsPerPixel8 | PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat32bppBGR:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat32bppBGRA:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat32bppPBGRA:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.Premultiplied | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat32bppGrayFloat:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsGray | PixelFormatFlags.IsScRGB;
				case PixelFormatEnum.WICPixelFormat32bppBGR101010:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat48bppRGB:
					// BitsPerPixel16 | BitsPerPixel32 is 0x10 | 0x20 = 0x30, the same value as
					// BitsPerPixel48. The 48-bit BGR entry below uses the same pair.
					return PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat64bppRGBA:
					return PixelFormatFlags.BitsPerPixel64 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat64bppPRGBA:
					return PixelFormatFlags.BitsPerPixel64 | PixelFormatFlags.IsSRGB | PixelFormatFlags.Premultiplied | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat128bppRGBAFloat:
					return PixelFormatFlags.BitsPerPixel128 | PixelFormatFlags.IsScRGB | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat128bppPRGBAFloat:
					return PixelFormatFlags.BitsPerPixel128 | PixelFormatFlags.IsScRGB | PixelFormatFlags.Premultiplied | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat128bppRGBFloat:
					return PixelFormatFlags.BitsPerPixel128 | PixelFormatFlags.IsScRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat32bppCMYK:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsCMYK;
				case PixelFormatEnum.WICPixelFormat16bppBGRA5551:
					return PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat32bppRGB:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat32bppRGBA:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat32bppPRGBA:
					return PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.Premultiplied | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat48bppBGR:
					return PixelFormatFlags.BitsPerPixel16 | PixelFormatFlags.BitsPerPixel32 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat64bppRGB:
					return PixelFormatFlags.BitsPerPixel64 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat64bppBGRA:
					return PixelFormatFlags.BitsPerPixel64 | PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat64bppPBGRA:
					return PixelFormatFlags.BitsPerPixel64 | PixelFormatFlags.IsSRGB | PixelFormatFlags.Premultiplied | PixelFormatFlags.ChannelOrderABGR;
				// From here on the entries carry no bit-count bits. GetBitsPerPixelFromEnum is the
				// source of sizes for these formats.
				case PixelFormatEnum.WICPixelFormat48bppRGBFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat48bppBGRFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat96bppRGBFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderBGR;
				case PixelFormatEnum.WICPixelFormat64bppRGBAFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat64bppBGRAFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderABGR;
				case PixelFormatEnum.WICPixelFormat64bppRGBFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat128bppRGBAFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderARGB;
				case PixelFormatEnum.WICPixelFormat128bppRGBFixedPoint:
					return PixelFormatFlags.IsSRGB | PixelFormatFlags.ChannelOrderRGB;
				case PixelFormatEnum.WICPixelFormat64bppCMYK:
					return PixelFormatFlags.IsCMYK;
				case PixelFormatEnum.WICPixelFormat24bpp3Channels:
				case PixelFormatEnum.WICPixelFormat32bpp4Channels:
				case PixelFormatEnum.WICPixelFormat40bpp5Channels:
				case PixelFormatEnum.WICPixelFormat48bpp6Channels:
				case PixelFormatEnum.WICPixelFormat56bpp7Channels:
				case PixelFormatEnum.WICPixelFormat64bpp8Channels:
				case PixelFormatEnum.WICPixelFormat48bpp3Channels:
				case PixelFormatEnum.WICPixelFormat64bpp4Channels:
				case PixelFormatEnum.WICPixelFormat80bpp5Channels:
				case PixelFormatEnum.WICPixelFormat96bpp6Channels:
				case PixelFormatEnum.WICPixelFormat112bpp7Channels:
				case PixelFormatEnum.WICPixelFormat128bpp8Channels:
					// The plain n-channel layouts carry only IsNChannel, with no colour-space,
					// order or size bits.
					return PixelFormatFlags.IsNChannel;
				case PixelFormatEnum.WICPixelFormat40bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat80bppCMYKAlpha:
					// The CMYK-with-alpha entries get NChannelAlpha together with IsCMYK but not
					// IsNChannel, unlike the generic alpha layouts that follow.
					return PixelFormatFlags.IsCMYK | PixelFormatFlags.NChannelAlpha;
				case PixelFormatEnum.WICPixelFormat32bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat40bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat48bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat56bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat64bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat72bpp8ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat64bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat80bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat96bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat112bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat128bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat144bpp8ChannelsAlpha:
					return PixelFormatFlags.NChannelAlpha | PixelFormatFlags.IsNChannel;
				// This group and the YCbCr and DCT-coefficient group after it return 0, the same
				// as the default branch. Their result cannot be told apart from that of an
				// undeclared value.
				case PixelFormatEnum.WICPixelFormat8bppAlpha:
				case PixelFormatEnum.WICPixelFormat16bppGrayFixedPoint:
				case PixelFormatEnum.WICPixelFormat96bppRGBFloat:
				case PixelFormatEnum.WICPixelFormat64bppRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppPRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppRGBHalf:
				case PixelFormatEnum.WICPixelFormat48bppRGBHalf:
				case PixelFormatEnum.WICPixelFormat32bppRGBE:
				case PixelFormatEnum.WICPixelFormat16bppGrayHalf:
				case PixelFormatEnum.WICPixelFormat32bppGrayFixedPoint:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102XR:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2HDR10:

				case PixelFormatEnum.WICPixelFormat8bppY:
				case PixelFormatEnum.WICPixelFormat8bppCb:
				case PixelFormatEnum.WICPixelFormat8bppCr:
				case PixelFormatEnum.WICPixelFormat16bppCbCr:
				case PixelFormatEnum.WICPixelFormat16bppYQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCbQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCrQuantizedDctCoefficients:
					return PixelFormatFlags.BitsPerPixelUndefined;
				default:
					return PixelFormatFlags.BitsPerPixelUndefined;
			}
		}

		#endregion

		#region Public Functions

		#region Guid<->Enum functions

		/// <summary>
		/// Maps each WIC GUID to its PixelFormatEnum value, and Format() reads it. A collection
		/// initializer calls Add, so a duplicate GUID key throws ArgumentException during type
		/// initialization. The field is public and the dictionary can be changed at run time.
		/// Adding or removing entries changes what Format() returns, and with it every switch-based
		/// helper below.
		/// </summary>
		public static readonly Dictionary<Guid, PixelFormatEnum> _enumFromGuid = new Dictionary<Guid, PixelFormatEnum>
		{
			{ WICPixelFormatGUIDs.WICPixelFormatDontCare, PixelFormatEnum.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat1bppIndexed, PixelFormatEnum.WICPixelFormat1bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppIndexed, PixelFormatEnum.WICPixelFormat2bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppIndexed, PixelFormatEnum.WICPixelFormat4bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppIndexed, PixelFormatEnum.WICPixelFormat8bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormatBlackWhite, PixelFormatEnum.WICPixelFormatBlackWhite },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppGray, PixelFormatEnum.WICPixelFormat2bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppGray, PixelFormatEnum.WICPixelFormat4bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppGray, PixelFormatEnum.WICPixelFormat8bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppAlpha, PixelFormatEnum.WICPixelFormat8bppAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR555, PixelFormatEnum.WICPixelFormat16bppBGR555 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR565, PixelFormatEnum.WICPixelFormat16bppBGR565 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGRA5551, PixelFormatEnum.WICPixelFormat16bppBGRA5551 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGray, PixelFormatEnum.WICPixelFormat16bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppBGR, PixelFormatEnum.WICPixelFormat24bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppRGB, PixelFormatEnum.WICPixelFormat24bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR, PixelFormatEnum.WICPixelFormat32bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGRA, PixelFormatEnum.WICPixelFormat32bppBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPBGRA, PixelFormatEnum.WICPixelFormat32bppPBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFloat, PixelFormatEnum.WICPixelFormat32bppGrayFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGB, PixelFormatEnum.WICPixelFormat32bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA, PixelFormatEnum.WICPixelFormat32bppRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPRGBA, PixelFormatEnum.WICPixelFormat32bppPRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGB, PixelFormatEnum.WICPixelFormat48bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGR, PixelFormatEnum.WICPixelFormat48bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGB, PixelFormatEnum.WICPixelFormat64bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBA, PixelFormatEnum.WICPixelFormat64bppRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRA, PixelFormatEnum.WICPixelFormat64bppBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBA, PixelFormatEnum.WICPixelFormat64bppPRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPBGRA, PixelFormatEnum.WICPixelFormat64bppPBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayFixedPoint, PixelFormatEnum.WICPixelFormat16bppGrayFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR101010, PixelFormatEnum.WICPixelFormat32bppBGR101010 },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBFixedPoint, PixelFormatEnum.WICPixelFormat48bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGRFixedPoint, PixelFormatEnum.WICPixelFormat48bppBGRFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFixedPoint, PixelFormatEnum.WICPixelFormat96bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFloat, PixelFormatEnum.WICPixelFormat96bppRGBFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFloat, PixelFormatEnum.WICPixelFormat128bppRGBAFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppPRGBAFloat, PixelFormatEnum.WICPixelFormat128bppPRGBAFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFloat, PixelFormatEnum.WICPixelFormat128bppRGBFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppCMYK, PixelFormatEnum.WICPixelFormat32bppCMYK },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAFixedPoint, PixelFormatEnum.WICPixelFormat64bppRGBAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRAFixedPoint, PixelFormatEnum.WICPixelFormat64bppBGRAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBFixedPoint, PixelFormatEnum.WICPixelFormat64bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFixedPoint, PixelFormatEnum.WICPixelFormat128bppRGBAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFixedPoint, PixelFormatEnum.WICPixelFormat128bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAHalf, PixelFormatEnum.WICPixelFormat64bppRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBAHalf, PixelFormatEnum.WICPixelFormat64bppPRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBHalf, PixelFormatEnum.WICPixelFormat64bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBHalf, PixelFormatEnum.WICPixelFormat48bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBE, PixelFormatEnum.WICPixelFormat32bppRGBE },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayHalf, PixelFormatEnum.WICPixelFormat16bppGrayHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFixedPoint, PixelFormatEnum.WICPixelFormat32bppGrayFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102, PixelFormatEnum.WICPixelFormat32bppRGBA1010102 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102XR, PixelFormatEnum.WICPixelFormat32bppRGBA1010102XR },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2, PixelFormatEnum.WICPixelFormat32bppR10G10B10A2 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2HDR10, PixelFormatEnum.WICPixelFormat32bppR10G10B10A2HDR10 },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppCMYK, PixelFormatEnum.WICPixelFormat64bppCMYK },
			{ WICPixelFormatGUIDs.WICPixelFormat24bpp3Channels, PixelFormatEnum.WICPixelFormat24bpp3Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp4Channels, PixelFormatEnum.WICPixelFormat32bpp4Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp5Channels, PixelFormatEnum.WICPixelFormat40bpp5Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp6Channels, PixelFormatEnum.WICPixelFormat48bpp6Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp7Channels, PixelFormatEnum.WICPixelFormat56bpp7Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp8Channels, PixelFormatEnum.WICPixelFormat64bpp8Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp3Channels, PixelFormatEnum.WICPixelFormat48bpp3Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp4Channels, PixelFormatEnum.WICPixelFormat64bpp4Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp5Channels, PixelFormatEnum.WICPixelFormat80bpp5Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp6Channels, PixelFormatEnum.WICPixelFormat96bpp6Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp7Channels, PixelFormatEnum.WICPixelFormat112bpp7Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp8Channels, PixelFormatEnum.WICPixelFormat128bpp8Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat40bppCMYKAlpha, PixelFormatEnum.WICPixelFormat40bppCMYKAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat80bppCMYKAlpha, PixelFormatEnum.WICPixelFormat80bppCMYKAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp3ChannelsAlpha, PixelFormatEnum.WICPixelFormat32bpp3ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp4ChannelsAlpha, PixelFormatEnum.WICPixelFormat40bpp4ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp5ChannelsAlpha, PixelFormatEnum.WICPixelFormat48bpp5ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp6ChannelsAlpha, PixelFormatEnum.WICPixelFormat56bpp6ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp7ChannelsAlpha, PixelFormatEnum.WICPixelFormat64bpp7ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat72bpp8ChannelsAlpha, PixelFormatEnum.WICPixelFormat72bpp8ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp3ChannelsAlpha, PixelFormatEnum.WICPixelFormat64bpp3ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp4ChannelsAlpha, PixelFormatEnum.WICPixelFormat80bpp4ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp5ChannelsAlpha, PixelFormatEnum.WICPixelFormat96bpp5ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp6ChannelsAlpha, PixelFormatEnum.WICPixelFormat112bpp6ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp7ChannelsAlpha, PixelFormatEnum.WICPixelFormat128bpp7ChannelsAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat144bpp8ChannelsAlpha, PixelFormatEnum.WICPixelFormat144bpp8ChannelsAlpha },

			{ WICPixelFormatGUIDs.WICPixelFormat8bppY, PixelFormatEnum.WICPixelFormat8bppY },
            { WICPixelFormatGUIDs.WICPixelFormat8bppCb, PixelFormatEnum.WICPixelFormat8bppCb },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppCr, PixelFormatEnum.WICPixelFormat8bppCr },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbCr, PixelFormatEnum.WICPixelFormat16bppCbCr },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppYQuantizedDctCoefficients, PixelFormatEnum.WICPixelFormat16bppYQuantizedDctCoefficients },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbQuantizedDctCoefficients, PixelFormatEnum.WICPixelFormat16bppCbQuantizedDctCoefficients },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCrQuantizedDctCoefficients, PixelFormatEnum.WICPixelFormat16bppCrQuantizedDctCoefficients },
		};

		#endregion

		#region PixelFormat functions

		/// <summary>
		/// GUID-to-PixelFormat table behind CreatePixelFormat(). GUIDs that have a predefined WPF
		/// format map to it, and every other listed GUID maps to PixelFormats.Default. A result of
		/// Default therefore means either the DontCare GUID or a format with no WPF counterpart.
		/// </summary>
		private static readonly Dictionary<Guid, PixelFormat> _pixelFormat = new Dictionary<Guid, PixelFormat>
		{
			{ WICPixelFormatGUIDs.WICPixelFormat128bppPRGBAFloat, PixelFormats.Prgba128Float },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFloat, PixelFormats.Rgba128Float },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFloat, PixelFormats.Rgb128Float },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR555, PixelFormats.Bgr555 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR565, PixelFormats.Bgr565 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGray, PixelFormats.Gray16 },
			{ WICPixelFormatGUIDs.WICPixelFormat1bppIndexed, PixelFormats.Indexed1 },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppBGR, PixelFormats.Bgr24 },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppRGB, PixelFormats.Rgb24 },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppGray, PixelFormats.Gray2 },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppIndexed, PixelFormats.Indexed2 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR, PixelFormats.Bgr32 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR101010, PixelFormats.Bgr101010 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGRA, PixelFormats.Bgra32 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppCMYK, PixelFormats.Cmyk32 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFloat, PixelFormats.Gray32Float },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPBGRA, PixelFormats.Pbgra32 },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGB, PixelFormats.Rgb48 },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppGray, PixelFormats.Gray4 },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppIndexed, PixelFormats.Indexed4 },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBA, PixelFormats.Prgba64 },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBA, PixelFormats.Rgba64 },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppGray, PixelFormats.Gray8 },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppIndexed, PixelFormats.Indexed8 },
			{ WICPixelFormatGUIDs.WICPixelFormatBlackWhite, PixelFormats.BlackWhite },
			{ WICPixelFormatGUIDs.WICPixelFormatDontCare, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGRA5551, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGB, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPRGBA, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGR, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGB, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRA, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPBGRA, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGRFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFloat, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRAFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAHalf, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBAHalf, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBHalf, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBHalf, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBE, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayHalf, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFixedPoint, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102XR, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2HDR10, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppCMYK, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat24bpp3Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp4Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp5Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp6Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp7Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp8Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp3Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp4Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp5Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp6Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp7Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp8Channels, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat40bppCMYKAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat80bppCMYKAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp3ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp4ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp5ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp6ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp7ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat72bpp8ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp3ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp4ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp5ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp6ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp7ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat144bpp8ChannelsAlpha, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppY, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppCb, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppCr, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbCr, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppYQuantizedDctCoefficients, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbQuantizedDctCoefficients, PixelFormats.Default },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCrQuantizedDctCoefficients, PixelFormats.Default },
		};

		/// <summary>
		/// GUID-to-PixelFormatGuidEnum table behind GuidEnum(). Later entries name members such as
		/// WICPixelFormat64bppRGBAHalf for the channel-alpha GUIDs and WICPixelFormat24bpp3Channels
		/// for the 8bppY GUID. Because of the aliasing and implicit numbering in
		/// PixelFormatGuidEnum, these are the same numbers as the like-named members. For example,
		/// the 32bpp3ChannelsAlpha GUID and the 64bppRGBAHalf GUID both produce one value.
		/// </summary>
		private static readonly Dictionary<Guid, PixelFormatGuidEnum> _pixelFormatGuidEnum = new Dictionary<Guid, PixelFormatGuidEnum>
		{
			{ WICPixelFormatGUIDs.WICPixelFormat128bppPRGBAFloat, PixelFormatGuidEnum.WICPixelFormat128bppPRGBAFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFloat, PixelFormatGuidEnum.WICPixelFormat128bppRGBAFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFloat, PixelFormatGuidEnum.WICPixelFormat128bppRGBFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR555, PixelFormatGuidEnum.WICPixelFormat16bppBGR555 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGR565, PixelFormatGuidEnum.WICPixelFormat16bppBGR565 },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGray, PixelFormatGuidEnum.WICPixelFormat16bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat1bppIndexed, PixelFormatGuidEnum.WICPixelFormat1bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppBGR, PixelFormatGuidEnum.WICPixelFormat24bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat24bppRGB, PixelFormatGuidEnum.WICPixelFormat24bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppGray, PixelFormatGuidEnum.WICPixelFormat2bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat2bppIndexed, PixelFormatGuidEnum.WICPixelFormat2bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR, PixelFormatGuidEnum.WICPixelFormat32bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGR101010, PixelFormatGuidEnum.WICPixelFormat32bppBGR101010 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppBGRA, PixelFormatGuidEnum.WICPixelFormat32bppBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppCMYK, PixelFormatGuidEnum.WICPixelFormat32bppCMYK },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFloat, PixelFormatGuidEnum.WICPixelFormat32bppGrayFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPBGRA, PixelFormatGuidEnum.WICPixelFormat32bppPBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGB, PixelFormatGuidEnum.WICPixelFormat48bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppGray, PixelFormatGuidEnum.WICPixelFormat4bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat4bppIndexed, PixelFormatGuidEnum.WICPixelFormat4bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBA, PixelFormatGuidEnum.WICPixelFormat64bppPRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBA, PixelFormatGuidEnum.WICPixelFormat64bppRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppGray, PixelFormatGuidEnum.WICPixelFormat8bppGray },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppIndexed, PixelFormatGuidEnum.WICPixelFormat8bppIndexed },
			{ WICPixelFormatGUIDs.WICPixelFormatBlackWhite, PixelFormatGuidEnum.WICPixelFormatBlackWhite },
			{ WICPixelFormatGUIDs.WICPixelFormatDontCare, PixelFormatGuidEnum.WICPixelFormatDontCare },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppAlpha, PixelFormatGuidEnum.WICPixelFormat8bppAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppBGRA5551, PixelFormatGuidEnum.WICPixelFormat16bppBGRA5551 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGB, PixelFormatGuidEnum.WICPixelFormat32bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA, PixelFormatGuidEnum.WICPixelFormat32bppRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppPRGBA, PixelFormatGuidEnum.WICPixelFormat32bppPRGBA },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGR, PixelFormatGuidEnum.WICPixelFormat48bppBGR },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGB, PixelFormatGuidEnum.WICPixelFormat64bppRGB },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRA, PixelFormatGuidEnum.WICPixelFormat64bppBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPBGRA, PixelFormatGuidEnum.WICPixelFormat64bppPBGRA },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayFixedPoint, PixelFormatGuidEnum.WICPixelFormat16bppGrayFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBFixedPoint, PixelFormatGuidEnum.WICPixelFormat48bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppBGRFixedPoint, PixelFormatGuidEnum.WICPixelFormat48bppBGRFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFixedPoint, PixelFormatGuidEnum.WICPixelFormat96bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat96bppRGBFloat, PixelFormatGuidEnum.WICPixelFormat96bppRGBFloat },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAFixedPoint, PixelFormatGuidEnum.WICPixelFormat64bppRGBAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppBGRAFixedPoint, PixelFormatGuidEnum.WICPixelFormat64bppBGRAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBFixedPoint, PixelFormatGuidEnum.WICPixelFormat64bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFixedPoint, PixelFormatGuidEnum.WICPixelFormat128bppRGBAFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat128bppRGBFixedPoint, PixelFormatGuidEnum.WICPixelFormat128bppRGBFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBAHalf, PixelFormatGuidEnum.WICPixelFormat64bppRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppPRGBAHalf, PixelFormatGuidEnum.WICPixelFormat64bppPRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppRGBHalf, PixelFormatGuidEnum.WICPixelFormat64bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat48bppRGBHalf, PixelFormatGuidEnum.WICPixelFormat48bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBE, PixelFormatGuidEnum.WICPixelFormat32bppRGBE },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppGrayHalf, PixelFormatGuidEnum.WICPixelFormat16bppGrayHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppGrayFixedPoint, PixelFormatGuidEnum.WICPixelFormat32bppGrayFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102, PixelFormatGuidEnum.WICPixelFormat32bppRGBA1010102 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102XR, PixelFormatGuidEnum.WICPixelFormat32bppRGBA1010102XR },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2, PixelFormatGuidEnum.WICPixelFormat32bppR10G10B10A2 },
			{ WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2HDR10, PixelFormatGuidEnum.WICPixelFormat32bppR10G10B10A2HDR10 },
			{ WICPixelFormatGUIDs.WICPixelFormat64bppCMYK, PixelFormatGuidEnum.WICPixelFormat64bppCMYK },
			{ WICPixelFormatGUIDs.WICPixelFormat24bpp3Channels, PixelFormatGuidEnum.WICPixelFormat24bpp3Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp4Channels, PixelFormatGuidEnum.WICPixelFormat32bpp4Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp5Channels, PixelFormatGuidEnum.WICPixelFormat40bpp5Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp6Channels, PixelFormatGuidEnum.WICPixelFormat48bpp6Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp7Channels, PixelFormatGuidEnum.WICPixelFormat56bpp7Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp8Channels, PixelFormatGuidEnum.WICPixelFormat64bpp8Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp3Channels, PixelFormatGuidEnum.WICPixelFormat48bpp3Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp4Channels, PixelFormatGuidEnum.WICPixelFormat64bpp4Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp5Channels, PixelFormatGuidEnum.WICPixelFormat80bpp5Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp6Channels, PixelFormatGuidEnum.WICPixelFormat96bpp6Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp7Channels, PixelFormatGuidEnum.WICPixelFormat112bpp7Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp8Channels, PixelFormatGuidEnum.WICPixelFormat128bpp8Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat40bppCMYKAlpha, PixelFormatGuidEnum.WICPixelFormat40bppCMYKAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat80bppCMYKAlpha, PixelFormatGuidEnum.WICPixelFormat80bppCMYKAlpha },
			{ WICPixelFormatGUIDs.WICPixelFormat32bpp3ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat64bppRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat40bpp4ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat64bppPRGBAHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat48bpp5ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat64bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat56bpp6ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat48bppRGBHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp7ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppRGBE },
			{ WICPixelFormatGUIDs.WICPixelFormat72bpp8ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat16bppGrayHalf },
			{ WICPixelFormatGUIDs.WICPixelFormat64bpp3ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppGrayFixedPoint },
			{ WICPixelFormatGUIDs.WICPixelFormat80bpp4ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppRGBA1010102 },
			{ WICPixelFormatGUIDs.WICPixelFormat96bpp5ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppRGBA1010102XR },
			{ WICPixelFormatGUIDs.WICPixelFormat112bpp6ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppR10G10B10A2 },
			{ WICPixelFormatGUIDs.WICPixelFormat128bpp7ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat32bppR10G10B10A2HDR10 },
			{ WICPixelFormatGUIDs.WICPixelFormat144bpp8ChannelsAlpha, PixelFormatGuidEnum.WICPixelFormat64bppCMYK },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppY, PixelFormatGuidEnum.WICPixelFormat24bpp3Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppCb, PixelFormatGuidEnum.WICPixelFormat32bpp4Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat8bppCr, PixelFormatGuidEnum.WICPixelFormat40bpp5Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbCr, PixelFormatGuidEnum.WICPixelFormat48bpp6Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppYQuantizedDctCoefficients, PixelFormatGuidEnum.WICPixelFormat56bpp7Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCbQuantizedDctCoefficients, PixelFormatGuidEnum.WICPixelFormat64bpp8Channels },
			{ WICPixelFormatGUIDs.WICPixelFormat16bppCrQuantizedDctCoefficients, PixelFormatGuidEnum.WICPixelFormat48bpp3Channels },
		};

		/// <summary>
		/// Uses the dictionary indexer, so a GUID missing from _pixelFormat throws
		/// KeyNotFoundException instead of returning Default. GetPixelFormat(Guid) defers to the
		/// framework's own internal mapping instead.
		/// </summary>
		public static PixelFormat CreatePixelFormat(Guid guidPixelFormat)
		{
			return _pixelFormat[guidPixelFormat];
		}

		/// <summary>
		///   Returns the pixel format enum value of the specified PixelFormat.
		/// </summary>
		/// <param name="format"></param>
		/// <returns>The matching PixelFormatEnum, or Default when unknown.</returns>
		public static PixelFormatEnum Format(this PixelFormat format)
		{
			// The format's GUID is read through reflection on every call and then looked up in
			// _enumFromGuid. An unrecognized GUID yields the same value as the DontCare GUID, so
			// callers cannot tell the two apart. Every switch-based helper below starts from this
			// value.
			if (_enumFromGuid.TryGetValue(format.Guid(), out PixelFormatEnum value))
			{
				return value;
			}

			return PixelFormatEnum.Default;
		}

		/// <summary>
		///   Returns the pixel format flags of the specified PixelFormat.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public static PixelFormatFlags FormatFlags(this PixelFormat format)
		{
			// The handle is fetched once. Every later call goes straight to GetValue, which boxes
			// the PixelFormat struct.
			if (_getFormatFlagsInfo == null)
			{
				_getFormatFlagsInfo = typeof(PixelFormat).GetProperty("FormatFlags", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			// The cast keeps the numeric value of the internal property. The meaning of each bit
			// tested in this class therefore rests on PixelFormatFlags using the same numbers as
			// the framework.
			return (PixelFormatFlags)_getFormatFlagsInfo.GetValue(format);
		}

		/// <summary>
		/// Reads the framework's internal alpha answer, independently of the flag bits. When this
		/// is true, ColorFromValues and ColorToValues ask GetChannelIndex for an alpha slot. That
		/// call throws ArgumentOutOfRangeException unless the resolved order is RGBA or BGRA or the
		/// format is palettized.
		/// </summary>
		public static bool HasAlpha(this PixelFormat format)
		{
			if (_getHasAlphaInfo == null)
			{
				_getHasAlphaInfo = typeof(PixelFormat).GetProperty("HasAlpha", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			return (bool)_getHasAlphaInfo.GetValue(format);
		}

		/// <summary>
		/// Reflection-based counterpart of IsPalettized(), which tests the Palettized flag bit
		/// instead. The two read different internal members and are not checked against each other
		/// here.
		/// </summary>
		public static bool Palettized(this PixelFormat format)
		{
			if (_getHasPalettizedInfo == null)
			{
				_getHasPalettizedInfo = typeof(PixelFormat).GetProperty("Palettized", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			return (bool)_getHasPalettizedInfo.GetValue(format);
		}

		/// <summary>
		///   Tells if the image is palettized (indexed).
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsPalettized(this PixelFormat pixelFormat)
		{
			// Masks the reflected flags with the Palettized bit (0x20000), and any nonzero result
			// counts as palettized. The gray-channel and colour-conversion paths below use this
			// test, not Palettized().
			return (pixelFormat.FormatFlags() & PixelFormatFlags.Palettized) != 0;
		}

		/// <summary>
		///   Gets the color channels of the given pixelFormat.
		/// </summary>
		public static IList<Channel> GetChannels(this PixelFormat pixelFormat)
		{
			// Builds a new list on each call, with channels in the order this class assigns to
			// memory: BGR layouts start with Blue and RGB layouts with Red. Layouts with a padding
			// slot get Channel.Unused as the fourth entry, and indexed formats report a single
			// Gray channel. Format() turns every unlisted GUID into Default, so such formats get a
			// single Undefined channel. Declared enum values without a case here throw
			// ArgumentException, for example 8bppAlpha, RGBE, the n-channel and YCbCr formats, and
			// some fixed-point and half-float formats.
			var channels = new List<Channel>();

			switch (pixelFormat.Format())
			{
				case PixelFormatEnum.WICPixelFormatBlackWhite:
				case PixelFormatEnum.WICPixelFormat2bppGray:
				case PixelFormatEnum.WICPixelFormat4bppGray:
				case PixelFormatEnum.WICPixelFormat8bppGray:
				case PixelFormatEnum.WICPixelFormat16bppGray:
				case PixelFormatEnum.WICPixelFormat32bppGrayFloat:
				case PixelFormatEnum.WICPixelFormat16bppGrayFixedPoint:
				case PixelFormatEnum.WICPixelFormat16bppGrayHalf:
				case PixelFormatEnum.WICPixelFormat32bppGrayFixedPoint:
					channels.Add(Channel.Gray);
					break;
				case PixelFormatEnum.WICPixelFormat16bppBGR555:
				case PixelFormatEnum.WICPixelFormat16bppBGR565:
				case PixelFormatEnum.WICPixelFormat24bppBGR:
				case PixelFormatEnum.WICPixelFormat48bppBGR:
					channels.Add(Channel.Blue);
					channels.Add(Channel.Green);
					channels.Add(Channel.Red);
					break;
				case PixelFormatEnum.WICPixelFormat24bppRGB:
				case PixelFormatEnum.WICPixelFormat48bppRGB:
				case PixelFormatEnum.WICPixelFormat96bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat96bppRGBFloat:
					channels.Add(Channel.Red);
					channels.Add(Channel.Green);
					channels.Add(Channel.Blue);
					break;
				case PixelFormatEnum.WICPixelFormat128bppRGBFloat:
				case PixelFormatEnum.WICPixelFormat32bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat128bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBHalf:
					channels.Add(Channel.Red);
					channels.Add(Channel.Green);
					channels.Add(Channel.Blue);
					// The fourth Unused entry marks the padding slot, so positions in the list
					// line up with slots in memory and not only with colour channels.
					channels.Add(Channel.Unused);
					break;
				case PixelFormatEnum.WICPixelFormat64bppRGBA:
				case PixelFormatEnum.WICPixelFormat128bppRGBAFloat:
				case PixelFormatEnum.WICPixelFormat32bppRGBA:
				case PixelFormatEnum.WICPixelFormat64bppRGBAFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBAHalf:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102XR:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2HDR10:
					channels.Add(Channel.Red);
					channels.Add(Channel.Green);
					channels.Add(Channel.Blue);
					channels.Add(Channel.Alpha);
					break;
				case PixelFormatEnum.WICPixelFormat1bppIndexed:
				case PixelFormatEnum.WICPixelFormat2bppIndexed:
				case PixelFormatEnum.WICPixelFormat4bppIndexed:
				case PixelFormatEnum.WICPixelFormat8bppIndexed:
					// Indexed formats report one Gray channel. The list says nothing about the
					// palette's colours.
					channels.Add(Channel.Gray);
					break;
				case PixelFormatEnum.WICPixelFormat32bppBGR:
				case PixelFormatEnum.WICPixelFormat32bppBGR101010:
					channels.Add(Channel.Blue);
					channels.Add(Channel.Green);
					channels.Add(Channel.Red);
					channels.Add(Channel.Unused);
					break;
				case PixelFormatEnum.WICPixelFormat32bppBGRA:
				case PixelFormatEnum.WICPixelFormat16bppBGRA5551:
				case PixelFormatEnum.WICPixelFormat64bppBGRA:
				case PixelFormatEnum.WICPixelFormat64bppBGRAFixedPoint:
					channels.Add(Channel.Blue);
					channels.Add(Channel.Green);
					channels.Add(Channel.Red);
					channels.Add(Channel.Alpha);
					break;
				case PixelFormatEnum.WICPixelFormat32bppCMYK:
				case PixelFormatEnum.WICPixelFormat64bppCMYK:
					channels.Add(Channel.Cyan);
					channels.Add(Channel.Magenta);
					channels.Add(Channel.Yellow);
					channels.Add(Channel.Black);
					break;
				case PixelFormatEnum.WICPixelFormat40bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat80bppCMYKAlpha:
					channels.Add(Channel.Cyan);
					channels.Add(Channel.Magenta);
					channels.Add(Channel.Yellow);
					channels.Add(Channel.Black);
					channels.Add(Channel.Alpha);
					break;
				case PixelFormatEnum.Default:
					// Reached for the DontCare GUID and for every GUID that Format() does not
					// recognize.
					channels.Add(Channel.Undefined);
					break;
				case PixelFormatEnum.WICPixelFormat64bppPRGBA:
				case PixelFormatEnum.WICPixelFormat128bppPRGBAFloat:
				case PixelFormatEnum.WICPixelFormat32bppPRGBA:
				case PixelFormatEnum.WICPixelFormat64bppPRGBAHalf:
					channels.Add(Channel.Red);
					channels.Add(Channel.Green);
					channels.Add(Channel.Blue);
					channels.Add(Channel.Alpha);
					break;
				case PixelFormatEnum.WICPixelFormat32bppPBGRA:
				case PixelFormatEnum.WICPixelFormat64bppPBGRA:
					channels.Add(Channel.Blue);
					channels.Add(Channel.Green);
					channels.Add(Channel.Red);
					channels.Add(Channel.Alpha);
					break;
				default:
					throw new ArgumentException(string.Format(MessageResources.Error_UnknownPixelFormat, pixelFormat.Format()), "format");
			}
			// The caller owns the returned list. Changing it does not affect later calls, because
			// each call builds a new one.
			return channels;
		}

		/// <summary>
		/// Reads the GUID through reflection, looks it up in _pixelFormatGuidEnum and returns
		/// Unknown (0) on a miss. Because of the aliased members, several GUIDs share one result,
		/// so the value cannot be turned back into a unique GUID.
		/// </summary>
		public static PixelFormatGuidEnum GuidEnum(this PixelFormat pixelFormat)
		{
			if (_pixelFormatGuidEnum.TryGetValue(pixelFormat.Guid(), out PixelFormatGuidEnum value))
			{
				return value;
			}

			return PixelFormatGuidEnum.Unknown;
		}

		/// <summary>
		///   Tells if given palette has alpha values (not opaque, excluding full transparent).
		/// </summary>
		/// <param name="palette"></param>
		/// <returns></returns>
		public static bool HaveAlpha(this BitmapPalette palette)
		{
			// A null palette returns false. Otherwise the scan stops at the first colour whose
			// alpha is not 255. Any non-opaque entry, including a fully transparent one with alpha
			// 0, makes the result true. A palette with no colours gives false.
			if (palette != null)
			{
				foreach (Color color in palette.Colors)
				{
					if (color.A != 255)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the guid of the specified format.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public static Guid Guid(this PixelFormat format)
		{
			// Every call to Format(), GuidEnum() and the helpers built on them runs a reflected
			// GetValue here. That boxes the PixelFormat struct and unboxes the returned Guid.
			if (_getGuidPixelFormatInfo == null)
			{
				_getGuidPixelFormatInfo = typeof(PixelFormat).GetProperty("Guid", BindingFlags.Instance | BindingFlags.NonPublic);
			}

			return (Guid)_getGuidPixelFormatInfo.GetValue(format);
		}

		/// <summary>
		///   Retuns associated channel order for IPP library.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static IppChannelOrder GetIppChannelOrder(this PixelFormat pixelFormat)
		{
			// The RGB and ARGB bits both map to IppChannelOrder.RGB and are tested first, so flags
			// carrying bits from both families report RGB. Alpha position is not distinguished:
			// BGR and ABGR both give BGR. Formats whose flags have none of the four order bits get
			// IppChannelOrder.Default.
			PixelFormatFlags flags = pixelFormat.FormatFlags();
			if ((flags & (PixelFormatFlags.ChannelOrderRGB | PixelFormatFlags.ChannelOrderARGB)) != 0)
			{
				return IppChannelOrder.RGB;
			}

			if ((flags & (PixelFormatFlags.ChannelOrderBGR | PixelFormatFlags.ChannelOrderABGR)) != 0)
			{
				return IppChannelOrder.BGR;
			}

			return IppChannelOrder.Default;
		}

		/// <summary>
		///   Returns associated color channel order.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static ChannelOrder ChannelOrder(this PixelFormat pixelFormat)
		{
			// Tests the order bits in a fixed priority (ABGR, then ARGB, then BGR, then RGB) and
			// returns the first match. The ABGR bit maps to ChannelOrderBGRA and the ARGB bit to
			// ChannelOrderRGBA. The priority matters only when more than one order bit is set.
			// When none of the four bits is set, the result is Undefined.
			PixelFormatFlags flags = pixelFormat.FormatFlags();
			if ((flags & PixelFormatFlags.ChannelOrderABGR) != 0)
			{
				return System.Windows.Media.ChannelOrder.ChannelOrderBGRA;
			}

			if ((flags & PixelFormatFlags.ChannelOrderARGB) != 0)
			{
				return System.Windows.Media.ChannelOrder.ChannelOrderRGBA;
			}

			if ((flags & PixelFormatFlags.ChannelOrderBGR) != 0)
			{
				return System.Windows.Media.ChannelOrder.ChannelOrderBGR;
			}

			if ((flags & PixelFormatFlags.ChannelOrderRGB) != 0)
			{
				return System.Windows.Media.ChannelOrder.ChannelOrderRGB;
			}

			if ((flags & PixelFormatFlags.ChannelOrderMask) != 0)
			{
				return System.Windows.Media.ChannelOrder.ChannelOrderMask;
			}

			return System.Windows.Media.ChannelOrder.Undefined;
		}

		/// <summary>
		///   Returns if pixel format has the specified channel.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="channel"></param>
		/// <returns>Return true if pixel format support the corresponding channel.</returns>
		public static bool HasChannel(this PixelFormat pixelFormat, Channel channel)
		{
			// Answers by calling GetChannelIndex and discarding the index. A returned index means
			// true, and ArgumentOutOfRangeException means false. Any other exception, such as one
			// raised while reading the reflected flags, propagates. Channel.First is reported
			// present for every format, because GetChannelIndex returns 0 for it before looking at
			// the format.
			try
			{
				pixelFormat.GetChannelIndex(channel);
				return true;
			}
			catch (ArgumentOutOfRangeException)
			{
				return false;
			}
		}

		/// <summary>
		///   Number of channels in given PixelFormat.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static int ChannelCount(this PixelFormat pixelFormat)
		{
			// Derived from sizes rather than from GetChannels, by integer division of
			// BytesPerPixel by BytesPerChannel. Bgra32 has 32 bits, which is 4 bytes at 1 byte per
			// channel, giving 4. Rgb48 gives 6 / 2 = 3, and BlackWhite gives (1 + 7) / 8 = 1 byte,
			// so 1. Padding slots count like channels. Formats that BytesPerChannel does not list
			// throw ArgumentException.
			return pixelFormat.BytesPerPixel() / pixelFormat.BytesPerChannel();
		}

		/// <summary>
		///   Returns the associed channel PixelFormat.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentException">The specified pixelFormat is not supported.</exception>
		public static PixelFormat ChannelFormat(this PixelFormat pixelFormat)
		{
			// Returns the single-channel PixelFormat that one channel of this format fits in. Gray
			// and indexed formats return themselves, 8-bit-per-channel layouts return Gray8,
			// 16-bit layouts return Gray16, and the 128-bit float layouts return Gray32Float. The
			// packed 16-bit layouts and BGR101010 return PixelFormats.Default instead of a gray
			// format. Values without a case, including Default itself, throw ArgumentException.
			var enumFormat = pixelFormat.Format();
			switch (enumFormat)
			{
				case PixelFormatEnum.WICPixelFormat1bppIndexed:
				case PixelFormatEnum.WICPixelFormat2bppIndexed:
				case PixelFormatEnum.WICPixelFormat4bppIndexed:
				case PixelFormatEnum.WICPixelFormat8bppIndexed:
				case PixelFormatEnum.WICPixelFormatBlackWhite:
				case PixelFormatEnum.WICPixelFormat2bppGray:
				case PixelFormatEnum.WICPixelFormat4bppGray:
				case PixelFormatEnum.WICPixelFormat8bppGray:
				case PixelFormatEnum.WICPixelFormat16bppGray:
				case PixelFormatEnum.WICPixelFormat32bppGrayFloat:
					return pixelFormat;
				case PixelFormatEnum.WICPixelFormat16bppBGR555:
				case PixelFormatEnum.WICPixelFormat16bppBGR565:
				case PixelFormatEnum.WICPixelFormat32bppBGR101010:
				case PixelFormatEnum.WICPixelFormat16bppBGRA5551:
					return PixelFormats.Default;
				case PixelFormatEnum.WICPixelFormat24bppBGR:
				case PixelFormatEnum.WICPixelFormat24bppRGB:
				case PixelFormatEnum.WICPixelFormat32bppBGR:
				case PixelFormatEnum.WICPixelFormat32bppBGRA:
				case PixelFormatEnum.WICPixelFormat32bppPBGRA:
				case PixelFormatEnum.WICPixelFormat32bppCMYK:
				case PixelFormatEnum.WICPixelFormat24bpp3Channels:
				case PixelFormatEnum.WICPixelFormat32bpp4Channels:
				case PixelFormatEnum.WICPixelFormat40bpp5Channels:
				case PixelFormatEnum.WICPixelFormat48bpp6Channels:
				case PixelFormatEnum.WICPixelFormat56bpp7Channels:
				case PixelFormatEnum.WICPixelFormat64bpp8Channels:
				case PixelFormatEnum.WICPixelFormat40bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat32bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat40bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat48bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat56bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat64bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat72bpp8ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat8bppAlpha:
				case PixelFormatEnum.WICPixelFormat32bppRGB:
				case PixelFormatEnum.WICPixelFormat32bppRGBA:
				case PixelFormatEnum.WICPixelFormat32bppPRGBA:
				case PixelFormatEnum.WICPixelFormat8bppY:
				case PixelFormatEnum.WICPixelFormat8bppCb:
				case PixelFormatEnum.WICPixelFormat8bppCr:
				case PixelFormatEnum.WICPixelFormat16bppCbCr:
					return PixelFormats.Gray8;
				case PixelFormatEnum.WICPixelFormat48bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppRGBA:
				case PixelFormatEnum.WICPixelFormat64bppPRGBA:
				case PixelFormatEnum.WICPixelFormat64bppCMYK:
				case PixelFormatEnum.WICPixelFormat48bpp3Channels:
				case PixelFormatEnum.WICPixelFormat64bpp4Channels:
				case PixelFormatEnum.WICPixelFormat80bpp5Channels:
				case PixelFormatEnum.WICPixelFormat96bpp6Channels:
				case PixelFormatEnum.WICPixelFormat112bpp7Channels:
				case PixelFormatEnum.WICPixelFormat128bpp8Channels:
				case PixelFormatEnum.WICPixelFormat80bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat64bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat80bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat96bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat112bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat128bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat144bpp8ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat48bppBGR:
				case PixelFormatEnum.WICPixelFormat64bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppBGRA:
				case PixelFormatEnum.WICPixelFormat64bppPBGRA:
				case PixelFormatEnum.WICPixelFormat16bppYQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCbQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCrQuantizedDctCoefficients:
					return PixelFormats.Gray16;
				case PixelFormatEnum.WICPixelFormat128bppRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppPRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppRGBFloat:
					return PixelFormats.Gray32Float;
				default:
					throw new ArgumentException(String.Format(MessageResources.Error_UnknownPixelFormat, enumFormat), "format");
			}
		}

		/// <summary>
		///   Number of bytes per channel.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static int BytesPerChannel(this PixelFormat pixelFormat)
		{
			// Gives the size of one channel slot in whole bytes, taken from the enum value rather
			// than from BitsPerPixel. Sub-byte formats (BlackWhite and 1-, 2- and 4-bit gray and
			// indexed) and the packed 16-bit layouts count as 1. Default and every value without a
			// case throw ArgumentException. BitDepth, ChannelCount and the Is8Bit, Is16Bit and
			// Is32Bit tests all call this method and throw in the same cases.
			var enumFormat = pixelFormat.Format();
			switch (enumFormat)
			{
				case PixelFormatEnum.WICPixelFormat1bppIndexed:
				case PixelFormatEnum.WICPixelFormat2bppIndexed:
				case PixelFormatEnum.WICPixelFormat4bppIndexed:
				case PixelFormatEnum.WICPixelFormat8bppIndexed:
				case PixelFormatEnum.WICPixelFormatBlackWhite:
				case PixelFormatEnum.WICPixelFormat2bppGray:
				case PixelFormatEnum.WICPixelFormat4bppGray:
				case PixelFormatEnum.WICPixelFormat8bppGray:
				case PixelFormatEnum.WICPixelFormat16bppBGR555:
				case PixelFormatEnum.WICPixelFormat16bppBGR565:
				case PixelFormatEnum.WICPixelFormat24bppBGR:
				case PixelFormatEnum.WICPixelFormat24bppRGB:
				case PixelFormatEnum.WICPixelFormat32bppBGR:
				case PixelFormatEnum.WICPixelFormat32bppBGRA:
				case PixelFormatEnum.WICPixelFormat32bppPBGRA:
				case PixelFormatEnum.WICPixelFormat32bppCMYK:
				case PixelFormatEnum.WICPixelFormat24bpp3Channels:
				case PixelFormatEnum.WICPixelFormat32bpp4Channels:
				case PixelFormatEnum.WICPixelFormat40bpp5Channels:
				case PixelFormatEnum.WICPixelFormat48bpp6Channels:
				case PixelFormatEnum.WICPixelFormat56bpp7Channels:
				case PixelFormatEnum.WICPixelFormat64bpp8Channels:
				case PixelFormatEnum.WICPixelFormat40bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat32bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat40bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat48bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat56bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat64bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat72bpp8ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat8bppAlpha:
				case PixelFormatEnum.WICPixelFormat16bppBGRA5551:
				case PixelFormatEnum.WICPixelFormat32bppRGB:
				case PixelFormatEnum.WICPixelFormat32bppRGBA:
				case PixelFormatEnum.WICPixelFormat32bppPRGBA:
				case PixelFormatEnum.WICPixelFormat32bppRGBE:
				case PixelFormatEnum.WICPixelFormat8bppY:
				case PixelFormatEnum.WICPixelFormat8bppCb:
				case PixelFormatEnum.WICPixelFormat8bppCr:
				case PixelFormatEnum.WICPixelFormat16bppCbCr:
					return 1;

				case PixelFormatEnum.WICPixelFormat16bppGray:
				case PixelFormatEnum.WICPixelFormat32bppBGR101010:
				case PixelFormatEnum.WICPixelFormat48bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppRGBA:
				case PixelFormatEnum.WICPixelFormat64bppPRGBA:
				case PixelFormatEnum.WICPixelFormat64bppCMYK:
				case PixelFormatEnum.WICPixelFormat48bpp3Channels:
				case PixelFormatEnum.WICPixelFormat64bpp4Channels:
				case PixelFormatEnum.WICPixelFormat80bpp5Channels:
				case PixelFormatEnum.WICPixelFormat96bpp6Channels:
				case PixelFormatEnum.WICPixelFormat112bpp7Channels:
				case PixelFormatEnum.WICPixelFormat128bpp8Channels:
				case PixelFormatEnum.WICPixelFormat64bpp3ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat80bpp4ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat96bpp5ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat112bpp6ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat128bpp7ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat144bpp8ChannelsAlpha:
				case PixelFormatEnum.WICPixelFormat48bppBGR:
				case PixelFormatEnum.WICPixelFormat64bppRGB:
				case PixelFormatEnum.WICPixelFormat64bppBGRA:
				case PixelFormatEnum.WICPixelFormat64bppPBGRA:
				case PixelFormatEnum.WICPixelFormat16bppGrayFixedPoint:
				case PixelFormatEnum.WICPixelFormat48bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat48bppBGRFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBAFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppBGRAFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat64bppRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppPRGBAHalf:
				case PixelFormatEnum.WICPixelFormat64bppRGBHalf:
				case PixelFormatEnum.WICPixelFormat48bppRGBHalf:
				case PixelFormatEnum.WICPixelFormat16bppGrayHalf:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102:
				case PixelFormatEnum.WICPixelFormat32bppRGBA1010102XR:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2:
				case PixelFormatEnum.WICPixelFormat32bppR10G10B10A2HDR10:
				case PixelFormatEnum.WICPixelFormat16bppYQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCbQuantizedDctCoefficients:
				case PixelFormatEnum.WICPixelFormat16bppCrQuantizedDctCoefficients:
					return 2;
				case PixelFormatEnum.WICPixelFormat32bppGrayFloat:
				case PixelFormatEnum.WICPixelFormat128bppRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppPRGBAFloat:
				case PixelFormatEnum.WICPixelFormat128bppRGBFloat:
				case PixelFormatEnum.WICPixelFormat80bppCMYKAlpha:
				case PixelFormatEnum.WICPixelFormat96bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat96bppRGBFloat:
				case PixelFormatEnum.WICPixelFormat128bppRGBAFixedPoint:
				case PixelFormatEnum.WICPixelFormat128bppRGBFixedPoint:
				case PixelFormatEnum.WICPixelFormat32bppGrayFixedPoint:
					return 4;
				default:
					throw new ArgumentException(String.Format(MessageResources.Error_UnknownPixelFormat, enumFormat), "format");
			}
		}

		/// <summary>
		///   Number of bytes per pixel of given PixelFormat.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static int BytesPerPixel(this PixelFormat pixelFormat)
		{
			// Rounds the bit count up to whole bytes with (bits + 7) / 8, so 1 bit gives 1, 24
			// gives 3 and 48 gives 6. Each sub-byte pixel counts as a full byte here. WidthInBytes
			// and ByteWidth pack such pixels tightly across a row instead.
			return (pixelFormat.BitsPerPixel + 7) / 8;
		}

		/// <summary>
		///   Returns the stride corresponding to given pixel width on a 1-byte aligned bitmap.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="width"></param>
		/// <returns></returns>
		public static int WidthInBytes(this PixelFormat pixelFormat, int width)
		{
			// Packs pixels bit by bit and rounds up once per row, not once per pixel. Ten 1-bit
			// pixels give (10 + 7) / 8 = 2 bytes, and three 24-bit pixels give (72 + 7) / 8 = 9.
			// The arithmetic is in int, so width * BitsPerPixel + 7 must fit in an int.
			return (width * pixelFormat.BitsPerPixel + 7) / 8;
		}

		/// <summary>
		///   Returns the length of the row represented by given pixel width in bytes.
		///   This method is aimed to return the length of a strided pixel row, not containing padding bytes.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="width">Row width in pixels</param>
		/// <returns>The length of the pixel row (stride) in bytes.</returns>
		public static int ByteWidth(this PixelFormat pixelFormat, int width)
		{
			// Uses the same formula as WidthInBytes and adds no row alignment. The overload that
			// takes padBytes rounds the row up to an alignment.
			return (width * pixelFormat.BitsPerPixel + 7) / 8;
		}

		/// <summary>
		///   Returns the length of the row (width) represented by given pixel width in bytes.
		///   This method is aimed to determine the length of the pixel row, including padding bytes.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="width">Row width in pixels</param>
		/// <param name="padBytes">Padding in bytes</param>
		/// <returns></returns>
		public static int ByteWidth(this PixelFormat pixelFormat, int width, int padBytes)
		{
			// Must remain equivalent to ComputeStride()
			return pixelFormat.ComputeStride(width, padBytes);
		}

		/// <summary>
		/// Rounds the row's bit length up to a multiple of padBytes bytes. For example, 24 bits per
		/// pixel, 5 pixels and padBytes 4 give nPadBits = 32 and (120 + 31) / 32 = 4 units, times 4
		/// = 16 bytes. A padBytes of 1 reproduces the unpadded ByteWidth, and a width of 0 gives 0.
		/// A padBytes of 0 makes the divisor zero and throws DivideByZeroException.
		/// </summary>
		public static int ComputeStride(this PixelFormat pixelFormat, int pixelWidth, int padBytes)
		{
			int nPadBits = padBytes * 8;
			return ((pixelFormat.BitsPerPixel * pixelWidth + nPadBits - 1) / nPadBits) * padBytes;
		}

		/// <summary>
		///   Bit depth of data components making a pixel comonent of the given pixel format (e.g. red or alpha).
		///   Example: an Rgba64 image has a bitdepth of 16.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static GrayBitDepth BitDepth(this PixelFormat pixelFormat)
		{
			// Maps bytes per channel to a depth: 2 gives SixteenBit and 1 gives EightBit. The only
			// other value BytesPerChannel returns is 4, which lands in the default branch as
			// ThirtyTwoBit. Sub-byte formats count as one byte per channel and so report EightBit.
			// Formats that BytesPerChannel rejects throw ArgumentException.
			switch (pixelFormat.BytesPerChannel())
			{
				case 2:
					return GrayBitDepth.SixteenBit;
				case 1:
					return GrayBitDepth.EightBit;
				default:
					return GrayBitDepth.ThirtyTwoBit;
			}
		}

		/// <summary>
		///   Tells if given pixelformat is not in B, G and R order.
		///   If it is not then it is presumably in either RGB or RGBA order.
		/// </summary>
		/// <returns></returns>
		public static bool IsRGB(this PixelFormat pixelFormat)
		{
			// Anything not resolved to BGR or BGRA counts as RGB, including Undefined. Gray,
			// indexed and other formats without order bits therefore also return true.
			var channelOrder = pixelFormat.ChannelOrder();
			return channelOrder != System.Windows.Media.ChannelOrder.ChannelOrderBGR && channelOrder != System.Windows.Media.ChannelOrder.ChannelOrderBGRA;
		}

		/// <summary>
		///   Index of given channel in given pixelformat. Ex:
		///   <see cref="PixelFormats.Bgra32" />.GetChannelIndex(Channel.Alpha) returns 3.
		/// </summary>
		public static int GetChannelIndex(this PixelFormat pixelFormat, Channel channel)
		{
			// Use first channel

			if (channel == Channel.First)
			{
				return 0;
			}

			// The indexes below follow the resolved order. In BGR and BGRA, Blue is 0 and Red is
			// 2; in RGB and RGBA, Red is 0 and Blue is 2; Green is 1 in all four. Alpha is 3 only
			// for RGBA and BGRA. A colour channel requested from a format with no resolved order
			// falls through to the checks after the switch.
			var channelOrder = pixelFormat.ChannelOrder();

			// Easy work, we know the exact channel IDs:

			switch (channel)
			{
				case Channel.Red:
					switch (channelOrder)
					{
						case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
						case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
							return 2;
						case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
						case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
							return 0;
					}

					break;
				case Channel.Green:
					switch (channelOrder)
					{
						case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
						case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
						case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
						case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
							return 1;
					}

					break;
				case Channel.Blue:
					switch (channelOrder)
					{
						case System.Windows.Media.ChannelOrder.ChannelOrderBGR:
						case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
							return 0;
						case System.Windows.Media.ChannelOrder.ChannelOrderRGB:
						case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
							return 2;
					}

					break;
				case Channel.Alpha:
					switch (channelOrder)
					{
						case System.Windows.Media.ChannelOrder.ChannelOrderRGBA:
							return 3;
						case System.Windows.Media.ChannelOrder.ChannelOrderBGRA:
							return 3;
					}

					break;
				case Channel.Gray:

					// Gray is index 0 only for formats whose flags mark them as gray or
					// palettized. Other formats fall through and throw unless they are palettized.
					if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
					{
						return 0;
					}

					break;
				default:
					// Let's continue
					break;
			}

			// For a palettized format, any channel not matched above resolves to 0, including
			// Alpha, Cyan, Unused and Undefined.
			if (pixelFormat.IsPalettized())
			{
				return 0;
			}

			// Every remaining combination ends here, and HasChannel relies on this exception to
			// report false. Cyan, Magenta, Yellow, Black and Unused always end here for
			// non-palettized formats, because the switch has no case for them.
			throw new ArgumentOutOfRangeException("channel");
		}

		/// <summary>
		///   Converts an array of values in given pixelformat to a Color.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static Color ColorFromValues(this PixelFormat pixelFormat, float[] values)
		{
			// Gray and palettized formats read only values[0], repeat it for red, green and blue,
			// and use alpha 1, so a single-element array is enough. Other formats read each
			// channel at the index GetChannelIndex gives, so values must be longer than the
			// highest index used, for example 4 entries for a BGRA order. The floats go to
			// Color.FromScRgb as they are.
			if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
			{
				return Color.FromScRgb(1f, values[0], values[0], values[0]);
			}

			int redChannelIndex = pixelFormat.GetChannelIndex(Channel.Red);
			int greenChannelIndex = pixelFormat.GetChannelIndex(Channel.Green);
			int blueChannelIndex = pixelFormat.GetChannelIndex(Channel.Blue);

			// The alpha slot is read only when HasAlpha() is true. Without it, alpha is fixed at
			// 1.
			if (pixelFormat.HasAlpha())
			{
				int alphaChannelIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
				return Color.FromScRgb(values[alphaChannelIndex], values[redChannelIndex], values[greenChannelIndex], values[blueChannelIndex]);
			}

			return Color.FromScRgb(1f, values[redChannelIndex], values[greenChannelIndex], values[blueChannelIndex]);
		}

		public static Color ColorFromValues(this PixelFormat pixelFormat, ushort[] values)
		{
			// Scales each 16-bit value to 8 bits by dividing by 256, rounding and capping at 255.
			// For example, 65535 / 256 = 255.996, which rounds to 256 and is capped to 255.
			// Math.Round rounds halves to even, so 0x8080 = 32896 gives 128.5 and becomes 128, and
			// 0x7F80 = 32640 gives 127.5 and also becomes 128. The converted array then goes
			// through the byte overload.
			var byteValues = new byte[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				byteValues[i] = (byte)Math.Min(255.0, Math.Round(values[i] / (double)0x100));
			}

			return ColorFromValues(pixelFormat, byteValues);
		}

		/// <summary>
		///   Converts an array of values in given pixelformat to a Color.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static Color ColorFromValues(this PixelFormat pixelFormat, byte[] values)
		{
			// Uses the same index logic as the float overload but builds the colour with
			// Color.FromRgb or FromArgb. Without an alpha slot the colour comes out with alpha
			// 255. Gray and palettized formats copy values[0] into all three colour components.
			if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
			{
				return Color.FromRgb(values[0], values[0], values[0]);
			}

			int redChannelIndex = pixelFormat.GetChannelIndex(Channel.Red);
			int greenChannelIndex = pixelFormat.GetChannelIndex(Channel.Green);
			int blueChannelIndex = pixelFormat.GetChannelIndex(Channel.Blue);

			if (pixelFormat.HasAlpha())
			{
				int alphaChannelIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
				return Color.FromArgb(values[alphaChannelIndex], values[redChannelIndex], values[greenChannelIndex], values[blueChannelIndex]);
			}

			return Color.FromRgb(values[redChannelIndex], values[greenChannelIndex], values[blueChannelIndex]);
		}

		/// <summary>
		/// Reverses the byte ColorFromValues. It allocates one byte per entry in the format's Masks
		/// and writes R, G and B, plus A when HasAlpha() is true, at the indexes GetChannelIndex
		/// gives. Slots that are not written stay 0, and an index at or beyond the mask count
		/// throws IndexOutOfRangeException. The result is always a byte[] typed as Array, whatever
		/// the format's channel depth.
		/// </summary>
		public static Array ColorToValues(this PixelFormat pixelFormat, Color color)
		{
			// Reverse of ColorFromValues above.

			var values = new byte[pixelFormat.Masks.Count];
			if (pixelFormat.IsGray() || pixelFormat.IsPalettized())
			{
				// The ColorHelper alias at the top of the namespace binds this call to the Imaging
				// helpers class. The gray value it returns is cast to byte and stored in slot 0
				// only.
				values[0] = (byte)ColorHelper.RGBToGray(color.R, color.G, color.B);
			}
			else
			{
				int redChannelIndex = pixelFormat.GetChannelIndex(Channel.Red);
				int greenChannelIndex = pixelFormat.GetChannelIndex(Channel.Green);
				int blueChannelIndex = pixelFormat.GetChannelIndex(Channel.Blue);
				values[redChannelIndex] = color.R;
				values[greenChannelIndex] = color.G;
				values[blueChannelIndex] = color.B;

				if (pixelFormat.HasAlpha())
				{
					int alphaChannelIndex = pixelFormat.GetChannelIndex(Channel.Alpha);
					values[alphaChannelIndex] = color.A;
				}
			}

			return values;
		}

		/// <summary>
		///   Tells if given pixel format a pixel format in which channels are 8 bit encoded.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool Is8Bit(this PixelFormat pixelFormat)
		{
			// Like Is16Bit and Is32Bit below, this throws ArgumentException for formats
			// BytesPerChannel does not list instead of returning false. Sub-byte gray and indexed
			// formats answer true here.
			return pixelFormat.BytesPerChannel() == 1;
		}

		/// <summary>
		///   Tells if given pixel format a pixel format in which channels are 16 bit encoded.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool Is16Bit(this PixelFormat pixelFormat)
		{
			// Returns true for the 2-byte group of BytesPerChannel. That group includes the
			// half-float layouts and the 10-bit packed layouts such as BGR101010 and RGBA1010102.
			return pixelFormat.BytesPerChannel() == 2;
		}

		/// <summary>
		///   Tells if given pixel format a pixel format in which channels are 32 bit encoded.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool Is32Bit(this PixelFormat pixelFormat)
		{
			// Returns true for the float and 32-bit fixed-point layouts in BytesPerChannel's
			// 4-byte group. According to that table, 80bppCMYKAlpha also returns true.
			return pixelFormat.BytesPerChannel() == 4;
		}

		/// <summary>
		///   Converts the masks to strings.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static string[] StringMasks(this PixelFormat pixelFormat)
		{
			// Produces one hex string per channel mask and returns an empty array for a format
			// with no masks. Each mask byte becomes two upper-case hex digits in list order, so
			// mask bytes {0xFF, 0x00, 0x00, 0x00} become "FF000000".
			var stringMasks = new string[pixelFormat.Masks.Count];

			for (var maskItem = 0; maskItem < pixelFormat.Masks.Count; maskItem++)
			{
				// Each entry starts as an empty string, so a mask with no bytes yields "" rather
				// than null.
				stringMasks[maskItem] = "";

				for (var maskPart = 0; maskPart < pixelFormat.Masks[maskItem].Mask.Count; maskPart++)
				{
					stringMasks[maskItem] += pixelFormat.Masks[maskItem].Mask[maskPart].ToString("X2");
				}
			}

			return stringMasks;
		}

		/// <summary>
		///   Is format premultiplied ?
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsPremultiplied(this PixelFormat pixelFormat)
		{
			// Tests the Premultiplied bit (0x01000) of the reflected flags. Channel indexes and
			// colour conversions in this class do not depend on it.
			return (pixelFormat.FormatFlags() & PixelFormatFlags.Premultiplied) != 0;
		}

		/// <summary>
		///   Tells is given pixel format has srgb color context.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsSRGB(this PixelFormat pixelFormat)
		{
			// Tests only the IsSRGB bit (0x00400). IsScRGB is a separate bit, so a format can
			// report neither, and gray formats can report either.
			return (pixelFormat.FormatFlags() & PixelFormatFlags.IsSRGB) != 0;
		}

		/// <summary>
		///   Tells is given pixel format has scrgb color context.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsScRGB(this PixelFormat pixelFormat)
		{
			// Tests only the IsScRGB bit (0x00800) of the reflected flags, independently of
			// IsSRGB.
			return (pixelFormat.FormatFlags() & PixelFormatFlags.IsScRGB) != 0;
		}

		/// <summary>
		///   Is the pixel format a gray pixel format ?
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsGray(this PixelFormat pixelFormat)
		{
			// Tests only the IsGray bit (0x00100). GetChannelIndex and both ColorFromValues
			// overloads use it, together with IsPalettized(), to choose the single-value path.
			return (pixelFormat.FormatFlags() & PixelFormatFlags.IsGray) != 0;
		}

		/// <summary>
		///   Tells if the pixelformat is a CMYK format.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static bool IsCMYK(this PixelFormat pixelFormat)
		{
			// Tests only the IsCMYK bit (0x00200). GetChannelIndex still has no case for the CMYK
			// channels, so HasChannel reports false for them unless the format is palettized.
			return (pixelFormat.FormatFlags() & PixelFormatFlags.IsCMYK) != 0;
		}

		/// <summary>
		///   Tells if both pixelformat are similar in pixelformat.
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <param name="destinationPixelFormat"></param>
		/// <returns></returns>
		public static bool CanCastTo(this PixelFormat pixelFormat, PixelFormat destinationPixelFormat)
		{
			// Treats two formats as castable when their bits per pixel and mask counts match.
			// Channel order, premultiplication and colour space are not compared, so two formats
			// that differ only in those pass. The bit count is compared first, and the masks are
			// read only when it matches.
			if (pixelFormat.BitsPerPixel != destinationPixelFormat.BitsPerPixel)
			{
				return false;
			}

			if (pixelFormat.Masks.Count != destinationPixelFormat.Masks.Count)
			{
				return false;
			}

			return true;
		}
		#endregion
		#endregion
	}
}
