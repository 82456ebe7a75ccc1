namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// How exposure fusion weighs how well exposed a pixel is: around a fixed mid value with
    /// WellExposednessSigma, or around the mean grey of all sources with WellExposednessBeta.
    /// </summary>
    public enum WellExposednessMethod
    {
        Sigma,
        WithBeta,
    }
}
