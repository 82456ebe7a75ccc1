using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Represents a Windows accent palette.
	/// </summary>
	public partial class AccentColorSet
	{

		/// <summary>
		/// Gets an array of all the available Windows accent palettes.
		/// </summary>
		/// <value>All the accent palettes supported by this version of Windows.</value>
		protected static AccentColorSet[] AllSets
		{
			get
			{
				// The set list is built once, on first access, and reused afterwards. Sets created
				// later by the system are not picked up.
				if (allSets == null)
				{
					uint total = UxThemeNative.GetImmersiveColorSetCount();
					List<AccentColorSet> sets = new List<AccentColorSet>();
					// Set indices run from 0 to count minus 1, and these are the colorSet values
					// passed back to the native color lookup.
					for (uint i = 0; i < total; i++)
					{
						sets.Add(new AccentColorSet(i, false));
					}
					AllSets = sets.ToArray();
				}
				return allSets;
			}
			private set
			{
				allSets = value;
			}
		}

		/// <summary>
		/// Gets the currently-selected Windows accent palette for this application.
		/// </summary>
		/// <value>The currently selected accent palette.</value>
		protected static AccentColorSet ActiveSet
		{
			get
			{
				// This is read again on every access, so the returned set follows the current user
				// preference rather than a cached one.
				uint activeColor = UxThemeNative.GetImmersiveUserColorSetPreference(false, false);
				// The preference index is clamped to the last set, so an index at or past the set
				// count picks the final palette instead of throwing. With 5 sets and a preference
				// of 7, set 4 is used.
				ActiveSet = AllSets[Math.Min(activeColor, AllSets.Length - 1)]; // fix de l'index
				return activeSet;
			}
			private set
			{
				// Only one set is marked Active at a time: the previous one is cleared before the
				// new one is flagged.
				if (activeSet != null)
				{
					activeSet.Active = false;
				}
				value.Active = true;
				activeSet = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColor
		{
			get
			{
				return accentColor;
			}
			set
			{
				accentColor = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 1, dark.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorDark1
		{
			get
			{
				return accentColorD1;
			}
			set
			{
				accentColorD1 = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 2, dark.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorDark2
		{
			get
			{
				return accentColorD2;
			}
			set
			{
				accentColorD2 = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 3, dark.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorDark3
		{
			get
			{
				return accentColorD3;
			}
			set
			{
				accentColorD3 = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 1, light.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorLight1
		{
			get
			{
				return accentColorL1;
			}
			set
			{
				accentColorL1 = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 2, light.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorLight2
		{
			get
			{
				return accentColorL2;
			}
			set
			{
				accentColorL2 = value;
			}
		}

		/// <summary>
		/// Gets the current system accent color, variant 3, light.
		/// </summary>
		/// <value>A <see cref="Color"/>.</value>
		public static Color AccentColorLight3
		{
			get
			{
				return accentColorL3;
			}
			set
			{
				accentColorL3 = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this color set is currently the active one.
		/// </summary>
		/// <value>A value indicating whether this color set is currently the active one.</value>
		protected bool Active { get { return active; } private set { active = value; } }

		private uint colorSet;

		/// <summary>
		/// Returns the color of the given type from this set, reading it from the native API on
		/// each call.
		/// </summary>
		protected Color this[uint colorType]
		{
			get
			{
				uint c = UxThemeNative.GetImmersiveColorFromColorSetEx(colorSet, colorType, false, 0);
				// The native value packs alpha in the top byte, then blue, green and red in the
				// low byte, so the bytes are reordered for Color.FromArgb. For example, 0xFF3C78D8
				// gives A=255, R=0xD8, G=0x78, B=0x3C.
				return Color.FromArgb((byte)((c & 0xFF000000u) >> 24), (byte)(c & 0x000000FFu), (byte)((c & 0x0000FF00u) >> 8), (byte)((c & 0x00FF0000u) >> 16));
			}
		}

		/// <summary>
		/// Instances are made only inside this class, one per native set index.
		/// </summary>
		private AccentColorSet(uint colorSet, bool active)
		{
			this.colorSet = colorSet;
			Active = active;
		}

		static AccentColorSet()
		{
			// Any failure in this block is swallowed. Colors not yet assigned keep their default
			// Color value, and the type still loads.
			try
			{
				// Builds older than this version get a fixed blue palette instead of the native
				// accent lookup.
				if (Environment.OSVersion.Version < new Version("10.0.18363.0"))
				{
					AccentColor = Color.FromRgb(41, 151, 204);
					AccentColorDark1 = Color.FromRgb(0, 103, 153);
					AccentColorDark2 = Color.FromRgb(0, 78, 115);
					AccentColorDark3 = Color.FromRgb(0, 52, 77);
					AccentColorLight1 = Color.FromRgb(128, 214, 255);
					AccentColorLight2 = Color.FromRgb(128, 214, 255);
					AccentColorLight3 = Color.FromRgb(179, 230, 255);
				}
				else
				{
					// The colors are read once, here. Later changes to the system accent do not
					// reach these properties unless a caller sets them.
					AccentColor = ActiveSet["SystemAccent"];
					AccentColorDark1 = ActiveSet["SystemAccentDark1"];
					AccentColorDark2 = ActiveSet["SystemAccentDark2"];
					AccentColorDark3 = ActiveSet["SystemAccentDark3"];
					AccentColorLight1 = ActiveSet["SystemAccentLight1"];
					AccentColorLight2 = ActiveSet["SystemAccentLight2"];
					AccentColorLight3 = ActiveSet["SystemAccentLight3"];
				}
			}
			catch (Exception) { } // pass silently;
		}

		// Use unmanaged code to get at our UXTheme functions
		// This requires the CallingConvention to be set to StdCall
		// See http://stackoverflow.com/questions/4509966/colors-used-in-aero-in-a-wpf-window for more details
		private static class UxThemeNative
		{
			// Gets the currently selected color
			// Argument 1 must be '0' unless you pass in Globals::!IsDarkModeAllowedForApp() and Globals::!ShouldAppsUseDarkMode() e.g., if you're using undocumented APIs, in which case any nonzero value means to override the corresponding Globals:: and use those instead
			// Argument 2 can be anything - if it's nonzero then the light theme version of the current color is returned (this should've been a boolean)
			[DllImport("uxtheme.dll", EntryPoint = "#98", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
			public static extern uint GetImmersiveUserColorSetPreference(bool arg1, bool arg2);

			// Gets the total number of named accent color sets
			[DllImport("uxtheme.dll", EntryPoint = "#94", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
			public static extern uint GetImmersiveColorSetCount();

			// Gets a color of the given type from an accent color set
			[DllImport("uxtheme.dll", EntryPoint = "#95", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
			public static extern uint GetImmersiveColorFromColorSetEx(uint colorsSet, uint int1, bool dontCare, uint int3);

			// Gets a color type from its name
			[DllImport("uxtheme.dll", EntryPoint = "#96", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
			public static extern uint GetImmersiveColorTypeFromName(IntPtr namePtr);

			// Gets us a name from a constant
			[DllImport("uxtheme.dll", EntryPoint = "#100", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
			public static extern IntPtr GetImmersiveColorNamedTypeByIndex(uint idx);
		}

		private static AccentColorSet[] allSets;
		private static AccentColorSet activeSet;
		
		private static Color accentColor, accentColorD1, accentColorD2, accentColorD3, accentColorL1, accentColorL2, accentColorL3;

		private bool active;
	}
}
