using System.Windows;

namespace SolneVo.Share
{
	/// <summary>
	/// The live-chat window opened from the Help menu.
	/// </summary>
	public class ChatDlg : Window
	{
		public ChatDlg()
		{
			Title = "Live chat";
			Width = 400;
			Height = 520;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
	}
}
