namespace Telranix.SolneVo.Controls.Helpers;

using System.Windows;
using System.Windows.Media;

public static class DependencyObjectHelper
{
	/// <summary>
	/// Recursively looks up the parent object in the visual tree given a specific type.
	/// </summary>
	/// <typeparam name="T">The type of the parent object.</typeparam>
	/// <param name="child">The child object.</param>
	/// <returns>The resulting parent, or <b>null</b> if no parent is found.</returns>
	public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
	{
		if (child == null)
		{
			return null;
		}

		var parent = VisualTreeHelper.GetParent(child);

		// The walk continues upward until it finds a T. Reaching the root passes null to the
		// recursive call, which returns null.
		if (parent is not T result)
		{
			result = parent.FindParent<T>();
		}

		return result;
	}
}
