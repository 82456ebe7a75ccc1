using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.Tools;

/// <summary>
/// Interaction logic for PatchView.xaml
/// </summary>
public partial class PatchView : UserControl
{
    /// <summary>
    /// Code-behind holds no logic; the tool options are driven by the view model bound to this
    /// view.
    /// </summary>
    public PatchView()
    {
        InitializeComponent();
    }
}
