using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Separator
    /// </summary>
    public class FormSeparator : Separator
    {
        /// <summary>
        /// Forces lookup of the default style keyed to this type instead of the Separator style.
        /// </summary>
        static FormSeparator()
        {
            // Forcer la recherche pour DefautStyle
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormSeparator), new FrameworkPropertyMetadata(typeof(FormSeparator)));
        }
    }
}
