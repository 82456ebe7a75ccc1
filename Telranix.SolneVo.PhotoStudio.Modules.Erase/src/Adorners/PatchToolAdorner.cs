/*
 * Draws the patch tool's overlay from the behavior's drag state and the view model's selection.
 * While a drag is active, it previews pixels shifted by the drag offset, clipped to either the
 * selection shape or its shifted copy, and outlines the shapes involved. With no drag, it outlines
 * the marquee being dragged and the current selection. The constructor subscribes to selection
 * changes so each change repaints, and DisposeManagedResources removes that handler. Nothing is
 * drawn while the behavior reports busy.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;
/// <summary>
/// This <see cref="T:System.Windows.Documents.Adorner" /> derived class is used to draw custom markers on the selection.
/// </summary>
public class PatchToolAdorner : EraseToolAdorner<PatchToolBehavior>
{
	protected static string[] _renderPropertyNames;
	/// <summary>
	/// Hands the base class the behavior property names filled in by the static constructor.
	/// </summary>
	protected override string[] RenderPropertyNames => PatchToolAdorner._renderPropertyNames;

	static PatchToolAdorner()
	{
		PatchToolAdorner._renderPropertyNames = new string[4] { "MarqueeTrackerGeometry", "CurrentDragInfo", "IsBusy", "IsSource" };
	}

	public PatchToolAdorner(EraseView view, UIElement adornedElement)
		: base(view, adornedElement)
	{
		base.ViewModel.Selection.Changed += OnSelectionChanged;
	}

	protected override void DisposeManagedResources()
	{
		base.ViewModel.Selection.Changed -= OnSelectionChanged;
		base.DisposeManagedResources();
	}

	private void OnSelectionChanged(SelectionModel selection, GeometrySelectionChangedEventArgs e)
	{
		InvalidateVisual();
	}

	protected override void OnRender(DrawingContext dc)
	{
		DragInfo dragInfo = base.Behavior.CurrentDragInfo;
		if (base.Behavior.IsBusy)
		{
			return;
		}
		if (dragInfo != null)
		{
			// Offset is current minus start; for example, start (10,10) and current (40,25) give
			// (30,15), and src becomes the selection bounds moved by that amount.
			Vector offset = dragInfo.DragCurrentPosition - dragInfo.DragStartPosition;
			Geometry geometry = base.ViewModel.Selection.Geometry;
			Rect rect = geometry.Bounds;
			Rect src = geometry.Bounds;
			src.Offset(offset);
			Int32Rect imageBounds = base.ViewModel.Image.Bounds();
			WriteableBitmap image = base.ViewModel.Image;
			Point anchor = default(Point);
			// Both rectangles are passed by ref, so rect and src may be adjusted against the image
			// bounds, and the preview is drawn only when this returns true.
			if (BoundsHelper.GetCloneData(ref rect, ref src, imageBounds.AsRect(), out anchor))
			{
				PathGeometry clip = geometry.TransformGeometry(new TranslateTransform(offset.X, offset.Y));
				// When not in source mode, the pixels under the shifted area are drawn into the
				// selection's own bounds. In source mode, the pixels under the selection are drawn
				// at the shifted spot, clipped to the shifted shape.
				if (!dragInfo.IsSource)
				{
					dc.PushClip(geometry);
					// Rounding out and intersecting with the image bounds keeps the crop rectangle
					// inside the bitmap.
					Int32Rect clippedRect = src.AsInt32RectRoundOut().Intersect(imageBounds);
					CroppedBitmap croppedBitmap = new CroppedBitmap(image, clippedRect);
					dc.DrawImage(croppedBitmap, rect);
					dc.Pop();
				}
				else
				{
					dc.PushClip(clip);
					Int32Rect clippedRect = rect.AsInt32RectRoundOut().Intersect(imageBounds);
					CroppedBitmap croppedBitmap = new CroppedBitmap(image, clippedRect);
					dc.DrawImage(croppedBitmap, src);
					dc.Pop();
				}
				Pen selectionPen = base.SelectionPen;
				Pen selectionDashedPen = base.SelectionDashedPen;
				// Each outline is drawn twice, solid pen first and dashed pen over it. Outside
				// source mode both the shifted copy and the original shape are outlined; in source
				// mode only the shifted copy is.
				if (!dragInfo.IsSource)
				{
					dc.DrawGeometry(null, selectionPen, clip);
					dc.DrawGeometry(null, selectionDashedPen, clip);
					dc.DrawGeometry(null, selectionPen, geometry);
					dc.DrawGeometry(null, selectionDashedPen, geometry);
				}
				else
				{
					dc.DrawGeometry(null, selectionPen, clip);
					dc.DrawGeometry(null, selectionDashedPen, clip);
				}
			}
		}
		else
		{
			Geometry marqueeTrackerGeometry = base.Behavior.MarqueeTrackerGeometry;
			if (marqueeTrackerGeometry != null)
			{
				dc.DrawGeometry(null, base.SelectionPen, marqueeTrackerGeometry);
				dc.DrawGeometry(null, base.SelectionDashedPen, marqueeTrackerGeometry);
			}
			Geometry selectionGeometry = base.ViewModel.Selection.Geometry;
			if (!selectionGeometry.IsObviouslyEmpty())
			{
				// The clip keeps the outline within the adorned element's rendered size.
				dc.PushClip(new RectangleGeometry(new Rect(base.AdornedElement.RenderSize)));
				dc.DrawGeometry(null, base.SelectionPen, selectionGeometry);
				dc.DrawGeometry(null, base.SelectionDashedPen, selectionGeometry);
				// The translucent red fill marks the selection only when not in source mode.
				if (!base.Behavior.IsSource)
				{
					dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(32, byte.MaxValue, 0, 0)), null, selectionGeometry);
				}
				dc.Pop();
			}
		}
	}
}
