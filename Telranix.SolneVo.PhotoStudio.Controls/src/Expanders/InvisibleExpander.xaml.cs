/*
 * Code-behind for an Expander subclass whose constructor only loads the content its XAML markup
 * defines.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Expanders
{
    /// <summary>
    /// Logique d'interaction pour InvisibleExpander.xaml
    /// </summary>
    public partial class InvisibleExpander : Expander
    {
        public InvisibleExpander()
        {
            InitializeComponent();
        }
    }
}
