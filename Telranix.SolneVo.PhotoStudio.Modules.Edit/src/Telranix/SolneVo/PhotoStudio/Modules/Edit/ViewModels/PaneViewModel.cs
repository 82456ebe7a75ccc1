/*
 * Keeps three top-tab selection flags of the edit pane in step with navigation of the top tabs
 * content region. When a bound flag is set to true, its setter navigates the region to the
 * matching view. Flags also change in two other ways. A string event on the event aggregator marks
 * a tab as selected by writing the field directly, without navigating. Loading the view, or a
 * change of the active view, selects the auto AI tab.
 */
using System.Diagnostics.CodeAnalysis;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using EditViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

/// <summary>
/// The view model used by the edit pane.
/// </summary>
public class PaneViewModel : BindableBase
{
    #region Member fields

    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly ToolManager _toolManager;
    private bool _isAutoAiTabSelected;
    private bool _isCropTabSelected;
    private bool _isToolsTabSelected;

    #endregion

    #region Constructor(s)
    /// <summary>
    /// Initializes a new instance (<see cref="PaneViewModel"/> class).
    /// </summary>
    /// <param name="regionManager">Region manager</param>
    /// <param name="eventAggregator">Event aggregator</param>
    /// <param name="viewService">View service</param>
    /// <param name="toolManager">Tool manager</param>
    public PaneViewModel(
        IRegionManager regionManager,
        IEventAggregator eventAggregator,
        IViewService viewService,
        ToolManager toolManager)
    {
        _regionManager = regionManager;
        _eventAggregator = eventAggregator;
        _toolManager = toolManager;

        // Writing the backing field and raising the notification by hand skips the setter's
        // callback. The tab's checked state is updated without starting another navigation. Only
        // the named flag is set to true, and unknown strings are ignored.
        _eventAggregator.GetEvent<StringEvent>().Subscribe(a =>
        {
            switch (a)
            {
                case "Edit_AutoAiView":
                    _isAutoAiTabSelected = true;
                    RaisePropertyChanged(nameof(IsAutoAiTabSelected));
                    break;
                case "Edit_CropView":
                    _isCropTabSelected = true;
                    RaisePropertyChanged(nameof(IsCropTabSelected));
                    break;
                case "Edit_ToolsView":
                    _isToolsTabSelected = true;
                    RaisePropertyChanged(nameof(IsToolsTabSelected));
                    break;
                default: break;
            }
        });

        // Any switch of the active view sends the pane back to the auto AI tab. Navigation happens
        // only if that flag was false, because the setter callback runs only on a real change.
        viewService.ActiveViewChanged += (sender, e) => 
        {
            IsAutoAiTabSelected = true;
        };
    }
    #endregion

    public bool IsAutoAiTabSelected
    {
        get => _isAutoAiTabSelected;
        // The callback runs only when the value actually changes, and navigates only on a change
        // to true. Setting true when the flag is already true does nothing, and clearing the flag
        // does not navigate.
        set => SetProperty(ref _isAutoAiTabSelected, value, () =>
        {
            if (_isAutoAiTabSelected)
            {
                NavigateToView("Edit_AutoAiView");
            }
        });
    }

    public bool IsCropTabSelected
    {
        get => _isCropTabSelected;
        set => SetProperty(ref _isCropTabSelected, value, () =>
        {
            if (_isCropTabSelected)
            {
                NavigateToView("Edit_CropView");
            }
        });
    }

    public bool IsToolsTabSelected
    {
        get => _isToolsTabSelected;
        set => SetProperty(ref _isToolsTabSelected, value, () =>
        {
            if (_isToolsTabSelected)
            {
                NavigateToView("Edit_ToolsView");
            }
        });
    }

    DelegateCommand? _viewLoadedCommand;

    #region Public properties
    /// <summary>
    /// Gets the command called when the view is initialized.
    /// </summary>
    public DelegateCommand ViewLoadedCommand => _viewLoadedCommand ?? (_viewLoadedCommand = new DelegateCommand(OnViewLoaded));
    #endregion

    private void NavigateToView(string viewName)
    {
        // All three tabs share this one region, so each navigation replaces the view shown by the
        // previous tab.
        _regionManager.RequestNavigate("Edit_TopTabsContentRegion", viewName);
    }

    private void OnViewLoaded()
    {
        // On first load this selects the auto AI tab as the default. The region navigates to it
        // only if the flag was not already true.
        IsAutoAiTabSelected = true;
    }
}
