namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Background a chroma-key selection is shown on.
    /// </summary>
    public enum SelectionView
    {
        OnBlack,
        OnWhite
    }
}
