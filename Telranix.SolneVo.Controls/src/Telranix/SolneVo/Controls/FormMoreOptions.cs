using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// More options expander
    /// </summary>
    public class FormMoreOptions : Expander
    {
        /// <summary>
        /// Forces lookup of the default style keyed to this type instead of the Expander style.
        /// </summary>
        static FormMoreOptions()
        {
            // Forcer la recherche pour DefautStyle
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormMoreOptions), new FrameworkPropertyMetadata(typeof(FormMoreOptions)));
            // Defaults to opening upward, so extra options appear above the toggle.
            Expander.ExpandDirectionProperty.OverrideMetadata(typeof(FormMoreOptions), new FrameworkPropertyMetadata(ExpandDirection.Up));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="FormMoreOptions"/> class.
        /// </summary>
        public FormMoreOptions()
        {

        }

    }
}
