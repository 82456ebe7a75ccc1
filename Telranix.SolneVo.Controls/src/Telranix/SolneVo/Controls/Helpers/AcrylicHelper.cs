/*
 * Applies the acrylic blur-behind accent to a native window through SetWindowCompositionAttribute,
 * and does nothing on Windows versions below 10.0.18363. The window overload passes its handle
 * straight through. The context menu and popup overloads subscribe to Opened, so the work happens
 * on each open, once the popup has a native window. Those handlers turn off the theme shadow and
 * give the top visual an almost transparent background with square corners. They then look up the
 * popup's HwndSource handle and apply the same accent.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using App.Metadata;

namespace Telranix.SolneVo.Controls.Helpers
{
    public static class AcrylicHelper
    {
        [DllImport("user32.dll")]
        internal static extern int SetWindowCompositionAttribute(HandleRef hwnd, ref DataBlob data);

        private static uint ToAbgr(Color color)
        {
            // Packs the colour as alpha, blue, green, red from the high byte to the low. For
            // example, ARGB 204,252,252,252 becomes 0xCCFCFCFC.
            return (uint)color.A << 24 | (uint)color.B << 16 | (uint)color.G << 8 | (uint)color.R;
        }

        public static void EnableBlur(HandleRef handle)
        {
            if (Environment.OSVersion.Version < new Version(10, 0, 18363, 0))
            {
                return;
            }
            ViewportInfo viewportInfo = default(ViewportInfo);
            viewportInfo.State = DataHeader.EnableAcrylicBlurBehind;
            viewportInfo.GradientColor = AcrylicHelper.ToAbgr(Color.FromArgb(204, 252, 252, 252));
            // The accent struct is copied to unmanaged memory, and the DataBlob carries its
            // pointer and byte size. The buffer is freed only after the native call returns.
            int size = Marshal.SizeOf<ViewportInfo>(viewportInfo);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr<ViewportInfo>(viewportInfo, buffer, false);
            DataBlob dataBlob = default(DataBlob);
            dataBlob.Attribute = ThreadKey.AccentPolicy;
            dataBlob.Length = size;
            dataBlob.Data = buffer;
            AcrylicHelper.SetWindowCompositionAttribute(handle, ref dataBlob);
            Marshal.FreeHGlobal(buffer);
        }

        public static void EnableBlur(this Window window)
        {
            if (Environment.OSVersion.Version < new Version(10, 0, 18363, 0))
            {
                return;
            }
            // The handle comes from the window's interop helper, so it is the native window the
            // Window has at the moment of the call.
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
            AcrylicHelper.EnableBlur(new HandleRef(null, windowInteropHelper.Handle));
        }

        public static void EnableBlur(this ContextMenu menu)
        {
            if (Environment.OSVersion.Version < new Version(10, 0, 18363, 0))
            {
                return;
            }
            // Each call adds another handler, and every added handler runs on each open.
            menu.Opened += delegate (object sender, RoutedEventArgs e)
            {
                ContextMenu contextMenu = (ContextMenu)sender;
                if (VisualTreeHelper.GetChildrenCount(contextMenu) > 0)
                {
                    DependencyObject dependencyObject = contextMenu;
                    // A ThemeShadowChrome as the first child wraps the real content, so its shadow
                    // is switched off and the search moves one level down.
                    ThemeShadowChrome themeShadowChrome = VisualTreeHelper.GetChild(dependencyObject, 0) as ThemeShadowChrome;
                    if (themeShadowChrome != null)
                    {
                        themeShadowChrome.IsShadowEnabled = false;
                        dependencyObject = themeShadowChrome;
                    }
                    Control control = VisualTreeHelper.GetChild(dependencyObject, 0) as Control;
                    if (control != null)
                    {
                        // Alpha 1 leaves a barely visible fill, so the blurred backdrop shows
                        // through.
                        control.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
                    }
                    else
                    {
                        System.Windows.Controls.Border border = VisualTreeHelper.GetChild(dependencyObject, 0) as System.Windows.Controls.Border;
                        if (border != null)
                        {
                            border.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
                            border.CornerRadius = default(CornerRadius);
                        }
                    }
                }
                // ContextMenu keeps its hosting popup in the private _parentPopup field, which is
                // read by reflection. The presentation source of that popup's child is the
                // HwndSource whose handle receives the accent.
                IntPtr handle = ((HwndSource)PresentationSource.FromVisual((typeof(ContextMenu).GetField("_parentPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(contextMenu) as Popup).Child)).Handle;
                AcrylicHelper.EnableBlur(new HandleRef(null, handle));
            };
        }

        public static void EnableBlur(this Popup popup)
        {
            if (Environment.OSVersion.Version < new Version(10, 0, 18363, 0))
            {
                return;
            }
            popup.Opened += delegate (object sender, EventArgs e)
            {
                Popup openedPopup = (Popup)sender;
                DependencyObject child = openedPopup.Child;
                // The popup's Child is styled directly, unless its first visual child is a
                // ThemeShadowChrome; in that case the chrome is styled instead.
                ThemeShadowChrome themeShadowChrome = VisualTreeHelper.GetChild(child, 0) as ThemeShadowChrome;
                if (themeShadowChrome != null)
                {
                    themeShadowChrome.IsShadowEnabled = false;
                    child = themeShadowChrome;
                }
                Control control = child as Control;
                if (control != null)
                {
                    control.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
                }
                else
                {
                    System.Windows.Controls.Border border = child as System.Windows.Controls.Border;
                    if (border != null)
                    {
                        border.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
                        border.CornerRadius = default(CornerRadius);
                    }
                    else
                    {
                        Grid grid = child as Grid;
                        if (grid == null)
                        {
                            // Content that is not a Control, a Border or a Grid is rejected with
                            // NotSupportedException.
                            throw new NotSupportedException();
                        }
                        grid.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
                        grid.CornerRadius = default(CornerRadius);
                    }
                }
                IntPtr handle = ((HwndSource)PresentationSource.FromVisual(openedPopup.Child)).Handle;
                AcrylicHelper.EnableBlur(new HandleRef(null, handle));
            };
        }
    }
}
