/*
 * Shows two semi-transparent lists side by side over the adorned element, one with undo-stack
 * descriptions and one with redo-stack descriptions. The constructor subscribes to the undo
 * service's stack-changed events and builds the list views. Each handler then rebuilds its
 * collection from the current stack, skipping hidden entries. DisposeManagedResources removes the
 * subscriptions and empties the collections.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.PhotoStudio.Core.Adorners;

public class UndoRedoDebugAdorner : AdornerBase
{
    private readonly DeferrableObservableCollection<string> undos;

    private readonly DeferrableObservableCollection<string> redos;

    /// <summary>
    /// Throws InvalidCastException if the view model's document is not an UndoDocumentBase or its
    /// UndoService is not an UndoService.
    /// </summary>
    private UndoService UndoService => (UndoService)((UndoDocumentBase)ViewModel.Document).UndoService;

    public DeferrableObservableCollection<string> Undos => undos;

    public DeferrableObservableCollection<string> Redos => redos;

    protected override ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

    protected override double ZoomFactor => 1.0;

    public UndoRedoDebugAdorner(SceneView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        undos = new DeferrableObservableCollection<string>();
        redos = new DeferrableObservableCollection<string>();
        // Keeps the overlay out of hit testing, so mouse input reaches the element underneath.
        base.IsHitTestVisible = false;
        // Nothing fills the lists here, so they stay empty until the first stack-changed event
        // fires.
        UndoService.UndoStackChanged += HandleUndoStackChanged;
        UndoService.RedoStackChanged += HandleRedoStackChanged;
        ListView undoList = new ListView
        {
            Header = "Undos",
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left,
            Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))
        };
        ListView redoList = new ListView
        {
            Header = "Redos",
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left,
            Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0))
        };
        // The collections are refilled in place rather than replaced, so these bindings stay valid
        // for the adorner's lifetime.
        undoList.ItemsSource = Undos;
        redoList.ItemsSource = Redos;
        // One row gives the two lists equal-width columns with 8 units between them.
        UniformGrid grid = new UniformGrid
        {
            Rows = 1,
            ColumnSpacing = 8.0
        };
        grid.Children.Add(undoList);
        grid.Children.Add(redoList);
        base.Children.Add(grid);
        // Width and height track the adorned element's actual size, so the overlay resizes with
        // it.
        grid.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth")
        {
            Source = base.AdornedElement
        });
        grid.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight")
        {
            Source = base.AdornedElement
        });
    }

    protected override void DisposeManagedResources()
    {
        base.Children.Clear();
        // Unsubscribing is required because the service's events would otherwise keep referencing
        // this adorner after disposal.
        UndoService.UndoStackChanged -= HandleUndoStackChanged;
        UndoService.RedoStackChanged -= HandleRedoStackChanged;
        Undos.Clear();
        Redos.Clear();
        base.DisposeManagedResources();
    }

    private void HandleUndoStackChanged(object sender, UndoStackChangedEventArgs e)
    {
        // The whole list is rebuilt on every change, in the order the service enumerates its
        // stack.
        Undos.Clear();
        Undos.AddRange((from c in UndoService.UndoStack
                       where !c.IsHidden
                       select c.Description).ToList());
    }

    private void HandleRedoStackChanged(object sender, UndoStackChangedEventArgs e)
    {
        Redos.Clear();
        Redos.AddRange((from c in UndoService.RedoStack
                       where !c.IsHidden
                       select c.Description).ToList());
    }
}
