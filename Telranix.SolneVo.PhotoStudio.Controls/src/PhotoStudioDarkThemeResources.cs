/*
 * Selects ApplicationTheme.Dark by passing it to the PhotoStudioThemeResources base constructor
 * and adds nothing else.
 */
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// PhotoStudioDarkThemeResources.
    /// </summary>
    public class PhotoStudioDarkThemeResources : PhotoStudioThemeResources
    {
        public PhotoStudioDarkThemeResources()
            : base(ApplicationTheme.Dark)
        {

        }

    }
}
