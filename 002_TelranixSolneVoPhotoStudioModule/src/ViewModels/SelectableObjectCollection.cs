using System.Collections.ObjectModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
    /// <summary>
    /// Collection of AI controled objects
    /// </summary>
    public sealed class SelectableObjectCollection : ObservableCollection<SelectableObject>
    {
    }
}
