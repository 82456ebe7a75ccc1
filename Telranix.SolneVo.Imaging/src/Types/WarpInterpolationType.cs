namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Interpolation used by the warp (affine, perspective, rotate) bitmaps.
    /// </summary>
    public enum WarpInterpolationType
    {
        Nearest,
        Linear,
        Cubic,
        Cubic_BSpline,
        Cubic_CatmullRom,
        Cubic_B05C03,
        NearestNeighbor = Nearest,
        NearestNeighboor = Nearest,
        Bilinear = Linear
    }
}
