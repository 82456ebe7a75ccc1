/*
 * Accumulates dirty rectangles in three parallel forms and returns whichever form covers the least
 * total area. Each AddDirtyRect call grows one overall union, appends to a list of every
 * rectangle, and either merges into or appends to a running smart-union list. GetDirtyRects
 * compares the summed areas of the three lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    public class DirtyList
    {
        private readonly DirtyListMethod _method;
        private readonly List<Int32Rect> _allUnion;
        private readonly List<Int32Rect> _smartUnion;
        private readonly List<Int32Rect> _allRects;

        public DirtyList(DirtyListMethod method = DirtyListMethod.SmartUnion)
        {
            _allUnion = new List<Int32Rect>();
            _smartUnion = new List<Int32Rect>();
            _allRects = new List<Int32Rect>();
            _method = method;
        }

        public void AddDirtyRect(Int32Rect dirtyRect)
        {
            // _allUnion holds at most one rectangle, the union of everything added so far.
            if (_allUnion.Count == 0)
            {
                _allUnion.Add(dirtyRect);
            }
            else
            {
                _allUnion[0] = _allUnion[0].Union(dirtyRect);
            }

            _allRects.Add(dirtyRect);

            // The first rectangle seeds the smart list; the merge step below then unions it with
            // itself, which adds zero area, so it stays one entry.
            if (_smartUnion.Count == 0)
            {
                _smartUnion.Add(dirtyRect);
            }

            int area = dirtyRect.Area();
            int lastArea = _smartUnion[^1].Area();
            Int32Rect newUnion = _smartUnion[^1].Union(dirtyRect);
            int newArea = newUnion.Area() - lastArea;
            // A new entry starts only when merging would grow the last rectangle by more than the
            // new rectangle's own area, e.g. last area 100, new area 100, union area 300 gives
            // growth 200 > 100, so it is appended.
            if (newArea > area)
            {
                _smartUnion.Add(dirtyRect);
            }
            else
            {
                _smartUnion[^1] = newUnion;
            }
        }

        public Int32Rect GetDirtyRect()
        {
            // Before any add, Int32Rect.Empty is returned.
            if (_allUnion.Count > 0)
            {
                return _allUnion[0];
            }

            return Int32Rect.Empty;
        }

        public List<Int32Rect> GetDirtyRects()
        {
            int allUnionArea = _allUnion.Sum(r => r.Area());
            int smartUnionArea = _smartUnion.Sum(r => r.Area());
            int allRectsArea = _allRects.Sum(r => r.Area());
            // Comparisons are strict, so ties and the empty case fall through to the smart-union
            // list.
            if (allRectsArea < Math.Min(allUnionArea, smartUnionArea))
            {
                return _allRects;
            }

            if (allUnionArea < Math.Min(smartUnionArea, allRectsArea))
            {
                return _allUnion;
            }

            return _smartUnion;
        }
    }

}
