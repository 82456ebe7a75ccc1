namespace Telranix.SolneVo.Imaging.Lensfun
{
    /// <summary>
    /// Vignetting models (the "model" attribute of a Lensfun &lt;vignetting&gt; element).
    /// </summary>
    public enum VignettingModel
    {
        None,
        PA,
        ACM
    }
}
