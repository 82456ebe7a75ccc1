namespace Telranix.SolneVo.Core.Enums
{
    /// <summary>
    /// InProgress marks an item whose work is not yet done.
    /// </summary>
    public enum DataItemState
    {
        Normal,
        InProgress,
        /// <summary>
        /// Resting states under the names the modules use; equal to Normal, so a new item starts
        /// in them.
        /// </summary>
        Default = Normal,
        Idle = Normal,
        /// <summary>
        /// Work the modules track on their own items (loading a preview, processing, cutting out)
        /// and the finished or currently picked item.
        /// </summary>
        Loading = 2,
        Processing,
        Cutting,
        Completed,
        Current
    }
}
