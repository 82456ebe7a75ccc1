using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    /// <summary>
    /// Derives from IStream, so IStream's methods occupy the first vtable slots. These four methods
    /// must stay in this order after them to match the native layout.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [ComImport]
    [Guid("135FF860-22B7-4ddf-B0F6-218F4F299A43")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWICStream : IStream
    {
        void InitializeFromIStream(IStream pIStream);

        void InitializeFromFilename(
            [MarshalAs(UnmanagedType.LPWStr)] string wzFileName,
            NativeMethods.GenericAccessRights dwDesiredAccess);

        /// <summary>
        /// SizeParamIndex = 1 tells the marshaller that cbBufferSize holds the array length. Keep
        /// the two values equal.
        /// </summary>
        void InitializeFromMemory(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pbBuffer,
            uint cbBufferSize);

        void InitializeFromIStreamRegion(
            IStream pIStream,
            UInt64 ulOffset,
            UInt64 ulMaxSize);
    }
}
