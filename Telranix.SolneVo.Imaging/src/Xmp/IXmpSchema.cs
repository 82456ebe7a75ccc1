/*
 * Implementers expose their schema's namespace as a read-only string.
 */
namespace Telranix.SolneVo.Imaging.Xmp
{
    public interface IXmpSchema
    {
        string Namespace { get; }
    }
}
