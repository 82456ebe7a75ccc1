using System.Windows;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Core.Views;

/// <summary>
/// Interaction logic for ImageExportView.xaml
/// </summary>
public partial class ImageExportView : Form
{
    /// <summary>
    /// Empty form window whose content comes from its XAML.
    /// </summary>
    public ImageExportView()
    {
        this.InitializeComponent();
    }
}
