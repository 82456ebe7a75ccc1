/*
 * Code-behind for the colour background view; after loading its XAML it attaches the injected
 * region manager to ContentRegion for region navigation.
 */
using Prism.Regions;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    ///     Interaction logic for BackgroundByColorView.xaml
    /// </summary>
    public partial class BackgroundByColorView
    {
        public BackgroundByColorView(IRegionManager regionManager)
        {
            InitializeComponent();
            RegionManager.SetRegionManager(ContentRegion, regionManager);

        }
    }
}
