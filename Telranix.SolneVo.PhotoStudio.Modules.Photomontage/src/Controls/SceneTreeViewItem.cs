/*
 * Renders one node of the scene tree and generates the same container type for its children, so
 * nested elements at every depth get the bindings set up in PrepareContainerForItemOverride. Those
 * bindings tie the container's transform, opacity, visibility, hit testing and drop permission to
 * the element it displays. When a container is released, ClearContainerForItemOverride removes the
 * bindings and detaches a rich text element from its text control.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    using Telranix.SolneVo.Controls;
    using Telranix.SolneVo.Controls.Converters;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class SceneTreeViewItem : HeaderedItemsControl
    {

        static SceneTreeViewItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneTreeViewItem), new FrameworkPropertyMetadata(typeof(SceneTreeViewItem)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SceneTreeViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SceneTreeViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is SceneTreeViewItem stvi)
            {
                stvi.SetBinding(RenderTransformOriginProperty, new Binding("RenderTransformOrigin")
                {
                    Source = item,
                });

                stvi.SetBinding(RenderTransformProperty, new Binding("RenderTransform")
                {
                    Source = item,
                });

                stvi.SetBinding(OpacityProperty, new Binding("Opacity")
                {
                    Source = item,
                });

                // BooleanToVisibilityConverter maps false to Collapsed, so a hidden element takes
                // no layout space in the tree.
                stvi.SetBinding(VisibilityProperty, new Binding("IsVisible")
                {
                    Source = item,
                    Converter = new System.Windows.Controls.BooleanToVisibilityConverter(),
                });

                stvi.SetBinding(IsHitTestVisibleProperty, new Binding("IsLocked")
                {
                    Source = item,
                    Converter = new InverseBooleanConverter(),
                });                

                stvi.SetBinding(DragAndDropManager.AllowDropProperty, new Binding("IsDropTarget")
                {
                    Source = item,
                    FallbackValue = false,
                });
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Base cleanup runs first. Then every binding is removed, so a container that is
            // reused or discarded stops following the old element.
            base.ClearContainerForItemOverride(element, item);

            if (element is SceneTreeViewItem stvi)
            {
                BindingOperations.ClearAllBindings(stvi);

                // Clearing TextControl means the element no longer keeps a reference to a text
                // control once its container is released.
                if (item is RichTextElement rt)
                {
                    rt.TextControl = null;
                }
            }
        }
        
    }
}
