/*
 * Two theme choices, light and dark; Light is the default zero value.
 */
namespace Telranix.SolneVo.Controls;

public enum ApplicationTheme
{
	Light,
	Dark
}
