namespace Telranix.SolneVo.PhotoStudio.Modules.Edit
{
    /// <summary>
    /// The image navigator under the name EditModuleDefinition gives the shell.
    /// </summary>
    public class EditImageNavigatorView : Views.ImageNavigatorView
    {
    }
}

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// The pane (Auto AI, crop and tools tabs) under the toolbar name EditModuleDefinition gives
    /// the shell.
    /// </summary>
    public class Edit_EditToolbarView : PaneView
    {
    }

    /// <summary>
    /// The artboard under the name EditModuleDefinition gives the shell.
    /// </summary>
    public class Edit_EditArtboardView : ArtboardView
    {
    }
}
