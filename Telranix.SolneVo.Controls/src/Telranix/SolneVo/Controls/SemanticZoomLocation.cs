/*
 * Pairs an item with a Rect of bounds as two plain read-write properties with no validation. Item
 * starts null and Bounds starts as an all-zero Rect.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public sealed class SemanticZoomLocation
    {
        private object _item;
        private Rect _bounds;

        public object Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        public Rect Bounds
        {
            get
            {
                return _bounds;
            }
            set
            {
                _bounds = value;
            }
        }
    }
}
