/*
 * COM interop interface for passing a window handle to an object.
 */
using System.Runtime.InteropServices;

namespace SolneVo.Store
{
    [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInitializeWithWindow
    {
        void Initialize(nint hwnd);
    }
}
