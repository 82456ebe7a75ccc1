/*
 * Shows the detected objects that are not yet selected as translucent masks while auto detection
 * is on. It redraws when the selectable-objects collection changes, when IsAutoDetection changes,
 * or when the behavior's SelectedObjectVersion changes.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;

public class ObjectDetectionAdorner : EraseToolAdorner<BrushSelectionToolBehavior>
{
    #region Constructor

    public ObjectDetectionAdorner(EraseView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        // A direct event subscription rather than a weak one, so DisposeManagedResources must
        // detach it.
        ViewModel.SelectableObjects.CollectionChanged += SelectableObjects_CollectionChanged;
        PropertyChangedEventManager.AddListener(ViewModel, this, nameof(EraseViewModel.IsAutoDetection));
    }

    private void SelectableObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateVisual();
    }

    #endregion

    #region Overriden Methods

    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        if (propertyName == nameof(EraseViewModel.IsAutoDetection))
        {
            InvalidateVisual();
            return true;
        }

        return base.OnReceivePropertyChanged(sender, propertyName);
    }

    protected override void DisposeManagedResources()
    {
        PropertyChangedEventManager.RemoveListener(ViewModel, this, nameof(EraseViewModel.IsAutoDetection));

        ViewModel.SelectableObjects.CollectionChanged -= SelectableObjects_CollectionChanged;
        base.DisposeManagedResources();
    }

    private static readonly string[] s_renderPropertyNames = {
        nameof(BrushSelectionToolBehavior.SelectedObjectVersion)
    };

    protected override string[] RenderPropertyNames => s_renderPropertyNames;

    protected override void OnRender(DrawingContext dc)
    {
        var detection = ViewModel.IsAutoDetection;
        // Nothing is drawn when the selected count equals the total count.
        if (Behavior == null || Behavior.SelectionObjects == null || !detection ||
            Behavior.GetSelectedObjects().Count == Behavior.SelectionObjects.Count)
        {
            return;
        }

        dc.PushOpacity(0.4);

        foreach (var o in Behavior.SelectionObjects)
        {
            if (!Behavior.GetSelectedObjects().Contains(o))
            {
                // Each unselected object's DisplayMask is drawn inside its own bounds at the
                // pushed 40% opacity.
                dc.DrawImage(o.DisplayMask, o.Bounds.AsRect());
            }
        }

        dc.Pop(); // opacity
    }

    #endregion
}
