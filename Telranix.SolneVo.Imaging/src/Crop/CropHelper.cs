using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Telranix.SolneVo.Imaging.Crop
{
	/// <summary>
	/// Keeps a crop frame valid over a picture rotated about its centre. CropRect is kept in
	/// unrotated image coordinates, and Transform maps it into the rotated view. The geometry
	/// properties raise PropertyChanged so bound views can follow.
	/// </summary>
	public class CropHelper : INotifyPropertyChanged
	{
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
		private bool _notEmpty;
		private PropertyChangedEventHandler _propertyChanged;
		private bool _isChanging;
		private bool _changePending;
		private double _angle;
		private Rect _cropRect;
		private bool _constrained;
		private double _aspect;
		private Rect _bounds;
		private Matrix _transform;
		private Rect _transformedBounds;
		private Rect _constrainedBounds;
		private Frustum _frustum;
		private Size _largestCropSize;
		private Rect _aspectBounds;
		private Frustum _constrainedFrustum;
		private double _actionStartAngle;
		private bool _isInAction;
		private Rect _actionStartCropRect;
		private double _actionStartPointerAngle;
		private Point _actionStartCenter;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Subscribing without a lock: combine with the current list, then publish only if
				// no other thread swapped the list in between. Otherwise retry against the fresh
				// value.
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler assumed;
				do
				{
					assumed = handler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Combine(assumed, value);
					handler = global::System.Threading.Interlocked.CompareExchange(ref _propertyChanged, value2, assumed);
				}
				while (handler != assumed);
			}
			remove
			{
				// Same compare-and-retry loop as add, so concurrent unsubscribes are not lost.
				PropertyChangedEventHandler handler = _propertyChanged;
				PropertyChangedEventHandler assumed;
				do
				{
					assumed = handler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)global::System.Delegate.Remove(assumed, value);
					handler = global::System.Threading.Interlocked.CompareExchange(ref _propertyChanged, value2, assumed);
				}
				while (handler != assumed);
			}
		}
		public Vector BoundsToTransformedBoundsOffset => Bounds.TopLeft - TransformedBounds.TopLeft;
		public Vector TransformedBoundsToBoundsOffset => TransformedBounds.TopLeft - Bounds.TopLeft;
		public Int32Rect CropRectInTransformedBoundsCoordinates
		{
			get
			{
				Rect newRect = CropRect;
				newRect.Offset(BoundsToTransformedBoundsOffset);
				// With notEmpty the rect is rounded outward, so the integer rect covers every
				// partly covered pixel. Otherwise each edge is rounded to the nearest pixel.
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
				Matrix transform = default(Matrix);
				// Translates so the crop's top-left lands on the bounds origin. With Bounds at 0,0
				// and crop at (120,80), the offset is (-120,-80).
				transform.Translate(Bounds.X - CropRect.TopLeft.X, Bounds.Y - CropRect.TopLeft.Y);
				return transform;
			}
		}
		public CropHelper(int pixelWidth, int pixelHeight, double angle, Rect cropRect, bool notEmpty = false)
		{
			// A zero width or height would give a zero aspect, and GetLargestCropSize throws on
			// that, so it is rejected up front.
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
			_cropRect = cropRect;
			UpdateGeometry();
			// The incoming crop may be larger than fits at this angle. Aspect-constrained coercion
			// shrinks it around its centre and then moves it inside.
			CoerceCropRect(constrainAspectRatio: true);
		}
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
			Angle = 0.0;
			CropRect = _bounds;
			UpdateGeometry();
		}
		private void UpdateGeometry()
		{
			// Between BeginChange and EndChange, derived geometry is not rebuilt. Only a flag is
			// set, and EndChange uses it to raise Angle and CropRect once.
			if (_isChanging)
			{
				_changePending = true;
				return;
			}
			double aspect = CropRect.Aspect();
			// A degenerate crop falls back to a square aspect, because GetLargestCropSize throws
			// on a zero aspect.
			Aspect = ((aspect.IsZero() || double.IsNaN(aspect) || double.IsInfinity(aspect)) ? 1.0 : aspect);
			Matrix transform = Matrix.Identity;
			// WPF rotates in degrees, here about the image centre, so the rotated picture stays
			// centred in Bounds.
			transform.RotateAt(Angle, _bounds.Center().X, _bounds.Center().Y);
			Transform = transform;
			TransformedBounds = _transform.Transform(Bounds);
			Frustum frustum = new Frustum(Bounds);
			frustum.Transform(_transform);
			Frustum = frustum;
			// LargestCropSize must follow Frustum, because GetLargestCropSize clips against the
			// Frustum property just assigned.
			LargestCropSize = GetLargestCropSize(_aspect);
			Rect rect = Transform.Transform(CropRect);
			// This is the area the crop centre may occupy: Bounds shrunk by half the rotated
			// crop's bounding box on each side, and never negative. For bounds of 1000x800 and a
			// rotated crop box of 400x300, it is (200,150) with size 600x500.
			ConstrainedBounds = new Rect(_bounds.X + rect.Width * 0.5, _bounds.Y + rect.Height * 0.5, (_bounds.Width - rect.Width).Max(0.0), (_bounds.Height - rect.Height).Max(0.0));
			Frustum frustum2 = new Frustum(_constrainedBounds);
			frustum2.Transform(_transform);
			ConstrainedFrustum = frustum2;
		}
		public bool CoerceRect(ref Rect cropRect)
		{
			Rect outRect = Transform.Transform(cropRect);
			double num = _bounds.Width - outRect.Width;
			double num2 = _bounds.Height - outRect.Height;
			double num3 = 0.0;
			double num4 = 0.0;
			// The centre region keeps at least 1.001 px per axis so its frustum never collapses.
			// Any shortfall is taken off the crop instead. For a bounds width of 1000 and a
			// rotated width of 1000.5, num is -0.5, so the crop loses 1.501 px of width.
			if (num < 1.001)
			{
				num3 = 1.001 - num;
				num = 1.001;
			}
			if (num2 < 1.001)
			{
				num4 = 1.001 - num2;
				num2 = 1.001;
			}
			Frustum frustum = new Frustum(new Rect(_bounds.Center().X - num * 0.5, _bounds.Center().Y - num2 * 0.5, num, num2));
			frustum.Transform(_transform);
			bool flag = false;
			// Crop size never drops below 1 px after that shrink.
			cropRect = new Rect(cropRect.X, cropRect.Y, global::System.Math.Max(1.0, cropRect.Width - num3), global::System.Math.Max(1.0, cropRect.Height - num4));
			Point point = cropRect.Center();
			int num5 = 0;
			Plane2D planeHit = default(Plane2D);
			// At most four projections, one per side of the frustum. Each step moves the centre
			// onto the nearest plane it lies outside.
			while (num5 < 4 && frustum.GetNearestPlane(point, out planeHit))
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
				num5++;
				flag = true;
			}
			// Only the centre moved. The size set above is kept, and the rect is rebuilt around
			// the new centre.
			cropRect = new Rect(point.X - cropRect.Width * 0.5, point.Y - cropRect.Height * 0.5, cropRect.Width, cropRect.Height);
			return flag;
		}
		public bool CoerceCropRect(bool constrainAspectRatio)
		{
			Plane2D planeHit = default(Plane2D);
			bool result = false;
			Point point = CropRect.Center();
			int num;
			// An oversized crop is replaced by LargestCropSize, centred on the old centre. Its
			// aspect then follows the picture, not the old rect.
			if (constrainAspectRatio && (CropRect.Width > LargestCropSize.Width || CropRect.Height > LargestCropSize.Height))
			{
				CropRect = new Rect(point.X - LargestCropSize.Width * 0.5, point.Y - LargestCropSize.Height * 0.5, LargestCropSize.Width, LargestCropSize.Height);
				Rect rect = _transform.Transform(_cropRect);
				double num2 = _bounds.Width - rect.Width;
				double num3 = _bounds.Height - rect.Height;
				// Same 1.001 px floor as CoerceRect, so the temporary centre region is never
				// empty.
				if (num2 < 1.001)
				{
					num2 = 1.001;
				}
				if (num3 < 1.001)
				{
					num3 = 1.001;
				}
				_constrainedBounds = new Rect(_bounds.Center().X - num2 * 0.5, _bounds.Center().Y - num3 * 0.5, num2, num3);
				_constrainedFrustum = new Frustum(_constrainedBounds);
				_constrainedFrustum.Transform(_transform);
				result = true;
			}
			for (num = 0; num < 4 && _constrainedFrustum.GetNearestPlane(point, out planeHit); num++)
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
				result = true;
			}
			// The CropRect setter runs UpdateGeometry, and the lines below then rebuild the centre
			// region from the final size.
			CropRect = new Rect(point.X - CropRect.Width * 0.5, point.Y - CropRect.Height * 0.5, CropRect.Width, CropRect.Height);
			Rect rect2 = _transform.Transform(_cropRect);
			_constrainedBounds = new Rect(_bounds.X + rect2.Width * 0.5, _bounds.Y + rect2.Height * 0.5, (_bounds.Width - rect2.Width).Max(0.0), (_bounds.Height - rect2.Height).Max(0.0));
			_constrainedFrustum = new Frustum(_constrainedBounds);
			_constrainedFrustum.Transform(_transform);
			return result;
		}
		public Rect ValidateInputCropRect(Rect cropRect, double angle, bool allowResize)
		{
			Point point = cropRect.Center();
			Size size = cropRect.Size;
			bool result = false;
			if (allowResize)
			{
				// Resizing keeps the requested aspect and shrinks only when either side exceeds
				// what fits at that aspect.
				Size largestCropSize = GetLargestCropSize(cropRect.Aspect());
				if (size.Width > largestCropSize.Width || size.Height > largestCropSize.Height)
				{
					size = largestCropSize;
					result = true;
				}
			}
			Matrix identity = Matrix.Identity;
			identity.RotateAt(angle, Bounds.Center().X, Bounds.Center().Y);
			// Only the size of the rotated box matters here. It sets how far the centre must stay
			// from the image edges at the given angle.
			Size size2 = identity.Transform(new Rect(size)).Size;
			Frustum frustum = new Frustum(new Rect(Bounds.X + size2.Width * 0.5, Bounds.Y + size2.Height * 0.5, (Bounds.Width - size2.Width).Max(0.0), (Bounds.Height - size2.Height).Max(0.0)));
			frustum.Transform(identity);
			int num = 0;
			Plane2D planeHit = default(Plane2D);
			// After four corrections a centre still outside by more than 1e-6 means the rect
			// cannot fit at all, so this throws. Smaller residues are accepted.
			while (frustum.GetNearestPlane(point, out planeHit))
			{
				double signedDistanceFromPoint = planeHit.GetSignedDistanceFromPoint(point);
				if (num < 4)
				{
					point += planeHit.Normal * (0.0 - signedDistanceFromPoint);
					num++;
					result = true;
					continue;
				}
				if (!(global::System.Math.Abs(signedDistanceFromPoint) > 1E-06))
				{
					break;
				}
				throw new global::System.InvalidOperationException("CropRect is too big");
			}
			// When nothing was clamped, the caller's rect comes back unchanged, with no rounding
			// from the centre and size rebuild.
			if (!result)
			{
				return cropRect;
			}
			return new Rect(point.X - size.Width * 0.5, point.Y - size.Height * 0.5, size.Width, size.Height);
		}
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
			// Largest rect of this aspect in the unrotated bounds, centred. Its two diagonals are
			// clipped by the rotated picture. The corners of the shorter clipped diagonal span the
			// size that fits at any angle.
			Size size = Bounds.Size.Constrain(aspect, false, true);
			// This writes the field directly, so no AspectBounds change notification is raised.
			Rect rect2 = (_aspectBounds = new Rect((Bounds.Width - size.Width) * 0.5, (Bounds.Height - size.Height) * 0.5, size.Width, size.Height));
			Point[] array = Frustum.IntersectPolygon(new Point[2]
			{
				rect2.TopLeft,
				rect2.BottomRight
			});
			Point[] array2 = Frustum.IntersectPolygon(new Point[2]
			{
				rect2.TopRight,
				rect2.BottomLeft
			});
			if (array.Count() >= 2)
			{
				Rect rect = new Rect(array[0], array[1]);
				if (array2.Count() >= 2)
				{
					Rect rect3 = new Rect(array2[0], array2[1]);
					// On ties the second diagonal wins. Either way the narrower result is
					// returned, because only it fits on both diagonals.
					if (!(rect.Width < rect3.Width))
					{
						return rect3.Size;
					}
					return rect.Size;
				}
				return rect.Size;
			}
			if (array2.Count() >= 2)
			{
				Rect rect4 = new Rect(array2[0], array2[1]);
				return rect4.Size;
			}
			// This is reached only when neither diagonal crosses the rotated picture.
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
				_isInAction = value;
			}
		}
		public void BeginAction(CropHandle handle, Point pointerPosition)
		{
			IsInAction = true;
			_actionStartAngle = _angle;
			_actionStartCropRect = _cropRect;
			_actionStartCenter = _actionStartCropRect.Center();
			// The pointer angle is recorded only for OutsideRect. Rotate(Point, Point) relies on
			// it as its zero.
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
			// Angles are limited to ±45 degrees.
			return global::System.Math.Max(-45.0, global::System.Math.Min(45.0, angle));
		}
		public void Move(Point start, Point current)
		{
			Vector vector = current - start;
			Rect cropRect = _actionStartCropRect;
			cropRect.Offset(vector.X, vector.Y);
			CropRect = ValidateInputCropRect(cropRect, Angle, allowResize: false);
		}
		public void Rotate(Point start, Point current)
		{
			// Rotation is the pointer's angular travel since BeginAction. It is clamped so the
			// total stays within ±45: a start of 30 with a drag of +20 gives 15.
			double a = GetAngle(current, _actionStartCropRect.Center()) - _actionStartPointerAngle;
			a = a.Clamp(-45.0 - _actionStartAngle, 45.0 - _actionStartAngle);
			Matrix identity = Matrix.Identity;
			identity.RotateAt(a, Bounds.Center().X, Bounds.Center().Y);
			Rect cropRect = _actionStartCropRect;
			// The crop centre is carried round the image centre by the same delta, so it stays
			// over the same picture content before validation.
			cropRect.Offset(identity.Transform(_actionStartCropRect.Center()) - _actionStartCropRect.Center());
			double angle = _actionStartAngle + a;
			Angle = ValidateInputAngle(angle);
			CropRect = ValidateInputCropRect(cropRect, angle, allowResize: true);
		}
		public void Rotate(double currentAngle)
		{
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
			// Rays run from the fixed point through each corner. The smallest positive hit on any
			// frustum plane is the largest uniform scale that keeps every corner inside. If
			// nothing is hit, the scale is 1.
			Ray ray = new Ray(fixedPoint, cropRect.TopLeft - fixedPoint);
			Ray ray2 = new Ray(fixedPoint, cropRect.TopRight - fixedPoint);
			Ray ray3 = new Ray(fixedPoint, cropRect.BottomRight - fixedPoint);
			Ray ray4 = new Ray(fixedPoint, cropRect.BottomLeft - fixedPoint);
			Ray[] array = new Ray[4];
			array[0] = ray;
			array[1] = ray2;
			array[2] = ray3;
			array[3] = ray4;
			Ray[] array2 = array;
			double result = 1.0;
			double num = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				Ray[] array3 = array2;
				foreach (Ray ray5 in array3)
				{
					if (plane.IntersectWithRay(ray5, out scale) && scale > 0.0 && scale < num)
					{
						num = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMinScaleX(Rect cropRect, bool left, double minWidth = 8.0)
		{
			return minWidth / cropRect.Width;
		}
		public double GetMinScale(Rect cropRect, Point fixedPoint)
		{
			// Sets a 4 px minimum on the larger ratio, capped at 1 so a crop already under 4 px is
			// not forced to grow.
			double val = 4.0 / cropRect.Width;
			double val2 = 4.0 / cropRect.Height;
			return global::System.Math.Min(1.0, global::System.Math.Max(val, val2));
		}
		public double GetMaxScaleX(Rect cropRect, bool left)
		{
			List<Ray> list = new List<Ray>();
			if (left)
			{
				list.Add(new Ray(cropRect.TopRight, cropRect.TopLeft - cropRect.TopRight));
				list.Add(new Ray(cropRect.BottomRight, cropRect.BottomLeft - cropRect.BottomRight));
			}
			else
			{
				list.Add(new Ray(cropRect.TopLeft, cropRect.TopRight - cropRect.TopLeft));
				list.Add(new Ray(cropRect.BottomLeft, cropRect.BottomRight - cropRect.BottomLeft));
			}
			double result = 1.0;
			double num = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray item in list)
				{
					// Hits at a scale of 1e-6 or less are ignored, because a ray starting on a
					// plane would otherwise report a zero scale.
					if (plane.IntersectWithRay(item, out scale) && scale > 9.9999997473787516E-07 && scale < num)
					{
						num = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMaxScaleY(Rect cropRect, bool top)
		{
			List<Ray> list = new List<Ray>();
			if (top)
			{
				list.Add(new Ray(cropRect.BottomLeft, cropRect.TopLeft - cropRect.BottomLeft));
				list.Add(new Ray(cropRect.BottomRight, cropRect.TopRight - cropRect.BottomRight));
			}
			else
			{
				list.Add(new Ray(cropRect.TopLeft, cropRect.BottomLeft - cropRect.TopLeft));
				list.Add(new Ray(cropRect.TopRight, cropRect.BottomRight - cropRect.TopRight));
			}
			double result = 1.0;
			double num = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray item in list)
				{
					if (plane.IntersectWithRay(item, out scale) && scale > 9.9999997473787516E-07 && scale < num)
					{
						num = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public double GetMaxScale(Point fixedPoint, Vector vector)
		{
			List<Ray> list = new List<Ray>();
			list.Add(new Ray(fixedPoint, vector));
			list.Add(new Ray(fixedPoint, new Vector(vector.X, 0.0)));
			list.Add(new Ray(fixedPoint, new Vector(0.0, vector.Y)));
			double result = 1.0;
			double num = double.PositiveInfinity;
			double scale = 0.0;
			foreach (Plane2D plane in Frustum.Planes)
			{
				foreach (Ray item in list)
				{
					if (plane.IntersectWithRay(item, out scale) && scale > 9.9999997473787516E-07 && scale < num)
					{
						num = scale;
						result = scale;
					}
				}
			}
			return result;
		}
		public Vector GetMaxScaleXY(Point fixedPoint, Vector vector)
		{
			Vector vector2 = new Vector(vector.X, 0.0);
			Vector vector3 = new Vector(0.0, vector.Y);
			Point p = fixedPoint + vector;
			Ray r = new Ray(fixedPoint, vector2);
			Ray r2 = new Ray(fixedPoint, vector3);
			Ray r3 = new Ray(fixedPoint, vector);
			Vector result = new Vector(1.0, 1.0);
			if (Frustum.IntersectWithRay(r, out var scale) && scale < 1.0)
			{
				result.X = scale;
			}
			if (Frustum.IntersectWithRay(r2, out scale) && scale < 1.0)
			{
				result.Y = scale;
			}
			if (Frustum.IntersectWithRay(r3, out scale) && scale < 1.0)
			{
				Point nearestPointInsideFrustum = Frustum.GetNearestPointInsideFrustum(p);
				// Along the diagonal, each axis is capped by how far the nearest inside point lies
				// from the fixed point on that axis.
				result.X = ((nearestPointInsideFrustum.X - fixedPoint.X) / (p.X - fixedPoint.X)).Min(result.X);
				result.Y = ((nearestPointInsideFrustum.Y - fixedPoint.Y) / (p.Y - fixedPoint.Y)).Min(result.Y);
			}
			return result;
		}
		public void Resize(CropHandle handle, Point start, Point current)
		{
			Point point = GetFixedPoint(handle, _actionStartCropRect);
			Point handlePoint = GetHandlePoint(handle, _actionStartCropRect);
			// The grab offset between the pointer and the handle is removed, so the handle does
			// not jump to the pointer at the first move.
			Vector vector = handlePoint - start;
			start += vector;
			current += vector;
			Vector vector2 = current - start;
			Vector vector3 = new Vector(1.0, 1.0);
			bool widthIsZero = global::System.Math.Abs(_actionStartCropRect.Width) < 1E-06;
			bool heightIsZero = global::System.Math.Abs(_actionStartCropRect.Height) < 1E-06;
			if (Constrained && !widthIsZero && !heightIsZero)
			{
				vector3.Y = (vector3.X = 0.0);
			}
			if (handle != CropHandle.Top && handle != CropHandle.Bottom)
			{
				double num2 = start.X - point.X;
				if ((global::System.Math.Abs(num2) < 1E-06) | widthIsZero)
				{
					vector3.X = 1.0;
					if (current.X - start.X < 0.0)
					{
						vector3.X = 0.0 - vector3.X;
					}
				}
				else
				{
					// Scale is the distance from the fixed point now divided by the distance at
					// the start. With fixed x=100, start 300 and current 400, it is 1.5.
					vector3.X = (current.X - point.X) / num2;
				}
			}
			if (handle != CropHandle.Left && handle != CropHandle.Right)
			{
				double num3 = start.Y - point.Y;
				// When the start height is zero, the scale is ±1 by drag direction, because the
				// ratio cannot be taken.
				if ((global::System.Math.Abs(num3) < 1E-06) | heightIsZero)
				{
					vector3.Y = 1.0;
					if (current.Y - start.Y < 0.0)
					{
						vector3.Y = 0.0 - vector3.Y;
					}
				}
				else
				{
					vector3.Y = (current.Y - point.Y) / num3;
				}
			}
			if (handle == CropHandle.Left || handle == CropHandle.Top || handle == CropHandle.Right || handle == CropHandle.Bottom)
			{
				Matrix identity = Matrix.Identity;
				// If the drag crosses the fixed point, the start rect is mirrored first, so the
				// limits are measured on the side the crop will occupy.
				Vector vector4 = new Vector((vector3.X < 0.0) ? (-1.0) : 1.0, (vector3.Y < 0.0) ? (-1.0) : 1.0);
				identity.ScaleAt(vector4.X, vector4.Y, point.X, point.Y);
				Point topLeft = _actionStartCropRect.TopLeft;
				Point bottomRight = _actionStartCropRect.BottomRight;
				Rect rectBounds = new Rect(identity.Transform(topLeft), identity.Transform(bottomRight));
				if (Constrained && !widthIsZero && !heightIsZero)
				{
					// Constrained edge drags scale both axes by the larger factor, which keeps the
					// aspect, then cap it by the frustum limit.
					double val = global::System.Math.Max(global::System.Math.Abs(vector3.X), global::System.Math.Abs(vector3.Y));
					double maxScale = GetMaxScale(rectBounds, point);
					val = global::System.Math.Min(val, maxScale);
					vector3.X = ((vector3.X < 0.0) ? (0.0 - val) : val);
					vector3.Y = ((vector3.Y < 0.0) ? (0.0 - val) : val);
				}
				else
				{
					double num4 = global::System.Math.Abs(vector3.X);
					double num5 = global::System.Math.Abs(vector3.Y);
					if (handle == CropHandle.Left || handle == CropHandle.Right)
					{
						double maxScaleX = GetMaxScaleX(rectBounds, current.X < point.X);
						double minScaleX = GetMinScaleX(rectBounds, current.X < point.X);
						num4 = num4.Clamp(minScaleX, maxScaleX);
					}
					if (handle == CropHandle.Top || handle == CropHandle.Bottom)
					{
						double maxScaleY = GetMaxScaleY(rectBounds, current.Y < point.Y);
						num5 = global::System.Math.Min(num5, maxScaleY);
					}
					vector3.X = ((vector3.X < 0.0) ? (0.0 - num4) : num4);
					vector3.Y = ((vector3.Y < 0.0) ? (0.0 - num5) : num5);
				}
				identity = Matrix.Identity;
				identity.ScaleAt(vector3.X, vector3.Y, point.X, point.Y);
				Rect outRect = identity.Transform(_actionStartCropRect);
				CoerceRect(ref outRect);
				CropRect = outRect;
				return;
			}
			Point point2 = handlePoint + vector2;
			Vector vector5 = point2 - point;
			Vector size = new Vector(global::System.Math.Abs(vector5.X), global::System.Math.Abs(vector5.Y));
			Vector vector6 = new Vector((vector5.X < 0.0) ? (-1.0) : 1.0, (vector5.Y < 0.0) ? (-1.0) : 1.0);
			Size size2 = new Size(size.X, size.Y);
			if (Constrained)
			{
				// Corner drags under constraint snap to the start aspect. Direction comes back
				// from the sign vector.
				size2 = size2.Constrain(_actionStartCropRect.Aspect(), true, false);
				point2.X = point.X + size2.Width * vector6.X;
				point2.Y = point.Y + size2.Height * vector6.Y;
				vector5 = point2 - point;
				double maxScale2 = GetMaxScale(point, vector5);
				if (maxScale2 < 1.0)
				{
					vector5 *= maxScale2;
					// A NaN scale leaves the crop as it was for this move.
					if (double.IsNaN(vector5.X) || double.IsNaN(vector5.Y))
					{
						return;
					}
					point2 = point + vector5;
				}
			}
			else
			{
				Vector maxScaleXY = GetMaxScaleXY(point, vector5);
				if (maxScaleXY.X < 1.0)
				{
					vector5.X *= maxScaleXY.X;
				}
				if (maxScaleXY.Y < 1.0)
				{
					vector5.Y *= maxScaleXY.Y;
				}
				point2 = point + vector5;
			}
			Rect outRect2 = new Rect(point, point2);
			CoerceRect(ref outRect2);
			CropRect = outRect2;
		}
		protected Size ComputeSizeFromScaledDimensions(double scaledWidth, double scaledHeight)
		{
			Size result = new Size(global::System.Math.Abs(scaledWidth), global::System.Math.Abs(scaledHeight));
			double num = 0.0;
			// With num at 0 this only takes absolute values, and a size never drops below zero.
			result.Width = global::System.Math.Max(global::System.Math.Min(_actionStartCropRect.Width, num), result.Width);
			result.Height = global::System.Math.Max(global::System.Math.Min(_actionStartCropRect.Height, num), result.Height);
			return result;
		}
		protected Size ComputeNewSize(CropHandle handle, Vector scale, Point dragStartPosition, Point dragCurrentPosition)
		{
			bool num = global::System.Math.Abs(_actionStartCropRect.Width) < 1E-06;
			bool flag = global::System.Math.Abs(_actionStartCropRect.Height) < 1E-06;
			bool flag2 = handle != CropHandle.Top && handle != CropHandle.Bottom && num;
			bool flag3 = handle != CropHandle.Left && handle != CropHandle.Right && flag;
			double scaledWidth;
			double scaledHeight;
			if (flag2)
			{
				scaledWidth = dragCurrentPosition.X - dragStartPosition.X;
			}
			else
			{
				scaledWidth = _actionStartCropRect.Width * scale.X;
			}
			if (flag3)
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
			// Angle in degrees from +X. With y down, positive values run clockwise on screen.
			return global::System.Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
		}
		public void ChangeAngle(double change)
		{
			double valueToClamp = _actionStartAngle + change;
			// Writes the field directly, so it raises no notification and runs no geometry update.
			_angle = valueToClamp.Clamp(-45.0, 45.0);
		}
		public int PixelWidth => _pixelWidth;
		public int PixelHeight => _pixelHeight;
		public Point RotationCenter => new Point(PixelWidth * 0.5, PixelHeight * 0.5);
		public void Create(Point start, Point current)
		{
			Rect rect = new Rect(start, current);
			double aspect = rect.Aspect();
			bool canResize = !aspect.IsZero() && !double.IsNaN(aspect) && !double.IsInfinity(aspect);
			CropRect = ValidateInputCropRect(rect, Angle, allowResize: canResize);
		}
		public void Straighten(Point start, Point current)
		{
			Vector vector = current - start;
			double val = 0.0;
			// The dominant axis decides whether the drawn line means horizontal or vertical.
			// Flipping keeps the angle within ±90: dragging (100,10) measures 5.71 degrees, so
			// Angle drops by 5.71.
			if (vector.X.Abs() > vector.Y.Abs())
			{
				if (vector.X < 0.0)
				{
					vector = -vector;
				}
				val = GetAngle(new Point(vector.X, vector.Y), default(Point));
			}
			else
			{
				if (vector.Y < 0.0)
				{
					vector = -vector;
				}
				val = GetAngle(new Point(vector.X, vector.Y), default(Point)) - 90.0;
			}
			val = Angle - val;
			Angle = val.Clamp(-45.0, 45.0);
			// Angle is already set here, so the action starts from the new angle. Rotate then
			// mainly re-validates the crop for it.
			BeginAction(CropHandle.OutsideRect, default(Point));
			Rotate(val);
			EndAction();
		}
	}
}
