/*
 * Stores what a red-eye correction over a chained source needs: the eye regions, a threshold,
 * median and closing radii, and two flags. All of these are captured once at construction.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class NewRedEyeCorrectedBitmap : ChainedBitmap
    {
        protected NewRedEyeCorrectedBitmap() { }

        public NewRedEyeCorrectedBitmap(BitmapSource source, IEnumerable<RedEyeCorrectionModel> eyes, double threshold, int medianRadius = 0, int closeRadius = 0, bool showRedness = false, bool mode = false) : base(source)
        {
            _mode = mode;

            // ToArray takes a snapshot, so later changes to the caller's collection are not seen
            // here. An empty sequence gives an empty array.
            _eyes = eyes.ToArray();
            // The threshold arrives as a double and is narrowed to float for storage.
            _threshold = (float)threshold;
            _medianRadius = medianRadius;
            _closeRadius = closeRadius;
            _showRedness = showRedness;
        }

        private RedEyeCorrectionModel[] _eyes;
        private int _medianRadius;
        private int _closeRadius;
        private float _threshold;
        private bool _showRedness;
        private bool _mode;
    }
}
