/*
 * Holds one recent color and its selection flag, and the toolkit generates the Color and
 * IsSelected properties from the fields, each raising change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    [INotifyPropertyChanged]
    public partial class RecentColor : IRecentColor
    {
        [ObservableProperty]
        private Color _color;
        [ObservableProperty]
        private bool _isSelected;
    }
}
