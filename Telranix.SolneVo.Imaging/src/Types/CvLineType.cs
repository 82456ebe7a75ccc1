namespace Telranix.SolneVo.Imaging.OpenCV
{
    /// <summary>
    /// Line types of OpenCV's drawing functions (cv::LineTypes).
    /// </summary>
    public enum CvLineType
    {
        FILLED = -1,
        LINE_4 = 4,
        LINE_8 = 8,
        LINE_AA = 16
    }
}
