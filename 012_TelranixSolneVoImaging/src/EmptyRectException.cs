using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// An error type with no members of its own; its meaning comes from its type.
    /// </summary>
    public class EmptyRectException : SolneVoException
    { }
}
