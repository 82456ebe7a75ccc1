using System.Windows;

namespace SolneVo.Controls.Windows
{
	/// <summary>
	/// Short messages shown over a window.
	/// </summary>
	public static class PopupMessage
	{
		public static void Error(Window owner, string title, string message)
		{
			Show(owner, title, message, MessageBoxImage.Error);
		}

		public static void Info(Window owner, string title, string message)
		{
			Show(owner, title, message, MessageBoxImage.Information);
		}

		private static void Show(Window owner, string title, string message, MessageBoxImage image)
		{
			// Callbacks of uploads arrive on other threads: the box is shown on the owner's thread.
			if (owner != null && !owner.Dispatcher.CheckAccess())
			{
				owner.Dispatcher.BeginInvoke(new System.Action(() => Show(owner, title, message, image)));
				return;
			}

			if (owner != null)
				MessageBox.Show(owner, message, title, MessageBoxButton.OK, image);
			else
				MessageBox.Show(message, title, MessageBoxButton.OK, image);
		}
	}
}
