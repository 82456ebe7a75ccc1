namespace Telranix.SolneVo.Imaging.Lensfun
{
    /// <summary>
    /// Lens distortion models (the "model" attribute of a Lensfun &lt;distortion&gt; element).
    /// </summary>
    public enum LfDistortionModel
    {
        None,
        Poly3,
        Poly5,
        PtLens,
        ACM,
        Fov1
    }
}
