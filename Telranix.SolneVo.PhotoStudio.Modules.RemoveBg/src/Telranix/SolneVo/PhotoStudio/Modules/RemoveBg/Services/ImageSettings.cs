/*
 * Root of the image settings, holding background, edge and selection parts that the constructor
 * fills in, so a new instance has none of them null.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class ImageSettings
{
    public IBackgroundSettings? Background { get; set; }

    public EdgeSettings? Edge { get; set; }

    public SelectionSettings? Selection { get; set; }

    public ImageSettings()
    {
        // The default background is a solid transparent color with no end color set.
        Background = new BackgroundColorSettings()
        {
            Type = ImageColorType.SolidColor,
            Color = new ColorSettings()
            {
                StartColor = System.Windows.Media.Colors.Transparent,
            },
        };

        Edge = new EdgeSettings();
        Selection = new SelectionSettings();
    }
}
