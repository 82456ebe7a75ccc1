/*
 * Code-behind that loads the adjustments view's XAML markup on construction.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    public partial class AdjustmentsView
    {
        public AdjustmentsView()
        {
            InitializeComponent();
        }
    }
}
