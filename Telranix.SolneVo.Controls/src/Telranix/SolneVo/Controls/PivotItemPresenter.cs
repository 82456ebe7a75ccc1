/*
 * A ContentControl subclass that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls;

public class PivotItemPresenter : ContentControl
{
    static PivotItemPresenter()
    {
        // Pointing the default style key at this type makes the theme style keyed on
        // PivotItemPresenter apply, instead of ContentControl's.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotItemPresenter), new FrameworkPropertyMetadata(typeof(PivotItemPresenter)));
    }

    public PivotItemPresenter()
    {
    }
}
