/*
 * LensGroup pairs a name with a lens list that is created empty on first access under a
 * per-instance lock. LensModel adds no members to NotificationObject.
 */
using Telranix.SolneVo.Core.Mvvm;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    public class LensModel : NotificationObject
    {
    }
    public class LensGroup
    {
        object _lock = new object();
        List<LensModel> _Lenses;
        /// <summary>
        /// Each read enters the lock, and the first read creates the list.
        /// </summary>
        public List<LensModel> Lenses { get { Load(); return _Lenses; } }

        void Load()
        {
            // The lock belongs to each group, so separate groups never block one another.
            lock (_lock)
            {
                if (_Lenses != null)
                {
                    return;
                }

                _Lenses = new List<LensModel>();

            }
        }

        public LensGroup(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string[] CompatibleNames
        {
            get;
        }
    }
}
