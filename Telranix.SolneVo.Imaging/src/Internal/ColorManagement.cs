/*
 * Declares the native structures and mscms.dll imports for Windows color management: opening ICC
 * profiles, reading their headers and tagged elements, building multi-profile transforms and
 * translating colors. Profile and transform handles come back as safe-handle types whose release
 * calls CloseColorProfile or DeleteColorTransform from the same import class, so callers dispose
 * the handle instead of calling those functions. Two helpers turn the system color directory and a
 * standard color-space profile into path strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.Internal
{
    internal static class ColorManagement
    {
        /// <summary>
        /// GetColorProfileHeader fills this struct field by field in declaration order, with the
        /// color space read straight into the enum. The fixed 44-byte Reserved tail lives inside
        /// the struct, which is why the struct is unsafe.
        /// </summary>
        public unsafe struct ProfileHeader
        {
            public uint Size;

            public uint CmmType;

            public uint Version;

            public uint ProfileClass;

            public ColorProfileEnums.ColorSpace DataColorSpace;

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

            public fixed byte Reserved[44];
        }

        /// <summary>
        /// Passed by reference to OpenColorProfile. Type says how the native side reads Data, and
        /// DataSize gives the byte length of the block Data points to, so that block must stay
        /// valid for the call.
        /// </summary>
        public struct Profile
        {
            public ColorProfileEnums.ProfileType Type;

            public unsafe void* Data;

            public uint DataSize;
        }

        /// <summary>
        /// SuppressUnmanagedCodeSecurity drops the permission stack walk that would otherwise run
        /// on every native call in this class.
        /// </summary>
        [global::System.Security.SecurityCritical]
        [global::System.Security.SuppressUnmanagedCodeSecurity]
        internal static class Mscms
        {
            /// <summary>
            /// Profile handles go in as raw pointers. profileCount and intentCount give how many
            /// entries the native side reads from each array. The result is wrapped so the
            /// transform is deleted when the handle is released.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "CreateMultiProfileTransform")]
            internal static extern SafeColorTransformHandle CreateMultiProfileTransform(IntPtr[] profiles, uint profileCount, uint[] intents, uint intentCount, uint flags, uint indexPreferredCmm);

            /// <summary>
            /// Takes a raw IntPtr so that ReleaseHandle can pass the handle it stores.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "DeleteColorTransform", SetLastError = true)]
            internal static extern bool DeleteColorTransform(IntPtr transform);

            [DllImport("mscms.dll", EntryPoint = "TranslateColors")]
            internal static extern int TranslateColors(SafeColorTransformHandle transform, IntPtr inputColors, uint colorCount, uint inputType, IntPtr outputColors, uint outputType);

            [DllImport("mscms.dll", EntryPoint = "OpenColorProfile")]
            internal static extern SafeColorProfileHandle OpenColorProfile(ref Profile profile, uint desiredAccess, uint shareMode, uint creationMode);

            [DllImport("mscms.dll", EntryPoint = "CloseColorProfile", SetLastError = true)]
            internal static extern bool CloseColorProfile(IntPtr profile);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileHeader", SetLastError = true)]
            internal static extern bool GetColorProfileHeader(SafeColorProfileHandle profile, out ProfileHeader header);

            [DllImport("mscms.dll", EntryPoint = "GetCountColorProfileElements", SetLastError = true)]
            internal static extern bool GetCountColorProfileElements(SafeColorProfileHandle profile, out uint elementCount);

            /// <summary>
            /// Binds the same export as GetCountColorProfileElements but marshals the count as ref,
            /// so the caller's starting value is passed in as well as read back.
            /// GetColorProfileElementTagRef pairs with GetColorProfileElementTag the same way.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetCountColorProfileElements", SetLastError = true)]
            internal static extern bool GetCountColorProfileElementsRef(SafeColorProfileHandle profile, ref uint elementCount);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElementTag", SetLastError = true)]
            internal static extern bool GetColorProfileElementTag(SafeColorProfileHandle profile, uint index, out uint tagType);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElementTag", SetLastError = true)]
            internal static extern bool GetColorProfileElementTagRef(SafeColorProfileHandle profile, uint index, ref uint tagType);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
            internal static extern bool GetColorProfileElement(SafeColorProfileHandle profile, uint tag, uint offset, ref uint elementSize, byte[] element, out bool reference);

            /// <summary>
            /// Same export, but the element bytes are written to unmanaged memory at element
            /// instead of a managed array. elementSize is in and out.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
            internal static extern bool GetColorProfileElementToPointer(SafeColorProfileHandle profile, uint tag, uint offset, ref uint elementSize, IntPtr element, ref bool reference);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileElement", SetLastError = true)]
            internal static extern bool GetColorProfileElementRef(SafeColorProfileHandle profile, uint tag, uint offset, ref uint elementSize, byte[] element, ref bool reference);

            /// <summary>
            /// CharSet.Auto selects the wide-character export on current Windows. BestFitMapping
            /// false stops characters from being silently replaced by look-alikes on the ANSI path.
            /// </summary>
            [DllImport("mscms.dll", EntryPoint = "GetColorDirectory", CharSet = CharSet.Auto, BestFitMapping = false)]
            internal static extern int GetColorDirectory(IntPtr machineName, StringBuilder buffer, out uint size);

            [DllImport("mscms.dll", EntryPoint = "GetStandardColorSpaceProfile", CharSet = CharSet.Auto, BestFitMapping = false, SetLastError = true)]
            internal static extern int GetStandardColorSpaceProfile(IntPtr machineName, uint profileId, StringBuilder profileName, out uint size);

            [DllImport("mscms.dll", EntryPoint = "GetColorProfileFromHandle", SetLastError = true)]
            internal static extern bool GetColorProfileFromHandle(SafeColorProfileHandle profile, byte[] profileData, ref uint profileSize);

            /// <summary>
            /// No machine name is passed, and the native call writes into a 260-character builder.
            /// The int result goes to HRESULT.Check before the text is read.
            /// </summary>
            public static string GetColorDirectoryPath()
            {
                uint size = 260u;
                StringBuilder stringBuilder = new StringBuilder(260);
                HRESULT.Check(GetColorDirectory(IntPtr.Zero, stringBuilder, out size));
                return stringBuilder.ToString();
            }

            public static string GetStandardColorSpaceProfilePath(ColorProfileEnums.ColorSpace colorSpace)
            {
                // The enum value is used directly as the profile ID, so the ColorSpace values must
                // match the IDs mscms accepts.
                uint profileId = (uint)colorSpace;
                uint size = 260u;
                StringBuilder stringBuilder = new StringBuilder(260);
                // A zero return means failure. The error is then rebuilt from the last Win32
                // error, which the import's SetLastError keeps intact until this line runs.
                if (GetStandardColorSpaceProfile(IntPtr.Zero, profileId, stringBuilder, out size) == 0)
                {
                    HRESULT.Check(Marshal.GetHRForLastWin32Error());
                }
                return stringBuilder.ToString();
            }
        }
    }
}
