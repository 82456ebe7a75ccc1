/*
 * Lays out image tiles at absolute positions taken from attached Left/Top values, creates
 * containers only for the item indices it is told are visible, and serves as the scroll target of
 * a ScrollViewer. SetVisibleItems records which indices should exist, then MeasureOverride removes
 * containers that are no longer listed, generates the missing ones, and sizes the scroll extent
 * from the tiles' DestinationRect values. Scrolling works only once a ScrollOwner is assigned.
 * Offset requests are stored first; measure and arrange then clamp them against extent and
 * viewport and shift every child by the clamped offset. The scroll state is created lazily, and
 * most scrolling members report zero or false until it exists.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls
{
	public class MultiScaleImageCanvas : VirtualizingPanel, IScrollInfo
	{
		/// <summary>
		/// Holds all scrolling data in one place, so a canvas that never scrolls carries only a
		/// null reference.
		/// </summary>
		private class ScrollState
		{
			internal ScrollViewer Owner;

			internal bool CanScrollHorizontally;

			internal bool CanScrollVertically;

			/// <summary>
			/// Requested offset as last set by SetHorizontalOffset or SetVerticalOffset, not yet
			/// clamped to the extent.
			/// </summary>
			internal Vector Offset;

			/// <summary>
			/// Offset after CoerceOffsets clamps it. This is what HorizontalOffset and
			/// VerticalOffset report and what ArrangeOverride shifts children by.
			/// </summary>
			internal Vector PreviousOffset;

			internal Size ViewportSize;

			internal Size ExtentSize;
		}

		public static readonly DependencyProperty CanContentScrollProperty;

		private ScrollState _scrollState;

		public static readonly DependencyProperty LeftProperty;

		public static readonly DependencyProperty TopProperty;

		/// <summary>
		/// Item indices that should have containers. It is replaced only through SetVisibleItems
		/// and read by MeasureOverride.
		/// </summary>
		private List<int> _visibleItems;

		/// <summary>
		/// Item indices that currently have generated containers. MeasureOverride reconciles it
		/// with the visible list.
		/// </summary>
		private List<int> _realizedItems;

		public bool CanContentScroll
		{
			get
			{
				return (bool)GetValue(CanContentScrollProperty);
			}
			set
			{
				SetValue(CanContentScrollProperty, value);
			}
		}

		public bool CanHorizontallyScroll
		{
			get
			{
				if (_scrollState == null)
				{
					return false;
				}
				return EnsureScrollState().CanScrollHorizontally;
			}
			set
			{
				// Changes are ignored until a ScrollOwner is set, so this flag only takes effect
				// while scrolling.
				if (IsScrolling() && EnsureScrollState().CanScrollHorizontally != value)
				{
					_scrollState.CanScrollHorizontally = value;
					InvalidateMeasure();
				}
			}
		}

		public bool CanVerticallyScroll
		{
			get
			{
				if (_scrollState == null)
				{
					return false;
				}
				return EnsureScrollState().CanScrollVertically;
			}
			set
			{
				if (IsScrolling() && EnsureScrollState().CanScrollVertically != value)
				{
					_scrollState.CanScrollVertically = value;
					InvalidateMeasure();
				}
			}
		}

		public double ExtentWidth
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				return EnsureScrollState().ExtentSize.Width;
			}
		}

		public double ExtentHeight
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				return EnsureScrollState().ExtentSize.Height;
			}
		}

		public double ViewportWidth
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				return EnsureScrollState().ViewportSize.Width;
			}
		}

		public double ViewportHeight
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				return EnsureScrollState().ViewportSize.Height;
			}
		}

		public double HorizontalOffset
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				// Reports the clamped offset rather than the requested one. A request past the end
				// therefore reads back as the largest reachable offset after the next measure.
				return EnsureScrollState().PreviousOffset.X;
			}
		}

		public double VerticalOffset
		{
			get
			{
				if (_scrollState == null)
				{
					return 0.0;
				}
				return EnsureScrollState().PreviousOffset.Y;
			}
		}

		public ScrollViewer ScrollOwner
		{
			get
			{
				if (_scrollState == null)
				{
					return null;
				}
				return EnsureScrollState().Owner;
			}
			set
			{
				// Assigning an owner is what creates the scroll state and turns IsScrolling on.
				if (_scrollState == null)
				{
					EnsureScrollState();
				}
				if (value != _scrollState.Owner)
				{
					_scrollState.Owner = value;
				}
			}
		}

		public static double GetLeft(UIElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(LeftProperty);
		}

		public static void SetLeft(UIElement element, double length)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(LeftProperty, length);
		}

		public static double GetTop(UIElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(TopProperty);
		}

		public static void SetTop(UIElement element, double length)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(TopProperty, length);
		}

		/// <summary>
		/// A tile moving only needs a new arrange of its parent canvas, because Left and Top change
		/// placement, not desired size.
		/// </summary>
		private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIElement uIElement = d as UIElement;
			if (uIElement != null)
			{
				(VisualTreeHelper.GetParent(uIElement) as MultiScaleImageCanvas)?.InvalidateArrange();
			}
		}

		private bool IsScrolling()
		{
			return _scrollState?.Owner != null;
		}

		internal static bool IsFiniteLength(object value)
		{
			double length = (double)value;
			return !double.IsInfinity(length) && !double.IsNaN(length);
		}

		static MultiScaleImageCanvas()
		{
			CanContentScrollProperty = ScrollViewer.CanContentScrollProperty.AddOwner(typeof(MultiScaleImageCanvas), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCanContentScrollChanged)));
			// IsFiniteLength rejects infinity and NaN, so Left and Top always hold usable
			// coordinates.
			LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(MultiScaleImageCanvas), new FrameworkPropertyMetadata(0.0, OnPositionChanged), IsFiniteLength);
			TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(MultiScaleImageCanvas), new FrameworkPropertyMetadata(0.0, OnPositionChanged), IsFiniteLength);
		}

		public MultiScaleImageCanvas()
		{
			_visibleItems = new List<int>();
			_realizedItems = new List<int>();
		}

		public void LineUp()
		{
			if (IsScrolling())
			{
				// A line step is 16 units, and a wheel step below is 48. Page steps use the
				// current viewport size.
				SetVerticalOffset(VerticalOffset - 16.0);
			}
		}

		public void LineDown()
		{
			if (IsScrolling())
			{
				SetVerticalOffset(VerticalOffset + 16.0);
			}
		}

		public void LineLeft()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset - 16.0);
			}
		}

		public void LineRight()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset + 16.0);
			}
		}

		public void PageUp()
		{
			if (IsScrolling())
			{
				SetVerticalOffset(VerticalOffset - ViewportHeight);
			}
		}

		public void PageDown()
		{
			if (IsScrolling())
			{
				SetVerticalOffset(VerticalOffset + ViewportHeight);
			}
		}

		public void PageLeft()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset - ViewportWidth);
			}
		}

		public void PageRight()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset + ViewportWidth);
			}
		}

		public void MouseWheelUp()
		{
			if (IsScrolling())
			{
				SetVerticalOffset(VerticalOffset - 48.0);
			}
		}

		public void MouseWheelDown()
		{
			if (IsScrolling())
			{
				SetVerticalOffset(VerticalOffset + 48.0);
			}
		}

		public void MouseWheelLeft()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset - 48.0);
			}
		}

		public void MouseWheelRight()
		{
			if (IsScrolling())
			{
				SetHorizontalOffset(HorizontalOffset + 48.0);
			}
		}

		/// <summary>
		/// Stores the request only and schedules a measure. Clamping to the extent happens later in
		/// CoerceOffsets, and values closer than IsClose tolerance cause no new layout pass.
		/// </summary>
		public void SetHorizontalOffset(double offset)
		{
			if (IsScrolling())
			{
				double validOffset = ValidateOffset(offset, "HorizontalOffset");
				if (!EnsureScrollState().Offset.X.IsClose(validOffset))
				{
					_scrollState.Offset.X = validOffset;
					InvalidateMeasure();
				}
			}
		}

		public void SetVerticalOffset(double offset)
		{
			if (IsScrolling())
			{
				double validOffset = ValidateOffset(offset, "VerticalOffset");
				if (!EnsureScrollState().Offset.Y.IsClose(validOffset))
				{
					_scrollState.Offset.Y = validOffset;
					InvalidateMeasure();
				}
			}
		}

		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			return MakeVisibleRect(visual, rectangle, true);
		}

		/// <summary>
		/// Treats both lists as sets, so the same indices in a different order count as no change
		/// and trigger no measure unless forceInvalidate is set.
		/// </summary>
		public void SetVisibleItems(List<int> visibleItems, bool forceInvalidate = false)
		{
			List<int> addedItems = new List<int>();
			List<int> removedItems = new List<int>();
			foreach (int visibleItem in visibleItems)
			{
				if (!_visibleItems.Contains(visibleItem))
				{
					addedItems.Add(visibleItem);
				}
			}
			foreach (int item in _visibleItems)
			{
				if (!visibleItems.Contains(item))
				{
					removedItems.Add(item);
				}
			}
			if (addedItems.Count > 0 || removedItems.Count > 0)
			{
				// The caller's list object itself becomes the visible list, not a copy of it.
				_visibleItems = visibleItems;
				InvalidateMeasure();
			}
			else if (forceInvalidate)
			{
				InvalidateMeasure();
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			Size result = default(Size);
			// Children are measured with unlimited space, so each tile reports its own natural
			// size regardless of the panel.
			Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
			_ = ItemsControl.GetItemsOwner(this).ItemContainerGenerator.Items.Count;
			Rect bounds;
			System.Collections.IList items = ItemsControl.GetItemsOwner(this).ItemContainerGenerator.Items;
			// Only the bounds output is used here. Bounds starts as a zero-size rect at the
			// origin, so the extent always reaches back to (0,0). For example, tiles at
			// (100,100,50,50) and (200,0,100,100) give an extent of 300 by 150.
			GetVisibleTileIndices(items, items.Count, Rect.Empty, out bounds);
			List<int> visibleItems = _visibleItems;
			List<int> realizedItems = _realizedItems;
			int index = realizedItems.Count;
			// Walks backwards so RemoveAt does not shift the indices still to be visited.
			while (index-- > 0)
			{
				if (!visibleItems.Contains(realizedItems[index]))
				{
					VirtualizeItem(realizedItems[index]);
					realizedItems.RemoveAt(index);
				}
			}
			foreach (int item in visibleItems)
			{
				if (!realizedItems.Contains(item))
				{
					RealizeItem(item);
					realizedItems.Add(item);
				}
			}
			foreach (UIElement internalChild in base.InternalChildren)
			{
				internalChild?.Measure(availableSize);
			}
			// Without a scroll owner the panel asks for no space at all. With one, it asks for the
			// tile bounds, limited to the constraint.
			if (IsScrolling())
			{
				result = bounds.Size;
				VerifyScrollData(constraint, result);
				result.Width = Math.Min(constraint.Width, result.Width);
				result.Height = Math.Min(constraint.Height, result.Height);
			}
			return result;
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			if (IsScrolling())
			{
				// Re-runs the viewport check with the final arrange size, which can differ from
				// the measure constraint, so the clamped offset matches the real viewport.
				VerifyScrollData(arrangeSize, _scrollState.ExtentSize);
			}
			Vector offset = IsScrolling() ? _scrollState.PreviousOffset : default(Vector);
			foreach (UIElement internalChild in base.InternalChildren)
			{
				if (internalChild != null)
				{
					double left = GetLeft(internalChild);
					double top = GetTop(internalChild);
					// Left and Top are in extent coordinates. Subtracting the clamped offset
					// moves each tile into panel coordinates.
					internalChild.Arrange(new Rect(new Point(left - offset.X, top - offset.Y), internalChild.DesiredSize));
				}
			}
			return arrangeSize;
		}

		protected UIElement RealizeItem(int itemIndex)
		{
			// Reading InternalChildren first makes the panel connect its item generator, so
			// base.ItemContainerGenerator is usable below.
			_ = base.InternalChildren;
			IItemContainerGenerator itemContainerGenerator = base.ItemContainerGenerator;
			GeneratorPosition position = itemContainerGenerator.GeneratorPositionFromIndex(itemIndex);
			using (itemContainerGenerator.StartAt(position, GeneratorDirection.Forward, allowStartAtRealizedItem: true))
			{
				bool isNewlyRealized = false;
				UIElement uIElement = itemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;
				// A nonzero Offset means the item had no container yet. The new child belongs
				// right after the realized item at position.Index, so it is inserted at Index + 1
				// to keep children in generator order.
				if (position.Offset != 0 && uIElement != null && isNewlyRealized)
				{
					InsertInternalChild(position.Index + 1, uIElement);
					itemContainerGenerator.PrepareItemContainer(uIElement);
				}
				return uIElement;
			}
		}

		protected void VirtualizeItem(int itemIndex)
		{
			_ = base.InternalChildren;
			IItemContainerGenerator itemContainerGenerator = base.ItemContainerGenerator;
			if (itemContainerGenerator != null)
			{
				GeneratorPosition position = itemContainerGenerator.GeneratorPositionFromIndex(itemIndex);
				// Offset 0 means the index maps to a realized container at position.Index. The
				// generator entry and the visual child share that index and are removed together.
				if (position.Offset == 0)
				{
					itemContainerGenerator.Remove(position, 1);
					RemoveInternalChildRange(position.Index, 1);
				}
			}
		}

		/// <summary>
		/// Collects the indices of tiles whose DestinationRect intersects the viewport, and also
		/// returns the union of every tile's DestinationRect in bounds. Items that are not
		/// MultiScaleImageTile are skipped for both.
		/// </summary>
		private List<int> GetVisibleTileIndices(System.Collections.IList items, int count, Rect viewport, out Rect bounds)
		{
			List<int> indices = new List<int>();
			bounds = default(Rect);
			for (int i = 0; i < count; i++)
			{
				if (items[i] is MultiScaleImageTile multiScaleImageTile)
				{
					if (multiScaleImageTile.DestinationRect.IntersectsWith(viewport))
					{
						indices.Add(i);
					}
					bounds.Union(multiScaleImageTile.DestinationRect);
				}
			}
			return indices;
		}

		protected override Geometry GetLayoutClip(Size layoutSlotSize)
		{
			// Clips drawing to the panel's own size, so tiles positioned outside the viewport do
			// not paint over neighbouring elements.
			return new RectangleGeometry(new Rect(base.RenderSize));
		}

		internal Rect MakeVisibleRect(Visual visual, Rect rectangle, bool includeEmpty)
		{
			if (rectangle.IsEmpty || visual == null || visual == this || !IsAncestorOf(visual))
			{
				return Rect.Empty;
			}
			// Moves the rectangle into panel coordinates. Adding the current offset below turns it
			// into extent coordinates, which is the space the offsets live in.
			rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);
			if (!IsScrolling() || (!includeEmpty && rectangle.IsEmpty))
			{
				return rectangle;
			}
			Rect viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
			rectangle.X += viewport.X;
			rectangle.Y += viewport.Y;
			// New offsets are computed per axis, then the rectangle is cut to the moved viewport
			// and shifted back into panel coordinates to give the part that ends up visible.
			double x = ComputeAxisOffset(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right);
			double y = ComputeAxisOffset(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom);
			SetHorizontalOffset(x);
			SetVerticalOffset(y);
			viewport.X = x;
			viewport.Y = y;
			rectangle.Intersect(viewport);
			// With includeEmpty false an empty intersection is returned unshifted. Otherwise the
			// result is made relative to the new viewport origin.
			if (includeEmpty)
			{
				rectangle.X -= viewport.X;
				rectangle.Y -= viewport.Y;
			}
			else if (!rectangle.IsEmpty)
			{
				rectangle.X -= viewport.X;
				rectangle.Y -= viewport.Y;
			}
			return rectangle;
		}

		internal static double ComputeAxisOffset(double viewportStart, double viewportEnd, double childStart, double childEnd)
		{
			bool alignToStart = false;
			bool alignToEnd = false;
			return ComputeAxisOffsetWithFlags(viewportStart, viewportEnd, childStart, childEnd, ref alignToStart, ref alignToEnd);
		}

		internal static double ComputeAxisOffsetWithFlags(double viewportStart, double viewportEnd, double childStart, double childEnd, ref bool alignToStart, ref bool alignToEnd)
		{
			// A child that starts before the viewport is scrolled to its start when it fits. For
			// example, viewport 0..100 and child -50..20 return -50, which ValidateOffset later
			// raises to 0.
			bool beforeViewport = childStart.LessThan(viewportStart) && childEnd.LessThan(viewportEnd);
			// A child that fits but runs past the end is aligned to its end. For example, viewport
			// 0..100 and child 150..180 return 180 - 100 = 80.
			bool afterViewport = childEnd.GreaterThan(viewportEnd) && childStart.GreaterThan(viewportStart);
			bool largerThanViewport = childEnd - childStart > viewportEnd - viewportStart;
			if ((beforeViewport && !largerThanViewport) || (afterViewport && largerThanViewport) || alignToStart)
			{
				alignToStart = true;
				return childStart;
			}
			if (beforeViewport || afterViewport || alignToEnd)
			{
				alignToEnd = true;
				return childEnd - (viewportEnd - viewportStart);
			}
			// A child already inside the viewport, or one that covers it on both sides, leaves the
			// offset unchanged.
			return viewportStart;
		}

		internal static double ValidateOffset(double offset, string parameterName)
		{
			// NaN is rejected. Negative values become 0, while the upper limit is left to
			// CoerceOffsets because the extent may not be known yet.
			if (double.IsNaN(offset))
			{
				throw new ArgumentOutOfRangeException(parameterName);
			}
			return Math.Max(0.0, offset);
		}

		private ScrollState EnsureScrollState()
		{
			if (_scrollState == null)
			{
				_scrollState = new ScrollState();
			}
			return _scrollState;
		}

		private void VerifyScrollData(Size viewport, Size extent)
		{
			bool isValid = true;
			// An unbounded viewport is treated as exactly the extent size, which makes the largest
			// offset 0 on that axis.
			if (double.IsInfinity(viewport.Width))
			{
				viewport.Width = extent.Width;
			}
			if (double.IsInfinity(viewport.Height))
			{
				viewport.Height = extent.Height;
			}
			// Non-short-circuit & ensures CoerceOffsets always runs and updates PreviousOffset,
			// even when sizes already differ.
			bool isUnchanged = isValid & viewport.IsClose(_scrollState.ViewportSize) & extent.IsClose(_scrollState.ExtentSize);
			_scrollState.ViewportSize = viewport;
			_scrollState.ExtentSize = extent;
			if (!(isUnchanged & CoerceOffsets()))
			{
				// The owner is told to refresh its scrollbars whenever viewport, extent or clamped
				// offset changed.
				ScrollOwner.InvalidateScrollInfo();
			}
		}

		internal static double ClampOffset(double offset, double extent, double viewport)
		{
			// Limits the offset to extent minus viewport, then to 0. For example, offset 500 with
			// extent 800 and viewport 400 gives 400. When the extent is smaller than the viewport
			// the limit is negative, so the result is 0.
			if (offset > extent - viewport)
			{
				offset = extent - viewport;
			}
			if (offset < 0.0)
			{
				offset = 0.0;
			}
			return offset;
		}

		private bool CoerceOffsets()
		{
			Vector clampedOffset = new Vector(ClampOffset(_scrollState.Offset.X, _scrollState.ExtentSize.Width, _scrollState.ViewportSize.Width), ClampOffset(_scrollState.Offset.Y, _scrollState.ExtentSize.Height, _scrollState.ViewportSize.Height));
			// Returns true when the clamped offset equals the previous one within IsClose
			// tolerance, which lets VerifyScrollData skip notifying the owner.
			bool isUnchanged = _scrollState.PreviousOffset.IsClose(clampedOffset);
			_scrollState.PreviousOffset = clampedOffset;
			return isUnchanged;
		}

		private static void OnCanContentScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			_ = (MultiScaleImageCanvas)d;
		}
	}
}
