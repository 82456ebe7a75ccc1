/*
 * Extends Visual with two helpers: a DPI query made through ReflectionHelper on a non-public
 * FrameworkElement method, and a walk up the visual tree to the nearest element of a given type,
 * starting with the element itself.
 */
using System.Windows;
using System.Windows.Media;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
    public static class VisualExtensions
    {
        //
        // Summary:
        //     Gets the DpiScale for this visual element.
        //
        // Returns:
        //     The current dpi scale value.
        public static DpiScale GetDpi(this Visual visual)
        {
            // nameof(GetDpi) yields "GetDpi", which is looked up as a non-public instance method
            // on FrameworkElement and cached. The returned boxed DpiScale takes ConvertResult's
            // cast branch.
            return ReflectionHelper.CallNonPublicMethod<DpiScale>(typeof(FrameworkElement), visual, nameof(GetDpi), null);
        }

        public static T GetAncestorByType<T>(this Visual element) where T : Visual
        {
            if (element == null)
                return default;

            // An exact match or any subclass counts, so asking for Control returns the first
            // Button met.
            if (element.GetType() == typeof(T) || element.GetType().IsSubclassOf(typeof(T)))
                return element as T;

            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            // Once the root has been passed, GetParent gives null and the walk returns null.
            return GetAncestorByType<T>(VisualTreeHelper.GetParent(element) as Visual) as T;
        }
    }
}
