/*
 * Treats a TransformGroup as a fixed, canonical chain of scale, skew, rotate and translate
 * children, stored at the indices below, and reads or writes each part by position. InitCanonical
 * builds that layout, IsCanonical checks it, and every getter and setter assumes it. A child of
 * the wrong type makes the as-cast null so the access throws NullReferenceException, and a group
 * with too few children throws on the index. WPF applies group children in order, so points are
 * scaled, skewed, rotated and finally translated.
 */
namespace System.Windows.Media;

public static class TransformGroupExtensions
{
	/// <summary>
	/// Child positions in the canonical layout; their order is the order in which the transforms
	/// apply.
	/// </summary>
	public static readonly int ScaleIndex = 0;

	public static readonly int SkewIndex = 1;

	public static readonly int RotateIndex = 2;

	public static readonly int TranslateIndex = 3;

	public static readonly int TransformCount = 4;

	/// <summary>
	/// True only for exactly four children of the expected types whose scale, skew and rotate
	/// centers are all equal; a translate has no center to compare.
	/// </summary>
	public static bool IsCanonical(this TransformGroup t)
	{
		if (t.Children.Count == TransformCount)
		{
			ScaleTransform scaleTransform = t.Children[ScaleIndex] as ScaleTransform;
			SkewTransform skewTransform = t.Children[SkewIndex] as SkewTransform;
			RotateTransform rotateTransform = t.Children[RotateIndex] as RotateTransform;
			if (t.Children[TranslateIndex] is TranslateTransform && scaleTransform != null && skewTransform != null && rotateTransform != null && scaleTransform.CenterX == skewTransform.CenterX && scaleTransform.CenterX == rotateTransform.CenterX && scaleTransform.CenterY == skewTransform.CenterY)
			{
				return scaleTransform.CenterY == rotateTransform.CenterY;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Discards any existing children and adds four default transforms, which together leave points
	/// unchanged.
	/// </summary>
	public static void InitCanonical(this TransformGroup t)
	{
		t.Children.Clear();
		t.Children.Add(new ScaleTransform());
		t.Children.Add(new SkewTransform());
		t.Children.Add(new RotateTransform());
		t.Children.Add(new TranslateTransform());
	}

	/// <summary>
	/// Writes the same center to the scale, skew and rotate children so that IsCanonical keeps
	/// holding; the translate child has no center.
	/// </summary>
	public static void SetCenterX(this TransformGroup t, double centerX)
	{
		(t.Children[ScaleIndex] as ScaleTransform).CenterX = centerX;
		(t.Children[SkewIndex] as SkewTransform).CenterX = centerX;
		(t.Children[RotateIndex] as RotateTransform).CenterX = centerX;
	}

	public static void SetCenterY(this TransformGroup t, double centerY)
	{
		(t.Children[ScaleIndex] as ScaleTransform).CenterY = centerY;
		(t.Children[SkewIndex] as SkewTransform).CenterY = centerY;
		(t.Children[RotateIndex] as RotateTransform).CenterY = centerY;
	}

	public static void SetCenter(this TransformGroup t, Point center)
	{
		t.SetCenterX(center.X);
		t.SetCenterY(center.Y);
	}

	public static void SetScaleX(this TransformGroup t, double scaleX)
	{
		(t.Children[ScaleIndex] as ScaleTransform).ScaleX = scaleX;
	}

	public static void SetScaleY(this TransformGroup t, double scaleY)
	{
		(t.Children[ScaleIndex] as ScaleTransform).ScaleY = scaleY;
	}

	public static void SetScale(this TransformGroup t, Point scale)
	{
		t.SetScaleX(scale.X);
		t.SetScaleY(scale.Y);
	}

	public static void SetSkewX(this TransformGroup t, double skewX)
	{
		(t.Children[SkewIndex] as SkewTransform).AngleX = skewX;
	}

	public static void SetSkewY(this TransformGroup t, double skewY)
	{
		(t.Children[SkewIndex] as SkewTransform).AngleY = skewY;
	}

	/// <summary>
	/// Sets both skew angles, in degrees as SkewTransform uses them.
	/// </summary>
	public static void SetSkew(this TransformGroup t, Point skew)
	{
		(t.Children[SkewIndex] as SkewTransform).AngleX = skew.X;
		(t.Children[SkewIndex] as SkewTransform).AngleY = skew.Y;
	}

	public static void SetTranslateX(this TransformGroup t, double translateX)
	{
		(t.Children[TranslateIndex] as TranslateTransform).X = translateX;
	}

	public static void SetTranslateY(this TransformGroup t, double translateY)
	{
		(t.Children[TranslateIndex] as TranslateTransform).Y = translateY;
	}

	public static void SetTranslate(this TransformGroup t, Point translate)
	{
		(t.Children[TranslateIndex] as TranslateTransform).X = translate.X;
		(t.Children[TranslateIndex] as TranslateTransform).Y = translate.Y;
	}

	/// <summary>
	/// Angle in degrees, turning about the shared center.
	/// </summary>
	public static void SetRotation(this TransformGroup t, double angle)
	{
		(t.Children[RotateIndex] as RotateTransform).Angle = angle;
	}

	/// <summary>
	/// Reads from the scale child only, which matches the others as long as centers are set through
	/// SetCenterX and SetCenterY.
	/// </summary>
	public static double GetCenterX(this TransformGroup t)
	{
		return (t.Children[ScaleIndex] as ScaleTransform).CenterX;
	}

	public static double GetCenterY(this TransformGroup t)
	{
		return (t.Children[ScaleIndex] as ScaleTransform).CenterY;
	}

	public static Point GetCenter(this TransformGroup t)
	{
		return new Point(t.GetCenterX(), t.GetCenterY());
	}

	public static double GetScaleX(this TransformGroup t)
	{
		return (t.Children[ScaleIndex] as ScaleTransform).ScaleX;
	}

	public static double GetScaleY(this TransformGroup t)
	{
		return (t.Children[ScaleIndex] as ScaleTransform).ScaleY;
	}

	public static Point GetScale(this TransformGroup t)
	{
		return new Point(t.GetScaleX(), t.GetScaleY());
	}

	public static double GetSkewX(this TransformGroup t)
	{
		return (t.Children[SkewIndex] as SkewTransform).AngleX;
	}

	public static double GetSkewY(this TransformGroup t)
	{
		return (t.Children[SkewIndex] as SkewTransform).AngleY;
	}

	public static Point GetSkew(this TransformGroup t)
	{
		return new Point(t.GetSkewX(), t.GetSkewY());
	}

	public static double GetTranslateX(this TransformGroup t)
	{
		return (t.Children[TranslateIndex] as TranslateTransform).X;
	}

	public static double GetTranslateY(this TransformGroup t)
	{
		return (t.Children[TranslateIndex] as TranslateTransform).Y;
	}

	public static Point GetTranslate(this TransformGroup t)
	{
		return new Point(t.GetTranslateX(), t.GetTranslateY());
	}

	public static double GetRotation(this TransformGroup t)
	{
		return (t.Children[RotateIndex] as RotateTransform).Angle;
	}
}
