/*
 * Contract for an item that exposes integer width and height and raises property-change
 * notifications.
 */
using System.ComponentModel;
namespace Telranix.SolneVo.Core.Definitions
{
    public interface IJustifiedItem : INotifyPropertyChanged
    {
        int Width { get; }
        int Height { get; }
    }
}
