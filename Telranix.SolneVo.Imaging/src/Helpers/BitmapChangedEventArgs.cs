/*
 * Holds the changed rectangles and their combined bounds for a bitmap change notification; both
 * are set once by the internal constructor and read-only afterwards.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Helpers
{
    using System.Collections.Generic;
    using System.Windows;

    public class BitmapChangedEventArgs : RoutedEventArgs
    {
        public Int32Rect CombinedDirtyRect { get; private set; }

        public IList<Int32Rect> DirtyRects { get; private set; }

        internal BitmapChangedEventArgs(IList<Int32Rect> dirtyRects, Int32Rect combinedDirtyRect)
        {
            this.DirtyRects = dirtyRects;
            this.CombinedDirtyRect = combinedDirtyRect;
        }
    }
}
