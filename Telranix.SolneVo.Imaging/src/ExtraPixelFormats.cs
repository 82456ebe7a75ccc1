/*
 * Exposes WPF PixelFormat values for a long list of pixel-format GUIDs by reaching a non-public
 * PixelFormat constructor that takes a Guid. The static constructor looks that constructor up once
 * by reflection and keeps it in a static field. FromGUID invokes it for any Guid, and every named
 * property is a getter that passes one GUID field from PixelFormatExtensions.WICPixelFormatGUIDs
 * to FromGUID. Only the constructor handle is kept, so each property read builds a fresh
 * PixelFormat through a reflective call. The runtime runs the static constructor on first use of
 * the class, so the handle is in place before FromGUID can run.
 */
using System;
using System.Windows.Media;
using System.Reflection;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Static, so it holds no per-instance state; the only shared state is the constructor handle,
    /// written once in the static constructor and only read afterward.
    /// </summary>
    public static class ExtraPixelFormats
    {
        /// <summary>
        /// Handle to PixelFormat's non-public instance constructor with a single Guid parameter.
        /// GetConstructor returns null when no constructor matches. In that case this field stays
        /// null and every later FromGUID call fails with a NullReferenceException at Invoke.
        /// </summary>
        static ConstructorInfo pixelFormatConstructor;

        /// <summary>
        /// Runs once, before the first access to any member of the class, so the reflective lookup
        /// is paid a single time. BindingFlags.Instance | NonPublic limits the search to non-public
        /// instance constructors. The one-element Type array requires exactly one parameter of type
        /// Guid, and the two null arguments select the default binder and no parameter modifiers.
        /// </summary>
        static ExtraPixelFormats()
        {
            ExtraPixelFormats.pixelFormatConstructor = typeof(PixelFormat).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[]
            {
                typeof(Guid)
            }, null);
        }

        /// <summary>
        /// Builds a PixelFormat for any Guid, not only the ones named by the properties below, by
        /// invoking the stored constructor with the Guid boxed in a one-element argument array. Any
        /// exception thrown inside the constructor reaches the caller wrapped in a
        /// TargetInvocationException, as ConstructorInfo.Invoke does for every reflective call.
        /// Whether an unknown Guid is accepted is decided by that constructor, not by this method.
        /// </summary>
        public static PixelFormat FromGUID(Guid guid)
        {
            // Invoke hands back the new struct as a boxed object; the inner cast unboxes it as
            // System.Windows.Media.PixelFormat before it is returned as PixelFormat.
            return(PixelFormat)(global::System.Windows.Media.PixelFormat)ExtraPixelFormats.pixelFormatConstructor.Invoke(new object[]
            {
                guid
            });
        }

        /// <summary>
        /// Each read calls FromGUID again, so two reads give two separately constructed values; the
        /// same holds for every property below.
        /// </summary>
        public static PixelFormat Undefined
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormatUndefined);
            }
        }

        /// <summary>
        /// Passes the same WICPixelFormatUndefined field as Undefined, so the two properties build
        /// from an identical GUID.
        /// </summary>
        public static PixelFormat DontCare
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormatUndefined);
            }
        }

        /// <summary>
        /// Indexed1, Indexed2, Indexed4 and Indexed8 map in order to the 1bpp, 2bpp, 4bpp and
        /// 8bppIndexed GUID fields; the digit in each property name matches the bpp count in its
        /// field name.
        /// </summary>
        public static PixelFormat Indexed1
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat1bppIndexed);
            }
        }

        public static PixelFormat Indexed2
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat2bppIndexed);
            }
        }

        public static PixelFormat Indexed4
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat4bppIndexed);
            }
        }

        public static PixelFormat Indexed8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppIndexed);
            }
        }

        /// <summary>
        /// Maps to WICPixelFormatBlackWhite, a separate field from the WICPixelFormat1bppIndexed
        /// field used by Indexed1.
        /// </summary>
        public static PixelFormat BlackWhite
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormatBlackWhite);
            }
        }

        /// <summary>
        /// Gray2 through Gray16 follow the same pattern as the indexed group, each passing the Gray
        /// field whose bpp count equals the number in the property name.
        /// </summary>
        public static PixelFormat Gray2
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat2bppGray);
            }
        }

        public static PixelFormat Gray4
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat4bppGray);
            }
        }

        public static PixelFormat Gray8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppGray);
            }
        }

        public static PixelFormat Gray16
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppGray);
            }
        }

        /// <summary>
        /// Gray16FixedPoint and Gray16Half share Gray16's bit count but pass the FixedPoint and
        /// Half variants of the 16bppGray field rather than the plain one.
        /// </summary>
        public static PixelFormat Gray16FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppGrayFixedPoint);
            }
        }

        public static PixelFormat Gray16Half
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppGrayHalf);
            }
        }

        /// <summary>
        /// Of the two 32-bit gray properties, this one passes the Float field and the next passes
        /// the FixedPoint field.
        /// </summary>
        public static PixelFormat Gray32Float
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppGrayFloat);
            }
        }

        public static PixelFormat Gray32FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppGrayFixedPoint);
            }
        }

        /// <summary>
        /// Rgb24 and Bgr24 pass the 24bppRGB and 24bppBGR fields; the channel order in each
        /// property name matches the order in its field name.
        /// </summary>
        public static PixelFormat Rgb24
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat24bppRGB);
            }
        }

        public static PixelFormat Bgr24
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat24bppBGR);
            }
        }

        /// <summary>
        /// Bgr32 passes WICPixelFormat32bppBGR, which has no alpha in its field name; its RGB
        /// counterpart Rgb32 sits further down the class, next to Rgb64.
        /// </summary>
        public static PixelFormat Bgr32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppBGR);
            }
        }

        /// <summary>
        /// Rgba32 and Bgra32 pass the 32bppRGBA and 32bppBGRA fields. Prgba32 and Pbgra32 below
        /// pass the PRGBA and PBGRA fields, with the P prefix carried over from field name to
        /// property name.
        /// </summary>
        public static PixelFormat Rgba32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppRGBA);
            }
        }

        public static PixelFormat Bgra32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppBGRA);
            }
        }

        /// <summary>
        /// Passes WICPixelFormat32bppRGBE; the E in the property name is taken over unchanged from
        /// the field name.
        /// </summary>
        public static PixelFormat Rgbe32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppRGBE);
            }
        }

        public static PixelFormat Prgba32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppPRGBA);
            }
        }

        public static PixelFormat Pbgra32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppPBGRA);
            }
        }

        /// <summary>
        /// The 48-bit properties pass the 48bppRGB and 48bppBGR fields, their FixedPoint variants
        /// and the 48bppRGBHalf field. Each is named after its field without the WICPixelFormat
        /// prefix and the bpp part.
        /// </summary>
        public static PixelFormat Rgb48
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bppRGB);
            }
        }

        public static PixelFormat Bgr48
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bppBGR);
            }
        }

        public static PixelFormat Rgb48FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bppRGBFixedPoint);
            }
        }

        public static PixelFormat Bgr48FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bppBGRFixedPoint);
            }
        }

        public static PixelFormat Rgb48Half
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bppRGBHalf);
            }
        }

        /// <summary>
        /// Rgba64, Bgra64, Prgba64 and Pbgra64 mirror the 32-bit RGBA group at 64 bits, passing the
        /// 64bpp RGBA, BGRA, PRGBA and PBGRA fields in that order.
        /// </summary>
        public static PixelFormat Rgba64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGBA);
            }
        }

        public static PixelFormat Bgra64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppBGRA);
            }
        }

        public static PixelFormat Prgba64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppPRGBA);
            }
        }

        public static PixelFormat Pbgra64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppPBGRA);
            }
        }

        /// <summary>
        /// From here the 64-bit properties take the FixedPoint and Half field variants:
        /// Rgb64FixedPoint, Rgba64FixedPoint and Bgra64FixedPoint, then Rgb64Half and Rgba64Half.
        /// </summary>
        public static PixelFormat Rgb64FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGBFixedPoint);
            }
        }

        public static PixelFormat Rgba64FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGBAFixedPoint);
            }
        }

        public static PixelFormat Bgra64FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppBGRAFixedPoint);
            }
        }

        public static PixelFormat Rgb64Half
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGBHalf);
            }
        }

        public static PixelFormat Rgba64Half
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGBAHalf);
            }
        }

        /// <summary>
        /// Passes the 96bppRGBFixedPoint field; the Float form of the same width is read by
        /// Rgb96Float further down.
        /// </summary>
        public static PixelFormat Rgb96FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat96bppRGBFixedPoint);
            }
        }

        /// <summary>
        /// The 128-bit properties pass the RGB, RGBA and PRGBA Float fields and then the RGB and
        /// RGBA FixedPoint fields.
        /// </summary>
        public static PixelFormat Rgb128Float
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bppRGBFloat);
            }
        }

        public static PixelFormat Rgba128Float
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFloat);
            }
        }

        public static PixelFormat Prgba128Float
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bppPRGBAFloat);
            }
        }

        public static PixelFormat Rgb128FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bppRGBFixedPoint);
            }
        }

        public static PixelFormat Rgba128FixedPoint
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bppRGBAFixedPoint);
            }
        }

        /// <summary>
        /// Rgb32, Rgb64, Rgb96Float and Prgba64Half sit after the 128-bit group rather than beside
        /// their same-width neighbours. Their position has no effect, since each getter stands
        /// alone.
        /// </summary>
        public static PixelFormat Rgb32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppRGB);
            }
        }

        public static PixelFormat Rgb64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppRGB);
            }
        }

        public static PixelFormat Rgb96Float
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat96bppRGBFloat);
            }
        }

        public static PixelFormat Prgba64Half
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppPRGBAHalf);
            }
        }

        /// <summary>
        /// The 16-bit packed properties pass the 16bppBGR555, 16bppBGR565 and 16bppBGRA5551 fields;
        /// the digit groups in each property name are copied from its field name.
        /// </summary>
        public static PixelFormat Bgr555
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppBGR555);
            }
        }

        public static PixelFormat Bgr565
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppBGR565);
            }
        }

        public static PixelFormat Bgra5551
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppBGRA5551);
            }
        }

        /// <summary>
        /// Bgr101010, Rgba1010102 and Rgba1010102XR pass the 32bpp fields whose names end in the
        /// same digit groups and suffix.
        /// </summary>
        public static PixelFormat Bgr101010
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppBGR101010);
            }
        }

        public static PixelFormat Rgba1010102
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102);
            }
        }

        public static PixelFormat Rgba1010102XR
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppRGBA1010102XR);
            }
        }

        /// <summary>
        /// Passes WICPixelFormat32bppR10G10B10A2, a different field from the 32bppRGBA1010102 field
        /// used by Rgba1010102 despite the similar digits.
        /// </summary>
        public static PixelFormat RgbaR10G10B10A2
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2);
            }
        }

        /// <summary>
        /// The property name uses the 1010102 digit form, but it passes the 32bppR10G10B10A2HDR10
        /// field, the HDR10 variant of the field read by RgbaR10G10B10A2.
        /// </summary>
        public static PixelFormat Rgba1010102HDR10
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppR10G10B10A2HDR10);
            }
        }

        /// <summary>
        /// Passes WICPixelFormat8bppAlpha, the only alpha-only field used in this class.
        /// </summary>
        public static PixelFormat Alpha8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppAlpha);
            }
        }

        /// <summary>
        /// The four CMYK properties pass the 32bpp and 64bpp CMYK fields and the 40bpp and 80bpp
        /// CMYKAlpha fields; the bit count in each property name equals the one in its field name.
        /// </summary>
        public static PixelFormat Cmyk32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bppCMYK);
            }
        }

        public static PixelFormat Cmyk64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bppCMYK);
            }
        }

        public static PixelFormat Cmyka40
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat40bppCMYKAlpha);
            }
        }

        public static PixelFormat Cmyka80
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat80bppCMYKAlpha);
            }
        }

        /// <summary>
        /// The Multi properties cover 3 to 8 channel fields. Each channel count has a plain pair
        /// and an Alpha pair, with the channel count after Multi and the bit count from the field
        /// name at the end. For example, Multi5ChannelsAlpha48 passes
        /// WICPixelFormat48bpp5ChannelsAlpha.
        /// </summary>
        public static PixelFormat Multi3Channel24
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat24bpp3Channels);
            }
        }

        public static PixelFormat Multi3Channel48
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bpp3Channels);
            }
        }

        /// <summary>
        /// The Alpha names use the plural Channels while the plain ones use Channel, so code that
        /// looks these properties up by name has to match that spelling.
        /// </summary>
        public static PixelFormat Multi3ChannelsAlpha32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bpp3ChannelsAlpha);
            }
        }

        public static PixelFormat Multi3ChannelsAlpha64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bpp3ChannelsAlpha);
            }
        }

        public static PixelFormat Multi4Channel32
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat32bpp4Channels);
            }
        }

        public static PixelFormat Multi4Channel64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bpp4Channels);
            }
        }

        public static PixelFormat Multi4ChannelsAlpha40
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat40bpp4ChannelsAlpha);
            }
        }

        public static PixelFormat Multi4ChannelsAlpha80
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat80bpp4ChannelsAlpha);
            }
        }

        public static PixelFormat Multi5Channel40
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat40bpp5Channels);
            }
        }

        public static PixelFormat Multi5Channel80
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat80bpp5Channels);
            }
        }

        public static PixelFormat Multi5ChannelsAlpha48
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bpp5ChannelsAlpha);
            }
        }

        public static PixelFormat Multi5ChannelsAlpha96
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat96bpp5ChannelsAlpha);
            }
        }

        public static PixelFormat Multi6Channel48
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat48bpp6Channels);
            }
        }

        public static PixelFormat Multi6Channel96
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat96bpp6Channels);
            }
        }

        public static PixelFormat Multi6ChannelsAlpha56
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat56bpp6ChannelsAlpha);
            }
        }

        public static PixelFormat Multi6ChannelsAlpha112
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat112bpp6ChannelsAlpha);
            }
        }

        public static PixelFormat Multi7Channel56
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat56bpp7Channels);
            }
        }

        public static PixelFormat Multi7Channel112
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat112bpp7Channels);
            }
        }

        public static PixelFormat Multi7ChannelsAlpha64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bpp7ChannelsAlpha);
            }
        }

        public static PixelFormat Multi7ChannelsAlpha128
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bpp7ChannelsAlpha);
            }
        }

        public static PixelFormat Multi8Channel64
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat64bpp8Channels);
            }
        }

        public static PixelFormat Multi8Channel128
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat128bpp8Channels);
            }
        }

        public static PixelFormat Multi8ChannelsAlpha72
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat72bpp8ChannelsAlpha);
            }
        }

        public static PixelFormat Multi8ChannelsAlpha144
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat144bpp8ChannelsAlpha);
            }
        }

        /// <summary>
        /// Y8, Cb8 and Cr8 pass the 8bppY, 8bppCb and 8bppCr fields, and CbCr16 passes the
        /// 16bppCbCr field.
        /// </summary>
        public static PixelFormat Y8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppY);
            }
        }

        public static PixelFormat Cb8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppCb);
            }
        }

        public static PixelFormat Cr8
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat8bppCr);
            }
        }

        public static PixelFormat CbCr16
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppCbCr);
            }
        }

        /// <summary>
        /// The last three properties pass the 16bpp Y, Cb and Cr QuantizedDctCoefficients fields;
        /// with the four above, they are the only properties named after separate Y, Cb or Cr
        /// components.
        /// </summary>
        public static PixelFormat Y16QuantizedDctCoefficients
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppYQuantizedDctCoefficients);
            }
        }

        public static PixelFormat Cb16QuantizedDctCoefficients
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppCbQuantizedDctCoefficients);
            }
        }

        public static PixelFormat Cr16QuantizedDctCoefficients
        {
            get
            {
                return ExtraPixelFormats.FromGUID(PixelFormatExtensions.WICPixelFormatGUIDs.WICPixelFormat16bppCrQuantizedDctCoefficients);
            }
        }
    }
}
