using System;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// PhotoStudioControlsResources.    
    /// </summary>
    public class PhotoStudioControlsResources : ResourceDictionary
    {
        /// <summary>
        /// static controls Resources
        /// </summary>
        private static readonly ResourceDictionary StaticControlsResources = new ResourceDictionary
                                                                             {
                                                                                 Source = GetUri("Controls/ControlsResources.xaml")
                                                                             };

        public PhotoStudioControlsResources()
        {
            // The same static dictionary instance is merged into every
            // PhotoStudioControlsResources, so the shared styles are loaded once per process.
            MergedDictionaries.Add(StaticControlsResources);
        }

        /// <summary>
        /// Method to initialize resources URI using assembly name
        /// </summary>
        /// <param name="relativeResourcePath">Relative path to the resources</param>
        /// <returns></returns>
        private static Uri GetUri(string relativeResourcePath)
        {
            // Pack URI into this assembly's resources; renaming the assembly breaks every lookup
            // built here.
            return new Uri("pack://application:,,,/Telranix.SolneVo.PhotoStudio.Controls;component/" + relativeResourcePath);
        }
    }
}
