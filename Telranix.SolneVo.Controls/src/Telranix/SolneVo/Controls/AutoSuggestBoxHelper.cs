/*
 * Declares one attached boolean property, KeepInteriorCornersSquare, which defaults to false and
 * can be set on any DependencyObject. Its static Get and Set accessors read and write the value
 * directly, so templates or styles can query it.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
  public class AutoSuggestBoxHelper
  {
    public static readonly DependencyProperty KeepInteriorCornersSquareProperty = DependencyProperty.RegisterAttached("KeepInteriorCornersSquare", typeof (bool), typeof (AutoSuggestBoxHelper), new UIPropertyMetadata(false));

    public static bool GetKeepInteriorCornersSquare(DependencyObject element)
    {
      return (bool) element.GetValue(AutoSuggestBoxHelper.KeepInteriorCornersSquareProperty);
    }

    public static void SetKeepInteriorCornersSquare(DependencyObject element, bool value)
    {
      element.SetValue(AutoSuggestBoxHelper.KeepInteriorCornersSquareProperty, value);
    }
  }
}
