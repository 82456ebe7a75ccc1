namespace Telranix.SolneVo.Controls;

/// <summary>
/// Provides default light theme resources for WinUI controls.
/// </summary>
public class LightThemeResources : ThemeResources
{
	/// <summary>
	/// Passes the fixed Light theme so XAML can declare the dictionary without arguments.
	/// </summary>
	public LightThemeResources() : base(ApplicationTheme.Light)
	{
	}
}
