/*
 * Carries the result of a render pass to event handlers: the Settings fixed at construction plus a
 * settable timestamp, thumbnail, cancellation token, rendered bitmap and visible area.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    public class RenderCompletedEventArgs : EventArgs 
    {
        public RenderCompletedEventArgs(Settings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Settings is assigned only by the constructor.
        /// </summary>
        public Settings Settings { get; private set; }
        public int Timestamp { get; set; }
        public ThumbnailBitmap? Thumbnail { get; set; }
        public CancellationToken Token { get; set; }
        public BitmapSource? RenderedBitmap { get; set; }

        // Set the visible area from where the rendering was done.
        public Rect VisibleArea { get; set; }
    }
}
