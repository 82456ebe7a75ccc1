/*
 * A label position that either keeps the default or is collapsed.
 */
namespace Telranix.SolneVo.Controls;

public enum CommandBarLabelPosition
{
	Default,
	Collapsed
}
