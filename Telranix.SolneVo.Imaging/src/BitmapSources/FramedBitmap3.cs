/*
 * Performs the same framing as FramedBitmap2, without CodePath. It scales the border to the
 * source, chooses a reduced FrameCore level and holds four sides rotated in 90-degree steps by the
 * angle.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FramedBitmap3 : ChainedBitmap
    {
        #region Fields
        private int _sizeX;
        private int _sizeY;
        private MemoryBitmap[] _pattern;
        private bool _outside;
        private int _offsetX;
        private int _opaqueWidth;
        private int _angle;
        private Color _color;
        private bool _fitX;
        private double _scaleFactor;
        #endregion

        #region Constructor
        protected FramedBitmap3()
        {
        }

        /// <summary>
        /// Width and height include the border on both sides when outside is set; otherwise they
        /// equal the source's.
        /// </summary>
        public override int PixelWidth
        {
            get
            {
                return _sizeX;
            }
        }

        public override int PixelHeight
        {
            get
            {
                return _sizeY;
            }
        }
        /// <param name="frame"></param>
        /// <param name="angle"></param>------In degrees
        /// <param name="outside"></param>
        public FramedBitmap3(BitmapSource source, Frame frame, double scale, int angle, bool outside, Color color) : base(source)
        {
            // Building the FrameCore reads every side file's header, and the sides come from the
            // shared FrameCore cache, which throws when it is full of live entries.
            var framebmp = FrameCore.Create(frame.Id, frame.SidePaths.ToArray(), frame.OpaqueWidth, 0);
            _color = color;

            // Fits the source inside the 2048-pixel frame art minus two opaque widths, taking the
            // larger ratio. Example: 1000 x 4000 with opaque width 0 gives 0.49 and 1.95, so the
            // scale is 1.95.
            double fx = source.PixelWidth / (2048.0 - 2 * frame.OpaqueWidth);
            double fy = source.PixelHeight / (2048.0 - 2 * frame.OpaqueWidth);
            double f = Math.Max(fx, fy);
            _scaleFactor = f * scale;
            _fitX = !frame.Clipped;
            // Computed from the full scale, before the level loop reduces it.
            _opaqueWidth = (int)Math.Floor(frame.OpaqueWidth * _scaleFactor);
            _offsetX = outside ? _opaqueWidth : 0;
            _sizeX = source.PixelWidth + _offsetX * 2;
            _sizeY = source.PixelHeight + _offsetX * 2;
            int level = 0;
            // Example: a scale of 0.3 doubles to 0.6 at level 1 and stops there, since 1.2 is not
            // below 1.
            while (!DoubleExtensions.IsZero(_scaleFactor) && _scaleFactor * 2 < 1)
            {
                level++;
                _scaleFactor *= 2;
            }

            _outside = outside;
            _angle = angle;
            // Negative angles divide toward zero, so -270 gives -3 and slot 0 takes side 3.
            int angleDivideBy90 = angle / 90;
            if (!DoubleExtensions.IsZero(_scaleFactor))
                _pattern = new MemoryBitmap[] { framebmp.GetSideByIndex(0 - angleDivideBy90, level), framebmp.GetSideByIndex(1 - angleDivideBy90, level), framebmp.GetSideByIndex(2 - angleDivideBy90, level), framebmp.GetSideByIndex(3 - angleDivideBy90, level) };
        }
        #endregion

        #region Change notification

        /// <summary>
        /// After the base copy, copies every frame field from another FramedBitmap3; the pattern
        /// array is shared by reference.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var source = (FramedBitmap3)sourceBitmap;
            _fitX = source._fitX;
            _sizeX = source._sizeX;
            _sizeY = source._sizeY;
            _pattern = source._pattern;
            _outside = source._outside;
            _offsetX = source._offsetX;
            _opaqueWidth = source._opaqueWidth;
            _angle = source._angle;
            _color = source._color;
            _scaleFactor = source._scaleFactor;
        }
        #endregion

        /// <summary>
        /// Typed wrappers that cast the base result back to FramedBitmap3.
        /// </summary>
        public new FramedBitmap3 Clone()
        {
            return (FramedBitmap3)base.Clone();
        }

        public new FramedBitmap3 CloneCurrentValue()
        {
            return (FramedBitmap3)base.CloneCurrentValue();
        }
    }
}
