using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Access to layout state that WPF keeps internal on UIElement, FrameworkElement and Control.
    /// </summary>
    internal static class ControlSupport
    {
        /// <summary>
        /// A control whose visual state can be refreshed from outside.
        /// </summary>
        internal interface IVisualStateHost
        {
            /// <summary>
            /// Leaving out the argument animates the change. Pass false to jump straight to the new
            /// state.
            /// </summary>
            void UpdateVisualState(bool useTransitions = true);
        }

        internal static class LayoutState
        {
            /// <summary>
            /// Public is included as well, so the lookup still finds a property that is public.
            /// </summary>
            private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

            /// <summary>
            /// Each lookup runs once, when the type is first used. If a name is not found,
            /// GetProperty returns null and every call to that accessor throws
            /// NullReferenceException.
            /// </summary>
            private static readonly PropertyInfo measureInProgress = typeof(UIElement).GetProperty("MeasureInProgress", Flags);
            private static readonly PropertyInfo arrangeInProgress = typeof(UIElement).GetProperty("ArrangeInProgress", Flags);
            private static readonly PropertyInfo measureDirty = typeof(UIElement).GetProperty("MeasureDirty", Flags);
            private static readonly PropertyInfo arrangeDirty = typeof(UIElement).GetProperty("ArrangeDirty", Flags);
            private static readonly PropertyInfo handlesScrolling = typeof(Control).GetProperty("HandlesScrolling", Flags);
            private static readonly PropertyInfo hasTemplateGeneratedSubTree = typeof(FrameworkElement).GetProperty("HasTemplateGeneratedSubTree", Flags);

            /// <summary>
            /// The cast unboxes the result, so the property must return bool.
            /// </summary>
            internal static bool MeasureInProgress(UIElement element) => (bool)measureInProgress.GetValue(element);

            internal static bool ArrangeInProgress(UIElement element) => (bool)arrangeInProgress.GetValue(element);

            internal static bool MeasureDirty(UIElement element) => (bool)measureDirty.GetValue(element);

            internal static bool ArrangeDirty(UIElement element) => (bool)arrangeDirty.GetValue(element);

            internal static bool HandlesScrolling(Control control) => (bool)handlesScrolling.GetValue(control);

            internal static bool HasTemplateGeneratedSubTree(FrameworkElement element) => (bool)hasTemplateGeneratedSubTree.GetValue(element);

            internal static bool HasNonDefaultValue(DependencyObject d, DependencyProperty dp)
            {
                // True when the base value comes from anything other than the property's default,
                // such as a local value, a style or inheritance. Animation and coercion do not
                // change BaseValueSource.
                return DependencyPropertyHelper.GetValueSource(d, dp).BaseValueSource != BaseValueSource.Default;
            }
        }
    }
}
