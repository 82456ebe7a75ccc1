/*
 * Passes pixel requests through to the base copy, but first checks a cancellation token and throws
 * OperationCanceledException once cancellation has been requested.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CancellableChainedBitmap : ChainedBitmap
    {
        public CancellableChainedBitmap(BitmapSource source, CancellationToken token) : base(source)
        {
            _token = token;
        }

        #region ChainedBitmap

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The check comes before any pixels are written, so a cancelled request leaves the
            // buffer untouched.
            _token.ThrowIfCancellationRequested();
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        #endregion

        protected CancellationToken _token;
    }
}
