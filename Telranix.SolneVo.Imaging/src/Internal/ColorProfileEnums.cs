namespace Telranix.SolneVo.Imaging.Internal
{
    /// <summary>
    /// Enumerations of the mscms profile API used by ColorManagement.
    /// </summary>
    internal static class ColorProfileEnums
    {
        /// <summary>
        /// ICC data colour space signatures (the header's DataColorSpace) and the logical colour
        /// space ids GetStandardColorSpaceProfile takes (LCS_sRGB, LCS_WINDOWS_COLOR_SPACE).
        /// </summary>
        internal enum ColorSpace : uint
        {
            Unknown = 0,
            Xyz = 0x58595A20,       // 'XYZ '
            Lab = 0x4C616220,       // 'Lab '
            Luv = 0x4C757620,       // 'Luv '
            YCbCr = 0x59436272,     // 'YCbr'
            Yxy = 0x59787920,       // 'Yxy '
            Rgb = 0x52474220,       // 'RGB '
            Gray = 0x47524159,      // 'GRAY'
            Hsv = 0x48535620,       // 'HSV '
            Hls = 0x484C5320,       // 'HLS '
            Cmyk = 0x434D594B,      // 'CMYK'
            Cmy = 0x434D5920,       // 'CMY '
            Srgb = 0x73524742,      // 'sRGB' (LCS_sRGB)
            WindowsColorSpace = 0x57696E20 // 'Win ' (LCS_WINDOWS_COLOR_SPACE)
        }

        /// <summary>
        /// PROFILE.dwType: the profile is named by a file name or held in a memory buffer.
        /// </summary>
        internal enum ProfileType : uint
        {
            FileName = 1,
            MemoryBuffer = 2
        }
    }
}
