/*
 * Declares blittable mirrors of native colour value structures for interop. WIN_COLOR_SYSTEM is an
 * explicit-layout union: every member starts at offset 0, so the same 64 bytes can be read as
 * whichever colour model a native call fills in. The member structs are sequential runs of 16-bit
 * channels, apart from the fixed byte buffer for HiFi.
 */
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.ColorProfiles
{
    internal static class WindowsApi
    {
        /// <summary>
        /// Size = 64 fixes the marshalled size no matter which member is used. Writing through one
        /// field overwrites the bytes seen by all the other fields, so read back only the view that
        /// matches the colour type in use.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 64)]
        internal struct WIN_COLOR_SYSTEM
        {
            [FieldOffset(0)] public WIN_GRAY_COLOR Gray;
            [FieldOffset(0)] public WIN_RGB RGB;
            [FieldOffset(0)] public WIN_CMYK CMYK;
            [FieldOffset(0)] public WIN_CIEXYZ XYZ;
            [FieldOffset(0)] public WIN_Yxy Yxy;
            [FieldOffset(0)] public WIN_Lab Lab;
            [FieldOffset(0)] public WIN_GENERIC3CHANNEL Generic3Channel;
            [FieldOffset(0)] public WIN_NAMED_COLOR NamedColor;
            [FieldOffset(0)] public WIN_HIFI_COLOR HiFi;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN_NAMED_COLOR
        {
            public ushort dwIndex;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN_RGB
        {
            public ushort rgbRed;
            public ushort rgbGreen;
            public ushort rgbBlue;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN_CIEXYZ
        {
            public ushort ciexyzX;
            public ushort ciexyzY;
            public ushort ciexyzZ;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN_CMYK
        {
            public ushort cmykCyan;
            public ushort cmykMagenta;
            public ushort cmykYellow;

            public ushort cmykBlack;
        }

        [StructLayout(LayoutKind.Sequential)] internal struct WIN_GRAY_COLOR
        {
            public ushort gray;
        }
        [StructLayout(LayoutKind.Sequential)] internal struct WIN_GENERIC3CHANNEL
        {
            public ushort ch1;
            public ushort ch2;
            public ushort ch3;
        }
        [StructLayout(LayoutKind.Sequential)] internal unsafe struct WIN_HIFI_COLOR
        {
            /// <summary>
            /// A fixed buffer is stored inline in the struct rather than as an array reference,
            /// which is why the struct is declared unsafe.
            /// </summary>
            public fixed byte channel[8];
        }
        [StructLayout(LayoutKind.Sequential)] internal struct WIN_Lab
        {
            public ushort labL;
            public ushort labA;
            public ushort labB;
        }
        [StructLayout(LayoutKind.Sequential)] internal struct WIN_Yxy
        {
            public ushort YxyY;
            public ushort Yxyx;
            public ushort Yxyy;
        }
    }
}
