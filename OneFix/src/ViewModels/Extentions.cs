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
			// DependencyObject and its base types yield null.
			if (type.IsAssignableFrom(typeof(DependencyObject)))
			{
				return null;
			}
			UIElement uIElement = visual;
			UIElement uIElement2;
			// The element itself is never matched; the walk also ends at the first parent that is
			// not a UIElement.
			while ((uIElement2 = (VisualTreeHelper.GetParent(uIElement) as UIElement)) != null)
			{
				if (type.IsAssignableFrom(uIElement2.GetType()))
				{
					return uIElement2;
				}
				uIElement = uIElement2;
			}
			return null;
		}
	}
}
