/*
 * Non-generic selection contract that exposes only whether the selection is exclusive.
 */
namespace Telranix.SolneVo.Core
{
    public interface ISelectionSet
    {
        bool IsExclusive { get; }
    }
}
