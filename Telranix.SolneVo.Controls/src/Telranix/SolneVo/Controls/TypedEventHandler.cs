namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// An event handler with a typed sender.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
