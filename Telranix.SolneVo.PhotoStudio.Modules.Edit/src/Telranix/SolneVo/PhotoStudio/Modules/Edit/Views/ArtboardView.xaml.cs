using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// Artboad view interaction logic
    /// </summary>
    public partial class ArtboardView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the markup.
        /// </summary>
        public ArtboardView() => InitializeComponent();
    }
}
