/*
 * Tells whether a command bar item is moving into or out of overflow.
 */
namespace Telranix.SolneVo.Controls;

public enum CommandBarDynamicOverflowAction
{
	AddingToOverflow,
	RemovingFromOverflow
}
