namespace Telranix.SolneVo.Controls;

/// <summary>
/// Provides default dark theme resources for WinUI controls.
/// </summary>
public class DarkThemeResources : ThemeResources
{
	/// <summary>
	/// Passes the fixed Dark theme so XAML can declare the dictionary without arguments.
	/// </summary>
	public DarkThemeResources() : base(ApplicationTheme.Dark)
	{
	}
}
