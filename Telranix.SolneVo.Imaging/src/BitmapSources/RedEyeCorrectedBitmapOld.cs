/*
 * Stores red-eye correction settings for a chained bitmap: the eye regions, the median and close
 * radii, and a flag for showing redness. All of them are set in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RedEyeCorrectedBitmapOld : ChainedBitmap
    {
        #region Protected methods

        #endregion

        #region Protected attributes

        RedEyeCorrectionModel[] _eyes;
        int _medianRadius;
        int _closeRadius;
        bool _showRedness;        

        #endregion

        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        protected RedEyeCorrectedBitmapOld()
        {}

        public RedEyeCorrectedBitmapOld(BitmapSource source, IEnumerable<RedEyeCorrectionModel> eyes, int medianRadius = 0, int closeRadius = 0, bool showRedness = false)
            : base(source)
        {
            // ToArray takes a snapshot of the eye sequence, so later changes to it are not seen.
            _eyes = eyes.ToArray();
            _medianRadius = medianRadius;
            _closeRadius = closeRadius;
            
            _showRedness = showRedness;            
        }
    }
}
