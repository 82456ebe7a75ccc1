namespace Telranix.SolneVo.Core.Enums
{
    /// <summary>
    /// InProgress marks an item whose work is not yet done.
    /// </summary>
    public enum DataItemState
    {
        Normal,
        InProgress
    }
}
