/*
 * Carries the results of a finished background render to RenderCompletedEventHandler subscribers.
 * It holds the settings used for the render, plus a timestamp, histogram, thumbnail, preview,
 * cancellation token and list of bitmaps. Settings is fixed through the constructor, while every
 * other property is freely settable after construction.
 */
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
    public class RenderCompletedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// The private setter means Settings can only be set by the constructor.
        /// </summary>
        private EditSettings _Settings;

        public EditSettings Settings
        {
            get { return _Settings; }
            private set { _Settings = value; }
        }

        private int _Timestamp;

        public int Timestamp
        {
            get { return _Timestamp; }
            set { _Timestamp = value; }
        }

        private HistogramData _Histogram;

        public HistogramData Histogram
        {
            get { return _Histogram; }
            set { _Histogram = value; }
        }

        private ThumbnailBitmap _Thumbnail;

        public ThumbnailBitmap Thumbnail
        {
            get { return _Thumbnail; }
            set { _Thumbnail = value; }
        }

        private ThumbnailBitmap _Preview;

        public ThumbnailBitmap Preview
        {
            get { return _Preview; }
            set { _Preview = value; }
        }

        private CancellationToken _Token;

        public CancellationToken Token
        {
            get { return _Token; }
            set { _Token = value; }
        }

        /// <summary>
        /// Holds a list of images rather than a single one, and stays null until assigned.
        /// </summary>
        private IList<BitmapSource> _Bitmap;

        public IList<BitmapSource> Bitmap
        {
            get { return _Bitmap; }
            set { _Bitmap = value; }
        }

        #endregion

        /// <summary>
        /// Only Settings is supplied here; every other property must be assigned afterwards and
        /// until then is null, zero or the default token.
        /// </summary>
        public RenderCompletedEventArgs(EditSettings settings)
        {
            Settings = settings;
        }
    }
}

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
    /// <summary>
    /// Raised by the rendering engine when a background render has finished.
    /// </summary>
    public delegate void RenderCompletedEventHandler(object sender, RenderCompletedEventArgs e);
}
