/*
 * Precomputes the chain of sizes for an image pyramid, halving width and height from the full size
 * until a stop rule or a level cap is reached. The constructor fills the list once using SizeDown
 * and CanDownscale, whose behaviour comes from the rounding mode and stop condition given; the
 * other members only read that list. ScaleAtLevel gives the nominal factor 0.5^level, while
 * ExactScaleAtLevel gives the ratio of the stored sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneVo.Mathematics
{
    /// <summary>
    /// Create a number of Size values to represent a MIP pyramid.
    /// Width and height are allowed to differ.
    /// Any size parameters are allowed.
    /// </summary>
    public class PyramidHelper
    {
        private List<Int32Size> _sizes;

        private readonly PyramidRoundingMode _roundingMode;
        private readonly PyramidStopCondition _stopCondition;
        private int _customStopValue;
        private readonly int _maxLevels;

        /// <summary>
        /// Level 0 is always width by height, and maxLevels counts that level, so 1 gives a single
        /// size. For example, with Down rounding and the default stop, 5×3 becomes 2×1 and stops
        /// there because one side is 1.
        /// </summary>
        public PyramidHelper(int width, int height, PyramidRoundingMode roundingMode, PyramidStopCondition stopCondition, int customValue = 512, int maxLevels = Int32.MaxValue)
        {
            if (width < 1) throw new ArgumentOutOfRangeException("width");
            if (height < 1) throw new ArgumentOutOfRangeException("height");

            _customStopValue = customValue;
            _roundingMode = roundingMode;
            _stopCondition = stopCondition;

            Int32Size currentSize = new Int32Size(width, height);

            _sizes = new List<Int32Size>();
            _sizes.Add(currentSize);
            while (_sizes.Count < maxLevels && CanDownscale(currentSize))
            {
                currentSize = SizeDown(currentSize);
                _sizes.Add(currentSize);
            }

            // Holds the number of levels actually built, not the cap passed in.
            _maxLevels = _sizes.Count;
        }

        public Int32Size SizeDown(Int32Size size)
        {
            switch(RoundingMode)
            {

                case PyramidRoundingMode.Down:
                    // Down halves with floor but never goes below 1, while the other modes round
                    // up. So 5×3 becomes 2×1 here but 3×2 in the default branch.
                    return new Int32Size(Math.Max(1, size.Width >> 1), Math.Max(1, size.Height >> 1));
                default:
                    return new Int32Size((size.Width + 1) >> 1, (size.Height + 1) >> 1);

            }
        }

        public bool CanDownscale(Int32Size size)
        {
            switch (StopCondition)
            {
                // MinOrMax continues while either side exceeds 1, and Custom while either side
                // exceeds the custom value. Any other condition stops as soon as one side reaches
                // 1.
                case PyramidStopCondition.MinOrMax:
                    return size.Width > 1 || size.Height > 1;
                case PyramidStopCondition.Custom:
                    return size.Width > _customStopValue || size.Height > _customStopValue;
                default:
                    return size.Width > 1 && size.Height > 1;
            }
        }

        protected PyramidRoundingMode RoundingMode
        {
            get { return _roundingMode; }
        }
        protected PyramidStopCondition StopCondition
        {
            get { return _stopCondition; }
        }
        public int Width
        {
            get { return _sizes[0].Width; }
        }
        public int Height
        {
            get { return _sizes[0].Height; }
        }
        public Int32Size Size
        {
            get { return _sizes[0]; }
        }
        public int MaxLevels
        {
            get { return _maxLevels; }
        }
        public virtual int LevelCount
        {
            get { return _sizes.Count; }
        }

        public Int32Size SizeAtLevel(int level)
        {
            return _sizes[level];
        }

        public Double ScaleAtLevel(int level)
        {
            //2 pow -n (n being the level of size reduction)
            if (level >= _sizes.Count)
            {
                throw new IndexOutOfRangeException("level");
            }

            // Returns the nominal factor whatever rounding did, for example 0.5 at level 1 and
            // 0.25 at level 2. A level past the last one built throws.
            return Math.Pow(0.5, level);
        }

        /// <summary>
        /// shortcut to have both Horizontal and Vertical scale
        /// </summary>
        public void ExactScaleAtLevel(int level, out Double scaleX, out Double scaleY)
        {
            // For 5×3 with Down rounding, level 1 is 2×1, giving 0.4 and 0.333… rather than the
            // nominal 0.5.
            var levelSize = SizeAtLevel(level);

            scaleX = (Double)levelSize.Width / (Double)Width;
            scaleY = (Double)levelSize.Height / (Double)Height;
        }

    }
}
