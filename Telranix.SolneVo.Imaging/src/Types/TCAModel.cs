namespace Telranix.SolneVo.Imaging.Lensfun
{
    /// <summary>
    /// Transversal chromatic aberration models (the "model" attribute of a Lensfun &lt;tca&gt; element).
    /// </summary>
    public enum TCAModel
    {
        None,
        Linear,
        Poly3,
        ACM
    }
}
