/*
 * Keeps an ordered list of bitmaps in which each entry after the first is one SizeDown step
 * smaller than the entry before it. CreateNextLevel resizes the current last level, copies the
 * result into a frozen IppMemoryBitmap and appends it, while AddLevel appends a caller-made bitmap
 * after checking its size against the same rule. MinSize and LastLevel are read from the newest
 * entry, so each call builds on the previous one. Dispose releases every level, including the
 * source passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using SolneVo.Mathematics;

namespace Telranix.SolneVo.Imaging
{
    public class BitmapSourcePyramid : PyramidHelper, IEnumerable<IppMemoryBitmap>, IDisposable
    {
        /// <summary>
        /// Index 0 is the source and each later index is one step smaller; code that inserts or
        /// removes entries directly breaks the size rule that AddLevel and CreateNextLevel depend
        /// on.
        /// </summary>
        public List<IppMemoryBitmap> _levels;

        /// <summary>
        /// The source is level 0. Levels are halved, rounding up, while a side is larger than
        /// customStopValue; they are created on demand by CreateNextLevel or AutoCreateLevels.
        /// </summary>
        public BitmapSourcePyramid(IppMemoryBitmap source, int customStopValue)
            : base(source.PixelWidth, source.PixelHeight, PyramidRoundingMode.Up, PyramidStopCondition.Custom, customStopValue)
        {
            _levels = new List<IppMemoryBitmap> { source };
        }

        /// <summary>
        /// Counts only the levels built so far, not the levels the stop condition would allow.
        /// </summary>
        public override int LevelCount
        {
            get
            {
                return _levels.Count;
            }
        }

        public Int32Size MaxSize
        {
            get
            {
                return new Int32Size(FirstLevel.PixelWidth, FirstLevel.PixelHeight);
            }
        }

        /// <summary>
        /// Equals MaxSize while only the source is held.
        /// </summary>
        public Int32Size MinSize
        {
            get
            {
                return new Int32Size(LastLevel.PixelWidth, LastLevel.PixelHeight);
            }
        }

        public IppMemoryBitmap FirstLevel
        {
            get
            {
                return _levels[0];
            }
        }

        public IppMemoryBitmap LastLevel
        {
            get
            {
                return _levels[_levels.Count - 1];
            }
        }

        public void AddLevel(IppMemoryBitmap source)
        {
            // The expected size comes from the current smallest level, so levels must be added in
            // order. With a 101 by 60 source, the only accepted first addition is 51 by 30.
            var expectedSize = SizeDown(MinSize);
            if (source.PixelWidth != expectedSize.Width || source.PixelHeight != expectedSize.Height)
                throw new ArgumentOutOfRangeException($"Expected image size is {expectedSize}", "source");

            _levels.Add(source);
        }

        public int IndexOfLastLevel
        {
            get
            {
                return _levels.Count - 1;
            }
        }

        public IppMemoryBitmap this[int level]
        {
            get
            {
                return _levels[level];
            }
        }

        public BitmapSource CreateNextLevel(IppiInterpolationType interpolationType = IppiInterpolationType.ippSuper)
        {
            // Returns null once the smallest level can no longer be reduced, which is the signal
            // AutoCreateLevels stops on.
            if (CanDownscale(MinSize))
            {
                var size = SizeDown(MinSize);

                BitmapSource l1 = new ResizedBitmap(LastLevel, size.Width, size.Height, interpolationType);

                // Lanczos kernels have negative lobes and can overshoot the input range, so only
                // that interpolation is wrapped in SaturatedBitmap.
                if (interpolationType == IppiInterpolationType.ippLanczos)
                    l1 = new SaturatedBitmap(l1);

                // The frozen copy becomes LastLevel, so the next call resizes from it.
                var l2 = new IppMemoryBitmap(l1);
                l2.Freeze();

                _levels.Add(l2);

                return l2;
            }

            return null;
        }

        public void AutoCreateLevels(IppiInterpolationType interpolationType = IppiInterpolationType.ippSuper)
        {
            while (CreateNextLevel(interpolationType) != null)
            {
            }
        }

        public IEnumerator<IppMemoryBitmap> GetEnumerator()
        {
            return _levels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _levels.GetEnumerator();
        }

        /// <summary>
        /// After this the list is empty, so FirstLevel, LastLevel, MaxSize and MinSize throw.
        /// </summary>
        public void Dispose()
        {
            _levels.ForEach(l => l.Dispose());
            _levels.Clear();
        }

        public void DisposeAllButFirst()
        {
            // Only levels 1 and up are disposed, but the whole list is cleared, so the first level
            // stays undisposed and is no longer held by the pyramid.
            _levels.Skip(1).ToList().ForEach(l => l.Dispose());
            _levels.Clear();
        }
    }
}
