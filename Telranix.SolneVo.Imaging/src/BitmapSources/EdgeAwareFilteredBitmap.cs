/*
 * Filters a Gray8 source with a guided filter steered by an Rgb24 guide image, and writes Gray8
 * pixels for the requested area into the caller's buffer. The scale value picks the route: 0 uses
 * float IPP images and the IPP filter, 1 uses the CV guided filter on 8-bit images, and any other
 * value uses the fast CV variant with that scale. Any other pair of formats throws
 * NotSupportedException. Cancellation is checked once, before any work starts.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class EdgeAwareFilteredBitmap : CancellableChainedBitmap
    {
        #region Fields
        private int _radius;
        private double _epsilon;
        private BitmapSource _guide;
        private int _scale;
        #endregion

        #region Constructors
        public EdgeAwareFilteredBitmap(BitmapSource source, BitmapSource guide, int radius, double epsilon = 0.0001, int scale = 1, CancellationToken token = default)
            : base(source, token)
        {
            this._radius = radius;
            this._epsilon = epsilon;
            this._guide = guide;
            this._scale = scale;
        }
        #endregion

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _token.ThrowIfCancellationRequested();

            if (Source.Format == PixelFormats.Gray8 && _guide.Format == PixelFormats.Rgb24)
            {
                // Reads 2*radius extra pixels around the requested area, e.g. 16 for radius 8, so
                // the filter window at the area's edges sees real neighbours.
                var borderSize = 2 * _radius;
                if(_scale ==0)
                {
                    using (var src = IppImage.Create(Source, sourceRect, borderSize, IppFormat.ippFormat_32f_C1))
                    using (var guide = IppImage.Create(_guide, sourceRect, borderSize, IppFormat.ippFormat_32f_C3))
                    using (var output = src.Clone(true))
                    {
                        // Filters the whole bordered region; replicated borders cover pixels
                        // beyond it.
                        IPP.FilterGuidedBorder_32f_C3C1R(guide, guide.Stride,
                            src, src.Stride,
                            output, output.Stride, src.BoundsWithBorder,
                            _radius, (float)_epsilon, IppiBorderType.ippBorderRepl, 0);

                        // Maps float values in the range 0 to 1 onto 0 to 255 and copies only the
                        // unbordered Bounds into the caller's buffer, using the caller's stride.
                        IPP.Scale_32f8u_C1R(output, output.Stride, buffer, stride, output.Bounds, 0, 1);
                    }
                }
                else
                {
                    using (var src = IppImage.Create(Source, sourceRect, borderSize))
                    using (var guide = IppImage.Create(_guide, sourceRect, borderSize))
                    using (var output = src.Clone(true))
                    {
                        if (_scale == 1)
                        {
                            CV.GuidedFilter_8u_C3C1R(guide, guide.Stride, src, src.Stride, output, output.Stride, src.BoundsWithBorder, _radius, _epsilon);
                        }
                        else
                        {
                            CV.FastGuidedFilter_8u_C3C1R(guide, guide.Stride, output, output.Stride, src.BoundsWithBorder, _radius, _epsilon, _scale);
                        }
                        
                        // Copies only the interior of the filtered image, without the border, into
                        // the caller's buffer.
                        IPP.Copy_8u_C1R(output, output.Stride, buffer, stride, output.Bounds);
                    }
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }
    }
}
