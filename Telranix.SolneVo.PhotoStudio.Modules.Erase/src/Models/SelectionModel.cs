/*
 * Keeps an image selection as a WPF Geometry in pixel coordinates, together with the image size it
 * is clipped against. Every shape, brush, invert, transform and crop operation builds or combines
 * geometry and then assigns the Geometry property. That assignment recomputes the cached IsEmpty,
 * IsFull and Bounds state and raises the Changed event. Batch operations (Crop, Load, Set) wrap
 * several assignments in SuspendUpdates/ResumeUpdates, so the state is recomputed once and a
 * single Changed event carries the geometry from before the batch. The selection can be read back
 * as a rendered Gray8 or Indexed8 mask through CopyPixels and Rasterize, or as an XML attribute
 * string through Save and Load.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public class SelectionModel : NotificationObject
{
	/// <summary>
	/// Assigned in the static constructor to an Int32Rect with int.MaxValue width and height.
	/// </summary>
	private static readonly Int32Rect UnboundedRect;

	/// <summary>
	/// Tolerance used when combining, flattening and testing geometry, in absolute pixel units
	/// (1.0), so curved edges are approximated to within one pixel.
	/// </summary>
	private static readonly double FlatteningTolerance;

	private double _brushRadius;

	private SelectionCombineMode _brushMode;

	/// <summary>
	/// Per-stroke helper created by BeginBrush and dropped by EndBrush; Brush feeds each new centre
	/// into it and dabs a circle at every point it returns.
	/// </summary>
	private BrushStroke _brushStroke;

	/// <summary>
	/// While true, UpdateState only records that something changed and OnChanged stays silent;
	/// ResumeUpdates then does the deferred work once.
	/// </summary>
	private bool _isUpdateSuspended;

	private bool _isTransforming;

	/// <summary>
	/// Snapshot of the geometry taken by BeginTransform; while transforming, each Transform call is
	/// applied to this snapshot rather than to the current geometry.
	/// </summary>
	private Geometry _transformOrigin;

	/// <summary>
	/// Shared "something changed" flag used in three ways: by brush strokes, by transform sessions
	/// and by suspended batches. Each of BeginTransform and SuspendUpdates resets it.
	/// </summary>
	private bool _hasChanged;

	private int _pixelWidth;

	private int _pixelHeight;

	private Geometry _geometry;

	private Rect _bounds;

	private bool _isEmpty;

	private bool _isFull;

	private bool _isDrawing;

	/// <summary>
	/// Geometry from before a suspended batch, reported as the old value in the single Changed
	/// event ResumeUpdates raises.
	/// </summary>
	private Geometry _suspendedGeometry;

	/// <summary>
	/// End point of the previous brush segment, which is where LineBrush starts its next widened
	/// line.
	/// </summary>
	private Point _lastBrushPoint;

	public event GeometrySelectionChangedEventHandler Changed;

	public int PixelWidth
	{
		get
		{
			return _pixelWidth;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _pixelWidth, value, "PixelWidth");
		}
	}

	public int PixelHeight
	{
		get
		{
			return _pixelHeight;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _pixelHeight, value, "PixelHeight");
		}
	}

	public Geometry Geometry
	{
		get
		{
			return _geometry;
		}
		set
		{
			// The old value is captured before the set, because SetAndRaisePropertyChanged
			// overwrites the field.
			Geometry oldGeometry = _geometry;
			// State and event work happens only when the setter reports an actual change, so
			// assigning the same geometry again is silent.
			if (SetAndRaisePropertyChanged(ref _geometry, value, "Geometry"))
			{
				UpdateState();
				OnChanged(oldGeometry, _geometry);
			}
		}
	}

	public Rect Bounds
	{
		get
		{
			return _bounds;
		}
		// The stored bounds are always clipped to the image. For example, geometry bounds
		// (-10,-10,50,50) on a 100x100 image are stored as (0,0,40,40).
		private set
		{
			Rect imageRect = new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight);
			Rect clippedBounds = value;
			clippedBounds.Intersect(imageRect);
			SetAndRaisePropertyChanged(ref _bounds, clippedBounds, "Bounds");
		}
	}

	/// <summary>
	/// Whole-pixel version of Bounds, rounded outward so partly covered pixels are included.
	/// </summary>
	public Int32Rect PixelBounds => Bounds.AsInt32RectRoundOut();

	public bool IsEmpty
	{
		get
		{
			return _isEmpty;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _isEmpty, value, "IsEmpty");
		}
	}

	public bool IsFull
	{
		get
		{
			return _isFull;
		}
		private set
		{
			SetAndRaisePropertyChanged(ref _isFull, value, "IsFull");
		}
	}

	public Rect ImageBounds => new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight);

	public bool IsObviouslyEmpty => Geometry.IsObviouslyEmpty();

	public bool IsFullOrEmpty
	{
		get
		{
			if (!IsFull)
			{
				return IsEmpty;
			}
			return true;
		}
	}

	public bool IsDrawing
	{
		get
		{
			return _isDrawing;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _isDrawing, value, "IsDrawing");
		}
	}

	static SelectionModel()
	{
		UnboundedRect = new Int32Rect(0, 0, int.MaxValue, int.MaxValue);
		FlatteningTolerance = 1.0;
	}

	public SelectionModel(int width, int height)
	{
		_isEmpty = true;
		_pixelWidth = width;
		_pixelHeight = height;
	}

	protected virtual void OnChanged(Geometry oldGeometry, Geometry newGeometry)
	{
		if (!_isUpdateSuspended)
		{
			Changed?.Invoke(this, new GeometrySelectionChangedEventArgs(oldGeometry, newGeometry));
		}
	}

	/// <summary>
	/// Derives the cached flags from the geometry. A selection counts as empty when it does not
	/// meet the image within 0.25 px, so geometry lying wholly outside the image is empty. It
	/// counts as full when it covers the image within FlatteningTolerance.
	/// </summary>
	private void UpdateState()
	{
		if (!_isUpdateSuspended)
		{
			Rect imageBounds = ImageBounds;
			IsEmpty = !IntersectsWith(imageBounds, 0.25);
			IsFull = Contains(imageBounds, FlatteningTolerance);
			// Bounds goes through the clipping setter, so it never extends past the image.
			Bounds = (IsEmpty ? Rect.Empty : Geometry.Bounds);
		}
		else
		{
			_hasChanged = true;
		}
	}

	public bool Clear()
	{
		if (!IsObviouslyEmpty)
		{
			Geometry = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets fields directly instead of going through the Geometry setter, which skips the geometric
	/// containment tests: a rectangle equal to the image is known to be full and non-empty.
	/// </summary>
	public bool SelectAll()
	{
		if (!IsFull)
		{
			Geometry oldGeometry = _geometry;
			Rect imageRect = new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight);
			_geometry = new RectangleGeometry(imageRect);
			RaisePropertyChanged("Geometry");
			Bounds = imageRect;
			IsEmpty = false;
			IsFull = true;
			OnChanged(oldGeometry, _geometry);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only for the general case. The empty→all and full→clear shortcuts return false
	/// even when they changed the selection.
	/// </summary>
	public bool Invert()
	{
		if (IsEmpty)
		{
			SelectAll();
		}
		else if (IsFull)
		{
			Clear();
		}
		else
		{
			Rect imageRect = new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight);
			// Inversion is the image rectangle minus the current selection, so the result is
			// confined to the image.
			Geometry = Geometry.Combine(new RectangleGeometry(imageRect), _geometry, GeometryCombineMode.Exclude, null, FlatteningTolerance, ToleranceType.Absolute).AsStreamGeometry();
			return true;
		}
		return false;
	}

	public bool DrawRectangle(Rect rect, SelectionCombineMode mode)
	{
		return DrawGeometry(new RectangleGeometry(rect), mode);
	}

	public bool DrawRoundedRectangle(Rect rect, double radiusX, double radiusY, SelectionCombineMode mode)
	{
		// The rounded rectangle is flattened to line segments before combining, as the circle and
		// ellipse variants are.
		return DrawGeometry(new RectangleGeometry(rect, radiusX, radiusY).GetFlattenedPathGeometry(), mode);
	}

	public bool DrawCircle(Point center, double radius, SelectionCombineMode mode)
	{
		PathGeometry pathGeometry = new EllipseGeometry(center, radius, radius).GetFlattenedPathGeometry(FlatteningTolerance, ToleranceType.Absolute);
		return DrawGeometry(pathGeometry, mode);
	}

	public bool DrawEllipse(Rect rect, SelectionCombineMode mode)
	{
		PathGeometry pathGeometry = new EllipseGeometry(rect).GetFlattenedPathGeometry(FlatteningTolerance, ToleranceType.Absolute);
		return DrawGeometry(pathGeometry, mode);
	}

	public bool DrawEllipse(Point center, double radiusX, double radiusY, SelectionCombineMode mode)
	{
		PathGeometry pathGeometry = new EllipseGeometry(center, radiusX, radiusY).GetFlattenedPathGeometry(FlatteningTolerance, ToleranceType.Absolute);
		return DrawGeometry(pathGeometry, mode);
	}

	/// <summary>
	/// The points form a closed polygon. The first point is the start and the rest become one
	/// polyline segment. An empty sequence makes First throw.
	/// </summary>
	public bool DrawGeometry(IEnumerable<Point> points, SelectionCombineMode mode)
	{
		PathGeometry pathGeometry = new PathGeometry();
		PathFigure pathFigure = new PathFigure();
		pathGeometry.Figures.Add(pathFigure);
		pathFigure.StartPoint = points.First();
		pathFigure.IsClosed = true;
		PolyLineSegment polyLineSegment = new PolyLineSegment(points.Skip(1), isStroked: true);
		pathFigure.Segments.Add(polyLineSegment);
		return DrawGeometry(pathGeometry, mode);
	}

	/// <summary>
	/// Returns whether the selection changed. Geometry whose bounds miss the image entirely is
	/// ignored.
	/// </summary>
	public bool DrawGeometry(Geometry g, SelectionCombineMode mode)
	{
		if (!g.Bounds.IntersectsWith(ImageBounds))
		{
			return false;
		}
		// On an empty selection the new shape simply becomes the selection. This does not happen
		// during a brush stroke, where each dab must combine with the dabs before it. Replace mode
		// always overwrites.
		if ((IsEmpty && !IsDrawing) || mode == SelectionCombineMode.Replace)
		{
			Geometry = g;
			return true;
		}
		// The containment test lets common cases skip an expensive boolean combine. FullyContains
		// means the selection already encloses g; FullyInside means g encloses the selection;
		// Empty means they don't overlap.
		IntersectionDetail intersectionDetail = ContainsWithDetail(g, FlatteningTolerance);
		switch (mode)
		{
		case SelectionCombineMode.Add:
			if (intersectionDetail == IntersectionDetail.FullyContains)
			{
				// Adding a shape that is already inside the selection changes nothing.
				return false;
			}
			if (intersectionDetail == IntersectionDetail.FullyInside)
			{
				Geometry = g;
				return true;
			}
			break;
		case SelectionCombineMode.Exclude:
			if (intersectionDetail == IntersectionDetail.FullyInside)
			{
				// Excluding a shape that covers the whole selection leaves nothing.
				Geometry = null;
				return true;
			}
			if (intersectionDetail == IntersectionDetail.Empty)
			{
				return false;
			}
			break;
		case SelectionCombineMode.Intersect:
			if (intersectionDetail == IntersectionDetail.FullyContains)
			{
				Geometry = g;
				return true;
			}
			if (intersectionDetail == IntersectionDetail.FullyInside)
			{
				return false;
			}
			if (intersectionDetail == IntersectionDetail.Empty)
			{
				Geometry = null;
				return true;
			}
			break;
		}
		// General case: mode is cast numerically to GeometryCombineMode, so the numeric values of
		// the two enums decide which boolean operation runs.
		CombineGeometry(g, (GeometryCombineMode)mode);
		return true;
	}

	private void CombineGeometry(Geometry geometry, GeometryCombineMode combineMode)
	{
		// A null selection is treated as Geometry.Empty. The result is converted to a
		// StreamGeometry before it is stored.
		Geometry = Geometry.Combine(Geometry ?? Geometry.Empty, geometry, combineMode, null, FlatteningTolerance, ToleranceType.Absolute).AsStreamGeometry();
	}

	/// <summary>
	/// Starts a stroke. The radius is half the size, so size 20 gives radius 10 and a BrushStroke
	/// built with 5. Excluding from an empty selection is a no-op that leaves IsDrawing false.
	/// Calling this again before EndBrush throws.
	/// </summary>
	public bool BeginBrush(Point center, double size, SelectionCombineMode mode)
	{
		if (IsDrawing)
		{
			throw new InvalidOperationException("Already brushing");
		}
		if (IsEmpty && mode == SelectionCombineMode.Exclude)
		{
			return false;
		}
		IsDrawing = true;
		_brushRadius = size * 0.5;
		_brushStroke = new BrushStroke(center, size * 0.25);
		_hasChanged = DrawCircle(center, _brushRadius, mode);
		// Later dabs in this stroke only add or only exclude. Intersect and Replace were applied
		// to the first dab alone and become Add for the rest of the stroke.
		_brushMode = ((mode == SelectionCombineMode.Exclude) ? mode : SelectionCombineMode.Add);
		_lastBrushPoint = center;
		return _hasChanged;
	}

	/// <summary>
	/// Draws one segment from the previous brush point as a capsule: a line widened by a pen of
	/// thickness size with round caps. The mode is applied directly. This segment does not touch
	/// IsDrawing or the stroke helper.
	/// </summary>
	public bool LineBrush(Point endPoint, double size, SelectionCombineMode mode)
	{
		LineGeometry lineGeometry = new LineGeometry(_lastBrushPoint, endPoint);
		Pen pen = new Pen(Brushes.Black, size);
		pen.StartLineCap = PenLineCap.Round;
		pen.EndLineCap = PenLineCap.Round;
		PathGeometry pathGeometry = lineGeometry.GetWidenedPathGeometry(pen);
		_lastBrushPoint = endPoint;
		return DrawGeometry(pathGeometry, mode);
	}

	/// <summary>
	/// Does nothing unless a stroke is active. Returns whether any dab changed the selection and
	/// accumulates that result into _hasChanged for EndBrush.
	/// </summary>
	public bool Brush(Point center)
	{
		bool result = false;
		if (IsDrawing)
		{
			Rect clipBounds = new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight);
			// Dabs whose bounding square misses the image are dropped. With radius 10, a point at
			// (-15,5) spans x -25..-5 and is skipped.
			Point[] strokePoints = (from p in _brushStroke.Append(center)
				where clipBounds.IntersectsWith(new Rect(p.X - _brushRadius, p.Y - _brushRadius, _brushRadius * 2.0, _brushRadius * 2.0))
				select p).ToArray();
			_lastBrushPoint = center;
			for (int i = 0; i < strokePoints.Length; i++)
			{
				Point dabCenter = strokePoints[i];
				result |= DrawCircle(dabCenter, _brushRadius, _brushMode);
			}
			_hasChanged |= result;
		}
		return result;
	}

	/// <summary>
	/// Returns whether anything in the stroke changed the selection. This covers the first dab as
	/// well as the later ones.
	/// </summary>
	public bool EndBrush()
	{
		if (IsDrawing)
		{
			IsDrawing = false;
			_brushStroke = null;
			return _hasChanged;
		}
		return false;
	}

	/// <summary>
	/// An obviously empty selection reports Empty without any geometry test. The Contains and
	/// IntersectsWith overloads below follow the same pattern and return false in that case.
	/// </summary>
	public IntersectionDetail ContainsWithDetail(Geometry geometry, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (!IsObviouslyEmpty)
		{
			return Geometry.FillContainsWithDetail(geometry, tolerance, type);
		}
		return IntersectionDetail.Empty;
	}

	public IntersectionDetail ContainsWithDetail(Rect rect, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (!IsObviouslyEmpty)
		{
			return Geometry.FillContainsWithDetail(new RectangleGeometry(rect), tolerance, type);
		}
		return IntersectionDetail.Empty;
	}

	public bool Contains(Geometry geometry, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (!IsObviouslyEmpty)
		{
			return Geometry.FillContains(geometry, tolerance, type);
		}
		return false;
	}

	public bool Contains(Rect rect, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (!IsObviouslyEmpty)
		{
			return Geometry.FillContains(new RectangleGeometry(rect), tolerance, type);
		}
		return false;
	}

	public bool Contains(Point hitPoint, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (!IsObviouslyEmpty)
		{
			return Geometry.FillContains(hitPoint, tolerance, type);
		}
		return false;
	}

	public bool IntersectsWith(Geometry geometry, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (IsObviouslyEmpty)
		{
			return false;
		}
		// A cheap bounds check runs first, so the full fill test only runs for shapes that can
		// overlap.
		if (!Geometry.Bounds.IntersectsWith(geometry.Bounds))
		{
			return false;
		}
		return Geometry.FillContainsWithDetail(geometry, tolerance, type) != IntersectionDetail.Empty;
	}

	public bool IntersectsWith(Rect rect, double tolerance = 0.25, ToleranceType type = ToleranceType.Absolute)
	{
		if (IsObviouslyEmpty)
		{
			return false;
		}
		if (!Geometry.Bounds.IntersectsWith(rect))
		{
			return false;
		}
		return Geometry.FillContainsWithDetail(new RectangleGeometry(rect), tolerance, type) != IntersectionDetail.Empty;
	}

	/// <summary>
	/// Opens a transform session. An empty selection stores a null origin, and Transform ignores
	/// empty selections, so that origin is never used.
	/// </summary>
	public void BeginTransform()
	{
		_transformOrigin = ((!IsEmpty) ? Geometry.CloneCurrentValue() : null);
		_isTransforming = true;
		_hasChanged = false;
	}

	public bool EndTransform()
	{
		_isTransforming = false;
		_transformOrigin = null;
		return _hasChanged;
	}

	/// <summary>
	/// Returns true when the transform is not the identity. Inside a session, transforms replace
	/// each other rather than stacking: dragging by 5 px and then by 10 px gives a 10 px offset
	/// from the origin, not 15 px.
	/// </summary>
	public bool Transform(Transform transform)
	{
		if (!IsEmpty)
		{
			bool changed = !transform.IsIdentity();
			_hasChanged |= changed;
			if (_isTransforming)
			{
				Geometry = _transformOrigin.TransformGeometry(transform);
			}
			else
			{
				Geometry = Geometry.TransformGeometry(transform);
			}
			return changed;
		}
		return false;
	}

	/// <summary>
	/// Crops the selection to cropRect, optionally after rotating the image by angle around its
	/// centre, and resizes the model to the crop size. Returns true only when the geometry was cut.
	/// </summary>
	public bool Crop(double angle, Int32Rect cropRect)
	{
		if (!IsEmpty)
		{
			if (!angle.IsZero())
			{
				RotateTransform rotateTransform = new RotateTransform(angle, (double)PixelWidth * 0.5, (double)PixelHeight * 0.5);
				// cropRect is given in the rotated image's frame, whose origin is the top-left of
				// the rotated bounds. Example: 100x50 rotated 90° about (50,25) has bounds
				// (25,-25,50,100), so a crop at (0,0) moves to (25,-25).
				Int32Rect rotatedBounds = rotateTransform.TransformBounds(new Rect(0.0, 0.0, (double)PixelWidth, (double)PixelHeight)).AsInt32RectRoundOut();
				Geometry.Transform = rotateTransform;
				cropRect.X += rotatedBounds.X;
				cropRect.Y += rotatedBounds.Y;
				// The intersection is translated by -cropRect's position, so the crop's top-left
				// becomes the new origin (0,0).
				StreamGeometry croppedGeometry = Geometry.Combine(Geometry, new RectangleGeometry(new Rect(cropRect.X, cropRect.Y, cropRect.Width, cropRect.Height)), GeometryCombineMode.Intersect, new TranslateTransform((double)(-cropRect.X), (double)(-cropRect.Y)), FlatteningTolerance, ToleranceType.Absolute).AsStreamGeometry();
				// Suspension makes the geometry and both size changes produce one state update and
				// one Changed event.
				SuspendUpdates();
				Geometry = croppedGeometry;
				PixelWidth = cropRect.Width;
				PixelHeight = cropRect.Height;
				ResumeUpdates();
				return true;
			}
			// With no rotation, a crop equal to the whole image changes nothing. Otherwise the
			// geometry is shifted so the crop origin becomes (0,0) and is then clipped to the crop
			// size.
			if (cropRect != new Int32Rect(0, 0, PixelWidth, PixelHeight))
			{
				if (cropRect.X != 0 || cropRect.Y != 0)
				{
					Geometry.Transform = new TranslateTransform(-cropRect.X, -cropRect.Y);
				}
				PathGeometry croppedGeometry = Geometry.Combine(Geometry, new RectangleGeometry(new Rect(0.0, 0.0, cropRect.Width, cropRect.Height)), GeometryCombineMode.Intersect, null);
				SuspendUpdates();
				Geometry = croppedGeometry;
				PixelWidth = cropRect.Width;
				PixelHeight = cropRect.Height;
				ResumeUpdates();
				return true;
			}
		}
		else
		{
			// An empty selection only takes the new dimensions and reports no change.
			PixelWidth = cropRect.Width;
			PixelHeight = cropRect.Height;
		}
		return false;
	}

	/// <summary>
	/// Returns the selection limited to the image: null when empty or off-image, the geometry
	/// itself when it is already inside, the image rectangle when the selection covers it, and
	/// otherwise the intersection.
	/// </summary>
	public Geometry GetClippedGeometry()
	{
		Int32Rect imageRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
		if (IsEmpty)
		{
			return null;
		}
		Int32Rect geometryBounds = Geometry.Bounds.AsInt32RectRoundOut();
		if (!geometryBounds.IntersectsWith(imageRect))
		{
			return null;
		}
		if (imageRect.Contains(geometryBounds))
		{
			return Geometry;
		}
		RectangleGeometry rectangleGeometry = new RectangleGeometry(imageRect.AsRect());
		if (Geometry.FillContains(rectangleGeometry))
		{
			return rectangleGeometry;
		}
		return Geometry.Combine(rectangleGeometry, Geometry, GeometryCombineMode.Intersect, null, FlatteningTolerance, ToleranceType.Absolute);
	}

	/// <summary>
	/// Rasterizes the selection into a mask: white inside, black outside. The path is shifted by
	/// -sourceRect's position so that rectangle's top-left lands at the canvas origin. Measure and
	/// Arrange lay out the canvas, which is not in a visual tree, before RenderTargetBitmap renders
	/// it. At 96 DPI one unit equals one pixel.
	/// </summary>
	private BitmapSource Render(Int32Rect sourceRect, PixelFormat format, BitmapPalette palette = null)
	{
		Canvas canvas = new Canvas
		{
			Width = sourceRect.Width,
			Height = sourceRect.Height,
			Background = Brushes.Black
		};
		Path path = new Path
		{
			Data = Geometry,
			Stretch = Stretch.None,
			Fill = Brushes.White
		};
		Canvas.SetLeft(path, -sourceRect.X);
		Canvas.SetTop(path, -sourceRect.Y);
		canvas.Children.Add(path);
		canvas.Measure(new Size(sourceRect.Width, sourceRect.Height));
		canvas.Arrange(new Rect(0.0, 0.0, sourceRect.Width, sourceRect.Height));
		RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(sourceRect.Width, sourceRect.Height, 96.0, 96.0, PixelFormats.Default);
		renderTargetBitmap.Render(canvas);
		// Converts to the requested format (Gray8 or Indexed8) only when the rendered format
		// differs.
		if (format != renderTargetBitmap.Format)
		{
			return new FormatConvertedBitmap(renderTargetBitmap, format, palette, 0.0);
		}
		return renderTargetBitmap;
	}

	public void CopyPixels(Array pixels, int stride, int offset)
	{
		Render(new Int32Rect(0, 0, PixelWidth, PixelHeight), PixelFormats.Gray8).CopyPixels(pixels, stride, offset);
	}

	public void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
	{
		// Rejects any sourceRect that reaches outside the image, before any rendering.
		if (sourceRect.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight)) != sourceRect)
		{
			throw new ArgumentOutOfRangeException("sourceRect");
		}
		Render(sourceRect, PixelFormats.Gray8).CopyPixels(new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), pixels, stride, offset);
	}

	public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
	{
		if (sourceRect.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight)) != sourceRect)
		{
			throw new ArgumentOutOfRangeException("sourceRect");
		}
		Render(sourceRect, PixelFormats.Gray8).CopyPixels(new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), buffer, bufferSize, stride);
	}

	/// <summary>
	/// Renders sourceRect once and converts the result to T. Supplying a palette switches the
	/// rendering to Indexed8. Any other T throws NotImplementedException.
	/// </summary>
	public T Rasterize<T>(Int32Rect sourceRect, BitmapPalette destinationPalette = null, byte binaryThreshold = 0) where T : class
	{
		if (sourceRect.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight)) != sourceRect)
		{
			throw new ArgumentOutOfRangeException("sourceRect");
		}
		BitmapSource bitmapSource = Render(sourceRect, (destinationPalette != null) ? PixelFormats.Indexed8 : PixelFormats.Gray8, destinationPalette);
		if (typeof(T) == typeof(WriteableBitmap))
		{
			return new WriteableBitmap(bitmapSource) as T;
		}
		if (typeof(T) == typeof(IppMemoryBitmap))
		{
			return new IppMemoryBitmap(bitmapSource) as T;
		}
		if (typeof(T) == typeof(bool[,]))
		{
			// With one byte per pixel, the stride equals the width. A pixel counts as selected
			// when its value is above binaryThreshold; with the default 0, any partly covered edge
			// pixel is included.
			byte[] pixels = new byte[bitmapSource.PixelWidth * bitmapSource.PixelHeight];
			bitmapSource.CopyPixels(pixels, bitmapSource.PixelWidth, 0);
			// The two-dimensional mask is indexed [x, y], column first.
			bool[,] mask = new bool[bitmapSource.PixelWidth, bitmapSource.PixelHeight];
			int y = 0;
			int index = 0;
			while (y < bitmapSource.PixelHeight)
			{
				for (int i = 0; i < bitmapSource.PixelWidth; i++)
				{
					mask[i, y] = pixels[index] > binaryThreshold;
					index++;
				}
				y++;
			}
			return mask as T;
		}
		if (typeof(T) == typeof(bool[]))
		{
			byte[] pixels = new byte[bitmapSource.PixelWidth * bitmapSource.PixelHeight];
			bitmapSource.CopyPixels(pixels, bitmapSource.PixelWidth, 0);
			bool[] mask = new bool[bitmapSource.PixelWidth * bitmapSource.PixelHeight];
			int j = 0;
			int index = 0;
			while (j < bitmapSource.PixelHeight)
			{
				for (int k = 0; k < bitmapSource.PixelWidth; k++)
				{
					mask[index] = pixels[index] > binaryThreshold;
					index++;
				}
				j++;
			}
			return mask as T;
		}
		if (typeof(T) == typeof(uint[]))
		{
			byte[] pixels = new byte[bitmapSource.PixelWidth * bitmapSource.PixelHeight];
			bitmapSource.CopyPixels(pixels, bitmapSource.PixelWidth, 0);
			// Keeps raw 0–255 coverage values, widened to uint.
			uint[] values = new uint[bitmapSource.PixelWidth * bitmapSource.PixelHeight];
			int l = 0;
			int index = 0;
			while (l < bitmapSource.PixelHeight)
			{
				for (int m = 0; m < bitmapSource.PixelWidth; m++)
				{
					values[index] = pixels[index];
					index++;
				}
				l++;
			}
			return values as T;
		}
		if (typeof(T) == typeof(IppImage))
		{
			return IppImage.Create(bitmapSource) as T;
		}
		if (typeof(T) == typeof(BitmapSource))
		{
			return bitmapSource as T;
		}
		throw new NotImplementedException("BitmapSource type not implemented.");
	}

	/// <summary>
	/// This overload always uses the default threshold of 0.
	/// </summary>
	public T Rasterize<T>(BitmapPalette destinationPalette = null) where T : class
	{
		return Rasterize<T>(new Int32Rect(0, 0, PixelWidth, PixelHeight), destinationPalette);
	}

	public string Save()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// An empty selection is written as "Empty". Otherwise the two replacements shorten the
		// converter text; a type name such as System.Windows.Media.RectangleGeometry would become
		// "Rectangle". Bounds are written in invariant culture, so Load can parse them back.
		string geometryText = (IsEmpty ? "Empty" : new GeometryConverter().ConvertToInvariantString(Geometry).Replace("System.Windows.Media.", "").Replace("Geometry", ""));
		stringBuilder.AppendLine($"<Selection Width=\"{PixelWidth}\" Height=\"{PixelHeight}\" Geometry=\"{geometryText}\" Bounds=\"{Bounds.ToString(CultureInfo.InvariantCulture)}\" />");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Replaces the geometry as one suspended batch: a single state update and one Changed event,
	/// raised only if the geometry actually differs.
	/// </summary>
	public void Set(Geometry g)
	{
		SuspendUpdates();
		Geometry = g;
		ResumeUpdates();
	}

	/// <summary>
	/// Reads the one-element XML written by Save. Returns false when the first node is not
	/// Selection. Attributes are matched by exact name, and any that are missing keep their
	/// defaults: zero size and an empty Rect.
	/// </summary>
	public bool Load(string xml)
	{
		System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xml);
		if (xmlDocument.FirstChild.Name == "Selection")
		{
			Rect bounds = default(Rect);
			string geometryText = null;
			int width = 0;
			int height = 0;
			System.Xml.XmlAttributeCollection attributes = xmlDocument.FirstChild.Attributes;
			foreach (System.Xml.XmlAttribute attribute in attributes)
			{
				if (attribute.Name == "Geometry")
				{
					geometryText = attribute.Value;
				}
				else if (attribute.Name == "Bounds")
				{
					bounds = Rect.Parse(attribute.Value);
				}
				else if (attribute.Name == "Width")
				{
					width = int.Parse(attribute.Value);
				}
				else if (attribute.Name == "Height")
				{
					height = int.Parse(attribute.Value);
				}
			}
			SuspendUpdates();
			if (geometryText == "Empty")
			{
				Geometry = null;
			}
			else if (geometryText == "Rectangle")
			{
				Geometry = new RectangleGeometry(bounds);
			}
			else if (geometryText == "Ellipse")
			{
				Geometry = new EllipseGeometry(bounds);
			}
			else
			{
				// Other text is parsed as path markup and wrapped in a PathGeometry.
				Geometry parsedGeometry = new GeometryConverter().ConvertFromInvariantString(geometryText) as Geometry;
				PathGeometry pathGeometry = new PathGeometry();
				pathGeometry.AddGeometry(parsedGeometry);
				Geometry = pathGeometry;
			}
			// A size change also marks the batch as changed, so ResumeUpdates fires even if the
			// geometry itself was unchanged.
			if (width != PixelWidth)
			{
				PixelWidth = width;
				_hasChanged = true;
			}
			if (height != PixelHeight)
			{
				PixelHeight = height;
				_hasChanged = true;
			}
			ResumeUpdates();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Records the geometry from before the batch and clears the change flag. Every call must be
	/// paired with ResumeUpdates, otherwise state updates and events stay off.
	/// </summary>
	private void SuspendUpdates()
	{
		_suspendedGeometry = Geometry;
		_isUpdateSuspended = true;
		_hasChanged = false;
	}

	private void ResumeUpdates()
	{
		_isUpdateSuspended = false;
		// Deferred work runs only when something changed during the batch. The event reports the
		// whole batch as one change, from the geometry before it to the current one.
		if (_hasChanged)
		{
			_hasChanged = false;
			UpdateState();
			Changed?.Invoke(this, new GeometrySelectionChangedEventArgs(_suspendedGeometry, Geometry));
			_suspendedGeometry = null;
		}
	}
}
