/*
 * Code-behind for the artboard view, whose constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

public partial class ArtboardView : UserControl
{
    public ArtboardView()
    {
        InitializeComponent();
    }
}
