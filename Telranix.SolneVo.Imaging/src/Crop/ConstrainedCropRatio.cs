/*
 * Fits a size to a fixed aspect ratio (width over height) by shrinking one side, so the result
 * always lies inside the given size.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Crop
{
    public abstract class ConstrainedCropRatio : CropRatio
    {
        #region Properties

        public abstract Rational Aspect { get; }

        public override bool IsUnconstrained => false;

        #endregion

        #region Methods

        public override Size Constrain(Size size, bool canChangeSide)
        {
            double aspect = Aspect.ToDouble();
            if (canChangeSide)
            {
                // When the side may change, the ratio is flipped to at least 1 and its long side
                // follows the input's longer side: 400x300 with 3/4 becomes 4/3 and yields
                // 400x300.
                if (aspect < 1.0)
                    aspect = 1.0 / aspect;

                if (size.Width >= size.Height)
                {
                    double height = Math.Min(size.Width / aspect, size.Height);
                    return new Size(height * aspect, height);
                }
                else
                {
                    double width = Math.Min(size.Width, size.Height / aspect);
                    return new Size(width, width * aspect);
                }
            }
            else
            {
                // With fixed orientation, 400x300 at 3/4 gives a height of min(533, 300) = 300 and
                // a width of 225.
                double width = Math.Min(size.Width / aspect, size.Height);
                return new Size(aspect * width, width);
            }
        }

        #endregion
    }
}
