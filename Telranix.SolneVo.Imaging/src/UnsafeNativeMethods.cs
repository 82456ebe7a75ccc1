/*
 * Declares P/Invoke entry points for Windows Imaging Component interface methods, reached through
 * the proxy functions that WindowsCodecs.dll exports. It also declares reference counting and
 * interface queries in WPF's native graphics library. Each WIC proxy takes the interface pointer
 * first, returns an HRESULT as Int32 where 0 means success, and hands results back through out
 * parameters. The nested classes group the functions by interface, and the wrapper classes
 * elsewhere in this namespace call them with SafeHandle arguments.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

#pragma warning disable 1591

namespace Telranix.SolneVo.Imaging {

    public static class UnsafeNativeMethods {

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call, so
        /// permission checks are left to the code calling these wrappers.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        public static class WICBitmap {
            /// <summary>
            /// prcLock is passed as a pointer to a rectangle whose X, Y, Width and Height ints line
            /// up with WICRect. On success ppILock receives the lock object, which the
            /// WICBitmapLock wrapper then owns and closes.
            /// </summary>
            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmap_Lock_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 Lock([In] SafeHandle THIS_PTR, [In] ref Int32Rect prcLock, [In] LockFlags flags, [Out] out SafeMILHandle ppILock);

            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmap_SetPalette_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 SetPalette([In] SafeHandle THIS_PTR, [In] SafeHandle pIPalette);

            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmap_SetResolution_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 SetResolution([In] SafeHandle THIS_PTR, [In] Double dpiX, [In] Double dpiY);
        }

        [SuppressUnmanagedCodeSecurity]
        public static class WICBitmapLock {
            /// <summary>
            /// Reports the byte size and address of the locked pixels; that address stays valid
            /// only while the lock is held.
            /// </summary>
            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapLock_GetDataPointer_STA_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 GetDataPointer([In] SafeHandle pILock, [Out] out UInt32 pcbBufferSize, [Out] out IntPtr ppbData);

            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapLock_GetStride_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 GetStride([In] SafeHandle pILock, [Out] out UInt32 pcbStride);
        }

        [SuppressUnmanagedCodeSecurity]
        public static class WICBitmapSource {
            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_CopyPalette_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 CopyPalette([In] SafeHandle THIS_PTR, [In] SafeMILHandle pIPalette);

            /// <summary>
            /// Copies the pixels inside prc into pvPixels, placing rows cbStride bytes apart in a
            /// buffer of cbBufferSize bytes.
            /// </summary>
            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_CopyPixels_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 CopyPixels([In] SafeHandle THIS_PTR, [In] ref Int32Rect prc, [In] UInt32 cbStride, [In] UInt32 cbBufferSize, [In] IntPtr pvPixels);

            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetPixelFormat_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 GetPixelFormat([In] SafeHandle THIS_PTR, [Out] out Guid pPixelFormatEnum);

            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetResolution_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 GetResolution([In] SafeHandle THIS_PTR, [Out] out Double pDpiX, [Out] out Double pDpiY);

            /// <summary>
            /// Gives width and height in pixels, which the WICBitmap wrapper uses to build a
            /// rectangle covering the whole bitmap.
            /// </summary>
            [DllImport("WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetSize_Proxy", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern Int32 GetSize([In] SafeHandle THIS_PTR, [Out] out UInt32 puiWidth, [Out] out UInt32 puiHeight);
        }

        [SuppressUnmanagedCodeSecurity]
        internal static class MIL {
            /// <summary>
            /// MILRelease drops one reference on a raw interface pointer, and MILQueryInterface
            /// asks for another interface by IID from either a raw pointer or a SafeMILHandle.
            /// </summary>
            [DllImport("wpfgfx_v0400.dll", SetLastError = false)]
            internal static extern int MILRelease([In] IntPtr p);

            [DllImport("wpfgfx_v0400.dll", SetLastError = false)]
            internal static extern int MILQueryInterface([In] IntPtr p, [In] ref Guid riid, [Out] out IntPtr ppv);

            [DllImport("wpfgfx_v0400.dll", SetLastError = false)]
            internal static extern int MILQueryInterface([In] SafeMILHandle p, [In] ref Guid riid, [Out] out IntPtr ppv);
        }
    }
}
