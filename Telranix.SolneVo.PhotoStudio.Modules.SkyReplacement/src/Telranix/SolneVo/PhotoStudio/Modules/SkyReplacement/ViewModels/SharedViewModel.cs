/*
 * Keeps the sky replacement module's bindable state in step with the active view and the active
 * tool. The view-related properties are computed from the view service on each read, so a view
 * change only raises change notifications for them. Tool changes raise notifications named after
 * the old and new tools' type names, which matches the trimap properties.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

[INotifyPropertyChanged]
public partial class SharedViewModel : LoadedUnloadedViewModel
{
    private readonly IViewService viewService;
    /// <summary>
    /// Remembers the previously active tool, so a change can notify both the outgoing and the
    /// incoming tool's properties.
    /// </summary>
    private ITool lastTool;
    private readonly ToolManager toolManager;

    public ToolManager ToolManager => toolManager;

    public SharedViewModel(IViewService viewService, ToolManager toolManager)
    {
        this.viewService = viewService;
        this.toolManager = toolManager;

        this.viewService.ActiveViewChanged += ViewService_ActiveViewChanged;
        // Seeded before subscribing, so the first change also notifies the tool that was active at
        // construction.
        lastTool = ToolManager.ActiveTool;
        ToolManager.ActiveToolChanged += ToolManager_ActiveToolChanged;
    }

    private void ToolManager_ActiveToolChanged(object sender, ToolEventArgs e)
    {
        if (e.Tool == lastTool)
        {
            return;
        }

        if (lastTool != null)
        {
            // For example, a TrimapTool yields "IsTrimapTool" and "TrimapTool", matching the
            // properties below.
            string propertyName = lastTool.GetType().Name;
            OnPropertyChanged("Is" + propertyName);
            OnPropertyChanged(propertyName);
        }

        lastTool = e.Tool;
        if (lastTool != null)
        {
            string propertyName = lastTool.GetType().Name;
            OnPropertyChanged("Is" + propertyName);
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// The four properties hold no state, so raising these notifications makes bindings re-read
    /// them from the view service.
    /// </summary>
    protected virtual void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
    {
        OnPropertyChanged(nameof(ActiveView));
        OnPropertyChanged(nameof(ActiveViewModel));
        OnPropertyChanged(nameof(ActiveDocument));
        OnPropertyChanged(nameof(Settings));
    }

    /// <summary>
    /// The cast gives null for any other view type, and that null flows through ActiveViewModel,
    /// ActiveDocument and Settings.
    /// </summary>
    public SkyReplacementView ActiveView => viewService.ActiveView as SkyReplacementView;
    public SkyReplacementViewModel ActiveViewModel => ActiveView?.ViewModel;
    public SkyReplacementDocument ActiveDocument => ActiveView?.Document as SkyReplacementDocument;
    public Settings Settings => ActiveDocument?.Settings;
    
    public bool IsTrimapTool
    {
        get => ToolManager.ActiveTool is TrimapTool;
        // Setting false does not clear the tool; it switches to the module's other tool, the pan tool.
        set => ToolManager.ActiveTool = ToolManager.FindTool(value ? typeof(TrimapTool) : typeof(global::Licensing.PanTool));
    }

    public TrimapTool TrimapTool => ToolManager.ActiveTool as TrimapTool;
}
