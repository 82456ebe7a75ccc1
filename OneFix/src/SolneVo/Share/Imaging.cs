using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneVo.Share.Controls;

namespace SolneVo.Share.Imaging.Enum
{
	public enum PageOrientation
	{
		Portrait,
		Landscape
	}
}

namespace SolneVo.Share.Imaging
{
	/// <summary>
	/// Where a saved image goes next (mail, card service) and the printing of an image.
	/// </summary>
	public sealed class PrintHelper
	{
		/// <summary>
		/// The user's mail program, with the file name as subject.
		/// </summary>
		public static readonly PrintHelper Mail = new PrintHelper("Mail", "mailto:?subject={0}");

		/// <summary>
		/// The card-printing service; its address is not part of this program.
		/// </summary>
		public static readonly PrintHelper InstaCards = new PrintHelper("InstaCards", null);

		private PrintHelper(string name, string addressFormat)
		{
			Name = name;
			AddressFormat = addressFormat;
		}

		public string Name { get; }

		public string AddressFormat { get; }

		/// <summary>
		/// Opens the target for the saved image at path; false when the target has no address.
		/// </summary>
		public bool Open(string path)
		{
			if (string.IsNullOrEmpty(AddressFormat))
				return false;

			string address = string.Format(AddressFormat, Uri.EscapeDataString(Path.GetFileName(path ?? string.Empty)));
			Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
			return true;
		}

		/// <summary>
		/// Prints bitmap on one page of the printer chosen in printDialog, scaled to fit inside the
		/// margins and centred.
		/// </summary>
		public static void Print(BitmapSource bitmap, SolneVo.Share.Controls.PrintDialog printDialog)
		{
			if (bitmap == null || printDialog == null)
				return;

			System.Windows.Controls.PrintDialog dialog = printDialog.Dialog;
			Thickness margins = printDialog.DefaultPageMargins;
			double width = dialog.PrintableAreaWidth - margins.Left - margins.Right;
			double height = dialog.PrintableAreaHeight - margins.Top - margins.Bottom;
			if (width <= 0 || height <= 0)
				return;

			var image = new Image { Source = bitmap, Stretch = Stretch.Uniform, Width = width, Height = height };
			var page = new Border { Padding = margins, Child = image };
			var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
			page.Measure(size);
			page.Arrange(new Rect(size));
			dialog.PrintVisual(page, "Photo");
		}
	}
}
