using System;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
	public partial class AccentColorSet
	{
		/// <summary>
		/// Looks a colour of this set up by its immersive name without the "Immersive" prefix,
		/// e.g. "SystemAccent".
		/// </summary>
		protected Color this[string colorName]
		{
			get
			{
				IntPtr name = Marshal.StringToHGlobalUni("Immersive" + colorName);
				try
				{
					uint colorType = UxThemeNative.GetImmersiveColorTypeFromName(name);
					if (colorType == 0xFFFFFFFF)
					{
						throw new InvalidOperationException();
					}
					return this[colorType];
				}
				finally
				{
					Marshal.FreeHGlobal(name);
				}
			}
		}
	}
}
