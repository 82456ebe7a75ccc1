/*
 * Exposes a command that switches the tools content region to the view whose name is passed as the
 * command parameter.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace EditViewModels;

internal class ToolsTabNavigator
{
    private readonly IRegionManager _regionManager;

    public ToolsTabNavigator(IRegionManager regionManager)
    {
        _regionManager = regionManager;
    }

    private DelegateCommand<string>? _tabNavigateCommand;

    /// <summary>
    /// Created on first access and then reused, so every binding shares one command instance.
    /// </summary>
    public DelegateCommand<string> TabNavigateCommand => _tabNavigateCommand ?? (_tabNavigateCommand = new DelegateCommand<string>(NavigateToView));

    private void NavigateToView(string viewName)
    {
        _regionManager.RequestNavigate("Edit_ToolsContentRegion", viewName);
    }
}
