namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Marks the metadata summary of an image (ImageProperties); callers use the class itself.
    /// </summary>
    public interface IImageProperties
    {
    }
}
