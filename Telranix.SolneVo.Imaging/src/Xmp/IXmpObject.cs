namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Represents an XMP-serializable object.
    /// </summary>
    public interface IXmpObject
    {
        /// <summary>
        /// Gets the value to serialize.
        /// </summary>
        /// <returns></returns>
        object GetValue();
    }
}
