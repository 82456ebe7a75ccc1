using System.Windows;

namespace OneFix.Views
{
	/// <summary>
	/// The main window of the program: menu and toolbar on top, the tool pane on the right and the
	/// photo in the middle. Its DataContext is the shell view model.
	/// </summary>
	public partial class OneFixShellView : Window
	{
		public OneFixShellView()
		{
			InitializeComponent();
		}
	}
}
