/*
 * Mirrors the clone stamp tool's behavior settings for a view and forwards edits back to it. On
 * load it activates the clone stamp tool, takes the behavior from the tool's DataContext and
 * copies its values into the properties. The behavior's SelectSourceChanged event updates
 * SelectSource, and a change of active tool switches to the new tool's behavior, or to none.
 * Unloading drops both subscriptions.
 */
using System.ComponentModel;
using System.Windows;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CloneStampViewModels;

[INotifyPropertyChanged]
internal partial class CloneStampViewModel : LoadedUnloadedViewModel
{
    private readonly Telranix.SolneVo.DesignSurface.Tools.ToolManager toolManager;

    /// <summary>
    /// Null before load, after unload, or while the active tool is not a CloneStampTool whose
    /// DataContext is a CloneStampBehavior; setters then only update the view model.
    /// </summary>
    private CloneStampBehavior cloneStampBehavior;

    private bool selectSource;

    private bool isAligned;

    private int brushSize;

    private double hardness;

    private double opacity;

    private double flow;

    public bool SelectSource
    {
        get
        {
            return selectSource;
        }
        set
        {
            // SetProperty returns false for an unchanged value, so only real changes reach the
            // behavior.
            if (SetProperty(ref selectSource, value, "SelectSource") && cloneStampBehavior != null)
            {
                cloneStampBehavior.SelectSource = value;
            }
        }
    }

    public bool IsAligned
    {
        get
        {
            return isAligned;
        }
        set
        {
            if (SetProperty(ref isAligned, value, "IsAligned") && cloneStampBehavior != null)
            {
                cloneStampBehavior.IsAligned = value;
            }
        }
    }

    public int BrushSize
    {
        get
        {
            return brushSize;
        }
        set
        {
            if (SetProperty(ref brushSize, value, "BrushSize") && cloneStampBehavior != null)
            {
                cloneStampBehavior.BrushSize = value;
            }
        }
    }

    public double Hardness
    {
        get
        {
            return hardness;
        }
        set
        {
            if (SetProperty(ref hardness, value, "Hardness") && cloneStampBehavior != null)
            {
                // Hardness, Opacity and Flow write the behavior's HardnessPer, OpacityPer and
                // FlowPer members, passing the value unchanged.
                cloneStampBehavior.HardnessPer = value;
            }
        }
    }

    public double Opacity
    {
        get
        {
            return opacity;
        }
        set
        {
            if (SetProperty(ref opacity, value, "Opacity") && cloneStampBehavior != null)
            {
                cloneStampBehavior.OpacityPer = value;
            }
        }
    }

    public double Flow
    {
        get
        {
            return flow;
        }
        set
        {
            if (SetProperty(ref flow, value, "Flow") && cloneStampBehavior != null)
            {
                cloneStampBehavior.FlowPer = value;
            }
        }
    }

    public CloneStampViewModel(Telranix.SolneVo.DesignSurface.Tools.ToolManager toolManager)
    {
        this.toolManager = toolManager;
    }

    protected override void ViewLoaded()
    {
        base.ViewLoaded();
        // The tool is activated before the handler is subscribed, so the behavior is read directly
        // below rather than through OnActiveToolChanged.
        toolManager.ActiveTool = toolManager.FindTool(typeof(CloneStampTool));
        toolManager.ActiveToolChanged += OnActiveToolChanged;
        cloneStampBehavior = ((toolManager.ActiveTool as CloneStampTool)?.DataContext as CloneStampBehavior);
        SyncFromBehavior(cloneStampBehavior);
    }

    private void OnSelectSourceChanged(object sender, SelectSourceEventArgs e)
    {
        // The setter writes this back to the behavior only if it differs from the stored value.
        SelectSource = e.Value;
    }

    private void OnActiveToolChanged(object sender, ToolEventArgs e)
    {
        if (cloneStampBehavior != null)
        {
            // Detach from the outgoing behavior first, because SyncFromBehavior subscribes again
            // and a reused behavior would otherwise hold two subscriptions.
            cloneStampBehavior.SelectSourceChanged -= OnSelectSourceChanged;
        }
        cloneStampBehavior = ((toolManager.ActiveTool as CloneStampTool)?.DataContext as CloneStampBehavior);
        SyncFromBehavior(cloneStampBehavior);
    }

    private void SyncFromBehavior(CloneStampBehavior behavior)
    {
        // With no behavior, the properties keep their last values and nothing is subscribed.
        if (behavior == null)
        {
            return;
        }
        SelectSource = behavior.SelectSource;
        IsAligned = behavior.IsAligned;
        BrushSize = behavior.BrushSize;
        Hardness = behavior.HardnessPer;
        Opacity = behavior.OpacityPer;
        Flow = behavior.FlowPer;
        behavior.SelectSourceChanged += OnSelectSourceChanged;
    }

    protected override void ViewUnloaded()
    {
        base.ViewUnloaded();
        toolManager.ActiveToolChanged -= OnActiveToolChanged;
        if (cloneStampBehavior != null)
        {
            cloneStampBehavior.SelectSourceChanged -= OnSelectSourceChanged;
        }
        cloneStampBehavior = null;
        // Only the clone stamp tool is replaced with DummyTool; any other tool that became active
        // is left in place.
        if (toolManager.ActiveTool == toolManager.FindTool(typeof(CloneStampTool)))
        {
            toolManager.ActiveTool = toolManager.FindTool(typeof(DummyTool));
        }
    }
}
