/*
 * Composites a foreground bitmap over a background image file, producing a canvas the size of the
 * background multiplied by the scale. For each requested region, CopyPixelsCore decodes just the
 * matching part of the original background at the requested size into the caller's buffer. It then
 * warps the foreground through ForegroundMatrix on top of it. The background file is decoded again
 * on every call, and the foreground is read from the chained source.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class PhotoMontageBitmap : ChainedBitmap
    {
        protected PhotoMontageBitmap() { }

        public PhotoMontageBitmap(string background, Int32Size originalBackgroundSize, BitmapSource foreground, double scale) : base(foreground)
        {
            _scale = scale;
            _background = background;
            _foreground = foreground;
            _originalBackgroundSize = originalBackgroundSize;
            // Canvas size rounds up. For example, a 1001x750 background at scale 0.5 gives
            // 501x375, since 500.5 is rounded up to 501.
            _currentBackgroundSize = new Int32Size((int)Math.Ceiling(originalBackgroundSize.Width * scale), (int)Math.Ceiling(originalBackgroundSize.Height * scale));
        }

        /// <summary>
        /// Maps foreground pixel coordinates into canvas coordinates. CopyPixelsCore inverts it to
        /// locate which foreground pixels a region needs. The default value is the identity.
        /// </summary>
        public Matrix ForegroundMatrix
        {
            get { return _foregroundMatrix; }
            set { _foregroundMatrix = value; }
        }
        /// <summary>
        /// Width and height come from the scaled background, not from the foreground source.
        /// </summary>
        public override int PixelWidth
        {
            get { return _currentBackgroundSize.Width; }
        }

        public override int PixelHeight
        {
            get { return _currentBackgroundSize.Height; }
        }


        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            Matrix mtxScale = new Matrix();
            // Undoes the scale so a canvas region can be found in original background pixels. At
            // scale 0.5, canvas rect (100,100,200,200) becomes (200,200,400,400).
            mtxScale.Scale(1 / _scale, 1 / _scale);

            Int32Rect backgroundSrcRectMax = new Int32Rect(0, 0, _originalBackgroundSize.Width, _originalBackgroundSize.Height);

            // Clipping to the original image keeps SourceRect inside the file's bounds for edge
            // regions.
            Int32Rect backgroundSrcRect = mtxScale.Transform(sourceRect.AsRect()).AsInt32Rect().Intersect(backgroundSrcRectMax);
            
            BitmapImage background = new BitmapImage();
            background.BeginInit();
            // The decoder crops to SourceRect and then resamples that crop to exactly the
            // requested region size. This performs the scaling without decoding the whole file.
            background.DecodePixelWidth = sourceRect.Width;
            background.DecodePixelHeight = sourceRect.Height;
            background.SourceRect = backgroundSrcRect;
            background.UriSource = new Uri(_background);
            background.EndInit();
            background.Freeze();

            // The decoded background is only as large as the request, so it is copied from its own
            // origin into the start of the buffer.
            Int32Rect backgroundDstRect = sourceRect.OffsetTo(0, 0);

            // Conversion to this bitmap's Format makes the background bytes match the layout the
            // buffer and stride expect.
            FormatConvertedBitmap backgroundToCopy = new FormatConvertedBitmap(background, Format, null, 0);
            backgroundToCopy.Freeze();
            backgroundToCopy.CopyPixels(backgroundDstRect, buffer, bufferSize, stride);
            
            float3x3 mtxForeground = new float3x3(ForegroundMatrix);
            mtxForeground.Invert();

            // Rounding out includes foreground pixels that only partly fall into the region, so
            // the warp has the neighbours it interpolates from.
            Int32Rect foregroundSrcRect = RectExtensions.AsInt32RectRoundOut(mtxForeground.Transform(sourceRect.AsRect()));            

            Int32Rect foregroundMaxRect = new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight);

            // Clipping to the foreground's bounds can leave an empty rect. That happens when the
            // foreground does not reach this region, and the buffer then holds only the
            // background.
            foregroundSrcRect = foregroundSrcRect.Intersect(foregroundMaxRect);            

            if (foregroundSrcRect.HasArea())
            {
                IppImage inImage = new IppImage(Source, foregroundSrcRect, 1);
                // Forward warp with the uninverted matrix, writing into the buffer over the
                // background. Destination coordinates are given relative to the full canvas with
                // sourceRect's top-left as offset. Pixels outside the source use a constant border
                // of zeros.
                IPP.WarpPerspectiveLinear_8u_C4R(
                    inImage,
                    new Int32Size(Source.PixelWidth, Source.PixelHeight),
                    inImage.Stride,
                    foregroundSrcRect,
                    buffer,
                    new Int32Size(PixelWidth, PixelHeight),
                    stride,
                    sourceRect.TopLeft(),
                    sourceRect.Size(),
                    new float3x3(ForegroundMatrix).ToDoubleArray2D(true),
                    IppiWarpDirection.ippWarpForward,
                    IppiBorderType.ippBorderConst,
                    new Double[] { 0, 0, 0, 0 },
                    false);
            }
        }

        private string _background;
        private BitmapSource _foreground;
        private Int32Size _originalBackgroundSize;
        private Int32Size _currentBackgroundSize;
        private double _scale;
        private Matrix _foregroundMatrix;
    }
}
