/*
 * Adds no members to RadioButton, and the constructor only loads the component's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons.Options;

/// <summary>
/// Interaction logic for SelectionBorderRadioButton.xaml
/// </summary>
public partial class SelectionBorderRadioButton : RadioButton
{
    public SelectionBorderRadioButton()
    {
        InitializeComponent();
    }
}
