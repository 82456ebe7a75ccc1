using System;
using System.Windows;


using System.Windows.Controls;


using System.Windows.Media;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Grid that also draws a border, rounded corners and a background, insets its content by
	/// BorderThickness plus Padding, and builds its row and column definitions from the Rows and
	/// Columns strings.
	/// </summary>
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
		/// The four side pens are cached by OnRender and built from BorderThickness and
		/// BorderBrush, so a change to either clears them and the next render rebuilds them with
		/// the new values.
		/// </summary>
		private static void OnBorderInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Grid obj = (Grid)d;
			obj.penLeft = null;
			obj.penRight = null;
			obj.penTop = null;
			obj.penBottom = null;
		}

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
		/// Rebuilds every row from scratch, so any rows added some other way are discarded. A null
		/// or empty string leaves the grid with no rows. Empty entries are dropped, so "Auto,,*"
		/// gives two rows.
		/// </summary>
		private void OnRowsChanged()
		{
			// Created on first use and shared by Rows and Columns.
			if (this.gridLengthConverters == null)
			{
				this.gridLengthConverters = new System.Windows.GridLengthConverter();
			}
			base.RowDefinitions.Clear();
			char[] separator = new char[]
			{
				','
			};
			// Each entry is parsed with the invariant culture, e.g. "Auto,2*,40" gives an Auto
			// row, a 2-star row and a 40-pixel row. An entry the converter can't parse throws, and
			// rows added before it stay in place.
			foreach (string text in (string.IsNullOrEmpty(this.Rows) ? new string[]
			{
			} : this.Rows.Split(separator, StringSplitOptions.RemoveEmptyEntries)))
			{
				base.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
				{
					Height = (GridLength)this.gridLengthConverters.ConvertFromInvariantString(text)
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
		/// Same rules as OnRowsChanged, applied to ColumnDefinitions.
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
			foreach (string text in (string.IsNullOrEmpty(this.Columns) ? new string[]
			{
			} : this.Columns.Split(separator, StringSplitOptions.RemoveEmptyEntries)))
			{
				base.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = (GridLength)this.gridLengthConverters.ConvertFromInvariantString(text)
				});
			}
		}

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
		/// Validation callback for BorderThickness and Padding. A rejected value makes SetValue
		/// throw, so the property keeps its old value.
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
		/// Compares the other three corners to TopLeft within floating-point tolerance.
		/// </summary>
		internal static bool IsUniformCornerRadius(CornerRadius radii)
		{
			double topLeft = radii.TopLeft;
			return DoubleUtil.AreClose(topLeft, radii.TopRight) && DoubleUtil.AreClose(topLeft, radii.BottomLeft) && DoubleUtil.AreClose(topLeft, radii.BottomRight);
		}

		/// <summary>
		/// Total horizontal and vertical chrome, e.g. Thickness(1,2,3,4) gives Size(4,6).
		/// </summary>
		internal static Size ThicknessToSize(Thickness th)
		{
			return new Size(th.Left + th.Right, th.Top + th.Bottom);
		}

		/// <summary>
		/// Width and height are clamped at zero, so a 10-wide rect with 8 on each side gives width
		/// 0, not -6.
		/// </summary>
		internal static Rect DeflateRect(Rect rect, Thickness thick)
		{
			return new Rect(rect.Left + thick.Left, rect.Top + thick.Top, Math.Max(0.0, rect.Width - thick.Left - thick.Right), Math.Max(0.0, rect.Height - thick.Top - thick.Bottom));
		}

		/// <summary>
		/// The border is rounded the same way here as in ArrangeOverride and OnRender, so measured
		/// and arranged space agree. Example: a 100x50 constraint with a border of 1 and padding of
		/// 4 on every side leaves 90x40 for the children and reports their size plus 10x10. An
		/// infinite constraint stays infinite.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Thickness thickness = this.BorderThickness;
			bool flag = base.UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness;
			if (flag)
			{
				DpiScale dpiScale = VisualExtensions.GetDpi(this);
				thickness = new Thickness(Border.RoundBorderLayout(thickness.Left, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Top, dpiScale.DpiScaleY), Border.RoundBorderLayout(thickness.Right, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Bottom, dpiScale.DpiScaleY));
			}
			Size size = Grid.ThicknessToSize(thickness);
			Size size2 = Grid.ThicknessToSize(this.Padding);
			Size size3 = new Size(size.Width + size2.Width, size.Height + size2.Height);
			Size size4 = new Size(Math.Max(0.0, constraint.Width - size3.Width), Math.Max(0.0, constraint.Height - size3.Height));
			Size result = base.MeasureOverride(size4);
			result.Width += size3.Width;
			result.Height += size3.Height;
			return result;
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			Thickness thickness = this.BorderThickness;
			bool flag = base.UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness;
			if (flag)
			{
				DpiScale dpiScale = VisualExtensions.GetDpi(this);
				thickness = new Thickness(Border.RoundBorderLayout(thickness.Left, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Top, dpiScale.DpiScaleY), Border.RoundBorderLayout(thickness.Right, dpiScale.DpiScaleX), Border.RoundBorderLayout(thickness.Bottom, dpiScale.DpiScaleY));
			}
			// Three nested rects: rectangle is the full bounds, rect is inside the border, and
			// rect2 is inside border and padding, where content goes.
			Rect rectangle = new Rect(arrangeSize);
			Rect rect = Grid.DeflateRect(rectangle, thickness);
			Rect rect2 = Grid.DeflateRect(rect, this.Padding);
			CornerRadius cornerRadius = this.CornerRadius;
			Brush borderBrush = this.BorderBrush;
			// Decides whether OnRender draws from cached geometry. A non-uniform radius always
			// needs it. With a uniform radius and a brush, it is needed for any non-solid brush,
			// for a translucent solid brush on uneven sides, and for a nonzero radius on uneven
			// sides. With no brush and a uniform radius it is not needed.
			bool flag2 = Grid.IsUniformCornerRadius(cornerRadius);
			this.useComplexRenderCodePath = !flag2;
			if (!this.useComplexRenderCodePath && borderBrush != null)
			{
				bool flag3 = ThicknessExtensions.IsUniform(thickness);
				SolidColorBrush solidColorBrush = borderBrush as SolidColorBrush;
				if (solidColorBrush != null)
				{
					Color color = solidColorBrush.Color;
					if (color.A >= byte.MaxValue || flag3)
					{
						this.useComplexRenderCodePath = !DoubleUtil.IsZero(cornerRadius.TopLeft) && !flag3;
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
				// roundedBackgroundRect is the area inside the border. It stays null when that
				// area has zero width or height, and OnRender then skips the fill.
				Border.InnerCornerRadius borderRectRadius = new Border.InnerCornerRadius(cornerRadius, thickness, false);
				StreamGeometry streamGeometry = null;
				if (!DoubleUtil.IsZero(rect.Width) && !DoubleUtil.IsZero(rect.Height))
				{
					streamGeometry = new StreamGeometry();
					using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
					{
						Border.GenerateGeometry(streamGeometryContext, rect, borderRectRadius);
					}
					streamGeometry.Freeze();
					this.roundedBackgroundRect = streamGeometry;
				}
				else
				{
					this.roundedBackgroundRect = null;
				}
				if (!DoubleUtil.IsZero(rectangle.Width) && !DoubleUtil.IsZero(rectangle.Height))
				{
					// roundedClipBorder holds the outer outline, plus the inner outline when one
					// exists. StreamGeometry fills with the even-odd rule, so filling both gives
					// the border ring alone. The geometries are frozen because they are only read
					// from then on.
					Border.InnerCornerRadius borderRectRadius2 = new Border.InnerCornerRadius(cornerRadius, thickness, true);
					StreamGeometry streamGeometry2 = new StreamGeometry();
					using (StreamGeometryContext streamGeometryContext2 = streamGeometry2.Open())
					{
						Border.GenerateGeometry(streamGeometryContext2, rectangle, borderRectRadius2);
						bool flag4 = streamGeometry != null;
						if (flag4)
						{
							Border.GenerateGeometry(streamGeometryContext2, rect, borderRectRadius);
						}
					}
					streamGeometry2.Freeze();
					this.roundedClipBorder = streamGeometry2;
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
			Border.UpdateClipToBorder(this, this.ClipTo, thickness, rectangle, rect, cornerRadius);
			try
			{
				// This block repeats the base grid's arrange pass but places cells inside rect2,
				// so children keep clear of the border and padding. The finally block always
				// clears ArrangeOverrideInProgress, even if an arrange throws.
				ReflectionHelper.SetPropertyValue(base.GetType(), this, "ArrangeOverrideInProgress", true);
				// With no cell data, as when there are no definitions, every child gets the whole
				// padded rect, as the loop after this block does.
				bool flag5 = ReflectionHelper.GetBaseFieldValue(this, "_data") != null;
				if (flag5)
				{
					Array array = ReflectionHelper.GetBasePropertyValue(this, "DefinitionsU") as Array;
					Array array2 = ReflectionHelper.GetBasePropertyValue(this, "DefinitionsV") as Array;
					ReflectionHelper.InvokeBaseMethod(this, "SetFinalSize", new object[]
					{
						array,
						rect2.Width,
						true
					});
					ReflectionHelper.InvokeBaseMethod(this, "SetFinalSize", new object[]
					{
						array2,
						rect2.Height,
						false
					});
					Array array3 = ReflectionHelper.GetBasePropertyValue(this, "PrivateCells") as Array;
					UIElementCollection internalChildren = base.InternalChildren;
					int i = 0;
					// Cells are matched to children by index.
					while (i < array3.Length)
					{
						UIElement uielement = internalChildren[i];
						bool flag6 = uielement != null;
						if (flag6)
						{
							Grid.CellSpan cell = ReflectionHelper.ToStructure<Grid.CellSpan>(array3.GetValue(i));
							int columnIndex = cell.ColumnIndex;
							int rowIndex = cell.RowIndex;
							int columnSpan = cell.ColumnSpan;
							int rowSpan = cell.RowSpan;
							ColumnDefinition columnDefinition = array.GetValue(columnIndex) as ColumnDefinition;
							RowDefinition rowDefinition = array2.GetValue(rowIndex) as RowDefinition;
							double value = ReflectionHelper.GetBasePropertyValueAs<double>(columnDefinition, "FinalOffset");
							double value2 = ReflectionHelper.GetBasePropertyValueAs<double>(rowDefinition, "FinalOffset");
							double num = ReflectionHelper.InvokeBaseMethodAs<double>(this, "GetFinalSizeForRange", new object[]
							{
								array,
								columnIndex,
								columnSpan
							});
							double num2 = ReflectionHelper.InvokeBaseMethodAs<double>(this, "GetFinalSizeForRange", new object[]
							{
								array2,
								rowIndex,
								rowSpan
							});
							// The first column and row start at zero. Others use the offset the
							// base grid computed, shifted by rect2's origin so cells start past
							// the border and padding.
							Rect rect3 = new Rect((columnIndex == 0) ? 0.0 : value, (rowIndex == 0) ? 0.0 : value2, num, num2);
							rect3.Offset(rect2.X, rect2.Y);
							uielement.Arrange(rect3);
						}
						i++;
					}
					object obj = ReflectionHelper.InvokeBaseMethod(this, "EnsureGridLinesRenderer", null);
					if (obj != null)
					{
						ReflectionHelper.InvokeMethod(obj, "UpdateRenderBounds", new object[]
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
					UIElement uielement2 = children[j];
					if (uielement2 != null)
					{
						uielement2.Arrange(rect2);
					}
				}
				return arrangeSize;
			}
			finally
			{
				ReflectionHelper.InvokeBaseMethod(this, "SetValid", null);
				ReflectionHelper.SetPropertyValue(base.GetType(), this, "ArrangeOverrideInProgress", false);
			}
		}

		protected override void OnRender(DrawingContext dc)
		{
			bool useLayoutRounding = base.UseLayoutRounding;
			DpiScale dpi = VisualExtensions.GetDpi(this);
			Thickness borderThickness;
			CornerRadius cornerRadius;
			double value;
			bool flag;
			Brush background;
			Brush value2;
			// Geometry path. With InnerBorderEdge the ring and the inner fill do not overlap. With
			// OuterBorderEdge the background fills the outer shape only, by removing the second
			// (inner) figure, and the ring is then drawn on top of it.
			if (this.useComplexRenderCodePath)
			{
				StreamGeometry streamGeometry = this.roundedClipBorder;
				if (this.BackgroundSizing == BackgroundSizing.InnerBorderEdge)
				{
					if (streamGeometry != null)
					{
						Brush borderBrush = this.BorderBrush;
						Brush brush = borderBrush;
						if (brush != null)
						{
							dc.DrawGeometry(brush, null, streamGeometry);
						}
					}
					StreamGeometry streamGeometry2 = this.roundedBackgroundRect;
					if (streamGeometry2 != null)
					{
						background = base.Background;
						Brush brush2 = background;
						if (brush2 != null)
						{
							dc.DrawGeometry(brush2, null, streamGeometry2);
						}
					}
				}
				else
				{
					if (streamGeometry != null)
					{
						background = base.Background;
						Brush brush3 = background;
						if (brush3 != null)
						{
							PathGeometry pathGeometry = new PathGeometry();
							pathGeometry.AddGeometry(streamGeometry);
							bool flag2 = pathGeometry.Figures.Count > 1;
							if (flag2)
							{
								pathGeometry.Figures.RemoveAt(1);
							}
							dc.DrawGeometry(brush3, null, pathGeometry);
						}
					}
					if (streamGeometry != null)
					{
						Brush borderBrush = this.BorderBrush;
						Brush brush4 = borderBrush;
						if (brush4 != null)
						{
							dc.DrawGeometry(brush4, null, streamGeometry);
						}
					}
				}
				return;
			}
			borderThickness = this.BorderThickness;
			cornerRadius = this.CornerRadius;
			value = cornerRadius.TopLeft;
			flag = !DoubleUtil.IsZero(value);
			background = base.Background;
			// OuterBorderEdge: the background lies under the border across the whole RenderSize,
			// so it is drawn before the border.
			if (this.BackgroundSizing == BackgroundSizing.OuterBorderEdge)
			{
				bool flag3 = background != null;
				if (flag3)
				{
					bool flag4 = base.RenderSize.Width > 0.0;
					if (flag4)
					{
						bool flag5 = base.RenderSize.Height > 0.0;
						if (flag5)
						{
							if (flag)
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
				bool flag6 = (value2 = this.BorderBrush) != null;
				if (flag6)
				{
					Pen pen = this.penLeft;
					bool flag7 = pen == null;
					if (flag7)
					{
						pen = new Pen();
						pen.Brush = value2;
						bool flag8 = useLayoutRounding;
						if (flag8)
						{
							pen.Thickness = Border.RoundBorderLayout(borderThickness.Left, dpi.DpiScaleX);
						}
						else
						{
							pen.Thickness = borderThickness.Left;
						}
						bool isFrozen = value2.IsFrozen;
						if (isFrozen)
						{
							pen.Freeze();
						}
						this.penLeft = pen;
					}
					// A stroke is centred on its path, so the outline is inset by half the pen
					// width. Thickness 2 on a 100x40 element gives the rect (1,1)-(99,39).
					bool flag9 = ThicknessExtensions.IsUniform(borderThickness);
					if (flag9)
					{
						double num = pen.Thickness * 0.5;
						Rect rectangle = new Rect(new Point(num, num), new Point(base.RenderSize.Width - num, base.RenderSize.Height - num));
						bool flag10 = flag;
						if (flag10)
						{
							dc.DrawRoundedRectangle(null, pen, rectangle, value, value);
						}
						else
						{
							dc.DrawRectangle(null, pen, rectangle);
						}
					}
					else
					{
						bool flag11 = DoubleUtil.GreaterThan(borderThickness.Left, 0.0);
						if (flag11)
						{
							double num2 = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(num2, 0.0), new Point(num2, base.RenderSize.Height));
						}
						bool flag12 = DoubleUtil.GreaterThan(borderThickness.Right, 0.0);
						if (flag12)
						{
							pen = this.penRight;
							bool flag13 = pen == null;
							if (flag13)
							{
								pen = new Pen();
								pen.Brush = value2;
								bool flag14 = useLayoutRounding;
								if (flag14)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Right, dpi.DpiScaleX);
								}
								else
								{
									pen.Thickness = borderThickness.Right;
								}
								bool isFrozen2 = value2.IsFrozen;
								if (isFrozen2)
								{
									pen.Freeze();
								}
								this.penRight = pen;
							}
							double num3 = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(base.RenderSize.Width - num3, 0.0), new Point(base.RenderSize.Width - num3, base.RenderSize.Height));
						}
						bool flag15 = DoubleUtil.GreaterThan(borderThickness.Top, 0.0);
						if (flag15)
						{
							pen = this.penTop;
							bool flag16 = pen == null;
							if (flag16)
							{
								pen = new Pen();
								pen.Brush = value2;
								bool flag17 = useLayoutRounding;
								if (flag17)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Top, dpi.DpiScaleY);
								}
								else
								{
									pen.Thickness = borderThickness.Top;
								}
								bool isFrozen3 = value2.IsFrozen;
								if (isFrozen3)
								{
									pen.Freeze();
								}
								this.penTop = pen;
							}
							double num4 = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(0.0, num4), new Point(base.RenderSize.Width, num4));
						}
						bool flag18 = DoubleUtil.GreaterThan(borderThickness.Bottom, 0.0);
						if (flag18)
						{
							pen = this.penBottom;
							bool flag19 = pen == null;
							if (flag19)
							{
								pen = new Pen();
								pen.Brush = value2;
								bool flag20 = useLayoutRounding;
								if (flag20)
								{
									pen.Thickness = Border.RoundBorderLayout(borderThickness.Bottom, dpi.DpiScaleY);
								}
								else
								{
									pen.Thickness = borderThickness.Bottom;
								}
								bool isFrozen4 = value2.IsFrozen;
								if (isFrozen4)
								{
									pen.Freeze();
								}
								this.penBottom = pen;
							}
							double num5 = pen.Thickness * 0.5;
							dc.DrawLine(pen, new Point(0.0, base.RenderSize.Height - num5), new Point(base.RenderSize.Width, base.RenderSize.Height - num5));
						}
					}
				}
			}
			// InnerBorderEdge: the background covers only the area inside the border. With
			// rounding on, the far corner is computed one of two ways depending on the Border
			// flag, to match how the border itself was rounded.
			bool flag21 = this.BackgroundSizing == BackgroundSizing.InnerBorderEdge;
			if (flag21)
			{
				bool flag22 = background == null;
				if (!flag22)
				{
					Point point;
					Point point2;
					if (!useLayoutRounding)
					{
						point = new Point(borderThickness.Left, borderThickness.Top);
						point2 = new Point(base.RenderSize.Width - borderThickness.Right, base.RenderSize.Height - borderThickness.Bottom);
					}
					else
					{
						point = new Point(Border.RoundBorderLayout(borderThickness.Left, dpi.DpiScaleX), Border.RoundBorderLayout(borderThickness.Top, dpi.DpiScaleY));
						bool doNotApplyLayoutRoundingToMarginsAndBorderThickness = Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness;
						if (doNotApplyLayoutRoundingToMarginsAndBorderThickness)
						{
							point2 = new Point(Border.RoundBorderLayout(base.RenderSize.Width - borderThickness.Right, dpi.DpiScaleX), Border.RoundBorderLayout(base.RenderSize.Height - borderThickness.Bottom, dpi.DpiScaleY));
						}
						else
						{
							point2 = new Point(base.RenderSize.Width - Border.RoundBorderLayout(borderThickness.Right, dpi.DpiScaleX), base.RenderSize.Height - Border.RoundBorderLayout(borderThickness.Bottom, dpi.DpiScaleY));
						}
					}
					// Skipped when the borders meet or cross, e.g. sides of 60 and 60 on a
					// 100-wide element.
					bool flag23 = point2.X > point.X && point2.Y > point.Y;
					if (flag23)
					{
						bool flag24 = flag;
						if (flag24)
						{
							Border.InnerCornerRadius outerBorderRadius = new Border.InnerCornerRadius(cornerRadius, borderThickness, false);
							double topLeft2 = outerBorderRadius.TopLeft;
							dc.DrawRoundedRectangle(background, null, new Rect(point, point2), topLeft2, topLeft2);
						}
						else
						{
							dc.DrawRectangle(background, null, new Rect(point, point2));
						}
					}
				}
			}
		}

		public static readonly DependencyProperty FocusVisualMarginProperty = DependencyProperty.Register("FocusVisualMargin", typeof(Thickness), typeof(Grid), new PropertyMetadata(default(Thickness)));

		private Pen penLeft;

		private Pen penRight;

		private Pen penTop;

		private Pen penBottom;

		private StreamGeometry roundedBackgroundRect;

		private StreamGeometry roundedClipBorder;

		private bool useComplexRenderCodePath;

		private GridLengthConverter gridLengthConverters;

		public static readonly System.Windows.DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(string), typeof(Grid), new PropertyMetadata(null, Grid.OnRowsChanged));

		public static readonly System.Windows.DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(string), typeof(Grid), new PropertyMetadata(null, Grid.OnColumnsChanged));

		/// <summary>
		/// The clip is built during arrange, so a change here only needs a new arrange.
		/// </summary>
		public static readonly System.Windows.DependencyProperty ClipToProperty = DependencyProperty.Register("ClipTo", typeof(ClipMode), typeof(Grid), new FrameworkPropertyMetadata(ClipMode.Default, FrameworkPropertyMetadataOptions.AffectsArrange));

		public static readonly System.Windows.DependencyProperty BackgroundSizingProperty = DependencyProperty.Register("BackgroundSizing", typeof(BackgroundSizing), typeof(Grid), new FrameworkPropertyMetadata(BackgroundSizing.InnerBorderEdge, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly System.Windows.DependencyProperty BackgroundTransitionProperty = DependencyProperty.Register("BackgroundTransition", typeof(BrushTransition), typeof(Grid), new PropertyMetadata(null));

		public static readonly System.Windows.DependencyProperty ChildTransitionsProperty = DependencyProperty.Register("ChildTransitions", typeof(TransitionCollection), typeof(Grid), new PropertyMetadata(null));

		public static readonly System.Windows.DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Grid), new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(Grid.OnBorderInfoChanged)), new ValidateValueCallback(Grid.IsThicknessValid));

		public static readonly System.Windows.DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Grid), new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), new ValidateValueCallback(Grid.IsCornerRadiusValid));

		public static readonly System.Windows.DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Grid), new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender), new ValidateValueCallback(Grid.IsThicknessValid));

		/// <summary>
		/// Also clears the cached pens, which hold this brush.
		/// </summary>
		public static readonly System.Windows.DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Grid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, new PropertyChangedCallback(Grid.OnBorderInfoChanged)));

		/// <summary>
		/// Read from the base grid's cell data during arrange. The size-kind fields are bit flags
		/// tested by masking.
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
		/// Bit values, so one cell can be both Auto and Star. None is zero and means neither.
		/// </summary>
		internal enum GridSizeKind : byte
		{
			None,
			Auto = 2,
			Star = 4
		}
	}
}
