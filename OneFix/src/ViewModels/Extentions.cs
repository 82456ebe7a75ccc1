/*
 * Finds an element's nearest visual-tree ancestor assignable to a given type, or null.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace OneFix.ViewModels
{
	public static class Extentions
	{
		public static UIElement ParentOfKind(this UIElement visual, Type type)
		{
			if (visual == null)
			{
				return null;
			}
			// DependencyObject, or any type it derives from or implements, yields null.
			if (type.IsAssignableFrom(typeof(DependencyObject)))
			{
				return null;
			}
			UIElement current = visual;
			UIElement parent;
			// The climb stops at the first ancestor that is not a UIElement.
			while ((parent = (VisualTreeHelper.GetParent(current) as UIElement)) != null)
			{
				if (type.IsAssignableFrom(parent.GetType()))
				{
					return parent;
				}
				current = parent;
			}
			return null;
		}
	}
}
