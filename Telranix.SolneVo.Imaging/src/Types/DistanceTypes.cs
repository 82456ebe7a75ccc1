/*
 * Distance type codes passed to OpenCV; three mixed-case names alias the upper-case ones.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Distance types of OpenCV's distanceTransform (cv::DistanceTypes).
    /// </summary>
    public enum DistanceTypes
    {
        DIST_USER = -1,
        DIST_L1 = 1,
        DIST_L2 = 2,
        DIST_C = 3,
        DIST_L12 = 4,
        DIST_FAIR = 5,
        DIST_WELSCH = 6,
        DIST_HUBER = 7,
        /// <summary>
        /// Same numbers, so either spelling converts to the same value.
        /// </summary>
        Dist_L1 = DIST_L1,
        Dist_L2 = DIST_L2,
        Dist_C = DIST_C
    }
}
