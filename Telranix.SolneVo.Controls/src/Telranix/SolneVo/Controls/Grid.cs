/*
 * Extends the platform grid with a border, corner radius, padding and background sizing, and lets
 * rows and columns be declared as comma-separated size strings. MeasureOverride subtracts border
 * and padding before the base grid measures its children. ArrangeOverride picks a simple or
 * complex render path, builds frozen geometries for the complex one, and then re-runs the base
 * grid's cell arrangement through reflection so that cells sit inside the content area. OnRender
 * reads the flag and geometries that arrange stored, so an arrange pass must come before
 * rendering. Per-side pens are cached across renders until a border thickness or brush change
 * clears them.
 */
using System;
using System.Windows;


using System.Windows.Controls;


using System.Windows.Media;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
	public class Grid : System.Windows.Controls.Grid
	{
		public Thickness FocusVisualMargin
		{
			get
			{
				return (Thickness)base.GetValue(Grid.FocusVisualMarginProperty);
			}
			set
			{
				base.SetValue(Grid.FocusVisualMarginProperty, value);
			}
		}

		/// <summary>
		/// Registered for BorderThickness and BorderBrush changes. It drops all four cached pens so
		/// that OnRender builds new ones with the current brush and widths; otherwise the old pens
		/// would keep drawing the old values.
		/// </summary>
		private static void OnBorderInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Grid grid = (Grid)d;
			grid.penLeft = null;
			grid.penRight = null;
			grid.penTop = null;
			grid.penBottom = null;
		}

		/// <summary>
		/// A comma-separated list of GridLength strings; each change rebuilds RowDefinitions. For
		/// example "Auto,*,2*,40" yields four rows.
		/// </summary>
		public string Rows
		{
			get
			{
				return (string)base.GetValue(Grid.RowsProperty);
			}
			set
			{
				base.SetValue(Grid.RowsProperty, value);
			}
		}

		private static void OnRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Grid)d).OnRowsChanged();
		}

		/// <summary>
		/// Clears the existing definitions and adds one row per non-empty entry, so a null or empty
		/// string leaves the grid with no explicit rows. The converter is created on first use and
		/// shared with OnColumnsChanged. An entry the converter can't parse makes it throw, and any
		/// rows added before that entry stay in place.
		/// </summary>
		private void OnRowsChanged()
		{
			if (this.gridLengthConverters == null)
			{
				this.gridLengthConverters = new System.Windows.GridLengthConverter();
			}
			base.RowDefinitions.Clear();
			char[] separator = new char[]
			{
				','
			};
			// RemoveEmptyEntries skips blank slots, so "Auto,,*" gives two rows rather than
			// failing on the empty entry.
			foreach (string rowHeight in (string.IsNullOrEmpty(this.Rows) ? new string[]
			{
			} : this.Rows.Split(separator, StringSplitOptions.RemoveEmptyEntries)))
			{
				base.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
				{
					Height = (GridLength)this.gridLengthConverters.ConvertFromInvariantString(rowHeight)
				});
			}
		}

		public string Columns
		{
			get
			{
				return (string)base.GetValue(Grid.ColumnsProperty);
			}
			set
			{
				base.SetValue(Grid.ColumnsProperty, value);
			}
		}

		private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Grid)d).OnColumnsChanged();
		}

		/// <summary>
		/// Mirrors OnRowsChanged for ColumnDefinitions: it clears them and then adds one width per
		/// non-empty entry, so "100,*" yields a fixed 100-unit column and a star column.
		/// </summary>
		private void OnColumnsChanged()
		{
			if (this.gridLengthConverters == null)
			{
				this.gridLengthConverters = new System.Windows.GridLengthConverter();
			}
			base.ColumnDefinitions.Clear();
			char[] separator = new char[]
			{
				','
			};
			foreach (string columnWidth in (string.IsNullOrEmpty(this.Columns) ? new string[]
			{
			} : this.Columns.Split(separator, StringSplitOptions.RemoveEmptyEntries)))
			{
				base.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = (GridLength)this.gridLengthConverters.ConvertFromInvariantString(columnWidth)
				});
			}
		}

		/// <summary>
		/// Registered with AffectsArrange because the clip is recomputed from this value near the
		/// end of each ArrangeOverride.
		/// </summary>
		public ClipMode ClipTo
		{
			get
			{
				return (ClipMode)base.GetValue(Grid.ClipToProperty);
			}
			set
			{
				base.SetValue(Grid.ClipToProperty, value);
			}
		}

		/// <summary>
		/// Chooses in OnRender whether the background fills out to the outer edge or only inside
		/// the border. The default is InnerBorderEdge.
		/// </summary>
		public BackgroundSizing BackgroundSizing
		{
			get
			{
				return (BackgroundSizing)base.GetValue(Grid.BackgroundSizingProperty);
			}
			set
			{
				base.SetValue(Grid.BackgroundSizingProperty, value);
			}
		}

		public BrushTransition BackgroundTransition
		{
			get
			{
				return (BrushTransition)base.GetValue(Grid.BackgroundTransitionProperty);
			}
			set
			{
				base.SetValue(Grid.BackgroundTransitionProperty, value);
			}
		}

		public TransitionCollection ChildTransitions
		{
			get
			{
				return (TransitionCollection)base.GetValue(Grid.ChildTransitionsProperty);
			}
			set
			{
				base.SetValue(Grid.ChildTransitionsProperty, value);
			}
		}

		public Thickness BorderThickness
		{
			get
			{
				return (Thickness)base.GetValue(Grid.BorderThicknessProperty);
			}
			set
			{
				base.SetValue(Grid.BorderThicknessProperty, value);
			}
		}

		/// <summary>
		/// Validation callback shared by BorderThickness and Padding. A value it rejects makes
		/// SetValue throw instead of storing the value.
		/// </summary>
		private static bool IsThicknessValid(object value)
		{
			return ThicknessExtensions.IsValid((Thickness)value, false, false, false, false);
		}

		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius)base.GetValue(Grid.CornerRadiusProperty);
			}
			set
			{
				base.SetValue(Grid.CornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Validation callback for CornerRadius, built the same way as IsThicknessValid.
		/// </summary>
		private static bool IsCornerRadiusValid(object value)
		{
			return CornerRadiusExtensions.IsValid((CornerRadius)value, false, false, false, false);
		}

		public Thickness Padding
		{
			get
			{
				return (Thickness)base.GetValue(Grid.PaddingProperty);
			}
			set
			{
				base.SetValue(Grid.PaddingProperty, value);
			}
		}

		public Brush BorderBrush
		{
			get
			{
				return (Brush)base.GetValue(Grid.BorderBrushProperty);
			}
			set
			{
				base.SetValue(Grid.BorderBrushProperty, value);
			}
		}

		/// <summary>
		/// Compares the other three corners with TopLeft using a tolerance. A uniform radius lets
		/// the simple render path work from TopLeft alone.
		/// </summary>
		internal static bool IsUniformCornerRadius(CornerRadius radii)
		{
			double topLeft = radii.TopLeft;
			return DoubleUtil.AreClose(topLeft, radii.TopRight) && DoubleUtil.AreClose(topLeft, radii.BottomLeft) && DoubleUtil.AreClose(topLeft, radii.BottomRight);
		}

		/// <summary>
		/// Sums opposite sides, so Thickness(1,2,3,4) gives Size(4,6).
		/// </summary>
		internal static Size ThicknessToSize(Thickness th)
		{
			return new Size(th.Left + th.Right, th.Top + th.Bottom);
		}

		/// <summary>
		/// Width and height are clamped at zero, but the origin still moves. For example,
		/// Rect(0,0,10,10) deflated by 6 on every side gives (6,6,0,0), because 10-6-6=-2 is
		/// clamped to 0.
		/// </summary>
		internal static Rect DeflateRect(Rect rect, Thickness thick)
		{
			return new Rect(rect.Left + thick.Left, rect.Top + thick.Top, Math.Max(0.0, rect.Width - thick.Left - thick.Right), Math.Max(0.0, rect.Height - thick.Top - thick.Bottom));
		}

		/// <summary>
		/// Removes border plus padding from the constraint, lets the base grid measure the children
		/// in what remains, and then adds the inset back. For example, a 100x50 constraint with
		/// border 2 and padding 5 on all sides gives an inset of 14x14 and a child constraint of
		/// 86x36. If the base grid returns 60x20, this method reports 74x34.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Thickness thickness = this.BorderThickness;
			// ArrangeOverride uses the same condition, so both passes work from the same adjusted
			// thickness.
			if (base.UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
			{
				DpiScale dpiScale = VisualExtensions.GetDpi(this);
				thickness = new Thickness(Border.RoundBorderLayout(thickness.Left, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Top, dpiScale.DpiScaleY), Border.RoundBorderLayout(thickness.Right, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Bottom, dpiScale.DpiScaleY));
			}
			Size borderSize = Grid.ThicknessToSize(thickness);
			Size paddingSize = Grid.ThicknessToSize(this.Padding);
			Size insetSize = new Size(borderSize.Width + paddingSize.Width, borderSize.Height + paddingSize.Height);
			Size childConstraint = new Size(Math.Max(0.0, constraint.Width - insetSize.Width), Math.Max(0.0, constraint.Height - insetSize.Height));
			Size result = base.MeasureOverride(childConstraint);
			result.Width += insetSize.Width;
			result.Height += insetSize.Height;
			return result;
		}

		/// <summary>
		/// Computes three nested rects, decides the render path, caches geometries for OnRender,
		/// and updates the clip. It then arranges children inside contentRect and returns the full
		/// arrangeSize.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			Thickness thickness = this.BorderThickness;
			if (base.UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
			{
				DpiScale dpiScale = VisualExtensions.GetDpi(this);
				thickness = new Thickness(Border.RoundBorderLayout(thickness.Left, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Top, dpiScale.DpiScaleY), Border.RoundBorderLayout(thickness.Right, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Bottom, dpiScale.DpiScaleY));
			}
			// Three nested rects: outerRect is the full bounds, boundRect is inside the border, and
			// contentRect is inside border and padding, where content goes.
			Rect outerRect = new Rect(arrangeSize);
			Rect boundRect = Grid.DeflateRect(outerRect, thickness);
			Rect contentRect = Grid.DeflateRect(boundRect, this.Padding);
			CornerRadius cornerRadius = this.CornerRadius;
			Brush borderBrush = this.BorderBrush;
			// A non-uniform radius always takes the complex path. With a uniform radius and no
			// border brush, the simple path is kept.
			this.useComplexRenderCodePath = !Grid.IsUniformCornerRadius(cornerRadius);
			// With a uniform radius and a brush, a non-solid brush goes complex. A translucent
			// solid brush with unequal sides goes complex. Otherwise the path is complex only when
			// corners are rounded and sides are unequal. For example, an opaque brush with
			// thickness (1,2,1,2) and radius 4 goes complex, while the same brush with radius 0
			// stays simple.
			if (!this.useComplexRenderCodePath && borderBrush != null)
			{
				bool isUniformThickness = ThicknessExtensions.IsUniform(thickness);
				SolidColorBrush solidColorBrush = borderBrush as SolidColorBrush;
				if (solidColorBrush != null)
				{
					Color color = solidColorBrush.Color;
					// An alpha of byte.MaxValue means the colour is fully opaque.
					if (color.A >= byte.MaxValue || isUniformThickness)
					{
						this.useComplexRenderCodePath = !DoubleUtil.IsZero(cornerRadius.TopLeft) && !isUniformThickness;
					}
					else
					{
						this.useComplexRenderCodePath = true;
					}
				}
				else
				{
					this.useComplexRenderCodePath = true;
				}
			}
			if (this.useComplexRenderCodePath)
			{
				// The background shape follows boundRect, using the corner radii built with false.
				// It is skipped when the border leaves boundRect with zero width or height.
				Border.InnerCornerRadius borderRectRadius = new Border.InnerCornerRadius(cornerRadius, thickness, false);
				StreamGeometry backgroundGeometry = null;
				if (!DoubleUtil.IsZero(boundRect.Width) && !DoubleUtil.IsZero(boundRect.Height))
				{
					backgroundGeometry = new StreamGeometry();
					using (StreamGeometryContext backgroundGeometryContext = backgroundGeometry.Open())
					{
						Border.GenerateGeometry(backgroundGeometryContext, boundRect, borderRectRadius);
					}
					// The geometry is frozen because it is cached in a field and reused by later
					// OnRender calls.
					backgroundGeometry.Freeze();
					this.roundedBackgroundRect = backgroundGeometry;
				}
				else
				{
					this.roundedBackgroundRect = null;
				}
				// The border geometry holds the outer figure around outerRect and, when a
				// background shape exists, a second figure around boundRect; together they form
				// the ring. OnRender depends on this order, with figure 0 as the outer edge.
				if (!DoubleUtil.IsZero(outerRect.Width) && !DoubleUtil.IsZero(outerRect.Height))
				{
					Border.InnerCornerRadius borderRectRadius2 = new Border.InnerCornerRadius(cornerRadius, thickness, true);
					StreamGeometry borderGeometry = new StreamGeometry();
					using (StreamGeometryContext borderGeometryContext = borderGeometry.Open())
					{
						Border.GenerateGeometry(borderGeometryContext, outerRect, borderRectRadius2);
						if (backgroundGeometry != null)
						{
							Border.GenerateGeometry(borderGeometryContext, boundRect, borderRectRadius);
						}
					}
					borderGeometry.Freeze();
					this.roundedClipBorder = borderGeometry;
				}
				else
				{
					this.roundedClipBorder = null;
				}
			}
			else
			{
				this.roundedBackgroundRect = null;
				this.roundedClipBorder = null;
			}
			// The clip is rebuilt on every arrange from ClipTo and the rects computed above.
			Border.UpdateClipToBorder(this, this.ClipTo, thickness, outerRect, boundRect, cornerRadius);
			try
			{
				// This block repeats the base grid's arrange pass but places cells inside contentRect,
				// so children keep clear of the border and padding. The finally block always
				// clears ArrangeOverrideInProgress, even if an arrange throws.
				ReflectionHelper.SetPropertyValue(base.GetType(), this, "ArrangeOverrideInProgress", true);
				// When the base grid holds cell data, its column and row definitions are sized to
				// contentRect, and each child is placed from its cell. When it holds none, every
				// child receives the whole contentRect.
				if (ReflectionHelper.GetBaseFieldValue(this, "_data") != null)
				{
					Array columnDefinitions = ReflectionHelper.GetBasePropertyValue(this, "DefinitionsU") as Array;
					Array rowDefinitions = ReflectionHelper.GetBasePropertyValue(this, "DefinitionsV") as Array;
					// In these calls, true marks the column pass, which is sized to the content
					// width, and false marks the row pass, which is sized to the content height.
					ReflectionHelper.InvokeBaseMethod(this, "SetFinalSize", new object[]
					{
						columnDefinitions,
						contentRect.Width,
						true
					});
					ReflectionHelper.InvokeBaseMethod(this, "SetFinalSize", new object[]
					{
						rowDefinitions,
						contentRect.Height,
						false
					});
					Array cells = ReflectionHelper.GetBasePropertyValue(this, "PrivateCells") as Array;
					UIElementCollection internalChildren = base.InternalChildren;
					int i = 0;
					// cells and InternalChildren are indexed together, so cell i describes child
					// i.
					while (i < cells.Length)
					{
						UIElement child = internalChildren[i];
						if (child != null)
						{
							// Converts the base grid's cache entry into the CellSpan struct
							// declared below, and reads the index and span fields from it.
							Grid.CellSpan cell = ReflectionHelper.ToStructure<Grid.CellSpan>(cells.GetValue(i));
							int columnIndex = cell.ColumnIndex;
							int rowIndex = cell.RowIndex;
							int columnSpan = cell.ColumnSpan;
							int rowSpan = cell.RowSpan;
							ColumnDefinition columnDefinition = columnDefinitions.GetValue(columnIndex) as ColumnDefinition;
							RowDefinition rowDefinition = rowDefinitions.GetValue(rowIndex) as RowDefinition;
							double columnOffset = ReflectionHelper.GetBasePropertyValueAs<double>(columnDefinition, "FinalOffset");
							double rowOffset = ReflectionHelper.GetBasePropertyValueAs<double>(rowDefinition, "FinalOffset");
							double cellWidth = ReflectionHelper.InvokeBaseMethodAs<double>(this, "GetFinalSizeForRange", new object[]
							{
								columnDefinitions,
								columnIndex,
								columnSpan
							});
							double cellHeight = ReflectionHelper.InvokeBaseMethodAs<double>(this, "GetFinalSizeForRange", new object[]
							{
								rowDefinitions,
								rowIndex,
								rowSpan
							});
							// The first column and row start at zero. Others use the offset the
							// base grid computed, shifted by contentRect's origin so cells start past
							// the border and padding.
							Rect cellRect = new Rect((columnIndex == 0) ? 0.0 : columnOffset, (rowIndex == 0) ? 0.0 : rowOffset, cellWidth, cellHeight);
							// Shifts the cell by the content origin. With contentRect at (7,7), a
							// column-1 offset of 50 gives X = 57.
							cellRect.Offset(contentRect.X, contentRect.Y);
							child.Arrange(cellRect);
						}
						i++;
					}
					// The grid-lines renderer, when present, is given the full arrangeSize rather
					// than contentRect.
					object gridLinesRenderer = ReflectionHelper.InvokeBaseMethod(this, "EnsureGridLinesRenderer", null);
					if (gridLinesRenderer != null)
					{
						ReflectionHelper.InvokeMethod(gridLinesRenderer, "UpdateRenderBounds", new object[]
						{
							arrangeSize
						});
					}
					return arrangeSize;
				}
				UIElementCollection children = base.InternalChildren;
				int count = children.Count;
				for (int j = 0; j < count; j++)
				{
					UIElement child = children[j];
					if (child != null)
					{
						child.Arrange(contentRect);
					}
				}
				return arrangeSize;
			}
			finally
			{
				// Runs on both return paths and when an exception is thrown, so SetValid is called
				// and ArrangeOverrideInProgress is reset after every arrange.
				ReflectionHelper.InvokeBaseMethod(this, "SetValid", null);
				ReflectionHelper.SetPropertyValue(base.GetType(), this, "ArrangeOverrideInProgress", false);
			}
		}

		/// <summary>
		/// Reads the path flag and geometries stored by the last ArrangeOverride. The complex
		/// branch fills cached geometries. The simple branch draws rectangles and lines with cached
		/// pens.
		/// </summary>
		protected override void OnRender(DrawingContext dc)
		{
			bool useLayoutRounding = base.UseLayoutRounding;
			DpiScale dpi = VisualExtensions.GetDpi(this);
			Thickness borderThickness;
			CornerRadius cornerRadius;
			double cornerRadiusTopLeft;
			bool hasRoundedCorners;
			Brush background;
			Brush strokeBrush;
			if (this.useComplexRenderCodePath)
			{
				StreamGeometry borderGeometry = this.roundedClipBorder;
				// Inner sizing draws the border ring first and then fills the background shape
				// that lies inside it.
				if (this.BackgroundSizing == BackgroundSizing.InnerBorderEdge)
				{
					if (borderGeometry != null)
					{
						Brush borderBrush = this.BorderBrush;
						if (borderBrush != null)
						{
							dc.DrawGeometry(borderBrush, null, borderGeometry);
						}
					}
					StreamGeometry backgroundGeometry = this.roundedBackgroundRect;
					if (backgroundGeometry != null)
					{
						background = base.Background;
						if (background != null)
						{
							dc.DrawGeometry(background, null, backgroundGeometry);
						}
					}
				}
				else
				{
					if (borderGeometry != null)
					{
						background = base.Background;
						if (background != null)
						{
							// Outer sizing copies the border geometry and removes figure 1, the
							// inner edge, which leaves the full outer shape for the background
							// fill. The ring is drawn afterwards so the border paints over the
							// background.
							PathGeometry pathGeometry = new PathGeometry();
							pathGeometry.AddGeometry(borderGeometry);
							if (pathGeometry.Figures.Count > 1)
							{
								pathGeometry.Figures.RemoveAt(1);
							}
							dc.DrawGeometry(background, null, pathGeometry);
						}
					}
					if (borderGeometry != null)
					{
						Brush borderBrush = this.BorderBrush;
						if (borderBrush != null)
						{
							dc.DrawGeometry(borderBrush, null, borderGeometry);
						}
					}
				}
				return;
			}
			// The simple path is only taken with a uniform radius, so TopLeft stands for every
			// corner here.
			borderThickness = this.BorderThickness;
			cornerRadius = this.CornerRadius;
			cornerRadiusTopLeft = cornerRadius.TopLeft;
			hasRoundedCorners = !DoubleUtil.IsZero(cornerRadiusTopLeft);
			background = base.Background;
			// The outer fill covers the whole RenderSize. Its corner radius comes from
			// InnerCornerRadius with true, the same flag used for the outer border figure in
			// ArrangeOverride.
			if (this.BackgroundSizing == BackgroundSizing.OuterBorderEdge)
			{
				if (background != null)
				{
					if (base.RenderSize.Width > 0.0)
					{
						if (base.RenderSize.Height > 0.0)
						{
							if (hasRoundedCorners)
							{
								Border.InnerCornerRadius innerBorderRadius = new Border.InnerCornerRadius(cornerRadius, borderThickness, true);
								double topLeft = innerBorderRadius.TopLeft;
								dc.DrawRoundedRectangle(background, null, new Rect(base.RenderSize), topLeft, topLeft);
							}
							else
							{
								dc.DrawRectangle(background, null, new Rect(base.RenderSize));
							}
						}
					}
				}
			}
			if (!ThicknessExtensions.IsZero(borderThickness))
			{
				if ((strokeBrush = this.BorderBrush) != null)
				{
					// The left pen is always built when missing, because both the uniform and
					// non-uniform branches use it. It is frozen only when the brush is already
					// frozen.
					Pen pen = this.penLeft;
					if (pen == null)
					{
						pen = new Pen();
						pen.Brush = strokeBrush;
						if (useLayoutRounding)
						{
							pen.Thickness = Border.RoundBorderLayout(borderThickness.Left, dpi.DpiScaleX);
						}
						else
						{
							pen.Thickness = borderThickness.Left;
						}
						if (strokeBrush.IsFrozen)
						{
							pen.Freeze();
						}
						this.penLeft = pen;
					}
					// For a uniform border, one stroke is inset by half the pen width so that it
					// stays inside the bounds. Thickness 2 on a 100x40 grid gives the rect
					// (1,1)-(99,39).
					if (ThicknessExtensions.IsUniform(borderThickness))
					{
						double halfPenWidth = pen.Thickness * 0.5;
						Rect rectangle = new Rect(new Point(halfPenWidth, halfPenWidth), new Point(base.RenderSize.Width - halfPenWidth, base.RenderSize.Height - halfPenWidth));
						if (hasRoundedCorners)
						{
							dc.DrawRoundedRectangle(null, pen, rectangle, cornerRadiusTopLeft, cornerRadiusTopLeft);
						}
						else
						{
							dc.DrawRectangle(null, pen, rectangle);
						}
					}
					else
					{
						// For unequal sides, each side with a positive width gets its own line and
						// cached pen. Lines run the full length, so they overlap at the corners.
						// When a brush is set, ArrangeOverride sends rounded corners with unequal
						// sides to the complex path, so these corners are square.
						if (DoubleUtil.GreaterThan(borderThickness.Left, 0.0))
						{
							double halfPenWidth = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(halfPenWidth, 0.0), new Point(halfPenWidth, base.RenderSize.Height));
						}
						if (DoubleUtil.GreaterThan(borderThickness.Right, 0.0))
						{
							pen = this.penRight;
							if (pen == null)
							{
								pen = new Pen();
								pen.Brush = strokeBrush;
								if (useLayoutRounding)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Right, dpi.DpiScaleX);
								}
								else
								{
									pen.Thickness = borderThickness.Right;
								}
								if (strokeBrush.IsFrozen)
								{
									pen.Freeze();
								}
								this.penRight = pen;
							}
							double halfPenWidth = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(base.RenderSize.Width - halfPenWidth, 0.0), new Point(base.RenderSize.Width - halfPenWidth, base.RenderSize.Height));
						}
						if (DoubleUtil.GreaterThan(borderThickness.Top, 0.0))
						{
							pen = this.penTop;
							if (pen == null)
							{
								pen = new Pen();
								pen.Brush = strokeBrush;
								if (useLayoutRounding)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Top, dpi.DpiScaleY);
								}
								else
								{
									pen.Thickness = borderThickness.Top;
								}
								if (strokeBrush.IsFrozen)
								{
									pen.Freeze();
								}
								this.penTop = pen;
							}
							double halfPenWidth = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(0.0, halfPenWidth), new Point(base.RenderSize.Width, halfPenWidth));
						}
						if (DoubleUtil.GreaterThan(borderThickness.Bottom, 0.0))
						{
							pen = this.penBottom;
							if (pen == null)
							{
								pen = new Pen();
								pen.Brush = strokeBrush;
								if (useLayoutRounding)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Bottom, dpi.DpiScaleY);
								}
								else
								{
									pen.Thickness = borderThickness.Bottom;
								}
								if (strokeBrush.IsFrozen)
								{
									pen.Freeze();
								}
								this.penBottom = pen;
							}
							double halfPenWidth = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(0.0, base.RenderSize.Height - halfPenWidth), new Point(base.RenderSize.Width, base.RenderSize.Height - halfPenWidth));
						}
					}
				}
			}
			// Inner sizing fills only the area inside the border. It is skipped when the border
			// leaves no positive area.
			if (this.BackgroundSizing == BackgroundSizing.InnerBorderEdge)
			{
				if (background != null)
				{
					Point innerTopLeft;
					Point innerBottomRight;
					if (!useLayoutRounding)
					{
						// Without rounding, the inner rect is
						// (Left,Top)-(Width-Right,Height-Bottom). A 100x40 grid with thickness 2
						// gives (2,2)-(98,38).
						innerTopLeft = new Point(borderThickness.Left, borderThickness.Top);
						innerBottomRight = new Point(base.RenderSize.Width - borderThickness.Right, base.RenderSize.Height - borderThickness.Bottom);
					}
					else
					{
						innerTopLeft = new Point(Border.RoundBorderLayout(borderThickness.Left, dpi.DpiScaleX), Border.RoundBorderLayout(borderThickness.Top, dpi.DpiScaleY));
						// When this flag is set, the far edge positions are rounded. Otherwise the
						// thicknesses are rounded and then subtracted from the size.
						if (Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
						{
							innerBottomRight = new Point(Border.RoundBorderLayout(base.RenderSize.Width - borderThickness.Right, dpi.DpiScaleX), Border.RoundBorderLayout(base.RenderSize.Height - borderThickness.Bottom, dpi.DpiScaleY));
						}
						else
						{
							innerBottomRight = new Point(base.RenderSize.Width - Border.RoundBorderLayout(borderThickness.Right, dpi.DpiScaleX), base.RenderSize.Height - Border.RoundBorderLayout(borderThickness.Bottom, dpi.DpiScaleY));
						}
					}
					if (innerBottomRight.X > innerTopLeft.X && innerBottomRight.Y > innerTopLeft.Y)
					{
						if (hasRoundedCorners)
						{
							Border.InnerCornerRadius outerBorderRadius = new Border.InnerCornerRadius(cornerRadius, borderThickness, false);
							double topLeft2 = outerBorderRadius.TopLeft;
							dc.DrawRoundedRectangle(background, null, new Rect(innerTopLeft, innerBottomRight), topLeft2, topLeft2);
						}
						else
						{
							dc.DrawRectangle(background, null, new Rect(innerTopLeft, innerBottomRight));
						}
					}
				}
			}
		}

		public static readonly DependencyProperty FocusVisualMarginProperty = DependencyProperty.Register("FocusVisualMargin", typeof(Thickness), typeof(Grid), new PropertyMetadata(default(Thickness)));

		/// <summary>
		/// One cached pen per side. Each pen is built on first use in OnRender and cleared by
		/// OnBorderInfoChanged.
		/// </summary>
		private Pen penLeft;

		private Pen penRight;

		private Pen penTop;

		private Pen penBottom;

		/// <summary>
		/// The background shape inside the border, written by ArrangeOverride. It is null on the
		/// simple path or when boundRect is empty.
		/// </summary>
		private StreamGeometry roundedBackgroundRect;

		/// <summary>
		/// The ring geometry, with the outer figure first and an optional inner figure, written by
		/// ArrangeOverride.
		/// </summary>
		private StreamGeometry roundedClipBorder;

		/// <summary>
		/// Set in ArrangeOverride and read in OnRender to choose between drawing geometries and
		/// drawing rectangles and lines.
		/// </summary>
		private bool useComplexRenderCodePath;

		/// <summary>
		/// Created on first use by either the Rows or Columns callback and shared by both.
		/// </summary>
		private GridLengthConverter gridLengthConverters;

		/// <summary>
		/// Defaults to null, so no row definitions are added until a value is set.
		/// </summary>
		public static readonly System.Windows.DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(string), typeof(Grid), new PropertyMetadata(null, Grid.OnRowsChanged));

		public static readonly System.Windows.DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(string), typeof(Grid), new PropertyMetadata(null, Grid.OnColumnsChanged));

		public static readonly System.Windows.DependencyProperty ClipToProperty = DependencyProperty.Register("ClipTo", typeof(ClipMode), typeof(Grid), new FrameworkPropertyMetadata(ClipMode.Default, FrameworkPropertyMetadataOptions.AffectsArrange));

		public static readonly System.Windows.DependencyProperty BackgroundSizingProperty = DependencyProperty.Register("BackgroundSizing", typeof(BackgroundSizing), typeof(Grid), new FrameworkPropertyMetadata(BackgroundSizing.InnerBorderEdge, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly System.Windows.DependencyProperty BackgroundTransitionProperty = DependencyProperty.Register("BackgroundTransition", typeof(BrushTransition), typeof(Grid), new PropertyMetadata(null));

		public static readonly System.Windows.DependencyProperty ChildTransitionsProperty = DependencyProperty.Register("ChildTransitions", typeof(TransitionCollection), typeof(Grid), new PropertyMetadata(null));

		/// <summary>
		/// Affects measure and render, is checked by IsThicknessValid, and clears the cached pens
		/// on each change.
		/// </summary>
		public static readonly System.Windows.DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Grid), new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(Grid.OnBorderInfoChanged)), new ValidateValueCallback(Grid.IsThicknessValid));

		public static readonly System.Windows.DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Grid), new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), new ValidateValueCallback(Grid.IsCornerRadiusValid));

		public static readonly System.Windows.DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Grid), new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), new ValidateValueCallback(Grid.IsThicknessValid));

		/// <summary>
		/// SubPropertiesDoNotAffectRender means changes inside the brush object do not trigger a
		/// re-render, whereas replacing the brush does and also clears the cached pens.
		/// </summary>
		public static readonly System.Windows.DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Grid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, new PropertyChangedCallback(Grid.OnBorderInfoChanged)));

		/// <summary>
		/// Laid out to receive a base grid cell cache entry. ArrangeOverride reads only the index
		/// and span fields; the helpers below test the size-kind flags.
		/// </summary>
		internal struct CellSpan
		{
			internal bool IsStarColumn()
			{
				return (this.ColumnSizeKind & Grid.GridSizeKind.Star) > Grid.GridSizeKind.None;
			}

			internal bool IsAutoColumn()
			{
				return (this.ColumnSizeKind & Grid.GridSizeKind.Auto) > Grid.GridSizeKind.None;
			}

			internal bool IsStarRow()
			{
				return (this.RowSizeKind & Grid.GridSizeKind.Star) > Grid.GridSizeKind.None;
			}

			internal bool IsAutoRow()
			{
				return (this.RowSizeKind & Grid.GridSizeKind.Auto) > Grid.GridSizeKind.None;
			}

			internal int ColumnIndex;

			internal int RowIndex;

			internal int ColumnSpan;

			internal int RowSpan;

			internal Grid.GridSizeKind ColumnSizeKind;

			internal Grid.GridSizeKind RowSizeKind;

			internal int NextIndex;
		}

		/// <summary>
		/// Flag values that CellSpan tests with a bitwise AND, so a kind can carry Auto and Star
		/// together.
		/// </summary>
		internal enum GridSizeKind : byte
		{
			None,
			Auto = 2,
			Star = 4
		}
	}
}
