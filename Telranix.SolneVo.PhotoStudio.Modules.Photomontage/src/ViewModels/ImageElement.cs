/*
 * Presents an image document node on the artboard through a lazily built ImageBrush. Reading
 * ImageBrush creates the brush from the node's Stretch and relative transform and loads the
 * picture from the node's path. Refresh drops the brush so the next read rebuilds it, which is how
 * a new Path takes effect. Edits to Stretch and to the brush transform are copied onto a brush
 * that already exists. Matrix helpers map between the brush's unit square and element coordinates,
 * and plain properties carry thumbnail, download and external-editor state for the UI.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    using Telranix.SolneVo.Controls;
    using Telranix.SolneVo.DesignSurface.Models;
    using Telranix.SolneVo.Imaging;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

    public class ImageElement : Base2DElement
    {
        protected ImageBrush _imageBrush;

        protected ImageDocumentNode ImageDocumentNode => DocumentNode as ImageDocumentNode;

        public string Path
        {
            get
            {
                return ImageDocumentNode.Path;
            }
            set
            {
                if (ImageDocumentNode.Path != value)
                {
                    ImageDocumentNode.Path = value;
                    RaisePropertyChanged("Path");
                    // Rebuilding the brush is what makes the new file appear; without it the old
                    // bitmap stays on screen.
                    Refresh();
                }
            }
        }

        private bool _IsWaitingExternalEditor=false;
        public bool IsWaitingExternalEditor
        {
            get => _IsWaitingExternalEditor;
            set => SetAndRaisePropertyChanged(ref _IsWaitingExternalEditor, value);
        }

        public Stretch Stretch
        {
            get
            {
                return ImageDocumentNode.Stretch;
            }
            set
            {
                if (ImageDocumentNode.Stretch != value)
                {
                    ImageDocumentNode.Stretch = value;
                    RaisePropertyChanged("Stretch");

                    if (_imageBrush != null)
                    {
                        // A brush not yet created picks up Stretch when the ImageBrush getter
                        // builds it.
                        _imageBrush.Stretch = Stretch;
                    }
                }
            }
        }

        public CompositeTransform BrushRelativeTransformCanonical
        {
            // Clones in both directions so the caller and the node never share one
            // CompositeTransform object; the live brush is updated only when it already has a
            // relative transform.
            get => ImageDocumentNode.BrushRelativeTransform.CloneCurrentValue();
            set
            {
                ImageDocumentNode.BrushRelativeTransform = value.CloneCurrentValue();
                RaisePropertyChanged("BrushRelativeTransformCanonical");
                if (_imageBrush?.RelativeTransform != null)
                    _imageBrush.RelativeTransform = new MatrixTransform(ImageDocumentNode.BrushRelativeTransform.Value);
            }
        }

        public Transform BrushRelativeTransform
        {
            get => new MatrixTransform(ImageDocumentNode.BrushRelativeTransform.Value);
            set
            {
                ImageDocumentNode.BrushRelativeTransform = TransformHelper.ConvertToCompositeTransform(value);
                RaisePropertyChanged("BrushRelativeTransform");
                if (_imageBrush?.RelativeTransform != null)
                    _imageBrush.RelativeTransform = new MatrixTransform(ImageDocumentNode.BrushRelativeTransform.Value);
            }
        }

        public System.Windows.Media.Matrix GetCompleteBrushTransform(bool includeTransformFromElementToBrushCoordinates = false)
        {
            // The brush transform works in the unit square; the steps below may add an
            // element-to-unit mapping in front and always append a unit-to-element mapping.
            var result = BrushRelativeTransform.Value;
            var bounds = GetBounds();

            if (includeTransformFromElementToBrushCoordinates)
            {
                var abToUv = System.Windows.Media.Matrix.Identity;
                abToUv.Translate(-bounds.X, -bounds.Y);

                // A zero dimension keeps a scale of 1 instead of dividing by zero.
                var scaleToStretchByUnitSizeX = (bounds.Width == 0) ? 1 : (1 / bounds.Width);
                var scaleToStretchByUnitSizeY = (bounds.Height == 0) ? 1 : (1 / bounds.Height);
                abToUv.Scale(scaleToStretchByUnitSizeX, scaleToStretchByUnitSizeY);

                // abToUv on the left runs first: for a 200x100 element with an identity brush
                // transform, the point (100,50) goes to (0.5,0.5), and uvToXy below returns it to
                // (100,50).
                result = abToUv * result;
            }

            // Maps the unit square onto the bounds, so (1,1) lands at (Width, Height); without the
            // flag the result maps brush space directly to element space.
            var uvToXy = new System.Windows.Media.Matrix(bounds.Width, 0, 0, bounds.Height, bounds.X, bounds.Y);
            result *= uvToXy;

            return result;
        }

        public System.Windows.Media.Matrix GetCompleteInverseBrushTransform(bool includeTransformFromElementToBrushCoordinates = false)
        {
            var result = GetCompleteBrushTransform(includeTransformFromElementToBrushCoordinates);
            result.Invert();

            return result;
        }

        public void Refresh()
        {
            // this method will force to recreate _imageBrush
            _imageBrush = null;
            // Raising ImageBrush makes bindings read the property again, which rebuilds the brush;
            // ImageSource is raised too because it reads through ImageBrush.
            RaisePropertyChanged("ImageBrush");

            RaisePropertyChanged("ImageSource");
        }

        public ImageSource ImageSource
        {
            get { return ImageBrush?.ImageSource; }
        }

        protected BitmapSource CheckCache(string uri)
        {
            if (uri != null)
            {
                // Cache entries are weak references, so a bitmap can be collected while its entry
                // stays: a dead entry is removed and null is returned, as for a null uri or a
                // missing entry.
                var weakReference = ImageCache.Get(uri) as WeakReference;
                if (weakReference != null)
                {
                    var bitmapSource = weakReference.Target as BitmapSource;
                    if (bitmapSource != null)
                    {
                        return bitmapSource;
                    }

                    ImageCache.Remove(uri); // remove freed image
                }
            }

            return null;
        }

        internal virtual void LoadCurrentImage()
        {
            // Without a brush there is nothing to load into; the notification lets bindings call
            // the ImageBrush getter, which creates the brush and calls back here.
            if (_imageBrush == null)
            {
                RaisePropertyChanged("ImageBrush");
                return;
            }

            if (ImageDocumentNode.Path == null)
                return;

            BitmapSource bitmap;

            // The node's path is loaded sized by its long edge to 2048 pixels rather than at
            // whatever size the file has.
            FixedDocumentLoader.TryLoadImage(
                ImageDocumentNode.Path,
                new ImageLength(ImageLengthType.LongEdge, 2048, true),
                out bitmap);

            _imageBrush.ImageSource = bitmap;
        }

        public virtual ImageBrush ImageBrush
        {
            get
            {
                if (_imageBrush == null)
                {
                    _imageBrush = new ImageBrush();
                    _imageBrush.Stretch = Stretch;
                    // The brush gets the node's transform before the image loads; because
                    // _imageBrush is already set, LoadCurrentImage goes on to load instead of
                    // returning early.
                    _imageBrush.RelativeTransform = BrushRelativeTransform;

                    LoadCurrentImage();
                }

                return _imageBrush;
            }
        }

        private void BitmapSource_ProgressChanged(ProgressChainedBitmap sender, ProgressEventArgs e)
        {
            // execute this code on the UI thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Progress arrives as a fraction, so 0.456 becomes 46; the write runs
                // synchronously through the dispatcher, so the change notification is raised on
                // the UI thread.
                DownloadProgress = (int)Math.Round((e.Progress * 100.0));
            });
        }

        private BitmapSource _thumbnail;
        public BitmapSource Thumbnail
        {
            get => _thumbnail;
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    RaisePropertyChanged("Thumbnail");
                }
            }
        }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    RaisePropertyChanged("IsDownloading");
                }
            }
        }

        private int _downloadProgress;
        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    RaisePropertyChanged("DownloadProgress");
                }
            }
        }

        /// <remarks>
        /// Images can not be drop targets.
        /// </remarks>
        public override bool IsDropTarget => false;

        public int MaxImageWidth => ImageDocumentNode.MaxImageWidth;
    }
}
