/*
 * COM declaration of a WIC stream that can sit over another IStream, a file, a memory buffer or a
 * region of another stream. Its IStream members are redeclared with new, so calls through an
 * IWICStream reference use this interface's own slots. One of the Initialize methods binds the
 * stream to its source before the IStream methods are used on it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    /// <summary>
    /// Derives from IStream and redeclares IStream's methods first, so they occupy the first vtable
    /// slots. These four methods must stay in this order after them to match the native layout.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [ComImport]
    [Guid("135FF860-22B7-4ddf-B0F6-218F4F299A43")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWICStream : IStream
    {
        /// <summary>
        /// SizeParamIndex 1 sizes the pv array from cb; pcbRead is a raw pointer, so a caller that
        /// doesn't need the byte count can pass IntPtr.Zero.
        /// </summary>
        new void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, int cb, IntPtr pcbRead);

        new void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, int cb, IntPtr pcbWritten);

        /// <summary>
        /// dwOrigin takes the standard stream origins (start, current, end), and plibNewPosition is
        /// a raw pointer that receives the new position when it is non-null.
        /// </summary>
        new void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition);

        new void SetSize(long libNewSize);

        new void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten);

        new void Commit(int grfCommitFlags);

        new void Revert();

        new void LockRegion(long libOffset, long cb, int dwLockType);

        new void UnlockRegion(long libOffset, long cb, int dwLockType);

        /// <summary>
        /// Fills a STATSTG record with the stream's size and other details; grfStatFlag controls
        /// whether a name is returned.
        /// </summary>
        new void Stat(out STATSTG pstatstg, int grfStatFlag);

        new void Clone(out IStream ppstm);

        /// <summary>
        /// Makes this stream read and write through the given existing IStream.
        /// </summary>
        void InitializeFromIStream(IStream pIStream);

        /// <summary>
        /// The file name is marshalled as a null-terminated UTF-16 string, and the access rights
        /// choose read or write mode.
        /// </summary>
        void InitializeFromFilename(
            [MarshalAs(UnmanagedType.LPWStr)] string wzFileName,
            NativeMethods.GenericAccessRights dwDesiredAccess);

        /// <summary>
        /// SizeParamIndex 1 marshals the buffer using cbBufferSize as its length, so the two must
        /// agree.
        /// </summary>
        void InitializeFromMemory(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pbBuffer,
            uint cbBufferSize);

        /// <summary>
        /// Exposes only the part of pIStream that starts at ulOffset and spans at most ulMaxSize
        /// bytes.
        /// </summary>
        void InitializeFromIStreamRegion(
            IStream pIStream,
            UInt64 ulOffset,
            UInt64 ulMaxSize);
    }
}
