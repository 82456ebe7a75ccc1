/*
 * Overflow button visibility: automatic, always visible, or collapsed; Auto is zero.
 */
namespace Telranix.SolneVo.Controls;

public enum CommandBarOverflowButtonVisibility
{
	Auto,
	Visible,
	Collapsed
}
