namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Marks a class as an XMP structure (an xmpstruct block of named fields).
    /// </summary>
    public interface IXmpStructure
    {
    }
}
