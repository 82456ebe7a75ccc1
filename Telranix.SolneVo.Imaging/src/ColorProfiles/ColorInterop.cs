/*
 * Declares the mscms.dll entry points and structures behind profile access. A caller fills
 * CMSTransform with a file name or a memory buffer and opens it. That returns a SafeTransform,
 * which closes the profile through IM_CloseColorTransform when released. The header, tag, element
 * and whole-profile calls then read from that handle. Every import sets the last Win32 error,
 * which GetColorDirectory turns into an exception on failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Telranix.SolneVo.Imaging.ColorProfiles
{
    /// <summary>
    /// Windows colour management (mscms) calls used by WindowsColorSystem and ColorProfileLibrary.
    /// A "transform" here is an open mscms profile handle.
    /// </summary>
    internal static class ColorInterop
    {
        /// <summary>
        /// The mscms PROFILE structure: Type 1 is a file name, 2 a memory buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CMSTransform
        {
            public uint Type;

            /// <summary>
            /// Points at the file name or at the profile bytes, as Type selects.
            /// </summary>
            public IntPtr ProfileData;

            /// <summary>
            /// Length in bytes of the data that ProfileData points at.
            /// </summary>
            public uint DataSize;
        }

        /// <summary>
        /// The mscms PROFILEHEADER structure (the 128-byte ICC header).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal unsafe struct CMSTransformInfo
        {
            public uint Size;
            public uint CmmType;
            public uint Version;
            public uint DeviceClass;
            public uint DataColorSpace;
            public uint ConnectionSpace;
            public uint DateTime0;
            public uint DateTime1;
            public uint DateTime2;
            public uint Signature;
            public uint Platform;
            public uint ProfileFlags;
            public uint Manufacturer;
            public uint Model;
            public uint Attributes0;
            public uint Attributes1;
            public uint RenderingIntent;
            public uint IlluminantX;
            public uint IlluminantY;
            public uint IlluminantZ;
            public uint Creator;
            /// <summary>
            /// Twenty-one uints take 84 bytes; the 44 reserved bytes bring the header to 128.
            /// </summary>
            public fixed byte Reserved[44];
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        internal static class WindowsApi
        {
            /// <summary>
            /// Returns the open profile already wrapped, so it is closed when the SafeTransform is
            /// released.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "OpenColorProfileW", SetLastError = true)]
            internal static extern SafeTransform IM_OpenColorTransform(ref CMSTransform profile, uint desiredAccess, uint shareMode, uint creationMode);

            [DllImport("mscms.dll", EntryPoint = "CloseColorProfile", SetLastError = true)]
            internal static extern bool IM_CloseColorTransform(IntPtr profile);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileHeader", SetLastError = true)]
            internal static extern bool IM_GetCMSTransform(SafeTransform profile, out CMSTransformInfo header);

            [DllImport("mscms.dll", EntryPoint = "GetCountColorProfileElements", SetLastError = true)]
            internal static extern bool IM_GetTagCount(SafeTransform profile, out uint elementCount);

            /// <summary>
            /// index is one-based.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElementTag", SetLastError = true)]
            internal static extern bool IM_GetTagSignature(SafeTransform profile, uint index, out uint tagType);

            /// <summary>
            /// elementSize goes in as the capacity of element and comes back as the size the
            /// element needs or holds; offset is where reading starts within the element.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
            internal static extern bool IM_GetProfileElement(SafeTransform profile, uint tag, uint offset, ref uint elementSize, byte[] element, out bool reference);

            /// <summary>
            /// profileSize works the same way: buffer capacity in, profile size out.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetColorProfileFromHandle", SetLastError = true)]
            internal static extern bool IM_GetProfileBytes(SafeTransform profile, byte[] profileData, ref uint profileSize);

            [DllImport("mscms.dll", EntryPoint = "GetColorDirectoryW", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool GetColorDirectory(string machineName, StringBuilder buffer, ref uint size);

            /// <summary>
            /// The system colour directory (normally %WINDIR%\System32\spool\drivers\color).
            /// </summary>
            internal static string GetColorDirectory()
            {
                // The size is in bytes: 260 UTF-16 characters of 2 bytes each, matching the
                // builder's capacity of 260.
                uint size = 260u * 2;
                StringBuilder buffer = new StringBuilder(260);
                // On failure, the last Win32 error kept through SetLastError is converted to an
                // HRESULT and thrown.
                if (!GetColorDirectory(null, buffer, ref size))
                    HRESULT.Check(Marshal.GetHRForLastWin32Error());
                return buffer.ToString();
            }
        }
    }
}
