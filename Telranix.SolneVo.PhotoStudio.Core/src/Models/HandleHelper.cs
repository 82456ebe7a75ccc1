using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
	public abstract class Handle
	{
		public int Identifier { get; set; }

		public abstract bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom);

		public virtual bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
		{
			return false;
		}
	}

	// This helper is used by a control to aid in making the control itself lighter.
	// The control can add/remove handles for specific values, then use the HitTest method to determine if the pointer was over one of those values.
	public class HandleHelper
	{
		public class AreaHandle : Handle
		{
			public Rect RelativeRect { get; set; }

			public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
			{
				// RelativeRect is in fractions of the element, e.g. X 0.5 on a 200 wide rect at X
				// 10 starts at 110.
				Rect rect = new Rect(elementRect.X + RelativeRect.X * elementRect.Width, 
					elementRect.Y + RelativeRect.Y * elementRect.Height, 
					RelativeRect.Width * elementRect.Width, 
					RelativeRect.Height * elementRect.Height);
				return rect.Contains(hitPoint);
			}

			public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
			{
				// Only three corners are needed, because the affine matrix keeps the area a
				// parallelogram spanned by p1->p2 and p1->p4.
				Point p1 = matrix.Transform(bounds.RelativePoint(RelativeRect.TopLeft));
				Point p2 = matrix.Transform(bounds.RelativePoint(RelativeRect.TopRight));
				Point p4 = matrix.Transform(bounds.RelativePoint(RelativeRect.BottomLeft));

				//calculate dot product between mouse position and all vectors
				double xDotProduct = CollisionHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, p1, p2);
				double yDotProduct = CollisionHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, p1, p4);
					// Both fractions must lie in 0..1; NaN, as from a zero-length edge, counts as
					// a miss.
					return (!double.IsNaN(xDotProduct) && !double.IsNaN(yDotProduct) && xDotProduct >= 0 &&
						xDotProduct <= 1 && yDotProduct >= 0 && yDotProduct <= 1);
			}
		}

		public class PointHandle : Handle
		{
			public Point RelativePosition { get; set; }

			// Pixel along this vector where the point will be relative to the position above.
			public Vector Direction { get; set; }
			// Distance in device point between the control position and the actual point. It is the distance along the direction vector.
			public double PixelDistance { get; set; }
			public double PixelRadius { get; set; }

			public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
			{
				// The radius is given in screen pixels, so dividing by zoom keeps it the same on
				// screen, e.g. radius 8 at zoom 2 is 4 units, compared as 16 squared.
				double radiusSquared = PixelRadius / viewZoom;
				radiusSquared *= radiusSquared;
				Point lHandlePosition = new Point(elementRect.X + RelativePosition.X * elementRect.Width, elementRect.Y + RelativePosition.Y * elementRect.Height);
				// The handle sits PixelDistance off its anchor along Direction, divided by zoom
				// like the radius.
				lHandlePosition = lHandlePosition + PixelDistance / viewZoom * Direction.X * new Vector(1, 0) + PixelDistance / viewZoom * Direction.Y * new Vector(0, 1);
				return hitPoint.DistanceSquared(lHandlePosition) <= radiusSquared;
			}

			public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
			{
				// The matrix axes are normalized so the offset follows rotation and skew but not
				// the element's scale.
				Vector xVector = (matrix.BasisX()).Normalized();
				Vector yVector = (matrix.BasisY()).Normalized();
				Point lHandlePosition = matrix.Transform(bounds.RelativePoint(RelativePosition)); 
				// Offset and radius are divided by zoom so the handle keeps a fixed on-screen gap
				// and size.
				lHandlePosition = lHandlePosition + PixelDistance / zoom * Direction.X * xVector + PixelDistance / zoom * Direction.Y * yVector;
				double radiusSquared = PixelRadius / zoom;
				radiusSquared *= radiusSquared;
				return hitPoint.DistanceSquared(lHandlePosition) <= radiusSquared;
			}
		}

		public class LineHandle : Handle
		{
			public Point RelativePosition1 { get; set; }
			public Point RelativePosition2 { get; set; }

			// Pixel along this vector where the point will be relative to the position above.
			public Vector Direction { get; set; }
			// Distance in pixel between the control position and the actual point. It is the distance along the direction vector.
			public double PixelDistance { get; set; }
			public double PixelRadius { get; set; }

			public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
			{
				double radiusSquared = PixelRadius / viewZoom;
				radiusSquared *= radiusSquared;
				Point start = new Point(elementRect.X + RelativePosition1.X * elementRect.Width, elementRect.Y + RelativePosition1.Y * elementRect.Height);
				Point end = new Point(elementRect.X + RelativePosition2.X * elementRect.Width, elementRect.Y + RelativePosition2.Y * elementRect.Height);
				double distance = 0;
				Point startCrossing = new Point();
				double frac = 0;
				// The squared radius is passed as the tolerance, and the out values are not used.
				return CollisionHelper.GetClosestPointOnLineSegment(hitPoint, start, end,
					radiusSquared, out distance, out startCrossing, out frac);
			}

		public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
			{
				Vector xVector = (matrix.BasisX()).Normalized();
				Vector yVector = (matrix.BasisY()).Normalized();
				Point p1 = matrix.Transform(bounds.RelativePoint(RelativePosition1)); 
				// Like the point handle, this offset is divided by zoom, as is the radius.
				p1 = p1 + PixelDistance / zoom * Direction.X * xVector + PixelDistance / zoom * Direction.Y * yVector;
				Point p2 = matrix.Transform(bounds.RelativePoint(RelativePosition2)); 
				p2 = p2 + PixelDistance / zoom * Direction.X * xVector + PixelDistance / zoom * Direction.Y * yVector;
				double radiusSquared = PixelRadius / zoom;
				radiusSquared *= radiusSquared;
				return CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(hitPoint, p1, p2) <= radiusSquared;
			}
		}

		/// <summary>
		/// A list of pairs, not a dictionary: duplicate identifiers are allowed and order decides
		/// which handle wins when several overlap.
		/// </summary>
		private List<KeyValuePair<object, Handle>> _handles;
		private Rect _bounds;
		private CompositeTransform _transform;
		private double _zoom;

		public HandleHelper()
		{
			_handles = new List<KeyValuePair<object, Handle>>();
		}

		private void AddHandle(object identifier, Handle handle)
		{
			_handles.Add(new KeyValuePair<object,Handle>(identifier, handle));
		}

		// This method add a point handle element to the list and will use the identifier parameter passed to identify it. The other variable are the postions to manage the handle regarding some specific rotation and deformation.
		#region Public methods
		public void AddPointHandle(int identifier, Point relativePosition, Vector direction, double pixelDistance, double pixelRadius)
		{
			AddHandle(identifier, new PointHandle() { Identifier = identifier, RelativePosition = relativePosition, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
		}

		public void AddLineHandle(int identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance, double pixelRadius)
		{
			AddHandle(identifier, new LineHandle() { Identifier = identifier, RelativePosition1 = relativePosition1, RelativePosition2 = relativePosition2, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
		}

		public void AddAreaHandle(int identifier, Rect relativeRect)
		{
			AddHandle(identifier, new AreaHandle() { Identifier = identifier, RelativeRect = relativeRect });
		}



		// This method add a point handle element to the list and will use the identifier parameter passed to identify it. The other variables are the postions to manage the handle regarding some specific rotation and deformation.
		public void AddPointHandle(object identifier, Point relativePosition, Vector direction, double pixelDistance, double pixelRadius)
		{
			// The object overloads leave Handle.Identifier at 0; the key is only held in the list.
			AddHandle(identifier, new PointHandle() { RelativePosition = relativePosition, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
		}

		public void AddLineHandle(object identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance, double pixelRadius)
		{
			AddHandle(identifier, new LineHandle() { RelativePosition1 = relativePosition1, RelativePosition2 = relativePosition2, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
		}

		public void AddAreaHandle(object identifier, Rect relativeRect)
		{
			AddHandle(identifier, new AreaHandle() { RelativeRect = relativeRect });
		}



		/// <summary>
		/// Returns the Handle itself, not its key, so object identifiers are not visible through
		/// this overload.
		/// </summary>
		public Handle HitTest(Point position, Rect elementRect, double viewZoom)
		{
			// The first match in insertion order wins, so add handles that should take priority
			// first.
			foreach (KeyValuePair<object, Handle> parHandle in _handles)
			{
				if (parHandle.Value.HitTest(position, elementRect, viewZoom))
				{
					return parHandle.Value;
				}
			}
			return null;
		}


		// Hittest to find if the mouse position is above some specific handle and return the identifier of the handle hitted.
		public object HitTest(Point position, Rect bounds, Matrix transform, double zoom)
		{
			foreach (KeyValuePair<object, Handle> parHandle in _handles)
			{
				if (parHandle.Value.HitTest(position, bounds, transform, zoom))
				{
					return parHandle.Key;
				}
			}
			return null;
		}





		/// <summary>
		/// Point handles whose doubled on-screen offset, scaled back by zoom, is not smaller than
		/// the element's width or height are skipped, e.g. distance 20 at zoom 1 is 40 and is
		/// skipped on an element 40 or less wide.
		/// </summary>
		public object HitTestResizeOutside(Point position, Rect bounds, Matrix transform, double zoom)
		{
			foreach (KeyValuePair<object, Handle> parHandle in _handles)
			{
				Handle vHandle = parHandle.Value;
				PointHandle vPointHandle = vHandle as PointHandle;
				if (vPointHandle != null)
				{
					double vDistance = vPointHandle.PixelDistance / zoom * 2;
					// Direction.X of 0 means the offset is vertical, yet the check uses Width; a
					// zero Y uses Height.
					if (vPointHandle.Direction.X == 0)
					{
						if (vDistance >= bounds.Width)
							continue;
					}
					else if (vPointHandle.Direction.Y == 0)
					{
						if (vDistance >= bounds.Height)
							continue;
					}
				}

				if (vHandle.HitTest(position, bounds, transform, zoom))
				{
					return parHandle.Key;
				}
			}
			return null;
		}
		#endregion

		#region Properties
		public Rect Bounds { get => _bounds; set => _bounds = value; }
		public CompositeTransform Transform { get => _transform; set => _transform = value; }
		public double Zoom { get => _zoom; set => _zoom = value; }
		#endregion
	}
}
