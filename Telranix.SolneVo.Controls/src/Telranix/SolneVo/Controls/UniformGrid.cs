/*
 * Lays out children in equal cells like the WPF UniformGrid it derives from, and adds column and
 * row spacing, padding, a border with corner radii, background sizing and clipping.
 * MeasureOverride has the base class compute its column and row counts and reads them by
 * reflection. ArrangeOverride reads the same counts again, so it relies on measure having run
 * first, which WPF layout order ensures. ArrangeOverride also picks a simple or a geometry-based
 * render path and caches frozen geometries for it. OnRender draws from that choice, those caches
 * and per-side pens that property changes clear.
 */
using System;
using System.Windows;
using System.Windows.Media;
using App.Metadata;

namespace Telranix.SolneVo.Controls;

public class UniformGrid : System.Windows.Controls.Primitives.UniformGrid
{
	public static readonly DependencyProperty FocusVisualMarginProperty;

	/// <summary>
	/// Pens for the simple render path, built on first use in OnRender and then reused. The left
	/// pen also strokes the whole outline when all sides are equal.
	/// </summary>
	private Pen _leftPenCache;

	private Pen _rightPenCache;

	private Pen _topPenCache;

	private Pen _bottomPenCache;

	/// <summary>
	/// Built in ArrangeOverride for the geometry path. The border geometry holds the outer outline
	/// plus the inner outline when the inner area is non-empty; the background geometry holds only
	/// the inner outline. Both are null on the simple path or when their rectangle has zero width
	/// or height.
	/// </summary>
	private StreamGeometry _borderGeometryCache;

	private StreamGeometry _backgroundGeometryCache;

	/// <summary>
	/// Written by ArrangeOverride and read by OnRender, so drawing follows the choice made in the
	/// last arrange pass.
	/// </summary>
	private bool _useComplexRenderCodePath;

	public static readonly DependencyProperty ClipToProperty;

	public static readonly DependencyProperty BackgroundSizingProperty;

	public static readonly DependencyProperty BackgroundTransitionProperty;

	public static readonly DependencyProperty ChildTransitionsProperty;

	public static readonly DependencyProperty BorderThicknessProperty;

	public static readonly DependencyProperty CornerRadiusProperty;

	public static readonly DependencyProperty PaddingProperty;

	public static readonly DependencyProperty BorderBrushProperty;

	public static readonly DependencyProperty ColumnSpacingProperty;

	public static readonly DependencyProperty RowSpacingProperty;

	public static readonly DependencyProperty ItemsAspectProperty;

	public static readonly DependencyProperty ItemsStretchProperty;

	public Thickness FocusVisualMargin
	{
		get { return (Thickness)GetValue(FocusVisualMarginProperty); }
		set { SetValue(FocusVisualMarginProperty, value); }
	}

	/// <summary>
	/// Change callback for BorderThickness and BorderBrush: with the pens dropped, OnRender
	/// rebuilds them with the new brush and widths.
	/// </summary>
	private static void OnClearPenCache(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		UniformGrid uniformGrid = (UniformGrid)d;
		uniformGrid._leftPenCache = null;
		uniformGrid._rightPenCache = null;
		uniformGrid._topPenCache = null;
		uniformGrid._bottomPenCache = null;
	}

	public ClipMode ClipTo
	{
		get { return (ClipMode)GetValue(ClipToProperty); }
		set { SetValue(ClipToProperty, value); }
	}

	public BackgroundSizing BackgroundSizing
	{
		get { return (BackgroundSizing)GetValue(BackgroundSizingProperty); }
		set { SetValue(BackgroundSizingProperty, value); }
	}

	public BrushTransition BackgroundTransition
	{
		get { return (BrushTransition)GetValue(BackgroundTransitionProperty); }
		set { SetValue(BackgroundTransitionProperty, value); }
	}

	public TransitionCollection ChildTransitions
	{
		get { return (TransitionCollection)GetValue(ChildTransitionsProperty); }
		set { SetValue(ChildTransitionsProperty, value); }
	}

	public Thickness BorderThickness
	{
		get { return (Thickness)GetValue(BorderThicknessProperty); }
		set { SetValue(BorderThicknessProperty, value); }
	}

