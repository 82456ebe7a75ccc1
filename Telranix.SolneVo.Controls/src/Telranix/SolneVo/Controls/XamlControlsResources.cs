/*
 * Resource dictionary that merges the library's shared controls dictionary into itself, loading
 * each XAML dictionary once and keeping it in a static field. Every instance merges the same
 * cached dictionary object. The common theme dictionary is loaded the same way but is only handed
 * out through GetCommonThemeResources.
 */
using System;
using System.Windows;
namespace Telranix.SolneVo.Controls
{
    public class XamlControlsResources : ResourceDictionary
    {
        private static ResourceDictionary _controlsResources;
        private static ResourceDictionary _commonThemeResources;

        public XamlControlsResources()
        {
            // The merged dictionary is shared by all instances, so a change to it shows wherever
            // it is merged.
            MergedDictionaries.Add(GetControlsResources());
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static ResourceDictionary GetControlsResources()
        {
            // Loading from Source parses the XAML once; later calls reuse the cached object.
            if (_controlsResources == null)
            {
                // This relative component URI resolves inside the Telranix.SolneVo.Controls
                // assembly.
                _controlsResources = new ResourceDictionary
                {
                    Source = new Uri("/Telranix.SolneVo.Controls;component/ControlsResources.xaml", UriKind.Relative)
                };
            }

            return _controlsResources;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static ResourceDictionary GetCommonThemeResources()
        {
            // Loaded on first request, as in GetControlsResources.
            if (_commonThemeResources == null)
            {
                _commonThemeResources = new ResourceDictionary
                {
                    Source = new Uri("/Telranix.SolneVo.Controls;component/Themes/Common_themeresources.xaml", UriKind.Relative)
                };
            }

            return _commonThemeResources;
        }
    }
}
