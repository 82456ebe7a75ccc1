/*
 * Backs the erase module's side pane by exposing the active erase view, its view model and
 * document, and lazily created commands. When the active view changes it raises change
 * notifications for those three properties. For an erase view it also calls Last on the tools
 * service. Tab navigation records the view name with the tools service and navigates a fixed
 * region. Tool switches raise notifications named after tool types.
 */
using System.Windows;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Prism.Commands;
using Prism.Regions;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

public class PaneViewModel : NotificationObject
{
    private readonly IViewService _viewService;

    private readonly ToolManager _toolManager;

    private readonly IRegionManager _regionManager;

    private readonly ToolsService _toolsService;

    private ITool? _tool;

    private DelegateCommand<string>? _tabNavigateCommand;

    private DelegateCommand? _viewLoadedCommand;

    /// <summary>
    /// Refreshed by OnToolChanged, whose notification named after the tool type matches this
    /// property when a BrushSelectionTool is activated or replaced.
    /// </summary>
    public BrushSelectionTool? BrushSelectionTool => _toolManager.ActiveTool as BrushSelectionTool;

    public DelegateCommand<string> TabNavigateCommand
    {
        get
        {
            // Built on first access and cached, so bindings always get the same command instance.
            DelegateCommand<string> tabNavigateCommand = _tabNavigateCommand;
            if (tabNavigateCommand == null)
            {
                tabNavigateCommand = (_tabNavigateCommand = new DelegateCommand<string>(TabNavigate));
            }
            return tabNavigateCommand;
        }
    }

    public DelegateCommand ViewLoadedCommand
    {
        get
        {
            DelegateCommand viewLoadedCommand = _viewLoadedCommand;
            if (viewLoadedCommand == null)
            {
                viewLoadedCommand = (_viewLoadedCommand = new DelegateCommand(ViewLoaded));
            }
            return viewLoadedCommand;
        }
    }

    public EraseView? ActiveView => _viewService.ActiveView as EraseView;

    public EraseViewModel? ActiveViewModel => ActiveView?.ViewModel;

    public EraseDocument? ActiveDocument => (ActiveView as DocumentView)?.Document as EraseDocument;

    public PaneViewModel(IViewService viewService, ToolManager toolManager, IRegionManager regionManager, ToolsService toolsService)
    {
        _viewService = viewService;
        _toolManager = toolManager;
        _regionManager = regionManager;
        _toolsService = toolsService;
        // Seeded with the current tool, so the first ActiveToolChanged compares against it rather
        // than null.
        _tool = _toolManager.ActiveTool;
        _viewService.ActiveViewChanged += delegate (object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged("ActiveView");
            RaisePropertyChanged("ActiveViewModel");
            RaisePropertyChanged("ActiveDocument");
            // The three notifications fire for every view change, but Last runs only when the new
            // view is an EraseView.
            if (e?.NewView is EraseView)
            {
                _toolsService.Last();
            }
        };
        _toolManager.ActiveToolChanged += OnToolChanged;
    }

    private void TabNavigate(string viewName)
    {
        // The name reaches the tools service only while a view is active, but the region is
        // navigated either way.
        if (ActiveView != null)
        {
            _toolsService.Set(viewName);
        }
        _regionManager.RequestNavigate("Erase_TopTabsContentRegion", viewName);
    }

    private void ViewLoaded()
    {
    }

    private void OnToolChanged(object sender, ToolEventArgs e)
    {
        // Repeated events for the same tool are ignored. Otherwise two notifications, "Is" plus
        // the type name and the bare type name, are raised for the outgoing tool and then for the
        // incoming one. For example, leaving BrushSelectionTool raises IsBrushSelectionTool and
        // BrushSelectionTool.
        if (e.Tool != _tool)
        {
            if (_tool != null)
            {
                string name = _tool.GetType().Name;
                RaisePropertyChanged("Is" + name);
                RaisePropertyChanged(name);
            }
            _tool = e.Tool;
            if (_tool != null)
            {
                string name = _tool.GetType().Name;
                RaisePropertyChanged("Is" + name);
                RaisePropertyChanged(name);
            }
        }
    }
}
