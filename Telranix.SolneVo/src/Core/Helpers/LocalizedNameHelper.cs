/*
 * Gets shell display names: one overload takes a file system path and the other a special folder.
 * The folder overload resolves the folder to an item ID list, queries the name, and then releases
 * the list. Both overloads return null when the shell call returns 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Core.Helpers
{
    public static class LocalizedNameHelper
    {
        // see: http://www.pinvoke.net/default.aspx/shell32/SHGetFileInfo.html
        [DllImport("shell32", CharSet = CharSet.Unicode)]
        private static extern int SHGetFileInfo(IntPtr pidl, uint fileAttributes, out SHFILEINFO psfi, uint fileInfo, uint flags);

        [DllImport("shell32")]
        private static extern HResult SHGetFolderLocation(IntPtr hwndOwner, int csidl, IntPtr hToken, int reserved, out IntPtr pidl);

        [DllImport("shell32")]
        private static extern void ILFree(IntPtr pidl);

        public static string GetDisplayName(string path)
        {
            const uint SHGFI_DISPLAYNAME = 0x200;
            const uint FILE_ATTRIBUTE_NORMAL = 0x80;

            // Without SHGFI_PIDL the first argument is read as a path, and a BSTR points at
            // Unicode characters, so the Unicode import reads the path from it.
            var pidl = Marshal.StringToBSTR(path);
            var shellInfo = new SHFILEINFO();
            if (SHGetFileInfo(pidl, FILE_ATTRIBUTE_NORMAL, out shellInfo, (uint)Marshal.SizeOf(typeof(SHFILEINFO)), SHGFI_DISPLAYNAME) != 0)
                return shellInfo.szDisplayName;

            return null;
        }

        /// <summary>
        /// Returns the shell's display name for a special folder (its value is the CSIDL), or null
        /// when the folder has no location or SHGetFileInfo returns 0.
        /// </summary>
        public static string GetDisplayName(Environment.SpecialFolder folder)
        {
            const uint SHGFI_DISPLAYNAME = 0x200;
            const uint SHGFI_PIDL = 0x8;

            // A failure HRESULT means there is no ID list to free, so the method returns before
            // the try block.
            if (SHGetFolderLocation(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, out IntPtr pidl).IsFailure)
                return null;
            try
            {
                if (SHGetFileInfo(pidl, 0, out SHFILEINFO shellInfo, (uint)Marshal.SizeOf(typeof(SHFILEINFO)), SHGFI_PIDL | SHGFI_DISPLAYNAME) != 0)
                    return shellInfo.szDisplayName;
                return null;
            }
            finally
            {
                // Releases the ID list that SHGetFolderLocation allocated, whether or not the name
                // lookup succeeded.
                ILFree(pidl);
            }
        }

        /// <summary>
        /// Has a single int field and no constructor, so it is filled only by the native return
        /// value; negative values are failures and zero or above are successes.
        /// </summary>
        public struct HResult
        {
            int value;

            public int Value => this.value;
            public Exception Exception => Marshal.GetExceptionForHR(this.value);

            public bool IsSuccess => this.value >= 0;
            public bool IsFailure => this.value < 0;
        }
        
        /// <summary>
        /// CharSet.Auto resolves to Unicode on Windows, which matches the Unicode SHGetFileInfo
        /// import; the fixed string sizes match the native buffers, so the field offsets line up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
    }
}
