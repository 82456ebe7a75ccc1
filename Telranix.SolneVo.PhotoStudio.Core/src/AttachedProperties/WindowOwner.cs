using Telranix.SolneVo.PhotoStudio.Core.Enums;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Core.AttachedProperties
{
    /// <summary>
    /// Define the owner type of a window.
    /// </summary>
    public static class WindowOwner
    {
        /// <summary>
        /// Identify the property
        /// </summary>
        public static readonly DependencyProperty OwnerTypeProperty =
            DependencyProperty.RegisterAttached(
                nameof(OwnerTypeProperty).Replace("Property", ""),
                typeof(OwnerType),
                typeof(WindowOwner)
                );

        /// <summary>
        /// Get Value
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static OwnerType GetOwnerType(DependencyObject obj) => 
            (OwnerType) obj.GetValue(OwnerTypeProperty);

        /// <summary>
        /// Set the value
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetOwnerType(DependencyObject obj, OwnerType value) => obj.SetValue(OwnerTypeProperty, value);
    }
}
