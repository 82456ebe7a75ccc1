/*
 * Code-behind for a user control whose content comes wholly from its XAML, loaded by
 * InitializeComponent.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    using System.Windows.Controls;

    public partial class TemplatesAiView : UserControl
    {
        public TemplatesAiView()
        {
            InitializeComponent();
        }
    }
}