	/// <summary>
	/// Validation callback for BorderThickness and Padding; a value for which IsValid returns false
	/// with all four flags false is refused when set.
	/// </summary>
	private static bool IsThicknessValid(object value)
	{
		return ((Thickness)value).IsValid(false, false, false, false);
	}

	public CornerRadius CornerRadius
	{
		get { return (CornerRadius)GetValue(CornerRadiusProperty); }
		set { SetValue(CornerRadiusProperty, value); }
	}

	private static bool IsCornerRadiusValid(object value)
	{
		return ((CornerRadius)value).IsValid(false, false, false, false);
	}

	public Thickness Padding
	{
		get { return (Thickness)GetValue(PaddingProperty); }
		set { SetValue(PaddingProperty, value); }
	}

	public Brush BorderBrush
	{
		get { return (Brush)GetValue(BorderBrushProperty); }
		set { SetValue(BorderBrushProperty, value); }
	}

	public double ColumnSpacing
	{
		get { return (double)GetValue(ColumnSpacingProperty); }
		set { SetValue(ColumnSpacingProperty, value); }
	}

	public double RowSpacing
	{
		get { return (double)GetValue(RowSpacingProperty); }
		set { SetValue(RowSpacingProperty, value); }
	}

	public Size ItemsAspect
	{
		get { return (Size)GetValue(ItemsAspectProperty); }
		set { SetValue(ItemsAspectProperty, value); }
	}

	public Stretch ItemsStretch
	{
		get { return (Stretch)GetValue(ItemsStretchProperty); }
		set { SetValue(ItemsStretchProperty, value); }
	}

