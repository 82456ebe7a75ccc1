using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
    /// <summary>
    /// Collection of AI controled objects
    /// </summary>
    public sealed class SelectableObjectCollection : ObservableCollection<SelectableObject>
    {
        /// <summary>
        /// Appends the objects in order, raising one change per object.
        /// </summary>
        public void AddRange(IEnumerable<SelectableObject> objects)
        {
            foreach (var o in objects)
            {
                Add(o);
            }
        }
    }
}
