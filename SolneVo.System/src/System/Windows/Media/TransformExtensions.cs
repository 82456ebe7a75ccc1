/*
 * Extension helpers on WPF transforms: an identity test that recognises each built-in transform
 * kind and recurses into groups, plus access to a transform's matrix and a copy of its current
 * value.
 */
using System.Windows.Media;

namespace System.Windows.Media;

public static class TransformExtensions
{
	/// <summary>
	/// Compares each kind's own parameters with their neutral values exactly, so a RotateTransform
	/// of 360 degrees reports false. A group with null or no children counts as identity, and any
	/// other type throws NotSupportedException.
	/// </summary>
	public static bool IsIdentity(this GeneralTransform transform)
	{
		if (transform is MatrixTransform matrixTransform)
		{
			return matrixTransform.Matrix.IsIdentity;
		}
		if (transform is TranslateTransform translateTransform)
		{
			return translateTransform.X == 0.0 && translateTransform.Y == 0.0;
		}
		if (transform is ScaleTransform scaleTransform)
		{
			return scaleTransform.ScaleX == 1.0 && scaleTransform.ScaleY == 1.0;
		}
		if (transform is RotateTransform rotateTransform)
		{
			return rotateTransform.Angle == 0.0;
		}
		if (transform is SkewTransform skewTransform)
		{
			return skewTransform.AngleX == 0.0 && skewTransform.AngleY == 0.0;
		}
		if (transform is CompositeTransform compositeTransform)
		{
			return compositeTransform.TranslationX == 0.0 && compositeTransform.TranslationY == 0.0 && compositeTransform.ScaleX == 1.0 && compositeTransform.ScaleY == 1.0 && compositeTransform.RotationAngle == 0.0 && compositeTransform.SkewX == 0.0 && compositeTransform.SkewY == 0.0;
		}
		if (transform is GeneralTransformGroup generalTransformGroup)
		{
			GeneralTransformCollection children = generalTransformGroup.Children;
			if (children != null && children.Count != 0)
			{
				for (int j = 0; j < children.Count; j++)
				{
					if (!children[j].IsIdentity())
					{
						return false;
					}
				}
				return true;
			}
			return true;
		}
		if (transform is TransformGroup transformGroup)
		{
			TransformCollection transformChildren = transformGroup.Children;
			if (transformChildren != null && transformChildren.Count != 0)
			{
				for (int i = 0; i < transformChildren.Count; i++)
				{
					if (!TransformHelper.IsIdentity(transformChildren[i]))
					{
						return false;
					}
				}
				return true;
			}
			return true;
		}
		throw new NotSupportedException("transform");
	}

	public static Matrix Value(this Transform transform)
	{
		return transform.Value;
	}

	/// <summary>
	/// Null passes through; otherwise CloneCurrentValue copies the current, non-animated values.
	/// </summary>
	public static Transform CloneTransform(this Transform transform)
	{
		if (transform == null)
		{
			return null;
		}
		return transform.CloneCurrentValue();
	}
}
