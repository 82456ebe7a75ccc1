/*
 * Builds a resource dictionary for one theme by merging two XAML dictionaries from this assembly:
 * a shared theme-resources file first, then the theme file. The dark pair is used for Dark, and
 * the light pair for every other theme value.
 */
using Telranix.SolneVo.Controls;
using System;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
	public class PhotoStudioThemeResources : ResourceDictionary
	{
		private readonly ApplicationTheme theme;

		public ApplicationTheme CurrentTheme => theme;

		public PhotoStudioThemeResources(ApplicationTheme theme)
		{
			this.theme = theme;
			// Any value other than Dark falls to the light pair. Within each pair the theme file
			// is added last, so it wins lookups for keys both files define.
			if (theme == ApplicationTheme.Dark)
			{
				base.MergedDictionaries.Add(ResourceDictionaryFromString("Themes/Common_themeresources_dark.xaml"));
				base.MergedDictionaries.Add(ResourceDictionaryFromString("Themes/DarkTheme.xaml"));
			}
			else
			{
				base.MergedDictionaries.Add(ResourceDictionaryFromString("Themes/Common_themeresources_light.xaml"));
				base.MergedDictionaries.Add(ResourceDictionaryFromString("Themes/LightTheme.xaml"));
			}
		}

		/// <summary>
		/// The path d is taken relative to the Telranix.SolneVo.PhotoStudio.Controls assembly root.
		/// </summary>
		private static ResourceDictionary ResourceDictionaryFromString(string d)
		{
			return new ResourceDictionary
			{
				Source = new Uri("pack://application:,,,/Telranix.SolneVo.PhotoStudio.Controls;component/" + d)
			};
		}
	}
}
