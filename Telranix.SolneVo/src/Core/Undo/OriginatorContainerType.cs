/*
 * Kinds of originator container; Normal is 0, the default.
 */
namespace Telranix.SolneVo.Core.Undo
{
    public enum OriginatorContainerType
    {
        Normal,
        PurelyCrossUndoLink
    }
}
