/*
 * Wraps a source bitmap in a frame border. The constructor scales the frame to the source, picks a
 * reduced image level and fetches four side bitmaps from FrameCore, rotated to match the angle.
 * When the frame is outside, the reported pixel size grows by the scaled opaque width on each
 * edge. CopyCore copies these fields, including CodePath, from another FramedBitmap2.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FramedBitmap2 : ChainedBitmap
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
        private CodePath _codePath;
        #endregion

        #region Constructor
        protected FramedBitmap2()
        {
        }

        /// <summary>
        /// Both size properties report the enlarged size rather than the source's.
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
        public FramedBitmap2(BitmapSource source, Frame frame, double scale, int angle, bool outside, Color color) : base(source)
        {
            // Creating the FrameCore reads each side file's header; the level actually used is
            // worked out below and passed per side.
            var framebmp = FrameCore.Create(frame.Id, frame.SidePaths.ToArray(), frame.OpaqueWidth, 0);
            _color = color;

            // The frame art is taken as 2048 pixels across, leaving 2048 minus two opaque widths
            // inside, and the axis needing more scale wins. Example: a 3000 x 2000 source with
            // opaque width 24 gives 3000/2000 = 1.5 and 2000/2000 = 1.0, so the scale is 1.5.
            double fx = source.PixelWidth / (2048.0 - 2 * frame.OpaqueWidth);
            double fy = source.PixelHeight / (2048.0 - 2 * frame.OpaqueWidth);
            double f = Math.Max(fx, fy);
            _scaleFactor = f * scale;
            _fitX = !frame.Clipped;
            // Floor of the scaled border: 24 x 1.5 gives 36, so outside adds 36 to every edge and
            // the size becomes 3072 x 2072.
            _opaqueWidth = (int)Math.Floor(frame.OpaqueWidth * _scaleFactor);
            _offsetX = outside ? _opaqueWidth : 0;
            _sizeX = source.PixelWidth + _offsetX * 2;
            _sizeY = source.PixelHeight + _offsetX * 2;
            // Each level doubles the remaining scale until it reaches at least 0.5, so 0.2 becomes
            // level 2 with 0.8 left, matching FrameCore's halving per level. The border width
            // above uses the scale from before this loop.
            int level = 0;
            while (!DoubleExtensions.IsZero(_scaleFactor) && _scaleFactor * 2 < 1)
            {
                level++;
                _scaleFactor *= 2;
            }

            _outside = outside;
            _angle = angle;
            // Integer division, so 90 and 135 both give 1. Subtracting it shifts which side fills
            // each slot: at 90 degrees, slots 0 to 3 receive sides 3, 0, 1 and 2 after wrapping. A
            // zero scale leaves _pattern null.
            int angleDivideBy90 = angle / 90;
            if (!DoubleExtensions.IsZero(_scaleFactor))
                _pattern = new MemoryBitmap[] { framebmp.GetSideByIndex(0 - angleDivideBy90, level), framebmp.GetSideByIndex(1 - angleDivideBy90, level), framebmp.GetSideByIndex(2 - angleDivideBy90, level), framebmp.GetSideByIndex(3 - angleDivideBy90, level) };
        }
        #endregion

        #region Freezable
        /// <summary>
        /// Not set by the constructor; CopyCore carries it over to the copy.
        /// </summary>
        public CodePath CodePath { get => _codePath; set => _codePath = value; }
        #endregion

        #region Change notification

        /// <summary>
        /// Copies the frame fields beyond what the base copies.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The pattern array is assigned by reference, so the copy and the source share it.
            var source = (FramedBitmap2)sourceBitmap;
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
            _codePath = source._codePath;
        }
        #endregion

        public new FramedBitmap2 Clone()
        {
            return (FramedBitmap2)base.Clone();
        }

        public new FramedBitmap2 CloneCurrentValue()
        {
            return (FramedBitmap2)base.CloneCurrentValue();
        }
    }
}
