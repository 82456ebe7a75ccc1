/*
 * Holds a crop rectangle and a rotation angle for a pixel image that is rotated about its centre,
 * and keeps crop edits within limits built from the image bounds. From the angle and crop,
 * UpdateGeometry derives the rotation matrix, the rotated bounding box, Frustum objects for the
 * bounds and for the allowed crop centres, and the largest crop that fits at the current aspect. A
 * CropRect or Angle change runs UpdateGeometry, and BeginChange/EndChange can hold that back until
 * the end of a batch. Pointer gestures call BeginAction, then Move, Rotate or Resize, which are
 * measured from the snapshot BeginAction took, and then EndAction. Crops are brought back inside
 * by projecting their centre onto the frustum planes it is outside of, or by shortening drags
 * where rays hit those planes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Telranix.SolneVo.Imaging.Crop
{
	public class CropHelper : INotifyPropertyChanged
	{
		/// <summary>
		/// GetFixedPoint and GetHandlePoint accept only the eight corner and edge values and throw
		/// ArgumentOutOfRangeException for the rest; BeginAction records a starting pointer angle
		/// only for OutsideRect.
		/// </summary>
		public enum CropHandle
		{
			TopRight,
			BottomRight,
			BottomLeft,
			TopLeft,
			Top,
			Bottom,
			Left,
			Right,
			None,
			Creating,
			Line0,
			Line1,
			Line2,
			Line3,
			InsideRect,
			OutsideRect
		}
		public enum RectangleSide
		{
			TopRight,
			BottomRight,
			BottomLeft,
			TopLeft,
			Top,
			Bottom,
			Left,
			Right
		}
		private int _pixelWidth;
		private int _pixelHeight;
		/// <summary>
		/// Picks which of two integer rounding extensions CropRectInTransformedBoundsCoordinates
		/// uses; the constructor only ever sets it to true.
		/// </summary>
		private bool _notEmpty;
		private PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// While set, UpdateGeometry only marks _changePending, and EndChange runs the deferred
		/// recalculation once and raises Angle and CropRect again.
		/// </summary>
		private bool _isChanging;
		private bool _changePending;
		private double _angle;
		private Rect _cropRect;
		private bool _constrained;
		private double _aspect;
		private Rect _bounds;
		private Matrix _transform;
		private Rect _transformedBounds;
		/// <summary>
		/// Region where the crop centre may lie, in unrotated coordinates and inset from the bounds
		/// by half the rotated crop size; _constrainedFrustum is this region rotated by _transform.
		/// </summary>
		private Rect _constrainedBounds;
		private Frustum _frustum;
		private Size _largestCropSize;
		private Rect _aspectBounds;
		private Frustum _constrainedFrustum;
		/// <summary>
		/// Snapshot taken by BeginAction. Move, Rotate and Resize apply the total drag to these
		/// values, not to the current crop, so repeated calls with a growing pointer delta do not
		/// add up rounding or clamping.
		/// </summary>
		private double _actionStartAngle;
		private bool _isInAction;
		private Rect _actionStartCropRect;
		private double _actionStartPointerAngle;
		private Point _actionStartCenter;
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Lock-free subscription: if another thread replaced _propertyChanged between the read
			// and the CompareExchange, the loop combines again with the newer list.
			add
			{
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler assumed;
				do
				{
					assumed = handler;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)global::System.Delegate.Combine(assumed, value);
					handler = global::System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combined, assumed);
				}
				while (handler != assumed);
			}
			remove
			{
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler assumed;
				do
				{
					assumed = handler;
					PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)global::System.Delegate.Remove(assumed, value);
					handler = global::System.Threading.Interlocked.CompareExchange(ref _propertyChanged, remaining, assumed);
				}
				while (handler != assumed);
			}
		}
		/// <summary>
		/// With bounds at (0,0) and a rotated bounding box whose top-left is (-50,-30), this offset
		/// is (50,30); TransformedBoundsToBoundsOffset is its negation.
		/// </summary>
		public Vector BoundsToTransformedBoundsOffset => Bounds.TopLeft - TransformedBounds.TopLeft;
		public Vector TransformedBoundsToBoundsOffset => TransformedBounds.TopLeft - Bounds.TopLeft;
		public Int32Rect CropRectInTransformedBoundsCoordinates
		{
			get
			{
				// Shifts the crop so that the rotated bounding box's top-left becomes the origin
				// before converting to whole pixels.
				Rect newRect = CropRect;
				newRect.Offset(BoundsToTransformedBoundsOffset);
				if (!_notEmpty)
				{
					return newRect.AsInt32RectRound();
				}
				return newRect.AsInt32RectRoundOut();
			}
		}
		public Matrix TransformToCropRect
		{
			get
			{
				// Moves the crop's top-left onto the bounds origin: with bounds at (0,0) and a
				// crop at (100,50), the translation is (-100,-50).
				Matrix transform = default(Matrix);
				transform.Translate(Bounds.X - CropRect.TopLeft.X, Bounds.Y - CropRect.TopLeft.Y);
				return transform;
			}
		}
		public CropHelper(int pixelWidth, int pixelHeight, double angle, Rect cropRect, bool notEmpty = false)
		{
			// A zero width or height throws InvalidOperationException before any field is written.
			if (cropRect.Height.IsZero() || cropRect.Width.IsZero())
			{
				throw new global::System.InvalidOperationException();
			}
			if (notEmpty)
			{
				_notEmpty = notEmpty;
			}
			_pixelWidth = pixelWidth;
			_pixelHeight = pixelHeight;
			_bounds = new Rect(0.0, 0.0, _pixelWidth, _pixelHeight);
			_angle = angle;
			// The fields are written directly, so construction raises no PropertyChanged.
			// UpdateGeometry then derives the transform, the frustums and LargestCropSize, and
			// CoerceCropRect caps the crop at that size and moves its centre into the constrained
			// frustum.
			_cropRect = cropRect;
			UpdateGeometry();
			CoerceCropRect(constrainAspectRatio: true);
		}
		/// <summary>
		/// Begins a batch in which geometry recalculation waits for EndChange; Angle and CropRect
		/// still raise their own change events meanwhile.
		/// </summary>
		public void BeginChange()
		{
			_isChanging = true;
		}
		public void EndChange()
		{
			_isChanging = false;
			if (_changePending)
			{
				UpdateGeometry();
				RaisePropertyChanged("Angle");
				RaisePropertyChanged("CropRect");
				_changePending = false;
			}
		}
		public void Reset()
		{
			// Both setters skip UpdateGeometry when the value is unchanged, so the explicit call
			// makes sure the derived geometry is rebuilt even if the angle was already 0 and the
			// crop already covered the whole image.
			Angle = 0.0;
			CropRect = _bounds;
			UpdateGeometry();
		}
		private void UpdateGeometry()
		{
			if (_isChanging)
			{
				_changePending = true;
				return;
			}
			double aspect = CropRect.Aspect();
			// GetLargestCropSize throws on a zero or NaN aspect, so a zero, NaN or infinite crop
			// aspect is replaced by 1.0 here.
			Aspect = ((aspect.IsZero() || double.IsNaN(aspect) || double.IsInfinity(aspect)) ? 1.0 : aspect);
			Matrix transform = Matrix.Identity;
			transform.RotateAt(Angle, _bounds.Center().X, _bounds.Center().Y);
			Transform = transform;
			// TransformedBounds and both frustums read the _transform just assigned, so the
			// rotation must be set first.
			TransformedBounds = _transform.Transform(Bounds);
			Frustum frustum = new Frustum(Bounds);
			frustum.Transform(_transform);
			Frustum = frustum;
			// GetLargestCropSize clips against Frustum, so it must run after the frustum above is
			// replaced; it uses the _aspect stored at the top of this method.
			LargestCropSize = GetLargestCropSize(_aspect);
			Rect rotatedCrop = Transform.Transform(CropRect);
			// With bounds of 1000x800 and a rotated crop box of 400x300, this gives
			// (200,150,600,500). Max(0.0) keeps the size non-negative when the rotated crop is
			// larger than the bounds.
			ConstrainedBounds = new Rect(_bounds.X + rotatedCrop.Width * 0.5, _bounds.Y + rotatedCrop.Height * 0.5, (_bounds.Width - rotatedCrop.Width).Max(0.0), (_bounds.Height - rotatedCrop.Height).Max(0.0));
			Frustum constrainedFrustum = new Frustum(_constrainedBounds);
			constrainedFrustum.Transform(_transform);
			ConstrainedFrustum = constrainedFrustum;
		}
		/// <summary>
		/// Shrinks and shifts cropRect in place to fit the current rotation. It returns true only
		/// when the centre had to move; shrinking alone leaves the result false. Resize passes its
		/// scaled rectangle through here.
		/// </summary>
		public bool CoerceRect(ref Rect cropRect)
		{
			Rect outRect = Transform.Transform(cropRect);
			double centerWidth = _bounds.Width - outRect.Width;
			double centerHeight = _bounds.Height - outRect.Height;
			double widthShrink = 0.0;
			double heightShrink = 0.0;
			// The centre region keeps at least 1.001 px per axis so its frustum never collapses.
			// Any shortfall is taken off the crop instead. For a bounds width of 1000 and a
			// rotated width of 1000.5, centerWidth is -0.5, so the crop loses 1.501 px of width.
			if (centerWidth < 1.001)
			{
				widthShrink = 1.001 - centerWidth;
				centerWidth = 1.001;
			}
			if (centerHeight < 1.001)
			{
				heightShrink = 1.001 - centerHeight;
				centerHeight = 1.001;
			}
			// The centre region is centred on the bounds and then rotated with the current
			// transform, so its planes bound the positions allowed for the crop centre.
			Frustum frustum = new Frustum(new Rect(_bounds.Center().X - centerWidth * 0.5, _bounds.Center().Y - centerHeight * 0.5, centerWidth, centerHeight));
			frustum.Transform(_transform);
			bool moved = false;
			// Width and height never drop below 1 px, even after the shrink.
			cropRect = new Rect(cropRect.X, cropRect.Y, global::System.Math.Max(1.0, cropRect.Width - widthShrink), global::System.Math.Max(1.0, cropRect.Height - heightShrink));
			Point point = cropRect.Center();
			int steps = 0;
			Plane2D planeHit = default(Plane2D);
			// Each pass moves the centre by its signed distance against the normal of the reported
			// plane. The loop is capped at four passes, so it ends even if the frustum keeps
			// reporting a plane.
			while (steps < 4 && frustum.GetNearestPlane(point, out planeHit))
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
				steps++;
				moved = true;
			}
			// The rectangle is rebuilt around the corrected centre with the shrunk size.
			cropRect = new Rect(point.X - cropRect.Width * 0.5, point.Y - cropRect.Height * 0.5, cropRect.Width, cropRect.Height);
			return moved;
		}
		/// <summary>
		/// Fits CropRect to the current geometry. If constrainAspectRatio is set and the crop is
		/// larger than LargestCropSize in either dimension, it is replaced by a rectangle of
		/// exactly that size around the same centre. The centre is then projected into
		/// _constrainedFrustum. Returns true if either change happened.
		/// </summary>
		public bool CoerceCropRect(bool constrainAspectRatio)
		{
			Plane2D planeHit = default(Plane2D);
			bool result = false;
			Point point = CropRect.Center();
			int steps;
			if (constrainAspectRatio && (CropRect.Width > LargestCropSize.Width || CropRect.Height > LargestCropSize.Height))
			{
				// The CropRect setter runs UpdateGeometry here, so the later steps read geometry
				// for the new size.
				CropRect = new Rect(point.X - LargestCropSize.Width * 0.5, point.Y - LargestCropSize.Height * 0.5, LargestCropSize.Width, LargestCropSize.Height);
				Rect rotatedCrop = _transform.Transform(_cropRect);
				double centerWidth = _bounds.Width - rotatedCrop.Width;
				double centerHeight = _bounds.Height - rotatedCrop.Height;
				if (centerWidth < 1.001)
				{
					centerWidth = 1.001;
				}
				if (centerHeight < 1.001)
				{
					centerHeight = 1.001;
				}
				// Uses the same 1.001 px floor as CoerceRect so that the region rotated next has a
				// nonzero area.
				_constrainedBounds = new Rect(_bounds.Center().X - centerWidth * 0.5, _bounds.Center().Y - centerHeight * 0.5, centerWidth, centerHeight);
				_constrainedFrustum = new Frustum(_constrainedBounds);
				_constrainedFrustum.Transform(_transform);
				result = true;
			}
			// The same projection as in CoerceRect, with at most four passes.
			for (steps = 0; steps < 4 && _constrainedFrustum.GetNearestPlane(point, out planeHit); steps++)
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
				result = true;
			}
			CropRect = new Rect(point.X - CropRect.Width * 0.5, point.Y - CropRect.Height * 0.5, CropRect.Width, CropRect.Height);
			// After the final move, the constrained bounds and frustum are rebuilt through their
			// fields, which raises no PropertyChanged for them.
			Rect rotatedFinalCrop = _transform.Transform(_cropRect);
			_constrainedBounds = new Rect(_bounds.X + rotatedFinalCrop.Width * 0.5, _bounds.Y + rotatedFinalCrop.Height * 0.5, (_bounds.Width - rotatedFinalCrop.Width).Max(0.0), (_bounds.Height - rotatedFinalCrop.Height).Max(0.0));
			_constrainedFrustum = new Frustum(_constrainedBounds);
			_constrainedFrustum.Transform(_transform);
			return result;
		}
		/// <summary>
		/// Returns a crop that fits a rotation by angle, using a frustum built for that angle
		/// rather than for Transform. With allowResize, the size is first capped at
		/// GetLargestCropSize for the crop's own aspect. If neither the size nor the centre
		/// changed, the input rect is returned as it was, with no rebuild.
		/// </summary>
		public Rect ValidateInputCropRect(Rect cropRect, double angle, bool allowResize)
		{
			Point point = cropRect.Center();
			Size size = cropRect.Size;
			bool result = false;
			if (allowResize)
			{
				Size largestCropSize = GetLargestCropSize(cropRect.Aspect());
				if (size.Width > largestCropSize.Width || size.Height > largestCropSize.Height)
				{
					size = largestCropSize;
					result = true;
				}
			}
			Matrix rotation = Matrix.Identity;
			rotation.RotateAt(angle, Bounds.Center().X, Bounds.Center().Y);
			Size rotatedSize = rotation.Transform(new Rect(size)).Size;
			Frustum frustum = new Frustum(new Rect(Bounds.X + rotatedSize.Width * 0.5, Bounds.Y + rotatedSize.Height * 0.5, (Bounds.Width - rotatedSize.Width).Max(0.0), (Bounds.Height - rotatedSize.Height).Max(0.0)));
			frustum.Transform(rotation);
			int steps = 0;
			Plane2D planeHit = default(Plane2D);
			// The first four reported planes move the centre. After that, a reported plane within
			// 1e-6 of the point ends the loop, and any larger distance throws "CropRect is too
			// big".
			while (frustum.GetNearestPlane(point, out planeHit))
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				if (steps < 4)
				{
					point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
					steps++;
					result = true;
					continue;
				}
				if (!(global::System.Math.Abs(signedDistanceFromPoint) > 1E-06))
				{
					break;
				}
				throw new global::System.InvalidOperationException("CropRect is too big");
			}
			if (!result)
			{
				return cropRect;
			}
			return new Rect(point.X - size.Width * 0.5, point.Y - size.Height * 0.5, size.Width, size.Height);
		}
		/// <summary>
		/// Centres a box of the requested aspect in the bounds and stores it in _aspectBounds
		/// without raising AspectBounds. Each diagonal of the box is then clipped by Frustum, and
		/// the size of the narrower box spanned by a clipped diagonal is returned. If only one
		/// diagonal yields two points, that diagonal is used; if neither does, the method throws.
		/// </summary>
		public Size GetLargestCropSize(double aspect)
		{
			if (double.IsNaN(aspect))
			{
				throw new global::System.InvalidOperationException("GetLargestCropSize Aspect is NaN");
			}
			if (aspect.IsZero())
			{
				throw new global::System.InvalidOperationException("GetLargestCropSize Aspect is Zero");
			}
			Size size = Bounds.Size.Constrain(aspect, false, true);
			Rect aspectBounds = (_aspectBounds = new Rect((Bounds.Width - size.Width) * 0.5, (Bounds.Height - size.Height) * 0.5, size.Width, size.Height));
			Point[] firstDiagonal = Frustum.IntersectPolygon(new Point[2]
			{
				aspectBounds.TopLeft,
				aspectBounds.BottomRight
			});
			Point[] secondDiagonal = Frustum.IntersectPolygon(new Point[2]
			{
				aspectBounds.TopRight,
				aspectBounds.BottomLeft
			});
			if (firstDiagonal.Count() >= 2)
			{
				Rect firstRect = new Rect(firstDiagonal[0], firstDiagonal[1]);
				if (secondDiagonal.Count() >= 2)
				{
					Rect secondRect = new Rect(secondDiagonal[0], secondDiagonal[1]);
					// When the two widths are equal, the second diagonal's size is returned.
					if (!(firstRect.Width < secondRect.Width))
					{
						return secondRect.Size;
					}
					return firstRect.Size;
				}
				return firstRect.Size;
			}
			if (secondDiagonal.Count() >= 2)
			{
				Rect secondRect = new Rect(secondDiagonal[0], secondDiagonal[1]);
				return secondRect.Size;
			}
			throw new global::System.InvalidOperationException("GetLargestCropSize");
		}
		protected void RaisePropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public double Angle
		{
			get
			{
				return _angle;
			}
			set
			{
				if (_angle != value)
				{
					_angle = value;
					// The event is raised before UpdateGeometry, so a handler that reads Transform
					// or ConstrainedBounds at this point still sees values for the old angle; the
					// CropRect setter follows the same order.
					RaisePropertyChanged("Angle");
					UpdateGeometry();
				}
			}
		}
		public Rect CropRect
		{
			get
			{
				return _cropRect;
			}
			set
			{
				if (_cropRect != value)
				{
					_cropRect = value;
					RaisePropertyChanged("CropRect");
					UpdateGeometry();
				}
			}
		}
		public bool Constrained
		{
			get
			{
				return _constrained;
			}
			set
			{
				if (_constrained != value)
				{
					_constrained = value;
					RaisePropertyChanged("Constrained");
				}
			}
		}
		public double Aspect
		{
			get
			{
				return _aspect;
			}
			set
			{
				if (_aspect != value)
				{
					_aspect = value;
					RaisePropertyChanged("Aspect");
				}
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
				if (_bounds != value)
				{
					_bounds = value;
					RaisePropertyChanged("Bounds");
				}
			}
		}
		public Matrix Transform
		{
			get
			{
				return _transform;
			}
			set
			{
				if (_transform != value)
				{
					_transform = value;
					RaisePropertyChanged("Transform");
				}
			}
		}
		public Rect TransformedBounds
		{
			get
			{
				return _transformedBounds;
			}
			set
			{
				if (_transformedBounds != value)
				{
					_transformedBounds = value;
					RaisePropertyChanged("TransformedBounds");
				}
			}
		}
		public Rect ConstrainedBounds
		{
			get
			{
				return _constrainedBounds;
			}
			set
			{
				if (_constrainedBounds != value)
				{
					_constrainedBounds = value;
					RaisePropertyChanged("ConstrainedBounds");
				}
			}
		}
		public Frustum Frustum
		{
			get
			{
				return _frustum;
			}
			set
			{
				if (_frustum != value)
				{
					_frustum = value;
					RaisePropertyChanged("Frustum");
				}
			}
		}
		public Size LargestCropSize
		{
			get
			{
				return _largestCropSize;
			}
			set
			{
				if (_largestCropSize != value)
				{
					_largestCropSize = value;
					RaisePropertyChanged("LargestCropSize");
				}
			}
		}
		public Rect AspectBounds
		{
			get
			{
				return _aspectBounds;
			}
			set
			{
				if (_aspectBounds != value)
				{
					_aspectBounds = value;
					RaisePropertyChanged("AspectBounds");
				}
			}
		}
		public Frustum ConstrainedFrustum
		{
			get
			{
				return _constrainedFrustum;
			}
			set
			{
				if (_constrainedFrustum != value)
				{
					_constrainedFrustum = value;
					RaisePropertyChanged("ConstrainedFrustum");
				}
			}
		}
		public bool IsInAction
		{
			get
			{
				return _isInAction;
			}
			set
			{
				// A plain flag with no change event, set by BeginAction and cleared by EndAction.
				_isInAction = value;
			}
		}
		public void BeginAction(CropHandle handle, Point pointerPosition)
		{
			IsInAction = true;
			_actionStartAngle = _angle;
			_actionStartCropRect = _cropRect;
			_actionStartCenter = _actionStartCropRect.Center();
			// The stored angle is measured around the crop centre. Rotate(Point, Point) subtracts
			// it, so the rotation follows the pointer's turn since the drag began rather than its
			// absolute direction.
			if (handle != CropHandle.InsideRect && handle == CropHandle.OutsideRect)
			{
				_actionStartPointerAngle = GetAngle(pointerPosition, CropRect.Center());
			}
		}
		public void EndAction()
		{
			IsInAction = false;
		}
		public double ValidateInputAngle(double angle)
		{
			// For example, 60 becomes 45 and -50 becomes -45.
			return global::System.Math.Max(-45.0, global::System.Math.Min(45.0, angle));
		}
		public void Move(Point start, Point current)
		{
			Vector vector = current - start;
			Rect cropRect = _actionStartCropRect;
			cropRect.Offset(vector.X, vector.Y);
			// allowResize is false, so a move can only shift the crop, never shrink it.
			CropRect = ValidateInputCropRect(cropRect, Angle, allowResize: false);
		}
		public void Rotate(Point start, Point current)
		{
			double a = GetAngle(current, _actionStartCropRect.Center()) - _actionStartPointerAngle;
			// Keeps the start angle plus the turn within ±45. With a start angle of 30 the range
			// is [-75, 15], so a pointer turn of 20 becomes 15 and Angle ends at 45.
			a = a.Clamp(-45.0 - _actionStartAngle, 45.0 - _actionStartAngle);
			Matrix identity = Matrix.Identity;
			identity.RotateAt(a, Bounds.Center().X, Bounds.Center().Y);
			Rect cropRect = _actionStartCropRect;
			// The snapshot crop's centre is rotated about the image centre by the same turn;
			// ValidateInputCropRect may then shrink or shift the crop for the new angle.
			cropRect.Offset(identity.Transform(_actionStartCropRect.Center()) - _actionStartCropRect.Center());
			double angle = _actionStartAngle + a;
			Angle = ValidateInputAngle(angle);
			CropRect = ValidateInputCropRect(cropRect, angle, allowResize: true);
		}
		public void Rotate(double currentAngle)
		{
			// Same steps as the pointer version, but the turn is the difference between an
			// absolute target angle and the snapshot angle.
			double a = currentAngle - _actionStartAngle;
			a = a.Clamp(-45.0 - _actionStartAngle, 45.0 - _actionStartAngle);
			Matrix identity = Matrix.Identity;
			identity.RotateAt(a, Bounds.Center().X, Bounds.Center().Y);
			Rect cropRect = _actionStartCropRect;
			cropRect.Offset(identity.Transform(_actionStartCropRect.Center()) - _actionStartCropRect.Center());
			double angle = _actionStartAngle + a;
			Angle = ValidateInputAngle(angle);
			CropRect = ValidateInputCropRect(cropRect, angle, allowResize: true);
		}
		public Point GetFixedPoint(CropHandle handle, Rect rect)
		{
			// Returns the point that stays in place while the handle is dragged: the opposite
			// corner or the midpoint of the opposite edge.
			return handle switch
			{
				CropHandle.TopLeft => rect.BottomRight, 
				CropHandle.TopRight => rect.BottomLeft, 
				CropHandle.BottomRight => rect.TopLeft, 
				CropHandle.BottomLeft => rect.TopRight, 
				CropHandle.Top => rect.BottomCenter(), 
				CropHandle.Right => rect.MiddleLeft(), 
				CropHandle.Bottom => rect.TopCenter(), 
				CropHandle.Left => rect.MiddleRight(), 
				_ => throw new global::System.ArgumentOutOfRangeException("handle"), 
			};
		}
		public Point GetHandlePoint(CropHandle handle, Rect rect)
		{
			return handle switch
			{
				CropHandle.TopLeft => rect.TopLeft, 
				CropHandle.TopRight => rect.TopRight, 
				CropHandle.BottomRight => rect.BottomRight, 
				CropHandle.BottomLeft => rect.BottomLeft, 
				CropHandle.Top => rect.TopCenter(), 
				CropHandle.Right => rect.MiddleRight(), 
				CropHandle.Bottom => rect.BottomCenter(), 
				CropHandle.Left => rect.MiddleLeft(), 
				_ => throw new global::System.ArgumentOutOfRangeException("handle"), 
			};
		}
		public double GetMaxScale(Rect cropRect, Point fixedPoint)
		{
			// Each ray starts at fixedPoint and points to a corner, so an intersection value of 1
			// lands on that corner. The smallest positive value over all Frustum planes is
			// returned, or 1.0 if nothing is hit; Resize uses it as the upper limit for an
			// aspect-locked edge scale.
			Ray topLeftRay = new Ray(fixedPoint, cropRect.TopLeft - fixedPoint);
			Ray topRightRay = new Ray(fixedPoint, cropRect.TopRight - fixedPoint);
			Ray bottomRightRay = new Ray(fixedPoint, cropRect.BottomRight - fixedPoint);
			Ray bottomLeftRay = new Ray(fixedPoint, cropRect.BottomLeft - fixedPoint);
			Ray[] cornerRays = new Ray[4];
			cornerRays[0] = topLeftRay;
			cornerRays[1] = topRightRay;
			cornerRays[2] = bottomRightRay;
			cornerRays[3] = bottomLeftRay;
			double result = 1.0;
			double nearestScale = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray cornerRay in cornerRays)
				{
					if (plane.IntersectWithRay(cornerRay, out scale) && scale > 0.0 && scale < nearestScale)
					{
						nearestScale = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMinScaleX(Rect cropRect, bool left, double minWidth = 8.0)
		{
			// With the default 8 and a width of 80 the minimum scale is 0.1, which keeps the
			// resized width at 8 px or more.
			return minWidth / cropRect.Width;
		}
		public double GetMinScale(Rect cropRect, Point fixedPoint)
		{
			// A 4 px floor on the smaller dimension: for 40x200 this gives max(0.1, 0.02) = 0.1,
			// and the result is never above 1.
			double widthScale = 4.0 / cropRect.Width;
			double heightScale = 4.0 / cropRect.Height;
			return global::System.Math.Min(1.0, global::System.Math.Max(widthScale, heightScale));
		}
		public double GetMaxScaleX(Rect cropRect, bool left)
		{
			List<Ray> rays = new List<Ray>();
			if (left)
			{
				// The rays run along the top and bottom edges, from the fixed side towards the
				// side being dragged, and each is one crop width long. Hits at or below about 1e-6
				// are ignored, so a plane that the fixed side already touches does not limit the
				// scale to zero.
				rays.Add(new Ray(cropRect.TopRight, cropRect.TopLeft - cropRect.TopRight));
				rays.Add(new Ray(cropRect.BottomRight, cropRect.BottomLeft - cropRect.BottomRight));
			}
			else
			{
				rays.Add(new Ray(cropRect.TopLeft, cropRect.TopRight - cropRect.TopLeft));
				rays.Add(new Ray(cropRect.BottomLeft, cropRect.BottomRight - cropRect.BottomLeft));
			}
			double result = 1.0;
			double nearestScale = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray ray in rays)
				{
					if (plane.IntersectWithRay(ray, out scale) && scale > 9.9999997473787516E-07 && scale < nearestScale)
					{
						nearestScale = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMaxScaleY(Rect cropRect, bool top)
		{
			List<Ray> rays = new List<Ray>();
			if (top)
			{
				// Vertical counterpart of GetMaxScaleX: the rays run along the left and right
				// edges from the fixed side.
				rays.Add(new Ray(cropRect.BottomLeft, cropRect.TopLeft - cropRect.BottomLeft));
				rays.Add(new Ray(cropRect.BottomRight, cropRect.TopRight - cropRect.BottomRight));
			}
			else
			{
				rays.Add(new Ray(cropRect.TopLeft, cropRect.BottomLeft - cropRect.TopLeft));
				rays.Add(new Ray(cropRect.TopRight, cropRect.BottomRight - cropRect.TopRight));
			}
			double result = 1.0;
			double nearestScale = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray ray in rays)
				{
					if (plane.IntersectWithRay(ray, out scale) && scale > 9.9999997473787516E-07 && scale < nearestScale)
					{
						nearestScale = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMaxScale(Point fixedPoint, Vector vector)
		{
			List<Ray> rays = new List<Ray>();
			// Limits a corner drag by the diagonal and by its horizontal and vertical parts, so a
			// corner stops at the first plane that any of the three rays hits.
			rays.Add(new Ray(fixedPoint, vector));
			rays.Add(new Ray(fixedPoint, new Vector(vector.X, 0.0)));
			rays.Add(new Ray(fixedPoint, new Vector(0.0, vector.Y)));
			double result = 1.0;
			double nearestScale = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray ray in rays)
				{
					if (plane.IntersectWithRay(ray, out scale) && scale > 9.9999997473787516E-07 && scale < nearestScale)
					{
						nearestScale = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public Vector GetMaxScaleXY(Point fixedPoint, Vector vector)
		{
			Vector horizontal = new Vector(vector.X, 0.0);
			Vector vertical = new Vector(0.0, vector.Y);
			Point target = fixedPoint + vector;
			Ray horizontalRay = new Ray(fixedPoint, horizontal);
			Ray verticalRay = new Ray(fixedPoint, vertical);
			Ray diagonalRay = new Ray(fixedPoint, vector);
			Vector result = new Vector(1.0, 1.0);
			if (Frustum.IntersectWithRay(horizontalRay, out var scale) && scale < 1.0)
			{
				result.X = scale;
			}
			if (Frustum.IntersectWithRay(verticalRay, out scale) && scale < 1.0)
			{
				result.Y = scale;
			}
			// When the diagonal is blocked, each axis is also limited by the nearest point inside
			// the frustum to the target. With fixedPoint (0,0), a vector of (200,100) and a
			// nearest point of (150,100), X becomes 0.75 and Y stays at 1.0.
			if (Frustum.IntersectWithRay(diagonalRay, out scale) && scale < 1.0)
			{
				Point nearestPointInsideFrustum = Frustum.GetNearestPointInsideFrustum(target);
				result.X = ((nearestPointInsideFrustum.X - fixedPoint.X) / (target.X - fixedPoint.X)).Min(result.X);
				result.Y = ((nearestPointInsideFrustum.Y - fixedPoint.Y) / (target.Y - fixedPoint.Y)).Min(result.Y);
			}
			return result;
		}
		public void Resize(CropHandle handle, Point start, Point current)
		{
			// Scales the snapshot crop about the point opposite the handle. Edge handles scale
			// along one axis, or both when the aspect is locked; corner handles move the corner
			// along the drag. The result goes through CoerceRect before it is assigned.
			Point fixedPoint = GetFixedPoint(handle, _actionStartCropRect);
			Point handlePoint = GetHandlePoint(handle, _actionStartCropRect);
			Vector grabOffset = handlePoint - start;
			// Aligns the pointer with the exact handle position: with the handle at x=300 grabbed
			// at 296, the offset is 4 and a pointer at 396 is treated as 400.
			start += grabOffset;
			current += grabOffset;
			Vector drag = current - start;
			Vector scale = new Vector(1.0, 1.0);
			bool widthIsZero = global::System.Math.Abs(_actionStartCropRect.Width) < 1E-06;
			bool heightIsZero = global::System.Math.Abs(_actionStartCropRect.Height) < 1E-06;
			if (Constrained && !widthIsZero && !heightIsZero)
			{
				scale.Y = (scale.X = 0.0);
			}
			if (handle != CropHandle.Top && handle != CropHandle.Bottom)
			{
				double startDistanceX = start.X - fixedPoint.X;
				if ((global::System.Math.Abs(startDistanceX) < 1E-06) | widthIsZero)
				{
					// When the handle starts on the fixed point or the width is about zero, no
					// ratio can be formed, so the scale is ±1 by drag direction.
					scale.X = 1.0;
					if (current.X - start.X < 0.0)
					{
						scale.X = 0.0 - scale.X;
					}
				}
				else
				{
					// With the fixed x at 100 and the start at 300, a pointer at 400 gives 1.5,
					// and a pointer at 50 gives -0.25, which flips the crop past the fixed edge.
					scale.X = (current.X - fixedPoint.X) / startDistanceX;
				}
			}
			if (handle != CropHandle.Left && handle != CropHandle.Right)
			{
				double startDistanceY = start.Y - fixedPoint.Y;
				if ((global::System.Math.Abs(startDistanceY) < 1E-06) | heightIsZero)
				{
					scale.Y = 1.0;
					if (current.Y - start.Y < 0.0)
					{
						scale.Y = 0.0 - scale.Y;
					}
				}
				else
				{
					scale.Y = (current.Y - fixedPoint.Y) / startDistanceY;
				}
			}
			if (handle == CropHandle.Left || handle == CropHandle.Top || handle == CropHandle.Right || handle == CropHandle.Bottom)
			{
				Matrix matrix = Matrix.Identity;
				// When the drag crossed the fixed point, the snapshot is mirrored across it, so
				// the limit rays are cast on the side where the crop will end up.
				Vector mirror = new Vector((scale.X < 0.0) ? (-1.0) : 1.0, (scale.Y < 0.0) ? (-1.0) : 1.0);
				matrix.ScaleAt(mirror.X, mirror.Y, fixedPoint.X, fixedPoint.Y);
				Point topLeft = _actionStartCropRect.TopLeft;
				Point bottomRight = _actionStartCropRect.BottomRight;
				Rect rectBounds = new Rect(matrix.Transform(topLeft), matrix.Transform(bottomRight));
				if (Constrained && !widthIsZero && !heightIsZero)
				{
					double uniformScale = global::System.Math.Max(global::System.Math.Abs(scale.X), global::System.Math.Abs(scale.Y));
					double maxScale = GetMaxScale(rectBounds, fixedPoint);
					uniformScale = global::System.Math.Min(uniformScale, maxScale);
					scale.X = ((scale.X < 0.0) ? (0.0 - uniformScale) : uniformScale);
					scale.Y = ((scale.Y < 0.0) ? (0.0 - uniformScale) : uniformScale);
				}
				else
				{
					double scaleX = global::System.Math.Abs(scale.X);
					double scaleY = global::System.Math.Abs(scale.Y);
					if (handle == CropHandle.Left || handle == CropHandle.Right)
					{
						// The rays point left when the pointer is left of the fixed point.
						double maxScaleX = GetMaxScaleX(rectBounds, current.X < fixedPoint.X);
						double minScaleX = GetMinScaleX(rectBounds, current.X < fixedPoint.X);
						scaleX = scaleX.Clamp(minScaleX, maxScaleX);
					}
					if (handle == CropHandle.Top || handle == CropHandle.Bottom)
					{
						double maxScaleY = GetMaxScaleY(rectBounds, current.Y < fixedPoint.Y);
						scaleY = global::System.Math.Min(scaleY, maxScaleY);
					}
					scale.X = ((scale.X < 0.0) ? (0.0 - scaleX) : scaleX);
					scale.Y = ((scale.Y < 0.0) ? (0.0 - scaleY) : scaleY);
				}
				matrix = Matrix.Identity;
				// Negative factors flip the crop across fixedPoint. Transforming a Rect yields its
				// bounding box, so the result has a non-negative size.
				matrix.ScaleAt(scale.X, scale.Y, fixedPoint.X, fixedPoint.Y);
				Rect outRect = matrix.Transform(_actionStartCropRect);
				CoerceRect(ref outRect);
				CropRect = outRect;
				return;
			}
			// The corner moves by the pointer delta. The absolute extents give the size, and
			// direction remembers which quadrant around the fixed point the corner is in.
			Point corner = handlePoint + drag;
			Vector diagonal = corner - fixedPoint;
			Vector extent = new Vector(global::System.Math.Abs(diagonal.X), global::System.Math.Abs(diagonal.Y));
			Vector direction = new Vector((diagonal.X < 0.0) ? (-1.0) : 1.0, (diagonal.Y < 0.0) ? (-1.0) : 1.0);
			Size cornerSize = new Size(extent.X, extent.Y);
			if (Constrained)
			{
				// When the aspect is locked, the size is forced to the snapshot's aspect and the
				// whole diagonal is then shortened by GetMaxScale. If the diagonal becomes NaN,
				// the method returns and CropRect is left unchanged.
				cornerSize = cornerSize.Constrain(_actionStartCropRect.Aspect(), true, false);
				corner.X = fixedPoint.X + cornerSize.Width * direction.X;
				corner.Y = fixedPoint.Y + cornerSize.Height * direction.Y;
				diagonal = corner - fixedPoint;
				double cornerMaxScale = GetMaxScale(fixedPoint, diagonal);
				if (cornerMaxScale < 1.0)
				{
					diagonal *= cornerMaxScale;
					if (double.IsNaN(diagonal.X) || double.IsNaN(diagonal.Y))
					{
						return;
					}
					corner = fixedPoint + diagonal;
				}
			}
			else
			{
				// When the aspect is free, each axis of the diagonal is shortened on its own.
				Vector maxScaleXY = GetMaxScaleXY(fixedPoint, diagonal);
				if (maxScaleXY.X < 1.0)
				{
					diagonal.X *= maxScaleXY.X;
				}
				if (maxScaleXY.Y < 1.0)
				{
					diagonal.Y *= maxScaleXY.Y;
				}
				corner = fixedPoint + diagonal;
			}
			// Building the Rect from two points puts the corners in order, whichever direction the
			// drag went.
			Rect cornerRect = new Rect(fixedPoint, corner);
			CoerceRect(ref cornerRect);
			CropRect = cornerRect;
		}
		protected Size ComputeSizeFromScaledDimensions(double scaledWidth, double scaledHeight)
		{
			Size result = new Size(global::System.Math.Abs(scaledWidth), global::System.Math.Abs(scaledHeight));
			double minimumSize = 0.0;
			// With minimumSize at 0 this only takes absolute values, and a size never drops below zero.
			result.Width = global::System.Math.Max(global::System.Math.Min(_actionStartCropRect.Width, minimumSize), result.Width);
			result.Height = global::System.Math.Max(global::System.Math.Min(_actionStartCropRect.Height, minimumSize), result.Height);
			return result;
		}
		protected Size ComputeNewSize(CropHandle handle, Vector scale, Point dragStartPosition, Point dragCurrentPosition)
		{
			bool widthIsZero = global::System.Math.Abs(_actionStartCropRect.Width) < 1E-06;
			bool heightIsZero = global::System.Math.Abs(_actionStartCropRect.Height) < 1E-06;
			// If the snapshot width or height is about zero, scaling it would always give zero, so
			// the raw pointer travel on that axis is used instead: a zero-width start dragged 30
			// px to the right gives a width of 30.
			bool useDragWidth = handle != CropHandle.Top && handle != CropHandle.Bottom && widthIsZero;
			bool useDragHeight = handle != CropHandle.Left && handle != CropHandle.Right && heightIsZero;
			double scaledWidth;
			double scaledHeight;
			if (useDragWidth)
			{
				scaledWidth = dragCurrentPosition.X - dragStartPosition.X;
			}
			else
			{
				scaledWidth = _actionStartCropRect.Width * scale.X;
			}
			if (useDragHeight)
			{
				scaledHeight = dragCurrentPosition.Y - dragStartPosition.Y;
			}
			else
			{
				scaledHeight = _actionStartCropRect.Height * scale.Y;
			}
			return ComputeSizeFromScaledDimensions(scaledWidth, scaledHeight);
		}
		public double GetAngle(Point point, Point center)
		{
			// Angle of point around center from Atan2, converted by ToDegrees; the point (0,10)
			// around the origin gives 90.
			return global::System.Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
		}
		public void ChangeAngle(double change)
		{
			double valueToClamp = _actionStartAngle + change;
			// Writes _angle directly, without raising Angle or running UpdateGeometry, so
			// Transform and the frustums keep the old angle until a later Angle or CropRect change
			// runs UpdateGeometry.
			_angle = valueToClamp.Clamp(-45.0, 45.0);
		}
		public int PixelWidth => _pixelWidth;
		public int PixelHeight => _pixelHeight;
		/// <summary>
		/// Matches the centre of Bounds as the constructor sets it, since those bounds start at the
		/// origin and span the pixel size.
		/// </summary>
		public Point RotationCenter => new Point(PixelWidth * 0.5, PixelHeight * 0.5);
		public void Create(Point start, Point current)
		{
			Rect rect = new Rect(start, current);
			double aspect = rect.Aspect();
			// The two points may be given in any order. A drag with zero width or height gives a
			// zero, NaN or infinite aspect, so resizing is turned off, because GetLargestCropSize
			// throws on a zero or NaN aspect.
			bool canResize = !aspect.IsZero() && !double.IsNaN(aspect) && !double.IsInfinity(aspect);
			CropRect = ValidateInputCropRect(rect, Angle, allowResize: canResize);
		}
		public void Straighten(Point start, Point current)
		{
			Vector line = current - start;
			double angle = 0.0;
			// The longer axis decides whether the line is taken as horizontal or vertical.
			// Flipping it so that X, or Y, is positive keeps the result within ±45: (100,10) gives
			// about 5.71, and (10,-100) is flipped to (-10,100), which gives about 95.71 − 90 =
			// 5.71.
			if (line.X.Abs() > line.Y.Abs())
			{
				if (line.X < 0.0)
				{
					line = -line;
				}
				angle = GetAngle(new Point(line.X, line.Y), default(Point));
			}
			else
			{
				if (line.Y < 0.0)
				{
					line = -line;
				}
				angle = GetAngle(new Point(line.X, line.Y), default(Point)) - 90.0;
			}
			// The line's tilt is subtracted from the current angle: from an Angle of 0, a tilt of
			// 5.71 gives -5.71.
			angle = Angle - angle;
			Angle = angle.Clamp(-45.0, 45.0);
			// Angle is already set, so BeginAction's start angle equals the clamped target, and
			// Rotate's turn clamps to zero whatever the value. The call therefore only fits
			// CropRect to the new angle, with resizing allowed.
			BeginAction(CropHandle.OutsideRect, default(Point));
			Rotate(angle);
			EndAction();
		}
	}
}
