/*
 * Records changed rectangles three ways at once: a single running union, a row list where each new
 * rectangle merges into the last entry unless that costs more area than the rectangle itself, and
 * the raw list. GetDirtyRects returns whichever list has the smallest summed area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
	public class DirtyList
	{
		private readonly DirtyListMethod _method;
		private readonly List<Int32Rect> _smartUnionDirtyRects;
		private readonly List<Int32Rect> _rowSmartUnionDirtyRects;
		private readonly List<Int32Rect> _noUnionDirtyRects;

		public DirtyList(DirtyListMethod method = DirtyListMethod.SmartUnion)
		{
			_smartUnionDirtyRects = new List<Int32Rect>();
			_rowSmartUnionDirtyRects = new List<Int32Rect>();
			_noUnionDirtyRects = new List<Int32Rect>();
			_method = method;
		}

		public void AddDirtyRect(Int32Rect dirtyRect)
		{
			if (_smartUnionDirtyRects.Count == 0)
				_smartUnionDirtyRects.Add(dirtyRect);
			else
				_smartUnionDirtyRects[0] = _smartUnionDirtyRects[0].Union(dirtyRect);
			_noUnionDirtyRects.Add(dirtyRect);

			// algo row
			if (_rowSmartUnionDirtyRects.Count == 0)
				_rowSmartUnionDirtyRects.Add(dirtyRect);

			var currentDirtyRectArea = dirtyRect.Area();
			var rowDirtyRectUnionArea = _rowSmartUnionDirtyRects[^1].Area();
			var rowUnion = _rowSmartUnionDirtyRects[^1].Union(dirtyRect);
			// Starts a new entry when the union grows by more than the rectangle's own area, e.g.
			// growth 500 for a rectangle of area 100.
			if (rowUnion.Area() - rowDirtyRectUnionArea > currentDirtyRectArea)
				_rowSmartUnionDirtyRects.Add(dirtyRect);
			else
				_rowSmartUnionDirtyRects[^1] = rowUnion;
		}

		public Int32Rect GetDirtyRect()
		{
			return _smartUnionDirtyRects.Count > 0 ? _smartUnionDirtyRects[0] : Int32Rect.Empty;
		}

		public List<Int32Rect> GetDirtyRects()
		{
			var smartUnionAreaSize = _smartUnionDirtyRects.Sum(r => r.Area());
			var rowSmartUnionAreaSize = _rowSmartUnionDirtyRects.Sum(r => r.Area());
			var noUnionSize = _noUnionDirtyRects.Sum(r => r.Area());

			// Comparisons are strict, so ties fall through to the row list, and with nothing added
			// all three sums are zero and the empty row list is returned.
			if (noUnionSize < Math.Min(smartUnionAreaSize, rowSmartUnionAreaSize))
				return _noUnionDirtyRects;

			if (smartUnionAreaSize < Math.Min(rowSmartUnionAreaSize, noUnionSize))
				return _smartUnionDirtyRects;

			return _rowSmartUnionDirtyRects;
		}
	}
}
