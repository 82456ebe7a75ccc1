/*
 * Selects ApplicationTheme.Light by passing it to the PhotoStudioThemeResources base constructor
 * and adds nothing else.
 */
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// PhotoStudioLightThemeResources.
    /// </summary>
    public class PhotoStudioLightThemeResources : PhotoStudioThemeResources
    {
        public PhotoStudioLightThemeResources()
            : base(ApplicationTheme.Light)
        {

        }

    }
}
