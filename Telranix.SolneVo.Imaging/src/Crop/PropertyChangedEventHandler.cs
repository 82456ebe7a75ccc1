namespace Telranix.SolneVo.Imaging.Crop
{
    /// <summary>
    /// Handler of a change that carries the old and new value.
    /// </summary>
    public delegate void PropertyChangedEventHandler<T>(object sender, PropertyChangedEventArgs<T> e);
}
