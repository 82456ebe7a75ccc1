/*
 * Lets an element open its own ContextMenu with a left click instead of a right click, switched on
 * and off through an attached Boolean property. Setting the property to true subscribes one shared
 * handler to Click on buttons or to MouseLeftButtonUp on other UIElements, and any other value
 * unsubscribes it again. On each click, the handler gives the menu a DataContext if it has none,
 * anchors the menu to the clicked element, adjusts a Custom placement, and opens the menu.
 */
using Telranix.SolneVo.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public static class ContextMenuLeftClickBehavior
    {
        public static readonly DependencyProperty IsLeftClickEnabledProperty =
            DependencyProperty.RegisterAttached(
              "IsLeftClickEnabled",
              typeof(Boolean),
              typeof(ContextMenuLeftClickBehavior),
              new UIPropertyMetadata(false, OnIsLeftClickChanged));

        public static Boolean GetIsLeftClickEnabled(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(IsLeftClickEnabledProperty);
        }

        public static void SetIsLeftClickEnabled(DependencyObject obj, Boolean value)
        {
            obj.SetValue(IsLeftClickEnabledProperty, value);
        }

        /// <summary>
        /// Targets that are not UIElements are ignored, and a new value that is not a true Boolean
        /// counts as disabling.
        /// </summary>
        private static void OnIsLeftClickChanged(Object d, DependencyPropertyChangedEventArgs e)
        {
            var uiElmt = d as UIElement;

            if (uiElmt != null)
            {
                if (e.NewValue is Boolean && (Boolean)e.NewValue)
                {
                    // Buttons are hooked through Click and other elements through the left button
                    // release, so the unsubscribe branch below has to make the same type check to
                    // remove the handler it added.
                    if (uiElmt is ButtonBase)
                    {
                        (uiElmt as ButtonBase).Click += OpenChildContextMenuFromParent;
                    }
                    else
                    {
                        uiElmt.MouseLeftButtonUp += OpenChildContextMenuFromParent;
                    }
                }
                else
                {
                    if (uiElmt is ButtonBase)
                    {
                        (uiElmt as ButtonBase).Click -= OpenChildContextMenuFromParent;
                    }
                    else
                    {
                        uiElmt.MouseLeftButtonUp -= OpenChildContextMenuFromParent;
                    }
                }
            }
        }

        /// <summary>
        /// Both events route here with the clicked element as the sender.
        /// </summary>
        private static void OpenChildContextMenuFromParent(Object d, RoutedEventArgs e)
        {
            var cmd = d as FrameworkElement;
            if (cmd != null)
            {
                // The binding is only created while DataContext is null, so a menu with its own
                // context keeps it and later clicks do not rebind.
                if (cmd.ContextMenu.DataContext == null)
                {
                    // It is necessary to copy the DataContext to the ContextMenu that is placed in an another Popup
                    var parentUserControl = cmd.FindParent<UserControl>();
                    cmd.ContextMenu.SetBinding(FrameworkElement.DataContextProperty, new Binding()
                    {
                        Source = parentUserControl?.DataContext ?? cmd.DataContext
                    });
                }

                cmd.ContextMenu.PlacementTarget = cmd;
                // Custom is treated as a marker: it is replaced by Left, so this adjustment runs
                // only on the first open.
                if (cmd.ContextMenu.Placement == PlacementMode.Custom)
                {
                    // That placement is required when the context menu contains long text that may lead to go beyond the menu panel
                    cmd.ContextMenu.Placement = PlacementMode.Left;
                    // The offsets equal the element's size, so for a 40x20 element the menu is
                    // shifted 40 right and 20 down from the Left position.
                    cmd.ContextMenu.HorizontalOffset = cmd.ActualWidth;
                    cmd.ContextMenu.VerticalOffset = cmd.ActualHeight;
                }

                cmd.ContextMenu.IsOpen = true;
            }
        }
    }
}
