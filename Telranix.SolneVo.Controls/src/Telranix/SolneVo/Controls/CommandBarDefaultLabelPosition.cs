/*
 * Default command bar label placement: bottom, right, or collapsed; Bottom is zero.
 */
namespace Telranix.SolneVo.Controls;

public enum CommandBarDefaultLabelPosition
{
	Bottom,
	Right,
	Collapsed
}
