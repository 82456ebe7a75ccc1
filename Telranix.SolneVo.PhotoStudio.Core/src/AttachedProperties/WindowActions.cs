using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using System;
using System.ComponentModel;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Core.AttachedProperties
{
    /// <summary>
    /// Actions are define for example as attached properties 
    /// to allow binding
    /// </summary>
    public static class WindowActions
    {
        /// <summary>
        /// Window Activation of the window
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached(
                nameof(EnabledProperty).Replace("Property", ""),
                typeof(bool),
                typeof(WindowActions),
                new PropertyMetadata(false, OnEnableChanged));

        /// <summary>
        /// When the value change
        /// Setup the window 
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnEnableChanged(DependencyObject d,
                                             DependencyPropertyChangedEventArgs e)
        {
            // Skipped in the designer, where the window has no real view model and must not
            // subscribe to its events.
            if (DesignerProperties.GetIsInDesignMode(d))
                return;

            if ((bool)e.NewValue)
            {
                // Only a Window can be minimised, maximised or closed, so the property has no
                // effect on other elements.
                var window = d as Window;

                if(window != null)
                {
                    // Cast the object as a IWindowAware interface
                    var viewModel = window.DataContext as IWindowAware;

                    // The view model must already be the DataContext when Enabled is set to true;
                    // a DataContext assigned later is never hooked up.
                    if (viewModel != null)
                    {
                        // SetupWindow
                        // When the window is loaded 
                        // Setup the winow action to
                        // get called by the viewmodel
                        var handler = new WindowActionHandler(window, viewModel);
                        // Subscription to the view model waits until the window has loaded.
                        window.Loaded += handler.OnLoaded;
                    }
                }
            }
        }

        /// <summary>
        /// Getter and Setter of the attached properties
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetEnabled(DependencyObject obj, bool value) => obj.SetValue(EnabledProperty, value);

        /// <summary>
        /// Connects the actions of a view model to its window
        /// </summary>
        private sealed class WindowActionHandler
        {
            private readonly Window _window;
            private readonly IWindowAware _viewModel;

            public WindowActionHandler(Window window, IWindowAware viewModel)
            {
                _window = window;
                _viewModel = viewModel;
            }

            private void OnMinimize()
            {
                _window.WindowState = WindowState.Minimized;
            }

            /// <summary>
            /// Toggles between normal and maximised; a minimised window is left unchanged.
            /// </summary>
            private void OnMaximize()
            {
                if (_window.WindowState == WindowState.Normal)
                    _window.WindowState = WindowState.Maximized;
                else if (_window.WindowState == WindowState.Maximized)
                    _window.WindowState = WindowState.Normal;
            }

            /// <summary>
            /// Unsubscribes from the view model before closing so the closed window is no longer
            /// kept alive by, or driven through, the view model's events.
            /// </summary>
            private void OnClose()
            {
                _viewModel.Minimize -= OnMinimize;
                _viewModel.Maximize -= OnMaximize;
                _viewModel.Close -= OnClose;
                _window.Loaded -= OnLoaded;

                _window.Close();
            }

            public void OnLoaded(object sender, RoutedEventArgs e)
            {
                _viewModel.Minimize += OnMinimize;
                _viewModel.Maximize += OnMaximize;
                _viewModel.Close += OnClose;
            }
        }
    }
}
