/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout through
 * InitializeComponent; its click and closing handlers have empty bodies, so the events they are
 * wired to produce no action in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using SolneVo.Share;
using System.ComponentModel;
using OneFix.ViewModels;
using SolneVo.Controls;
using System.Windows.Interop;
using System.Collections.Concurrent;
using Facebook;
using LinqToTwitter;

namespace OneFix.Views
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            InitializeComponent();
        }
	
		private ChatDlg chatDlg;

		private void Activate_Click(object sender, RoutedEventArgs e)
		{

		}

		private void OneFixShellView_Closing(object sender, CancelEventArgs e)
		{
		}

		private void Help_Click(object sender, EventArgs e)
		{
		}

		

		private void SendByFacebook_Click(object sender, RoutedEventArgs e)
		{
			
		}
    }
}
