/*
 * Code-behind for a user control whose constructor only loads the content its XAML markup defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Dialogs
{
    /// <summary>
    /// Logique d'interaction pour SimpleDialog.xaml
    /// </summary>
    public partial class SimpleDialog : UserControl
    {
        public SimpleDialog()
        {
            InitializeComponent();
        }
    }
}
