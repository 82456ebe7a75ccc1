/*
 * Counts nested Lock and Unlock calls and collects the dirty rectangles added between them. When
 * the count drops back to zero and at least one rectangle was recorded, Changed is raised once
 * with the list and their union, and then both are reset. Each Unlock must pair with an earlier
 * Lock, because only the transition to zero flushes the collected rectangles.
 */
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Helpers
{
    public class BitmapLockHelper
    {
        private List<Int32Rect> dirtyRects;
        private Int32Rect combinedDirtyRect;
        private uint lockCount;

        public event BitmapChangedEventHandler Changed;

        public BitmapLockHelper()
        {
            dirtyRects = new List<Int32Rect>();
            combinedDirtyRect = Int32Rect.Empty;
        }

        public void Lock()
        {
            lockCount++;
        }

        public void Unlock()
        {
            lockCount--;
            if (lockCount == 0)
            {
                if (dirtyRects.Count > 0)
                {
                    if (Changed != null)
                    {
                        // The handler receives this helper's own list, not a copy, and that list
                        // is cleared as soon as the handlers return. A handler that needs the
                        // rectangles later must copy them first. The sender is always null.
                        Changed(null, new BitmapChangedEventArgs(dirtyRects, combinedDirtyRect));
                    }
                    dirtyRects.Clear();
                    combinedDirtyRect = Int32Rect.Empty;
                }
            }
        }

        public void AddDirtyRect(Int32Rect dirtyRect)
        {
            dirtyRects.Add(dirtyRect);
            // The first rectangle becomes the union as it is. Each later rectangle widens the
            // union through Union.
            if (dirtyRects.Count == 1)
            {
                combinedDirtyRect = dirtyRect;
            }
            else
            {
                combinedDirtyRect = combinedDirtyRect.Union(dirtyRect);
            }
        }

        public IList<Int32Rect> DirtyRects
        {
            get { return this.dirtyRects; }
        }

        public Int32Rect CombinedDirtyRect
        {
            get { return this.combinedDirtyRect; }
        }
    }
}
