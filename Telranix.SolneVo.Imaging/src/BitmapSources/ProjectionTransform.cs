namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Kind of a projection, numbered by its parameter count.
    /// </summary>
    public enum ProjectionTransform
    {
        Translation = 2,
        Euclidian = 3,
        Similarity = 4,
        Affinity = 6,
        Homography = 8,
    }
}
