/*
 * Carries a progress value and the changed rectangle of an alpha image to event handlers, who can
 * set Cancel; the image's buffer pointer, size and stride are read once at construction.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    public class AlphaProgressNotificationEventArgs : EventArgs
    {
        public AlphaProgressNotificationEventArgs(double progress, IppImage alpha, Int32Rect dirtyRect, bool isInView = false)
            : base()
        {
            Progress = progress;
            DirtyRect = dirtyRect;
            // Only the pointer is stored, so handlers read pixels straight from the source image's
            // memory.
            Buffer = alpha.Buffer;
            BufferSize = alpha.BufferSize;
            Stride = alpha.Stride;
            IsInView = isInView;
        }

        public bool IsInView { get; private set; }
        public bool Cancel { get; set; }
        public double Progress { get; private set; }
        public Int32Rect DirtyRect { get; private set; }
        public IntPtr Buffer { get; private set; }
        public Int32 BufferSize { get; private set; }
        public Int32 Stride { get; private set; }
    }
}