	protected override Size MeasureOverride(Size constraint)
	{
		Thickness borderThickness = BorderThickness;
		// With layout rounding on, each side is rounded against its axis's DPI scale, X for left
		// and right and Y for top and bottom, the same way ArrangeOverride rounds it.
		if (base.UseLayoutRounding && !Controls.Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
		{
			DpiScale dpi = this.GetDpi();
			borderThickness = new Thickness(Controls.Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY), Controls.Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
		}
		Size borderSize = borderThickness.Collapse();
		Size paddingSize = Padding.Collapse();
		Size insetSize = new Size(borderSize.Width + paddingSize.Width, borderSize.Height + paddingSize.Height);
		Type typeFromHandle = typeof(System.Windows.Controls.Primitives.UniformGrid);
		// UpdateComputedValues is invoked on the base class by name so that its private _columns
		// and _rows fields hold current counts before they are read; ArrangeOverride reads these
		// fields without this call.
		ReflectionHelper.InvokeCachedMethod(typeFromHandle, this, "UpdateComputedValues", null);
		int columns = ReflectionHelper.GetFieldValueAs<int>(typeFromHandle, this, "_columns");
		int rows = ReflectionHelper.GetFieldValueAs<int>(typeFromHandle, this, "_rows");
		// Gaps lie only between cells, so n columns have n - 1 gaps. Example: a 300 by 200
		// constraint with border 1 and padding 4 on each side gives insetSize 10 by 10; with 3
		// columns, 2 rows and both spacings 10 the gaps are 20 and 10, and each child is measured
		// against (300 - 10 - 20) / 3 = 90 by (200 - 10 - 10) / 2 = 90.
		double columnGaps = (double)Math.Max(0, columns - 1) * ColumnSpacing;
		double rowGaps = (double)Math.Max(0, rows - 1) * RowSpacing;
		// Clamping at zero keeps the cell size from going negative when insets and gaps exceed the
		// constraint; an infinite constraint stays infinite.
		Size availableSize = new Size(Math.Max(0.0, constraint.Width - insetSize.Width - columnGaps), Math.Max(0.0, constraint.Height - insetSize.Height - rowGaps));
		availableSize = new Size(availableSize.Width / (double)columns, availableSize.Height / (double)rows);
		double maxChildWidth = 0.0;
		double maxChildHeight = 0.0;
		// Every child is measured against the same cell size; the largest desired width and height
		// are then scaled to the full grid plus gaps and insets, so every cell can hold the
		// biggest child.
		for (int i = 0; i < base.InternalChildren.Count; i++)
		{
			UIElement uIElement = base.InternalChildren[i];
			uIElement.Measure(availableSize);
			Size desiredSize = uIElement.DesiredSize;
			if (maxChildWidth < desiredSize.Width)
			{
				maxChildWidth = desiredSize.Width;
			}
			if (maxChildHeight < desiredSize.Height)
			{
				maxChildHeight = desiredSize.Height;
			}
		}
		return new Size(maxChildWidth * (double)columns + columnGaps + insetSize.Width, maxChildHeight * (double)rows + rowGaps + insetSize.Height);
	}

	protected override Size ArrangeOverride(Size arrangeSize)
	{
		Thickness borderThickness = BorderThickness;
		if (base.UseLayoutRounding && !Controls.Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
		{
			DpiScale dpi = this.GetDpi();
			borderThickness = new Thickness(Controls.Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY), Controls.Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
		}
		// outerRect is the whole element, boundRect lies inside the border and contentRect inside
		// the padding; cells fill contentRect only.
		Rect outerRect = new Rect(arrangeSize);
		Rect boundRect = outerRect.Deflate(borderThickness);
		Rect contentRect = boundRect.Deflate(Padding);
		CornerRadius cornerRadius = CornerRadius;
		Brush borderBrush = BorderBrush;
		// Unequal corners always take the geometry path. With equal corners and a border brush, an
		// opaque solid brush, or a translucent one on an even border, takes it only when corners
		// are rounded and sides differ; any other brush, or a translucent solid brush on uneven
		// sides, takes it because the simple path's separate side lines overlap at the corners. No
		// border brush with equal corners stays on the simple path.
		_useComplexRenderCodePath = !cornerRadius.IsUniform();
		if (!_useComplexRenderCodePath && borderBrush != null)
		{
			bool isUniformBorder = borderThickness.IsUniform();
			if (borderBrush is SolidColorBrush solidColorBrush && (solidColorBrush.Color.A >= byte.MaxValue || isUniformBorder))
			{
				_useComplexRenderCodePath = !DoubleUtil.IsZero(cornerRadius.TopLeft) && !isUniformBorder;
			}
			else
			{
				_useComplexRenderCodePath = true;
			}
		}
		if (_useComplexRenderCodePath)
		{
			Controls.Border.InnerCornerRadius innerRadius = new Controls.Border.InnerCornerRadius(cornerRadius, borderThickness, false);
			StreamGeometry backgroundGeometry = null;
			// Each geometry is frozen and cached until the next arrange; a rectangle with zero
			// width or height gives no geometry and clears the cache instead.
			if (!DoubleUtil.IsZero(boundRect.Width) && !DoubleUtil.IsZero(boundRect.Height))
			{
				backgroundGeometry = new StreamGeometry();
				using (StreamGeometryContext streamGeometryContext = backgroundGeometry.Open())
				{
					Controls.Border.GenerateGeometry(streamGeometryContext, boundRect, innerRadius);
				}
				backgroundGeometry.Freeze();
				_backgroundGeometryCache = backgroundGeometry;
			}
			else
			{
				_backgroundGeometryCache = null;
			}
			if (!DoubleUtil.IsZero(outerRect.Width) && !DoubleUtil.IsZero(outerRect.Height))
			{
				Controls.Border.InnerCornerRadius outerRadius = new Controls.Border.InnerCornerRadius(cornerRadius, borderThickness, true);
				StreamGeometry geometry = new StreamGeometry();
				// Both outlines go into one StreamGeometry, whose default even-odd fill rule makes
				// the inner figure a hole, so filling it paints only the ring between the edges.
				// Without an inner area the outer shape stays solid.
				using (StreamGeometryContext streamGeometryContext = geometry.Open())
				{
					Controls.Border.GenerateGeometry(streamGeometryContext, outerRect, outerRadius);
					if (backgroundGeometry != null)
					{
						Controls.Border.GenerateGeometry(streamGeometryContext, boundRect, innerRadius);
					}
				}
				geometry.Freeze();
				_borderGeometryCache = geometry;
			}
			else
			{
				_borderGeometryCache = null;
			}
		}
		else
		{
			_backgroundGeometryCache = null;
			_borderGeometryCache = null;
		}
		// Clipping is reapplied on each arrange with the current ClipTo, which is why ClipTo is
		// registered as affecting arrange.
		Controls.Border.ApplyClip(this, ClipTo, borderThickness, outerRect, boundRect, cornerRadius);
		Type typeFromHandle = typeof(System.Windows.Controls.Primitives.UniformGrid);
		int columns = ReflectionHelper.GetFieldValueAs<int>(typeFromHandle, this, "_columns");
		int rows = ReflectionHelper.GetFieldValueAs<int>(typeFromHandle, this, "_rows");
		double columnGaps = (double)Math.Max(0, columns - 1) * ColumnSpacing;
		double rowGaps = (double)Math.Max(0, rows - 1) * RowSpacing;
		// Example: contentRect at X 0 and 300 wide, 3 columns and ColumnSpacing 10 give gaps of 20
		// and cells (300 - 20) / 3 ≈ 93.33 wide; X after each visible child goes 103.33, 206.67,
		// then 310, which reaches the limit of 299 and starts the next row at X 0. The 1.0 below
		// Right lets a rounding shortfall still end the row.
		Rect cellRect = new Rect(contentRect.X, contentRect.Y, Math.Max(0.0, contentRect.Width - columnGaps) / (double)columns, Math.Max(0.0, contentRect.Height - rowGaps) / (double)rows);
		double cellWidth = cellRect.Width;
		double wrapLimit = contentRect.Right - 1.0;
		// FirstColumn offsets only the first row; after a wrap, rows start at contentRect.X.
		cellRect.X += (cellRect.Width + ColumnSpacing) * (double)FirstColumn;
		foreach (UIElement internalChild in base.InternalChildren)
		{
			// Collapsed children are still arranged in the current cell but do not advance it, so
			// they take no slot.
			internalChild.Arrange(cellRect);
			if (internalChild.Visibility != Visibility.Collapsed)
			{
				cellRect.X += cellWidth + ColumnSpacing;
				if (cellRect.X >= wrapLimit)
				{
					cellRect.Y += cellRect.Height + RowSpacing;
					cellRect.X = contentRect.X;
				}
			}
		}
		return arrangeSize;
	}

	protected override void OnRender(DrawingContext dc)
	{
		bool useLayoutRounding = base.UseLayoutRounding;
		DpiScale dpi = this.GetDpi();
		// On the geometry path only the cached geometries are drawn; they are never rebuilt here.
		if (_useComplexRenderCodePath)
		{
			StreamGeometry streamGeometry = _borderGeometryCache;
			if (BackgroundSizing == BackgroundSizing.InnerBorderEdge)
			{
				if (streamGeometry != null && BorderBrush is Brush borderBrush)
				{
					dc.DrawGeometry(borderBrush, null, streamGeometry);
				}
				if (_backgroundGeometryCache is StreamGeometry geometry && base.Background is Brush background)
				{
					dc.DrawGeometry(background, null, geometry);
				}
			}
			else
			{
				// For OuterBorderEdge the border geometry is copied with its second figure, the
				// inner outline, removed, which leaves the filled outer shape under the border
				// ring drawn next.
				if (streamGeometry != null && base.Background is Brush background)
				{
					PathGeometry pathGeometry = new PathGeometry();
					pathGeometry.AddGeometry(streamGeometry);
					if (pathGeometry.Figures.Count > 1)
					{
						pathGeometry.Figures.RemoveAt(1);
					}
					dc.DrawGeometry(background, null, pathGeometry);
				}
				if (streamGeometry != null && BorderBrush is Brush borderBrush)
				{
					dc.DrawGeometry(borderBrush, null, streamGeometry);
				}
			}
		}
		else
		{
			Thickness borderThickness = BorderThickness;
			CornerRadius cornerRadius = CornerRadius;
			double radius = cornerRadius.TopLeft;
			bool isRounded = !DoubleUtil.IsZero(radius);
			Brush background = base.Background;
			// On the simple path corners are equal, so the TopLeft radius stands for all four;
			// OuterBorderEdge fills the whole render area before the border is drawn over it.
			if (BackgroundSizing == BackgroundSizing.OuterBorderEdge && background != null && base.RenderSize.Width > 0.0 && base.RenderSize.Height > 0.0)
			{
				if (isRounded)
				{
					double outerRadius = new Controls.Border.InnerCornerRadius(cornerRadius, borderThickness, true).TopLeft;
					dc.DrawRoundedRectangle(background, null, new Rect(base.RenderSize), outerRadius, outerRadius);
				}
				else
				{
					dc.DrawRectangle(background, null, new Rect(base.RenderSize));
				}
			}
			if (!borderThickness.IsZero() && BorderBrush is Brush borderBrush)
			{
				// Pen width is rounded with the X DPI scale when layout rounding is on. The pen is
				// frozen only when its brush already is, so a mutable brush is left unfrozen and
				// its later changes still reach the pen.
				Pen pen = _leftPenCache;
				if (pen == null)
				{
					pen = new Pen();
					pen.Brush = borderBrush;
					pen.Thickness = ((!useLayoutRounding) ? borderThickness.Left : Controls.Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX));
					if (borderBrush.IsFrozen)
					{
						pen.Freeze();
					}
					_leftPenCache = pen;
				}
				// A stroke is centred on its path, so insetting the rectangle by half the pen
				// width keeps it inside the element. Example: width 2 on a 100 by 50 element
				// strokes from (1,1) to (99,49).
				if (borderThickness.IsUniform())
				{
					double halfPenWidth = pen.Thickness * 0.5;
					Rect rectangle = new Rect(new Point(halfPenWidth, halfPenWidth), new Point(base.RenderSize.Width - halfPenWidth, base.RenderSize.Height - halfPenWidth));
					if (isRounded)
					{
						dc.DrawRoundedRectangle(null, pen, rectangle, radius, radius);
					}
					else
					{
						dc.DrawRectangle(null, pen, rectangle);
					}
				}
				else
				{
					// Uneven sides: each side with positive thickness is a full-length line inset
					// by half its own width, built and cached like the left pen with its axis's
					// DPI scale.
					if (DoubleUtil.GreaterThan(borderThickness.Left, 0.0))
					{
						double halfPenWidth = pen.Thickness * 0.5;
						dc.DrawLine(pen, new Point(halfPenWidth, 0.0), new Point(halfPenWidth, base.RenderSize.Height));
					}
					if (DoubleUtil.GreaterThan(borderThickness.Right, 0.0))
					{
						pen = _rightPenCache;
						if (pen == null)
						{
							pen = new Pen();
							pen.Brush = borderBrush;
							pen.Thickness = ((!useLayoutRounding) ? borderThickness.Right : Controls.Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX));
							if (borderBrush.IsFrozen)
							{
								pen.Freeze();
							}
							_rightPenCache = pen;
						}
						double halfPenWidth = pen.Thickness * 0.5;
						dc.DrawLine(pen, new Point(base.RenderSize.Width - halfPenWidth, 0.0), new Point(base.RenderSize.Width - halfPenWidth, base.RenderSize.Height));
					}
					if (DoubleUtil.GreaterThan(borderThickness.Top, 0.0))
					{
						pen = _topPenCache;
						if (pen == null)
						{
							pen = new Pen();
							pen.Brush = borderBrush;
							pen.Thickness = ((!useLayoutRounding) ? borderThickness.Top : Controls.Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY));
							if (borderBrush.IsFrozen)
							{
								pen.Freeze();
							}
							_topPenCache = pen;
						}
						double halfPenWidth = pen.Thickness * 0.5;
						dc.DrawLine(pen, new Point(0.0, halfPenWidth), new Point(base.RenderSize.Width, halfPenWidth));
					}
					if (DoubleUtil.GreaterThan(borderThickness.Bottom, 0.0))
					{
						pen = _bottomPenCache;
						if (pen == null)
						{
							pen = new Pen();
							pen.Brush = borderBrush;
							pen.Thickness = ((!useLayoutRounding) ? borderThickness.Bottom : Controls.Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
							if (borderBrush.IsFrozen)
							{
								pen.Freeze();
							}
							_bottomPenCache = pen;
						}
						double halfPenWidth = pen.Thickness * 0.5;
						dc.DrawLine(pen, new Point(0.0, base.RenderSize.Height - halfPenWidth), new Point(base.RenderSize.Width, base.RenderSize.Height - halfPenWidth));
					}
				}
			}
			// For InnerBorderEdge the background is drawn after the border, only inside the area
			// the border leaves free.
			if (BackgroundSizing != BackgroundSizing.InnerBorderEdge || background == null)
			{
				return;
			}
			Point innerTopLeft;
			Point innerBottomRight;
			// With rounding, the top-left corner uses rounded thicknesses; the bottom-right corner
			// subtracts rounded thicknesses from the render size, or, when
			// DoNotApplyLayoutRoundingToMarginsAndBorderThickness is set, rounds the difference
			// instead.
			if (!useLayoutRounding)
			{
				innerTopLeft = new Point(borderThickness.Left, borderThickness.Top);
				innerBottomRight = new Point(base.RenderSize.Width - borderThickness.Right, base.RenderSize.Height - borderThickness.Bottom);
			}
			else
			{
				innerTopLeft = new Point(Controls.Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY));
				innerBottomRight = ((!Controls.Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness) ? new Point(base.RenderSize.Width - Controls.Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX), base.RenderSize.Height - Controls.Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY)) : new Point(Controls.Border.RoundLayoutValue(base.RenderSize.Width - borderThickness.Right, dpi.DpiScaleX), Controls.Border.RoundLayoutValue(base.RenderSize.Height - borderThickness.Bottom, dpi.DpiScaleY)));
			}
			// Borders that meet or cross leave no positive area, and then nothing is drawn.
			if (innerBottomRight.X > innerTopLeft.X && innerBottomRight.Y > innerTopLeft.Y)
			{
				if (isRounded)
				{
					radius = new Controls.Border.InnerCornerRadius(cornerRadius, borderThickness, false).TopLeft;
					dc.DrawRoundedRectangle(background, null, new Rect(innerTopLeft, innerBottomRight), radius, radius);
				}
				else
				{
					dc.DrawRectangle(background, null, new Rect(innerTopLeft, innerBottomRight));
				}
			}
		}
	}

	/// <summary>
	/// BorderThickness, CornerRadius and Padding affect measure and render, spacings affect
	/// measure, ClipTo affects arrange and BackgroundSizing render; BorderThickness and BorderBrush
	/// also clear the pen cache.
	/// </summary>
	static UniformGrid()
	{
		Type typeFromHandle = typeof(UniformGrid);
		FocusVisualMarginProperty = DependencyProperty.Register("FocusVisualMargin", typeof(Thickness), typeFromHandle, new PropertyMetadata(default(Thickness)));
		ClipToProperty = DependencyProperty.Register("ClipTo", typeof(ClipMode), typeFromHandle, new FrameworkPropertyMetadata(ClipMode.Default, FrameworkPropertyMetadataOptions.AffectsArrange));
		BackgroundSizingProperty = DependencyProperty.Register("BackgroundSizing", typeof(BackgroundSizing), typeFromHandle, new FrameworkPropertyMetadata(BackgroundSizing.InnerBorderEdge, FrameworkPropertyMetadataOptions.AffectsRender));
		BackgroundTransitionProperty = DependencyProperty.Register("BackgroundTransition", typeof(BrushTransition), typeFromHandle, new PropertyMetadata(null));
		ChildTransitionsProperty = DependencyProperty.Register("ChildTransitions", typeof(TransitionCollection), typeFromHandle, new PropertyMetadata(null));
		BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeFromHandle, new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, OnClearPenCache), IsThicknessValid);
		CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeFromHandle, new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), IsCornerRadiusValid);
		PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeFromHandle, new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), IsThicknessValid);
		BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeFromHandle, new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnClearPenCache));
		ColumnSpacingProperty = DependencyProperty.Register("ColumnSpacing", typeof(double), typeFromHandle, new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
		RowSpacingProperty = DependencyProperty.Register("RowSpacing", typeof(double), typeFromHandle, new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
		ItemsAspectProperty = DependencyProperty.Register("ItemsAspect", typeof(Size), typeFromHandle, new FrameworkPropertyMetadata(default(Size), FrameworkPropertyMetadataOptions.AffectsMeasure));
		ItemsStretchProperty = DependencyProperty.Register("ItemsStretch", typeof(Stretch), typeFromHandle, new FrameworkPropertyMetadata(Stretch.Uniform, FrameworkPropertyMetadataOptions.AffectsMeasure));
	}
}
