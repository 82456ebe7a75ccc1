/*
 * Three values for how an app bar shows itself when closed.
 */
namespace Telranix.SolneVo.Controls;

public enum AppBarClosedDisplayMode
{
	Compact,

	Minimal,

	Hidden
}
