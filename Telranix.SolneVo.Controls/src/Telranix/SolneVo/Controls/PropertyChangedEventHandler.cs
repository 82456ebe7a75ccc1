/*
 * Declares a generic event handler whose arguments are PropertyChangedEventArgs of T.
 */
namespace Telranix.SolneVo.Controls
{
    public delegate void PropertyChangedEventHandler<T>(object sender, PropertyChangedEventArgs<T> e);
}
