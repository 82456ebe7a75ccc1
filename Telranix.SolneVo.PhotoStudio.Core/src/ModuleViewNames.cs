/*
 * Holds the three view names a module supplies, set only during initialization.
 */
namespace Telranix.SolneVo.PhotoStudio.Core;

public class ModuleViewNames
{
    public string ImageNavigatorView { get; init; }
    public string ToolbarView { get; init; }
    public string ArtboardView { get; init; }
}
