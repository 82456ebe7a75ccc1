/*
 * Code-behind that only loads the AutoAiView XAML layout.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

public partial class AutoAiView : UserControl
{
    public AutoAiView()
    {
        InitializeComponent();
    }
}
