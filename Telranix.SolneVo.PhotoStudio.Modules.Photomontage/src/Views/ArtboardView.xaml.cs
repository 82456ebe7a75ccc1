/*
 * Code-behind for the artboard that keeps the property bar in step with the active scene's
 * selection. On load it syncs the bar and subscribes to the active view's selection set and to the
 * view model's ViewChanged. When the view switches, the selection handlers move from the old view
 * to the new one, and unload detaches everything. The bar is cleaned up before a selection change
 * and given the new selection after it. Property edits go either straight to a rich text element
 * being edited or to the whole selection with undo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for ArtboardView.xaml
    /// </summary>
    public partial class ArtboardView : UserControl
    {

        #region Constructor

        public ArtboardView()
        {
            InitializeComponent();
            // Loaded can fire more than once, and each time ViewLoaded subscribes again;
            // ViewUnloaded removes the same handlers.
            Loaded += ViewLoaded;
            Unloaded += ViewUnloaded;
        }
        #endregion

        #region Event handlers

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            var viewmodel = DataContext as ArtboardViewModel;
            if (viewmodel != null)
            {
                if (viewmodel.ActiveView != null)
                {
                    // Syncs the bar with the current selection at once, rather than waiting for
                    // the first selection change.
                    OnSelectionChanged();
                    ConnectHandlerToView(viewmodel.ActiveView);
                }
                // Subscribed on each load and removed again on unload.
                viewmodel.ViewChanged += OnViewChanged;

            }
        }

        private void ConnectHandlerToView(PhotomontageView view)
        {
            // The cast requires the view's ViewModel to be a SceneViewModel; any other type throws
            // InvalidCastException.
            var viewmodel = (SceneViewModel)view.ViewModel;

            viewmodel.ElementSelectionSet.Changing += OnSelectionChanging;
            viewmodel.ElementSelectionSet.Changed += OnSelectionChanged;
        }
        private void DisconnectHandlerToView(PhotomontageView view)
        {
            // Removes exactly the two handlers that ConnectHandlerToView added, with the same cast
            // requirement.
            var viewmodel = (SceneViewModel)view.ViewModel;

            viewmodel.ElementSelectionSet.Changing -= OnSelectionChanging;
            viewmodel.ElementSelectionSet.Changed -= OnSelectionChanged;
        }
        /// <summary>
        /// Detaches the active view's selection handlers and the view-changed handler, so the view
        /// model keeps no reference to this control through them.
        /// </summary>
        private void ViewUnloaded(object sender, RoutedEventArgs e)
        {
            var viewmodel = DataContext as ArtboardViewModel;
            if (viewmodel != null)
            {
                if (viewmodel.ActiveView != null)
                {
                    DisconnectHandlerToView(viewmodel.ActiveView);
                }
                viewmodel.ViewChanged -= OnViewChanged;
            }
        }

        private void OnViewChanged(object sender, ViewChangedEventArgs e)
        {
            // The old view is detached first so a view that is no longer active stops driving the
            // bar; views that are not PhotomontageView are ignored on both sides.
            if (e.OldView != null)
            {
                var view = e.OldView as PhotomontageView;
                if (view != null)
                {
                    DisconnectHandlerToView(view);
                }
            }
            if (e.NewView != null)
            {
                var view = e.NewView as PhotomontageView;
                if (view != null)
                {
                    ConnectHandlerToView(view);
                }
            }

        }
        /// <summary>
        /// Clears the property bar's current state before the selection set changes.
        /// </summary>
        private void OnSelectionChanging(object sender, SelectionSetChangingEventArgs<SceneElement> e)
        {
            ((DynamicPropertyBar)PropertyBar).CleanUp();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// PropertyBar is cast to DynamicPropertyBar and receives both the full selection and the
        /// primary element; nothing happens while there is no active view model.
        /// </summary>
        private void OnSelectionChanged()
        {
            var viewmodel = DataContext as ArtboardViewModel;
            if (viewmodel != null && viewmodel.ActiveViewModel != null)
            {
                var selectionset = ((SceneViewModel)viewmodel.ActiveViewModel).ElementSelectionSet;
                ((DynamicPropertyBar)PropertyBar).SetSelection(selectionset.Selection, selectionset.PrimarySelection);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs<object> e)
        {
            var viewmodel = DataContext as ArtboardViewModel;
            if (viewmodel != null)
            {
                var selectionset = ((SceneViewModel)viewmodel.ActiveViewModel).ElementSelectionSet;
                // Example: one RichTextElement is selected and in edit mode, and PropertyName is a
                // formatting property, so the value is set on the element directly and the return
                // skips the undo path. With two elements selected, or a non-formatting property,
                // the change goes through ApplyPropertyChangeWithUndo for the whole selection.
                if (selectionset.Count == 1)
                {
                    var element = selectionset.PrimarySelection as RichTextElement;
                    if (element != null && element.IsInEditMode && element.IsFormattingProperty(e.PropertyName))
                    {
                        element.SetPropertyValue(e.PropertyName, e.NewValue);
                        return;
                    }
                }
                ((SceneViewModel)viewmodel.ActiveViewModel).ApplyPropertyChangeWithUndo(selectionset.Selection, e.PropertyName, e.NewValue);

            }
        }

        #endregion
    }
}
