namespace Telranix.SolneVo.Imaging.ContentAware
{
    /// <summary>
    /// A pixel position in a MaskedImage.
    /// </summary>
    internal struct Coordinate
    {
        internal int x;
        internal int y;
    }
}
