namespace Telranix.SolneVo.Imaging.OpenCV
{
    /// <summary>
    /// Pixel connectivity of OpenCV's connectedComponents.
    /// </summary>
    public enum ConnectivityType
    {
        CONN_4C = 4,
        CONN_8C = 8
    }
}
