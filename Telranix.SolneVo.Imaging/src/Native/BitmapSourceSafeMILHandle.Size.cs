using System;
using System.Security;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Interface identifiers of the WIC objects behind MIL handles.
    /// </summary>
    internal static class MILGuidData
    {
        internal static readonly Guid IID_IWICBitmapSource = new Guid("00000120-a8f2-4877-ba0a-fd2b6645fb94");
    }

    public partial class BitmapSourceSafeMILHandle
    {
        /// <summary>
        /// Bytes the WIC bitmap takes, counted as 4 bytes per pixel of the size WIC reports; 0 when
        /// WIC gives no size. The handle is only borrowed for the call.
        /// </summary>
        [SecurityCritical]
        private static long EstimateBitmapSize(IntPtr bitmap)
        {
            var borrowed = new SafeMILHandle(bitmap);
            try
            {
                if (UnsafeNativeMethods.WICBitmapSource.GetSize(borrowed, out uint width, out uint height) < 0)
                {
                    return 0;
                }
                return (long)width * height * 4;
            }
            finally
            {
                borrowed.SetHandleAsInvalid();
            }
        }
    }
}
