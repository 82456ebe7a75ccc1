/*
 * Owns a block of native memory from fftwf.malloc through a SafeHandle, so the block is released
 * with fftwf.free when the handle is disposed or finalized. It also records the block's size in
 * bytes.
 */
using System;
using FFTWSharp;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class fftwBuffer : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region Constructors

        public fftwBuffer(int cb)
            : base(true)
        {
            IntPtr fin = fftwf.malloc(cb);

            // A zero pointer means the allocation failed. Throwing here keeps the handle from ever
            // holding zero.
            if (fin == IntPtr.Zero)
                throw new OutOfMemoryException(String.Format("fftwf_malloc({0}) failed", cb));

            SetHandle(fin);

            ByteLength = cb;
        }
        #endregion

        #region P:ByteLength

        public int ByteLength
        {
            get { return _byteLength; }
            set { _byteLength = value; }
        }

        #endregion

        #region M:ReleaseHandle

        protected override bool ReleaseHandle()
        {
            // Must be paired with fftwf.free, the allocator's own release call. Returning true
            // reports that the release succeeded.
            fftwf.free(handle);

            return (true);
        }

        #endregion

        #region F:_byteLength

        private int _byteLength;

        #endregion
    }
}
