/*
 * Holds the settings for a debug form of red-eye correction on a chained bitmap: the eye regions,
 * median and close radii, the algorithm choice, several thresholds and a flag for showing redness.
 * The constructor stores the eye sequence as an array and narrows each double threshold to float.
 * CopyCore copies every setting from another instance, so Clone and CloneCurrentValue return typed
 * copies with the same parameters. ComputeRedness scores a pixel by how far red exceeds green and
 * blue, relative to red, and clamps the score at zero from below.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RedEyeCorrectedBitmapDebug : ChainedBitmap
    {
        #region Protected methods

        #endregion

        #region Protected attributes

        /// <summary>
        /// Array taken in the constructor; copies made through CopyCore share this same array
        /// object rather than getting their own.
        /// </summary>
        RedEyeCorrectionModel[] _eyes;

        // For medianBlur parameters on camera bitmaps : 0.5 % of the SMALLER image size is recommended
        // For example, we have a image of 4000x3000, then 0.5% of the lower size is 15. So kernelsize = 15x2 +1 = 31
        int _medianRadius;
        int _closeRadius;

        // for green red
        RedEyeAlgo _algo;
        float _threshold;

        // red only parameter
        bool _showRedness;


        float mRB;
        float mBG;
        float erg_threshold;

        #endregion

        /// <summary>
        /// Leaves every field at its default until CopyCore copies values from another instance.
        /// </summary>
        protected RedEyeCorrectedBitmapDebug()
        {}

        public RedEyeCorrectedBitmapDebug(BitmapSource source,
            IEnumerable<RedEyeCorrectionModel> eyes,
            int medianRadius = 0,
            int closeRadius = 0,
            double threshold = 0,
            RedEyeAlgo algo = RedEyeAlgo.Redness,
            bool showRedness = false,
            double r_b_thresh = 0.09803921729326248,
            double b_g_thresh = 0.09803921729326248,
            double red_thresh = 0)
            : base(source)
        {            
            _threshold = (float)threshold;
            // ToArray enumerates eyes once, so later changes to the caller's sequence are not seen
            // here; a null sequence throws.
            _eyes = eyes.ToArray();
            _medianRadius = medianRadius;
            _closeRadius = closeRadius;
            _algo = algo;

            _showRedness = showRedness;

            // These three thresholds arrive as double and are stored as float.
            mRB = (float)r_b_thresh;
            mBG = (float)b_g_thresh;
            erg_threshold = (float)red_thresh;
            
        }
      
        float ComputeRedness(float G, float B, float R)
        {
            float redness = 0;

            if (B > G)
            {
                // With R=200, G=50 and B=30 this gives (800 - 80 - 50 - 30) / 200 = 3.2.
                redness = (4 * R - (B + G) - G - B) / R;
            }
            else
            {
                redness = (4 * R - (B + G) - B - G) / R;
            }
            
            // avoid OUT OF THE RANGE values.
            if (redness < 0)
                return 0;

            return redness;
        }

        /// <summary>
        /// Hides the base Clone so callers get the typed copy without casting.
        /// </summary>
        new public RedEyeCorrectedBitmapDebug Clone()
        {
            return (RedEyeCorrectedBitmapDebug)base.Clone();
        }

        new public RedEyeCorrectedBitmapDebug CloneCurrentValue()
        {
            return (RedEyeCorrectedBitmapDebug)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            // The base state is copied first; the cast below throws InvalidCastException if
            // sourceBitmap is not this class.
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            RedEyeCorrectedBitmapDebug newCrope = (RedEyeCorrectedBitmapDebug)sourceBitmap;
            _eyes = newCrope._eyes;
            _medianRadius = newCrope._medianRadius;
            _closeRadius = newCrope._closeRadius;
            _algo = newCrope._algo;
            _threshold = newCrope._threshold;
            _showRedness = newCrope._showRedness;
            mRB = newCrope.mRB;
            mBG = newCrope.mBG;
            erg_threshold = newCrope.erg_threshold;
        }
    }
}
