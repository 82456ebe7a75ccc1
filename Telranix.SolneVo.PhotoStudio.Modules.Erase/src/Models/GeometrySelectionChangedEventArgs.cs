/*
 * Carries the geometry before and after a selection change to event handlers; both are fixed at
 * construction and only readable afterwards.
 */
using System;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public class GeometrySelectionChangedEventArgs : EventArgs
    {
        public GeometrySelectionChangedEventArgs(Geometry oldGeometry, Geometry newGeometry)
        {
            OldGeometry = oldGeometry;
            NewGeometry = newGeometry;
        }

        public Geometry OldGeometry { get; private set; }

        public Geometry NewGeometry { get; private set; }
    }
}
