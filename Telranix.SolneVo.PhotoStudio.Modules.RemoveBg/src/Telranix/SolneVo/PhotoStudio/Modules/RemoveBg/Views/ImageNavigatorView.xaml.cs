using System.Windows.Controls;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Thumbnail of the edited image with the visible part of the artboard marked on it.
    /// </summary>
    public partial class ImageNavigatorView : UserControl
    {
        public ImageNavigatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The artboard's zoom area; the navigator follows and drives its view.
        /// </summary>
        public ScrollView ArtBoard
        {
            get => Navigator.CommandTarget as ScrollView;
            set => Navigator.CommandTarget = value;
        }
    }
}
