/*
 * Hosts the root of a scene tree as an ItemsControl whose containers are SceneTreeViewItem
 * controls. When a container is prepared, its transform, opacity, visibility, hit testing and drop
 * permission are bound directly to the matching properties of the element it shows, so a change on
 * the element updates the displayed container.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    using Telranix.SolneVo.Controls;
    using Telranix.SolneVo.Controls.Converters;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class SceneTreeView : ItemsControl
    {
        static SceneTreeView()
        {
            // Makes the control look up its default style under its own type key, so the theme has
            // to define a style for SceneTreeView.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneTreeView), new FrameworkPropertyMetadata(typeof(SceneTreeView)));
        }

        /// <summary>
        /// An item that already is a SceneTreeViewItem is used as its own container; any other item
        /// gets a new one from GetContainerForItemOverride.
        /// </summary>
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
                // Each binding sets Source to the item itself, so it works whatever the
                // container's DataContext is.
                stvi.SetBinding(RenderTransformOriginProperty, new Binding("RenderTransformOrigin")
                {
                    Source = item,
                });

                stvi.SetBinding(RenderTransformProperty, new Binding("RenderTransform")
                {
                    Source = item,
                });

                stvi.SetBinding(FrameworkElement.OpacityProperty, new Binding("Opacity")
                {
                    Source = item,
                });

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

                // FallbackValue keeps dropping switched off when the item has no IsDropTarget
                // property or the binding cannot resolve.
                stvi.SetBinding(DragAndDropManager.AllowDropProperty, new Binding("IsDropTarget")
                {
                    Source = item,
                    FallbackValue = false,
                });
            }
        }
    }
}
