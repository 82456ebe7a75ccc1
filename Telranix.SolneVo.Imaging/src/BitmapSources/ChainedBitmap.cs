using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// One step of a lazy filter chain: size, resolution, format and pixels come from Source
    /// unless a derived class overrides them. Pixels are only computed when asked for.
    /// </summary>
    public class ChainedBitmap : CustomBitmap
    {
        private BitmapSource _source;

        protected ChainedBitmap()
        {
        }

        public ChainedBitmap(BitmapSource source)
        {
            _source = source;
            HookUpEvents();
        }

        /// <summary>
        /// The bitmap this step reads from.
        /// </summary>
        public BitmapSource Source => _source;

        /// <summary>
        /// Pixels this step needs around a requested rect to compute it (e.g. a filter radius).
        /// </summary>
        public virtual int DesiredBorder => 0;

        /// <summary>
        /// Sum of the desired borders of this step and every chained step above it.
        /// </summary>
        public int CumulatedDesiredBorder => GetHierarchy().OfType<ChainedBitmap>().Sum(b => b.DesiredBorder);

        public List<BitmapSource> GetHierarchy(bool includeItself = true)
        {
            return BitmapSourceExtensions.GetHierarchy(this, includeItself);
        }

        /// <summary>
        /// Forwards the end of the source's download as this bitmap's own DownloadCompleted.
        /// </summary>
        protected void HookUpEvents()
        {
            if (_source == null)
            {
                return;
            }

            bool isDownloading = false;
            try
            {
                isDownloading = _source.IsDownloading;
            }
            catch (Exception)
            {
            }

            if (isDownloading)
            {
                RegisterDownloadEventSource(_source);
            }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            _source = ((ChainedBitmap)sourceBitmap)._source;
            HookUpEvents();
        }

        public new ChainedBitmap Clone()
        {
            return (ChainedBitmap)base.Clone();
        }

        public new ChainedBitmap CloneCurrentValue()
        {
            return (ChainedBitmap)base.CloneCurrentValue();
        }

        #region BitmapSource

        public override bool IsDownloading => _source != null && _source.IsDownloading;

        public override int PixelWidth => Source.PixelWidth;

        public override int PixelHeight => Source.PixelHeight;

        public override double DpiX => Source.DpiX;

        public override double DpiY => Source.DpiY;

        public override PixelFormat Format => Source.Format;

        public override BitmapPalette Palette => Source.Palette;

        #endregion
    }
}
